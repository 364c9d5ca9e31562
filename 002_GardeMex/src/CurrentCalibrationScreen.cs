/*
 * Lets the user trim the board's heating and cooling current adjustments while the TEC is driven,
 * then save them to EEPROM and an XML calibration file. ShowScreen must run first: it takes the
 * board from the controller in context, loads the stored adjustments into working fields and
 * switches every output off. The two Adjust buttons pick heating or cooling, set the TEC drive and
 * reveal the step buttons. Each step goes through AdjustCurrent, which clamps both values and
 * sends them to the board at once. SAVE stores the values only if they changed; CANCEL restores
 * the stored ones. Each queues a GUI event afterwards.
 */
#region

using System;
using System.Drawing;
using FirmwareInterface;
using MobileUI;

#endregion

namespace GardeMex
{
    public class CurrentCalibrationScreen : HalfScreenControl
    {
        private FluidButton continueButton;
        private FluidButton backButton;
        private FluidSimpleGrayButton buttonIncreaseCurrent;
        private FluidSimpleGrayButton buttonDecreaseCurrent;
        private FluidSimpleGrayButton buttonAdjustCooling;
        private FluidSimpleGrayButton buttonAdjustHeating;
        private FluidLabel labelHeatingAdjust;
        private FluidLabel labelCoolingAdjust;
        private FluidSimpleGrayButton buttonIncrease10;
        private FluidSimpleGrayButton buttonDecrease10;
        /// <summary>
        /// Working copies of the adjustments as fractions, where 0.05 means 5%. They are compared
        /// against the stored calibration on save.
        /// </summary>
        private decimal currentHeatingAdjust;
        private decimal currentCoolingAdjust;
        /// <summary>
        /// Chooses which working value AdjustCurrent changes; only the two Adjust buttons set it.
        /// </summary>
        private bool isCooling;

        private ZaltaDex.TCBoard board;
        private System.ComponentModel.IContainer components;
        private FluidRadioButton TurnOnCurrentRadioButton;

        public CurrentCalibrationScreen()
        {
            InitializeComponent();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();

            // The board is assigned only here, and every handler below uses it, so this must run
            // before any button is pressed.
            if (context.QUAROTO is TCController)
                board = (context.QUAROTO as TCController).Board;

            currentCoolingAdjust = context.HardwareConfiguration.Calibration.CoolingAdjust;
            currentHeatingAdjust = context.HardwareConfiguration.Calibration.HeatingAdjust;

            // Starts with the controller off and both duty cycles at zero, so no current flows
            // until a direction is chosen.
            board.SetTempControllerMode(TempControllerMode.Off);
            board.SetHeaterRingDutyCycle(0M);
            board.SetTECDutyCycle(0M, true, -1);

            // Step buttons stay hidden until an Adjust button selects heating or cooling.
            buttonIncreaseCurrent.Visible = false;
            buttonDecreaseCurrent.Visible = false;
            buttonIncrease10.Visible = false;
            buttonDecrease10.Visible = false;

            // The fraction is shown as a percentage: 0.05 times 100 gives 5.00, and the trailing
            // zeros follow the decimal's scale.
            labelCoolingAdjust.Text = string.Format("{0}%", currentCoolingAdjust * 100);
            labelHeatingAdjust.Text = string.Format("{0}%", currentHeatingAdjust * 100);
        }

        private void continueButton_Click(object sender, EventArgs e)
        {
            // Outputs are shut off whether or not anything is saved.
            board.SetPower(false);
            board.SetTempControllerMode(TempControllerMode.Off);
            board.SetHeaterRingDutyCycle(0M);
            board.SetTECDutyCycle(0M, true, -1);
            try
            {
                // EEPROM, ramp rates and the file are touched only when at least one value differs
                // from the stored calibration.
                if ((context.HardwareConfiguration.Calibration.HeatingAdjust != currentHeatingAdjust) ||
                    (context.HardwareConfiguration.Calibration.CoolingAdjust != currentCoolingAdjust))
                {
                    board.BeginEEPROM();
                    // Each value is stored offset by 1000, so the clamped range -0.75..0.75
                    // becomes 250..1750. For example, 0.05 is written as 1050. Address 20 holds
                    // heating and 22 holds cooling.
                    board.WriteEEPROM(20,
                                      (ushort) (1000M + (currentHeatingAdjust*1000M)));
                    board.WriteEEPROM(22,
                                      (ushort) (1000M + (currentCoolingAdjust*1000M)));
                    board.EndEEPROM();
                    board.WriteMagicNumber();

                    context.HardwareConfiguration.Calibration.CoolingAdjust = currentCoolingAdjust;
                    context.HardwareConfiguration.Calibration.HeatingAdjust = currentHeatingAdjust;

                    // Changing the current adjustment also resets both ramp-rate deltas to zero,
                    // in the config and on the board.
                    context.HardwareConfiguration.Calibration.HeatingRampRateDelta = 0;
                    context.HardwareConfiguration.Calibration.CoolingRampRateDelta = 0;
                    board.WriteRampRateAdjustment(0, 0);

                    // The file name is made per board by substituting the serial number into the
                    // path template.
                    string filename = PathManager.CalibrationConfigurationFile.Replace("%BOARDSERIAL%", context.SoftwareConfiguration.SerialNumber);
                    ZaltaDex.Storage.SaveXml(context.HardwareConfiguration.Calibration, filename);
                }
                // Acknowledge is queued only if every step above succeeded; any exception instead
                // raises MajorError with its text.
                context.Executor.QueueEvent(GUIEvents.Acknowledge);
            }
            catch (Exception exception)
            {
                context.LastError = exception.ToString();
                context.LastErrorTitle = "Unable to save heating and cooling current adjustment";
                context.Executor.QueueEvent(TCEvents.MajorError);
            }
        }

