/*
 * Shows, after power-up, an offer to continue an interrupted protocol run or temperature hold
 * described by context.ResumedTcstate. ShowScreen fills in the run or hold text and starts a
 * one-minute timer. Whichever comes first, the timer tick or the resume button, calls
 * ResumeProtocol, which reloads the protocol file and queues ResumeProtocol, or on failure fills
 * the error fields and queues ProtocolLoadError. The cancel button clears the stored state and
 * queues Cancel, so every outcome is routed through context.Executor events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using MobileUI;

namespace GardeMex
{
	/// <summary>
	/// This is the protocol resume screen, only shown when we just turned power on
	/// and we had a TC running in the past before we lost power.  
	/// It gives the user the possibility to continue running.
	/// </summary>
	public class ProtocolResumeScreen: FullScreenControl
	{
		private System.Windows.Forms.Timer resumeTimer;
		private FluidButton backButton;
		private MobileUI.FluidButton resumeButton;
		private MobileUI.FluidLabel labelErrorDescription;
		private MobileUI.FluidLabel labelErrorTitle;
		private System.Windows.Forms.PictureBox pictureBox1;
		private MobileUI.FluidLabel labelResumingStatus;
        private System.ComponentModel.IContainer components;

		public ProtocolResumeScreen()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

			// Built outside the designer code, so it is not held in components. 60000 ms matches
			// the "less than one minute" promise in the texts, and it stays disabled until
			// ShowScreen.
			resumeTimer = new System.Windows.Forms.Timer();
			resumeTimer.Interval = 60000;
			resumeTimer.Enabled = false;
		}

		private void resumeTimer_Tick(object sender, EventArgs e)
		{
			ResumeProtocol();			
		}

		public override void ShowScreen()
		{			
			resumeTimer.Enabled = true;
			// Attached on every show and detached in HideScreen; the pair must stay balanced, or a
			// second show would run ResumeProtocol twice per tick.
			resumeTimer.Tick += new EventHandler(resumeTimer_Tick);

			labelResumingStatus.Visible = false;
			// WasHolding chooses between the run and hold wording; ResumeProtocol makes the same
			// choice for its log line.
			if (context.ResumedTcstate.WasHolding == false)
			{			
				labelErrorTitle.Text = "Automatic protocol resume after power loss";
				labelErrorDescription.Text = String.Format("The protocol {0} was interrupted before being completed. The protocol will automatically resume in less than one minute from where it stopped. Press 'CANCEL' if you do not want to resume the protocol, or 'RESUME' to resume immediately.",
					Path.GetFileNameWithoutExtension(context.ResumedTcstate.CurrentProtocolFile));

				resumeButton.Text	= "RESUME";
				labelResumingStatus.Text = "Resuming protocol...";
			}
			else
			{
				labelErrorTitle.Text = "Automatic temperature hold resume after power loss";
				// Rounded to one decimal, so a stored 72.46 is shown as 72.5.
				labelErrorDescription.Text = String.Format("The instrument was holding the temperature to {0}C. The holding temperature will be set again in less than one minute. Press 'CANCEL' if you do not want to hold the temperature, or 'HOLD' to hold immediately.",
					Math.Round(context.ResumedTcstate.HoldingTemperature,1));

				resumeButton.Text	= "HOLD";
				labelResumingStatus.Text = "Resuming hold...";
			}
			
			base.ShowScreen();
		}

		public override void HideScreen()
		{
			// Removing a fresh delegate works because delegates compare equal by target and
			// method.
			resumeTimer.Tick -= new EventHandler(resumeTimer_Tick);
			resumeTimer.Enabled = false;

			base.HideScreen ();
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			// Reset the two variables that we check at startup
			context.ResumedTcstate = null;
			// Clearing these, together with the record below, stops the resume offer from being
			// made again.
			context.ProtocolToResume = false;
			context.QUAROTO.ClearRecord();

			context.Executor.QueueEvent(GUIEvents.Cancel);
		}

		private void resumeButton_Click(object sender, EventArgs e)
		{
			ResumeProtocol();
		}

		private void ResumeProtocol()
		{
			// The timer is stopped and both buttons hidden first, so a later tick or a second
			// press cannot start the resume twice. DoEvents lets the status label paint before the
			// load, which may be slow.
			resumeTimer.Enabled = false;
			backButton.Visible = false;
			resumeButton.Visible = false;
			labelResumingStatus.Visible = true;
			Application.DoEvents();

			// Mark that we are coming from a protocol resume
			context.ProtocolToResume = true;

			try 
			{
				// Load the resumed protocol
				if (context.ResumedTcstate.WasHolding == false)
				{
					Logger.Log.Append(Logger.LogEventLevel.Detail,
						String.Format("Trying to resume protocol {0}", 
						context.ResumedTcstate.CurrentProtocolFile));
				}
				else
				{
					Logger.Log.Append(Logger.LogEventLevel.Detail,
						String.Format("Trying to resume hold of protocol {0}", 
						context.ResumedTcstate.CurrentProtocolFile));
				}
				// Any exception from loading lands in the catch, which reports the error instead
				// of resuming.
				context.CurrentProtocol = context.ProtocolManager.LoadProtocol(context.ResumedTcstate.CurrentProtocolFile);
			}
			catch (Exception ex)
			{
				Logger.Log.AppendError("Unable to load interrupted protocol: " + ex.Message);

				// Can't continue without a protocol, so show the error screen instead of the protocol
				// running screen:
				context.LastErrorTitle = "Unable to load protocol";
				context.LastError = "The interrupted protocol could not be reloaded, possibly due to some unwanted corruption during the loss of power. After pressing OK, you can copy the interrupted protocol from a USB key and load the chip";
				context.LastException = ex;
				
				// Reset the variables that we check at startup
				context.ResumedTcstate = null;
				context.QUAROTO.ClearRecord();
				// Returns right after queuing, so GUIEvents.ResumeProtocol is queued only when the
				// load succeeded.
				context.Executor.QueueEvent(ProtocolEvents.ProtocolLoadError);

				return;
			}

			context.Executor.QueueEvent(GUIEvents.ResumeProtocol);
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer components are released here; the timer was never added to components.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolResumeScreen));
            this.resumeButton = new MobileUI.FluidButton();
            this.backButton = new MobileUI.FluidButton();
            this.labelErrorDescription = new MobileUI.FluidLabel();
            this.labelErrorTitle = new MobileUI.FluidLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelResumingStatus = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // resumeButton
            // 
            this.resumeButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.resumeButton.Location = new System.Drawing.Point(405, 377);
            this.resumeButton.MultiLines = false;
            this.resumeButton.Name = "resumeButton";
            this.resumeButton.Size = new System.Drawing.Size(230, 100);
            this.resumeButton.TabIndex = 8;
            this.resumeButton.Text = "RESUME";
            this.resumeButton.Click += new System.EventHandler(this.resumeButton_Click);
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.backButton.Location = new System.Drawing.Point(3, 377);
            this.backButton.MultiLines = false;
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(200, 100);
            this.backButton.TabIndex = 7;
            this.backButton.Text = "CANCEL";
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // labelErrorDescription
            // 
            this.labelErrorDescription.BackColor = System.Drawing.Color.White;
            this.labelErrorDescription.BackgroundImage = null;
            this.labelErrorDescription.DisabledBackgroundImage = null;
            this.labelErrorDescription.FitBackgroundImage = false;
            this.labelErrorDescription.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.labelErrorDescription.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelErrorDescription.IsError = false;
            this.labelErrorDescription.Location = new System.Drawing.Point(2, 57);
            this.labelErrorDescription.Name = "labelErrorDescription";
            this.labelErrorDescription.PressedBackgroundImage = null;
            this.labelErrorDescription.Size = new System.Drawing.Size(634, 219);
            this.labelErrorDescription.TabIndex = 11;
            this.labelErrorDescription.Text = "No description provided";
            this.labelErrorDescription.UseForeColor = false;
            this.labelErrorDescription.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelErrorTitle
            // 
            this.labelErrorTitle.BackColor = System.Drawing.Color.White;
            this.labelErrorTitle.BackgroundImage = null;
            this.labelErrorTitle.DisabledBackgroundImage = null;
            this.labelErrorTitle.FitBackgroundImage = false;
            this.labelErrorTitle.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelErrorTitle.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelErrorTitle.IsError = true;
            this.labelErrorTitle.Location = new System.Drawing.Point(57, 3);
            this.labelErrorTitle.Name = "labelErrorTitle";
            this.labelErrorTitle.PressedBackgroundImage = null;
            this.labelErrorTitle.Size = new System.Drawing.Size(579, 48);
            this.labelErrorTitle.TabIndex = 10;
            this.labelErrorTitle.Text = "Automatic protocol resume after power loss";
            this.labelErrorTitle.UseForeColor = false;
            this.labelErrorTitle.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            // 
            // labelResumingStatus
            // 
            this.labelResumingStatus.BackColor = System.Drawing.Color.White;
            this.labelResumingStatus.BackgroundImage = null;
            this.labelResumingStatus.DisabledBackgroundImage = null;
            this.labelResumingStatus.FitBackgroundImage = false;
            this.labelResumingStatus.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelResumingStatus.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelResumingStatus.IsError = false;
            this.labelResumingStatus.Location = new System.Drawing.Point(32, 323);
            this.labelResumingStatus.Name = "labelResumingStatus";
            this.labelResumingStatus.PressedBackgroundImage = null;
            this.labelResumingStatus.Size = new System.Drawing.Size(579, 48);
            this.labelResumingStatus.TabIndex = 10;
            this.labelResumingStatus.Text = "Resuming protocol...";
            this.labelResumingStatus.UseForeColor = false;
            this.labelResumingStatus.VerticalAlignment = System.Drawing.StringAlignment.Center;
            this.labelResumingStatus.Visible = false;
            // 
            // ProtocolResumeScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelErrorDescription);
            this.Controls.Add(this.labelResumingStatus);
            this.Controls.Add(this.labelErrorTitle);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.resumeButton);
            this.Controls.Add(this.backButton);
            this.Name = "ProtocolResumeScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
