namespace GardeMex
{
    partial class LoadUnloadScreen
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
            this.firstButton = new MobileUI.FluidButton();
            this.secondButton = new MobileUI.FluidButton();
            this.labelInfo = new MobileUI.FluidLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // firstButton
            // 
            this.firstButton.BackColor = System.Drawing.Color.White;
            this.firstButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.firstButton.Location = new System.Drawing.Point(19, 241);
            this.firstButton.Name = "firstButton";
            this.firstButton.Size = new System.Drawing.Size(220, 90);
            this.firstButton.TabIndex = 0;
            this.firstButton.Text = "Button1";
            this.firstButton.Click += new System.EventHandler(this.firstButton_Click);
            // 
            // secondButton
            // 
            this.secondButton.BackColor = System.Drawing.Color.White;
            this.secondButton.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            this.secondButton.Location = new System.Drawing.Point(388, 241);
            this.secondButton.Name = "secondButton";
            this.secondButton.Size = new System.Drawing.Size(220, 90);
            this.secondButton.TabIndex = 1;
            this.secondButton.Text = "Button2";
            this.secondButton.Click += new System.EventHandler(this.secondButton_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.BackColor = System.Drawing.Color.White;
            this.labelInfo.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelInfo.ForeColor = System.Drawing.Color.Black;
            this.labelInfo.Location = new System.Drawing.Point(0, 0);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(640, 28);
            this.labelInfo.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Location = new System.Drawing.Point(189, 30);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(250, 210);
            // 
            // LoadUnloadScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.secondButton);
            this.Controls.Add(this.firstButton);
            this.Name = "LoadUnloadScreen";
            this.Size = new System.Drawing.Size(640, 347);
            this.ResumeLayout(false);
        }

        #endregion

        private MobileUI.FluidButton firstButton;
        private MobileUI.FluidButton secondButton;
        private MobileUI.FluidLabel labelInfo;
        private System.Windows.Forms.Panel panel1;
    }
}
