/*
 * Delegate type for handlers that take a sender and MessageEventArgs.
 */
namespace FirmwareInterface
{
    public delegate void MessageReceivedEventHandler(object sender, MessageEventArgs e);
}
