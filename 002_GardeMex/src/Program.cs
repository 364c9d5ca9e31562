using System;
using System.IO;
using System.Windows.Forms;

namespace GardeMex
{
    static class Program
    {
        /// <summary>
        /// The touch-screen program: RootForm builds the context, the state machine and the
        /// screens, and starts them once its window exists.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Boot writes the default configuration files into this folder, which nothing else
            // creates.
            Directory.CreateDirectory(Path.GetDirectoryName(PathManager.HardwareConfigurationFile));

            Application.Run(new RootForm());
        }
    }
}
