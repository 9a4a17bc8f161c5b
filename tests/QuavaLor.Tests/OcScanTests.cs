using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace QuavaLor.Tests
{
    // The scanner (GvDll\scanner\OCScanner.exe) scans card 0 as [ocscan0] of hardware.txt says:
    // 80 VF points towards offsets 0,15,...,120 (120 from the ninth point on), 7 progress writes 2 s apart.
    public class OcScanTests : IDisposable
    {
        readonly SimFiles sim = new SimFiles();

        public void Dispose() => sim.Dispose();

        static readonly string OcIni = Path.Combine(Common.AssemblyDirectory, "GvDll", "scanner", "oc.ini");

        [Fact]
        public void OcScanBeginCallsBackWithTheProgressThenTheResult()
        {
            var calls = new List<(int type, int percent)>();
            var done = new ManualResetEventSlim();
            var final = new GvDisplay.OcResult();
            new GvDisplay(0).OcScanBegin(r =>
            {
                lock (calls) calls.Add((r.nType, r.nPercent));
                if (r.nType == 1) { final = r; done.Set(); }
            });

            Assert.True(done.Wait(40000));
            Assert.Equal(0, calls[0].type);
            Assert.InRange(calls[0].percent, 1, 99);
            Assert.Equal((1, 100, true, 0, 113), (final.nType, final.nPercent, final.bStable, final.nStatus, final.nAvg));
            Assert.Equal(new[] { 0, 15000, 120000, 120000, 0, 0 },
                         new[] { final.nOffset[0], final.nOffset[1], final.nOffset[8], final.nOffset[79], final.nOffset[80], final.nOffset[254] });
        }

        [Fact]
        public void OcScanStopInTheFirstSecondsEndsTheScanWithoutACallBack()
        {
            int calls = 0;
            var disp = new GvDisplay(0);
            disp.OcScanBegin(r => Interlocked.Increment(ref calls));
            Thread.Sleep(1000);
            disp.OcScanStop();

            // no window closes the scanner here: it scans on to its result, past the code's first reads
            var result = new GvDisplay.OcResult();
            var clock = Stopwatch.StartNew();
            do { Thread.Sleep(500); result.ReadFromIni(); } while (result.nType != 1 && clock.Elapsed.TotalSeconds < 40);
            Thread.Sleep(2500);
            Assert.Equal(1, result.nType);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void ClearRemovesTheResultFile()
        {
            File.WriteAllText(OcIni, "[Result]\r\nType=1\r\n");
            new GvDisplay.OcResult().Clear();
            Assert.False(File.Exists(OcIni));
        }
    }
}
