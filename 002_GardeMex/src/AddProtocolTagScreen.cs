/*
 * Lets the user pick protocol categories, or protocol tags when context["EditSubTags"] is true, to
 * add to the list the context holds for the protocol being edited. ShowScreen gathers the matching
 * names used by any protocol but not yet in that list and lays them out as check boxes. Saving
 * appends the checked names to that same list object and queues Acknowledge. The create button
 * queues CreateProtocolTag unless the system limit is reached, and cancel queues Cancel. Limit
 * errors appear in the heading label, which ShowScreen resets.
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
    public partial class AddProtocolTagScreen : FullScreenControl
    {
        /// <summary>
        /// The list object fetched from the context, so adding to it changes what the context
        /// holds.
        /// </summary>
        private List<string> existingTags;
        /// <summary>
        /// Names offered as check boxes: those used by any protocol and absent from existingTags,
        /// one entry per name ignoring case.
        /// </summary>
        private List<string> allTags;
        private string tagName;
        private string singularTagName;

        public AddProtocolTagScreen()
        {
            this.InitializeComponent();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();

            bool subTags = (bool)context["EditSubTags"];
            existingTags = (List<string>)context[subTags ? "EditProtocolSubTags" : "EditProtocolTags"];
            tagName = subTags ? "tags" : "categories";
            singularTagName = subTags ? "tag" : "category";

            fluidLabel1.Text = string.Format("Select {0} from existing ones, or create and add a new {1}:", tagName, singularTagName);
            fluidLabel1.IsError = false;

            allTags = new List<string>();
            foreach (Protocol p in context.ProtocolManager.Protocols)
            {
                List<string> ts = subTags ? p.SubTags : p.Tags;
                foreach (string s in ts)
                {
                    // Matching ignores case, so "Soil" and "soil" give one box, spelled as first
                    // met.
                    if (allTags.Find(delegate(string t) { return string.Compare(t, s, true) == 0; }) == null &&
                        existingTags.Find(delegate(string t) { return string.Compare(t, s, true) == 0; }) == null)
                    {
                        allTags.Add(s);
                    }
                }
            }

            // Boxes from an earlier showing are dropped so the grid reflects the current lists
            // only.
            this.panelTags.Controls.Clear();

            int x = 0;
            int y = 0;
            int w = panelTags.Width / 2;
            // Half width (303 px) gives two columns of ten rows, room for 20 boxes; more than 20
            // narrows the boxes to a third (202 px) for three columns.
            if (allTags.Count > 20) w = panelTags.Width / 3;
            foreach (string tag in allTags)
            {
                FluidCheckBox cb = new FluidCheckBox();
                cb.Location = new Point(x, y);
                cb.Size = new Size(w, 30);
                cb.Text = tag;
                cb.Data = tag;
                cb.IsChecked = false;
                cb.Font = this.Font;
                cb.BackColor = Color.White;
                panelTags.Controls.Add(cb);

                y += 30;
                // Rows are 30 px, so a column wraps after 10 rows: an 11th row from y = 300 would
                // end at 330, past the panel height of 322.
                if (y + 30 > panelTags.Height)
                {
                    x += w;
                    y = 0;
                }
            }
            if (subTags)
            {
                this.createTagButton.Text = "Create new tag";
                this.saveButton.Text = "Add selected tags";
            }
            else
            {
                this.createTagButton.Text = "Create new category";
                this.saveButton.Text = "Add selected categories";
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.Cancel);
        }

        private void createTagButton_Click(object sender, EventArgs e)
        {
            // The tags offered here and the protocol's own make up the system's; a 31st is refused.
            if(allTags.Count + existingTags.Count >= 30)
            {
                fluidLabel1.Text = "You can only have up to 30 " + tagName + " at once on the system";
                fluidLabel1.IsError = true;
                return;
            }

            context.Executor.QueueEvent (GUIEvents.CreateProtocolTag);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            int checkedCount = 0;
            // The panel holds only FluidCheckBox controls, since ShowScreen clears it and adds
            // nothing else, so the cast in this loop holds.
            foreach (FluidCheckBox cb in panelTags.Controls)
            {
                if (cb.IsChecked)
                {
                    checkedCount++;
                }
            }
            // The limit counts names the protocol already has: with 3 existing, checking 3 makes 6
            // and is refused, and nothing is added.
            if (checkedCount + existingTags.Count > 5)
            {
                fluidLabel1.Text = "You can only add up to 5 " + tagName + " at once";
                fluidLabel1.IsError = true;
                return;
            }

            foreach (FluidCheckBox cb in panelTags.Controls)
            {
                if (cb.IsChecked)
                {
                    // Text and Data both hold the same name, so Text serves as the value.
                    existingTags.Add(cb.Text);
                }
            }

            context.Executor.QueueEvent(GUIEvents.Acknowledge);
        }
                
    }
}
