/*
 * Delegate type for handlers that take a sender and DataTrafficEventArgs.
 */
namespace FirmwareInterface
{
    public delegate void DataTrafficEventHandler(object sender, DataTrafficEventArgs e);

}
