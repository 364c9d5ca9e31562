/*
 * Runs a bootloader protocol on top of byte read and write primitives that a subclass overrides;
 * the base versions do nothing, and ReadByte returns 0. Commands are framed as 0x1F, 0x23 and then
 * the command byte. In that frame each byte must be answered with 0xFF, while raw words and
 * boot-file bytes must be echoed back unchanged. Responses come back framed the same way, followed
 * by a status byte and a code byte. Program chains Prepare, then Load and Program for each HexFile
 * block. It updates Progress and raises ProgramProgressUpdated as it goes.
 */
using System;
using System.Threading;

namespace FirmwareInterface
{
    public class BootInterface
    {
        /// <summary>
        /// Each value is sent as the third byte of the command frame in WriteCommand.
        /// </summary>
        public enum BootCommand
        {
            Prepare = 0xF0,
            Program = 0x0F,
            Load = 0x33,
            ToggleTest = 0x85,
            Echo = 0x18
        }

        /// <summary>
        /// Only Success and Error are derived from the status byte. CommunicationError means the
        /// response header did not match, and Continue is the per-byte acknowledgement that
        /// VerifiedWriteByte expects.
        /// </summary>
        public enum BootCommandResponse
        {
            Success = 0x10,
            Error = 0x01,
            CommunicationError = 0x02,
            Continue = 0xFF
        }

        /// <summary>
        /// The code byte that follows the status in the last response whose header matched; it is
        /// passed into BootInterfaceCommandException.
        /// </summary>
        protected byte lastResponseCode;
        
        /// <summary>
        /// Runs from 0 to 100 during Program: it is 10 once Prepare succeeds and 100 after the last
        /// block.
        /// </summary>
        public int Progress = 0;

        #region Public Functions
        public BootInterface()
        {
        }

        public virtual void Boot(int mode)
        {
        }

        public virtual void Open()
        {
        }

        public virtual void Close()
        {
        }

        public virtual void Purge()
        {
        }
        public virtual void SetReadTimeout(int timeout)
        {
        }


        #endregion

        #region Primitives Read/Write

        public virtual void WriteByte(byte c)
        {
        }

        public virtual byte ReadByte()
        {
            return 0;
        }

        public virtual bool HasReceivedBytes()
        {
            return false;
        }

        /// <summary>
        /// Sends the low byte first, and each byte must be echoed. For example, 0x08AA goes out as
        /// 0xAA and then 0x08.
        /// </summary>
        public void WriteWord(UInt16 word)
        {
            byte val;

            val = (byte)(word & 0xFF);
            WriteByte(val);
            if (ReadByte() != val)
                throw new UnexceptedResponseException();

            val = (byte)((word >> 8) & 0xFF);
            WriteByte(val);
            if (ReadByte() != val)
                throw new UnexceptedResponseException();
        }

        /// <summary>
        /// Sends the high 16 bits first, each half through WriteWord, so 0x12345678 goes out as
        /// 0x34, 0x12, 0x78, 0x56.
        /// </summary>
        public void WriteAddress(UInt32 address)
        {
            UInt16 val;

            val = (UInt16)((address >> 16) & 0xFFFF);
            WriteWord(val);

            val = (UInt16)(address & 0xFFFF);
            WriteWord(val);
        }
        #endregion

        /// <summary>
        /// Sends 0x61 and waits up to 500 ms for it to come back. A timeout leaves readByte at 0,
        /// so it counts as a mismatch, and the 11th failed attempt throws. After a lock, later
        /// reads wait up to 2000 ms.
        /// </summary>
        public void AutoBaudLock()
        {
            int timeoutCount = 0;
            byte autobaud = 0x61; 

            SetReadTimeout(500); 
            while (true)
            {
                timeoutCount++;
                WriteByte(autobaud);
				byte readByte = 0x00;

				try
				{
				    readByte = ReadByte();
				}
				catch (TimeoutException)
				{
				}

                if (readByte != autobaud)
                {
                    if (timeoutCount > 10)
                        throw new AutoBaudLockException();
                }
                else
                {
                    break;
                }
            }

            SetReadTimeout(2000);
        }

        /// <summary>
        /// Sends 0x8AA, then eight words of 0x101, then the address, all checked by echo through
        /// WriteWord.
        /// </summary>
        public void WriteEntryAddress(UInt32 entryAddress)
        {
            WriteWord(0x8AA);

            for (int i = 0; i < 8; i++)
                WriteWord(0x101);

            WriteAddress(entryAddress);

        }
        
        public void WriteBootHexFile(BootHexFile h)
        {
            byte readByte;
            for (int i = 0; i < h.Data.Length; i++)
            {
                WriteByte(h.Data[i]);
                readByte = ReadByte();
                if (readByte != h.Data[i])
                    throw new UnexceptedResponseException();
            }
        }


        /// <summary>
        /// A header mismatch returns at once, without reading the status or code bytes, and leaves
        /// lastResponseCode unchanged. Any status other than 0x10 is reported as Error.
        /// </summary>
        public virtual BootCommandResponse ReadResponse()
        {
            byte readByte;

            readByte = ReadByte();
            if (readByte != 0x1F)
                return BootCommandResponse.CommunicationError;

            readByte = ReadByte();
            if (readByte != 0x23)
                return BootCommandResponse.CommunicationError;

            readByte = ReadByte();
			lastResponseCode = ReadByte();
            if (readByte == (byte)BootCommandResponse.Success)
            {
                return BootCommandResponse.Success;
            }
            else
            {
                return BootCommandResponse.Error;
            }
        }

