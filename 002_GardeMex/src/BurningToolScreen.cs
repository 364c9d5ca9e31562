/*
 * Runs a timed burn on the controller board. The two start buttons set a time limit in minutes,
 * then start the board and a one-minute timer. Each tick adds the current run to the total read
 * from the registry, shows both times, writes the total back and stops the run once the limit is
 * passed. While the screen is shown it listens for board messages and displays the temperatures
 * from "rtd" messages along with a measured interval. StopBurning is the one path that switches
 * the board off: the stop button, the exit button and the timer all use it, and board or vacuum
 * failures go to the app context as a major error.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using MobileUI;
using ZaltaDex;

namespace GardeMex
{
    public class BurningToolScreen : FullScreenControl
    {
        /// <summary>
        /// Limit for one run, in minutes. Both start buttons overwrite it with 720 or 1440 before
        /// the run begins, and the tick compares the run's minutes against it.
        /// </summary>
        int burnMaxTime = 120; // 2 hours
        /// <summary>
        /// Resolved once, on the first showing, from context.QUAROTO. It stays null when that is
        /// not a TCController, and then start and stop change only the timing, not the hardware.
        /// </summary>
        private TCBoard board;
        private System.DateTime startDate;
        /// <summary>
        /// Total minutes stored in the registry when the run started. The tick adds the current run
        /// to it, so the stored total grows across runs.
        /// </summary>
        private System.TimeSpan previousBurnTime;

        private System.ComponentModel.IContainer components;
        private MobileUI.FluidButton backButton;
        private MobileUI.FluidButton startButton;
        private MobileUI.FluidButton stopButton;
        private MobileUI.FluidLabel timeLabel;
        private Timer burnTimer;
        private MobileUI.FluidLabel totalTimeLabel;
        private MobileUI.FluidLabel valuesLabel;
        private bool isBurning;
        private MobileUI.FluidButton startButton2;
        private int saveTickCount;
        /// <summary>
        /// Time of the last fall below 60 in the "rtd" reading. It starts as the default DateTime,
        /// so the first measured interval is far over 20 s and shows as 0.
        /// </summary>
        private DateTime last60;
        private MobileUI.FluidSimpleGrayButton vacuumOffButton;
        private MobileUI.FluidSimpleGrayButton vacuumOnButton;
        /// <summary>
        /// Set by a reading above 60 and cleared when the next reading below 60 measures the
        /// interval, so each rise and fall is timed once.
        /// </summary>
        private bool calcIntv;
        private decimal intv;

        public BurningToolScreen()
        {
            InitializeComponent();

            burnTimer = new Timer();
            // Windows Forms timer, so it ticks once a minute on the UI thread and can set the
            // labels directly.
            burnTimer.Interval = 60 * 1000;
            burnTimer.Enabled = false;
            burnTimer.Tick += new System.EventHandler(burnTimer_Tick);
        }

        private void burnTimer_Tick(object sender, System.EventArgs e)
        {
            // Example: 90 stored minutes plus a run of 30 min 20 s gives a total of 2 h 0 min, and
            // 120 is written as the DWord total. The int casts drop fractions of a minute.
            System.TimeSpan currentBurnTime = System.DateTime.Now - startDate;

            System.TimeSpan totalTime = currentBurnTime.Add(previousBurnTime);
            this.totalTimeLabel.Text = string.Format("Total burned time: {0} h {1} min", (int)totalTime.TotalHours, totalTime.Minutes);
            this.timeLabel.Text = string.Format("Current burned time: {0} h {1} min", (int)currentBurnTime.TotalHours, currentBurnTime.Minutes);
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Pelmemex\\TCApplication", "TotalBurnTime", (int)totalTime.TotalMinutes, RegistryValueKind.DWord);

            // saveTickCount runs 0..21, so SaveRegistry runs on every 22nd tick, about every 22
            // minutes; StopBurning also saves.
            if (saveTickCount > 20)
            {
                RootForm.SaveRegistry();
                saveTickCount = 0;
            }
            else
            {
                saveTickCount++;
            }

            // With the 12-hour button the limit is 720, so the run stops on the first tick after
            // 720 minutes of this run. The check looks only at the current run, never at the
            // total.
            if (currentBurnTime.TotalMinutes > burnMaxTime)
            {
                StopBurning();
            }
        }

        public override void ShowScreen()
        {
            base.ShowScreen();

            // Get device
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

            // Subscribes on every showing. HideScreen removes a new delegate for the same method
            // and instance, which delegate equality matches, so handlers do not pile up.
            if (board != null)
            {
                board.MessageReceived += new FirmwareInterface.MessageReceivedEventHandler(Board_MessageReceived);
                try
                {
                    board.SetTempControllerDisplayMode(0, 8);
                }
                catch { }
            }

            // A missing value or key reads as 0 minutes.
            this.previousBurnTime = new System.TimeSpan(0, (int)(Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Pelmemex\\TCApplication", "TotalBurnTime", 0) ?? 0), 0);
            this.totalTimeLabel.Text = string.Format("Total burned time: {0} h {1} min", (int)this.previousBurnTime.TotalHours, this.previousBurnTime.Minutes);
            this.timeLabel.Text = "Current burned time: N/A";
        }

        public override void HideScreen()
        {
            // Hiding does not stop a running burn or its timer; only StopBurning does that.
            if (board != null)
            {
                board.MessageReceived -= new FirmwareInterface.MessageReceivedEventHandler(Board_MessageReceived);
                try
                {
                    // As on showing, a failure here is ignored so the screen still hides.
                    board.SetTempControllerDisplayMode(-1, 8);
                }
                catch { }
            }
            base.HideScreen();
        }

        private void Board_MessageReceived(object sender, FirmwareInterface.MessageEventArgs e)
        {
            if (e.Message.Name == "rtd")
            {
                decimal tc;
                // Parameters 1 to 4 are read as decimals. Any failure reading them lands in the
                // catch, which shows a placeholder text instead of values.
                try
                {
                    tc = (e.Message.Parameters[1] as FirmwareInterface.DecimalParameter).Value;
                    if (tc > 60.0M)
                    {
                        calcIntv = true;
                    }
                    // Example: readings of 61 then 59 arm and then fire. If the previous fall
                    // below 60 was 8 s earlier, intv is 8 and shows as "8.0". Negative gaps or
                    // gaps over 20 s show as 0.0.
                    if (calcIntv && tc < 60.0M)
                    {
                        intv = (decimal)(DateTime.Now - last60).TotalSeconds;
                        last60 = System.DateTime.Now;
                        calcIntv = false;
                        if ((intv < 0.0M) || (intv > 20))
                        {
                            intv = 0.0M;
                        }
                    }
                    string s = string.Format("Tc:{0} Th:{1} D:{2} H:{3} I:{4}",
                                             tc,
                                             (e.Message.Parameters[2] as FirmwareInterface.DecimalParameter).Value,
                                             (e.Message.Parameters[3] as FirmwareInterface.DecimalParameter).Value,
                                             (e.Message.Parameters[4] as FirmwareInterface.DecimalParameter).Value,
                                             intv.ToString("#0.0"));
                    // BeginInvoke queues the label change onto the control's thread without
                    // waiting, whichever thread raises the event.
                    this.BeginInvoke(
                        new MethodInvoker(delegate() { this.valuesLabel.Text = s; })
                        );
                }
                catch
                {
                    this.BeginInvoke(
                        new MethodInvoker(delegate() { this.valuesLabel.Text = "[Invalid temperatures]"; })
                        );
                }
            }
        }

        private void backButton_Click_1(object sender, System.EventArgs e)
        {
            // Stops before queuing Back, so leaving by EXIT first runs the full stop sequence.
            this.StopBurning();
            context.Executor.QueueEvent(GUIEvents.Back);
        }

        private void StopBurning()
        {
            this.isBurning = false;
            this.burnTimer.Enabled = false;
            // Runs before any board call, so it still happens if switching the hardware off
            // throws.
            RootForm.SaveRegistry();
            try
            {
                if (board != null)
                {
                    board.SetTECDutyCycle(0M, true, -1);
                    board.SetTempControllerMode(FirmwareInterface.TempControllerMode.Off);
                    board.SetTECDutyCycle(0M, true, -1);
                    board.SetHeaterRingDutyCycle(0M);
                    board.SetPower(false);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through the context and the MajorError event rather than
                // thrown. isBurning and the timer are already off by then.
                context.LastException = ex;
                context.LastErrorTitle = "Unable to stop burning";
                context.LastError = ex.ToString();
                context.Executor.QueueEvent(TCEvents.MajorError);
            }
        }

        private void StartBurning()
        {
            try
            {
                if (board != null)
                {
                    // Power goes on before Burn mode and the 0.125 heater duty are set. If any
                    // board call throws, startDate, the total and the timer stay unchanged and no
                    // run begins.
                    board.SetTempControllerDisplayMode(0, 8);
                    board.SetPower(true);
                    board.SetTempControllerMode(FirmwareInterface.TempControllerMode.Burn);
                    board.SetHeaterRingDutyCycle(0.125M);
                }
                this.startDate = System.DateTime.Now;
                // Re-read here rather than kept from ShowScreen, so a total written by an earlier
                // run on this screen is included.
                this.previousBurnTime = new System.TimeSpan(0, (int)(Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Pelmemex\\TCApplication", "TotalBurnTime", 0) ?? 0), 0);
                this.isBurning = true;
                // Starting while a run is going resets startDate and re-reads the total, which
                // already holds the minutes written by the last tick.
                this.burnTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastErrorTitle = "Unable to start burning";
                context.LastError = ex.ToString();
                context.Executor.QueueEvent(TCEvents.MajorError);
            }

        }

        private void startButton_Click(object sender, System.EventArgs e)
        {
            // Both start buttons share this handler, and the sender picks the limit: 1440 minutes
            // for the 24-hour button, 720 for any other sender.
            if (sender == startButton2)
            {
                burnMaxTime = 24 * 60;
            }
            else
            {
                burnMaxTime = 12 * 60;
            }
            StartBurning();
        }

        private void stopButton_Click(object sender, System.EventArgs e)
        {
            StopBurning();
        }

        private void vacuumOffButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Uses context.QUAROTO directly rather than the board field, so it does not depend
                // on board being resolved. Failures become a MajorError like the burn calls.
                context.QUAROTO.SwitchVacuum(false);
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastErrorTitle = "Unable to switch vacuum";
                context.LastError = ex.ToString();
                context.Executor.QueueEvent(TCEvents.MajorError);
            }
        }

        private void vacuumOnButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                context.QUAROTO.SwitchVacuum(true);
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastErrorTitle = "Unable to switch vacuum";
                context.LastError = ex.ToString();
                context.Executor.QueueEvent(TCEvents.MajorError);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((components != null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed 640x480 layout. Both start buttons are wired to startButton_Click,
        /// which tells them apart by sender.
        /// </summary>
        private void InitializeComponent()
        {
            this.backButton = new MobileUI.FluidButton();
            this.startButton = new MobileUI.FluidButton();
            this.stopButton = new MobileUI.FluidButton();
            this.timeLabel = new MobileUI.FluidLabel();
            this.totalTimeLabel = new MobileUI.FluidLabel();
            this.valuesLabel = new MobileUI.FluidLabel();
            this.startButton2 = new MobileUI.FluidButton();
            this.vacuumOffButton = new MobileUI.FluidSimpleGrayButton();
            this.vacuumOnButton = new MobileUI.FluidSimpleGrayButton();
            this.SuspendLayout();

            this.backButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.backButton.Location = new System.Drawing.Point(430, 385);
            this.backButton.MultiLines = false;
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(210, 95);
            this.backButton.TabIndex = 2;
            this.backButton.Text = "EXIT";
            this.backButton.Click += new System.EventHandler(this.backButton_Click_1);

            this.startButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.startButton.Location = new System.Drawing.Point(15, 26);
            this.startButton.MultiLines = false;
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(289, 95);
            this.startButton.TabIndex = 2;
            this.startButton.Text = "START 12H BURNING";
            this.startButton.Click += new System.EventHandler(this.startButton_Click);

            this.stopButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.stopButton.Location = new System.Drawing.Point(194, 127);
            this.stopButton.MultiLines = false;
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(253, 95);
            this.stopButton.TabIndex = 2;
            this.stopButton.Text = "STOP BURNING";
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);

            this.timeLabel.BackColor = System.Drawing.Color.White;
            this.timeLabel.BackgroundImage = null;
            this.timeLabel.DisabledBackgroundImage = null;
            this.timeLabel.FitBackgroundImage = false;
            this.timeLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.timeLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.timeLabel.IsError = false;
            this.timeLabel.Location = new System.Drawing.Point(228, 254);
            this.timeLabel.Name = "timeLabel";
            this.timeLabel.PressedBackgroundImage = null;
            this.timeLabel.Size = new System.Drawing.Size(362, 31);
            this.timeLabel.TabIndex = 3;
            this.timeLabel.Text = "Current burned time: N/A";
            this.timeLabel.UseForeColor = false;
            this.timeLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;

            this.totalTimeLabel.BackColor = System.Drawing.Color.White;
            this.totalTimeLabel.BackgroundImage = null;
            this.totalTimeLabel.DisabledBackgroundImage = null;
            this.totalTimeLabel.FitBackgroundImage = false;
            this.totalTimeLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.totalTimeLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.totalTimeLabel.IsError = false;
            this.totalTimeLabel.Location = new System.Drawing.Point(228, 289);
            this.totalTimeLabel.Name = "totalTimeLabel";
            this.totalTimeLabel.PressedBackgroundImage = null;
            this.totalTimeLabel.Size = new System.Drawing.Size(362, 31);
            this.totalTimeLabel.TabIndex = 3;
            this.totalTimeLabel.Text = "Total burned time: N/A";
            this.totalTimeLabel.UseForeColor = false;
            this.totalTimeLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;

            this.valuesLabel.BackColor = System.Drawing.Color.White;
            this.valuesLabel.BackgroundImage = null;
            this.valuesLabel.DisabledBackgroundImage = null;
            this.valuesLabel.FitBackgroundImage = false;
            this.valuesLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.valuesLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.valuesLabel.IsError = false;
            this.valuesLabel.Location = new System.Drawing.Point(15, 411);
            this.valuesLabel.Name = "valuesLabel";
            this.valuesLabel.PressedBackgroundImage = null;
            this.valuesLabel.Size = new System.Drawing.Size(409, 66);
            this.valuesLabel.TabIndex = 3;
            this.valuesLabel.UseForeColor = false;
            this.valuesLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;
            
            this.startButton2.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.startButton2.Location = new System.Drawing.Point(323, 26);
            this.startButton2.MultiLines = false;
            this.startButton2.Name = "startButton2";
            this.startButton2.Size = new System.Drawing.Size(275, 95);
            this.startButton2.TabIndex = 2;
            this.startButton2.Text = "START 24H BURNING";
            this.startButton2.Click += new System.EventHandler(this.startButton_Click);
            
            this.vacuumOffButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.vacuumOffButton.Location = new System.Drawing.Point(15, 244);
            this.vacuumOffButton.Name = "vacuumOffButton";
            this.vacuumOffButton.Size = new System.Drawing.Size(120, 66);
            this.vacuumOffButton.TabIndex = 5;
            this.vacuumOffButton.Text = "Vacuum OFF";
            this.vacuumOffButton.Click += new System.EventHandler(this.vacuumOffButton_Click);

            this.vacuumOnButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.vacuumOnButton.Location = new System.Drawing.Point(15, 172);
            this.vacuumOnButton.Name = "vacuumOnButton";
            this.vacuumOnButton.Size = new System.Drawing.Size(120, 66);
            this.vacuumOnButton.TabIndex = 4;
            this.vacuumOnButton.Text = "Vacuum ON";
            this.vacuumOnButton.Click += new System.EventHandler(this.vacuumOnButton_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96.0F, 96.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.vacuumOffButton);
            this.Controls.Add(this.vacuumOnButton);
            this.Controls.Add(this.valuesLabel);
            this.Controls.Add(this.totalTimeLabel);
            this.Controls.Add(this.timeLabel);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.startButton2);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.backButton);
            this.Name = "BurningToolScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);
        }
    }
}
