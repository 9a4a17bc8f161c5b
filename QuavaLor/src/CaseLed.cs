/*
 * Holds lighting settings for a case LED device and sends them through InvkGvLedApi, using the
 * numeric device id. Case_Cfg is filled either from explicit values or from a shared LedCfg, and
 * ToCfg turns it into the GVLED_AC700G_CFG struct that the native calls take. CaseLedApi keeps the
 * last config passed to Set or Save, so a later Save with no argument applies that same config.
 * Status codes are returned unchanged as uint.
 */
using QuavaLor.common;

namespace QuavaLor
{
    class Case_Cfg
    {
        public int Type;
        public int Speed;
        public int Bright;
        public int ClrIndex;
        public uint GlobalClr;
        public uint[] ClrArr;

        public Case_Cfg()
        {
            Type = 0;
            GlobalClr = 0;
            Bright = 10;
            Speed = 10;
            ClrIndex = 0;
            ClrArr = new uint[8];
        }

        public Case_Cfg(int _mode, uint _color, int _bri, int _speed, int _clr_idx)
        {
            Type = _mode;
            GlobalClr = _color;
            Bright = _bri;
            Speed = _speed;
            ClrIndex = _clr_idx;
            ClrArr = new uint[8];
        }

        public Case_Cfg(LedCfg led)
        {
            Type        = led.Style;
            GlobalClr   = led.Color;    
            Bright      = led.Bright;
            Speed       = led.Speed;
            ClrIndex    = led.ClrCount;
            // The color array is shared with the LedCfg rather than copied, so later edits to
            // led.clrArray show up here; clone the LedCfg first to keep them apart.
            ClrArr      = led.clrArray;
        }
        public GVLED_AC700G_CFG ToCfg()
        {
            return new GVLED_AC700G_CFG()
            {
                nType = Type,
                lGlobalClr = GlobalClr,
                nBright = Bright,
                nSpeed = Speed,
                nClrIndex = ClrIndex,
                lClrArr = ClrArr
            };

        }

    }

    class CaseLedApi
    {
        DEVICE_ID DeviceId;
        Case_Cfg config = new Case_Cfg();
        public CaseLedApi( DEVICE_ID Id)
        {
            DeviceId = Id;
        }

        public uint Set(Case_Cfg cfg)
        {
            config = cfg;

            return InvkGvLedApi.GvAC700GLedSet((int)DeviceId, cfg.ToCfg());
        }

        public uint Save(Case_Cfg cfg = null)
        {
            if (cfg != null)
            {
                config = cfg;
            }

            return InvkGvLedApi.GvAC700GLedApply((int)DeviceId, config.ToCfg());
        }

        /// <summary>
        /// Only a reported value of exactly 1 counts as a motherboard LED. The call's status code
        /// is not checked, so a failed call reads as false.
        /// </summary>
        public bool IsMBLed()
        {
            int is_MB = 0;
            InvkGvLedApi.GvAC700GCheckMBLed((int)DeviceId, ref is_MB);

            return is_MB == 1;
        }

        public uint GetLedSource(ref int nSource)
        {
            return InvkGvLedApi.GvAC700GGetLedSource((int)DeviceId, ref nSource);
        }
        public uint SetLedSource(int nSource)
        {
            return InvkGvLedApi.GvAC700GSetLedSource((int)DeviceId, nSource);
        }
    }

}
