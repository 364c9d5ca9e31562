using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// A key of the on-screen keyboard, also used alone as a small button.
    /// </summary>
    public class FluidSingleKey : FluidControl
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            DrawButton(e.Graphics, Color.FromArgb(245, 245, 245), Color.Black, false);
        }
    }
}
