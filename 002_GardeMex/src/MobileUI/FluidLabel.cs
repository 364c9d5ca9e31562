using System.Drawing;
using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// Text over an optional background image; with pressed and disabled images it serves as an
    /// image button.
    /// </summary>
    public class FluidLabel : FluidControl
    {
        private StringAlignment horizontalAlignment = StringAlignment.Near;
        private StringAlignment verticalAlignment = StringAlignment.Near;
        private bool isError;
        private bool useForeColor;
        private bool fitBackgroundImage;
        private Bitmap disabledBackgroundImage;
        private Bitmap pressedBackgroundImage;

        public StringAlignment HorizontalAlignment
        {
            get { return horizontalAlignment; }
            set { horizontalAlignment = value; Invalidate(); }
        }

        public StringAlignment VerticalAlignment
        {
            get { return verticalAlignment; }
            set { verticalAlignment = value; Invalidate(); }
        }

        /// <summary>
        /// Draws the text in the error colour.
        /// </summary>
        public bool IsError
        {
            get { return isError; }
            set { isError = value; Invalidate(); }
        }

        /// <summary>
        /// Draws the text in ForeColor; otherwise the label's own black is used.
        /// </summary>
        public bool UseForeColor
        {
            get { return useForeColor; }
            set { useForeColor = value; Invalidate(); }
        }

        /// <summary>
        /// Stretches the background image over the label; otherwise it is drawn at its own size.
        /// </summary>
        public bool FitBackgroundImage
        {
            get { return fitBackgroundImage; }
            set { fitBackgroundImage = value; Invalidate(); }
        }

        public Bitmap DisabledBackgroundImage
        {
            get { return disabledBackgroundImage; }
            set { disabledBackgroundImage = value; Invalidate(); }
        }

        public Bitmap PressedBackgroundImage
        {
            get { return pressedBackgroundImage; }
            set { pressedBackgroundImage = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Image image = BackgroundImage;
            if (!Enabled && disabledBackgroundImage != null)
                image = disabledBackgroundImage;
            else if (IsPressed && pressedBackgroundImage != null)
                image = pressedBackgroundImage;
            if (image != null)
            {
                if (fitBackgroundImage)
                    e.Graphics.DrawImage(image, ClientRectangle);
                else
                    e.Graphics.DrawImage(image, 0, 0, image.Width, image.Height);
            }

            Color color = isError ? ErrorColor : (useForeColor ? ForeColor : Color.Black);
            if (!Enabled)
                color = Color.Gray;
            DrawText(e.Graphics, Text, Font, color, ClientRectangle, horizontalAlignment, verticalAlignment, true);
        }
    }
}
