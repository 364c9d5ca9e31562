// Stand-in for OpenNETCF.Threading.EventWaitHandle and EventResetMode (OpenNETCF Smart Device Framework,
// not served by any registry): only the members the project calls, handed on to System.Threading.
namespace OpenNETCF.Threading
{
    public enum EventResetMode
    {
        AutoReset = System.Threading.EventResetMode.AutoReset
    }

    public class EventWaitHandle : System.Threading.EventWaitHandle
    {
        public EventWaitHandle(bool initialState, EventResetMode mode)
            : base(initialState, (System.Threading.EventResetMode)mode)
        {
        }
    }
}
