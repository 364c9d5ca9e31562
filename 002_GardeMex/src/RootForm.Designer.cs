using GardeMex.ScreenControls;

namespace GardeMex
{
    partial class RootForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RootForm));
            this.panelMain = new System.Windows.Forms.Panel();
            this.footer = new System.Windows.Forms.PictureBox();
            this.userButton = new MobileUI.FluidIconButton();
            this.toolButton = new MobileUI.FluidIconButton();
            this.modeButton = new MobileUI.FluidIconButton();
            this.labelUserName = new MobileUI.FluidLabel();
            this.headerControl = new HeaderControl();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.Color.White;
            this.panelMain.Location = new System.Drawing.Point(0, 75);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(640, 347);
            // 
            // footer
            // 
            this.footer.Image = ((System.Drawing.Image)(resources.GetObject("footer.Image")));
            this.footer.Location = new System.Drawing.Point(0, 420);
            this.footer.Name = "footer";
            this.footer.Size = new System.Drawing.Size(640, 60);
            this.footer.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // userButton
            // 
            this.userButton.Location = new System.Drawing.Point(549, 404);
            this.userButton.Name = "userButton";
            this.userButton.Size = new System.Drawing.Size(88, 76);
            this.userButton.TabIndex = 11;
            this.userButton.Text = "LOGIN";
            this.userButton.Click += new System.EventHandler(this.userButton_Click);
            // 
            // toolButton
            // 
            this.toolButton.Location = new System.Drawing.Point(437, 404);
            this.toolButton.Name = "toolButton";
            this.toolButton.Size = new System.Drawing.Size(88, 76);
            this.toolButton.TabIndex = 10;
            this.toolButton.Text = "TOOLS";
            this.toolButton.Visible = false;
            this.toolButton.Click += new System.EventHandler(this.toolButton_Click);
            // 
            // modeButton
            // 
            this.modeButton.Location = new System.Drawing.Point(325, 404);
            this.modeButton.Name = "modeButton";
            this.modeButton.Size = new System.Drawing.Size(88, 76);
            this.modeButton.TabIndex = 10;
            this.modeButton.Text = "EXIT";
            this.modeButton.Visible = false;
            this.modeButton.Click += new System.EventHandler(this.modeButton_Click);
            // 
            // labelUserName
            // 
            this.labelUserName.BackColor = System.Drawing.Color.White;
            this.labelUserName.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.labelUserName.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelUserName.IsError = false;
            this.labelUserName.Location = new System.Drawing.Point(75, 438);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(197, 23);
            this.labelUserName.TabIndex = 16;
            this.labelUserName.Text = "No user logged in";
            this.labelUserName.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // headerControl
            // 
            this.headerControl.BackColor = System.Drawing.Color.White;
            this.headerControl.Location = new System.Drawing.Point(0, 0);
            this.headerControl.Name = "headerControl";
            this.headerControl.Size = new System.Drawing.Size(640, 75);
            this.headerControl.TabIndex = 19;
            // 
            // RootForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.ControlBox = false;
            this.Controls.Add(this.headerControl);
            this.Controls.Add(this.userButton);
            this.Controls.Add(this.toolButton);
            this.Controls.Add(this.modeButton);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.footer);
            this.Controls.Add(this.panelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RootForm";
            this.Text = "QUAROTO Application";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.RootForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.PictureBox footer;
        private MobileUI.FluidLabel labelUserName;
        private MobileUI.FluidIconButton modeButton;
        private MobileUI.FluidIconButton toolButton;
        private MobileUI.FluidIconButton userButton;
        private HeaderControl headerControl;
    }
}
