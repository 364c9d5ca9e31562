/*
 * One segment: its name, its repeat count and its ordered slices, drawn by the graph as
 * consecutive columns.
 */
using System.Collections.Generic;

namespace MobileUI
{
    public class ProtocolSegmentInfo
    {
        private List<ProtocolSliceInfo> slices = new List<ProtocolSliceInfo>();

        public string Name { get; set; }
        public int Repeats { get; set; }

        public List<ProtocolSliceInfo> Slices
        {
            get { return slices; }
        }
    }
}
