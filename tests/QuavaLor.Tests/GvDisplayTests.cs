/*
 * These tests drive GvDisplay against simulated cards. xUnit builds a new instance for each test,
 * so each test has its own SimFiles and its own temporary hardware file, and Dispose removes both.
 * UseHardware copies the hardware file, edits one card's section and points the driver at the copy
 * through an environment variable. A test that needs values read from the unedited cards creates
 * its GvDisplay before calling UseHardware.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;
using static QuavaLor.GvDisplay;

namespace QuavaLor.Tests
{
    // The card jobs through GvDisplay as the pages call it, on the card driver's stand-in
    // (stubs/native/lib/GvDisplayA) and the cards of stubs/native/hardware.txt:
    // card 0 NVIDIA (boost 2475 MHz, memory 10501 MHz DDR6X, 2 fans, 30 C), card 1 AMD (memory 2425 MHz DDR6, 3 fans, 36 C).
    public class GvDisplayTests : IDisposable
    {
        /// <summary>
        /// Card indexes in the order of the hardware file, also used as InlineData arguments.
        /// </summary>
        const int Nv = 0, Amd = 1;
        /// <summary>
        /// The hardware file itself is only read. Edits go to the temporary copy.
        /// </summary>
        static readonly string Hardware = Path.Combine(Common.AssemblyDirectory, "GvDll", "hardware.txt");
        readonly SimFiles sim = new SimFiles();
        readonly string hardware = Path.GetTempFileName();

        public void Dispose()
        {
            sim.Dispose();
            File.Delete(hardware);
        }

        // points the stand-in at a copy of the hardware file whose card section is changed by edit
        void UseHardware(int card, Func<string, string> edit)
        {
            string text = File.ReadAllText(Hardware);
            // Matches from the "[cardN]" header at the start of a line up to the next '['.
            var m = new Regex(@"(?m)^\[card" + card + @"\][^\[]*").Match(text);
            // Splices the edited section back between the untouched text before and after it.
            File.WriteAllText(hardware, text.Substring(0, m.Index) + edit(m.Value) + text.Substring(m.Index + m.Length));
            // Only driver calls made after this see the edit. A GvDisplay built earlier keeps the
            // values it already read.
            Environment.SetEnvironmentVariable("GVSIM_HARDWARE", hardware);
        }

        /// <summary>
        /// Comparing tuples makes a failure show all three values at once.
        /// </summary>
        static void RangeIs(long min, long max, long step, ParamRange r) => Assert.Equal((min, max, step), (r.Min, r.Max, r.Step));

        [Fact]
        public void InitAndEnumReadEachCardsIdsModelAndFeatures()
        {
            // Sets the private static cards field back to null so that Init reads the cards again.
            typeof(GvDisplay).GetField("cards", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GvDisplay.Init();

            VgaInfo[] cards = GvDisplay.Enum();

            Assert.Equal(2, cards.Length);
            VgaInfo nv = cards[Nv], amd = cards[Amd];
            Assert.Equal(((int)VGA_TYPE.NVIDIA, (ushort)0x10DE, (ushort)0x2783, (ushort)0x4170, 12288), (nv.CardType, nv.VID, nv.DID, nv.SSID, nv.MemorySize));
            Assert.Equal(("NVIDIA GeForce RTX 4070 SUPER", "10-15-2026", "32.0.15.6590", (byte)1), (nv.DevDesc, nv.DrvDate, nv.DrvVersion, nv.Loc.Bus));
            Assert.Equal(("SIM-N407SOC-12GD", "F2", "2783"), (nv.Modelname, nv.BiosVersion, nv.PID));
            Assert.Equal(("GV-SIM-R78XTOC-16GD", "F1", "747E", (int)VGA_TYPE.ATI, (byte)3), (amd.Modelname, amd.BiosVersion, amd.PID, amd.CardType, amd.Loc.Bus));
            // Every feature from GpuClock up to, but not including, Qty.
            var all = Enumerable.Range((int)Feature.GpuClock, Feature.Qty - Feature.GpuClock).Select(f => (Feature)f);
            // The NVIDIA card supports all of them except the separate min/max clocks. The AMD
            // card has those but lacks the single clock, Temperature, OcScan and TempCurve.
            Assert.Equal(all.Except(new[] { Feature.GpuMinClock, Feature.GpuMaxClock }), all.Where(nv.IsSupport));
            Assert.Equal(all.Except(new[] { Feature.GpuClock, Feature.Temperature, Feature.OcScan, Feature.TempCurve }), all.Where(amd.IsSupport));
        }

        [Fact]
        public void NewGvDisplayReadsTheDefaultsAndRangesOfEachCard()
        {
            var nv = new GvDisplay(Nv);
            // The memory default 21002 is the 10501 MHz base times 2 for DDR6X.
            Assert.Equal((2475, 21002, 100, 83, 0, 2), (nv.GpuDefaultClk, nv.MemDefaultClk, nv.PowerDefault, nv.TempDefault, nv.VolDefault, nv.FanCount));
            // The range runs from boost minus 500 to boost plus 1000: 2475 gives 1975 to 3475.
            RangeIs(1975, 3475, 1, nv.Range.GpuClk);
            RangeIs(20002, 24002, 2, nv.Range.MemClk);
            RangeIs(0, 100, 1, nv.Range.GpuVol);
            RangeIs(50, 111, 1, nv.Range.Power);
            RangeIs(65, 90, 1, nv.Range.Temp);
            RangeIs(30, 100, 1, nv.Range.FanSpd[1]);
            RangeIs(1000, 3300, 1, nv.Range.FanRpm[1]);
            // The default VF curve has 80 points, from 810 MHz up to 2469 MHz.
            Assert.Equal((80, 810, 700000, 2469), (nv.clkDefaultCurve.nNumVFPoints, nv.clkDefaultCurve.vfs[0].value.nClock,
                nv.clkDefaultCurve.vfs[0].value.nVoltage, nv.clkDefaultCurve.vfs[79].value.nClock));
            Assert.Equal((65, 2475, 83, 1980), (nv.TempDefaultCurve.value[0].nTemperature, nv.TempDefaultCurve.value[0].nClock,
                nv.TempDefaultCurve.value[2].nTemperature, nv.TempDefaultCurve.value[2].nClock));

            var amd = new GvDisplay(Amd);
            // The memory default 19400 is 2425 times 8 for DDR6. The default voltage 1150 is also
            // the top of its range.
            Assert.Equal((500, 2430, 19400, 0, 1150, 3), (amd.GpuDefaultMinClk, amd.GpuDefaultMaxClk, amd.MemDefaultClk, amd.PowerDefault, amd.VolDefault, amd.FanCount));
            RangeIs(500, 2330, 1, amd.Range.GpuMinClk);
            RangeIs(500, 3000, 1, amd.Range.GpuMaxClk);
            RangeIs(19400, 21800, 8, amd.Range.MemClk);
            RangeIs(710, 1150, 5, amd.Range.GpuVol);
            RangeIs(-10, 15, 1, amd.Range.Power);
            // a fan range from 0 starts at the first running point of the default curve
            RangeIs(20, 100, 1, amd.Range.FanSpd[2]);
            RangeIs(600, 3000, 1, amd.Range.FanRpm[2]);
            // With no single-clock feature, the range is null rather than empty.
            Assert.Null(amd.Range.GpuClk);
            Assert.Equal(0, amd.clkDefaultCurve.nNumVFPoints);
        }

        [Theory]
        [InlineData(Nv, Perf.GpuClock, 2575, 0)]
        [InlineData(Nv, Perf.MemClock, 22002, 0)]
        [InlineData(Nv, Perf.GpuVoltage, 50, 0)]
        [InlineData(Nv, Perf.Power, 105, 0)]
        [InlineData(Nv, Perf.Temperature, 87, 0)]
        [InlineData(Nv, Perf.FanSpeed, 70, 1)]
        [InlineData(Nv, Perf.FanRpm, 2500, 1)]
        public void SetPerformanceIsReadBackByGetPerformance(int card, Perf perf, int value, int fan)
        {
            var disp = new GvDisplay(card);
            int got = 0;

            // Each value lies inside the NVIDIA card's range from the previous test.
            Assert.True(disp.SetPerformance(perf, value, fan));

            Assert.True(disp.GetPerformance(perf, ref got, fan));
            Assert.Equal(value, got);
        }

        [Fact]
        public void SetTuningIsReadBackByGetTuning()
        {
            var amd = new GvDisplay(Amd);
            var lst = new List<int>();
            // Each call replaces the list's contents, as the differing results below show.
            Assert.True(amd.GetTuningSupport(GVDISP_CLOCK_TUNING_ID.AUTO, lst));
            Assert.Equal(new[] { 0, 1, 2, 3 }, lst);
            Assert.True(amd.GetTuningSupport(GVDISP_CLOCK_TUNING_ID.PRESET, lst));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, lst);
            Assert.True(amd.GetTuningSupport(GVDISP_CLOCK_TUNING_ID.VRAM_LEVEL, lst));
            Assert.Equal(new[] { 0, 1 }, lst);

            // 800 and 2600 lie within the AMD card's GpuMinClk and GpuMaxClk ranges.
            Assert.True(amd.SetTuning(new GpuTuning { tuningType = GVDISP_CLOCK_TUNING_ID.MANUAL, nGpuClkMin = 800, nGpuClkMax = 2600, vramLevel = GVDISP_CLOCK_VRAM_LEVEL_ID.FASTTIMING }));
            GpuTuning t = null;
            Assert.True(amd.GetTuning(ref t));
            Assert.Equal((GVDISP_CLOCK_TUNING_ID.MANUAL, 800, 2600, GVDISP_CLOCK_VRAM_LEVEL_ID.FASTTIMING), (t.tuningType, t.nGpuClkMin, t.nGpuClkMax, t.vramLevel));
        }

        // the default curve with every point 5 % and 100 rpm up; fan 0 is then read back at the card's
        // temperature, below the first point: stopped with zero-RPM on, else at the first point
        [Theory]
        [InlineData(Nv, FanSetting.FanMode.Auto, false, true, 5, 1000)]
        [InlineData(Nv, FanSetting.FanMode.Auto, true, false, 0, 0)]
        [InlineData(Nv, FanSetting.FanMode.Manual, false, true, 5, 100)]
        [InlineData(Nv, FanSetting.FanMode.Custom, false, true, 5, 100)]
        [InlineData(Amd, FanSetting.FanMode.Auto, true, true, 0, 0)]
        [InlineData(Amd, FanSetting.FanMode.Manual, false, false, 65, 1950)]
        [InlineData(Amd, FanSetting.FanMode.Custom, false, true, 25, 750)]
        public void SetFanSettingDrivesTheFans(int card, FanSetting.FanMode mode, bool stop, bool setsCurve, int percent, int rpm)
        {
            var disp = new GvDisplay(card);
            FanCurve def = null, cur = null;
            // With true the default curve is read. Without it, the current curve is read.
            Assert.True(disp.GetFanCurve(ref def, 0, true));
            // A deep clone leaves def untouched, so it stays the baseline for the asserts below.
            var curve = def.DeepClone();
            foreach (var p in curve.curve) { p.Speed += 5; p.Rpm += 100; }

            // The speed of 65 shows only in the AMD manual row, which reads 65 % and 1950 rpm.
            Assert.True(disp.SetFanSetting(new FanSetting { Mode = mode, Stop = stop, Speed = 65, Curve = curve }, 0));

            int gotPercent = -1, gotRpm = -1;
            Assert.True(disp.GetPerformance(Perf.FanSpeed, ref gotPercent, 0) && disp.GetPerformance(Perf.FanRpm, ref gotRpm, 0));
            Assert.Equal((percent, rpm), (gotPercent, gotRpm));
            Assert.True(disp.GetFanCurve(ref cur, 0));
            // The current curve's second point rises by 5 only in rows where setsCurve is true.
            Assert.Equal(def.curve[1].Speed + (setsCurve ? 5 : 0), cur.curve[1].Speed);
            Assert.True(disp.GetFanCurve(ref cur, 0, true));
            // The default curve never changes, whatever the mode.
            Assert.Equal(def.curve[1].Speed, cur.curve[1].Speed);
        }

        [Fact]
        public void AutoFanOnAnNvCardWithNoFanIndexSetsEveryFansCurve()
        {
            var disp = new GvDisplay(Nv);
            FanCurve def = null, cur = null;
            Assert.True(disp.GetFanCurve(ref def, 1, true));
            var curve = def.DeepClone();
            foreach (var p in curve.curve) p.Rpm += 100;

            // No fan index is given, yet fan 1's curve changes.
            Assert.True(disp.SetFanSetting(new FanSetting { Mode = FanSetting.FanMode.Auto, Curve = curve }));

            Assert.True(disp.GetFanCurve(ref cur, 1));
            Assert.Equal(def.curve[1].Rpm + 100, cur.curve[1].Rpm);
        }

        [Fact]
        public void GetMonitorDataReadsTheAskedReadings()
        {
            var nv = new GvDisplay(Nv);
            nv.SetPerformance(Perf.GpuClock, 2575);
            nv.SetPerformance(Perf.FanRpm, 2500, 1);
            // The fan arrays are sized by FanCount, so index 1 exists on this two-fan card.
            var data = new Monitor(nv.FanCount);

            Assert.True(nv.GetMonitorData(new[] { 1, 2, 3, 4, 5, 7, 8 }, ref data));

            // The clock is the 2575 just set, the memory clock is the default, and the temperature
            // is the card's 30 C.
            Assert.Equal((2575, 21002, 875u, 4, 30, 0), (data.GpuClk, data.MemClk, data.GpuVol, data.GpuUsage, data.Temperature, data.Power));
            Assert.Equal((75, 2500), (data.FanSpd[1], data.FanRpm[1]));

            var amd = new GvDisplay(Amd);
            amd.SetPerformance(Perf.GpuVoltage, 1050);
            // GpuClk was not asked for here and reads 0 afterwards rather than 2575. So the call
            // clears the readings it does not fill.
            Assert.True(amd.GetMonitorData(new[] { (int)Perf.GpuVoltage, (int)Perf.Power }, ref data));
            Assert.Equal((1050u, 15, 0), (data.GpuVol, data.Power, data.GpuClk));
        }

        [Fact]
        public void ClockCurveIsSetAsClocksOrAsOffsetsAndReadBack()
        {
            var nv = new GvDisplay(Nv);
            var vfs = new GVDISP_CLOCK_VFPTS();
            vfs.alloc();
            vfs.nNumVFPoints = 80;
            for (int i = 0; i < 80; i++) vfs.vfs[i].value.nClock = nv.clkDefaultCurve.vfs[i].value.nClock + 30;

            // Every point is set 30 MHz above the default, so the curve reads back as 840 to 2499.
            nv.SetClockCurve(vfs);

            var cur = new GVDISP_CLOCK_VFPTS();
            nv.GetCurClockCurve(ref cur);
            Assert.Equal((840, 2499), (cur.vfs[0].value.nClock, cur.vfs[79].value.nClock));
            var off = new GVDISP_CLOCK_VFSET();
            nv.GetClockCurveOffset(ref off);
            // Offsets are held in kHz: 30 MHz is stored as 30000.
            Assert.Equal((80, 30000), (off.nNumVFPoints, off.offset[79].nOffset));
            // With true the default offsets are read, which are 0.
            nv.GetClockCurveOffset(ref off, true);
            Assert.Equal(0, off.offset[79].nOffset);
            // the default curve is the current one less the offsets (kHz)
            nv.GetCurClockCurve(ref cur, true);
            Assert.Equal((810, 2469), (cur.vfs[0].value.nClock, cur.vfs[79].value.nClock));

            // the OC scan's offsets, in kHz
            nv.SetClockCurveOffset(Enumerable.Repeat(-45000, 255).ToArray());
            nv.GetCurClockCurve(ref cur);
            Assert.Equal((765, 2424), (cur.vfs[0].value.nClock, cur.vfs[79].value.nClock));
            // A new GvDisplay still reads 810, so offsets leave the default curve alone.
            Assert.Equal(810, new GvDisplay(Nv).clkDefaultCurve.vfs[0].value.nClock);
        }

        [Fact]
        public void TemperatureCurveIsSetReadBackAndWidenedByToCurve()
        {
            var nv = new GvDisplay(Nv);
            var tfs = new GVDISP_THERMAL_TFPTS();
            tfs.alloc();
            tfs.value[0] = new GVDISP_THERMAL_TFPTS_VAL { nTemperature = 70, nClock = 2500 };
            tfs.value[1] = new GVDISP_THERMAL_TFPTS_VAL { nTemperature = 78, nClock = 2300 };
            tfs.value[2] = new GVDISP_THERMAL_TFPTS_VAL { nTemperature = 85, nClock = 2000 };
            tfs.nTemperatureCap = 90;

            nv.SetTempCurve(tfs);

            var got = new GVDISP_THERMAL_TFPTS();
            nv.GetTempClockCurve(ref got);
            Assert.Equal(new[] { 70, 2500, 78, 2300, 85, 2000 }, got.value.SelectMany(v => new[] { v.nTemperature, v.nClock }));
            nv.GetTempClockCurve(ref got, true);
            Assert.Equal((65, 2475), (got.value[0].nTemperature, got.value[0].nClock));
            // ToCurve adds a first point (65, the bottom of the Temp range, at 3475, the top of
            // the GpuClk range). It adds a last point at 90, which is both the cap and the top of
            // the Temp range, at 1975, the bottom of the GpuClk range.
            var five = nv.ToCurve(tfs);
            Assert.Equal(new[] { 65, 3475, 70, 2500, 78, 2300, 85, 2000, 90, 1975 }, five.value.SelectMany(v => new[] { v.nTemperature, v.nClock }));
        }

        [Theory]
        [InlineData(Nv, "DDR2", 1)]
        [InlineData(Nv, "DDR3", 2)]
        [InlineData(Amd, "DDR3", 2)]
        [InlineData(Amd, "DDR5", 4)]
        [InlineData(Amd, "DDR6", 8)]
        public void MemoryClocksAreMultipliedByRamType(int card, string ram, int multiplier)
        {
            // Only the ram_type line of this card's section is changed.
            UseHardware(card, s => Regex.Replace(s, "ram_type=.*", "ram_type=" + ram));
            int baseClk = card == Nv ? 10501 : 2425;

            var disp = new GvDisplay(card);

            // For example, AMD with DDR5 gives 2425 × 4 = 9700.
            Assert.Equal(baseClk * multiplier, disp.MemDefaultClk);
            Assert.Equal(multiplier, disp.Range.MemClk.Step);
            // This asks for 100 steps above the default, such as 21202 for NVIDIA with DDR3.
            Assert.True(disp.SetPerformance(Perf.MemClock, baseClk * multiplier + 100 * multiplier));
            int got = 0;
            Assert.True(disp.GetPerformance(Perf.MemClock, ref got));
            Assert.Equal(baseClk * multiplier + 100 * multiplier, got);
        }

        [Fact]
        public void GpuClocksAreOffsetsToTheBoostClock()
        {
            UseHardware(Nv, s => s.Replace("boost_clock=2475", "boost_clock=1800"));

            var nv = new GvDisplay(Nv);

            Assert.Equal(1800, nv.GpuDefaultClk);
            // The range follows the new boost clock: 1800 − 500 to 1800 + 1000.
            RangeIs(1300, 2800, 1, nv.Range.GpuClk);
            Assert.True(nv.SetPerformance(Perf.GpuClock, 1900));
            int got = 0;
            Assert.True(nv.GetPerformance(Perf.GpuClock, ref got));
            Assert.Equal(1900, got);
            // The driver receives the offset, 1900 − 1800 = 100, rather than the clock itself.
            Assert.Contains("GvSetPerfClock card=0 domain=0 level=0 clock=100", File.ReadAllText(sim.Log));
        }

        // the card loses the keys of a feature after GvDisplay has read it: its driver calls fail
        [Theory]
        [InlineData(Nv, "gpu_clock_", Feature.GpuClock, Perf.GpuClock)]
        [InlineData(Nv, "overvoltage_", Feature.GpuVoltage, Perf.GpuVoltage)]
        [InlineData(Nv, "power_", Feature.Power, Perf.Power)]
        [InlineData(Nv, "temp_", Feature.Temperature, Perf.Temperature)]
        [InlineData(Amd, "mem_clock_", Feature.MemClock, Perf.MemClock)]
        public void AFailingDriverCallGivesAnEmptyRangeAndFalse(int card, string keys, Feature feature, Perf perf)
        {
            var disp = new GvDisplay(card);
            // The maximum is read while the keys still exist, so value is a valid setting.
            int value = (int)disp.GetRange((int)feature).Max;
            // Lines starting with the key prefix are blanked in this card's section only.
            UseHardware(card, s => Regex.Replace(s, "(?m)^" + keys + ".*$", ""));

            // The range is asked of the driver again, so it comes back all zeros even though disp
            // was built before the edit.
            RangeIs(0, 0, 0, disp.GetRange((int)feature));
            Assert.False(disp.SetPerformance(perf, value));
            Assert.False(disp.GetPerformance(perf, ref value));
        }

        [Fact]
        public void TuningOnACardWithoutItGivesFalse()
        {
            var nv = new GvDisplay(Nv);
            var lst = new List<int> { 1 };
            GpuTuning t = null;

            // The list was seeded with 1 and is emptied when tuning is not supported.
            Assert.False(nv.GetTuningSupport(GVDISP_CLOCK_TUNING_ID.AUTO, lst));
            Assert.Empty(lst);
            Assert.False(nv.GetTuning(ref t));
            Assert.False(nv.SetTuning(new GpuTuning()));
        }
    }
}
