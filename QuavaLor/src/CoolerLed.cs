/*
 * Defines the settings for a cooler's lighting: pattern, speed and brightness, a
 * global-or-separate flag, an area selector, four single colors and three eight-entry color
 * arrays. The constructor sets every scalar from its arguments and allocates fresh zeroed arrays,
 * while CoolerLedApi only declares a device id and sends nothing.
 */
using System;

namespace QuavaLor
{
    class Cooler_Cfg
    {
        public int Type;
        public int Speed;
        public int Bright;
        public int ClrIndex;
        public Boolean Global;       // true = Global，false: seperated
        public int Area;             // 0: front, 1: rear
        public UInt32 GlobalClr;
        public UInt32 FrontClr;
        public UInt32 SideClr;
        public UInt32 BackClr;
        public UInt32[] Fan1Clr;   //fan1 color link
        public UInt32[] Fan2Clr;   //fan2 color link
        public UInt32[] Fan3Clr;   //LED color link

        public Cooler_Cfg(int pattern, int sp, int bri, int cololr_idx, Boolean glob_flag, int area, UInt32 glob_color, UInt32 front_color, UInt32 side_color, UInt32 bg_color)
        {
            Type = pattern;
            Speed = sp;
            Bright = bri;
            ClrIndex = cololr_idx;
            Global = glob_flag;
            Area = area;
            GlobalClr = glob_color;
            FrontClr = front_color;
            SideClr = side_color;
            BackClr = bg_color;
            // The three arrays start as eight zeros each, and callers fill them after
            // construction.
            Fan1Clr = new UInt32[8];
            Fan2Clr = new UInt32[8];
            Fan3Clr = new UInt32[8];
        }
    }

    class CoolerLedApi
    {
        DEVICE_ID DeviceId;

        public CoolerLedApi()
        {
           
        }
    }
}
