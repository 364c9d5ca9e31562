/*
 * Asks whether to run automatic or manual calibration, records the choice in
 * context.AutoCalibrationSelected and queues an event that moves the state machine on.
 */
using System;
using MobileUI;

namespace GardeMex
{
	/// <summary>
	/// This screen is used to ask the user which type of calibration s/he would like to perform.
	/// </summary>
	public class ChooseCalibrationTypeScreen : HalfScreenControl
	{
		private System.ComponentModel.IContainer components;
		private FluidLabel LabelInfo;
		private FluidButton autoCalButton;
		private FluidButton manualCalButton;

		/// <summary>
		/// Initialize the calibration screen.
		/// </summary>
		public ChooseCalibrationTypeScreen()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Switch state when this screen is activated.
		/// </summary>
		public override void ShowScreen()
		{
			base.ShowScreen();
		}

		/// <summary>
		/// Refresh the UI based on current screen state.
		/// </summary>
		public override void UpdateScreen()
		{
		}

		private void autoCalButton_Click(object sender, EventArgs e)
		{
			// The flag is set before the event is queued, so the handler of the queued event can
			// read the choice.
			context.AutoCalibrationSelected = true;
			context.Executor.QueueEvent(GUIEvents.Acknowledge);
		}

		private void manualCalButton_Click(object sender, EventArgs e)
		{
			context.AutoCalibrationSelected = false;
			// Manual is signalled with GUIEvents.Cancel, and Automatic with Acknowledge.
			context.Executor.QueueEvent(GUIEvents.Cancel);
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
			this.manualCalButton = new FluidButton();
			this.autoCalButton = new FluidButton();
			this.LabelInfo = new FluidLabel();
			this.SuspendLayout();
			// 
			// manualCalButton
			// 
			this.manualCalButton.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
			this.manualCalButton.Location = new System.Drawing.Point(366, 151);
			this.manualCalButton.MultiLines = false;
			this.manualCalButton.Name = "manualCalButton";
			this.manualCalButton.Size = new System.Drawing.Size(172, 99);
			this.manualCalButton.TabIndex = 2;
			this.manualCalButton.Text = "Manual";
			this.manualCalButton.Click += new EventHandler(this.manualCalButton_Click);
			// 
			// autoCalButton
			// 
			this.autoCalButton.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
			this.autoCalButton.Location = new System.Drawing.Point(87, 151);
			this.autoCalButton.MultiLines = false;
			this.autoCalButton.Name = "autoCalButton";
			this.autoCalButton.Size = new System.Drawing.Size(186, 99);
			this.autoCalButton.TabIndex = 1;
			this.autoCalButton.Text = "Automatic";
			this.autoCalButton.Click += new EventHandler(this.autoCalButton_Click);
			// 
			// LabelInfo
			// 
			this.LabelInfo.BackColor = System.Drawing.Color.White;
			this.LabelInfo.BackgroundImage = null;
			this.LabelInfo.DisabledBackgroundImage = null;
			this.LabelInfo.FitBackgroundImage = false;
			this.LabelInfo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.LabelInfo.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.LabelInfo.IsError = false;
			this.LabelInfo.Location = new System.Drawing.Point(3, 3);
			this.LabelInfo.Name = "LabelInfo";
			this.LabelInfo.PressedBackgroundImage = null;
			this.LabelInfo.Size = new System.Drawing.Size(634, 60);
			this.LabelInfo.TabIndex = 0;
			this.LabelInfo.Text = "Connect TTF to Instrument if you are choosing \"Automatic\" Calibration";
			this.LabelInfo.UseForeColor = false;
			this.LabelInfo.VerticalAlignment = System.Drawing.StringAlignment.Near;
			// 
			// ChooseCalibrationTypeScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.manualCalButton);
			this.Controls.Add(this.autoCalButton);
			this.Controls.Add(this.LabelInfo);
			this.Name = "ChooseCalibrationTypeScreen";
			this.ResumeLayout(false);
		}
	}
}
