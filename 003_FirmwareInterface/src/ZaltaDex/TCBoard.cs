using System;
using System.Text;
using FirmwareInterface;

namespace ZaltaDex
{
    /// <summary>
    /// The thermal cycler's controller board on its serial port (BoardSerialPort at
    /// BoardSerialPortSpeed), with the command timeouts of the hardware configuration.
    /// The board's EEPROM (ee commands) holds 16-bit words at even byte addresses:
    ///   0        magic number (calibration flag), 18225 or 37192 when the board is calibrated;
    ///   2 .. 18  board serial number, ASCII, two characters a word (first in the high byte),
    ///            up to 18 characters, ended by a 0 or 0xFF byte;
    ///   20, 22   heating and cooling current adjust;
    ///   24, 26   heating and cooling ramp-rate adjustment (°C/s);
    /// each adjust stored as 1000 + adjust·1000, so 1000 is no adjustment. An erased word reads
    /// 0xFFFF.
    /// </summary>
    public class TCBoard : MicrocontrollerDevice
    {
        private const int MagicNumberAddress = 0;
        private const int SerialNumberAddress = 2;
        private const int SerialNumberWords = 9;
        private const int HeatingRampRateAddress = 24;
        private const int CoolingRampRateAddress = 26;
        private const ushort MagicNumber = 18225;
        private const ushort OtherMagicNumber = 37192;
        private const ushort ErasedWord = 0xFFFF;

        /// <summary>
        /// The RTS/DTR pattern that starts the board's firmware (94 starts its boot loader,
        /// TCUpdater's flash).
        /// </summary>
        private const int RunMode = 0x55;

        private SerialPortMessageInterface port;

        public TCBoard(HardwareConfiguration configuration)
        {
            port = new SerialPortMessageInterface(configuration.BoardSerialPort, configuration.BoardSerialPortSpeed);
            AddMessageInterface(port);
            MessageHandler.AckTimeout = configuration.AckTimeout;
            MessageHandler.CommandTimeout = configuration.CommandTimeout;
        }

        /// <summary>
        /// Opens the port and resets the board into its firmware; the caller then waits the
        /// configured boot delay before the first command.
        /// </summary>
        public void Boot()
        {
            port.Open();
            port.Reset(RunMode);
        }

        protected override void Cleanup()
        {
            base.Cleanup();
            if (port.SerialPort.IsOpen)
            {
                port.Close();
            }
        }

        private ushort ReadWord(int address)
        {
            BeginEEPROM();
            try
            {
                return ReadEEPROM(address);
            }
            finally
            {
                EndEEPROM();
            }
        }

        private void WriteWords(int address, params ushort[] words)
        {
            BeginEEPROM();
            try
            {
                for (int i = 0; i < words.Length; i++)
                {
                    WriteEEPROM(address + 2 * i, words[i]);
                }
            }
            finally
            {
                EndEEPROM();
            }
        }

        public ushort ReadMagicNumber()
        {
            return ReadWord(MagicNumberAddress);
        }

        public bool HaveMagicNumber()
        {
            ushort magicNumber = ReadMagicNumber();
            return magicNumber == MagicNumber || magicNumber == OtherMagicNumber;
        }

        public void WriteMagicNumber()
        {
            WriteWords(MagicNumberAddress, MagicNumber);
        }

        public string ReadBoardSerialNumber()
        {
            StringBuilder serialNumber = new StringBuilder();
            BeginEEPROM();
            try
            {
                for (int i = 0; i < SerialNumberWords; i++)
                {
                    ushort word = ReadEEPROM(SerialNumberAddress + 2 * i);
                    foreach (int c in new int[] { word >> 8, word & 0xFF })
                    {
                        if (c == 0 || c == 0xFF)
                        {
                            return serialNumber.ToString();
                        }
                        serialNumber.Append((char)c);
                    }
                }
                return serialNumber.ToString();
            }
            finally
            {
                EndEEPROM();
            }
        }

        /// <summary>
        /// Reads the ramp-rate adjustment (°C/s) and applies it to the following SetRampRate
        /// calls. Throws when the words are erased.
        /// </summary>
        public void ReadRampRateAdjustment(ref decimal heating, ref decimal cooling)
        {
            ushort heatingWord;
            ushort coolingWord;
            BeginEEPROM();
            try
            {
                heatingWord = ReadEEPROM(HeatingRampRateAddress);
                coolingWord = ReadEEPROM(CoolingRampRateAddress);
            }
            finally
            {
                EndEEPROM();
            }
            if (heatingWord == ErasedWord || coolingWord == ErasedWord)
            {
                throw new MicrocontrollerDeviceException("No ramp rate adjustment in the EEPROM", null);
            }
            heating = (heatingWord - 1000M) / 1000M;
            cooling = (coolingWord - 1000M) / 1000M;
            SetRampRateDelta(heating, cooling);
        }

        /// <summary>
        /// Stores the ramp-rate adjustment (°C/s) and applies it to the following SetRampRate
        /// calls.
        /// </summary>
        public void WriteRampRateAdjustment(decimal heating, decimal cooling)
        {
            WriteWords(HeatingRampRateAddress, (ushort)(1000M + heating * 1000M), (ushort)(1000M + cooling * 1000M));
            SetRampRateDelta(heating, cooling);
        }
    }
}
