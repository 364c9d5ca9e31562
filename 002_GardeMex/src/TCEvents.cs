/*
 * Defines the string names of events used across the program in three classes: TCEvents for
 * control, instruction, running, monitoring and protocol-loader events, GUIEvents for actions
 * taken on screens, and MasterGUIEvents for actions on slaves. Each name is a public static string
 * field with an initializer, so code refers to an event by field while the string value is what
 * identifies it. Many operations come as a request plus a _DONE and an _ERROR outcome. Fields that
 * share a name across classes, such as ResumeProtocol, Acknowledge, Ignore and Cancel, hold
 * different strings, so they stay distinct events.
 */
using StateMachine;

namespace GardeMex
{
    /// <summary>
    /// Events outside the screen layer. Their values carry no prefix, unlike most GUIEvents and
    /// MasterGUIEvents values.
    /// </summary>
    public class TCEvents
    {

        //
        // Control events
        //
        public static string Reboot = "REBOOT";
        /// <summary>
        /// Three alternative boot outcomes are declared. The value of BootDonePlateInside is worded
        /// differently from its field name and also mentions an unload before the self test, so
        /// match on the field rather than on a guessed string.
        /// </summary>
        public static string BootDone = "BOOT_DONE";
        public static string BootDonePlateInside = "BOOT_DONE_NEEDS_UNLOAD_BEFORE_SELF_TEST";
        public static string BootDoneWithResumePending = "BOOT_DONE_WITH_RESUME_PENDING";
        public static string SelfTestDone = "SELF_TEST_DONE";
        public static string SelfTestError = "SELF_TEST_ERROR";
        public static string ShutdownDone = "SHUTDOWN_DONE";
        /// <summary>
        /// Load and unload requests, followed by their _DONE and _ERROR outcomes. LoadBarcodeError
        /// is a separate load failure with its own value.
        /// </summary>
        public static string Unload = "UNLOAD";
        public static string Load = "LOAD";
        public static string Close = "CLOSE";
        public static string UnloadDone = "UNLOAD_DONE";
        public static string LoadDone = "LOAD_DONE";
        /// <summary>
        /// Error and MajorError have no matching request in this class.
        /// </summary>
        public static string Error = "ERROR";
        public static string MajorError = "MAJOR_ERROR";
        public static string UnloadError = "UNLOAD_ERROR";
        public static string LoadError = "LOAD_ERROR";
        public static string LoadBarcodeError = "LOAD_BARCODE_ERROR";
        /// <summary>
        /// Auto-calibration has only outcome events here. The only other AutoCal name in this file
        /// is GUIEvents.AbortAutoCal.
        /// </summary>
        public static string AutoCalError = "AUTO_CAL_ERROR";
        public static string AutoCalDone = "AUTO_CAL_DONE";
    
        /// <summary>
        /// Requests to load and save the stored state. Each outcome value is the request word with
        /// _DONE appended, so TCStateSaved is SAVE_TC_STATE_DONE and TCStateLoaded is
        /// LOAD_TC_STATE_DONE, even though the field names put the words in a different order.
        /// </summary>
        public static string LoadTCState = "LOAD_TC_STATE";
        public static string SaveTCState = "SAVE_TC_STATE";
        public static string TCStateSaved = "SAVE_TC_STATE_DONE";
        public static string TCStateLoaded = "LOAD_TC_STATE_DONE";

