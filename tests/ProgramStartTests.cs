using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tests whose program binds the group-mode UDP port 9050 and the automation port 7998:
    /// the started program first, then the one AppContext of the validator tests.
    /// </summary>
    [CollectionDefinition("AppContext")]
    public class AppContextCollection : ICollectionFixture<ProgramStart>, ICollectionFixture<ProgramRuns>
    {
    }

    /// <summary>
    /// Starts GardeMex.exe as the README does, in a temporary folder (with its own registry) with the
    /// board and barcode reader stand-ins, and keeps what its event log gains until the boot ends (60 s at most);
    /// then stops the program and the stand-ins.
    /// </summary>
    public class ProgramStart
    {
        public readonly string Log = "";

        public ProgramStart()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Updater registry = new Updater();
            string folder = registry.Folder;
            // Group messages stay on this machine.
            registry.Run("setkey", @"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCApplication", "GroupBroadcastAddress", "127.0.0.1", "string");
            // With MONO_IOMAP=all the program's \Hard Disk\TC\Log is this folder.
            string log = "/Hard Disk/TC/Log/Events.txt";
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            DirectoryInfo root = new DirectoryInfo(bin);
            while (!File.Exists(Path.Combine(root.FullName, "stubs", "devices.sh")))
                root = root.Parent;
            Process devices = Process.Start("sh", Path.Combine(root.FullName, "stubs", "devices.sh") + " " + folder);
            Process program = null;
            try
            {
                for (int i = 0; i < 100 && !File.Exists(Path.Combine(folder, "barcode.pty")); i++)
                    Thread.Sleep(50);
                ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(bin, "GardeMex.exe"));
                info.UseShellExecute = false;
                info.WorkingDirectory = folder;
                info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(bin, "libptyshim.so");
                info.EnvironmentVariables["MONO_IOMAP"] = "all";
                info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry.RegistryFolder;
                program = Process.Start(info);
                for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end && !Log.Contains("boot done") && !Log.Contains("Boot error"); )
                {
                    Thread.Sleep(500);
                    if (!File.Exists(log))
                        continue;
                    using (FileStream stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        stream.Seek(start, SeekOrigin.Begin);
                        Log = new StreamReader(stream).ReadToEnd();
                    }
                }
            }
            finally
            {
                if (program != null && !program.HasExited)
                    program.Kill();
                using (Process stop = Process.Start("kill", "-TERM " + devices.Id))
                    stop.WaitForExit();
                devices.WaitForExit();
                registry.Dispose();
            }
        }
    }

    [Collection("AppContext")]
    public class ProgramStartTests
    {
        private readonly ProgramStart start;

        public ProgramStartTests(ProgramStart start)
        {
            this.start = start;
        }

        [Fact]
        public void ProgramBootsWithTheStandIns()
        {
            Assert.Contains("System boot done", start.Log);
            Assert.DoesNotContain("Boot error", start.Log);
        }
    }
}
