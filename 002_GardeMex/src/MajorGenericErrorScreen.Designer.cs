namespace GardeMex
{
    partial class MajorGenericErrorScreen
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MajorGenericErrorScreen));
            this.labelErrorDescription = new MobileUI.FluidLabel();
            this.labelErrorTitle = new MobileUI.FluidLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // labelErrorDescription
            // 
            this.labelErrorDescription.BackColor = System.Drawing.Color.White;
            this.labelErrorDescription.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.labelErrorDescription.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelErrorDescription.IsError = false;
            this.labelErrorDescription.Location = new System.Drawing.Point(3, 57);
            this.labelErrorDescription.Name = "labelErrorDescription";
            this.labelErrorDescription.Size = new System.Drawing.Size(634, 162);
            this.labelErrorDescription.TabIndex = 8;
            this.labelErrorDescription.Text = "No description provided";
            this.labelErrorDescription.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelErrorTitle
            // 
            this.labelErrorTitle.BackColor = System.Drawing.Color.White;
            this.labelErrorTitle.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelErrorTitle.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelErrorTitle.IsError = true;
            this.labelErrorTitle.Location = new System.Drawing.Point(58, 3);
            this.labelErrorTitle.Name = "labelErrorTitle";
            this.labelErrorTitle.Size = new System.Drawing.Size(579, 48);
            this.labelErrorTitle.TabIndex = 7;
            this.labelErrorTitle.Text = "Error";
            this.labelErrorTitle.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(4, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new System.Drawing.Point(47, 260);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.Size = new System.Drawing.Size(547, 142);
            this.fluidLabel1.TabIndex = 8;
            this.fluidLabel1.Text = "Please turn off the instrument and turn it back on. If the problem persists, contact Pelmemex technical support.";
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // MajorGenericErrorScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.labelErrorDescription);
            this.Controls.Add(this.labelErrorTitle);
            this.Controls.Add(this.pictureBox1);
            this.Name = "MajorGenericErrorScreen";
            this.Size = new System.Drawing.Size(640, 405);
            this.ResumeLayout(false);
        }

        #endregion

        private MobileUI.FluidLabel labelErrorDescription;
        private MobileUI.FluidLabel labelErrorTitle;
        private System.Windows.Forms.PictureBox pictureBox1;
        private MobileUI.FluidLabel fluidLabel1;
    }
}
