using System;
using System.Collections.Generic;

namespace StateMachine
{
    /// <summary>
    /// Where commands run. Its code raises events with AppendEvent; they go to the queue of the
    /// executor it was given to (AsynchronousExecutor.Environment or AddEnvironment).
    /// </summary>
    public abstract class StateMachineEnvironment
    {
        private Dictionary<string, TriggerEvent> events = new Dictionary<string, TriggerEvent>();
        private AsynchronousExecutor executor;

        /// <summary>
        /// Raised when a command run by this environment throws.
        /// </summary>
        public event EventHandler<UnhandledEnvironmentExceptionArgs> UnhandledEnvironmentException;

        /// <summary>
        /// The events registered with AddEvent, by name.
        /// </summary>
        public Dictionary<string, TriggerEvent> Events
        {
            get { return events; }
        }

        public void AddEvent(TriggerEvent triggerEvent)
        {
            events[triggerEvent.Name] = triggerEvent;
        }

        public void AppendEvent(string eventName)
        {
            executor.QueueEvent(eventName);
        }

        public void AppendEvent(TriggerEvent triggerEvent)
        {
            executor.QueueEvent(triggerEvent.Name);
        }

        /// <summary>
        /// Runs the command in this environment.
        /// </summary>
        public abstract void AppendCommand(DelegateCommand command, TriggerEvent triggerEvent);

        internal AsynchronousExecutor Executor
        {
            get { return executor; }
            set { executor = value; }
        }

        internal void OnUnhandledEnvironmentException(Exception ex)
        {
            EventHandler<UnhandledEnvironmentExceptionArgs> handler = UnhandledEnvironmentException;
            if (handler != null)
            {
                handler(this, new UnhandledEnvironmentExceptionArgs(ex));
            }
        }
    }
}
