/*
 * Runs GvDisplay's scan for card 0 with the scanner program, then checks the callbacks, stopping,
 * and the oc.ini result file the scanner writes. OcScanBegin calls back with nType 0 for progress
 * and 1 for the final result. Stopping early must leave no type-1 callback and no type-1 result in
 * the file. OcResult.ReadFromIni reads that file and Clear deletes it.
 */
using System;
using System.Collections.Generic;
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

            // The wait allows 40 s for a scan of about 14 s. Callbacks arrive on another thread,
            // hence the lock around calls.
            Assert.True(done.Wait(40000));
            Assert.Equal(0, calls[0].type);
            Assert.InRange(calls[0].percent, 1, 99);
            Assert.Equal((1, 100, true, 0, 113), (final.nType, final.nPercent, final.bStable, final.nStatus, final.nAvg));
            // Offsets come back multiplied by 1000, so 15 reads as 15000. Entries past the 80
            // points stay 0 up to index 254.
            Assert.Equal(new[] { 0, 15000, 120000, 120000, 0, 0 },
                         new[] { final.nOffset[0], final.nOffset[1], final.nOffset[8], final.nOffset[79], final.nOffset[80], final.nOffset[254] });
        }

        [Fact]
        public void OcScanStopInTheFirstSecondsEndsTheScanWithoutACallBack()
        {
            int calls = 0;
            var disp = new GvDisplay(0);
            disp.OcScanBegin(r => Interlocked.Increment(ref calls));
            // The scan is stopped one second in, before any callback is expected.
            Thread.Sleep(1000);
            disp.OcScanStop();

            // past the code's first reads and the scan's end (14 s): the closed scanner wrote no result
            Thread.Sleep(16000);
            var result = new GvDisplay.OcResult();
            result.ReadFromIni();
            Assert.NotEqual(1, result.nType);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void OcScanStopAfterTheFirstProgressEndsTheScannerBeforeItsResult()
        {
            var types = new List<int>();
            var progress = new ManualResetEventSlim();
            var disp = new GvDisplay(0);
            disp.OcScanBegin(r => { lock (types) types.Add(r.nType); progress.Set(); });
            Assert.True(progress.Wait(20000));
            disp.OcScanStop();

            Thread.Sleep(6000); // past the scan's end
            var result = new GvDisplay.OcResult();
            result.ReadFromIni();
            // nType 0 means the file holds only progress written before the stop.
            Assert.Equal(0, result.nType);
            lock (types) Assert.DoesNotContain(1, types);
        }

        [Fact]
        public void ClearRemovesTheResultFile()
        {
            // A result is written first so Clear has a file to delete.
            File.WriteAllText(OcIni, "[Result]\r\nType=1\r\n");
            new GvDisplay.OcResult().Clear();
            Assert.False(File.Exists(OcIni));
        }
    }
}
