namespace GardeMex
{
    partial class GroupModeConfigurationScreen
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.editSlavesButton = new MobileUI.FluidButton();
            this.saveButton = new MobileUI.FluidButton();
            this.backButton = new MobileUI.FluidButton();
            this.slaveList = new MobileUI.FluidLabel();
            this.slavesLabel = new MobileUI.FluidLabel();
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.radioButtonSlave = new MobileUI.FluidRadioButton();
            this.radioButtonMaster = new MobileUI.FluidRadioButton();
            this.radioButtonSingle = new MobileUI.FluidRadioButton();
            this.SuspendLayout();
            // 
            // editSlavesButton
            // 
            this.editSlavesButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.editSlavesButton.Location = new System.Drawing.Point(395, 163);
            this.editSlavesButton.Name = "editSlavesButton";
            this.editSlavesButton.Size = new System.Drawing.Size(242, 90);
            this.editSlavesButton.TabIndex = 21;
            this.editSlavesButton.Text = "EDIT WORKERS";
            this.editSlavesButton.Click += new System.EventHandler(this.editSlavesButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.saveButton.Location = new System.Drawing.Point(467, 389);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(170, 90);
            this.saveButton.TabIndex = 21;
            this.saveButton.Text = "SAVE";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.backButton.Location = new System.Drawing.Point(4, 389);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(200, 90);
            this.backButton.TabIndex = 20;
            this.backButton.Text = "CANCEL";
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // slaveList
            // 
            this.slaveList.BackColor = System.Drawing.Color.White;
            this.slaveList.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular);
            this.slaveList.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.slaveList.IsError = false;
            this.slaveList.Location = new System.Drawing.Point(24, 190);
            this.slaveList.Name = "slaveList";
            this.slaveList.Size = new System.Drawing.Size(365, 193);
            this.slaveList.TabIndex = 19;
            this.slaveList.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // slavesLabel
            // 
            this.slavesLabel.BackColor = System.Drawing.Color.White;
            this.slavesLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.slavesLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.slavesLabel.IsError = false;
            this.slavesLabel.Location = new System.Drawing.Point(24, 160);
            this.slavesLabel.Name = "slavesLabel";
            this.slavesLabel.Size = new System.Drawing.Size(169, 26);
            this.slavesLabel.TabIndex = 19;
            this.slavesLabel.Text = "Worker list:";
            this.slavesLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new System.Drawing.Point(13, 2);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.Size = new System.Drawing.Size(333, 27);
            this.fluidLabel1.TabIndex = 19;
            this.fluidLabel1.Text = "Group Mode Settings";
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // radioButtonSlave
            // 
            this.radioButtonSlave.BackColor = System.Drawing.Color.White;
            this.radioButtonSlave.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.radioButtonSlave.IsChecked = false;
            this.radioButtonSlave.Location = new System.Drawing.Point(24, 75);
            this.radioButtonSlave.Name = "radioButtonSlave";
            this.radioButtonSlave.Size = new System.Drawing.Size(322, 40);
            this.radioButtonSlave.TabIndex = 18;
            this.radioButtonSlave.Text = "This instrument is a group worker";
            this.radioButtonSlave.Click += new System.EventHandler(this.radioButtonSlave_Click);
            // 
            // radioButtonMaster
            // 
            this.radioButtonMaster.BackColor = System.Drawing.Color.White;
            this.radioButtonMaster.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.radioButtonMaster.IsChecked = false;
            this.radioButtonMaster.Location = new System.Drawing.Point(24, 115);
            this.radioButtonMaster.Name = "radioButtonMaster";
            this.radioButtonMaster.Size = new System.Drawing.Size(423, 40);
            this.radioButtonMaster.TabIndex = 18;
            this.radioButtonMaster.Text = "This instrument is the group master";
            this.radioButtonMaster.Click += new System.EventHandler(this.radioButtonSlave_Click);
            // 
            // radioButtonSingle
            // 
            this.radioButtonSingle.BackColor = System.Drawing.Color.White;
            this.radioButtonSingle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.radioButtonSingle.IsChecked = false;
            this.radioButtonSingle.Location = new System.Drawing.Point(24, 35);
            this.radioButtonSingle.Name = "radioButtonSingle";
            this.radioButtonSingle.Size = new System.Drawing.Size(550, 40);
            this.radioButtonSingle.TabIndex = 17;
            this.radioButtonSingle.Text = "This instrument is independent";
            this.radioButtonSingle.Click += new System.EventHandler(this.radioButtonSlave_Click);
            // 
            // GroupModeConfigurationScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.editSlavesButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.slaveList);
            this.Controls.Add(this.slavesLabel);
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.radioButtonSlave);
            this.Controls.Add(this.radioButtonMaster);
            this.Controls.Add(this.radioButtonSingle);
            this.Name = "GroupModeConfigurationScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);

        }

        #endregion

        private MobileUI.FluidButton saveButton;
        private MobileUI.FluidButton backButton;
        private MobileUI.FluidLabel fluidLabel1;
        private MobileUI.FluidRadioButton radioButtonMaster;
        private MobileUI.FluidRadioButton radioButtonSingle;
        private MobileUI.FluidRadioButton radioButtonSlave;
        private MobileUI.FluidLabel slavesLabel;
        private MobileUI.FluidButton editSlavesButton;
        private MobileUI.FluidLabel slaveList;
        private MobileUI.FluidRadioGroup group = new MobileUI.FluidRadioGroup();



    }
}
