/*
 * Shows a page of protocol rows, each with its name and a line of its tags and sub-tags, with
 * alternating row shading. When the filtered list outgrows the page, a 64 px strip at the right
 * holds up and down keys, and the first field marks the first row shown. OnMouseUp pages through
 * that strip or maps a tap to a row index and raises ItemClicked; OnPaint draws from the same
 * first and RowsPerPage, so both agree on which row sits where.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// The list of protocols to pick from, one a row, with page keys at the right when they do
    /// not all fit. A tap on a row raises ItemClicked with that protocol.
    /// </summary>
    public class FluidProtocolBrowser : FluidControl
    {
        private const int RowHeight = 48;
        private const int PagerWidth = 64;
        private readonly Font nameFont = new Font("Arial", 14F, FontStyle.Bold);
        private readonly Font tagFont = new Font("Arial", 9F, FontStyle.Regular);
        private List<ProtocolInfo> items = new List<ProtocolInfo>();
        private int first;

        public event ItemClickEventHandler ItemClicked;

        public FluidProtocolBrowser()
        {
            BackColor = Color.White;
        }

        /// <summary>
        /// Protocols for technical support only are left out unless the user is technical support.
        /// </summary>
        public void LoadProtocols(List<ProtocolInfo> protocols, bool isTechnicalSupport)
        {
            // FindAll builds a new list, so the caller's list is left as it was.
            items = protocols.FindAll(delegate(ProtocolInfo p) { return isTechnicalSupport || !p.TechSupportOnly; });
            // A new list starts on its first page, because the old offset may exceed the new
            // count.
            first = 0;
            Invalidate();
        }

        private int RowsPerPage
        {
            // Only whole rows count, with at least one: a 300 px control shows 6 rows, and one
            // under 48 px still shows 1.
            get { return Math.Max(1, Height / RowHeight); }
        }

        private bool IsPaged
        {
            get { return items.Count > RowsPerPage; }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The upper half of the strip goes back a page, the lower half forward; with 15 items
            // and 6 rows, first steps 0, 6, 12 and stops there because 12 + 6 is not below 15.
            if (IsPaged && e.X >= Width - PagerWidth)
            {
                if (e.Y < Height / 2)
                    first = Math.Max(0, first - RowsPerPage);
                else if (first + RowsPerPage < items.Count)
                    first += RowsPerPage;
                Invalidate();
                return;
            }
            int row = e.Y / RowHeight;
            int index = first + row;
            // Taps below the last whole row or past the last item raise nothing.
            if (row < RowsPerPage && index < items.Count && ItemClicked != null)
                ItemClicked(this, new ItemClickArgs(items[index]));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int width = IsPaged ? Width - PagerWidth : Width;
            for (int row = 0; row < RowsPerPage && first + row < items.Count; row++)
            {
                ProtocolInfo p = items[first + row];
                Rectangle r = new Rectangle(0, row * RowHeight, width, RowHeight);
                // Odd rows get a light blue band to tell neighbours apart.
                if (row % 2 == 1)
                {
                    using (SolidBrush b = new SolidBrush(Color.FromArgb(236, 242, 250)))
                        g.FillRectangle(b, r);
                }
                Rectangle name = new Rectangle(10, r.Top + 2, width - 20, 26);
                DrawText(g, p.Name, nameFont, Blue, name, StringAlignment.Near, StringAlignment.Center, false);
                // Tags come first, then sub-tags, joined with commas into one line.
                List<string> tags = new List<string>(p.Tags);
                tags.AddRange(p.SubTags);
                Rectangle detail = new Rectangle(10, r.Top + 28, width - 20, 18);
                DrawText(g, string.Join(", ", tags.ToArray()), tagFont, Color.DimGray, detail, StringAlignment.Near, StringAlignment.Center, false);
            }
            if (!IsPaged)
                return;
            Rectangle up = new Rectangle(Width - PagerWidth + 4, 4, PagerWidth - 8, Height / 2 - 8);
            Rectangle down = new Rectangle(up.Left, Height / 2 + 4, up.Width, up.Height);
            DrawArrow(g, up, true, first > 0);
            // Each arrow is drawn in silver once no page lies in its direction.
            DrawArrow(g, down, false, first + RowsPerPage < items.Count);
        }

        private static void DrawArrow(Graphics g, Rectangle r, bool up, bool enabled)
        {
            Color color = enabled ? Blue : Color.Silver;
            DrawBox(g, r, Color.White, color);
            int cx = r.Left + r.Width / 2;
            int cy = r.Top + r.Height / 2;
            // The triangle spans two thirds of the key's smaller side and is centred in the key.
            int d = Math.Min(r.Width, r.Height) / 3;
            Point[] arrow = up
                ? new Point[] { new Point(cx - d, cy + d / 2), new Point(cx + d, cy + d / 2), new Point(cx, cy - d / 2) }
                : new Point[] { new Point(cx - d, cy - d / 2), new Point(cx + d, cy - d / 2), new Point(cx, cy + d / 2) };
            using (SolidBrush b = new SolidBrush(color))
                g.FillPolygon(b, arrow);
        }
    }
}
