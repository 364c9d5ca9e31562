/*
 * Shows the logged-in user on a half-screen page and turns its two buttons into state machine
 * events: LOGOUT queues LogoutUser and CANCEL queues Cancel. The screen does not log anyone out
 * itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Shows who is logged in and offers to log out.
    /// </summary>
    public class UserLogoutScreen : HalfScreenControl
    {
        private System.ComponentModel.IContainer components = null;
        private FluidLabel userLabel;
        private FluidButton cancelButton;
        private FluidButton logoutButton;

        public UserLogoutScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the user list screens, this ignores switching and rewrites the label on every
        /// update from context.CurrentUser.
        /// </summary>
        public override void UpdateScreen()
        {
            userLabel.Text = "Logged in as " + context.CurrentUser.Name;
        }

        private void logoutButton_Click(object sender, EventArgs e)
        {
            // The current user is not touched here; the queued event carries the request.
            context.Executor.QueueEvent(GUIEvents.LogoutUser);
        }

        private void cancelButton_Click(object sender, EventArgs e)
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

        private void InitializeComponent()
        {
            this.userLabel = new FluidLabel();
            this.cancelButton = new FluidButton();
            this.logoutButton = new FluidButton();
            this.SuspendLayout();
            // 
            // userLabel
            // 
            this.userLabel.BackColor = Color.White;
            this.userLabel.Font = new Font("Arial", 18F, FontStyle.Bold);
            this.userLabel.HorizontalAlignment = StringAlignment.Center;
            this.userLabel.VerticalAlignment = StringAlignment.Center;
            this.userLabel.Location = new Point(3, 60);
            this.userLabel.Name = "userLabel";
            this.userLabel.Size = new Size(634, 120);
            this.userLabel.TabIndex = 0;
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.cancelButton.Location = new Point(3, 302);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(200, 100);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // logoutButton
            // 
            this.logoutButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.logoutButton.Location = new Point(437, 302);
            this.logoutButton.Name = "logoutButton";
            this.logoutButton.Size = new Size(200, 100);
            this.logoutButton.TabIndex = 2;
            this.logoutButton.Text = "LOGOUT";
            this.logoutButton.Click += new EventHandler(this.logoutButton_Click);
            // 
            // UserLogoutScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.userLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.logoutButton);
            this.Name = "UserLogoutScreen";
            this.ResumeLayout(false);
        }
    }
}
