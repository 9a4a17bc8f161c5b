using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace QuavaLor
{
    // The LCD panel of a card, reached through the lighting library by the card's lighting device id
    public class VgaPanel
    {
        // sensor readings shown on the panel, bit i for the i-th reading
        [Flags]
        public enum Display : uint
        {
            GPU_TEMP = 1 << 0,
            GPU_CLOCK = 1 << 1,
            GPU_USAGE = 1 << 2,
            FAN_SPEED = 1 << 3,
            MEM_CLOCK = 1 << 4,
            MEM_USAGE = 1 << 5,
            FPS = 1 << 6,
            TGP = 1 << 7,
        }

        // where and how the readings are drawn over the picture of the image or animation mode
        [StructLayout(LayoutKind.Sequential)]
        public struct TPL_CFG
        {
            public enum TYPE { IMAGE, ANIMATION }
            public TYPE nType;
            public bool bEnable;
            public Point dataPos;   // panel pixels
            public uint clr;        // 0xRRGGBB
        }

        // one image for the panel: the .bin that ImageMaker writes
        public struct IMG_DATA
        {
            public byte[] pData;
            public ulong uSize;
            public int nType;
            public int nCount;      // frames
            public int nDelay;      // ms per frame
        }

        // the text of the text mode, kept beside the program
        public class TextParam
        {
            const string FileName = "LcdText.json";
            public string Font = "SELTEVIA";
            public string Text = "";
            public int nSize = 24;
            public bool bBold;
            public bool bItalics;

            public static TextParam Get(string dir)
            {
                string path = Path.Combine(dir, FileName);
                if (!File.Exists(path))
                    return new TextParam();
                return JsonConvert.DeserializeObject<TextParam>(File.ReadAllText(path));
            }

            public void Save(string dir)
            {
                File.WriteAllText(Path.Combine(dir, FileName), JsonConvert.SerializeObject(this));
            }
        }

        const int LOOP_MAX = 16;
        const int LOOP_NONE = 7;    // the "None" entry that ends the page's loop

        int nDeviceId;              // the card slot is in bits 8-11 of the id
        volatile int nProgress;

        public VgaPanel(int cardIndex, int ledId)
        {
            nDeviceId = ledId;
        }

        // percent of the image sent by SendImage; 100 once it has returned
        public int Progress
        {
            get { return nProgress; }
        }

        public int GetMode(ref bool ledOn)
        {
            int nMode = 0, nDisplay = 0, nOn = 0;
            InvkGvLedApi.GvVGAN30GetPanelMode(nDeviceId, ref nMode, ref nDisplay);
            InvkGvLedApi.GvVGAN30GetPanelSwitch(nDeviceId, ref nOn);
            ledOn = nOn != 0;
            return nMode;
        }

        public void SetMode(int nMode)
        {
            InvkGvLedApi.GvVGAN30SetPanelMode(nDeviceId, nMode);
        }

        public void GetDisplay(ref uint mask, ref int intervalSec)
        {
            InvkGvLedApi.GvVGAN30GetPanelDisplay(nDeviceId, ref mask, ref intervalSec);
        }

        public void SetDisplay(uint mask, int intervalSec)
        {
            InvkGvLedApi.GvVGAN30SetPanelDisplay(nDeviceId, mask, intervalSec);
        }

        // the modes of the carousel, up to the "None" entry the page ends its list with
        public void GetLoop(List<int> modes, ref int intervalSec)
        {
            int[] arr = new int[LOOP_MAX];
            int nCount = 0;
            InvkGvLedApi.GvVGAN30GetPanelLoop(nDeviceId, arr, ref nCount, ref intervalSec);
            for (int i = 0; i < nCount && arr[i] != LOOP_NONE; i++)
                modes.Add(arr[i]);
        }

        public void SetLoop(List<int> modes, int intervalSec)
        {
            InvkGvLedApi.GvVGAN30SetPanelLoop(nDeviceId, modes.ToArray(), modes.Count, intervalSec);
        }

        // reads the template of cfg.nType
        public void GetImageTpl(ref TPL_CFG cfg)
        {
            InvkGvLedApi.GvVGAN30GetPanelTpl(nDeviceId, ref cfg);
        }

        public void SetImageTpl(TPL_CFG cfg)
        {
            InvkGvLedApi.GvVGAN30SetPanelTpl(nDeviceId, cfg);
        }

        // blocks until the panel has taken the image; bFinish tells whether it took every byte
        public bool SendImage(IMG_DATA img, ref bool bFinish)
        {
            int nFinish = 0;
            nProgress = 0;
            InvkGvLedApi.GvPanelProgress progress = p => nProgress = p;
            uint ret = InvkGvLedApi.GvVGAN30PanelSendImage(nDeviceId, img.pData, img.uSize, img.nType, img.nCount, img.nDelay, progress, ref nFinish);
            GC.KeepAlive(progress);
            nProgress = 100;
            bFinish = nFinish != 0;
            return ret == 0;
        }

        public void SwitchLed(bool on)
        {
            InvkGvLedApi.GvVGAN30SetPanelSwitch(nDeviceId, on ? 1 : 0);
        }

        public void Save()
        {
            InvkGvLedApi.GvVGAN30PanelSave(nDeviceId);
        }
    }
}
