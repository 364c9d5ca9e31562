/*
 * Declares two enums: Screens, which names the screens and master overlay pages, and ScreenStates,
 * which names what a screen is switched to show. Neither gives explicit values, so each member's
 * number is its position counted from zero.
 */
namespace GardeMex
{
    /// <summary>
    /// The screens RootForm registers; Unknown is never registered.
    /// </summary>
    public enum Screens
    {
        /// <summary>
        /// Being first, Unknown is 0, which is also the value of any Screens field never assigned.
        /// </summary>
        Unknown,
        /// <summary>
        /// Inserting a member shifts the number of every member after it, so any stored or compared
        /// number changes with it.
        /// </summary>
        Boot,
        BootStart,
        LoadUnload,
        LoadBarcodeError,
        ExperimentSelection,
        ExperimentRunning,
        ProtocolResume,
        RunProtocolConfirm,
        RunComplete,
        GenericError,
        GenericConfirm,
        GenericInfo,
        MajorError,
        ProtocolError,
        UserLogin,
        UserLogout,
        Tools,
        Settings,
        NetworkSettings,
        DateTime,
        ManagerUsers,
        EditUser,
        ChooseEmailNotification,
        ChooseCellularProvider,
        SynchronizationStep,
        ManageProtocols,
        EditProtocolName,
        EditProtocolTags,
        AddProtocolTag,
        ProtocolEditor,
        EditGroupMode,
        EditSlaveList,
        AddMoreSlaves,
        EditSlave,
        ChooseCalibrationTypeScreen,
        CalibrationScreen,
        AutoCalibrationScreen,
        ManualControl,
        TechSupportTools,
        BurningTool,
        CurrentCalibration,
        RampRate,
        ModelTool,
        // Pages of the master overlay.
        SelectChipCount,
        UnloadLoadSlaves,
        GenericSlavesError,
        SelectSlavesProtocol,
        GenericSlavesConfirm,
        SlavesRunning,
        SlavesDone,
        SlaveRunProtocolConfirmScreen
    }

    /// <summary>
    /// What a screen is switched to show, kept in the context with the switch.
    /// </summary>
    public enum ScreenStates
    {
        /// <summary>
        /// None is 0, the value of any ScreenStates field never assigned.
        /// </summary>
        None,
        Unloaded,
        LoadError,
        UnloadError,
        StartUnload,
        ProtocolNotSelected,
        ProtocolSelected,
        ManageProtocols,
        AddProtocols,
        CopyProtocols,
        /// <summary>
        /// The manual and automatic calibration screens each have their own start, end and error
        /// states.
        /// </summary>
        CalibrateStart,
        CalibrateSetTempStart,
        CalibrateSetTempDone,
        CalibrateEnd,
        CalibrateError,
        AutoCalibrateStart,
        AutoCalibrateExecute,
        AutoCalibrateEnd,
        AutoCalibrateError
    }
}
