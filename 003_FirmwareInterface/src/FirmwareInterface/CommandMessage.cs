namespace FirmwareInterface
{
    /// <summary>
    /// A command to the controller: a Normal message with its name and parameters, and the
    /// interface it is sent on. SyncCommandMessageHandler.Execute gives it its operation id.
    /// </summary>
    public class CommandMessage : Message
    {
        private MessageInterface messageInterface;

        public MessageInterface MessageInterface
        {
            get { return messageInterface; }
            set { messageInterface = value; }
        }
    }
}
