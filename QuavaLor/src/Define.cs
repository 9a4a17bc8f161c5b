/*
 * Holds the shared definitions for the GPU side of the program. These are fixed upper bounds on
 * table sizes, plain data structs for GPU activity and clock/voltage curve points, enums naming
 * the clock tuning modes, domains and presets, and DEVICE_ID, which numbers the supported
 * peripherals. The types carry data only and have no behaviour; VgaLedApi reads DEVICE_ID to pick
 * out a few devices by their full value.
 */
using Newtonsoft.Json.Linq;
using System.Diagnostics.Tracing;

namespace QuavaLor
{
    /// <summary>
    /// Declared as a struct with only const members, so it is never instantiated for data; callers
    /// read the bounds as Define.GVDISP_..._MAXNUM when sizing card, performance-level, fan-curve,
    /// voltage/frequency and temperature tables.
    /// </summary>
    public struct Define
    {
        //顯示卡
        public const int GVDISP_CARD_MAXNUM = 10;

        //性能水準
        public const int GVDISP_PLEVEL_MAXNUM = 15;

        //風扇曲線
        public const int GVDISP_FANCURVE_MAXNUM = 15;

        //頻率電壓表
        public const int GVDISP_VFPT_MAXNUM = 255;

        //溫度計算點
        public const int GVDISP_TFPT_MAXNUM = 3;
    }

    /// <summary>
    /// Snapshot of one card's current clocks, voltages and power state; dwPerfs is a bit set, so
    /// several supply states can be flagged at once.
    /// </summary>
    public struct GVDISP_ACTIVITY
    {
        //目前供電状态
        //BIT0 : Q8 , BIT1 : Q6p1 , BIT2 : Q6p2 , BIT3 : Q8_2
        public uint dwPerfs;

        //目前效能等級
        public int nCurPerfLevel;

        //GPU基礎频率
        public int nGpuBaseClock;

        //GPU加速頻率
        public int nGpuBoostClock;

        //記憶體頻率
        public int nMemBaseClock;

        //GPU基礎電壓
        public uint nGpuBaseVoltage;

        //GPU加速電壓
        public uint nMaxBaseVoltage;

        //目前显卡供电状态
        public GVDISP_CUR_PERF curPerfs;
    }

    /// <summary>
    /// Like the other enums here, members take implicit values 0, 1, 2… in declaration order, so
    /// reordering them changes any stored or exchanged numeric value.
    /// </summary>
    public enum GVDISP_CLOCK_AUTO_ID
    {
        DEFAULT,     //正常頻率模式
        OVERGCLK,    //超頻模式
        UNDERVOLT,   //低電壓模式
        OVERVRAM     //超默頻模式
    }

    public enum GVDISP_CLOCK_DOMAIN_ID
    {
        GPU,      //核心頻率
        MEMORY,   //記憶體頻率
        SHADER,   //著色單元頻率
        GPU_MIN,  //核心頻率最小值
        GPU_MAX   //核心頻率最大值
    }

    public enum GVDISP_CLOCK_PRESET_ID
    {
        CUSTOM,     //自訂
        POWERSAVER, //省電
        QUIET,      //靜謐
        BALANCED,   //均衡
        TURBO,      //超頻
        RAGE        //狂暴
    }

    public enum GVDISP_CLOCK_TUNING_ID
    {
        AUTO,       //自動調頻
        PRESET,     //預設模式
        VRAM_LEVEL, //部分手動調頻
        MANUAL      //完全手動調頻
    }

    /// <summary>
    /// Pairs a fixed-frequency range with an adjustable range, both of the GVDISP_PARAM_RANGE type.
    /// </summary>
    public struct GVDISP_CLOCK_VFINFO
    {
        public GVDISP_PARAM_RANGE stVfIndex; //固定頻率
        public GVDISP_PARAM_RANGE stRangesd; //可調節範圍
    }

    /// <summary>
    /// Pairs a curve index with a signed offset; the sample values in the comments show the offset
    /// may be negative.
    /// </summary>
    public struct GVDISP_CLOCK_VFOFFSET
    {
        //1125
        public int nIndex;

        //-80000
        public int nOffset;
    }

    /// <summary>
    /// One voltage/frequency curve point: an index plus a value holding both voltage and clock, as
    /// the sample numbers in GVDISP_CLOCK_VFPT_VAL show.
    /// </summary>
    public struct GVDISP_CLOCK_VFPT
    {
        //1125     //頻率
        public int nIndex;

        //885000   //電壓
        public GVDISP_CLOCK_VFPT_VAL value;
    }

    public struct GVDISP_CLOCK_VFPT_VAL
    {
        public int nVoltage;//電壓 885000
        public int nClock;//頻率 1125
    }

    /// <summary>
    /// Members are grouped by prefix into separate numeric bands (K_ from 8193, M_ from 12289, X_
    /// from 16385); VgaLedApi compares X_GAMINGBOX, X_208TIXEB and X_4090IXEB against the whole
    /// device id.
    /// </summary>
    public enum DEVICE_ID
    {
        K_XK700_104 = 8193,
        K_XK700_105 = 8194,
        K_XK700_106 = 8195,
        K_XK700_109 = 8196,
        K_K7_104 = 8209,
        K_K7_105 = 8210,
        K_K7_106 = 8211,
        K_K7_109 = 8212,
        K_K9_104 = 8225,
        K_K9_105 = 8226,
        K_K1_104 = 8241,
        K_K1_105 = 8242,

        M_XM300 = 12289,
        M_M3 = 12290,
        M_M5 = 12291,
        M_M2 = 12292,
        M_M4 = 12293,

        X_1070IXEB = 16385,
        X_1080IXEB = 16386,
        X_XTC700 = 16387,
        X_XC300W = 16388,
        X_XC700W = 16389,
        X_XH300 = 16390,
        X_H5 = 16391,
        X_AC300W = 16392,
        X_ATC700 = 16393,
        X_P7 = 16394,
        X_AC300W_LITE = 16395,
        X_ATC800 = 16396,
        X_GAMINGBOX = 16397,
        X_AIO = 16398,
        X_AMP900 = 16399,
        X_208TIXEB = 16400,
        X_AC700G = 16401,
        X_AIOV2 = 16402,
        X_AIO_NO_LED = 16403,
        X_P1200W = 16404,
        X_AIOV2H = 16405,
        X_AIOV2EX = 16406,
        X_4090IXEB = 16407,
    }
}
