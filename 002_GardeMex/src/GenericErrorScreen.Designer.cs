namespace GardeMex
{
    partial class GenericErrorScreen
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericErrorScreen));
            this.okButton = new MobileUI.FluidButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelErrorTitle = new MobileUI.FluidLabel();
            this.labelErrorDescription = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Font = new System.Drawing.Font("Arial", 28F, System.Drawing.FontStyle.Bold);
            this.okButton.Location = new System.Drawing.Point(195, 283);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(250, 110);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(4, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            // 
            // labelErrorTitle
            // 
            this.labelErrorTitle.BackColor = System.Drawing.Color.White;
            this.labelErrorTitle.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelErrorTitle.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelErrorTitle.IsError = true;
            this.labelErrorTitle.Location = new System.Drawing.Point(58, 4);
            this.labelErrorTitle.Name = "labelErrorTitle";
            this.labelErrorTitle.Size = new System.Drawing.Size(579, 48);
            this.labelErrorTitle.TabIndex = 4;
            this.labelErrorTitle.Text = "Error";
            this.labelErrorTitle.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // labelErrorDescription
            // 
            this.labelErrorDescription.BackColor = System.Drawing.Color.White;
            this.labelErrorDescription.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.labelErrorDescription.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelErrorDescription.IsError = false;
            this.labelErrorDescription.Location = new System.Drawing.Point(3, 58);
            this.labelErrorDescription.Name = "labelErrorDescription";
            this.labelErrorDescription.Size = new System.Drawing.Size(634, 219);
            this.labelErrorDescription.TabIndex = 5;
            this.labelErrorDescription.Text = "No description provided";
            this.labelErrorDescription.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // GenericErrorScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelErrorDescription);
            this.Controls.Add(this.labelErrorTitle);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.okButton);
            this.Name = "GenericErrorScreen";
            this.Size = new System.Drawing.Size(640, 405);
            this.ResumeLayout(false);
        }

        private MobileUI.FluidButton okButton;
        private System.Windows.Forms.PictureBox pictureBox1;
        private MobileUI.FluidLabel labelErrorTitle;
        private MobileUI.FluidLabel labelErrorDescription;
    }
}
