/*
 * Drives a 16-channel temperature board over an FTDI serial link: it configures the device, reads
 * and writes calibration data in the board's EEPROM, and turns streamed frames into calibrated
 * temperature points. Open starts a background receive thread that shares messageReceiveBuffer,
 * currentReceiveIndex and sendLength with callers under blockLock. In command mode, WriteReadBlock
 * sends a request and waits for that thread to collect the reply. In streaming mode, the thread
 * finds 64-byte frames, decodes and remaps them, calibrates them, keeps the last point and raises
 * TemperaturePointReceived. LoadConfiguration switches the stream off, reads the header and tables
 * through ReadEEPROM, then hands the result to UpdateConfiguration, which fits polynomials when
 * raw calibration points were stored.
 */
using System;
using System.Threading;


namespace FirmwareInterface
{
    public class TemperatureBoard : ITemperatureBoard, ITimeReferenceTarget
    {
        private int speed;
        /// <summary>
        /// Passed to FindTTFDevice and OpenByDescription in Open to pick which attached FTDI device
        /// to use.
        /// </summary>
        private string descriptionFilter;
        /// <summary>
        /// Outgoing request frame: byte 0 is the command, bytes 1 and 2 the big-endian address,
        /// byte 3 the payload length, then the payload and one trailing zero. With at most 32
        /// payload bytes a frame is 37 bytes, well inside 256.
        /// </summary>
        protected byte[] sendBuffer;
        /// <summary>
        /// One-byte staging buffer, because WriteReadBlock pushes the request to the device a
        /// single byte per Write call.
        /// </summary>
        protected byte[] commandBuffer;
        /// <summary>
        /// Chunk read from the device by the receive thread before each byte is routed to the reply
        /// path or the frame parser.
        /// </summary>
        protected byte[] receiveBuffer;
        /// <summary>
        /// Shared with the receive thread. In command mode it collects the reply to the current
        /// request. In streaming mode it holds the 64 payload bytes of the frame being assembled.
        /// </summary>
        protected byte[] messageReceiveBuffer;
        /// <summary>
        /// Sliding window over the last four streamed bytes, compared against the frame start
        /// sequence.
        /// </summary>
        protected byte[] startFrameBytes;
        /// <summary>
        /// currentReceiveIndex counts the bytes stored in messageReceiveBuffer. sendLength caps how
        /// many reply bytes the receive thread accepts; while it is zero, command-mode bytes are
        /// dropped. Command-mode access to both goes through blockLock.
        /// </summary>
        protected int currentReceiveIndex, currentSendIndex, sendLength;
        private System.Threading.Thread receiveThread;
        /// <summary>
        /// Set by Close. It is placed in the receive thread's handle array alongside rxCharEvent.
        /// </summary>
        private System.Threading.AutoResetEvent abortEvent;
        /// <summary>
        /// Registered with the device for RXCHAR notifications in Open; it is reset there before
        /// registration so an old signal is not carried over.
        /// </summary>
        private OpenNETCF.Threading.EventWaitHandle rxCharEvent;

        /// <summary>
        /// Loop condition for the receive thread; Close sets it before aborting the thread.
        /// </summary>
        private bool doAbort;
        /// <summary>
        /// When true, the receive thread still drains the device but ignores every byte. Open
        /// clears it.
        /// </summary>
        private bool suspend;
        /// <summary>
        /// Backing delegate for TemperaturePointReceived, invoked from the receive thread for each
        /// accepted frame.
        /// </summary>
        private EventHandler<TemperaturePoint> av;

        private FTDI device;
        private TemperatureBoardConfiguration configuration;

