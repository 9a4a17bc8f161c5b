using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

namespace QuavaLor.Tests
{
    // The OC page's setting (OcSetting) as the pages use it: its curves sent to card 0 of
    // stubs/native/hardware.txt through GvDisplay and read back from the card's stand-in, and the
    // setting kept in a profile.
    public class OcSettingTests : IDisposable
    {
        readonly SimFiles sim = new SimFiles();
        readonly ProfileFolder folder = new ProfileFolder();

        public void Dispose()
        {
            sim.Dispose();
            folder.Dispose();
        }

        // OCPage: the default curve copied into setting.vfs (GetDefault), points raised (scanner), Apply
        [Fact]
        public void ClockCurveOfTheSettingReachesTheCard()
        {
            var card = new GvDisplay(0);
            var def = card.clkDefaultCurve;
            var setting = new OcSetting
            {
                vfs = def.vfs.Take(def.nNumVFPoints).Select((p, i) => new OcVFPoint
                {
                    Clock = p.value.nClock + (i % 4) * 15, Voltage = p.value.nVoltage
                }).ToArray()
            };

            card.SetClockCurve(setting.toVfs());

            var read = new GVDISP_CLOCK_VFPTS();
            card.GetCurClockCurve(ref read);
            Assert.Equal(def.nNumVFPoints, read.nNumVFPoints);
            Assert.Equal(setting.vfs.Select(p => (p.Clock, p.Voltage)),
                         read.vfs.Take(read.nNumVFPoints).Select(p => (p.value.nClock, p.value.nVoltage)));
        }

        // OCPage: the default temperature curve copied into setting.tfs (GetDefault), edited
        // (TemperaturePage), Apply with the custom temperature curve
        [Fact]
        public void TemperatureCurveOfTheSettingReachesTheCard()
        {
            var card = new GvDisplay(0);
            var setting = new OcSetting
            {
                Temp = 88,
                tfs = card.TempDefaultCurve.value.Select(v => new TempClockPoint { Clock = v.nClock - 100, Temp = v.nTemperature + 2 }).ToArray()
            };

            card.SetTempCurve(setting.toTfs());

            var read = new GVDISP_THERMAL_TFPTS();
            card.GetTempClockCurve(ref read);
            Assert.Equal(new[] { (2375, 67), (2210, 77), (1880, 85) }, read.value.Select(v => (v.nClock, v.nTemperature)));
            Assert.Equal(88, read.nTemperatureCap);
        }

        // OCPage (group "OC"; OCPage4AMD's "OC4AMD" takes the same path): Apply keeps the setting
        // under the selected name, LoadProfile reads it back
        [Fact]
        public void SettingIsKeptUnderTheSelectedProfile()
        {
            const string group = "OC";
            var names = new List<string>();
            int current = 0;
            new Profile("VGA0").List(ref names, ref current, group);
            var setting = new OcSetting
            {
                GpuClk = 2550, MemClk = 10801, Power = 105, Temp = 86, Vol = 40, nMode = 3,
                bOc = true, bTempCurve = true, bLink = true, bLock = true,
                vfs = new[] { new OcVFPoint { Clock = 1500, Voltage = 850000 }, new OcVFPoint { Clock = 1620, Voltage = 900000 } },
                tfs = new[] { new TempClockPoint { Clock = 2400, Temp = 66 }, new TempClockPoint { Clock = 2300, Temp = 76 }, new TempClockPoint { Clock = 1900, Temp = 84 } },
                GpuTuning = new GvDisplay.GpuTuning
                {
                    tuningType = GVDISP_CLOCK_TUNING_ID.MANUAL, nGpuClkMin = 500, nGpuClkMax = 2600,
                    autoVal = GVDISP_CLOCK_AUTO_ID.UNDERVOLT, presetVal = GVDISP_CLOCK_PRESET_ID.TURBO,
                    vramLevel = GVDISP_CLOCK_VRAM_LEVEL_ID.VRAMLATENCY_STRAP_SAMSUNG
                }
            };
            new Profile("VGA0").Set(setting, names[current]);

            var read = new OcSetting();
            Assert.True(new Profile("VGA0").Get(ref read, names[current]));
            Assert.Equal(JsonConvert.SerializeObject(setting), JsonConvert.SerializeObject(read));
        }
    }
}
