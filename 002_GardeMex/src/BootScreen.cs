/*
 * Boot screen that sits on the root form in front of other controls, with a progress indicator
 * that runs only while the context reports that it is busy.
 */
using System.Collections.Generic;
using ZaltaDex;
using System.Windows.Forms;
using MobileUI;
using StateMachine;

namespace GardeMex
{
    public partial class BootScreen : ScreenControl
    {
        public BootScreen()
        {
            this.InitializeComponent();
        }

        public override void ShowScreen()
        {
            // Unlike FullScreenControl, it takes the front position even while an overlay is
            // showing.
            context.RootForm.Controls.Add(this);

            // Make sure this is the first layer in the screen
            context.RootForm.Controls.SetChildIndex(this, 0);
        }

        public override void HideScreen()
        {
            this.fluidProgress.StopProgress();

            context.RootForm.Controls.Remove(this);
        }

        public override void UpdateScreen()
        {
            // Starts or stops the indicator only when context.IsBusy disagrees with its running
            // state, so repeated calls in the same state do nothing.
            if (context.IsBusy && !this.fluidProgress.IsProgressRunning)
            {
                this.fluidProgress.StartProgress();
            }
            else if (!context.IsBusy && this.fluidProgress.IsProgressRunning)
            {
                this.fluidProgress.StopProgress();
            }
        }
    }
}
