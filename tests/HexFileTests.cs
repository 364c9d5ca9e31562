/*
 * Checks two loaders: one reads Intel-HEX records into blocks of 16-bit words, the other reads
 * plain hex bytes. Each test writes its input to a temporary file, which Dispose deletes after the
 * test. Record builds every line with a correct checksum, so a test fails only on the condition it
 * means to check.
 */
using System.IO;
using System.Linq;
using FirmwareInterface;
using Xunit;

namespace Tests
{
    public class HexFileTests : System.IDisposable
    {
        readonly string file = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(file);
        }

        /// <summary>An Intel-HEX record ":LLAAAATT<data>CC".</summary>
        internal static string Record(int type, uint address, params byte[] data)
        {
            // The header holds the data length, then the address high byte, the address low byte
            // and the record type. The casts keep only the low 16 bits of the address.
            byte[] head = { (byte)data.Length, (byte)(address >> 8), (byte)address, (byte)type };
            // The checksum byte is the two's complement of the sum of all bytes. For Record(0,
            // 0x0004, 0x00, 0x04) the sum is 2+4+4 = 10, so the checksum is 0xF6 and the line is
            // ":020004000004F6".
            int sum = head.Concat(data).Sum(b => b);
            return ":" + string.Concat(head.Concat(data).Select(b => b.ToString("X2"))) + ((byte)-sum).ToString("X2");
        }

        [Fact]
        public void LoadGroupsBigEndianWordsInto512WordBlocksUntilEof()
        {
            File.WriteAllLines(file, new[] {
                Record(0, 0x0000, 0x12, 0x34, 0x56, 0x78),
                Record(0, 0x01FE, 0, 1, 0, 2, 0, 3, 0, 4),             // crosses the 512-word window
                Record(0, 0x0010, 0xAB, 0xCD),
                Record(0, 0x0004, 0x00, 0x04),                         // before the records above
                Record(4, 0x0000, 0x00, 0x30),                         // extended linear address
                Record(0, 0x0000, 0xBE, 0xEF),
                Record(1, 0x0000),
                Record(0, 0x1000, 0xFF, 0xFF) });                      // after EOF: not read
            HexFile hex = HexFile.Load(file);

            // Record addresses count words, not bytes, so the four words at 0x1FE spill past word
            // 0x1FF into a second block at 0x200. The extended linear address 0x0030 shifts the
            // next record's address 0 up to 0x300000.
            Assert.Equal(new uint[] { 0, 0x200, 0x300000 }, hex.Blocks.Select(b => b.StartAddress));
            Assert.Equal(new uint[] { 512, 2, 1 }, hex.Blocks.Select(b => b.BlockLength));
            ushort[] first = hex.Blocks[0].Data;
            // Words 2 and 3 were never written and read as 0. Word 4 comes from a record that
            // appeared later in the file than records with higher addresses.
            Assert.Equal(new ushort[] { 0x1234, 0x5678, 0, 0, 4 }, first.Take(5));
            Assert.Equal(0xABCD, first[0x10]);
            Assert.Equal(new ushort[] { 1, 2 }, first.Skip(0x1FE));
            Assert.Equal(new ushort[] { 3, 4 }, hex.Blocks[1].Data.Take(2));
            Assert.Equal(0xBEEF, hex.Blocks[2].Data[0]);
            // The file has no start-address record, so StartAddress stays 0.
            Assert.Equal(0u, hex.StartAddress);
        }

        [Fact]
        public void LoadRefusesAnUnknownRecordType()
        {
            // The first record is valid, so Load fails only on the type-2 record that follows it.
            File.WriteAllLines(file, new[] { Record(0, 0, 1, 2), Record(2, 0, 0x10, 0x00) });
            Assert.Throws<HexParserException>(() => HexFile.Load(file));
        }

        [Fact]
        public void BootHexFileReadsSpacedHexBytes()
        {
            // The lowercase bytes and the empty line check that case does not matter and blank
            // lines are skipped.
            File.WriteAllText(file, "AA 08 00 01\n\nfe 7F\n");
            Assert.Equal(new byte[] { 0xAA, 0x08, 0x00, 0x01, 0xFE, 0x7F }, BootHexFile.Load(file).Data);
        }
    }
}
