/*
 * Carries one timestamped reading of raw counts and temperatures as event data. It presents that
 * reading to generic consumers as labelled float values.
 */
using System;
using System.Collections.Generic;

namespace FirmwareInterface
{
	public class TemperaturePoint : EventArgs, IMultiFloatItemConverter
    {
        public TimeSpan Timestamp;
        public uint[] Raw;
        public Double[] Temperatures;

        #region IMultiFloatItemConverter Members

        public double this[int index]
        {
            get { return Temperatures[index]; }
        }

        public string Name
        {
            get { return "Temperature Array"; }
        }

        /// <summary>
        /// Always yields sixteen labels, Sensor 0 to Sensor 15, whatever the length of
        /// Temperatures.
        /// </summary>
        public List<string> GetNames()
        {
            List<String> names = new List<string>();
            
            for (int i = 0; i < 16; i++)
            {
                names.Add(String.Format("Sensor {0}",i));
            }
            return names;
        }

        /// <summary>
        /// Copies Temperatures into a new float array, narrowing each double.
        /// </summary>
        public float[] GetValues()
        {
            float[] temps = new float[Temperatures.Length];
            for (int i = 0; i < Temperatures.Length; i++)
            {
                temps[i] = (float)Temperatures[i];
            }
            return temps;
        }

        /// <summary>
        /// TimeSpan ticks, counted in 100-nanosecond units.
        /// </summary>
        public long Tick
        {
            get { return Timestamp.Ticks; }
        }

        #endregion
    }
}
