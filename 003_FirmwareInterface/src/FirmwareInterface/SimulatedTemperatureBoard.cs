/*
 * Holds the serializable data for a temperature board: calibration points, coefficient tables and
 * a configuration that also turns raw readings and reference values into resistance or its natural
 * log. The simulated board implements ITemperatureBoard with no hardware behind it. Its readings
 * carry zero-filled arrays. Their timestamps follow the wall clock and are shifted by whatever
 * offset ResetTimeReference last stored, so the timing of a caller works the same way it would
 * against a real board.
 */
using System;
using System.Collections.Generic;

namespace FirmwareInterface
{
    /// <summary>
    /// Pairs one temperature with the values recorded at it; Values is whatever array the caller
    /// assigns, with no length check.
    /// </summary>
    [Serializable]
    public class TemperatureBoardCalibrationPoint
    {
        double temperature;
        double[] values;

        public double Temperature
        {
            get { return temperature; }
            set { temperature = value; }
        }

        public double[] Values
        {
            get { return values; }
            set { values = value; }
        }
    }

    /// <summary>
    /// One coefficient array, tagged with a table number and an Sns value.
    /// </summary>
    [Serializable]
    public class TemperatureBoardCalCoefficientsRecord
    {
        double[] coefficients;
        int table;
        int sns;

        public double[] Coefficients
        {
            get { return coefficients; }
            set { coefficients = value; }
        }

        public int Table
        {
            get { return table; }
            set { table = value; }
        }

        public int Sns
        {
            get { return sns; }
            set { sns = value; }
        }

        public string AllCoefficients
        {
            get
            {
            	return "";
            }
        }
    }

    /// <summary>
    /// One coefficient array tagged with an Sns value, with no table number.
    /// </summary>
    [Serializable]
    public class TemperatureBoardSACompensationCoefficientsRecord
    {
        double[] coefficients;
        int sns;

        public double[] Coefficients
        {
            get { return coefficients; }
            set { coefficients = value; }
        }

        public int Sns
        {
            get { return sns; }
            set { sns = value; }
        }

        public string AllCoefficients
        {
            get
            {
                return "";
            }
        }
    }

    [Serializable]
    public class TemperatureBoardUniCoefficientsRecord
    {
        double[] coefficients;
        int sns;

        public double[] Coefficients
        {
            get { return coefficients; }
            set { coefficients = value; }
        }

        public int Sns
        {
            get { return sns; }
            set { sns = value; }
        }

