/*
 * Holds the executor's state model: fields for the TC machine and its protocol-running, monitor
 * and progress-monitor sub-machines, and for the GUI machine with its many screens and junctions.
 * The status properties look up the active state of the tc and gui machines in CurrentActiveStates
 * and map it, in a fixed priority order, to a flag, a SlaveStatus or a ProtocolRunStatus.
 * BuildTCStates and BuildTCEvents create and name the TC-side machines, states, junctions and
 * trigger events, and BuildTCEvents registers most of those events with Environment. Both build
 * methods fill fields in place, so every state the status properties compare against comes from
 * these objects.
 */
using StateMachine;

namespace GardeMex
{
    public partial class TCExecutor : AsynchronousExecutor
    {
        /// <summary>
        /// Read by CurrentProtocolRunStatus, whose IsPauseRequested flag lets an idle protocol
        /// state report as paused.
        /// </summary>
        private AppContext context;
        private TCSimulation env;
        private GUI guiEnv;
        private SlaveEnvironment slaveEnv;

        // TC States and State Machine
        State boot, forceShutdown, unloaded, loaded, unloading, loading, unloadingError, loadingError, criticalError;
        /// <summary>
        /// Top-level TC machine; its active state, looked up by this object in CurrentActiveStates,
        /// drives the load, unload and error answers of the status properties.
        /// </summary>
        StateMachine.StateMachine tc;

        State loadingCurrentTCState, savingCurrentTCState;

        State ready;
        /// <summary>
        /// Created by BuildTCStates under the name "ON", as a separate machine from tc.
        /// </summary>
        StateMachine.StateMachine on;
        TransitionJunction resumingJunction;
        State resumingScreen, resumingLoadErrorScreen, resumingTC;

        // Protocol Running States
        StateMachine.StateMachine protocolRunningState;
        State readyProtocolState;
        State protocolIdle;
        TransitionJunction protocolParseJunction;
        State readInstructionState, waitInstructionState, settingTemperatureState, readingTemperatureState;
        TransitionJunction instructionReadJunction, instructionDoneJunction, temperatureJunction, temperatureReadJunction;
        State holdingTemp;

        // Monitor State Machine
        StateMachine.StateMachine monitor, monitorOn;
        State monitorOff, monitorReading, monitorIdle;
        TimerStateMachine monitorTimer;

        //Progress Monitor state machine
        StateMachine.StateMachine progressMonitor, progressMonitorOn;
        State progressMonitorOff, progressMonitorSave, progressMonitorIdle;
        TimerStateMachine progressTimer;

        // Set Temperature Watch Dog state machine
        TimerStateMachine setTemperatureTimerWatchdog;
        /// <summary>
        /// Returns the field itself, so callers share the same watchdog instance; it reads null
        /// until some code assigns the field.
        /// </summary>
        public TimerStateMachine SetTemperatureTimerWatchdog { get { return setTemperatureTimerWatchdog; } }
        // TC Events
        TriggerEvent reboot, majorError, bootDone;
        TriggerEvent unload;
        TriggerEvent load;
        TriggerEvent unloadDone;
        TriggerEvent loadDone;
        TriggerEvent loadError, loadBarcodeError;
        TriggerEvent unloadError;
        TriggerEvent shutdownDone;
        TriggerEvent startMonitor, stopMonitor;
        TriggerEvent monitorReadDone, monitorRead;
        /// <summary>
        /// Created in BuildTCEvents but not passed to Environment.AddEvent there.
        /// </summary>
        TriggerEvent instructionEvent;

        // GUI States and State Machine
        StateMachine.StateMachine gui, guiOn;

