/*
 * Asks how the end-of-run notification is sent. E-MAIL and SMS each queue their own edit event
 * through context.Executor, and BACK queues Cancel; nothing is written to the context here. The
 * current address comes from context["EditUserEmailNotification"] and is read only when
 * UpdateScreen runs, so the label reflects the value as of the last update.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Asks whether the end-of-run notification goes to an e-mail address or as an SMS to a phone.
    /// </summary>
    public class ChooseEmailNotificationScreen : HalfScreenControl
    {
        private System.ComponentModel.IContainer components = null;
        private FluidLabel infoLabel;
        private FluidButton emailButton;
        private FluidButton smsButton;
        private FluidButton backButton;

        public ChooseEmailNotificationScreen()
        {
            InitializeComponent();
        }

        public override void UpdateScreen()
        {
            // A null value concatenates as an empty string, leaving nothing after the colon.
            infoLabel.Text = "Send the end of run notification by e-mail or by SMS?\nCurrent address: " + context["EditUserEmailNotification"];
        }

        private void emailButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.EditEmailNotification);
        }

        private void smsButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.EditSMSNotification);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.Cancel);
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
        /// Unlike the provider screen, these buttons are fixed and built once here.
        /// </summary>
        private void InitializeComponent()
        {
            this.infoLabel = new FluidLabel();
            this.emailButton = new FluidButton();
            this.smsButton = new FluidButton();
            this.backButton = new FluidButton();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.BackColor = Color.White;
            this.infoLabel.Font = new Font("Arial", 12F, FontStyle.Bold);
            this.infoLabel.Location = new Point(3, 3);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new Size(634, 60);
            // 
            // emailButton
            // 
            this.emailButton.Font = new Font("Arial", 20F, FontStyle.Bold);
            this.emailButton.Location = new Point(87, 151);
            this.emailButton.Name = "emailButton";
            this.emailButton.Size = new Size(186, 99);
            this.emailButton.Text = "E-MAIL";
            this.emailButton.Click += new EventHandler(this.emailButton_Click);
            // 
            // smsButton
            // 
            this.smsButton.Font = new Font("Arial", 20F, FontStyle.Bold);
            this.smsButton.Location = new Point(366, 151);
            this.smsButton.Name = "smsButton";
            this.smsButton.Size = new Size(186, 99);
            this.smsButton.Text = "SMS";
            this.smsButton.Click += new EventHandler(this.smsButton_Click);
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
            // ChooseEmailNotificationScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.emailButton);
            this.Controls.Add(this.smsButton);
            this.Controls.Add(this.backButton);
            this.Name = "ChooseEmailNotificationScreen";
            this.ResumeLayout(false);
        }
    }
}
