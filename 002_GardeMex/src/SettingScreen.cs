/*
 * Shows the sound setting and read-only instrument information, and saves the sound choice. Each
 * time the screen is shown, ShowScreen fills the radio button and labels from the shared context.
 * Save copies the radio state into the software configuration, applies and stores it, then posts
 * Acknowledge to the GUI event queue. Cancel posts Cancel and leaves the configuration unchanged.
 */
using System;
using MobileUI;
using System.Windows.Forms;

namespace GardeMex
{
	/// <summary>
	/// Summary description for SettingScreen.
	/// </summary>
	public class SettingScreen : FullScreenControl
	{
        private System.ComponentModel.IContainer components;
        private MobileUI.FluidRadioButton radioButtonEnableSounds;
        private MobileUI.FluidLabel fluidLabel1;
        private MobileUI.FluidLabel fluidLabel2;
        private MobileUI.FluidLabel fluidLabel3;
        private MobileUI.FluidLabel fluidLabel5;
        private MobileUI.FluidLabel fluidLabel6;
        private MobileUI.FluidLabel fluidLabel7;
        private MobileUI.FluidLabel labelSoftwareVersion;
        private MobileUI.FluidLabel labelFirmwareVersion;
        private MobileUI.FluidLabel labelChipSupported;
        private MobileUI.FluidLabel labelSerialNumber;
        private MobileUI.FluidButton saveButton;
        private MobileUI.FluidButton backButton;
        private FluidLabel labelChipRunCount;
        private FluidLabel fluidLabelChipRunCount;
        private FluidLabel fluidLabelTotalRunTime;
        private FluidLabel labelTotalRunTime;

		public SettingScreen()
		{
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // The radio button holds the inverse of DisableSounds, so checked means sounds stay
            // on. ShowScreen uses the same inversion when loading, and the two must stay matched.
            context.SoftwareConfiguration.DisableSounds = !this.radioButtonEnableSounds.IsChecked;
            // LoginRequired is set to true on every save, whatever its earlier value.
            context.UserManager.LoginRequired = true;

            context.QUAROTO.ApplySettings();
            context.QUAROTO.SaveSoftwareConfiguration();
            
            // Return to home screen
            context.GUI.AppendEvent(GUIEvents.Acknowledge);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            // The radio state is not written here, so an unsaved change is dropped. The next
            // ShowScreen reloads it from the configuration.
            context.GUI.AppendEvent(GUIEvents.Cancel);
        }

