namespace GardeMex
{
    partial class ProtocolScreen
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
            this.fluidLabel1 = new MobileUI.FluidLabel();
            this.fluidButtonBack = new MobileUI.FluidButton();
            this.fluidButtonNew = new MobileUI.FluidButton();
            this.fluidButtonCopyToUSB = new MobileUI.FluidButton();
            this.fluidButtonCopyFromUSB = new MobileUI.FluidButton();
            this.protocolBrowser = new MobileUI.FluidProtocolBrowser();
            this.SuspendLayout();
            // 
            // fluidLabel1
            // 
            this.fluidLabel1.BackColor = System.Drawing.Color.White;
            this.fluidLabel1.BackgroundImage = null;
            this.fluidLabel1.DisabledBackgroundImage = null;
            this.fluidLabel1.FitBackgroundImage = false;
            this.fluidLabel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidLabel1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.fluidLabel1.IsError = false;
            this.fluidLabel1.Location = new System.Drawing.Point(4, 300);
            this.fluidLabel1.Name = "fluidLabel1";
            this.fluidLabel1.PressedBackgroundImage = null;
            this.fluidLabel1.Size = new System.Drawing.Size(633, 24);
            this.fluidLabel1.TabIndex = 0;
            this.fluidLabel1.Text = "Select a protocol to edit or delete";
            this.fluidLabel1.UseForeColor = false;
            this.fluidLabel1.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fluidButtonBack
            // 
            this.fluidButtonBack.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidButtonBack.Location = new System.Drawing.Point(0, 324);
            this.fluidButtonBack.MultiLines = false;
            this.fluidButtonBack.Name = "fluidButtonBack";
            this.fluidButtonBack.Size = new System.Drawing.Size(124, 81);
            this.fluidButtonBack.TabIndex = 0;
            this.fluidButtonBack.Text = "BACK";
            this.fluidButtonBack.Click += new System.EventHandler(this.fluidButtonBack_Click);
            // 
            // fluidButtonNew
            // 
            this.fluidButtonNew.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidButtonNew.Location = new System.Drawing.Point(475, 324);
            this.fluidButtonNew.MultiLines = false;
            this.fluidButtonNew.Name = "fluidButtonNew";
            this.fluidButtonNew.Size = new System.Drawing.Size(165, 81);
            this.fluidButtonNew.TabIndex = 3;
            this.fluidButtonNew.Text = "New Protocol";
            this.fluidButtonNew.Click += new System.EventHandler(this.fluidButtonNew_Click);
            // 
            // fluidButtonCopyToUSB
            // 
            this.fluidButtonCopyToUSB.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidButtonCopyToUSB.Location = new System.Drawing.Point(130, 326);
            this.fluidButtonCopyToUSB.MultiLines = true;
            this.fluidButtonCopyToUSB.Name = "fluidButtonCopyToUSB";
            this.fluidButtonCopyToUSB.Size = new System.Drawing.Size(166, 79);
            this.fluidButtonCopyToUSB.TabIndex = 4;
            this.fluidButtonCopyToUSB.Text = "Copy to USB drive";
            this.fluidButtonCopyToUSB.Click += new System.EventHandler(this.fluidButtonCopyToUSB_Click);
            // 
            // fluidButtonCopyFromUSB
            // 
            this.fluidButtonCopyFromUSB.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.fluidButtonCopyFromUSB.Location = new System.Drawing.Point(303, 326);
            this.fluidButtonCopyFromUSB.MultiLines = true;
            this.fluidButtonCopyFromUSB.Name = "fluidButtonCopyFromUSB";
            this.fluidButtonCopyFromUSB.Size = new System.Drawing.Size(166, 79);
            this.fluidButtonCopyFromUSB.TabIndex = 5;
            this.fluidButtonCopyFromUSB.Text = "Copy from USB drive";
            this.fluidButtonCopyFromUSB.Click += new System.EventHandler(this.fluidButtonCopyFromUSB_Click);
            // 
            // protocolBrowser
            // 
            this.protocolBrowser.Location = new System.Drawing.Point(0, 0);
            this.protocolBrowser.Name = "protocolBrowser";
            this.protocolBrowser.Size = new System.Drawing.Size(640, 294);
            this.protocolBrowser.TabIndex = 6;
            this.protocolBrowser.Text = "fluidProtocolBrowser1";
            // 
            // ProtocolScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.protocolBrowser);
            this.Controls.Add(this.fluidButtonCopyFromUSB);
            this.Controls.Add(this.fluidButtonCopyToUSB);
            this.Controls.Add(this.fluidButtonNew);
            this.Controls.Add(this.fluidButtonBack);
            this.Controls.Add(this.fluidLabel1);
            this.Name = "ProtocolScreen";
            this.ResumeLayout(false);

        }

        #endregion

        private MobileUI.FluidLabel fluidLabel1;
        private MobileUI.FluidButton fluidButtonBack;
        private MobileUI.FluidButton fluidButtonNew;
        private MobileUI.FluidButton fluidButtonCopyToUSB;
        private MobileUI.FluidButton fluidButtonCopyFromUSB;
        private MobileUI.FluidProtocolBrowser protocolBrowser;
    }
}
