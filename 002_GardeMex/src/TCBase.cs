/*
 * Runs a thermal-cycling protocol as a queue of instructions and keeps the configuration files and
 * crash-recovery records it depends on. ParseProtocol expands every segment, repeat and slice of
 * context.CurrentProtocol into a set-temperature step followed by a wait step. It clamps each
 * temperature and precomputes estimated and remaining seconds. LoadNextInstruction then dequeues
 * one step at a time, and for a wait the one-second sleep timer counts down and raises WaitDone.
 * SaveTCState and SaveHoldingTcState alternate between two backup files, and
 * CheckForInterruptedProtocol picks the newer one so ParseProtocol can restart at its recorded
 * location. Outcomes leave TCBase as events given to AppendEvent, and most hardware actions are
 * empty virtual methods here.
 */
using System;
using System.Collections.Generic;
using MobileUI;
using System.IO;
using StateMachine;
using ZaltaDex;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using Pelmemex.BioMark.DataModel.Protocol.Templates;

namespace GardeMex
{
    /// <summary>
    /// Event names for protocol handling passed to AppendEvent; in this file ParseProtocol raises
    /// only ProtocolParsed and ProtocolParseError.
    /// </summary>
    public class ProtocolEvents
    {
        public static string ProtocolError = "PROTOCOL_ERROR";
        public static string ProtocolDone = "PROTOCOL_DONE";
        public static string ProtocolIdle = "PROTOCOL_IDLE";
        public static string ProtocolAborted = "PROTOCOL_ABORTED";
        public static string ProtocolParsed = "PROTOCOL_PARSED";
        public static string ProtocolParseError = "PROTOCOL_PARSE_ERROR";
        public static string ProtocolLoadError = "PROTOCOL_LOAD_ERROR";
    }

    /// <summary>
    /// Working calibration state built from a HardwareConfiguration: one
    /// ActiveHeaterCalibrationInfo per configured heater, plus temperature set points either copied
    /// from the configuration or filled with defaults.
    /// </summary>
    public class ActiveHardwareCalibrationInfo : HardwareCalibrationConfiguration
    {
        public List<ActiveHeaterCalibrationInfo> Heaters;
        int _currentIndex;
        public int CurrentIndex
        {
            get
            {
                return _currentIndex;
            }
            set
            {
                _currentIndex = value;
            }
        }

        public ActiveHardwareCalibrationInfo(HardwareConfiguration baseConfig)
        {
            Heaters = new List<ActiveHeaterCalibrationInfo>();
            CurrentIndex = 0;
            // Configured default temperatures are used only when there are at least two of them; a
            // missing calibration section, a null array or a single entry all fall back to the
            // four points 10, 35, 60, 95.
            if (baseConfig.Calibration != null && baseConfig.Calibration.DefaultTemps != null && baseConfig.Calibration.DefaultTemps.Length >= 2)
            {
                DefaultTemps = baseConfig.Calibration.DefaultTemps;
            }
            else
            {
                DefaultTemps = new decimal[] { 10, 35, 60, 95 };
            }
            // Chuck and chip set points are always this fixed four-point list, whatever the
            // configuration holds.
            ChuckTemps = new decimal[] { 10, 35, 60, 95 };
            ChipTemps = new decimal[] { 10, 35, 60, 95 };
            // Set to 2 here regardless of the configuration.
            PolynomialDegree = 2;
            // Without a calibration section the adjusts and deltas stay at 0.
            if (baseConfig.Calibration != null)
            {
                CoolingAdjust = baseConfig.Calibration.CoolingAdjust;
                HeatingAdjust = baseConfig.Calibration.HeatingAdjust;
                CoolingRampRateDelta = baseConfig.Calibration.CoolingRampRateDelta;
                HeatingRampRateDelta = baseConfig.Calibration.HeatingRampRateDelta;
            }
            // One record per HeaterInfo carrying only that heater's Index; its lists start empty
            // and its numeric fields at 0.
            foreach (HeaterInfo info in baseConfig.HeaterInfos)
            {
                ActiveHeaterCalibrationInfo hc = new ActiveHeaterCalibrationInfo();
                hc.Index = info.Index;
                Heaters.Add(hc);
            }

        }
    }

    /// <summary>
    /// Per-heater record that ActiveHardwareCalibrationInfo creates with only Index set; every
    /// other field keeps its default until other code fills it.
    /// </summary>
    public class ActiveHeaterCalibrationInfo
    {
        int _index;
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public List<decimal> Temps = new List<decimal>();
        public List<decimal> Corrections = new List<decimal>();
        public decimal A;
        public decimal B;
        public decimal C;
        public decimal CurrentCorrection;
        
    }

