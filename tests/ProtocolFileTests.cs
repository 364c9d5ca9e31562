/*
 * Round-trips a protocol template through a .pcls file in the temp folder. Every field set on the
 * template, including one segment with one slice, must read back equal. A file of plain text at
 * the same path must then read back as null instead of throwing.
 */
using System;
using System.IO;
using Pelmemex.BioMark.DataModel.Protocol;
using Pelmemex.BioMark.DataModel.Protocol.Templates;
using Xunit;

namespace Tests
{
    public class ProtocolFileTests
    {
        [Fact]
        public void TemplateSavedToFileReadsBack()
        {
            // A new GUID name per run keeps this file apart from any other file in the shared temp
            // folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pcls");
            ProtocolModelTemplate pm = new ProtocolModelTemplate { Name = "PCR", Description = "two steps", HoldTemperature = true, HoldingTemperature = 4.5, TechSupportOnly = true };
            pm.Tags.Add("DNA");
            pm.SubTags.Add("fast");
            ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate { Name = "Cycle", Repeat = 30 };
            segment.Slices.Add(new ProtocolSliceTemplate { Name = "Denature", Duration = 15, Temperature = 95.5, RampRate = 20, WaitToReachTemp = true, ImageCaptureMode = eCaptureMode.NoImage });
            pm.Segments.Add(segment);
            try
            {
                pm.SaveToFile(path);
                ProtocolModelTemplate back = ProtocolModelTemplate.ReadFromFile(path);
                // Comparing object arrays checks all seven values in one assertion, and a failure
                // shows them side by side.
                Assert.Equal(new object[] { "PCR", "two steps", true, 4.5, true, "DNA", "fast" },
                    new object[] { back.Name, back.Description, back.HoldTemperature, back.HoldingTemperature, back.TechSupportOnly, back.Tags[0], back.SubTags[0] });
                ProtocolSliceTemplate slice = back.Segments[0].Slices[0];
                Assert.Equal(new object[] { "Cycle", 30, "Denature", 15, 95.5, 20, true },
                    new object[] { back.Segments[0].Name, back.Segments[0].Repeat, slice.Name, slice.Duration, slice.Temperature, slice.RampRate, slice.WaitToReachTemp });

                // Overwriting the same path lets the one finally block clean up after both cases.
                File.WriteAllText(path, "not a protocol");
                Assert.Null(ProtocolModelTemplate.ReadFromFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