        /// <summary>
        /// Stepping has already changed the board's live values, so Cancel sends the stored ones
        /// back before shutting the outputs off.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            //Restore the original values that was used before the calibration.
            board.SetHeatingCoolingCurrentAdjust(context.HardwareConfiguration.Calibration.HeatingAdjust,
                                                 context.HardwareConfiguration.Calibration.CoolingAdjust);
            board.SetTempControllerMode(TempControllerMode.Off);
            board.SetHeaterRingDutyCycle(0M);
            board.SetTECDutyCycle(0M, true, -1);

            context.Executor.QueueEvent(GUIEvents.Cancel);
        }

        /// <summary>
        /// Adds delta to the selected value, then clamps both to ±0.75 and sends both to the board.
        /// Example: 0.70 + 0.1 = 0.80, which is clamped to 0.75.
        /// </summary>
        private void AdjustCurrent(decimal delta)
        {
            if (!isCooling)
                currentHeatingAdjust += delta;
            else
                currentCoolingAdjust += delta;

            //clamp value
            currentHeatingAdjust = Math.Min(currentHeatingAdjust, 0.75M);
            currentHeatingAdjust = Math.Max(currentHeatingAdjust, -0.75M);

            //clamp value
            currentCoolingAdjust = Math.Min(currentCoolingAdjust, 0.75M);
            currentCoolingAdjust = Math.Max(currentCoolingAdjust, -0.75M);

            try
            {
                // If this fails, the working values keep their new numbers and the labels below
                // still update.
                board.SetHeatingCoolingCurrentAdjust(currentHeatingAdjust, currentCoolingAdjust);
            }
            catch (Exception exception)
            {
                context.LastError = exception.ToString();
                context.LastErrorTitle = "Unable to set heating and cooling currents";
                context.Executor.QueueEvent(TCEvents.MajorError);
            }

            labelCoolingAdjust.Text = string.Format("{0}%", currentCoolingAdjust * 100);
            labelHeatingAdjust.Text = string.Format("{0}%", currentHeatingAdjust * 100);
        }

        private void buttonAdjustHeating_Click(object sender, EventArgs e)
        {
            isCooling = false;

            // The TEC runs at full duty when the box is checked or hidden. InitializeComponent
            // hides it and this class never shows it, so full duty is what runs. The second
            // argument is true for heating and false for cooling.
            if (TurnOnCurrentRadioButton.IsChecked || !TurnOnCurrentRadioButton.Visible)
                board.SetTECDutyCycle(1M, true, -1);
            else
                board.SetTECDutyCycle(0M, true, -1);

            buttonIncreaseCurrent.Visible = true;
            buttonDecreaseCurrent.Visible = true;
            buttonIncrease10.Visible = true;
            buttonDecrease10.Visible = true;
        }

        private void buttonAdjustCooling_Click(object sender, EventArgs e)
        {
            isCooling = true;

            if (TurnOnCurrentRadioButton.IsChecked || !TurnOnCurrentRadioButton.Visible)
                board.SetTECDutyCycle(1M, false, -1);
            else
                board.SetTECDutyCycle(0M, false, -1);

            buttonIncreaseCurrent.Visible = true;
            buttonDecreaseCurrent.Visible = true;
            buttonIncrease10.Visible = true;
            buttonDecrease10.Visible = true;
        }

