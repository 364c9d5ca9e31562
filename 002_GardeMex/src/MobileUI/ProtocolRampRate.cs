using System;

namespace MobileUI
{
    /// <summary>
    /// A ramp-rate preset: the code stored in protocol files and the rate in degrees per second.
    /// </summary>
    [Serializable]
    public class ProtocolRampRate
    {
        public string Name { get; set; }
        public int StoredRampRate { get; set; }
        public double ActualRampRate { get; set; }
    }
}
