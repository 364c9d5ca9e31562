using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// The protocol's profile at full size, with the running slice highlighted.
    /// </summary>
    public class FluidProtocolLargeViewer : FluidControl
    {
        private ProtocolInfo protocol;
        private int activeSegment = -1;
        private int activeSlice = -1;
        private int activeRepeat = -1;

        public FluidProtocolLargeViewer()
        {
            Font = new Font("Arial", 9F, FontStyle.Bold);
        }

        /// <summary>
        /// Shows a protocol with no slice running. The viewer never edits, so readOnly changes
        /// nothing here.
        /// </summary>
        public void LoadProtocol(ProtocolInfo protocol, bool readOnly)
        {
            this.protocol = protocol;
            activeSegment = activeSlice = activeRepeat = -1;
            Invalidate();
        }

        public void ClearProtocol()
        {
            LoadProtocol(null, true);
        }

        /// <summary>
        /// Highlights a slice; repeat counts from 0.
        /// </summary>
        public void UpdateActiveSlice(int segmentIndex, int sliceIndex, int repeat)
        {
            activeSegment = segmentIndex;
            activeSlice = sliceIndex;
            activeRepeat = repeat;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ProtocolGraph.Draw(e.Graphics, new Rectangle(2, 2, Width - 4, Height - 4), protocol, Font,
                Font.Height + 8, 0, activeSegment, activeSlice, activeRepeat);
        }
    }
}
