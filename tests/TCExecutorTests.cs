/*
 * Tests drive a TCExecutor built over an AppContext created without running its constructor, and
 * reach its private fields through reflection. One test boots the executor, puts the GUI machine
 * on the run-confirm state and checks that an automation CONFIRM_RUN_PROTOCOL command leads to
 * ParsingProtocol. The other checks that applied settings reach the sound manager.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using AutomationInterface;
using GardeMex;
using StateMachine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's state machine on a context without screens, network or automation (built as
    /// in ProtocolManagerTests), its environments not started: what reaches it from outside the
    /// screens.
    /// </summary>
    public class TCExecutorTests
    {
        /// <summary>
        /// GetUninitializedObject leaves every field at its default, so anything a test needs, such
        /// as soundManager, must be set by hand.
        /// </summary>
        private GardeMex.AppContext context = (GardeMex.AppContext)FormatterServices.GetUninitializedObject(typeof(GardeMex.AppContext));
        private TCExecutor executor;

        public TCExecutorTests()
        {
            executor = new TCExecutor(context);
        }

        private object Field(string name)
        {
            // Returns the value of a private instance field; a misspelled name makes GetField
            // return null and this call throw.
            return typeof(TCExecutor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(executor);
        }

        [Fact]
        public void AutomationConfirmStartsTheRunLikeTheRunButton()
        {
            executor.Start("Executor");
            executor.QueueEvent(TCEvents.BootDone);
            // Waits up to 5 seconds so the state set below is written only after the queued
            // BootDone has been handled.
            Assert.True(SpinWait.SpinUntil(() => executor.IsIdle, 5000));
            // The run-confirm screen, as after LOAD and RUN_PROTOCOL.
            executor.CurrentActiveStates[(StateMachine.StateMachine)Field("gui")] = (State)Field("runProtocolConfirmScreen");

            Assert.Equal(ExecuteResult.Ok, context.Execute("127.0.0.1", "client", "CONFIRM_RUN_PROTOCOL", null));
            // Polled for up to 5 seconds rather than checked once right after Execute returns.
            Assert.True(SpinWait.SpinUntil(() => executor.CurrentSlaveStatus == SlaveStatus.ParsingProtocol, 5000));
        }

        [Fact]
        public void SavedSettingsApplyToTheRunningProgram()
        {
            // The uninitialized context has no sound manager, so one is injected before settings
            // are applied.
            typeof(GardeMex.AppContext).GetField("soundManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(context, new SoundManager());
            context.SoftwareConfiguration = new SoftwareConfiguration { DisableSounds = true };
            context.QUAROTO.ApplySettings();
            Assert.True(context.SoundManager.DisableSounds);
        }
    }
}
