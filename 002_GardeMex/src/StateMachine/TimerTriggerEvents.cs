namespace StateMachine
{
    /// <summary>
    /// The events a TimerStateMachine answers, sent to one timer with a TriggerEventAction.
    /// </summary>
    public static class TimerTriggerEvents
    {
        /// <summary>
        /// Arms the timer for its DueTime, again from zero when it is armed already.
        /// </summary>
        public static readonly TriggerEvent Start = new TriggerEvent("TIMER_START");

        /// <summary>
        /// Disarms the timer; its time-out actions do not run.
        /// </summary>
        public static readonly TriggerEvent Stop = new TriggerEvent("TIMER_STOP");
    }
}
