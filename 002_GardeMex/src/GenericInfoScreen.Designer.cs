namespace GardeMex
{
    partial class GenericInfoScreen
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericInfoScreen));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.okButton = new MobileUI.FluidButton();
            this.labelMessage = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(3, 23);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            // 
            // okButton
            // 
            this.okButton.Font = new System.Drawing.Font("Arial", 28F, System.Drawing.FontStyle.Bold);
            this.okButton.Location = new System.Drawing.Point(195, 274);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(250, 120);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // labelMessage
            // 
            this.labelMessage.BackColor = System.Drawing.Color.White;
            this.labelMessage.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelMessage.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelMessage.IsError = false;
            this.labelMessage.Location = new System.Drawing.Point(57, 23);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(580, 245);
            this.labelMessage.TabIndex = 4;
            this.labelMessage.Text = "info";
            this.labelMessage.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // GenericInfoScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.pictureBox1);
            this.Name = "GenericInfoScreen";
            this.Size = new System.Drawing.Size(640, 405);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private MobileUI.FluidButton okButton;
        private MobileUI.FluidLabel labelMessage;
    }
}
