using System.Collections.Generic;

namespace MobileUI
{
    /// <summary>
    /// The editable protocol model shown and edited by the protocol controls.
    /// </summary>
    public class ProtocolInfo
    {
        private List<string> tags = new List<string>();
        private List<string> subTags = new List<string>();
        private List<ProtocolSegmentInfo> segments = new List<ProtocolSegmentInfo>();

        public string Name { get; set; }
        public string Description { get; set; }
        public string Filename { get; set; }
        public bool TechSupportOnly { get; set; }
        /// <summary>
        /// The temperature held at the end of the run; null when the run ends without a hold.
        /// </summary>
        public decimal? HoldingTemperature { get; set; }
        public ProtocolRampRate RampRate { get; set; }

        public List<string> Tags
        {
            get { return tags; }
        }

        public List<string> SubTags
        {
            get { return subTags; }
        }

        public List<ProtocolSegmentInfo> Segments
        {
            get { return segments; }
        }
    }
}
