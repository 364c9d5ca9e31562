/*
 * Lets the user step the heating and cooling ramp rate deltas up or down in 0.05 C/s increments
 * and then save them. ShowScreen loads both deltas from the calibration into working fields and
 * labels, and it must run before the buttons are used because it also picks up the board. The four
 * step handlers change only those fields and their labels. Save writes the values to the board,
 * then to the in-memory calibration, then to an XML file, and queues Acknowledge; any exception on
 * the way queues MajorError instead.
 */
using System;
using System.Drawing;
using ZaltaDex;

namespace GardeMex
{
	/// <summary>
	/// Summary description for RampRateScreen.
	/// </summary>
	public class RampRateScreen : FullScreenControl
	{
	    /// <summary>
	    /// Working copies that the step buttons edit; they reach the calibration only through
	    /// continueButton_Click, and the next ShowScreen reloads them, so unsaved edits are
	    /// dropped.
	    /// </summary>
	    private decimal currentHeatingRampRateDelta;
	    private decimal currentCoolingRampRateDelta;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
	    private MobileUI.FluidLabel labelCoolingRate;
	    private MobileUI.FluidLabel labelHeatingRate;
	    private MobileUI.FluidSimpleGrayButton buttonDecreaseCoolingRate;
	    private MobileUI.FluidSimpleGrayButton buttonDecreaseHeatingRate;
	    private MobileUI.FluidSimpleGrayButton buttonIncreaseCoolingRate;
	    private MobileUI.FluidSimpleGrayButton buttonIncreaseHeatingRate;
	    private MobileUI.FluidButton continueButton;
		private MobileUI.FluidButton backButton;
		private MobileUI.FluidLabel fluidLabel1;
		private MobileUI.FluidLabel fluidLabel2;
		private MobileUI.FluidLabel WarningLabel;
		private MobileUI.FluidLabel AdjustmentTitle;
	    private TCBoard board;

		public RampRateScreen()
		{
			InitializeComponent();
		}

		public override void ShowScreen()
		{
			base.ShowScreen();

			if (context.QUAROTO is TCController)
			{
				board = (context.QUAROTO as TCController).Board;
			}
	        
			currentCoolingRampRateDelta = context.HardwareConfiguration.Calibration.CoolingRampRateDelta;
	        currentHeatingRampRateDelta = context.HardwareConfiguration.Calibration.HeatingRampRateDelta;

	        labelCoolingRate.Text = String.Format("{0} C/s", currentCoolingRampRateDelta); 
	        labelHeatingRate.Text = String.Format("{0} C/s", currentHeatingRampRateDelta);

	        // Save is offered only when the heating or cooling adjust is nonzero; with both at 0
	        // the warning shows and Save stays hidden.
	        bool adjustmentAlreadySetUp = context.HardwareConfiguration.Calibration.HeatingAdjust != 0
	                                      || context.HardwareConfiguration.Calibration.CoolingAdjust != 0;

	        WarningLabel.Visible = !adjustmentAlreadySetUp;
	        continueButton.Visible = adjustmentAlreadySetUp;
	    }

		private void continueButton_Click(object sender, System.EventArgs e)
		{
		    try
		    {
		        // The board is written first, so if it rejects the values, nothing in memory or on
		        // disk changes. board is assigned only when context.QUAROTO is a TCController;
		        // otherwise it keeps its earlier value, and if that is null this call throws and
		        // lands in the catch.
		        board.WriteRampRateAdjustment(currentHeatingRampRateDelta, currentCoolingRampRateDelta);

                // If SaveXml throws after these assignments, the board and memory already hold the
                // new values while the file does not.
                context.HardwareConfiguration.Calibration.CoolingRampRateDelta = currentCoolingRampRateDelta;
                context.HardwareConfiguration.Calibration.HeatingRampRateDelta = currentHeatingRampRateDelta;
			    // The file path template has %BOARDSERIAL% replaced by the software serial number,
			    // so the saved file name carries that serial.
			    string configExportFile = PathManager.CalibrationConfigurationFile.Replace("%BOARDSERIAL%", context.SoftwareConfiguration.SerialNumber);
			    Storage.SaveXml(context.HardwareConfiguration.Calibration, configExportFile);
              
                // Reached only after the board write, the calibration update and the file save
                // have all succeeded.
                context.Executor.QueueEvent(GUIEvents.Acknowledge);
			}
			catch (Exception ex)
		    {
		        // ToString keeps the exception type, message and stack trace for the error screen.
		        context.LastError = ex.ToString();
				context.LastErrorTitle = "Unable to save heating and cooling ramp rate adjustment";
		        context.Executor.QueueEvent(TCEvents.MajorError);
			}


        }

