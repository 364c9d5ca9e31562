/*
 * Shows a running protocol: a summary with the active slice highlighted, a progress bar, and pause
 * and abort images. UpdateScreen maps the executor's run status to the events the two image clicks
 * will queue, recomputing only when the status changes or isSwitching is true. It then highlights
 * the current instruction's slice only when it changes, and feeds times and progress to the bar.
 * ShowScreen clears the cached status, events and last indices so the next update redoes
 * everything, and EnableActionButtons forces that recompute.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MobileUI;

namespace GardeMex
{
	public class RunningScreen : HalfScreenControl
	{
		private System.ComponentModel.IContainer components = null;

		private ProtocolSummaryViewer protocolSummaryViewer;

		private FluidSimpleGrayButton abortButton;

		private FluidTCProgressBar progressBar;
		/// <summary>
		/// Null forces the next UpdateScreen to recompute the button events.
		/// </summary>
		private ProtocolRunStatus? lastStatus = null;
		private PictureBox abortImage;
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		
		/// <summary>
		/// Null means a click on the matching image does nothing.
		/// </summary>
		private string abortTriggerEvent = null;
		private string pauseTriggerEvent = null;

		int CurrentSliceIndex;
		int CurrentSegIndex;
		
		/// <summary>
		/// -1 never equals a real index, so the first update after ShowScreen always pushes the
		/// active slice.
		/// </summary>
		int LastSliceIndex;
		int LastSegIndex;
	
		public RunningScreen()
		{
			InitializeComponent();
			CurrentSegIndex = 0;
			CurrentSliceIndex = 0;
			LastSegIndex = -1;
			LastSliceIndex = -1;
		}

		public override void ShowScreen()
		{
			base.ShowScreen();
			
			lastStatus = null;
			abortTriggerEvent = null;
			pauseTriggerEvent = null;
			
			if(context.CurrentProtocol != null)
			{
				protocolSummaryViewer.LoadProtocol( context.CurrentProtocol, context.RampRatesConfiguration.Rates );
			}
		
			LastSegIndex = -1;
			LastSliceIndex = -1;
		}

		public override void UpdateScreen(bool isSwitching)
		{
			ProtocolRunStatus status = context.Executor.CurrentProtocolRunStatus;
			if(lastStatus == null || lastStatus.Value != status || isSwitching)
			{
                abortTriggerEvent = null;
				pauseTriggerEvent = null;
				bool enabled = false;

				// Running: pause pauses and abort pauses then aborts. Paused and
				// ResumingLoadError: pause resumes and abort aborts. Error: abort cancels, with no
				// pause event. Transitional states and Idle leave both events null.
				switch (status)
				{
					case ProtocolRunStatus.Pausing:
						abortTriggerEvent = null;
	                    pauseTriggerEvent = null;
	                    enabled = false;
	                    break;

	                case ProtocolRunStatus.Paused:
						abortTriggerEvent = GUIEvents.AbortProtocol;
						pauseTriggerEvent = GUIEvents.ResumeProtocol;
						enabled = true;
						break;

					case ProtocolRunStatus.Running:
						abortTriggerEvent = GUIEvents.PauseAndAbortProtocol;
						pauseTriggerEvent = GUIEvents.PauseProtocol;
						enabled = true;
						break;

					case ProtocolRunStatus.LoadingProtocol:
						abortTriggerEvent = null;
						pauseTriggerEvent = null;
						enabled = false;
						break;

					case ProtocolRunStatus.Resuming:
						abortTriggerEvent = null;
						pauseTriggerEvent = null;
						enabled = false;
						break;

					case ProtocolRunStatus.ResumingLoadError:
						abortTriggerEvent = GUIEvents.AbortProtocol;
						pauseTriggerEvent = GUIEvents.ResumeProtocol;
						enabled = true;
						break;

					case ProtocolRunStatus.Aborting:
						abortTriggerEvent = null;
						pauseTriggerEvent = null;
						enabled = false;
						break;

					case ProtocolRunStatus.Finishing:
						abortTriggerEvent = null;
						pauseTriggerEvent = null;
						enabled = false;
						break;

					case ProtocolRunStatus.Error:
						abortTriggerEvent = GUIEvents.Cancel;
						pauseTriggerEvent = null;
						enabled = true;
						break;
					
					case ProtocolRunStatus.Idle:
					default:
					
						break;
				}
				
				abortImage.Visible = true;

				// Only the abort image's Enabled follows the status; the pause image is guarded
				// solely by its event being null.
				abortImage.Enabled = enabled;

				lastStatus = status;
			}

			if( context.TcState.CurrentInstruction != null )
			{
				CurrentSegIndex= context.TcState.CurrentInstruction.Location.OriginalProtocolSegmentIndex;
				CurrentSliceIndex = context.TcState.CurrentInstruction.Location.OriginalProtocolSliceIndex;
				// Repeat is passed along but not compared, so a change of repeat alone at the same
				// segment and slice does not refresh the viewer.
				if( CurrentSliceIndex != LastSliceIndex || CurrentSegIndex != LastSegIndex )
				{
					this.protocolSummaryViewer.UpdateActiveSlice(CurrentSegIndex, CurrentSliceIndex, context.TcState.CurrentInstruction.Location.OriginalProtocolRepeat);
					LastSliceIndex = CurrentSliceIndex;
					LastSegIndex = CurrentSegIndex;
				}
			}

			if(context.QUAROTO.ProtocolEstimatedTime != null)
			{  // Not using QUAROTO's start time.
				progressBar.StartTime = context.ProtocolStartTime;
				TimeSpan? remainingTime = context.QUAROTO.ProtocolRemainingTime;
				if(remainingTime != null)
				{
					progressBar.RemainingTime = remainingTime.Value;
				}
				else
				{
					// Without a remaining-time estimate, the full planned span is used; for
					// example a 10:00 start and 11:30 end give 1 h 30 min.
					progressBar.RemainingTime = context.ProtocolEndTime - context.ProtocolStartTime;
				}
			}
			
			float? progress = context.QUAROTO.CurrentProgress;
			// With no progress value the bar keeps its previous progress.
			if(progress != null)
			{
				progressBar.Progress = context.QUAROTO.CurrentProgress.Value;
			}
			
			progressBar.NowTime = DateTime.Now;
		}


		private void fluidButtonAbort_Click(object sender, EventArgs e)
		{
		    if (abortTriggerEvent != null)
		        context.Executor.QueueEvent(abortTriggerEvent);
		}

		private void fluidButtonPause_Click(object sender, EventArgs e)
		{
		    if (pauseTriggerEvent != null)
		        context.Executor.QueueEvent(pauseTriggerEvent);
		}

		public override void EnableActionButtons()
		{
			// true forces the status mapping to rerun even if the status is unchanged.
			this.UpdateScreen(true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Pause and abort are the PictureBox images whose Click events reach the handlers below.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunningScreen));
			this.protocolSummaryViewer = new ProtocolSummaryViewer();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.abortImage = new System.Windows.Forms.PictureBox();
			this.progressBar = new MobileUI.FluidTCProgressBar();
			this.abortButton = new MobileUI.FluidSimpleGrayButton();
			this.SuspendLayout();
			// 
			// protocolSummaryViewer
			// 
			this.protocolSummaryViewer.Location = new System.Drawing.Point(3, 3);
			this.protocolSummaryViewer.Name = "protocolSummaryViewer";
			this.protocolSummaryViewer.Size = new System.Drawing.Size(634, 326);
			this.protocolSummaryViewer.TabIndex = 7;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(0, 393);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(480, 12);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(480, 331);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(74, 74);
			this.pictureBox1.Click += new System.EventHandler(this.fluidButtonPause_Click);
			// 
			// abortImage
			// 
			this.abortImage.Image = ((System.Drawing.Image)(resources.GetObject("abortImage.Image")));
			this.abortImage.Location = new System.Drawing.Point(554, 331);
			this.abortImage.Name = "abortImage";
			this.abortImage.Size = new System.Drawing.Size(86, 74);
			this.abortImage.Click += new System.EventHandler(this.fluidButtonAbort_Click);
			// 
			// progressBar
			// 
			this.progressBar.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
			this.progressBar.Location = new System.Drawing.Point(4, 355);
			this.progressBar.Name = "progressBar";
			this.progressBar.NowFont = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold);
			this.progressBar.NowTime = new System.DateTime(((long)(0)));
			this.progressBar.Progress = 0.5F;
			this.progressBar.RemainingTime = System.TimeSpan.Parse("00:00:00");
			this.progressBar.Size = new System.Drawing.Size(474, 30);
			this.progressBar.StartTime = new System.DateTime(((long)(0)));
			this.progressBar.TabIndex = 9;
			this.progressBar.Text = "fluidTCProgressBar1";
			// 
			// abortButton
			// 
			this.abortButton.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
			this.abortButton.Location = new System.Drawing.Point(507, 335);
			this.abortButton.Name = "abortButton";
			this.abortButton.Size = new System.Drawing.Size(133, 70);
			this.abortButton.TabIndex = 8;
			this.abortButton.Text = "ABORT";
			// 
			// RunningScreen
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.abortImage);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.protocolSummaryViewer);
			this.Name = "RunningScreen";
			this.ResumeLayout(false);
		}
	} 
}
