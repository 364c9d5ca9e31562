/*
 * Animates a busy indicator. StartProgress takes a timer from Resources, and each tick advances
 * step and repaints. OnPaint draws the background, then, only while running, a grid of squares in
 * which a run of as many lit squares as there are columns moves one square per tick through the
 * grid in row order. StopProgress gives the timer back and ends the drawing of squares, and
 * Dispose calls it. Without an animation host the timer is null, so the squares show but stay
 * still at step 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// The busy indicator: a grid of squares (Dimensions columns by rows, Spacer pixels apart) with
    /// a lit streak running through it while progress runs.
    /// </summary>
    public class FluidSquareProgress : FluidControl
    {
        private Size dimensions = new Size(3, 3);
        private int spacer = 2;
        private Bitmap backgroundBitmap;
        private bool running;
        private int step;
        private Timer timer;

        public Size Dimensions
        {
            get { return dimensions; }
            set { dimensions = value; Invalidate(); }
        }

        public int Spacer
        {
            get { return spacer; }
            set { spacer = value; Invalidate(); }
        }

        /// <summary>
        /// Drawn behind the squares, and alone while idle.
        /// </summary>
        public Bitmap BackgroundBitmap
        {
            get { return backgroundBitmap; }
            set { backgroundBitmap = value; Invalidate(); }
        }

        public bool IsProgressRunning
        {
            get { return running; }
        }

        public void StartProgress()
        {
            // A second start is ignored, so a new timer is not created over the one already held.
            if (running)
                return;
            running = true;
            step = 0;
            timer = Resources.CreateTimer();
            if (timer != null)
            {
                timer.Interval = 120;
                timer.Tick += delegate { step++; Invalidate(); };
                timer.Start();
            }
            Invalidate();
        }

        public void StopProgress()
        {
            running = false;
            // Stopping before any start passes null, which DestroyTimer returns on at once.
            Resources.DestroyTimer(timer);
            timer = null;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (backgroundBitmap != null)
                g.DrawImage(backgroundBitmap, ClientRectangle);
            int columns = Math.Max(1, dimensions.Width);
            int rows = Math.Max(1, dimensions.Height);
            if (!running)
                return;
            // Squares share what is left after the gaps, and integer division can leave a few
            // pixels unused at the right and bottom. Example: Width 50, 3 columns and spacer 2
            // give w = (50 - 4) / 3 = 15.
            int w = (Width - (columns - 1) * spacer) / columns;
            int h = (Height - (rows - 1) * spacer) / rows;
            int count = columns * rows;
            // On a dark background the lit squares are white and the rest a lightened back color;
            // otherwise they are the theme blue on a pale blue-gray.
            bool dark = BackColor.GetBrightness() < 0.6f;
            Color lit = dark ? Color.White : Blue;
            Color unlit = dark ? ControlPaint.Light(BackColor) : Color.FromArgb(210, 220, 235);
            using (SolidBrush litBrush = new SolidBrush(lit))
            using (SolidBrush unlitBrush = new SolidBrush(unlit))
            {
                for (int k = 0; k < count; k++)
                {
                    // Square k is lit when it is among the columns squares ending at step,
                    // wrapping around the grid; adding count before the second modulo keeps the
                    // result non-negative while step is below k. Example: 3 by 3 at step 1 lights
                    // k = 0, 1 and 8.
                    bool on = ((step - k) % count + count) % count < columns;
                    g.FillRectangle(on ? litBrush : unlitBrush,
                        (k % columns) * (w + spacer), (k / columns) * (h + spacer), w, h);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                StopProgress();
            base.Dispose(disposing);
        }
    }
}