        private void buttonDecreaseCurrent_Click(object sender, EventArgs e)
        {
            // A step of 0.01 matches the "1%" labels, and 0.1 matches "10%".
            AdjustCurrent(-0.01M);
        }

        private void buttonIncreaseCurrent_Click(object sender, EventArgs e)
        {
            AdjustCurrent(0.01M);
        }

        private void buttonIncrease10_Click(object sender, EventArgs e)
        {
            AdjustCurrent(0.1M);
        }

        private void buttonDecrease10_Click(object sender, EventArgs e)
        {
            AdjustCurrent(-0.1M);
        }

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when called from Dispose, not from a finalizer.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            continueButton = new MobileUI.FluidButton();
            backButton = new MobileUI.FluidButton();
            buttonIncreaseCurrent = new MobileUI.FluidSimpleGrayButton();
            buttonDecreaseCurrent = new MobileUI.FluidSimpleGrayButton();
            buttonAdjustCooling = new MobileUI.FluidSimpleGrayButton();
            buttonAdjustHeating = new MobileUI.FluidSimpleGrayButton();
            labelHeatingAdjust = new MobileUI.FluidLabel();
            labelCoolingAdjust = new MobileUI.FluidLabel();
            buttonIncrease10 = new MobileUI.FluidSimpleGrayButton();
            buttonDecrease10 = new MobileUI.FluidSimpleGrayButton();
            TurnOnCurrentRadioButton = new MobileUI.FluidRadioButton();
            this.SuspendLayout();
            // 
            // continueButton
            // 
            this.continueButton.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.continueButton.Location = new System.Drawing.Point(427, 303);
            this.continueButton.MultiLines = false;
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new System.Drawing.Size(213, 99);
            this.continueButton.TabIndex = 4;
            this.continueButton.Text = "SAVE";
            this.continueButton.Click += new System.EventHandler(this.continueButton_Click);
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.backButton.Location = new System.Drawing.Point(3, 303);
            this.backButton.MultiLines = false;
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(157, 99);
            this.backButton.TabIndex = 3;
            this.backButton.Text = "CANCEL";
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // buttonIncreaseCurrent
            // 
            this.buttonIncreaseCurrent.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.buttonIncreaseCurrent.Location = new System.Drawing.Point(187, 146);
            this.buttonIncreaseCurrent.Name = "buttonIncreaseCurrent";
            this.buttonIncreaseCurrent.Size = new System.Drawing.Size(117, 56);
            this.buttonIncreaseCurrent.TabIndex = 5;
            this.buttonIncreaseCurrent.Text = "+ 1%";
            this.buttonIncreaseCurrent.Visible = false;
            this.buttonIncreaseCurrent.Click += new System.EventHandler(this.buttonIncreaseCurrent_Click);
            // 
            // buttonDecreaseCurrent
            // 
            this.buttonDecreaseCurrent.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.buttonDecreaseCurrent.Location = new System.Drawing.Point(187, 223);
            this.buttonDecreaseCurrent.Name = "buttonDecreaseCurrent";
            this.buttonDecreaseCurrent.Size = new System.Drawing.Size(117, 56);
            this.buttonDecreaseCurrent.TabIndex = 5;
            this.buttonDecreaseCurrent.Text = "- 1%";
            this.buttonDecreaseCurrent.Visible = false;
            this.buttonDecreaseCurrent.Click += new System.EventHandler(this.buttonDecreaseCurrent_Click);
            // 
            // buttonAdjustCooling
            // 
            this.buttonAdjustCooling.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.buttonAdjustCooling.Location = new System.Drawing.Point(351, 3);
            this.buttonAdjustCooling.Name = "buttonAdjustCooling";
            this.buttonAdjustCooling.Size = new System.Drawing.Size(286, 56);
            this.buttonAdjustCooling.TabIndex = 5;
            this.buttonAdjustCooling.Text = "ADJUST COOLING CURRENT";
            this.buttonAdjustCooling.Click += new System.EventHandler(this.buttonAdjustCooling_Click);
            // 
            // buttonAdjustHeating
            // 
            this.buttonAdjustHeating.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.buttonAdjustHeating.Location = new System.Drawing.Point(0, 3);
            this.buttonAdjustHeating.Name = "buttonAdjustHeating";
            this.buttonAdjustHeating.Size = new System.Drawing.Size(286, 56);
            this.buttonAdjustHeating.TabIndex = 5;
            this.buttonAdjustHeating.Text = "ADJUST HEATING CURRENT";
            this.buttonAdjustHeating.Click += new System.EventHandler(this.buttonAdjustHeating_Click);
            // 
            // labelHeatingAdjust
            // 
            this.labelHeatingAdjust.BackColor = System.Drawing.Color.White;
            this.labelHeatingAdjust.BackgroundImage = null;
            this.labelHeatingAdjust.DisabledBackgroundImage = null;
            this.labelHeatingAdjust.FitBackgroundImage = false;
            this.labelHeatingAdjust.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelHeatingAdjust.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelHeatingAdjust.IsError = false;
            this.labelHeatingAdjust.Location = new System.Drawing.Point(3, 65);
            this.labelHeatingAdjust.Name = "labelHeatingAdjust";
            this.labelHeatingAdjust.PressedBackgroundImage = null;
            this.labelHeatingAdjust.Size = new System.Drawing.Size(263, 32);
            this.labelHeatingAdjust.TabIndex = 11;
            this.labelHeatingAdjust.Text = "0";
            this.labelHeatingAdjust.UseForeColor = false;
            this.labelHeatingAdjust.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // labelCoolingAdjust
            // 
            this.labelCoolingAdjust.BackColor = System.Drawing.Color.White;
            this.labelCoolingAdjust.BackgroundImage = null;
            this.labelCoolingAdjust.DisabledBackgroundImage = null;
            this.labelCoolingAdjust.FitBackgroundImage = false;
            this.labelCoolingAdjust.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelCoolingAdjust.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelCoolingAdjust.IsError = false;
            this.labelCoolingAdjust.Location = new System.Drawing.Point(351, 65);
            this.labelCoolingAdjust.Name = "labelCoolingAdjust";
            this.labelCoolingAdjust.PressedBackgroundImage = null;
            this.labelCoolingAdjust.Size = new System.Drawing.Size(263, 32);
            this.labelCoolingAdjust.TabIndex = 11;
            this.labelCoolingAdjust.Text = "0";
            this.labelCoolingAdjust.UseForeColor = false;
            this.labelCoolingAdjust.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // buttonIncrease10
            // 
            this.buttonIncrease10.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.buttonIncrease10.Location = new System.Drawing.Point(324, 146);
            this.buttonIncrease10.Name = "buttonIncrease10";
            this.buttonIncrease10.Size = new System.Drawing.Size(121, 56);
            this.buttonIncrease10.TabIndex = 5;
            this.buttonIncrease10.Text = "+ 10%";
            this.buttonIncrease10.Visible = false;
            this.buttonIncrease10.Click += new System.EventHandler(this.buttonIncrease10_Click);
            // 
            // buttonDecrease10
            // 
            this.buttonDecrease10.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.buttonDecrease10.Location = new System.Drawing.Point(324, 223);
            this.buttonDecrease10.Name = "buttonDecrease10";
            this.buttonDecrease10.Size = new System.Drawing.Size(121, 56);
            this.buttonDecrease10.TabIndex = 5;
            this.buttonDecrease10.Text = "- 10%";
            this.buttonDecrease10.Visible = false;
            this.buttonDecrease10.Click += new System.EventHandler(this.buttonDecrease10_Click);
            // 
            // TurnOnCurrentRadioButton
            // 
            this.TurnOnCurrentRadioButton.BackColor = System.Drawing.Color.White;
            this.TurnOnCurrentRadioButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.TurnOnCurrentRadioButton.Group = null;
            this.TurnOnCurrentRadioButton.IsChecked = false;
            this.TurnOnCurrentRadioButton.Location = new System.Drawing.Point(187, 312);
            this.TurnOnCurrentRadioButton.Name = "TurnOnCurrentRadioButton";
            this.TurnOnCurrentRadioButton.Size = new System.Drawing.Size(234, 34);
            this.TurnOnCurrentRadioButton.TabIndex = 12;
            this.TurnOnCurrentRadioButton.Text = "Turn On TEC Current";
            this.TurnOnCurrentRadioButton.Value = null;
            this.TurnOnCurrentRadioButton.Visible = false;
            // 
            // CurrentCalibrationScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.TurnOnCurrentRadioButton);
            this.Controls.Add(this.labelCoolingAdjust);
            this.Controls.Add(this.labelHeatingAdjust);
            this.Controls.Add(this.buttonDecrease10);
            this.Controls.Add(this.buttonDecreaseCurrent);
            this.Controls.Add(this.buttonAdjustHeating);
            this.Controls.Add(this.buttonAdjustCooling);
            this.Controls.Add(this.buttonIncrease10);
            this.Controls.Add(this.buttonIncreaseCurrent);
            this.Controls.Add(this.continueButton);
            this.Controls.Add(this.backButton);
            this.Name = "CurrentCalibrationScreen";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
