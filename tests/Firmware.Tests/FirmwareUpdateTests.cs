using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ionic.Zip;
using Xunit;

namespace Firmware.Tests
{
    /// <summary>
    /// Firmware packages copied into the board's folder as the file fw_update, on one board; each
    /// test starts and ends at the main menu.
    /// </summary>
    public class FirmwareUpdateTests : IClassFixture<FirmwareUpdateTests.UpdateBoard>
    {
        public class UpdateBoard : Board
        {
            public UpdateBoard()
            {
                // Each test expects the main menu, so the fixture waits for the first prompt.
                Expect("cmd> ", 120);
            }
        }

        static readonly string Build = Path.Combine(Board.Top, "001_ZallaNex", "bin", "Debug", "net48");
        /// <summary>
        /// Set as every entry's time, so a matching write time on an installed file shows it came
        /// from the package. Six seconds is even, so the 2-second resolution of zip times keeps it
        /// exact.
        /// </summary>
        static readonly DateTime Stamp = new DateTime(2020, 2, 3, 4, 5, 6);
        readonly Board board;

        public FirmwareUpdateTests(UpdateBoard board)
        {
            this.board = board;
        }

        string RunFile(string name)
        {
            return Path.Combine(board.Run, name);
        }

        /// <summary>A firmware package: FirmwareInfo.xml naming the firmware, then the entries given.</summary>
        static byte[] Package(string name, params Tuple<string, byte[]>[] entries)
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("FirmwareInfo.xml", Encoding.ASCII.GetBytes("<FirmwareInfo><Name>" + name + "</Name><Version>1.0.1</Version></FirmwareInfo>"));
                foreach (Tuple<string, byte[]> e in entries)
                {
                    ZipEntry entry = zip.AddEntry(e.Item1, e.Item2);
                    // Entries are stored uncompressed, so their names and data appear verbatim in
                    // the saved archive, where Patch can alter them; each entry's check sum still
                    // covers the unpatched data.
                    entry.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                    entry.LastModified = Stamp;
                }
                MemoryStream package = new MemoryStream();
                zip.Save(package);
                return package.ToArray();
            }
        }

        static Tuple<string, byte[]> Entry(string name, byte[] content)
        {
            return Tuple.Create(name, content);
        }

        static Tuple<string, byte[]> Built(string name, string file)
        {
            return Tuple.Create(name, File.ReadAllBytes(Path.Combine(Build, file)));
        }

        /// <summary>Replaces every occurrence of a text in the package's bytes by another of the same length.</summary>
        static byte[] Patch(byte[] package, string text, string by)
        {
            // Both texts must have the same length: a shorter replacement leaves the end of the
            // match, and a longer one overwrites the following bytes or runs past the array. The
            // array is changed in place and returned.
            byte[] from = Encoding.ASCII.GetBytes(text), to = Encoding.ASCII.GetBytes(by);
            for (int i = 0; i + from.Length <= package.Length; i++)
                if (Enumerable.Range(0, from.Length).All(k => package[i + k] == from[k]))
                    to.CopyTo(package, i);
            return package;
        }

        /// <summary>Waits up to 10 s for the firmware to end its work on the package.</summary>
        static void WaitFor(Func<bool> done)
        {
            // 100 polls of 100 ms give the 10 s; the final check runs once more after the last
            // sleep.
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
        }

        string Status()
        {
            return File.Exists(RunFile("firmware.xml")) ? File.ReadAllText(RunFile("firmware.xml")) : "";
        }

        string[] OldFiles()
        {
            // The firmware keeps each replaced file under its name plus ___ until the new firmware
            // has started; none may remain after any test.
            return Directory.GetFiles(board.Run, "*___", SearchOption.AllDirectories);
        }

        [Fact]
        public void PackageCopiedIntoTheFolderIsInstalledAndStartsAfterTheReboot()
        {
            // Removed first, so the OK status read after the reboot comes from this installation.
            File.Delete(RunFile("firmware.xml"));
            File.WriteAllBytes(RunFile("fw_update"), Package("GarlaTia",
                Built("GarlaTia.exe", "GarlaTia.exe"), Built("dll/Ionic.Zip.CF.dll", "DotNetZip.dll")));

            board.Expect("New firmware uploaded.  Installing ...", 30);
            board.Expect("New firmware successfully installed. Rebooting device ...", 30);
            Assert.False(File.Exists(RunFile("fw_update")));
            Assert.True(File.Exists(RunFile("GarlaTia.exe___")));
            Assert.True(File.Exists(RunFile("dll/Ionic.Zip.CF.dll___")));

            // The next start runs the files of the package, and takes them as installed.
            Assert.Contains("Firmware : GarlaTia", board.Expect("cmd> ", 120));
            Assert.Equal(Stamp, File.GetLastWriteTime(RunFile("GarlaTia.exe")));
            Assert.Equal(Stamp, File.GetLastWriteTime(RunFile("dll/Ionic.Zip.CF.dll")));
            Assert.Contains("<Status>OK</Status>", File.ReadAllText(RunFile("firmware.xml")));
            Assert.Empty(OldFiles());
        }

        [Fact]
        public void PackageOfAnotherFirmwareIsRefusedAndDeleted()
        {
            DateTime exe = File.GetLastWriteTime(RunFile("GarlaTia.exe"));
            File.WriteAllBytes(RunFile("fw_update"), Package("OtherFirmware", Built("GarlaTia.exe", "GarlaTia.exe")));

            board.Expect("Invalid firmware detected. Update aborted !", 30);
            WaitFor(() => Status().Contains("<Status>Invalid firmware detected</Status>"));
            Assert.False(File.Exists(RunFile("fw_update")));
            Assert.Equal(exe, File.GetLastWriteTime(RunFile("GarlaTia.exe")));
            Assert.Empty(OldFiles());
        }

        [Fact]
        public void EntryOutsideTheFolderRefusesThePackage()
        {
            DateTime exe = File.GetLastWriteTime(RunFile("GarlaTia.exe"));
            string outside = Path.GetFileName(board.Run) + ".outside";
            byte[] package = Package("GarlaTia", Built("GarlaTia.exe", "GarlaTia.exe"), Entry("XX/" + outside, new byte[] { 1 }));
            // The ../ goes in only after saving; every occurrence is replaced, in the local header
            // and the central directory alike. The name becomes "../<folder>.outside", a file
            // beside the board's folder.
            File.WriteAllBytes(RunFile("fw_update"), Patch(package, "XX/", "../"));

            board.Expect("Firmware update failed (Invalid file name in firmware archive)", 30);
            WaitFor(() => !File.Exists(RunFile("fw_update")));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(board.Run), outside)));
            Assert.Equal(exe, File.GetLastWriteTime(RunFile("GarlaTia.exe")));
            Assert.Empty(OldFiles());
        }

        [Fact]
        public void FailedInstallationRestoresTheOldFiles()
        {
            byte[] pdb = File.ReadAllBytes(RunFile("GarlaTia.pdb")), standin = File.ReadAllBytes(RunFile("Board.Standin.pdb"));
            // The second entry's data is damaged: its check sum no longer matches.
            byte[] package = Package("GarlaTia", Entry("GarlaTia.pdb", Encoding.ASCII.GetBytes("new symbols")),
                Entry("Board.Standin.pdb", Encoding.ASCII.GetBytes("new stand-in symbols")));
            // Both texts are 12 characters, so only the data changes, and the stored check sum no
            // longer fits it.
            File.WriteAllBytes(RunFile("fw_update"), Patch(package, "new stand-in", "bad stand-in"));

            // Only the prefix is fixed here; the status file records the reason as (Exception).
            board.Expect("Firmware update failed (", 30);
            WaitFor(() => !File.Exists(RunFile("fw_update")));
            // The first entry was valid, yet its old file must come back too.
            Assert.Equal(pdb, File.ReadAllBytes(RunFile("GarlaTia.pdb")));
            Assert.Equal(standin, File.ReadAllBytes(RunFile("Board.Standin.pdb")));
            Assert.Empty(OldFiles());
            Assert.Contains("<Status>Firmware update failed (Exception)</Status>", Status());
        }
    }
}
