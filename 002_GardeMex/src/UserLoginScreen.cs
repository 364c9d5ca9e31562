using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Lists the users; a tap asks the state machine to log that user in, which prompts for the
    /// password unless it is empty.
    /// </summary>
    public class UserLoginScreen : HalfScreenControl
    {
        private System.ComponentModel.IContainer components = null;
        private FluidLabel titleLabel;
        private Panel usersPanel;
        private FluidButton cancelButton;

        public UserLoginScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One button per user, three columns by four rows, rebuilt on each switch.
        /// </summary>
        public override void UpdateScreen(bool isSwitching)
        {
            if (!isSwitching)
                return;

            ShowUserButtons(usersPanel, context.UserManager.Users, userButton_Click);
        }

        /// <summary>
        /// Fills the panel with one button per user (three columns by four rows), each tagged with
        /// its user; the user manager's screen lists its users the same way.
        /// </summary>
        internal static void ShowUserButtons(Panel panel, List<User> users, EventHandler click)
        {
            panel.Controls.Clear();
            int i = 0;
            foreach (User user in users)
            {
                FluidButton button = new FluidButton();
                button.Font = new Font("Arial", 14F, FontStyle.Bold);
                button.Size = new Size(panel.Width / 3 - 4, panel.Height / 4 - 4);
                button.Location = new Point((i % 3) * panel.Width / 3, (i / 3) * panel.Height / 4);
                button.Text = user.Name;
                button.Tag = user;
                button.Click += click;
                panel.Controls.Add(button);
                i++;
            }
        }

        private void userButton_Click(object sender, EventArgs e)
        {
            // A user without a password is logged in with LoginPassword at once, so it is cleared
            // here; the password prompt's validator sets it otherwise.
            context["LoginUser"] = (User)((Control)sender).Tag;
            context["LoginPassword"] = "";
            context.Executor.QueueEvent(GUIEvents.LoginUser);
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
            this.titleLabel = new FluidLabel();
            this.usersPanel = new Panel();
            this.cancelButton = new FluidButton();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = Color.White;
            this.titleLabel.Font = new Font("Arial", 16F, FontStyle.Bold);
            this.titleLabel.Location = new Point(3, 3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(634, 30);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "Select a user to log in";
            // 
            // usersPanel
            // 
            this.usersPanel.BackColor = Color.White;
            this.usersPanel.Location = new Point(3, 38);
            this.usersPanel.Name = "usersPanel";
            this.usersPanel.Size = new Size(634, 260);
            this.usersPanel.TabIndex = 1;
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.cancelButton.Location = new Point(3, 302);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(200, 100);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // UserLoginScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.usersPanel);
            this.Controls.Add(this.cancelButton);
            this.Name = "UserLoginScreen";
            this.ResumeLayout(false);
        }
    }
}
