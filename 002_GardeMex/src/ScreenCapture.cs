using System.Drawing;
using System.Windows.Forms;

namespace GardeMex
{
    /// <summary>
    /// Takes a picture of the whole screen (automation command TAKE_SNAPSHOT).
    /// </summary>
    public class ScreenCapture
    {
        public static Bitmap Snapshot()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            return bitmap;
        }
    }
}
