/*
 * Implements BootInterface over a System.IO.Ports serial port, sending and reading one byte per
 * call and exposing the read timeout and input availability. Boot and Reset(mode) first hold RTS
 * and DTR low for 350 ms. They then clock seven mode bits out, most significant first, by setting
 * DTR to each bit and pulsing RTS for 2 ms, and finally discard both buffers. The port is built
 * either from a number and speed at 8N1 or taken from an existing SerialPortMessageInterface.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace FirmwareInterface
{
    public class SerialPortBootInterface : BootInterface
    {
        private int speed;
        private int portNumber;
        private SerialPort serialPort;
        private SerialPortMessageInterface messageSerialInterface;

        byte[] readBuffer = new byte[512];
        byte[] writeBuffer = new byte[512];

        public SerialPortBootInterface(int speed, int portNumber)
        {
            this.speed = speed;
            this.portNumber = portNumber;
            this.serialPort = new SerialPort("COM" + portNumber.ToString(), speed, Parity.None, 8, StopBits.One);
        }

		public SerialPortBootInterface(SerialPortMessageInterface messageInterface)
		{
			this.serialPort = messageInterface.SerialPort;
			this.messageSerialInterface = messageInterface;
			speed = serialPort.BaudRate;
			// Expects a name of the form "COM" plus a number; any other name makes Int32.Parse
			// throw.
			portNumber = Int32.Parse(serialPort.PortName.Substring(3));
		}

        public override void SetReadTimeout(int timeout)
        {
            serialPort.ReadTimeout = timeout;
        }
        
        public override void Open()
        {
            base.Open();
            serialPort.Open();
            // Discards bytes queued before opening so they are not taken as replies.
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
        }

        public override void Close()
        {
            base.Close();
            serialPort.Close();
        }

        public void Reset()
        {
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
        }


        public void Reset(int mode)
        {
            // We write the boot command
            serialPort.RtsEnable = false;
            serialPort.DtrEnable = false;
            Thread.Sleep(350);

            // Mode 5 (0000101) keeps DTR low for bits 6 to 3, then sets it high, low and high for
            // bits 2, 1 and 0.
            for (int i = 6; i >= 0; i--)
            {
                serialPort.DtrEnable = ((mode & (1 << i)) > 0);
                serialPort.RtsEnable = true;
                Thread.Sleep(2);
                serialPort.RtsEnable = false;
            }

            // Ends like Boot, by discarding both buffers.
            Reset();
        }

        public override void Purge()
        {
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            // Also drains any bytes still in the input stream after the buffers are discarded;
            // only those already there, so it never waits for one (ReadExisting does under Mono).
            while (serialPort.BytesToRead > 0)
                serialPort.ReadByte();
        }

        public override void Boot(int mode)
        {
            // We write the boot command
            serialPort.RtsEnable = false;
            serialPort.DtrEnable = false;
            Thread.Sleep(350);

            for (int i = 6; i >= 0; i--)
            {
                serialPort.DtrEnable = ((mode &(1 << i)) > 0);
                serialPort.RtsEnable = true;
                Thread.Sleep(2);
                serialPort.RtsEnable = false;
            }

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
        }

        public override void WriteByte(byte c)
        {
            writeBuffer[0] = c;
            serialPort.Write(writeBuffer, 0, 1);
        }

        public override byte ReadByte()
        {

            // SerialPort.ReadByte throws TimeoutException after ReadTimeout; AutoBaudLock catches
            // it and treats it as a mismatch.
            return (byte)serialPort.ReadByte();
        }

        public override bool HasReceivedBytes()
        {
            return (serialPort.BytesToRead > 0);
        }
    }
}
