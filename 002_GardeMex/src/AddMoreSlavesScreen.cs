/*
 * Shows a grid of radio buttons, one for each discovered slave whose serial number is not yet in
 * the context's "SlaveList", and lets the user append the selected ones to that list. Initialize
 * subscribes to the discovered-slave collection, so each change reruns UpdateList. UpdateList
 * adjusts the existing buttons rather than rebuilding them, so checked states survive. ShowScreen
 * and the try-again button first discard every button, and try-again also empties the collection
 * and sends a new discovery request, so the grid refills as replies change the collection. The
 * isAdding flag stops UpdateList while the add handler reads the buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZaltaDex;
using System.Windows.Forms;
using MobileUI;
using StateMachine;

namespace GardeMex
{
    public partial class AddMoreSlavesScreen : FullScreenControl
    {
        /// <summary>
        /// Set only for the length of addSlavesButton_Click; while it is true, both the change
        /// handler and the body of UpdateList return without touching the grid.
        /// </summary>
        private bool isAdding = false;

        /// <summary>
        /// Buttons currently in panel1, in grid order; each Tag holds the SlaveTC it stands for,
        /// and all matching is by SerialNumber.
        /// </summary>
        private List<FluidRadioButton> checkBoxes = new List<FluidRadioButton>();
        
        public AddMoreSlavesScreen()
        {
            this.InitializeComponent();
        }

        public override void Initialize(AppContext context)
        {
            base.Initialize(context);

            // From here on, every change to the collection reruns UpdateList unless an add is in
            // progress.
            context.CurrentDiscoveredSlaves.CollectionChanged += new EventHandler<CollectionChangedEventArgs<SlaveTC>>(CurrentDiscoveredSlaves_CollectionChanged);
        }

        private void CurrentDiscoveredSlaves_CollectionChanged(object sender, CollectionChangedEventArgs<SlaveTC> e)
        {
            if (!isAdding) UpdateList();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();

            // Clear; the old boxes are disposed with their window handles.
            foreach (FluidRadioButton checkBox in checkBoxes)
                checkBox.Dispose();
            checkBoxes.Clear();
            this.panel1.Controls.Clear();

            // The grid is empty at this point, so every eligible slave gets a fresh unchecked
            // button.
            this.UpdateList();
        }
        public void UpdateList()
        {
            // Before its first showing the screen has no handle to Invoke on; ShowScreen builds the grid then.
            if (!this.IsHandleCreated)
                return;
            // Invoke runs the body on the thread that owns the handle, so UpdateList works when
            // called from the collection's change event, whatever thread raises it.
            this.Invoke(new MethodInvoker(() =>
            {
                // A hidden screen is skipped, since ShowScreen rebuilds the whole grid on its next
                // showing anyway.
                if (!this.Visible || isAdding)
                    return;

                List<FluidRadioButton> removeBoxes = new List<FluidRadioButton>();
                foreach (FluidRadioButton checkBox in checkBoxes)
                {
                    bool found = false;
                    foreach (SlaveTC slave in context.CurrentDiscoveredSlaves)
                    {
                        if (slave.SerialNumber == (checkBox.Tag as SlaveTC).SerialNumber)
                        {
                            found = true;
                            break;
                        }
                    }
                    // A slave that is still discovered but already in SlaveList also loses its
                    // button: this loop sets found back to false for it.
                    if (context["SlaveList"] != null)
                    {
                        foreach (SlaveTC slave in context["SlaveList"] as List<SlaveTC>)
                        {
                            if (slave.SerialNumber == (checkBox.Tag as SlaveTC).SerialNumber)
                            {
                                found = false;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        removeBoxes.Add(checkBox);
                        this.panel1.Controls.Remove(checkBox);
                    }
                }
                // Finished this 2 stepped approach to remove items, to avoid the changed state issue becuase of
                // deleting from the same list you are looping.
                foreach (FluidRadioButton check in removeBoxes)
                {
                    this.checkBoxes.Remove(check);
                    check.Dispose();
                }

                // Determine all the slaves we still don't have
                foreach (SlaveTC slave in context.CurrentDiscoveredSlaves)
                {
                    // Second pass: a discovered slave gets a new button only if neither an
                    // existing button nor a SlaveList entry has its serial number.
                    bool found = false;
                    foreach (FluidRadioButton checkBox in checkBoxes)
                    {
                        if (slave.SerialNumber == (checkBox.Tag as SlaveTC).SerialNumber)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (context["SlaveList"] != null)
                    {
                        foreach (SlaveTC slav in context["SlaveList"] as List<SlaveTC>)
                        {
                            if (slav.SerialNumber == slave.SerialNumber)
                            {
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        FluidRadioButton checkBox = new FluidRadioButton();
                        checkBox.Tag = slave;
                        checkBox.Text = string.Format("{0} - {1}", slave.SerialNumber, slave.Name);
                        // With panel1 at 634 by 234, each button is 211 by 58, so three columns of
                        // four rows fill the panel.
                        checkBox.Width = panel1.Width / 3;
                        checkBox.Height = panel1.Height / 4;
                        checkBoxes.Add(checkBox);

                        this.panel1.Controls.Add(checkBox);
                    }
                }

                // Now lets position all the checkboxes
                for (int i = 0; i < this.checkBoxes.Count; i++)
                {
                    FluidRadioButton checkBox = this.checkBoxes[i];
                    // Column-major layout: i / 4 gives the column and i % 4 the row, so i = 4
                    // lands at (211, 0) at the top of the second column, and i = 5 at (211, 58).
                    // Every button is repositioned, so removals leave no gaps.
                    checkBox.Location = new Point((i / 4) * checkBox.Width, (i % 4) * checkBox.Height);
                }
            }));
        }

        private void addSlavesButton_Click(object sender, EventArgs e)
        {
            // Blocks UpdateList, and so any reshuffling of checkBoxes, while the loop below reads
            // them.
            this.isAdding = true;

            List<SlaveTC> list = context["SlaveList"] as List<SlaveTC>;

            foreach (FluidRadioButton checkBox in checkBoxes)
            {
                if (checkBox.IsChecked)
                {
                    SlaveTC slave = (SlaveTC)checkBox.Tag;

                    // Slaves already in the list, by serial number, are skipped, so selecting one
                    // twice adds it only once.
                    if (list.Find(delegate(SlaveTC s) { return (s.SerialNumber == slave.SerialNumber); }) == null)
                    {
                        list.Add((SlaveTC)checkBox.Tag);
                    }
                }
            }

            context.Executor.QueueEvent(GUIEvents.Acknowledge);

            this.isAdding = false;
        }

        private void fluidButtonBack_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.Cancel);
        }

        private void tryAgainButton_Click(object sender, EventArgs e)
        {
            // Clear; the old boxes are disposed with their window handles.
            foreach (FluidRadioButton checkBox in checkBoxes)
                checkBox.Dispose();
            checkBoxes.Clear();
            this.panel1.Controls.Clear();

            // Locks the collection object itself, so the clear cannot interleave with other code
            // that locks the same object.
            lock (context.CurrentDiscoveredSlaves)
            {
                context.CurrentDiscoveredSlaves.Clear();
            }

            // The collection is now empty, so this call only leaves the grid blank until discovery
            // replies arrive.
            this.UpdateList();

            // Replies refill the grid through the CollectionChanged handler, not through this
            // method.
            context.SendDiscoveryRequest();
        }
    }
}
