using System;
using System.Windows.Forms;
using MobileUI;
using StateMachine;

namespace GardeMex
{
    public partial class GenericConfirmScreen : HalfScreenControl
    {
        /// <summary>
        /// Events queued by the cancel and OK buttons; only the ShowScreen overload with arguments
        /// sets them.
        /// </summary>
        string okTriggerEvent;
        string cancelTriggerEvent;

        public GenericConfirmScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Leaves labels, button texts and trigger events as the last call with arguments set them.
        /// </summary>
        public override void ShowScreen()
        {
            base.ShowScreen();
        }

       /// <summary>
       /// The message and details are displayed on the screen. The event trigger will trigger the correspondig
       /// OK or CANCEL event when pressed.
       /// </summary>
       public void ShowScreen(string message, string details, string cancelButtonLabel, string okButtonLabel,
           string cancelTriggerEvent, string okTriggerEvent)
        {
            // Update the message
            labelMessage.Text = message;
            // Update the details
            labelInformation.Text = details;
            // Check if button label for cancel is specified
            if(cancelButtonLabel != null)
                cancelButton.Text = cancelButtonLabel;
            else
                cancelButton.Text = "CANCEL";
            // Check if button label for ok is specified
            if(okButtonLabel != null)
                runButton.Text = okButtonLabel;
            else
                runButton.Text = "OK";
            // Register the events to trigger
            if(cancelTriggerEvent != null)
                this.cancelTriggerEvent = cancelTriggerEvent;
            else
                this.cancelTriggerEvent = GUIEvents.Cancel;
            // Only null selects a default; an empty string is kept as given, for labels and events
            // alike.
            if(okTriggerEvent != null)
                this.okTriggerEvent = okTriggerEvent;
            else
                this.okTriggerEvent = GUIEvents.Acknowledge;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(cancelTriggerEvent);
        }

        private void runButton_Click(object sender, EventArgs e)
        {
            context.Executor.QueueEvent(okTriggerEvent);
        }
    }
}
