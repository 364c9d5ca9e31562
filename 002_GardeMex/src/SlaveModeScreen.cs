/*
 * Status page for a unit in worker mode. It shows the network name and who holds the control lock,
 * and, while a protocol runs, a summary of that protocol with its active slice and a progress bar.
 * ShowScreen resets the remembered protocol to null and the remembered slice and segment indexes
 * to -1, so the next UpdateScreen reloads and highlights everything. UpdateScreen compares against
 * these remembered values: the viewer reloads only when the current protocol differs, and
 * highlights again only when the segment or slice index moves. When the status is not
 * RunningProtocol, both views are hidden and the viewer is cleared once.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;

using MobileUI;
using StateMachine;

namespace GardeMex
{
    public class SlaveModeScreen : OverlayHalfScreenControl
	{
		private int CurrentSliceIndex;
        private int CurrentSegIndex;
        /// <summary>
        /// -1 marks that nothing is highlighted yet, so a first instruction at segment 0, slice 0
        /// still differs and gets highlighted.
        /// </summary>
        private int LastSliceIndex;
        private int LastSegIndex;

        /// <summary>
        /// Protocol last loaded into the summary viewer; null means the viewer holds nothing to
        /// clear.
        /// </summary>
        private Protocol lastProtocol;

        private IContainer components;
        private FluidLabel labelUserName;
        private FluidIconButton exitModeButton;
        private PictureBox footer;
        private FluidLabel fluidLabel1;
        private FluidLabel nameLabel;
        private FluidLabel labelCurrentLock;
        private FluidLabel labelRunningScript;
        private FluidTCProgressBar progressBar;
        private ProtocolSummaryViewer protocolSummaryViewer;

		public SlaveModeScreen()
		{
			InitializeComponent();

            CurrentSegIndex = 0;
            CurrentSliceIndex = 0;
            LastSegIndex = -1;
            LastSliceIndex = -1;
            lastProtocol = null;
		}

		public override void ShowScreen()
		{
			base.ShowScreen();
            nameLabel.Text = context.NetworkConfiguration.NetworkName;

            LastSegIndex = -1;
            LastSliceIndex = -1;
            lastProtocol = null;
		}

		public override void UpdateScreen()
		{
            base.UpdateScreen();

            // Only the address decides between controlled and standalone. A null or empty name
            // shows as "[No name]": an address set with name "" gives "currently controlled use by
            // [No name]".
            string lockAddr = context.CurrentLockRequesterAddress;
            string lockName = context.CurrentLockRequesterName;
            labelCurrentLock.Text = (lockAddr != null)
                ? "currently controlled use by " + (string.IsNullOrEmpty(lockName) ? "[No name]" : lockName)
                : "standalone";

            if (context.Executor.CurrentSlaveStatus == SlaveStatus.RunningProtocol)
            {
                if (!progressBar.Visible)
                    progressBar.Visible = true;

                if (!protocolSummaryViewer.Visible)
                    protocolSummaryViewer.Visible = true;

                if (context.CurrentProtocol != null && lastProtocol != context.CurrentProtocol)
                {
                    protocolSummaryViewer.LoadProtocol(context.CurrentProtocol, context.RampRatesConfiguration.Rates);
                    lastProtocol = context.CurrentProtocol;
                }

                // The highlight uses the original protocol segment index, slice index and repeat
                // from the current instruction's location. With no current instruction, the
                // previous highlight stays.
                if (context.TcState.CurrentInstruction != null)
                {
                    CurrentSegIndex = context.TcState.CurrentInstruction.Location.OriginalProtocolSegmentIndex;
                    CurrentSliceIndex = context.TcState.CurrentInstruction.Location.OriginalProtocolSliceIndex;

                    if (CurrentSliceIndex != LastSliceIndex || CurrentSegIndex != LastSegIndex)
                    {
                        protocolSummaryViewer.UpdateActiveSlice(CurrentSegIndex, CurrentSliceIndex,
                            context.TcState.CurrentInstruction.Location.OriginalProtocolRepeat);
                        LastSliceIndex = CurrentSliceIndex;
                        LastSegIndex = CurrentSegIndex;
                    }
                }

                // Times are set only when an estimated time exists. If the remaining time is null,
                // it falls back to ProtocolEndTime minus ProtocolStartTime: a start at 10:00 and
                // an end at 10:45 give 45 minutes.
                if (context.QUAROTO.ProtocolEstimatedTime != null)
                {
                    progressBar.StartTime = context.ProtocolStartTime;
                    if (context.QUAROTO.ProtocolRemainingTime != null)
                        progressBar.RemainingTime = (TimeSpan)context.QUAROTO.ProtocolRemainingTime;
                    else
                        progressBar.RemainingTime = context.ProtocolEndTime - context.ProtocolStartTime;
                }
                if (context.QUAROTO.CurrentProgress != null)
                    progressBar.Progress = (float)context.QUAROTO.CurrentProgress;
                // NowTime is refreshed on every update, and Progress becomes 0 when
                // CurrentProgress is null.
                progressBar.NowTime = DateTime.Now;
                progressBar.Progress = context.QUAROTO.CurrentProgress != null ? (float)context.QUAROTO.CurrentProgress : 0;
            }
            else
            {
                if (progressBar.Visible)
                    progressBar.Visible = false;

                if (protocolSummaryViewer.Visible)
                    protocolSummaryViewer.Visible = false;

                // lastProtocol is set to null here, so later idle updates skip the clear and it
                // runs once per stop.
                if (lastProtocol != null)
                {
                    protocolSummaryViewer.ClearProtocol();
                    lastProtocol = null;
                }
            }
		}

		private void exitModeButton_Click(object sender, EventArgs e)
		{
			context.GUI.AppendEvent(GUIEvents.ExitSlaveMode);
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SlaveModeScreen));
            this.labelUserName = new FluidLabel();
            this.exitModeButton = new FluidIconButton();
            this.footer = new PictureBox();
            this.fluidLabel1 = new FluidLabel();
            this.nameLabel = new FluidLabel();
            this.labelCurrentLock = new FluidLabel();
            this.labelRunningScript = new FluidLabel();
            this.progressBar = new FluidTCProgressBar();
            this.protocolSummaryViewer = new ProtocolSummaryViewer();
            this.SuspendLayout();
            // 
            // labelUserName
            // 
            this.labelUserName.BackColor = Color.White;
            this.labelUserName.FitBackgroundImage = false;
            this.labelUserName.Font = new Font("Arial", 11F, FontStyle.Bold);
            this.labelUserName.HorizontalAlignment = StringAlignment.Near;
            this.labelUserName.IsError = false;
            this.labelUserName.Location = new Point(75, 363);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new Size(197, 23);
            this.labelUserName.TabIndex = 19;
            this.labelUserName.Text = "Worker mode user";
            this.labelUserName.UseForeColor = false;
            this.labelUserName.VerticalAlignment = StringAlignment.Center;
            // 
            // exitModeButton
            // 
            this.exitModeButton.Location = new Point(549, 329);
            this.exitModeButton.Name = "exitModeButton";
            this.exitModeButton.Size = new Size(88, 76);
            this.exitModeButton.TabIndex = 18;
            this.exitModeButton.Text = "EXIT";
            this.exitModeButton.Click += new EventHandler(this.exitModeButton_Click);
            // 
            // footer
            // 
            this.footer.Image = ((Image)(resources.GetObject("footer.Image")));
            this.footer.Location = new Point(0, 345);
            this.footer.Name = "footer";
            this.footer.Size = new Size(640, 60);
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = Color.White;
            this.fluidLabel1.FitBackgroundImage = false;
            this.fluidLabel1.Font = new Font("Arial", 20F, FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = StringAlignment.Near;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new Point(3, 3);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.Size = new Size(184, 43);
            this.fluidLabel1.TabIndex = 24;
            this.fluidLabel1.Text = "Worker Mode";
            this.fluidLabel1.UseForeColor = false;
            this.fluidLabel1.VerticalAlignment = StringAlignment.Near;
            // 
            // nameLabel
            // 
            this.nameLabel.BackColor = Color.White;
            this.nameLabel.FitBackgroundImage = false;
            this.nameLabel.Font = new Font("Arial", 48F, FontStyle.Bold);
            this.nameLabel.HorizontalAlignment = StringAlignment.Far;
            this.nameLabel.IsError = false;
            this.nameLabel.Location = new Point(404, 3);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(221, 116);
            this.nameLabel.TabIndex = 24;
            this.nameLabel.Text = "1";
            this.nameLabel.UseForeColor = false;
            this.nameLabel.VerticalAlignment = StringAlignment.Center;
            // 
            // labelCurrentLock
            // 
            this.labelCurrentLock.BackColor = Color.White;
            this.labelCurrentLock.FitBackgroundImage = false;
            this.labelCurrentLock.Font = new Font("Arial", 14F, FontStyle.Bold);
            this.labelCurrentLock.HorizontalAlignment = StringAlignment.Near;
            this.labelCurrentLock.IsError = false;
            this.labelCurrentLock.Location = new Point(3, 52);
            this.labelCurrentLock.Name = "labelCurrentLock";
            this.labelCurrentLock.Size = new Size(423, 29);
            this.labelCurrentLock.TabIndex = 24;
            this.labelCurrentLock.Text = "Standalone";
            this.labelCurrentLock.UseForeColor = false;
            this.labelCurrentLock.VerticalAlignment = StringAlignment.Near;
            // 
            // labelRunningScript
            // 
            this.labelRunningScript.BackColor = Color.White;
            this.labelRunningScript.FitBackgroundImage = false;
            this.labelRunningScript.Font = new Font("Arial", 14F, FontStyle.Bold);
            this.labelRunningScript.HorizontalAlignment = StringAlignment.Near;
            this.labelRunningScript.IsError = false;
            this.labelRunningScript.Location = new Point(123, 174);
            this.labelRunningScript.Name = "labelRunningScript";
            this.labelRunningScript.Size = new Size(395, 74);
            this.labelRunningScript.TabIndex = 24;
            this.labelRunningScript.UseForeColor = false;
            this.labelRunningScript.VerticalAlignment = StringAlignment.Near;
            this.labelRunningScript.Visible = false;
            // 
            // progressBar
            // 
            this.progressBar.Font = new Font("Arial", 11F, FontStyle.Bold);
            this.progressBar.Location = new Point(3, 309);
            this.progressBar.Name = "progressBar";
            this.progressBar.NowFont = new Font("Arial", 8F, FontStyle.Bold);
            this.progressBar.NowTime = new DateTime(((long)(0)));
            this.progressBar.Progress = 0.5F;
            this.progressBar.RemainingTime = TimeSpan.Parse("00:00:00");
            this.progressBar.Size = new Size(474, 30);
            this.progressBar.StartTime = new DateTime(((long)(0)));
            this.progressBar.TabIndex = 29;
            this.progressBar.Text = "fluidTCProgressBar1";
            this.progressBar.Visible = false;
            // 
            // protocolSummaryViewer
            // 
            this.protocolSummaryViewer.Location = new Point(3, 87);
            this.protocolSummaryViewer.Name = "protocolSummaryViewer";
            this.protocolSummaryViewer.Size = new Size(634, 216);
            this.protocolSummaryViewer.TabIndex = 28;
            this.protocolSummaryViewer.Visible = false;
            // 
            // SlaveModeScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.protocolSummaryViewer);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.labelRunningScript);
            this.Controls.Add(this.labelCurrentLock);
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.exitModeButton);
            this.Controls.Add(this.footer);
            this.Name = "SlaveModeScreen";
            this.Size = new Size(640, 405);
            this.ResumeLayout(false);
        }
	}
}
