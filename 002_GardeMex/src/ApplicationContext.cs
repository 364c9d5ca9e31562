/*
 * Holds the settings and shared run state for an instrument that runs temperature protocols.
 * TemperatureValidator checks typed temperature entries. The serializable SoftwareConfiguration,
 * RampRatesConfiguration and NetworkConfiguration classes each build their defaults through a
 * static CreateDefaultConfiguration. TCContext gathers those configurations with live readings,
 * error records and the current protocol into one mutable object. It also keeps a lifetime run
 * count and total run time, read lazily from the registry under PathManager.RegistryRoot and
 * written back on every set. EditProtocolContext carries the state of a protocol edit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Microsoft.Win32;
using ZaltaDex;
using MobileUI;

namespace GardeMex
{
    /// <summary>
    /// Keyboard validator for temperature entry. Validate checks in a fixed order (empty text,
    /// parse, absolute range, then distance from DefaultTemp) and returns at the first failure, so
    /// only one error message is reported.
    /// </summary>
    public class TemperatureValidator : IKeyboardValidator
    {
        private decimal defaultTemp = 0;
        /// <summary>
        /// When false, DefaultTemp is ignored and only the fixed 2 to 99 range applies.
        /// </summary>
        private bool useDefaultTemp = false;
        public decimal DefaultTemp { get => defaultTemp; set => defaultTemp = value; }
        public bool UseDefaultTemp { get => useDefaultTemp; set => useDefaultTemp = value; }

        /// <summary>
        /// warningString is always returned as null here, and no warning is ever produced.
        /// </summary>
        public bool Validate(string text, out string errorString, out string warningString)
        {
            errorString = warningString = null;
            // The length check runs before parsing, so an empty entry gets its own message rather
            // than the parse error.
            if (text.Length <= 0)
            {
                errorString = "Empty string";
                return false;
            }

            decimal val = 0;
            try
            {
                // decimal.Parse uses the current culture's number format, so the accepted decimal
                // separator depends on the machine settings. Any parse failure maps to the same
                // error message.
                val = decimal.Parse(text);
            }
            catch (Exception)
            {
                errorString = "Input must be a number";
                return false;
            }

            // Both bounds are inclusive, so 2.0 and 99.0 are accepted and 1.99 or 99.01 are not.
            if (val < 2.0m)
            {
                errorString = "Temperature is too low";
                return false;
            }

            if (val > 99.0m)
            {
                errorString = "Temperature is too high";
                return false;
            }

            if (useDefaultTemp)
            {
                // A difference of exactly 2.0 passes. With DefaultTemp 37, the value 39 is
                // accepted, while 39.5 (difference 2.5) is rejected.
                if (Math.Abs(val - defaultTemp) > 2.0m)
                {
                    errorString = "Input is too far from default temperature";
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Serializable name and value pair used to store named decimal settings in
    /// SoftwareConfiguration.
    /// </summary>
    [Serializable]
    public class DecimalConfigurationValue
    {
        string name;
        decimal _value;

        public string Name { get => name; set => name = value; }
        public decimal Value { get => _value; set => _value = value; }
    }

    [Serializable]
    public class RampRatesConfiguration
    {
        private List<ProtocolRampRate> rates = new List<ProtocolRampRate>();
        public List<ProtocolRampRate> Rates { get => rates; set => rates = value; }

        /// <summary>
        /// Four preset rates keyed by StoredRampRate 5, 10, 20 and 30, each with an actual rate in
        /// C/s. TCContext.FindBestRampRate matches a stored value against StoredRampRate.
        /// </summary>
        public static RampRatesConfiguration CreateDefaultConfiguration()
        {
            return new RampRatesConfiguration
            {
                rates =
                {
                    new ProtocolRampRate {StoredRampRate = 5, ActualRampRate = 1, Name="Slow 1C/s" },
                    new ProtocolRampRate {StoredRampRate = 10, ActualRampRate = 2.5, Name="Normal 2.5C/s"},
                    new ProtocolRampRate {StoredRampRate = 20, ActualRampRate = 4, Name="Medium 4C/s"},
                    new ProtocolRampRate {StoredRampRate = 30, ActualRampRate = 6, Name="Fast 6C/s"}
                }
            };
        }
    }

    /// <summary>
    /// General software settings plus an open-ended list of named decimal values. Lookups by name
    /// ignore case and stop at the first match.
    /// </summary>
    [Serializable]
    public class SoftwareConfiguration
    {
        private bool loginRequired = true;
        private bool alarmEnabled = false;
        private bool disableSounds = false;
        private bool useBarcode = false;
        private string serialNumber;
        private bool allowSelfTestErrors = false;
        /// <summary>
        /// AddDecimalValue does not check for an existing name, so duplicates can exist. Because
        /// every lookup stops at the first match, a later duplicate is never read or updated.
        /// </summary>
        List<DecimalConfigurationValue> decimalValues = new List<DecimalConfigurationValue>();

        public bool LoginRequired { get => loginRequired; set => loginRequired = value; }
        public bool AlarmEnabled { get => alarmEnabled; set => alarmEnabled = value; }
        public bool DisableSounds { get => disableSounds; set => disableSounds = value; }
        public bool UseBarcode { get => useBarcode; set => useBarcode = value; }
        public string SerialNumber { get => serialNumber; set => serialNumber = value; }
        public bool AllowSelfTestErrors { get => allowSelfTestErrors; set => allowSelfTestErrors = value; }

        public List<DecimalConfigurationValue> DecimalValues { get => decimalValues; set => decimalValues = value; }
        public bool ContainsDecimalValue(string valueName)
        {
            foreach (var item in decimalValues)
            {
                if (string.Compare(item.Name, valueName, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Unlike ContainsDecimalValue, a missing name throws ArgumentOutOfRangeException, so
        /// callers must check first or be sure the name exists. The formatted message is passed as
        /// the exception's parameter-name argument.
        /// </summary>
        public decimal GetDecimalValue(string valueName)
        {
            foreach (var item in decimalValues)
            {
                if (string.Compare(item.Name, valueName, true) == 0)
                {
                    return item.Value;
                }
            }

            throw new ArgumentOutOfRangeException(string.Format("Decimal value {0} does not exist in configuration", valueName));
        }
        public void AddDecimalValue(string valueName, decimal v)
        {
            var val = new DecimalConfigurationValue();
            val.Name = valueName;
            val.Value = v;
            decimalValues.Add(val);
        }
        /// <summary>
        /// Acts as an upsert: it updates the first case-insensitive match in place, or appends a
        /// new entry if none exists.
        /// </summary>
        public void SetDecimalValue(string valueName, decimal value)
        {
            foreach (var item in decimalValues)
            {
                if (string.Compare(item.Name, valueName, true) == 0)
                {
                    item.Value = value;
                    return;
                }
            }

            var val = new DecimalConfigurationValue();
            val.Name = valueName;
            val.Value = value;
            decimalValues.Add(val);
        }

        /// <summary>
        /// AlarmEnabled and DisableSounds keep their false field defaults, and SerialNumber stays
        /// null. The six decimal values are added without duplicate checks, so this must run on a
        /// fresh instance.
        /// </summary>
        public static SoftwareConfiguration CreateDefaultConfiguration()
        {
            var conf = new SoftwareConfiguration();
            conf.AllowSelfTestErrors = true;
            conf.LoginRequired = true;
            conf.UseBarcode = true;
            conf.AddDecimalValue("LowCalibrationTemperature", 35.0m);
            conf.AddDecimalValue("HighCalibrationTemperature", 95.0m);
            conf.AddDecimalValue("MinAllowedTemperature", 4.0m);
            conf.AddDecimalValue("MaxAllowedTemperature", 100.0m);
            conf.AddDecimalValue("TemperatureTolerance", 0.25m);
            conf.AddDecimalValue("WaitTemperatureTimeOutSecs", 120.0m);
            return conf;
        }
    }

    [Serializable]
    public class NetworkConfiguration
    {
        private string mailServerAddress;
        private string mailServerUsername;
        private string mailServerPassword;
        private string mailServerFrom;
        private int mailServerPort;

        private string networkName;
        public string MailServerAddress { get => mailServerAddress; set => mailServerAddress = value; }
        public string MailServerUsername { get => mailServerUsername; set => mailServerUsername = value; }
        public string MailServerPassword { get => mailServerPassword; set => mailServerPassword = value; }
        public string MailServerFrom { get => mailServerFrom; set => mailServerFrom = value; }
        public int MailServerPort { get => mailServerPort; set => mailServerPort = value; }

        public string NetworkName
        {
            get
            {
                return networkName;
            }
            set
            {
                networkName = value;
            }
        }

        /// <summary>
        /// Builds the network name from the registry "MachineType" value. For example, a missing
        /// value yields "TC", which gives "tc-1".
        /// </summary>
        public static NetworkConfiguration CreateDefaultConfiguration()
        {
            var netconfig = new NetworkConfiguration();
            // Registry.GetValue returns null when the key under RegistryRoot does not exist, and
            // the default "TC" only when the key exists but the value is missing. That is why the
            // null check follows.
            var machineType = (string)Registry.GetValue(PathManager.RegistryRoot, "MachineType", "TC");
            if (machineType == null)
            {
                machineType = "TC";
            }

            netconfig.NetworkName = machineType.ToLower() + "-1";
            return netconfig;
        }
    }

    /// <summary>
    /// Shared mutable state for the running application: executor, GUI and device handles, sensor
    /// readings, barcode and protocol run data, error records, and all configuration objects.
    /// Properties are plain field accessors except the two registry-backed counters.
    /// </summary>
    public class TCContext
    {
        private TCExecutor executor;
        private GUI gui;
        private TCBase quaroto;
        protected bool isBusy = false;
        private string boardSerialNumber;
        private string firmwareVersion;
        private string softwareVersion;
        protected bool isPlateIn = false;
        protected decimal currentVacuum = 0;
        /// <summary>
        /// Holds 16 temperature readings. sensorLock is exposed publicly for callers that
        /// coordinate access to sensor values.
        /// </summary>
        protected double[] ttfTemps = new double[16];
        public object sensorLock = new object();
        protected decimal vacuumThreshold = 7.0m;
        protected int vacuumErrorCount = 0;
        private bool skipBarcodeScan = false;
        private string manualBarcode = null;
        private string currentBarcode;
        private Protocol currentProtocol;
        private DateTime protocolStartTime;
        private DateTime protocolEndTime;
        private Exception lastException;
        private string lastError;
        private List<string> errors = new List<string>();
        private bool hasSelfTestErrors = false;
        private string lastErrorTitle;
        private string autoCalStatus = null;
        private bool autoCalibrationSelected = false;
        private bool isPauseRequested = false;
        private bool isAbortRequested = false;
        private DateTime lastSaveTcStateTime = DateTime.Now;
        private TCState tcState = new TCState();
        private SoftwareConfiguration softConfiguration = new SoftwareConfiguration();
        private RampRatesConfiguration rampRatesConfiguration = new RampRatesConfiguration();
        /// <summary>
        /// Returned by FindBestRampRate when no rates are configured. It matches the "Normal" entry
        /// of RampRatesConfiguration.CreateDefaultConfiguration.
        /// </summary>
        private ProtocolRampRate defaultRate = new ProtocolRampRate { Name = "Normal 2.5C/s", StoredRampRate = 10, ActualRampRate = 2.5 };
        private NetworkConfiguration networkConfiguration = new NetworkConfiguration();
        private HardwareConfiguration hardConfiguration = new HardwareConfiguration();
        private int currentProtocolRunCount = 0;
        /// <summary>
        /// Stays true until a value has actually been read from the registry, so the getter keeps
        /// checking the registry on each call until then.
        /// </summary>
        private Boolean firstTimeGettingProtocolRunCount = true;
        private int currentTotalRunTime = 0;
        private Boolean firstTimeGettingTotalRunTime = true;

        public TCExecutor Executor { get => executor; set => executor = value; }
        public GUI GUI { get => gui; set => gui = value; }
        public TCBase QUAROTO { get => quaroto; set => quaroto = value; }
        public bool IsBusy { get => isBusy; set => isBusy = value; }
        public string BoardSerialNumber { get => boardSerialNumber; set => boardSerialNumber = value; }
        public string FirmwareVersion { get => firmwareVersion; set => firmwareVersion = value; }
        public string SoftwareVersion { get => softwareVersion; set => softwareVersion = value; }
        public bool IsPlateIn { get => isPlateIn; set => isPlateIn = value; }
        public decimal CurrentVacuum { get => currentVacuum; set => currentVacuum = value; }
        public double[] TTFTemps { get => ttfTemps; set => ttfTemps = value; }

        public string AutoCalStatus
        {
            get => autoCalStatus;
            set
            {
                autoCalStatus = value;
            }
        }

        public bool AutoCalibrationSelected
        {
            get => autoCalibrationSelected;
            set
            {
                autoCalibrationSelected = value;
            }
        }

        public decimal VacuumThreshold { get => vacuumThreshold; set => vacuumThreshold = value; }
        public int VacuumErrorCount { get => vacuumErrorCount; set => vacuumErrorCount = value; }

        public static decimal FormatTokPa(decimal psi)
        {
            // Gauge pressure relative to 14.7 psi, clamped to [-101.5, 0] and rounded to 0.1 with
            // banker's rounding. For example, 4.7 psi gives 6.8947572932 * -10 = -68.95, which
            // rounds to -68.9. Any reading at or above 14.7 psi gives 0, and 0 psi gives -101.4.
            decimal kpascals = Math.Max(-101.5m, Math.Min(0.0m, 6.8947572932m * (psi - 14.7m)));
            return Math.Round(kpascals, 1);
        }

        public bool SkipBarcodeScan { get => skipBarcodeScan; set => skipBarcodeScan = value; }
        public string ManualBarcode { get => manualBarcode; set => manualBarcode = value; }
        public string CurrentBarcode { get => currentBarcode; set => currentBarcode = value; }
        public Protocol CurrentProtocol { get => currentProtocol; set => currentProtocol = value; }
        public DateTime ProtocolStartTime { get => protocolStartTime; set => protocolStartTime = value; }
        public DateTime ProtocolEndTime { get => protocolEndTime; set => protocolEndTime = value; }
        public Exception LastException { get => lastException; set => lastException = value; }
        public string LastError { get => lastError; set => lastError = value; }
        public List<string> Errors { get => errors; set => errors = value; }
        public bool HasSelfTestErrors { get => hasSelfTestErrors; set => hasSelfTestErrors = value; }
        public string LastErrorTitle { get => lastErrorTitle; set => lastErrorTitle = value; }
        public bool IsPauseRequested { get => isPauseRequested; set => isPauseRequested = value; }
        public bool IsAbortRequested { get => isAbortRequested; set => isAbortRequested = value; }
        public DateTime LastSaveTcStateTime { get => lastSaveTcStateTime; set => lastSaveTcStateTime = value; }

        public TCState TcState { get => tcState; set => tcState = value; }

        public SoftwareConfiguration SoftwareConfiguration { get => softConfiguration; set => softConfiguration = value; }

        public RampRatesConfiguration RampRatesConfiguration { get => rampRatesConfiguration; set => rampRatesConfiguration = value; }
        /// <summary>
        /// Returns the configured rate whose StoredRampRate is closest to storedValue. For example,
        /// 14 gives differences 9, 4, 6 and 16 against 5, 10, 20 and 30, so the rate stored as 10
        /// is chosen.
        /// </summary>
        public ProtocolRampRate FindBestRampRate(int storedValue)
        {
            // A null configuration, a null list or an empty list all fall back to defaultRate, so
            // the result is never null on these paths.
            if (rampRatesConfiguration == null || rampRatesConfiguration.Rates == null || rampRatesConfiguration.Rates.Count == 0)
            {
                return defaultRate;
            }

            int minAbsDiff = int.MaxValue;
            ProtocolRampRate bestRate = null;
            foreach (var rate in rampRatesConfiguration.Rates)
            {
                // The comparison is strict, so on a tie the earlier rate in the list wins. For
                // example, 15 is 5 away from both 10 and 20, and the rate stored as 10 is
                // returned.
                if (Math.Abs(rate.StoredRampRate - storedValue) < minAbsDiff)
                {
                    bestRate = rate;
                    minAbsDiff = Math.Abs(rate.StoredRampRate - storedValue);
                }
            }

            return bestRate;
        }

        public NetworkConfiguration NetworkConfiguration { get => networkConfiguration; set => networkConfiguration = value; }

        public HardwareConfiguration HardwareConfiguration { get => hardConfiguration; set => hardConfiguration = value; }

        // read from registry
        public int CurrentProtocolRunCount
        {
            // On the first reads, a null from Registry.GetValue means the key is missing. The key
            // is then created with 0 and the cached 0 is returned, but the flag stays set so the
            // next read loads from the registry. Once a value is read, it is cached and the
            // registry is not consulted again.
            get
            {
                if (firstTimeGettingProtocolRunCount)
                {
                    if (Registry.GetValue(PathManager.RegistryRoot, "ProtocolRunCount", 0) == null)
                    {
                        Registry.SetValue(PathManager.RegistryRoot, "ProtocolRunCount", 0);
                    }
                    else
                    {
                        // The unboxing cast requires the stored value to be a 32-bit integer, as
                        // written by the DWord setter.
                        currentProtocolRunCount = (int)Registry.GetValue(PathManager.RegistryRoot, "ProtocolRunCount", 0);
                        firstTimeGettingProtocolRunCount = false;
                    }
                }

                return currentProtocolRunCount;
            }
            // Every assignment updates the cache and writes the value to the registry immediately
            // as a DWord.
            set
            {
                currentProtocolRunCount = value;
                Registry.SetValue(PathManager.RegistryRoot, "ProtocolRunCount", currentProtocolRunCount, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// The increment reads through the getter, which may load from the registry first, then
        /// writes through the setter before RootForm.SaveRegistry is called.
        /// </summary>
        public void IncrementProtocolRunCount()
        {
            this.CurrentProtocolRunCount++;        // also updates to registry
            RootForm.SaveRegistry();
        }

        // read from registry
        public int CurrentTotalRunTime
        {
            // Same lazy registry read as CurrentProtocolRunCount, using the "TotalRunTime" value:
            // a missing key is created with 0, and the cache is only trusted after a real read.
            get
            {
                if (firstTimeGettingTotalRunTime)
                {
                    if (Registry.GetValue(PathManager.RegistryRoot, "TotalRunTime", 0) == null)
                    {
                        Registry.SetValue(PathManager.RegistryRoot, "TotalRunTime", 0);
                    }
                    else
                    {
                        currentTotalRunTime = (int)Registry.GetValue(PathManager.RegistryRoot, "TotalRunTime", 0);
                        firstTimeGettingTotalRunTime = false;
                    }
                }

                return currentTotalRunTime;
            }
            set
            {
                currentTotalRunTime = value;
                Registry.SetValue(PathManager.RegistryRoot, "TotalRunTime", currentTotalRunTime, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Adds the given minutes to the running total. Zero or negative values are passed through
        /// unchanged, so a negative value lowers the stored total.
        /// </summary>
        public void IncrementTotalRunTime(int additionalMinutes)
        {
            this.CurrentTotalRunTime += additionalMinutes;       // also updates to registry
            RootForm.SaveRegistry();
        }
    }

    /// <summary>
    /// Carries the data for one protocol edit: the original and edited protocols, old and new
    /// names, the segment or slice being edited, and an Action that records which kind of edit is
    /// under way.
    /// </summary>
    public class EditProtocolContext
    {
        /// <summary>
        /// None is 0, so a new context starts with no edit action selected.
        /// </summary>
        public enum EditAction
        {
            None = 0,
            SegmentName,
            SliceName,
            ProtocolName,
            Protocol
        }

        private Protocol protocol;
        private Protocol editedProtocol;
        private string oldName;
        private string newName;
        private bool isProtocolModified;
        private ProtocolSegmentInfo editSegment;
        private ProtocolSliceInfo editSlice;
        private string editProtocolName;
        private EditAction action = EditAction.None;

        public Protocol Protocol { get => protocol; set => protocol = value; }
        public Protocol EditedProtocol { get => editedProtocol; set => editedProtocol = value; }
        public string OldName { get => oldName; set => oldName = value; }
        public string NewName { get => newName; set => newName = value; }
        public bool IsProtocolModified { get => isProtocolModified; set => isProtocolModified = value; }
        public ProtocolSegmentInfo EditSegment { get => editSegment; set => editSegment = value; }
        public ProtocolSliceInfo EditSlice { get => editSlice; set => editSlice = value; }
        public string EditProtocolName { get => editProtocolName; set => editProtocolName = value; }
        public EditAction Action { get => action; set => action = value; }
    }
}
