/*
 * Drives the instrument's thermal-control hardware behind the TCSimulation base class. Boot reads
 * the hardware configuration, opens the board, digital I/O and optional barcode reader, checks the
 * fans and board identity, pushes calibration factors to the microcontroller and derives a vacuum
 * threshold from an ambient pressure reading. Load and Unload bracket each run: Load checks the
 * chip barcode, pulls and verifies vacuum and powers the heater and fans, and Unload turns them
 * off and adds the elapsed minutes to the run-time total. AutoCal is a timer-driven state machine:
 * InitAutoCal resets its state, RunAutoCal starts the timer, and each tick runs one DoAdjustHeater
 * step under timerLock, using the 16 TTF sensor values that the TTF event handler stores in the
 * shared context under sensorLock. Most failures are reported by filling the context's LastError
 * fields and appending a TCEvents value rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using FirmwareInterface;
using ZaltaDex;
using System.Threading;
using DotNetMatrix;


namespace GardeMex
{
    /// <summary>
    /// Overrides the Internal hooks for setpoint, temperature reading and ramp rate so that they
    /// reach the real board. Most methods use board, dio or config, which only Boot creates, so
    /// Boot must run before them.
    /// </summary>
    public class TCController : TCSimulation
    {
        /// <summary>
        /// Main controller board; Boot creates it and subscribes to its MessageReceived and
        /// CommunicationError events.
        /// </summary>
        protected TCBoard board;
        /// <summary>
        /// Created lazily by OpenTTF and reused across reconnects; whether it is open is tracked
        /// separately in ttfConnected.
        /// </summary>
        protected TemperatureBoard ttfboard;
        /// <summary>
        /// Digital I/O used for the barcode reader's power and light lines; opened in Boot and
        /// closed in Exit.
        /// </summary>
        protected DIO dio;
        /// <summary>
        /// Null when the configuration has no barcode reader; each use in this class checks for
        /// null first.
        /// </summary>
        protected BarcodeReader barcodeReader;

        private int monitorCount;
        /// <summary>
        /// Set by the first board message named "error". Nothing in this class clears it, so later
        /// error messages from the board are not reported again for the life of this controller.
        /// </summary>
        private bool errorWasLogged;
        /// <summary>
        /// Start of the current load, or null while nothing is loaded; Unload turns it into run
        /// minutes and then clears it.
        /// </summary>
        private DateTime? lastLoadStartTime;
        /// <summary>
        /// True from a successful TTF Open until CloseTTF; OpenTTF returns at once while it is set.
        /// </summary>
        protected bool ttfConnected = false;
        /// <summary>
        /// Normal order is ConnectTTF, Init, WaitForStabilization, AdjustHeater, HeaterAdjusted,
        /// which goes back to Init for the next default temperature or on to CalCompleted. Every
        /// error and the completion end in Idle, where ticks do nothing.
        /// </summary>
        private enum AutoCalState {
            ConnectTTF,
            Init,
            WaitForStabilization,
            AdjustHeater,
            HeaterAdjusted,
            CalCompleted,
            Idle
        }
        /// <summary>
        /// While true, Boot skips the magic-number and serial-number checks on the board and uses a
        /// fixed board serial instead.
        /// </summary>
        private static bool ignoreBoardCalibration = true;


        public TCBoard Board { get { return this.board; } }
        /// <summary>
        /// Pressure in psi; 14.7 is only used until Boot replaces it with a reading taken after the
        /// vacuum is released.
        /// </summary>
        private decimal ambientAirPressure=14.7m;
        /// <summary>
        /// Load vacuum threshold in psi: a reading below it counts as vacuum. Boot recomputes it
        /// from the ambient reading and copies it to the context.
        /// </summary>
        private decimal vacuumThreshold=7;
        /// <summary>
        /// Time the last TTF temperature point arrived; the event handler refreshes it and
        /// DoAdjustHeater reports a lost signal once it is more than 15 seconds old.
        /// </summary>
        private DateTime ttfMonitorStartTime = DateTime.Now;
        private TimeSpan ttfSignalNotReceivedTimeDuration = TimeSpan.Zero;
        
        /// <summary>
        /// InitAutoCal replaces this with ConnectTTF, so a started run begins by connecting the
        /// TTF.
        /// </summary>
        private AutoCalState autoCalState = AutoCalState.Init;
        /// <summary>
        /// Per-heater controller state keyed by heater index, here and in the next four fields: the
        /// latest error, its running sum, its change since the last tick, the previous error and
        /// the clamped control output. InitAutoCal and each Init state rebuild all five with a zero
        /// for every heater.
        /// </summary>
        private Dictionary<int, double> autocalError = new Dictionary<int,double>();
        private Dictionary<int, double> autoCalErrorSum = new Dictionary<int, double>();
        private Dictionary<int, double> autoCalErrorDev = new Dictionary<int, double>();
        private Dictionary<int, double> autoCalPreviousError = new Dictionary<int, double>();
        private Dictionary<int, decimal> autoCalHeaterControlValue = new Dictionary<int, decimal>();
        /// <summary>
        /// Current AutoCal setpoint in °C, copied from DefaultTemps at the current index; setpoints
        /// of 40 or more get closed-loop heater control, lower ones are only measured.
        /// </summary>
        private decimal calTemp = 95;
        /// <summary>
        /// Mean of the four centre sensors at indexes 5, 6, 9 and 10, against which the corner
        /// sensors are compared.
        /// </summary>
        private double autoCalAverageCentre4=0.0;
        /// <summary>
        /// Number of ticks to wait at each setpoint before measuring; counted in timer ticks, not
        /// seconds.
        /// </summary>
        private int autoCalStabilizationCount=60*8;
        /// <summary>
        /// Tick counter shared by WaitForStabilization and AdjustHeater; each state resets it to
        /// zero when it finishes so the next one counts from zero.
        /// </summary>
        private int autoCalCount=0;
        private double autoCalAverageTemp=0.0;
        /// <summary>
        /// Ticks of heater control at a setpoint of 40 °C or more before the final checks run.
        /// </summary>
        int autoCalHeaterAdjustCount = 60*4;
        private double autoCalSum=0.0;
        /// <summary>
        /// Set when Init starts a setpoint; the elapsed time shown in both waiting and adjusting
        /// status messages is measured from it, so the adjusting time includes the stabilization
        /// wait.
        /// </summary>
        DateTime autoCalStartTime;
        TimeSpan autoCalDuration;
        /// <summary>
        /// Static, so it is shared by every controller instance; it serializes timer ticks with
        /// RunAutoCal and StopAutocal.
        /// </summary>
        private static object timerLock = new object();
        /// <summary>
        /// ActiveCalibrationInfo object taken from the context by InitAutoCal; its CurrentIndex
        /// selects the setpoint and its heater entries collect the corrections found.
        /// </summary>
        ActiveHardwareCalibrationInfo autoCalHCC;
        /// <summary>
        /// Off until the TTF has connected, so the signal-age, sensor-range and vacuum checks in
        /// DoAdjustHeater do not run before any readings exist.
        /// </summary>
        private bool startMonitorTTF = false;
        /// <summary>
        /// Set by StopAutocal and by CalCompleted; AdjustHeater checks it after each step and
        /// closes the TTF instead of restarting the timer.
        /// </summary>
        private bool stopTimer = false;
        /// <summary>
        /// Consecutive ticks with CurrentVacuum at or above the threshold; any reading below it
        /// resets the count to zero.
        /// </summary>
        private int autoCalVacuumDelayCount = 0;

        public TCController(AppContext context)
            : base(context)
        {
        }

        public override void Boot()
        {
            // Busy here and Free in the finally block bracket the whole boot, including the early
            // returns for fan and serial errors, so the busy state is released on every path.
            this.Busy();
            this.AppendEvent(TCEvents.UpdateStatus);
            try
            {
                // A loaded file gets AfterLoad; a missing one is replaced by the default
                // configuration, which is also written to disk so the next boot finds a file.
                if (File.Exists(PathManager.HardwareConfigurationFile))
                {
                    Logger.Log.Append("Hardware configuration file found on hard drive");
                    this.context.HardwareConfiguration = Storage.LoadXml<HardwareConfiguration>(PathManager.HardwareConfigurationFile);
                    this.context.HardwareConfiguration.AfterLoad();
                }
                else
                {
                    Logger.Log.AppendError("Hardware configuration file missing - using default");
                    this.context.HardwareConfiguration = HardwareConfiguration.CreateDefaultConfiguration();
                    Storage.SaveXml(this.context.HardwareConfiguration, PathManager.HardwareConfigurationFile);
                }
                // config and context.HardwareConfiguration refer to the same object from here on,
                // so calibration changes made through either are seen by both.
                this.config = context.HardwareConfiguration;

                this.board = new TCBoard(this.config);
                this.dio = new DIO();
                if (this.config.HasBarcode)
                {
                    this.barcodeReader = new BarcodeReader(this.config);
                }
                else
                {
                    this.barcodeReader = null;
                }

                this.board.Boot();
                this.board.MessageReceived += new MessageReceivedEventHandler(board_MessageReceived);
                this.board.CommunicationError += new EventHandler(board_CommunicationError);

                if (this.barcodeReader != null)
                {
                    this.barcodeReader.Open();
                }
                this.dio.Open();

                // BootDelay is in seconds and the thread blocks for all of it; a BootDelay of 3
                // waits 3000 ms before any output line is driven.
                Thread.Sleep(this.config.BootDelay * 1000);

                // The power line is driven false whenever it exists in the configuration;
                // SwitchBarcode(false) then drives the light line true, because SwitchBarcode
                // inverts its argument.
                this.dio.SetOutput(this.config.BarcodeReaderPowerLine, false);
                if (this.barcodeReader != null)
                {
                    this.SwitchBarcode(false);
                }

                // Echo and configuration queries run before the fan read, so an unresponsive board
                // fails boot through the exception handler before fan speeds are judged.
                this.board.VerifyEcho();
                this.board.QueryConfiguration();

                int lidfanspeed = 0;
                int heatsinkspeed = 0;
                int chassisspeed = 0;
                board.ReadFanStatus(out lidfanspeed, out heatsinkspeed, out chassisspeed);
                Logger.Log.Append(Logger.LogEventLevel.Debug, "Fan Speed: " + lidfanspeed + " " + heatsinkspeed + " " + chassisspeed);
                Logger.Log.Append(Logger.LogEventLevel.Debug, "Fan Threshold: " + this.config.LidFanThreshold + " " + this.config.HeakSinkFanThreshold + " " + this.config.ChassisFanThreshold);
                // Any single fan below its threshold aborts the boot with MajorError. The message
                // names every failing fan, so lid and chassis both at 0 give "Lid Fan is not
                // working. Chassis Fan is not working".
                if (lidfanspeed < this.config.LidFanThreshold || heatsinkspeed < this.config.HeakSinkFanThreshold || chassisspeed < this.config.ChassisFanThreshold)
                {
                    this.context.LastErrorTitle = "Fan Error";
                    this.context.LastError = "";
                    if (lidfanspeed < this.config.LidFanThreshold) this.context.LastError = "Lid Fan is not working. ";
                    if (heatsinkspeed < this.config.HeakSinkFanThreshold) this.context.LastError += "Heat Sink Fan is not working. ";
                    if (chassisspeed < this.config.ChassisFanThreshold) this.context.LastError += "Chassis Fan is not working";

                    this.AppendEvent(TCEvents.MajorError);
                    Logger.Log.AppendError("Fan Error");
                    return;
                }
                else
                {
                    ushort magicflag = 0;
                    if (!ignoreBoardCalibration)
                    {
                        magicflag = this.board.ReadMagicNumber();
                        // Only the two accepted values let boot continue; any other value stops
                        // boot with MajorError and puts the value read into the message.
                        if(magicflag==18225|| magicflag==37192)
                        {
                            this.context.BoardSerialNumber = board.ReadBoardSerialNumber();
                            // make sure that it is in the form of TC-01-xxxx or TCC-02-xxxx (TCC for tunnel)
                            if ((this.context.BoardSerialNumber.Length == 17 || this.context.BoardSerialNumber.Length == 16))
                            {
                                // The part after the second dash must parse as an integer. A
                                // non-numeric part, or a serial with fewer than three
                                // dash-separated parts, throws and the catch turns it into a boot
                                // error. Serials of any other length are not checked.
                                String[] serialparts = this.context.BoardSerialNumber.Split(new char[] { '-' });
                                try
                                {
                                    Int32.Parse(serialparts[2]);
                                }
                                catch
                                {
                                    this.context.LastErrorTitle = "Unable to boot";
                                    this.context.LastError = "Board serial number is invalid - " + this.context.BoardSerialNumber;
                                    this.AppendEvent(TCEvents.MajorError);
                                    Logger.Log.AppendError(this.context.LastError);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            this.context.LastErrorTitle = "Unable to boot";
                            this.context.LastError = "Calibration flag was not found - instead got " + magicflag;
                            this.AppendEvent(TCEvents.MajorError);
                            Logger.Log.AppendError("Calibration flag was not found");
                            return;
                        }
                    }
                    else
                    {
                        // Fixed serial used whenever the board check is skipped.
                        this.context.BoardSerialNumber = "TC-01-0001";
                    }

                    this.context.SoftwareVersion = VersionParser.Parse(Assembly.GetExecutingAssembly());
                    this.context.FirmwareVersion = this.board.FirmwareVersion;

                    // load software configurations
                    LoadSoftwareConfiguration();
                    // These configurations load before the next line, which writes the instrument
                    // serial into context.SoftwareConfiguration.
                    LoadRampRatesConfiguration();
                    LoadNetworkConfiguration();
                    LoadGroupMembershipConfiguration();

                    // Registry.GetValue returns null when the key is missing and the supplied
                    // default when the value is missing, so both cases end as "IFC-0001".
                    this.context.SoftwareConfiguration.SerialNumber = (string)(Registry.GetValue(PathManager.RegistryRoot, "InstrumentSerialNumber", "IFC-0001") ?? "IFC-0001");

                    HardwareCalibrationConfiguration calibration = null;
                    // The placeholder is filled with the instrument serial read just above. A
                    // missing file is replaced by the default calibration, which is saved under
                    // that name for later boots.
                    string file = PathManager.CalibrationConfigurationFile.Replace("%BOARDSERIAL%", this.context.SoftwareConfiguration.SerialNumber);
                    if (File.Exists(file))
                    {
                        calibration = HardwareCalibrationConfiguration.Load(file);
                    }
                    else
                    {
                        calibration = HardwareCalibrationConfiguration.CreateDefaultConfiguration();
                        Storage.SaveXml(calibration, file);
                    }
                    // Applied before the loop below, which reads its heater factors from
                    // config.Calibration.
                    this.config.ApplyCalibration(calibration);

                    // send heater factors to micro
                    foreach (HeaterInfo heaterInfo in this.config.HeaterInfos)
                    {
                        // Every configured heater is marked present. Factors come from the first
                        // calibration entry with the same Index; a heater with no entry gets all
                        // zero factors.
                        this.board.SetHeaterPresence(heaterInfo.Index, true);
                        bool found = false;
                        foreach (HeaterCalibration heater in this.config.Calibration.HeaterCalibrations)
                        {
                            if (heater.Index == heaterInfo.Index)
                            {
                                this.board.SetHeaterFactors(heaterInfo.Index, heater.A, heater.B, heater.C);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            // no default factors
                            this.board.SetHeaterFactors(heaterInfo.Index, 0, 0, 0);
                        }
                    }

                    // Ambient temperature from the calibration is sent along with the heater
                    // factors.
                    this.board.SetCalibrationAmbientTemp(this.config.Calibration.AmbientTemp);

                    // Only when the board reports a magic number are the EEPROM words used. Each
                    // is stored offset by 1000 in thousandths, so 1050 gives 0.05 and 980 gives
                    // -0.02. A read failure is logged and the values from the calibration file
                    // stay.
                    if (this.board.HaveMagicNumber())
                    {
                        try
                        {
                            this.board.BeginEEPROM();
                            ushort heatingVal = this.board.ReadEEPROM(20);
                            ushort coolingVal = this.board.ReadEEPROM(22);
                            this.board.EndEEPROM();
                            Logger.Log.Append(Logger.LogEventLevel.Verbose, "Hardware calibration found in eeprom - using heating and cooling current adjusts from eeprom");
                            context.HardwareConfiguration.Calibration.HeatingAdjust = (heatingVal - 1000.0m) / 1000.0m;
                            context.HardwareConfiguration.Calibration.CoolingAdjust = (coolingVal - 1000.0m) / 1000.0m;
                        }
                        catch (Exception ex)
                        {
                            Logger.Log.AppendError("Hardware calibration in eeprom was invalid - using heating and cooling current adjusts from file" + " - Exception: \n" + ex.Message);
                        }
                    }

                    try
                    {
                        decimal deltaHeatingRampRate = 0.0m, deltaCoolingRampRate = 0.0m;
                        // If the board read throws, the assignments are skipped and the ramp rate
                        // deltas from the calibration file stay in place.
                        board.ReadRampRateAdjustment(ref deltaHeatingRampRate, ref deltaCoolingRampRate);
                        context.HardwareConfiguration.Calibration.HeatingRampRateDelta = deltaHeatingRampRate;
                        context.HardwareConfiguration.Calibration.CoolingRampRateDelta = deltaCoolingRampRate;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.AppendError("Ramp Rate adjustment in eeprom was invalid - using heating and cooling ramp rate adjusts from file" +" - Exception: \n" + ex.Message);
                    }

                    // Sends the heating and cooling adjusts from whichever source won above,
                    // EEPROM or file.
                    this.board.SetHeatingCoolingCurrentAdjust(this.context.HardwareConfiguration.Calibration.HeatingAdjust, this.context.HardwareConfiguration.Calibration.CoolingAdjust);

                    // before starting, need to verify the run directory is created
                    if (!Directory.Exists(PathManager.ProtocolRunPath))
                    {
                        Directory.CreateDirectory(PathManager.ProtocolRunPath);
                    }

                    // The pump is stopped and the valve vented for the release delay, so the
                    // ReadVacuum that follows measures ambient pressure.
                    SwitchVacuum(false);

                    // calculate ambient air pressure
                    this.ambientAirPressure = this.board.ReadVacuum();

                    // Scale factor linear in the measured ambient pressure; at 14.7 psi it is
                    // 0.646 × 14.7 − 0.0647 = 9.4315.
                    decimal m_new = (646M / 1000M) * this.ambientAirPressure - (647M / 10000M);
                    decimal delta_desired = 9.2M;
                    // The configured drop below 14.7 is scaled by m_new / 9.2 and taken off the
                    // measured ambient. With ambient 14.7 and a configured threshold of 7: 14.7 −
                    // 9.4315 × 7.7 / 9.2 ≈ 6.81 psi. A lower ambient reading gives a smaller m_new
                    // and so a smaller drop.
                    this.vacuumThreshold = this.ambientAirPressure - m_new * (14.7M - this.context.HardwareConfiguration.VacuumThreshold) / delta_desired;
                    this.context.VacuumThreshold = this.vacuumThreshold;
                    Logger.Log.Append(Logger.LogEventLevel.Debug, string.Format("Ambient air pressure is {0}psi ({2}kPa) - Calculated vacuum threshold is {1}psi ({3}kPa)", this.ambientAirPressure, this.vacuumThreshold,
                    TCContext.FormatTokPa(this.ambientAirPressure), TCContext.FormatTokPa(this.vacuumThreshold)));

                    // The protocol manager is loaded before the interrupted-protocol check, which
                    // may set ResumedTcstate.
                    context.ProtocolManager.Load();
                    try
                    {
                        this.CheckForInterruptedProtocol();
                    }
                    catch (Exception ex)
                    {
                        // A failed check is logged and treated as no pending resume, so boot still
                        // ends with BootDone instead of an error.
                        Logger.Log.AppendError("Unable to check for interrupted protocol: " + ex.Message);
                        this.context.ResumedTcstate = null;
                    }

                    if (this.context.ResumedTcstate != null)
                    {
                        this.AppendEvent(TCEvents.BootDoneWithResumePending);
                    }
                    else
                    {
                        this.AppendEvent(TCEvents.BootDone);
                    }
                    Logger.Log.Append(Logger.LogEventLevel.Debug, "System boot done");

                    context.SoundManager.DisableSounds = this.context.SoftwareConfiguration.DisableSounds;
                    context.SoundManager.Play(SoundEventType.Startup);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends boot with MajorError; the exception
                // itself is kept in LastException.
                this.context.LastError = ex.Message;
                this.context.LastErrorTitle = "Unable to boot";
                this.context.LastException = ex;
                Logger.Log.AppendError("Boot error: " + ex.Message);
                this.AppendEvent(TCEvents.MajorError);
            }
            finally
            {
                this.Free();
                this.AppendEvent(TCEvents.UpdateStatus);
            }
        }

        void board_CommunicationError(object sender, EventArgs e)
        {
            // Only logged: no context error is set and no event is appended.
            Logger.Log.AppendError("Invalid message received");
        }


        void board_MessageReceived(object sender, MessageEventArgs e)
        {
            // Only messages named "error" are handled, and only while errorWasLogged is still
            // false.
            if (e != null && e.Message != null && e.Message.Name == "error" && !this.errorWasLogged)
            {
                this.errorWasLogged = true;
                IntParameter errno = null;
                if (e.Message.Parameters.Count > 0)
                {
                    errno = e.Message.Parameters[0] as IntParameter;
                }
                this.context.LastErrorTitle = "There was a system error";
                if (errno != null)
                {
                    // Error number 30 gets a message about ambient conditions; every other number
                    // gets a generic one. A missing first parameter, or one that is not an
                    // IntParameter, gives the unspecified-error message.
                    if (errno.Value == 30)
                    {
                        this.context.LastError = string.Format("Error {0}: temperature exceeded allowable range. Ensure the instrument is running in specified ambient conditions. If the error comes back, please contact technical support", errno.Value);
                    }
                    else
                    {
                        this.context.LastError = string.Format("Error {0}: please contact technical support", errno.Value);
                    }
                }
                else
                {
                    this.context.LastError = "The type of error was unspecificed";
                }
                Logger.Log.AppendError(this.context.LastError);
                this.AppendEvent(TCEvents.MajorError);
            }
        }

        public void SwitchBarcode(bool state)
        {
            // Without a barcode reader the call does nothing, so callers need not check HasBarcode
            // themselves.
            if (this.barcodeReader == null)
            {
                return;
            }
            try
            {
                // The light line is driven with the inverse of state, so SwitchBarcode(true)
                // drives it false. A failure is rethrown as a plain Exception carrying only the
                // message.
                this.dio.SetOutput(this.config.BarcodeReaderLightLine, !state);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public override void Unload()
        {
            // Barcode state is cleared before any hardware step, so the next Load scans afresh
            // even if the unload below fails.
            this.context.CurrentBarcode = null;
            this.context.ManualBarcode = null;
            this.context.SkipBarcodeScan = false;
            this.Busy();
            this.AppendEvent(TCEvents.UpdateStatus);
            try
            {
                // Lid fan control off, fan-only mode, power off, fan duty zero, then vacuum
                // release; SwitchVacuum blocks for the configured release delay.
                this.board.SetLidFanControl(false);
                this.board.SetTempControllerMode(TempControllerMode.FanOnly);
                this.board.SetPower(false);
                this.board.SetFanDutyCycle(0, 0.0m);
                SwitchVacuum(false);
                if (this.lastLoadStartTime != null)
                {
                    // Whole minutes only: a load of 90 minutes 40 seconds adds 90. Nothing is
                    // added when no load start was recorded.
                    TimeSpan duration = DateTime.Now - this.lastLoadStartTime.Value;
                    this.context.IncrementTotalRunTime((int)duration.TotalMinutes);
                    this.lastLoadStartTime = null;
                }
                this.AppendEvent(TCEvents.UnloadDone);
            }
            catch (Exception ex)
            {
                this.context.LastException = ex;
                this.context.LastError = ex.Message;
                this.context.LastErrorTitle = "Unable to unload";
                Logger.Log.AppendError("Unload error: " + ex.Message);
                this.AppendEvent(TCEvents.MajorError);
            }
            finally
            {
                this.Free();
                this.AppendEvent(TCEvents.UpdateStatus);
            }
        }


        public override void Load()
        {
            // Cleared at the start so an earlier message is not reported for this load.
            this.context.LastError = null;
            try
            {
                this.Busy();
                this.AppendEvent(TCEvents.UpdateStatus);
                if (this.barcodeReader != null)
                {
                    string temp = null;
                    // A barcode already in the context is reused; only when there is none is the
                    // reader asked to scan.
                    if (this.context.CurrentBarcode == null)
                    {
                        temp = this.barcodeReader.GetBarcode();
                    }
                    else
                    {
                        temp = this.context.CurrentBarcode;
                    }
                    // A missing barcode fails the load only when the scan is not skipped, no
                    // manual barcode is given and UseBarcode is on. With UseBarcode on, an empty
                    // scan and a manual barcode set, the load continues with the manual code.
                    if (!this.context.SkipBarcodeScan && this.context.ManualBarcode == null && this.context.SoftwareConfiguration.UseBarcode &&
                        string.IsNullOrEmpty(temp))
                    {
                        this.context.LastError = "Unable to read barcode";
                        this.AppendEvent(TCEvents.LoadBarcodeError);
                        Logger.Log.Append("Load error - unable to read barcode");
                        return;
                    }
                    // With UseBarcode off the scanned value is dropped, but a manual barcode below
                    // still becomes CurrentBarcode.
                    if (this.context.SoftwareConfiguration.UseBarcode)
                    {
                        this.context.CurrentBarcode = temp;
                    }
                    else
                    {
                        this.context.CurrentBarcode = null;
                    }
                    if (this.context.ManualBarcode != null)
                    {
                        this.context.CurrentBarcode = this.context.ManualBarcode;
                    }

                    if (this.context.CurrentBarcode != null)
                    {
                        this.context.CurrentBarcode = this.context.CurrentBarcode.Trim();
                    }

                    // SupportsChip is evaluated before UseBarcode is tested, so it may receive
                    // null; the load is rejected only when the scan is not skipped and UseBarcode
                    // is on.
                    if (!this.context.SkipBarcodeScan && !this.config.SupportsChip(this.context.CurrentBarcode) && this.context.SoftwareConfiguration.UseBarcode)
                    {
                        this.context.LastError = "This Chip is not supported by this instrument";
                        // The rejected code is dropped, so the next load reads the chip afresh.
                        this.context.CurrentBarcode = null;
                        this.context.ManualBarcode = null;
                        this.AppendEvent(TCEvents.LoadError);
                        Logger.Log.Append("Load error - unsupported chip");
                        return;
                    }
                }

                // Polls once per second for up to VacuumEngageDelay readings, publishing each to
                // CurrentVacuum with a status update, and stops at the first reading below the
                // threshold. With a delay of 0 no reading is taken and the load fails reporting 0
                // kPa.
                SwitchVacuum(true);
                bool vacuum = false;
                decimal reading = 0.0m;
                for (int i = 0; i < this.config.VacuumEngageDelay; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    reading = this.board.ReadVacuum();

                    this.context.CurrentVacuum = reading;
                    this.AppendEvent(TCEvents.UpdateStatus);

                    if (reading<this.vacuumThreshold)
                    {
                        vacuum = true;
                        break;
                    }
                }

                if (!vacuum)
                {
                    // The pump is stopped and the valve vented again before the vacuum error is
                    // reported.
                    SwitchVacuum(false);
                    this.context.LastException = null;
                    this.context.LastError = string.Format("Vacuum only reached {0} kPa. Minimum vacuum is {1} kPa. Please verify the chuck and chip IHS are clean and the chip is properly placed.", TCContext.FormatTokPa(reading),
                    TCContext.FormatTokPa(this.vacuumThreshold));
                    this.context.LastErrorTitle = "Insufficient vacuum";
                    Logger.Log.AppendError(string.Format("Insufficient load vacuum: {0} kPa. Minimum vacuum is {1} kPa", TCContext.FormatTokPa(reading), TCContext.FormatTokPa(this.vacuumThreshold)));
                    this.AppendEvent(TCEvents.LoadError);
                    return;
                }

                // While IsCalibrating is true the factors already on the board are left alone, so
                // values written by InitAutoCal and UpdateHeater are not replaced by the stored
                // calibration.
                if (!this.IsCalibrating)
                {
                    foreach (HeaterInfo heaterInfo in this.config.HeaterInfos)
                    {
                        bool found = false;
                        foreach (HeaterCalibration heater in this.config.Calibration.HeaterCalibrations)
                        {
                            if (heater.Index == heaterInfo.Index)
                            {
                                this.board.SetHeaterFactors(heaterInfo.Index, heater.A, heater.B, heater.C);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            // no default factors
                            this.board.SetHeaterFactors(heaterInfo.Index, 0, 0, 0);
                        }
                    }

                    this.board.SetCalibrationAmbientTemp(this.config.Calibration.AmbientTemp);
                }

                // Heating and cooling adjusts are sent on every load, calibrating or not.
                this.board.SetHeatingCoolingCurrentAdjust(this.context.HardwareConfiguration.Calibration.HeatingAdjust, this.context.HardwareConfiguration.Calibration.CoolingAdjust);

                Logger.Log.Append(Logger.LogEventLevel.Debug, string.Format("Ambient temperature is {0}C", this.board.ReadAmbientTemp()));

                this.board.SetLidFanSpeed(this.context.HardwareConfiguration.LidFanFrequency);
                this.board.SetLidFanControl(true);

                // The heater starts from a 25 °C setpoint at ramp rate 3; power is enabled before
                // full control mode and a one-second pause follows.
                this.board.SetTargetTemp(25.0m);
                this.SetRampRateInternal(3.0m);
                this.board.SetPower(true);
                this.board.SetTempControllerMode(TempControllerMode.Full);
                System.Threading.Thread.Sleep(1000);

                // Recorded only after every step succeeded, so a failed load adds no run time at
                // Unload.
                this.lastLoadStartTime = DateTime.Now;
                this.AppendEvent(TCEvents.LoadDone);

            }
            catch (Exception ex)
            {
                // Unlike Boot, a load failure raises LoadError rather than MajorError.
                this.context.LastException = ex;
                this.context.LastError = ex.Message;
                this.context.LastErrorTitle = "Unable to load";
                this.AppendEvent(TCEvents.LoadError);
                Logger.Log.AppendError("Load error " + ex.Message);
            }
            finally
            {
                this.Free();
                this.AppendEvent(TCEvents.UpdateStatus);
            }
        }

        public override void LoadTTFDriver()
        {
            // The driver DLL is expected in the same directory as the calling assembly's code
            // base.
            string dllPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().GetName().CodeBase);
            // CreateSubKey makes sure the key exists; it is then opened again with write access to
            // set the driver's index, DLL path and prefix.
            RegistryKey rootKey = Registry.LocalMachine.CreateSubKey("Drivers\\USB\\ClientDrivers\\FTDI_D2XX");
            RegistryKey cdDriver = Registry.LocalMachine.OpenSubKey("Drivers\\USB\\ClientDrivers\\FTDI_D2XX", true);
            cdDriver.SetValue("Index", "0", RegistryValueKind.String);
            cdDriver.SetValue("Dll", dllPath + "\\ftdi_d2xx.dll", RegistryValueKind.String);
            cdDriver.SetValue("Prefix", "FTD", RegistryValueKind.String);
            rootKey.Close();
            cdDriver.Close();

            // Second registration under the LoadClients key for the device, pointing at the same
            // DLL.
            rootKey = Registry.LocalMachine.CreateSubKey("Drivers\\USB\\LoadClients\\1027_24577\\Default\\Default\\FTDI_D2XX");
            RegistryKey ldDriver = Registry.LocalMachine.OpenSubKey("Drivers\\USB\\LoadClients\\1027_24577\\Default\\Default\\FTDI_D2XX", true);
            ldDriver.SetValue("Dll", dllPath + "\\ftdi_d2xx.dll", RegistryValueKind.String);
            rootKey.Close();
            ldDriver.Close();
        }

        public override void OpenTTF()
        {
            // Already open: the existing connection and handler are kept.
            if (ttfConnected)
                return;
            if (this.ttfboard == null)
            {
                this.ttfboard = new TemperatureBoard();
            }
            // Removing the handler before adding it keeps a reopened board from calling the
            // handler twice per point.
            this.ttfboard.TemperaturePointReceived -= this.ttfboard_TemperaturePointReceived;
            this.ttfboard.TemperaturePointReceived += new EventHandler<TemperaturePoint>(this.ttfboard_TemperaturePointReceived);
            try
            {
                this.ttfboard.Open();
                // Marked connected straight after Open, so the CloseTTF in the catch clears the
                // flag again if a later step fails.
                this.ttfConnected = true;
                // The data stream is off while LoadConfiguration runs and is switched back on
                // afterwards.
                this.ttfboard.SetDataStreamOff(true);
                this.ttfboard.LoadConfiguration();
                this.ttfboard.SetDataStreamOff(false);
            }
            catch (Exception ex)
            {
                // Any failure closes the board and is rethrown as a plain Exception carrying only
                // the message.
                CloseTTF();
                throw new Exception(ex.Message);
            }
        }

        public override void CloseTTF()
        {
            // Does nothing when the board was never created; otherwise closes it and clears
            // ttfConnected.
            if (this.ttfboard != null)
            {
                this.ttfboard.Close();
                ttfConnected = false;
            }
        }

        public override string GetTTFIHSType()
        {
            // Needs ttfboard created and its configuration loaded, which OpenTTF does;
            // DoAdjustHeater calls this only after OpenTTF returns.
            return ttfboard.Configuration.IHSType;
        }

        void ttfboard_TemperaturePointReceived(object sender, TemperaturePoint e)
        {
            double[] tempPoints = new double[16];
            // Stamps the arrival time that DoAdjustHeater compares against its 15-second limit.
            ttfMonitorStartTime = DateTime.Now;
            // Reads the first 16 values, so an event array with fewer entries throws inside the
            // handler.
            for (int i = 0; i < 16; i++)
            {
                tempPoints[i] = e.Temperatures[i];
            }
            // The event's array becomes context.TTFTemps under sensorLock, which DoAdjustHeater
            // also holds while reading sensors.
            lock (context.sensorLock)
            {
                context.TTFTemps = e.Temperatures;
            }
        }

        public override void InitAutoCal()
        {
            try
            {
                // ConnectTTF makes the first tick load the driver and open the TTF.
                this.autoCalState = AutoCalState.ConnectTTF;
                this.autocalError.Clear();
                this.autoCalErrorSum.Clear();
                this.autoCalErrorDev.Clear();
                this.autoCalPreviousError.Clear();
                this.autoCalHeaterControlValue.Clear();
                // Dictionary.Add throws on a repeated heater index; that lands in the catch below
                // and leaves AutoCal Idle with AutoCalError.
                foreach (HeaterInfo heater in this.context.HardwareConfiguration.HeaterInfos)
                {
                    this.autocalError.Add(heater.Index, 0);
                    this.autoCalErrorSum.Add(heater.Index, 0);
                    this.autoCalErrorDev.Add(heater.Index, 0);
                    this.autoCalPreviousError.Add(heater.Index, 0);
                    this.autoCalHeaterControlValue.Add(heater.Index, 0);
                }
                this.autoCalAverageCentre4 = 0;
                this.autoCalCount = 0;
                this.autoCalVacuumDelayCount = 0;
                this.autoCalAverageTemp = 0;

                // A context value of another type fails the cast and is reported through the
                // catch.
                this.autoCalHCC = (ActiveHardwareCalibrationInfo)this.context["ActiveCalibrationInfo"];
                this.autoCalHCC.CurrentIndex = 0;
                // DefaultTemps must hold at least one temperature; an empty array throws and is
                // reported the same way.
                this.calTemp = autoCalHCC.DefaultTemps[autoCalHCC.CurrentIndex];
                this.autoCalStartTime = DateTime.Now;
                this.autoCalDuration = DateTime.Now - this.autoCalStartTime;
                // All heater factors on the board are zeroed, so the first setpoint is reached
                // without stored corrections.
                foreach (HeaterInfo heaterInfo in this.context.HardwareConfiguration.HeaterInfos)
                {
                    this.board.SetHeaterFactors(heaterInfo.Index, 0, 0, 0);
                }
                // TTF checks stay off until ConnectTTF succeeds on a later tick.
                startMonitorTTF = false;
            }
            catch (Exception ex)
            {
                this.context.LastError = ex.Message;
                this.AppendEvent(TCEvents.AutoCalError);
                this.autoCalState = AutoCalState.Idle;
                this.AppendEvent(TCEvents.UpdateStatus);
            }
        }

        public override void RunAutoCal()
        {
            lock (timerLock)
            {
                // InitAutoCal should run first: it sets the ConnectTTF state and the calibration
                // object that later states use.
                stopTimer = false;
                StartAutoCalTimer();
            }
        }

        public override void StopAutocal()
        {
            // The lock waits until any tick in progress releases timerLock. When this returns, no
            // adjustment step is running, and stopTimer keeps it from restarting.
            lock(timerLock)
            {                
                this.stopTimer = true;
                this.StopAutoCalTimer();
            }
        }

        protected override void AdjustHeater(Object state)
        {
            lock (timerLock)
            {
                // The step runs with the timer stopped, and a restart is decided only after it
                // finishes, so one slow step such as ConnectTTF does not queue further ticks.
                StopAutoCalTimer();
                try
                {
                    DoAdjustHeater();
                }
                catch (Exception ex)
                {
                    // An exception closes the TTF, reports AutoCalError, leaves Idle and returns
                    // without restarting the timer.
                    this.CloseTTF();
                    this.context.LastError = ex.Message;
                    this.AppendEvent(TCEvents.AutoCalError);
                    this.autoCalState = AutoCalState.Idle;
                    return;
                }
            }
            // Errors reported from inside DoAdjustHeater set Idle but still restart the timer.
            // Idle ticks then do nothing until StopAutocal is called. The restart is decided under
            // the lock, so a StopAutocal in between is seen.
            lock (timerLock)
            {
                if (!stopTimer)
                    StartAutoCalTimer();
                else
                {
                    // A stop was requested during the step, so the TTF is closed and no further
                    // tick is scheduled.
                    this.CloseTTF();
                    return;
                }
            }
        }

        private void DoAdjustHeater()
        {
            // Health checks run on every tick once the TTF is connected, before the state's own
            // work.
            if (startMonitorTTF)
            {
                this.ttfSignalNotReceivedTimeDuration = DateTime.Now - this.ttfMonitorStartTime;
                // More than 15 seconds since the last TTF point ends AutoCal.
                if (this.ttfSignalNotReceivedTimeDuration.TotalSeconds > 15)
                {
                    this.context.LastError = string.Format("No signal from TTF is detected.");
                    this.AppendEvent(TCEvents.AutoCalError);
                    this.autoCalState = AutoCalState.Idle;
                    return;
                }
                // Every sensor must read above 0 and at most 120; a reading of 0.0 or 121 on any
                // sensor ends AutoCal.
                for (int i = 0; i < 16; i++)
                {
                    lock (this.context.sensorLock)
                    {
                        if (this.context.TTFTemps[i] <= 0 || this.context.TTFTemps[i] > 120)
                        {
                            this.context.LastError = string.Format("Unreasonable temperature detected at sensor: {0}", (i + 1)); // to indicate the sensor # for user
                            this.AppendEvent(TCEvents.AutoCalError);
                            this.autoCalState = AutoCalState.Idle;
                            return;
                        }
                    }
                }
                // CurrentVacuum is refreshed by Monitor. Six consecutive ticks at or above the
                // threshold end AutoCal on the sixth; one good reading in between resets the
                // count.
                if (this.context.CurrentVacuum < this.vacuumThreshold)
                    this.autoCalVacuumDelayCount = 0;
                else
                    this.autoCalVacuumDelayCount++;
                if (this.autoCalVacuumDelayCount > 5)
                {
                    this.context.LastError = string.Format("Not enough vacuum was detected");
                    this.AppendEvent(TCEvents.AutoCalError);
                    this.autoCalState = AutoCalState.Idle;
                    return;
                }
            }

            switch (autoCalState)
            {
                // Idle ticks do nothing until StopAutocal stops the timer.
                case AutoCalState.Idle:
                    {
                        return;
                    }
                case AutoCalState.ConnectTTF:
                    {
                        // Each connect re-registers the driver and closes any earlier connection
                        // before opening. Exceptions from these calls reach the catch in
                        // AdjustHeater.
                        LoadTTFDriver();
                        this.CloseTTF();
                        this.context.AutoCalStatus = string.Format("Connecting to TTF. Please Wait..");
                        OpenTTF();
                        this.context.AutoCalStatus = string.Format("TTF Connected..");
                        // The type is compared after trimming and upper-casing, so " stf " is
                        // accepted.
                        if (GetTTFIHSType().ToUpper().Trim() != "STF")
                        {
                            this.context.LastError = string.Format("Wrong TTF. It should be of type STF. Current is (" + GetTTFIHSType().ToUpper() + ")");
                            this.AppendEvent(TCEvents.AutoCalError);
                            this.autoCalState = AutoCalState.Idle;
                            return;
                        }
                        // From the next tick on, the health checks above run.
                        startMonitorTTF = true;
                        this.autoCalState = AutoCalState.Init;
                        break;
                    }
                case AutoCalState.Init:
                    {
                        // Each setpoint starts with fresh counters, a new start time and zeroed
                        // per-heater controller state.
                        autoCalCount = 0;
                        autoCalStartTime = DateTime.Now;
                        this.autocalError.Clear();
                        this.autoCalErrorSum.Clear();
                        this.autoCalErrorDev.Clear();
                        this.autoCalPreviousError.Clear();
                        this.autoCalHeaterControlValue.Clear();
                        foreach (HeaterInfo heater in this.context.HardwareConfiguration.HeaterInfos)
                        {
                            this.autocalError.Add(heater.Index, 0);
                            this.autoCalErrorSum.Add(heater.Index, 0);
                            this.autoCalErrorDev.Add(heater.Index, 0);
                            this.autoCalPreviousError.Add(heater.Index, 0);
                            this.autoCalHeaterControlValue.Add(heater.Index, 0);
                        }
                        this.calTemp = autoCalHCC.DefaultTemps[autoCalHCC.CurrentIndex];

                        foreach (ActiveHeaterCalibrationInfo heaterActiveInfo in this.autoCalHCC.Heaters)
                        {
                            // Below 40 °C the starting correction is A(t−35)²+B(t−35)+C from the
                            // heater's stored factors. For t=30, A=0.001, B=0.02, C=0.1: 0.025 −
                            // 0.1 + 0.1 = 0.025. A Temps entry equal to t overrides it, the last
                            // matching entry winning.
                            if (this.calTemp < 40)
                            {
                                heaterActiveInfo.CurrentCorrection = (heaterActiveInfo.A * (calTemp - 35) * (calTemp - 35) +
                                    heaterActiveInfo.B * (calTemp - 35) + heaterActiveInfo.C);
                                for (int i = 0; i < heaterActiveInfo.Temps.Count; i++)
                                {
                                    if (heaterActiveInfo.Temps[i] == calTemp)
                                    {
                                        heaterActiveInfo.CurrentCorrection = heaterActiveInfo.Corrections[i];
                                    }
                                }
                            }
                            else
                            {
                                //no need for use last adjustment value
                                heaterActiveInfo.CurrentCorrection = 0; // works if the Init is after heaters adjusted at above 40 degree
                            }
                            // Corrections are clamped to ±0.7, so a computed 0.9 becomes 0.7.
                            if(heaterActiveInfo.CurrentCorrection>0.7m)
                            {
                                heaterActiveInfo.CurrentCorrection=0.7m;
                            }
                            if (heaterActiveInfo.CurrentCorrection < -0.7m)
                            {
                                heaterActiveInfo.CurrentCorrection = -0.7m;
                            }
                        }
                        // Ambient temperature is recorded again for each setpoint; a failed read
                        // stores the fallback of 25 from ReadAmbientTemp.
                        this.autoCalHCC.AmbientTemp = this.ReadAmbientTemp(); //for some reason it does not work in Init()               
                        // The new setpoint goes through the base class's SetTemperature; the
                        // following ticks then wait for it to settle.
                        this.SetTemperature(autoCalHCC.DefaultTemps[autoCalHCC.CurrentIndex], 3);
                        this.autoCalState = AutoCalState.WaitForStabilization;
                        break;
                    }
                case AutoCalState.WaitForStabilization:
                    {
                        this.calTemp = autoCalHCC.DefaultTemps[autoCalHCC.CurrentIndex];
                        // Each tick below the stabilization count only updates the status text and
                        // returns.
                        if (autoCalCount < this.autoCalStabilizationCount)
                        {
                            autoCalDuration = DateTime.Now - this.autoCalStartTime;
                            this.context.AutoCalStatus = string.Format(
                                "Waiting For Temperature to Stablize at {0} C. Time elapsed {1} min: {2} secs", this.calTemp
                                , this.autoCalDuration.Minutes, this.autoCalDuration.Seconds);
                            autoCalCount++;
                            return;
                        }
                        autoCalCount = 0;
                        autoCalSum = 0;
                        lock (this.context.sensorLock)
                        {
                            for (int i = 0; i < 16; i++)
                            {
                                autoCalSum += this.context.TTFTemps[i];
                            }
                        }
                        // The mean of all 16 sensors must lie within 2 °C of the setpoint: at 95,
                        // a mean of 96.5 passes and 97.2 ends AutoCal.
                        autoCalAverageTemp = autoCalSum / 16.0; //calculate average
                        if (Math.Abs((decimal)autoCalAverageTemp - this.calTemp) > 2)
                        {
                            this.context.LastError = string.Format("TTF temperature does fall between {0:F2} and {1:F2}. The value measure is {2:F2}", this.calTemp - 2, this.calTemp + 2, this.autoCalAverageTemp);
                            this.AppendEvent(TCEvents.AutoCalError);
                            this.autoCalState = AutoCalState.Idle;
                            return;
                        }
                        // autoCalCount was reset above, so the adjustment phase counts its ticks
                        // from zero.
                        this.autoCalState = AutoCalState.AdjustHeater;
                        return;
                    }
                case AutoCalState.AdjustHeater:
                    {
                        autoCalDuration = DateTime.Now - this.autoCalStartTime;
                        // Control ticks run only for setpoints of 40 °C or more; below that the
                        // first tick goes straight to the final checks and storage.
                        if (autoCalCount < this.autoCalHeaterAdjustCount && calTemp >= 40)
                        {
                            this.context.AutoCalStatus = string.Format(
                                "Doing Heater Adjustment at {0} C. Time elapsed {1} min: {2} secs", this.calTemp, this.autoCalDuration.Minutes, this.autoCalDuration.Seconds);
                            autoCalCount++;
                            lock (this.context.sensorLock)
                            {
                                // Centre reference taken from sensors 5, 6, 9 and 10 on every
                                // control tick.
                                autoCalAverageCentre4 = (this.context.TTFTemps[5] + this.context.TTFTemps[6] + this.context.TTFTemps[9] + this.context.TTFTemps[10]) / 4.0;
                            }
                            foreach (HeaterInfo heater in this.context.HardwareConfiguration.HeaterInfos)
                            {
                                lock (this.context.sensorLock)
                                {
                                    // The heater's X and Y select one corner sensor; a heater at
                                    // any other position keeps its previous error value, zero at
                                    // the start of a setpoint.
                                    if (heater.X == -1 && heater.Y == -1)
                                    {
                                        //corner 1, sensor 1
                                        autocalError[heater.Index] = autoCalAverageCentre4 - this.context.TTFTemps[0];
                                    }
                                    else if (heater.X == 1 && heater.Y == -1)
                                    {
                                        //corner 2, sensor 13
                                        autocalError[heater.Index] = autoCalAverageCentre4 - this.context.TTFTemps[12];
                                    }
                                    else if (heater.X == 1 && heater.Y == 1)
                                    {
                                        //corner 3, sensor 16
                                        autocalError[heater.Index] = autoCalAverageCentre4 - this.context.TTFTemps[15];
                                    }
                                    else if (heater.X == -1 && heater.Y == 1)
                                    {
                                        //corner 4, sensor 4
                                        autocalError[heater.Index] = autoCalAverageCentre4 - this.context.TTFTemps[3];
                                    }
                                }
                                // The sum grows with every tick at this setpoint; the change since
                                // the previous tick is computed but weighted 0 below.
                                autoCalErrorSum[heater.Index] += autocalError[heater.Index];
                                autoCalErrorDev[heater.Index] = autocalError[heater.Index] - autoCalPreviousError[heater.Index];
                                autoCalPreviousError[heater.Index] = autocalError[heater.Index];
                                if (autoCalErrorSum[heater.Index] > double.MaxValue)
                                {
                                    autoCalErrorSum[heater.Index] = double.MaxValue;
                                }
                                // Error weight 1.0 and sum weight 0.1: an error of 0.20 on the
                                // first tick gives 0.20 + 0.02 = 0.22. If it stays 0.20 for 30
                                // ticks the sum reaches 6.0, giving 0.8, which is then clamped to
                                // 0.7.
                                this.autoCalHeaterControlValue[heater.Index] = 1.0m * (decimal)this.autocalError[heater.Index] + 0.1m * (decimal)this.autoCalErrorSum[heater.Index] + 0.0m * (decimal)this.autoCalErrorDev[heater.Index];
                                if (this.autoCalHeaterControlValue[heater.Index] > 0.7m)
                                    this.autoCalHeaterControlValue[heater.Index] = 0.7m;
                                if (this.autoCalHeaterControlValue[heater.Index] < -0.7m)
                                    this.autoCalHeaterControlValue[heater.Index] = -0.7m;
                                // The clamped value becomes the heater's correction and refits its
                                // factors.
                                UpdateHeater(heater.Index, autoCalHeaterControlValue[heater.Index]);
                            }
                        }
                        else
                        {
                            // Reached after the control ticks, or at once for setpoints below 40;
                            // the setpoint passes only if the mean and corner checks below hold.
                            autoCalCount = 0;
                            autoCalSum = 0;
                            lock (this.context.sensorLock)
                            {
                                for (int i = 0; i < 16; i++)
                                {
                                    autoCalSum += this.context.TTFTemps[i];
                                }
                            }
                            autoCalAverageTemp = autoCalSum / 16.0; //calculate average
                            if (Math.Abs((decimal)autoCalAverageTemp - this.calTemp) > 2)
                            {
                                this.context.LastError = string.Format("calibration temperature does not fall between {0:F2} and {1:F2}. The value measure is {2:F2}", this.calTemp - 2, this.calTemp + 2, this.autoCalAverageTemp);
                                this.AppendEvent(TCEvents.AutoCalError);
                                this.autoCalState = AutoCalState.Idle;
                                return;
                            }
                            lock (this.context.sensorLock)
                            {
                                autoCalAverageCentre4 = (this.context.TTFTemps[5] + this.context.TTFTemps[6] + this.context.TTFTemps[9] + this.context.TTFTemps[10]) / 4.0;
                                // Corner tolerance applies only at 40 °C or more: with centre
                                // 95.00, a corner at 95.06 ends AutoCal.
                                if (calTemp >= 40)
                                {
                                    if (Math.Abs(autoCalAverageCentre4 - this.context.TTFTemps[0]) > 0.05 ||
                                        Math.Abs(autoCalAverageCentre4 - this.context.TTFTemps[3]) > 0.05 ||
                                        Math.Abs(autoCalAverageCentre4 - this.context.TTFTemps[12]) > 0.05 ||
                                       Math.Abs(autoCalAverageCentre4 - this.context.TTFTemps[15]) > 0.05)
                                    {
                                        this.context.LastError = "Corner temperatures are not within +- 0.05 of average center.";
                                        this.AppendEvent(TCEvents.AutoCalError);
                                        this.autoCalState = AutoCalState.Idle;
                                        return;
                                    }
                                }
                            }
                            // The TTF mean is stored as the chip temperature and the board's
                            // reading as the chuck temperature for this setpoint.
                            this.autoCalHCC.ChipTemps[autoCalHCC.CurrentIndex] = (decimal)autoCalAverageTemp;
                            this.autoCalHCC.ChuckTemps[autoCalHCC.CurrentIndex] = this.ReadTemperature();
                            // Each Temps entry equal to the setpoint takes the current correction;
                            // with no such entry a new pair is appended. Below 40 this is the
                            // starting value set in Init.
                            foreach (ActiveHeaterCalibrationInfo heaterActive in this.autoCalHCC.Heaters)
                            {
                                bool found = false;
                                for (int i = 0; i < heaterActive.Temps.Count; i++)
                                {
                                    if (heaterActive.Temps[i] == autoCalHCC.DefaultTemps[autoCalHCC.CurrentIndex])
                                    {
                                        heaterActive.Corrections[i] = heaterActive.CurrentCorrection;
                                        found = true;
                                    }
                                }
                                if (!found)
                                {
                                    heaterActive.Temps.Add(this.autoCalHCC.DefaultTemps[autoCalHCC.CurrentIndex]);
                                    heaterActive.Corrections.Add(heaterActive.CurrentCorrection);
                                }
                            }
                            this.autoCalState = AutoCalState.HeaterAdjusted;
                            return;
                        }
                        break;
                    }
                case AutoCalState.HeaterAdjusted:
                    {
                        // Moves to the next setpoint; with three DefaultTemps, finishing index 2
                        // gives 3, which is not below the length, so AutoCal completes.
                        this.autoCalHCC.CurrentIndex += 1; //index into DefaultTemps needs to be less than length 
                        if (this.autoCalHCC.CurrentIndex < this.autoCalHCC.DefaultTemps.Length)
                        {
                            this.autoCalState = AutoCalState.Init;
                        }
                        else
                        {
                            this.autoCalState = AutoCalState.CalCompleted;
                        }
                        break;
                    }
                case AutoCalState.CalCompleted:
                    {
                        // Stops the timer, reports completion and closes the TTF. Setting
                        // stopTimer makes AdjustHeater close the TTF again and skip the restart
                        // after this step.
                        StopAutoCalTimer();
                        this.AppendEvent(TCEvents.AutoCalDone);
                        this.CloseTTF();
                        this.stopTimer = true;
                        this.autoCalState = AutoCalState.Idle;
                        break;
                    }
            }
        }

        private void UpdateHeater(int index, decimal value)
        {
            // The calibration object is fetched from the context on every call rather than taken
            // from autoCalHCC.
            ActiveHardwareCalibrationInfo active = (ActiveHardwareCalibrationInfo)this.context["ActiveCalibrationInfo"];
            foreach (ActiveHeaterCalibrationInfo info in active.Heaters)
            {
                if (index == info.Index)
                {
                    // Rounded to two decimals with the decimal default, which rounds midpoints to
                    // even: 0.2237 becomes 0.22 and 0.225 becomes 0.22.
                    info.CurrentCorrection = Math.Round(value, 2);
                    decimal currentTemp = active.DefaultTemps[active.CurrentIndex];

                    try
                    {
                        // Builds points of (temperature − 35, correction), using the new
                        // correction at the current setpoint. Stored Temps {60, 95} with the
                        // current setpoint 95 and new value 0.30 give x {25, 60} and y {stored 60
                        // correction, 0.30}.
                        List<double> temps = new List<double>();
                        List<double> corrections = new List<double>();
                        bool foundCurrentTemp = false;
                        for (int i = 0; i < info.Temps.Count; i++)
                        {
                            if (info.Temps[i] == currentTemp)
                            {
                                foundCurrentTemp = true;
                                corrections.Add((double)info.CurrentCorrection);
                            }
                            else
                            {
                                corrections.Add((double)info.Corrections[i]);
                            }
                            temps.Add((double)info.Temps[i] - 35);
                        }
                        if (!foundCurrentTemp)
                        {
                            temps.Add((double)currentTemp - 35);
                            corrections.Add((double)info.CurrentCorrection);
                        }
                        // A single point is paired with (0, same correction) so the solver always
                        // gets at least two points.
                        if (temps.Count < 2)
                        {
                            temps.Add(0);
                            corrections.Add(corrections[0]);
                        }
                        // results[0] is used as the constant C and results[1] as the linear factor
                        // B, with A forced to 0, in the same (t−35) form Init evaluates.
                        double[] results = LeastSquareSolver.Solve(temps.ToArray(), corrections.ToArray(), 1);

                        // The board receives the factors only when the context's QUAROTO is a
                        // TCController; the stored A, B and C are updated either way.
                        if (this.context.QUAROTO is TCController)
                        {
                            this.board.SetHeaterFactors(info.Index, 0, (decimal)results[1] * 1, (decimal)results[0]);
                        }
                        info.A = 0.0m;
                        info.B = (decimal)results[1];
                        info.C = (decimal)results[0];
                        break;

                    }
                    catch (Exception)
                    {
                        // Any exception leaves A, B and C unchanged, though CurrentCorrection has
                        // already been updated.
                        break;
                    }
                }
            }
        }

        
        public override void SwitchVacuum(bool on)
        {
            // On: the valve is closed before the pump starts. Off: the pump stops, the valve opens
            // for VacuumReleaseDelay seconds, then closes; the caller blocks for that delay.
            if (on)
            {
                this.board.SetValve(false);
                this.board.SetPump(true);
            }
            else
            {
                this.board.SetPump(false);
                this.board.SetValve(true);
                Thread.Sleep(this.config.VacuumReleaseDelay * 1000);
                board.SetValve(false);
            }
        }

        public override void Monitor()
        {
            try
            {
                     // CurrentVacuum is what the AutoCal vacuum counter reads between loads.
                     this.context.CurrentVacuum = this.board.ReadVacuum();
                       this.AppendEvent(base.Events[TCEvents.MonitorReadDone]);

            }
            catch (MicrocontrollerDeviceException ex)
            {
                // Microcontroller exceptions are reported as "Board error", any other exception as
                // "Unable to monitor"; both raise MajorError.
                this.context.LastException = ex;
                this.context.LastErrorTitle = "There was an unrecoverable error";
                this.context.LastError = "Board error";
                Logger.Log.AppendError(string.Format("Major error - {0}", ex));
                this.AppendEvent(TCEvents.MajorError);
                return;
            }
            catch (Exception ex)
            {
                this.context.LastException = ex;
                this.context.LastErrorTitle = "There was an unrecoverable error";
                this.context.LastError = "Unable to monitor";
                Logger.Log.AppendError(string.Format("Major error - {0} - {1}", this.context.LastError, ex));
                this.AppendEvent(TCEvents.MajorError);
                return;
            }
           
        }

        public override void Exit()
        {
            // Power off, barcode reader close, DIO close, in that order; the first failure skips
            // the remaining steps and is discarded.
            try
            {
                this.board.SetPower(false);
                if (this.barcodeReader != null)
                {
                    this.barcodeReader.Close();
                }
                this.dio.Close();
            }
            catch
            {
            }
        }

        public override void ApplySettings()
        {
            // Only the sound setting is reapplied from the software configuration.
            context.SoundManager.DisableSounds = this.context.SoftwareConfiguration.DisableSounds;
        }

        protected override void SetTemperatureInternal(decimal temperature)
        {
            this.board.SetTargetTemp(temperature);
        }

        protected override decimal ReadTemperatureInternal()
        {
            decimal ret;
            decimal dummy2;
            decimal dummy;
            // The board returns three temperatures; only the third is returned, the other two are
            // discarded.
            this.board.ReadTemperatures(out dummy, out dummy2, out ret);
            return ret;
        }

        public override decimal ReadAmbientTemp() 
        {
            try
            {
                // On failure a MajorError is raised and 25 is returned, so callers still receive a
                // number.
                return this.board.ReadAmbientTemp();
            }
            catch (Exception ex)
            {
                this.context.LastException = ex;
                this.context.LastError = ex.Message;
                this.context.LastErrorTitle = "Unable to read ambient temp";
                Logger.Log.AppendError("Major error - unable to read ambient temp");
                this.AppendEvent(TCEvents.MajorError);
                return 25;
            }
        }

        protected override void SetRampRateInternal(decimal rate)
        {
            // The rate goes straight to the board, which also backs GetLastRampRate.
            this.board.SetRampRate(rate);
        }

        public override decimal GetLastRampRate()
        {
            // Reports the board's own record of the last rate, not a value kept in this class.
            return this.board.LastRampRate;
        }
    }

}
