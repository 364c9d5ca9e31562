/*
 * A thermal-cycler controller that runs without hardware: it overrides the TCBase operations so
 * that each one finishes at once, updates shared fields on the AppContext and reports completion
 * by appending TCEvents. The temperature work goes through three virtual hooks
 * (SetTemperatureInternal, ReadTemperatureInternal, SetRampRateInternal). Here they do nothing or
 * return a fixed 20. The public wrappers catch any exception, store it in the context's
 * LastException, LastError and LastErrorTitle, log it and append MajorError. Boot loads
 * configuration and protocols between Busy and Free. ResumeTC reloads and reapplies the last
 * set-temperature instruction, and can wait until the reading is within tolerance.
 */
using System;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ZaltaDex;
using Microsoft.Win32;

namespace GardeMex
{
    public class TCSimulation : TCBase
    {
        public bool SimulatedIsPlateIn = false;
        /// <summary>
        /// Set by Load and cleared by Unload; Monitor reads it to decide whether to report a plate.
        /// </summary>
        private bool isInside = false;
        /// <summary>
        /// Filled only by CopyConfiguration with the result of Duplicate on the context's hardware
        /// configuration.
        /// </summary>
        protected HardwareConfiguration currentState = null;
        protected bool logEvents = true;
        int monitorCount = 0;

        public TCSimulation(AppContext context)
        : base(context)
        { }

        /// <summary>
        /// Points the inherited config at the context's hardware configuration, then keeps a
        /// duplicate of it in currentState.
        /// </summary>
        public void CopyConfiguration()
        {
            config = context.HardwareConfiguration;
            currentState = config.Duplicate();
        }

        public override void Boot()
        {
            // Free is reached only on success, because an exception returns early after
            // HandleException and skips the status loop, Free and BootDone.
            Busy();
            try
            {

                this.LoadSoftwareConfiguration();
                
                this.LoadRampRatesConfiguration();
                this.LoadNetworkConfiguration();
                context.SoftwareVersion = VersionParser.Parse(System.Reflection.Assembly.GetExecutingAssembly());
                // Registry.GetValue returns the default only when the key exists but the value
                // does not; it returns null when the key itself is missing, so the check below
                // covers that case.
                context.SoftwareConfiguration.SerialNumber = (string)(Microsoft.Win32.Registry.GetValue(PathManager.RegistryRoot, "InstrumentSerialNumber", "TC-0001"));
                if (context.SoftwareConfiguration.SerialNumber == null)
                {
                    context.SoftwareConfiguration.SerialNumber = "TC-0001";
                }
                this.LoadGroupMembershipConfiguration();

                // The run folder must exist before ProtocolManager.Load runs.
                if (!Directory.Exists(PathManager.ProtocolRunPath))
                {
                    Directory.CreateDirectory(PathManager.ProtocolRunPath);
                }
                context.ProtocolManager.Load();

            }
            catch (Exception ex)
            {
                HandleException("Unable to boot", ex);
                return;
            }
            // Three one-second pauses, each posting UpdateStatus, so a successful boot takes at
            // least about three seconds.
            for (int i = 0; i < 3; i++)
            {                
                Thread.Sleep(1000);
                AppendEvent(TCEvents.UpdateStatus);
            }
            Free();
            AppendEvent(TCEvents.BootDone);
            Logger.Log.Append("Boot done");
        }

        /// <summary>
        /// Clears the error and barcode state, including any manual barcode and skip-scan flag,
        /// before reporting UnloadDone.
        /// </summary>
        public override void Unload()
        {
            context.LastError = null;
            context.CurrentBarcode = null;
            context.ManualBarcode = null;
            context.SkipBarcodeScan = false;
            
            isInside = false;
            Logger.Log.Append("Unload done");
            AppendEvent(TCEvents.UnloadDone);
        }

        /// <summary>
        /// Posts UpdateStatus after Busy and again after Free so that listeners see both states
        /// before LoadDone.
        /// </summary>
        public override void Load()
        {
            context.LastError = null;
            context.CurrentBarcode = null;
            isInside = true;
            Busy();
            AppendEvent(TCEvents.UpdateStatus);
            Free();
            AppendEvent(TCEvents.UpdateStatus);
            AppendEvent(TCEvents.LoadDone);
            Logger.Log.Append("Load done");
        }

        public override void SwitchVacuum(bool on)
        {
        }

        public override void Monitor()
        {
            // The context's plate flag is raised only while nothing is loaded; MonitorReadDone is
            // posted in every case.
            if (!context.IsPlateIn && !isInside)
            {
                context.IsPlateIn = true;
            }
            AppendEvent(Events[TCEvents.MonitorReadDone]);
        }

        public void ForceShutdown()
        {
            AppendEvent(Events[TCEvents.ShutdownDone]);
            Logger.Log.Append("Forced shutdown done");
        }

