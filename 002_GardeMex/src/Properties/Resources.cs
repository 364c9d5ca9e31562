using System.Drawing;
using System.Resources;

namespace GardeMex.Properties
{
    /// <summary>
    /// The program's images, from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("GardeMex.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// The load/unload instruction animation, a strip of 214-pixel frames.
        /// </summary>
        internal static Bitmap instruction
        {
            get { return (Bitmap)resourceManager.GetObject("instruction"); }
        }

        internal static Bitmap protocol_editor_left_bottom
        {
            get { return (Bitmap)resourceManager.GetObject("protocol_editor_left_bottom"); }
        }
    }
}
