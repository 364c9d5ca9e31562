namespace StateMachine
{
    /// <summary>
    /// What a state runs on entry, on exit or on an event, a transition runs when it is taken,
    /// and a timer runs on time-out. The executor starts every action on its own thread.
    /// </summary>
    public abstract class StateMachineAction
    {
        internal abstract void Execute(AsynchronousExecutor executor, TriggerEvent triggerEvent);
    }
}
