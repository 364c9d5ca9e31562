using System.Collections.Generic;

namespace StateMachine
{
    /// <summary>
    /// A move from a source state to a target state on an event, or without one (taken as soon
    /// as its guard holds). Among the transitions of one source that match, the first whose
    /// Condition holds is taken; one without a Condition only when no guarded one holds.
    /// </summary>
    public class Transition
    {
        private State source;
        private State target;
        private string eventName;
        private DelegateCondition condition;
        private List<StateMachineAction> transitionActions = new List<StateMachineAction>();

        public Transition(State source, State target)
            : this(source, target, (string)null)
        {
        }

        public Transition(State source, State target, TriggerEvent triggerEvent)
            : this(source, target, triggerEvent.Name)
        {
        }

        public Transition(State source, State target, string eventName)
        {
            this.source = source;
            this.target = target;
            this.eventName = eventName;
        }

        public DelegateCondition Condition
        {
            get { return condition; }
            set { condition = value; }
        }

        /// <summary>
        /// Run after the exit actions of the states left and before the entry actions of the
        /// states entered.
        /// </summary>
        public List<StateMachineAction> TransitionActions
        {
            get { return transitionActions; }
        }

        /// <summary>
        /// Adds a transition action that runs the handler on the executor's thread.
        /// </summary>
        public void AddDelegateAction(DelegateCommandHandler handler)
        {
            transitionActions.Add(new DelegateAction(null,
                delegate(StateMachineEnvironment environment, TriggerEvent triggerEvent)
                {
                    handler();
                }));
        }

        internal State Source
        {
            get { return source; }
        }

        internal State Target
        {
            get { return target; }
        }

        internal string EventName
        {
            get { return eventName; }
        }
    }
}
