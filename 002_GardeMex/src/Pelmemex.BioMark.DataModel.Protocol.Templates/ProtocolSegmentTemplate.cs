using System.Collections.Generic;

namespace Pelmemex.BioMark.DataModel.Protocol.Templates
{
    /// <summary>
    /// A segment of a stored protocol: its slices run Repeat times.
    /// </summary>
    public class ProtocolSegmentTemplate
    {
        private List<ProtocolSliceTemplate> slices = new List<ProtocolSliceTemplate>();

        public string Name { get; set; }
        public int Repeat { get; set; }

        public List<ProtocolSliceTemplate> Slices
        {
            get { return slices; }
        }
    }
}
