/*
 * Lists every user as a button in the shared three-by-four grid, then turns a tap into an EditUser
 * or AddUser event. Before queuing the event, it stages the user and its editable values under
 * EditUser keys in the context. BACK queues Cancel. Nothing in this screen writes to the user
 * manager or its file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// The user manager: a tap on a user edits it, ADD creates one. The user and its values are
    /// staged in the context for the edit screen and the keyboards.
    /// </summary>
    public class UsersScreen : HalfScreenControl
    {
        private System.ComponentModel.IContainer components = null;
        private FluidLabel titleLabel;
        private Panel usersPanel;
        private FluidButton backButton;
        private FluidButton addButton;

        public UsersScreen()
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

            // This uses the same layout and tagging as the login list, and only the click handler
            // differs. The panel is cleared and rebuilt, so added or deleted users show after the
            // next switch.
            UserLoginScreen.ShowUserButtons(usersPanel, context.UserManager.Users, userButton_Click);
        }

        private void userButton_Click(object sender, EventArgs e)
        {
            // The button's Tag holds the User object that ShowUserButtons placed there.
            User user = (User)((Control)sender).Tag;
            context["EditUser"] = user;
            // The values are staged as separate keys alongside the user object itself. The
            // EditUserOwner flag is false on both paths here.
            context["EditUserName"] = user.Name;
            context["EditUserPassword"] = user.Password;
            context["EditUserEmailNotification"] = user.EmailNotification;
            context["EditUserType"] = user.Type;
            context["EditUserOwner"] = false;
            context.Executor.QueueEvent(GUIEvents.EditUser);
        }

        /// <summary>
        /// The new user gets its name from the keyboard that AddUser opens.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            // The new user is only staged in the context; this handler does not add it to
            // UserManager.Users.
            context["EditUser"] = new User(UserType.Normal);
            // Null marks that there is no password or notification address yet. EditUserName is
            // not staged here.
            context["EditUserPassword"] = null;
            context["EditUserEmailNotification"] = null;
            context["EditUserType"] = UserType.Normal;
            context["EditUserOwner"] = false;
            context.Executor.QueueEvent(GUIEvents.AddUser);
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

        private void InitializeComponent()
        {
            this.titleLabel = new FluidLabel();
            this.usersPanel = new Panel();
            this.backButton = new FluidButton();
            this.addButton = new FluidButton();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = Color.White;
            this.titleLabel.Font = new Font("Arial", 16F, FontStyle.Bold);
            this.titleLabel.Location = new Point(3, 3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(634, 30);
            this.titleLabel.Text = "Users";
            // 
            // usersPanel
            // 
            this.usersPanel.BackColor = Color.White;
            this.usersPanel.Location = new Point(3, 38);
            this.usersPanel.Name = "usersPanel";
            this.usersPanel.Size = new Size(634, 260);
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
            // addButton
            // 
            this.addButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.addButton.Location = new Point(437, 302);
            this.addButton.Name = "addButton";
            this.addButton.Size = new Size(200, 100);
            this.addButton.Text = "ADD";
            this.addButton.Click += new EventHandler(this.addButton_Click);
            // 
            // UsersScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.usersPanel);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.addButton);
            this.Name = "UsersScreen";
            this.ResumeLayout(false);
        }
    }
}