        /// <summary>
        /// Expects the 0xFF acknowledgement rather than an echo of the byte sent.
        /// </summary>
        private void VerifiedWriteByte(byte c)
        {
            WriteByte(c);
            byte readByte = ReadByte();
            if (readByte != (byte)BootCommandResponse.Continue)
                throw new UnexceptedResponseException(); 
        }

        public virtual void WriteCommand(BootCommand command)
        {
            VerifiedWriteByte(0x1F); 
            VerifiedWriteByte(0x23); 
            VerifiedWriteByte((byte)command); 
        }

        /// <summary>
        /// Only the low 16 bits of length are sent. Every element of data follows as an echoed,
        /// low-byte-first word.
        /// </summary>
        public void WriteProgramBlock(UInt16[] data, UInt32 loadAddress, UInt32 length)
        {
            WriteWord((UInt16)length);
            WriteAddress(loadAddress);
            
            // Do not use sub-systems writeHexFile for firmware loading. 
            // This algo MUST respect the 'HalfWord Writing'
            for (int i = 0; i < data.Length; i++)
                WriteWord(data[i]);
        }
        
        /// <summary>
        /// A zero length word follows the last block.
        /// </summary>
        public void WriteEndProgramBlock()
		{
			WriteWord(0);
		}

        public void WriteHexFileProgram(HexFile file)
        {
            foreach (HexFileBlock b in file.Blocks)
            {
                WriteProgramBlock(b.Data, b.StartAddress, b.BlockLength);
				// Pauses 500 ms after each block before sending the next.
				Thread.Sleep(500);
            }
			WriteEndProgramBlock();
        }
        
        /// <summary>
        /// Polls once per second and only checks that a byte is waiting, without reading it. A
        /// timeout can therefore be noticed up to about a second late.
        /// </summary>
        public void WaitForResponse(int maxTimeInSeconds)
        {
            DateTime t0 = DateTime.Now;
            while (true)
            {
                if (HasReceivedBytes()) 
                    break;
                if ((DateTime.Now - t0).TotalSeconds > maxTimeInSeconds)
                    throw new TimeoutBootInterfaceException();
                Thread.Sleep(1000);
            }
        }

		public void VerifyEcho()
		{
			WriteCommand(BootCommand.Echo);
			WaitForResponse(2);
			BootCommandResponse response = ReadResponse();
			if (response != BootCommandResponse.Success)
				throw new BootInterfaceCommandException(response, lastResponseCode);	
		}
        
		public event EventHandler ProgramProgressUpdated;
        /// <summary>
        /// With 4 blocks, Progress becomes 10 + 1*90/4 = 32 after the first block (integer
        /// division), then 55, 77 and 100. With no blocks the loop and its division never run.
        /// </summary>
        public void Program(HexFile file)
		{
			Progress = 0;
			int passed = 0;
			int total = file.Blocks.Count;
			WriteCommand(BootCommand.Prepare);
			// Prepare may take up to 180 s to answer.
			WaitForResponse(180);
			
			BootCommandResponse response = ReadResponse();
			if (response != BootCommandResponse.Success)
				throw new BootInterfaceCommandException(response, lastResponseCode);
				
			Progress = 10;
			if (ProgramProgressUpdated != null)
				ProgramProgressUpdated(this, EventArgs.Empty);
			
            foreach (HexFileBlock b in file.Blocks)
            {
                WriteCommand(BootCommand.Load);
                // Sends the start address big-endian in four bytes, then the low 16 bits of the
                // length, also big-endian.
                VerifiedWriteByte((byte)((b.StartAddress >> 24) & 0xFF));
                VerifiedWriteByte((byte)((b.StartAddress >> 16) & 0xFF));
                VerifiedWriteByte((byte)((b.StartAddress >> 8) & 0xFF));
                VerifiedWriteByte((byte)(b.StartAddress & 0xFF));
                VerifiedWriteByte((byte)((b.BlockLength >> 8) & 0xFF));
                VerifiedWriteByte((byte)(b.BlockLength & 0xFF));
                ushort[] data = b.Data;
                // Data words go high byte first, unlike WriteWord. Only the first BlockLength
                // words of the 512-word buffer are sent.
                for (int i = 0; i < b.BlockLength; i++)
                {
                    VerifiedWriteByte((byte)((data[i] >> 8) & 0xFF));
                    VerifiedWriteByte((byte)(data[i] & 0xFF));
                }
                // A trailing four-byte address of zero closes the Load frame.
                uint address = 0;
                VerifiedWriteByte((byte)((address >> 24) & 0xFF));
                VerifiedWriteByte((byte)((address >> 16) & 0xFF));
                VerifiedWriteByte((byte)((address >> 8) & 0xFF));
                VerifiedWriteByte((byte)(address & 0xFF));
				
				// Load must answer within 10 s and Program within 60 s, or
				// TimeoutBootInterfaceException is thrown.
				WaitForResponse(10);
				response = ReadResponse();
				if (response != BootCommandResponse.Success)
					throw new BootInterfaceCommandException(response, lastResponseCode);
				
				WriteCommand(BootCommand.Program);
				WaitForResponse(60);
				response = ReadResponse();
				if (response != BootCommandResponse.Success)
					throw new BootInterfaceCommandException(response, lastResponseCode);
				
				passed++;	
				Progress = 10 + passed*90/total;
				if (ProgramProgressUpdated != null)
					ProgramProgressUpdated(this, EventArgs.Empty);
            }
        }

    }

}
