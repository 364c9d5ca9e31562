using System.Collections.Generic;

namespace StateMachine
{
    /// <summary>
    /// The active innermost state of each top-level machine, safe to read and write from any
    /// thread. A machine that has not started reads as null.
    /// </summary>
    public class ActiveStateTable
    {
        private Dictionary<StateMachine, State> states = new Dictionary<StateMachine, State>();

        public State this[StateMachine machine]
        {
            get
            {
                lock (states)
                {
                    State state;
                    states.TryGetValue(machine, out state);
                    return state;
                }
            }
            set
            {
                lock (states)
                {
                    states[machine] = value;
                }
            }
        }
    }
}
