using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Pelmemex.BioMark.DataModel.Protocol.Templates
{
    /// <summary>
    /// A protocol as stored in its .pcls file, written and read as plain XML.
    /// </summary>
    public class ProtocolModelTemplate
    {
        private static XmlSerializer serializer = new XmlSerializer(typeof(ProtocolModelTemplate));

        private List<string> tags = new List<string>();
        private List<string> subTags = new List<string>();
        private List<ProtocolSegmentTemplate> segments = new List<ProtocolSegmentTemplate>();

        public string Name { get; set; }
        public string Description { get; set; }
        public bool TechSupportOnly { get; set; }
        /// <summary>
        /// HoldingTemperature is held at the end of the run only when HoldTemperature is set.
        /// </summary>
        public bool HoldTemperature { get; set; }
        public double HoldingTemperature { get; set; }

        public List<string> Tags
        {
            get { return tags; }
        }

        public List<string> SubTags
        {
            get { return subTags; }
        }

        public List<ProtocolSegmentTemplate> Segments
        {
            get { return segments; }
        }

        /// <summary>
        /// Returns null when the file is not a protocol this class can read.
        /// </summary>
        public static ProtocolModelTemplate ReadFromFile(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                try
                {
                    return (ProtocolModelTemplate)serializer.Deserialize(stream);
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Writes the protocol, replacing any file at the path.
        /// </summary>
        public void SaveToFile(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(stream, this);
            }
        }
    }
}
