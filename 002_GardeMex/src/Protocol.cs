using System;
using System.Collections.Generic;

using OpenNETCF.Net;
using Microsoft.Win32;

using MobileUI;

namespace GardeMex
{
    public class Protocol : ProtocolInfo
    {
        DateTime modifiedDateTime;
        DateTime createdDateTime;

        public DateTime ModifiedDateTime
        {
            get { return modifiedDateTime; }
            set { modifiedDateTime = value; }
        }

        public DateTime CreatedDateTime
        {
            get { return createdDateTime; }
            set { createdDateTime = value; }
        }

        public Protocol()
        {
        }

        /// <summary>
        /// Only the modified time is stamped, in local time. The created time stays
        /// DateTime.MinValue.
        /// </summary>
        public Protocol(string name)
            : this()
        {
            Name = name;
            ModifiedDateTime = DateTime.Now;
        }

        /// <summary>
        /// Segments and slices are new objects, so editing them leaves this protocol unchanged.
        /// Neither timestamp is copied, so both stay DateTime.MinValue.
        /// </summary>
        public Protocol Clone()
        {
            Protocol protocol = new Protocol();
            protocol.Name = this.Name;
            protocol.Description = this.Description;
            protocol.Filename = this.Filename;
            protocol.TechSupportOnly = this.TechSupportOnly;
            protocol.HoldingTemperature = this.HoldingTemperature;
            // The clone's own lists receive the same elements. This relies on Tags and SubTags
            // already being non-null.
            protocol.Tags.AddRange(this.Tags);
            protocol.SubTags.AddRange(this.SubTags);
            protocol.RampRate = this.RampRate;
            foreach (ProtocolSegmentInfo oldSegment in this.Segments)
            {
                ProtocolSegmentInfo newSegment = new ProtocolSegmentInfo { Name = oldSegment.Name, Repeats = oldSegment.Repeats };
                protocol.Segments.Add(newSegment);
                foreach (ProtocolSliceInfo oldSlice in oldSegment.Slices)
                {
                    ProtocolSliceInfo newSlice = new ProtocolSliceInfo { Duration = oldSlice.Duration, Temperature = oldSlice.Temperature, Name = oldSlice.Name };
                    newSegment.Slices.Add(newSlice);
                }
            }
            return protocol;
        }
    }
}
