namespace StateMachine
{
    /// <summary>
    /// The work of a DelegateAction: it gets the executor's default environment and the event
    /// being handled (null on start and on a time-out).
    /// </summary>
    public delegate void DelegateActionHandler(StateMachineEnvironment environment, TriggerEvent triggerEvent);
}
