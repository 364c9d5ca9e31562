using System;

namespace FirmwareInterface
{
    /// <summary>
    /// Base of the hardware devices: Dispose hands on to the device's Cleanup.
    /// </summary>
    public abstract class HardwareDevice : IDisposable
    {
        public void Dispose()
        {
            Cleanup();
        }

        protected virtual void Cleanup()
        {
        }
    }
}
