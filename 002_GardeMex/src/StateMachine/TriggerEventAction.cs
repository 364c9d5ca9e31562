namespace StateMachine
{
    /// <summary>
    /// Queues an event on the executor: by name to every machine, or to one machine only. The
    /// event is handled after the current one, never inside it.
    /// </summary>
    public class TriggerEventAction : StateMachineAction
    {
        private string description;
        private StateMachine target;
        private TriggerEvent triggerEvent;
        private bool toOneMachine;

        public TriggerEventAction(string eventName)
        {
            this.triggerEvent = new TriggerEvent(eventName);
        }

        public TriggerEventAction(StateMachine target, TriggerEvent triggerEvent)
            : this(null, target, triggerEvent)
        {
        }

        public TriggerEventAction(string description, StateMachine target, TriggerEvent triggerEvent)
        {
            this.description = description;
            this.target = target;
            this.triggerEvent = triggerEvent;
            this.toOneMachine = true;
        }

        internal override void Execute(AsynchronousExecutor executor, TriggerEvent current)
        {
            if (toOneMachine)
            {
                executor.QueueEvent(target, triggerEvent);
            }
            else
            {
                executor.QueueEvent(triggerEvent.Name);
            }
        }
    }
}
