namespace GardeMex
{
    partial class GenericConfirmSlavesPage
    {
        private System.ComponentModel.IContainer components = null;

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
            this.okButton = new MobileUI.FluidButton();
            this.labelDescription = new MobileUI.FluidLabel();
            this.labelInfo = new MobileUI.FluidLabel();
            this.cancelButton = new MobileUI.FluidButton();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.okButton.Location = new System.Drawing.Point(430, 222);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(207, 100);
            this.okButton.TabIndex = 34;
            this.okButton.Text = "RUN";
            this.okButton.Click += new System.EventHandler(this.okButton_Click_1);
            // 
            // labelDescription
            // 
            this.labelDescription.BackColor = System.Drawing.Color.White;
            this.labelDescription.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.labelDescription.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelDescription.IsError = false;
            this.labelDescription.Location = new System.Drawing.Point(3, 86);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(634, 130);
            this.labelDescription.TabIndex = 33;
            this.labelDescription.Text = "[No description]";
            this.labelDescription.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelInfo
            // 
            this.labelInfo.BackColor = System.Drawing.Color.White;
            this.labelInfo.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.labelInfo.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelInfo.IsError = false;
            this.labelInfo.Location = new System.Drawing.Point(3, 3);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(634, 77);
            this.labelInfo.TabIndex = 32;
            this.labelInfo.Text = "Information";
            this.labelInfo.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.cancelButton.Location = new System.Drawing.Point(0, 222);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(207, 100);
            this.cancelButton.TabIndex = 34;
            this.cancelButton.Text = "<< BACK";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // GenericConfirmSlavesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelInfo);
            this.Name = "GenericConfirmSlavesPage";
            this.Size = new System.Drawing.Size(640, 325);
            this.ResumeLayout(false);
        }

        private MobileUI.FluidButton okButton;
        private MobileUI.FluidLabel labelDescription;
        private MobileUI.FluidLabel labelInfo;
        private MobileUI.FluidButton cancelButton;
    }
}
