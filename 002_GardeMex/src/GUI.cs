/*
 * Forwards screen switches, confirm dialogs, action-button enabling, screen refreshes and overlay
 * toggles to the root form held by the shared AppContext, as a subclass of AsynchronousEnvironment
 * from StateMachine. Each method reads context.RootForm at call time instead of caching it, so
 * calls go to whatever form the context holds at that moment. The overloads that take a
 * ScreenStates store it on the context before switching.
 */
using System;
using StateMachine;

namespace GardeMex
{
    public class GUI : AsynchronousEnvironment
    {
        /// <summary>
        /// The constructor does not check this, so a null context fails only when a method first
        /// dereferences it.
        /// </summary>
        private AppContext context;

        public GUI(AppContext context)
        {
            this.context = context;
        }

        public void SwitchScreen(Screens newScreen)
        {
            context.RootForm.SwitchScreen(newScreen);
        }

        public void SwitchMasterScreen(Screens newScreen)
        {
            context.RootForm.SwitchMasterScreen(newScreen);
        }

        public void SwitchMasterScreen(Screens newScreen, ScreenStates state)
        {
            // Written before the switch so that the form can read the new state from the context
            // while it switches.
            context.MasterScreenState = state;
            context.RootForm.SwitchMasterScreen(newScreen);
        }

        public void SwitchScreen(Screens newScreen, ScreenStates state)
        {
            context.ScreenState = state;
            context.RootForm.SwitchScreen(newScreen);
        }

        public void ShowConfirmScreen(string message, string details)
        {
            context.RootForm.ShowConfirmScreen(message, details); 
        }

        public void ShowConfirmScreen(string message, string details, string cancelButtonLabel, string okButtonLabel, string cancelTriggerEvent, string okTriggerEvent)
        {
            context.RootForm.ShowConfirmScreen(message, details, cancelButtonLabel, okButtonLabel, cancelTriggerEvent, okTriggerEvent); 
        }

        public void EnableActionButtons()
        {
            context.RootForm.EnableActionButtons();
        }

        public void UpdateScreen()
        {
            context.RootForm.UpdateScreen();
        }

        public void ShowSlaveOverlay()
        {
            context.RootForm.ShowSlaveOverlay();
        }

        public void HideSlaveOverlay()
        {
            context.RootForm.HideSlaveOverlay();
        }

        public void ShowMasterOverlay()
        {
            context.RootForm.ShowMasterOverlay();
        }

        public void HideMasterOverlay()
        {
            context.RootForm.HideMasterOverlay();
        }
    }
}
