/*
 * Lets the operator edit a user without changing it until SAVE. The keyboard screens and the type
 * buttons write staged values into the EditUser* context keys. UpdateScreen reads them back on
 * each switch to refresh the labels and the visible buttons. saveButton_Click copies them onto the
 * user object before queueing SaveUser, while the other buttons only queue state-machine events. A
 * user counts as new when UserManager.Users does not contain it, and as the owner when the
 * optional EditUserOwner flag is true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Edits the user in context["EditUser"], new or existing. The name, password, notification
    /// address and type are staged in context keys by the keyboards and the type buttons; SAVE
    /// copies them into the user before the state machine adds or updates it.
    /// </summary>
    public class EditUserScreen : HalfScreenControl
    {
        private System.ComponentModel.IContainer components = null;
        private FluidLabel titleLabel;
        private FluidLabel valuesLabel;
        /// <summary>
        /// Links the four type buttons; its Value is the UserType of the chosen button, which
        /// typeButton_Click stages and saveButton_Click unboxes.
        /// </summary>
        private FluidRadioGroup typeGroup = new FluidRadioGroup();
        /// <summary>
        /// One slot per UserType, filled in InitializeComponent; the size must match the types
        /// array there, or the loop runs past the end.
        /// </summary>
        private FluidRadioButton[] typeButtons = new FluidRadioButton[4];
        private FluidButton nameButton;
        private FluidButton passwordButton;
        private FluidButton notificationButton;
        private FluidButton deleteButton;
        private FluidButton cancelButton;
        private FluidButton saveButton;

        public EditUserScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Refreshed on each switch, also when a keyboard over this screen closes.
        /// </summary>
        public override void UpdateScreen(bool isSwitching)
        {
            // A refresh without a switch changes nothing, so staged values appear only after a
            // switch.
            if (!isSwitching)
                return;

            User user = (User)context["EditUser"];
            object owner = context["EditUserOwner"];
            // An absent flag counts as not the owner; a flag that is set must hold a bool for the
            // cast.
            bool isOwner = owner != null && (bool)owner;
            // Only the name, password and save transitions leave the new-user state, and its
            // password prompt reads the name from the user itself.
            bool isNew = !context.UserManager.Users.Contains(user);
            if (isNew)
                user.Name = (string)context["EditUserName"];

            titleLabel.Text = isNew ? "New user" : "Edit user";
            // The password shows one asterisk per character, e.g. "abc" gives "***"; a null
            // password shows nothing after the label.
            string password = (string)context["EditUserPassword"];
            valuesLabel.Text = string.Format("Name: {0}\nPassword: {1}\nNotification: {2}",
                context["EditUserName"], new string('*', password == null ? 0 : password.Length), context["EditUserEmailNotification"]);
            // Selects the button whose value equals the staged type.
            typeGroup.Value = context["EditUserType"];

            // For a new user, PASSWORD is the only field button left, since delete is hidden as
            // well.
            nameButton.Visible = notificationButton.Visible = !isNew;
            // Users editing themselves keep their type and cannot delete themselves.
            deleteButton.Visible = !isNew && !isOwner;
            foreach (FluidRadioButton button in typeButtons)
                button.Visible = !isOwner;
        }

        private void typeButton_Click(object sender, EventArgs e)
        {
            context["EditUserType"] = typeGroup.Value;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // The staged values reach an existing user only here, so CANCEL leaves it unchanged; a
            // new user's name was already set in UpdateScreen.
            User user = (User)context["EditUser"];
            user.Name = (string)context["EditUserName"];
            user.Password = (string)context["EditUserPassword"];
            user.EmailNotification = (string)context["EditUserEmailNotification"];
            // Unboxing throws if EditUserType is null or not a UserType.
            user.Type = (UserType)context["EditUserType"];
            context.Executor.QueueEvent(GUIEvents.SaveUser);
        }

        private void nameButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.EditUserName);
        }

        private void passwordButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.EditPassword);
        }

        private void notificationButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.EditEmailNotification);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.DeleteUser);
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

        /// <summary>
        /// Builds one bold Arial button with its caption, place, size and click handler, for each
        /// of the six action buttons.
        /// </summary>
        private static FluidButton NewButton(string text, Point location, Size size, float fontSize, EventHandler click)
        {
            FluidButton button = new FluidButton();
            button.Font = new Font("Arial", fontSize, FontStyle.Bold);
            button.Location = location;
            button.Size = size;
            button.Text = text;
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Lays out a 640-wide area at 96 dpi: the type buttons sit at x = 3 + i * 158 (3, 161,
        /// 319, 477), 155 wide with 3-pixel gaps, and the four field buttons reuse those columns at
        /// y = 180.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new FluidLabel();
            this.valuesLabel = new FluidLabel();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = Color.White;
            this.titleLabel.Font = new Font("Arial", 16F, FontStyle.Bold);
            this.titleLabel.Location = new Point(3, 3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(634, 30);
            // 
            // valuesLabel
            // 
            this.valuesLabel.BackColor = Color.White;
            this.valuesLabel.Font = new Font("Arial", 12F, FontStyle.Bold);
            this.valuesLabel.Location = new Point(3, 38);
            this.valuesLabel.Name = "valuesLabel";
            this.valuesLabel.Size = new Size(634, 70);
            UserType[] types = { UserType.Normal, UserType.PowerUser, UserType.Administrator, UserType.TechnicalSupport };
            string[] typeNames = { "Normal", "Power user", "Administrator", "Technical support" };
            for (int i = 0; i < types.Length; i++)
            {
                this.typeButtons[i] = new FluidRadioButton();
                this.typeButtons[i].Font = new Font("Arial", 12F, FontStyle.Bold);
                this.typeButtons[i].Location = new Point(3 + i * 158, 112);
                this.typeButtons[i].Size = new Size(155, 50);
                this.typeButtons[i].Text = typeNames[i];
                this.typeButtons[i].Value = types[i];
                this.typeButtons[i].Group = this.typeGroup;
                this.typeButtons[i].Click += new EventHandler(this.typeButton_Click);
                this.Controls.Add(this.typeButtons[i]);
            }
            Size fieldSize = new Size(155, 90);
            this.nameButton = NewButton("NAME", new Point(3, 180), fieldSize, 14F, new EventHandler(this.nameButton_Click));
            this.passwordButton = NewButton("PASSWORD", new Point(161, 180), fieldSize, 14F, new EventHandler(this.passwordButton_Click));
            this.notificationButton = NewButton("NOTIFICATION", new Point(319, 180), fieldSize, 12F, new EventHandler(this.notificationButton_Click));
            this.deleteButton = NewButton("DELETE", new Point(477, 180), fieldSize, 14F, new EventHandler(this.deleteButton_Click));
            this.cancelButton = NewButton("CANCEL", new Point(3, 302), new Size(200, 100), 22F, new EventHandler(this.cancelButton_Click));
            this.saveButton = NewButton("SAVE", new Point(437, 302), new Size(200, 100), 22F, new EventHandler(this.saveButton_Click));
            // 
            // EditUserScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.valuesLabel);
            this.Controls.Add(this.nameButton);
            this.Controls.Add(this.passwordButton);
            this.Controls.Add(this.notificationButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.Name = "EditUserScreen";
            this.ResumeLayout(false);
        }
    }
}
