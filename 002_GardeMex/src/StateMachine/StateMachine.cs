using System.Collections.Generic;

namespace StateMachine
{
    /// <summary>
    /// A composite state, or a top-level machine when it is put in an executor's StateMachines.
    /// Its transitions may join any states of the same top-level tree: they are found by their
    /// source, wherever they are registered.
    /// </summary>
    public class StateMachine : State
    {
        private List<State> states = new List<State>();
        private List<Transition> transitions = new List<Transition>();
        private State currentState;

        public List<State> States
        {
            get { return states; }
        }

        public List<Transition> Transitions
        {
            get { return transitions; }
        }

        /// <summary>
        /// The active direct child; null while the machine is not active.
        /// </summary>
        public State CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }
    }
}
