namespace GardeMex
{
    partial class AddProtocolTagScreen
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
            this.panelTags = new System.Windows.Forms.Panel();
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.cancelButton = new MobileUI.FluidButton();
            this.createTagButton = new MobileUI.FluidButton();
            this.saveButton = new MobileUI.FluidButton();
            this.SuspendLayout();
            // 
            // panelTags
            // 
            this.panelTags.BackColor = System.Drawing.Color.White;
            this.panelTags.Location = new System.Drawing.Point(17, 52);
            this.panelTags.Name = "panelTags";
            this.panelTags.Size = new System.Drawing.Size(606, 322);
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
            this.fluidLabel1.Location = new System.Drawing.Point(4, 3);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.PressedBackgroundImage = null;
            this.fluidLabel1.Size = new System.Drawing.Size(633, 28);
            this.fluidLabel1.TabIndex = 16;
            this.fluidLabel1.Text = "Select tags fron existing ones, or create and add a new tag:";
            this.fluidLabel1.UseForeColor = false;
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.cancelButton.Location = new System.Drawing.Point(0, 380);
            this.cancelButton.MultiLines = false;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(197, 100);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // createTagButton
            // 
            this.createTagButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.createTagButton.Location = new System.Drawing.Point(203, 380);
            this.createTagButton.MultiLines = false;
            this.createTagButton.Name = "createTagButton";
            this.createTagButton.Size = new System.Drawing.Size(196, 100);
            this.createTagButton.TabIndex = 9;
            this.createTagButton.Text = "Create new category";
            this.createTagButton.Click += new System.EventHandler(this.createTagButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.saveButton.Location = new System.Drawing.Point(405, 380);
            this.saveButton.MultiLines = false;
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(235, 100);
            this.saveButton.TabIndex = 8;
            this.saveButton.Text = "Add selected categories";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // AddProtocolTagScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.panelTags);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.createTagButton);
            this.Controls.Add(this.saveButton);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.Name = "AddProtocolTagScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);

        }

        #endregion

        private MobileUI.FluidButton cancelButton;
        private MobileUI.FluidButton createTagButton;
        private MobileUI.FluidButton saveButton;
        private System.Windows.Forms.Panel panelTags;
        private MobileUI.FluidLabel fluidLabel1;
    }
}
