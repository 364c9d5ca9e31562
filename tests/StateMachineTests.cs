/*
 * Runs the StateMachine library's asynchronous executor end to end. Each test builds nested
 * machines from states and transitions, starts the shared environment and an executor through Run,
 * queues events by name, then polls CurrentActiveStates until the expected leaf state appears.
 * Entry, exit and transition actions made by Mark append labels to one log under a lock, so the
 * order the executor ran them in can be asserted afterwards. Every wait is bounded by WaitFor's
 * five seconds; the timer tests also sleep for spans measured against DueTime.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using StateMachine;
using Xunit;
using Machine = StateMachine.StateMachine;

namespace Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so log and env start fresh every time.
    /// </summary>
    public class StateMachineTests
    {
        /// <summary>
        /// Written from the executor thread by Mark's actions and read from the test thread by
        /// Logged, so every access locks on the list itself.
        /// </summary>
        private readonly List<string> log = new List<string>();
        /// <summary>
        /// Run attaches this to the executor and starts it under the thread name ENV; the exception
        /// test subscribes to its UnhandledEnvironmentException.
        /// </summary>
        private readonly AsynchronousEnvironment env = new AsynchronousEnvironment();

        /// <summary>
        /// Subclass that reaches the executor's currentActiveStates map directly.
        /// </summary>
        private class Executor : AsynchronousExecutor
        {
            public void Force(Machine machine, State state)
            {
                // Sets the machine's active state without queuing any event, so a test can place a
                // machine where no transition leads.
                currentActiveStates[machine] = state;
            }
        }

        /// <summary>
        /// The environment and the machine list are attached before either thread starts, and env
        /// is started before the executor.
        /// </summary>
        private Executor Run(params Machine[] machines)
        {
            Executor executor = new Executor();
            executor.Environment = env;
            executor.StateMachines.AddRange(machines);
            env.Start("ENV");
            executor.Start("EXECUTOR");
            return executor;
        }

        /// <summary>
        /// The action's name and its logged label are the same text.
        /// </summary>
        private DelegateAction Mark(string text)
        {
            return new DelegateAction(text, delegate { lock (log) log.Add(text); });
        }

        /// <summary>
        /// Entry labels get "+" and exit labels get "-", so Track("a", a) logs "+a" on entering a
        /// and "-a" on leaving it.
        /// </summary>
        private void Track(string name, State state)
        {
            state.EntryActions.Add(Mark("+" + name));
            state.ExitActions.Add(Mark("-" + name));
        }

        /// <summary>
        /// Returns a copy, so assertions and SpinUntil predicates never see the list change under
        /// them.
        /// </summary>
        private string[] Logged()
        {
            lock (log) return log.ToArray();
        }

        private static void WaitFor(Func<bool> done)
        {
            // SpinUntil returns false after 5000 ms, which turns a hang or a missed transition
            // into a failed assertion.
            Assert.True(SpinWait.SpinUntil(done, 5000));
        }

        /// <summary>
        /// A Machine is itself added to another machine's States, which is how nesting is built:
        /// Tree(a11) inside Tree(a1) gives a &gt; a1 &gt; a11.
        /// </summary>
        private static Machine Tree(params State[] states)
        {
            Machine machine = new Machine();
            machine.States.AddRange(states);
            return machine;
        }

        /// <summary>
        /// The condition calls guard on every evaluation, so flipping a captured variable changes
        /// how later events are handled.
        /// </summary>
        private static Transition Guarded(State from, State to, string ev, Func<bool> guard)
        {
            Transition t = new Transition(from, to, ev);
            t.Condition = new DelegateCondition(() => guard());
            return t;
        }

        /// <summary>
        /// Traced: the default transition enters a, a1, a11 from the outside in. GO then leaves
        /// a11, a1, a up to top, their common ancestor with b1, runs t, and enters b and b1. NEXT
        /// stays inside b, so it only exits b1 and enters b2.
        /// </summary>
        [Fact]
        public void EntryRunsOutsideInAndExitInsideOutUpToTheCommonAncestor()
        {
            State a11 = new State(), b1 = new State(), b2 = new State();
            Machine a1 = Tree(a11), a = Tree(a1), b = Tree(b1, b2), top = Tree(a, b);
            Track("a", a);
            Track("a1", a1);
            Track("a11", a11);
            Track("b", b);
            Track("b1", b1);
            Track("b2", b2);
            top.Transitions.Add(new Transition(State.DefaultState, a11));
            Transition go = new Transition(a11, b1, "GO");
            go.TransitionActions.Add(Mark("t"));
            top.Transitions.Add(go);
            b.Transitions.Add(new Transition(b1, b2, "NEXT"));
            Executor executor = Run(top);
            executor.QueueEvent("GO");
            executor.QueueEvent("NEXT");
            // Waiting for b2 means both queued events have been handled before the log is read.
            WaitFor(() => executor.CurrentActiveStates[top] == b2);
            Assert.Equal(new[] { "+a", "+a1", "+a11", "-a11", "-a1", "-a", "t", "+b", "+b1", "-b1", "+b2" }, Logged());
        }

        /// <summary>
        /// A goes from x to y inside inner, which is a state of on, so on stays active. B,
        /// registered on inner, leaves inner and on for outside, so -on is logged exactly once.
        /// </summary>
        [Fact]
        public void TransitionsAreFoundWhereverTheyAreRegistered()
        {
            State x = new State(), y = new State(), outside = new State();
            Machine inner = Tree(y), on = Tree(x, inner), top = Tree(on, outside);
            top.Transitions.Add(new Transition(State.DefaultState, x));
            // Registered on an ancestor of both states, and on a machine its target is not in.
            top.Transitions.Add(new Transition(x, y, "A"));
            inner.Transitions.Add(new Transition(y, outside, "B"));
            on.ExitActions.Add(Mark("-on"));
            Executor executor = Run(top);
            executor.QueueEvent("A");
            WaitFor(() => executor.CurrentActiveStates[top] == y);
            executor.QueueEvent("B");
            WaitFor(() => executor.CurrentActiveStates[top] == outside);
            Assert.Equal(new[] { "-on" }, Logged());
        }

        /// <summary>
        /// With open true, E takes first: its guard holds, so it wins over the earlier unguarded
        /// fallback, over closed whose guard is false, and over second, added later. After open
        /// turns false and BACK returns to s, no guard holds and E falls through to fallback.
        /// </summary>
        [Fact]
        public void AHoldingGuardWinsOverTheUnguardedFallbackRegisteredFirst()
        {
            bool open = true;
            State s = new State(), fallback = new State(), closed = new State(), first = new State(), second = new State();
            Machine top = Tree(s, fallback, closed, first, second);
            top.Transitions.Add(new Transition(State.DefaultState, s));
            top.Transitions.Add(new Transition(s, fallback, "E"));
            top.Transitions.Add(Guarded(s, closed, "E", () => false));
            top.Transitions.Add(Guarded(s, first, "E", () => open));
            top.Transitions.Add(Guarded(s, second, "E", () => open));
            top.Transitions.Add(new Transition(first, s, "BACK"));
            Executor executor = Run(top);
            executor.QueueEvent("E");
            WaitFor(() => executor.CurrentActiveStates[top] == first);
            open = false;
            executor.QueueEvent("BACK");
            executor.QueueEvent("E");
            WaitFor(() => executor.CurrentActiveStates[top] == fallback);
        }

        /// <summary>
        /// CANCEL leads into j. Of j's ways out, the one triggered by CANCEL is taken with no
        /// further event queued, rather than the OTHER-triggered one or the untriggered plain added
        /// after it.
        /// </summary>
        [Fact]
        public void AJunctionIsLeftAtOnceByAWayOutTriggeredByTheEventThatLedIn()
        {
            State s = new State(), other = new State(), triggered = new State(), plain = new State();
            TransitionJunction j = new TransitionJunction();
            Machine top = Tree(s, j, other, triggered, plain);
            top.Transitions.Add(new Transition(State.DefaultState, s));
            top.Transitions.Add(new Transition(s, j, "CANCEL"));
            top.Transitions.Add(Guarded(j, other, "OTHER", () => true));
            top.Transitions.Add(Guarded(j, triggered, "CANCEL", () => true));
            top.Transitions.Add(new Transition(j, plain));
            Executor executor = Run(top);
            executor.QueueEvent("CANCEL");
            WaitFor(() => executor.CurrentActiveStates[top] == triggered);
        }

        /// <summary>
        /// Entering started sends Start to t1 alone and broadcasts PING. PING moves m to pinged and
        /// m2 to w2. Only t1 is started, so after its 50 ms DueTime only "t1" is logged; the 300 ms
        /// sleep would let t2 time out too had it been started.
        /// </summary>
        [Fact]
        public void ATargetedEventReachesOneMachineAndANamedOneEvery()
        {
            TimerStateMachine t1 = new TimerStateMachine(), t2 = new TimerStateMachine();
            t1.DueTime = t2.DueTime = 50;
            t1.TimeoutActions.Add(Mark("t1"));
            t2.TimeoutActions.Add(Mark("t2"));
            State idle = new State(), started = new State(), pinged = new State(), w = new State(), w2 = new State();
            Machine m = Tree(idle, started, pinged), m2 = Tree(w, w2);
            m.Transitions.Add(new Transition(State.DefaultState, idle));
            m.Transitions.Add(new Transition(idle, started, "GO"));
            m.Transitions.Add(new Transition(started, pinged, "PING"));
            m2.Transitions.Add(new Transition(State.DefaultState, w));
            m2.Transitions.Add(new Transition(w, w2, "PING"));
            started.EntryActions.Add(new TriggerEventAction(t1, TimerTriggerEvents.Start));
            started.EntryActions.Add(new TriggerEventAction("PING"));
            Executor executor = Run(t1, t2, m, m2);
            executor.QueueEvent("GO");
            WaitFor(() => executor.CurrentActiveStates[m] == pinged && executor.CurrentActiveStates[m2] == w2);
            WaitFor(() => Logged().Length == 1);
            Thread.Sleep(300);
            Assert.Equal(new[] { "t1" }, Logged());
        }

        /// <summary>
        /// Traced: ARM starts the 1000 ms timer and STOP stops it in its transition action, so
        /// nothing is logged by 1300 ms. ARM at 0 ms and again near 600 ms re-enter armed through
        /// the self-transition, so the timer restarts. At about 1200 ms nothing has fired yet, and
        /// the timeout follows about 1000 ms after the second ARM.
        /// </summary>
        [Fact]
        public void ATimerRunsItsTimeoutActionsUnlessStoppedAndAStartRestartsIt()
        {
            TimerStateMachine timer = new TimerStateMachine();
            timer.DueTime = 1000;
            timer.TimeoutActions.Add(Mark("timeout"));
            State idle = new State(), armed = new State();
            Machine m = Tree(idle, armed);
            m.Transitions.Add(new Transition(State.DefaultState, idle));
            m.Transitions.Add(new Transition(idle, armed, "ARM"));
            m.Transitions.Add(new Transition(armed, armed, "ARM"));
            Transition stop = new Transition(armed, idle, "STOP");
            stop.TransitionActions.Add(new TriggerEventAction("stop", timer, TimerTriggerEvents.Stop));
            m.Transitions.Add(stop);
            armed.EntryActions.Add(new TriggerEventAction(timer, TimerTriggerEvents.Start));
            Executor executor = Run(timer, m);
            executor.QueueEvent("ARM");
            executor.QueueEvent("STOP");
            Thread.Sleep(1300);
            Assert.Empty(Logged());
            executor.QueueEvent("ARM");
            Thread.Sleep(600);
            executor.QueueEvent("ARM");
            Thread.Sleep(600);
            Assert.Empty(Logged());
            WaitFor(() => Logged().Length == 1);
        }

        /// <summary>
        /// The command blocks on gate on the WORKER thread, yet the executor still handles GO and
        /// reaches b. gate.Set at the end releases the worker.
        /// </summary>
        [Fact]
        public void ACommandRunsOnItsEnvironmentsThreadWhileTheExecutorGoesOn()
        {
            AsynchronousEnvironment worker = new AsynchronousEnvironment();
            ManualResetEvent gate = new ManualResetEvent(false);
            string thread = null;
            State a = new State(), b = new State();
            Machine m = Tree(a, b);
            m.Transitions.Add(new Transition(State.DefaultState, a));
            m.Transitions.Add(new Transition(a, b, "GO"));
            a.EntryActions.Add(new CommandAction(worker, new DelegateCommand("block", delegate
            {
                thread = Thread.CurrentThread.Name;
                gate.WaitOne();
            })));
            worker.Start("WORKER");
            Executor executor = Run(m);
            // GO is queued only after the command has started and is blocked.
            WaitFor(() => thread != null);
            executor.QueueEvent("GO");
            WaitFor(() => executor.CurrentActiveStates[m] == b);
            Assert.Equal("WORKER", thread);
            gate.Set();
        }

        /// <summary>
        /// This CommandAction is built without an environment, yet its exception is expected on
        /// env, the environment Run gives the executor.
        /// </summary>
        [Fact]
        public void AnExceptionInACommandRaisesUnhandledEnvironmentException()
        {
            Exception thrown = new InvalidOperationException(), caught = null;
            env.UnhandledEnvironmentException += (sender, e) => caught = e.Exception;
            State a = new State();
            Machine m = Tree(a);
            m.Transitions.Add(new Transition(State.DefaultState, a));
            a.EntryActions.Add(new CommandAction(new DelegateCommand("fail", delegate { throw thrown; })));
            Run(m);
            WaitFor(() => caught == thrown);
        }

        /// <summary>
        /// Before Run, an executor reports null for a machine. After startup, top reports leaf, two
        /// levels down, not on or run. Force then puts top in other, where only GO leads to next,
        /// so reaching next shows the executor works from the written state.
        /// </summary>
        [Fact]
        public void CurrentActiveStatesGivesTheInnermostStateAndTakesAWrite()
        {
            State leaf = new State(), other = new State(), next = new State();
            Machine run = Tree(leaf), on = Tree(run), top = Tree(on, other, next);
            top.Transitions.Add(new Transition(State.DefaultState, leaf));
            top.Transitions.Add(new Transition(other, next, "GO"));
            Executor executor = new Executor();
            Assert.Null(executor.CurrentActiveStates[top]);
            executor = Run(top);
            WaitFor(() => executor.CurrentActiveStates[top] == leaf);
            executor.Force(top, other);
            executor.QueueEvent("GO");
            WaitFor(() => executor.CurrentActiveStates[top] == next);
        }
    }
}
