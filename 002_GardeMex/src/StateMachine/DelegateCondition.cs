namespace StateMachine
{
    /// <summary>
    /// The guard of a transition, evaluated on the executor's thread when the transition is
    /// looked at.
    /// </summary>
    public class DelegateCondition
    {
        private DelegateConditionHandler handler;

        public DelegateCondition(DelegateConditionHandler handler)
        {
            this.handler = handler;
        }

        internal bool Evaluate()
        {
            return handler();
        }
    }
}
