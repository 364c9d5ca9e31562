/*
 * Paints the control as a plain button through the shared DrawButton, in light gray with black.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    public class FluidSimpleGrayButton : FluidControl
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            DrawButton(e.Graphics, Color.FromArgb(214, 214, 214), Color.Black, true);
        }
    }
}
