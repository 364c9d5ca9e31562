namespace StateMachine
{
    /// <summary>
    /// The guard of a DelegateCondition.
    /// </summary>
    public delegate bool DelegateConditionHandler();
}
