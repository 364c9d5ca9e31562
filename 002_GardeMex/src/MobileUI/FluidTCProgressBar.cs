/*
 * Draws a run's progress: a bordered bar filled in light blue up to the Progress fraction, with a
 * centered line giving the percentage and the time left. Under it one row shows the start time at
 * the left and the expected end, NowTime plus the time left, at the right. Every property setter
 * repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// The run's progress bar: the done part, the percentage and time left in Font, and the
    /// start and expected end times in NowFont.
    /// </summary>
    public class FluidTCProgressBar : FluidControl
    {
        private float progress;
        private DateTime startTime;
        private TimeSpan remainingTime;
        private DateTime nowTime;
        private Font nowFont = new Font("Arial", 8F, FontStyle.Bold);

        /// <summary>
        /// From 0 to 1.
        /// </summary>
        public float Progress
        {
            get { return progress; }
            // Values outside 0 to 1 are clamped, so the fill never runs past the bar or turns
            // negative.
            set { progress = Math.Max(0f, Math.Min(1f, value)); Invalidate(); }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; Invalidate(); }
        }

        public TimeSpan RemainingTime
        {
            get { return remainingTime; }
            set { remainingTime = value; Invalidate(); }
        }

        /// <summary>
        /// The time the remaining time counts from.
        /// </summary>
        public DateTime NowTime
        {
            get { return nowTime; }
            set { nowTime = value; Invalidate(); }
        }

        public Font NowFont
        {
            get { return nowFont; }
            set { nowFont = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int timesHeight = nowFont.Height;
            // The bar takes the height left after one NowFont line, but never less than 4 pixels.
            Rectangle bar = new Rectangle(0, 0, Width, Math.Max(4, Height - timesHeight));
            DrawBox(g, bar, Color.White, Blue);
            using (SolidBrush b = new SolidBrush(LightBlue))
            {
                // The fill sits inside the one-pixel border. Example: a bar 202 wide at progress
                // 0.25 fills 200 * 0.25 = 50 pixels.
                g.FillRectangle(b, 1, 1, (int)((bar.Width - 2) * progress), bar.Height - 2);
            }
            // A negative remaining time is shown and added as zero, so the end time never comes
            // before NowTime.
            TimeSpan left = remainingTime < TimeSpan.Zero ? TimeSpan.Zero : remainingTime;
            // Hours come from TotalHours so a run longer than a day keeps counting up: 1 day 2
            // hours 5 minutes shows 26:05:00.
            string status = string.Format("{0:0}%   {1}:{2:00}:{3:00} left", progress * 100, (int)left.TotalHours, left.Minutes, left.Seconds);
            DrawText(g, status, Font, Color.Black, bar, StringAlignment.Center, StringAlignment.Center, false);

            Rectangle times = new Rectangle(0, bar.Bottom, Width, timesHeight);
            DrawText(g, "Started " + startTime.ToString("HH:mm"), nowFont, Blue, times, StringAlignment.Near, StringAlignment.Near, false);
            DrawText(g, "Ends " + (nowTime + left).ToString("HH:mm"), nowFont, Blue, times, StringAlignment.Far, StringAlignment.Near, false);
        }
    }
}