    /// <summary>
    /// Common data for a queued protocol step. ParseProtocol fills Location and EstimatedTime, and
    /// LoadNextInstruction puts the current step into context.TcState, which SaveTCState writes to
    /// the XML backup; ParseProtocol later reads Location back from that backup to resume.
    /// </summary>
    [Serializable]
    public class BioMarkInstruction
    {
        ProtocolLocation location;
        int pcrCycle;
        /// <summary>
        /// Seconds this step is expected to take; 0 for the first set-temperature step of each
        /// parse.
        /// </summary>
        int estimatedTime;
        /// <summary>
        /// Seconds left until the end of the protocol when this step starts, counting this step
        /// itself.
        /// </summary>
        int remainingTime;
        string locationDescription;

        public ProtocolLocation Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }
        public int PCRCycle
        {
            get
            {
                return pcrCycle;
            }
            set
            {
                pcrCycle = value;
            }
        }
        public int EstimatedTime
        {
            get
            {
                return estimatedTime;
            }
            set
            {
                estimatedTime = value;
            }
        }
        public int RemainingTime
        {
            get
            {
                return remainingTime;
            }
            set
            {
                remainingTime = value;
            }
        }
        public string LocationDescription
        {
            get
            {
                return locationDescription;
            }
            set
            {
                locationDescription = value;
            }
        }
    }

    [Serializable]
    public class SetTemperatureInstruction : BioMarkInstruction
    {
        double temperature;
        /// <summary>
        /// Filled by LoadNextInstruction from HardwareConfiguration.GetCalibratedTemperature when
        /// the step is dequeued; 0 before that.
        /// </summary>
        double calibratedTemperature;
        /// <summary>
        /// 2.5 is only the default; ParseProtocol overwrites it with the protocol's ramp rate.
        /// </summary>
        double rampRate = 2.5;
        bool wait;

        public double Temperature
        {
            get
            {
                return temperature;
            }
            set
            {
                temperature = value;
            }
        }

        public double CalibratedTemperature
        {
            get
            {
                return calibratedTemperature;
            }
            set
            {
                calibratedTemperature = value;
            }
        }

        public double RampRate
        {
            get
            {
                return rampRate;
            }
            set
            {
                rampRate = value;
            }
        }

        public bool Wait
        {
            get
            {
                return wait;
            }
            set
            {
                wait = value;
            }
        }
    }

    /// <summary>
    /// Hold step. WaitTime is in seconds, because LoadNextInstruction copies it into
    /// sleepTimerDueSecs, which the one-second timer counts down.
    /// </summary>
    [Serializable]
    public class WaitInstruction : BioMarkInstruction
    {
        int waitTime;

        public int WaitTime
        {
            get
            {
                return waitTime;
            }
            set
            {
                waitTime = value;
            }
        }
    }


    /// <summary>
    /// Base environment with main processing methods
    /// </summary>
    public class TCBase : AsynchronousEnvironment
    {
        protected AppContext context;

        protected HardwareConfiguration config;
        protected bool isCalibrating = false;
        public bool IsCalibrating
        {
            get
            {
                return isCalibrating;
            }
            set
            {
                isCalibrating = value;
            }
        }

        /// <summary>
        /// Pending steps, filled by ParseProtocol and taken from the front by LoadNextInstruction,
        /// which locks on this queue while dequeuing.
        /// </summary>
        protected Queue<BioMarkInstruction> instructions = new Queue<BioMarkInstruction>();
        public Queue<BioMarkInstruction> Instructions
        {
            get { return instructions; }
        }

        protected decimal? currentTemperature = null;
        public decimal? CurrentTemperature
        {
            get { return currentTemperature; }
        }

        /// <summary>
        /// Step being executed; null before the first dequeue and after the queue empties.
        /// SleepTimerClick and ProtocolRemainingTime read it.
        /// </summary>
        protected BioMarkInstruction currentInstruction = null;
        public BioMarkInstruction CurrentInstruction
        {
            get { return currentInstruction; }
        }

        protected SetTemperatureInstruction lastSetTemperatureInstruction;

        protected string currentActivity;
        public string CurrentActivity
        {
            get
            {
                return currentActivity;
            }
            set
            {
                currentActivity = value;
            }
        }

        /// <summary>
        /// Resume point taken from the backed-up state; null for a fresh run or for a resumed hold.
        /// </summary>
        protected ProtocolLocation? startLocation = null;

        /// <summary>
        /// Fraction of the estimated protocol time already done, from 0 to 1; null until the first
        /// successful expansion.
        /// </summary>
        protected float? currentProgress = null;
        public float? CurrentProgress
        {
            get
            {
                return currentProgress;
            }
        }

        /// <summary>
        /// totalNbInstructions is the queue length right after parsing; currentInstructionCounter
        /// counts dequeues since that parse.
        /// </summary>
        protected int totalNbInstructions = 0;
        protected int currentInstructionCounter = 0;
        protected DateTime protocolStartTime;
        protected TimeSpan? protocolEstimatedTime;
        public TimeSpan? ProtocolRemainingTime
        {
            get
            {
                // Follows the current step's RemainingTime, so it changes only when a step is
                // dequeued or the wait timer ticks; null before a parse or when no step is
                // current.
                if (protocolEstimatedTime.HasValue && currentInstruction != null)
                {
                    return new TimeSpan(0, 0, currentInstruction.RemainingTime);
                }
                return null;
            }
        }

        public DateTime ProtocolStartTime
        {
            get
            {
                return protocolStartTime;
            }
        }

        public TimeSpan? ProtocolEstimatedTime
        {
            get
            {
                return protocolEstimatedTime;
            }
        }

        /// <summary>
        /// Set by LoadSoftwareConfiguration; 0 until it runs.
        /// </summary>
        decimal temperatureTolerance;
        public decimal TemperatureTolerance
        {
            get
            {
                return temperatureTolerance;
            }
        }

        /// <summary>
        /// Milliseconds, converted from the configured seconds in LoadSoftwareConfiguration.
        /// </summary>
        int waitTemperatureTimeOutMs;
        public int WaitTemperatureTimeOutMs
        {
            get
            {
                return waitTemperatureTimeOutMs;
            }
        }

        /// <summary>
        /// Ticks every sleepTimerClickSecs seconds while a wait step runs; sleepTimerDueSecs holds
        /// the seconds left in that wait.
        /// </summary>
        Timer sleepTimer;
        int sleepTimerClickSecs = 1;
        int sleepTimerDueSecs;
        public int SleepTimerDueSecs
        {
            get
            {
                return sleepTimerDueSecs;
            }
        }

        /// <summary>
        /// Chooses the backup file for the next save: 0 writes BackupFile0Path and sets it to 1,
        /// anything above 0 writes BackupFile1Path and resets it to 0. SaveTCState and
        /// SaveHoldingTcState share it, so the alternation carries across both.
        /// </summary>
        protected int lastBackUp;

        /// <summary>
        /// Calls AdjustHeater while started by StartAutoCalTimer.
        /// </summary>
        Timer autoCalTimer;
        bool _isVacuumDisabled;
        public bool IsVacuumDisabled
        {
            get
            {
                return _isVacuumDisabled;
            }
            set
            {
                _isVacuumDisabled = value;
            }
        }

        public TCBase(AppContext context)
        {
            this.context = context;
            lastBackUp = 0;
            sleepTimerDueSecs = 0;
            // Both timers are created stopped, with an infinite due time, and only run after
            // StartWaitTimer or StartAutoCalTimer.
            sleepTimer = new Timer(SleepTimerClick, null, Timeout.Infinite, Timeout.Infinite);
            
            autoCalTimer = new Timer(AdjustHeater, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Handle major exceptions - move to a FAULT state
        /// </summary>
        public virtual void HandleException(string errorTitle, Exception ex)
        {
            context.LastException = ex;
            // The outer message becomes LastError. The log then gets the outer stack trace and,
            // when present, the inner exception's message and trace, looking down only one level;
            // with no inner exception the second entry repeats the outer one.
            context.LastError = ex.Message;
            context.LastErrorTitle = errorTitle;
            Logger.Log.AppendError(String.Format("Major error - {0}\n{1}\n{2}", errorTitle, context.LastError, ex.StackTrace));
            if (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            Logger.Log.AppendError(String.Format("Major error - {0}\n{1}\n{2}", ex.Message, context.LastError, ex.StackTrace));

            // Raised only after the context fields are filled, so MajorError handlers can read
            // them.
            AppendEvent(TCEvents.MajorError);
        }

        /// <summary>
        /// Carry out the boot-up sequence.
        /// </summary>
        public virtual void Boot()
        {
            // context.IsBusy stays set for the roughly three seconds of the loop; BootDone is
            // raised only after Free clears it.
            Busy();
            //// make sure we have been running for a while
            for (int i = 0; i < 3; i++)
            {
                Thread.Sleep(1000);
                AppendEvent(TCEvents.UpdateStatus);
            }
            Free();
            AppendEvent(TCEvents.BootDone);
        }


        /// <summary>
        /// Simulated actions
        /// </summary>
        public virtual void Unload()
        {
        }

        /// <summary>
        /// Simulated actions
        /// </summary>
        public virtual void Load()
        {
        }


        public virtual void SwitchVacuum(bool on)
        {
        }

        public virtual void Monitor()
        {
        }

        public virtual void Busy()
        {
            context.IsBusy = true;
        }

        public virtual void Free()
        {
            context.IsBusy = false;
        }

        /// <summary>
        /// Delete any record of an interrupted protocol
        /// </summary>
        public void ClearRecord()
        {
            // A missing folder means nothing to delete. Every .xml file there gets up to two
            // delete attempts; if both fail the last exception is logged and the loop moves on, so
            // one file that cannot be removed does not stop the rest.
            if (Directory.Exists(PathManager.ProtocolRunPath))
            {
                string[] paths = Directory.GetFiles(PathManager.ProtocolRunPath, "*.xml");
                foreach (string path in paths)
                {
                    bool done = false;
                    Exception lastException = null;
                    for (int i = 0; i < 2; i++)
                    {
                        try
                        {
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                            // A file that is already gone counts as deleted.
                            done = true;
                        }
                        catch (Exception ex)
                        {
                            lastException = ex;
                            done = false;
                            continue;
                        }
                        break;
                    }
                    if (!done)
                    {
                        Logger.Log.AppendError(String.Format("Unable to delete backup file {0}: {1}", path, lastException != null ? lastException.Message : "Unknown exception"));
                    }
                }
            }
        }

        public virtual void LoadTTFDriver()
        {
        }

        public virtual void OpenTTF()
        {
        }

        public virtual void CloseTTF()
        {
        }


        public virtual string GetTTFIHSType()
        {
            return "";
        }

        public virtual void RunAutoCal()
        {
        }

        protected virtual void AdjustHeater(object state)
        {
        }

        protected void StartAutoCalTimer()
        {
            // First AdjustHeater call after one second, then every two seconds, on a thread-pool
            // thread; the base AdjustHeater does nothing.
            autoCalTimer.Change(1000, 2000);
        }

        protected void StopAutoCalTimer()
        {
            autoCalTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public virtual void StopAutocal()
        {
        }

        public virtual void InitAutoCal()
        {
        }


        public virtual void LoadTCState()
        {
            AppendEvent(TCEvents.TCStateLoaded);
        }

        public virtual void SaveTCState()
        {
            // While an abort or pause is pending nothing is written or deleted, yet TCStateSaved
            // is still raised below so the state machine keeps moving.
            if (!context.IsAbortRequested && !context.IsPauseRequested)
            {
                // LoadNextInstruction sets TcState.CurrentInstruction and leaves it null once no
                // step is left; in that case the interrupted-run records are deleted instead of
                // saved.
                if (context.TcState.CurrentInstruction != null)
                {
                    context.TcState.CurrentProtocolFile = context.CurrentProtocol.Filename;
                    context.TcState.RecordTime = DateTime.Now;
                    // A regular save clears the hold flag, so a resume continues from the step
                    // location instead of restoring a hold.
                    context.TcState.WasHolding = false;
                    // Stored only while a set-temperature step is current; during a wait the value
                    // already in TcState stays.
                    if (currentInstruction is SetTemperatureInstruction)
                    {
                        context.TcState.LastSetTemperatureInstruction = (SetTemperatureInstruction)currentInstruction;
                    }

                    string path;
                    // First save after construction writes file 0, the next writes file 1, then
                    // file 0 again, so the previous record stays intact in the other file while
                    // one is being written.
                    if (lastBackUp > 0)
                    {
                        path = PathManager.BackupFile1Path;
                        lastBackUp = 0;
                    }
                    else
                    {
                        path = PathManager.BackupFile0Path;
                        lastBackUp = lastBackUp + 1;
                    }
                    Storage.SaveXml(context.TcState, path);
                }
                else
                {
                    ClearRecord();
                }
            }
            AppendEvent(TCEvents.TCStateSaved);
        }

        public virtual void SaveHoldingTcState(decimal holdingTemp)
        {
            // A fresh record that describes only a hold at holdingTemp and has no current
            // instruction, so ParseProtocol will not take a start location from it; the protocol
            // filename is added only when a protocol is loaded.
            TCState tcState = new TCState();
            if (context.CurrentProtocol != null)
            {
                tcState.CurrentProtocolFile = context.CurrentProtocol.Filename;
            }
            tcState.RecordTime = DateTime.Now;
            tcState.WasHolding = true;
            tcState.HoldingTemperature = (double)holdingTemp;

            string path;
            if (lastBackUp > 0)
            {
                path = PathManager.BackupFile1Path;
                lastBackUp = 0;
            }
            else
            {
                path = PathManager.BackupFile0Path;
                lastBackUp = lastBackUp + 1;
            }
            Storage.SaveXml(tcState, path);
        }


        public virtual void ResumeTC()
        {
        }

        public virtual void PauseTC()
        {
        }

        public virtual void ApplySettings()
        {
        }


        public void StartWaitTimer()
        {
            // First tick one second after the call, then every second, until stopped here or by
            // SleepTimerClick.
            sleepTimer.Change(sleepTimerClickSecs * 1000, sleepTimerClickSecs * 1000);
        }

        public void StopWaitTimer()
        {
            sleepTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        void SleepTimerClick(object state)
        {
            // Runs on the timer thread and needs a parsed protocol and a current step. Each tick
            // lowers both the wait countdown and the step's RemainingTime; with 100 s estimated
            // and 40 s remaining, progress is (100 - 40) / 100 = 0.6, and Math.Min caps it at 1.
            sleepTimerDueSecs -= sleepTimerClickSecs;
            currentInstruction.RemainingTime -= sleepTimerClickSecs;
            currentProgress = Math.Min(1f, (float)(protocolEstimatedTime.Value.TotalSeconds - currentInstruction.RemainingTime) / (float)protocolEstimatedTime.Value.TotalSeconds);
            // The timer is stopped before WaitDone is raised, so the event fires once per wait.
            if (sleepTimerDueSecs <= 0)
            {
                sleepTimer.Change(Timeout.Infinite, Timeout.Infinite);
                AppendEvent(TCEvents.WaitDone);
            }
        }

        public void CheckForInterruptedProtocol()
        {
            // Any earlier resume choice is cleared, and this method never sets ProtocolToResume
            // itself. Of the backups that exist and load as non-null, the one with the later
            // RecordTime goes into context.ResumedTcstate; equal times pick file 0.
            context.ResumedTcstate = null;
            context.ProtocolToResume = false;
            bool f0Exists = File.Exists(PathManager.BackupFile0Path);
            bool f1Exists = File.Exists(PathManager.BackupFile1Path);
            TCState tcState0 = null;
            TCState tcState1 = null;
            if (f0Exists || f1Exists)
            {
                if (f0Exists)
                {
                    tcState0 = Storage.LoadXml<TCState>(PathManager.BackupFile0Path);
                }
                if (f1Exists)
                {
                    tcState1 = Storage.LoadXml<TCState>(PathManager.BackupFile1Path);
                }
                if (tcState0 != null || tcState1 != null)
                {
                    if (tcState1 != null && tcState0 != null)
                    {
                        long ticks0 = tcState0.RecordTime.Ticks;
                        long ticks1 = tcState1.RecordTime.Ticks;
                        if (ticks1 > ticks0)
                        {
                            context.ResumedTcstate = tcState1;
                        }
                        else
                        {
                            context.ResumedTcstate = tcState0;
                        }
                    }
                    else if (tcState0 != null)
                    {
                        context.ResumedTcstate = tcState0;
                    }
                    else
                    {
                        context.ResumedTcstate = tcState1;
                    }
                }
            }
        }

        public virtual void LoadNetworkConfiguration()
        {
            // A missing file is replaced by defaults, which are written back so the next start
            // finds a file.
            if (File.Exists(PathManager.NetworkConfigurationFile))
            {
                Logger.Log.Append("Network configuration file found on hard drive");
                context.NetworkConfiguration = (NetworkConfiguration)Storage.LoadXml(typeof(NetworkConfiguration), PathManager.NetworkConfigurationFile);
            }
            else
            {
                Logger.Log.AppendError("Network configuration file missing - using default");
                context.NetworkConfiguration = NetworkConfiguration.CreateDefaultConfiguration();
                SaveNetworkConfiguration();
            }
        }

        public virtual void LoadSoftwareConfiguration()
        {
            if (File.Exists(PathManager.SoftwareConfigurationFile))
            {
                Logger.Log.Append("Software configuration file found on hard drive");
                context.SoftwareConfiguration = (SoftwareConfiguration)Storage.LoadXml(typeof(SoftwareConfiguration), PathManager.SoftwareConfigurationFile);
                temperatureTolerance = context.SoftwareConfiguration.GetDecimalValue("TemperatureTolerance");
                // Configured seconds become whole milliseconds: 1.5 gives 1500.
                waitTemperatureTimeOutMs = (int)(context.SoftwareConfiguration.GetDecimalValue("WaitTemperatureTimeOutSecs")*1000);
            }
            else
            {
                Logger.Log.AppendError("Software configuration file missing - using default");
                context.SoftwareConfiguration = SoftwareConfiguration.CreateDefaultConfiguration();
                temperatureTolerance = context.SoftwareConfiguration.GetDecimalValue("TemperatureTolerance");
                waitTemperatureTimeOutMs = (int)(context.SoftwareConfiguration.GetDecimalValue("WaitTemperatureTimeOutSecs") * 1000);
                SaveSoftwareConfiguration();
            }
            // Needs context.Executor already assigned; every load pushes the timeout to the
            // executor's set-temperature watchdog.
            context.Executor.SetTemperatureTimerWatchdog.DueTime = waitTemperatureTimeOutMs;
        }

        public virtual void LoadRampRatesConfiguration()
        {
            // Same pattern as the other loaders, without log entries: defaults are created and
            // saved when the file is missing.
            if (File.Exists(PathManager.RampRatesConfigurationFile))
            {
                context.RampRatesConfiguration = Storage.LoadXml<RampRatesConfiguration>(PathManager.RampRatesConfigurationFile);
            }
            else
            {
                context.RampRatesConfiguration = RampRatesConfiguration.CreateDefaultConfiguration();
                SaveRampRatesConfiguration();
            }
        }

        public virtual void LoadGroupMembershipConfiguration()
        {
            if (File.Exists(PathManager.GroupMembershipConfigurationFile))
            {
                GroupMembershipConfiguration conf = (GroupMembershipConfiguration)Storage.LoadXml(typeof(GroupMembershipConfiguration), PathManager.GroupMembershipConfigurationFile);

                // group mode
                if (conf.GroupMode == GroupMode.Single)
                {
                    context.GroupMembership = null;
                }
                else if (conf.GroupMode == GroupMode.Slave)
                {
                    SlaveTC s = new SlaveTC();
                    // An empty master serial leaves Master null.
                    if (!String.IsNullOrEmpty(conf.Master))
                    {
                        s.Master = new GroupMaster();
                        s.Master.SerialNumber = conf.Master;
                    }
                    context.GroupMembership = s;
                 
                }
                else
                {
                    // Any mode other than Single or Slave is handled as master; listed slaves
                    // start with LastIsPresent false.
                    GroupMaster m = new GroupMaster();
                    if (conf.Slaves != null)
                    {
                        foreach (string slv in conf.Slaves)
                        {
                            SlaveTC s = new SlaveTC();
                            s.SerialNumber = slv;
                            s.LastIsPresent = false;
                            m.Slaves.Add(s);
                        }
                    }

                    context.GroupMembership = m;
                 
                }
            }
            else
            {
                // A missing file means single mode; unlike the other loaders, nothing is written
                // back.
                context.GroupMembership = null;
               
            }
        }

        public virtual void SaveNetworkConfiguration()
        {
            Storage.SaveXml(context.NetworkConfiguration, PathManager.NetworkConfigurationFile);
        }

        public virtual void SaveSoftwareConfiguration()
        {
            Storage.SaveXml(context.SoftwareConfiguration, PathManager.SoftwareConfigurationFile);
        }

        public virtual void SaveRampRatesConfiguration()
        {
            Storage.SaveXml(context.RampRatesConfiguration, PathManager.RampRatesConfigurationFile);
        }

        public virtual void SaveGroupMembershipConfiguration()
        {
            GroupMembershipConfiguration conf = new GroupMembershipConfiguration();
            // Mirrors LoadGroupMembershipConfiguration, so saving then loading gives the same
            // mode, master serial and slave serials; a slave without a master stores "", which
            // loads back as no master.
            if (context.GroupMembership != null && context.GroupMembership is SlaveTC)
            {
                conf.GroupMode = GroupMode.Slave;
                GroupMaster m = (context.GroupMembership as SlaveTC).Master;
                conf.Master = m == null ? "" : m.SerialNumber;
                conf.Slaves = new List<string>();
            }
            else if (context.GroupMembership != null && context.GroupMembership is GroupMaster)
            {
                conf.GroupMode = GroupMode.Master;
                conf.Master = "";
                conf.Slaves = new List<string>();
                foreach (SlaveTC s in (context.GroupMembership as GroupMaster).Slaves)
                {
                    conf.Slaves.Add(s.SerialNumber);
                }
            }
            else
            {
                conf.GroupMode = GroupMode.Single;
                conf.Master = null;
                conf.Slaves = new List<string>();
            }


            Storage.SaveXml(conf, PathManager.GroupMembershipConfigurationFile);
        }

        public virtual void Exit()
        {

        }

        public virtual void SetRampRate(decimal rate)
        {
        }
        public virtual decimal GetLastRampRate()
        {
            return 0;
        }

        public virtual void SetTemperature(decimal temperature, decimal ramp)
        {
        }

        public virtual decimal ReadTemperature()
        {
            return 0;
        }

        public virtual decimal ReadAmbientTemp()
        {
            // Fixed value in the base class.
            return 25;
           
        }

        public virtual void UpdateTemperatureSensorCalibration(int commandID, TriggerEvent sourceEvent)
        {
        }

        public void ParseProtocol()
        {
            if (context.CurrentProtocol == null)
            {
                context.LastError = "The selected protocol is empty or does not exist";
                context.LastErrorTitle = "Invalid protocol";
                Logger.Log.Append(Logger.LogEventLevel.Error, "Empty protocol");
                AppendEvent(ProtocolEvents.ProtocolParseError);
                return;
            }
            try
            {
                // Only a backup that was not a hold supplies a start location, and that location's
                // set-temperature step is the first one queued; a resumed hold runs the whole
                // protocol again.
                if (context.ProtocolToResume && context.ResumedTcstate != null && !context.ResumedTcstate.WasHolding)
                {
                    startLocation = context.ResumedTcstate.CurrentInstruction.Location;
                }
                else
                {
                    startLocation = null;
                }
                instructions.Clear();
                double? previousTemperature = null;
                int segindex = 0;
                int sliceindex = 0;
                // Limits are read once per parse, and every slice temperature is clamped into
                // them.
                double maxTemp = (double)context.SoftwareConfiguration.GetDecimalValue("MaxAllowedTemperature");
                double minTemp = (double)context.SoftwareConfiguration.GetDecimalValue("MinAllowedTemperature");
                foreach (ProtocolSegmentInfo segment in context.CurrentProtocol.Segments)
                {
                    // Segments before the resume segment are skipped whole.
                    if (startLocation.HasValue && segindex < startLocation.Value.OriginalProtocolSegmentIndex)
                    {
                        segindex++;
                        continue;
                    }
                    for (int repeat = 0; repeat < segment.Repeats; repeat++)
                    {
                        // Inside the resume segment, repeats before the resume repeat are skipped;
                        // later segments have a larger segindex and are kept in full.
                        if (startLocation.HasValue && repeat < startLocation.Value.OriginalProtocolRepeat &&  segindex <= startLocation.Value.OriginalProtocolSegmentIndex)
                        {
                            continue;
                        }
                        sliceindex = 0;
                        foreach (ProtocolSliceInfo slice in segment.Slices)
                        {
                            // With a resume location of segment 1, repeat 2, slice 1: segment 0 is
                            // skipped, repeats 0 and 1 of segment 1 are skipped, slice 0 of repeat
                            // 2 is skipped, and everything from slice 1 of repeat 2 onward is
                            // queued, including every slice of repeat 3.
                            if (startLocation.HasValue && sliceindex < startLocation.Value.OriginalProtocolSliceIndex && repeat <= startLocation.Value.OriginalProtocolRepeat && segindex <= startLocation.Value.OriginalProtocolSegmentIndex)
                            {
                                sliceindex++;
                                continue;
                            }
                            
                            // With a maximum of 99, a slice at 105 becomes 99; one below the
                            // minimum becomes the minimum.
                            SetTemperatureInstruction temperatureInstruction = new SetTemperatureInstruction
                            {
                                Temperature = Math.Max(minTemp,Math.Min(slice.Temperature, maxTemp)),
                                RampRate = context.CurrentProtocol.RampRate.ActualRampRate,
                                Wait = true,
                                Location = new ProtocolLocation
                                    {
                                        OriginalProtocolRepeat = repeat,
                                        OriginalProtocolSegmentIndex = segindex,
                                        OriginalProtocolSliceIndex = sliceindex
                                    }
                            };
                            // Ramp time from the previous clamped temperature, truncated to whole
                            // seconds: 60 to 95 at ramp rate 2.5 gives 35 / 2.5 = 14. The first
                            // queued step has no previous temperature and keeps 0, and a zero ramp
                            // rate also gives 0.
                            if (previousTemperature != null)
                            {
                                double deltaTemperature = Math.Abs(temperatureInstruction.Temperature - (double)previousTemperature);
                                if (temperatureInstruction.RampRate != 0d)
                                {
                                    temperatureInstruction.EstimatedTime = (int)(deltaTemperature / temperatureInstruction.RampRate);
                                }
                                else
                                {
                                    temperatureInstruction.EstimatedTime = 0;
                                }
                            }
                            previousTemperature = temperatureInstruction.Temperature;
                            instructions.Enqueue(temperatureInstruction);
                            // Every slice becomes two steps, set temperature then wait, with the
                            // same location values; the wait's estimate is its own duration.
                            WaitInstruction waitInstruction = new WaitInstruction
                            {
                                WaitTime = slice.Duration,
                                Location = temperatureInstruction.Location,
                                EstimatedTime = slice.Duration
                            };
                            instructions.Enqueue(waitInstruction);
                            sliceindex++;
                        }
                    }
                    segindex++;
                }
                // Resets the count LoadNextInstruction advances.
                totalNbInstructions = instructions.Count;
                currentInstructionCounter = 0;
                currentProgress = 0f;

                {
                    // The total estimate is the sum of step estimates in seconds; ProtocolEndTime
                    // is the start time plus that total.
                    int i = 0;
                    foreach (BioMarkInstruction inst in instructions)
                    {
                        i += inst.EstimatedTime;
                    }
                    protocolStartTime = DateTime.Now;
                    context.ProtocolStartTime = protocolStartTime;
                    protocolEstimatedTime = new TimeSpan(0, 0, i);
                    context.ProtocolEndTime = protocolStartTime + protocolEstimatedTime.Value;
                    // Each step's RemainingTime is assigned before its own estimate is subtracted:
                    // estimates 0, 30, 14, 10 give a total of 54 and remaining times 54, 54, 24,
                    // 10.
                    foreach (BioMarkInstruction inst in instructions)
                    {
                        inst.RemainingTime = i;
                        i -= inst.EstimatedTime;
                    }
                    context.Errors.Clear();
                    // The error list restarts for each run; any resumed run, a resumed hold
                    // included, begins with a note of the interruption.
                    if (context.ProtocolToResume && context.ResumedTcstate != null)
                    {
                        context.Errors.Add("The protocol was unexpectedly interrupted while running then resumed after the instrument power came back on");
                    }
                    context.VacuumErrorCount = 0;
                    // A reading above VacuumThreshold counts as insufficient vacuum. The queue and
                    // times are already built at this point, but ProtocolParseError is raised
                    // instead of ProtocolParsed.
                    if (!IsVacuumDisabled && context.CurrentVacuum > context.VacuumThreshold)
                    {
                        context.LastErrorTitle = "Insuficcient vacuum";
                        context.LastError = "Vacuum level is insufficient to start the protocol - please reload the chip properly and if necessary clean the chuck and chip IHS.\n Do not press on the chip while loading it - insufficient vacuum is usually a sign of dust or particles between the IHS and the chuck, which will result in a failed chip run";
                        Logger.Log.AppendError("Insufficient vacuum at protocol start");
                        AppendEvent(ProtocolEvents.ProtocolParseError);
                        return;
                    }

                }



            }
            catch (Exception ex)
            {
                // Any exception while expanding the protocol is reported as a parse error event
                // instead of being passed on.
                context.LastErrorTitle = "This protocol file appears to be invalid or corrupted";
                string msg = "Unable to compile protocol" + ex.Message;
                context.LastError = msg;
                Logger.Log.Append(Logger.LogEventLevel.Error, msg);
                AppendEvent(ProtocolEvents.ProtocolParseError);
                return;
            }
            AppendEvent(ProtocolEvents.ProtocolParsed);
        }

        public virtual void LoadNextInstruction()
        {
            // The lock covers the dequeue and the updates to the current step, progress and wait
            // countdown; the events are raised after it is released.
            lock (instructions)
            {
                // Reset first so a step that is not a wait leaves no countdown behind.
                sleepTimerDueSecs = 0;
                if (instructions.Count > 0)
                {
                    currentInstruction = instructions.Dequeue();
                    if (currentInstruction is SetTemperatureInstruction)
                    {
                        lastSetTemperatureInstruction = (SetTemperatureInstruction)currentInstruction;
                        // The calibrated target is computed at dequeue time, from the hardware
                        // configuration as it is then.
                        lastSetTemperatureInstruction.CalibratedTemperature = context.HardwareConfiguration.GetCalibratedTemperature(lastSetTemperatureInstruction.Temperature);
                    }
                    // RemainingTime includes this step, so progress shows the share done before it
                    // starts: with a total of 54 and RemainingTime 24, (54 - 24) / 54 is about
                    // 0.56.
                    currentProgress = Math.Min(1f, (float)(protocolEstimatedTime.Value.TotalSeconds - currentInstruction.RemainingTime) / (float)protocolEstimatedTime.Value.TotalSeconds);
                    currentInstructionCounter = currentInstructionCounter + 1;
                    currentActivity = currentInstruction.LocationDescription;
                }
                else
                {
                    // An empty queue ends the run: progress drops to 0 and NoInstruction is raised
                    // below.
                    currentInstruction = null;
                    currentProgress = 0;
                }

                // SaveTCState reads this; a null here makes the next save delete the backups.
                context.TcState.CurrentInstruction = currentInstruction;

                if (currentInstruction is WaitInstruction)
                {
                    // Wait length in seconds for SleepTimerClick; the timer itself is started
                    // separately by StartWaitTimer.
                    sleepTimerDueSecs = ((WaitInstruction)currentInstruction).WaitTime;
                }
            }
            if (currentInstruction != null)
            {
                AppendEvent(TCEvents.Instruction);
                return;
            }
            AppendEvent(TCEvents.NoInstruction);
        }
    }
}
