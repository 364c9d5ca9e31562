/*
 * Lets the user set this instrument as independent, group worker or group master and edit the
 * master's worker list, keeping unsaved state in string-keyed context entries. InternalUpdate
 * reads "GroupMode", creates any missing master and worker drafts, and shows the worker list only
 * in master mode. Save copies the chosen draft into context.GroupMembership, persists it and
 * clears the drafts; Cancel clears only "SlaveList".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace GardeMex
{
    public partial class GroupModeConfigurationScreen : FullScreenControl
    {
        /// <summary>
        /// Each button carries its GroupMode as Value and is linked to the shared group in both
        /// directions, so setting group.Value can select the matching button.
        /// </summary>
        public GroupModeConfigurationScreen()
        {
            InitializeComponent();
            radioButtonMaster.Value = GroupMode.Master;            
            radioButtonSingle.Value = GroupMode.Single;
            radioButtonSlave.Value = GroupMode.Slave;
            group.Buttons.Add(radioButtonMaster);
            group.Buttons.Add(radioButtonSlave);
            group.Buttons.Add(radioButtonSingle);
            radioButtonMaster.Group = group;
            radioButtonSingle.Group = group;
            radioButtonSlave.Group = group;
        }

        public override void UpdateScreen(bool isSwitching)
        {
            base.UpdateScreen(isSwitching);
            // Controls are reloaded from context only when the screen is being switched to, not on
            // every refresh.
            if (isSwitching)
                InternalUpdate();
        }

        private void InternalUpdate()
        {
            GroupMode mode = (GroupMode)context["GroupMode"];
            group.Value = mode;            
            // Drafts are created once and reused on later updates until Save clears them; each new
            // draft starts with an empty name and this instrument's serial number.
            if (context["SlaveMember"] == null)
            {
                SlaveTC draft = new SlaveTC();
                draft.Name = "";
                draft.SerialNumber = context.SoftwareConfiguration.SerialNumber;
                draft.Master = null;
                context["SlaveMember"] = draft;
            }
            if (context["MasterMember"] == null)
            {
                GroupMaster draft = new GroupMaster();
                draft.Name = "";
                draft.SerialNumber = context.SoftwareConfiguration.SerialNumber;
                context["MasterMember"] = draft;
            }

            if (mode == GroupMode.Slave)
            {
                SlaveTC member = (SlaveTC)context["SlaveMember"];
                slaveList.Visible = false;

                editSlavesButton.Visible = slavesLabel.Visible = false;
            }
            else if (mode == GroupMode.Master)
            {
                GroupMaster member = (GroupMaster)context["MasterMember"];
                StringBuilder slavesText = new StringBuilder();
                List<SlaveTC> list;

                // A pending edited list takes precedence over the master draft's own Slaves, so
                // the label shows unsaved edits.
                if (context["SlaveList"] != null)
                    list = (List<SlaveTC>)context["SlaveList"];
                else
                    list = member.Slaves;
                // For workers A with serial 11 and B with serial 22 the text is "A: 11, B: 22"; an
                // empty list leaves the label blank.
                foreach (SlaveTC slave in list)
                {
                    if (slavesText.Length > 0)
                        slavesText.Append(", ");
                    slavesText.Append(slave.Name);
                    slavesText.Append(": ");
                    slavesText.Append(slave.SerialNumber);
                }
                slaveList.Text = slavesText.ToString();

                slaveList.Visible = true;

                editSlavesButton.Visible = slavesLabel.Visible = true;
            }
            else
            {
                slavesLabel.Visible = false;
                slaveList.Visible = false;
                editSlavesButton.Visible = false;
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {            
            // The master draft's Slaves are replaced by the pending list only when one exists;
            // otherwise the draft keeps its current workers.
            if (radioButtonMaster.IsChecked)
            {
                context.GroupMembership = (GroupMaster)context["MasterMember"];

                if (context["SlaveList"] != null)
                {
                    (context.GroupMembership as GroupMaster).Slaves.Clear();
                    (context.GroupMembership as GroupMaster).Slaves.AddRange((List<SlaveTC>)context["SlaveList"]);
                }
            }
            else if (radioButtonSingle.IsChecked)
                context.GroupMembership = null;
            else if (radioButtonSlave.IsChecked)
            {
                context.GroupMembership = (SlaveTC)context["SlaveMember"];
                // The worker's master is taken from "SlaveMemberMaster" when present and is reset
                // to null otherwise.
                if (context["SlaveMemberMaster"] != null)
                    (context.GroupMembership as SlaveTC).Master = (GroupMaster)context["SlaveMemberMaster"];
                else
                    (context.GroupMembership as SlaveTC).Master = null;
            }
            context.QUAROTO.SaveGroupMembershipConfiguration();
            context["SlaveList"] = null;
            context["MasterMember"] = null;
            context["SlaveMember"] = null;
            context.GUI.AppendEvent(GUIEvents.SaveGroupMode);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            // Only the pending worker list is discarded; the master and worker drafts stay in
            // context.
            context["SlaveList"] = null;
            context.GUI.AppendEvent(GUIEvents.Cancel);
        }


        /// <summary>
        /// All three radio buttons share this handler. It stores the checked button's mode and
        /// redraws, so the worker list shows or hides at once.
        /// </summary>
        private void radioButtonSlave_Click(object sender, EventArgs e)
        {
            if (radioButtonMaster.IsChecked)
                context["GroupMode"] = GroupMode.Master;
            else if (radioButtonSingle.IsChecked)
                context["GroupMode"] = GroupMode.Single;
            else if (radioButtonSlave.IsChecked)
                context["GroupMode"] = GroupMode.Slave;
            InternalUpdate();
        }

        private void editSlavesButton_Click(object sender, EventArgs e)
        {
            // The workers are copied into a new list only once, so the next screen edits the copy
            // and not the master draft; an existing pending list is reused.
            if (context["SlaveList"] == null)
            {
                List<SlaveTC> slaves = new List<SlaveTC>();
                slaves.AddRange((context["MasterMember"] as GroupMaster).Slaves);
                context["SlaveList"] = slaves;
            }                
            context.GUI.AppendEvent(GUIEvents.EditGroupSlave);
        }


    }
}
