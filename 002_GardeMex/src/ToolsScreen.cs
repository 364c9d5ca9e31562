/*
 * Shows the tool buttons a logged-in user may use and, on a click, stages in the context what the
 * next screen reads before queuing that button's event. Three parallel arrays give each button its
 * caption, event and lowest user type. UpdateScreen hides the buttons above the current user's
 * type and packs the rest into a grid each time the screen is switched to. The network button also
 * reads adapter and configuration settings, and queues an error event instead when that fails.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// The tools menu of a logged-in user. Each button queues its event after putting into the
    /// context what the next screen reads; a button shows only from the user type it needs up.
    /// </summary>
    public class ToolsScreen : HalfScreenControl
    {
        /// <summary>
        /// captions, events and minimumTypes are indexed together, one entry per button, so they
        /// must keep the same length and order; toolButtons is sized from captions.
        /// </summary>
        private static readonly string[] captions = { "MY PASSWORD", "EXPORT LOGS", "PROTOCOLS", "USERS", "SETTINGS", "NETWORK", "DATE / TIME", "GROUP MODE", "TECH SUPPORT" };
        private static readonly string[] events = { GUIEvents.EditPassword, GUIEvents.ExportLog, GUIEvents.ManagerProtocols, GUIEvents.ManagerUsers, GUIEvents.EditSettings, GUIEvents.EditNetwork, GUIEvents.EditDateTime, GUIEvents.EditGroupMode, GUIEvents.EnterTechSupportTools };
        private static readonly UserType[] minimumTypes = { UserType.Normal, UserType.Normal, UserType.PowerUser, UserType.Administrator, UserType.Administrator, UserType.Administrator, UserType.Administrator, UserType.Administrator, UserType.TechnicalSupport };

        private System.ComponentModel.IContainer components = null;
        private FluidButton[] toolButtons = new FluidButton[captions.Length];
        private FluidButton backButton;

        public ToolsScreen()
        {
            InitializeComponent();
        }

        public override void UpdateScreen(bool isSwitching)
        {
            // Visibility and positions are recomputed only on a switch to this screen; other
            // updates leave the layout as it was.
            if (!isSwitching)
                return;

            // Visible buttons fill the grid in order, three per row.
            int shown = 0;
            for (int i = 0; i < toolButtons.Length; i++)
            {
                // Compares UserType by its underlying value, so a user sees every button whose
                // minimum type is at or below their own.
                toolButtons[i].Visible = context.CurrentUser.Type >= minimumTypes[i];
                if (toolButtons[i].Visible)
                {
                    // Example: when three buttons are already shown, the next gets shown = 3, so
                    // column 0, row 1, at (3, 101).
                    toolButtons[i].Location = new Point(3 + (shown % 3) * 212, 3 + (shown / 3) * 98);
                    shown++;
                }
            }
        }

        private void toolButton_Click(object sender, EventArgs e)
        {
            // The Tag holds the event name set in InitializeComponent; the network branch may
            // replace it before it is queued.
            string toolEvent = (string)((Control)sender).Tag;
            if (toolEvent == GUIEvents.EditPassword)
            {
                // The user edits their own profile, and SAVE or CANCEL come back here.
                User user = context.CurrentUser;
                // The fields are staged as their own keys beside the User object, so the next
                // screen reads them without going through the User.
                context["EditUser"] = user;
                context["EditUserName"] = user.Name;
                context["EditUserPassword"] = user.Password;
                context["EditUserEmailNotification"] = user.EmailNotification;
                context["EditUserType"] = user.Type;
                context["EditUserOwner"] = true;
            }
            else if (toolEvent == GUIEvents.ManagerUsers)
            {
                // Resetting EditUserOwner keeps a true value left by MY PASSWORD from carrying
                // over into the users manager.
                context["EditUserOwner"] = false;
            }
            else if (toolEvent == GUIEvents.EditGroupMode)
            {
                // The group screen edits drafts of the current membership, or new ones without it.
                context["GroupMode"] = context.groupMode;
                // Each as gives null when the membership is not of that type, and both keys are
                // null when there is no membership.
                context["MasterMember"] = context.GroupMembership as GroupMaster;
                context["SlaveMember"] = context.GroupMembership as SlaveTC;
                context["SlaveMemberMaster"] = context.GroupMembership is SlaveTC ? ((SlaveTC)context.GroupMembership).Master : null;
            }
            else if (toolEvent == GUIEvents.EditNetwork)
            {
                // The field screens only stage values, so they are all loaded here once.
                try
                {
                    LoadNetworkSettings();
                }
                catch (Exception ex)
                {
                    context.LastErrorTitle = "Unable to edit network settings";
                    context.LastError = ex.Message;
                    context.LastException = ex;
                    // The error details go into the context and the error event replaces the
                    // network event, so the network screen is not entered after a failed load.
                    toolEvent = GUIEvents.EditNetworkError;
                }
            }
            // Every branch reaches this line, so each click queues exactly one event.
            context.Executor.QueueEvent(toolEvent);
        }

        /// <summary>
        /// The address, mask and DNS server of the first adapter with an IPv4 address, and the
        /// unit name and mail server of the network configuration.
        /// </summary>
        private void LoadNetworkSettings()
        {
            // These stay empty when no adapter has an IPv4 address; dns also stays empty when the
            // chosen adapter lists no IPv4 DNS server.
            string ip = "", mask = "", dns = "";
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                IPInterfaceProperties properties = adapter.GetIPProperties();
                foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip = address.Address.ToString();
                        mask = address.IPv4Mask.ToString();
                        break;
                    }
                }
                // An adapter without an IPv4 address is skipped; the first one with an address
                // ends the search at the break below, even when it has no DNS server.
                if (ip.Length == 0)
                    continue;
                foreach (IPAddress server in properties.DnsAddresses)
                {
                    if (server.AddressFamily == AddressFamily.InterNetwork)
                    {
                        dns = server.ToString();
                        break;
                    }
                }
                break;
            }

            // A null configuration throws here, and toolButton_Click turns that into the error
            // event.
            NetworkConfiguration conf = context.NetworkConfiguration;
            context["EditIPAddress"] = ip;
            context["EditMaskAddress"] = mask;
            context["EditDNSAddress"] = dns;
            context["EditNetworkName"] = conf.NetworkName;
            context["EditMailServerAddress"] = conf.MailServerAddress;
            context["EditMailServerPort"] = conf.MailServerPort;
            context["EditMailServerUsername"] = conf.MailServerUsername;
            context["EditMailServerPassword"] = conf.MailServerPassword;
            context["EditMailServerFrom"] = conf.MailServerFrom;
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
        /// Tool buttons get no Location here; UpdateScreen places them on the first switch to the
        /// screen, and until then they sit at the default position.
        /// </summary>
        private void InitializeComponent()
        {
            this.backButton = new FluidButton();
            this.SuspendLayout();
            for (int i = 0; i < captions.Length; i++)
            {
                this.toolButtons[i] = new FluidButton();
                this.toolButtons[i].Font = new Font("Arial", 14F, FontStyle.Bold);
                this.toolButtons[i].Size = new Size(206, 92);
                this.toolButtons[i].Text = captions[i];
                this.toolButtons[i].Tag = events[i];
                this.toolButtons[i].Click += new EventHandler(this.toolButton_Click);
                this.Controls.Add(this.toolButtons[i]);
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
            // ToolsScreen
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.backButton);
            this.Name = "ToolsScreen";
            this.ResumeLayout(false);
        }
    }
}
