/*
 * Confirmation screen shown before a run: it loads the protocol summary and offers Run, Cancel
 * and, for an interrupted protocol, Resume. ShowScreen decides the mode by comparing the resumed
 * state's protocol file with the current protocol's file name. It then relabels the run button
 * "Restart" and shows Resume. Run and Resume both set the context's resume fields and queue
 * ParseProtocol; Cancel queues Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
	public class RunProtocolConfirmScreen : HalfScreenControl
	{
		private System.ComponentModel.IContainer components = null;
		private FluidLabel startingLabel;
		private FluidButton cancelBtn;
		private FluidButton runButton;
		private FluidButton ResumeBtn;
		private ProtocolSummaryViewer protocolSummaryViewer;

		public RunProtocolConfirmScreen()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public override void ShowScreen()
		{
			base.ShowScreen();
			
			startingLabel.Visible = true;
			if( context.CurrentProtocol != null )
			{
				startingLabel.Text = "";

				protocolSummaryViewer.LoadProtocol( context.CurrentProtocol, context.RampRatesConfiguration.Rates );
				
				// Case-sensitive exact match (ignoreCase false); a file name differing only in
				// case is treated as a different protocol and Resume stays hidden.
				if(context.ResumedTcstate != null &&
					(string.Compare(context.ResumedTcstate.CurrentProtocolFile, context.CurrentProtocol.Filename, false) == 0 ))
				{
					ResumeBtn.Visible = true;
					startingLabel.Text = "This protocol has been interrupted. Resume or restart?";
					runButton.Text = "Restart" ;
				}
				else
				{
					ResumeBtn.Visible = false;
					runButton.Text = "Run";
				}
				
			}
			else
			{
				startingLabel.Text = "[No protocol]";
				protocolSummaryViewer.ClearProtocol();
				ResumeBtn.Visible = false;
				runButton.Text = "Run";
			}
		}
		
		

		private void cancelBtn_Click(object sender, EventArgs e)
		{
			context.Executor.QueueEvent(GUIEvents.Cancel);
		}

		/// <summary>
		/// The button's text, set by ShowScreen, serves as the restart flag.
		/// </summary>
		private void runButton_Click(object sender, EventArgs e)
		{
			startingLabel.Visible = true;
			startingLabel.Text = "Starting protocol...";
			
			// We enter this button both for starting new protocol and restart
			// resumed protocol so we have to make sure that resume structure
			// is cleared when restart is requested
			if( string.Compare("Restart", runButton.Text, false) == 0)
			{
				// Both are cleared so the following ParseProtocol starts the protocol from the
				// beginning.
				context.ResumedTcstate = null;
				context.ProtocolToResume = false;
			}
	
			context.SoundManager.Play(SoundEventType.BeginProtocol);
		    
			context.Executor.QueueEvent(GUIEvents.ParseProtocol);
		}

		private void ResumeBtn_Click(object sender, EventArgs e)
		{
			// We enter here only after resumed protocol is confirmed to be resumed
			
			startingLabel.Visible = true;
			startingLabel.Text = "Starting protocol...";
			
			// ResumedTcstate is kept here; only the flag tells parsing to continue from it.
			context.ProtocolToResume = true;
			
			context.SoundManager.Play(SoundEventType.BeginProtocol);
		    
			context.Executor.QueueEvent(GUIEvents.ParseProtocol);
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
			this.runButton = new MobileUI.FluidButton();
			this.cancelBtn = new MobileUI.FluidButton();
			this.startingLabel = new MobileUI.FluidLabel();
			this.ResumeBtn = new MobileUI.FluidButton();
			this.protocolSummaryViewer = new ProtocolSummaryViewer();
			this.SuspendLayout();
			// 
			// runButton
			// 
			this.runButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
			this.runButton.Location = new System.Drawing.Point(432, 317);
			this.runButton.Name = "runButton";
			this.runButton.Size = new System.Drawing.Size(208, 88);
			this.runButton.TabIndex = 5;
			this.runButton.Text = "Run";
			this.runButton.Click += new System.EventHandler(this.runButton_Click);
			// 
			// cancelBtn
			// 
			this.cancelBtn.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
			this.cancelBtn.Location = new System.Drawing.Point(0, 317);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.Size = new System.Drawing.Size(210, 88);
			this.cancelBtn.TabIndex = 4;
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
			// 
			// startingLabel
			// 
			this.startingLabel.BackColor = System.Drawing.Color.White;
			this.startingLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.startingLabel.HorizontalAlignment = System.Drawing.StringAlignment.Center;
			this.startingLabel.IsError = false;
			this.startingLabel.Location = new System.Drawing.Point(0, 293);
			this.startingLabel.Name = "startingLabel";
			this.startingLabel.Size = new System.Drawing.Size(640, 24);
			this.startingLabel.TabIndex = 3;
			this.startingLabel.Text = "Starting protocol, please wait...";
			this.startingLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
			this.startingLabel.Visible = false;
			// 
			// ResumeBtn
			// 
			this.ResumeBtn.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
			this.ResumeBtn.Location = new System.Drawing.Point(223, 317);
			this.ResumeBtn.Name = "ResumeBtn";
			this.ResumeBtn.Size = new System.Drawing.Size(194, 88);
			this.ResumeBtn.TabIndex = 6;
			this.ResumeBtn.Text = "Resume";
			this.ResumeBtn.Click += new System.EventHandler(this.ResumeBtn_Click);
			// 
			// protocolSummaryViewer
			// 
			this.protocolSummaryViewer.Location = new System.Drawing.Point(4, 0);
			this.protocolSummaryViewer.Name = "protocolSummaryViewer";
			this.protocolSummaryViewer.Size = new System.Drawing.Size(633, 287);
			this.protocolSummaryViewer.TabIndex = 7;
			// 
			// RunProtocolConfirmScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.protocolSummaryViewer);
			this.Controls.Add(this.ResumeBtn);
			this.Controls.Add(this.runButton);
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.startingLabel);
			this.Name = "RunProtocolConfirmScreen";
			this.ResumeLayout(false);
		}
	}
}
