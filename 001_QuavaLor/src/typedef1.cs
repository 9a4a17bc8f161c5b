namespace QuavaLor
{
    using System;
    using System.Runtime.InteropServices;
    

    /// <summary>
    /// LED Sdk Version
    /// </summary>
    public struct GVLEDSDK_VER
    {
        public int MajorVer;
        public int MinroVer;
        public GVLEDSDK_VER(int _majVer, int _minVer)
        {
            MajorVer = _majVer;
            MinroVer = _minVer;
        }
    }

    /// <summary>
    /// LED struct
    /// </summary>
    public struct GVLED_CFG_V1
    {
        public int nType;
        public int nSpeed;
        public uint dwTime1;
        public uint dwTime2;
        public uint dwTime3;
        public int nMinBright;
        public int nMaxBright;
        public uint dwColor;
        public int nAngle;
        public int nOn;
        public int nSync;
        public GVLED_CFG_V1(int mode, uint time1, uint time2, uint time3, int maxBrig, uint color)
        {
            nType = mode;
            nSpeed = 0;
            dwTime1 = time1;
            dwTime2 = time2;
            dwTime3 = time3;
            nMinBright = 0;
            nMaxBright = maxBrig;
            dwColor = color;
            nAngle = 0;
            nOn = 1;
            nSync = 1;
        }
    };

    /// <summary>
    /// LED VGA struct
    /// </summary>
    public struct GVLED_VCFG_N20
    {
        public int nType;
        public int nSpeed;
        public int nBright;
        public int nClrIndex;
        public int nGlobalClr;

        public uint lGlobalClr;
        public uint lFrontClr;
        public uint lSideClr;
        public uint lBackClr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lFan1Clr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lFan2Clr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lFan3Clr;

        public GVLED_VCFG_N20(int pattern, int sp, int bri, int cololr_idx, int glob_flag, 
            uint glob_color, uint front_color, uint side_color, uint bg_color)
        {
            nType = pattern;
            nSpeed = sp;
            nBright = bri;
            nClrIndex = cololr_idx;
            nGlobalClr = glob_flag;

            lGlobalClr = glob_color;
            lFrontClr = front_color;
            lSideClr = side_color;
            lBackClr = bg_color;

            lFan1Clr = new uint[8];
            lFan2Clr = new uint[8];
            lFan3Clr = new uint[8];
        }

        public void SetFan1Color(uint _c)
        {
            if (lFan1Clr == null)
                return;
            lFan1Clr[0] = _c;
            lFan1Clr[1] = _c;
            lFan1Clr[2] = _c;
            lFan1Clr[3] = _c;
            lFan1Clr[4] = _c;
            lFan1Clr[5] = _c;
            lFan1Clr[6] = _c;
            lFan1Clr[7] = _c;
        }
        public void SetFan2Color(uint _c)
        {
            if (lFan2Clr == null)
                return;
            lFan2Clr[0] = _c;
            lFan2Clr[1] = _c;
            lFan2Clr[2] = _c;
            lFan2Clr[3] = _c;
            lFan2Clr[4] = _c;
            lFan2Clr[5] = _c;
            lFan2Clr[6] = _c;
            lFan2Clr[7] = _c;
        }
        public void SetFan3Color(uint _c)
        {
            if (lFan3Clr == null)
                return;
            lFan3Clr[0] = _c;
            lFan3Clr[1] = _c;
            lFan3Clr[2] = _c;
            lFan3Clr[3] = _c;
            lFan3Clr[4] = _c;
            lFan3Clr[5] = _c;
            lFan3Clr[6] = _c;
            lFan3Clr[7] = _c;
        }
    }
}
