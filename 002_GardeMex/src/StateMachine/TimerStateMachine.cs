using System.Collections.Generic;
using System.Threading;

namespace StateMachine
{
    /// <summary>
    /// A one-shot timer put among an executor's StateMachines. TimerTriggerEvents.Start, sent to
    /// it alone, arms it for DueTime ms (again from zero when it is armed already) and Stop
    /// disarms it. On time-out its TimeoutActions run on the executor's thread.
    /// </summary>
    public class TimerStateMachine : StateMachine
    {
        private int dueTime;
        private List<StateMachineAction> timeoutActions = new List<StateMachineAction>();
        private Timer timer;
        // Counts arms and stops, so a time-out already queued when the timer is stopped or
        // armed again is recognised as stale.
        private int generation;

        public int DueTime
        {
            get { return dueTime; }
            set { dueTime = value; }
        }

        public List<StateMachineAction> TimeoutActions
        {
            get { return timeoutActions; }
        }

        /// <summary>
        /// Handles Start and Stop; runs on the executor's thread.
        /// </summary>
        internal void Trigger(AsynchronousExecutor executor, TriggerEvent triggerEvent)
        {
            if (triggerEvent.Name == TimerTriggerEvents.Start.Name)
            {
                Disarm();
                int armed = generation;
                timer = new Timer(delegate
                    {
                        executor.Post(delegate { Expire(executor, armed); });
                    }, null, dueTime, Timeout.Infinite);
            }
            else if (triggerEvent.Name == TimerTriggerEvents.Stop.Name)
            {
                Disarm();
            }
        }

        private void Disarm()
        {
            generation++;
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void Expire(AsynchronousExecutor executor, int armed)
        {
            if (armed != generation)
            {
                return;
            }
            Disarm();
            executor.RunActions(timeoutActions, null);
        }
    }
}