        /*
         * If you add a new GUI screen you need to add it below
         */
        State startupScreen, experimentScreen, errorScreen, startupUnloadedScreen, startupResumePendingScreen,
            startupResuming, startupResumeError;
        TransitionJunction startingRunJunction;
        /// <summary>
        /// Several of these screens are the GUI states the status properties compare against; for
        /// example, endingRunOnErrorScreen counts as running in both CurrentSlaveStatus and
        /// CurrentProtocolRunStatus.
        /// </summary>
        State unloadedErrorScreen, unloadedScreen, loadErrorScreen, loadBarcodeErrorScreen, runningScreen,
            pausedScreen, startingRunScreen, endingRunScreen, pausingScreen, loadingProtocolScreen,
            endingRunOnErrorScreen, protocolRuntimeErrorScreen, loadEnterBarcodeScreen, enterBarcodeScreen,
            ejectErrorPausedScreen, loadErrorPausedScreen, ejectedPauseScreen, protocolLoadErrorScreen, abortProtocolConfirmScreen, abortScriptConfirmEjectedScreen, abortProtocolConfirmPausedScreen,
            runProtocolLoginScreen, runProtocolEnterPassword, runCompleteScreen, runProtocolConfirmScreen;

        // Tool Screen States
        State toolScreen, dateTimeScreen, manageUsersScreen, editNewUserNameScreen, editNewUserScreen,
            editUserScreen, confirmDeleteUserScreen, editNewUserPassword, editUserPassword, editUserName;
        State editSettingScreen, techSupportToolScreen, burningToolScreen, modelToolScreen;
        State chooseEditUserEmailNotification, editUserSMSNotification, editUserCarrierNotification, 
            editUserEmailNotification;
        State exportLogScreen, exportLogSuccess, exportLogError, exportingLogScreen;

        /// <summary>
        /// Reported by CurrentSlaveStatus as ProtocolError, together with the protocol load and
        /// runtime error screens.
        /// </summary>
        State protocolParseErrorScreen;

        // GUI Events
        TriggerEvent updateScreen, ack, ignore;
        TransitionJunction exitUserScreenJunction, enterUserScreenJunction, abortProtocolAckJunction,
            abortProtocolCancelJunction;

        // Protocol Screen States
        State chooseUserSourceScreen, loginUserScreen, logoutUserScreen, enterPasswordScreen, editPasswordScreen,
            manageProtocolsScreen, newProtocolNameInputScreen, displayEditProtocolScreen, addProtocolScreen,
            copyProtocolScreen, editLocalProtocolScreen, editUSBScriptScreen, confirmProtocolDelete,
            confirmProtocolAdd, confirmSynchronizeScript, confirmSynchronizeStep,
            protocolIOErrorScreen, editProtocolName, confirmProtocolSave, protocolSynchronizingScreen, protocolSynchronizationDone,
            editProtocolTags, addProtocolTags, addProtocolSubTags, createProtocolTag, createProtocolSubTag,
            editProtocolHoldingTemp, clearProtocolHoldingTemp, editProtocolNamePropertiesScreen, savingProtocolsScreen,
            savingProtocolErrorScreen, protocolSavedScreen;

        // Manual control screen states
        State confirmManualControlScreen, manualControlScreen, manualControlErrorScreen, editManualTempScreen,
            editManualRampRateScreen, editManualOverdriveFactorScreen;
        State editNetworkErrorScreen, editNetworkScreen, editNetworkIPAddressScreen, editNetworkMaskAddressScreen,
            editNetworkDNSAddressScreen, editTopazAddressScreen, editNetworkNameScreen;
        State editMailServerAddress, editMailServerPort, editMailServerUsername, editMailServerPassword,
            editMailServerFrom, testMailServer, testMailServerDone;
        State rampRateScreen;

        State saveProtocolAs;
        State confirmSaveProtocolScreen;
        TransitionJunction confirmSaveProtocolJunction, displayEditProtocolExitJunction;

        State editGroupModeScreen, editSlaveListScreen, addMoreSlavesScreen, editSlaveScreen,
            protocolDiscardConfirmScreen, pausingAndAbortingProtocolScreen;

