namespace GardeMex
{
    partial class MasterModeScreen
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MasterModeScreen));
            this.exitModeButton = new MobileUI.FluidIconButton();
            this.footer = new System.Windows.Forms.PictureBox();
            this.labelUserName = new MobileUI.FluidLabel();
            this.nameLabel = new MobileUI.FluidLabel();
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // exitModeButton
            // 
            this.exitModeButton.Location = new System.Drawing.Point(549, 329);
            this.exitModeButton.Name = "exitModeButton";
            this.exitModeButton.Size = new System.Drawing.Size(88, 76);
            this.exitModeButton.TabIndex = 26;
            this.exitModeButton.Text = "EXIT";
            this.exitModeButton.Click += new System.EventHandler(this.exitModeButton_Click);
            // 
            // footer
            // 
            this.footer.Image = ((System.Drawing.Image)(resources.GetObject("footer.Image")));
            this.footer.Location = new System.Drawing.Point(0, 345);
            this.footer.Name = "footer";
            this.footer.Size = new System.Drawing.Size(640, 60);
            // 
            // labelUserName
            // 
            this.labelUserName.BackColor = System.Drawing.Color.White;
            this.labelUserName.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.labelUserName.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelUserName.IsError = false;
            this.labelUserName.Location = new System.Drawing.Point(75, 363);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(197, 23);
            this.labelUserName.TabIndex = 29;
            this.labelUserName.Text = "No user logged in";
            this.labelUserName.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // nameLabel
            // 
            this.nameLabel.BackColor = System.Drawing.Color.White;
            this.nameLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.nameLabel.HorizontalAlignment = System.Drawing.StringAlignment.Far;
            this.nameLabel.IsError = false;
            this.nameLabel.Location = new System.Drawing.Point(445, 345);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(98, 27);
            this.nameLabel.TabIndex = 30;
            this.nameLabel.Text = "1";
            this.nameLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Far;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new System.Drawing.Point(304, 345);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.Size = new System.Drawing.Size(135, 27);
            this.fluidLabel1.TabIndex = 30;
            this.fluidLabel1.Text = "Master mode";
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // MasterModeScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.fluidLabel1);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.exitModeButton);
            this.Controls.Add(this.footer);
            this.Name = "MasterModeScreen";
            this.Size = new System.Drawing.Size(640, 405);
            this.ResumeLayout(false);
        }

        #endregion

        private MobileUI.FluidIconButton exitModeButton;
        private System.Windows.Forms.PictureBox footer;
        private MobileUI.FluidLabel labelUserName;
        private MobileUI.FluidLabel nameLabel;
        private MobileUI.FluidLabel fluidLabel1;
    }
}
