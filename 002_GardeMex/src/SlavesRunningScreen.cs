/*
 * Displays the running protocol's summary and a time progress bar on the master, refreshed from
 * the shared context. When switched in, UpdateScreen loads the protocol into the viewer. On every
 * call it reads the current instruction's segment and slice, and tells the viewer about the active
 * slice only when either index changed since the last call. ShowScreen resets the remembered
 * indices, so the first update after showing always repaints the active slice. Exceptions in
 * either method are shown in a message box instead of propagating.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GardeMex
{
	/// <summary>
	/// A screen showing the progress of a protocol being run
	/// </summary>
	public class SlavesRunningScreen : MasterModePage
	{
		private int CurrentSliceIndex;
		private int CurrentSegIndex;
		/// <summary>
		/// The last indices start at -1 so the first comparison in UpdateScreen differs from any
		/// non-negative segment or slice index.
		/// </summary>
		private int LastSliceIndex;
		private int LastSegIndex;
		private System.ComponentModel.IContainer components = null;
		private MobileUI.FluidTCProgressBar progressBar;
		private ProtocolSummaryViewer protocolSummaryViewer;

        public SlavesRunningScreen()
        {
            InitializeComponent();

            CurrentSegIndex = 0;
            CurrentSliceIndex = 0;
            LastSegIndex = -1;
            LastSliceIndex = -1;
        }

        public override void ShowScreen()
        {
            try
            {
                // Without this reset, a screen hidden at segment 2, slice 3 and shown again while
                // still at 2/3 would compare equal and never mark the active slice.
                LastSegIndex = -1;
                LastSliceIndex = -1;
                base.ShowScreen();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        public override void UpdateScreen(bool isSwitching)
        {
            try
            {
                if (isSwitching)
                {
                    // With no current protocol the viewer keeps whatever it showed before.
                    if (context.CurrentProtocol != null)
                    {
                        protocolSummaryViewer.LoadProtocol(context.CurrentProtocol, context.RampRatesConfiguration.Rates);
                    }
                }

                if (context.TcState.CurrentInstruction != null)
                {
                    CurrentSegIndex = context.TcState.CurrentInstruction.Location.OriginalProtocolSegmentIndex;
                    CurrentSliceIndex = context.TcState.CurrentInstruction.Location.OriginalProtocolSliceIndex;

                    // Only a move to a new slice or segment repaints the viewer. For example,
                    // going from 1/4 to 1/5 updates it, while repeated calls at 1/5 do nothing.
                    if (CurrentSliceIndex != LastSliceIndex || CurrentSegIndex != LastSegIndex)
                    {
                        protocolSummaryViewer.UpdateActiveSlice(CurrentSegIndex, CurrentSliceIndex,
                        context.TcState.CurrentInstruction.Location.OriginalProtocolRepeat);

                        LastSliceIndex = CurrentSliceIndex;
                        LastSegIndex = CurrentSegIndex;
                    }
                }

                // Start and remaining times are written only when an estimated time exists;
                // otherwise the bar keeps its previous times.
                if (context.QUAROTO.ProtocolEstimatedTime != null)
                {
                    progressBar.StartTime = context.ProtocolStartTime;
                    TimeSpan? remainingTime = context.QUAROTO.ProtocolRemainingTime;
                    // Without a remaining-time value, the bar falls back to the planned total
                    // duration. For example, a start of 10:00 and an end of 11:30 gives 1:30.
                    if (remainingTime != null)
                    {
                        progressBar.RemainingTime = (TimeSpan)remainingTime;
                    }
                    else
                    {
                        progressBar.RemainingTime = context.ProtocolEndTime - context.ProtocolStartTime;
                    }
                }

                if (context.QUAROTO.CurrentProgress != null)
                {
                    // The progress bar keeps its last value while the context has no progress.
                    progressBar.Progress = (float)context.QUAROTO.CurrentProgress;
                }

                // Now is written on every call, even when no other value changed.
                progressBar.NowTime = DateTime.Now;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.progressBar = new MobileUI.FluidTCProgressBar();
            this.protocolSummaryViewer = new ProtocolSummaryViewer();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.progressBar.Location = new System.Drawing.Point(3, 295);
            this.progressBar.Name = "progressBar";
            this.progressBar.NowFont = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold);
            this.progressBar.NowTime = new System.DateTime(((long)(0)));
            this.progressBar.Progress = 0.5F;
            this.progressBar.RemainingTime = System.TimeSpan.Parse("00:00:00");
            this.progressBar.Size = new System.Drawing.Size(474, 30);
            this.progressBar.StartTime = new System.DateTime(((long)(0)));
            this.progressBar.TabIndex = 11;
            this.progressBar.Text = "fluidTCProgressBar1";
            // 
            // protocolSummaryViewer
            // 
            this.protocolSummaryViewer.Location = new System.Drawing.Point(3, 0);
            this.protocolSummaryViewer.Name = "protocolSummaryViewer";
            this.protocolSummaryViewer.Size = new System.Drawing.Size(634, 289);
            this.protocolSummaryViewer.TabIndex = 10;
            // 
            // SlavesRunningScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.protocolSummaryViewer);
            this.Name = "SlavesRunningScreen";
            this.Size = new System.Drawing.Size(640, 325);
            this.ResumeLayout(false);
		}
		#endregion




    }
}
