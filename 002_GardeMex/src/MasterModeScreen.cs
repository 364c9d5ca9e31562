/*
 * Half-screen overlay shown while master mode is active. Each time it is shown, it fills the
 * footer labels with the logged-in user's name (or a fallback text) and the network name. Its exit
 * button clears the lock request on every slave before queuing the exit-master-mode event to the
 * GUI.
 */
using System;
using System.Windows.Forms;
using MobileUI;
using StateMachine;

namespace GardeMex
{
    /// <summary>
    /// Maintext screen seen while master mode is active. 
    /// </summary>
    public partial class MasterModeScreen : OverlayHalfScreenControl
    {
        public MasterModeScreen()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }



        public override void ShowScreen()
        {
            base.ShowScreen();
            labelUserName.Text = context.IsLoggedIn ? context.CurrentUser.Name : "No user logged in";
            nameLabel.Text = context.NetworkConfiguration.NetworkName;
            
        }

        private void exitModeButton_Click(object sender, EventArgs e)
        {
            // Lock requests are cleared only when this unit's membership is a group master; with
            // any other membership, or none, the exit event is still queued.
            if (context.GroupMembership != null && context.GroupMembership is GroupMaster)
            {
                GroupMaster master = context.GroupMembership as GroupMaster;
                foreach (SlaveTC slave in master.Slaves)
                {
                    slave.RequestLock = false;
                }
            }
            context.GUI.AppendEvent(GUIEvents.ExitMasterMode);
        }
    }
}
