namespace GardeMex
{
    /// <summary>
    /// The network adapter's settings as AppContext.CurrentNetworkSetting holds them; nothing in
    /// the program reads a member of it.
    /// </summary>
    public class NetworkSetting
    {
    }
}
