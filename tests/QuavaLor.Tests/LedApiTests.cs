/*
 * Drives LedApi, LedCfg and the configs converted from it, then checks what each device received
 * by reading the call log through SimFiles. Each test gets its own SimFiles, disposed afterwards.
 * The constructor runs LedApi.Init(true) so the device list is loaded before any LedApi is built.
 * Cfg builds one setting with distinctive values, so each logged field can be traced to its
 * source: ten colours 0x11 to 0xAA, thirty fan colours from 0x100 and 132 keys. HasFields compares
 * only the fields a case names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace QuavaLor.Tests
{
    // The lighting jobs through LedApi as the pages call it, on the lighting library's stand-in
    // (stubs/native/lib/GvLedLib) and the devices of stubs/native/hardware.txt; each test reads the
    // stand-in's call log: one line "function id=0xID field=value ..." per call that reached a device.
    public class LedApiTests : IDisposable
    {
        readonly SimFiles sim = new SimFiles();

        public LedApiTests()
        {
            LedApi.Init(true);
        }

        public void Dispose() => sim.Dispose();

        /// <summary>
        /// Only Style, Area, On and GlobalClr vary between cases. The fixed Color 0xABCDEF, Bright
        /// 10 and Speed 5 are easy to spot in a log line, and the nClrIndex fields below tell
        /// ClrCount 8 apart from ColorIndex 3.
        /// </summary>
        static LedCfg Cfg(int style = 1, int area = 0, bool on = true, bool global = false) => new LedCfg
        {
            Style = style, Speed = 5, Bright = 10, Color = 0xABCDEF, On = on, GlobalClr = global,
            Area = area, Mode = 1, ClrCount = 8, ColorIndex = 3,
            clrArray = new uint[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99, 0xAA },
            fanClrArray = Enumerable.Range(0x100, 30).Select(i => (uint)i).ToArray(),
            EachKeyArr = new int[132]
        };

        // the named fields of a log line, as "name=value ..." in the order asked
        static void HasFields(string line, string expected)
        {
            var got = SimFiles.Fields(line);
            var want = expected.Split(' ');
            // Builds name=value from each expected key and the parsed line, with ? for a key that
            // is missing. So one Assert.Equal shows every expected field beside its actual value.
            Assert.Equal(want, want.Select(w => w.Split('=')[0]).Select(k => k + "=" + (got.TryGetValue(k, out var v) ? v : "?")));
        }

        [Fact]
        public void InitListsTheDevicesAndSortsThemIntoCardsAndPeripherals()
        {
            // Init returns 0 on success. The ids 0x4010 and 0x4017 appear in both lists, so the
            // cards and peripherals don't simply split the 18 devices.
            Assert.Equal(0u, LedApi.Init(true));

            Assert.Equal(18, LedApi.GetAllLedDevices().Length);
            Assert.Equal(new[] { 0x100C, 0x110D, 0x120E, 0x1310, 0x1412, 0x1513, 0x1614, 0x1715, 0x1816, 0x1901, 0x4010, 0x4017 },
                LedApi.GetVgaDevices());
            Assert.Equal(new[] { 0x2014, 0x3003, 0x3002, 0x400C, 0x4010, 0x4017, 0x4011 }, LedApi.GetPeripheralDevices());
        }

        [Theory]
        [InlineData(0x7A2F, DEVICE_ID.K_K7_109)]
        [InlineData(0x7A2E, DEVICE_ID.K_K7_106)]
        [InlineData(0x7A36, DEVICE_ID.M_M5)]
        [InlineData(0x7A28, DEVICE_ID.M_M3)]
        [InlineData(0x7A42, DEVICE_ID.X_ATC800)]
        [InlineData(0x7A49, DEVICE_ID.X_208TIXEB)]
        [InlineData(0x7A4C, DEVICE_ID.X_AC700G)]
        public void PidAndDeviceIdTranslateBothWays(uint pid, DEVICE_ID id)
        {
            Assert.Equal(id, LedApi.TransDeviceId(pid));
            Assert.Equal(pid, LedApi.GetPIDId(id));
        }

        [Fact]
        public void SharedPidsAndCardsTranslateOneWay()
        {
            // 0x7A49 belongs to two DEVICE_IDs and translates back only to X_208TIXEB. Card ids
            // have no PID and give 0, and an unknown PID gives DEVICE_ID 0.
            Assert.Equal(0x7A49u, LedApi.GetPIDId(DEVICE_ID.X_4090IXEB));
            Assert.Equal(DEVICE_ID.X_AIO, LedApi.TransDeviceId(0x7A4F));
            Assert.Equal(0u, LedApi.GetPIDId((DEVICE_ID)0x100C));
            Assert.Equal((DEVICE_ID)0, LedApi.TransDeviceId(0x1234));
        }

        [Fact]
        public void PidOfTheK7_109DrivesItAsKeyboard()
        {
            // Built from a PID, the LedApi resolves to the keyboard id 0x2014, which appears in
            // the logged call.
            new LedApi((uint)0x7A2F).Set(Cfg());

            Assert.StartsWith("GvKKBLedSet id=0x2014 ", Assert.Single(sim.Calls()));
        }

        [Theory]
        [InlineData(0x2014, false, "GvKKBLedSet", "nType=2 nBright=10 clrArray=0x11,0x22,0x33,0x44,0x55,0x66,0x77,0x88,0x99,0xAA")]
        [InlineData(0x2014, true, "GvKKBLedApply", "nType=2")]
        [InlineData(0x3003, false, "GvM5LedSet", "nType=2 uColor=0xABCDEF nBright=10 nSpeed=5")]
        [InlineData(0x3003, true, "GvM5LedApply", "uColor=0xABCDEF")]
        [InlineData(0x3002, false, "GvLedSave", "nType=2 dwColor=0xABCDEF nMaxBright=10 nOn=1")]
        [InlineData(0x400C, false, "GvLedSave", "nType=2 dwColor=0xABCDEF nMaxBright=10")]
        [InlineData(0x4010, false, "Gv208TIXEBLedSet", "nType=2 nBright=100 lGlobalClr=0xABCDEF")]
        [InlineData(0x4017, true, "GvLedSave", "dwColor=0xABCDEF")]
        [InlineData(0x4011, false, "GvAC700GLedSet", "nType=2 lGlobalClr=0xABCDEF nClrIndex=8 lClrArr=0x11,0x22,0x33,0x44,0x55,0x66,0x77,0x88")]
        [InlineData(0x4011, true, "GvAC700GLedApply", "lGlobalClr=0xABCDEF")]
        [InlineData(0x110D, false, "GvVGAN20LedSet", "nType=2 nBright=100 lGlobalClr=0xABCDEF")]
        [InlineData(0x1901, true, "GvLedSave", "nType=2 dwColor=0xABCDEF")]
        public void SetSendsTheLightingThroughTheDevicesOwnCall(int id, bool save, string call, string fields)
        {
            // With save set, some devices get their Apply call instead of Set, while others get
            // GvLedSave. Brightness 10 goes out as given to some devices but as 100 to 0x4010 and
            // 0x110D.
            new LedApi(id).Set(Cfg(style: 2), save);

            var line = Assert.Single(sim.Calls());
            Assert.StartsWith($"{call} id=0x{id:X} ", line);
            HasFields(line, fields);
        }

        // expected: the calls in order, each "function" or "function:field=value"
        [Theory]
        [InlineData(0x100C, false, new[] { 1, 4, 6 }, "GvVGAN30LedSet:nAllControl=0 GvVGAN30PanelAreaSet:nArea=0x21")]
        [InlineData(0x100C, false, new[] { 1, 2, 3, 4, 5 }, "GvVGAN30LedSet:nAllControl=1")]
        [InlineData(0x100C, true, new[] { 1, 6 }, "GvVGAN30LedSet GvVGAN30PanelAreaSet GvVGAN30LedApply")]
        [InlineData(0x110D, false, new[] { 1, 4 }, "GvVGAN20LedSet")]
        [InlineData(0x120E, false, new[] { 1, 2, 4 }, "GvN30WATERLedSet:nArea=1 GvN30WATERLedSet:nArea=2 GvN30WATERLedSet:nArea=4")]
        [InlineData(0x120E, false, new[] { 0 }, "GvN30WATERLedSet:nArea=1 GvN30WATERLedSet:nArea=2 GvN30WATERLedSet:nArea=3 GvN30WATERLedSet:nArea=4")]
        [InlineData(0x1310, false, new[] { 1, 4, 6 }, "GvN307AorusLedSet:nArea=1 GvN307AorusLedSet:nArea=4 GvVGAN30PanelAreaSet:nArea=0x22")]
        [InlineData(0x1513, false, new[] { 1, 4, 6 }, "GvCommLedSet:nArea=2 GvCommLedSet:nArea=6 GvVGAN30PanelAreaSet:nArea=0x22")]
        [InlineData(0x1816, false, new[] { 1, 4, 5 }, "GvN307AorusLedSet:nArea=1 GvN307AorusLedSet:nArea=4 GvN307AorusLedSet:nArea=5")]
        public void SetOfSeveralAreasTakesTheRouteOfTheCardsType(int id, bool save, int[] areas, string expected)
        {
            // There is one LedCfg per area, and each card type routes them differently. 0x100C
            // packs areas 1 to 5 into one call, with nAllControl 1 only when all five are given.
            // It sends each panel area separately and LedApply last when saving. 0x120E sends one
            // call per area, with area 0 expanding to areas 1 to 4. 0x1513 renumbers the areas, 1
            // to 2 and 4 to 6.
            new LedApi(id).Set(areas.Select(a => Cfg(area: a)).ToArray(), save);

            var calls = sim.Calls();
            var want = expected.Split(' ');
            Assert.Equal(want.Select(w => w.Split(':')[0]), calls.Select(c => c.Split(' ')[0]));
            Assert.All(calls, c => Assert.Contains($" id=0x{id:X}", c));
            for (int i = 0; i < want.Length; i++)
            {
                if (want[i].Contains(':'))
                    HasFields(calls[i], want[i].Split(':')[1]);
            }
        }

        [Fact]
        public void SyncSendsTheColourAtOnce()
        {
            // The static call by id and the instance call both end in GvSetRealTimeColor for their
            // own id, and nothing else is logged.
            LedApi.SyncColor(0x100C, 0x123456);
            new LedApi(0x3003).Sync(0x654321);

            Assert.Equal(new[] { "GvSetRealTimeColor id=0x100C uColor=0x123456", "GvSetRealTimeColor id=0x3003 uColor=0x654321" }, sim.Calls());
        }

        [Fact]
        public void GetVersionJoinsMajorAndMinor()
        {
            Assert.Equal(23, new LedApi(0x100C).GetVersion());
        }

        [Fact]
        public void ProductDefaultLedFillsModesAndColours()
        {
            int mode = 0, mode2 = 0;
            uint[] colors = new uint[8], colors2 = new uint[8];

            // Returns 0 and fills both colour arrays, each allocated by the caller with eight
            // entries. Only the first colour of the second list is checked.
            Assert.Equal(0u, LedApi.GvGetProductDefaultLed(0x100C, ref mode, colors, ref mode2, colors2));

            Assert.Equal(6, mode);
            Assert.Equal(new uint[] { 0xFF0000, 0xFF7F00, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0x8B00FF, 0xFFFFFF }, colors);
            Assert.Equal(1, mode2);
            Assert.Equal(0xFF6600u, colors2[0]);
        }

        [Theory]
        [InlineData(0x2014, "nType=1 nBright=0 nOn=0")]                                      // Kb_Cfg
        [InlineData(0x3003, "nType=1 nBright=0")]                                            // Ms_Cfg.ToCfg
        [InlineData(0x3002, "nType=1 nMaxBright=0 nOn=0")]                                   // Ms_Cfg.ToCfgV1
        [InlineData(0x400C, "nOn=0")]                                                        // XLed_Cfg.ToCfg
        [InlineData(0x4010, "nType=1 nGlobalClr=0 nBright=0")]                               // XLed_Cfg.ToIXEBCfg
        [InlineData(0x1901, "nType=1 dwColor=0x0")]                                          // Vga_Cfg.ToCfgV1
        [InlineData(0x110D, "nType=1 lGlobalClr=0x0 nBright=0")]                             // Vga_Cfg.ToN20Cfg
        [InlineData(0x100C, "All.nType=1 All.nBright=0 All.lClrArr=0x0,0x22,0x33,0x44,0x55,0x66,0x77,0x88")] // ToN30Cfg
        [InlineData(0x120E, "nType=1 lGlobalClr=0x0 nClrIndex=0 lFan1Clr=0x0,0x0,0x0,0x0,0x0,0x0,0x0,0x0")] // ToN30WO
        [InlineData(0x1513, "nType=1 lGlobalClr=0x0 nClrIndex=0 lFan1Clr=0x0,0x0,0x0,0x0,0x0,0x0,0x0,0x0")] // ToComm
        public void LightsOffSendsADarkSteadyLight(int id, string fields)
        {
            // Turning the light off with style 6 and a global colour must send a steady style
            // (nType=1) with brightness and colour zeroed. Each device gets this through the
            // conversion named beside its row. On 0x100C only the first listed colour goes dark,
            // and 0x22 to 0x88 remain.
            new LedApi(id).Set(Cfg(style: 6, on: false, global: true));

            HasFields(sim.Calls().Last(), fields);
        }

        [Theory]
        [InlineData(0x4010, 7, false, "nClrIndex=8 lFan1Clr=0x11,0x22,0x33,0x44,0x55,0x66,0x77,0x88")]
        [InlineData(0x4010, 2, false, "nClrIndex=0 lFan1Clr=0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF")]
        [InlineData(0x110D, 6, false, "nClrIndex=8 lFan1Clr=0x11,0x22,0x33,0x44,0x55,0x66,0x77,0x88")]
        [InlineData(0x120E, 6, false, "nClrIndex=3 lFan1Clr=0x11,0x22,0x33,0x44,0x55,0x66,0x77,0x88")]
        [InlineData(0x120E, 2, false, "nClrIndex=0")]
        [InlineData(0x1513, 6, false, "nClrIndex=3 lFan1Clr=0x11,0x22,0x33,0x44,0x55,0x66,0x77,0x88")]
        [InlineData(0x1513, 1, false, "nClrIndex=8 lFan1Clr=0x100,0x101,0x102,0x103,0x104,0x105,0x106,0x107 lFan3Clr=0x110,0x111,0x112,0x113,0x114,0x115,0x116,0x117")]
        [InlineData(0x1513, 1, true, "nArea=1 lFan2Clr=0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF,0xABCDEF")]
        [InlineData(0x2014, 4, false, "nCount=8 clrArray=0x11,0x22,0x33,0x44,0x55,0x66,0x77,0x88,0x99,0xAA")]
        public void ColourListsFollowTheStyle(int id, int style, bool global, string fields)
        {
            // Multi-colour styles send the first eight of clrArray, while single-colour styles
            // repeat Color eight times. For 0x120E and 0x1513 at style 6, nClrIndex comes from
            // ColorIndex 3 instead of ClrCount 8. For 0x1513 at style 1, lFan1 takes fanClrArray
            // from index 0 and lFan3 from index 16. The keyboard receives all ten colours.
            new LedApi(id).Set(Cfg(style: style, global: global));

            HasFields(sim.Calls().Last(), fields);
        }

        [Fact]
        public void CloneHasItsOwnColourAndKeyArrays()
        {
            var a = Cfg();
            var b = a.Clone();
            // Changing the clone's arrays must leave the original's untouched, while plain fields
            // carry over. A LedCfg with null arrays clones to null arrays.
            b.clrArray[0] = 1;
            b.fanClrArray[0] = 1;
            b.EachKeyArr[0] = 1;

            Assert.Equal(0x11u, a.clrArray[0]);
            Assert.Equal(0x100u, a.fanClrArray[0]);
            Assert.Equal(0, a.EachKeyArr[0]);
            Assert.Equal(a.Color, b.Color);
            Assert.Null(new LedCfg().Clone().clrArray);
        }

        [Fact]
        public void ConvertingAConfigKeepsItsColoursAndFindsItsOwnLists()
        {
            var off = new Vga_Cfg(Cfg(on: false));
            // ToN30Cfg leaves the Vga_Cfg's own clrArray alone, even though the list sent for an
            // off light starts with 0. ToComm still yields a fan list when the config has none.
            off.ToN30Cfg();
            Assert.Equal(0x11u, off.clrArray[0]);

            Assert.Equal(0u, new Vga_Cfg { Type = 1 }.ToComm().lFan1Clr[0]);
            Assert.Equal(8, new XLed_Cfg(7, 0xABCDEF, 10, 5, false).ToIXEBCfg().nClrIndex);
        }
    }
}
