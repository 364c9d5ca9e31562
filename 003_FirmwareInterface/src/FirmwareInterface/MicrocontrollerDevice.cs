/*
 * Wraps a firmware command protocol. Each public operation builds a CommandMessage with a name and
 * typed parameters, addresses it to the primary message interface, and runs it synchronously
 * through a SyncCommandMessageHandler; any reply is read from the result's parameter list by
 * position. Either constructor builds the handler over the device's interface list, and the
 * handler's communication-error and message-received events are re-raised from this device. Many
 * commands share a few names such as "temp", "cal", "vac", "ee" and "getraw", and a leading
 * character parameter picks the sub-function. Some setters cache the last value sent, and the
 * stored ramp-rate deltas change what SetRampRate transmits.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace FirmwareInterface
{
    #region Candidate for Refactoring
    public class MicrocontrollerDevice : HardwareDevice
    {
        //Containes the MessageInterfaces used by this device.
        private List<MessageInterface> messageInterfaces = new List<MessageInterface>();

        //Handles the communication between SW and DMF-FW.  It knows about the messageInterface.
        private SyncCommandMessageHandler messageHandler;

        //maybe there is a second microcontroller (Controller-CPLD), which can be accessed via a different message interface...
        private MessageInterface messageInterface;

        //Number of chips designed for this:
        private int setupCount = 1;

        public event EventHandler CommunicationError;
        public event MessageReceivedEventHandler MessageReceived;

        /// <summary>
        /// In this class only the LastChuckTemp setter writes it; it starts at 25.0 and
        /// ReadTemperatures does not update it.
        /// </summary>
        private double lastChuckTemp = 25.0;

        public int SetupCount
        {
            get
            {
                return setupCount;
            }
        }

        /// <summary>
        /// Null until QueryConfiguration completes, then the firmware's integer version as decimal
        /// text.
        /// </summary>
        private string firmwareVersion;

        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
        }

        public double LastChuckTemp
        {
            get
            {
                return lastChuckTemp;
            }
            set
            {
                lastChuckTemp = value;
            }
        }

        /// <summary>
        /// Holds the rate as passed to SetRampRate, before the delta correction. It starts at 2 and
        /// changes only after the command returns without throwing.
        /// </summary>
        private decimal lastRampRate = 2;

        public decimal LastRampRate
        {
            get
            {
                return lastRampRate;
            }
        }

        /// <summary>
        /// Set by SetOverdriveFactor after its command returns; starts at 0.
        /// </summary>
        private decimal lastOverdriveFactor = 0;

        public decimal LastOverdriveFactor
        {
            get
            {
                return lastOverdriveFactor;
            } 
        }

        /// <summary>
        /// Per-direction corrections stored by SetRampRateDelta. While they are 0, SetRampRate
        /// sends the requested rate unchanged in both directions.
        /// </summary>
        private decimal heat_ramprate_delta = 0;
        private decimal cool_ramprate_delta = 0;
        /// <summary>
        /// Set by SetHeatingCoolingCurrentAdjust after its command returns; both start at 1.
        /// </summary>
        private decimal lastHeatingAdjust = 1;
        private decimal lastCoolingAdjust = 1;

        /// <summary>
        /// The handler gets the interface list while it is still empty; AddMessageInterface fills
        /// that same object later.
        /// </summary>
        public MicrocontrollerDevice()
        {
            messageHandler = new SyncCommandMessageHandler(this.messageInterfaces);
            messageHandler.CommunicationError += new EventHandler(messageHandler_CommunicationError);
            messageHandler.MessageReceived += new MessageReceivedEventHandler(messageHandler_MessageReceived);

        }


        /// <summary>
        /// The first interface added becomes the command target, and later ones are only appended
        /// to the list. Adding the same interface twice puts it in the list twice.
        /// </summary>
        public void AddMessageInterface(MessageInterface messageInterface)
        {
            if (this.messageInterface == null)
            {
                this.messageInterface = messageInterface;
            }

            messageInterfaces.Add(messageInterface);
        }

        /// <summary>
        /// Same setup as the parameterless constructor, except that the given interface is the
        /// command target and the list's first entry from the start.
        /// </summary>
        public MicrocontrollerDevice(MessageInterface messageInterface)
        {
            this.messageInterface = messageInterface;
            this.messageInterfaces.Add(messageInterface);

            messageHandler = new SyncCommandMessageHandler(this.messageInterfaces);
            messageHandler.CommunicationError += new EventHandler(messageHandler_CommunicationError);
            messageHandler.MessageReceived += new MessageReceivedEventHandler(messageHandler_MessageReceived);


        }

        /// <summary>
        /// Lets a device apply its configured timeouts (AckTimeout, CommandTimeout).
        /// </summary>
        protected SyncCommandMessageHandler MessageHandler
        {
            get { return messageHandler; }
        }

        /// <summary>
        /// Passes the handler's sender through unchanged; with no subscribers nothing happens.
        /// </summary>
        private void messageHandler_MessageReceived(object sender, MessageEventArgs e)
        {
            if (MessageReceived != null)
            {
                MessageReceived(sender, e);
            }
        }

        protected override void Cleanup()
        {
            // Removing a newly created delegate works because delegates to the same method on the
            // same instance compare equal.
            messageHandler.CommunicationError -= new EventHandler(messageHandler_CommunicationError);
            messageHandler.Dispose();
        }

        #region Communication
        /// <summary>
        /// Keeps the handler's sender, so subscribers see the handler, not this device, as the
        /// source.
        /// </summary>
        private void messageHandler_CommunicationError(object sender, EventArgs e)
        {
            if (CommunicationError != null)
            {
                CommunicationError(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Sends 34, 0.45 and 'Y' and requires exactly three reply parameters that match in
        /// position, type and value. The first mismatch throws MicrocontrollerDeviceException,
        /// while exceptions from Execute pass through. The decimal check compares by value, so a
        /// reply of 0.450 also passes.
        /// </summary>
        public void VerifyEcho()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            
            cm.Parameters.Add(new IntParameter(34));
            cm.Parameters.Add(new DecimalParameter(0.45M));
            cm.Parameters.Add(new CharParameter('Y'));
            cm.Name = "echo";

            CommandMessageResult result = messageHandler.Execute(cm);

            if (result.Parameters.Count != 3)
            {
                throw new MicrocontrollerDeviceException("Invalid parameter count in echo answer");
            }

            if (result.Parameters[0] is IntParameter)//echo succeeded
            {
                if ((result.Parameters[0] as IntParameter).Value != 34)
                {
                    throw new MicrocontrollerDeviceException("Invalid parameter value in echo answer");
                }
            }
            else
            {
                throw new MicrocontrollerDeviceException("Invalid parameter type in echo answer");
            }

            if (result.Parameters[1] is DecimalParameter)//echo succeeded
            {
                if ((result.Parameters[1] as DecimalParameter).Value != 0.45M)
                {
                    throw new MicrocontrollerDeviceException("Invalid parameter value in echo answer");
                }
            }
            else
            {
                throw new MicrocontrollerDeviceException("Invalid parameter type in echo answer");
            }

            if (result.Parameters[2] is CharParameter)//echo succeeded
            {
                if ((result.Parameters[2] as CharParameter).Character != 'Y')
                {
                    throw new MicrocontrollerDeviceException("Invalid parameter value in echo answer");
                }
            }
            else
            {
                throw new MicrocontrollerDeviceException("Invalid parameter type in echo answer");
            }
        }

        /// <summary>
        /// Reads two int reply parameters by position. The first replaces SetupCount and the second
        /// becomes FirmwareVersion as text, so 12 gives "12". If Execute throws, both fields keep
        /// their old values.
        /// </summary>
        public void QueryConfiguration()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "getconf";

            CommandMessageResult result = messageHandler.Execute(cm);

            setupCount = (result.Parameters[0] as IntParameter).Value;

            int ver = (result.Parameters[1] as IntParameter).Value;
            firmwareVersion = ver.ToString();

        }

        /// <summary>
        /// The index precedes the duty cycle in the message; this method checks neither value.
        /// </summary>
        public void SetFanDutyCycle(int fanIndex, decimal dutyCycle)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new IntParameter(fanIndex));
            cm.Parameters.Add(new DecimalParameter(dutyCycle));
            cm.Name = "fan";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Goes out as "cal" with sub-code 'F', unlike SetLidFanControl, which uses "temp" with
        /// 'B'.
        /// </summary>
        public void SetLidFanSpeed(int targetFrequency)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('F'));
            cm.Parameters.Add(new IntParameter(targetFrequency));
            cm.Name = "cal";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// The boolean travels as int 1 or 0, as in the other on/off setters.
        /// </summary>
        public void SetLidFanControl(bool on)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('B'));
            cm.Parameters.Add(new IntParameter(on ? 1 : 0));
            cm.Name = "temp";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// The duty cycle is the only parameter; unlike the "temp" commands there is no sub-code.
        /// </summary>
        public void SetHeaterRingDutyCycle(decimal dutyCycle)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new DecimalParameter(dutyCycle));
            cm.Name = "ring";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// The sign of the duty cycle carries the direction. Heating sends it as given and cooling
        /// negates it, so 0.3 with heat false goes out as -0.3, and a negative input flips the
        /// other way.
        /// </summary>
        public void SetTECDutyCycle(decimal dutyCycle, bool heat, int pulseDuration)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new DecimalParameter(heat ? dutyCycle : -dutyCycle));
            cm.Parameters.Add(new IntParameter(pulseDuration));
            cm.Name = "tec";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// The enum travels as its underlying int value.
        /// </summary>
        public void SetTempControllerMode(TempControllerMode mode)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('M'));
            cm.Parameters.Add(new IntParameter((int)mode));
            cm.Name = "temp";

            messageHandler.Execute(cm);
        }

        public void SetTempControllerDisplayMode(int mode)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('D'));
            cm.Parameters.Add(new IntParameter(mode));
            cm.Name = "temp";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Same 'D' sub-command, with the decimation appended after the mode.
        /// </summary>
        public void SetTempControllerDisplayMode(int mode, int decimation)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('D'));
            cm.Parameters.Add(new IntParameter(mode));
            cm.Parameters.Add(new IntParameter(decimation));
            cm.Name = "temp";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Sub-code 'T' under "temp"; ReadTemperatures reads a target value back in third position.
        /// </summary>
        public void SetTargetTemp(decimal targetTemp)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('T'));
            cm.Parameters.Add(new DecimalParameter(targetTemp));
            cm.Name = "temp";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// The correction uses the deltas stored at call time. The heat rate is sent before the
        /// cool rate, and lastRampRate keeps the uncorrected input.
        /// </summary>
        public void SetRampRate(decimal rampRate)
        {
            decimal corr_heat_ramprate;
            decimal corr_cool_ramprate;

            GetCorrectedRampRates(rampRate, out corr_heat_ramprate, out corr_cool_ramprate);

            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('H'));
            cm.Parameters.Add(new DecimalParameter(corr_heat_ramprate));
            cm.Parameters.Add(new DecimalParameter(corr_cool_ramprate));
            cm.Name = "temp";

            messageHandler.Execute(cm);

            lastRampRate = rampRate;
        }

        /// <summary>
        /// Only stores the deltas. Nothing is sent until the next SetRampRate, which applies them.
        /// </summary>
        public void SetRampRateDelta(decimal arg_heat_ramprate_delta, decimal arg_cool_ramprate_delta)
        {
            heat_ramprate_delta = arg_heat_ramprate_delta;
            cool_ramprate_delta = arg_cool_ramprate_delta;
        }

        /// <summary>
        /// Each rate becomes rate × (1 + delta / 5.5). For example, rate 2 with a heat delta of
        /// 0.55 gives 2 + 0.55 × 2 / 5.5 = 2.2, while a cool delta of 0 leaves 2.
        /// </summary>
        private void GetCorrectedRampRates(decimal rampRate, out decimal corr_heat_ramprate,out decimal corr_cool_ramprate)
        {
            corr_heat_ramprate = rampRate+heat_ramprate_delta*rampRate/5.5M;
            corr_cool_ramprate = rampRate+cool_ramprate_delta*rampRate/5.5M;

        }


        public void SetOverdriveFactor(decimal factor)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('X'));
            cm.Parameters.Add(new DecimalParameter(factor));
            cm.Name = "temp";

            messageHandler.Execute(cm);
 
            lastOverdriveFactor = factor;
        }

        public void SetHeatingCoolingCurrentAdjust(decimal heatingAdjust, decimal coolingAdjust)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('W'));  //Firmware defined char to indicate that parameter is the heating and cooling current adjust.
            cm.Parameters.Add(new DecimalParameter(heatingAdjust));
            cm.Parameters.Add(new DecimalParameter(coolingAdjust));
            cm.Name = "temp";
            messageHandler.Execute(cm);

            lastHeatingAdjust=heatingAdjust;
            lastCoolingAdjust=coolingAdjust;
        }


        /// <summary>
        /// After the optional conversion to a line, the message carries sub-code 'H', the index,
        /// and A, B and C each multiplied by 10000. Under "cal" this 'H' is distinct from
        /// SetRampRate's 'H' under "temp".
        /// </summary>
        public void SetHeaterFactors(int index, decimal A, decimal B, decimal C)
        {
            // A quadratic is replaced by the line through its values at 25 and 60 degrees, with A
            // becoming zero.
            if (A != 0)//the controller requires R25 and R60 instead of A B C
            {
                // Worked example: A = 0.001, B = 0.1, C = 0 give r25 = 0.625 + 2.5 = 3.125 and r60
                // = 3.6 + 6 = 9.6, so the slope is 6.475 / 35 = 0.185.
                decimal r25 = A * 25 * 25 + B * 25 + C;
                decimal r60 = A * 60 * 60 + B * 60 + C;

                decimal ANew = 0;
                decimal BNew = (r60 - r25) / (60 - 25);
                // The line's intercept: with the numbers above 3.125 − 4.625 = −1.5.
                decimal CNew = r25 - BNew * 25;

                A = ANew;
                B = BNew;
                C = CNew;

            }

            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('H'));
            cm.Parameters.Add(new IntParameter(index));

            // With the example above this sends 0, 1850 and -15000. When A was already 0 the given
            // B and C are only scaled.
            cm.Parameters.Add(new DecimalParameter(A * 10000));
            cm.Parameters.Add(new DecimalParameter(B * 10000));
            cm.Parameters.Add(new DecimalParameter(C * 10000));
            cm.Name = "cal";

            messageHandler.Execute(cm);
        }

        public void SetCalibrationAmbientTemp(decimal temp)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('A'));
            cm.Parameters.Add(new DecimalParameter(temp));
            cm.Name = "cal";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// The index, then presence as 1 or 0, follow sub-code 'L'.
        /// </summary>
        public void SetHeaterPresence(int index, bool exists)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('L'));
            cm.Parameters.Add(new IntParameter(index));
            cm.Parameters.Add(new IntParameter(exists ? 1 : 0));
            cm.Name = "cal";

            messageHandler.Execute(cm);
        }


        /// <summary>
        /// A single char carries the state, 'O' for on and 'S' for off, with no value parameter.
        /// </summary>
        public void SetPower(bool on)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter(on ? 'O' : 'S'));
            cm.Name = "temp";

            messageHandler.Execute(cm);
        }

        public void SetUseCompensation(bool on)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('U'));
            cm.Parameters.Add(new IntParameter(on?1:0));
            cm.Name = "temp";

            messageHandler.Execute(cm);
        }

        public void SetUseHeater(bool on)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('K'));
            cm.Parameters.Add(new IntParameter(on ? 1 : 0));
            cm.Name = "temp";

            messageHandler.Execute(cm);
        }


        /// <summary>
        /// Sub-code 'P' under "temp"; SetPump also uses 'P', but under "vac", so the command name
        /// keeps them apart.
        /// </summary>
        public void SetTempControllerParameters(decimal steadyStateP, decimal steadyStateD)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('P'));
            cm.Parameters.Add(new DecimalParameter(steadyStateP));
            cm.Parameters.Add(new DecimalParameter(steadyStateD));
            cm.Name = "temp";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// 'R' or 'T' selects which readings are requested. The reply's parameter count sets the
        /// array size, so an empty reply returns an empty array, and each parameter is read as a
        /// DecimalParameter.
        /// </summary>
        public decimal[] ReadRawTemperatures(bool rtd)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter(rtd ? 'R' : 'T'));
            cm.Name = "getraw";

            CommandMessageResult result = messageHandler.Execute(cm);

            decimal[] temperatures = new decimal[result.Parameters.Count];
            for (int i = 0; i < temperatures.Length; i++)
            {
                temperatures[i] = (result.Parameters[i] as DecimalParameter).Value;
            }
            return temperatures;
        }

        /// <summary>
        /// Returns the first reply parameter of "vac" with sub-code 'R'.
        /// </summary>
        public decimal ReadVacuum()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('R'));
            cm.Name = "vac";

            CommandMessageResult result = messageHandler.Execute(cm);
            return (result.Parameters[0] as DecimalParameter).Value;
        }

        public decimal ReadAmbientTemp()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('A'));
            cm.Name = "temp";

            CommandMessageResult result = messageHandler.Execute(cm);
            return (result.Parameters[0] as DecimalParameter).Value;
        }

        /// <summary>
        /// Reply positions 0, 1 and 2 map to chuck, well and target temperature.
        /// </summary>
        public void ReadTemperatures(out decimal chuckTemp, out decimal wellTemp, out decimal targetTemp)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('R'));
            cm.Name = "temp";

            CommandMessageResult result = messageHandler.Execute(cm);
            chuckTemp = (result.Parameters[0] as DecimalParameter).Value;
            wellTemp = (result.Parameters[1] as DecimalParameter).Value;
            targetTemp = (result.Parameters[2] as DecimalParameter).Value;
        }

        /// <summary>
        /// The pump and the valve are switched by sub-codes 'P' and 'V' under "vac", each with a 1
        /// or 0 value.
        /// </summary>
        public void SetPump(bool isOn)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('P'));
            cm.Parameters.Add(new IntParameter(isOn ? 1 : 0));
            cm.Name = "vac";

            messageHandler.Execute(cm);
        }

        public void SetValve(bool isOn)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('V'));
            cm.Parameters.Add(new IntParameter(isOn ? 1 : 0));
            cm.Name = "vac";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// After the 'B' command returns, the calling thread sleeps 100 ms before this method
        /// returns, which delays the next EEPROM call by at least that long.
        /// </summary>
        public void BeginEEPROM()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('B'));
            cm.Name = "ee";

            messageHandler.Execute(cm);

            Thread.Sleep(100);
        }

        /// <summary>
        /// Sub-code 'E' closes what BeginEEPROM's 'B' opened under the same "ee" command.
        /// </summary>
        public void EndEEPROM()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('E'));
            cm.Name = "ee";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// The int reply is cast to ushort. In an unchecked context only the low 16 bits are kept,
        /// so 65537 would become 1.
        /// </summary>
        public ushort ReadEEPROM(int address)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('R'));
            cm.Parameters.Add(new IntParameter(address));
            cm.Name = "ee";

            CommandMessageResult result = messageHandler.Execute(cm);
            return (ushort)(result.Parameters[0] as IntParameter).Value;
        }

        /// <summary>
        /// The ushort widens to int without loss, so the data goes out as 0 to 65535, after the
        /// address.
        /// </summary>
        public void WriteEEPROM(int address, ushort data)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;

            cm.Parameters.Add(new CharParameter('W'));
            cm.Parameters.Add(new IntParameter(address));
            cm.Parameters.Add(new IntParameter(data));
            cm.Name = "ee";

            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Gain and offset are the first two int reply parameters of "getraw" with sub-code 'C'.
        /// </summary>
        public void ReadADCCalibration(out int gain, out int offset)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('C'));
            cm.Name = "getraw";

            CommandMessageResult result = messageHandler.Execute(cm);
            gain = (result.Parameters[0] as IntParameter).Value;
            offset = (result.Parameters[1] as IntParameter).Value;


        }

        /// <summary>
        /// The reply order is lid, heat sink, chassis. The sub-code 'F' shares its letter with the
        /// lid-fan "cal" command, but the command name keeps them apart.
        /// </summary>
        public void ReadFanStatus(out int fanLid, out int fanHeatSink, out int fanChassis)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Parameters.Add(new CharParameter('F'));
            cm.Name = "getraw";

            CommandMessageResult result = messageHandler.Execute(cm);
            fanLid = (result.Parameters[0] as IntParameter).Value;
            fanHeatSink = (result.Parameters[1] as IntParameter).Value;
            fanChassis = (result.Parameters[2] as IntParameter).Value;
        }

    }
    #endregion

    /// <summary>
    /// Description keeps the text, which both constructors also pass to the base Exception as its
    /// Message.
    /// </summary>
    public class MicrocontrollerDeviceException : Exception
    {
        private string description;

        public string Description
        {
            get { return description; }
            private set { description = value; }
        }

        public MicrocontrollerDeviceException(string description) : base(description)
        {
            Description = description;
        }
        public MicrocontrollerDeviceException(string description, Exception innerException) : base(description, innerException)
        {
            Description = description;
        }
    }

}
