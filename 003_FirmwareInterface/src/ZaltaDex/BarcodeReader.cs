using System;
using System.IO.Ports;

namespace ZaltaDex
{
    /// <summary>
    /// The serial barcode reader over the chuck (BarcodeReaderSerialPort at
    /// BarcodeReaderSerialPortSpeed, 8N1). GetBarcode triggers one read (SYN 'T' CR); the reader
    /// answers the chip's barcode ended by CR LF, or stays silent when it reads nothing.
    /// </summary>
    public class BarcodeReader
    {
        private const string Trigger = "\x16T\r";
        private const int ReadTime = 2000; // ms

        private SerialPort port;

        public BarcodeReader(HardwareConfiguration configuration)
        {
            port = new SerialPort(configuration.BarcodeReaderSerialPort, configuration.BarcodeReaderSerialPortSpeed, Parity.None, 8, StopBits.One);
            port.ReadTimeout = ReadTime;
        }

        public void Open()
        {
            port.Open();
        }

        public void Close()
        {
            port.Close();
        }

        /// <summary>
        /// The barcode of the chip in the reader, or null when none is read within ReadTime.
        /// </summary>
        public string GetBarcode()
        {
            port.DiscardInBuffer();
            port.Write(Trigger);
            try
            {
                return port.ReadLine().Trim();
            }
            catch (TimeoutException)
            {
                return null;
            }
        }
    }
}
