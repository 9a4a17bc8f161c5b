/*
 * Holds one lighting setting (mode, colour, brightness, speed, shared-colour flag, on state and
 * per-key values) and converts it into the two native structs that MsLedApi sends. The off state
 * is encoded only at conversion: when On is false, both converters force type 1 and brightness 0.
 */
namespace QuavaLor
{
    public class Ms_Cfg
    {
        public int Bright;//亮度
        public int Speed;//速度
        public uint Color;//颜色
        public int Type;

        public bool GlobalClr;

        public bool On;

        public int[] EachKeyArr;

        public Ms_Cfg()
        {
            Type = 0;
            Color = 0;
            Bright = 10;
            Speed = 10;
            GlobalClr = false;

            EachKeyArr = new int[23];//单键控制数据用的

            On = true;
        }

        public Ms_Cfg(int _mode, uint _color, int _bri, int _speed, bool _global_flag)
        {
            Type = _mode;
            Color = _color;
            Bright = _bri;
            Speed = _speed;
            GlobalClr = _global_flag;
            EachKeyArr = new int[23];//单键控制数据用的
            On = true;
        }

        public Ms_Cfg(LedCfg cfg)
        {
            Type = cfg.Style;
            Color = cfg.Color;
            // An off LedCfg yields brightness 0 here as well.
            Bright = cfg.On ? cfg.Bright : 0;
            Speed = cfg.Speed;
            GlobalClr = cfg.GlobalClr;
            On = cfg.On;

            // This refers to the same array as the LedCfg's array; it is not a new array.
            EachKeyArr = cfg.EachKeyArr;
        }

        public GVLED_M5CFG ToCfg()
        {
            GVLED_M5CFG config = new GVLED_M5CFG();

            config.nType = Type;
            config.uColor = Color;
            config.nBright = Bright;
            config.nSpeed = Speed;
            config.nGlobalClr = GlobalClr ? 1 : 0;
            config.iEachKeyArr = new int[23];
            // At most 23 values are copied. A longer array is cut at 23, and a 10-entry array
            // leaves entries 10 to 22 at zero.
            for (int i = 0; i < (EachKeyArr.Length > 23 ? 23 : EachKeyArr.Length); i++)
            {
                config.iEachKeyArr[i] = EachKeyArr[i];
            }

            if (!On)
            {
                config.nType = 1;
                config.nBright = 0;
            }

            return config;
        }

        public GVLED_CFG_V1 ToCfgV1()
        {
            GVLED_CFG_V1 cfg = new GVLED_CFG_V1();
            cfg.dwColor = Color;
            cfg.nMaxBright = Bright;
            // The V1 struct keeps On itself and has no per-key data.
            cfg.nOn = On ? 1 : 0;
            cfg.nSpeed = Speed;
            cfg.nSync = GlobalClr ? 1 : 0;
            cfg.nType = Type;

            if (!On)
            {
                cfg.nType = 1;
                cfg.nMaxBright = 0;
            }

            return cfg;
        }
    }
}
