/*
 * Holds one lighting setting of a card and turns it into the structure that each kind of lighting
 * controller takes. It is filled either with defaults or from a LedCfg, whose colours are copied
 * into fixed 8- and 24-slot arrays that the converters index without bounds checks. Most
 * converters pass Bright scaled by ten. Each one sets type 1 and clears colours or brightness when
 * On is false, so the off state overrides every other field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace QuavaLor
{
    public class Vga_Cfg
    {
        public enum Direction
        {
            Left = 1,
            Right = 2,
            Default = 3,
            Invert = 4,
        }

        public enum AreaContorl
        {
            All = 0,
            Front1 = 1,
            Front2 = 2,
            Front3 = 3,
            Side = 4,
            Back = 5
        }


        public int Type;//效果
        public int Speed;//速度
        public int Bright;//亮度
        /// <summary>
        /// Holds a Direction value; the LedCfg constructor copies cfg.Angle into it, and ToN30Cfg
        /// and ToN30WO pass it on.
        /// </summary>
        public int Dirt;//方向 
        public int ClrIndex;//选中颜色索引
        public int ClrCount;//颜色总数

        public bool GlobalClr;

        /// <summary>
        /// Single colour 0xRRGGBB; ToComm and the 407 builders put it in every fan slot under
        /// GlobalClr, and ToIXEBCfg uses it for effects other than 7 and 11.
        /// </summary>
        public uint Color;

        // N20单次下发
        public uint[] clrArray;
        /// <summary>
        /// 24 colours, three fans of 8, read by ToComm and the 407 builders for effects 1, 2, 4 and
        /// 8.
        /// </summary>
        public uint[] fanClrArray;

        public bool On;//开灯

        // 407 使用
        public int Area;
        // 407 使用
        public int Mode;

        /// <summary>
        /// Defaults: effect 0, speed and brightness 10, lit, one colour, 24 empty fan colours, Left
        /// direction, mode 1.
        /// </summary>
        public Vga_Cfg()
        {
            Type = 0;
            Speed = 10;
            Bright = 10;

            On = true;

            ClrCount = 1;//默认一个颜色有效
            clrArray = new uint[8] { 0x00ff0000, 0, 0, 0, 0, 0, 0, 0 };
            fanClrArray = new uint[24];

            GlobalClr = false;

            Color = 0x00ff0000;

            Area = 0;

            Mode = 1;

            Dirt = (int)Direction.Left;

            Array.Clear(clrArray, 0, clrArray.Length);
        }

        public Vga_Cfg(LedCfg cfg)
        {
            Type = cfg.Style;
            Speed = cfg.Speed;
            // Brightness is 0 whenever the source is off.
            Bright = cfg.On ? cfg.Bright : 0;

            On = cfg.On;

            ClrCount = cfg.ClrCount;
            ClrIndex = cfg.ColorIndex;

            GlobalClr = cfg.GlobalClr;

            Color = cfg.Color;

            clrArray = new uint[8];
            fanClrArray = new uint[24];

            Dirt = cfg.Angle;

            Area = cfg.Area;
            Mode = cfg.Mode;

            // Copies at most 8 colours; a shorter source leaves the rest 0, e.g. 3 source colours
            // fill slots 0-2 only.
            for (int i = 0; i < (cfg.clrArray.Length > 8 ? 8 : cfg.clrArray.Length); i++)
            {
                clrArray[i] = cfg.clrArray[i];
            }

            for (int i = 0; i < (cfg.fanClrArray.Length > 24 ? 24 : cfg.fanClrArray.Length); i++)
            {
                fanClrArray[i] = cfg.fanClrArray[i];
            }

            // With no colours counted, Color becomes the only entry in slot 0 and the count
            // becomes 1.
            if (ClrCount == 0)
            {
                clrArray[0] = Color;
                ClrCount = 1;
            }
        }

        public Vga_Cfg Clone()
        {
            // MemberwiseClone copies fields only: the clone shares clrArray and fanClrArray with
            // this object, so editing their elements changes both.
            return (Vga_Cfg)this.MemberwiseClone();
        }

        public GVLED_CFG_V1 ToCfgV1()
        {
            // Maps effect codes to this older structure's types, e.g. Type 8 gives 4; any code not
            // listed, such as 6, falls back to 1.
            Dictionary<int, int> v1Types = new Dictionary<int, int>()
            {
                {1, 1 },{2, 2 },{4, 3},{8, 4},{3,5 }
            };

            GVLED_CFG_V1 cfg = new GVLED_CFG_V1();
            cfg.nType = v1Types.ContainsKey(Type) ? v1Types[Type] : 1;
            cfg.nSpeed = Speed;
            cfg.nMinBright = 0;
            cfg.nMaxBright = Bright;
            cfg.nOn = On ? 0 : 1;
            cfg.dwColor = Color;
            cfg.nSync = 0;
            if (!On)
            {
                cfg.nType = 1;
                cfg.dwColor = 0;
            }
            return cfg;
        }

        public GVLED_VCFG_N20 ToN20Cfg()
        {
            // Brightness goes out scaled by ten, e.g. Bright 10 becomes 100.
            GVLED_VCFG_N20 config = new GVLED_VCFG_N20(Type, Speed, Bright * 10, ClrCount, GlobalClr ? 1 : 0, Color, 0, 0, 0);


            config.nClrIndex = 0;
            config.lFan1Clr = clrArray;

            // Effect 6 gets colour index 8; every other effect keeps 0.
            if (Type == 6)
                config.nClrIndex = 8;

            if (!On)
            {
                config.nType = 1;
                config.lGlobalClr = 0;
                config.nBright = 0;
            }

            return config;
        }

        public GVLED_N30_CFG ToN30Cfg()
        {
            GVLED_N30_CFG config = new GVLED_N30_CFG(Type, Speed, Bright * 10, Dirt, ClrIndex, ClrCount);

            config.nClrIndex = 0;
            // A copy of clrArray is sent, so zeroing the first colour for the off state below
            // leaves this object's colours untouched.
            config.lClrArr = (uint[])clrArray.Clone();

            if (!On)
            {
                config.nType = 1;
                config.lClrArr[0] = 0;
                config.nBright = 0;
            }

            return config;
        }

        public GVLED_N30WATER_CFG ToN30WO()
        {
            GVLED_N30WATER_CFG config = new GVLED_N30WATER_CFG(Type, Speed, Bright * 10, Color, GlobalClr ? 1 : 0);
            config.nArea = Area;
            config.nDirection = Dirt;
            config.nClrIndex = ClrIndex;
            config.lFan1Clr = clrArray;

            // Overrides the ClrIndex set above: only effect 6 keeps it.
            config.nClrIndex = Type == 6 ? ClrIndex : 0;

            if (!On)
            {
                config.lFan1Clr = new uint[8];
                config.nType = 1;
                config.lGlobalClr = 0;
                config.nClrIndex = 0;
            }

            return config;
        }

        public GVLED_COMM_CFG ToComm()
        {
            // Turns Area into the controller's zone code: 0→0, 1→2, 2→3, 3→5, 4→6, 5 and 6→0; with
            // GlobalClr the zone is 1 whatever Area is.
            int[] areaData = new int[] { 0, 2, 3, 5, 6, 0, 0 };

            GVLED_COMM_CFG config = new GVLED_COMM_CFG(Type, Speed, Bright * 10, ClrIndex, GlobalClr ? 1 : 0, GlobalClr ? 1 : areaData[Area], Color, 0, 0, 0);

            // Only effects 9 and 6 pass ClrIndex on; the per-fan branch below replaces it with 8.
            config.nClrIndex = (Type == 9 || Type == 6) ? ClrIndex : 0;
            // Effects 1, 2, 4 and 8 take per-fan colours: fanClrArray is split into slots 0-7,
            // 8-15 and 16-23, or every slot gets Color under GlobalClr. Other effects send the 8
            // entries of clrArray for the first fan only.
            if (Type != 1 && Type != 2 && Type != 4 && Type != 8)
            {
                for (int i = 0; i < 8; i++)
                {
                    config.lFan1Clr[i] = clrArray[i];
                }
            }
            else
            {
                for (int i = 0; i < 8; i++)
                {
                    config.lFan1Clr[i] = GlobalClr ? Color : fanClrArray[i];
                    config.lFan2Clr[i] = GlobalClr ? Color : fanClrArray[i + 8];
                    config.lFan3Clr[i] = GlobalClr ? Color : fanClrArray[i + 16];
                }
                config.nClrIndex = 8;
            }

            // The off state swaps in fresh zero arrays for all three fans instead of clearing the
            // ones filled above.
            if (!On)
            {
                config.nType = 1;
                config.lGlobalClr = 0;
                config.lFan1Clr = new uint[8];
                config.lFan2Clr = new uint[8];
                config.lFan3Clr = new uint[8];
                config.nClrIndex = 0;
            }

            return config;
        }

        public GVLED_COMM_CFG To407TAE()
        {
            // Same build as ToComm except for the zone table: 0→0, 1→2, 2→5, 3→6, anything else 0.
            int[] areaData = new int[] { 0, 2, 5, 6, 0, 0, 0 };

            GVLED_COMM_CFG config = new GVLED_COMM_CFG(Type, Speed, Bright * 10, ClrIndex, GlobalClr ? 1 : 0, GlobalClr ? 1 : areaData[Area], Color, 0, 0, 0);

            config.nClrIndex = (Type == 9 || Type == 6) ? ClrIndex : 0;
            if (Type != 1 && Type != 2 && Type != 4 && Type != 8)
            {
                for (int i = 0; i < 8; i++)
                {
                    config.lFan1Clr[i] = clrArray[i];
                }
            }
            else
            {
                for (int i = 0; i < 8; i++)
                {
                    config.lFan1Clr[i] = GlobalClr ? Color : fanClrArray[i];
                    config.lFan2Clr[i] = GlobalClr ? Color : fanClrArray[i + 8];
                    config.lFan3Clr[i] = GlobalClr ? Color : fanClrArray[i + 16];
                }
                config.nClrIndex = 8;
            }

            if (!On)
            {
                config.nType = 1;
                config.lGlobalClr = 0;
                config.lFan1Clr = new uint[8];
                config.lFan2Clr = new uint[8];
                config.lFan3Clr = new uint[8];
                config.nClrIndex = 0;
            }

            return config;
        }

        /// <summary>
        /// Builds exactly the same structure as To407TAE.
        /// </summary>
        public GVLED_COMM_CFG To407TAM()
        {
            int[] areaData = new int[] { 0, 2, 5, 6, 0, 0, 0 };

            GVLED_COMM_CFG config = new GVLED_COMM_CFG(Type, Speed, Bright * 10, ClrIndex, GlobalClr ? 1 : 0, GlobalClr ? 1 : areaData[Area], Color, 0, 0, 0);

            config.nClrIndex = (Type == 9 || Type == 6) ? ClrIndex : 0;
            if (Type != 1 && Type != 2 && Type != 4 && Type != 8)
            {
                for (int i = 0; i < 8; i++)
                {
                    config.lFan1Clr[i] = clrArray[i];
                }
            }
            else
            {
                for (int i = 0; i < 8; i++)
                {
                    config.lFan1Clr[i] = GlobalClr ? Color : fanClrArray[i];
                    config.lFan2Clr[i] = GlobalClr ? Color : fanClrArray[i + 8];
                    config.lFan3Clr[i] = GlobalClr ? Color : fanClrArray[i + 16];
                }
                config.nClrIndex = 8;
            }

            if (!On)
            {
                config.nType = 1;
                config.lGlobalClr = 0;
                config.lFan1Clr = new uint[8];
                config.lFan2Clr = new uint[8];
                config.lFan3Clr = new uint[8];
                config.nClrIndex = 0;
            }

            return config;
        }

        public GVLED_ATC800CFG ToIXEBCfg()
        {

            // The area argument is always 0 for this structure.
            GVLED_ATC800CFG config = new GVLED_ATC800CFG(Type, Speed, Bright * 10, ClrIndex, GlobalClr ? 1 : 0, 0, Color, 0, 0, 0);

            // Effect 7 sends all 8 colours of clrArray with index 8, effect 11 only the first 3
            // with index 2, and any other effect fills the 8 slots with Color and index 0.
            if (Type == 7)
            {
                config.nClrIndex = 8;
                for (int i = 0; i < 8; i++)
                {
                    config.lFan1Clr[i] = clrArray[i];
                }
            }
            else
            if (Type == 11)
            {
                config.nClrIndex = 2;
                for (int i = 0; i < 3; i++)
                {
                    config.lFan1Clr[i] = clrArray[i];
                }
            }
            else
            {
                config.nClrIndex = 0;
                for (int i = 0; i < 8; i++)
                {
                    config.lFan1Clr[i] = Color;
                }
            }

            // Effects 1 to 5 always send nGlobalClr 0, whatever GlobalClr says.
            if (new int[] { 3, 5, 4, 2, 1 }.Contains(Type))
            {
                config.nGlobalClr = 0;
            }

            if (!On)
            {
                config.nType = 1;
                config.nGlobalClr = 0;
                config.nBright = 0;
            }

            return config;
        }
    }
}
