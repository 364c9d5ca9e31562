/*
 * Builds the group-mode part of the thermocycler state machine. In group mode this instrument
 * either follows another one as a slave or drives a set of slave instruments as master. The method
 * registers sub-states under groupMode and masterMode, adds the transitions between them and
 * attaches entry, exit and transition actions. The master path runs: chip count selection, lock
 * acquisition, chip load and unload, protocol selection, loading, confirmation, parsing, running
 * and completion. Most verifying states poll the shared SlaveTC objects in
 * context.groupMaster.Slaves and this unit's own CurrentSlaveStatus, count the results against
 * context["ChipCount"], and post a success or error event through guiEnv.AppendEvent. On error
 * they store SlavesErrorList, SlavesErrorListIncludesMaster and SlavesErrorDescription in the
 * context, and the error screens and retry states read those keys back.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;

using StateMachine;

namespace GardeMex {
    /// <summary>
    /// Standard thermocycler state machine executor
    /// </summary>
    public partial class TCExecutor: StateMachine.AsynchronousExecutor {

        /// <summary>
        /// Only wires the state graph: it adds states, transitions and actions to existing state
        /// objects and runs none of the actions itself. Every action body below runs later, when
        /// the executor enters, leaves or crosses the state or transition it is attached to.
        /// </summary>
        public void WireGroupModeGUI() {

            // Internal transitions for main groupMode
            groupMode.States.Add(singleMode);
            // singleMode, slaveMode and masterMode are siblings inside groupMode, so transitions
            // between them are declared on groupMode. Transitions between the master sub-states
            // are declared on masterMode.
            groupMode.States.Add(slaveMode);
            groupMode.States.Add(masterMode);

            // Interal sub states of the slave mode
            slaveMode.States.Add(slaveModeScreen);

            // Interal sub states of the master mode
            masterMode.States.Add(selectChipCountScreen);
            // The states from here down to slavesDoneScreen form the master workflow. Several of
            // them (waiting for locks, loading, parsing and the verifying states) have entry
            // actions that block in polling loops with Thread.Sleep. Those loops end by posting an
            // event that drives the next transition.
            masterMode.States.Add(waitingForSlavesLock);
            masterMode.States.Add(unloadLoadSlavesScreen);
            masterMode.States.Add(slavesLockError);
            masterMode.States.Add(selectSlavesExperimentScreen);
            masterMode.States.Add(loadSlavesError);
            masterMode.States.Add(unloadSlavesError);
            masterMode.States.Add(verifyingSlavesLoadedState);
            masterMode.States.Add(verifyingSlavesUnloadedState);
            masterMode.States.Add(verifyingSlavesLoadedStateAfterError);
            masterMode.States.Add(verifyingSlavesUnloadedStateAfterError);
            masterMode.States.Add(slavesProtocolConfirmScreen);
            masterMode.States.Add(slavesProtocolCanceling);
            masterMode.States.Add(slavesProtocolCancelError);
            masterMode.States.Add(slavesLoadingProtocol);
            masterMode.States.Add(slavesParsingProtocol);
            masterMode.States.Add(verifyingSlavesProtocolLoadedError);
            masterMode.States.Add(verifyingSlavesProtocolLoaded);
            masterMode.States.Add(verifyingSlavesProtocolParsedError);
            masterMode.States.Add(verifyingSlavesProtocolParsed);
            masterMode.States.Add(slavesRunningScreen);
            masterMode.States.Add(waitingForSlavesProtocolDone);
            masterMode.States.Add(slavesDoneScreen);

            // Both quit states sit in groupMode, not in masterMode, so that transitions leaving
            // masterMode can target them. quitModeOnError leads into quitMode, which leads back to
            // singleMode.
            groupMode.States.Add(quitModeOnError);
            groupMode.States.Add(quitMode);

            // Group mode transtions
            groupMode.Transitions.Add(new StateMachine.Transition(
                StateMachine.State.DefaultState,
                singleMode
                )
            );

            // The target is slaveModeScreen, the only sub-state of slaveMode, not slaveMode
            // itself. EnterSlaveMode is honoured only while singleMode is active.
            groupMode.Transitions.Add(
                new Transition(
                    singleMode,
                    slaveModeScreen,
                    GUIEvents.EnterSlaveMode
                )
            );

            // The source is the slaveMode composite, so ExitSlaveMode returns to singleMode from
            // whatever slave sub-state is active.
            groupMode.Transitions.Add(
                new StateMachine.Transition(
                    slaveMode,
                    singleMode,
                    GUIEvents.ExitSlaveMode
                )
            );

            // In group mode, the user cannot request protocol to run while they are not"logged in"
            StateMachine.Transition  tr = new StateMachine.Transition(
                singleMode,
                selectChipCountScreen,
                GUIEvents.EnterMasterMode
            );
            // When context.IsLoggedIn is false, the condition blocks this transition and
            // EnterMasterMode leaves the machine in singleMode. The check runs each time the event
            // arrives, not once at wiring time.
            tr.Condition = new DelegateCondition(
                delegate() {
                    return context.IsLoggedIn;
                }
            );
            groupMode.Transitions.Add(tr);

            // ExitMasterMode is used twice in a row. The first occurrence takes any master
            // sub-state to quitMode. quitMode's entry action then queues ExitMasterMode again, and
            // the transition below consumes that second event to move on to singleMode.
            groupMode.Transitions.Add(
                new StateMachine.Transition(
                    masterMode,
                    quitMode,
                    GUIEvents.ExitMasterMode
                )
            );


            // Reached only through quitMode. Without this transition, the event queued by
            // quitMode's entry action would find no transition and the machine would stay in
            // quitMode.
            groupMode.Transitions.Add(
                new Transition(
                    quitMode,
                    singleMode,
                    GUIEvents.ExitMasterMode
                )
            );



            // A MajorError anywhere in the master workflow abandons it through quitModeOnError,
            // which tells the locked slaves to quit before the normal quit path runs.
            groupMode.Transitions.Add(
                new StateMachine.Transition(
                    masterMode,
                    quitModeOnError,
                    TCEvents.MajorError
                )
            );

            // ProtocolError is handled the same way as MajorError: any master sub-state goes to
            // quitModeOnError.
            groupMode.Transitions.Add(
                new StateMachine.Transition(
                    masterMode,
                    quitModeOnError,
                    ProtocolEvents.ProtocolError
                )
            );


            // Unlike master mode, a slave hit by MajorError drops straight back to singleMode.
            // slaveMode's exit action restores the previous user and reports the lock as released.
            groupMode.Transitions.Add(
                new StateMachine.Transition(
                    slaveMode,
                    singleMode,
                    TCEvents.MajorError
                )
            );

            // ProtocolError in slave mode takes the same direct route back to singleMode as
            // MajorError.
            groupMode.Transitions.Add(
                new StateMachine.Transition(
                    slaveMode,
                    singleMode,
                    ProtocolEvents.ProtocolError
                )
            );


            // quitModeOnError's entry action queues SlavesModeReleased immediately after sending
            // its quit messages, so this step does not wait for the slaves to answer. The full
            // error exit is quitModeOnError, then quitMode, then singleMode.
            groupMode.Transitions.Add(
                new StateMachine.Transition(
                    quitModeOnError,
                    quitMode,
                    MasterGUIEvents.SlavesModeReleased
                )
            );

            // Internal master mode transtions
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    selectChipCountScreen,
                    waitingForSlavesLock,
                    MasterGUIEvents.Acknowledge
                )
            );


            // Acknowledge on the chip count screen enters waitingForSlavesLock. Its entry action
            // polls lock acknowledgements and posts SlavesLocked (handled here) or SlavesLockError
            // (handled next).
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    waitingForSlavesLock,
                    unloadLoadSlavesScreen,
                    MasterGUIEvents.SlavesLocked
                )
            );


            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    waitingForSlavesLock,
                    slavesLockError,
                    MasterGUIEvents.SlavesLockError
                )
            );


            // Returning to selectChipCountScreen reruns its entry action, which releases every
            // slave lock. A failed lock attempt therefore leaves no slave half-locked.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    slavesLockError,
                    selectChipCountScreen,
                    MasterGUIEvents.Acknowledge
                )
            );


            // Cancel on the load/unload screen goes back to chip count selection and, through that
            // screen's entry action, releases all slave locks.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    unloadLoadSlavesScreen,
                    selectChipCountScreen,
                    MasterGUIEvents.Cancel
                )
            );


            // SlavesLoad starts the first load check. That check resets every slave's barcode and
            // status before polling, so a Loaded status from an earlier run cannot count.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    unloadLoadSlavesScreen,
                    verifyingSlavesLoadedState,
                    MasterGUIEvents.SlavesLoad
                )
            );


            // The verifying state posts SlavesLoadError both when a unit fails and when all units
            // load but their chips are incompatible. Both cases land on the same error screen.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesLoadedState,
                    loadSlavesError,
                    MasterGUIEvents.SlavesLoadError
                )
            );


            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesLoadedState,
                    selectSlavesExperimentScreen,
                    MasterGUIEvents.SlavesLoaded
                )
            );


            // A retry reuses the SlavesLoad event, but from the error screen it targets the
            // AfterError variant. That variant rechecks only the units stored in
            // context["SlavesErrorList"] plus the master when flagged, not the whole group.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    loadSlavesError,
                    verifyingSlavesLoadedStateAfterError,
                    MasterGUIEvents.SlavesLoad
                )
            );


            // A failed retry returns to the error screen with a new error list, so the user can
            // retry again as often as needed.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesLoadedStateAfterError,
                    loadSlavesError,
                    MasterGUIEvents.SlavesLoadError
                )
            );


            // A successful retry continues exactly as a first-time success does.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesLoadedStateAfterError,
                    selectSlavesExperimentScreen,
                    MasterGUIEvents.SlavesLoaded
                )
            );


            // SlavesUnload from the protocol selection screen releases the chips; success returns
            // to the load/unload screen.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    selectSlavesExperimentScreen,
                    verifyingSlavesUnloadedState,
                    MasterGUIEvents.SlavesUnload
                )
            );


            // The unload check resets every slave's status to Busy before polling and waits for
            // Unloaded.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesUnloadedState,
                    unloadLoadSlavesScreen,
                    MasterGUIEvents.SlavesUnloaded
                )
            );


            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesUnloadedState,
                    unloadSlavesError,
                    MasterGUIEvents.SlavesUnloadError
                )
            );


            // The retry after an unload error uses the same event and rechecks only the previously
            // failed units.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    unloadSlavesError,
                    verifyingSlavesUnloadedStateAfterError,
                    MasterGUIEvents.SlavesUnload
                )
            );


            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesUnloadedStateAfterError,
                    unloadSlavesError,
                    MasterGUIEvents.SlavesUnloadError
                )
            );


            // A successful unload retry also clears the stored error list and flag before posting
            // SlavesUnloaded.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesUnloadedStateAfterError,
                    unloadLoadSlavesScreen,
                    MasterGUIEvents.SlavesUnloaded
                )
            );

            // SlavesProtocolSelected enters slavesLoadingProtocol, whose entry action broadcasts
            // RunLoadingProtocol with the current protocol name.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    selectSlavesExperimentScreen,
                    slavesLoadingProtocol,
                    MasterGUIEvents.SlavesProtocolSelected
                )
            );

            // slavesLoadingProtocol posts SlavesProtocolLoaded whether or not its count was
            // reached. The real pass or fail decision is made by verifyingSlavesProtocolLoaded's
            // polling.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    slavesLoadingProtocol,
                    verifyingSlavesProtocolLoaded,
                    MasterGUIEvents.SlavesProtocolLoaded
                )
            );

            // A load failure shows the error screen; Acknowledge then returns to protocol
            // selection.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesProtocolLoaded,
                    verifyingSlavesProtocolLoadedError,
                    MasterGUIEvents.SlavesProtocolLoadedError
                )
            );

            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesProtocolLoadedError,
                    selectSlavesExperimentScreen,
                    MasterGUIEvents.Acknowledge
                )
            );

            // Only AllSlavesProtocolLoaded reaches the confirm screen, and it is posted only when
            // every counted unit reports ProtocolLoaded.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesProtocolLoaded,
                    slavesProtocolConfirmScreen,
                    MasterGUIEvents.AllSlavesProtocolLoaded
                )
            );

            // Cancel on the confirm screen does not go straight back. It first enters
            // slavesProtocolCanceling, which has to see every unit return to Loaded.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    slavesProtocolConfirmScreen,
                    slavesProtocolCanceling,
                    MasterGUIEvents.Cancel
                )
            );

            // AllProtocolCanceled is posted only by the canceling entry action, once every counted
            // unit has returned to Loaded.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    slavesProtocolCanceling,
                    selectSlavesExperimentScreen,
                    MasterGUIEvents.AllProtocolCanceled
                )
            );

            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    slavesProtocolCanceling,
                    slavesProtocolCancelError,
                    MasterGUIEvents.ProtocolCancelError
                )
            );

            // After a cancel error, Acknowledge returns to the confirm screen rather than to
            // protocol selection, so the user can try Cancel again.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    slavesProtocolCancelError,
                    slavesProtocolConfirmScreen,
                    MasterGUIEvents.Acknowledge
                )
            );

            // Unlike most actions here, this CommandAction has no environment argument. Its loop
            // blocks for up to about 20 seconds: 20 passes with one second of sleep after each
            // unfinished pass.
            slavesProtocolCanceling.EntryActions.Add(
                new StateMachine.CommandAction(
                    new StateMachine.DelegateCommand(
                        "Not using the seleted protocol, reselect",
                        delegate() {
                            int tries = 0;
                            // ChipCount is the total number of units in the run, master included.
                            // That is why the master's own status is added to the same counters as
                            // the slaves.
                            int numSlaves = (int)context["ChipCount"];
                            int numUnloaded;
                            int numDone;
                            List<SlaveTC> errorList = new List<SlaveTC>();
                            bool masterInErrorList = false;

                            // The master cancels its own protocol through its own queue. The UDP
                            // broadcast addressed to "*" asks every other instrument to queue the
                            // same Cancel event.
                            QueueEvent(GUIEvents.Cancel);

                            UDPExecuteMessage cancelMessage = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber, "*", "QueueEvent", GUIEvents.Cancel);
                            context.SendUDPRequestMessage(cancelMessage);

                            // Verify that the protocols are all unloaded
                            while (tries++ < 20) {
                                // Both counters are reset on every pass; only errorList and
                                // masterInErrorList carry over between passes.
                                numUnloaded = 0;
                                numDone = 0;

                                foreach (SlaveTC slave in context.groupMaster.Slaves) {
                                    // Only slaves with RequestLock set, meaning those chosen for
                                    // this group run, take part. Any other instrument on the
                                    // network is ignored.
                                    if (slave.RequestLock) {
                                        // A slave that disappeared or lost its lock counts neither
                                        // as unloaded nor as done. One such slave keeps numDone
                                        // below numSlaves, so the loop runs all 20 passes before
                                        // reporting the error.
                                        if (!slave.IsPresent || !slave.IsLocked) {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                        } else if (slave.Status == SlaveStatus.Loaded) {
                                            numUnloaded++;
                                            numDone++;
                                            if (errorList.Contains(slave)) {
                                                errorList.Remove(slave);
                                            }
                                        } else {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                            // MajorError and ProtocolError count as finished but
                                            // not successful. They let the loop stop early through
                                            // the numDone check instead of waiting out every pass.
                                            if (slave.Status == SlaveStatus.MajorError || slave.Status == SlaveStatus.ProtocolError) {
                                                numDone++;
                                            }
                                        }
                                    }
                                }

                                // CurrentSlaveStatus is this instrument's own status, counted as
                                // one more unit alongside the slaves.
                                if (CurrentSlaveStatus == SlaveStatus.Loaded) {
                                    numUnloaded++;
                                    numDone++;
                                } else if (
                                    CurrentSlaveStatus == SlaveStatus.ProtocolError ||
                                    CurrentSlaveStatus == SlaveStatus.MajorError) {
                                    numDone++;
                                    // masterInErrorList is set only when the master is in an error
                                    // status. It is never cleared on a later pass, so the master
                                    // stays flagged once it has been seen failing.
                                    masterInErrorList = true;
                                }

                                // Success is tested before completion because successful units
                                // also raise numDone. Example: with ChipCount 3, two slaves Loaded
                                // and the master in ProtocolError give numUnloaded 2 and numDone
                                // 3, so the loop breaks and reports an error.
                                if (numUnloaded >= numSlaves) {
                                    guiEnv.AppendEvent(MasterGUIEvents.AllProtocolCanceled);
                                    return;

                                } else if (numDone >= numSlaves) {
                                    break;
                                }

                                Thread.Sleep(1000);
                            }

                            // Reached when the units all finished with at least one failure, or
                            // after 20 passes. The three context keys feed the generic error
                            // screen shown by slavesProtocolCancelError.
                            context["SlavesErrorList"] = errorList;
                            context["SlavesErrorListIncludesMaster"] = masterInErrorList;
                            context["SlavesErrorDescription"] = BuildSlavesError(errorList, masterInErrorList);

                            guiEnv.AppendEvent(MasterGUIEvents.ProtocolCancelError);

                            return;
                        }
                    )
                )
            );


            // Acknowledge on the confirm screen starts parsing; its entry action broadcasts
            // RunParsingProtocol to every instrument.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    slavesProtocolConfirmScreen,
                    slavesParsingProtocol,
                    MasterGUIEvents.Acknowledge
                )
            );

            // Like the loading step, slavesParsingProtocol posts SlavesProtocolParsed even when
            // its count fails, and leaves the decision to verifyingSlavesProtocolParsed.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    slavesParsingProtocol,
                    verifyingSlavesProtocolParsed,
                    MasterGUIEvents.SlavesProtocolParsed
                )
            );

            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesProtocolParsed,
                    verifyingSlavesProtocolParsedError,
                    MasterGUIEvents.SlavesProtocolParseError
                )
            );

            // A parse error, once acknowledged, returns to protocol selection, so the protocol has
            // to be chosen and loaded again.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    verifyingSlavesProtocolParsedError,
                    selectSlavesExperimentScreen,
                    MasterGUIEvents.Acknowledge
                )
            );

            // This transition both changes screen and starts the run. Its action runs as the
            // machine moves from verifying the parse to the running screen.
            tr = new StateMachine.Transition(
                verifyingSlavesProtocolParsed,
                slavesRunningScreen,
                MasterGUIEvents.AllSlavesProtocolParsed
            );
            tr.TransitionActions.Add(
                new CommandAction(
                    new DelegateCommand(
                        "Start to run",
                        delegate() {
                            // The Ready event is broadcast to "*" through a QueueEvent request.
                            // The same message object is sent twice, and then the master queues
                            // Ready on its own executor so that it runs too.
                            UDPExecuteMessage readyMessage = new UDPExecuteMessage(
                                context.SoftwareConfiguration.SerialNumber,
                                "*",
                                "QueueEvent",
                                TCEvents.Ready
                            );
                            context.SendUDPRequestMessage(readyMessage);
                            context.SendUDPRequestMessage(readyMessage);
                            context.Executor.QueueEvent(TCEvents.Ready);
                            return;
                        }
                    )
                )
            );
            masterMode.Transitions.Add(tr);


            // slavesRunningScreen's entry action posts RefreshSlavesProtocolStatus at once, so the
            // running screen is left for the waiting state almost immediately.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    slavesRunningScreen,
                    waitingForSlavesProtocolDone,
                    MasterGUIEvents.RefreshSlavesProtocolStatus
                )
            );

            // This self-transition and the waiting state's entry action form the polling cycle.
            // While units are still running, the entry action sleeps one second and queues
            // RefreshSlavesProtocolStatus, which comes back through here.
            masterMode.Transitions.Add(
                new StateMachine.Transition(
                    waitingForSlavesProtocolDone,
                    waitingForSlavesProtocolDone,
                    MasterGUIEvents.RefreshSlavesProtocolStatus
                )
            );


            // AllSlavesDone is posted by the waiting state's entry action once every counted unit
            // has stopped running.
            masterMode.Transitions.Add(
                new Transition(
                    waitingForSlavesProtocolDone,
                    slavesDoneScreen,
                    GUIEvents.AllSlavesDone
                )
            );


            // From the done screen, SlavesUnload returns to chip count selection, whose entry
            // action releases every slave lock, ready for a new run.
            masterMode.Transitions.Add(
                new Transition(
                    slavesDoneScreen,
                    selectChipCountScreen,
                    MasterGUIEvents.SlavesUnload
                )
            );



            // ------------------ GUI State Actions -------------------------------

            // Slave GUI entry and exit code

            slaveMode.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show slave mode overlay",
                        delegate() {
                            // Entering slave mode clears the stored lock requester and sets the
                            // group mode to Slave before the login switch below.
                            guiEnv.ShowSlaveOverlay();
                            context.CurrentLockRequesterAddress = null;
                            context.CurrentGroupMode = GroupMode.Slave;

                            // The previous user is kept only when it is not the default user, so
                            // the exit action knows whether there is a login to restore.
                            if (context.CurrentUser != context.DefaultUser) {
                                context["PreviousLoggedUser"] = context.CurrentUser;
                            } else { 
                                context["PreviousLoggedUser"] = null;
                            }

                            // We must login as slaveUser even if currentUser is already slaveUser
                            // because we need to update the TCI object with the actual user
                            context.Login(context.SlaveUser, "111111");
                            return;
                        }
                    )
                )
            );

            slaveMode.ExitActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Hide slave mode overlay",
                        delegate() {
                            // Logout comes first, then the saved user is logged back in with the
                            // password stored on its User object. When the saved value is null, no
                            // user is logged back in.
                            context.Logout();
                            if (context["PreviousLoggedUser"] != null) {
                                User prevUser = (User)context["PreviousLoggedUser"];
                                context.Login(prevUser, prevUser.Password);
                            }
                            guiEnv.HideSlaveOverlay();
                            // After the user is restored, the group mode returns to Single, the
                            // requester is cleared and SendLockReleased announces the release.
                            context.CurrentGroupMode = GroupMode.Single;
                            context.CurrentLockRequesterAddress = null;
                            context.SendLockReleased();
                            return;
                        }
                    )
                )
            );


            // Master GUI entry and Exit code

            masterMode.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show master mode overlay",
                        delegate() {
                            // Entering master mode shows the master overlay, sets the group mode
                            // to Master and clears wasGoingIntoMasterMode.
                            guiEnv.ShowMasterOverlay();
                            context.CurrentGroupMode = GroupMode.Master;
                            wasGoingIntoMasterMode = false;
                            return;
                        }
                    )
                )
            );

            // Runs on every master exit, whether normal or through quitModeOnError.
            quitMode.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Hide master mode overlay",
                        delegate() {
                            guiEnv.HideMasterOverlay();
                            context.CurrentGroupMode = GroupMode.Single;
                            // Every slave is released and sent a lock release here, not only those
                            // with RequestLock. The cast assumes GroupMembership is a GroupMaster,
                            // as it is while in master mode.
                            foreach (SlaveTC slave in ((GroupMaster)context.GroupMembership).Slaves) {
                                slave.RequestLock = false;
                                slave.IsLocked = false;
                                context.SendLockRelease(slave);
                            }
                            // The queued ExitMasterMode is consumed by the quitMode to singleMode
                            // transition; without it the machine would stay in quitMode.
                            QueueEvent(GUIEvents.ExitMasterMode);
                            return;
                        }
                    )
                )
            );



            quitModeOnError.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Hide master mode overlay",
                        delegate() {
                            UDPExecuteMessage quitMessage;
                            // Only slaves chosen for the run (RequestLock) receive QuitSlaveMode,
                            // each addressed by its own serial number rather than the "*"
                            // broadcast.
                            foreach (SlaveTC slave in ((GroupMaster)context.GroupMembership).Slaves) {
                                if (slave.RequestLock) {
                                    quitMessage = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber, slave.SerialNumber, "QuitSlaveMode");
                                    context.SendUDPRequestMessage(quitMessage);
                                }
                            }
                            // Queued straight after the sends, without waiting for replies, so the
                            // error exit always moves on to quitMode.
                            QueueEvent(MasterGUIEvents.SlavesModeReleased);
                            return;
                        }
                    )
                )
            );


            selectChipCountScreen.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show chip count selector",
                        delegate() {
                            // Each return to this screen releases every slave. Cancel, lock errors
                            // and finished runs all start the next attempt with no locks held.
                            foreach (SlaveTC slave in ((GroupMaster)context.GroupMembership).Slaves) {
                                slave.RequestLock = false;
                                slave.IsLocked = false;
                                context.SendLockRelease(slave);
                            }
                            // The chip count screen is where the user picks ChipCount, the total
                            // that every polling loop below compares against.
                            guiEnv.SwitchMasterScreen(Screens.SelectChipCount);
                            return;
                        }
                    )
                )
            );

            unloadLoadSlavesScreen.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show chip count selector",
                        delegate() {
                            UDPExecuteMessage goingToScreenMessage;
                            // Every instrument is asked to go to its unloaded screen and start an
                            // operation, and the master does the same locally just below.
                            goingToScreenMessage = new UDPExecuteMessage(
                                context.SoftwareConfiguration.SerialNumber,
                                "*", "GotoUnloadedScreen",
                                GUIEvents.StartOperation
                            );
                            context.SendUDPRequestMessage(goingToScreenMessage);
                            // The master queues StartOperation for itself only when its own gui
                            // region is on startupUnloadedScreen. In any other screen the event is
                            // not queued.
                            if (CurrentActiveStates[gui] == startupUnloadedScreen) {
                                QueueEvent(GUIEvents.StartOperation);
                            }
                            // The screen switch follows the broadcast and the local event, so the
                            // load/unload screen appears once the instruments have been prompted.
                            guiEnv.SwitchMasterScreen(Screens.UnloadLoadSlaves);
                            return;
                        }
                    )
                )
            );


            loadSlavesError.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show chip count selector",
                        delegate() {
                            // Only the title and the retry kind are set here.
                            // SlavesErrorDescription and the error list come from the verifying
                            // action that posted SlavesLoadError.
                            context["SlavesErrorTitle"] = "Unable to load the following instrument(s)";
                            // "RetryLoad" selects the retry path whose SlavesLoad event leads to
                            // verifyingSlavesLoadedStateAfterError.
                            context["SlavesLoadUnloadErrorShowRetry"] = "RetryLoad";
                            guiEnv.SwitchMasterScreen(Screens.GenericSlavesError);
                            return;
                        }
                    )
                )
            );

            unloadSlavesError.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show chip count selector",
                        delegate() {
                            // Same generic error screen as the load case, but the retry kind
                            // "RetryUnload" leads to verifyingSlavesUnloadedStateAfterError.
                            context["SlavesErrorTitle"] = "Unable to release chip for the following instrument(s)";
                            context["SlavesLoadUnloadErrorShowRetry"] = "RetryUnload";
                            guiEnv.SwitchMasterScreen(Screens.GenericSlavesError);
                            return;
                        }
                    )
                )
            );

            // Same polling pattern as the cancel check, but it waits for ProtocolParsed: up to 20
            // passes with one-second sleeps, with MajorError or ProtocolError counting as
            // finished.
            verifyingSlavesProtocolParsed.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Verify protocols parsed",
                        delegate() {
                            int tries = 0;
                            // ChipCount again includes the master, which is counted through
                            // CurrentSlaveStatus below.
                            int numSlaves = (int)context["ChipCount"];
                            int numParsed;
                            int numDone;
                            List<SlaveTC> errorList = new List<SlaveTC>();
                            bool masterInErrorList = false;

                            // Verify that the protocols are all parsed
                            while (tries++ < 20) {
                                numParsed = 0;
                                numDone = 0;

                                foreach (SlaveTC slave in context.groupMaster.Slaves) {
                                    if (slave.RequestLock) {
                                        // A missing or unlocked slave never counts as done, so it
                                        // holds the loop open for all 20 passes and then appears
                                        // in the error list.
                                        if (!slave.IsPresent || !slave.IsLocked) {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                        } else if (slave.Status == SlaveStatus.ProtocolParsed) {
                                            numParsed++;
                                            numDone++;
                                            // A slave that parses on a later pass leaves
                                            // errorList, so only units still failing at the end
                                            // are reported.
                                            if (errorList.Contains(slave)) {
                                                errorList.Remove(slave);
                                            }
                                        } else {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                            // Error statuses count as done, so a failed slave ends
                                            // the wait early once every other unit has also
                                            // finished.
                                            if (slave.Status == SlaveStatus.MajorError || slave.Status == SlaveStatus.ProtocolError) {
                                                numDone++;
                                            }
                                        }
                                    }
                                }

                                // The master's own parse status adds one unit to both counters; an
                                // error status flags the master for the description.
                                if (CurrentSlaveStatus == SlaveStatus.ProtocolParsed) {
                                    numParsed++;
                                    numDone++;
                                } else if (
                                    CurrentSlaveStatus == SlaveStatus.ProtocolError ||
                                    CurrentSlaveStatus == SlaveStatus.MajorError) {
                                    numDone++;
                                    masterInErrorList = true;
                                }

                                // Example: ChipCount 2, one slave in ProtocolParsed and the master
                                // in ProtocolParsed give numParsed 2, so AllSlavesProtocolParsed
                                // is posted and the Ready transition fires.
                                if (numParsed >= numSlaves) {
                                    guiEnv.AppendEvent(MasterGUIEvents.AllSlavesProtocolParsed);
                                    return;

                                } else if (numDone >= numSlaves) {
                                    break;
                                }

                                Thread.Sleep(1000);
                            }

                            // Reached after an early break or after 20 passes. The error screen
                            // shown by verifyingSlavesProtocolParsedError reads these keys.
                            context["SlavesErrorList"] = errorList;
                            context["SlavesErrorListIncludesMaster"] =  masterInErrorList;
                            context["SlavesErrorDescription"] = BuildSlavesError(errorList, masterInErrorList);

                            guiEnv.AppendEvent(MasterGUIEvents.SlavesProtocolParseError);

                            return;
                        }
                    )
                )
            );

            // Mirrors the parse check, but the target status is ProtocolLoaded and success posts
            // AllSlavesProtocolLoaded, which opens the confirm screen.
            verifyingSlavesProtocolLoaded.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Verify protocols loaded",
                        delegate() {
                            int tries = 0;
                            // As in the other checks, ChipCount counts the master as one of the
                            // units.
                            int numSlaves = (int)context["ChipCount"];
                            int numLoaded;
                            int numDone;
                            List<SlaveTC> errorList = new List<SlaveTC>();
                            bool masterInErrorList = false;

                            // Verify that the protocols are all loaded
                            while (tries++ < 20) {
                                numLoaded = 0;
                                numDone = 0;

                                foreach (SlaveTC slave in context.groupMaster.Slaves) {
                                    if (slave.RequestLock) {
                                        // A vanished or unlocked slave cannot reach done, so the
                                        // loop runs all 20 passes, about 20 seconds, before
                                        // reporting it.
                                        if (!slave.IsPresent || !slave.IsLocked) {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                        } else if (slave.Status == SlaveStatus.ProtocolLoaded) {
                                            numLoaded++;
                                            numDone++;
                                            if (errorList.Contains(slave)) {
                                                errorList.Remove(slave);
                                            }
                                        } else {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                            // MajorError and ProtocolError are the statuses that
                                            // end the wait early for a slave that did not load the
                                            // protocol.
                                            if (slave.Status == SlaveStatus.MajorError || slave.Status == SlaveStatus.ProtocolError) {
                                                numDone++;
                                            }
                                        }
                                    }
                                }

                                // The master contributes through CurrentSlaveStatus exactly like
                                // one slave.
                                if (CurrentSlaveStatus == SlaveStatus.ProtocolLoaded) {
                                    numLoaded++;
                                    numDone++;
                                } else if (
                                    CurrentSlaveStatus == SlaveStatus.ProtocolError || 
                                    CurrentSlaveStatus == SlaveStatus.MajorError) {
                                        numDone++;
                                        masterInErrorList = true;
                                }

                                // Success is checked before completion, because loaded units also
                                // raise numDone.
                                if (numLoaded >= numSlaves) {
                                    guiEnv.AppendEvent(MasterGUIEvents.AllSlavesProtocolLoaded);
                                    return;

                                } else if (numDone >= numSlaves) {
                                    break;
                                }

                                Thread.Sleep(1000);
                            }

                            // On failure the three keys are stored for the generic error screen
                            // shown by verifyingSlavesProtocolLoadedError.
                            context["SlavesErrorList"] = errorList;
                            context["SlavesErrorListIncludesMaster"] =  masterInErrorList;
                            context["SlavesErrorDescription"] = BuildSlavesError(errorList, masterInErrorList);

                            guiEnv.AppendEvent(MasterGUIEvents.SlavesProtocolLoadedError);

                            return;
                        }
                    )
                )
            );


            // The first chip-load check. Besides counting Loaded units, it compares barcode
            // prefixes; the loop sleeps 500 ms, so it gives up after about 10 seconds.
            verifyingSlavesLoadedState.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Verify loaded states",
                        delegate() {
                            int tries = 0;
                            // ChipCount is the target number of loaded units, master included.
                            int numSlaves = (int)context["ChipCount"];
                            int numLoaded, numDone;
                            // The StringBuilder is used only for the fixed incompatibility
                            // sentence; every other outcome uses BuildSlavesError.
                            StringBuilder sb = new StringBuilder();
                            List<SlaveTC> errorList = new List<SlaveTC>();
                            bool masterInErrorList = false;
                            // firstChipGroup holds the three-character prefix of the first valid
                            // barcode. It stays null when no unit reported one, and then no
                            // incompatibility can be raised.
                            string firstChipGroup = null;
                            bool chipsIncompatible = false;

                            foreach (SlaveTC slave in context.groupMaster.Slaves) {
                                // Clearing every slave's barcode and setting it Busy before
                                // polling means only fresh reports can count as Loaded or supply a
                                // barcode. The master's own status is not reset here.
                                slave.ChipBarcode = "";
                                slave.Status = SlaveStatus.Busy;
                            }

                            // Verify that the chips are all loaded
                            while (tries++ < 20) {
                                numLoaded = 0;
                                numDone = 0;
                                // The builder is emptied on every pass, so the incompatibility
                                // sentence is never appended twice.
                                sb.Length = 0;

                                foreach (SlaveTC slave in context.groupMaster.Slaves) {
                                    if (slave.RequestLock) {
                                        // A missing or unlocked slave never counts as done and
                                        // keeps the loop going until the passes run out.
                                        if (!slave.IsPresent || !slave.IsLocked) {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                        } else if (slave.Status == SlaveStatus.Loaded) {
                                            // A slave counts as loaded only when present, locked
                                            // and reporting Loaded.
                                            numLoaded++;
                                            numDone++;
                                            if (errorList.Contains(slave)) {
                                                errorList.Remove(slave);
                                            }

                                            // Only barcodes exactly ten characters long take part
                                            // in the compatibility check; null or other lengths
                                            // are skipped. The first prefix seen becomes the
                                            // reference, and any later prefix that differs marks
                                            // the set incompatible. firstChipGroup and
                                            // chipsIncompatible survive across polling passes.
                                            if (slave.ChipBarcode != null && slave.ChipBarcode.Length == 10) {
                                                if (firstChipGroup == null) {
                                                    firstChipGroup = slave.ChipBarcode.Substring(0, 3);
                                                } else if (firstChipGroup != slave.ChipBarcode.Substring(0, 3)) {
                                                    chipsIncompatible = true;
                                                }
                                            }
                                        } else {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                            // Here the statuses that end the wait are LoadError
                                            // and MajorError, not ProtocolError as in the protocol
                                            // checks.
                                            if (slave.Status == SlaveStatus.LoadError || slave.Status == SlaveStatus.MajorError) {
                                                numDone++;
                                            }
                                        }
                                    }
                                }

                                // The master counts as loaded through CurrentSlaveStatus, and its
                                // barcode comes from context.CurrentBarcode, not from a SlaveTC.
                                if (CurrentSlaveStatus == SlaveStatus.Loaded) {
                                    numLoaded++;
                                    numDone++;
                                    // Example: with ChipCount 3, slaves reporting "ABC0000001" and
                                    // "ABC0000002" set firstChipGroup to "ABC". A master barcode
                                    // of "XYZ0000003" then sets chipsIncompatible.
                                    if (context.CurrentBarcode != null && context.CurrentBarcode.Length == 10) {
                                        if (firstChipGroup == null) {
                                            firstChipGroup = context.CurrentBarcode.Substring(0, 3);
                                        } else if (firstChipGroup != context.CurrentBarcode.Substring(0, 3)) {
                                            chipsIncompatible = true;
                                        }
                                    }

                                } else if (
                                    CurrentSlaveStatus == SlaveStatus.LoadError ||
                                    CurrentSlaveStatus == SlaveStatus.MajorError) {
                                    // A master load failure counts as done and puts the master
                                    // into the error description.
                                    numDone++;
                                    masterInErrorList = true;
                                }

                                // Units that were all Loaded pass the count here even when their
                                // chips are incompatible; the check below decides which event is
                                // posted.
                                if (numLoaded >= numSlaves) {
                                    // If any two ten-character barcodes disagree in their first
                                    // three characters, the load is refused even though every unit
                                    // reports Loaded. Every locked slave and the master are then
                                    // listed as in error, and the description is a fixed sentence rather
                                    // than BuildSlavesError.
                                    if (chipsIncompatible && firstChipGroup != null) {
                                        foreach (SlaveTC slave in context.groupMaster.Slaves) {
                                            if (slave.RequestLock && !errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                        }
                                        // The list and flag are written straight to the context on
                                        // this path, because the method returns before the common
                                        // error block below.
                                        masterInErrorList =  true;
                                        context["SlavesErrorList"] = errorList;
                                        context["SlavesErrorListIncludesMaster"] =  true;
                                        sb.Append("The loaded chips are not compatible with each other");
                                        context["SlavesErrorDescription"] = sb.ToString();
                                        guiEnv.AppendEvent(MasterGUIEvents.SlavesLoadError);
                                    } else {
                                        // Only an all-loaded, all-compatible set reaches
                                        // SlavesLoaded and moves on to protocol selection.
                                        guiEnv.AppendEvent(MasterGUIEvents.SlavesLoaded);
                                    }
                                    return;

                                } else if (numDone >= numSlaves) {
                                    // Every unit finished but at least one failed, so the loop
                                    // stops without using its remaining passes.
                                    break;
                                }

                                // The load checks poll every 500 ms, where the protocol checks
                                // poll once a second.
                                Thread.Sleep(500);
                            }

                            // Error exit after an early break or after 20 passes; loadSlavesError
                            // then shows these values and offers RetryLoad.
                            context["SlavesErrorList"] = errorList;
                            context["SlavesErrorListIncludesMaster"] = masterInErrorList;
                            context["SlavesErrorDescription"] = BuildSlavesError(errorList, masterInErrorList);

                            guiEnv.AppendEvent(MasterGUIEvents.SlavesLoadError);

                            return;
                        }
                    )
                )
            );

            // The first chip-unload check: every slave is reset to Busy, then up to 20 passes 500
            // ms apart wait for Unloaded.
            verifyingSlavesUnloadedState.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Verify loaded states",
                        delegate() {
                            int tries = 0;
                            // ChipCount counts the master, whose Unloaded status is added from
                            // CurrentSlaveStatus.
                            int numSlaves = (int)context["ChipCount"];
                            int numUnloaded, numDone;
                            List<SlaveTC> errorList = new List<SlaveTC>();
                            bool masterInErrorList = false;


                            // Only statuses are reset here; barcodes are left as they are, because
                            // the unload check does not read them.
                            foreach (SlaveTC slave in context.groupMaster.Slaves) {
                                slave.Status = SlaveStatus.Busy;
                            }


                            // Verify that the chips are all unloaded
                            while (tries++ < 20) {
                                numUnloaded = 0;
                                numDone = 0;

                                foreach (SlaveTC slave in context.groupMaster.Slaves) {
                                    if (slave.RequestLock) {
                                        // A missing or unlocked slave keeps numDone short of
                                        // ChipCount, so the loop runs all its passes before
                                        // reporting it.
                                        if (!slave.IsPresent || !slave.IsLocked) {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                        } else if (slave.Status == SlaveStatus.Unloaded) {
                                            numUnloaded++;
                                            numDone++;
                                            if (errorList.Contains(slave)) {
                                                errorList.Remove(slave);
                                            }
                                        } else {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                            // UnloadError or MajorError mark a slave as finished
                                            // without success.
                                            if (slave.Status == SlaveStatus.MajorError || slave.Status == SlaveStatus.UnloadError) {
                                                numDone++;
                                            }
                                        }
                                    }
                                }

                                // The master's own unload result is counted as one unit.
                                if (CurrentSlaveStatus == SlaveStatus.Unloaded) {
                                    numUnloaded++;
                                    numDone++;
                                } else if (
                                    CurrentSlaveStatus == SlaveStatus.UnloadError ||
                                    CurrentSlaveStatus == SlaveStatus.MajorError) {
                                    numDone++;
                                    masterInErrorList = true;
                                }

                                // Success returns to the load/unload screen through the
                                // SlavesUnloaded transition.
                                if (numUnloaded >= numSlaves) {
                                    guiEnv.AppendEvent(MasterGUIEvents.SlavesUnloaded);
                                    return;

                                } else if (numDone >= numSlaves) {
                                    break;
                                }

                                Thread.Sleep(500);
                            }

                            // The stored list and flag are what a later RetryUnload reads in
                            // verifyingSlavesUnloadedStateAfterError.
                            context["SlavesErrorList"] = errorList;
                            context["SlavesErrorListIncludesMaster"] =  masterInErrorList;
                            context["SlavesErrorDescription"] = BuildSlavesError(errorList, masterInErrorList);

                            guiEnv.AppendEvent(MasterGUIEvents.SlavesUnloadError);

                            return;
                        }
                    )
                )
            );

            // The retry after an unload error rechecks only the units stored by the previous
            // failure, not the whole group.
            verifyingSlavesUnloadedStateAfterError.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Verify unloaded states after a unload error",
                        delegate() {
                            int tries = 0;
                            // This ChipCount value is replaced below by the size of the previous
                            // error list.
                            int numSlaves = (int)context["ChipCount"];
                            int numUnloaded, numDone;
                            List<SlaveTC> errorList = new List<SlaveTC>();
                            bool masterInErrorList = false;


                            // Unboxed without a null check. Every path shown that leads to
                            // unloadSlavesError stores this key as a bool first.
                            bool includesMaster = (bool)context["SlavesErrorListIncludesMaster"];
                            List <SlaveTC> previousErrorList;
                            // When no stored list exists, an empty list is used, so only the
                            // master can be counted.
                            if (context["SlavesErrorList"] != null) {
                                previousErrorList = (List<SlaveTC>)context["SlavesErrorList"];
                            } else {
                                previousErrorList = new List<SlaveTC>();
                            }

                            // Example: one previously failed slave with the master flagged gives
                            // numSlaves 2. An empty list with no master flag gives 0, and then the
                            // first pass succeeds at once because 0 >= 0.
                            numSlaves = previousErrorList.Count;
                            if (includesMaster) {
                                numSlaves++;
                            }

                            // Only the previously failed slaves are reset to Busy; slaves that had
                            // already unloaded keep their status.
                            foreach (SlaveTC slave in previousErrorList) {
                                slave.Status = SlaveStatus.Busy;
                            }
                            
                            

                            // Verify that the chips are all unloaded
                            while (tries++ < 20) {
                                numUnloaded = 0;
                                numDone = 0;

                                // Iterates the stored list, so slaves that succeeded earlier are
                                // neither counted nor listed again.
                                foreach (SlaveTC slave in previousErrorList) {
                                    if (slave.RequestLock) {
                                        if (!slave.IsPresent || !slave.IsLocked) {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                        } else if (slave.Status == SlaveStatus.Unloaded) {
                                            numUnloaded++;
                                            numDone++;
                                            if (errorList.Contains(slave)) {
                                                errorList.Remove(slave);
                                            }
                                        } else {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                            // As in the first unload check, UnloadError or
                                            // MajorError end the wait for that slave.
                                            if (slave.Status == SlaveStatus.MajorError || slave.Status == SlaveStatus.UnloadError) {
                                                numDone++;
                                            }
                                        }
                                    }
                                }

                                // The master counts only when it was among the failed units.
                                if (includesMaster && CurrentSlaveStatus == SlaveStatus.Unloaded) {
                                    numUnloaded++;
                                    numDone++;
                                } else if(includesMaster && (
                                    CurrentSlaveStatus == SlaveStatus.UnloadError ||
                                    CurrentSlaveStatus == SlaveStatus.MajorError)) {
                                        numDone++;
                                        masterInErrorList = true;
                                }

                                if (numUnloaded >= numSlaves) {
                                    // Success clears the stored list and flag, so a later retry
                                    // does not reuse stale failures.
                                    context["SlavesErrorList"] = null;
                                    context["SlavesErrorListIncludesMaster"] = false;
                                    guiEnv.AppendEvent(MasterGUIEvents.SlavesUnloaded);
                                    return;

                                } else if (numDone >= numSlaves) {
                                    break;
                                }

                                Thread.Sleep(500);
                            }

                            // A failed retry replaces the stored list with this narrower one, so
                            // the next retry checks only the units still failing.
                            context["SlavesErrorList"] = errorList;
                            context["SlavesErrorListIncludesMaster"] = masterInErrorList;
                            context["SlavesErrorDescription"] = BuildSlavesError(errorList, masterInErrorList);

                            guiEnv.AppendEvent(MasterGUIEvents.SlavesUnloadError);

                            return;
                        }
                    )
                )
            );



            // The retry after a load error rechecks only the previously failed units, then checks
            // chip compatibility before reporting success.
            verifyingSlavesLoadedStateAfterError.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Verify loaded states after a load error",
                        delegate() {
                            int tries = 0;
                            // Overwritten below by the size of the previous error list, plus one
                            // when the master was among the failures.
                            int numSlaves = (int)context["ChipCount"];
                            int numLoaded, numDone;
                            List<SlaveTC> errorList = new List<SlaveTC>();
                            bool masterInErrorList = false;
                            // Unboxed without a null check. Every shown path that posts
                            // SlavesLoadError stores this key before doing so.
                            bool includesMaster = (bool)context["SlavesErrorListIncludesMaster"];
                            List <SlaveTC> previousErrorList;
                            if (context["SlavesErrorList"] != null) {
                                previousErrorList = (List<SlaveTC>)context["SlavesErrorList"];
                            } else {
                                previousErrorList = new List<SlaveTC>();
                            }

                            // Example: two stored slaves and no master flag give numSlaves 2, so
                            // only those two must report Loaded.
                            numSlaves = previousErrorList.Count;
                            if (includesMaster) {
                                numSlaves++;
                            }

                            // Unlike the first load check, barcodes are not cleared; only the
                            // stored units are set back to Busy.
                            foreach (SlaveTC slave in previousErrorList) {
                                slave.Status = SlaveStatus.Busy;
                            }
                                

                            // Verify that the chips are all loaded
                            while (tries++ < 20) {
                                numLoaded = 0;
                                numDone = 0;

                                // Only the stored failures are polled; units that loaded on the
                                // first check are assumed to stay loaded.
                                foreach (SlaveTC slave in previousErrorList) {
                                    if (slave.RequestLock) {
                                        if (!slave.IsPresent || !slave.IsLocked) {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                        } else if (slave.Status == SlaveStatus.Loaded) {
                                            numLoaded++;
                                            numDone++;
                                            if (errorList.Contains(slave)) {
                                                errorList.Remove(slave);
                                            }
                                        } else {
                                            if (!errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                            // LoadError or MajorError end the wait for that slave.
                                            if (slave.Status == SlaveStatus.MajorError || slave.Status == SlaveStatus.LoadError) {
                                                numDone++;
                                            }
                                        }
                                    }
                                }

                                // The master counts only when it was among the failed units.
                                if (includesMaster && CurrentSlaveStatus == SlaveStatus.Loaded) {
                                    numLoaded++;
                                    numDone++;
                                } else if (includesMaster && (
                                    CurrentSlaveStatus == SlaveStatus.LoadError ||
                                    CurrentSlaveStatus == SlaveStatus.MajorError)) {
                                        numDone++;
                                        masterInErrorList = true;
                                }

                                if (numLoaded >= numSlaves) {
                                    // As on the first check, chips that are not compatible refuse
                                    // the load, and every locked slave and the master are listed.
                                    if (AreLoadedChipsIncompatible()) {
                                        // The error list gains every locked slave that is not
                                        // already listed, so the error screen shows the whole
                                        // group.
                                        foreach (SlaveTC slave in context.groupMaster.Slaves) {
                                            if (slave.RequestLock && !errorList.Contains(slave)) {
                                                errorList.Add(slave);
                                            }
                                        }
                                        context["SlavesErrorList"] = errorList;
                                        context["SlavesErrorListIncludesMaster"] = true;
                                        context["SlavesErrorDescription"] = "The loaded chips are not compatible with each other";
                                        guiEnv.AppendEvent(MasterGUIEvents.SlavesLoadError);
                                        return;
                                    }
                                    // Success clears the stored list and flag before moving on to
                                    // protocol selection.
                                    context["SlavesErrorList"] = null;
                                    context["SlavesErrorListIncludesMaster"] = false;
                                    guiEnv.AppendEvent(MasterGUIEvents.SlavesLoaded);
                                    return;

                                } else if (numDone >= numSlaves) {
                                    break;
                                }

                                Thread.Sleep(500);
                            }

                            // A failed retry stores the narrower list, so the next retry covers
                            // only those units.
                            context["SlavesErrorList"] = errorList;
                            context["SlavesErrorListIncludesMaster"] = masterInErrorList;
                            context["SlavesErrorDescription"] = BuildSlavesError(errorList, masterInErrorList);

                            guiEnv.AppendEvent(MasterGUIEvents.SlavesLoadError);

                            return;
                        }
                    )
                )
            );


            // Protocol GUI entry code

            slavesProtocolConfirmScreen.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show running page",
                        delegate() {
                            // The confirm screen is shown when the load succeeds and again after a
                            // cancel error is acknowledged.
                            guiEnv.SwitchMasterScreen(Screens.SlaveRunProtocolConfirmScreen);
                            return;
                        }
                    )
                )
            );

            slavesRunningScreen.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show running page",
                        delegate() {
                            // Posting RefreshSlavesProtocolStatus at once moves the machine into
                            // waitingForSlavesProtocolDone, which starts the completion polling.
                            guiEnv.SwitchMasterScreen(Screens.SlavesRunning);
                            guiEnv.AppendEvent(MasterGUIEvents.RefreshSlavesProtocolStatus);
                            return;
                        }
                    )
                )
            );

            slavesDoneScreen.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show protocol done page",
                        delegate() {
                            // Counts the units whose run finished. Slaves must be locked, present
                            // and in ProtocolRunDone, and the master counts when its gui region is
                            // on runCompleteScreen.
                            int numSlaves = (int)context["ChipCount"];
                            int numDone = 0;
                            // The five passes have no sleep between them, so they read nearly the
                            // same statuses; the loop stops as soon as the count is reached.
                            for (int tries = 0 ; tries < 5 ; tries++) {
                                numDone = 0;
                                foreach (SlaveTC slave in ((GroupMaster)context.GroupMembership).Slaves) {
                                    if (slave.RequestLock && slave.IsPresent && slave.IsLocked && slave.Status == SlaveStatus.ProtocolRunDone) {
                                        numDone++;
                                    }
                                }
                                // The master's completion is judged by its active screen, not by
                                // CurrentSlaveStatus as in the other checks.
                                if (currentActiveStates[gui] == runCompleteScreen) {
                                    numDone++;
                                }
                                if (numDone >= numSlaves) {
                                    break;
                                }
                            }
                            // Example: with ChipCount 3, two slaves in ProtocolRunDone and the
                            // master elsewhere give 2 < 3, so the not-all-completed message is
                            // shown.
                            if (numDone >= numSlaves) {
                                context["SlavesDoneMessage"] = "All protocol(s) successfully completed";
                            } else {
                                context["SlavesDoneMessage"] = "Not all protocol(s) completed - verify workers for errors";
                            }
                            guiEnv.SwitchMasterScreen(Screens.SlavesDone);
                            return;
                        }
                    )
                )
            );

            waitingForSlavesProtocolDone.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Wait for end of protocoles",
                        delegate() {
                            // Runs each time the state is entered, including every re-entry
                            // through its self-transition.
                            int numSlaves = (int)context["ChipCount"];
                            int numDone = 0;
                            // A worker counts as done as soon as it is neither running a protocol
                            // nor still waiting for Ready (ProtocolParsed). That includes one that
                            // dropped out or lost its lock, so a vanished unit cannot hold this wait open.
                            foreach (SlaveTC slave in ((GroupMaster)context.GroupMembership).Slaves) {
                                if (slave.RequestLock) {
                                    if (!slave.IsPresent || !slave.IsLocked || (slave.Status != SlaveStatus.RunningProtocol && slave.Status != SlaveStatus.ProtocolParsed)) {
                                        numDone++;
                                    }
                                }
                            }


                            // The master counts as finished whenever it is neither in RunningProtocol
                            // nor in ProtocolParsed, whatever its final status.
                            SlaveStatus masterStatus = CurrentSlaveStatus;
                            if (masterStatus != SlaveStatus.RunningProtocol && masterStatus != SlaveStatus.ProtocolParsed) {
                                numDone++;
                            }
                              
                            // Example: with ChipCount 3, one slave still RunningProtocol leaves
                            // numDone at 2, so the action sleeps and queues another refresh. There
                            // is no pass limit here; the cycle stops when all are done or another
                            // event leaves the state.
                            if (numDone >= numSlaves) {
                                guiEnv.AppendEvent(GUIEvents.AllSlavesDone);
                                return;

                            } 
                            // The one-second sleep sets the polling rate; the queued event
                            // re-enters this state through the self-transition.
                            Thread.Sleep(1000);
                            QueueEvent(MasterGUIEvents.RefreshSlavesProtocolStatus);
                            return;

                         }
                     )
                 )
            );

            // Waits up to 10 passes, 500 ms apart (about 5 seconds), for lock acknowledgements
            // from the chosen slaves.
            waitingForSlavesLock.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Wait for lock acks",
                        delegate() {
                            
                            int tries = 0;
                            int numSlaves = (int)context["ChipCount"];
                            while (tries++ < 10) {
                                
                                int acks = 0;
                                foreach (SlaveTC slave in ((GroupMaster)context.GroupMembership).Slaves) {
                                    // A slave counts as acknowledged only when it is present,
                                    // chosen (RequestLock) and reports locked.
                                    if (slave.IsPresent && slave.RequestLock && slave.IsLocked) {
                                        acks++;
                                    }
                                }

                                // NOTE: We count one less slaves because when the lock request comes in the 
                                //       MasterSelectChipCount.xml, we already lock the master for the count of selected chips - 1,
                                //       But the userControl does not verify the lockacks
                                if (acks >= numSlaves - 1) {
                                    guiEnv.AppendEvent(MasterGUIEvents.SlavesLocked);
                                    return;
                                }
                                Thread.Sleep(500);
                            }

                            // After 10 passes without enough acks, slavesLockError shows the
                            // not-enough-workers screen, which offers no retry.
                            guiEnv.AppendEvent(MasterGUIEvents.SlavesLockError);

                            return;
                        }
                    )
                )
            );

            slavesLoadingProtocol.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Wait for lock acks",
                        delegate() {

                            // Up to 10 passes, one second apart. The request is re-sent on every
                            // pass, so an instrument that missed one broadcast gets another.
                            int tries = 0;
                            int numSlaves = (int)context["ChipCount"];

                            // NOTE: we set the current screen to SelectSlavesProtocol because we count on the return of the 'ProtocolLoaded(Success/Failed)'
                            //       to get out of this screen. This is in case one of the instrument do not respond to the request for LoadingProtocol
                            guiEnv.SwitchMasterScreen(Screens.SelectSlavesProtocol, ScreenStates.ProtocolSelected);

                            while (tries++ < 10) {

                                int loadedCount = 0;
                                // Carries the current protocol's name to every instrument;
                                // context.CurrentProtocol must be set by the time protocol
                                // selection posts its event.
                                UDPExecuteMessage loadingMessage = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber, "*", "RunLoadingProtocol", context.CurrentProtocol.Name);
                                context.SendUDPRequestMessage(loadingMessage);

                                foreach (SlaveTC slave in ((GroupMaster)context.GroupMembership).Slaves) {
                                    // Counts any present, locked slave that is loading or has
                                    // loaded, without checking RequestLock, unlike the verifying
                                    // loops.
                                    if (slave.IsPresent && slave.IsLocked) {
                                        if (slave.Status == SlaveStatus.LoadingProtocol || slave.Status == SlaveStatus.ProtocolLoaded) {
                                            loadedCount++;
                                        }
                                    }
                                }

                                // If the master's gui region is still on experimentScreen,
                                // LoadProtocol is queued so that the master loads the protocol
                                // too. Later passes queue it again while that screen remains
                                // active.
                                if (currentActiveStates[gui] == experimentScreen) {
                                    QueueEvent(GUIEvents.LoadProtocol);
                                }

                                // The master counts once it is loading or has loaded.
                                if (CurrentSlaveStatus == SlaveStatus.LoadingProtocol || CurrentSlaveStatus == SlaveStatus.ProtocolLoaded) {
                                    loadedCount++;
                                }

                                if (loadedCount >= numSlaves) {
                                    guiEnv.AppendEvent(MasterGUIEvents.SlavesProtocolLoaded);
                                    return;
                                }
                                Thread.Sleep(1000);
                            }

                            // Posting success after the passes run out hands the decision to
                            // verifyingSlavesProtocolLoaded, which reports any unit that did not
                            // load.
                            guiEnv.AppendEvent(MasterGUIEvents.SlavesProtocolLoaded);
                            return;
                        }
                    )
                )
            );

            slavesParsingProtocol.EntryActions.Add(
                new CommandAction(
                    slaveEnv,
                    new DelegateCommand(
                        "Wait for lock acks",
                        delegate() {


                            // NOTE: we set the current screen to RunProtocolConfirm because we count on the return of the 'ProtocolParsed(Success/Failed)'
                            //       to get out of this screen. This is in case one of the instrument do not respond to the request for ParsingProtocol

                            int tries = 0;
                            // ChipCount includes the master, whose own parse status is counted
                            // below.
                            int numSlaves = (int)context["ChipCount"];
                            guiEnv.SwitchMasterScreen(Screens.SlaveRunProtocolConfirmScreen);
                            while (tries++ < 10) {

                                int parsedCount = 0;
                                // The parse request is re-broadcast on every pass, carrying the
                                // current protocol's name.
                                UDPExecuteMessage parsingMessage = new UDPExecuteMessage(context.SoftwareConfiguration.SerialNumber, "*", "RunParsingProtocol", context.CurrentProtocol.Name);
                                context.SendUDPRequestMessage(parsingMessage);

                                foreach (SlaveTC slave in ((GroupMaster)context.GroupMembership).Slaves) {
                                    if (slave.IsPresent && slave.IsLocked) {
                                        // RunningProtocol also counts, so a unit that has already
                                        // moved past parsing is not held back.
                                        if (slave.Status == SlaveStatus.ParsingProtocol || slave.Status == SlaveStatus.RunningProtocol || slave.Status == SlaveStatus.ProtocolParsed) {
                                            parsedCount++;
                                        }
                                    }
                                }

                                // The master parses its own copy when its gui region is on
                                // runProtocolConfirmScreen; ParseProtocol is queued on each pass
                                // while that holds.
                                if (currentActiveStates[gui] == runProtocolConfirmScreen) {
                                    QueueEvent(GUIEvents.ParseProtocol);
                                }

                                // The master's own status counts with the same three statuses as
                                // the slaves.
                                if (CurrentSlaveStatus == SlaveStatus.ParsingProtocol || CurrentSlaveStatus == SlaveStatus.RunningProtocol || CurrentSlaveStatus == SlaveStatus.ProtocolParsed) {
                                    parsedCount++;
                                }

                                if (parsedCount >= numSlaves) {
                                    guiEnv.AppendEvent(MasterGUIEvents.SlavesProtocolParsed);
                                    return;
                                }

                                Thread.Sleep(1000);
                            }

                            // As with loading, success is posted regardless, and
                            // verifyingSlavesProtocolParsed makes the actual check.
                            guiEnv.AppendEvent(MasterGUIEvents.SlavesProtocolParsed);
                            return;
                        }
                    )
                )
            );


            slavesLockError.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show chip count selector",
                        delegate() {
                            // The lock failure sets its own description, because no verifying loop
                            // ran to build one.
                            context["SlavesErrorTitle"] = "Not enough worker units";
                            context["SlavesErrorDescription"] = "There are not enough worker units available to continue.";
                            // A null retry kind means the generic error screen offers no retry for
                            // this error.
                            context["SlavesLoadUnloadErrorShowRetry"] = null;
                            guiEnv.SwitchMasterScreen(Screens.GenericSlavesError);
                            return;
                        }
                    )
                )
            );


            selectSlavesExperimentScreen.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show protocol selector",
                        delegate() {
                            // ProtocolNotSelected is the screen state for a fresh choice;
                            // slavesLoadingProtocol switches the same screen to ProtocolSelected.
                            guiEnv.SwitchMasterScreen(Screens.SelectSlavesProtocol, ScreenStates.ProtocolNotSelected);
                            return;
                        }
                    )
                )
            );


            verifyingSlavesProtocolLoadedError.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show protocol loading Error",
                        delegate() {
                            // The description and list shown here come from
                            // verifyingSlavesProtocolLoaded; no retry is offered, and Acknowledge
                            // returns to protocol selection.
                            context["SlavesErrorTitle"] = "Error in protocol loading for the following instrument(s)";
                            context["SlavesLoadUnloadErrorShowRetry"] = null;
                            guiEnv.SwitchMasterScreen(Screens.GenericSlavesError);
                            return;
                        }
                    )
                )
            );


            verifyingSlavesProtocolParsedError.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show protocol parsing Error",
                        delegate() {
                            // The parse error screen also shows no retry and reads the list and
                            // description left by verifyingSlavesProtocolParsed.
                            context["SlavesErrorTitle"] = "Error in protocol parsing for the following instrument(s)";
                            context["SlavesLoadUnloadErrorShowRetry"] = null;
                            guiEnv.SwitchMasterScreen(Screens.GenericSlavesError);
                            return;
                        }
                    )
                )
            );


            slavesProtocolCancelError.EntryActions.Add(
                new CommandAction(
                    guiEnv,
                    new DelegateCommand(
                        "Show protocol canceling Error",
                        delegate() {
                            // The cancel error screen reads the list and description left by
                            // slavesProtocolCanceling; Acknowledge returns to the confirm screen.
                            context["SlavesErrorTitle"] = "Error in protocol canceling for the following instrument(s)";
                            context["SlavesLoadUnloadErrorShowRetry"] = null;
                            guiEnv.SwitchMasterScreen(Screens.GenericSlavesError);
                            return;
                        }
                    )
                )
            );
        }
    }
}