        //
        // Instruction Events
        //
        public static string SetTemperature = "SET_TEMPERATURE";
        /// <summary>
        /// Setting and reading temperature follow the request, _DONE and _ERROR pattern. The read
        /// request and done values use READ_TEMP, but the read error uses READ_TEMPERATURE_ERROR,
        /// so that error string is not the request string plus a suffix.
        /// </summary>
        public static string SetTemperatureDone = "SET_TEMPERATURE_DONE";
        public static string SetTemperatureError = "SET_TEMPERATURE_ERROR";
        public static string ReadTemperature = "READ_TEMP";
        public static string ReadTemperatureDone = "READ_TEMP_DONE";
        public static string ReadTemperatureError = "READ_TEMPERATURE_ERROR";
        /// <summary>
        /// Only the outcomes of a ramp-rate change appear in this class. The screen side has
        /// EnterRampRate and EditManualRampRate.
        /// </summary>
        public static string SetRampRateDone = "SET_RAMP_RATE_DONE";
        public static string SetRampRateError = "SET_RAMP_RATE_ERROR";
        //
        //Instruction Sequencer events
        //
        public static string LoadInstruction = "LOAD_INSTRUCTION";
        /// <summary>
        /// Alternative results around LoadInstruction and waiting. Their values share no common
        /// prefix with the request value LOAD_INSTRUCTION.
        /// </summary>
        public static string InstructionLoadError = "INSTRUCTION_LOAD_ERROR";
        public static string NoInstruction = "NO_INSTRUCTION";
        public static string InstructionWaitTimeout = "WAIT_INSTRUCTION_TIMEOUT";
        public static string WaitDone = "WAIT_DONE";
        //
        // Running events
        //
        public static string Ready = "TC_READY";
        /// <summary>
        /// Ready's value is TC_READY. Pause and resume each come as a request (PauseTC, ResumeTC)
        /// and as a past-tense event (TCPaused, TCResumed), with separate values for each.
        /// </summary>
        public static string TCResumed = "TC_RESUMED";
        public static string TCPaused = "TC_PAUSED";
        public static string ResumeTC = "RESUME_TC";
        public static string PauseTC = "PAUSE_TC";
        //
        // Monitoring events
        //
        public static string StartMonitor = "MONITOR_START";
        /// <summary>
        /// Monitor start and stop, plus a read request and its done event. UpdateStatus holds
        /// UPDATE_STATUS, which is distinct from GUIEvents.UpdateScreen's UPDATE_SCREEN.
        /// </summary>
        public static string StopMonitor = "MONITOR_STOP";
        public static string MonitorReadDone = "MONITOR_READ_DONE";
        public static string MonitorRead = "MONITOR_READ";
        public static string UpdateStatus = "UPDATE_STATUS";
        //
        // Relationnal database
        //
        public static string DatabaseError = "DATABASE_ERROR";
        //=================
        //PROTOCOLE LOADER
        //================
        public static string Instruction = "INSTRUCTION";
        /// <summary>
        /// Protocol loader events. TCEvents.ResumeProtocol is RESUME_PROTOCOL, which is distinct
        /// from GUIEvents.ResumeProtocol, GUI_RESUME_PROTOCOL.
        /// </summary>
        public static string CalibUpdateTemperatureSensor = "UPDATE_TEMPERATURE_SNS_CALIB";
        public static string StartProgressMonitor = "START_PROGRESS_MONITOR";
        public static string StopProgressMonitor = "STOP_PROGRESS_MONITOR";
        public static string ResumeProtocol = "RESUME_PROTOCOL";
        public static string ProtocolEnded = "PROTOCOL_ENDED";
    }

    /// <summary>
    /// Events raised from screens. Most values start with GUI_, but several do not, for example
    /// UPDATE_SCREEN, PROTOCOL_SAVED, START_OPERATION, BACK, NEXT and RETRY. A few others start
    /// with GROUP_MODE_ or INPUT_CALIB_.
    /// </summary>
    public class GUIEvents
    {
        public static string UpdateScreen = "UPDATE_SCREEN";
        public static string Acknowledge = "GUI_ACK";
        public static string Ignore = "GUI_IGNORE";
        public static string Cancel = "GUI_CANCEL";
        public static string ProtocolSelected = "GUI_PRTOCOL_SELECTED";

        /// <summary>
        /// User login, logout and account editing, including barcode, password and user-name edits.
        /// </summary>
        public static string Users = "GUI_USER";
        public static string LoginUser = "GUI_LOGIN_USER";
        public static string LogoutUser = "GUI_LOGOUT_USER";
        public static string AddUser = "GUI_ADD_USER";
        public static string DeleteUser = "GUI_DELETE_USER";
        public static string EditUser = "GUI_EDIT_USER";
        public static string SaveUser = "GUI_SAVE_USER";
        public static string SkipBarcode = "GUI_SKIP_BARCODE";
        public static string EditBarcode = "GUI_EDIT_BARCODE";
        public static string EditPassword = "GUI_EDIT_PASSWORD";
        public static string EditUserName = "GUI_EDIT_USERNAME";
       
        /// <summary>
        /// Loading a protocol from the screens: load, parse and the loaded notice.
        /// </summary>
        public static string LoadProtocol = "GUI_LOAD_PROTOCOL";
        public static string ParseProtocol = "GUI_PARS_PROTOCOL";
        public static string ProtocolLoaded = "GUI_PROTOCOL_LOADED";

