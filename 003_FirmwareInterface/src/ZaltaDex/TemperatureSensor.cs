/*
 * Models hardware items on top of TCObject. CalibratedTCObject stores a linear voltage-temperature
 * calibration and voltage bounds. TemperatureSensor converts in both directions with clamping and
 * also keeps a channel and a non-serialized current temperature. Vacuum and PositionSensor each
 * carry a port and channel plus a boolean state, and PositionSensor adds an invert flag.
 */
using System;
namespace ZaltaDex
{
    [Serializable]
    public class CalibratedTCObject : TCObject
    {
        #region Calibration Data
        protected decimal minimumVoltage; //the minimum voltage output of this sensor
        protected decimal maximumVoltage;//the maximum voltage output of this sensor
        protected decimal slope;//the slope of the linear line V-Temp
        protected decimal offset;//the temperature at 0 volts
        #endregion


        public decimal MinimumVoltage
        {
            get { return minimumVoltage; }
            set { minimumVoltage = value; }
        }

        public decimal MaximumVoltage
        {
            get { return maximumVoltage; }
            set { maximumVoltage = value; }
        }

        public decimal Slope
        {
            get { return slope; }
            set { slope = value; }
        }

        public decimal Offset
        {
            get { return offset; }
            set { offset = value; }
        }
    }

    /// <summary>
    /// This class represents a temperature sensor.
    /// </summary>
    [Serializable]
    public class TemperatureSensor : CalibratedTCObject
    {
        /// <summary>
        /// The voltage bounds default to 0 and 5 and clamp TemperatureToVoltage; slope and offset
        /// start at 0 until set.
        /// </summary>
        public TemperatureSensor()
        {
            minimumVoltage = 0.0M;
            maximumVoltage = 5.0M;
        }
        private int channel;

        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        #region Convert temperature <--> voltage
        private decimal temperature;

        [System.Xml.Serialization.XmlIgnore]
        public decimal Temperature
        {
            get { return temperature; }
            set { temperature = value; }
        }

        /// <summary>
        /// Computes voltage × slope + offset and floors the result at 0. With slope 20 and offset
        /// -10, 2 V gives 30, and 0.2 V gives -6, which becomes 0.
        /// </summary>
        public decimal VoltageToTemperature(decimal voltage)
        {
            return Math.Max(0.0M, voltage*slope+offset);
        }

        /// <summary>
        /// Inverts the line as (p − offset) / slope and clamps it into the voltage bounds. With
        /// slope 20 and offset -10, 30 gives 2, while 200 gives 10.5, clamped to 5 by default. A
        /// slope of 0 makes the decimal division throw DivideByZeroException.
        /// </summary>
        public decimal TemperatureToVoltage(decimal p)
        {
            return Math.Max(minimumVoltage, Math.Min(maximumVoltage, (p-offset)/slope));
        }
        #endregion
    }

    [Serializable]
    public class Vacuum : TCObject
    {
        #region Firmware interface information
        private char port;
        private int channel;
        private bool state;//The last commanded position

        public char Port
        {
            get { return port; }
            set { port = value; }
        }

        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        /// <summary>
        /// XmlIgnore keeps the state out of the file, so a loaded instance starts false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool State
        {
            get { return state; }
            set { state = value; }
        }
        #endregion 
    }

    [Serializable]
    public class PositionSensor : TCObject
    {
        #region Firmware interface information
        private char port;
        private int channel;
        private bool state;//current filtered state
        private bool invert;//reading can be inverted in certain projects
        #endregion

        public char Port
        {
            get { return port; }
            set { port = value; }
        }

        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        /// <summary>
        /// Unlike Vacuum.State, this property has no XmlIgnore and is written to XML.
        /// </summary>
        public bool State
        {
            get { return state; }
            set { state = value; }
        }

        public bool Invert
        {
            get { return invert; }
            set { invert = value; }
        }
    }
}
