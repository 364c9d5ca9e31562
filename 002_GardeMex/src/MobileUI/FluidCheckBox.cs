/*
 * Draws a touch check box as a square with a tick and its caption to the right. Setting IsChecked
 * redraws the control, and a tap flips it before the Click handlers run, so they see the new
 * state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// A tap toggles IsChecked before Click is raised.
    /// </summary>
    public class FluidCheckBox : FluidControl
    {
        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; Invalidate(); }
        }

        /// <summary>
        /// What the box stands for, kept for the caller.
        /// </summary>
        public object Data { get; set; }

        protected override void OnClick(EventArgs e)
        {
            IsChecked = !isChecked;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // The box side is at most 20 pixels and shrinks on short controls: a height of 24
            // gives 20, and 16 gives 12.
            int d = Math.Min(20, Height - 4);
            // Centred vertically; a height of 30 with d = 20 gives y = 5.
            Rectangle box = new Rectangle(2, (Height - d) / 2, d, d);
            Color color = Enabled ? Blue : Color.Gray;
            DrawBox(g, box, Color.White, color);
            if (isChecked)
            {
                using (Pen p = new Pen(color, 3))
                {
                    // Three points draw the tick: from mid-left down to near the bottom centre,
                    // then up to the top right.
                    g.DrawLines(p, new Point[] {
                        new Point(box.X + 4, box.Y + d / 2),
                        new Point(box.X + d / 2 - 1, box.Bottom - 5),
                        new Point(box.Right - 4, box.Y + 4) });
                }
            }
            // The caption starts 8 pixels right of the box and turns grey with it when disabled.
            Rectangle text = new Rectangle(d + 8, 0, Width - d - 8, Height);
            DrawText(g, Text, Font, Enabled ? Color.Black : Color.Gray, text, StringAlignment.Near, StringAlignment.Center, false);
        }
    }
}
