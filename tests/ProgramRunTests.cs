using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GardeMex;
using Pelmemex.BioMark.DataModel.Protocol.Templates;
using Xunit;
using ZaltaDex;
using AppContext = GardeMex.AppContext;

namespace Tests
{
    /// <summary>
    /// Runs each scenario of RunScenarios in a child mono (the csharp shell) with the pty shim
    /// preloaded, in a fresh folder with the device stand-ins and a registry of its own. They run
    /// before the tests of the AppContext collection: the program binds the automation and group
    /// ports, which the collection's in-process AppContext keeps once it is made.
    /// </summary>
    public class ProgramRuns
    {
        /// <summary>What each scenario printed, by name; "passed" ends it when it returned.</summary>
        public readonly Dictionary<string, string> Outputs = new Dictionary<string, string>();

        public ProgramRuns()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (MethodInfo scenario in typeof(RunScenarios).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name != "Run"))
            {
                using (Updater registry = new Updater())
                {
                    registry.Run("setkey", @"HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\TCApplication", "GroupBroadcastAddress", "127.0.0.1", "string");
                    Process devices = Process.Start("sh", Path.Combine(bin, "..", "..", "..", "..", "stubs", "devices.sh") + " " + registry.Folder);
                    try
                    {
                        for (int i = 0; i < 100 && !File.Exists(Path.Combine(registry.Folder, "barcode.pty")); i++)
                            Thread.Sleep(50);
                        ProcessStartInfo info = new ProcessStartInfo("csharp", "-r:" + Path.Combine(bin, "Tests.dll")
                            + " -e \"Tests.RunScenarios.Run(\\\"" + scenario.Name + "\\\");\"");
                        info.UseShellExecute = false;
                        info.RedirectStandardOutput = true;
                        info.WorkingDirectory = registry.Folder;
                        info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(bin, "libptyshim.so");
                        info.EnvironmentVariables["MONO_PATH"] = bin;
                        info.EnvironmentVariables["MONO_IOMAP"] = "all";
                        info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry.RegistryFolder;
                        using (Process child = Process.Start(info))
                        using (new System.Threading.Timer(delegate { try { child.Kill(); } catch (Exception) { } }, null, 300000, -1))
                        {
                            Outputs[scenario.Name] = child.StandardOutput.ReadToEnd();
                            child.WaitForExit();
                        }
                    }
                    finally
                    {
                        using (Process stop = Process.Start("kill", "-TERM " + devices.Id))
                            stop.WaitForExit();
                        devices.WaitForExit();
                    }
                }
            }
        }
    }

    [Collection("AppContext")]
    public class ProgramRunTests
    {
        private readonly ProgramRuns runs;

        public ProgramRunTests(ProgramRuns runs)
        {
            this.runs = runs;
        }

        private void Check(string scenario)
        {
            Assert.True(runs.Outputs[scenario].EndsWith("passed\n"), runs.Outputs[scenario]);
        }

        [Fact]
        public void PauseResumeAndAbortWhilePausedEndTheRun()
        {
            Check("PauseResumeAndAbortWhilePaused");
        }

        [Fact]
        public void ProgressIsSavedThroughTheRunAndTheHoldIsKept()
        {
            Check("ProgressSavedAndHoldKept");
        }

        [Fact]
        public void RejectedChipParseErrorAndWatchdogShowWhatHappened()
        {
            Check("RejectedChipParseErrorAndWatchdog");
        }

        [Fact]
        public void VacuumIsGaugePressureInKilopascals()
        {
            Assert.Equal(new[] { -68.9m, 0m, -101.4m }, new[] { TCContext.FormatTokPa(4.7m), TCContext.FormatTokPa(15m), TCContext.FormatTokPa(0m) });
        }
    }

    /// <summary>
    /// The scenarios ProgramRuns runs in the child process. Each starts the whole program as
    /// Program.Main does, with its files under TC in the working folder, and drives it with the
    /// events its screens queue and the clicks of their controls.
    /// </summary>
    public static class RunScenarios
    {
        private static RootForm form;
        private static AppContext context;

        /// <summary>
        /// Runs one scenario, prints "passed" when it returned or else the exception, and ends the
        /// process, which the program's threads would keep alive.
        /// </summary>
        public static void Run(string name)
        {
            try
            {
                typeof(RunScenarios).GetMethod(name).Invoke(null, null);
                Console.WriteLine("passed");
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
            Environment.Exit(0);
        }

        private static void WaitFor(Func<bool> condition, int seconds, string what)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(100))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException(string.Format("{0}: status {1}, run {2}, error {3}", what,
                        context.Executor.CurrentSlaveStatus, context.Executor.CurrentProtocolRunStatus, context.LastError));
            }
        }

        private static ProtocolModelTemplate Protocol(string name, double? hold, int repeat, params double[] secondsAndDegrees)
        {
            ProtocolModelTemplate protocol = new ProtocolModelTemplate { Name = name, HoldTemperature = hold.HasValue, HoldingTemperature = hold ?? 0 };
            ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate { Name = "Cycle", Repeat = repeat };
            for (int i = 0; i < secondsAndDegrees.Length; i += 2)
                segment.Slices.Add(new ProtocolSliceTemplate { Name = "Step" + i, Duration = (int)secondsAndDegrees[i], Temperature = secondsAndDegrees[i + 1], RampRate = 20, WaitToReachTemp = true });
            protocol.Segments.Add(segment);
            return protocol;
        }

        /// <summary>
        /// Writes the configuration (no boot delay) and the protocols, starts the program and
        /// waits for its start screen; runs then need no login.
        /// </summary>
        private static void Boot(Action<HardwareConfiguration, SoftwareConfiguration> configure, params ProtocolModelTemplate[] protocols)
        {
            typeof(PathManager).GetField("rootPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.GetFullPath("TC"));
            Directory.CreateDirectory(Path.Combine("TC", "Configuration"));
            Directory.CreateDirectory(PathManager.ProtocolPath);
            HardwareConfiguration hardware = HardwareConfiguration.CreateDefaultConfiguration();
            SoftwareConfiguration software = SoftwareConfiguration.CreateDefaultConfiguration();
            hardware.BootDelay = 0;
            configure(hardware, software);
            Storage.SaveXml(hardware, PathManager.HardwareConfigurationFile);
            Storage.SaveXml(software, PathManager.SoftwareConfigurationFile);
            foreach (ProtocolModelTemplate protocol in protocols)
                protocol.SaveToFile(Path.Combine(PathManager.ProtocolPath, protocol.Name + ".pcls"));

            new Thread(delegate() { Application.Run(form = new RootForm()); }).Start();
            for (int i = 0; i < 300 && (form == null || !form.IsHandleCreated); i++)
                Thread.Sleep(100);
            context = (AppContext)typeof(RootForm).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            WaitFor(() => context.Executor.CurrentSlaveStatus == SlaveStatus.Unloaded, 60, "boot");
            context.UserManager.LoginRequired = false;
        }

        /// <summary>START, then CONTINUE with the chip in the reader.</summary>
        private static SlaveStatus Load(string chip, SlaveStatus expected)
        {
            File.WriteAllText("chip.txt", chip + "\n");
            context.Executor.QueueEvent(GUIEvents.StartOperation);
            context.Execute("127.0.0.1", "test", "LOAD", null);
            WaitFor(() => context.Executor.CurrentSlaveStatus == expected, 30, "load " + chip);
            return expected;
        }

        /// <summary>Selects the protocol and presses RUN on its confirmation.</summary>
        private static void Start(string protocol, SlaveStatus expected)
        {
            context.Execute("127.0.0.1", "test", "RUN_PROTOCOL", new object[] { protocol });
            WaitFor(() => context.Executor.CurrentSlaveStatus == SlaveStatus.ProtocolLoaded, 30, "protocol loaded");
            context.Executor.QueueEvent(GUIEvents.ParseProtocol);
            WaitFor(() => context.Executor.CurrentSlaveStatus == expected, 30, "run of " + protocol);
        }

        private static T Shown<T>() where T : Control
        {
            return (T)form.Invoke(new Func<T>(delegate { return form.Controls.OfType<T>().FirstOrDefault(); }));
        }

        private static object Field(object control, string name)
        {
            return control.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        /// <summary>
        /// Taps a control of the running screen, again each second while the run status stays
        /// the one it was (the screen arms its controls on its next update), until done.
        /// </summary>
        private static void Tap(string name, Func<bool> done)
        {
            ProtocolRunStatus from = context.Executor.CurrentProtocolRunStatus;
            MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            WaitFor(delegate
            {
                if (context.Executor.CurrentProtocolRunStatus == from && !done())
                {
                    Control control = (Control)Field(Shown<RunningScreen>(), name);
                    form.Invoke(new MethodInvoker(delegate { onClick.Invoke(control, new object[] { EventArgs.Empty }); }));
                    Thread.Sleep(1000);
                }
                return done();
            }, 60, "tap " + name);
        }

        /// <summary>The newest run record; none while one is being written.</summary>
        private static TCState LastRecord()
        {
            try
            {
                return Directory.GetFiles(PathManager.ProtocolRunPath, "*.xml").Select(f => Storage.LoadXml<TCState>(f)).OrderBy(s => s.RecordTime).LastOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Pause at the next temperature step; a resume with the chip taken away stops at the
        /// resume load error, and with the chip back it resumes. Pause again, stay paused for over
        /// a minute, then abort: the run ends as aborted, with no vacuum error for the released
        /// chip, and no run time was counted for the pause.
        /// </summary>
        public static void PauseResumeAndAbortWhilePaused()
        {
            Boot(delegate(HardwareConfiguration hardware, SoftwareConfiguration software)
                {
                    hardware.HasBarcode = true;
                    hardware.SupportedChips.Add("TC1");
                }, Protocol("Cycles", null, 6, 3, 30, 3, 27));
            int runTime = context.CurrentTotalRunTime;
            Load("TC1-0001234", SlaveStatus.Loaded);
            Start("Cycles", SlaveStatus.RunningProtocol);
            Tap("pictureBox1", () => context.Executor.CurrentProtocolRunStatus == ProtocolRunStatus.Paused);
            File.Delete("chip.txt");
            Tap("pictureBox1", () => context.Executor.CurrentProtocolRunStatus == ProtocolRunStatus.ResumingLoadError);
            Thread.Sleep(25000);
            Assert.Equal(ProtocolRunStatus.ResumingLoadError, context.Executor.CurrentProtocolRunStatus);
            File.WriteAllText("chip.txt", "TC1-0001234\n");
            Tap("pictureBox1", () => context.Executor.CurrentProtocolRunStatus == ProtocolRunStatus.Running);
            Tap("pictureBox1", () => context.Executor.CurrentProtocolRunStatus == ProtocolRunStatus.Paused);
            Thread.Sleep(65000);
            Tap("abortImage", () => Shown<GenericConfirmScreen>() != null);
            context.Executor.QueueEvent(GUIEvents.Acknowledge);
            WaitFor(() => context.Executor.CurrentSlaveStatus == SlaveStatus.ProtocolRunDone, 30, "run complete");
            RunCompleteScreen screen = Shown<RunCompleteScreen>();
            Assert.Equal("Cycles was aborted", ((Control)Field(screen, "fluidLabel1")).Text);
            Assert.Empty(context.Errors);
            Assert.Equal(runTime, context.CurrentTotalRunTime);

            // The screen's minute tick counts whole hours past a day.
            screen.GetType().GetField("startTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, DateTime.Now.AddHours(-25.1));
            form.Invoke(new MethodInvoker(delegate { screen.GetType().GetMethod("tickTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { null, EventArgs.Empty }); }));
            Assert.Equal("Protocol ended 25 hour and 6 minute ago", ((Control)Field(screen, "holdingTempLabel")).Text);
        }

        /// <summary>
        /// Through a long slice the progress is saved again once a minute has passed since
        /// the last save, and the record of the hold that ends the run stays for a restart.
        /// </summary>
        public static void ProgressSavedAndHoldKept()
        {
            Boot(delegate { }, Protocol("Held", 28, 1, 36, 30));
            Load("TC1-0001234", SlaveStatus.Loaded);
            Start("Held", SlaveStatus.RunningProtocol);
            TCState record = null;
            WaitFor(() => Directory.Exists(PathManager.ProtocolRunPath) && (record = LastRecord()) != null, 15, "first save");
            DateTime first = record.RecordTime;
            // The tick after the first save skips it; a minute later the next one saves.
            Thread.Sleep(12000);
            context.LastSaveTcStateTime = DateTime.MinValue;
            WaitFor(() => LastRecord() != null && LastRecord().RecordTime > first, 15, "next save");
            WaitFor(() => context.Executor.CurrentSlaveStatus == SlaveStatus.ProtocolRunDone, 60, "run complete");
            Thread.Sleep(3000);
            Assert.True(LastRecord().WasHolding);
        }

        /// <summary>
        /// A chip the instrument does not support is rejected, and the good chip placed then is
        /// read and loaded. A protocol that fails to parse says why. A set point not
        /// reached within the configured 5 s is a major error after 5 s.
        /// </summary>
        public static void RejectedChipParseErrorAndWatchdog()
        {
            Boot(delegate(HardwareConfiguration hardware, SoftwareConfiguration software)
                {
                    hardware.HasBarcode = true;
                    hardware.SupportedChips.Add("TC1");
                    software.SetDecimalValue("WaitTemperatureTimeOutSecs", 5);
                }, Protocol("Hot", null, 1, 5, 60));
            Load("XX9-0000001", SlaveStatus.LoadError);
            context.Executor.QueueEvent(GUIEvents.Cancel);
            Load("TC1-0001234", SlaveStatus.Loaded);

            DecimalConfigurationValue maximum = context.SoftwareConfiguration.DecimalValues.Find(v => v.Name == "MaxAllowedTemperature");
            context.SoftwareConfiguration.DecimalValues.Remove(maximum);
            Start("Hot", SlaveStatus.ProtocolError);
            Assert.Equal(context.LastError, ((Control)Field(Shown<GenericErrorScreen>(), "labelErrorDescription")).Text);
            Assert.Contains("MaxAllowedTemperature", context.LastError);
            context.SoftwareConfiguration.DecimalValues.Add(maximum);
            context.Executor.QueueEvent(GUIEvents.Acknowledge);
            WaitFor(() => context.Executor.CurrentSlaveStatus == SlaveStatus.Loaded, 10, "back to the protocols");

            Stopwatch watch = Stopwatch.StartNew();
            Start("Hot", SlaveStatus.RunningProtocol);
            WaitFor(() => context.Executor.CurrentSlaveStatus == SlaveStatus.MajorError, 30, "watchdog");
            Assert.InRange(watch.Elapsed.TotalSeconds, 5, 15);
            Assert.EndsWith("in less than 5000 ms.", context.LastError);
        }
    }
}
