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

    /// <summary>
    /// LED keyboard struct
    /// </summary>
    public struct GVLED_KCFG2
    {
        public int nType;
        public int nBright;
        public int nSpeed;
        public int nGlobalClr;
        public int nStartWay;
        public int nTimes;
        public int nWidth;
        public int nAngle;
        public int nOn;
        public int nCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public uint[] clrArray;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 132)]
        public int[] iEachKeyArr;

        public GVLED_KCFG2(int pattern, int bri, int sp, int glob_flag)
        {
            nType = pattern;
            nBright = bri;
            nSpeed = sp;
            nGlobalClr = glob_flag;
            nStartWay = 0;
            nTimes = 0;
            nWidth = 0;
            nAngle = 0;
            nOn = 1;
            nCount = 0;
            clrArray = new uint[10];
            iEachKeyArr = new int[132];
        }
    }

    /// <summary>
    /// LED mouse (M5/M4) struct
    /// </summary>
    public struct GVLED_M5CFG
    {
        public int nType;
        public uint uColor;
        public int nBright;
        public int nSpeed;
        public int nGlobalClr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 23)]
        public int[] iEachKeyArr;
    }

    /// <summary>
    /// LED single light / cooler struct
    /// </summary>
    public struct GVLED_ATC800CFG
    {
        public int nType;
        public int nSpeed;
        public int nBright;
        public int nClrIndex;
        public int nGlobalClr;
        public int nArea;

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

        public GVLED_ATC800CFG(int pattern, int sp, int bri, int cololr_idx, int glob_flag, int area,
            uint glob_color, uint front_color, uint side_color, uint bg_color)
        {
            nType = pattern;
            nSpeed = sp;
            nBright = bri;
            nClrIndex = cololr_idx;
            nGlobalClr = glob_flag;
            nArea = area;

            lGlobalClr = glob_color;
            lFrontClr = front_color;
            lSideClr = side_color;
            lBackClr = bg_color;

            lFan1Clr = new uint[8];
            lFan2Clr = new uint[8];
            lFan3Clr = new uint[8];
        }
    }

    /// <summary>
    /// LED VGA common struct
    /// </summary>
    public struct GVLED_COMM_CFG
    {
        public int nType;
        public int nSpeed;
        public int nBright;
        public int nClrIndex;
        public int nGlobalClr;
        public int nArea;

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

        public GVLED_COMM_CFG(int pattern, int sp, int bri, int cololr_idx, int glob_flag, int area,
            uint glob_color, uint front_color, uint side_color, uint bg_color)
        {
            nType = pattern;
            nSpeed = sp;
            nBright = bri;
            nClrIndex = cololr_idx;
            nGlobalClr = glob_flag;
            nArea = area;

            lGlobalClr = glob_color;
            lFrontClr = front_color;
            lSideClr = side_color;
            lBackClr = bg_color;

            lFan1Clr = new uint[8];
            lFan2Clr = new uint[8];
            lFan3Clr = new uint[8];
        }
    }

    /// <summary>
    /// LED case struct
    /// </summary>
    public struct GVLED_AC700G_CFG
    {
        public int nType;
        public uint lGlobalClr;
        public int nBright;
        public int nSpeed;
        public int nClrIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lClrArr;
    }

    /// <summary>
    /// LED VGA N30 area struct
    /// </summary>
    public struct GVLED_N30_CFG
    {
        public int nType;
        public int nSpeed;
        public int nBright;
        public int nDirection;
        public int nClrIndex;
        public int nClrCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lClrArr;

        public GVLED_N30_CFG(int pattern, int sp, int bri, int direction, int cololr_idx, int color_count)
        {
            nType = pattern;
            nSpeed = sp;
            nBright = bri;
            nDirection = direction;
            nClrIndex = cololr_idx;
            nClrCount = color_count;
            lClrArr = new uint[8];
        }
    }

    /// <summary>
    /// LED VGA N30 struct, all areas
    /// </summary>
    public struct VCFG_N30_LED_CFG
    {
        public int nAllControl;
        public GVLED_N30_CFG AllCfg;
        public GVLED_N30_CFG Front1Cfg;
        public GVLED_N30_CFG Front2Cfg;
        public GVLED_N30_CFG Front3Cfg;
        public GVLED_N30_CFG SideCfg;
        public GVLED_N30_CFG BackCfg;
    }

    /// <summary>
    /// LED VGA N30 water cooling struct
    /// </summary>
    public struct GVLED_N30WATER_CFG
    {
        public int nType;
        public int nSpeed;
        public int nBright;
        public uint lGlobalClr;
        public int nGlobalClr;
        public int nArea;
        public int nDirection;
        public int nClrIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] lFan1Clr;

        public GVLED_N30WATER_CFG(int pattern, int sp, int bri, uint glob_color, int glob_flag)
        {
            nType = pattern;
            nSpeed = sp;
            nBright = bri;
            lGlobalClr = glob_color;
            nGlobalClr = glob_flag;
            nArea = 0;
            nDirection = 0;
            nClrIndex = 0;
            lFan1Clr = new uint[8];
        }
    }

    /// <summary>
    /// LED VGA 208 SAX struct
    /// </summary>
    public struct GVLED_VCFG_N208SAX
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
    }
}
