namespace GardeMex
{
    partial class GenericErrorSlavesPage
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
            this.labelError = new MobileUI.FluidLabel();
            this.labelDescription = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.okButton.Location = new System.Drawing.Point(225, 222);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(207, 100);
            this.okButton.TabIndex = 31;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // labelError
            // 
            this.labelError.BackColor = System.Drawing.Color.White;
            this.labelError.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.labelError.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelError.IsError = true;
            this.labelError.Location = new System.Drawing.Point(3, 3);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(634, 62);
            this.labelError.TabIndex = 30;
            this.labelError.Text = "There was an error";
            this.labelError.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelDescription
            // 
            this.labelDescription.BackColor = System.Drawing.Color.White;
            this.labelDescription.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.labelDescription.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelDescription.IsError = false;
            this.labelDescription.Location = new System.Drawing.Point(3, 71);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(634, 145);
            this.labelDescription.TabIndex = 30;
            this.labelDescription.Text = "[No description]";
            this.labelDescription.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // GenericErrorSlavesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelError);
            this.Name = "GenericErrorSlavesPage";
            this.Size = new System.Drawing.Size(640, 325);
            this.ResumeLayout(false);
        }

        private MobileUI.FluidButton okButton;
        private MobileUI.FluidLabel labelError;
        private MobileUI.FluidLabel labelDescription;
    }
}
