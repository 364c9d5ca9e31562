/*
 * Parses a HEX-record text file into blocks of 16-bit words for BootInterface to send. Load
 * decodes each ":" record and pairs its data bytes into big-endian words. It places the words at
 * word addresses, which are the record address plus the word index plus a base set by type 4
 * records. GetBlock finds or creates the HexFileBlock whose 512-word window holds an address, and
 * AppendData fills it. StartAddress and EndAddress track the lowest and highest word addresses
 * seen.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FirmwareInterface
{
    public class HexFile
    {
        public uint StartAddress, EndAddress;
        public List<HexFileBlock> Blocks = new List<HexFileBlock>();

        private HexFile()
        {
            // Starting at uint.MaxValue lets Math.Min take the first data address; a file with no
            // data records leaves it there.
            StartAddress = uint.MaxValue;
            EndAddress = 0;
        }

        #region ASCII decoding

        /// <summary>
        /// Accepts either letter case, so 'B' and 'b' both give 11.
        /// </summary>
        public static uint ParseHex(char c)
        {
            if (c >= '0' && c <= '9')
                return (uint)(c - '0');

            c = Char.ToLower(c);
            return (uint)(c - 'a' + 10);
        }
        /// <summary>
        /// Reads two characters as one byte; "3F" at position gives 63.
        /// </summary>
        public static uint ParseByte(String s, int position)
        {
            return (ParseHex(s[position]) * 16 + ParseHex(s[position + 1]));
        }
        /// <summary>
        /// Big-endian: "1234" gives 0x1234.
        /// </summary>
        public static uint ParseUInt16(String s, int position)
        {
            return (ParseByte(s, position) << 8 | ParseByte(s, position + 2));
        }
        public static uint ParseUInt32(String s, int position)
        {
            return (ParseByte(s, position) << 24 |
                    ParseByte(s, position + 2) << 16 |
                    ParseByte(s, position + 4) << 8 |
                    ParseByte(s, position + 6));
        }
        #endregion

        /// <summary>
        /// Returns the first block whose window [start, start + MaxBlockSize) holds the address.
        /// Otherwise it adds a block that starts exactly at that address, so block starts follow
        /// the data rather than any fixed alignment.
        /// </summary>
        public HexFileBlock GetBlock(uint address)
        {
            /* Find a block which can contains the given address */
            foreach (HexFileBlock b in Blocks)
            {
                if (b.CanContainsAddress(address))
                    return b;
            }

            // We haven't found any corresponding block, we add a new one 
            HexFileBlock newBlock = new HexFileBlock(address);
            Blocks.Add(newBlock);
            return newBlock;
        }

        public static HexFile Load(String path)
        {
            HexFile result = new HexFile();
            bool EOF = false;
            uint binaryBaseAddress = 0;
            // The length byte is at most 255, so a record yields at most 127 words and always
            // fits.
            ushort[] data = new ushort[256];
            
            using (StreamReader r = new StreamReader(path))
            {
                while (!r.EndOfStream && !EOF)
                {
                    String line = r.ReadLine();

                    // Decode format: ":LLAAAATT........CC"
                    if (!string.IsNullOrEmpty(line))
                        if (line[0] == ':')
                        {
                            // LL starts at character 1, AAAA at 3, TT at 7, and data at 9. The
                            // checksum is not read.
                            uint length = ParseByte(line, 1);
                            uint address = ParseUInt16(line, 3);
                            uint type = ParseByte(line, 7);
                            

                            // Each word takes four characters, high byte first, so "1234" becomes
                            // 0x1234. An odd final byte is dropped because length/2 rounds down.
                            for (int i = 0; i < length/2; i++)
                                data[i] = (ushort)(ParseByte(line, 9 + i*4) * 256 + ParseByte(line, 9 + i*4 + 2));
							
                            switch (type)
                            {
                                case 0:
                                    // We can append data
                                    for (uint i = 0; i < length/2; )
                                    {
                                        HexFileBlock b = result.GetBlock(address + i + binaryBaseAddress);
                                        i += b.AppendData(address + binaryBaseAddress + i, data, i, (length / 2) - i);
                                    }
                                    result.StartAddress = Math.Min(result.StartAddress, address + binaryBaseAddress);
                                    // Addresses advance in words, so the record's end is its
                                    // address plus its word count.
                                    result.EndAddress = Math.Max(result.EndAddress, address + binaryBaseAddress + length / 2);
                                    break;
                                case 1: // EOF
                                    // Stops the read loop, so lines after the end-of-file record
                                    // are ignored.
                                    EOF = true;
                                    break;

                                case 4:
                                    // Extended Linear Address
                                    binaryBaseAddress = (uint)(data[0] << 16);
                                    break;

                                default:
                                    throw new HexParserException();

                            }
                        }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Holds up to MaxBlockSize words starting at a word address. Data is always full size, and
    /// BlockLength tells how much of it is in use.
    /// </summary>
    public class HexFileBlock
    { 
        public ushort[] Data;
        private uint startAddress;
        private uint blockLength;

        public uint StartAddress
        {
            get
            {
                return startAddress;
            }
        }

        public uint EndAddress
        {
            get
            {
                // Exclusive: one past the last word in use.
                return startAddress + blockLength;
            }
        }

        public uint BlockLength
        {
            get
            {
                return blockLength;
            }
        }


        public HexFileBlock(uint startAddress)
        {
            Data = new ushort[HexFileBlock.MaxBlockSize];
            this.startAddress = startAddress;
            this.blockLength = 0;
        }

        /// <summary>
        /// Sets both the buffer size of each new block and the window tested by CanContainsAddress.
        /// </summary>
        public static int MaxBlockSize = 512;
        
        public bool CanContainsAddress(uint address)
        {
            return ((address >= startAddress) && address < (startAddress + MaxBlockSize));
        }

        public uint AppendData(uint address, ushort[] data, uint startData, uint dataLength)
        {
            // Copies the smaller of the words left and the room up to the window's end. This
            // relies on address being at least startAddress, which GetBlock ensures through
            // CanContainsAddress.
            uint transferedLength = (uint)Math.Min(dataLength, startAddress + MaxBlockSize - address);
            Array.Copy(data, (int)startData, Data, (int)(address - startAddress), (int)transferedLength);
			// The furthest word written so far sets the length, whatever the order of the writes.
			blockLength = Math.Max(blockLength, address - startAddress + transferedLength);
            return transferedLength;
        }
    }
}
