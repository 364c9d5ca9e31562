/*
 * Builds the thermocycler's hierarchical state machine: the top-level tc machine holds boot, on,
 * forceShutdown and criticalError. Inside on are the load/unload states and a protocol run that
 * fetches instructions, sets temperatures, polls until each is reached, runs wait timers, pauses
 * and resumes. Two more machines are wired alongside it. One is a progress monitor that
 * periodically saves run state and checks vacuum. The other is a sensor monitor that reads sensors
 * every second while on is active. Junction states branch on env.CurrentInstruction and on the
 * context's abort and pause flags, and most hardware work is done by env calls inside entry, exit
 * and transition actions.
 */
using System;
using StateMachine;
using System.Threading;

namespace GardeMex
{
    public partial class TCExecutor : AsynchronousExecutor
    {
        /// <summary>
        /// Only adds states, transitions, actions and timer settings; every env call and QueueEvent
        /// sits inside a delegate, so nothing runs until the machines receive events.
        /// </summary>
        void WireTC()
        {
            // States are added to their containers before the transitions that name them; the
            // DefaultState transition below makes boot the initial state of tc.
            tc.States.Add(boot);
            tc.States.Add(on);
            tc.States.Add(forceShutdown);            
            tc.States.Add(criticalError);            

            on.States.Add(loaded);

            on.States.Add(unloading);

            on.States.Add(unloaded);

            on.States.Add(loading);

            on.States.Add(unloadingError);

            on.States.Add(loadingError);

            
            on.States.Add(protocolRunningState);
            
            
            

            tc.Transitions.Add(new Transition(
                StateMachine.State.DefaultState, boot));

            // bootDone and BootDoneWithResumePending both lead to unloaded, so the wiring here
            // treats a pending resume the same as a plain boot.
            Transition t = new Transition(boot, unloaded, bootDone);
            tc.Transitions.Add(t);
            tc.Transitions.Add(
                    new Transition(
                        boot,
                        unloaded,
                        TCEvents.BootDoneWithResumePending));

            // A majorError from boot or from on ends in forceShutdown, whose entry action frees
            // the environment; shutdownDone then moves it to criticalError.
            tc.Transitions.Add(new Transition(boot, forceShutdown, majorError));



            t = new Transition(on, forceShutdown, majorError);
            t.TransitionActions.Add(new CommandAction(new DelegateCommand("Thermal cycles completed", delegate() { })));
            tc.Transitions.Add(t);



            tc.Transitions.Add(new Transition(forceShutdown, criticalError, shutdownDone));

            forceShutdown.EntryActions.Add(new CommandAction(new DelegateCommand("force shutdown",
                 delegate
                 {
                     env.Free();
                 })));

            // Unload cycle: unloadDone reaches unloaded, unloadError parks in unloadingError, and
            // a later unload event retries by re-entering unloading and calling env.Unload again.
            on.Transitions.Add(new Transition(unloading, unloaded, unloadDone));
            on.Transitions.Add(new Transition(unloading, unloadingError, unloadError));
            on.Transitions.Add(new Transition(unloadingError, unloading, unload));

            // Load cycle: both loadError and loadBarcodeError land in loadingError, from which
            // either unload or load can be retried.
            on.Transitions.Add(new Transition(unloaded, loading, TCEvents.Load));
            on.Transitions.Add(new Transition(loading, loaded, loadDone));
            on.Transitions.Add(new Transition(loading, loadingError, loadError));
            on.Transitions.Add(new Transition(loading, loadingError, loadBarcodeError));            
            on.Transitions.Add(new Transition(loadingError, unloading, unload));
            on.Transitions.Add(new Transition(loadingError, loading, load));
            on.Transitions.Add(new Transition(loaded, unloading, unload));

            // A Load request while already loaded, or an Unload while already unloaded, is
            // answered with its completion event. No transition is taken, so no env.Load or
            // env.Unload call is made.
            loaded.AddEventAction(TCEvents.Load, new TriggerEventAction(TCEvents.LoadDone));

            unloaded.AddEventAction(TCEvents.Unload, new TriggerEventAction(TCEvents.UnloadDone));

            // Each of these entry actions starts the hardware step, and its completion comes back
            // as the events wired above, such as bootDone, loadDone and unloadDone.
            boot.EntryActions.Add(new CommandAction(new DelegateCommand("Boot", new DelegateCommandHandler(env.Boot))));
          
            unloading.EntryActions.Add(
                new CommandAction(
                    new DelegateCommand("Unload", new DelegateCommandHandler(env.Unload))));

            loading.EntryActions.Add(
                new CommandAction(
                    new DelegateCommand("Load", new DelegateCommandHandler(env.Load))));

            // **************
            // protocol run 
            // **************

               protocolRunningState.States.Add(readInstructionState);

               protocolRunningState.States.Add(waitInstructionState);

               protocolRunningState.States.Add(settingTemperatureState);

               protocolRunningState.States.Add(readingTemperatureState);


               // Junction states hold no work of their own; they exist so the outgoing
               // transitions' conditions can pick the next state.
               protocolRunningState.States.Add(resumingJunction);
               protocolRunningState.States.Add(resumingTC);               
               protocolRunningState.States.Add(instructionDoneJunction);
               protocolRunningState.States.Add(instructionReadJunction);
               protocolRunningState.States.Add(temperatureJunction);
               protocolRunningState.States.Add(temperatureReadJunction);

               protocolRunningState.States.Add(loadingCurrentTCState);
               protocolRunningState.States.Add(protocolIdle);

               protocolRunningState.States.Add(holdingTemp);

            // Every 10000 ms this timer's timeout queues SaveTCState, which drives the progress
            // monitor further down.
            progressTimer = new TimerStateMachine();
            progressTimer.Name = "PROGRESS_MONITOR_INSTRUCTION";
            progressTimer.DueTime = 10000;

            setTemperatureTimerWatchdog = new TimerStateMachine();
            setTemperatureTimerWatchdog.Name = "SET_TEMPERATURE_WATCHDOG_TIMER";
            // 120000 ms is 2 minutes allowed to reach a set temperature, until the software
            // configuration's WaitTemperatureTimeOutSecs is loaded at boot.
            setTemperatureTimerWatchdog.DueTime = 120000;

            // LoadInstruction starts a run from loaded. readInstructionState asks env for the next
            // instruction, which is answered with instructionEvent or NoInstruction.
            on.Transitions.Add(new Transition(loaded, readInstructionState, TCEvents.LoadInstruction));
            readInstructionState.EntryActions.Add(new CommandAction(new DelegateCommand("Load Next Instruction", new DelegateCommandHandler(this.env.LoadNextInstruction))));

            // The junction branches on the instruction's runtime type; an instruction that is
            // neither a SetTemperatureInstruction nor a WaitInstruction satisfies neither
            // condition below.
            protocolRunningState.Transitions.Add(new Transition(readInstructionState, instructionReadJunction, instructionEvent));

            Transition tt = new Transition(instructionReadJunction, settingTemperatureState);
                tt.Condition = new DelegateCondition(
                    delegate()
                    {
                        return (this.env.CurrentInstruction as SetTemperatureInstruction) != null;
                    });

            protocolRunningState.Transitions.Add(tt);

            tt = new Transition(instructionReadJunction, waitInstructionState);
            tt.Condition = new DelegateCondition(
                delegate()
                {
                    return this.env.CurrentInstruction as WaitInstruction != null;
                });
            protocolRunningState.Transitions.Add(tt);

               settingTemperatureState.EntryActions.Add(
                   new CommandAction(new DelegateCommand("Setting Temperature",
                       delegate()
                       {
                           // The direct cast relies on the junction condition that routes here
                           // only for a SetTemperatureInstruction.
                           SetTemperatureInstruction instr = (SetTemperatureInstruction)this.env.CurrentInstruction;

                           // The calibrated value is stored on the instruction because the
                           // tolerance check after each reading compares against it, not against
                           // the raw Temperature.
                           instr.CalibratedTemperature =
                               this.context.HardwareConfiguration.GetCalibratedTemperature(instr.Temperature);
                           this.env.SetTemperature((decimal)instr.CalibratedTemperature, (decimal)instr.RampRate);

                           // A failed save is only logged; the set-temperature command has already
                           // been issued and the run continues.
                           try
                           {
                               this.env.SaveTCState();
                           }
                           catch (Exception ex)
                           {
                               Logger.Log.AppendError("Unable to save tc state: " + ex.Message);
                           }
                       })));

            // After SetTemperatureDone, an instruction with Wait goes to temperature polling and
            // starts the watchdog; the other transition out of temperatureJunction has no
            // condition.
            protocolRunningState.Transitions.Add(new Transition(settingTemperatureState, temperatureJunction, TCEvents.SetTemperatureDone));            

            Transition temperatureWaitTransition = new Transition(temperatureJunction, readingTemperatureState);
            temperatureWaitTransition.Condition = new DelegateCondition(
                delegate() { return (this.env.CurrentInstruction as SetTemperatureInstruction).Wait; });
            protocolRunningState.Transitions.Add(temperatureWaitTransition);

            protocolRunningState.Transitions.Add(new Transition(
              temperatureJunction,
              instructionDoneJunction));


            readingTemperatureState.EntryActions.Add(
                   new CommandAction(new DelegateCommand("Reading Temperature",
                       delegate()
                       {
                           // The 200 ms sleep runs before every reading, so the polling loop reads
                           // at most five times a second.
                           Thread.Sleep(200);
                           this.env.ReadTemperature();
                       })));

            // temperatureReadJunction has three ways out: back to reading while off tolerance, to
            // protocolIdle on abort or pause, or the unconditional path to
            // instructionDoneJunction, which stops the watchdog.
            protocolRunningState.Transitions.Add(
                tt = new Transition(
                    readingTemperatureState,
                    temperatureReadJunction,
                    TCEvents.ReadTemperatureDone));

            Transition temperatureReachedTransition;
              protocolRunningState.Transitions.Add(
                temperatureReachedTransition = new Transition(
                    temperatureReadJunction,
                    instructionDoneJunction));


            protocolRunningState.Transitions.Add(
                    tt = new Transition(
                        temperatureReadJunction,
                        readingTemperatureState));

            tt.Condition = new DelegateCondition(
                delegate()
                {
                    SetTemperatureInstruction si = this.env.CurrentInstruction as SetTemperatureInstruction;

                    // Example: calibrated 95.0, current 94.2, tolerance 0.5 gives a difference of
                    // 0.8, which is above tolerance, so the temperature is read again; at 94.6 the
                    // difference is 0.4 and this condition is false.
                    return Math.Abs((decimal)si.CalibratedTemperature - this.env.CurrentTemperature.Value) > env.TemperatureTolerance;
                });

               protocolRunningState.Transitions.Add(
                    tt = new Transition(
                        temperatureReadJunction,
                        protocolIdle));

               tt.Condition = new DelegateCondition(
                   delegate()
                   {
                       return context.IsAbortRequested || context.IsPauseRequested;
                   });

               // The same abort/pause condition is also attached to readingTemperatureState
               // itself, with no event, besides the check at the junction.
               protocolRunningState.Transitions.Add(
                    tt = new Transition(
                        readingTemperatureState,
                        protocolIdle));

               tt.Condition = new DelegateCondition(
                   delegate()
                   {
                       return context.IsAbortRequested || context.IsPauseRequested;
                   });

            // A wait instruction starts env's wait timer; WaitDone finishes the instruction.
            waitInstructionState.EntryActions.Add(
                   new CommandAction(new DelegateCommand("Setting Timer",
                       delegate()
                       {
                           this.env.StartWaitTimer();
                       })));

              protocolRunningState.Transitions.Add(new Transition(waitInstructionState, instructionDoneJunction, TCEvents.WaitDone));

              // PauseTC leaves the wait only if abort or pause is actually requested, and stops
              // the wait timer on the way to protocolIdle.
              tt = new Transition(waitInstructionState, protocolIdle, TCEvents.PauseTC);
              tt.Condition = new DelegateCondition(
                   delegate()
                   {
                       return context.IsAbortRequested || context.IsPauseRequested;
                   });

              tt.TransitionActions.Add(
                  new CommandAction(
                      new DelegateCommand("Stop timer",
                          delegate()
                          {
                              this.env.StopWaitTimer();
                          })));

              protocolRunningState.Transitions.Add(tt);                
                
            // Entering protocolIdle frees the environment and pauses the thermocycler; leaving it
            // marks the environment busy again. A further entry action added at the end of this
            // method also stops the temperature watchdog.
            protocolIdle.EntryActions.Add(
                   new CommandAction(new DelegateCommand("Pause TC",
                       delegate()
                       {
                           env.Free();
                           this.env.PauseTC();
                       })));

              protocolIdle.ExitActions.Add(new CommandAction(
                     new DelegateCommand("Protocol run resumed", delegate() { this.env.Busy(); })));

              // Aborting from idle goes straight to unloaded and clears the saved current
              // instruction, so a later resume has no instruction to restart.
              tt = new Transition(protocolIdle, unloaded, ProtocolEvents.ProtocolAborted);
              protocolRunningState.Transitions.Add(tt);

              tt.TransitionActions.Add(new CommandAction(new DelegateCommand("Abort TC protocol",
                  delegate()
                  {
                      context.TcState.CurrentInstruction = null;
                  })));

            // ResumeTC calls env.ResumeTC. A LoadError or LoadBarcodeError while resuming returns
            // to idle, and TCResumed continues at resumingJunction.
            tt = new Transition(protocolIdle, resumingTC, TCEvents.ResumeTC);

            tt.TransitionActions.Add(
                new CommandAction(new DelegateCommand("Resume TC",
                       delegate()
                       {
                           this.env.ResumeTC();
                       })));

            protocolRunningState.Transitions.Add(tt);

            tt = new Transition(resumingTC, protocolIdle, TCEvents.LoadError);
            tt.TransitionActions.Add(
                new CommandAction(new DelegateCommand("Resume TC",
                   delegate()
                   {
                   })));
            protocolRunningState.Transitions.Add(tt);
            protocolRunningState.Transitions.Add(new Transition(resumingTC, protocolIdle, TCEvents.LoadBarcodeError));


            protocolRunningState.Transitions.Add(new Transition(resumingTC, resumingJunction, TCEvents.TCResumed));

            // A resumed SetTemperature with Wait goes back to polling and restarts the watchdog.
            // The is checks run before the cast, so a different instruction type yields false
            // instead of dereferencing null.
            tt = new Transition(resumingJunction, readingTemperatureState);
            tt.Condition = new DelegateCondition(
                delegate() { 
                
                    return 
                        this.env.CurrentInstruction is SetTemperatureInstruction && 
                        (this.env.CurrentInstruction as SetTemperatureInstruction).Wait; 
                });

            tt.TransitionActions.Add(new TriggerEventAction("Triggering Thermocyler watchdog timer start", this.setTemperatureTimerWatchdog, TimerTriggerEvents.Start));            
            protocolRunningState.Transitions.Add(tt);

            // A resumed WaitInstruction goes back to waiting only if SleepTimerDueSecs is above
            // zero. With zero left, or for any other instruction, the resume continues on the
            // unconditional transition to instructionDoneJunction.
            tt = new Transition(resumingJunction, waitInstructionState);
            tt.Condition = new DelegateCondition(
                delegate()
                {
                    return this.env.CurrentInstruction is WaitInstruction && this.env.SleepTimerDueSecs > 0;
                });
            protocolRunningState.Transitions.Add(tt);

            tt = new Transition(resumingJunction, instructionDoneJunction);
            protocolRunningState.Transitions.Add(tt);

            // Closing the loop: each finished instruction re-enters readInstructionState, so the
            // run steps through instructions until NoInstruction.
            tt = new Transition(instructionDoneJunction, readInstructionState);            
            protocolRunningState.Transitions.Add(tt);


            // Without a holding temperature, NoInstruction takes a transition on on to unloading,
            // which leaves the run and fires its exit actions.
            tt = new Transition(readInstructionState, unloading, TCEvents.NoInstruction);
               tt.Condition = new DelegateCondition(
                        delegate()
                                {
                                    return !this.context.CurrentProtocol.HoldingTemperature.HasValue;
                                });
               on.Transitions.Add(tt);


            // With a holding temperature, the run ends in holdingTemp. Its entry sets that
            // temperature with ramp rate 1 and queues ProtocolEnded, and SetTemperatureDone then
            // returns to loaded, outside the run.
            tt = new Transition(readInstructionState, holdingTemp, TCEvents.NoInstruction);
               tt.Condition = new DelegateCondition(
                        delegate()
                                {
                                    return this.context.CurrentProtocol.HoldingTemperature.HasValue;
                                });
               protocolRunningState.Transitions.Add(tt);

               holdingTemp.EntryActions.Add(
                   new CommandAction(
                       new DelegateCommand("Set holding temp",
                           delegate()
                           {
                               this.env.SetTemperature(this.context.CurrentProtocol.HoldingTemperature.Value, 1);
                               QueueEvent(TCEvents.ProtocolEnded);
                           })));

               on.Transitions.Add(new Transition(holdingTemp, loaded, TCEvents.SetTemperatureDone));

            protocolRunningState.ExitActions.Add(
                new CommandAction(
                    new DelegateCommand("Run exit", 
                        delegate() {
                            // With a holding temperature the instrument stays loaded so the
                            // temperature can be held, and the record is kept for the hold.
                            if (!this.context.CurrentProtocol.HoldingTemperature.HasValue)
                            {
                                // Unloading and clearing the record happen only without a holding
                                // temperature; the free, resume reset and monitor stop below run
                                // on every exit.
                                this.env.Unload();
                                this.env.ClearRecord();
                            }

                            this.env.Free();

                            // Clearing ProtocolToResume and ResumedTcstate on exit means a resume
                            // is used for at most one run.
                            if (this.context.ProtocolToResume)
                            {
                                this.context.ProtocolToResume = false;
                                this.context.ResumedTcstate = null;
                            }

                            // Stopping the progress monitor here pairs with the
                            // StartProgressMonitor queued by the run's entry action below.
                            QueueEvent(TCEvents.StopProgressMonitor);
                        })));

            protocolRunningState.EntryActions.Add(
                new CommandAction(
                    new DelegateCommand("Run entry",
                        delegate() {
                            // Run entry marks the environment busy and starts the progress
                            // monitor, which then saves state and checks vacuum while the run
                            // lasts.
                            this.env.Busy();
                            QueueEvent(TCEvents.StartProgressMonitor);
                        })));

            progressTimer.TimeoutActions.Add(
                new TriggerEventAction(
                    TCEvents.SaveTCState));

            // The sensor monitor runs only while on is active: entering on starts it and leaving
            // on stops it.
            on.EntryActions.Add(new TriggerEventAction(monitor, startMonitor));
            on.ExitActions.Add(new TriggerEventAction(monitor, stopMonitor));

            // Progress monitor cycle: Off until StartProgressMonitor, then Idle starts the 10 s
            // timer. Its timeout queues SaveTCState, which moves to Save, and TCStateSaved returns
            // to Idle and restarts the timer. StopProgressMonitor from either inner state returns
            // to Off and stops the timer.
            progressMonitorOff = new State();
            progressMonitorSave = new State();
            progressMonitorIdle = new State();

            progressMonitor.States.Add(progressMonitorOff);
            progressMonitor.States.Add(progressMonitorOn);

            progressMonitorOn.States.Add(progressMonitorSave);
            progressMonitorOn.States.Add(progressMonitorIdle);

            progressMonitor.Transitions.Add(new Transition(State.DefaultState, progressMonitorOff));
            progressMonitor.Transitions.Add(new Transition(progressMonitorOff, progressMonitorIdle, TCEvents.StartProgressMonitor));                                    
            progressMonitor.Transitions.Add(new Transition(progressMonitorOn, progressMonitorOff, TCEvents.StopProgressMonitor));
            progressMonitor.Transitions.Add(new Transition(progressMonitorSave, progressMonitorIdle, TCEvents.TCStateSaved));
            progressMonitor.Transitions.Add(new Transition(progressMonitorIdle, progressMonitorSave, TCEvents.SaveTCState));

            progressMonitorSave.EntryActions.Add(new CommandAction(new DelegateCommand("Save TC Running State",
                delegate()
                {
                    DateTime now = DateTime.Now;

                    // Saves are throttled to one per 60 s even though the timer ticks every 10 s.
                    // For example, at 30 s since the last save nothing is written and TCStateSaved
                    // is queued at once. In the saving branch no TCStateSaved is queued here, so
                    // the return to Idle waits for that event to be raised outside this method.
                    if ((now - context.LastSaveTcStateTime).TotalSeconds >= 60)
                    {
                        env.SaveTCState();
                        context.LastSaveTcStateTime = now;
                    }
                    else
                    {
                        QueueEvent(TCEvents.TCStateSaved);
                    }

                    if (!IsVacuumDisabled && !context.IsAbortRequested && CurrentActiveStates[tc] != protocolIdle)
                    {
                        // protocolIdle (paused, or a resume whose load failed) and an aborting run
                        // have released the chip.
                        // A reading above VacuumThreshold counts as vacuum loss. The error is
                        // added once, on the second such tick. VacuumErrorCount is never reset
                        // here, so later ticks add nothing.
                        if (context.CurrentVacuum > context.VacuumThreshold)
                        {
                            // Example: the first reading above threshold makes the count 1 and
                            // adds nothing; the second makes it 2 and adds the error.
                            context.VacuumErrorCount += 1;

                            if (context.VacuumErrorCount == 2)
                            {
                                context.Errors.Add("Vacuum dropped below recommended threshold while the protocol was running");
                            }
                        }
                    }

                })));

            progressMonitorIdle.EntryActions.Add(new TriggerEventAction(progressTimer, TimerTriggerEvents.Start));
            progressMonitorOn.ExitActions.Add(new TriggerEventAction(progressTimer, TimerTriggerEvents.Stop));

               // Sensor monitor cycle: Idle starts the 1000 ms timer, and its timeout queues
               // MonitorRead. Reading calls env.Monitor and queues UpdateStatus, and
               // monitorReadDone returns to Idle to restart the timer. This method does not raise
               // monitorReadDone itself.
               monitorTimer = new TimerStateMachine();
               monitorTimer.Name = "MONITOR_TIMER";
               monitorTimer.DueTime = 1000;

               monitorOn = new StateMachine.StateMachine();
               monitorOn.Name = "TC_MONITOR_ON";

               monitorOff = new State("MONITOR_OFF");
               monitorReading = new State("MONITOR_READING");
               monitorIdle = new State("MONITOR_IDLE");

               monitor.States.Add(monitorOff);
               monitor.States.Add(monitorOn);

               monitorOn.States.Add(monitorReading);
               monitorOn.States.Add(monitorIdle);

               monitor.Transitions.Add(new Transition(
                   StateMachine.State.DefaultState,
                   monitorOff));

               monitor.Transitions.Add(new Transition(monitorOff, monitorIdle, startMonitor));
               monitor.Transitions.Add(new Transition(monitorOn, monitorOff, stopMonitor));
               monitorOn.Transitions.Add(new Transition(monitorReading, monitorIdle, monitorReadDone));
               monitorOn.Transitions.Add(new Transition(monitorIdle, monitorReading, monitorRead));

               monitorReading.EntryActions.Add(
                   new CommandAction(
                       new DelegateCommand("Read sensors", delegate() { this.env.Monitor(); QueueEvent(TCEvents.UpdateStatus); })));

               monitorTimer.TimeoutActions.Add(
                   new TriggerEventAction(
                       TCEvents.MonitorRead));

               monitorIdle.EntryActions.Add(
                   new TriggerEventAction(
                       monitorTimer, TimerTriggerEvents.Start));

               monitorOn.ExitActions.Add(
                   new TriggerEventAction(
                       monitorTimer, TimerTriggerEvents.Stop));

               // When the watchdog fires, it logs and stores the error, frees and pauses the
               // thermocycler, and queues MajorError. Because that event is taken from on, the run
               // ends in forceShutdown.
               setTemperatureTimerWatchdog.TimeoutActions.Add(
                   new CommandAction(new DelegateCommand("Set thermocycler error",
                       delegate()
                       {
                           // The message reports WaitTemperatureTimeOutMs from the configuration,
                           // not the timer's DueTime set above.
                           string msg = "Thermocycler was unable to reach temperature in less than " + context.QUAROTO.WaitTemperatureTimeOutMs.ToString() + " ms.";

                           Logger.Log.AppendError(msg);
                           context.LastErrorTitle = "Unable to reach temperature";
                           context.LastError = msg;
                           this.env.Free();
                           QueueEvent(TCEvents.UpdateStatus);
                           this.env.PauseTC();
                           QueueEvent(TCEvents.MajorError);                           
                       })));

               // The watchdog starts when a set-temperature wait begins and stops when the
               // temperature is reached, when the run exits and when it pauses. The off-tolerance
               // loop does not stop it, so it limits the total time spent polling for one
               // temperature.
               temperatureWaitTransition.TransitionActions.Add(new TriggerEventAction("Triggering Thermocyler watchdog timer start", this.setTemperatureTimerWatchdog, TimerTriggerEvents.Start));
               temperatureReachedTransition.TransitionActions.Add(new TriggerEventAction("Triggering Thermocyler watchdog timer stop", this.setTemperatureTimerWatchdog, TimerTriggerEvents.Stop));
               protocolRunningState.ExitActions.Add(new TriggerEventAction("Triggering Thermocyler watchdog timer stop", this.setTemperatureTimerWatchdog, TimerTriggerEvents.Stop));

               protocolIdle.EntryActions.Add(new TriggerEventAction("Triggering Thermocyler watchdog timer stop", this.setTemperatureTimerWatchdog, TimerTriggerEvents.Stop));
        }
    }
}
