/*
 * Checks the temperature calibration path: the XML round trip of the hardware and calibration
 * configurations, the polynomial fit from chip to chuck temperatures, the sensor fits of the
 * temperature board, and the BACK handling of the manual calibration screens. The first three
 * tests work on plain configuration objects. The last builds an AppContext without running its
 * constructor and drives a TCExecutor's GUI machine with queued events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using FirmwareInterface;
using GardeMex;
using StateMachine;
using Xunit;
using ZaltaDex;

namespace Tests
{
    public class CalibrationTests
    {
        [Fact]
        public void ConfigurationsRoundTripThroughXml()
        {
            string file = Path.GetTempFileName();
            try
            {
                // Only a few fields and one heater entry are changed; the rest keep their
                // defaults, so the later assertions also show that defaults such as degree 2 and
                // ambient 25 survive the save and load.
                HardwareCalibrationConfiguration calibration = HardwareCalibrationConfiguration.CreateDefaultConfiguration();
                calibration.ChuckTemps = new decimal[] { 11, 36.5M, 61, 97 };
                calibration.HeatingAdjust = 0.05M;
                calibration.CoolingRampRateDelta = -0.15M;
                HeaterCalibration heater = new HeaterCalibration();
                heater.Index = 2;
                heater.B = 0.1M;
                heater.C = -0.5M;
                calibration.HeaterCalibrations.Add(heater);
                Storage.SaveXml(calibration, file);
                HardwareCalibrationConfiguration c = HardwareCalibrationConfiguration.Load(file);
                Assert.Equal(calibration.DefaultTemps, c.DefaultTemps);
                Assert.Equal(calibration.ChipTemps, c.ChipTemps);
                Assert.Equal(calibration.ChuckTemps, c.ChuckTemps);
                // The values are compared as one boxed array, so each keeps its type: 2 as an int,
                // the rest as decimals.
                Assert.Equal(new object[] { 2, 0.05M, 0M, 0M, -0.15M, 25M }, new object[] { c.PolynomialDegree, c.HeatingAdjust, c.CoolingAdjust, c.HeatingRampRateDelta, c.CoolingRampRateDelta, c.AmbientTemp });
                Assert.Equal(new object[] { 2, 0M, 0.1M, -0.5M }, new object[] { c.HeaterCalibrations[0].Index, c.HeaterCalibrations[0].A, c.HeaterCalibrations[0].B, c.HeaterCalibrations[0].C });

                HardwareConfiguration configuration = HardwareConfiguration.CreateDefaultConfiguration();
                configuration.BoardSerialPort = "COM7";
                // The same temporary file is overwritten with the hardware configuration, which
                // has its own Save and Load.
                configuration.Save(file);
                HardwareConfiguration h = HardwareConfiguration.Load(file);
                Assert.Equal("COM7", h.BoardSerialPort);
                Assert.Equal(4, h.HeaterInfos.Count);
                // Heater 3 of the default layout must come back with index 3 at X = -1, Y = 1.
                Assert.Equal(new[] { 3, -1, 1 }, new[] { h.HeaterInfos[3].Index, h.HeaterInfos[3].X, h.HeaterInfos[3].Y });
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CalibratedTemperatureFollowsTheFittedChipToChuckCurve()
        {
            HardwareConfiguration configuration = HardwareConfiguration.CreateDefaultConfiguration();
            HardwareCalibrationConfiguration calibration = HardwareCalibrationConfiguration.CreateDefaultConfiguration();
            // chuck = chip + 0.01 (chip - 35)^2
            calibration.ChuckTemps = new decimal[] { 16.25M, 35, 66.25M, 131 };
            configuration.ApplyCalibration(calibration);
            // The four points lie exactly on a quadratic, so the degree-2 fit reproduces it: chip
            // 50 gives 50 + 0.01 × 15² = 52.25, checked to six decimals.
            Assert.Equal(52.25, configuration.GetCalibratedTemperature(50), 6);

            // Four points cannot determine a degree-5 polynomial: the temperature is left as it is.
            calibration.PolynomialDegree = 5;
            configuration.ApplyCalibration(calibration);
            // LeastSquareSolver returns null when the point count is not above the degree, here 4
            // against 5, and the calibrated temperature then stays at the 50 given.
            Assert.Equal(50, configuration.GetCalibratedTemperature(50));
        }

        [Fact]
        public void FixtureFitsRecoverTheSensorCurves()
        {
            // RTD: a PT100 (Callendar-Van Dusen), sensor 1 reading 1 % high.
            Func<double, double> pt100 = t => 100 * (1 + 3.9083e-3 * t - 5.775e-7 * t * t);
            TemperatureBoardConfiguration rtd = new TemperatureBoardConfiguration();
            rtd.SensorCount = 2;
            rtd.SensorType = (int)TemperatureBoard.SensorType.RTD;
            for (int t = 0; t <= 100; t += 20)
                rtd.Calibrations.Add(new TemperatureBoardCalibrationPoint { Temperature = t, Values = new[] { pt100(t), pt100(t) * 1.01 } });
            TemperatureBoard board = new TemperatureBoard();
            board.UpdateConfiguration(rtd);
            Assert.Equal(50, board.GetRTDCalibratedValue(0, pt100(50)), 3);
            Assert.Equal(50, board.GetRTDCalibratedValue(1, pt100(50) * 1.01), 3);

            // Thermistor: a 10 kOhm NTC (Steinhart-Hart), raw = R * 2^28 / 48500.
            Func<double, double> kelvin = r => 1 / (1.009249522e-3 + 2.378405444e-4 * Math.Log(r) + 2.019202697e-7 * Math.Pow(Math.Log(r), 3));
            TemperatureBoardConfiguration ntc = new TemperatureBoardConfiguration();
            ntc.SensorCount = 1;
            ntc.SensorType = (int)TemperatureBoard.SensorType.Thermistor;
            // Resistances 1000, 2000 and so on up to 32000 give six points; 6000 ohms, checked
            // below, lies between two of them.
            for (double r = 1000; r <= 32000; r *= 2)
                ntc.Calibrations.Add(new TemperatureBoardCalibrationPoint { Temperature = kelvin(r) - 273.15, Values = new[] { r * 268435456 / 48500 } });
            // The same board takes the new configuration in place of the RTD one.
            board.UpdateConfiguration(ntc);
            Assert.Equal(kelvin(6000) - 273.15, board.GetThermistorCalibratedValue(0, 6000.0 * 268435456 / 48500), 3);
        }

        [Fact]
        public void ManualCalibrationBackGoesToThePointBeforeAndFromTheFirstToTheStart()
        {
            // The executor alone: the commands for the screens and the board wait in the environments, never started.
            GardeMex.AppContext context = (GardeMex.AppContext)FormatterServices.GetUninitializedObject(typeof(GardeMex.AppContext));
            // No constructor ran, so the private tempValues dictionary is supplied by reflection
            // before the context stores the calibration info.
            typeof(GardeMex.AppContext).GetField("tempValues", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(context, new Dictionary<string, object>());
            TCExecutor executor = new TCExecutor(context);
            // Reads a private executor field by name; the machine and states it returns are
            // compared by reference below.
            Func<string, object> field = name => typeof(TCExecutor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(executor);
            StateMachine.StateMachine gui = (StateMachine.StateMachine)field("gui");
            HardwareConfiguration hardware = HardwareConfiguration.CreateDefaultConfiguration();
            hardware.ApplyCalibration(HardwareCalibrationConfiguration.CreateDefaultConfiguration());
            ActiveHardwareCalibrationInfo info = new ActiveHardwareCalibrationInfo(hardware);
            context["ActiveCalibrationInfo"] = info;
            executor.Start("Executor");
            // Waits up to five seconds for the GUI machine to enter its first state before the
            // test overwrites it; SpinUntil returns false on timeout, failing the assertion.
            Assert.True(SpinWait.SpinUntil(() => executor.CurrentActiveStates[gui] != null, 5000));

            // At "set temperature to 35 C (2/4)": BACK, then CONTINUE sets 10 C (1/4).
            info.CurrentIndex = 1;
            executor.CurrentActiveStates[gui] = (State)field("calibrationSetTempScreenStart");
            // Both events are queued before any is handled, so they run in order: BACK to the
            // previous point, then CONTINUE.
            executor.QueueEvent(GUIEvents.Back);
            executor.QueueEvent(GUIEvents.Next);
            Assert.True(SpinWait.SpinUntil(() => executor.CurrentActiveStates[gui] == field("calibrationSetTempScreen"), 5000));
            // From index 1, one point back gives 0, the 10 C step.
            Assert.Equal(0, info.CurrentIndex);

            // BACK twice from there: to "(1/4)", then to the start screen.
            executor.QueueEvent(GUIEvents.Back);
            executor.QueueEvent(GUIEvents.Back);
            Assert.True(SpinWait.SpinUntil(() => executor.CurrentActiveStates[gui] == field("calibrationStartScreen"), 5000));
        }
    }
}
