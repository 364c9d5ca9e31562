namespace FirmwareInterface
{
    /// <summary>
    /// Unknown is 2, after the explicit Off and On values, so its value is not the default zero.
    /// </summary>
    public enum VacuumStates { Unknown = 2, Off = 0, On = 1 };
    public enum TempControllerPowerStates { Unknown = 2, Off = 0, On = 1 };

    /// <summary>
    /// Gaps in the values, so only these exact numbers are valid.
    /// Off: no loop, the host drives the TEC and heater-ring duty itself (as the current-calibration
    /// screen does); FanOnly: after unload, no loop, fans on; Burn: burn-in, the TEC at full
    /// heating duty; Full: the closed loop that follows the set point at the ramp rate.
    /// </summary>
    public enum TempControllerMode { Off = 0, FanOnly = 1, SteadyState = 4, Burn = 7, Full = 10 };
    public enum TempControllerDisplayMode { Nothing, Direct,Simulated}; // Nothing would mean no change  made when switching modes , direct when switching to direct and simulated when switching to simulated.

    public enum CommandMessageStates { Running, Error, Done }

    /// <summary>
    /// Values are explicit and not sequential: Done is 101 and sits between Ack and Nack.
    /// </summary>
    public enum MessageTypes { Normal, Ack = 100, Nack = 110, Done = 101, Error = 102 };
    /// <summary>
    /// Codes after UnknownName count up from 10, so inserting a member shifts every later value.
    /// </summary>
    public enum MessageErrorCodes { None, Undefined, UnknownName = 10, TooLong, NameTooLong, NameMissing, LengthMismatch, InvalidFormat, UnknownParameterType, MissingParameterType, ParameterTooLong, InvalidParameterFormat, ParameterMissing, NameNotImplemented};
}
