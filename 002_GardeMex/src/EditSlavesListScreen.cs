/*
 * Shows the workers in context["SlaveList"] as buttons and keeps their presence text current.
 * ShowScreen builds the list and subscribes to context.SlavePresenceChanged, HideScreen
 * unsubscribes, and every change rebuilds the whole list. A tap stores that worker in
 * context["CurrentSlaveTC"] and appends EditGroupSlave. ADD clears the earlier discovery answers,
 * sends a discovery request and appends AddGroupSlave, and BACK appends Cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// The worker list being edited (context["SlaveList"], a copy the group mode screen made):
    /// a tap on a worker opens it, ADD looks for workers on the network. Presence is kept
    /// current while shown.
    /// </summary>
    public class EditSlavesListScreen : FullScreenControl
    {
        private System.ComponentModel.IContainer components = null;
        private FluidLabel titleLabel;
        private Panel slavesPanel;
        private FluidButton backButton;
        private FluidButton addButton;

        public EditSlavesListScreen()
        {
            InitializeComponent();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();
            UpdateList();
            // Paired with the removal in HideScreen, so showing again adds no second handler.
            context.SlavePresenceChanged += new EventHandler(context_SlavePresenceChanged);
        }

        public override void HideScreen()
        {
            base.HideScreen();
            // A new delegate removes the earlier handler because delegates for the same method and
            // target compare equal.
            context.SlavePresenceChanged -= new EventHandler(context_SlavePresenceChanged);
        }

        private void context_SlavePresenceChanged(object sender, EventArgs e)
        {
            // Raised by the presence thread; the list is rebuilt on the UI thread.
            this.BeginInvoke(new MethodInvoker(UpdateList));
        }

        /// <summary>
        /// One button per worker, two columns by four rows.
        /// </summary>
        private void UpdateList()
        {
            // Clearing first keeps a rebuild from stacking a second set of buttons on the old
            // ones.
            slavesPanel.Controls.Clear();
            int i = 0;
            foreach (SlaveTC slave in (List<SlaveTC>)context["SlaveList"])
            {
                FluidButton button = new FluidButton();
                button.Font = new Font("Arial", 12F, FontStyle.Bold);
                button.MultiLines = true;
                // With the 634×330 panel, each button is 313×78: 634/2−4 and integer 330/4=82
                // minus 4.
                button.Size = new Size(slavesPanel.Width / 2 - 4, slavesPanel.Height / 4 - 4);
                // The operators apply left to right, so i = 3 gives (1·634/2, 1·330/4) = (317,
                // 82), the right column of the second row.
                button.Location = new Point((i % 2) * slavesPanel.Width / 2, (i / 2) * slavesPanel.Height / 4);
                // The presence text is read now, so it changes only on the next rebuild.
                button.Text = string.Format("{0} - {1}\n{2}", slave.SerialNumber, slave.Name, slave.IsPresent ? "Present" : "Not present");
                button.Tag = slave;
                button.Click += new EventHandler(slaveButton_Click);
                slavesPanel.Controls.Add(button);
                i++;
            }
        }

        private void slaveButton_Click(object sender, EventArgs e)
        {
            // The Tag is the SlaveTC that UpdateList attached to this button.
            context["CurrentSlaveTC"] = (SlaveTC)((Control)sender).Tag;
            context.GUI.AppendEvent(GUIEvents.EditGroupSlave);
        }

        /// <summary>
        /// The add screen lists only what answers a discovery request, so one goes out here
        /// after the previous answers are cleared.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            // The clear runs under a lock on the list itself, so it does not interleave with other
            // code that locks the same object.
            lock (context.CurrentDiscoveredSlaves)
            {
                context.CurrentDiscoveredSlaves.Clear();
            }
            // Clearing before sending keeps answers collected earlier out of the list the add
            // screen shows for this request.
            context.SendDiscoveryRequest();
            context.GUI.AppendEvent(GUIEvents.AddGroupSlave);
        }

        private void backButton_Click(object sender, EventArgs e)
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

        private void InitializeComponent()
        {
            this.titleLabel = new FluidLabel();
            this.slavesPanel = new Panel();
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
            this.titleLabel.Size = new Size(634, 27);
            this.titleLabel.Text = "Workers";
            // 
            // slavesPanel
            // 
            this.slavesPanel.BackColor = Color.White;
            this.slavesPanel.Location = new Point(3, 38);
            this.slavesPanel.Name = "slavesPanel";
            this.slavesPanel.Size = new Size(634, 330);
            // 
            // backButton
            // 
            this.backButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.backButton.Location = new Point(3, 377);
            this.backButton.Name = "backButton";
            this.backButton.Size = new Size(200, 100);
            this.backButton.Text = "BACK";
            this.backButton.Click += new EventHandler(this.backButton_Click);
            // 
            // addButton
            // 
            this.addButton.Font = new Font("Arial", 22F, FontStyle.Bold);
            this.addButton.Location = new Point(437, 377);
            this.addButton.Name = "addButton";
            this.addButton.Size = new Size(200, 100);
            this.addButton.Text = "ADD";
            this.addButton.Click += new EventHandler(this.addButton_Click);
            // 
            // EditSlavesListScreen
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.slavesPanel);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.addButton);
            this.Name = "EditSlavesListScreen";
            this.Size = new Size(640, 480);
            this.ResumeLayout(false);
        }
    }
}
