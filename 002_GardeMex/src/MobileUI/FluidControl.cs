using System;
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// Base of the touch controls: owner-drawn and double-buffered; it knows whether a finger is
    /// on it, so buttons can draw their pressed state.
    /// </summary>
    public abstract class FluidControl : Control
    {
        internal static readonly Color Blue = Color.FromArgb(0, 71, 148);
        internal static readonly Color LightBlue = Color.FromArgb(115, 156, 214);
        internal static readonly Color ErrorColor = Color.FromArgb(204, 0, 0);

        private bool pressed;

        protected FluidControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        internal bool IsPressed
        {
            get { return pressed; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Mono delivers a second quick tap as a double click only; it is a tap all the same.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            OnClick(e);
            base.OnDoubleClick(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            Invalidate();
            base.OnFontChanged(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            using (SolidBrush b = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(b, ClientRectangle);
            }
        }

        internal static void DrawText(Graphics g, string text, Font font, Color color, Rectangle r,
            StringAlignment horizontal, StringAlignment vertical, bool wrap)
        {
            using (StringFormat f = new StringFormat())
            using (SolidBrush b = new SolidBrush(color))
            {
                f.Alignment = horizontal;
                f.LineAlignment = vertical;
                f.Trimming = StringTrimming.EllipsisCharacter;
                if (!wrap)
                    f.FormatFlags = StringFormatFlags.NoWrap;
                g.DrawString(text ?? "", font, b, r, f);
            }
        }

        /// <summary>
        /// A filled box with a one-pixel border, the face of every button.
        /// </summary>
        internal static void DrawBox(Graphics g, Rectangle r, Color fill, Color border)
        {
            using (SolidBrush b = new SolidBrush(fill))
            using (Pen p = new Pen(border))
            {
                g.FillRectangle(b, r);
                g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
        }

        /// <summary>
        /// A button face with its caption centred; pressed and disabled states change the colours.
        /// </summary>
        internal void DrawButton(Graphics g, Color fill, Color textColor, bool wrap)
        {
            Rectangle r = new Rectangle(1, 1, Width - 2, Height - 2);
            if (!Enabled)
            {
                fill = Color.FromArgb(200, 200, 200);
                textColor = Color.FromArgb(130, 130, 130);
            }
            else if (IsPressed)
            {
                fill = ControlPaint.Dark(fill, 0.1f);
            }
            DrawBox(g, r, fill, ControlPaint.Dark(fill, 0.2f));
            r.Inflate(-3, -3);
            DrawText(g, Text, Font, textColor, r, StringAlignment.Center, StringAlignment.Center, wrap);
        }
    }
}
