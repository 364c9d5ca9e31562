/*
 * Offers two ways past a missing or unreadable barcode: entering it by hand or skipping the scan.
 * Each button only queues a GUI event on the context's executor, and the handlers of those events
 * decide what follows.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex {
    public class LoadBarcodeErrorScreen : HalfScreenControl {
        private PictureBox pictureBox1;
        private FluidButton skipButton;
        private FluidButton retryButton;
        private FluidButton editBarcode;
        private FluidLabel labelErrorTitle;
        private System.ComponentModel.IContainer components;

        public LoadBarcodeErrorScreen() {
            InitializeComponent();
        }

        /// <summary>
        /// The screen queues EditBarcode instead of acting directly, so it holds no barcode state
        /// of its own.
        /// </summary>
        private void editBarcode_Click(object sender, EventArgs e) {
            context.Executor.QueueEvent(GUIEvents.EditBarcode);
        }
        /// <summary>
        /// SkipBarcode is queued in the same way, leaving the choice of next step to the executor.
        /// </summary>
        private void skipButton_Click(object sender, EventArgs e) {
            context.Executor.QueueEvent(GUIEvents.SkipBarcode);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadBarcodeErrorScreen));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.skipButton = new MobileUI.FluidButton();
            this.retryButton = new MobileUI.FluidButton();
            this.editBarcode = new MobileUI.FluidButton();
            this.labelErrorTitle = new MobileUI.FluidLabel();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(3, 1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            // 
            // skipButton
            // 
            this.skipButton.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.skipButton.Location = new System.Drawing.Point(145, 183);
            this.skipButton.Name = "skipButton";
            this.skipButton.Size = new System.Drawing.Size(350, 100);
            this.skipButton.TabIndex = 5;
            this.skipButton.Text = "SKIP BARCODE SCAN";
            this.skipButton.Click += new System.EventHandler(this.skipButton_Click);
            // 
            // retryButton
            // 
            this.retryButton.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.retryButton.Location = new System.Drawing.Point(196, 307);
            this.retryButton.Name = "retryButton";
            this.retryButton.Size = new System.Drawing.Size(250, 94);
            this.retryButton.TabIndex = 5;
            this.retryButton.Text = "RETRY";
            this.retryButton.Visible = false;
            // 
            // editBarcode
            // 
            this.editBarcode.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            this.editBarcode.Location = new System.Drawing.Point(145, 59);
            this.editBarcode.Name = "editBarcode";
            this.editBarcode.Size = new System.Drawing.Size(350, 100);
            this.editBarcode.TabIndex = 5;
            this.editBarcode.Text = "ENTER BARCODE MANUALLY";
            this.editBarcode.Click += new System.EventHandler(this.editBarcode_Click);
            // 
            // labelErrorTitle
            // 
            this.labelErrorTitle.BackColor = System.Drawing.Color.White;
            this.labelErrorTitle.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.labelErrorTitle.HorizontalAlignment = System.Drawing.StringAlignment.Near;
            this.labelErrorTitle.IsError = true;
            this.labelErrorTitle.Location = new System.Drawing.Point(57, 3);
            this.labelErrorTitle.Name = "labelErrorTitle";
            this.labelErrorTitle.Size = new System.Drawing.Size(580, 46);
            this.labelErrorTitle.TabIndex = 6;
            this.labelErrorTitle.Text = "Barcode is missing or unreadable";
            this.labelErrorTitle.VerticalAlignment = System.Drawing.StringAlignment.Center;
            // 
            // LoadBarcodeErrorScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelErrorTitle);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.editBarcode);
            this.Controls.Add(this.retryButton);
            this.Controls.Add(this.skipButton);
            this.Name = "LoadBarcodeErrorScreen";
            this.Size = new System.Drawing.Size(640, 405);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
