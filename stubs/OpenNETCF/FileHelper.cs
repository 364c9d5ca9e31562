// Stand-in for OpenNETCF.IO.FileHelper (OpenNETCF Smart Device Framework, not served by any registry):
// only the member the project calls, handed on to System.IO.
using System.IO;

namespace OpenNETCF.IO
{
    public static class FileHelper
    {
        public static void SetAttributes(string path, FileAttributes attributes)
        {
            File.SetAttributes(path, attributes);
        }
    }
}
