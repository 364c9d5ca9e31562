using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// A small overview of the protocol in an editor, redrawn after each of its actions.
    /// </summary>
    public class FluidProtocolViewer : FluidControl
    {
        private readonly FluidProtocolEditor editor;
        private Rectangle displayBounds;
        private Bitmap backgroundBitmap;

        public FluidProtocolViewer(FluidProtocolEditor editor)
        {
            this.editor = editor;
            editor.ActionDone += delegate { Invalidate(); };
        }

        /// <summary>
        /// Where the overview is drawn, over the background.
        /// </summary>
        public Rectangle DisplayBounds
        {
            get { return displayBounds; }
            set { displayBounds = value; Invalidate(); }
        }

        public Bitmap BackgroundBitmap
        {
            get { return backgroundBitmap; }
            set { backgroundBitmap = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (backgroundBitmap != null)
                e.Graphics.DrawImage(backgroundBitmap, ClientRectangle);
            Rectangle area = displayBounds.IsEmpty ? ClientRectangle : displayBounds;
            ProtocolGraph.Draw(e.Graphics, area, editor.ProtocolInfo, null, 6, 0,
                editor.SelectedSegment, editor.SelectedSlice, -1);
        }
    }
}
