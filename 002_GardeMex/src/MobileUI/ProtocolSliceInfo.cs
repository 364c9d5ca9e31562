namespace MobileUI
{
    public class ProtocolSliceInfo
    {
        public string Name { get; set; }
        /// <summary>
        /// Seconds.
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// Degrees Celsius.
        /// </summary>
        public double Temperature { get; set; }
    }
}