        /// <summary>
        /// Run control for a protocol. PauseAndAbortProtocol is an event of its own with its own
        /// value, not a pairing of PauseProtocol and AbortProtocol.
        /// </summary>
        public static string AbortProtocol = "GUI_ABORT_PROTOCOL";
        public static string PauseAndAbortProtocol = "GUI_PAUSE_AND_ABORT_PROTOCOL";
        public static string ResumeProtocol = "GUI_RESUME_PROTOCOL";
        public static string PauseProtocol = "GUI_PAUSE_PROTOCOL";
        public static string GotoExperimentScreen = "GUI_GOTO_PROTOCOLS_SCREEN";

        public static string Tools = "GUI_TOOL";
        public static string EditDateTime = "GUI_EDIT_DATETIME";

        //Manger screen events
        public static string ManagerUsers = "GUI_MANAGE_USERS";
        public static string ManagerProtocols = "GUI_MANAGE_PROTOCOLS";
        public static string EditProtocol = "GUI_EDIT_PROTOCOL";
        public static string AddProtocol = "GUI_ADD_PROTOCOL";
        public static string SynchronizeProtocol = "GUI_SYNCHRONIZE_PROTOCOL";
        public static string DeleteProtocol = "GUI_DELETE_PROTOCOL";
        public static string CopyProtocol = "GUI_COPY_PROTOCOL";
        public static string EditProtocolName = "GUI_EDIT_PROTOCOL_NAME";
        public static string EditProtocolClearHoldingTemperature = "GUI_EDIT_PROTOCOL_CLEAR_HOLDING";
        public static string EditProtocolSetHoldingTemperature = "GUI_EDIT_PROTOCOL_SET_HOLDING";
        public static string EditProtocolTags = "GUI_EDIT_PROTOCOL_TAGS";
        public static string AddProtocolTag = "GUI_ADD_PROTOCOL_TAG";
        public static string AddProtocolSubTag = "GUI_ADD_PROTOCOL_SUBTAG";
        public static string CreateProtocolTag = "GUI_CREATE_PROTOCOL_TAG";
        public static string SaveProtocolAs = "GUI_SAVE_PROTOCOL_AS";
        public static string NewProtocol = "GUI_NEW_PROTOCOL";
        public static string SaveProtocol = "GUI_SAVE_PROTOCOL";
        public static string ModifyProtocol = "GUI_MODIFY_PROTOCOL";
        public static string EditProtocolProperties = "GUI_EDIT_PROTOCOL_PROPERTIES";

        /// <summary>
        /// Save outcomes carry no GUI_ prefix, unlike the save requests above them.
        /// </summary>
        public static string ProtocolSaved = "PROTOCOL_SAVED";
        public static string ProtocolSaveError = "PROTOCOL_SAVE_ERROR";

        /// <summary>
        /// Thumb drive import and export, I/O errors, and synchronization results for one protocol
        /// or for all protocols.
        /// </summary>
        public static string AddProtocolsFromThumbdrive = "GUI_ADD_PROTOCOL_FROM_THUMBDRIVE";
        public static string ProtocolCopiedOnThumbdrive = "GUI_PROTOCOL_COPIED_ON_THUMBDRIVE";
        public static string CopyProtocolsToThumbdrive = "GUI_COPY_PROTOCOL_TO_THUMBDRIVE";
        public static string ProtocolIOError = "GUI_PROTOCOL_IO_ERROR";
        public static string ProtocolSynchronized = "GUI_PROTOCOL_SYNCHRONIZED";
        public static string AllProtocolSynchronized = "GUI_ALL_PROTOCOL_SYNCHRONIZED";
        public static string AskProtocolSynchronize = "GUI_ASK_PROTOCOL_SYNCHRONIZE";

        /// <summary>
        /// Manual control: entering and leaving it, its error, and separate edits for temperature,
        /// ramp rate and overdrive.
        /// </summary>
        public static string EditSettings = "GUI_EDIT_SETTINGS";
        public static string EnterManualControl = "GUI_ENTER_MANUAL_CONTROL";
        public static string ExitManualControl = "GUI_EXIT_MANUAL_CONTROL";
        public static string ManualControlError = "GUI_MANUAL_CONTROL_ERROR";
        public static string EditManualTemp = "GUI_EDIT_MANUAL_TEMP";
        public static string EditManualRampRate = "GUI_EDIT_MANUAL_RAMP_RATE";
        public static string EditManualOverdrive = "GUI_EDIT_MANUAL_OVERDRIVE";

