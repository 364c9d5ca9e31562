using System;
using System.Collections.Generic;
using System.Threading;
using FirmwareInterface;

namespace Tests
{
    /// <summary>
    /// A message interface that answers like the controller board: every message the host queues
    /// goes through its wire text to Answer, and Answer's replies come back through theirs.
    /// </summary>
    public class LoopbackBoard : MessageInterface, IDisposable
    {
        public Func<Message, Message[]> Answer;
        public readonly List<Message> Received = new List<Message>();
        private volatile bool stop;

        public LoopbackBoard(Func<Message, Message[]> answer)
        {
            Answer = answer;
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Ack then Done with the given result.</summary>
        public static Message[] Done(Message command, params Parameter[] result)
        {
            return new Message[] { new Message(MessageTypes.Ack, command.OperationId), new Message(MessageTypes.Done, command.OperationId, command.Name, result) };
        }

        public static Message Wire(Message message)
        {
            int id;
            MessageErrorCodes error;
            return Message.FromString(message.ToString().TrimEnd(Message.EndCharacter), out id, out error);
        }

        public void Send(params Message[] messages)
        {
            foreach (Message message in messages)
                Receive(Wire(message));
        }

        private void Run()
        {
            while (!stop)
            {
                txEvent.WaitOne(50);
                Message message;
                while ((message = TryDequeue()) != null)
                {
                    Message command = Wire(message);
                    lock (Received)
                        Received.Add(command);
                    Send(Answer(command));
                }
            }
        }

        public void Dispose()
        {
            stop = true;
        }
    }

    /// <summary>A device whose command timeouts the test sets.</summary>
    public class TestDevice : MicrocontrollerDevice
    {
        public TestDevice(MessageInterface messageInterface, int timeout) : base(messageInterface)
        {
            MessageHandler.AckTimeout = timeout;
            MessageHandler.CommandTimeout = timeout;
        }
    }
}
