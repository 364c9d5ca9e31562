using System.Windows.Forms;

namespace MobileUI
{
    /// <summary>
    /// Animations (the keyboard's caret, the busy squares) run only once a host hands out timers.
    /// </summary>
    public static class Resources
    {
        private static ICreateTimer timerHost;

        public static void EnableAnimations(ICreateTimer host)
        {
            timerHost = host;
        }

        /// <summary>
        /// A stopped timer from the host, or null while animations are not enabled.
        /// </summary>
        internal static Timer CreateTimer()
        {
            return (timerHost != null) ? timerHost.CreateTimer() : null;
        }

        internal static void DestroyTimer(Timer timer)
        {
            if (timer == null)
                return;
            timer.Stop();
            timer.Dispose();
            if (timerHost != null)
                timerHost.DestroyTimer();
        }
    }
}
