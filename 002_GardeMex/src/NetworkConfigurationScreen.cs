/*
 * Shows nine staged settings from the context as buttons and turns a tap on one into an edit
 * event, leaving the typing of the value to whatever screen handles that event. The four parallel
 * arrays are read at the same index, so a button's position picks its caption, context key, event
 * and field tag. UpdateScreen refills the button texts only on a switch to this screen. SAVE
 * copies the staged name and mail values into the context's network configuration, saves it, keeps
 * the staged IP as the current address and raises SaveNetwork; TEST MAIL and CANCEL only raise
 * their events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// The network and mail server settings staged in the context (the tools screen loads them).
    /// A field button opens its keyboard, SAVE writes the staged values to the network
    /// configuration. The adapter's address, mask and DNS are shown and kept as the current
    /// address; this machine's adapter is never changed.
    /// </summary>
    public class NetworkConfigurationScreen : FullScreenControl
    {
        /// <summary>
        /// The four arrays must keep the same length and order: index 3, for example, is "Unit
        /// name", key EditNetworkName, event EditNetworkName and field tag NetworkName.
        /// </summary>
        private static readonly string[] captions = { "IP address", "Subnet mask", "DNS server", "Unit name", "Mail server", "Mail port", "Mail user", "Mail password", "Mail from" };
        private static readonly string[] keys = { "EditIPAddress", "EditMaskAddress", "EditDNSAddress", "EditNetworkName", "EditMailServerAddress", "EditMailServerPort", "EditMailServerUsername", "EditMailServerPassword", "EditMailServerFrom" };
        private static readonly string[] events = { GUIEvents.EditNetworkIPAddress, GUIEvents.EditNetworkMaskAddress, GUIEvents.EditNetworkDNSAddress, GUIEvents.EditNetworkName, GUIEvents.EditMailServerAddress, GUIEvents.EditMailServerPort, GUIEvents.EditMailServerUsername, GUIEvents.EditMailServerPassword, GUIEvents.EditMailServerFrom };
        /// <summary>
        /// What IPAddressValidator checks the typed text as; it validates the unit name and the
        /// mail server address too.
        /// </summary>
        private static readonly string[] editFields = { "IPAddress", "MaskAddress", "DNSAddress", "NetworkName", "MailServerAddress", null, null, null, null };

        private System.ComponentModel.IContainer components = null;
        private FluidLabel titleLabel;
        /// <summary>
        /// One button per caption, created and placed in InitializeComponent.
        /// </summary>
        private FluidButton[] fieldButtons = new FluidButton[captions.Length];
        private FluidButton cancelButton;
        private FluidButton testButton;
        private FluidButton saveButton;

        public NetworkConfigurationScreen()
        {
            InitializeComponent();
        }

        public override void UpdateScreen(bool isSwitching)
        {
            // Texts are refreshed only on a switch to this screen, which is when a value edited on
            // another screen comes back.
            if (!isSwitching)
                return;
            for (int i = 0; i < fieldButtons.Length; i++)
            {
                object value = context[keys[i]];
                // A null value shows as an empty field.
                string text = value == null ? "" : value.ToString();
                if (keys[i] == "EditMailServerPassword")
                    text = new string('*', text.Length);
                fieldButtons[i].Text = captions[i] + ": " + text;
            }
        }

        private void fieldButton_Click(object sender, EventArgs e)
        {
            // The button's position in fieldButtons is the index into all four arrays.
            int i = Array.IndexOf(fieldButtons, sender);
            // Port, user, password and from have no field tag, so for them EditField keeps
            // whatever it already held.
            if (editFields[i] != null)
                context["EditField"] = editFields[i];
            context.GUI.AppendEvent(events[i]);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            NetworkConfiguration conf = context.NetworkConfiguration;
            conf.NetworkName = (string)context["EditNetworkName"];
            conf.MailServerAddress = (string)context["EditMailServerAddress"];
            // The port is unboxed, so the staged EditMailServerPort must hold an int: a string
            // throws InvalidCastException and null throws NullReferenceException.
            conf.MailServerPort = (int)context["EditMailServerPort"];
            conf.MailServerUsername = (string)context["EditMailServerUsername"];
            conf.MailServerPassword = (string)context["EditMailServerPassword"];
            conf.MailServerFrom = (string)context["EditMailServerFrom"];
            // The configuration is written before SaveNetwork is raised.
            context.QUAROTO.SaveNetworkConfiguration();
            // The staged IP only becomes the context's current address. Save copies neither it nor
            // the staged mask or DNS into the configuration.
            context.CurrentIPAddress = (string)context["EditIPAddress"];

            context.GUI.AppendEvent(GUIEvents.SaveNetwork);
        }

        private void testButton_Click(object sender, EventArgs e)
        {
            context.GUI.AppendEvent(GUIEvents.TestMailServer);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            context.GUI.AppendEvent(GUIEvents.Cancel);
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
        /// Field buttons go in two columns 318 px apart and rows 68 px apart from y 35: i=5 lands
        /// at (321, 171), and i=8 at (3, 307), ending at y 371, just above the action buttons at y
        /// 377.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new FluidLabel();
            this.cancelButton = new FluidButton();
            this.testButton = new FluidButton();
            this.saveButton = new FluidButton();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = Color.White;
            this.titleLabel.Font = new Font("Arial", 16F, FontStyle.Bold);
            this.titleLabel.Location = new Point(3, 3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(634, 27);
            this.titleLabel.Text = "Network Settings";
            for (int i = 0; i < captions.Length; i++)
            {
                this.fieldButtons[i] = new FluidButton();
                this.fieldButtons[i].Font = new Font("Arial", 11F, FontStyle.Bold);
                this.fieldButtons[i].Location = new Point(3 + (i % 2) * 318, 35 + (i / 2) * 68);
                this.fieldButtons[i].Size = new Size(316, 64);
                this.fieldButtons[i].Click += new EventHandler(this.fieldButton_Click);
                this.Controls.Add(this.fieldButtons[i]);
            }
            // 
            // cancelButton
            // 
            this.cancelButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.cancelButton.Location = new Point(3, 377);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(200, 100);
            this.cancelButton.Text = "CANCEL";
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // testButton
            // 
            this.testButton.Font = new Font("Arial", 18F, FontStyle.Bold);
            this.testButton.Location = new Point(220, 377);
            this.testButton.Name = "testButton";
            this.testButton.Size = new Size(200, 100);
            this.testButton.Text = "TEST MAIL";
            this.testButton.Click += new EventHandler(this.testButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.saveButton.Location = new Point(437, 377);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new Size(200, 100);
            this.saveButton.Text = "SAVE";
            this.saveButton.Click += new EventHandler(this.saveButton_Click);
            // 
            // NetworkConfigurationScreen
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.testButton);
            this.Controls.Add(this.saveButton);
            this.Name = "NetworkConfigurationScreen";
            this.Size = new Size(640, 480);
            this.ResumeLayout(false);
        }
    }
}
