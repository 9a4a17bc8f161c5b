/*
 * Declares plain value types and enums for display adapter tuning: fan, power, temperature,
 * voltage, clock, memory type and display mode data, plus flag constants for performance readings.
 * Several info structs wrap the same GVDISP_PARAM_RANGE of max, min and step, so range handling is
 * shared. GVDISP_TUNING_VALUE joins clock bounds with enum selections. GVDISP_PERF holds nine
 * single-bit flags whose names match the nine fields of GVDISP_CUR_PERF.
 */
namespace QuavaLor
{
    /// <summary>
    /// All three fields start at 0 in a default instance, so an unfilled range has nMin = nMax =
    /// nStep = 0.
    /// </summary>
    public struct GVDISP_PARAM_RANGE { public int nMax, nMin, nStep; };
    public struct GVDISP_FANSPEED_INFO { public GVDISP_PARAM_RANGE stRange; };

    public enum GVDISP_FANCTRL_MODE
    {
        AUTO,
        MANUAL
    };

    public struct GVDISP_FANCURVE_DATA
    {
        public int nDB;
        public int nRpm;
        public int nTemperature;
    };

    public enum GVDISP_FANSPD_TYPE
    {
        PERCENT,
        RPM
    };

    public struct GVDISP_POWER_INFO { public GVDISP_PARAM_RANGE stRange; };

    /// <summary>
    /// Values follow declaration order from UNKNOWN = 0, so a default value reads as UNKNOWN and
    /// DDR5X is 8; inserting a member renumbers everything after it.
    /// </summary>
    public enum GVDISP_RAM_TYPE
    {
        UNKNOWN,
        SDRAM,
        DDR1,
        DDR2,
        DDR3,
        DDR4,
        DDR5,
        LPDDR2,
        DDR5X,
        DDR6,
        DDR6X,
    };

    public struct GVDISP_TUNING_VALUE
    {
        public int nGpuClkMin;
        public int nGpuClkMax;
        public GVDISP_CLOCK_TUNING_ID tuningType;
        public GVDISP_CLOCK_AUTO_ID autoVal;
        public GVDISP_CLOCK_PRESET_ID presetVal;
        public GVDISP_CLOCK_VRAM_LEVEL_ID vramLevel;
    };

    public enum GVDISP_CTRL_MODE
    {
        DRIVER,
        FIRMWARE
    };

    public enum GVDISP_VOLTAGE_TYPE
    {
        LEVEL,
        VALUE
    };

    public enum GVDISP_VOLTAGE_DOMAIN_ID
    {
        GPU,
        MEMORY,
        PCIE,
        VDDCI,
        /// <summary>
        /// MAX is 4, the number of domains declared before it.
        /// </summary>
        MAX
    }

    public struct GVDISP_VOLTAGE_INFO
    {
        public GVDISP_PARAM_RANGE stLevel;
        public GVDISP_PARAM_RANGE stRange;
    };

    public struct GVDISP_VOLTAGES
    {
        public int nLevel;
        public int nVoltage;
    };

    public struct GVDISP_CUR_PERF
    {
        public int nGpuClock;
        public int nMemoryClock;
        public int nShaderClock;
        public uint nGpuVoltage;
        public int nPower;
        public int nGpuUsage;
        public int nMemUsage;
        public int nTemperature;
        public int nTGP;
    };

    public struct GVDISP_TEMP_INFO { public GVDISP_PARAM_RANGE stRange; };

    public struct GVDISP_THERMAL_TFPTS_VAL
    {
        public int nTemperature;
        public int nClock;
    };

    /// <summary>
    /// The strap names restart at 0, so each number from 0 to 5 has two names, for example 3 is
    /// both AUTOMATIC and the fourth strap; Enum.ToString on such a value may return either name.
    /// </summary>
    public enum GVDISP_CLOCK_VRAM_LEVEL_ID
    {
        DEFAULT,
        FASTTIMING,
        FASTTIMINGLEVEL2,
        AUTOMATIC,
        MEMORYTIMINGLEVEL1,
        MEMORYTIMINGLEVEL2,
        // the memory timing straps that the AMD OC page lists, the same values 0..5
        VRAMLATENCY_STRAP_AUTO = 0, VRAMLATENCY_STRAP_HYNIX, VRAMLATENCY_STRAP_SAMSUNG, VRAMLATENCY_STRAP_ELPIDA, VRAMLATENCY_STRAP_MICRON, VRAMLATENCY_STRAP_AMD
    };

    public enum GVDISP_DISPLAY_DOMAIN_ID
    {
        GVDISP_DISPLAY_DOMAIN_ID_CLOCK
    }

    public struct GVDISP_DISPLAY_RANGE
    {
        public int nWidth;
        public int nHeight;
        public GVDISP_PARAM_RANGE stDisplay;
    };

    public struct GVDISP_DISPLAY
    {
        public int nWidth;
        public int nHeight;
        public int nColor;
        public int nRefreshRate;
        public int nPixelClock;
    };

    /// <summary>
    /// Each location part is one byte, so it holds 0 to 255.
    /// </summary>
    public struct GVDISP_VGA_LOC
    {
        public byte acBus;
        public byte acDevice;
        public byte acFunction;
    };

    public struct GVDISP_PERF
    {
        /// <summary>
        /// Each flag is a distinct power of two, so they combine with |, for example GPUCLK |
        /// TEMPERATURE is 0x41.
        /// </summary>
        public const uint GPUCLK = 0x00000001;
        public const uint MEMCLK = 0x00000002;
        public const uint SHDCLK = 0x00000004;
        public const uint GPUVOL = 0x00000008;
        public const uint POWER = 0x00000010;
        public const uint GPUUSAGE = 0x00000020;
        public const uint TEMPERATURE = 0x00000040;
        public const uint MEMUSAGE = 0x00000080;
        public const uint TGP = 0x00000100;
        /// <summary>
        /// ALL sets all 32 bits, including those no flag names.
        /// </summary>
        public const uint ALL = 0xffffffff;
    }
}
