using System;

namespace FirmwareInterface
{
    /// <summary>
    /// Carries a received message to the MessageReceived handlers.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public Message Message
        {
            get;
            private set;
        }

        public MessageEventArgs(Message message)
        {
            Message = message;
        }
    }
}
