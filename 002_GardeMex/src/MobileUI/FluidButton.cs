using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    public class FluidButton : FluidControl
    {
        private bool multiLines;

        /// <summary>
        /// Wraps the caption on several lines; otherwise it stays on one.
        /// </summary>
        public bool MultiLines
        {
            get { return multiLines; }
            set { multiLines = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawButton(e.Graphics, Blue, Color.White, multiLines);
        }
    }
}
