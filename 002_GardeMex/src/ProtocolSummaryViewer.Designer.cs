namespace GardeMex
{
    partial class ProtocolSummaryViewer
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolSummaryViewer));
            this.rampRateLabel = new MobileUI.FluidLabel();
            this.holdingTempLabel = new MobileUI.FluidLabel();
            this.titleLabel = new MobileUI.FluidLabel();
            this.largeViewer = new MobileUI.FluidProtocolLargeViewer();
            this.SuspendLayout();
            // 
            // rampRateLabel
            // 
            this.rampRateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rampRateLabel.BackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("rampRateLabel.BackgroundImage")));
            this.rampRateLabel.DisabledBackgroundImage = null;
            this.rampRateLabel.FitBackgroundImage = true;
            this.rampRateLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this.rampRateLabel.HorizontalAlignment = System.Drawing.StringAlignment.Center;
            this.rampRateLabel.IsError = false;
            this.rampRateLabel.Location = new System.Drawing.Point(370, 0);
            this.rampRateLabel.Name = "rampRateLabel";
            this.rampRateLabel.PressedBackgroundImage = null;
            this.rampRateLabel.Size = new System.Drawing.Size(120, 39);
            this.rampRateLabel.TabIndex = 2;
            this.rampRateLabel.Text = "Normal";
            this.rampRateLabel.UseForeColor = false;
            this.rampRateLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // holdingTempLabel
            // 
            this.holdingTempLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.holdingTempLabel.BackColor = System.Drawing.Color.White;
            this.holdingTempLabel.BackgroundImage = null;
            this.holdingTempLabel.DisabledBackgroundImage = null;
            this.holdingTempLabel.FitBackgroundImage = false;
            this.holdingTempLabel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.holdingTempLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.holdingTempLabel.IsError = false;
            this.holdingTempLabel.Location = new System.Drawing.Point(277, 3);
            this.holdingTempLabel.Name = "holdingTempLabel";
            this.holdingTempLabel.PressedBackgroundImage = null;
            this.holdingTempLabel.Size = new System.Drawing.Size(87, 36);
            this.holdingTempLabel.TabIndex = 1;
            this.holdingTempLabel.Text = "End & Hold at 4C";
            this.holdingTempLabel.UseForeColor = false;
            this.holdingTempLabel.VerticalAlignment = System.Drawing.StringAlignment.Near;
            // 
            // titleLabel
            // 
            this.titleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.titleLabel.BackColor = System.Drawing.Color.White;
            this.titleLabel.BackgroundImage = null;
            this.titleLabel.DisabledBackgroundImage = null;
            this.titleLabel.FitBackgroundImage = false;
            this.titleLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.titleLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.titleLabel.IsError = false;
            this.titleLabel.Location = new System.Drawing.Point(3, 3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.PressedBackgroundImage = null;
            this.titleLabel.Size = new System.Drawing.Size(268, 37);
            this.titleLabel.TabIndex = 1;
            this.titleLabel.Text = "fluidLabel1";
            this.titleLabel.UseForeColor = false;
            this.titleLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // largeViewer
            // 
            this.largeViewer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.largeViewer.Location = new System.Drawing.Point(0, 40);
            this.largeViewer.Name = "largeViewer";
            this.largeViewer.Size = new System.Drawing.Size(490, 301);
            this.largeViewer.TabIndex = 0;
            this.largeViewer.Text = "fluidProtocolLargeViewer1";
            // 
            // ProtocolSummaryViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.rampRateLabel);
            this.Controls.Add(this.holdingTempLabel);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.largeViewer);
            this.Name = "ProtocolSummaryViewer";
            this.Size = new System.Drawing.Size(490, 341);
            this.ResumeLayout(false);

        }

        #endregion

        private MobileUI.FluidProtocolLargeViewer largeViewer;
        private MobileUI.FluidLabel titleLabel;
        private MobileUI.FluidLabel rampRateLabel;
        private MobileUI.FluidLabel holdingTempLabel;
    }
}
