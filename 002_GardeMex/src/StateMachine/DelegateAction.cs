namespace StateMachine
{
    /// <summary>
    /// Runs its handler on the executor's thread at once, so what it sets is seen by the guards
    /// and actions that follow in the same step.
    /// </summary>
    public class DelegateAction : StateMachineAction
    {
        private string name;
        private DelegateActionHandler handler;

        public DelegateAction(string name, DelegateActionHandler handler)
        {
            this.name = name;
            this.handler = handler;
        }

        internal override void Execute(AsynchronousExecutor executor, TriggerEvent triggerEvent)
        {
            handler(executor.Environment, triggerEvent);
        }
    }
}