        StateMachine.StateMachine groupMode, masterMode, slaveMode;
        State singleMode, slaveModeScreen, quitModeOnError, quitMode, selectChipCountScreen, slavesLockError, waitingForSlavesLock,
            unloadLoadSlavesScreen, selectSlavesExperimentScreen, slavesRunningScreen, slavesDoneScreen,
            verifyingSlavesLoadedState, verifyingSlavesUnloadedState,
            loadSlavesError, unloadSlavesError, verifyingSlavesLoadedStateAfterError, verifyingSlavesUnloadedStateAfterError,
            slavesProtocolConfirmScreen, slavesLoadingProtocol, slavesParsingProtocol, waitingForSlavesProtocolDone,
            verifyingSlavesProtocolLoadedError, verifyingSlavesProtocolLoaded, verifyingSlavesProtocolParsedError,
            verifyingSlavesProtocolParsed,
            slavesProtocolCanceling, slavesProtocolCancelError;

        //calibration screen states
        TransitionJunction calibrationSetTemperatureJunction, calibrationBackJunction;
        State calibrationTypeChooseScreen, calibrationStartScreen, calibrationSetTempScreen, calibrationEndScreen, calibrationEnterTempScreen, calibrationErrorScreen;
        State autoCalibrationStartScreen, autoCalibrationEndScreen, autoCalibrationErrorScreen, autoCalibrationExecuteScreen;

        // calibration state machine
        State calibrationSetTempScreenStart;
        StateMachine.StateMachine calibrationScreensOn;
        State currentCalibrationScreen;

        public bool wasGoingIntoMasterMode;

        /// <summary>
        /// Backing field for IsVacuumDisabled; it starts false and changes only through that
        /// setter.
        /// </summary>
        private bool vacuumDisabled;

        public bool IsUnloaded
        {
            get
            {
                // Looks up the screen that is active in the gui machine; only that one screen is
                // compared, and the TC machine's state is ignored.
                State gs = CurrentActiveStates[gui];

                return (gs == this.unloadedScreen);
            }
        }

        /// <summary>
        /// Does not check for TC State ... only GUI state. Does not include load or unload error (where SAT will say is is unloaded
        /// because the stage is in an unknown state and can not be properly tracked, also stage could have moved even when the SAT
        /// said the stage unloaded ... only use if you are just finding out whether SAT is sitting idle at a top level screen.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                // Same lookup as IsUnloaded, but three top-level screens count as idle, not just
                // the unloaded one.
                State gs = CurrentActiveStates[gui];
                
