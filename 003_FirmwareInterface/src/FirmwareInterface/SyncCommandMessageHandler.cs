/*
 * Pairs each outgoing command with its replies across two threads. The caller of Execute registers
 * a PendingCommand under a fresh id in the shared pending table and sleeps on that record with
 * Monitor.Wait. The background receive thread looks up reply ids in the table, fills in the record
 * and pulses it. The table and each record have their own locks, and neither code path holds both
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace FirmwareInterface
{
    /// <summary>
    /// Runs commands synchronously: Execute gives the command the next operation id, queues it on
    /// its interface and waits for the Ack (AckTimeout) and then the Done (CommandTimeout) with
    /// that id. A Nack, an Error or a timeout throws MicrocontrollerDeviceException. A thread reads
    /// the receive queues of all interfaces (the list is read live, so interfaces added later are
    /// served too); every message that answers no pending command goes to MessageReceived, and a
    /// reply whose id no command waits for also raises CommunicationError.
    /// </summary>
    public class SyncCommandMessageHandler : IDisposable
    {
        /// <summary>
        /// Record shared by Execute and Dispatch. It is only read or written under a lock on
        /// itself, and it is also the monitor that Execute waits on.
        /// </summary>
        private class PendingCommand
        {
            public CommandMessageStates State = CommandMessageStates.Running;
            /// <summary>
            /// Any non-Normal reply with the command's id sets this. A Done or Error that arrives
            /// without an Ack still ends the acknowledge wait.
            /// </summary>
            public bool Acknowledged;
            public Message Reply;
        }

        private List<MessageInterface> messageInterfaces;
        /// <summary>
        /// An entry lives only from registration in Execute to its finally block. A reply that
        /// arrives later finds nothing and is treated as unmatched.
        /// </summary>
        private Dictionary<int, PendingCommand> pending = new Dictionary<int, PendingCommand>();
        /// <summary>
        /// Incremented under the pending lock, so concurrent Execute calls get distinct ids. The
        /// first id issued is 1.
        /// </summary>
        private int lastOperationId;
        private Thread receiveThread;
        private ManualResetEvent abortEvent = new ManualResetEvent(false);
        private volatile bool doAbort;

        // Milliseconds; the same defaults as HardwareConfiguration.AckTimeout and CommandTimeout.
        private int ackTimeout = 5000;
        private int commandTimeout = 5000;

        public event EventHandler CommunicationError;
        public event MessageReceivedEventHandler MessageReceived;

        public SyncCommandMessageHandler(List<MessageInterface> messageInterfaces)
        {
            this.messageInterfaces = messageInterfaces;
            receiveThread = new Thread(new ThreadStart(ReceiveThread));
            receiveThread.IsBackground = true;
            receiveThread.Start();
        }

        public int AckTimeout
        {
            get { return ackTimeout; }
            set { ackTimeout = value; }
        }

        public int CommandTimeout
        {
            get { return commandTimeout; }
            set { commandTimeout = value; }
        }

        public CommandMessageResult Execute(CommandMessage command)
        {
            PendingCommand state = new PendingCommand();
            lock (pending)
            {
                // The id is assigned and registered under one lock before the command is queued,
                // so even an immediate reply finds its entry.
                command.OperationId = ++lastOperationId;
                pending.Add(command.OperationId, state);
            }
            try
            {
                command.MessageInterface.Queue(command);
                // Holding the record's lock keeps Dispatch from changing it between checks.
                // Monitor.Wait inside WaitWhile releases the lock while sleeping.
                lock (state)
                {
                    // Each wait starts its own window, so a command can take up to AckTimeout +
                    // CommandTimeout in total. With the defaults that is 10000 ms.
                    if (!WaitWhile(state, false, ackTimeout))
                    {
                        throw new MicrocontrollerDeviceException(Describe("No acknowledge for", command));
                    }
                    if (!WaitWhile(state, true, commandTimeout))
                    {
                        throw new MicrocontrollerDeviceException(Describe("No answer to", command));
                    }
                    // Dispatch maps Nack and Error replies to the Error state. Their parameters
                    // are appended to the exception text.
                    if (state.State == CommandMessageStates.Done)
                    {
                        return new CommandMessageResult(state.Reply.Parameters);
                    }
                    throw new MicrocontrollerDeviceException(Describe(state.Reply.Type == MessageTypes.Nack ? "Rejected" : "Failed", command) + ":" + ParameterText(state.Reply));
                }
            }
            finally
            {
                lock (pending)
                {
                    pending.Remove(command.OperationId);
                }
            }
        }

        /// <summary>
        /// Waits (holding the lock on state) until the command is acknowledged, or, with
        /// untilFinished, until it is no longer running; false on timeout.
        /// </summary>
        private static bool WaitWhile(PendingCommand state, bool untilFinished, int timeout)
        {
            // The absolute deadline keeps wake-ups that don't end the wait from restarting the
            // timeout. For example, with 5000 ms and a duplicate Ack pulse at 1200 ms, the next
            // Monitor.Wait gets about 3800 ms.
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (untilFinished ? state.State == CommandMessageStates.Running : !state.Acknowledged)
            {
                int left = (int)(end - DateTime.Now).TotalMilliseconds;
                if (left <= 0)
                {
                    return false;
                }
                Monitor.Wait(state, left);
            }
            return true;
        }

        private static string Describe(string what, CommandMessage command)
        {
            return String.Format("{0} command {1}{2}", what, command.Name, ParameterText(command));
        }

        private static string ParameterText(Message message)
        {
            StringBuilder text = new StringBuilder();
            foreach (Parameter parameter in message.Parameters)
            {
                text.Append(' ').Append(parameter);
            }
            return text.ToString();
        }

        private void ReceiveThread()
        {
            while (!doAbort)
            {
                // The interface list is snapshotted on each pass. Handle 0 is the abort event, so
                // Dispose wakes the wait at once.
                MessageInterface[] interfaces = messageInterfaces.ToArray();
                WaitHandle[] waitHandles = new WaitHandle[interfaces.Length + 1];
                waitHandles[0] = abortEvent;
                for (int i = 0; i < interfaces.Length; i++)
                {
                    waitHandles[i + 1] = interfaces[i].ReceiveEvent;
                }
                // The timeout lets interfaces added in the meantime join the wait.
                WaitHandle.WaitAny(waitHandles, 100, false);
                // Every interface is drained after each wake-up, whichever handle fired or after a
                // timeout.
                foreach (MessageInterface messageInterface in interfaces)
                {
                    Message message;
                    while (!doAbort && (message = messageInterface.TryReceiveDequeue()) != null)
                    {
                        Dispatch(message);
                    }
                }
            }
        }

        /// <summary>
        /// Normal messages skip the pending table. An unmatched reply raises CommunicationError and
        /// then also reaches MessageReceived. Both events run on the receive thread.
        /// </summary>
        private void Dispatch(Message message)
        {
            if (message.Type != MessageTypes.Normal)
            {
                PendingCommand state;
                lock (pending)
                {
                    pending.TryGetValue(message.OperationId, out state);
                }
                if (state != null)
                {
                    lock (state)
                    {
                        state.Acknowledged = true;
                        if (message.Type != MessageTypes.Ack)
                        {
                            state.Reply = message;
                            state.State = message.Type == MessageTypes.Done ? CommandMessageStates.Done : CommandMessageStates.Error;
                        }
                        Monitor.PulseAll(state);
                    }
                    return;
                }
                if (CommunicationError != null)
                {
                    CommunicationError(this, EventArgs.Empty);
                }
            }
            if (MessageReceived != null)
            {
                MessageReceived(this, new MessageEventArgs(message));
            }
        }

        public void Dispose()
        {
            doAbort = true;
            abortEvent.Set();
            // When Dispose is called from a handler on the receive thread, joining that thread
            // would wait forever, so in that case Dispose only signals the loop to end.
            if (Thread.CurrentThread != receiveThread)
            {
                receiveThread.Join();
            }
        }
    }
}