        public string AllCoefficients
        {
            get
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Scalar board settings plus six lists, each created empty with the instance, so a fresh
    /// configuration holds no null list.
    /// </summary>
    [Serializable]
    public class TemperatureBoardConfiguration
    {
        int serialNumber;
        DateTime calibrationDate;
        int sensorCount;
        int sensorType;
        int savedDataType;
        string ihsType;
        int uniformityCompensationType;
        int saCompensationType;

        /// <summary>
        /// Calibrations and both CalibCoffTable lists have getters only, so callers fill them in
        /// place; the uni and both SA tables can also be replaced whole through their setters.
        /// </summary>
        List<TemperatureBoardCalibrationPoint> calibrations = new List<TemperatureBoardCalibrationPoint>();
        List<TemperatureBoardUniCoefficientsRecord> uniCoffTable = new List<TemperatureBoardUniCoefficientsRecord>();
        List<TemperatureBoardCalCoefficientsRecord> calibCoffTable1 = new List<TemperatureBoardCalCoefficientsRecord>();
        List<TemperatureBoardCalCoefficientsRecord> calibCoffTable2 = new List<TemperatureBoardCalCoefficientsRecord>();
        List<TemperatureBoardSACompensationCoefficientsRecord> saCompCoffTable1 = new List<TemperatureBoardSACompensationCoefficientsRecord>();
        List<TemperatureBoardSACompensationCoefficientsRecord> saCompCoffTable2 = new List<TemperatureBoardSACompensationCoefficientsRecord>();

        public int SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public DateTime CalibrationDate
        {
            get { return calibrationDate; }
            set { calibrationDate = value; }
        }

        public int SensorCount
        {
            get { return sensorCount; }
            set { sensorCount = value; }
        }

        public int SensorType
        {
            get { return sensorType; }
            set { sensorType = value; }
        }

        public int SavedDataType
        {
            get { return savedDataType; }
            set { savedDataType = value; }
        }

        public string IHSType
        {
            get { return ihsType; }
            set { ihsType = value; }
        }

        public int UniformityCompensationType
        {
            get { return uniformityCompensationType; }
            set { uniformityCompensationType = value; }
        }

        public int SACompensationType
        {
            get { return saCompensationType; }
            set { saCompensationType = value; }
        }

        public List<TemperatureBoardCalibrationPoint> Calibrations
        {
            get { return calibrations; }
        }

        public List<TemperatureBoardUniCoefficientsRecord> UniCoffTable
        {
            get { return uniCoffTable; }
            set { uniCoffTable = value; }
        }

        public List<TemperatureBoardCalCoefficientsRecord> CalibCoffTable1
        {
            get { return calibCoffTable1; }
        }

        public List<TemperatureBoardCalCoefficientsRecord> CalibCoffTable2
        {
            get { return calibCoffTable2; }
        }

        public List<TemperatureBoardSACompensationCoefficientsRecord> SACompCoffTable1
        {
            get { return saCompCoffTable1; }
            set { saCompCoffTable1 = value; }
        }

        public List<TemperatureBoardSACompensationCoefficientsRecord> SACompCoffTable2
        {
            get { return saCompCoffTable2; }
            set { saCompCoffTable2 = value; }
        }

        /// <param name="rawValue">value from the board</param>
        /// <param name="reference">reference value from the board</param>
        public double GetRTDValue(double rawValue, double reference)
        {
            // temp = (reference * raw) / (2^28) = resistance
            return reference * rawValue / 268435456;
        }
        /// <summary>
        /// Uses the same scaling as GetRTDValue and then takes the natural log: reference 1000 and
        /// raw 134217728 give resistance 500 and a result of about 6.21. A raw value of zero gives
        /// negative infinity.
        /// </summary>
        public double GetLogThermistorValue(double rawValue, double reference)
        {
            double resistance = reference * rawValue / 268435456;
            return Math.Log(resistance);
        }
        /// <param name="rawValue">value from the board</param>
        /// <param name="parallelResistor">resistor in parallel with the thermistor</param>
        /// <param name="reference">reference value from the board</param>
        public double GetLogThermistorValue(double rawValue, double parallelResistor, double reference)
        {
            // Uses a different divisor from the two-argument overloads; per the algebra below, the
            // result is the combined resistance of the thermistor and the parallel resistor
            // together.
            double value = (reference) * rawValue / 7864320;
            // Clamping stops value from exceeding the parallel resistor; beyond it the denominator
            // below would turn negative and Math.Log would return NaN.
            if (value > parallelResistor)
            { value = parallelResistor; }

            // Inverts the parallel formula Rm = R*Rp/(R+Rp) to recover the thermistor alone as R =
            // Rm*Rp/(Rp-Rm): Rp 10000 and Rm 5000 give R 10000. At the clamp, Rm equals Rp and R
            // becomes positive infinity.
            double resistance = value * parallelResistor / (parallelResistor - value);
            return Math.Log(resistance);
        }
    }

    /// <summary>
    /// Implements the board interface with no hardware: Open, Close, LoadConfiguration and
    /// SetDataStreamOff do nothing, and readings come only from ReadTemperatures.
    /// </summary>
    public class SimulatedTemperatureBoard : ITemperatureBoard
    {
        /// <summary>
        /// timeReference is the board time at the instant captured in timeReferenceDateTime; until
        /// the first reset, time counts from zero starting at construction.
        /// </summary>
        TimeSpan timeReference = new TimeSpan(0);
        DateTime timeReferenceDateTime = DateTime.Now;

        public event EventHandler<TemperaturePoint> TemperaturePointReceived;

        TemperatureBoardConfiguration configuration;

        public TemperatureBoardConfiguration Configuration
        {
            get { return configuration; }
        }

        public bool IsOpen
        {
            // Always reports open, even though Open does nothing.
            get { return true; }
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public bool IsBoardConnected()
        {
            // Reports that no board is attached, while IsOpen still reports true.
            return false;
        }

        public TemperaturePoint ReadTemperatures()
        {
            // The timestamp is the wall-clock time since the last reset plus that reset's offset:
            // reset to 10 s and read 2.5 s later gives 12.5 s. Raw and Temperatures are sixteen
            // zeros each.
            return new TemperaturePoint() { Timestamp = DateTime.Now - timeReferenceDateTime + timeReference, Raw = new uint[16], Temperatures = new double[16] };
        }

        public void ResetTimeReference(TimeSpan timeReference)
        {
            // The offset and the wall-clock origin change together, so a read made right after the
            // reset starts at timeReference.
            this.timeReference = timeReference;
            timeReferenceDateTime = DateTime.Now;
        }

        public void LoadConfiguration()
        {
        }

        public void SetDataStreamOff(bool state)
        {
        }
    }
}
