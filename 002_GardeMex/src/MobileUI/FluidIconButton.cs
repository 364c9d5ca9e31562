/*
 * Draws a filled circle above a centred caption, both in one colour: gray when disabled, light
 * blue while pressed, blue otherwise.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// A footer button: the library's own round icon above the caption.
    /// </summary>
    public class FluidIconButton : FluidControl
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            Color color = !Enabled ? Color.Gray : (IsPressed ? LightBlue : Blue);
            // The diameter leaves 4 px on each side and 28 px below for the 24 px caption; at
            // 80x100 it is min(72, 72) = 72.
            int d = System.Math.Min(Width - 8, Height - 28);
            using (SolidBrush b = new SolidBrush(color))
            {
                e.Graphics.FillEllipse(b, (Width - d) / 2, 4, d, d);
            }
            Rectangle caption = new Rectangle(0, Height - 24, Width, 24);
            DrawText(e.Graphics, Text, Font, color, caption, StringAlignment.Center, StringAlignment.Center, false);
        }
    }
}
