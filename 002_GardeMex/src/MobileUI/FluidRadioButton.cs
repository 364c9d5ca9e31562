using System;
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// A tap checks the button and unchecks the rest of its group; without a group a tap toggles
    /// it like a check box. The state is updated before Click is raised, and changes made in code
    /// raise no Click.
    /// </summary>
    public class FluidRadioButton : FluidControl
    {
        private bool isChecked;
        private FluidRadioGroup group;
        private object value;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                SetChecked(value);
                if (value && group != null)
                    group.UncheckOthers(this);
            }
        }

        /// <summary>
        /// Setting a group registers the button in it and leaves the previous one.
        /// </summary>
        public FluidRadioGroup Group
        {
            get { return group; }
            set
            {
                if (group == value)
                    return;
                if (group != null)
                    group.Buttons.Remove(this);
                group = value;
                if (group != null && !group.Buttons.Contains(this))
                    group.Buttons.Add(this);
            }
        }

        /// <summary>
        /// The value the group's Value selects this button by.
        /// </summary>
        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        internal void SetGroup(FluidRadioGroup newGroup)
        {
            group = newGroup;
        }

        internal void SetChecked(bool value)
        {
            if (isChecked == value)
                return;
            isChecked = value;
            Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            if (group == null)
                IsChecked = !isChecked;
            else
                IsChecked = true;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            int d = Math.Min(24, Height - 4);
            Rectangle mark = new Rectangle(2, (Height - d) / 2, d, d);
            Color color = Enabled ? Blue : Color.Gray;
            using (Pen p = new Pen(color, 2))
            using (SolidBrush b = new SolidBrush(color))
            {
                g.FillEllipse(Brushes.White, mark);
                g.DrawEllipse(p, mark);
                if (isChecked)
                {
                    mark.Inflate(-d / 4, -d / 4);
                    g.FillEllipse(b, mark);
                }
            }
            Rectangle text = new Rectangle(d + 8, 0, Width - d - 8, Height);
            DrawText(g, Text, Font, Enabled ? Color.Black : Color.Gray, text, StringAlignment.Near, StringAlignment.Center, true);
        }
    }
}
