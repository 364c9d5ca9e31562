/*
 * Lists the assigned tags one per 26-pixel row and removes a tag when a mouse release lands in its
 * remove box. Painting and hit testing both take their boxes from RemoveBox, so what is drawn is
 * what is hit. With no list only the border is drawn.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// Shows a list of tags, one a row, each with a remove box at its right end. Removing edits
    /// the very list that was assigned to Tags.
    /// </summary>
    public class FluidTagViewer : FluidControl
    {
        private const int RowHeight = 26;
        private List<string> tags;

        public List<string> Tags
        {
            get { return tags; }
            set { tags = value; Invalidate(); }
        }

        private Rectangle RemoveBox(int row)
        {
            // A box 26 wide and 22 high, 28 pixels from the right edge and inset 2 pixels within
            // its row.
            return new Rectangle(Width - 28, row * RowHeight + 2, 26, RowHeight - 4);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (tags == null)
                return;
            for (int i = 0; i < tags.Count; i++)
            {
                // Only the first hit is removed and the loop stops there, since the rows after it
                // have moved up by one.
                if (RemoveBox(i).Contains(e.Location))
                {
                    tags.RemoveAt(i);
                    Invalidate();
                    return;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Pen border = new Pen(LightBlue))
            {
                g.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
            }
            if (tags == null)
                return;
            for (int i = 0; i < tags.Count; i++)
            {
                // The text stops 36 pixels short of the right so it does not run under the remove
                // box.
                Rectangle row = new Rectangle(4, i * RowHeight, Width - 36, RowHeight);
                DrawText(g, tags[i], Font, Color.Black, row, StringAlignment.Near, StringAlignment.Center, false);
                Rectangle box = RemoveBox(i);
                DrawBox(g, box, LightBlue, Blue);
                DrawText(g, "X", Font, Color.White, box, StringAlignment.Center, StringAlignment.Center, false);
            }
        }
    }
}
