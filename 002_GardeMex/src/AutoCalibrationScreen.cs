/*
 * Renders the automatic calibration screen from the shared context. UpdateScreen reads
 * context.ScreenState and sets the text, the button captions and visibility, and the event each
 * button will queue. It reads the calibration record in context["ActiveCalibrationInfo"] and,
 * while calibrating, reads the fixture temperatures under context.sensorLock. The click handlers
 * only queue the event that the last UpdateScreen stored, so a button's meaning changes only when
 * the screen is updated again. On the start step, CONTINUE also sets context.SkipBarcodeScan
 * before queuing the load event.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Automatic calibration with the temperature test fixture, in four states: start (load the
    /// fixture), execute (progress, abort), error and end (the new calibration, SAVE or CANCEL).
    /// </summary>
    public class AutoCalibrationScreen : HalfScreenControl
    {
        /// <summary>
        /// Events the two buttons queue, chosen per state.
        /// </summary>
        private string backButtonEvent;
        private string continueButtonEvent;

        private System.ComponentModel.IContainer components = null;
        private FluidLabel LabelInfo;
        private FluidButton backButton;
        private FluidButton continueButton;

        public AutoCalibrationScreen()
        {
            InitializeComponent();
        }

        public override void UpdateScreen()
        {
            // Defaults are restored on every update so that a caption or a hidden button from an
            // earlier state does not carry over; each case below overrides only what differs.
            backButton.Visible = true;
            continueButton.Visible = true;
            backButton.Text = "BACK";
            continueButton.Text = "CONTINUE";
            LabelInfo.IsError = false;
            backButtonEvent = GUIEvents.Back;
            continueButtonEvent = TCEvents.Load;

            StringBuilder sb = new StringBuilder();
            // The cast runs in every state, but calInfo is used only by the execute and end cases.
            ActiveHardwareCalibrationInfo calInfo = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
            switch (context.ScreenState)
            {
                case ScreenStates.AutoCalibrateStart:
                    sb.Append("Connect the temperature test fixture, place it on the tray, close the cover and press \"CONTINUE\".");
                    break;
                case ScreenStates.AutoCalibrateExecute:
                    // The index is clamped for the array lookup only, so it never reads past the
                    // end. With 5 default temperatures and CurrentIndex 5, the counter shows 6/5
                    // and the temperature shown is the one at index 4.
                    sb.AppendFormat("Point {0}/{1}: {2} C\n", calInfo.CurrentIndex + 1, calInfo.DefaultTemps.Length,
                        calInfo.DefaultTemps[Math.Min(calInfo.CurrentIndex, calInfo.DefaultTemps.Length - 1)]);
                    sb.AppendLine(context.AutoCalStatus);
                    // Holding context.sensorLock while reading TTFTemps keeps this read from
                    // interleaving with other code that takes the same lock.
                    lock (context.sensorLock)
                    {
                        for (int i = 0; i < context.TTFTemps.Length; i++)
                        {
                            // Each value is right-aligned in 6 characters with two decimals, four
                            // per line: indexes 3, 7, … end a line and the others are followed by
                            // two spaces, e.g. 25.5 prints as " 25.50".
                            sb.AppendFormat("{0,6:0.00}{1}", context.TTFTemps[i], (i % 4 == 3) ? "\n" : "  ");
                        }
                    }
                    // With BACK hidden, ABORT is the only way out of a running calibration.
                    backButton.Visible = false;
                    continueButton.Text = "ABORT";
                    continueButtonEvent = GUIEvents.AbortAutoCal;
                    break;
                case ScreenStates.AutoCalibrateError:
                    LabelInfo.IsError = true;
                    sb.Append("Error encountered during calibration: " + context.LastError);
                    backButton.Visible = false;
                    continueButton.Text = "OK";
                    continueButtonEvent = GUIEvents.Acknowledge;
                    break;
                case ScreenStates.AutoCalibrateEnd:
                    sb.Append("Calibration completed successfully. Please remove the fixture.\n" +
                        "Press \"SAVE\" to confirm calibration, \"CANCEL\" to abort the calibration. New calibration is:\n");
                    sb.AppendFormat("Ambient temp: {0}C\n", calInfo.AmbientTemp);
                    // ChuckTemps must have at least as many entries as ChipTemps, since both are
                    // indexed by the same i.
                    for (int i = 0; i < calInfo.ChipTemps.Length; i++)
                    {
                        sb.AppendFormat("Chip temp: {0} - chuck temp: {1}\n", calInfo.ChipTemps[i], calInfo.ChuckTemps[i]);
                    }
                    foreach (ActiveHeaterCalibrationInfo heaterInfo in calInfo.Heaters)
                    {
                        sb.AppendFormat("Heater {0} - A={1:0.000000} B={2:0.000000} C={3:0.000000}\n",
                            heaterInfo.Index, heaterInfo.A, heaterInfo.B, heaterInfo.C);
                    }
                    backButton.Text = "CANCEL";
                    backButtonEvent = GUIEvents.Cancel;
                    continueButton.Text = "SAVE";
                    // SAVE queues the same Acknowledge event as OK does in the error state.
                    continueButtonEvent = GUIEvents.Acknowledge;
                    break;
            }
            // The label is assigned only when the built text differs, so repeated updates with
            // unchanged content leave it alone.
            if (LabelInfo.Text != sb.ToString())
                LabelInfo.Text = sb.ToString();
        }

        private void continueButton_Click(object sender, EventArgs e)
        {
            // The fixture carries no chip barcode, and a barcode error has no way out of the
            // start state.
            if (continueButtonEvent == TCEvents.Load)
                context.SkipBarcodeScan = true;
            // This is the event chosen by the most recent UpdateScreen; before the first update it
            // is still null.
            context.Executor.QueueEvent(continueButtonEvent);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(backButtonEvent);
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
            this.LabelInfo = new FluidLabel();
            this.backButton = new FluidButton();
            this.continueButton = new FluidButton();
            this.SuspendLayout();
            // 
            // LabelInfo
            // 
            this.LabelInfo.BackColor = Color.White;
            this.LabelInfo.Font = new Font("Arial", 12F, FontStyle.Bold);
            this.LabelInfo.Location = new Point(3, 3);
            this.LabelInfo.Name = "LabelInfo";
            this.LabelInfo.Size = new Size(634, 295);
            // 
            // backButton
            // 
            this.backButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.backButton.Location = new Point(3, 306);
            this.backButton.Name = "backButton";
            this.backButton.Size = new Size(210, 96);
            this.backButton.Click += new EventHandler(this.backButton_Click);
            // 
            // continueButton
            // 
            this.continueButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.continueButton.Location = new Point(427, 306);
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new Size(210, 96);
            this.continueButton.Click += new EventHandler(this.continueButton_Click);
            // 
            // AutoCalibrationScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.LabelInfo);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.continueButton);
            this.Name = "AutoCalibrationScreen";
            this.ResumeLayout(false);
        }
    }
}
