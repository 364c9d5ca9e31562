using System.Collections.Generic;

namespace StateMachine
{
    /// <summary>
    /// A state: the actions it runs when it is entered and left, and the event actions it runs on
    /// an event without being left. It belongs to the machine whose States hold it.
    /// </summary>
    public class State
    {
        /// <summary>
        /// The pseudo-state a top-level machine starts from: AsynchronousExecutor.Start takes the
        /// machine's transition out of it.
        /// </summary>
        public static readonly State DefaultState = new State("DEFAULT");

        private string name;
        private List<StateMachineAction> entryActions = new List<StateMachineAction>();
        private List<StateMachineAction> exitActions = new List<StateMachineAction>();
        private List<KeyValuePair<string, StateMachineAction>> eventActions = new List<KeyValuePair<string, StateMachineAction>>();
        private StateMachine parent;

        public State()
        {
        }

        public State(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<StateMachineAction> EntryActions
        {
            get { return entryActions; }
        }

        public List<StateMachineAction> ExitActions
        {
            get { return exitActions; }
        }

        /// <summary>
        /// Runs the action when the event arrives while this state is active, without leaving it.
        /// </summary>
        public void AddEventAction(string eventName, StateMachineAction action)
        {
            eventActions.Add(new KeyValuePair<string, StateMachineAction>(eventName, action));
        }

        public void AddEntryCommandAction(StateMachineEnvironment environment, string name, DelegateCommandHandler handler)
        {
            entryActions.Add(new CommandAction(environment, new DelegateCommand(name, handler)));
        }

        public void AddExitCommandAction(StateMachineEnvironment environment, string name, DelegateCommandHandler handler)
        {
            exitActions.Add(new CommandAction(environment, new DelegateCommand(name, handler)));
        }

        /// <summary>
        /// The machine that holds this state; set when the executor starts.
        /// </summary>
        internal StateMachine Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Runs the event actions registered for the event; false when there is none.
        /// </summary>
        internal bool RunEventActions(AsynchronousExecutor executor, TriggerEvent triggerEvent)
        {
            bool found = false;
            foreach (KeyValuePair<string, StateMachineAction> eventAction in eventActions)
            {
                if (eventAction.Key == triggerEvent.Name)
                {
                    eventAction.Value.Execute(executor, triggerEvent);
                    found = true;
                }
            }
            return found;
        }
    }
}
