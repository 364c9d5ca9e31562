/*
 * Full-screen tool that, while shown, listens to the board's "rtd" messages and displays the
 * latest chuck, heatsink and duty values. Start launches a worker thread that runs a fixed list of
 * TEC and heater-ring steps, waiting in each for the chuck temperature to come near a threshold or
 * for a time limit. While isTesting is set, the message handler appends each sample to records,
 * and the worker then writes them as comma-separated lines to a Tests folder on the USB stick.
 * Stop and exit abort the worker and switch the outputs off. The handler thread shares
 * lastChuckTemp, isTesting and records with the worker.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MobileUI;
using ZaltaDex;
using FirmwareInterface;
using System.Threading;
using System.IO;

namespace GardeMex
{
	public partial class ModelToolScreen : FullScreenControl
	{
        /// <summary>
        /// Resolved once on first show and then kept. It stays null unless context.QUAROTO is a
        /// TCController, and then the test runs no steps.
        /// </summary>
        private TCBoard board;

        /// <summary>
        /// One sample from an "rtd" message, with fields in the same order as they are written to
        /// the test file.
        /// </summary>
        public class TempRecord
        {
            //Timestamp,ChuckTemp,HeatsinkTemp,DutyCycle,HeaterDutyCycle
            public decimal Timestamp;
            public decimal ChuckTemp;
            public decimal HeatsinkTemp;
            public decimal DutyCycle;
            public decimal HeaterDutyCycle;
        }
        /// <summary>
        /// Locked on itself because the board's handler adds to it while the worker clears and
        /// writes it.
        /// </summary>
        private List<TempRecord> records = new List<TempRecord>();
        /// <summary>
        /// Before the first message arrives, the worker compares this start value to the first
        /// threshold: 25 against 50 differs by 25, so that step waits.
        /// </summary>
        private decimal lastChuckTemp = 25;

        public ModelToolScreen()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

        public override void ShowScreen()
        {
            base.ShowScreen();

            if (board == null)
            {
                if (context.QUAROTO is TCController)
                {
                    board = (context.QUAROTO as TCController).Board;
                }
                else
                {
                    board = null;
                }
            }
            if (board != null)
            {
                // Each show adds the handler and each hide removes one, so shows and hides must
                // stay paired or samples are handled more than once.
                board.MessageReceived += new MessageReceivedEventHandler(Board_MessageReceived);
                try
                {
                    // A failure here is ignored so the screen still appears; HideScreen restores
                    // the mode with (-1, 8).
                    board.SetTempControllerDisplayMode(0, 1);
                }
                catch { }
            }
            // Clears any status text left by an earlier test.
            statusLabel.Text = "";
        }

        public override void HideScreen()
        {
            if (board != null)
            {
                board.MessageReceived -= new MessageReceivedEventHandler(Board_MessageReceived);
                board.SetTempControllerDisplayMode(-1, 8);
            }
            base.HideScreen();
        }

        void Board_MessageReceived(object sender, MessageEventArgs e)
        {
            // Parameters 0 to 4 are read as timestamp, chuck, heatsink, TEC duty and heater duty.
            // The chuck temperature is stored before the others are read, so the worker sees it
            // even if a later parameter fails.
            if (e.Message.Name == "rtd")
            {
                try
                {
                    lastChuckTemp = (e.Message.Parameters[1] as DecimalParameter).Value;
                    TempRecord record = new TempRecord
                    {
                        ChuckTemp = lastChuckTemp,
                        Timestamp = (e.Message.Parameters[0] as DecimalParameter).Value,
                        HeatsinkTemp = (e.Message.Parameters[2] as DecimalParameter).Value,
                        DutyCycle = (e.Message.Parameters[3] as DecimalParameter).Value,
                        HeaterDutyCycle = (e.Message.Parameters[4] as DecimalParameter).Value
                    };
                    // Samples are kept only during a test, but the label is updated for every
                    // message.
                    if (isTesting)
                    {
                        lock (records)
                        {
                            records.Add(record);
                        }
                    }
                    string msg = string.Format("Tc:{0} Th:{1} D:{2} H:{3}", lastChuckTemp, record.HeatsinkTemp, record.DutyCycle, record.HeaterDutyCycle);
                    // The label is changed through BeginInvoke because this handler is raised by
                    // the board rather than called on the UI thread.
                    this.BeginInvoke(new MethodInvoker(delegate
                        {
                            valuesLabel.Text = msg;
                        }));
                }
                catch { this.BeginInvoke(new MethodInvoker(delegate { valuesLabel.Text = "[Invalid temperatures]"; })); }
            }
        }

        /// <summary>
        /// Set by StartTest and cleared by the worker or StopTest; the message handler reads it to
        /// decide whether to record.
        /// </summary>
        bool isTesting;
        Thread testThread;

        /// <summary>
        /// MaxTime is in seconds and defaults to 60; HeaterDutyCycle defaults to 0, so only the
        /// first step of the list drives the heater ring.
        /// </summary>
        public class TestStep
        {
            public int TempThreshold;
            public decimal DutyCycle;
            public bool Heating;
            public decimal HeaterDutyCycle;
            public int MaxTime = 60;
        }

        /// <summary>
        /// Worker thread. It runs the steps, turns all outputs off and then writes the records to
        /// the USB stick. An abort only clears isTesting; any other exception also turns the outputs
        /// off and is reported as a major error.
        /// </summary>
        void TestThread()
        {
            try
            {
                lock (records)
                {
                    records.Clear();
                }
                // With no board, the worker only clears the records and reports done; no file is
                // written.
                if (board == null)
                {
                    isTesting = false;
                    this.BeginInvoke(new MethodInvoker(delegate()
                    {
                        statusLabel.Text = "Test done";
                    }));
                    return;
                }
                List<TestStep> testSteps = new List<TestStep>();
                // Steps run in list order. Heating false selects cooling for the TEC at the given
                // duty cycle.
                testSteps.Add(new TestStep { DutyCycle = 0, Heating = true, TempThreshold = 50, MaxTime = 20, HeaterDutyCycle = 0.2m });
                testSteps.Add(new TestStep { DutyCycle = 0, Heating = true, TempThreshold = 60, MaxTime = 30 });
                testSteps.Add(new TestStep { DutyCycle = 1, Heating = true, TempThreshold = 95, MaxTime = 10 });
                testSteps.Add(new TestStep { DutyCycle = 0.2m, Heating = true, TempThreshold = 70 });
                testSteps.Add(new TestStep { DutyCycle = 1, Heating = false, TempThreshold = 27 });
                testSteps.Add(new TestStep { DutyCycle = 0.2m, Heating = true, TempThreshold = 50 });
                testSteps.Add(new TestStep { DutyCycle = 0.5m, Heating = true, TempThreshold = 90, MaxTime = 12 });
                testSteps.Add(new TestStep { DutyCycle = 0.1m, Heating = true, TempThreshold = 70 });
                testSteps.Add(new TestStep { DutyCycle = 0.5m, Heating = false, TempThreshold = 40 });
                testSteps.Add(new TestStep { DutyCycle = 0.1m, Heating = true, TempThreshold = 55 });
                testSteps.Add(new TestStep { DutyCycle = 0, Heating = true, TempThreshold = 70 });
                foreach (TestStep step in testSteps)
                {
                    board.SetTECDutyCycle(step.DutyCycle, step.Heating, -1);
                    board.SetHeaterRingDutyCycle(step.HeaterDutyCycle);
                    int startTime = Environment.TickCount;
                    // A step ends once the chuck is within 4 degrees of its threshold. With a
                    // threshold of 50, a reading of 47 ends it at once, while 45 keeps polling
                    // every 250 ms until MaxTime, for example 20 s, or 20000 ms, has passed.
                    while (Math.Abs(lastChuckTemp - step.TempThreshold) > 4)
                    {
                        Thread.Sleep(250);
                        if (Environment.TickCount - startTime > step.MaxTime * 1000)
                        {
                            break;
                        }
                    }
                }
                // isTesting is cleared before the file is written, so the handler stops adding
                // samples; the list is also locked while it is written.
                isTesting = false;
                board.SetTempControllerMode(TempControllerMode.Off);
                board.SetHeaterRingDutyCycle(0);
                board.SetTECDutyCycle(0, true, -1);
                DateTime now = DateTime.Now;
                string dir = Path.Combine(PathManager.USBKeyPath, "Tests");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // The name holds the serial number, day, month, year, hour and minute, so two
                // tests in the same minute share a name, and File.CreateText replaces the earlier
                // file.
                using (StreamWriter sw = File.CreateText(Path.Combine(dir, string.Format("test_{0}_{1}_{2}_{3}_{4}_{5}.txt",
                    context.SoftwareConfiguration.SerialNumber, now.Day, now.Month, now.Year, now.Hour, now.Minute))))
                {
                    lock (records)
                    {
                        foreach (TempRecord record in records)
                        {
                            sw.WriteLine("{0},{1},{2},{3},{4}", record.Timestamp, record.ChuckTemp, record.HeatsinkTemp, record.DutyCycle, record.HeaterDutyCycle);
                        }
                    }
                }
                this.BeginInvoke(new MethodInvoker(delegate()
                {
                    statusLabel.Text = "Test done";
                }));
            }
            catch (ThreadAbortException) { isTesting = false; }
            catch (Exception ex)
            {
                // The outputs are turned off and the failure is reported as a major error.
                isTesting = false;
                // Here isTesting is already false, so StopTest does not abort this thread; it only
                // switches the outputs off.
                StopTest();
                context.LastException = ex;
                context.LastErrorTitle = "Unable to run test";
                context.LastError = ex.ToString();
                context.Executor.QueueEvent(TCEvents.MajorError);
            }
        }

        void StartTest()
        {
            // A test already running keeps its worker; a second one would drive the board too.
            if (isTesting)
                return;
            try
            {
                // The outputs are put in the off state before the worker starts, so each test
                // begins from idle outputs.
                if (board != null)
                {
                    board.SetTempControllerDisplayMode(0, 1);
                    board.SetTempControllerMode(TempControllerMode.Off);
                    board.SetHeaterRingDutyCycle(0);
                    board.SetTECDutyCycle(0, true, -1);
                }
                statusLabel.Text = "Testing...";
                // Samples that arrive between here and the worker's first Clear are dropped.
                isTesting = true;
                testThread = new Thread(new ThreadStart(TestThread));
                testThread.Start();
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastErrorTitle = "Unable to start test";
                context.LastError = ex.ToString();
                context.Executor.QueueEvent(TCEvents.MajorError);
            }
        }

        void StopTest()
        {
            try
            {
                if (isTesting)
                {
                    // The worker's ThreadAbortException handler also clears isTesting. The outputs
                    // below are turned off whether or not a test was running.
                    testThread.Abort();
                    statusLabel.Text = "Test stopped";
                }
                isTesting = false;
                if (board != null)
                {
                    board.SetTempControllerMode(TempControllerMode.Off);
                    board.SetHeaterRingDutyCycle(0);
                    board.SetTECDutyCycle(0, true, -1);
                }
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastErrorTitle = "Unable to stop test";
                context.LastError = ex.ToString();
                context.Executor.QueueEvent(TCEvents.MajorError);
            }
        }

        private void backButton_Click_1(object sender, EventArgs e)
        {
            // Any running test is stopped and the outputs are switched off before leaving the
            // screen.
            StopTest();
            context.Executor.QueueEvent(GUIEvents.Back);
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // The test is refused without a thumbdrive because its results are written to
            // PathManager.USBKeyPath.
            if (!context.ProtocolManager.SearchOnlyForThumbdrive())
            {
                statusLabel.Text = "No USB thumbdrive found";
                return;
            }
            StartTest();
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            StopTest();
        }
	}
}
