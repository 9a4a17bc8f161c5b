/*
 * Each test asks Update.Check for firmware, BIOS or a driver newer than the version passed, for
 * card 0 or 1. It then compares the result's fields with the served files, or expects null. The
 * fixture server is shared by the class. The constructor points QUAVALOR_UPDATE_SERVER at it
 * before every test, and SimFiles gives each test fresh card state.
 */
using System;
using System.IO;
using Xunit;

namespace QuavaLor.Tests
{
    // Update.Check against the update server's stand-in (stubs/update-server) for the stand-in cards:
    // card 0 SIM-N407SOC-12GD (SSID 4170, BIOS F2), card 1 GV-SIM-R78XTOC-16GD (SSID 2407, PID 747E, BIOS F1).
    public class UpdateTests : IClassFixture<UpdateServer>, IDisposable
    {
        readonly UpdateServer _server;
        readonly SimFiles sim = new SimFiles();

        public void Dispose() => sim.Dispose();

        public UpdateTests(UpdateServer server)
        {
            _server = server;
            // The variable is set per test, so the unreachable-server test's override does not
            // reach later tests.
            Environment.SetEnvironmentVariable("QUAVALOR_UPDATE_SERVER", server.Url);
        }

        static long SizeOf(string file)
        {
            // Size of the local copy of a served file, so FileSize is checked against the real
            // byte count.
            return new FileInfo(Path.Combine(Common.AssemblyDirectory, "update-server", file)).Length;
        }

        [Fact]
        public void FirmwareNewerThanTheCardsIsFoundBySsid()
        {
            var update = Update.Check(Update.Type.Firmware, new GvDisplay(0), "F3");

            const string file = "FileList/vga_files/vga_bios/VGA_FW/SIM_N407SOC_FW.zip";
            Assert.Equal((_server.Url + file, "F5", "F5.zip", "Fan stop below 50 C."),
                         (update.Url, update.Version, update.Name, update.Descriptions));
            Assert.Equal((ulong)SizeOf(file), update.FileSize);
        }

        [Fact]
        public void FirmwareIsFoundBySsidAndPidWhenTheSsidAloneHasNone()
        {
            var update = Update.Check(Update.Type.Firmware, new GvDisplay(1), "F2");

            Assert.Equal((_server.Url + "FileList/vga_files/vga_bios/VGA_FW/SIM_R78XTOC_FW.zip", "F3"), (update.Url, update.Version));
        }

        [Fact]
        public void FirmwareNotNewerThanTheCardsGivesNull()
        {
            // Passing F5, the version the server offers, gives null: an equal version is not
            // newer.
            Assert.Null(Update.Check(Update.Type.Firmware, new GvDisplay(0), "F5"));
        }

        [Fact]
        public void BiosOfAnotherModelIsTheFirstWithAHigherNumber()
        {
            var disp = new GvDisplay(0);
            // The card's own BIOS version is passed, so the result depends only on the served
            // list.
            var update = Update.Check(Update.Type.Bios, disp, disp.info.BiosVersion);

            Assert.Equal((_server.Url + "FileList/vga_files/vga_bios/SIM-N407SOC-12GD/SIM-N407SOC-12GD_F12.zip", "F12",
                          "SIM-N407SOC-12GD_F12.zip", 228UL, "2026/11/20", "Better memory compatibility."),
                         (update.Url, update.Version, update.Name, update.FileSize, update.ReleasedDate, update.Descriptions));
        }

        // the list: F10 (another length), F1 (the card's own), F3, F4a
        [Fact]
        public void BiosOfAGvModelIsTheFirstNewerOfTheSameLength()
        {
            var disp = new GvDisplay(1);
            var update = Update.Check(Update.Type.Bios, disp, disp.info.BiosVersion);

            Assert.Equal((_server.Url + "FileList/vga_files/vga_bios/GV-SIM-R78XTOC-16GD/GV-SIM-R78XTOC-16GD_F3.zip", "F3", 230UL),
                         (update.Url, update.Version, update.FileSize));
            // From F3 nothing qualifies, because F10 and F4a differ from it in length.
            Assert.Null(Update.Check(Update.Type.Bios, disp, "F3"));
            // The ?. turns a null result into a failed comparison rather than an exception.
            Assert.Equal("F4a", Update.Check(Update.Type.Bios, disp, "F3a")?.Version);
        }

        [Fact]
        public void DriverMatchesNoItemHereAsOSVersionFindsNoWindows()
        {
            // OSVersion is empty here, so no driver item matches and Check returns null.
            Assert.Equal("", Update.OSVersion());
            Assert.Null(Update.Check(Update.Type.Driver, new GvDisplay(0), "500.00"));
        }

        [Fact]
        public void AnUnreachableServerGivesNull()
        {
            // FreePort gives a port with no listener; the failed connection yields null rather
            // than an exception.
            Environment.SetEnvironmentVariable("QUAVALOR_UPDATE_SERVER", "http://127.0.0.1:" + UpdateServer.FreePort() + "/");
            Assert.Null(Update.Check(Update.Type.Firmware, new GvDisplay(0), "F3"));
        }
    }
}