                return (gs == this.unloadedScreen || gs == this.experimentScreen || gs == this.startupUnloadedScreen);
            }
        }

        public bool IsVacuumDisabled
        {
            get
            {
                return this.vacuumDisabled;
            }
            // Stores the value as given, with no check on the machines' current state.
            set
            {
                this.vacuumDisabled = value;
            }
        }

        public SlaveStatus CurrentSlaveStatus
        {
            get
            {
                // Both machines are read once at the start, so every branch below compares against
                // the same snapshot of the two states.
                State guiState = CurrentActiveStates[gui];
                State tcState = CurrentActiveStates[tc];

                // Branch order sets the priority. TC load and unload errors win over any screen.
                // GUI screens are checked next, and forceShutdown or criticalError only after
                // them. For example, with tc in forceShutdown while gui shows runningScreen, the
                // result is RunningProtocol and not MajorError. experimentScreen maps to Loaded
                // only when nothing earlier matched, and any state not listed falls through to
                // Busy.
                if (tcState == unloadingError)
                    return SlaveStatus.UnloadError;
                else if (tcState == loadingError)
                    return SlaveStatus.LoadError;
                else if (guiState == unloadedScreen || guiState == startupUnloadedScreen)
                    return SlaveStatus.Unloaded;
                else if (guiState == protocolLoadErrorScreen || guiState == protocolRuntimeErrorScreen || guiState == this.protocolParseErrorScreen)
                    return SlaveStatus.ProtocolError;
                else if (guiState == readyProtocolState)
                    return SlaveStatus.ProtocolParsed;
                else if (guiState == runProtocolConfirmScreen)
                    return SlaveStatus.ProtocolLoaded;
                else if (guiState == loadingProtocolScreen)
                    return SlaveStatus.LoadingProtocol;
                else if (guiState == startingRunScreen)
                    return SlaveStatus.ParsingProtocol;
                else if (guiState == runningScreen || guiState == endingRunScreen || guiState == endingRunOnErrorScreen)
                    return SlaveStatus.RunningProtocol;
                else if (guiState == runCompleteScreen) 
                    return SlaveStatus.ProtocolRunDone;
                else if (tcState == forceShutdown || tcState == criticalError)
                    return SlaveStatus.MajorError;
                else if (guiState == experimentScreen)
                    return SlaveStatus.Loaded;
                else
                    return SlaveStatus.Busy;
            }
        }

        public bool IsReadyForOperation
        {
            get
            {
                return true;
            }
        }

        public ProtocolRunStatus CurrentProtocolRunStatus
        {
            get
            {
                // Reads the TC state before the GUI state, but the branches below test GUI screens
                // first, so the GUI screen usually decides the answer.
                State tcState = CurrentActiveStates[tc];
                State guiState = CurrentActiveStates[gui];

                // As in CurrentSlaveStatus, the first match wins. For example, gui on pausedScreen
                // with tc in loadingError returns Paused, because the Paused branch comes before
                // the ResumingLoadError one. Paused is also returned when tc sits in protocolIdle
                // and the context reports a pause request. TC-only states such as loading,
                // unloaded and criticalError are checked last, and anything else is Idle.
                if (guiState == runningScreen || guiState == endingRunOnErrorScreen)
                    return ProtocolRunStatus.Running;
                else if (guiState == startingRunScreen || guiState == loadingProtocolScreen)
                    return ProtocolRunStatus.LoadingProtocol;
                else if (guiState == pausingScreen)
                    return ProtocolRunStatus.Pausing;
                else if (guiState == pausingAndAbortingProtocolScreen)
                    return ProtocolRunStatus.Aborting;
                else if (guiState == endingRunScreen)
                    return ProtocolRunStatus.Finishing;
                else if (guiState == pausedScreen || (tcState == protocolIdle&& context.IsPauseRequested))    ///To return correct protocol status in queue screen
                    return ProtocolRunStatus.Paused;
                else if (guiState == resumingScreen)
                    return ProtocolRunStatus.Resuming;
                else if (tcState == loading)
                    return ProtocolRunStatus.Loading;
                else if (tcState == loadingError || guiState == resumingLoadErrorScreen)
                    return ProtocolRunStatus.ResumingLoadError;
                else if (tcState == unloadingError)
                    return ProtocolRunStatus.UnloadingError;
                else if (tcState == unloaded)
                    return ProtocolRunStatus.Unloaded;
                else if (tcState == criticalError)
                    return ProtocolRunStatus.Error;
                else
                    return ProtocolRunStatus.Idle;
            }
        }

        #region Build the SM's

        /// <summary>
        /// Creates fresh machine, state and junction objects and assigns them to the TC-side
        /// fields. It does not link them or add transitions, and calling it again replaces every
        /// object it builds with a new instance.
        /// </summary>
        void BuildTCStates()
        {
            // Each StateMachine gets its Name set right after construction; State objects instead
            // take their name through the constructor.
            tc = new StateMachine.StateMachine();
            tc.Name = "TC";
            monitor = new StateMachine.StateMachine();
            monitor.Name = "TC_MONITOR";

            // progressMonitorOn is a separate machine object from progressMonitor; nothing in this
            // method nests one inside the other.
            progressMonitor = new StateMachine.StateMachine();
            progressMonitor.Name = "PROGRESS_MONITOR";

            progressMonitorOn = new StateMachine.StateMachine();
            progressMonitorOn.Name = "PROGRESS_MONITOR_ON";

            boot = new State("BOOT");
            forceShutdown = new State("FORCE_SHUTDOWN");

            // The "ON" machine is built here alongside the TC states; ready, loaded and the other
            // states are plain objects until something places them in a machine.
            on = new StateMachine.StateMachine();
            on.Name = "ON";

            loaded = new State("LOADED");
            unloading = new State("UNLOADING");
            unloaded = new State("UNLOADED");
            loading = new State("LOADING");
            unloadingError = new State("UNLOADING_ERROR");
            loadingError = new State("LOADING_ERROR");
            loadingCurrentTCState = new State("LOADING_TC_STATE");
            savingCurrentTCState = new State("SAVING_TC_STATE");
            ready = new State("READY");
            criticalError = new State("CRITICAL_ERROR");

            // The protocol-running machine and its instruction and temperature states are built
            // together. The four junctions below take no name, unlike the states.
            protocolRunningState = new StateMachine.StateMachine();
            protocolRunningState.Name = "Protocol_Running";
            readInstructionState = new State("READ_PROTOCOL_INST_STATE");
            waitInstructionState = new State("WAIT_INST_STATE");
            settingTemperatureState = new State("SET_TEMP_STATE");
            readingTemperatureState = new State("READ_TEMP_STATE");
            instructionReadJunction = new TransitionJunction();
            instructionDoneJunction = new TransitionJunction();
            temperatureJunction = new TransitionJunction();
            temperatureReadJunction = new TransitionJunction();
            // resumingJunction and resumingTC are built here with the TC objects, although the
            // field declarations group them with the GUI resuming screens.
            resumingJunction = new TransitionJunction();
            resumingTC = new State("RESUMING_TC");

            // protocolIdle is the state CurrentProtocolRunStatus compares the tc state against
            // when it checks for a pending pause.
            protocolIdle = new State("PROTOCOL_IDLE_STATE");
            holdingTemp = new State("HOLDING_TEMP");
        }

        /// <summary>
        /// Wraps each TCEvents value in a TriggerEvent stored in its field. Every event must exist
        /// before the AddEvent calls below, because the field would otherwise still be null when it
        /// is registered.
        /// </summary>
        void BuildTCEvents()
        {
            // reboot and instructionEvent are created here but are the two events this method does
            // not register with Environment.
            reboot = new TriggerEvent(TCEvents.Reboot);
            bootDone = new TriggerEvent(TCEvents.BootDone);
            majorError = new TriggerEvent(TCEvents.MajorError);
            shutdownDone = new TriggerEvent(TCEvents.ShutdownDone);
            unload = new TriggerEvent(TCEvents.Unload);
            load = new TriggerEvent(TCEvents.Load);
            unloadDone = new TriggerEvent(TCEvents.UnloadDone);
            loadDone = new TriggerEvent(TCEvents.LoadDone);
            loadError = new TriggerEvent(TCEvents.LoadError);
            loadBarcodeError = new TriggerEvent(TCEvents.LoadBarcodeError);
            unloadError = new TriggerEvent(TCEvents.UnloadError);
            startMonitor = new TriggerEvent(TCEvents.StartMonitor);
            stopMonitor = new TriggerEvent(TCEvents.StopMonitor);
            monitorReadDone = new TriggerEvent(TCEvents.MonitorReadDone);
            monitorRead = new TriggerEvent(TCEvents.MonitorRead);
            instructionEvent = new TriggerEvent(TCEvents.Instruction);

            // Registers fourteen of the sixteen events built above with the executor's
            // Environment.
            this.Environment.AddEvent(bootDone);
            this.Environment.AddEvent(unloadDone);
            this.Environment.AddEvent(loadDone);
            this.Environment.AddEvent(loadError);
            this.Environment.AddEvent(loadBarcodeError);
            this.Environment.AddEvent(unloadError);
            this.Environment.AddEvent(majorError);
            this.Environment.AddEvent(shutdownDone);
            this.Environment.AddEvent(unload);
            this.Environment.AddEvent(load);
            this.Environment.AddEvent(startMonitor);
            this.Environment.AddEvent(stopMonitor);
            this.Environment.AddEvent(monitorReadDone);
            this.Environment.AddEvent(monitorRead);
        }
        #endregion //Build the TC and GUI SM's
    }
}
