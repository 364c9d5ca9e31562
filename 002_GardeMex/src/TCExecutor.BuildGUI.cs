/*
 * Creates the objects that make up the graphical user interface's state machine and its trigger
 * events, as part of the executor class. BuildGUIStates only constructs and names the state
 * machines, states and transition junctions and stores each in a field. It adds no state to any
 * machine and connects nothing, so these fields must be filled before any code links them into
 * transitions. BuildGUIEvents creates three trigger events and registers each with guiEnv, which
 * must already be set when it runs.
 */
using StateMachine;

namespace GardeMex
{
    /// <summary>
    /// A class to execute the state machine corresponding to
    /// the graphical user interface.
    /// </summary>
    public partial class TCExecutor : AsynchronousExecutor
    {
        #region Build Up State Machine Resources
        /// <summary>
        /// builds up the states of the state machining corresponding to the graphical
        /// user interface.
        /// </summary>
        private void BuildGUIStates()
        {
            // The outer machine gets its name through the Name property after construction,
            // whereas named states receive theirs as a constructor argument. Calling this method
            // again replaces every field with a fresh object, and anything already built from the
            // earlier instances would keep referring to those.
            gui = new StateMachine.StateMachine();
            gui.Name = "GUI";

            // A second nested machine, named separately; this method only creates it and does not
            // place it inside gui.
            guiOn = new StateMachine.StateMachine();
            guiOn.Name = "GUI_ON";

            // Startup states: the first two carry names, while the resume error, resuming and
            // unloaded startup states use the parameterless constructor.
            startupScreen = new State("STARTUP_SCREEN");
            startupResumePendingScreen = new State("STARTUP_RESUME_PENDING_SCREEN");
            startupResumeError = new State();
            startupResuming = new State();
            // A junction rather than a state, kept in its own field so that one shared point can
            // be referenced when branching into the starting run flow.
            startingRunJunction = new TransitionJunction();
            startupUnloadedScreen = new State();

            // Screens for the unloaded and load-failure conditions, each given a distinct
            // upper-case name string.
            unloadedScreen = new State("UNLOAD_SCREEN");
            unloadedErrorScreen = new State("UNLOAD_ERROR_SCREEN");
            loadErrorScreen = new State("LOAD_ERROR_SCREEN");
            loadBarcodeErrorScreen = new State("LOAD_BARCODE_ERROR_SCREEN");
            loadEnterBarcodeScreen = new State("LOAD_ENTER_BARCODE_SCREEN");

            // Screens covering the run life cycle, from loading a protocol through starting,
            // running, pausing, resuming and ending.
            experimentScreen = new State("EXPERIMENT_SCREEN");
            errorScreen = new State("ERROR_SCREEN");
            runningScreen = new State("RUNNING_SCREEN");
            loadingProtocolScreen = new State("LOADING_PROTOCOL_SCREEN");
            startingRunScreen = new State("STARTING_RUN_SCREEN");
            endingRunScreen = new State("ENDING_RUN_SCREEN");
            pausingScreen = new State("PAUSING_RUN_SCREEN");
            resumingScreen = new State("RESUMING_SCREEN");
            resumingLoadErrorScreen = new State("RESUME_LOADING_ERROR_SCREEN");
            pausedScreen = new State("PAUSED_SCREEN");

            // Pause-related error screens and the protocol load error screen.
            ejectErrorPausedScreen = new State("EJECT_ERROR_PAUSED_SCREEN");
            loadErrorPausedScreen = new State("LOAD_ERROR_PAUSED_SCREEN");
            ejectedPauseScreen = new State("EJECTED_PAUSE_SCREEN");
            protocolLoadErrorScreen = new State("PROTOCOL_LOAD_ERROR_SCREEN");

            // Confirmation screens. The abort confirmation exists as three separate objects for
            // the normal, ejected and paused cases, so each can be given its own transitions.
            enterBarcodeScreen = new State("ENTER_BARCODE_SCREEN");
            runCompleteScreen = new State("RUN_SCRIPT_COMPLETE");
            runProtocolConfirmScreen = new State("RUN_PROTOCOL_CONFIRMATION_SCREEN");
            abortProtocolConfirmScreen = new State("ABORT_PROTOCOL_CONFIRMATION_SCREEN");
            abortScriptConfirmEjectedScreen = new State("EJECTED_ABORT_SCRIPT_CONFIRMATION_SCREEN");
            abortProtocolConfirmPausedScreen = new State("PAUSED_ABORT_PROTOCOL_CONFIRMATION_SCREEN");
            pausingAndAbortingProtocolScreen = new State("PAUSING_AND_ABORTING_SCREEN");

            // A ready state paired with a junction for branching after protocol parsing.
            readyProtocolState = new State("PROTOCOL_IS_READY");
            protocolParseJunction = new TransitionJunction();

            // Screens for entering username and password for login session
            chooseUserSourceScreen = new State("CHOOSE_USER_SOURCE_SCREEN");
            // Login, logout and password screens; the run protocol login and password states below
            // are distinct objects from these general ones.
            loginUserScreen = new State("LOGIN_USER_SCREEN");
            logoutUserScreen = new State("LOGOUT_USER_SCREEN");
            enterPasswordScreen = new State("ENTER_PASSWORD_SCREEN");

            editPasswordScreen = new State("EDIT_PASSWORD_SCREEN");

            runProtocolLoginScreen = new State("RUN_PROTOCOL_LOGIN_SCREEN");
            runProtocolEnterPassword = new State("RUN_PROTOCOL_ENTER_PASSWORD");

            // Four unnamed junctions follow, for entering and leaving user screens and for
            // acknowledging or cancelling an abort.
            endingRunOnErrorScreen = new State("END_RUN_ERROR_SCREEN");
            protocolRuntimeErrorScreen = new State("RUNTIME_ERROR");
            exitUserScreenJunction = new TransitionJunction();
            enterUserScreenJunction = new TransitionJunction();
            abortProtocolAckJunction = new TransitionJunction();
            abortProtocolCancelJunction = new TransitionJunction();

            // Tool and user management screens; the notification editing states at the end are
            // unnamed.
            toolScreen = new State("TOOLS_SCREEN");
            dateTimeScreen = new State("EDIT_DATETIME_SCREEN");
            manageUsersScreen = new State("MANAGE_USERS_SCREEN");
            editNewUserNameScreen = new State("EDIT_NEW_USERNAME_SCREEN");
            editNewUserScreen = new State("EDIT_NEW_USER_SCREEN");
            editUserScreen = new State("EDIT_USER_SCREEN");
            confirmDeleteUserScreen = new State("CONFIRM_DELETE_USER_SCREEN");
            editNewUserPassword = new State("EDIT_NEW_USER_PASSWORD_SCREEN");
            editUserPassword = new State("EDIT_USER_PASSWORD_SCREEN");
            editUserName = new State("EDIT_USERNAME_SCREEN");
            chooseEditUserEmailNotification = new State();
            editUserEmailNotification = new State();
            editUserSMSNotification = new State();
            editUserCarrierNotification = new State();

            // Protocol Screens
            manageProtocolsScreen = new State("MANAGE_PROTOCOLS_SCREEN");
            // Name entry and display/edit screens for protocols.
            newProtocolNameInputScreen = new State("ENTER_NEW_PROTOCOL_NAME_SCREEN");
            displayEditProtocolScreen = new State("DISP_EDIT_PROTOCOL_SCREEN");

            // Screens for holding protocol info during saving
            savingProtocolsScreen = new State("SAVE_NEW_PROTOCOL");
            savingProtocolErrorScreen = new State("SAVE_NEW_PROTOCOL_ERROR");
            protocolSavedScreen = new State("PROTOCOL_SAVED_SCREEN");

            // Junctions for confirming a save and leaving the edit screen are created among the
            // save screens they branch between.
            confirmSaveProtocolJunction = new TransitionJunction();
            confirmSaveProtocolScreen = new State("CONFIRM_SAVE_PROTOCOL_SCREEN");
            displayEditProtocolExitJunction = new TransitionJunction();
            protocolDiscardConfirmScreen = new State("PROTOCOL_DISCARD_CONFIRM");

            // Protocol management states created without names, covering adding, copying, editing,
            // deletion, synchronization and I/O errors.
            addProtocolScreen = new State();
            copyProtocolScreen = new State();
            editLocalProtocolScreen = new State();
            editUSBScriptScreen = new State();
            confirmProtocolDelete = new State();
            confirmProtocolAdd = new State();
            confirmSynchronizeScript = new State();
            confirmSynchronizeStep = new State();
            protocolIOErrorScreen = new State();

            editProtocolName = new State();
            confirmProtocolSave = new State();
            protocolSynchronizingScreen = new State();
            protocolSynchronizationDone = new State();

            // Protocol property editing states, including tags, sub-tags and holding temperature,
            // all unnamed.
            saveProtocolAs = new State();
            editProtocolNamePropertiesScreen = new State();
            editProtocolTags = new State();
            addProtocolTags = new State();
            createProtocolTag = new State();
            addProtocolSubTags = new State();
            createProtocolSubTag = new State();
            editProtocolHoldingTemp = new State();
            clearProtocolHoldingTemp = new State();

            editSettingScreen = new State();

            // instrument control
            manualControlScreen = new State("MANUAL_CONTROL_SCREEN");
            // Confirmation and error states for manual control, unnamed unlike the manual control
            // screen itself.
            confirmManualControlScreen = new State();
            manualControlErrorScreen = new State();

            // States for editing manual control values.
            editManualTempScreen = new State();
            editManualRampRateScreen = new State();
            editManualOverdriveFactorScreen = new State();

            // for calibration screens
            techSupportToolScreen = new State();
            // Tool screens, followed by calibration and ramp rate screens.
            burningToolScreen = new State();
            modelToolScreen = new State();

            currentCalibrationScreen = new State();
            rampRateScreen = new State();

            // Log export flow: choosing, exporting, failure and success states.
            exportLogScreen = new State();
            exportingLogScreen = new State();
            exportLogError = new State();
            exportLogSuccess = new State();

            // Network settings editing states.
            editNetworkErrorScreen = new State();
            editNetworkScreen = new State();
            editNetworkIPAddressScreen = new State();
            editNetworkMaskAddressScreen = new State();
            editNetworkDNSAddressScreen = new State();
            editTopazAddressScreen = new State();
            editNetworkNameScreen = new State();

            // Email Server Screens
            editMailServerAddress = new State();
            // The remaining mail server settings and test states.
            editMailServerPort = new State();
            editMailServerUsername = new State();
            editMailServerPassword = new State();
            editMailServerFrom = new State();
            testMailServer = new State();
            testMailServerDone = new State();

            // Group mode and slave list editing screens.
            editGroupModeScreen = new State();
            editSlaveListScreen = new State();
            addMoreSlavesScreen = new State();
            editSlaveScreen = new State();

            // GUI for running protocols in group mode
            groupMode = new StateMachine.StateMachine();
            // Of the group mode machines, only this one is named here; slaveMode and masterMode
            // are created with no name assigned.
            groupMode.Name = "GROUP_MODE_GUI";
            // Single mode is a plain state, not a nested machine like the slave and master modes.
            singleMode = new State("SINGLE_MODE");
            slaveMode = new StateMachine.StateMachine();
            masterMode = new StateMachine.StateMachine();
            slaveModeScreen = new State("SLAVE_MODE_SCREEN");
            // Unnamed states for choosing chip count, locking slaves, selecting experiments,
            // loading and unloading, running and verifying. The verifying states are duplicated as
            // AfterError variants, which gives error paths their own objects.
            selectChipCountScreen = new State();
            slavesLockError = new State();
            waitingForSlavesLock = new State();
            selectSlavesExperimentScreen = new State();
            unloadLoadSlavesScreen = new State();
            slavesRunningScreen = new State();
            slavesDoneScreen = new State();
            verifyingSlavesLoadedState = new State();
            verifyingSlavesUnloadedState = new State();
            verifyingSlavesLoadedStateAfterError = new State();
            verifyingSlavesUnloadedStateAfterError = new State();
            loadSlavesError = new State();
            unloadSlavesError = new State();

            // Slave Protocol States
            slavesLoadingProtocol = new State("SLAVE_LOADING_PROTOCOL");
            // Named states for slaves loading and parsing a protocol, with each verification split
            // into a success state and an error state.
            slavesParsingProtocol = new State("SLAVE_PARSING_PROTOCOL");
            verifyingSlavesProtocolLoadedError = new State("SLAVE_VERIFYING_PROTOCOL_LOADED_ERROR");
            verifyingSlavesProtocolLoaded = new State("SLAVE_VERIFYING_PROTOCOL_LOADED");
            verifyingSlavesProtocolParsedError = new State("SLAVE_VERIFYING_PROTOCOL_PARSED_ERROR");
            verifyingSlavesProtocolParsed = new State("SLAVE_VERIFYING_PROTOCOL_PARSED");

            // Slave Protocol Confirmation states
            slavesProtocolConfirmScreen = new State();
            // States for confirming, cancelling and waiting on the slaves' protocol.
            slavesProtocolCancelError = new State();
            slavesProtocolCanceling = new State();
            waitingForSlavesProtocolDone = new State();

            // Two quit states, one for leaving on error and one for leaving without.
            quitModeOnError = new State();
            quitMode = new State();

            // Unnamed state for a protocol parse error, separate from the protocol load error
            // screens.
            protocolParseErrorScreen = new State();

            // calibration group state machine
            calibrationScreensOn = new StateMachine.StateMachine();

            // calibration screens
            calibrationTypeChooseScreen = new State();
            // Calibration screens for manual and automatic calibration, each with start, end and
            // error states; calibrationScreensOn above is a nested machine with no name set.
            calibrationStartScreen = new State();
            calibrationSetTempScreen = new State();
            calibrationEndScreen = new State();
            calibrationEnterTempScreen = new State();
            calibrationErrorScreen = new State();
            autoCalibrationStartScreen = new State();
            autoCalibrationExecuteScreen = new State();
            autoCalibrationEndScreen = new State();
            autoCalibrationErrorScreen = new State();
            calibrationSetTempScreenStart = new State();
            // Junctions for setting temperature and going back within calibration.
            calibrationSetTemperatureJunction = new TransitionJunction();
            calibrationBackJunction = new TransitionJunction();
        }

        /// <summary>
        /// Builds up the trigger events in the state machine corresponding to
        /// TCGUI. 
        /// </summary>
        private void BuildGUIEvents()
        {
            // Each event is built from a GUIEvents value, and the instances stored in these fields
            // are the same ones registered below.
            updateScreen = new TriggerEvent(GUIEvents.UpdateScreen);
            ack = new TriggerEvent(GUIEvents.Acknowledge);
            ignore = new TriggerEvent(GUIEvents.Ignore);

            // guiEnv must be non-null here, or the first call throws NullReferenceException; the
            // events are added in the order update, acknowledge, ignore.
            guiEnv.AddEvent(this.updateScreen);
            guiEnv.AddEvent(this.ack);
            guiEnv.AddEvent(this.ignore);
        }
        #endregion
    }
}
