using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FirmwareInterface;
using Xunit;
using ZaltaDex;

namespace Tests
{
    /// <summary>
    /// TCBoard and BarcodeReader against the board and reader stand-ins, started by stubs/devices.sh
    /// behind COM2 and COM3 in a fresh folder, and TemperatureBoard against the fixture (stubs/ftd2xx.c) on that board. Mono's SerialPort opens a pty only with the pty shim
    /// preloaded, which cannot reach the running test host: each scenario (BoardScenarios) runs in
    /// a child mono process, the csharp shell, with LD_PRELOAD set, in that folder, and prints
    /// "passed" when it returns.
    /// </summary>
    public class TCBoardTests : IDisposable
    {
        static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
        readonly string folder = Path.Combine(Path.GetTempPath(), "tcboard-" + Guid.NewGuid().ToString("N"));
        readonly Process devices;

        public TCBoardTests()
        {
            Directory.CreateDirectory(folder);
            DirectoryInfo root = new DirectoryInfo(bin);
            while (!File.Exists(Path.Combine(root.FullName, "stubs", "devices.sh")))
                root = root.Parent;
            devices = Start("sh", Path.Combine(root.FullName, "stubs", "devices.sh") + " " + folder);
            for (int i = 0; i < 100 && !(File.Exists(Path.Combine(folder, "board.pty")) && File.Exists(Path.Combine(folder, "barcode.pty"))); i++)
                Thread.Sleep(50);
            Thread.Sleep(300);
        }

        static Process Start(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        void Run(string scenario)
        {
            ProcessStartInfo info = new ProcessStartInfo("csharp", "-r:" + Path.Combine(bin, "Tests.dll")
                + " -e \"Tests.BoardScenarios." + scenario + "(); System.Console.WriteLine(\\\"passed\\\");\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = folder;
            info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(bin, "libptyshim.so");
            info.EnvironmentVariables["MONO_PATH"] = bin;
            using (Process child = Process.Start(info))
            using (new Timer(delegate { try { child.Kill(); } catch (Exception) { } }, null, 60000, -1))
            {
                string output = child.StandardOutput.ReadToEnd();
                child.WaitForExit();
                Assert.True(output.EndsWith("passed\n"), output);
            }
        }

        public void Dispose()
        {
            using (Process stop = Process.Start("kill", "-TERM " + devices.Id))
                stop.WaitForExit();
            devices.WaitForExit();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void BootsAndKeepsMagicNumberAndRampRateAdjustmentInTheEeprom()
        {
            Run("BootAndEeprom");
        }

        [Fact]
        public void BarcodeReaderReadsThePlacedChipAndNothingWithoutOne()
        {
            Run("ReadBarcodes");
        }

        [Fact]
        public void FixtureReadsTheChuckItLiesOnAndIsNotFoundUnplugged()
        {
            Run("ReadFixture");
        }
    }

    /// <summary>The scenarios that TCBoardTests runs in the child process.</summary>
    public static class BoardScenarios
    {
        public static void BootAndEeprom()
        {
            using (TCBoard board = new TCBoard(new HardwareConfiguration()))
            {
                board.Boot();
                board.VerifyEcho();
                board.QueryConfiguration();
                decimal heating = 0, cooling = 0;
                Assert.False(board.HaveMagicNumber());
                Assert.Throws<MicrocontrollerDeviceException>(() => board.ReadRampRateAdjustment(ref heating, ref cooling));

                board.WriteMagicNumber();
                board.WriteRampRateAdjustment(0.15M, -0.2M);
                Assert.True(board.HaveMagicNumber());
                Assert.Equal(18225, board.ReadMagicNumber());
                board.ReadRampRateAdjustment(ref heating, ref cooling);
                Assert.Equal(new[] { 0.15M, -0.2M }, new[] { heating, cooling });
                board.BeginEEPROM();
                // Stored as 1000 + adjust·1000, beside the current adjusts (20, 22), which stay erased.
                Assert.Equal(new ushort[] { 0xFFFF, 0xFFFF, 1150, 800 }, new[] { board.ReadEEPROM(20), board.ReadEEPROM(22), board.ReadEEPROM(24), board.ReadEEPROM(26) });
                board.EndEEPROM();
            }
        }

        public static void ReadBarcodes()
        {
            BarcodeReader reader = new BarcodeReader(new HardwareConfiguration());
            reader.Open();
            try
            {
                File.WriteAllText("chip.txt", "TC1-0001234\n");
                Assert.Equal("TC1-0001234", reader.GetBarcode());
                File.Delete("chip.txt");
                Assert.True(String.IsNullOrEmpty(reader.GetBarcode()));
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>The fixture (stubs/ftd2xx.c) under the board stand-in's chuck, opened as TCController.OpenTTF does.</summary>
        public static void ReadFixture()
        {
            TemperatureBoard fixture = new TemperatureBoard();
            File.WriteAllText("no-ttf", "");
            Assert.Equal("Failed to find device", Assert.Throws<Exception>(() => fixture.Open()).Message);
            File.Delete("no-ttf");
            TemperaturePoint point = null;
            fixture.Open();
            try
            {
                fixture.SetDataStreamOff(true);
                fixture.LoadConfiguration();
                fixture.SetDataStreamOff(false);
                Assert.Equal("STF", fixture.Configuration.IHSType);
                // Polled with no subscriber, then received.
                Assert.True(SpinWait.SpinUntil(() => fixture.ReadTemperatures() != null, 2000));
                fixture.TemperaturePointReceived += delegate(object sender, TemperaturePoint e) { point = e; };
                Assert.True(SpinWait.SpinUntil(() => point != null, 2000));
                // Each sensor's raw counts through the fit of the fixture's own calibration points: 0.5 C under the chuck.
                double chuck = double.Parse(File.ReadAllText("chuck.txt"), System.Globalization.CultureInfo.InvariantCulture);
                foreach (double temperature in point.Temperatures)
                    Assert.Equal(chuck - 0.5, temperature, 2);
            }
            finally
            {
                fixture.Close();
            }
        }
    }
}
