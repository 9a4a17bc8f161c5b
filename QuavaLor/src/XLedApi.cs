/*
 * XLed_Cfg holds one LED setting: mode, colour, brightness, speed, sync flag, eight indexed
 * colours and on/off. It turns that setting into one of two native layouts. XLedApi keeps the last
 * setting it was given and sends it to one device through InvkGvLedApi. The low byte of the device
 * id picks the layout and the native call.
 */
using System;

using System.Linq;


namespace QuavaLor
{
    public class XLed_Cfg
    {
        public int Bright;
        public int Speed;
        public uint Color;
        public int Type;
        public bool GlobalClr;
        /// <summary>
        /// The parameterless constructor sets ClrCount to 1. The five-argument constructor leaves
        /// both ClrIndex and ClrCount at 0.
        /// </summary>
        public int ClrIndex, ClrCount;
        /// <summary>
        /// Every constructor allocates exactly 8 entries, and ToIXEBCfg reads all eight.
        /// </summary>
        public uint[] clrArray;
        public bool On;

        public XLed_Cfg()
        {
            Type = 0;
            Color = 0;
            Bright = 10;
            Speed = 10;
            GlobalClr = false;
            On = true;
            ClrIndex = 0;
            ClrCount = 1;
            clrArray = new uint[8];
        }

        public XLed_Cfg(LedCfg cfg)
        {
            Type = cfg.Style;
            Color = cfg.Color;
            Bright = cfg.Bright;
            Speed = cfg.Speed;
            GlobalClr = cfg.GlobalClr;
            //2020/12/02 增加索引颜色，动态颜色亮度
            ClrCount = cfg.ClrCount;
            ClrIndex = cfg.ColorIndex;
            clrArray = new uint[8];
            On = cfg.On;
            // Only the first 8 source colours are copied. A shorter source array leaves the
            // remaining slots at 0.
            for (int i = 0; i < cfg.clrArray.Length && i < 8; i++)
            {
                clrArray[i] = cfg.clrArray[i];
            }
        }
        public XLed_Cfg(int _mode, uint _color, int _bri, int _speed, bool _global_flag)
        {
            Type = _mode;
            Color = _color;
            Bright = _bri;
            Speed = _speed;
            GlobalClr = _global_flag;
            On = true;
            clrArray = new uint[8];
        }
        /// <summary>
        /// The V1 layout carries no indexed colours, and Bright is passed unscaled.
        /// </summary>
        public GVLED_CFG_V1 ToCfg()
        {
            return new GVLED_CFG_V1 { dwColor = Color, nMaxBright = Bright, nOn = On ? 1 : 0, nSpeed = Speed, nSync = GlobalClr ? 1 : 0, nType = Type };
        }

        public QuavaLor.GVLED_ATC800CFG ToIXEBCfg()
        {
            // Brightness is scaled by ten here, so Bright 10 becomes 100.
            var cfg = new QuavaLor.GVLED_ATC800CFG(this.Type, this.Speed, this.Bright * 10, this.ClrIndex, this.GlobalClr ? 1 : 0, 0, this.Color, 0, 0, 0);
            //LED类型为动态颜色，发送颜色值和索引值，否则发送第一个颜色
            if (this.Type == 7)
            {
                cfg.nClrIndex = 8;
                for (int j = 0; j < 8; j++)
                {
                    cfg.lFan1Clr[j] = this.clrArray[j];
                }
            }
            else
            {
                cfg.nClrIndex = 0;
                for (int j = 0; j < 8; j++)
                {
                    cfg.lFan1Clr[j] = this.Color;
                }
            }

            // Sync is forced off for types 1 to 5, even when GlobalClr is set.
            if (new[] { 3, 5, 4, 2, 1 }.Contains(Type))
            {
                cfg.nGlobalClr = 0;
            }
            //关灯不操控同步灯
            if (!On)
            {
                cfg.nType = 1;
                cfg.nGlobalClr = 0;
                cfg.nBright = 0;
            }
            return cfg;
        }
    }

    //顯卡 V1
    internal class XLedApi
    {
        DEVICE_ID DeviceId;
        /// <summary>
        /// Until Set or Save is given a setting, Save() sends these defaults.
        /// </summary>
        XLed_Cfg config = new XLed_Cfg();

        public XLedApi(DEVICE_ID Id)
        {
            DeviceId = Id;
        }

        public uint Set(XLed_Cfg cfg)
        {
            config = cfg;
            // For example, id 0x0110 has low byte 0x10, which takes the ATC800 path.
            var nType = (int)(DeviceId) & 0xFF;
            if (nType == 0x10 || nType == 0x17)
            {
                return InvkGvLedApi.Gv208TIXEBLedSet((int)DeviceId, cfg.ToIXEBCfg());
            }
            else
            {
                return InvkGvLedApi.GvLedSave((int)DeviceId, cfg.ToCfg());
            }
        }

        public uint Save(XLed_Cfg cfg = null)
        {
            if (cfg != null)
            {
                config = cfg;
            }
            // Save always uses GvLedSave with the V1 layout, whatever the device type.
            return InvkGvLedApi.GvLedSave((int)DeviceId, config.ToCfg());
        }
    }
}
