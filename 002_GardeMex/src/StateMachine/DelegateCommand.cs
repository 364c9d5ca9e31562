namespace StateMachine
{
    /// <summary>
    /// A named piece of work that an environment runs on its own thread.
    /// </summary>
    public class DelegateCommand
    {
        private string name;
        private DelegateCommandHandler handler;

        public DelegateCommand(string name, DelegateCommandHandler handler)
        {
            this.name = name;
            this.handler = handler;
        }

        internal void Execute()
        {
            handler();
        }
    }
}
