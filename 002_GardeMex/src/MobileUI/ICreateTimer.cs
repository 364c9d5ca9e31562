namespace MobileUI
{
    /// <summary>
    /// The host that hands out the timers the controls animate with.
    /// </summary>
    public interface ICreateTimer
    {
        System.Windows.Forms.Timer CreateTimer();
        void DestroyTimer();
    }
}
