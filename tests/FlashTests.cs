/*
 * Runs the firmware updater against a simulated boot loader on a pseudo-terminal pair, once for a
 * full flash and once for a board that never answers, then checks BootInterface's reply parsing
 * with canned bytes. BootLoader starts socat and the Python boot-loader process and puts the
 * preload shim in the updater's environment; it uses the updater's folder, so it is created after
 * the Updater and disposed before it. DataRecord builds each HEX data record and notes every word
 * in it, so the words the boot loader wrote can be compared with those the file held.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FirmwareInterface;
using Xunit;

namespace Tests
{
    public class FlashTests
    {
        /// <summary>
        /// The boot-loader stand-in (stubs/bootloader.py) on a socat pty pair whose other end is COM7 in
        /// the updater's folder, and the pty shim for the updater; both processes end on Dispose.
        /// </summary>
        class BootLoader : IDisposable
        {
            readonly Process link, device;
            public readonly string WordsFile;

            public BootLoader(Updater u, bool silent)
            {
                // The device process opens this link; COM7 in the updater's folder is the other
                // end, matching port number 7 given to the updater.
                string pty = u.PathOf("bootloader.pty");
                WordsFile = u.PathOf("programmed.txt");
                link = Start("socat", "pty,raw,echo=0,link=" + u.PathOf("COM7") + " pty,raw,echo=0,link=" + pty);
                // socat creates the links while running, so this waits up to 100 × 50 ms = 5 s for
                // the link before the device process is started on it.
                for (int i = 0; i < 100 && !File.Exists(pty); i++)
                    Thread.Sleep(50);
                DirectoryInfo root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Walks up from the test binaries' folder until one holds stubs/bootloader.py.
                while (!File.Exists(Path.Combine(root.FullName, "stubs", "bootloader.py")))
                    root = root.Parent;
                device = Start("python3", Path.Combine(root.FullName, "stubs", "bootloader.py") + " " + pty + " "
                    + WordsFile + (silent ? " --silent" : ""));
                // The updater is started with this library preloaded from the test binaries'
                // folder.
                u.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libptyshim.so");
            }

            static Process Start(string program, string arguments)
            {
                ProcessStartInfo info = new ProcessStartInfo(program, arguments);
                info.UseShellExecute = false;
                // The helpers' output goes to a pipe rather than into the test run's console.
                info.RedirectStandardOutput = true;
                return Process.Start(info);
            }

            public void Dispose()
            {
                // The device goes first, then the link it talks through; each is killed only if
                // still running, then waited for and disposed.
                foreach (Process p in new[] { device, link })
                {
                    if (!p.HasExited)
                        p.Kill();
                    p.WaitForExit();
                    p.Dispose();
                }
            }
        }

        /// <summary>A data record of count words at address (plus base), each kept in words.</summary>
        static string DataRecord(IDictionary<uint, ushort> words, uint baseAddress, uint address, int count)
        {
            List<byte> data = new List<byte>();
            for (uint i = 0; i < count; i++)
            {
                // The word is derived from its full address, recorded under that address, then
                // appended high byte first.
                ushort word = (ushort)((baseAddress + address + i) * 40503 >> 3);
                words[baseAddress + address + i] = word;
                data.Add((byte)(word >> 8));
                data.Add((byte)word);
            }
            // The record's own address leaves out the base, which an extended-address record
            // before it supplies.
            return HexFileTests.Record(0, address, data.ToArray());
        }

        [Fact]
        public void FlashProgramsEveryWordOfTheHexFile()
        {
            using (Updater u = new Updater())
            using (BootLoader board = new BootLoader(u, false))
            {
                // Boot table: key 08AA, 8 reserved words, entry point, a block of 2 words, end (words LSB first).
                File.WriteAllText(u.PathOf("boot.txt"), "AA 08 00 00 00 00 00 00 00 00 00 00 00 00 00 00\n"
                    + "00 00 3F 00 00 80 02 00 00 00 00 80 01 00 02 00\n00 00\n");
                // 520 words from 0 in two blocks, the first block's record at 8 last, then 4 words at 0x300000.
                SortedDictionary<uint, ushort> words = new SortedDictionary<uint, ushort>();
                StringBuilder hex = new StringBuilder();
                // 65 records of 8 words at 0, 8 and so on to 512; the sort key 505 for address 8
                // places that record after the one at 504 and before the one at 512.
                foreach (uint address in Enumerable.Range(0, 65).Select(i => (uint)i * 8).OrderBy(a => a == 8 ? 505 : a))
                    hex.AppendLine(DataRecord(words, 0, address, 8));
                // Record type 4 sets the upper address bits, so the next record's address 0 lands
                // at the 0x300000 base passed to DataRecord.
                hex.AppendLine(HexFileTests.Record(4, 0, 0x00, 0x30));
                hex.AppendLine(DataRecord(words, 0x300000, 0, 4));
                // The type 1 record ends the file.
                hex.AppendLine(HexFileTests.Record(1, 0));
                File.WriteAllText(u.PathOf("fw.hex"), hex.ToString());

                // Exit code 0 means success; the arguments are the baud rate, port number 7 for
                // COM7, the boot table and the HEX file.
                Assert.Equal(0, u.Run("flash", "115200", "7", "boot.txt", "fw.hex"));
                Assert.Contains("Flash update success", u.Output);
                Assert.Equal("1", u.BootLoaderValue("LastFirmwareUpdateOK"));
                Assert.Equal("0", u.BootLoaderValue("Progress"));
                // SortedDictionary yields the expected words in address order, one "address word"
                // line each in hex, which must match the programmed file line for line.
                Assert.Equal(words.Select(w => w.Key.ToString("X8") + " " + w.Value.ToString("X4")), File.ReadAllLines(board.WordsFile));
            }
        }

        [Fact]
        public void FlashFailsWhenTheBoardNeverLocksAutoBaud()
        {
            using (Updater u = new Updater())
            using (BootLoader board = new BootLoader(u, true))
            {
                File.WriteAllText(u.PathOf("boot.txt"), "AA 08\n");
                File.WriteAllText(u.PathOf("fw.hex"), HexFileTests.Record(1, 0) + "\n");
                // A silent board must give exit code 2 and the auto-baud exception's name in the
                // output.
                Assert.Equal(2, u.Run("flash", "115200", "7", "boot.txt", "fw.hex"));
                Assert.Contains("AutoBaudLockException", u.Output);
                Assert.Equal("0", u.BootLoaderValue("LastFirmwareUpdateOK"));
            }
        }

        /// <summary>A board whose replies are given bytes, read in order.</summary>
        class RepliesBoard : BootInterface
        {
            readonly Queue<byte> replies;

            public RepliesBoard(params byte[] replies)
            {
                this.replies = new Queue<byte>(replies);
            }

            public override byte ReadByte()
            {
                // Queue.Dequeue throws once the given bytes run out, so reading past them fails
                // the test.
                return replies.Dequeue();
            }

            public override bool HasReceivedBytes()
            {
                return replies.Count > 0;
            }
        }

        [Fact]
        public void KernelReplyOtherThanSuccessThrowsWithItsCode()
        {
            // Echo acknowledged byte by byte (FF FF FF), then the reply 1F 23 <status> <code>.
            BootInterfaceCommandException e = Assert.Throws<BootInterfaceCommandException>(
                () => new RepliesBoard(0xFF, 0xFF, 0xFF, 0x1F, 0x23, 0x01, 0x07).VerifyEcho());
            Assert.Equal(BootInterface.BootCommandResponse.Error, e.Response);
            Assert.Equal(7, e.ErrorCode);
            e = Assert.Throws<BootInterfaceCommandException>(
                () => new RepliesBoard(0xFF, 0xFF, 0xFF, 0x1F, 0x10).VerifyEcho());
            Assert.Equal(BootInterface.BootCommandResponse.CommunicationError, e.Response);
            // FF followed by 00 must raise UnexceptedResponseException rather than a command
            // exception.
            Assert.Throws<UnexceptedResponseException>(() => new RepliesBoard(0xFF, 0x00).VerifyEcho());
        }
    }
}
