/*
 * Holds the hardware settings that are persisted as XML: command timeouts, serial ports and
 * speeds, line numbers, delays, vacuum and fan thresholds, supported chip prefixes and heater
 * layout. Load reads a file through Storage and passes the object through AfterLoad, and Duplicate
 * copies by an in-memory XML round trip. Calibration is kept outside the XML: ApplyCalibration
 * attaches it and clears a cached fit, and GetCalibratedTemperature fits the factors on first use
 * and then reuses them to map temperatures.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using DotNetMatrix;

namespace ZaltaDex
{
    public class HardwareConfiguration
    {
        private int ackTimeout = 5000;
        public int AckTimeout
        {
            get { return ackTimeout; }
            set { ackTimeout = value; }
        }

        private int commandTimeout = 5000;
        public int CommandTimeout
        {
            get { return commandTimeout; }
            set { commandTimeout = value; }
        }

        private string boardSerialPort = "COM2";
        public string BoardSerialPort
        {
            get { return boardSerialPort; }
            set { boardSerialPort = value; }
        }

        private int boardSerialPortSpeed = 57600;
        public int BoardSerialPortSpeed
        {
            get { return boardSerialPortSpeed; }
            set { boardSerialPortSpeed = value; }
        }

        private string barcodeReaderSerialPort = "COM3";
        public string BarcodeReaderSerialPort
        {
            get { return barcodeReaderSerialPort; }
            set { barcodeReaderSerialPort = value; }
        }

        private int barcodeReaderSerialPortSpeed = 19200;
        public int BarcodeReaderSerialPortSpeed
        {
            get { return barcodeReaderSerialPortSpeed; }
            set { barcodeReaderSerialPortSpeed = value; }
        }

        private int boardResetLine = 0;
        public int BoardResetLine
        {
            get { return boardResetLine; }
            set { boardResetLine = value; }
        }

        private int barcodeReaderPowerLine = 2;

        public int BarcodeReaderPowerLine
        {
            get { return barcodeReaderPowerLine; }
            set { barcodeReaderPowerLine = value; }
        }

        private int barcodeReaderLightLine = 1;

        public int BarcodeReaderLightLine
        {
            get { return barcodeReaderLightLine; }
            set { barcodeReaderLightLine = value; }
        }

        private int bootDelay = 6;
        public int BootDelay
        {
            get { return bootDelay; }
            set { bootDelay = value; }
        }


        private int vacuumReleaseDelay = 3;
        public int VacuumReleaseDelay
        {
            get { return vacuumReleaseDelay; }
            set { vacuumReleaseDelay = value; }
        }

        private int vacuumEngageDelay = 3;
        public int VacuumEngageDelay
        {
            get { return vacuumEngageDelay; }
            set { vacuumEngageDelay = value; }
        }

        private decimal vacuumThreshold = 7.0M;
        public decimal VacuumThreshold
        {
            get { return vacuumThreshold; }
            set { vacuumThreshold = value; }
        }


        /// <summary>
        /// When false, SupportsChip accepts every barcode whatever SupportedChips holds.
        /// </summary>
        private bool hasBarcode = false;

        public bool HasBarcode
        {
            get { return hasBarcode; }
            set { hasBarcode = value; }
        }

        /// <summary>
        /// Prefixes matched by SupportsChip; an empty list accepts every barcode.
        /// </summary>
        private List<string> supportedChips = new List<string>();

        public List<string> SupportedChips
        {
            get { return supportedChips; }
            set { supportedChips = value; }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// A new instance starts with no heaters; CreateDefaultConfiguration adds four.
        /// </summary>
        private List<HeaterInfo> heaterInfos = new List<HeaterInfo>();

        public List<HeaterInfo> HeaterInfos
        {
            get { return heaterInfos; }
            set { heaterInfos = value; }
        }

        private int lidFanFrequency = 320;

        public int LidFanFrequency
        {
            get { return lidFanFrequency; }
            set { lidFanFrequency = value; }
        }

        private int lidFanThreshold = 100;

        public int LidFanThreshold
        {
            get { return lidFanThreshold; }
            set { lidFanThreshold = value; }
        }

        private int heakSinkFanThreshold = 10;

        public int HeakSinkFanThreshold
        {
            get { return heakSinkFanThreshold; }
            set { heakSinkFanThreshold = value; }
        }

        private int chassisFanThreshold = 10;

        public int ChassisFanThreshold
        {
            get { return chassisFanThreshold; }
            set { chassisFanThreshold = value; }
        }

        /// <summary>
        /// XmlIgnore keeps this out of the file, and only ApplyCalibration sets it, so a loaded or
        /// duplicated configuration starts without calibration.
        /// </summary>
        private HardwareCalibrationConfiguration calibration = null;

        [XmlIgnore]
        public HardwareCalibrationConfiguration Calibration
        {
            get { return calibration; }
        }

        /// <summary>
        /// Returns the same instance unchanged; Load and Duplicate call it on each newly
        /// deserialized object.
        /// </summary>
        public HardwareConfiguration AfterLoad()
        {
            return this;
        }

        /// <summary>
        /// Exceptions from opening or parsing the file propagate to the caller.
        /// </summary>
        public static HardwareConfiguration Load(string path)
        {
            return ((HardwareConfiguration)Storage.LoadXml(typeof(HardwareConfiguration), path)).AfterLoad();
        }

        public void Save(string path)
        {
            Storage.SaveXml(this, path);
        }

        /// <summary>
        /// Checks run in order: no barcode reader, an empty prefix list or an empty barcode each
        /// accept. Otherwise the barcode must start with one listed prefix, so with the list {"A1"}
        /// the barcode "A1-07" is accepted and "B2-07" is rejected.
        /// </summary>
        public bool SupportsChip(string barcode)
        {
            if (!hasBarcode)
            {
                return true;
            }

            if (supportedChips.Count == 0 || String.IsNullOrEmpty(barcode))
            {
                return true;
            }

            foreach (string barcodeType in supportedChips)
            {
                if (barcode.StartsWith(barcodeType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes a deep copy through XML in a MemoryStream, so the lists are new instances. State
        /// that is not serialized, such as Calibration and the cached factors, is not carried over.
        /// </summary>
        public HardwareConfiguration Duplicate()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(HardwareConfiguration));
            MemoryStream memoryStream = new MemoryStream();
            serializer.Serialize(memoryStream, this);
            memoryStream.Position = 0;
            HardwareConfiguration newConfiguration = (HardwareConfiguration)serializer.Deserialize(memoryStream);
            return newConfiguration.AfterLoad();
        }

        /// <summary>
        /// Re-sets the fan values to their field defaults and adds heaters 0 to 3 at (-1,-1),
        /// (1,-1), (1,1) and (-1,1), the corners of a square taken in order around it.
        /// </summary>
        public static HardwareConfiguration CreateDefaultConfiguration()
        {
            HardwareConfiguration result = new HardwareConfiguration();
            result.LidFanFrequency = 320;
            result.LidFanThreshold = 100;
            result.HeakSinkFanThreshold = 10;
            result.ChassisFanThreshold = 10;

            HeaterInfo heaterInfo = new HeaterInfo();
            heaterInfo.Index = 0;
            heaterInfo.X = -1;
            heaterInfo.Y = -1;
            result.HeaterInfos.Add(heaterInfo);

            heaterInfo = new HeaterInfo();
            heaterInfo.Index = 1;
            heaterInfo.X = 1;
            heaterInfo.Y = -1;
            result.HeaterInfos.Add(heaterInfo);

            heaterInfo = new HeaterInfo();
            heaterInfo.Index = 2;
            heaterInfo.X = 1;
            heaterInfo.Y = 1;
            result.HeaterInfos.Add(heaterInfo);

            heaterInfo = new HeaterInfo();
            heaterInfo.Index = 3;
            heaterInfo.X = -1;
            heaterInfo.Y = 1;
            result.HeaterInfos.Add(heaterInfo);

            return result;
        }

        /// <summary>
        /// Cached fit for GetCalibratedTemperature; null means it has not been computed yet.
        /// </summary>
        [XmlIgnore]
        private double[] calibrationFactors = null;

        /// <summary>
        /// Clearing the cache makes the next GetCalibratedTemperature refit from the new data;
        /// passing null makes that method return its input unchanged.
        /// </summary>
        public void ApplyCalibration(HardwareCalibrationConfiguration cal)
        {
            calibration = cal;
            calibrationFactors = null;

        }

        /// <summary>
        /// Fits with ChipTemps as x and ChuckTemps as y, so a chip temperature maps to a chuck
        /// temperature. A missing, empty or unequal-length array returns the input as is.
        /// </summary>
        public double GetCalibratedTemperature(double temperature)
        {
            if (calibration == null || calibration.ChipTemps == null || calibration.ChuckTemps == null ||
                calibration.ChipTemps.Length == 0 || calibration.ChuckTemps.Length == 0 ||
                calibration.ChipTemps.Length != calibration.ChuckTemps.Length)
            {
                return temperature;
            }

            if (calibrationFactors == null)
            {
                double[] x = new double[calibration.ChipTemps.Length];
                double[] y = new double[calibration.ChuckTemps.Length];
                for (int i = 0; i < x.Length; i++)
                {
                    x[i] = (double)calibration.ChipTemps[i];
                    y[i] = (double)calibration.ChuckTemps[i];
                }
                // Computed once and reused until ApplyCalibration clears it. If Solve yields null,
                // the input is returned and the fit is attempted again on the next call.
                calibrationFactors = LeastSquareSolver.Solve(x, y, calibration.PolynomialDegree);
            }

            if (calibrationFactors != null)
            {
                return LeastSquareSolver.Evaluate(calibrationFactors, temperature);
            }
            else
            {
                return temperature;
            }

        }

    }

}
