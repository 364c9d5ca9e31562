using System;
using System.IO.Ports;
using System.Threading;
using OpenNETCF.Threading;


namespace FirmwareInterface
{

    /// <summary>
    /// Stellt eine Verbindung über den seriellen Port her.
    /// </summary>
    public class SerialPortMessageInterface : MessageInterface
    {
        /// <summary>
        /// Limits both a received message and the transmit buffer; outgoing strings longer than
        /// this are not written at all.
        /// </summary>
        private static int maxMessageLength = 256;
        private int speed;
        private SerialPort serialPort;
        private string portName;
        private char[] messageBuffer;
        private char[] receiveBuffer;
        private int currentMessageBufferIndex = -1;
        private Thread transmitThread;
        private Thread receiveThread;
        private OpenNETCF.Threading.EventWaitHandle abortEvent;
        private bool doAbort;

        /// <summary>
        /// Stellt den Portzugriff zur Verfügung.
        /// </summary>
        public SerialPort SerialPort
        {
            get { return serialPort; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="portNumber">Die Port-Nummer, z. B. 1 für COM1.</param>
        /// <param name="speed">Die Baudrate, z. B. 115200.</param>
        public SerialPortMessageInterface(int portNumber, int speed)
            : this(String.Format("COM{0}", portNumber), speed)
        {
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="portName">Der Port-Name, z. B. COM1.</param>
        /// <param name="speed">Die Baudrate, z. B. 115200.</param>
        public SerialPortMessageInterface(string portName, int speed)
        {
            this.portName = portName;
            serialPort = new SerialPort(portName, speed, Parity.None, 8, StopBits.One);
            // A Read that finds no data gives up after 500 ms.
            serialPort.ReadTimeout = 500;     // ms
            serialPort.WriteTimeout = 2000;   // ms

            // Both buffers are larger than maxMessageLength; the overflow check keeps
            // messageBuffer writes below 256, while a read takes at most receiveBuffer's length and
            // leaves the rest for the next event.
            messageBuffer = new char[4096];
            receiveBuffer = new char[4096];
            abortEvent = new OpenNETCF.Threading.EventWaitHandle(false, OpenNETCF.Threading.EventResetMode.AutoReset);
        }


        // Steuert den Zustand der Schnittstelle.
        #region Steuern
        /// <summary>
        /// Öffnet den Port.
        /// </summary>
        public override void Open()
        {
            serialPort.Open();
            // Clears any abort signal left over from an earlier Close so the new transmit thread
            // does not exit at once.
            abortEvent.Reset();
            doAbort = false;

            transmitThread = new Thread(new ThreadStart(TransmitThread));
            transmitThread.Start();
            receiveThread = new Thread(new ThreadStart(ReceiveThread));
            receiveThread.IsBackground = true;
            receiveThread.Start();
        }

        /// <summary>
        /// Schließt den Port.
        /// </summary>
        public override void Close()
        {
            // doAbort is set before the event so the thread sees the flag whichever way it wakes;
            // Abort and Join then guarantee it has ended before the port is closed under it.
            doAbort = true;
            abortEvent.Set();
            transmitThread.Abort();
            transmitThread.Join();
            receiveThread.Join();

            serialPort.Close();
        }

        /// <summary>
        /// Setzt den Port auf den Anfangszustand zurück.
        /// </summary>
        public override void Reset()
        {
            // -1 means "outside a message": characters are ignored until the next start character.
            currentMessageBufferIndex = -1;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
        }

        /// <summary>
        /// Schaltet den Port an. Dabei wird über RTS und DTR ein 7-Bit-Wort geschickt.
        /// </summary>
        /// <param name="mode">7-Bit-Wort.</param>
        public override void Reset(int mode)
        {

            // Schaltet den Port zunächst aus.
            serialPort.RtsEnable = false;
            serialPort.DtrEnable = false;
            // Holds both lines low long enough for the device to see the port as off before the
            // pattern starts.
            Thread.Sleep(350);

            // Sendet ein 7-Bit-Wort über RTS und DTR.
            for (int i = 6; i >= 0; i--)
            {
                // Bits go out most significant first, bit 6 down to bit 0; DTR carries the bit
                // value and a 2 ms RTS pulse clocks it. For 0x55 the DTR sequence is
                // 1,0,1,0,1,0,1. Bits above bit 6 are ignored.
                serialPort.DtrEnable = ((mode & (1 << i)) > 0);
                serialPort.RtsEnable = true;
                Thread.Sleep(2);
                serialPort.RtsEnable = false;
            }

            // Drops any partial message and buffered bytes produced while the control lines
            // toggled.
            Reset();
        }
        #endregion


        /// <summary>
        /// Eine Empfangsroutine für den seriellen Port. Sie wird aufgerufen wenn Nachrichteninformation
        /// am Port eintrifft. Die Nachrichtendaten werden analysiert und als Nachrichten in die
        /// Empfangswarteschlange eingsortiert.
        /// </summary>
        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int amountBytesRead;
            char c;
            int bufferIndex;
            string messageBufferString;
            MessageErrorCodes errorCode;
            int operationId;

            // Reads only what is already buffered, so a message may arrive across several calls;
            // currentMessageBufferIndex carries the partial state between them.
            amountBytesRead = serialPort.Read(receiveBuffer, 0, Math.Min(serialPort.BytesToRead, receiveBuffer.Length));
            for (bufferIndex = 0; bufferIndex < amountBytesRead; bufferIndex++)
            {
                // Liest ein Zeichen und prüft es auf Gültigkeit und einige Sonderzeichen.
                c = receiveBuffer[bufferIndex];
                // A start character always restarts assembly, discarding any unfinished message
                // before it.
                if (c == Message.StartCharacter || c == Message.StartDebugCharacter)
                {
                    currentMessageBufferIndex = 0;
                    messageBuffer[currentMessageBufferIndex] = c;
                    currentMessageBufferIndex++;
                }
                else if (c == Message.EndCharacter && currentMessageBufferIndex > 3)
                {
                    // Wenn das Stopbit erkannt wird und ausreichend viele Daten gelesen wurden,
                    // dann ist eine komplette Nachricht angekommen.
                    if (currentMessageBufferIndex > 0)
                    {
                        // The end character itself is not stored; the string holds the start
                        // character and the content only.
                        messageBufferString = new String(messageBuffer, 0, currentMessageBufferIndex);

                        // Raw text is reported before parsing, so malformed messages appear in the
                        // traffic log too.
                        OnTrafficIn(messageBufferString);
                        Message message = Message.FromString(messageBufferString, out operationId, out errorCode);
                        if (message == null)
                        {
                            // Nachricht falsch. Nachricht für die fehlerhafte Nachricht senden.
                            Queue(new Message(MessageTypes.Nack, operationId, new IntParameter((int)errorCode)));
                        }
                        else
                        {
                            // Nachricht angekommen. Ereignis feuern sowie Nachricht in den Empfangspuffer stellen.
                            Receive(message);
                        }
                    }
                    // After an end character, further characters are ignored until the next start
                    // character.
                    currentMessageBufferIndex = -1;
                }
                else if (currentMessageBufferIndex >= 0)
                {
                    // Testet noch auf Bufferoverflow.
                    if (currentMessageBufferIndex >= maxMessageLength)
                    {
                        // Nachricht zu lang. Nachricht für die fehlerhafte Nachricht senden.
                        currentMessageBufferIndex = -1;
                        // The partial message is dropped and answered with a rejection carrying
                        // the code TooLong; the rest of this message's characters are then ignored
                        // until the next start character.
                        Queue(new Message(MessageTypes.Nack, Message.TryParseID(messageBuffer), new IntParameter((int)MessageErrorCodes.TooLong)));
                    }
                    else
                    {
                        // Nachrichtenbuffer belegen.
                        messageBuffer[currentMessageBufferIndex] = c;
                        currentMessageBufferIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Mono never raises SerialPort.DataReceived: this thread hands whatever arrives to the
        /// receive routine.
        /// </summary>
        private void ReceiveThread()
        {
            while (!doAbort)
            {
                if (serialPort.BytesToRead > 0)
                    port_DataReceived(serialPort, null);
                else
                    Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Die Methode wird in einem eigenen Thread ausgeführt. Sie überprüft regelmäßig die Sendewarteschlange
        /// auf neue Nachrichten, konvertiert diese in Strings und sendet sie über die Schnittstelle.
        /// </summary>
        protected void TransmitThread()
        {
            // Index order matters: WaitAny returns 0 for new outgoing data and 1 for abort.
            WaitHandle[] waitHandles = new WaitHandle[2];
            waitHandles[0] = txEvent;
            waitHandles[1] = abortEvent;
            int waitHandle;

            char[] buffer = new char[maxMessageLength];

            Message message = null;
            string data;

            try
            {
                while (!doAbort)
                {
                    // The 250 ms timeout makes the loop recheck doAbort and the queue even without
                    // a signal, so a message whose signal was merged with another one is still
                    // sent.
                    waitHandle = OpenNETCF.Threading.EventWaitHandle.WaitAny(waitHandles, 250, false);
                    // Drains the whole queue per wake-up because txEvent auto-resets once for any
                    // number of queued messages.
                    while (!doAbort)
                    {
                        message = null;

                        //  Wenn ein Unterbrechungs-Handle signalisiert wird, beendet sich der Thread.
                        if ((waitHandle == 1) || doAbort)
                        {
                            return;
                        }

                        // Holt eine Nachricht.
                        message = TryDequeue();
                        if (message == null)
                        {
                            break;
                        }

                        // Falls die Nachricht nicht null ist, wird sie gesendet.
                        data = message.ToString();
                        OnTrafficOut(data);

                        // Messages longer than the buffer are skipped silently after being
                        // reported through OnTrafficOut.
                        if (data.Length <= maxMessageLength)
                        {
                            data.CopyTo(0, buffer, 0, data.Length);
                            serialPort.Write(buffer, 0, data.Length);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                //  Bei der Routine ThreadAbortException handelt es sich nicht um einen Fehler. Sie wird von
                //  der Rountine System.Threading.Thread.Abort als eine spezielle Ausnahme erzeugt und an die
                //  catch-Block dieser Methode geleitet, den Thread zu beenden.
            }
        }
    }
}
