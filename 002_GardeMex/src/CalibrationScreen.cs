/*
 * Drives a step-by-step temperature calibration screen whose text, buttons and button events
 * follow context.ScreenState and the current calibration point, and lets the user trim each
 * heater's correction by steps of 0.01. UpdateScreen rebuilds the layout only when the state or
 * point changes, and it first makes sure the heater panel holds one plus button, one minus button
 * and one label for each configured heater. A plus or minus click calls UpdateHeater. That method
 * refits the heater's A, B and C factors from its stored corrections, writes them to the board and
 * shows the new percentage. The Back and Continue buttons queue whatever event the last rebuild
 * assigned to them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MobileUI;

namespace GardeMex
{
	/// <summary>
	/// This screen is used for both auto (assisted) and manual calibration 
	/// </summary>
	public class CalibrationScreen : HalfScreenControl
	{
        /// <summary>
        /// Last state the layout was built for. UpdateScreen rebuilds the layout when
        /// context.ScreenState differs from it or the point differs from lastPoint.
        /// </summary>
        private ScreenStates lastScreenState;
        /// <summary>
        /// Calibration point the layout was built for: BACK moves to the point before without a
        /// change of state, so a change of point rebuilds the layout too.
        /// </summary>
        private int lastPoint;
        /// <summary>
        /// Event queued by the back button, set on each layout rebuild: GUIEvents.Back by default,
        /// or Cancel at the end screen.
        /// </summary>
        private string backButtonEvent;
        /// <summary>
        /// Event queued by the continue button: GUIEvents.Next by default, or TCEvents.Load at the
        /// start screen, which also makes continueButton_Click reset the heater factors first.
        /// </summary>
        private string continueButtonEvent;
        /// <summary>
        /// Button positions on the bottom row. leftLocation and rightLocation match the designer
        /// positions of backButton and continueButton; centerLocation is used when only one button
        /// shows.
        /// </summary>
        private System.Drawing.Point centerLocation;
        private System.Drawing.Point leftLocation;
        private System.Drawing.Point rightLocation;

        private System.ComponentModel.IContainer components;
        private FluidLabel LabelInfo;
        private FluidButton backButton;
        private FluidButton continueButton;
        private System.Windows.Forms.Panel panelHeaters;
        /// <summary>
        /// Hidden designer button whose size and font are copied onto every generated plus and
        /// minus button.
        /// </summary>
        private FluidSimpleGrayButton fluidSimpleGrayButtonTemplate;
        private FluidSimpleGrayButton vacuumOnButton;
        private FluidSimpleGrayButton vacuumOffButton;

        /// <summary>
        /// Maps each generated plus button to the heater index it adjusts; the click handler looks
        /// up the sender here.
        /// </summary>
        private Dictionary<FluidSimpleGrayButton, int> plusButtons = new Dictionary<FluidSimpleGrayButton, int>();
        private Dictionary<FluidSimpleGrayButton, int> minusButtons = new Dictionary<FluidSimpleGrayButton, int>();
        /// <summary>
        /// Heater index to its percentage label, filled by UpdatePanelHeaters and written by
        /// UpdateHeater and UpdateScreen.
        /// </summary>
        private Dictionary<int, FluidLabel> heaterLabels = new Dictionary<int, FluidLabel>();


		/// <summary>
		/// Initialize the calibration screen.
		/// </summary>
        public CalibrationScreen()
		{
			InitializeComponent();
            this.leftLocation = new System.Drawing.Point(3, 306);
            this.rightLocation = new System.Drawing.Point(427, 306);
            this.centerLocation = new System.Drawing.Point(214, 306);
        }

        private void UpdatePanelHeaters()
        {
            // Rebuilds the controls only when the heater count differs from the number of plus
            // buttons, so the first call builds them and later calls with the same count keep the
            // existing controls.
            if (context.HardwareConfiguration.HeaterInfos.Count != plusButtons.Count)
            {
                foreach (FluidSimpleGrayButton plus in plusButtons.Keys)
                {
                    // Unsubscribing with a new delegate works because delegates to the same method
                    // on the same instance compare equal.
                    plus.Click -= new EventHandler(plusButton_Click);
                    panelHeaters.Controls.Remove(plus);
                }
                foreach (FluidSimpleGrayButton minus in minusButtons.Keys)
                {
                    minus.Click -= new EventHandler(minusButton_Click);
                    panelHeaters.Controls.Remove(minus);
                }
                foreach (FluidLabel label in heaterLabels.Values)
                {
                    panelHeaters.Controls.Remove(label);
                }
                plusButtons.Clear();
                minusButtons.Clear();
                heaterLabels.Clear();
                foreach (ZaltaDex.HeaterInfo info in context.HardwareConfiguration.HeaterInfos)
                {
                    FluidSimpleGrayButton plus = new FluidSimpleGrayButton();
                    plus.Width = this.fluidSimpleGrayButtonTemplate.Width;
                    plus.Height = this.fluidSimpleGrayButtonTemplate.Height;
                    plus.Font = this.fluidSimpleGrayButtonTemplate.Font;
                    // Each heater column sits at panel centre plus X*150, with plus left and minus
                    // right of it and a 12 px gap between them. For example, with a 634x194 panel,
                    // an 83x56 template and X=1, Y=0, plus lands at (378, 69) and minus at (473,
                    // 69).
                    plus.Location = new System.Drawing.Point(panelHeaters.Width / 2 + info.X * 150 - this.fluidSimpleGrayButtonTemplate.Width - 6,
                        panelHeaters.Height / 2 + info.Y * 60 - this.fluidSimpleGrayButtonTemplate.Height / 2);
                    plus.Text = "+";
                    plus.Click += new EventHandler(plusButton_Click);
                    plusButtons.Add(plus, info.Index);
                    panelHeaters.Controls.Add(plus);

                    FluidSimpleGrayButton minus = new FluidSimpleGrayButton();
                    minus.Width = this.fluidSimpleGrayButtonTemplate.Width;
                    minus.Height = this.fluidSimpleGrayButtonTemplate.Height;
                    minus.Font = this.fluidSimpleGrayButtonTemplate.Font;
                    minus.Location = new System.Drawing.Point(panelHeaters.Width / 2 + info.X * 150 + 6,
                        panelHeaters.Height / 2 + info.Y * 60 - this.fluidSimpleGrayButtonTemplate.Height / 2);
                    minus.Text = "-";
                    minus.Click += new EventHandler(minusButton_Click);
                    minusButtons.Add(minus, info.Index);
                    panelHeaters.Controls.Add(minus);

                    FluidLabel label = new FluidLabel();
                    label.Font = this.LabelInfo.Font;
                    label.HorizontalAlignment = System.Drawing.StringAlignment.Center;
                    label.VerticalAlignment = System.Drawing.StringAlignment.Center;
                    label.Text = "0%";
                    label.Width = 80;
                    label.Height = 24;
                    // Labels sit beyond the buttons at X*240 from centre, on the outer side, while
                    // a centre column (X=0) puts its label 24 px below the row centre. For
                    // example, with X=1, Y=0 the label is at (557, 85).
                    if (info.X < 0)
                    {
                        label.Location = new System.Drawing.Point(panelHeaters.Width / 2 + info.X * 240 - 80,
                            panelHeaters.Height / 2 + info.Y * 60 - 12);
                    }
                    else if (info.X > 0)
                    {
                        label.Location = new System.Drawing.Point(panelHeaters.Width / 2 + info.X * 240,
                            panelHeaters.Height / 2 + info.Y * 60 - 12);
                    }
                    else
                    {
                        label.Location = new System.Drawing.Point(panelHeaters.Width / 2,
                            panelHeaters.Height / 2 + info.Y * 60 + 24);
                    }
                    heaterLabels.Add(info.Index, label);
                    panelHeaters.Controls.Add(label);
                }
            }
        }

        private void UpdateHeater(int index, decimal delta)
        {
            // Needs the context entry to hold an ActiveHardwareCalibrationInfo; anything else
            // throws here, before the try below.
            ActiveHardwareCalibrationInfo calInfo = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
            foreach (ActiveHeaterCalibrationInfo heaterInfo in calInfo.Heaters)
            {
                if (index == heaterInfo.Index)
                {
                    // The delta is kept in CurrentCorrection even if the fit below fails.
                    heaterInfo.CurrentCorrection += delta;
                    // Temperature of the current calibration point; the loop below replaces the
                    // stored correction at an exactly equal temperature with the current one.
                    decimal temp = calInfo.DefaultTemps[calInfo.CurrentIndex];
                    try
                    {
                        List<double> temps = new List<double>();
                        List<double> corrections = new List<double>();
                        bool hasTemp = false;
                        for (int i = 0; i < heaterInfo.Temps.Count; i++)
                        {
                            if (heaterInfo.Temps[i] == temp)
                            {
                                hasTemp = true;
                                corrections.Add((double)heaterInfo.CurrentCorrection);
                            }
                            else
                            {
                                corrections.Add((double)heaterInfo.Corrections[i]);
                            }
                            // Every temperature is shifted down by 35 before fitting, so the
                            // fitted factors apply to the shifted temperature.
                            temps.Add((double)heaterInfo.Temps[i] - 35);
                        }
                        // The current point has no stored entry yet, so it is appended with the
                        // current correction.
                        if (!hasTemp)
                        {
                            temps.Add((double)temp - 35);
                            corrections.Add((double)heaterInfo.CurrentCorrection);
                        }
                        // The solver gets at least two points: a lone point is paired with
                        // temperature 0 (35 before the shift) at the same correction. For example,
                        // a single 60 becomes temps [25, 0] with corrections [c, c].
                        if (temps.Count < 2)
                        {
                            temps.Add(0);
                            corrections.Add(corrections[0]);
                        }
                        // Degree-1 least-squares fit. result[1] becomes B and result[0] becomes C,
                        // and A is always 0.
                        double[] result = DotNetMatrix.LeastSquareSolver.Solve(temps.ToArray(), corrections.ToArray(), 1);
                        // set heater calibration factors
                        if (context.QUAROTO is TCController)
                        {
                            ZaltaDex.TCBoard board = (context.QUAROTO as TCController).Board;
                            // Only a TCController board gets the new factors; the heater info is
                            // updated either way.
                            board.SetHeaterFactors(heaterInfo.Index, 0M, (decimal)result[1], (decimal)result[0]);
                        }
                        heaterInfo.A = 0M;
                        heaterInfo.B = (decimal)result[1];
                        heaterInfo.C = (decimal)result[0];
                        heaterLabels[index].Text = string.Format("{0}%", Math.Round(heaterInfo.CurrentCorrection * 100, 2));
                    }
                    catch (Exception)
                    {
                        // Any failure in the fit, the board write or the label lookup lands here;
                        // the message stays until the next layout rebuild.
                        this.LabelInfo.Text = "Unable to update heater compensation.";
                        this.LabelInfo.IsError = true;
                    }
                    break;
                }
            }
        }
        

        private void minusButton_Click(object sender, EventArgs e)
        {
            int index = minusButtons[(FluidSimpleGrayButton)sender];
            // Both constructors give scale 2: this one is -0.01 and plusButton_Click's is +0.01,
            // shown as a 1% step.
            UpdateHeater(index, new decimal(1, 0, 0, true, 2));
        }

        private void plusButton_Click(object sender, EventArgs e)
        {
            int index = plusButtons[(FluidSimpleGrayButton)sender];
            UpdateHeater(index, new decimal(1, 0, 0, false, 2));
        }

        /// <summary>
        /// Switch state when this screen is activated.
        /// </summary>
        public override void ShowScreen()
        {
            base.ShowScreen();
            // Forces the next UpdateScreen to rebuild the layout, unless ScreenState is itself
            // None.
            this.lastScreenState = ScreenStates.None;
        }

        /// <summary>
        /// Refresh the UI based on current screen state.
        /// </summary>
        public override void UpdateScreen()
        {
            // first update heaters panel
            UpdatePanelHeaters();

            // then update UI based on current state and point
            ActiveHardwareCalibrationInfo info = context["ActiveCalibrationInfo"] as ActiveHardwareCalibrationInfo;
            // -1 stands for "no calibration info". A change of point alone, as when BACK steps to
            // the previous temperature, also triggers a rebuild.
            int point = info != null ? info.CurrentIndex : -1;
            // Skipping unchanged states keeps repeated refreshes from overwriting label text such
            // as an UpdateHeater error.
            if (this.lastScreenState != context.ScreenState || this.lastPoint != point)
            {
                this.SuspendLayout();

                // default values
                this.backButton.Visible = true;
                this.backButton.Text = "BACK";
                this.backButton.Location = this.leftLocation;
                this.continueButton.Text = "CONTINUE";
                this.continueButton.Visible = true;
                this.continueButton.Location = this.rightLocation;
                this.vacuumOnButton.Visible = false;
                this.vacuumOffButton.Visible = false;

                backButtonEvent = GUIEvents.Back;
                continueButtonEvent = GUIEvents.Next;

                this.LabelInfo.IsError = false;
                this.LabelInfo.Height = 267;
                panelHeaters.Visible = false;

                decimal temp;
                switch (context.ScreenState)
                {
                    case ScreenStates.CalibrateStart:
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        sb.Append("Open the cover, and place temperature calibration sensor array on the tray.\n" 
                            + "Close the cover and press \"CONTINUE\".\n");
                        sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                            "Current calibration (done at {0}C ambient) is:\n", context.HardwareConfiguration.Calibration.AmbientTemp);
                        // ChipTemps and ChuckTemps are read pairwise by index, so ChuckTemps must
                        // be at least as long as ChipTemps.
                        for (int i = 0; i < context.HardwareConfiguration.Calibration.ChipTemps.Length; i++)
                        {
                            sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                                "Chip temp: {0} - chuck temp: {1}\n"
                                , context.HardwareConfiguration.Calibration.ChipTemps[i]
                                , context.HardwareConfiguration.Calibration.ChuckTemps[i]);
                        }
                        foreach(ZaltaDex.HeaterCalibration calibration in context.HardwareConfiguration.Calibration.HeaterCalibrations)
                        {
                            sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                                "Heater {0} - A={1:0.000000} B={2:0.000000} C={3:0.000000}\n"
                                , calibration.Index
                                , calibration.A
                                , calibration.B
                                , calibration.C );
                        }
                        this.LabelInfo.Text = sb.ToString();
                        // Only this state assigns Load, which makes continueButton_Click clear the
                        // factors before queuing it.
                        continueButtonEvent = TCEvents.Load;
                        break;
                    case ScreenStates.CalibrateEnd:
                        // Shows the new values held in the active calibration info rather than
                        // those in the hardware configuration; SAVE queues Acknowledge and CANCEL
                        // queues Cancel.
                        ActiveHardwareCalibrationInfo calInfo = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
                        sb = new System.Text.StringBuilder("Calibration completed successfully. Please remove the sensor array.\n" +
                            "Press \"SAVE\" to confirm calibration, \"CANCEL\" to abort the calibration. New calibration is:\n");
                        sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                            "Ambient temp: {0}C\n", calInfo.AmbientTemp);
                        for (int i = 0; i < calInfo.ChipTemps.Length; i++)
                        {
                            sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                                "Chip temp: {0} - chuck temp: {1}\n", calInfo.ChipTemps[i], calInfo.ChuckTemps[i]);
                        }
                        foreach (ActiveHeaterCalibrationInfo heaterInfo in calInfo.Heaters)
                        {
                            sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                                "Heater {0} - A={1:0.000000} B={2:0.000000} C={3:0.000000}\n",
                                heaterInfo.Index, heaterInfo.A, heaterInfo.B, heaterInfo.C);
                        }
                        this.LabelInfo.Text = sb.ToString();
                        this.backButton.Text = "CANCEL";
                        backButtonEvent = GUIEvents.Cancel;
                        this.continueButton.Text = "SAVE";
                        continueButtonEvent = GUIEvents.Acknowledge;
                        break;
                    case ScreenStates.CalibrateError:
                        this.LabelInfo.IsError = true;
                        this.LabelInfo.Text = "Error encountered during calibration: " + context.LastError;
                        this.backButton.Visible = false;
                        // Back is hidden here, so OK moves to the centre and acknowledges the
                        // error.
                        this.continueButton.Location = centerLocation;
                        this.continueButton.Text = "OK";
                        continueButtonEvent = GUIEvents.Acknowledge;
                        break;
                    case ScreenStates.CalibrateSetTempStart:
                        calInfo = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
                        temp = calInfo.DefaultTemps[calInfo.CurrentIndex];
                        // Shows the point as a one-based position, e.g. CurrentIndex 0 of 3
                        // temperatures reads "(1/3)".
                        this.LabelInfo.Text = string.Format("Press \"CONTINUE\" to set temperature to {0} C ({1}/{2})", temp, 
                            calInfo.CurrentIndex + 1, calInfo.DefaultTemps.Length);
                        continueButtonEvent = GUIEvents.Next;
                        break;
                    case ScreenStates.CalibrateSetTempDone:
                        calInfo = (ActiveHardwareCalibrationInfo)context["ActiveCalibrationInfo"];
                        temp = calInfo.DefaultTemps[calInfo.CurrentIndex];
                        this.LabelInfo.Text = string.Format("Wait for the temperature to stabilize at {0}C ({1}/{2}), adjust heaters compensation to achieve uniformity, and press \"CONTINUE\" to enter actual temperature",
                            temp, calInfo.CurrentIndex + 1, calInfo.DefaultTemps.Length);

                        // update heater controls
                        if (temp >= 40)
                        {
                            this.LabelInfo.Height = 60;
                            foreach (ActiveHeaterCalibrationInfo heaterInfo in calInfo.Heaters)
                            {
                                // Reads labels by heater index, so each heater in the calibration
                                // info needs a label built from the hardware configuration.
                                heaterLabels[heaterInfo.Index].Text = string.Format("{0}%", Math.Round(heaterInfo.CurrentCorrection * 100, 2));
                            }
                            panelHeaters.Visible = true;
                        }

                        continueButtonEvent = GUIEvents.Next;
                        // Vacuum controls appear only while the temperature is settling; every
                        // other state hides them.
                        vacuumOnButton.Visible = true;
                        vacuumOffButton.Visible = true;
                        break;
                }
                
                this.ResumeLayout();
                // Saved only after a rebuild, so the next UpdateScreen compares against the layout
                // actually shown.
                this.lastScreenState = context.ScreenState;
                this.lastPoint = point;
            }
        }

        private void continueButton_Click(object sender, EventArgs e)
        {
            // reset heater factors and store current ambient temperature
            if (continueButtonEvent == TCEvents.Load)
            {
                if (context.QUAROTO is TCController)
                {
                    ZaltaDex.TCBoard board = (context.QUAROTO as TCController).Board;
                    foreach (ZaltaDex.HeaterInfo heaterInfo in context.HardwareConfiguration.HeaterInfos)
                    {
                        board.SetHeaterFactors(heaterInfo.Index, 0M, 0M, 0M);
                    }
                    board.SetCalibrationAmbientTemp(board.ReadAmbientTemp());
                }
            }
            context.Executor.QueueEvent(continueButtonEvent);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent( backButtonEvent );
        }

        private void vacuumOnButton_Click(object sender, EventArgs e)
        {
            try
            {
                // A failed vacuum switch is not shown on this screen; it is turned into a
                // MajorError event.
                context.QUAROTO.SwitchVacuum(true);
            }
            catch
            {
                context.Executor.QueueEvent(TCEvents.MajorError);
            }
        }

        private void vacuumOffButton_Click(object sender, EventArgs e)
        {
            try
            {
                context.QUAROTO.SwitchVacuum(false);
            }
            catch
            {
                context.Executor.QueueEvent(TCEvents.MajorError);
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
            this.panelHeaters = new System.Windows.Forms.Panel();
            this.fluidSimpleGrayButtonTemplate = new FluidSimpleGrayButton();
            this.continueButton = new FluidButton();
            this.backButton = new FluidButton();
            this.LabelInfo = new FluidLabel();
            this.vacuumOnButton = new FluidSimpleGrayButton();
            this.vacuumOffButton = new FluidSimpleGrayButton();
            this.panelHeaters.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelHeaters
            // 
            this.panelHeaters.BackColor = System.Drawing.Color.White;
            this.panelHeaters.Controls.Add(this.fluidSimpleGrayButtonTemplate);
            this.panelHeaters.Location = new System.Drawing.Point(3, 69);
            this.panelHeaters.Name = "panelHeaters";
            this.panelHeaters.Size = new System.Drawing.Size(634, 194);
            // 
            // fluidSimpleGrayButtonTemplate
            // 
            this.fluidSimpleGrayButtonTemplate.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.fluidSimpleGrayButtonTemplate.Location = new System.Drawing.Point(548, 135);
            this.fluidSimpleGrayButtonTemplate.Name = "fluidSimpleGrayButtonTemplate";
            this.fluidSimpleGrayButtonTemplate.Size = new System.Drawing.Size(83, 56);
            this.fluidSimpleGrayButtonTemplate.TabIndex = 0;
            this.fluidSimpleGrayButtonTemplate.Text = "+";
            this.fluidSimpleGrayButtonTemplate.Visible = false;
            // 
            // continueButton
            // 
            this.continueButton.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.continueButton.Location = new System.Drawing.Point(427, 306);
            this.continueButton.MultiLines = false;
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new System.Drawing.Size(213, 99);
            this.continueButton.TabIndex = 2;
            this.continueButton.Text = "CONTINUE";
            this.continueButton.Click += new EventHandler(this.continueButton_Click);
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.backButton.Location = new System.Drawing.Point(3, 306);
            this.backButton.MultiLines = false;
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(157, 99);
            this.backButton.TabIndex = 1;
            this.backButton.Text = "BACK";
            this.backButton.Click += new EventHandler(this.backButton_Click);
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
            this.LabelInfo.UseForeColor = false;
            this.LabelInfo.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // vacuumOnButton
            // 
            this.vacuumOnButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.vacuumOnButton.Location = new System.Drawing.Point(166, 326);
            this.vacuumOnButton.Name = "vacuumOnButton";
            this.vacuumOnButton.Size = new System.Drawing.Size(120, 66);
            this.vacuumOnButton.TabIndex = 3;
            this.vacuumOnButton.Text = "Vacuum ON";
            this.vacuumOnButton.Click += new EventHandler(this.vacuumOnButton_Click);
            // 
            // vacuumOffButton
            // 
            this.vacuumOffButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.vacuumOffButton.Location = new System.Drawing.Point(292, 326);
            this.vacuumOffButton.Name = "vacuumOffButton";
            this.vacuumOffButton.Size = new System.Drawing.Size(120, 66);
            this.vacuumOffButton.TabIndex = 3;
            this.vacuumOffButton.Text = "Vacuum OFF";
            this.vacuumOffButton.Click += new EventHandler(this.vacuumOffButton_Click);
            // 
            // CalibrationScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.vacuumOffButton);
            this.Controls.Add(this.vacuumOnButton);
            this.Controls.Add(this.panelHeaters);
            this.Controls.Add(this.continueButton);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.LabelInfo);
            this.Name = "CalibrationScreen";
            this.panelHeaters.ResumeLayout(false);
            this.ResumeLayout(false);
        }
	}
}
