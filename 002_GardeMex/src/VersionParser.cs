using System.Reflection;

namespace GardeMex
{
    /// <summary>
    /// The software version shown in the settings, e.g. "1.4.2.0".
    /// </summary>
    public class VersionParser
    {
        public static string Parse(Assembly assembly)
        {
            return assembly.GetName().Version.ToString();
        }
    }
}
