/*
 * Tests group mode, where a master unit drives worker units over UDP. GroupModeTests checks
 * message encoding and the presence timeout alone. GroupContext makes the test process's shared
 * AppContext unit TC-M, sends its group messages to the loopback broadcast address and builds an
 * executor on it. GroupModeContextTests share that fixture, reset GroupMembership after each test,
 * and drive screens, UDP exchanges and the executor's group-mode machine; its first start strips
 * the executor down to that machine for every later test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GardeMex;
using Microsoft.Win32;
using Xunit;
using AppContext = GardeMex.AppContext;

namespace Tests
{
    public class GroupModeTests
    {
        public static IEnumerable<object[]> Messages()
        {
            // The fields hold the separator "|", a percent sign and a non-ASCII letter, all of
            // which must come back through Content and Parse.
            UDPExecuteMessage execute = new UDPExecuteMessage("TC-1", "*", "QueueEvent", "LOAD|x", "100%", null, "é");
            UDPLockRequestMessage lockRequest = new UDPLockRequestMessage("TC-1", "TC-2", "Bench 1");
            yield return new object[] { new UDPDiscoveryRequestMessage("TC-1") };
            // The name holds "|" here too, inside a discovery response.
            yield return new object[] { new UDPDiscoveryResponseMessage(new UDPDiscoveryRequestMessage("TC-1"), "TC-2", "TC-2", "Bench|2", GroupMode.Slave) };
            yield return new object[] { new UDPPresenceMessage("TC-2", "Bench 2", true, SlaveStatus.LoadError, null, "Vacuum lost: 50% | retry") };
            // This presence also passes two DateTime values, so those fields are round-tripped as
            // well.
            yield return new object[] { new UDPPresenceMessage("TC-2", "", false, SlaveStatus.RunningProtocol, "CHIP-7", null, new DateTime(2024, 5, 1, 10, 0, 0), new DateTime(2024, 5, 1, 11, 30, 0)) };
            yield return new object[] { execute };
            // No target and no arguments, the shortest execute message.
            yield return new object[] { new UDPExecuteMessage("TC-1", null, "QuitSlaveMode") };
            yield return new object[] { new UDPExecuteAckMessage(execute, "TC-2") };
            yield return new object[] { lockRequest };
            yield return new object[] { new UDPLockReleaseMessage("TC-1", "TC-2", "Bench 1") };
            yield return new object[] { new UDPLockReleasedMessage("TC-2") };
            yield return new object[] { new UDPLockAcquiredMessage(lockRequest, "TC-2") };
        }

        /// <summary>
        /// What a unit receives: the ASCII text of Content, its type told by the prefix, read back by
        /// that type's Parse with every field as sent.
        /// </summary>
        [Theory]
        [MemberData(nameof(Messages))]
        public void MessageRoundTripsThroughContentAndParse(object message)
        {
            string content = (string)message.GetType().GetProperty("Content").GetValue(message);
            // Every character must be ASCII, so Content has to encode the non-ASCII letter of the
            // execute message.
            Assert.DoesNotContain(content, c => c > 127);
            // The prefix alone must give back the message's own type.
            Type type = UDPMessagePrefixes.GetType(content);
            Assert.Equal(message.GetType(), type);
            // Each message type has a public static Parse taking the content string.
            object parsed = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { content });
            foreach (PropertyInfo property in type.GetProperties())
            {
                // Collections, strings included, are compared element by element; any other value,
                // null too, is wrapped in a one-element array so the same comparison applies.
                Assert.Equal(property.GetValue(message) as IEnumerable ?? new[] { property.GetValue(message) },
                    property.GetValue(parsed) as IEnumerable ?? new[] { property.GetValue(parsed) });
            }
        }

        [Fact]
        public void OtherTextIsNoMessage()
        {
            Assert.Null(UDPMessagePrefixes.GetType("hello"));
            // An acknowledgement carries another prefix, so parsing it as an execute message must
            // throw FormatException.
            string ack = new UDPExecuteAckMessage(new UDPExecuteMessage("TC-1", "*", "Go"), "TC-2").Content;
            Assert.Throws<FormatException>(() => UDPExecuteMessage.Parse(ack));
        }

        [Fact]
        public void SlaveIsPresentWhileItsPresenceMessagesArrive()
        {
            SlaveTC slave = new SlaveTC();
            // A new SlaveTC has never been seen, so it is not present.
            Assert.False(slave.IsPresent);
            slave.LastSeenAt = DateTime.Now;
            Assert.True(slave.IsPresent);
            // One second past PresenceTimeoutSecs the unit counts as gone.
            slave.LastSeenAt = DateTime.Now.AddSeconds(-SlaveTC.PresenceTimeoutSecs - 1);
            Assert.False(slave.IsPresent);
        }
    }

    /// <summary>
    /// The test process's AppContext as the unit TC-M, its group messages sent to the loopback's
    /// broadcast address 127.255.255.255, with a TCExecutor built on it whose machines do not run.
    /// </summary>
    public class GroupContext : IDisposable
    {
        public readonly AppContext Context;

        public GroupContext()
        {
            // A registry of its own unless the run gives one; Mono reads this at the first registry use.
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N")));
            Registry.SetValue(PathManager.RegistryRoot, "GroupBroadcastAddress", "127.255.255.255");
            // The shared context that the other classes in the AppContext collection also use.
            Context = ValidatorContext.Shared;
            Context.SoftwareConfiguration = new SoftwareConfiguration();
            Context.SoftwareConfiguration.SerialNumber = "TC-M";
            Context.NetworkConfiguration = new NetworkConfiguration();
            // The executor isn't kept here; the tests reach it through Context.Executor.
            new TCExecutor(Context);
        }

        public void Dispose()
        {
            // Removes the broadcast address value; with false, a missing value raises no error.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Pelmemex\TCApplication", true))
                key.DeleteValue("GroupBroadcastAddress", false);
        }
    }

    /// <summary>
    /// In the AppContext collection, so xUnit runs these tests one at a time with the other classes
    /// of that collection, which share the same context.
    /// </summary>
    [Collection("AppContext")]
    public class GroupModeContextTests : IClassFixture<GroupContext>, IDisposable
    {
        private readonly AppContext context;

        public GroupModeContextTests(GroupContext fixture)
        {
            context = fixture.Context;
        }

        public void Dispose()
        {
            // xUnit disposes this class after every test, so each test starts with no group
            // membership.
            context.GroupMembership = null;
        }

        private static void Click(Control control)
        {
            // OnClick is protected; invoking it raises the control's Click handlers as a user
            // click would.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        private T Member<T>(string name)
        {
            // Reads a private executor field by name on each call; states and machines are
            // compared by reference.
            return (T)typeof(TCExecutor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context.Executor);
        }

        /// <summary>
        /// A worker's presence sent to a subnet broadcast address reaches the master.
        /// </summary>
        [Fact]
        public void MasterHearsAWorkerThroughABroadcastAddress()
        {
            SlaveTC worker = new SlaveTC { SerialNumber = "TC-W" };
            GroupMaster master = new GroupMaster();
            master.Slaves.Add(worker);
            context.GroupMembership = master;
            // A presence with TC-W's serial number, sent from this context; the master must match
            // it to the worker and take its name.
            context.SendUDPRequestMessage(new UDPPresenceMessage("TC-W", "Bench 2", true, SlaveStatus.Unloaded, null, null));
            // Reception is asynchronous, so this polls up to 50 × 100 ms = 5 s.
            for (int i = 0; i < 50 && !worker.IsPresent; i++)
                Thread.Sleep(100);
            Assert.True(worker.IsPresent);
            Assert.Equal("Bench 2", worker.Name);
        }

        /// <summary>
        /// EDIT WORKERS, ADD clears the discovered units before the add screen was ever shown.
        /// </summary>
        [Fact]
        public void AddBeforeTheAddScreenWasShown()
        {
            // Initialized but never shown, the add screen holds no discovered units yet.
            new AddMoreSlavesScreen().Initialize(context);
            EditSlavesListScreen list = new EditSlavesListScreen();
            list.Initialize(context);
            // No assertion: the test passes when the click throws nothing.
            Click(list.Controls.Find("addButton", true)[0]);
        }

        /// <summary>
        /// SAVE on a worker keeps its master in GroupConfig.xml, read back as at the next boot.
        /// </summary>
        [Fact]
        public void WorkerKeepsItsMasterOnSave()
        {
            string file = PathManager.GroupMembershipConfigurationFile;
            // The group file's bytes are kept and put back in the finally block, or the file is
            // deleted if it did not exist.
            byte[] old = File.Exists(file) ? File.ReadAllBytes(file) : null;
            SlaveTC worker = new SlaveTC { SerialNumber = "TC-M", Master = new GroupMaster { SerialNumber = "TC-A" } };
            context.GroupMembership = worker;
            try
            {
                ToolsScreen tools = new ToolsScreen();
                tools.Initialize(context);
                foreach (Control button in tools.Controls)
                    if ((string)button.Tag == GUIEvents.EditGroupMode)
                        Click(button);
                GroupModeConfigurationScreen screen = new GroupModeConfigurationScreen();
                screen.Initialize(context);
                // Fills the screen from the current membership before SAVE writes it.
                screen.UpdateScreen(true);
                Click(screen.Controls.Find("saveButton", true)[0]);
                // Reloads the file as at boot, replacing context.GroupMembership with what was
                // saved.
                context.QUAROTO.LoadGroupMembershipConfiguration();
                Assert.Equal("TC-A", ((SlaveTC)context.GroupMembership).Master?.SerialNumber);
            }
            finally
            {
                if (old != null)
                    File.WriteAllBytes(file, old);
                else
                    File.Delete(file);
            }
        }

        /// <summary>
        /// The executor running the group-mode machine alone, started once for the tests that use it.
        /// </summary>
        private StateMachine.StateMachine GroupModeMachine()
        {
            TCExecutor executor = context.Executor;
            StateMachine.StateMachine groupMode = Member<StateMachine.StateMachine>("groupMode");
            // Only the first call starts anything; once the group-mode machine has an active
            // state, later calls reuse the running executor.
            if (executor.CurrentActiveStates[groupMode] == null)
            {
                // The other machines are removed for good, so no later test sees them run.
                executor.StateMachines.RemoveAll(m => m != groupMode);
                context.SlaveEnv.Start("SLAVE");
                executor.Start("Executor");
                // No timeout: waits until the executor has entered the group-mode machine's first
                // state.
                while (executor.CurrentActiveStates[groupMode] == null)
                    Thread.Sleep(10);
            }
            return groupMode;
        }

        /// <summary>
        /// A worker whose configuration names its master takes the lock from that master only.
        /// </summary>
        [Fact]
        public void WorkerTakesTheLockFromItsMasterOnly()
        {
            context.GroupMembership = new SlaveTC { SerialNumber = "TC-M", Master = new GroupMaster { SerialNumber = "TC-A" } };
            // Slave mode with the GUI on the unloaded screen, where the test expects a lock
            // request to be taken.
            context.CurrentGroupMode = GroupMode.Slave;
            context.Executor.CurrentActiveStates[Member<StateMachine.StateMachine>("gui")] = Member<StateMachine.State>("unloadedScreen");
            try
            {
                context.SendUDPRequestMessage(new UDPLockRequestMessage("TC-X", "TC-M", "Bench X"));
                // One second for a request accepted by mistake to show; the requester must stay
                // null for a unit that is not the configured master.
                Thread.Sleep(1000);
                Assert.Null(context.CurrentLockRequesterAddress);
                context.SendUDPRequestMessage(new UDPLockRequestMessage("TC-A", "TC-M", "Bench A"));
                for (int i = 0; i < 50 && context.CurrentLockRequesterAddress == null; i++)
                    Thread.Sleep(100);
                // The configured master's request is accepted and its serial kept as the
                // requester.
                Assert.Equal("TC-A", context.CurrentLockRequesterAddress);
            }
            finally
            {
                // Back to single mode so the later tests don't answer lock requests.
                context.CurrentGroupMode = GroupMode.Single;
                context.CurrentLockRequesterAddress = null;
            }
        }

        /// <summary>
        /// The units' reports for one check: the workers given, each followed by its chip and
        /// status, report once the check has started; the master machine then ends in expected.
        /// </summary>
        private void Check(string masterEvent, string expected, params object[] reports)
        {
            TCExecutor executor = context.Executor;
            StateMachine.StateMachine groupMode = GroupModeMachine();
            foreach (SlaveTC slave in context.groupMaster.Slaves)
            {
                // Every worker counts as just seen and locked, so none drops out as absent or
                // unlocked during the check.
                slave.LastSeenAt = slave.LastLockedAt = DateTime.Now;
                slave.IsLocked = true;
            }
            for (int i = 0; i < reports.Length; i += 3)
                ((SlaveTC)reports[i]).Status = SlaveStatus.Closed;
            executor.QueueEvent(masterEvent);
            for (int i = 0; i < reports.Length; i += 3)
            {
                SlaveTC slave = (SlaveTC)reports[i];
                // Waits up to five seconds for the master to mark this unit Busy, then sets its
                // chip and status as the unit would report them.
                Assert.True(SpinWait.SpinUntil(() => slave.Status == SlaveStatus.Busy, 5000), "check started");
                slave.ChipBarcode = (string)reports[i + 1];
                slave.Status = (SlaveStatus)reports[i + 2];
            }
            // Up to 15 seconds for the master machine to reach the named state; the name doubles
            // as the failure message.
            Assert.True(SpinWait.SpinUntil(() => executor.CurrentActiveStates[groupMode] == Member<StateMachine.State>(expected), 15000), expected);
        }

        /// <summary>
        /// The load is checked again (RETRY) for the units that failed; the master counts only
        /// when it failed too, and chips of another kind are refused on the retry as at first, the
        /// units asked to take part listed, not a known unit left out.
        /// </summary>
        [Fact]
        public void MasterRetriesTheUnitsThatFailedAndRefusesChipsOfAnotherKind()
        {
            // w1 and w2 are asked to take part; w3 is known to the master but not asked.
            SlaveTC w1 = new SlaveTC { SerialNumber = "TC-W1", RequestLock = true }, w2 = new SlaveTC { SerialNumber = "TC-W2", RequestLock = true };
            SlaveTC w3 = new SlaveTC { SerialNumber = "TC-W3" };
            GroupMaster master = new GroupMaster();
            master.Slaves.AddRange(new[] { w1, w2, w3 });
            context.GroupMembership = master;
            // Three chips, the master's own barcode of the TC1 kind.
            context["ChipCount"] = 3;
            context.CurrentBarcode = "TC1-000001";
            // The executor is started first, so the states set next replace the ones it entered.
            StateMachine.StateMachine groupMode = GroupModeMachine();
            context.Executor.CurrentActiveStates[Member<StateMachine.StateMachine>("gui")] = Member<StateMachine.State>("experimentScreen");
            context.Executor.CurrentActiveStates[groupMode] = Member<StateMachine.State>("unloadLoadSlavesScreen");
            try
            {
                Check(MasterGUIEvents.SlavesLoad, "loadSlavesError", w1, "TC1-000002", SlaveStatus.Loaded, w2, "TC2-000003", SlaveStatus.Loaded);
                // With a TC2 chip from w2, both workers are in the error list and the master
                // counts with them.
                Assert.Equal(new[] { w1, w2 }, (List<SlaveTC>)context["SlavesErrorList"]);
                Assert.True((bool)context["SlavesErrorListIncludesMaster"]);
                // The same reports on the retry: the TC2 chip is refused again.
                Check(MasterGUIEvents.SlavesLoad, "loadSlavesError", w1, "TC1-000002", SlaveStatus.Loaded, w2, "TC2-000003", SlaveStatus.Loaded);

                Check(MasterGUIEvents.SlavesLoad, "loadSlavesError", w1, "TC1-000002", SlaveStatus.Loaded, w2, "", SlaveStatus.LoadError);
                // With w1 loaded and w2 failing, only w2 remains and the master no longer counts.
                Assert.Equal(new[] { w2 }, (List<SlaveTC>)context["SlavesErrorList"]);
                Assert.False((bool)context["SlavesErrorListIncludesMaster"]);
                // Only w2 reports, since only the failed unit is checked again.
                Check(MasterGUIEvents.SlavesLoad, "loadSlavesError", w2, "", SlaveStatus.LoadError);
                w3.ChipBarcode = "TC9-000009";
                // w3 holds a chip of another kind but is not asked to take part, so once w2 loads
                // a TC1 chip the check passes.
                Check(MasterGUIEvents.SlavesLoad, "selectSlavesExperimentScreen", w2, "TC1-000004", SlaveStatus.Loaded);

                // The unload checked again for the worker that failed, the master unloaded.
                context.Executor.CurrentActiveStates[Member<StateMachine.StateMachine>("gui")] = Member<StateMachine.State>("unloadedScreen");
                // w1 unloads and w2 fails, ending in the unload error state.
                Check(MasterGUIEvents.SlavesUnload, "unloadSlavesError", w1, "", SlaveStatus.Unloaded, w2, "", SlaveStatus.UnloadError);
                // Only w2, which failed to unload, is checked again, and fails again.
                Check(MasterGUIEvents.SlavesUnload, "unloadSlavesError", w2, "", SlaveStatus.UnloadError);
            }
            finally
            {
                context.CurrentBarcode = null;
            }
        }

        /// <summary>
        /// Right after RUN the master's GUI still waits for its Ready and the worker's last
        /// presence says ProtocolParsed; the running page stays until both have run and ended.
        /// </summary>
        [Fact]
        public void MasterWaitsUntilTheUnitsHaveRunAndEnded()
        {
            TCExecutor executor = context.Executor;
            StateMachine.StateMachine gui = Member<StateMachine.StateMachine>("gui"), groupMode = GroupModeMachine();
            // The worker is locked and just seen, its status saying the protocol was parsed but
            // not yet run.
            SlaveTC worker = new SlaveTC { SerialNumber = "TC-W", RequestLock = true, IsLocked = true, LastLockedAt = DateTime.Now, LastSeenAt = DateTime.Now, Status = SlaveStatus.ProtocolParsed };
            GroupMaster master = new GroupMaster();
            master.Slaves.Add(worker);
            context.GroupMembership = master;
            context["ChipCount"] = 2;
            executor.CurrentActiveStates[gui] = Member<StateMachine.State>("readyProtocolState");
            executor.CurrentActiveStates[groupMode] = Member<StateMachine.State>("slavesRunningScreen");
            executor.QueueEvent(MasterGUIEvents.RefreshSlavesProtocolStatus);
            // After 2.5 s the running page must have moved to waiting, not to done, since neither
            // unit has finished.
            Thread.Sleep(2500);
            Assert.Same(Member<StateMachine.State>("waitingForSlavesProtocolDone"), executor.CurrentActiveStates[groupMode]);

            // The worker's status and the master's GUI now both say the run has ended.
            worker.Status = SlaveStatus.ProtocolRunDone;
            executor.CurrentActiveStates[gui] = Member<StateMachine.State>("runCompleteScreen");
            // Polls up to 30 × 100 ms = 3 s for the done screen.
            for (int i = 0; i < 30 && executor.CurrentActiveStates[groupMode] != Member<StateMachine.State>("slavesDoneScreen"); i++)
                Thread.Sleep(100);
            Assert.Same(Member<StateMachine.State>("slavesDoneScreen"), executor.CurrentActiveStates[groupMode]);
        }
    }
}
