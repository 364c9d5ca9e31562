namespace FirmwareInterface
{
    /// <summary>
    /// Unknown is 2, after the explicit Off and On values, so its value is not the default zero.
    /// </summary>
    public enum VacuumStates { Unknown = 2, Off = 0, On = 1, UNKOWN = Unknown, FORCE_OFF = Off, FORCE_ON = On };
    public enum TempControllerPowerStates { Unknown = 2, Off = 0, On = 1, UNKNOWN = Unknown, OFF = Off, ON = On };

    /// <summary>
    /// Gaps in the values, so only these exact numbers are valid.
    /// The other names the callers use are aliases: NONE and External are Off (no loop, the host
    /// drives the TEC and heater-ring duty itself, as the current-calibration screen does);
    /// Watchdog is FanOnly (after unload: no loop, fans on); SET_TEC_1 is Burn (burn-in, the TEC
    /// at full heating duty); Regulate is Full (the closed loop that follows the set point at the
    /// ramp rate; the manual screen's third mode).
    /// </summary>
    public enum TempControllerMode { Off = 0, FanOnly = 1, SteadyState = 4, Burn = 7, Full = 10, OFF = Off, FAN_ONLY = FanOnly, FULL = Full,
        NONE = Off, External = Off, Watchdog = FanOnly, SET_TEC_1 = Burn, Regulate = Full };
    public enum TempControllerDisplayMode { Nothing, Direct,Simulated, NONE = Nothing, DIRECT_TEMPERATURES = Direct, SIMULATED = Simulated}; // Nothing would mean no change  made when switching modes , direct when switching to direct and simulated when switching to simulated.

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
