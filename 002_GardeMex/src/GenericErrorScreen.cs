/*
 * Displays the context's last error title and text and, on OK, queues GUIEvents.Acknowledge to the
 * executor.
 */
using System;
using System.Windows.Forms;
using MobileUI;
using StateMachine;

namespace GardeMex
{
    public partial class GenericErrorScreen : HalfScreenControl
    {
        public GenericErrorScreen()
        {
            InitializeComponent();
        }

        public override void ShowScreen()
        {
            base.ShowScreen();
            
            // A null or empty title gets a default heading, while the description is copied as is,
            // even when null.
            if (!string.IsNullOrEmpty(context.LastErrorTitle))
                labelErrorTitle.Text = context.LastErrorTitle;
            else
                labelErrorTitle.Text = "An error occured";
            labelErrorDescription.Text = context.LastError; 
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(GUIEvents.Acknowledge);            
        }
    }
}
