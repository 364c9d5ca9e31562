/*
 * Runs the built updater under mono for the tests. Each instance makes its own temp folder, which
 * serves as the working directory and, under registry, as the home of Mono's file-backed registry,
 * so runs never share state. Run launches the program with that environment, captures its standard
 * output into Output and returns the exit code. RegistryValue and BootLoaderValue then read what
 * the run wrote by parsing Mono's values.xml files. Dispose removes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Tests
{
    /// <summary>
    /// Runs the built TCUpdater.exe under mono in a fresh working folder, with its own registry.
    /// </summary>
    public class Updater : IDisposable
    {
        public readonly string Folder;
        public readonly string RegistryFolder;
        /// <summary>
        /// Replaced by each Run with that run's whole standard output.
        /// </summary>
        public string Output;
        /// <summary>Further environment for the runs (e.g. LD_PRELOAD).</summary>
        public readonly Dictionary<string, string> EnvironmentVariables = new Dictionary<string, string>();

        public Updater()
        {
            Folder = Path.Combine(Path.GetTempPath(), "tcupd-" + Guid.NewGuid().ToString("N"));
            RegistryFolder = Path.Combine(Folder, "registry");
            Directory.CreateDirectory(Folder);
        }

        public static string Exe
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TCUpdater.exe"); }
        }

        public string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        public int Run(params string[] args)
        {
            // Every argument is wrapped in double quotes, so Run("copyfile", "a.txt", "b.txt")
            // passes the program path and two quoted names.
            StringBuilder line = new StringBuilder("\"" + Exe + "\"");
            foreach (string arg in args)
                line.Append(" \"" + arg + "\"");
            ProcessStartInfo info = new ProcessStartInfo("mono", line.ToString());
            info.WorkingDirectory = Folder;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = RegistryFolder;
            // MONO_IOMAP=all makes Mono resolve paths case-insensitively and accept backslashes.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Added after the defaults, so an entry with the same key replaces them.
            foreach (KeyValuePair<string, string> pair in EnvironmentVariables)
                info.EnvironmentVariables[pair.Key] = pair.Value;
            using (Process process = Process.Start(info))
            // A run that hangs is ended after two minutes.
            using (new System.Threading.Timer(delegate { try { process.Kill(); } catch (Exception) { } }, null, 120000, -1))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot stall the
                // child.
                Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// A value as Mono's registry stores it: its text and its type attribute ("int", "string").
        /// </summary>
        public string RegistryValue(string hive, string key, string name, out string type)
        {
            // Mono keeps each key as a folder: the hive name, then the key path lower-cased with
            // backslashes turned into slashes. LocalMachine with SOFTWARE\Test gives
            // registry/LocalMachine/software/test/values.xml.
            string file = Path.Combine(RegistryFolder, hive, key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
            type = null;
            // A missing file or a missing value returns null and leaves type null.
            if (!File.Exists(file))
                return null;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(file);
            System.Xml.XmlElement value = (System.Xml.XmlElement)doc.SelectSingleNode("/values/value[@name='" + name + "']");
            if (value == null)
                return null;
            type = value.GetAttribute("type");
            return value.InnerText;
        }

        public string BootLoaderValue(string name)
        {
            string type;
            return RegistryValue("LocalMachine", @"SOFTWARE\Pelmemex\TCBootLoader", name, out type);
        }

        public void Dispose()
        {
            // A failed delete is ignored rather than failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
