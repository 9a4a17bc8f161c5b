/*
 * Drives VgaPanel and reads the results back through the call log and through new VgaPanel
 * instances for the same card and id. This shows that the state lives behind the library, not in
 * the object. SimFiles gives each test an empty state file and log, so Calls holds only this
 * test's calls. Only set, save and send calls appear there, never gets. TextParam saves into and
 * reads from the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace QuavaLor.Tests
{
    // The LCD panel jobs through VgaPanel as LcdPage, CutImagePage and LedPage call it, on the
    // lighting library's stand-in (stubs/native/lib/GvLedLib/panel.c) and the panel [panel.0x100C]
    // of stubs/native/hardware.txt; the stand-in keeps what was set and logs each call.
    public class VgaPanelTests : IDisposable
    {
        /// <summary>
        /// Card and the ids are passed to every VgaPanel; NoPanelId makes SendImage fail without
        /// reaching the log.
        /// </summary>
        const int Card = 0, PanelId = 0x100C, NoPanelId = 0x110D;
        readonly SimFiles sim = new SimFiles();
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public VgaPanelTests()
        {
            // Created here and removed recursively in Dispose, together with whatever TextParam
            // wrote.
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            sim.Dispose();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ModeAndLedSwitchAreKeptByThePanel()
        {
            bool on = false;
            // A fresh state gives mode 0 with the LED switch on.
            Assert.Equal(0, new VgaPanel(Card, PanelId).GetMode(ref on));
            Assert.True(on);

            var panel = new VgaPanel(Card, PanelId);
            panel.SetMode(5);
            panel.SwitchLed(false);

            // A new instance reads the mode and switch set through another one, and the gets leave
            // nothing in the log.
            Assert.Equal(5, new VgaPanel(Card, PanelId).GetMode(ref on));
            Assert.False(on);
            Assert.Equal(new[] { "GvVGAN30SetPanelMode id=0x100C iMode=5", "GvVGAN30SetPanelSwitch id=0x100C iOn=0" }, sim.Calls());
        }

        [Fact]
        public void DisplayMaskHasBitIForTheIthReadingAndKeepsItsInterval()
        {
            var panel = new VgaPanel(Card, PanelId);
            uint mask = 0;
            int interval = 0;
            panel.GetDisplay(ref mask, ref interval);
            // The defaults are mask 0x0F, which is bits 0-3 (GPU temperature, clock, usage and fan
            // speed), and interval 3.
            Assert.Equal((0x0Fu, 3), (mask, interval));

            // SetDisplay: GPU temperature (bit 0) and FPS (bit 6), interval index 4 + 1
            panel.SetDisplay((uint)(VgaPanel.Display.GPU_TEMP | VgaPanel.Display.FPS), 5);

            panel.GetDisplay(ref mask, ref interval);
            // 1 | 64 = 65, which is logged as 0x41; the interval comes back as it was passed.
            Assert.Equal((65u, 5), (mask, interval));
            Assert.Equal(new uint[] { 1, 2, 4, 8, 16, 32, 64, 128 },
                new[] { VgaPanel.Display.GPU_TEMP, VgaPanel.Display.GPU_CLOCK, VgaPanel.Display.GPU_USAGE, VgaPanel.Display.FAN_SPEED,
                        VgaPanel.Display.MEM_CLOCK, VgaPanel.Display.MEM_USAGE, VgaPanel.Display.FPS, VgaPanel.Display.TGP }.Select(d => (uint)d));
            Assert.Equal("GvVGAN30SetPanelDisplay id=0x100C uDisplay=0x41 iInterval=5", sim.Calls().Single());
        }

        [Fact]
        public void LoopReadsBackTheModesBeforeThePagesNoneRow()
        {
            var panel = new VgaPanel(Card, PanelId);
            // the page sends every row, its trailing "None" (7) included
            panel.SetLoop(new List<int> { 4, 0, 5, 7 }, 12);

            var modes = new List<int>();
            int interval = 0;
            new VgaPanel(Card, PanelId).GetLoop(modes, ref interval);

            // The trailing 7 is dropped on reading, even though the log shows all four modes and a
            // count of 4 were sent.
            Assert.Equal(new[] { 4, 0, 5 }, modes);
            Assert.Equal(12, interval);
            Assert.Equal("GvVGAN30SetPanelLoop id=0x100C iModes=4,0,5,7 iCount=4 iInterval=12", sim.Calls().Single());
        }

        [Fact]
        public void ImageAndAnimationTemplatesAreKeptApart()
        {
            var panel = new VgaPanel(Card, PanelId);
            var img = new VgaPanel.TPL_CFG { nType = VgaPanel.TPL_CFG.TYPE.IMAGE, bEnable = false, clr = 0x123456 };
            img.dataPos.X = 33;
            img.dataPos.Y = 7;
            var gif = new VgaPanel.TPL_CFG { nType = VgaPanel.TPL_CFG.TYPE.ANIMATION, bEnable = true, clr = 0xFF0000 };
            gif.dataPos.X = 5;
            panel.SetImageTpl(img);
            panel.SetImageTpl(gif);

            // nType is set before each Get because it selects which template is read; the two
            // templates are kept apart.
            var readImg = new VgaPanel.TPL_CFG { nType = VgaPanel.TPL_CFG.TYPE.IMAGE };
            var readGif = new VgaPanel.TPL_CFG { nType = VgaPanel.TPL_CFG.TYPE.ANIMATION };
            panel.GetImageTpl(ref readImg);
            panel.GetImageTpl(ref readGif);

            Assert.Equal((false, 33, 7, 0x123456u), (readImg.bEnable, readImg.dataPos.X, readImg.dataPos.Y, readImg.clr));
            // Y is 0 because the animation's Y was never set.
            Assert.Equal((true, 5, 0, 0xFF0000u), (readGif.bEnable, readGif.dataPos.X, readGif.dataPos.Y, readGif.clr));
            // The first log line is the image template's, since it was set first.
            Assert.Equal("GvVGAN30SetPanelTpl id=0x100C nType=0 bEnable=0 x=33 y=7 clr=0x123456", sim.Calls()[0]);
        }

        [Fact]
        public void SaveKeepsWhatIsSetNow()
        {
            var panel = new VgaPanel(Card, PanelId);
            panel.SetMode(3);
            panel.Save();

            // Save logs the whole current state: the mode 3 just set, plus the defaults for the
            // switch, mask, interval and loop.
            Assert.Equal("GvVGAN30PanelSave id=0x100C mode=3 on=1 display=0xF interval=3 loop=0,3,6 loopinterval=5", sim.Calls().Last());
        }

        [Fact]
        public void SendImageHandsEveryByteToThePanelAndEndsAtFullProgress()
        {
            var panel = new VgaPanel(Card, PanelId);
            // The bytes repeat 0-255, so the logged sum confirms that every byte reached the
            // panel.
            byte[] bin = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();
            var data = new VgaPanel.IMG_DATA { pData = bin, uSize = (ulong)bin.Length, nType = 0, nCount = 2, nDelay = 100 };
            bool finished = false;
            // as the pages' second thread: polls Progress until it reaches 100
            var seen = new List<int>();
            var poller = new Thread(() =>
            {
                // Records each new value. The loop ends only when Progress reaches 100, so a
                // successful Join shows that it did.
                for (int p; (p = panel.Progress) < 100;)
                    if (seen.Count == 0 || seen[seen.Count - 1] != p)
                        seen.Add(p);
            });
            poller.Start();

            Assert.True(panel.SendImage(data, ref finished));

            Assert.True(poller.Join(5000));
            // Sorting leaves the list unchanged only if the progress never went down.
            Assert.Equal(seen.OrderBy(p => p), seen);
            Assert.True(finished);
            Assert.Equal(100, panel.Progress);
            Assert.Equal($"GvVGAN30PanelSendImage id=0x100C uSize=100000 nType=0 nCount=2 nDelay=100 sum={bin.Sum(b => (long)b)}", sim.Calls().Single());
        }

        [Fact]
        public void SendImageToACardWithoutPanelFailsAndStillEndsTheProgress()
        {
            var panel = new VgaPanel(Card, NoPanelId);
            var data = new VgaPanel.IMG_DATA { pData = new byte[10], uSize = 10 };
            bool finished = false;

            // The failed send still sets Progress to 100, so a polling thread can end; finished
            // stays false and nothing is logged.
            Assert.False(panel.SendImage(data, ref finished));

            Assert.False(finished);
            Assert.Equal(100, panel.Progress);
            Assert.Empty(sim.Calls());
        }

        [Fact]
        public void TextParamIsKeptAndReadBack()
        {
            // Without a saved file, Get returns the defaults.
            var first = VgaPanel.TextParam.Get(dir);
            Assert.Equal(("SELTEVIA", 24), (first.Font, first.nSize));

            new VgaPanel.TextParam { Font = "DejaVu Sans", Text = "Line 1\nLine 2", nSize = 36, bBold = true, bItalics = true }.Save(dir);

            var p = VgaPanel.TextParam.Get(dir);
            // The newline in Text survives the round trip.
            Assert.Equal(("DejaVu Sans", "Line 1\nLine 2", 36, true, true), (p.Font, p.Text, p.nSize, p.bBold, p.bItalics));
        }
    }
}
