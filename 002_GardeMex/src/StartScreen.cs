/*
 * Shows a single START button. Pressing it queues GUIEvents.StartOperation on the context's
 * executor and does nothing else.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// A screen with a big start button on it
    /// </summary>
    public class StartScreen : ScreenControl
    {
        private System.ComponentModel.IContainer components = null;
        private MobileUI.FluidButton startButton;

        public StartScreen()
        {
            InitializeComponent();
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // The handler does not switch screens itself; it only queues the event.
            context.Executor.QueueEvent(GUIEvents.StartOperation);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.startButton = new MobileUI.FluidButton();
            this.SuspendLayout();
            // 
            // startButton
            // 
            this.startButton.BackColor = System.Drawing.Color.White;
            this.startButton.Font = new System.Drawing.Font("Arial", 28F, System.Drawing.FontStyle.Bold);
            this.startButton.Location = new System.Drawing.Point(178, 107);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(262, 116);
            this.startButton.TabIndex = 0;
            this.startButton.Text = "START";
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // StartScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.startButton);
            this.Name = "StartScreen";
            this.Size = new System.Drawing.Size(640, 347);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
