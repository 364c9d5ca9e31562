using System;
using System.Collections.Generic;
using System.Threading;

namespace StateMachine
{
    /// <summary>
    /// Runs the top-level machines in StateMachines on its own thread, started by Start. Events
    /// are queued from any thread and handled one at a time to completion: an event raised while
    /// one is handled waits its turn. An event by name goes to every machine in the order of
    /// StateMachines.
    /// </summary>
    public class AsynchronousExecutor
    {
        private StateMachineEnvironment environment;
        private List<StateMachine> stateMachines = new List<StateMachine>();
        private Queue<Action> queue = new Queue<Action>();
        private Thread thread;
        // Built on start: the transitions of every tree by their source, and the transition out
        // of State.DefaultState of each top-level machine.
        private Dictionary<State, List<Transition>> transitions = new Dictionary<State, List<Transition>>();
        private Dictionary<StateMachine, Transition> initialTransitions = new Dictionary<StateMachine, Transition>();

        /// <summary>
        /// The active innermost state of each top-level machine. A write here moves the machine
        /// to that state without running any action.
        /// </summary>
        protected ActiveStateTable currentActiveStates = new ActiveStateTable();

        /// <summary>
        /// The default environment: it runs CommandActions given no environment, it is handed to
        /// DelegateActions, and it reports exceptions thrown on the executor's thread.
        /// </summary>
        public StateMachineEnvironment Environment
        {
            get { return environment; }
            set
            {
                environment = value;
                environment.Executor = this;
            }
        }

        public void AddEnvironment(StateMachineEnvironment environment)
        {
            environment.Executor = this;
        }

        public List<StateMachine> StateMachines
        {
            get { return stateMachines; }
        }

        public ActiveStateTable CurrentActiveStates
        {
            get { return currentActiveStates; }
        }

        /// <summary>
        /// Queues an event for every machine; callable from any thread.
        /// </summary>
        public void QueueEvent(string eventName)
        {
            TriggerEvent triggerEvent = new TriggerEvent(eventName);
            Post(delegate { Handle(null, triggerEvent); });
        }

        /// <summary>
        /// Takes the transition out of State.DefaultState of each machine, then handles the
        /// queued events, on a new thread.
        /// </summary>
        public void Start(string threadName)
        {
            thread = new Thread(Run);
            thread.Name = threadName;
            thread.IsBackground = true;
            thread.Start();
        }

        internal void QueueEvent(StateMachine target, TriggerEvent triggerEvent)
        {
            Post(delegate { Handle(target, triggerEvent); });
        }

        internal void Post(Action work)
        {
            lock (queue)
            {
                queue.Enqueue(work);
                Monitor.Pulse(queue);
            }
        }

        internal void RunActions(List<StateMachineAction> actions, TriggerEvent triggerEvent)
        {
            foreach (StateMachineAction action in actions)
            {
                action.Execute(this, triggerEvent);
            }
        }

