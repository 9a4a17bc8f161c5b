using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ucVga;
using Xunit;

namespace QuavaLor.Tests
{
    // The lighting page's jobs below WPF: its LedCfg[] (entry 0 the whole card, entry i area i) kept
    // in the "Leds" profiles, and sent to a card through DeviceControl.Led as Apply and ApplyArea do,
    // on the lighting stand-in (card 0's lighting is 0x100C, the type with panel areas 6-8).
    public class LedProfileTests : IDisposable
    {
        readonly ProfileFolder folder = new ProfileFolder();
        readonly SimFiles sim = new SimFiles();

        public LedProfileTests()
        {
            LedApi.Init(true);
        }

        public void Dispose()
        {
            folder.Dispose();
            sim.Dispose();
        }

        // an entry as the page's DefaultProfile and Apply build it
        static LedCfg Area(int area, int style, uint color, int mode = 1) => new LedCfg
        {
            Bright = 10, Speed = 5, Style = style, Color = color, On = style != 0, GlobalClr = area == 0,
            clrArray = new uint[] { color, 0xFF7200, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFF8080, 0, 0 },
            fanClrArray = Enumerable.Repeat(color, 30).ToArray(), Area = area, ClrCount = 1, ColorIndex = 8, Mode = mode
        };

        [Fact]
        public void AppliedLightingComesBackWhenThePageLoadsAgain()
        {
            // BtnApply_Click: Set under the selected name, UpdateList; LoadProfile: List, Get
            var settings = Enumerable.Range(0, 9).Select(i => Area(i, 1, 0xFF6600)).ToArray();
            settings[3] = Area(3, 6, 0x123456);
            settings[3].CmbIndex = 1;
            settings[3].fanClrArray[5] = 0xABCDEF;
            var names = new List<string>();
            int current = 0;
            var profile = new Profile("VGA0");
            profile.List(ref names, ref current, "Leds");
            profile.Set(settings, names[current]);
            profile.UpdateList(names, current, "Leds");

            var again = new Profile("VGA0");
            again.List(ref names, ref current, "Leds");
            var read = new LedCfg[9];
            Assert.True(again.Get(ref read, names[current]));
            Assert.Equal(Enumerable.Range(0, 9), read.Select(c => c.Area));
            Assert.Equal(new[] { true, false, false }, read.Take(3).Select(c => c.GlobalClr));
            Assert.Equal(new[] { 6, 1, 0x123456, 0xFF6600 }, new[] { read[3].Style, read[4].Style, (int)read[3].Color, (int)read[4].Color });
            Assert.Equal(settings[3].clrArray, read[3].clrArray);
            Assert.Equal(0xABCDEFu, read[3].fanClrArray[5]);
            Assert.Equal(1, read[3].CmbIndex);
        }

        [Fact]
        public void AreasSentOneAtATimeAddUpOnTheCard()
        {
            // ApplyArea sends entry after entry to the same card; the card keeps the areas sent before
            DeviceControl.Led(0).Set(new[] { Area(2, 1, 0x00FF00) }, false);
            DeviceControl.Led(0).Set(new[] { Area(1, 1, 0xFF0000) }, false);

            var calls = sim.Calls();
            Assert.Equal(2, calls.Length);
            Assert.StartsWith("GvVGAN30LedSet id=0x100C ", calls[1]);
            var last = SimFiles.Fields(calls[1]);
            Assert.StartsWith("0xFF0000,", last["Front1.lClrArr"]);
            Assert.StartsWith("0xFF00,", last["Front2.lClrArr"]);
        }

        [Fact]
        public void ALightBoxIsNoPanelCard()
        {
            // the light box 0x4010, which GetVgaDevices lists for card 0, is no card lighting id
            string hardware = Path.GetTempFileName();
            File.WriteAllText(hardware, "[leds]\nids=0x4010\n");
            Environment.SetEnvironmentVariable("GVSIM_HARDWARE", hardware);
            LedApi.Init(true);

            bool hasLcd = DeviceControl.HasLcd(0);
            File.Delete(hardware);
            Assert.False(hasLcd);
        }

        // Apply's whole-card send: nine entries with the panel's mode (DeviceControl.nLcdMode); the
        // panel areas take the lighting only while the panel shows modes 0-2 or 4
        [Theory]
        [InlineData(1, "GvVGAN30LedSet GvVGAN30PanelAreaSet GvVGAN30PanelAreaSet GvVGAN30PanelAreaSet")]
        [InlineData(3, "GvVGAN30LedSet")]
        public void WholeCardSendReachesThePanelAreasInTheLightingModes(int mode, string expected)
        {
            var settings = Enumerable.Range(0, 9).Select(i => Area(i, 1, 0xFF6600, mode)).ToArray();

            DeviceControl.Led(0).Set(settings, false);

            var calls = sim.Calls();
            Assert.Equal(expected.Split(' '), calls.Select(c => c.Split(' ')[0]));
            Assert.Equal("1", SimFiles.Fields(calls[0])["nAllControl"]);
            Assert.Equal(new[] { "0x21", "0x22", "0x23" }.Take(calls.Length - 1), calls.Skip(1).Select(c => SimFiles.Fields(c)["nArea"]));
        }
    }
}