        /// <summary>
        /// A failed Load posts LoadError but does not stop the temperature restore that follows.
        /// </summary>
        public override void ResumeTC()
        {
            try
            {
                Load();
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastError = ex.Message;
                context.LastErrorTitle = "Unable to load chip while resuming";
                Logger.Log.AppendError("Unable to load chip while resuming: " + ex.Message);
                AppendEvent(TCEvents.LoadError);
            }
            try
            {
                if (lastSetTemperatureInstruction != null)
                {
                    SetRampRate((decimal) lastSetTemperatureInstruction.RampRate);
                    SetTemperatureInternal((decimal)lastSetTemperatureInstruction.CalibratedTemperature);
                    // The code waits only when the current instruction is a WaitInstruction and
                    // the last set instruction asked to wait.
                    if (currentInstruction is WaitInstruction)
                    {
                        if (lastSetTemperatureInstruction.Wait == true)
                        {
                            DateTime now = DateTime.Now;
                            // With a target of 95 and a tolerance of 0.5, a reading of 94.6 ends
                            // the loop. With the fixed reading of 20, the loop runs until
                            // WaitTemperatureTimeOutMs elapses.
                            while (true)
                            {
                                ReadTemperature();
                                Thread.Sleep(200);
                                // ReadTemperature stores into currentTemperature, and
                                // CurrentTemperature.Value reads it from there.
                                if (Math.Abs((decimal)lastSetTemperatureInstruction.CalibratedTemperature - CurrentTemperature.Value) <= TemperatureTolerance) break;
                                TimeSpan elapsed = DateTime.Now - now;
                                if (elapsed.TotalMilliseconds >= WaitTemperatureTimeOutMs) break;
                            }
                            // The difference is checked again because the loop also exits on
                            // timeout without reaching the target.
                            if (Math.Abs((decimal)lastSetTemperatureInstruction.CalibratedTemperature - CurrentTemperature.Value) > TemperatureTolerance)
                            {
                                context.LastError = "Time out for setting temperature to " + lastSetTemperatureInstruction.Temperature.ToString();
                                context.LastErrorTitle = "Temperature setting time out";
                                Logger.Log.AppendError("Unable to resume: " + context.LastError);
                                AppendEvent(TCEvents.MajorError);
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastError = ex.Message;
                context.LastErrorTitle = "Unable to resume";
                Logger.Log.AppendError("Unable to resume: " + ex.Message);
                AppendEvent(TCEvents.MajorError);
                return;
            }
            AppendEvent(TCEvents.TCResumed);
        }

        public override void PauseTC()
        {
            try
            {
                // TCPaused is appended even when Unload throws and MajorError has already been
                // posted.
                Unload();
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastError = ex.Message;
                context.LastErrorTitle = "Unable to pause";
                Logger.Log.AppendError("Unable to pause");
                AppendEvent(TCEvents.MajorError);
            }
            AppendEvent(TCEvents.TCPaused);
        }
        /// <summary>
        /// Virtual hooks that a hardware subclass can override; the public wrappers add the error
        /// reporting.
        /// </summary>
        protected virtual void SetTemperatureInternal(decimal temperature)
        {
        }

        protected virtual decimal ReadTemperatureInternal()
        {
            return 20.0M;
        }

        protected virtual void SetRampRateInternal(decimal rate)
        {
        }

        /// <summary>
        /// Errors are reported and swallowed here, so SetTemperature goes on to set the temperature
        /// even if the ramp rate failed.
        /// </summary>
        public override void SetRampRate(decimal rate)
        {
            try
            {
                SetRampRateInternal(rate);
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastError = ex.Message;
                context.LastErrorTitle = "Unable to set ramp rate";
                Logger.Log.AppendError("Unable to set ramp rate");
                AppendEvent(TCEvents.MajorError);
            }
        }

        public override void SetTemperature(decimal temperature, decimal ramp)
        {
            try
            {
                SetRampRate(ramp);
                Logger.Log.Append("Set ramp rate done");
                SetTemperatureInternal(temperature);
                
                Logger.Log.Append("Set Temperature Done");
                AppendEvent(TCEvents.SetTemperatureDone);
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastError = ex.Message;
                context.LastErrorTitle = "Unable to set temperature";
                Logger.Log.AppendError("Unable to set temperature to" + temperature.ToString());
                AppendEvent(TCEvents.MajorError);
            }
        }

        /// <summary>
        /// Caches the reading for later use through CurrentTemperature. On failure it returns 0
        /// after posting MajorError.
        /// </summary>
        public override decimal ReadTemperature()
        {
            try
            {
                currentTemperature = ReadTemperatureInternal();
                AppendEvent(TCEvents.ReadTemperatureDone);
                return (decimal)currentTemperature;
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastError = ex.Message;
                context.LastErrorTitle = "Unable to read temperature";
                Logger.Log.AppendError("Unable to read temperature to");
                AppendEvent(TCEvents.MajorError);
                return 0M;
            }
        }

        /// <summary>
        /// Returns a fixed 25, with no hardware read.
        /// </summary>
        public override decimal ReadAmbientTemp()
        {
            try
            {
                return 25M;
            }
            catch (Exception ex)
            {
                context.LastException = ex;
                context.LastError = ex.Message;
                context.LastErrorTitle = "Unable to read ambient temperature";
                Logger.Log.AppendError("Unable to read ambient temperature");
                AppendEvent(TCEvents.MajorError);
                return 0M;
            }
        }

        /// <summary>
        /// Has no effect in simulation.
        /// </summary>
        public override void UpdateTemperatureSensorCalibration(int commandID, StateMachine.TriggerEvent sourceEvent)
        {
        } 
    }
}