        /// <summary>
        /// Tech-support tools, plus the cleaning wizard with next, previous and cancel steps.
        /// </summary>
        public static string EnterTechSupportTools = "GUI_TECH_SUPPORT_TOOLS";
        public static string EnterBurningTool = "GUI_ENTER_BURNING";
        public static string EnterModelTool = "GUI_ENTER_MODEL";
        public static string StartCleaningWizard = "GUI_START_CLEANING_WIZARD";
        public static string WizardNextStep = "GUI_WIZARD_NEXT_STEP";
        public static string WizardPreviousStep = "GUI_WIZARD_PREVIOUS_STEP";
        public static string WizardCancel = "GUI_WIZARD_CANCEL";

        /// <summary>
        /// Log export, with success and error outcomes.
        /// </summary>
        public static string ExportLog = "GUI_EXPORT_LOGS";
        public static string ExportError = "GUI_EXPORT_ERROR";
        public static string ExportSuccess = "GUI_EXPORT_SUCCESS";
        public static string TopazUsers = "GUI_USE_TOPAZ_USERS";
        public static string LocalUsers = "GUI_USE_LOCAL_USERS";


        /// <summary>
        /// Network settings: save, error, whole-form edit, single-field edit, and separate edits
        /// for the IP, mask and DNS addresses.
        /// </summary>
        public static string SaveNetwork = "GUI_SAVE_NETWORK_SETTINGS";
        public static string EditNetworkError = "GUI_EDIT_NETWORK_SETTINGS_ERROR";
        public static string EditNetwork = "GUI_EDIT_NETWORK_SETTINGS";
        public static string EditNetworkField = "GUI_EDIT_NETWORK_SETTINGS_FIELD";
        public static string EditTopazAddress = "GUI_EDIT_TOPAZ_ADDRESS";
        public static string EditNetworkIPAddress = "GUI_EDIT_NETWORK_SETTINGS_IPADDRESS";
        public static string EditNetworkMaskAddress = "GUI_EDIT_NETWORK_SETTINGS_MASKADDRESS";
        public static string EditNetworkDNSAddress = "GUI_EDIT_NETWORK_SETTINGS_DNSADDRESS";

        /// <summary>
        /// Mail server fields, plus an event to test the server.
        /// </summary>
        public static string EditMailServerAddress = "GUI_EDIT_MAIL_SERVER_ADDRESS";
        public static string EditMailServerPort = "GUI_EDIT_MAIL_SERVER_PORT";
        public static string EditMailServerUsername = "GUI_EDIT_MAIL_SERVER_USERNAME";
        public static string EditMailServerPassword = "GUI_EDIT_MAIL_SERVER_PASSWORD";
        public static string EditMailServerFrom = "GUI_EDIT_MAIL_SERVER_FROM";
        public static string TestMailServer = "GUI_TEST_MAIL_SERVER";

        /// <summary>
        /// Group mode setup: editing the mode, adding, editing and deleting slaves, saving, and
        /// editing the network name.
        /// </summary>
        public static string EditGroupMode = "GUI_EDIT_GROUP_MODE";
        public static string AddGroupSlave = "GUI_ADD_MORE_SLAVES";
        public static string EditGroupSlave = "GUI_EDIT_GROUP_SLAVE";
        public static string SaveGroupMode = "GUI_SAVE_GROUP_MODE";
        public static string DeleteSlave = "GUI_DELETE_SLAVE";
        public static string EditNetworkName = "GUI_EDIT_NETWORK_NAME";

        public static string SkipChipRunSelection = "GUI_SKIP_CHIP_RUN_SELECTION";
        public static string ChipRunSelected = "GUI_CHIP_RUN_SELECTED";


        /// <summary>
        /// Entering and leaving slave or master mode. AllSlavesDone and SelectChipCount use a
        /// GROUP_MODE_ prefix instead of GUI_.
        /// </summary>
        public static string EnterSlaveMode = "GUI_ENTER_SLAVE_MODE";
        public static string ExitSlaveMode = "GUI_EXIT_SLAVE_MODE";
        public static string EnterMasterMode = "GUI_ENTER_MASTER_MODE";
        public static string ExitMasterMode = "GUI_EXIT_MASTER_MODE";
        public static string AllSlavesDone = "GROUP_MODE_ALL_SLAVES_DONE";
        public static string SelectChipCount = "GROUP_MODE_SELECT_CHIP_COUNT";

        /// <summary>
        /// Starting an operation and entering calibration. The two calibration reading events have
        /// values that begin with INPUT_CALIB_, not GUI_.
        /// </summary>
        public static string StartOperation = "START_OPERATION";
        public static string EnterCalibration = "ENTER_CALIBRATION";
        public static string EnterCurrentCalibration = "ENTER_CURRENT_CALIBRATION";
        public static string CalibHighTempInputDone = "INPUT_CALIB_HIGH_TEMPERATURE_READING";
        public static string CalibLowTempInputDone = "INPUT_CALIB_LOW_TEMPERATURE_READING";