        private void Run()
        {
            Execute(Initialize);
            while (true)
            {
                Action work;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(queue);
                    }
                    work = queue.Dequeue();
                }
                Execute(work);
            }
        }

        private void Execute(Action work)
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                environment.OnUnhandledEnvironmentException(ex);
            }
        }

        private void Initialize()
        {
            foreach (StateMachine machine in stateMachines)
            {
                Collect(machine, machine);
            }
            foreach (StateMachine machine in stateMachines)
            {
                Transition initial;
                if (initialTransitions.TryGetValue(machine, out initial))
                {
                    Take(machine, initial, null);
                }
            }
            Complete();
        }

        private void Collect(StateMachine top, StateMachine machine)
        {
            foreach (State state in machine.States)
            {
                state.Parent = machine;
                StateMachine composite = state as StateMachine;
                if (composite != null)
                {
                    Collect(top, composite);
                }
            }
            foreach (Transition transition in machine.Transitions)
            {
                if (transition.Source == State.DefaultState)
                {
                    if (!initialTransitions.ContainsKey(top))
                    {
                        initialTransitions[top] = transition;
                    }
                    continue;
                }
                List<Transition> list;
                if (!transitions.TryGetValue(transition.Source, out list))
                {
                    list = new List<Transition>();
                    transitions[transition.Source] = list;
                }
                list.Add(transition);
            }
        }

        private void Handle(StateMachine target, TriggerEvent triggerEvent)
        {
            if (target != null)
            {
                Dispatch(target, triggerEvent);
            }
            else
            {
                foreach (StateMachine machine in stateMachines)
                {
                    Dispatch(machine, triggerEvent);
                }
            }
            Complete();
        }

        /// <summary>
        /// Looks from the active innermost state outwards for a transition on the event, or else
        /// an event action, and takes the first found.
        /// </summary>
        private void Dispatch(StateMachine machine, TriggerEvent triggerEvent)
        {
            TimerStateMachine timer = machine as TimerStateMachine;
            if (timer != null)
            {
                timer.Trigger(this, triggerEvent);
                return;
            }

            for (State state = currentActiveStates[machine]; state != null; state = state.Parent)
            {
                Transition transition = Select(state, triggerEvent.Name, false);
                if (transition != null)
                {
                    Take(machine, transition, triggerEvent);
                    return;
                }
                if (state.RunEventActions(this, triggerEvent))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Takes the transitions without an event whose guards hold, in every machine, until none
        /// is left: out of a junction rested in, or out of a plain state.
        /// </summary>
        private void Complete()
        {
            bool moved = true;
            while (moved)
            {
                moved = false;
                foreach (StateMachine machine in stateMachines)
                {
                    for (State state = currentActiveStates[machine]; state != null; state = state.Parent)
                    {
                        Transition transition = Select(state, null, true);
                        if (transition != null)
                        {
                            Take(machine, transition, null);
                            moved = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The transition out of source that matches: its event is eventName, or it has none and
        /// withoutEvent is set. The first whose guard holds wins, else the first unguarded one.
        /// </summary>
        private Transition Select(State source, string eventName, bool withoutEvent)
        {
            List<Transition> list;
            if (!transitions.TryGetValue(source, out list))
            {
                return null;
            }

            Transition unguarded = null;
            foreach (Transition transition in list)
            {
                bool matches = (transition.EventName == null) ? withoutEvent : transition.EventName == eventName;
                if (!matches)
                {
                    continue;
                }
                if (transition.Condition == null)
                {
                    if (unguarded == null)
                    {
                        unguarded = transition;
                    }
                }
                else if (transition.Condition.Evaluate())
                {
                    return transition;
                }
            }
            return unguarded;
        }

        /// <summary>
        /// Leaves the active states inside-out up to the least common ancestor of source and
        /// target, runs the transition actions, then enters the states down to the target
        /// outside-in. A source that is its own target is left and entered again.
        /// </summary>
        private void Take(StateMachine machine, Transition transition, TriggerEvent triggerEvent)
        {
            State target = transition.Target;
            StateMachine ancestor = CommonAncestor(transition.Source, target);
            if (ancestor == null)
            {
                ancestor = machine;
            }

            for (State state = currentActiveStates[machine]; state != null && state != ancestor; state = state.Parent)
            {
                RunActions(state.ExitActions, triggerEvent);
                StateMachine composite = state as StateMachine;
                if (composite != null)
                {
                    composite.CurrentState = null;
                }
            }

            RunActions(transition.TransitionActions, triggerEvent);

            List<State> path = new List<State>();
            for (State state = target; state != null && state != ancestor; state = state.Parent)
            {
                path.Insert(0, state);
            }
            currentActiveStates[machine] = target;
            foreach (State state in path)
            {
                if (state.Parent != null)
                {
                    state.Parent.CurrentState = state;
                }
                RunActions(state.EntryActions, triggerEvent);
            }

            if (target is TransitionJunction)
            {
                Transition next = Select(target, (triggerEvent != null) ? triggerEvent.Name : null, true);
                if (next != null)
                {
                    Take(machine, next, triggerEvent);
                }
            }
        }

        /// <summary>
        /// The innermost machine holding both states, not counting either state itself.
        /// </summary>
        private static StateMachine CommonAncestor(State source, State target)
        {
            for (StateMachine ancestor = source.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                for (State state = target.Parent; state != null; state = state.Parent)
                {
                    if (state == ancestor)
                    {
                        return ancestor;
                    }
                }
            }
            return null;
        }
    }
}
