/*
 * Lists the group's workers with their presence, and shows count buttons numbered from 1 to one
 * more than the workers present. UpdateScreen rebuilds the buttons only when that number changes.
 * A tap stores ChipCount in the context, flags and sends lock requests to present workers in list
 * order until the count less one is covered, and then queues Acknowledge on the executor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Master mode page that asks how many chips to run, this unit's included: 1 up to one more
    /// than the workers present. The choice locks as many present workers as the count needs.
    /// </summary>
    public class SelectChipCountPage : MasterModePage
    {
        /// <summary>
        /// The buttons now shown; UpdateScreen compares their number with present plus one to
        /// decide whether to rebuild.
        /// </summary>
        private List<FluidButton> countButtons = new List<FluidButton>();

        private System.ComponentModel.IContainer components = null;
        private FluidLabel titleLabel;
        private FluidLabel slavesLabel;

        public SelectChipCountPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The worker list is refreshed every time, the count buttons when the number of present
        /// workers changed.
        /// </summary>
        public override void UpdateScreen(bool isSwitching)
        {
            // A membership that is not a GroupMaster throws InvalidCastException here.
            GroupMaster master = (GroupMaster)context.GroupMembership;
            StringBuilder sb = new StringBuilder();
            int present = 0;
            foreach (SlaveTC slave in master.Slaves)
            {
                sb.AppendFormat("{0} - {1}: {2}\n", slave.SerialNumber, slave.Name, slave.IsPresent ? "present" : "not present");
                if (slave.IsPresent)
                    present++;
            }
            // The text is compared first, so an update that changes nothing leaves the label
            // untouched.
            if (slavesLabel.Text != sb.ToString())
                slavesLabel.Text = sb.ToString();

            // With 3 workers present there are 4 buttons and nothing is rebuilt; if a fourth
            // worker appears, all buttons are removed and 5 are built.
            if (countButtons.Count == present + 1)
                return;
            foreach (FluidButton button in countButtons)
                this.Controls.Remove(button);
            countButtons.Clear();
            for (int n = 1; n <= present + 1; n++)
            {
                FluidButton button = new FluidButton();
                button.Font = new Font("Arial", 22F, FontStyle.Bold);
                // Eight buttons to a row, 79 px apart: n=9 goes to (3, 119) and n=10 to (82, 119).
                button.Location = new Point(3 + ((n - 1) % 8) * 79, 40 + ((n - 1) / 8) * 79);
                button.Size = new Size(75, 75);
                button.Text = n.ToString();
                // The tag carries the count that countButton_Click reads back.
                button.Tag = n;
                button.Click += new EventHandler(countButton_Click);
                countButtons.Add(button);
                this.Controls.Add(button);
            }
        }

        private void countButton_Click(object sender, EventArgs e)
        {
            int chipCount = (int)((Control)sender).Tag;
            context["ChipCount"] = chipCount;

            // This unit runs one chip; the others go to present workers, asked now rather than at
            // the presence thread's next round.
            int toLock = chipCount - 1;
            foreach (SlaveTC slave in ((GroupMaster)context.GroupMembership).Slaves)
            {
                // Absent workers are skipped: with count 3 and workers A absent, B present and C
                // present, B and C are locked. If fewer workers are present now than when the
                // buttons were built, fewer are locked.
                if (toLock > 0 && slave.IsPresent)
                {
                    slave.RequestLock = true;
                    context.SendLockRequest(slave);
                    toLock--;
                }
            }
            // Acknowledge is queued only after every lock request has been sent.
            context.Executor.QueueEvent(MasterGUIEvents.Acknowledge);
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
            this.slavesLabel = new FluidLabel();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = Color.White;
            this.titleLabel.Font = new Font("Arial", 16F, FontStyle.Bold);
            this.titleLabel.Location = new Point(3, 3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(634, 30);
            this.titleLabel.Text = "How many chips to run?";
            // 
            // slavesLabel
            // 
            this.slavesLabel.BackColor = Color.White;
            this.slavesLabel.Font = new Font("Arial", 11F, FontStyle.Bold);
            this.slavesLabel.Location = new Point(3, 200);
            this.slavesLabel.Name = "slavesLabel";
            this.slavesLabel.Size = new Size(634, 122);
            // 
            // SelectChipCountPage
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.slavesLabel);
            this.Name = "SelectChipCountPage";
            this.Size = new Size(640, 325);
            this.ResumeLayout(false);
        }
    }
}
