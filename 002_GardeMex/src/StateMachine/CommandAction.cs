namespace StateMachine
{
    /// <summary>
    /// Hands a command to an environment, which runs it on its own thread; the executor does not
    /// wait for it. Without an environment the command goes to the executor's default one.
    /// </summary>
    public class CommandAction : StateMachineAction
    {
        private StateMachineEnvironment environment;
        private DelegateCommand command;

        public CommandAction(DelegateCommand command)
            : this(null, command)
        {
        }

        public CommandAction(StateMachineEnvironment environment, DelegateCommand command)
        {
            this.environment = environment;
            this.command = command;
        }

        internal override void Execute(AsynchronousExecutor executor, TriggerEvent triggerEvent)
        {
            StateMachineEnvironment target = (environment != null) ? environment : executor.Environment;
            target.AppendCommand(command, triggerEvent);
        }
    }
}
