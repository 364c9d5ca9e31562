/*
 * Draws the header strip with a busy indicator, a plate image and a vacuum readout. VacuumPsi
 * turns a pressure in psi into either a reading in kPa or psi, or a "Ready"/"No Vacuum" status
 * checked against VacuumThreshold. Tapping the label switches between psi and kPa. IsBusy starts
 * and stops the progress animation, and IsPlateIn shows or hides the plate image.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex {
	public class HeaderControl : System.Windows.Forms.UserControl {

		private System.Windows.Forms.PictureBox pictureBoxMainHeader;
		private System.ComponentModel.IContainer components;
        private FluidSquareProgress fluidSquareProgress1;
        /// <summary>
        /// This starts at 0, so a first reading that rounds to 0.00 psi leaves the designer's text
        /// on the label.
        /// </summary>
        private decimal lastVacuumPsi = 0.0M;
        private decimal vacuumThreshold = 7.0M;
        private PictureBox panelChipWhiteCover;
        private bool displayPsi = false;
        private bool displayValue = false;
        private FluidLabel labelVacuum;

		public HeaderControl() {
			InitializeComponent();
		}

        public bool IsPlateIn
        {
            get
            {
                return panelChipWhiteCover.Visible;
            }
            set
            {
                panelChipWhiteCover.Visible = value;
            }
        }
        
        public bool DisplayValue
        {
            get
            {
                return displayValue;
            }
            set
            {
                displayValue = value;
            }
        }
        public decimal VacuumThreshold
        {
            get
            {
                return vacuumThreshold;
            }
            set
            {
                vacuumThreshold = value;
            }
        }
		public decimal VacuumPsi {
			get {
				return lastVacuumPsi;
			}
			set {
				// The label is rewritten only when the rounded value changes, so a unit toggle, a
				// new threshold or a DisplayValue change appears only with the next differing
				// reading.
				decimal psi = Math.Round(value, 2);
				if (lastVacuumPsi != psi) {
                    // Converts to kPa relative to 14.7 psi and clamps the result to -101.5..0. For
                    // 4.7 psi this gives 6.8948 × -10 = -68.9 kPa, and any value above 14.7 psi
                    // reads as zero.
                    decimal kpa = Math.Min(0.0M, 6.894757293168361M * (psi - 14.7M));
                    kpa = Math.Max(-101.5M, kpa);
                    if (displayValue)
                    {
                        if (displayPsi)
                        {
                            labelVacuum.Text = String.Format("{0} psi", psi);
                        }
                        else
                        {
                            labelVacuum.Text = String.Format("{0} kPa", Math.Round(kpa, 1));
                        }
                    }
                    else
                    {
                        // In status mode with the default threshold of 7.0, an input of 7.004 psi
                        // rounds to 7.00 and reads "Ready".
                        if (psi > vacuumThreshold)
                        {
                            labelVacuum.Text = "No Vacuum";
                        }
                        else
                        {
                            labelVacuum.Text = "Ready";
                        }
                    }
                    lastVacuumPsi = psi;
				}
			}
		}

		public bool IsBusy
		{
			get 
			{
				return fluidSquareProgress1.IsProgressRunning;
			}
			set 
			{
				// The indicator acts only on a change of state, so setting the same value again
				// doesn't restart the animation.
				if (value && !fluidSquareProgress1.IsProgressRunning)
					fluidSquareProgress1.StartProgress();
				else if (!value && fluidSquareProgress1.IsProgressRunning)
					fluidSquareProgress1.StopProgress();
			}
		}

        private void labelVacuum_Click(object sender, EventArgs e)
        {
            displayPsi = !displayPsi;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HeaderControl));
            this.pictureBoxMainHeader = new System.Windows.Forms.PictureBox();
            this.fluidSquareProgress1 = new MobileUI.FluidSquareProgress();
            this.panelChipWhiteCover = new System.Windows.Forms.PictureBox();
            this.labelVacuum = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // pictureBoxMainHeader
            // 
            this.pictureBoxMainHeader.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxMainHeader.Image")));
            this.pictureBoxMainHeader.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxMainHeader.Name = "pictureBoxMainHeader";
            this.pictureBoxMainHeader.Size = new System.Drawing.Size(640, 75);
            // 
            // fluidSquareProgress1
            // 
            this.fluidSquareProgress1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(115)))), ((int)(((byte)(156)))), ((int)(((byte)(214)))));
            this.fluidSquareProgress1.BackgroundBitmap = ((System.Drawing.Bitmap)(resources.GetObject("fluidSquareProgress1.BackgroundBitmap")));
            this.fluidSquareProgress1.Dimensions = new System.Drawing.Size(5, 3);
            this.fluidSquareProgress1.Location = new System.Drawing.Point(550, 15);
            this.fluidSquareProgress1.Name = "fluidSquareProgress1";
            this.fluidSquareProgress1.Size = new System.Drawing.Size(75, 40);
            this.fluidSquareProgress1.Spacer = 3;
            this.fluidSquareProgress1.TabIndex = 9;
            // 
            // panelChipWhiteCover
            // 
            this.panelChipWhiteCover.Image = ((System.Drawing.Image)(resources.GetObject("panelChipWhiteCover.Image")));
            this.panelChipWhiteCover.Location = new System.Drawing.Point(435, 10);
            this.panelChipWhiteCover.Name = "panelChipWhiteCover";
            this.panelChipWhiteCover.Size = new System.Drawing.Size(75, 35);
            this.panelChipWhiteCover.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // labelVacuum
            // 
            this.labelVacuum.BackColor = System.Drawing.Color.White;
            this.labelVacuum.BackgroundImage = null;
            this.labelVacuum.DisabledBackgroundImage = null;
            this.labelVacuum.FitBackgroundImage = false;
            this.labelVacuum.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular);
            this.labelVacuum.HorizontalAlignment = System.Drawing.StringAlignment.Center;
            this.labelVacuum.IsError = false;
            this.labelVacuum.Location = new System.Drawing.Point(423, 47);
            this.labelVacuum.Name = "labelVacuum";
            this.labelVacuum.PressedBackgroundImage = null;
            this.labelVacuum.Size = new System.Drawing.Size(90, 12);
            this.labelVacuum.TabIndex = 11;
            this.labelVacuum.Text = "0 KPa";
            this.labelVacuum.UseForeColor = false;
            this.labelVacuum.VerticalAlignment = System.Drawing.StringAlignment.Center;
            this.labelVacuum.Click += new System.EventHandler(this.labelVacuum_Click);
            // 
            // HeaderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelVacuum);
            this.Controls.Add(this.panelChipWhiteCover);
            this.Controls.Add(this.fluidSquareProgress1);
            this.Controls.Add(this.pictureBoxMainHeader);
            this.Name = "HeaderControl";
            this.Size = new System.Drawing.Size(640, 75);
            this.ResumeLayout(false);

		}
        #endregion
    }
}
