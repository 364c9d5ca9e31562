/*
 * Shows six tool buttons in a grid of three per row, plus a BACK button; each tool button carries
 * its event name in Tag, so one click handler queues whichever button's event was pressed, and
 * BACK queues Back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// The technical support tools menu.
    /// </summary>
    public class TechSupportToolsScreen : HalfScreenControl
    {
        /// <summary>
        /// captions[i] and events[i] describe the same button, so both arrays must keep the same
        /// length and order.
        /// </summary>
        private static readonly string[] captions = { "CALIBRATION", "CURRENT CALIBRATION", "RAMP RATE", "BURN-IN", "MODEL TOOL", "MANUAL CONTROL" };
        private static readonly string[] events = { GUIEvents.EnterCalibration, GUIEvents.EnterCurrentCalibration, GUIEvents.EnterRampRate, GUIEvents.EnterBurningTool, GUIEvents.EnterModelTool, GUIEvents.EnterManualControl };

        private System.ComponentModel.IContainer components = null;
        private FluidButton backButton;

        public TechSupportToolsScreen()
        {
            InitializeComponent();
        }

        private void toolButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent((string)((Control)sender).Tag);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.Back);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Button i goes to column i % 3 and row i / 3; for example, i = 4 gives column 1, row 1,
        /// at (215, 101).
        /// </summary>
        private void InitializeComponent()
        {
            this.backButton = new FluidButton();
            this.SuspendLayout();
            for (int i = 0; i < captions.Length; i++)
            {
                FluidButton button = new FluidButton();
                button.Font = new Font("Arial", 14F, FontStyle.Bold);
                button.MultiLines = true;
                button.Location = new Point(3 + (i % 3) * 212, 3 + (i / 3) * 98);
                button.Size = new Size(206, 92);
                button.Text = captions[i];
                button.Tag = events[i];
                button.Click += new EventHandler(this.toolButton_Click);
                this.Controls.Add(button);
            }
            // 
            // backButton
            // 
            this.backButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.backButton.Location = new Point(3, 302);
            this.backButton.Name = "backButton";
            this.backButton.Size = new Size(200, 100);
            this.backButton.Text = "BACK";
            this.backButton.Click += new EventHandler(this.backButton_Click);
            // 
            // TechSupportToolsScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.backButton);
            this.Name = "TechSupportToolsScreen";
            this.ResumeLayout(false);
        }
    }
}
