/*
 * Manual mode forces the executor into the unloaded state.
 */
using StateMachine;

namespace GardeMex
{
    public partial class TCExecutor : AsynchronousExecutor
    {
        public void ManualModeForceUnloadedState()
        {
            on.CurrentState = unloaded;
            // Mirror the same state in currentActiveStates for tc.
            currentActiveStates[tc] = unloaded;
        }        
    }
}
