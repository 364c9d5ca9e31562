/*
 * Checks each updater command-line verb by running the real program through Updater in a throwaway
 * folder. Files are staged under relative names, the verb is run, and the exit code, files,
 * captured output and Mono registry are inspected. Success is exit code 0. A failed or malformed
 * command is expected to give 2, print a message and set SoftwareUpdateError to "1" under the boot
 * loader key.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class UpdaterCommandTests
    {
        [Fact]
        public void CopyFileOverwritesAReadOnlyTarget()
        {
            using (Updater u = new Updater())
            {
                File.WriteAllText(u.PathOf("a.txt"), "new");
                File.WriteAllText(u.PathOf("b.txt"), "old");
                // copyfile must still replace the content of a read-only target.
                File.SetAttributes(u.PathOf("b.txt"), FileAttributes.ReadOnly);
                Assert.Equal(0, u.Run("copyfile", "a.txt", "b.txt"));
                Assert.Equal("new", File.ReadAllText(u.PathOf("b.txt")));
            }
        }

        [Fact]
        public void CopyDirCopiesSubfoldersAndOverwrites()
        {
            using (Updater u = new Updater())
            {
                Directory.CreateDirectory(u.PathOf("src/sub"));
                File.WriteAllText(u.PathOf("src/sub/x.txt"), "x");
                File.WriteAllText(u.PathOf("src/y.txt"), "y2");
                Directory.CreateDirectory(u.PathOf("dst"));
                // dst already holds y.txt, so the run checks overwriting as well as the recursive
                // copy of sub.
                File.WriteAllText(u.PathOf("dst/y.txt"), "y1");
                Assert.Equal(0, u.Run("copydir", "src", "dst"));
                Assert.Equal("x", File.ReadAllText(u.PathOf("dst/sub/x.txt")));
                Assert.Equal("y2", File.ReadAllText(u.PathOf("dst/y.txt")));
            }
        }

        [Fact]
        public void MoveFileMovesAndFailsOntoAnExistingTarget()
        {
            using (Updater u = new Updater())
            {
                File.WriteAllText(u.PathOf("a.txt"), "a");
                Assert.Equal(0, u.Run("movefile", "a.txt", "b.txt"));
                Assert.False(File.Exists(u.PathOf("a.txt")));
                File.WriteAllText(u.PathOf("c.txt"), "c");
                // b.txt exists from the first move, so this move must fail rather than overwrite
                // it.
                Assert.Equal(2, u.Run("movefile", "c.txt", "b.txt"));
                Assert.Contains("Operation failed (", u.Output);
                Assert.Equal("1", u.BootLoaderValue("SoftwareUpdateError"));
            }
        }

        [Fact]
        public void DeleteFileCreateDirAndDeleteDir()
        {
            using (Updater u = new Updater())
            {
                File.WriteAllText(u.PathOf("a.txt"), "a");
                // deletefile is expected to remove a read-only file too.
                File.SetAttributes(u.PathOf("a.txt"), FileAttributes.ReadOnly);
                Assert.Equal(0, u.Run("deletefile", "a.txt"));
                Assert.False(File.Exists(u.PathOf("a.txt")));
                // createdir makes the nested d/e in one call, and deletedir then removes d with
                // its contents.
                Assert.Equal(0, u.Run("createdir", "d/e"));
                File.WriteAllText(u.PathOf("d/e/f.txt"), "f");
                Assert.Equal(0, u.Run("deletedir", "d"));
                Assert.False(Directory.Exists(u.PathOf("d")));
            }
        }

        [Fact]
        public void MissingArgumentFails()
        {
            using (Updater u = new Updater())
            {
                // copyfile given only a source.
                Assert.Equal(2, u.Run("copyfile", "a.txt"));
                Assert.Contains("Missing arguments", u.Output);
                Assert.Equal("1", u.BootLoaderValue("SoftwareUpdateError"));
            }
        }

        [Fact]
        public void SetKeyWritesStringsAndIntegersAndRefusesOtherTypes()
        {
            using (Updater u = new Updater())
            {
                string type;
                Assert.Equal(0, u.Run("setkey", @"HKEY_LOCAL_MACHINE\SOFTWARE\Test", "Name", "abc", "string"));
                Assert.Equal("abc", u.RegistryValue("LocalMachine", @"SOFTWARE\Test", "Name", out type));
                Assert.Equal("string", type);
                // "integer" is the updater's word for the type; Mono records it as "int".
                Assert.Equal(0, u.Run("setkey", @"HKEY_LOCAL_MACHINE\SOFTWARE\Test", "Count", "42", "integer"));
                Assert.Equal("42", u.RegistryValue("LocalMachine", @"SOFTWARE\Test", "Count", out type));
                Assert.Equal("int", type);
                // Any other type name, here "binary", is refused with exit code 2.
                Assert.Equal(2, u.Run("setkey", @"HKEY_LOCAL_MACHINE\SOFTWARE\Test", "X", "1", "binary"));
                Assert.Contains("Invalid arguments", u.Output);
            }
        }

        [Fact]
        public void FixBatRegistersTheCmdHandler()
        {
            using (Updater u = new Updater())
            {
                string type;
                Assert.Equal(0, u.Run("fixbat"));
                // The key's default value has an empty name.
                Assert.Contains("cmd.exe", u.RegistryValue("ClassesRoot", @"cmdfile\Shell\Open\Command", "", out type));
                // regflush is checked only for a zero exit code.
                Assert.Equal(0, u.Run("regflush"));
            }
        }

        [Fact]
        public void RebootIsRequested()
        {
            using (Updater u = new Updater())
            {
                Assert.Equal(0, u.Run("reboot"));
                Assert.Contains("reboot requested", u.Output);
            }
        }
    }
}
