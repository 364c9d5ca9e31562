using System;
using System.Drawing;
using System.Windows.Forms;

namespace GardeMex
{
    public partial class LoadUnloadScreen : ScreenControl
    {		
        private ScreenStates lastScreenState; //last screen state (idle, running....)
        private User lastUser; //the last logged on user; local jettisoning and local venting is for root only

        private bool?
            lastIsPlateIn; //true if the plate was in (filter - do not update screen buttons if the plate state did not change)     
       
        private string firstButtonEvent; //event triggered by the first button
        private string secondButtonEvent; //event triggered by the second button

        private AnimateControl animation;
        public LoadUnloadScreen()
        {
            InitializeComponent();
            this.animation = new AnimateControl(214, GardeMex.Properties.Resources.instruction);
            this.panel1.Controls.Add(this.animation);
            this.animation.Location = new Point(0, 0);
        }

        public override void ShowScreen()
        {
            base.ShowScreen();

            // None forces the next UpdateScreen to rebuild the buttons, unless the context state
            // is itself None.
            lastScreenState = ScreenStates.None;

            // Start the instruction animation
            this.animation.Init();
            this.animation.Update();
            // 214 matches the value passed to the AnimateControl constructor.
            this.animation.StartAnimation(214, 300, -1);
        }

        public override void HideScreen()
        {
            // The animation is stopped before the base hide, so it does not keep running while the
            // screen is hidden.
            this.animation.StopAnimation();

            base.HideScreen();
        }
        /// <summary>
        /// Called in order to update the screen (holds the screen "logic"
        /// </summary>
        public override void UpdateScreen()
        {
            //-----------------------
            //get status information
            bool isPlateIn = context.IsPlateIn; //true if the plate holder is in

            //-------------------
            //set screen buttons
            if (lastScreenState != context.ScreenState //came from another screen (otherwise state is always idle)
                || !lastIsPlateIn.HasValue //first time
                || lastIsPlateIn.Value != isPlateIn //state changed
                || lastUser != context.CurrentUser //different user
                || (lastUser != null && context.CurrentUser != null && lastUser.Type != context.CurrentUser.Type)) //user type changed
            {
                // Buttons and labels are rebuilt only when the state, plate, user or user type
                // changed, not on every update.
                SuspendLayout();
                this.firstButton.Visible = true;
                this.secondButton.Visible = true;
                this.secondButton.Text = "CONTINUE";
                firstButton.Text = "BACK";
                // Every handled state uses Cancel for the first button; the default case clears it
                // again.
                firstButtonEvent = GUIEvents.Cancel;

                this.labelInfo.Visible = true;

                switch (context.ScreenState)
                {
                    case ScreenStates.Unloaded:
                        this.labelInfo.IsError = false;
                        labelInfo.Text = "Please place in chip to continue.";
                        firstButton.Enabled = true;
                        secondButton.Enabled = true;
                        secondButtonEvent = TCEvents.Load;
                        break;

                    // Continue after an error retries the same operation: Load here, Unload below.
                    case ScreenStates.LoadError:
                        this.labelInfo.IsError = true;
                        this.labelInfo.Text = "Error while loading the chip!";
                        secondButton.Enabled = true;
                        firstButton.Enabled = true;
                        secondButtonEvent = TCEvents.Load;
                        break;

                    case ScreenStates.UnloadError:
                        this.labelInfo.IsError = true;
                        this.labelInfo.Text = "Error while releasing the chip!";
                        secondButton.Enabled = true;
                        firstButton.Enabled = true;
                        secondButtonEvent = TCEvents.Unload;
                        break;

                    default:
                        // In other states the buttons stay visible, but clicks queue nothing.
                        firstButtonEvent = secondButtonEvent = null;
                        break;
                }
                this.ResumeLayout();

                this.animation.Init();
                this.animation.Update();
            }

            // These are recorded after the comparison so the next call sees only new changes.
            lastUser = context.CurrentUser;
            lastScreenState = context.ScreenState;
            lastIsPlateIn = isPlateIn;
        }

        /// <summary>
        /// Both buttons are enabled even when no event is set; the click handlers still check the
        /// event.
        /// </summary>
        public override void EnableActionButtons()
        {
            firstButton.Enabled = true;
            secondButton.Enabled = true;
        }

        /// <summary>
        /// Clicks are ignored while the context is busy, so an event is not queued twice.
        /// </summary>
        private void firstButton_Click(object sender, EventArgs e)
        {
            //trigger executor event
            if (firstButtonEvent != null && !this.context.IsBusy)
                context.Executor.QueueEvent(firstButtonEvent);
        }

        private void secondButton_Click(object sender, EventArgs e)
        {
            //trigger executor event
            if (secondButtonEvent != null && !this.context.IsBusy)
                context.Executor.QueueEvent(secondButtonEvent);
        }
    }
}
