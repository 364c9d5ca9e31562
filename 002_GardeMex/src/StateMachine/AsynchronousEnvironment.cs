using System;
using System.Collections.Generic;
using System.Threading;

namespace StateMachine
{
    /// <summary>
    /// An environment with its own worker thread, started by Start, that runs the commands
    /// handed to it one after the other in the order they came. Commands handed over before
    /// Start wait for it.
    /// </summary>
    public class AsynchronousEnvironment : StateMachineEnvironment
    {
        private Queue<DelegateCommand> commands = new Queue<DelegateCommand>();
        private Thread thread;

        public void Start(string threadName)
        {
            thread = new Thread(Run);
            thread.Name = threadName;
            thread.IsBackground = true;
            thread.Start();
        }

        public override void AppendCommand(DelegateCommand command, TriggerEvent triggerEvent)
        {
            lock (commands)
            {
                commands.Enqueue(command);
                Monitor.Pulse(commands);
            }
        }

        private void Run()
        {
            while (true)
            {
                DelegateCommand command;
                lock (commands)
                {
                    while (commands.Count == 0)
                    {
                        Monitor.Wait(commands);
                    }
                    command = commands.Dequeue();
                }

                try
                {
                    command.Execute();
                }
                catch (Exception ex)
                {
                    OnUnhandledEnvironmentException(ex);
                }
            }
        }
    }
}