        public override void ShowScreen()
        {
            base.ShowScreen();

            this.saveButton.Visible = true;
            this.radioButtonEnableSounds.IsChecked = !context.SoftwareConfiguration.DisableSounds;

            // The chained assignment gives all four run labels one visibility, true only for
            // technical support users. Their text is still filled in below for every user.
            this.fluidLabelTotalRunTime.Visible = this.labelTotalRunTime.Visible = 
                this.labelChipRunCount.Visible = this.fluidLabelChipRunCount.Visible = context.CurrentUser.IsTechnicalSupport;

            this.labelChipRunCount.Text = string.Format("All: {0}", context.CurrentProtocolRunCount);
            this.labelTotalRunTime.Text = string.Format("{0} minutes", context.CurrentTotalRunTime);

            // Null and empty both fall back to "[Undefined]"; the two version labels below follow
            // the same rule.
            if (!string.IsNullOrEmpty(context.SoftwareConfiguration.SerialNumber))
            {
                this.labelSerialNumber.Text = context.SoftwareConfiguration.SerialNumber;
            }
            else
            {
                this.labelSerialNumber.Text = "[Undefined]";
            }
                        
            if (!string.IsNullOrEmpty(context.SoftwareVersion))    
            {
                this.labelSoftwareVersion.Text = context.SoftwareVersion;
            }
            else
            {
                this.labelSoftwareVersion.Text = "[Undefined]";
            }

            if (!string.IsNullOrEmpty(context.FirmwareVersion))
            {
                this.labelFirmwareVersion.Text = context.FirmwareVersion;
            }
            else
            {
                this.labelFirmwareVersion.Text = "[Undefined]";
            }

            // An empty SupportedChips list is shown as "All", not as a blank label.
            if (context.HardwareConfiguration.SupportedChips.Count == 0)
            {
                this.labelChipSupported.Text = "All";
            }
            else
            {
                string supportedChipsString = "";
                foreach (string chipName in context.HardwareConfiguration.SupportedChips)
                {
                    // A separator goes only before the second and later names. For example, ["A",
                    // "B"] gives "A, B" and ["A"] gives "A".
                    if (supportedChipsString.Length > 0) supportedChipsString += ", ";
                    supportedChipsString += chipName;
                }

                this.labelChipSupported.Text = supportedChipsString;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Child components are released only on an explicit Dispose, not when called from a
            // finalizer.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion
        
        /// <summary>
        /// Builds and places the controls on a 640x480 surface and wires both button Click
        /// handlers. The placeholder texts set here are overwritten by ShowScreen.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonEnableSounds = new MobileUI.FluidRadioButton();
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.fluidLabel2 = new MobileUI.FluidLabel();
            this.fluidLabel3 = new MobileUI.FluidLabel();
            this.fluidLabel5 = new MobileUI.FluidLabel();
            this.fluidLabel6 = new MobileUI.FluidLabel();
            this.fluidLabel7 = new MobileUI.FluidLabel();
            this.labelSoftwareVersion = new MobileUI.FluidLabel();
            this.labelFirmwareVersion = new MobileUI.FluidLabel();
            this.labelChipSupported = new MobileUI.FluidLabel();
            this.labelSerialNumber = new MobileUI.FluidLabel();
            this.saveButton = new MobileUI.FluidButton();
            this.backButton = new MobileUI.FluidButton();
            this.labelChipRunCount = new MobileUI.FluidLabel();
            this.fluidLabelChipRunCount = new MobileUI.FluidLabel();
            this.fluidLabelTotalRunTime = new MobileUI.FluidLabel();
            this.labelTotalRunTime = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // radioButtonEnableSounds
            // 
            this.radioButtonEnableSounds.BackColor = System.Drawing.Color.White;
            this.radioButtonEnableSounds.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.radioButtonEnableSounds.Group = null;
            this.radioButtonEnableSounds.IsChecked = false;
            this.radioButtonEnableSounds.Location = new System.Drawing.Point(24, 45);
            this.radioButtonEnableSounds.Name = "radioButtonEnableSounds";
            this.radioButtonEnableSounds.Size = new System.Drawing.Size(423, 40);
            this.radioButtonEnableSounds.TabIndex = 2;
            this.radioButtonEnableSounds.Text = "Enable Sounds";
            this.radioButtonEnableSounds.Value = null;
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel1.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel1.FitBackgroundImage = false;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new System.Drawing.Point(13, 3);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel1.Size = new System.Drawing.Size(163, 27);
            this.fluidLabel1.TabIndex = 4;
            this.fluidLabel1.Text = "Settings";
            this.fluidLabel1.UseForeColor = false;
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel2
            // 
            this.fluidLabel2.BackColor = System.Drawing.Color.White;
            this.fluidLabel2.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel2.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel2.FitBackgroundImage = false;
            this.fluidLabel2.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.fluidLabel2.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel2.IsError = false;
            this.fluidLabel2.Location = new System.Drawing.Point(13, 176);
            this.fluidLabel2.Name = "fluidLabel2";
            this.fluidLabel2.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel2.Size = new System.Drawing.Size(277, 30);
            this.fluidLabel2.TabIndex = 4;
            this.fluidLabel2.Text = "Instrument Information";
            this.fluidLabel2.UseForeColor = false;
            this.fluidLabel2.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel3
            // 
            this.fluidLabel3.BackColor = System.Drawing.Color.White;
            this.fluidLabel3.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel3.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel3.FitBackgroundImage = false;
            this.fluidLabel3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel3.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel3.IsError = false;
            this.fluidLabel3.Location = new System.Drawing.Point(24, 213);
            this.fluidLabel3.Name = "fluidLabel3";
            this.fluidLabel3.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel3.Size = new System.Drawing.Size(181, 23);
            this.fluidLabel3.TabIndex = 4;
            this.fluidLabel3.Text = "Serial Number:";
            this.fluidLabel3.UseForeColor = false;
            this.fluidLabel3.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel5
            // 
            this.fluidLabel5.BackColor = System.Drawing.Color.White;
            this.fluidLabel5.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel5.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel5.FitBackgroundImage = false;
            this.fluidLabel5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel5.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel5.IsError = false;
            this.fluidLabel5.Location = new System.Drawing.Point(24, 244);
            this.fluidLabel5.Name = "fluidLabel5";
            this.fluidLabel5.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel5.Size = new System.Drawing.Size(181, 23);
            this.fluidLabel5.TabIndex = 4;
            this.fluidLabel5.Text = "Chip supported:";
            this.fluidLabel5.UseForeColor = false;
            this.fluidLabel5.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel6
            // 
            this.fluidLabel6.BackColor = System.Drawing.Color.White;
            this.fluidLabel6.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel6.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel6.FitBackgroundImage = false;
            this.fluidLabel6.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel6.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel6.IsError = false;
            this.fluidLabel6.Location = new System.Drawing.Point(24, 277);
            this.fluidLabel6.Name = "fluidLabel6";
            this.fluidLabel6.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel6.Size = new System.Drawing.Size(181, 23);
            this.fluidLabel6.TabIndex = 4;
            this.fluidLabel6.Text = "Firmware Version:";
            this.fluidLabel6.UseForeColor = false;
            this.fluidLabel6.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel7
            // 
            this.fluidLabel7.BackColor = System.Drawing.Color.White;
            this.fluidLabel7.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel7.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel7.FitBackgroundImage = false;
            this.fluidLabel7.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel7.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel7.IsError = false;
            this.fluidLabel7.Location = new System.Drawing.Point(24, 309);
            this.fluidLabel7.Name = "fluidLabel7";
            this.fluidLabel7.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabel7.Size = new System.Drawing.Size(181, 23);
            this.fluidLabel7.TabIndex = 4;
            this.fluidLabel7.Text = "Software Version:";
            this.fluidLabel7.UseForeColor = false;
            this.fluidLabel7.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelSoftwareVersion
            // 
            this.labelSoftwareVersion.BackColor = System.Drawing.Color.White;
            this.labelSoftwareVersion.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelSoftwareVersion.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelSoftwareVersion.FitBackgroundImage = false;
            this.labelSoftwareVersion.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelSoftwareVersion.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelSoftwareVersion.IsError = false;
            this.labelSoftwareVersion.Location = new System.Drawing.Point(211, 309);
            this.labelSoftwareVersion.Name = "labelSoftwareVersion";
            this.labelSoftwareVersion.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelSoftwareVersion.Size = new System.Drawing.Size(420, 23);
            this.labelSoftwareVersion.TabIndex = 4;
            this.labelSoftwareVersion.Text = "1.0";
            this.labelSoftwareVersion.UseForeColor = false;
            this.labelSoftwareVersion.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelFirmwareVersion
            // 
            this.labelFirmwareVersion.BackColor = System.Drawing.Color.White;
            this.labelFirmwareVersion.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelFirmwareVersion.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelFirmwareVersion.FitBackgroundImage = false;
            this.labelFirmwareVersion.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelFirmwareVersion.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelFirmwareVersion.IsError = false;
            this.labelFirmwareVersion.Location = new System.Drawing.Point(211, 277);
            this.labelFirmwareVersion.Name = "labelFirmwareVersion";
            this.labelFirmwareVersion.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelFirmwareVersion.Size = new System.Drawing.Size(420, 23);
            this.labelFirmwareVersion.TabIndex = 4;
            this.labelFirmwareVersion.Text = "1.0";
            this.labelFirmwareVersion.UseForeColor = false;
            this.labelFirmwareVersion.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelChipSupported
            // 
            this.labelChipSupported.BackColor = System.Drawing.Color.White;
            this.labelChipSupported.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelChipSupported.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelChipSupported.FitBackgroundImage = false;
            this.labelChipSupported.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelChipSupported.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelChipSupported.IsError = false;
            this.labelChipSupported.Location = new System.Drawing.Point(211, 244);
            this.labelChipSupported.Name = "labelChipSupported";
            this.labelChipSupported.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelChipSupported.Size = new System.Drawing.Size(420, 23);
            this.labelChipSupported.TabIndex = 4;
            this.labelChipSupported.Text = "[Undefined]";
            this.labelChipSupported.UseForeColor = false;
            this.labelChipSupported.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelSerialNumber
            // 
            this.labelSerialNumber.BackColor = System.Drawing.Color.White;
            this.labelSerialNumber.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelSerialNumber.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelSerialNumber.FitBackgroundImage = false;
            this.labelSerialNumber.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelSerialNumber.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelSerialNumber.IsError = false;
            this.labelSerialNumber.Location = new System.Drawing.Point(211, 213);
            this.labelSerialNumber.Name = "labelSerialNumber";
            this.labelSerialNumber.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelSerialNumber.Size = new System.Drawing.Size(420, 23);
            this.labelSerialNumber.TabIndex = 4;
            this.labelSerialNumber.Text = "[Undefined]";
            this.labelSerialNumber.UseForeColor = false;
            this.labelSerialNumber.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // saveButton
            // 
            this.saveButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.saveButton.Location = new System.Drawing.Point(467, 377);
            this.saveButton.MultiLines = false;
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(170, 100);
            this.saveButton.TabIndex = 6;
            this.saveButton.Text = "SAVE";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.backButton.Location = new System.Drawing.Point(5, 377);
            this.backButton.MultiLines = false;
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(200, 100);
            this.backButton.TabIndex = 5;
            this.backButton.Text = "CANCEL";
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // labelChipRunCount
            // 
            this.labelChipRunCount.BackColor = System.Drawing.Color.White;
            this.labelChipRunCount.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelChipRunCount.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelChipRunCount.FitBackgroundImage = false;
            this.labelChipRunCount.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelChipRunCount.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelChipRunCount.IsError = false;
            this.labelChipRunCount.Location = new System.Drawing.Point(211, 340);
            this.labelChipRunCount.Name = "labelChipRunCount";
            this.labelChipRunCount.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelChipRunCount.Size = new System.Drawing.Size(106, 23);
            this.labelChipRunCount.TabIndex = 8;
            this.labelChipRunCount.Text = "0";
            this.labelChipRunCount.UseForeColor = false;
            this.labelChipRunCount.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabelChipRunCount
            // 
            this.fluidLabelChipRunCount.BackColor = System.Drawing.Color.White;
            this.fluidLabelChipRunCount.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabelChipRunCount.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabelChipRunCount.FitBackgroundImage = false;
            this.fluidLabelChipRunCount.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabelChipRunCount.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabelChipRunCount.IsError = false;
            this.fluidLabelChipRunCount.Location = new System.Drawing.Point(24, 340);
            this.fluidLabelChipRunCount.Name = "fluidLabelChipRunCount";
            this.fluidLabelChipRunCount.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabelChipRunCount.Size = new System.Drawing.Size(181, 23);
            this.fluidLabelChipRunCount.TabIndex = 7;
            this.fluidLabelChipRunCount.Text = "Protocol Run Count:";
            this.fluidLabelChipRunCount.UseForeColor = false;
            this.fluidLabelChipRunCount.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabelTotalRunTime
            // 
            this.fluidLabelTotalRunTime.BackColor = System.Drawing.Color.White;
            this.fluidLabelTotalRunTime.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabelTotalRunTime.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabelTotalRunTime.FitBackgroundImage = false;
            this.fluidLabelTotalRunTime.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabelTotalRunTime.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabelTotalRunTime.IsError = false;
            this.fluidLabelTotalRunTime.Location = new System.Drawing.Point(323, 340);
            this.fluidLabelTotalRunTime.Name = "fluidLabelTotalRunTime";
            this.fluidLabelTotalRunTime.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.fluidLabelTotalRunTime.Size = new System.Drawing.Size(152, 23);
            this.fluidLabelTotalRunTime.TabIndex = 7;
            this.fluidLabelTotalRunTime.Text = "Total Run Time:";
            this.fluidLabelTotalRunTime.UseForeColor = false;
            this.fluidLabelTotalRunTime.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelTotalRunTime
            // 
            this.labelTotalRunTime.BackColor = System.Drawing.Color.White;
            this.labelTotalRunTime.BackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelTotalRunTime.DisabledBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelTotalRunTime.FitBackgroundImage = false;
            this.labelTotalRunTime.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.labelTotalRunTime.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelTotalRunTime.IsError = false;
            this.labelTotalRunTime.Location = new System.Drawing.Point(481, 340);
            this.labelTotalRunTime.Name = "labelTotalRunTime";
            this.labelTotalRunTime.PressedBackgroundImage = ((System.Drawing.Bitmap)(null));
            this.labelTotalRunTime.Size = new System.Drawing.Size(150, 23);
            this.labelTotalRunTime.TabIndex = 8;
            this.labelTotalRunTime.Text = "0";
            this.labelTotalRunTime.UseForeColor = false;
            this.labelTotalRunTime.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // SettingScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelTotalRunTime);
            this.Controls.Add(this.labelChipRunCount);
            this.Controls.Add(this.fluidLabelTotalRunTime);
            this.Controls.Add(this.fluidLabelChipRunCount);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.labelSerialNumber);
            this.Controls.Add(this.labelChipSupported);
            this.Controls.Add(this.labelFirmwareVersion);
            this.Controls.Add(this.labelSoftwareVersion);
            this.Controls.Add(this.fluidLabel7);
            this.Controls.Add(this.fluidLabel6);
            this.Controls.Add(this.fluidLabel5);
            this.Controls.Add(this.fluidLabel3);
            this.Controls.Add(this.fluidLabel2);
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.radioButtonEnableSounds);
            this.Name = "SettingScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);

        }
    }
}
