namespace GardeMex
{
    partial class GenericConfirmScreen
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericConfirmScreen));
            this.cancelButton = new MobileUI.FluidButton();
            this.runButton = new MobileUI.FluidButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelMessage = new MobileUI.FluidLabel();
            this.labelInformation = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new System.Drawing.Font("Arial", 28F, System.Drawing.FontStyle.Bold);
            this.cancelButton.Location = new System.Drawing.Point(29, 284);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(250, 113);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // runButton
            // 
            this.runButton.Font = new System.Drawing.Font("Arial", 28F, System.Drawing.FontStyle.Bold);
            this.runButton.Location = new System.Drawing.Point(362, 284);
            this.runButton.Name = "runButton";
            this.runButton.Size = new System.Drawing.Size(250, 113);
            this.runButton.TabIndex = 5;
            this.runButton.Text = "OK";
            this.runButton.Click += new System.EventHandler(this.runButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(14, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            // 
            // labelMessage
            // 
            this.labelMessage.BackColor = System.Drawing.Color.White;
            this.labelMessage.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelMessage.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelMessage.IsError = false;
            this.labelMessage.Location = new System.Drawing.Point(68, 8);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(569, 48);
            this.labelMessage.TabIndex = 8;
            this.labelMessage.Text = "Are you sure?";
            this.labelMessage.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // labelInformation
            // 
            this.labelInformation.BackColor = System.Drawing.Color.White;
            this.labelInformation.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.labelInformation.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelInformation.IsError = false;
            this.labelInformation.Location = new System.Drawing.Point(14, 62);
            this.labelInformation.Name = "labelInformation";
            this.labelInformation.Size = new System.Drawing.Size(623, 216);
            this.labelInformation.TabIndex = 9;
            this.labelInformation.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // GenericConfirmScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelInformation);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.runButton);
            this.Name = "GenericConfirmScreen";
            this.Size = new System.Drawing.Size(640, 405);
            this.ResumeLayout(false);
        }

        private MobileUI.FluidButton cancelButton;
        private MobileUI.FluidButton runButton;
        private System.Windows.Forms.PictureBox pictureBox1;
        private MobileUI.FluidLabel labelMessage;
        private MobileUI.FluidLabel labelInformation;
    }
}
