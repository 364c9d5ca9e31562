/*
 * Shows the end-of-run summary and then counts how long ago the protocol ended. ShowScreen sets
 * the title for a completed, aborted or failed run, and shows either the error list or the
 * picture. It also sets skipHolding, fixes startTime and enables a one-minute timer. Each tick
 * rewrites the bottom label from that start time, and once holding passes 24 hours it queues
 * Unload and then MajorError. The OK button and the tick read the same skipHolding and holding
 * temperature to choose between unloading and acknowledging, and HideScreen stops the timer.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MobileUI;

namespace GardeMex
{
	public class RunCompleteScreen : HalfScreenControl
	{
		/// <summary>
		/// Ticks once a minute, and only between ShowScreen (which enables it) and HideScreen
		/// (which disables it).
		/// </summary>
		private System.Windows.Forms.Timer tickTimer;
		/// <summary>
		/// Reference point for all elapsed-time text; set in ShowScreen.
		/// </summary>
		private DateTime startTime;
		/// <summary>
		/// True when the run was aborted; it suppresses the holding text and the 24-hour
		/// auto-unload, and makes OK send Acknowledge instead of Unload.
		/// </summary>
		private bool skipHolding;

		private System.ComponentModel.IContainer components = null;
		private FluidButton fluidButton1;
		private FluidLabel fluidLabel1;
		private FluidLabel fluidLabelMessage;
		private PictureBox pictureBox1;
		private FluidLabel holdingTempLabel;

		public RunCompleteScreen()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			tickTimer = new System.Windows.Forms.Timer();
			// 60000 ms is one minute, so the label first changes one minute after the screen is
			// shown.
			tickTimer.Interval = 60000;
			tickTimer.Enabled = false;
			
			tickTimer.Tick += new EventHandler(tickTimer_Tick);
		}

		void tickTimer_Tick(object sender, EventArgs e)
		{
			TimeSpan holdTime = DateTime.Now - startTime;
			if(context.CurrentProtocol.HoldingTemperature != null && !skipHolding)
			{
				// Strictly more than 24 hours, so 24 h 01 min triggers it. Unload is queued before
				// the error fields are filled and MajorError is queued, and the return leaves the
				// label untouched.
				if(holdTime.TotalHours > 24)
				{
					context.Executor.QueueEvent(TCEvents.Unload);
					Logger.Log.AppendError("Holding time more than 24 hours - unload was automatically executed");
					context.LastErrorTitle = "Chip Hold";
					context.LastError = string.Format("Holding time exceeds 24 hours maximum duration - The chip holding was automatically turned off at {0}.", DateTime.Now.ToString());
					context.LastException = null;
					context.ResumedTcstate = null;
					context.QUAROTO.ClearRecord();
					context.Executor.QueueEvent(TCEvents.MajorError);
					return;
				}
				// Hours are the total hours and Minutes the rest of the span. For example, 90
				// minutes shows as 1 hour and 30 minute, and 25 hours as 25 hour.
				if (holdTime.TotalMinutes < 60)
					holdingTempLabel.Text = string.Format("Holding chip at {0:0.#}°C - Protocol ended {1} minutes ago", context.CurrentProtocol.HoldingTemperature.Value, holdTime.Minutes);
				else
					holdingTempLabel.Text = string.Format("Holding chip at {0:0.#}°C - Protocol ended {1} hour and {2} minute ago", context.CurrentProtocol.HoldingTemperature.Value, (int)holdTime.TotalHours, holdTime.Minutes);
			}
			else
			{
				// Under an hour only Minutes is shown, which then equals the whole elapsed time;
				// for example 45 minutes gives "Protocol ended 45 minute ago".
				if (holdTime.TotalMinutes < 60)
					holdingTempLabel.Text = string.Format("Protocol ended {0} minute ago", holdTime.Minutes);
				else
					holdingTempLabel.Text = string.Format("Protocol ended {0} hour and {1} minute ago", (int)holdTime.TotalHours, holdTime.Minutes);
			}
		}

		
		public override void ShowScreen()
		{

			base.ShowScreen();
            
			// Errors take precedence over abort in the title: an aborted run that also has errors
			// shows the error heading.
			if (context.Errors.Count == 0)
			{
				if(context.IsAbortRequested)
				{
					fluidLabel1.Text = string.Format("{0} was aborted", context.CurrentProtocol.Name) ;
				}
				else
				{
					fluidLabel1.Text = string.Format("{0} was successfully completed", context.CurrentProtocol.Name) ;
				}
            }
            else
            {
				fluidLabel1.Text = "The protocol finished with errors:";
			}
			
			// Reset on every show, so a previous aborted run does not carry over.
			skipHolding = false;

			if(context.IsAbortRequested)
			{
				skipHolding = true;
			}
			
			if(context.IsAbortRequested)
			{
				context.QUAROTO.ClearRecord();
			}

			// Each error goes on its own line, and the picture is hidden to make room for the
			// list.
			if (context.Errors.Count > 0)
			{
				pictureBox1.Visible = false;
				fluidLabelMessage.Visible = true;

				StringBuilder sb = new StringBuilder(); 
				foreach (string err in context.Errors)
				{
					sb.Append(err);
					sb.Append('\n');
				}
			
				fluidLabelMessage.Text = sb.ToString();
			}
			else
			{
				pictureBox1.Visible = true;
				fluidLabelMessage.Visible = false;
			}
			
		    // Start counting hold time
		    startTime = DateTime.Now;
			
			// A resumed run that was already holding counts from the recorded time, so the
			// displayed age and the 24-hour limit include the time before the resume.
			if( context.ResumedTcstate != null && context.ResumedTcstate.WasHolding )
			{
				startTime = context.ResumedTcstate.RecordTime;
			}

			tickTimer.Enabled = true;
			
			holdingTempLabel.Visible = true;
			// Initial text until the first tick one minute later replaces it.
			if(context.CurrentProtocol.HoldingTemperature != null && !skipHolding)
			{
				if( context.ResumedTcstate != null && 
					context.ResumedTcstate.WasHolding )
					holdingTempLabel.Text = string.Format("Holding chip at {0:0.#}°C - Holding has just resumed", context.CurrentProtocol.HoldingTemperature.Value);
				else
					holdingTempLabel.Text = string.Format("Holding chip at {0:0.#}°C - Protocol has just ended", context.CurrentProtocol.HoldingTemperature.Value);
					
			}
			else
			{
				holdingTempLabel.Text = "Protocol has just ended";
			}
		}
		
		public override void HideScreen()
		{
			base.HideScreen();
			
			// Stops ticks from updating labels, or auto-unloading, while the screen is hidden.
			tickTimer.Enabled = false;
		}

		private void fluidButton1_Click(object sender, EventArgs e)
		{
			// Same condition as the tick: while holding, OK clears the record and unloads;
			// otherwise it only acknowledges.
			if(context.CurrentProtocol.HoldingTemperature != null && !skipHolding)
			{
			    Logger.Log.Append(Logger.LogEventLevel.Informational, string.Format("Stopping {0}C temperature hold at {1} ", context.CurrentProtocol.HoldingTemperature.Value, DateTime.Now));
				context.QUAROTO.ClearRecord();
				context.Executor.QueueEvent(TCEvents.Unload);
			}
			else
			{
				context.Executor.QueueEvent(GUIEvents.Acknowledge);
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunCompleteScreen));
			this.fluidButton1 = new MobileUI.FluidButton();
			this.fluidLabel1 = new MobileUI.FluidLabel();
			this.fluidLabelMessage = new MobileUI.FluidLabel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.holdingTempLabel = new MobileUI.FluidLabel();
			this.SuspendLayout();
			// 
			// fluidButton1
			// 
			this.fluidButton1.BackColor = System.Drawing.Color.White;
			this.fluidButton1.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
			this.fluidButton1.Location = new System.Drawing.Point(210, 263);
			this.fluidButton1.Name = "fluidButton1";
			this.fluidButton1.Size = new System.Drawing.Size(220, 90);
			this.fluidButton1.TabIndex = 4;
			this.fluidButton1.Text = "OK";
			this.fluidButton1.Click += new System.EventHandler(this.fluidButton1_Click);
			// 
			// fluidLabel1
			// 
			this.fluidLabel1.BackColor = System.Drawing.Color.White;
			this.fluidLabel1.BackgroundImage = null;
			this.fluidLabel1.DisabledBackgroundImage = null;
			this.fluidLabel1.FitBackgroundImage = false;
			this.fluidLabel1.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.fluidLabel1.IsError = false;
			this.fluidLabel1.Location = new System.Drawing.Point(0, 0);
			this.fluidLabel1.Name = "fluidLabel1";
			this.fluidLabel1.PressedBackgroundImage = null;
			this.fluidLabel1.Size = new System.Drawing.Size(640, 28);
			this.fluidLabel1.TabIndex = 5;
			this.fluidLabel1.Text = "The protocol was successfully completed";
			this.fluidLabel1.UseForeColor = false;
			this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Near;
			// 
			// fluidLabelMessage
			// 
			this.fluidLabelMessage.BackColor = System.Drawing.Color.White;
			this.fluidLabelMessage.BackgroundImage = null;
			this.fluidLabelMessage.DisabledBackgroundImage = null;
			this.fluidLabelMessage.FitBackgroundImage = false;
			this.fluidLabelMessage.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular);
			this.fluidLabelMessage.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.fluidLabelMessage.IsError = false;
			this.fluidLabelMessage.Location = new System.Drawing.Point(0, 34);
			this.fluidLabelMessage.Name = "fluidLabelMessage";
			this.fluidLabelMessage.PressedBackgroundImage = null;
			this.fluidLabelMessage.Size = new System.Drawing.Size(640, 215);
			this.fluidLabelMessage.TabIndex = 6;
			this.fluidLabelMessage.Text = "Message";
			this.fluidLabelMessage.UseForeColor = false;
			this.fluidLabelMessage.VerticalAlignment = System.Drawing.StringAlignment.Near;
			this.fluidLabelMessage.Visible = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(213, 49);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(214, 210);
			// 
			// holdingTempLabel
			// 
			this.holdingTempLabel.BackColor = System.Drawing.Color.White;
			this.holdingTempLabel.BackgroundImage = null;
			this.holdingTempLabel.DisabledBackgroundImage = null;
			this.holdingTempLabel.FitBackgroundImage = false;
			this.holdingTempLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.holdingTempLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.holdingTempLabel.IsError = false;
			this.holdingTempLabel.Location = new System.Drawing.Point(3, 359);
			this.holdingTempLabel.Name = "holdingTempLabel";
			this.holdingTempLabel.PressedBackgroundImage = null;
			this.holdingTempLabel.Size = new System.Drawing.Size(637, 43);
			this.holdingTempLabel.TabIndex = 5;
			this.holdingTempLabel.UseForeColor = false;
			this.holdingTempLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;
			// 
			// RunCompleteScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.holdingTempLabel);
			this.Controls.Add(this.fluidLabel1);
			this.Controls.Add(this.fluidButton1);
			this.Controls.Add(this.fluidLabelMessage);
			this.Name = "RunCompleteScreen";
			this.ResumeLayout(false);
		}
	}
}
