namespace StateMachine
{
    /// <summary>
    /// A named event. Transitions and event actions match events by name, so an event built
    /// here and its name string stand for the same event.
    /// </summary>
    public class TriggerEvent
    {
        private string name;

        public TriggerEvent()
        {
        }

        public TriggerEvent(string name)
        {
            this.name = name;
        }

        internal string Name
        {
            get { return name; }
        }
    }
}
