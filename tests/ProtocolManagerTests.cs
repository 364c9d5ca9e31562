/*
 * Exercises ProtocolManager against real files. PathManager's static root is pointed by reflection
 * at a fresh temp folder for each test and restored afterwards, so saves, copies, renames and
 * deletes touch only that folder. Each test changes the list through the manager, then calls Load
 * to reread the folder and checks that what was left on disk matches what the list showed. A
 * separate test round-trips a TCState run record through Storage's XML, with a wait instruction as
 * the current step.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using GardeMex;
using MobileUI;
using Pelmemex.BioMark.DataModel.Protocol.Templates;
using ZaltaDex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Protocols managed as the protocol screens do it, in a protocols folder under a temporary
    /// root. The context holds only the ramp-rate presets (no screens, network or automation).
    /// </summary>
    public class ProtocolManagerTests : IDisposable
    {
        /// <summary>
        /// rootPath is private and static, so it is reached by reflection; being static, it is
        /// shared by everything in the process, which is why each test saves and restores it.
        /// </summary>
        private static FieldInfo rootField = typeof(PathManager).GetField("rootPath", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Field initializers run before the constructor body replaces the root, so this holds the
        /// value Dispose puts back.
        /// </summary>
        private string oldRoot = (string)rootField.GetValue(null);
        private string root = Path.Combine(Path.GetTempPath(), "protocols-" + Guid.NewGuid().ToString("N"));
        private ProtocolManager manager;

        public ProtocolManagerTests()
        {
            rootField.SetValue(null, root);
            // GetUninitializedObject skips AppContext's constructor, so the ramp-rate presets
            // assigned next are all the context gives the manager.
            GardeMex.AppContext context = (GardeMex.AppContext)FormatterServices.GetUninitializedObject(typeof(GardeMex.AppContext));
            context.RampRatesConfiguration = RampRatesConfiguration.CreateDefaultConfiguration();
            manager = new ProtocolManager(context);
            manager.Load();
        }

        public void Dispose()
        {
            rootField.SetValue(null, oldRoot);
            Directory.Delete(root, true);
        }

        private static Protocol Make(string name, decimal? hold)
        {
            // A null hold also marks the protocol tech-support-only; Describe then prints the null
            // hold as an empty field, as in "Beta steps  True".
            Protocol p = new Protocol(name) { Description = name + " steps", HoldingTemperature = hold, TechSupportOnly = hold == null };
            ProtocolSegmentInfo segment = new ProtocolSegmentInfo { Name = "Cycle", Repeats = 30 };
            segment.Slices.Add(new ProtocolSliceInfo { Name = "Denature", Temperature = 95, Duration = 15 });
            segment.Slices.Add(new ProtocolSliceInfo { Name = "Anneal", Temperature = 60.5, Duration = 30 });
            p.Segments.Add(segment);
            p.Tags.Add("PCR");
            return p;
        }

        private string Describe()
        {
            // Flattens each listed protocol into one string: name, file name, description, hold,
            // tech flag, tags then subtags, ramp-rate preset name, and each segment as name x
            // repeats : slice name, temperature / duration.
            return string.Join(" / ", manager.Protocols.Select(p => string.Format("{0} {1} {2} {3} {4} {5} {6} {7}", p.Name, Path.GetFileName(p.Filename), p.Description,
                p.HoldingTemperature, p.TechSupportOnly, string.Join(",", p.Tags.Concat(p.SubTags)), p.RampRate.Name,
                string.Join(";", p.Segments.Select(s => s.Name + "x" + s.Repeats + ":" + string.Join(",", s.Slices.Select(c => c.Name + c.Temperature + "/" + c.Duration)))))));
        }

        [Fact]
        public void ProtocolsWrittenCopiedRenamedTaggedAndDeletedLoadBackAsLeft()
        {
            // The expected string shows Alpha copy keeping Alpha's description and 4.5 hold under
            // its own file name, and Gamma keeping "Beta steps" under Gamma.pcls, so a rename
            // changes the name and file but not the description.
            manager.SaveProtocol(Make("Beta", null));
            manager.SaveProtocol(Make("Alpha", 4.5m));
            manager.Load();
            manager.DuplicateProtocol(manager.FindProtocolByName("Alpha"), "Alpha copy");
            manager.RenameProtocol(manager.FindProtocolByName("Beta"), "Gamma");
            Protocol copy = manager.FindProtocolByName("Alpha copy");
            copy.Tags.Add("Copied");
            copy.SubTags.Add("Fast");
            manager.SaveProtocol(copy);
            manager.DeleteProtocol(manager.FindProtocolByName("Alpha"));
            // Sorting before Describe fixes the order to compare with; here the reloaded list
            // comes back in the same order.
            manager.SortProtocolsByName();
            string kept = Describe();

            // Rereading the folder proves every change was written to disk, not only applied to
            // the in-memory list.
            manager.Load();
            Assert.Equal(kept, Describe());
            Assert.Equal("Alpha copy Alpha copy.pcls Alpha steps 4.5 False PCR,Copied,Fast Normal 2.5C/s Cyclex30:Denature95/15,Anneal60.5/30"
                + " / Gamma Gamma.pcls Beta steps  True PCR Normal 2.5C/s Cyclex30:Denature95/15,Anneal60.5/30", kept);
        }

        [Fact]
        public void ProtocolsSavedFromTheEditorTakeTheirPlaceInTheList()
        {
            manager.SaveProtocol(Make("Alpha", null));
            manager.Load();
            // The editor saves its copy of a protocol, here renamed, and a new protocol never listed.
            Protocol edited = manager.FindProtocolByName("Alpha").Clone();
            // The save takes the old and the new name; afterwards the list holds Beta followed by
            // the newly added np1, with no Alpha left.
            manager.SaveProtocol(edited, "Alpha", "Beta");
            manager.SaveProtocol(Make("np1", null), "np1", "np1");
            Assert.Equal(new[] { "Beta", "np1" }, manager.Protocols.Select(p => p.Name));

            // Deleting by the edited clone removes Beta's file, since only np1 loads back.
            manager.DeleteProtocol(edited);
            manager.Load();
            Assert.Equal(new[] { "np1" }, manager.Protocols.Select(p => p.Name));
        }

        [Fact]
        public void SliceRampRatesAverageToTheNearestPreset()
        {
            ProtocolModelTemplate pm = new ProtocolModelTemplate();
            ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate { Name = "S", Repeat = 40 };
            // Slice ramp rates 5 and 30 average 17.5, and the protocol's preset reads back with a
            // stored rate of 20.
            segment.Slices.Add(new ProtocolSliceTemplate { Name = "a", Temperature = 90, Duration = 5, RampRate = 5 });
            segment.Slices.Add(new ProtocolSliceTemplate { Name = "b", Temperature = 50, Duration = 5, RampRate = 30 });
            pm.Segments.Add(segment);
            pm.SaveToFile(Path.Combine(PathManager.ProtocolPath, "Mixed.pcls"));
            // A file that does not parse is left out of the list, so only Mixed is loaded.
            File.WriteAllText(Path.Combine(PathManager.ProtocolPath, "Broken.pcls"), "not a protocol");

            manager.Load();
            Assert.Equal("Mixed", manager.Protocols.Single().Name);
            Assert.Equal(20, manager.Protocols[0].RampRate.StoredRampRate);
            // The template sets no hold temperature, which loads as a null HoldingTemperature.
            Assert.Null(manager.Protocols[0].HoldingTemperature);
        }

        [Fact]
        public void RunStateBackupWithAWaitStepCurrentReadsBack()
        {
            TCState state = new TCState { CurrentProtocolFile = "PCR.pcls", RecordTime = DateTime.Now, LastSetTemperatureInstruction = new SetTemperatureInstruction { Temperature = 60.5 } };
            state.CurrentInstruction = new WaitInstruction { WaitTime = 30, Location = new ProtocolLocation { OriginalProtocolRepeat = 3, OriginalProtocolSegmentIndex = 1, OriginalProtocolSliceIndex = 1 } };
            // Written under the test root so Dispose deletes it with the folder.
            string path = Path.Combine(root, "ProtocolRun0.xml");
            Storage.SaveXml(state, path);

            TCState back = Storage.LoadXml<TCState>(path);
            // IsType checks that the serializer kept the derived WaitInstruction type and returns
            // it cast for the field checks.
            WaitInstruction wait = Assert.IsType<WaitInstruction>(back.CurrentInstruction);
            Assert.Equal(new[] { 30, 3, 1, 1 }, new[] { wait.WaitTime, wait.Location.OriginalProtocolRepeat, wait.Location.OriginalProtocolSegmentIndex, wait.Location.OriginalProtocolSliceIndex });
            Assert.Equal(60.5, back.LastSetTemperatureInstruction.Temperature);
        }
    }
}