        /// <summary>
        /// Its value is the field name in mixed case, unlike the upper-case, underscore-separated
        /// values around it.
        /// </summary>
        public static string EnterRampRate = "EnterRampRate";

        /// <summary>
        /// Generic navigation values, with no prefix.
        /// </summary>
        public static string Back = "BACK";
        public static string Next = "NEXT";

        public static string InputValidateWarning = "INPUT_VALIDATE_WARNING";

        public static string Retry = "RETRY";

        /// <summary>
        /// PROTOCOL_TO_RESUME carries no GUI_ prefix.
        /// </summary>
        public static string ProtocolToResume = "PROTOCOL_TO_RESUME";

        /// <summary>
        /// Email and SMS notification edits on a user.
        /// </summary>
        public static string EditEmailNotification = "GUI_EDIT_USER_EMAIL_NOTIFICATION";
        public static string EditSMSNotification = "GUI_EDIT_USER_SMS_NOTIFICATION";

        /// <summary>
        /// This is the only screen event that refers to auto-calibration.
        /// </summary>
        public static string AbortAutoCal = "GUI_ABORT_AUTO_CAL";
    }

    /// <summary>
    /// Events for acting on slaves as a group. Values start with M_GUI_, except the three that
    /// begin with All_ and PROTOCOL_CANCEL_ERROR, which has no prefix.
    /// </summary>
    public class MasterGUIEvents
    {
        public static string Acknowledge = "M_GUI_ACK";
        public static string Ignore = "M_GUI_IGNORE";
        public static string Cancel = "M_GUI_CANCEL";

        /// <summary>
        /// Result of locking the slaves, either success or error.
        /// </summary>
        public static string SlavesLocked = "M_GUI_SLAVES_LOCKED";
        public static string SlavesLockError = "M_GUI_SLAVES_LOCK_ERROR";

        /// <summary>
        /// Load and unload failures. The requests (SlavesLoad, SlavesUnload, SlavesEject) and their
        /// results (SlavesLoaded, SlavesUnloaded, SlavesEjected) follow below.
        /// </summary>
        public static string SlavesLoadError = "M_GUI_SLAVES_LOAD_ERROR";
        public static string SlavesUnloadError = "M_GUI_SLAVES_UNLOAD_ERROR";

        public static string SlavesLoaded = "M_GUI_SLAVES_LOADED";
        public static string SlavesEjected = "M_GUI_SLAVES_EJECTED";

        public static string SlavesEject = "M_GUI_SLAVES_EJECT";
        public static string SlavesLoad = "M_GUI_SLAVES_LOAD";
        public static string SlavesUnload = "M_GUI_SLAVES_UNLOAD";
        public static string SlavesUnloaded = "M_GUI_SLAVES_UNLOADED";

        public static string SlavesClose = "M_GUI_SLAVES_CLOSE";

        /// <summary>
        /// Protocol selection, loading and parsing for slaves, with matching error values, a status
        /// refresh, and release of slave mode.
        /// </summary>
        public static string SlavesProtocolSelected = "M_GUI_SLAVES_PROTOCOL_SELECTED";

        public static string SlavesProtocolLoaded = "M_GUI_SLAVES_PROTOCOL_LOADED";
        public static string SlavesProtocolParsed = "M_GUI_SLAVES_PROTOCOL_PARSED";

        public static string RefreshSlavesProtocolStatus = "M_GUI_REFRESH_PROTOCOL_STATUS";
        public static string SlavesProtocolLoadedError = "M_GUI_SLAVES_PROTOCOL_LOADED_ERROR";
        public static string SlavesProtocolParseError = "M_GUI_SLAVES_PROTOCOL_PARSE_ERROR";
        public static string SlavesModeReleased = "M_GUI_SLAVES_MODE_RELEASED";

        /// <summary>
        /// Outcomes covering all slaves. Their values begin with the mixed-case All_ rather than
        /// M_GUI_.
        /// </summary>
        public static string AllSlavesProtocolParsed = "All_SLAVES_PROTOCOL_PARSED";
        public static string AllSlavesProtocolLoaded = "All_SLAVES_PROTOCOL_LOADED";

        public static string AllProtocolCanceled = "All_SLAVES_PROTOCOL_CANCELED";
        public static string ProtocolCancelError = "PROTOCOL_CANCEL_ERROR";
    }
}