        /*
         * RTD calibration
         * T = A + B * rawValue + C * rawValue^2 + D * rawValue^3
         * 
         * thermistor calibration
         * 1 / (T + 273.15) = A + B * L + C * L^2 + D * L^3
         * L = log of the thermistor value
         */
        // [16][A,B,C,D] where A,B,C,D are coefficients of the polynomial used for the calibration fit above
        private double[,] calFactors;
        /// <summary>
        /// True while the receive thread last saw pending input on the device, false once a poll
        /// found none. Purge waits on it to know the input has drained.
        /// </summary>
        protected bool dataReceived;
        // called for each 16-temp vector
        public event EventHandler<TemperaturePoint> TemperaturePointReceived
        {
            // Synchronized accessors lock on the instance, so subscribers can be added or removed
            // from any thread.
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { av += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { av -= value; }
        }

        /// <summary>
        /// Null until Open creates the FTDI object.
        /// </summary>
        public FTDI Device
        {
            get { return device; }
        }

        /// <summary>
        /// Uses 128000 baud and a fixed description string to find the board.
        /// </summary>
        public TemperatureBoard() : this(128000, "Pelmemex TABOARD") { }

        /// <summary>
        /// These enums match the integer codes stored in the EEPROM header and in
        /// TemperatureBoardConfiguration, so the code compares them after casting to int.
        /// </summary>
        public enum UniformityCompensationType { None = 0, Coefficients = 1 }
        public enum SensorType { Thermistor = 0, RTD = 1 }
        public enum SACompensationType { None = 0, Coefficients = 1 }
        public enum SavedDataType { CalDataTable = 0, Coefficients = 1 }

        /// <summary>
        /// Timestamps are now minus timeReferenceDateTime plus timeReference. For example,
        /// ResetTimeReference(5 s) followed by a frame 2 s later gives a Timestamp of 7 s.
        /// </summary>
        private TimeSpan timeReference = new TimeSpan(0);
        private DateTime timeReferenceDateTime = DateTime.Now;
        /// <summary>
        /// Guards currentReceiveIndex, sendLength and the reply buffer between callers and the
        /// receive thread.
        /// </summary>
        private Object blockLock = new Object();

        /// <summary>
        /// Starts true, so until SetDataStreamOff(false) runs, incoming bytes go to the command
        /// reply path rather than the frame parser.
        /// </summary>
        private bool isDataStreamOff = true;

        /// <summary>
        /// Maps a channel's position in a streamed frame to the sensor number used in
        /// TemperaturePoint and in calibration lookups.
        /// </summary>
        private int[] sensorIndexMap = new int[16];

        /// <summary>
        /// Only allocates buffers, builds the sensor map and creates the wait handles; no device
        /// I/O happens until Open.
        /// </summary>
        public TemperatureBoard(int speed, string descriptionFilter)
        {
            this.descriptionFilter = descriptionFilter;
            this.speed = speed;

            commandBuffer = new byte[4];
            messageReceiveBuffer = new byte[256];
            sendBuffer = new byte[256];
            receiveBuffer = new byte[512];
            startFrameBytes = new byte[4];

            FillSensorIndexMap();

            abortEvent = new System.Threading.AutoResetEvent(false);
            rxCharEvent = new OpenNETCF.Threading.EventWaitHandle(false, OpenNETCF.Threading.EventResetMode.AutoReset);
        }

        public bool IsOpen
        {
            get { return (device != null && device.IsOpen); }
        }

        /// <summary>
        /// Returns true without asking the device anything.
        /// </summary>
        public bool IsBoardConnected()
        {
            return true;
        }

        /// <summary>
        /// Finds the device by description, opens it and sets 8N1 framing, no flow control, 500 ms
        /// read/write timeouts, 1 ms latency and a 64-byte input transfer size. It then starts the
        /// receive thread. Every failed setup step throws, leaving device assigned but possibly
        /// open, and no thread started.
        /// </summary>
        public void Open()
        {
            FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

            device = new FTDI();
            ftStatus = device.FindTTFDevice(descriptionFilter);

            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new Exception("Failed to find device");

            // Up to ten open attempts back to back with no delay; only the status of the last
            // attempt decides whether Open throws.
            for (int i = 0; i < 10; i++)
            {
                ftStatus = device.OpenByDescription(descriptionFilter);
                if (ftStatus == FTDI.FT_STATUS.FT_OK) break;
            }
            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new Exception("Failed to open device.");
            ftStatus = device.SetBaudRate(128000);
            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new Exception("Failed to set baud rate");
            ftStatus = device.SetDataCharacteristics(FTDI.FT_BITS_8, FTDI.FT_STOP_BITS_1, FTDI.FT_PARITY_NONE);
            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new Exception("Failed to set data characteristics");
            ftStatus = device.SetFlowControl(FTDI.FT_FLOW_NONE, 0, 0);
            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new Exception("Failed to set flow control");
            ftStatus = device.SetTimeouts(500, 500);
            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new Exception("Failed to set timeouts");
            ftStatus = device.SetLatency(1);
            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new Exception("Failed to set latency");
            ftStatus = device.InTransferSize(64);
            if (ftStatus != FTDI.FT_STATUS.FT_OK) throw new Exception("Failed to set transfer size");

            // The RXCHAR event is reset and registered, and both device buffers are purged, before
            // the receive thread starts, so the thread does not parse leftover bytes from an
            // earlier session.
            rxCharEvent.Reset();
            device.SetEventNotification(FTDI.FT_EVENT_RXCHAR, rxCharEvent);
            device.SetLatency(1);
            device.Purge(FTDI.FT_PURGE_RX | FTDI.FT_PURGE_TX);

            // The abort state is cleared so that a board reopened after Close gets a receive loop
            // that runs again.
            abortEvent.Reset();
            doAbort = false;
            suspend = false;
            receiveThread = new System.Threading.Thread(new System.Threading.ThreadStart(ReceiveThread));
            receiveThread.Name = "FTDI receive thread";
            receiveThread.Start();
        }

        /// <summary>
        /// Stops the receive thread before closing the device, so the thread is not polling a
        /// closed handle. The abort raises ThreadAbortException inside ReceiveThread, which catches
        /// it, and Join waits for that to finish. If Open never ran, both null checks skip their
        /// steps.
        /// </summary>
        public void Close()
        {
            doAbort = true;
            abortEvent.Set();
            if (receiveThread != null)
            {
                receiveThread.Abort();
                receiveThread.Join();
            }

            if (device != null && device.IsOpen)
                device.Close();
        }

        /// <summary>
        /// True switches to command mode and false starts streaming. The command byte is written
        /// four times, 10 ms apart.
        /// </summary>
        public void SetDataStreamOff(bool state)
        {
            // Switching to command mode happens before the writes. Frames still arriving are then
            // routed to the reply path, where sendLength is zero, so they are discarded instead of
            // parsed.
            if (state == true)
                isDataStreamOff = true;

            sendBuffer[0] = (byte)(state ? 0x33 : 0x88);
            uint bytesWritten = 0;

            // the first few bytes might fail but wait a bit before trying to end
            for (int i = 0; i < 4; i++)
            {
                device.Write(sendBuffer, 1, ref bytesWritten);
                Thread.Sleep(10);
            }

            // clear out stale data before switching modes
            if (state == true)
            {
                Thread.Sleep(500);
                device.Purge(FTDI.FT_PURGE_RX | FTDI.FT_PURGE_TX);
                Thread.Sleep(100);
            }
            // Streaming mode is entered only after the start command has gone out, so the frame
            // parser begins with the bytes that follow it.
            if (state == false)
            {
                isDataStreamOff = false;
            }
        }

        /// <summary>
        /// Sends the first length bytes of sendBuffer and blocks until the receive thread has
        /// stored length reply bytes in messageReceiveBuffer. It expects command mode and a request
        /// already built in sendBuffer. Each phase has its own 1000 ms limit and throws
        /// TimeoutException with the count reached. For a 32-byte ReadEEPROM, length is 37: 37
        /// single-byte writes with at least 1 ms between them, then a wait for 37 reply bytes.
        /// </summary>
        public void WriteReadBlock(int length)
        {
            uint numberOfBytesToWrite;
            uint bytesWritten = 0;

            // The counters are reset and sendLength is set before the first byte goes out, so
            // reply bytes arriving while the request is still being sent are already accepted.
            lock (blockLock)
            {
                currentSendIndex = 0;
                currentReceiveIndex = 0;
                sendLength = length;
            }

            // send
            numberOfBytesToWrite = 0;
            DateTime dt = DateTime.Now;

            // numberOfBytesToWrite counts the bytes actually written. A failed Write leaves it
            // unchanged, so the same byte is retried until the 1000 ms limit is reached.
            while (numberOfBytesToWrite < length)
            {
                commandBuffer[0] = sendBuffer[numberOfBytesToWrite];
                bytesWritten = 0;
                if (device.Write(commandBuffer, 1, ref bytesWritten) == FTDI.FT_STATUS.FT_OK)
                {
                    numberOfBytesToWrite += bytesWritten;
                }
                System.Threading.Thread.Sleep(1);

                TimeSpan timeout = DateTime.Now - dt;
                if (timeout.TotalMilliseconds > 1000)
                {
                    throw new TimeoutException(string.Format("Write read block timeout during writing -  sent {0}", numberOfBytesToWrite));
                }
            }

            // wait for the receive handler to fill in the messageReceiveBuffer
            dt = DateTime.Now;
            // Reply collection is done entirely by ReceiveThread; this loop only polls the counter
            // it advances.
            while (currentReceiveIndex < length)
            {
                System.Threading.Thread.Sleep(1);

                TimeSpan timeout = DateTime.Now - dt;
                if (timeout.TotalMilliseconds > 1000)
                {
                    throw new TimeoutException(string.Format("Write read block timeout during reading -  received {0}", currentReceiveIndex));
                }
            }

            // Setting sendLength back to zero closes the reply window, so later stray bytes are
            // not appended to the finished reply.
            lock (blockLock)
            {
                sendLength = 0;
            }
        }


        public TemperatureBoardConfiguration Configuration
        {
            get { return configuration; }
        }

        /// <summary>
        /// A null configuration also clears the fitted factors. A coefficient configuration is
        /// evaluated straight from its tables in ApplyConfiguration, so nothing is fitted. A
        /// calibration-table configuration is fitted according to its sensor type. Any other sensor
        /// type leaves calFactors unchanged, but ApplyConfiguration only uses them for the two
        /// known types.
        /// </summary>
        public void UpdateConfiguration(TemperatureBoardConfiguration newConf)
        {
            configuration = newConf;
            if (configuration == null)
            {
                calFactors = null;
                return;
            }

            if (configuration != null && configuration.SavedDataType == (int)SavedDataType.Coefficients)
            {
                // no need to do anything
                return;
            }

            if (configuration != null && configuration.SavedDataType == (int)SavedDataType.CalDataTable)
            {
                if (configuration.SensorType == (int)SensorType.Thermistor)
                {
                    FitThermistorCalibration();
                }
                else if (configuration.SensorType == (int)SensorType.RTD)
                {
                    FitRTDCalibration();
                }
            }
        }

        /// <summary>
        /// For each sensor it solves for A..D in T = A + B*r + C*r^2 + D*r^3 over all calibration
        /// points. Each row of the terms matrix is [1, r, r^2, r^3] and the target vector holds the
        /// point temperatures. The solve is exact with four points and least squares with more.
        /// Four unknowns cannot be fixed by fewer than four points. The same matrices are reused
        /// for every sensor, which works because each pass overwrites every element.
        /// </summary>
        public void FitRTDCalibration()
        {
            calFactors = new double[configuration.SensorCount, 4];

            DotNetMatrix.GeneralMatrix vecTemps = new DotNetMatrix.GeneralMatrix(configuration.Calibrations.Count, 1);
            DotNetMatrix.GeneralMatrix vecTerms = new DotNetMatrix.GeneralMatrix(configuration.Calibrations.Count, 4);
            for (int index = 0; index < configuration.SensorCount; index++)
            {
                TemperatureBoardCalibrationPoint pt = null;
                double raw = 0;
                int caliIndex;
                for (caliIndex = 0; caliIndex < configuration.Calibrations.Count; caliIndex++)
                {
                    pt = configuration.Calibrations[caliIndex];
                    vecTemps.SetElement(caliIndex, 0, pt.Temperature);
                    raw = pt.Values[index];
                    vecTerms.SetElement(caliIndex, 0, 1.0);
                    vecTerms.SetElement(caliIndex, 1, raw);
                    vecTerms.SetElement(caliIndex, 2, raw * raw);
                    vecTerms.SetElement(caliIndex, 3, raw * raw * raw);
                }
                DotNetMatrix.GeneralMatrix recoverVector = vecTerms.Solve(vecTemps);
                for (int c = 0; c < 4; c++)
                {
                    calFactors[index, c] = recoverVector.GetElement(c, 0);
                }
            }
        }

        /// <summary>
        /// Same per-sensor cubic fit as FitRTDCalibration, but the target is 1/(T+273.15) and the
        /// terms are powers of the log thermistor value from GetLogThermistorValue. For example, a
        /// 25 °C point becomes 1/298.15 ≈ 0.003354 in the target vector.
        /// </summary>
        public void FitThermistorCalibration()
        {
            calFactors = new double[configuration.SensorCount, 4];

            DotNetMatrix.GeneralMatrix vecTemps = new DotNetMatrix.GeneralMatrix(configuration.Calibrations.Count, 1);
            DotNetMatrix.GeneralMatrix vecTerms = new DotNetMatrix.GeneralMatrix(configuration.Calibrations.Count, 4);
            for (int index = 0; index < configuration.SensorCount; index++)
            {
                TemperatureBoardCalibrationPoint pt = null;
                double logVal = 0;
                int caliIndex;
                for (caliIndex = 0; caliIndex < configuration.Calibrations.Count; caliIndex++)
                {
                    pt = configuration.Calibrations[caliIndex];
                    vecTemps.SetElement(caliIndex, 0, 1.0 / (pt.Temperature + 273.15));
                    logVal = configuration.GetLogThermistorValue(pt.Values[index], IHS_INTERNAL_RES);
                    vecTerms.SetElement(caliIndex, 0, 1.0);
                    vecTerms.SetElement(caliIndex, 1, logVal);
                    vecTerms.SetElement(caliIndex, 2, logVal * logVal);
                    vecTerms.SetElement(caliIndex, 3, logVal * logVal * logVal);
                }
                DotNetMatrix.GeneralMatrix recoverVector = vecTerms.Solve(vecTemps);
                for (int c = 0; c < 4; c++)
                {
                    calFactors[index, c] = recoverVector.GetElement(c, 0);
                }
            }
        }

        /// <summary>
        /// Evaluates the fitted cubic for one sensor, then optionally applies the uniformity
        /// correction followed by the table 1 SA correction. Each correction has the form t + (a*t
        /// + b). For example, t = 20, a = 0.01 and b = -0.1 give 20 + 0.2 - 0.1 = 20.1. It needs
        /// calFactors fitted and sensorIndex below their row count.
        /// </summary>
        public double GetRTDCalibratedValue(int sensorIndex, double rawValue)
        {
            double cal = calFactors[sensorIndex, 0] + calFactors[sensorIndex, 1] * rawValue + calFactors[sensorIndex, 2] *
                rawValue * rawValue + calFactors[sensorIndex, 3] * rawValue * rawValue * rawValue;

            var temperature = cal;
            // apply uniform compensation
            if (configuration.UniformityCompensationType == (int)UniformityCompensationType.Coefficients)
            {
                // apply the uniform compensations calc value = (temp*a+b)+temp
                var found = configuration.UniCoffTable.Find(r => r.Sns == sensorIndex);
                var a = found.Coefficients[0];
                var b = found.Coefficients[1];
                temperature = temperature + (a * temperature + b);
            }

            if (configuration.SACompensationType == (int)SACompensationType.Coefficients)
            {
                // apply the SA compensations calc value = temp + (temp*a+b)
                var found = configuration.SACompCoffTable1.Find(r => r.Sns == sensorIndex);
                var a = found.Coefficients[0];
                var b = found.Coefficients[1];
                temperature = temperature + (a * temperature + b);
            }

            return temperature;
        }


        /// <summary>
        /// The cubic in the log value yields 1/K, which is inverted and shifted to °C. For example,
        /// lt = 0.003354 gives 298.15 K, which is 25.0 °C. The same uniformity and SA corrections
        /// as the RTD path follow.
        /// </summary>
        public double GetThermistorCalibratedValue(int sensorIndex, double rawValue)
        {
            double logVal = configuration.GetLogThermistorValue(rawValue, IHS_INTERNAL_RES);
            double lt = calFactors[sensorIndex, 0] + calFactors[sensorIndex, 1] * logVal + calFactors[sensorIndex, 2] *
                logVal * logVal + calFactors[sensorIndex, 3] * logVal * logVal * logVal;

            var temperature = 1.0 / lt - 273.15;

            // apply uniform compensation
            if (configuration.UniformityCompensationType == (int)UniformityCompensationType.Coefficients)
            {
                // apply the uniform compensations calc value = (temp*a+b)+temp
                var found = configuration.UniCoffTable.Find(r => r.Sns == sensorIndex);
                var a = found.Coefficients[0];
                var b = found.Coefficients[1];
                temperature = temperature + (a * temperature + b);
            }

            if (configuration.SACompensationType == (int)SACompensationType.Coefficients)
            {
                // apply the SA compensations calc value = temp + (temp*a+b)
                var found = configuration.SACompCoffTable1.Find(r => r.Sns == sensorIndex);
                var a = found.Coefficients[0];
                var b = found.Coefficients[1];
                temperature = temperature + (a * temperature + b);
            }
            return temperature;
        }


        /// <summary>
        /// Uses the natural log of the raw value directly instead of GetLogThermistorValue, with
        /// coefficients loaded from EEPROM rather than fitted. Each record stores the cubic term
        /// first and the constant last. The sensor's CalibCoffTable1 record is evaluated first, and
        /// only when that result is above 50 °C is it recomputed with the CalibCoffTable2 record;
        /// the second result is not checked again. Only the SA correction is applied afterwards,
        /// never the uniformity one.
        /// </summary>
        public double GetThermistorCalibratedValueDirectlyFromCoefficients(int sensorIndex, double rawValue)
        {
            double logVal = Math.Log(rawValue);
            var highOrderCoff = configuration.CalibCoffTable1.Find(r => r.Sns == sensorIndex);
            var lowOrderCoff = configuration.CalibCoffTable2.Find(r => r.Sns == sensorIndex);

            var a = highOrderCoff.Coefficients[0];
            var b = highOrderCoff.Coefficients[1];
            var c = highOrderCoff.Coefficients[2];
            var d = highOrderCoff.Coefficients[3];

            var a1 = lowOrderCoff.Coefficients[0];
            var b1 = lowOrderCoff.Coefficients[1];
            var c1 = lowOrderCoff.Coefficients[2];
            var d1 = lowOrderCoff.Coefficients[3];

            var lt = d + c * logVal + b * logVal * logVal + a * logVal * logVal * logVal;

            // calculate temperature
            var temperature = 1.0 / lt - 273.15;

            // if the calculated temperature is above 50 C, use table2
            if (temperature > 50.0)
            {
                lt = d1 + c1 * logVal + b1 * logVal * logVal + a1 * logVal * logVal * logVal;
                temperature = (1.0 / lt) - 273.15;
            }

            if (configuration.SACompensationType == (int)SACompensationType.Coefficients)
            {
                // apply the SA compensations calc value = temp + (temp*a+b)
                var found1 = configuration.SACompCoffTable1.Find(r => r.Sns == sensorIndex);
                var a2 = found1.Coefficients[0];
                var b2 = found1.Coefficients[1];
                temperature = temperature + (a2 * temperature + b2);
            }
            return temperature;
        }

        /// <summary>
        /// Reads the full calibration from EEPROM and installs it. It first switches to command
        /// mode, because ReadEEPROM relies on the reply path, and it leaves the stream off on
        /// return. Any read or validation failure throws before UpdateConfiguration runs, so the
        /// current configuration stays in place. SensorCount is fixed at 16, matching the 16
        /// channels in each frame.
        /// </summary>
        public void LoadConfiguration()
        {
            TemperatureBoardConfiguration conf = new TemperatureBoardConfiguration();
            SetDataStreamOff(true);
            DateTime date;
            int nbPoints, serialNo, sensorType, savedDataType;
            int uniformCompensationType;
            int saCompensationType;
            string IHSType = "";
            LoadCalibrationInfo(
                out nbPoints,
                out date, out serialNo, out sensorType,
                out savedDataType, out IHSType, out uniformCompensationType, out saCompensationType);

            conf.CalibrationDate = date;
            conf.SensorCount = 16;
            conf.SensorType = sensorType;
            conf.SerialNumber = serialNo;
            conf.SavedDataType = savedDataType;
            conf.IHSType = IHSType;
            conf.UniformityCompensationType = uniformCompensationType;
            conf.SACompensationType = saCompensationType;

            // Coefficient layout: two tables of 16 records each (EEPROM tables 0 and 1), which
            // become the lower and upper ranges selected at 50 °C in the direct evaluation.
            if (conf.SavedDataType == (int)SavedDataType.Coefficients)
            {
                conf.CalibCoffTable1.Clear();
                for (int index = 0; index < conf.SensorCount; index++)
                {
                    TemperatureBoardCalCoefficientsRecord calibrCoffTableRec = new TemperatureBoardCalCoefficientsRecord();
                    double[] coefficients;
                    LoadCalibCoefficientPerSensorIndex(0, conf.SensorCount, index, out coefficients);
                    calibrCoffTableRec.Coefficients = coefficients;
                    calibrCoffTableRec.Sns = index;
                    conf.CalibCoffTable1.Add(calibrCoffTableRec);
                }

                conf.CalibCoffTable2.Clear();
                for (int index = 0; index < conf.SensorCount; index++)
                {
                    TemperatureBoardCalCoefficientsRecord calibrCoffTableRec = new TemperatureBoardCalCoefficientsRecord();
                    double[] coefficients;
                    LoadCalibCoefficientPerSensorIndex(1, conf.SensorCount, index, out coefficients);
                    calibrCoffTableRec.Coefficients = coefficients;
                    calibrCoffTableRec.Sns = index;
                    conf.CalibCoffTable2.Add(calibrCoffTableRec);
                }
            }
            else if (conf.SavedDataType == (int)SavedDataType.CalDataTable)
            {
                // nbPoints comes from one header byte, so at most 255 points. The 32-bit raw
                // readings are widened to double for fitting.
                for (int i = 0; i < nbPoints; i++)
                {
                    TemperatureBoardCalibrationPoint pt = new TemperatureBoardCalibrationPoint();
                    double temp;
                    uint[] raw;
                    LoadCalibrationPoint(i, out temp, out raw);
                    pt.Temperature = temp;
                    pt.Values = new double[16];
                    for (int j = 0; j < 16; j++)
                        pt.Values[j] = raw[j];
                    conf.Calibrations.Add(pt);
                }

                // Uniformity records exist only in the calibration-table layout, stored just after
                // the points, so their address depends on Calibrations.Count.
                if (conf.UniformityCompensationType == (int)TemperatureBoard.UniformityCompensationType.Coefficients)
                {
                    for (int index = 0; index < conf.SensorCount; index++)
                    {
                        TemperatureBoardUniCoefficientsRecord unicoff = new TemperatureBoardUniCoefficientsRecord();
                        double[] coefficients;
                        LoadUniformityCoefficientsPerSensorIndex(index, conf.Calibrations.Count, out coefficients);
                        unicoff.Coefficients = coefficients;
                        unicoff.Sns = index;
                        conf.UniCoffTable.Add(unicoff);
                    }
                }
            }

            // The SA records' position depends on the saved layout. In the coefficient layout
            // Calibrations stays empty, so nbCalPoints is 0 there and
            // LoadSACompCoefficientsPerSensorIndex ignores it.
            if (conf.SACompensationType == (int)SACompensationType.Coefficients)
            {
                conf.SACompCoffTable1.Clear();
                for (int index = 0; index < conf.SensorCount; index++)
                {
                    TemperatureBoardSACompensationCoefficientsRecord SACompCoffRec1 = new TemperatureBoardSACompensationCoefficientsRecord();
                    double[] SACompCoefficients;
                    LoadSACompCoefficientsPerSensorIndex(0, conf.SavedDataType, conf.SensorCount, index, conf.Calibrations.Count, out SACompCoefficients);
                    SACompCoffRec1.Coefficients = SACompCoefficients;
                    SACompCoffRec1.Sns = index;
                    conf.SACompCoffTable1.Add(SACompCoffRec1);
                }

                conf.SACompCoffTable2.Clear();
                for (int index = 0; index < conf.SensorCount; index++)
                {
                    TemperatureBoardSACompensationCoefficientsRecord SACompCoffRec2 = new TemperatureBoardSACompensationCoefficientsRecord();
                    double[] SACompCoefficients;
                    LoadSACompCoefficientsPerSensorIndex(1, conf.SavedDataType, conf.SensorCount, index, conf.Calibrations.Count, out SACompCoefficients);
                    SACompCoffRec2.Coefficients = SACompCoefficients;
                    SACompCoffRec2.Sns = index;
                    conf.SACompCoffTable2.Add(SACompCoffRec2);
                }
            }

            UpdateConfiguration(conf);
        }

        /// <summary>
        /// These return the live arrays that the receive thread writes into.
        /// </summary>
        public byte[] ReceiveBuffer { get { return receiveBuffer; } }
        public byte[] MessageReceiveBuffer { get { return messageReceiveBuffer; } }

        /// <summary>
        /// Parses the 32-byte header at EEPROM address 32. Bytes 0 and 1 hold the point count twice
        /// and must match. Byte 2 is the saved data type, bytes 3 to 5 are day, month and year
        /// minus 1900, byte 6 is the sensor type and byte 7 the serial number. If the magic bytes
        /// are at 8..11, only those fields exist. If they are at 28..31, a length-prefixed
        /// description starts at 8, followed by the uniformity and SA type bytes.
        /// </summary>
        public void LoadCalibrationInfo(out int nbPoints, out DateTime date, out int serialNo, out int sensorType, out int savedDataType, out string IHSType, out int uniformityCompensationType, out int saCompensationType)
        {
            bool isRev3 = false;
            byte[] info = new byte[32];

            ReadEEPROM(32, info, 0, 32);

            bool isMagic1Correct = (info[8] == 0x34 && info[9] == 0x78 && info[10] == 0xff && info[11] == 0x01);

            if (!isMagic1Correct)
            {
                // the newer revision stores the magic number at 28
                bool isMagic2Correct = (info[28] == 0x34 && info[29] == 0x78 && info[30] == 0xff && info[31] == 0x01);
                if (!isMagic2Correct)
                { throw new Exception("Invalid calibration info magic number"); }
                else
                { isRev3 = true; }
            }

            // Invalid day or month bytes make the DateTime constructor throw
            // ArgumentOutOfRangeException.
            nbPoints = info[0];
            if (info[1] != info[0]) throw new Exception("Invalid calibration info");
            savedDataType = info[2];
            date = new DateTime(info[5] + 1900, info[4], info[3]);
            sensorType = info[6];
            serialNo = info[7];

            // With the magic at 28, a two-character description gives length at 8, characters at 9
            // and 10, uniformity type at 11 and SA type at 12. This mirrors SaveCalibrationInfo.
            var index = 8;
            var IHSLength = info[index];
            IHSType = "";
            // this parameter introduced in rev3
            if (isRev3)
            {
                char[] desc = new char[IHSLength];
                index = index + 1;
                for (int i = 0; i < IHSLength; i++)
                { desc[i] = (char)info[index]; index = index + 1; }
                IHSType = new string(desc);
            }

            uniformityCompensationType = 0;
            // this parameter introduced in rev3
            if (isRev3)
            {
                uniformityCompensationType = info[index];
                index = index + 1;
            }

            saCompensationType = 0;
            // this parameter introduced in rev3
            if (isRev3)
            {
                saCompensationType = info[index];
            }
        }

        /// <summary>
        /// Each point takes 96 bytes starting at address 64, so point 2 begins at 256. The first 32
        /// bytes hold the point index and a big-endian temperature in 1/500 °C, written twice for
        /// checking. The next 64 bytes hold 16 big-endian 32-bit raw values, read in two 32-byte
        /// requests because ReadEEPROM accepts at most 32 bytes.
        /// </summary>
        public void LoadCalibrationPoint(int index, out double temperature, out uint[] rawValues)
        {
            byte[] s = new byte[64];
            ReadEEPROM(index * 96 + 64, s, 0, 32);
            if (s[0] != index || s[1] != s[3] || s[2] != s[4])
                throw new Exception(string.Format("Invalid calibration data point at index {0}, got {1} {2} {3} {4} {5}",
                    index, s[0], s[1], s[2], s[3], s[4]));
            // For example, bytes 0x30 0xD4 give 12500, which is 25.0 °C. The 16-bit field caps
            // temperatures at 65535/500 = 131.07 °C.
            ushort temp = s[1];
            temp <<= 8;
            temp |= s[2];
            temperature = temp / 500.0;

            rawValues = new uint[16];

            ReadEEPROM(index * 96 + 64 + 32, s, 0, 32);
            ReadEEPROM(index * 96 + 64 + 64, s, 32, 32);

            for (int i = 0; i < 16; ++i)
            {
                uint val = s[i * 4];
                val <<= 8;
                val |= s[i * 4 + 1];
                val <<= 8;
                val |= s[i * 4 + 2];
                val <<= 8;
                val |= s[i * 4 + 3];
                rawValues[i] = val;
            }

        }

        /// <summary>
        /// Each sensor record is 64 bytes: tables start at 64 and table 1 follows all of table 0.
        /// With 16 sensors, table 1 sensor 3 starts at 1024 + 192 + 64 = 1280. The first 32 bytes
        /// hold the sensor index and four signed decimal exponents. The next 32 bytes hold four
        /// big-endian signed 64-bit mantissas, and each coefficient is mantissa / 10^exponent.
        /// </summary>
        public void LoadCalibCoefficientPerSensorIndex(int table, int noSns, int sensorIndex, out double[] coefficients)
        {
            byte[] s = new byte[32];
            short[] exposants = new short[4];
            int addressOffset;
            ReadEEPROM((table * noSns * 64) + (sensorIndex * 64) + 64, s, 0, 32);
            if (s[0] != sensorIndex)
                throw new Exception(string.Format("Invalid calibration data point at index {0}",
                    sensorIndex));
            for (var i = 0; i < 4; i++)
            {
                // Casting through sbyte keeps negative exponents. For example, a stored 0xFE
                // becomes -2, which multiplies the mantissa by 100.
                exposants[i] = (sbyte)s[1 + i];
            }
            addressOffset = 32;
            ReadEEPROM((table * noSns * 64) + (sensorIndex * 64) + 64 + addressOffset, s, 0, 32);

            coefficients = new double[4];
            for (int i = 0; i < 4; i++)
            {
                Int64 val = s[i * 8];
                val <<= 8;
                val |= s[i * 8 + 1];
                val <<= 8;
                val |= s[i * 8 + 2];
                val <<= 8;
                val |= s[i * 8 + 3];
                val <<= 8;
                val |= s[i * 8 + 4];
                val <<= 8;
                val |= s[i * 8 + 5];
                val <<= 8;
                val |= s[i * 8 + 6];
                val <<= 8;
                val |= s[i * 8 + 7];

                // For example, a mantissa of 12345 with exponent 6 gives 0.012345. Because the
                // first byte ends up in the top eight bits of the Int64, a set high bit yields a
                // negative mantissa.
                coefficients[i] = val / Math.Pow(10, exposants[i]);
            }
        }

        /// <summary>
        /// Each SA record is 32 bytes: sensor index, two signed exponents, then two big-endian
        /// Int64 mantissas from offset 3. In the calibration-table layout the SA records follow the
        /// points and the 16 uniformity records. For example, 5 points, table 1 and sensor 2 give
        /// 480 + 512 + 512 + 64 + 64 = 1632. In the coefficient layout they follow both 16-record
        /// coefficient tables, so table 0 sensor 0 is at 2048 + 64 = 2112.
        /// </summary>
        public void LoadSACompCoefficientsPerSensorIndex(int table, int savedDataType, int noOfSns, int sensorIndex, int nbCalPoints, out double[] saCompCoefficients)
        {
            byte[] s = new byte[32];
            short[] exposants = new short[2];
            int addressOffset;

            if (savedDataType == (int)SavedDataType.CalDataTable)
            {
                ReadEEPROM(nbCalPoints * 96 + noOfSns * 32 + (table * noOfSns * 32) + (sensorIndex * 32) + 64, s, 0, 32);
            }
            else if (savedDataType == (int)SavedDataType.Coefficients)
            {
                ReadEEPROM(2 * noOfSns * 64 + (table * noOfSns * 32) + (sensorIndex * 32) + 64, s, 0, 32);
            }

            if (s[0] != sensorIndex)
                throw new Exception(string.Format("Invalid calibration data point at index {0}",
                    sensorIndex));
            for (var i = 0; i < 2; i++)
            {
                exposants[i] = (sbyte)s[1 + i];
            }
            addressOffset = 3;

            saCompCoefficients = new double[2];
            for (int i = 0; i < 2; i++)
            {
                Int64 val = s[0 + addressOffset + i * 8];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 1];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 2];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 3];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 4];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 5];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 6];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 7];
                saCompCoefficients[i] = val / Math.Pow(10, exposants[i]);
            }
        }

        /// <summary>
        /// Uniformity records use the same 32-byte layout as SA records and sit directly after the
        /// calibration points. With 5 points, sensor 0 is at 480 + 64 = 544.
        /// </summary>
        public void LoadUniformityCoefficientsPerSensorIndex(int sensorIndex, int nbCalPoints, out double[] uniformityCoefficients)
        {
            byte[] s = new byte[32];
            short[] exposants = new short[2];
            int addressOffset;
            ReadEEPROM(nbCalPoints * 96 + (sensorIndex * 32) + 64, s, 0, 32);
            if (s[0] != sensorIndex)
                throw new Exception(string.Format("Invalid calibration data point at index {0}",
                    sensorIndex));
            for (var i = 0; i < 2; i++)
            {
                exposants[i] = (sbyte)s[1 + i];
            }
            addressOffset = 3;//skip sns and the 2 exposants
            uniformityCoefficients = new double[2];
            for (int i = 0; i < 2; i++)
            {
                Int64 val = s[0 + addressOffset + i * 8];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 1];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 2];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 3];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 4];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 5];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 6];
                val <<= 8;
                val |= s[0 + addressOffset + i * 8 + 7];

                uniformityCoefficients[i] = val / Math.Pow(10, exposants[i]);
            }
        }

        /// <summary>
        /// Always writes the newer header layout, with the magic at 28..31. The point count is
        /// stored twice so LoadCalibrationInfo can check it. Year minus 1900 is cast to a byte, so
        /// offsets above 255 wrap. Description characters keep only their low eight bits.
        /// </summary>
        public void SaveCalibrationInfo(int nbPoints, DateTime date, int sensortype, int sensorser, int savedDataType, string IHSType, int uniformCompensationType, int saCompensationType)
        {
            byte[] info = new byte[32];
            info[0] = (byte)nbPoints;
            info[1] = (byte)nbPoints;
            info[2] = (byte)savedDataType;
            info[3] = (byte)date.Day;
            info[4] = (byte)date.Month;
            info[5] = (byte)(date.Year - 1900);
            info[6] = (byte)sensortype;
            info[7] = (byte)sensorser;

            // pack the sensor description with the length first
            var index = 8;
            if (string.IsNullOrEmpty(IHSType) == false)
            {
                info[index] = (byte)IHSType.Length;
                index = index + 1;
                for (int i = 0; i < IHSType.Length; i++)
                {
                    info[index] = (byte)IHSType[i];
                    index = index + 1;
                }
            }
            else
            {
                info[index] = 0;
                index = index + 1;
            }

            info[index] = (byte)uniformCompensationType;
            index = index + 1;
            info[index] = (byte)saCompensationType;

            // After the description, the uniformity byte and the SA byte, index must stay below
            // the magic at 28. This allows at most 17 characters: 8 + 1 + 17 = 26 for uniformity
            // and 27 for SA.
            if (index >= 28)
                throw new Exception("SA serial number description lenght exceeded");

            info[28] = 0x34;
            info[29] = 0x78;
            info[30] = 0xff;
            info[31] = 0x01;

            WriteEEPROM(32, info, 0, 32);
            System.Threading.Thread.Sleep(10);
        }

        /// <summary>
        /// Writes the bytes 0..31 to address 0 and reads them back, returning false at the first
        /// mismatch. This overwrites that area, which lies below the header at 32 and the data from
        /// 64 that the loaders read.
        /// </summary>
        public bool TestEEPROM()
        {
            byte[] data = new byte[32];
            byte[] data2 = new byte[32];
            for (int i = 0; i < 32; i++) data[i] = (byte)i;
            WriteEEPROM(0, data, 0, 32);
            ReadEEPROM(0, data2, 0, 32);
            for (int i = 0; i < 32; i++)
            {
                if (data[i] != data2[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// Repeats the same 32-byte read 100 times and keeps nothing. The first failed exchange
        /// throws out of the loop.
        /// </summary>
        public void TestReadEEPROM(int address)
        {
            byte[] data2 = new byte[32];
            for (int i = 0; i < 100; i++)
            {
                ReadEEPROM(address, data2, 0, 32);
            }
        }
        /// <summary>
        /// Accepts at most 32 bytes in one request, ending at or below address 7500. The frame is
        /// 0x13, the address high and low bytes, the length, the data and a zero, which is length +
        /// 5 bytes. For example, address 1280 is sent as 0x05 0x00. The reply must echo the command
        /// and address and end with 0xf1 at the same position as the trailing zero.
        /// </summary>
        public void WriteEEPROM(int address, byte[] data, int start, int length)
        {
            Purge();
            if (address < 0 ||
                address + length > 7500 ||
                length < 0 ||
                length > 32 ||
                start >= data.Length ||
                start + length > data.Length)
                throw new ArgumentException();
            sendBuffer[0] = 0x13;
            sendBuffer[1] = (byte)((address >> 8) & 0xff);
            sendBuffer[2] = (byte)((address) & 0xff);
            sendBuffer[3] = (byte)length;
            for (int i = 0; i < length; ++i) sendBuffer[i + 4] = data[start + i];
            sendBuffer[length + 4] = 0;

            WriteReadBlock(length + 5);
            if (messageReceiveBuffer[length + 4] != 0xf1 ||
                messageReceiveBuffer[0] != 0x13 ||
                messageReceiveBuffer[1] != sendBuffer[1] ||
                messageReceiveBuffer[2] != sendBuffer[2])
                throw new Exception("Unable to write eeprom - invalid block response");
        }

        /// <summary>
        /// Closes any reply window, waits until the receive thread finds no pending input, then
        /// resets the counters again. Bytes that were routed in between therefore do not count
        /// toward the next reply. The wait has no limit of its own.
        /// </summary>
        public void Purge()
        {
            lock (blockLock)
            {
                sendLength = 0;
                currentReceiveIndex = 0;
                messageReceiveBuffer.Initialize();
            }
            Thread.Sleep(50);
            while (dataReceived != false) { Thread.Sleep(50); }
            lock (blockLock)
            {
                sendLength = 0;
                currentReceiveIndex = 0;
                messageReceiveBuffer.Initialize();
            }
        }

        /// <summary>
        /// Sends a read frame of the same shape as a write, with length zero bytes as padding. The
        /// reply must echo the command, address and length and end with 0x1f. The data bytes are
        /// copied from reply positions 4 to length + 3.
        /// </summary>
        public void ReadEEPROM(int address, byte[] data, int start, int length)
        {
            Purge();
            if (address < 0 ||
                address + length > 7500 ||
                length < 0 ||
                length > 32 ||
                start >= data.Length ||
                start + length > data.Length)
                throw new ArgumentException();
            sendBuffer[0] = 0x14;
            sendBuffer[1] = (byte)((address >> 8) & 0xff);
            sendBuffer[2] = (byte)((address) & 0xff);
            sendBuffer[3] = (byte)length;
            for (int i = 0; i < length; ++i) sendBuffer[i + 4] = 0;
            sendBuffer[length + 4] = 0;

            WriteReadBlock(length + 5);
            if (messageReceiveBuffer[length + 4] != 0x1f ||
                messageReceiveBuffer[0] != 0x14 ||
                messageReceiveBuffer[1] != sendBuffer[1] ||
                messageReceiveBuffer[2] != sendBuffer[2] ||
                messageReceiveBuffer[3] != sendBuffer[3])
                throw new Exception(string.Format("Unable to read eeprom - invalid block response at address {0}", address));

            for (int i = 0; i < length; ++i) data[i + start] = messageReceiveBuffer[i + 4];
        }

        /// <summary>
        /// Every 50 ms it drains all pending device bytes and routes each one by mode. Command mode
        /// stores reply bytes within sendLength. Streaming mode assembles frames and raises points.
        /// Exceptions during draining are swallowed and polling resumes after the next sleep. The
        /// abort from Close ends the thread through the outer catch.
        /// </summary>
        protected void ReceiveThread()
        {
            try
            {
                WaitHandle[] handles = new WaitHandle[2];
                handles[0] = rxCharEvent;
                handles[1] = abortEvent;
                uint read = 0;
                uint totalRead;
                uint cBytes = 0;
                byte mb;
                bool startFrameFound = false;

                while (!doAbort)
                {
                    Thread.Sleep(50);

                    try
                    {
                        while (!doAbort)
                        {
                            cBytes = 0;
                            device.GetRxBytesAvailable(ref cBytes);

                            if (cBytes == 0)
                            {
                                dataReceived = false;
                                break;
                            }
                            else
                            {
                                dataReceived = true;
                            }

                            // device.Read is asked for cBytes each time, and the loop repeats
                            // until that many bytes have been counted, so a short read is followed
                            // by another read.
                            totalRead = 0;
                            while (totalRead < cBytes)
                            {
                                read = 0;
                                device.Read(receiveBuffer, cBytes, ref read);
                                totalRead += read;
                            
                                if (!suspend)
                                {
                                    for (int n = 0; n < read; ++n)
                                    {
                                        mb = receiveBuffer[n];
                                        if (isDataStreamOff)
                                        {
                                            lock (blockLock) // for read/write eeprom
                                            {
                                                if (currentReceiveIndex < receiveBuffer.Length)
                                                {
                                                    if (currentReceiveIndex < sendLength)
                                                    {
                                                        // A first reply byte equal to 0x1f or 0xf1 is not
                                                        // stored. These are the values that end a reply, so
                                                        // a late trailer from the previous exchange cannot
                                                        // become byte 0 of the new one.
                                                        if (currentReceiveIndex == 0 &&
                                                            (mb == 0x1f || mb == 0xf1))
                                                        {
                                                            // eliminate echoed bytes
                                                        }
                                                        else
                                                        {
                                                            messageReceiveBuffer[currentReceiveIndex] = mb;
                                                            currentReceiveIndex++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {

                                            // The window shifts on every streamed byte. While a
                                            // frame is being collected, startFrameFound is already
                                            // true, so a start sequence inside the payload does
                                            // not restart the frame.
                                            for (int i = 0; i < 3; i++)
                                                startFrameBytes[i] = startFrameBytes[i + 1];
                                            startFrameBytes[3] = mb;
                                            if (startFrameFound == false &&
                                                startFrameBytes[0] == 0xff &&
                                                startFrameBytes[1] == 0x13 &&
                                                startFrameBytes[2] == 0x13 &&
                                                startFrameBytes[3] == 0x13)
                                            {
                                                // message start detected
                                                currentReceiveIndex = 0;
                                                startFrameFound = true;
                                            }
                                            else if (startFrameFound)
                                            {
                                                // The 64 payload bytes are stored, and the byte
                                                // after them must equal 0x43 for the frame to be
                                                // used. Otherwise the frame is dropped and the
                                                // search for a start sequence resumes.
                                                if (currentReceiveIndex < 64)
                                                {
                                                    // fill temp buffer with data
                                                    this.messageReceiveBuffer[currentReceiveIndex] = mb;
                                                    currentReceiveIndex++;
                                                }
                                                else
                                                {
                                                    startFrameFound = false;
                                                    if (mb == 0x43)
                                                    {
                                                        // The point is kept for ReadTemperatures
                                                        // whether or not anyone subscribed.
                                                        {
                                                            // raise event
                                                            var evt = new TemperaturePoint();
                                                            // Elapsed time since ResetTimeReference, added to
                                                            // the reference offset it was given.
                                                            evt.Timestamp = DateTime.Now -
                                                                this.timeReferenceDateTime + this.timeReference;
                                                            evt.Raw = new uint[16];
                                                            evt.Temperatures = new double[16];
                                                            this.lastPoint = evt;
                                                            for (int i = 0; i < 16; ++i)
                                                            {
                                                                // Frame values are little-endian, unlike the
                                                                // big-endian EEPROM fields. For example, bytes 0x10
                                                                // 0x27 0x00 0x00 give 10000. The value lands at the
                                                                // mapped sensor index, and Temperatures holds the
                                                                // raw count until ApplyConfiguration replaces it.
                                                                UInt32 v = messageReceiveBuffer[i * 4 + 3];
                                                                v <<= 8;
                                                                v |= messageReceiveBuffer[i * 4 + 2];
                                                                v <<= 8;
                                                                v |= messageReceiveBuffer[i * 4 + 1];
                                                                v <<= 8;
                                                                v |= messageReceiveBuffer[i * 4];
                                                                evt.Raw[GetMappedSensorIndex(i)] = v;
                                                                evt.Temperatures[GetMappedSensorIndex(i)] = v;
                                                            }
                                                            ApplyConfiguration(evt);

                                                            if (av != null)
                                                                av(this, evt);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        /// <summary>
        /// Frame position to board sensor number: position 4 is sensor 0 and position 0 is sensor
        /// 15. All 16 positions and all 16 sensor numbers appear exactly once, so the mapping is
        /// one-to-one.
        /// </summary>
        private void FillSensorIndexMap()
        {
            // this table maps the raw index to the sensor index as written on the board
            sensorIndexMap[4] = 0;
            sensorIndexMap[5] = 1;
            sensorIndexMap[13] = 2;
            sensorIndexMap[12] = 3;
            sensorIndexMap[7] = 4;
            sensorIndexMap[6] = 5;
            sensorIndexMap[14] = 6;
            sensorIndexMap[15] = 7;
            sensorIndexMap[11] = 8;
            sensorIndexMap[10] = 9;
            sensorIndexMap[2] = 10;
            sensorIndexMap[3] = 11;
            sensorIndexMap[8] = 12;
            sensorIndexMap[9] = 13;
            sensorIndexMap[1] = 14;
            sensorIndexMap[0] = 15;
        }
        /// <summary>
        /// Passed to GetLogThermistorValue in both the fitting and the evaluation, so the two use
        /// the same conversion.
        /// </summary>
        private const int IHS_INTERNAL_RES = 48500;
        /// <summary>
        /// Runs on mapped sensor indices, so calibration records are looked up by board sensor
        /// number. The direct coefficient path is used only when both coefficient tables hold
        /// SensorCount records, and the fitted path only once calFactors exist. In every other
        /// case, including a null configuration, the channel keeps its raw count as its
        /// temperature.
        /// </summary>
        private void ApplyConfiguration(TemperaturePoint e)
        {
            for (int index = 0; index < 16; index++)
            {
                double raw = e.Raw[index];
                if (configuration != null)
                {
                    if (configuration.SavedDataType == (int)SavedDataType.Coefficients && configuration.CalibCoffTable1.Count == configuration.SensorCount && configuration.CalibCoffTable2.Count == configuration.SensorCount)
                    {
                        e.Temperatures[index] = GetThermistorCalibratedValueDirectlyFromCoefficients(index, raw);
                    }
                    else if (configuration.SavedDataType == (int)SavedDataType.CalDataTable)
                    {
                        if (calFactors != null)
                        {
                            if (configuration.SensorType == (int)SensorType.Thermistor)
                            {
                                e.Temperatures[index] = GetThermistorCalibratedValue(index, raw);
                            }
                            else if (configuration.SensorType == (int)SensorType.RTD)
                            {
                                e.Temperatures[index] = GetRTDCalibratedValue(index, raw);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// rawIndex is the channel position 0..15 within the streamed frame.
        /// </summary>
        private int GetMappedSensorIndex(int rawIndex)
        {
            return sensorIndexMap[rawIndex];
        }

        /// <summary>
        /// Does not block or query the device: it returns the most recently accepted frame, or null
        /// if none has arrived yet.
        /// </summary>
        public TemperaturePoint ReadTemperatures()
        {
            return this.lastPoint;
        }

        /// <summary>
        /// Later frame timestamps count from this moment, starting at the given offset.
        /// </summary>
        public void ResetTimeReference(TimeSpan timeReference)
        {
            this.timeReference = timeReference;
            this.timeReferenceDateTime = DateTime.Now;
        }
        /// <summary>
        /// Assigned by the receive thread for each accepted frame and read by ReadTemperatures.
        /// </summary>
        private TemperaturePoint lastPoint;
    }
}
