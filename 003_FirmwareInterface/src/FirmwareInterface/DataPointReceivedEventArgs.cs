/*
 * Carries one timestamp with sixteen unsigned values, preallocated per instance.
 */
using System;

namespace FirmwareInterface
{
    public class DataPointReceivedEventArgs : EventArgs
    {
        public uint Timestamp;
        public uint[] Values = new uint[16];
    }
}
