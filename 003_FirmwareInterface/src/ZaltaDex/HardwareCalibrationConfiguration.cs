using System;
using System.Collections.Generic;

namespace ZaltaDex
{
    /// <summary>
    /// The instrument's calibration file (XML): the chip to chuck temperature points and the degree
    /// of their fit, the calibration set points, the TEC current adjusts (fractions), the ramp-rate
    /// deltas, the ambient temperature at calibration and the heater corrections.
    /// </summary>
    public class HardwareCalibrationConfiguration
    {
        private decimal[] defaultTemps;
        public decimal[] DefaultTemps
        {
            get { return defaultTemps; }
            set { defaultTemps = value; }
        }

        private decimal[] chipTemps;
        public decimal[] ChipTemps
        {
            get { return chipTemps; }
            set { chipTemps = value; }
        }

        private decimal[] chuckTemps;
        public decimal[] ChuckTemps
        {
            get { return chuckTemps; }
            set { chuckTemps = value; }
        }

        private int polynomialDegree;
        public int PolynomialDegree
        {
            get { return polynomialDegree; }
            set { polynomialDegree = value; }
        }

        private decimal heatingAdjust;
        public decimal HeatingAdjust
        {
            get { return heatingAdjust; }
            set { heatingAdjust = value; }
        }

        private decimal coolingAdjust;
        public decimal CoolingAdjust
        {
            get { return coolingAdjust; }
            set { coolingAdjust = value; }
        }

        private decimal heatingRampRateDelta;
        public decimal HeatingRampRateDelta
        {
            get { return heatingRampRateDelta; }
            set { heatingRampRateDelta = value; }
        }

        private decimal coolingRampRateDelta;
        public decimal CoolingRampRateDelta
        {
            get { return coolingRampRateDelta; }
            set { coolingRampRateDelta = value; }
        }

        private decimal ambientTemp;
        public decimal AmbientTemp
        {
            get { return ambientTemp; }
            set { ambientTemp = value; }
        }

        private List<HeaterCalibration> heaterCalibrations = new List<HeaterCalibration>();
        public List<HeaterCalibration> HeaterCalibrations
        {
            get { return heaterCalibrations; }
            set { heaterCalibrations = value; }
        }

        public static HardwareCalibrationConfiguration Load(string path)
        {
            return (HardwareCalibrationConfiguration)Storage.LoadXml(typeof(HardwareCalibrationConfiguration), path);
        }

        /// <summary>
        /// An uncalibrated instrument: chip and chuck temperatures equal at the four set points
        /// 10, 35, 60 and 95, no adjusts, no heater corrections, ambient 25.
        /// </summary>
        public static HardwareCalibrationConfiguration CreateDefaultConfiguration()
        {
            HardwareCalibrationConfiguration result = new HardwareCalibrationConfiguration();
            result.DefaultTemps = new decimal[] { 10, 35, 60, 95 };
            result.ChipTemps = new decimal[] { 10, 35, 60, 95 };
            result.ChuckTemps = new decimal[] { 10, 35, 60, 95 };
            result.PolynomialDegree = 2;
            result.AmbientTemp = 25;
            return result;
        }
    }
}
