namespace GardeMex
{
    partial class BootScreen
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BootScreen));
            this.pictureBoxBackground = new System.Windows.Forms.PictureBox();
            this.fluidProgress = new MobileUI.FluidSquareProgress();
            this.SuspendLayout();
            // 
            // pictureBoxBackground
            // 
            this.pictureBoxBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxBackground.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxBackground.Image")));
            this.pictureBoxBackground.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxBackground.Name = "pictureBoxBackground";
            this.pictureBoxBackground.Size = new System.Drawing.Size(640, 480);
            // 
            // fluidProgress
            // 
            this.fluidProgress.BackColor = System.Drawing.Color.White;
            this.fluidProgress.Dimensions = new System.Drawing.Size(9, 6);
            this.fluidProgress.Location = new System.Drawing.Point(180, 286);
            this.fluidProgress.Name = "fluidProgress";
            this.fluidProgress.Size = new System.Drawing.Size(269, 153);
            this.fluidProgress.Spacer = 3;
            this.fluidProgress.TabIndex = 3;
            this.fluidProgress.Text = "fluidSquareProgress1";
            // 
            // BootScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.fluidProgress);
            this.Controls.Add(this.pictureBoxBackground);
            this.Name = "BootScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxBackground;
        private MobileUI.FluidSquareProgress fluidProgress;
    }
}
