namespace GardeMex
{
	partial class ModelToolScreen
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.backButton = new MobileUI.FluidButton();
            this.startButton = new MobileUI.FluidButton();
            this.stopButton = new MobileUI.FluidButton();
            this.valuesLabel = new MobileUI.FluidLabel();
            this.statusLabel = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.backButton.Location = new System.Drawing.Point(427, 382);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(210, 95);
            this.backButton.TabIndex = 2;
            this.backButton.Text = "EXIT";
            this.backButton.Click += new System.EventHandler(this.backButton_Click_1);
            // 
            // startButton
            // 
            this.startButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.startButton.Location = new System.Drawing.Point(206, 59);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(253, 95);
            this.startButton.TabIndex = 3;
            this.startButton.Text = "START TEST";
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // stopButton
            // 
            this.stopButton.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.stopButton.Location = new System.Drawing.Point(206, 177);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(253, 95);
            this.stopButton.TabIndex = 4;
            this.stopButton.Text = "STOP TEST";
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // valuesLabel
            // 
            this.valuesLabel.BackColor = System.Drawing.Color.White;
            this.valuesLabel.BackgroundImage = null;
            this.valuesLabel.DisabledBackgroundImage = null;
            this.valuesLabel.FitBackgroundImage = false;
            this.valuesLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.valuesLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.valuesLabel.IsError = false;
            this.valuesLabel.Location = new System.Drawing.Point(22, 410);
            this.valuesLabel.Name = "valuesLabel";
            this.valuesLabel.PressedBackgroundImage = null;
            this.valuesLabel.Size = new System.Drawing.Size(306, 31);
            this.valuesLabel.TabIndex = 5;
            this.valuesLabel.UseForeColor = false;
            this.valuesLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // statusLabel
            // 
            this.statusLabel.BackColor = System.Drawing.Color.White;
            this.statusLabel.BackgroundImage = null;
            this.statusLabel.DisabledBackgroundImage = null;
            this.statusLabel.FitBackgroundImage = false;
            this.statusLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.statusLabel.HorizontalAlignment = System.Drawing.StringAlignment.Center;
            this.statusLabel.IsError = false;
            this.statusLabel.Location = new System.Drawing.Point(180, 301);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.PressedBackgroundImage = null;
            this.statusLabel.Size = new System.Drawing.Size(306, 31);
            this.statusLabel.TabIndex = 5;
            this.statusLabel.UseForeColor = false;
            this.statusLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // ModelToolScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.valuesLabel);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.backButton);
            this.Name = "ModelToolScreen";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);
        }

		#endregion

        private MobileUI.FluidButton backButton;
        private MobileUI.FluidButton startButton;
        private MobileUI.FluidButton stopButton;
        private MobileUI.FluidLabel valuesLabel;
        private MobileUI.FluidLabel statusLabel;
	}
}