		private void backButton_Click(object sender, System.EventArgs e)
		{
            context.Executor.QueueEvent(GUIEvents.Cancel);
		}

		private void buttonIncreaseHeatingRate_Click(object sender, EventArgs e)
	    {
	        // Decimal keeps each step exact, e.g. 0.10 + 0.05 gives 0.15, shown as "0.15 C/s". No
	        // bound is applied in either direction.
	        currentHeatingRampRateDelta += 0.05M;
	        labelHeatingRate.Text = String.Format("{0} C/s", currentHeatingRampRateDelta);
	    }

	    private void buttonDecreaseHeatingRate_Click(object sender, EventArgs e)
	    {
	        // Repeated decreases can pass zero, e.g. 0.05 - 0.05 - 0.05 gives -0.05.
	        currentHeatingRampRateDelta -= 0.05M;
	        labelHeatingRate.Text = String.Format("{0} C/s", currentHeatingRampRateDelta);
	   }

	    private void buttonIncreaseCoolingRate_Click(object sender, EventArgs e)
	    {
	        currentCoolingRampRateDelta += 0.05M;
	        labelCoolingRate.Text = String.Format("{0} C/s", currentCoolingRampRateDelta);
	   }

	    private void buttonDecreaseCoolingRate_Click(object sender, EventArgs e)
	    {
	        currentCoolingRampRateDelta -= 0.05M;
	        labelCoolingRate.Text = String.Format("{0} C/s", currentCoolingRampRateDelta);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Child components are released only on an explicit Dispose, not when called from a
			// finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelCoolingRate = new MobileUI.FluidLabel();
			this.labelHeatingRate = new MobileUI.FluidLabel();
			this.buttonDecreaseCoolingRate = new MobileUI.FluidSimpleGrayButton();
			this.buttonDecreaseHeatingRate = new MobileUI.FluidSimpleGrayButton();
			this.buttonIncreaseCoolingRate = new MobileUI.FluidSimpleGrayButton();
			this.buttonIncreaseHeatingRate = new MobileUI.FluidSimpleGrayButton();
			this.continueButton = new MobileUI.FluidButton();
			this.backButton = new MobileUI.FluidButton();
			this.fluidLabel1 = new MobileUI.FluidLabel();
			this.fluidLabel2 = new MobileUI.FluidLabel();
			this.WarningLabel = new MobileUI.FluidLabel();
			this.AdjustmentTitle = new MobileUI.FluidLabel();
			this.SuspendLayout();
			// 
			// labelCoolingRate
			// 
			this.labelCoolingRate.BackColor = System.Drawing.Color.White;
			this.labelCoolingRate.BackgroundImage = null;
			this.labelCoolingRate.DisabledBackgroundImage = null;
			this.labelCoolingRate.FitBackgroundImage = false;
			this.labelCoolingRate.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.labelCoolingRate.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.labelCoolingRate.IsError = false;
			this.labelCoolingRate.Location = new System.Drawing.Point(361, 127);
			this.labelCoolingRate.Name = "labelCoolingRate";
			this.labelCoolingRate.PressedBackgroundImage = null;
			this.labelCoolingRate.Size = new System.Drawing.Size(228, 32);
			this.labelCoolingRate.TabIndex = 18;
			this.labelCoolingRate.Text = "0";
			this.labelCoolingRate.UseForeColor = false;
			this.labelCoolingRate.VerticalAlignment = System.Drawing.StringAlignment.Center;
			// 
			// labelHeatingRate
			// 
			this.labelHeatingRate.BackColor = System.Drawing.Color.White;
			this.labelHeatingRate.BackgroundImage = null;
			this.labelHeatingRate.DisabledBackgroundImage = null;
			this.labelHeatingRate.FitBackgroundImage = false;
			this.labelHeatingRate.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.labelHeatingRate.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.labelHeatingRate.IsError = false;
			this.labelHeatingRate.Location = new System.Drawing.Point(35, 127);
			this.labelHeatingRate.Name = "labelHeatingRate";
			this.labelHeatingRate.PressedBackgroundImage = null;
			this.labelHeatingRate.Size = new System.Drawing.Size(174, 32);
			this.labelHeatingRate.TabIndex = 19;
			this.labelHeatingRate.Text = "0";
			this.labelHeatingRate.UseForeColor = false;
			this.labelHeatingRate.VerticalAlignment = System.Drawing.StringAlignment.Center;
			// 
			// buttonDecreaseCoolingRate
			// 
			this.buttonDecreaseCoolingRate.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
			this.buttonDecreaseCoolingRate.Location = new System.Drawing.Point(361, 250);
			this.buttonDecreaseCoolingRate.Name = "buttonDecreaseCoolingRate";
			this.buttonDecreaseCoolingRate.Size = new System.Drawing.Size(228, 56);
			this.buttonDecreaseCoolingRate.TabIndex = 16;
			this.buttonDecreaseCoolingRate.Text = "- 0.05 C/s";
			this.buttonDecreaseCoolingRate.Click += new System.EventHandler(this.buttonDecreaseCoolingRate_Click);
			// 
			// buttonDecreaseHeatingRate
			// 
			this.buttonDecreaseHeatingRate.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
			this.buttonDecreaseHeatingRate.Location = new System.Drawing.Point(35, 250);
			this.buttonDecreaseHeatingRate.Name = "buttonDecreaseHeatingRate";
			this.buttonDecreaseHeatingRate.Size = new System.Drawing.Size(228, 56);
			this.buttonDecreaseHeatingRate.TabIndex = 17;
			this.buttonDecreaseHeatingRate.Text = "- 0.05 C/s";
			this.buttonDecreaseHeatingRate.Click += new System.EventHandler(this.buttonDecreaseHeatingRate_Click);
			// 
			// buttonIncreaseCoolingRate
			// 
			this.buttonIncreaseCoolingRate.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
			this.buttonIncreaseCoolingRate.Location = new System.Drawing.Point(361, 188);
			this.buttonIncreaseCoolingRate.Name = "buttonIncreaseCoolingRate";
			this.buttonIncreaseCoolingRate.Size = new System.Drawing.Size(228, 56);
			this.buttonIncreaseCoolingRate.TabIndex = 14;
			this.buttonIncreaseCoolingRate.Text = "+ 0.05 C/s";
			this.buttonIncreaseCoolingRate.Click += new System.EventHandler(this.buttonIncreaseCoolingRate_Click);
			// 
			// buttonIncreaseHeatingRate
			// 
			this.buttonIncreaseHeatingRate.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
			this.buttonIncreaseHeatingRate.Location = new System.Drawing.Point(35, 188);
			this.buttonIncreaseHeatingRate.Name = "buttonIncreaseHeatingRate";
			this.buttonIncreaseHeatingRate.Size = new System.Drawing.Size(228, 56);
			this.buttonIncreaseHeatingRate.TabIndex = 15;
			this.buttonIncreaseHeatingRate.Text = "+ 0.05 C/s";
			this.buttonIncreaseHeatingRate.Click += new System.EventHandler(this.buttonIncreaseHeatingRate_Click);
			// 
			// continueButton
			// 
			this.continueButton.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
			this.continueButton.Location = new System.Drawing.Point(424, 369);
			this.continueButton.MultiLines = false;
			this.continueButton.Name = "continueButton";
			this.continueButton.Size = new System.Drawing.Size(213, 99);
			this.continueButton.TabIndex = 13;
			this.continueButton.Text = "SAVE";
            this.continueButton.Click += new System.EventHandler(this.continueButton_Click);
			// 
			// backButton
			// 
			this.backButton.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
			this.backButton.Location = new System.Drawing.Point(3, 369);
			this.backButton.MultiLines = false;
			this.backButton.Name = "backButton";
			this.backButton.Size = new System.Drawing.Size(157, 99);
			this.backButton.TabIndex = 12;
			this.backButton.Text = "CANCEL";
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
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
			this.fluidLabel1.Location = new System.Drawing.Point(35, 89);
			this.fluidLabel1.Name = "fluidLabel1";
			this.fluidLabel1.PressedBackgroundImage = null;
			this.fluidLabel1.Size = new System.Drawing.Size(283, 32);
			this.fluidLabel1.TabIndex = 20;
			this.fluidLabel1.Text = "Heating Ramp Rate Delta";
			this.fluidLabel1.UseForeColor = false;
			this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Center;
			// 
			// fluidLabel2
			// 
			this.fluidLabel2.BackColor = System.Drawing.Color.White;
			this.fluidLabel2.BackgroundImage = null;
			this.fluidLabel2.DisabledBackgroundImage = null;
			this.fluidLabel2.FitBackgroundImage = false;
			this.fluidLabel2.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.fluidLabel2.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.fluidLabel2.IsError = false;
			this.fluidLabel2.Location = new System.Drawing.Point(361, 89);
			this.fluidLabel2.Name = "fluidLabel2";
			this.fluidLabel2.PressedBackgroundImage = null;
			this.fluidLabel2.Size = new System.Drawing.Size(276, 32);
			this.fluidLabel2.TabIndex = 21;
			this.fluidLabel2.Text = "Cooling Ramp Rate Delta";
			this.fluidLabel2.UseForeColor = false;
			this.fluidLabel2.VerticalAlignment = System.Drawing.StringAlignment.Center;
			// 
			// WarningLabel
			// 
			this.WarningLabel.BackColor = System.Drawing.Color.White;
			this.WarningLabel.BackgroundImage = null;
			this.WarningLabel.DisabledBackgroundImage = null;
			this.WarningLabel.FitBackgroundImage = false;
			this.WarningLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.WarningLabel.ForeColor = System.Drawing.Color.Red;
			this.WarningLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.WarningLabel.IsError = false;
			this.WarningLabel.Location = new System.Drawing.Point(160, 325);
			this.WarningLabel.Name = "WarningLabel";
			this.WarningLabel.PressedBackgroundImage = null;
			this.WarningLabel.Size = new System.Drawing.Size(343, 32);
			this.WarningLabel.TabIndex = 22;
			this.WarningLabel.Text = "Need to adjust the current first";
			this.WarningLabel.UseForeColor = true;
			this.WarningLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
			this.WarningLabel.Visible = false;
			// 
			// AdjustmentTitle
			// 
			this.AdjustmentTitle.BackColor = System.Drawing.Color.White;
			this.AdjustmentTitle.BackgroundImage = null;
			this.AdjustmentTitle.DisabledBackgroundImage = null;
			this.AdjustmentTitle.FitBackgroundImage = false;
			this.AdjustmentTitle.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold);
			this.AdjustmentTitle.ForeColor = System.Drawing.Color.Blue;
			this.AdjustmentTitle.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.AdjustmentTitle.IsError = false;
			this.AdjustmentTitle.Location = new System.Drawing.Point(110, 26);
			this.AdjustmentTitle.Name = "AdjustmentTitle";
			this.AdjustmentTitle.PressedBackgroundImage = null;
			this.AdjustmentTitle.Size = new System.Drawing.Size(454, 32);
			this.AdjustmentTitle.TabIndex = 23;
			this.AdjustmentTitle.Text = "Ramp Rate Adjustment for 5.5C/s";
			this.AdjustmentTitle.UseForeColor = true;
			this.AdjustmentTitle.VerticalAlignment = System.Drawing.StringAlignment.Center;
			// 
			// RampRateScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.AdjustmentTitle);
			this.Controls.Add(this.WarningLabel);
			this.Controls.Add(this.fluidLabel2);
			this.Controls.Add(this.fluidLabel1);
			this.Controls.Add(this.labelCoolingRate);
			this.Controls.Add(this.labelHeatingRate);
			this.Controls.Add(this.buttonDecreaseCoolingRate);
			this.Controls.Add(this.buttonDecreaseHeatingRate);
			this.Controls.Add(this.buttonIncreaseCoolingRate);
			this.Controls.Add(this.buttonIncreaseHeatingRate);
			this.Controls.Add(this.continueButton);
			this.Controls.Add(this.backButton);
			this.Name = "RampRateScreen";
			this.Size = new System.Drawing.Size(640, 480);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
