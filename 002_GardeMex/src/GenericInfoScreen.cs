/*
 * Shows the context's InfoMessage text and queues GUIEvents.Acknowledge when OK is pressed.
 */
using System;
using System.Windows.Forms;
using MobileUI;
using StateMachine;

namespace GardeMex
{
    public partial class GenericInfoScreen : HalfScreenControl
    {
        public GenericInfoScreen()
        {
            InitializeComponent();
        }

        public override void UpdateScreen(bool isSwitching)
        {
            base.UpdateScreen(isSwitching);
            // The message is read only on switching to this screen, so later updates while it
            // stays shown keep the first text.
            if (isSwitching)
            {
                labelMessage.Text = (string)context["InfoMessage"]; 
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.Acknowledge);
        }

    }
}
