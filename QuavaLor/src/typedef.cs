/*
 * Declares the marshaling layouts and native entry points for a lighting and display control
 * library, plus a helper that turns a device id into a model name. The GVDISP_ structs use
 * sequential, ANSI-charset layouts whose arrays are embedded inline at a fixed length. Each struct
 * has an alloc method that creates its array at exactly that length, and it must run before
 * entries are written or the struct goes to native code. InvkGvLedApi binds static cdecl externs
 * in GvLedLib.dll, each returning a uint status, and declares two callback delegate types.
 * GetModelName tests id ranges and then exact DEVICE_ID values, calling the library's model-name
 * exports for some ids.
 */
namespace QuavaLor
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    
    /// <summary>
    /// Sequential layout keeps the fields in declaration order when marshaled; CharSet.Ansi only
    /// matters for string or char fields, and this struct has none.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct GVDISP_CLOCKS
    {
        /// <summary>
        /// This count is a separate int; the marshaled array below is always 15 entries, whatever
        /// value this holds.
        /// </summary>
        public int nNumPerfLs;
        
        /// <summary>
        /// ByValArray embeds the array in the struct as 15 ints (60 bytes) right after the count,
        /// instead of passing a pointer, so the managed array has to supply that many elements;
        /// alloc creates it at exactly 15.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=15)]
        public int[] nPerfLClocks;
        
        /// <summary>
        /// A default struct holds null here, so writing entries before this call throws. Because
        /// this is a struct, call it on the variable itself; calling it on a copy, such as a value
        /// returned from a property, leaves the original's array null.
        /// </summary>
        public void alloc()
        {
            this.nPerfLClocks = new int[15];
        }
    }
    
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct GVDISP_CLOCK_VFPTS
    {
        /// <summary>
        /// The array below always marshals as 255 entries whatever this count says.
        /// </summary>
        public int nNumVFPoints;
        
        /// <summary>
        /// Each GVDISP_CLOCK_VFPT is laid out inline, so this field takes 255 times that element's
        /// marshaled size, after the 4-byte count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=255)]
        public QuavaLor.GVDISP_CLOCK_VFPT[] vfs;
        
        public void alloc()
        {
            // Sized to match SizeConst 255; the same call-on-the-variable rule as the other alloc
            // methods applies.
            this.vfs = new QuavaLor.GVDISP_CLOCK_VFPT[255];
        }
    }
    
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct GVDISP_CLOCK_VFSET
    {
        /// <summary>
        /// Same shape as GVDISP_CLOCK_VFPTS, but the 255 inline elements are GVDISP_CLOCK_VFOFFSET
        /// values.
        /// </summary>
        public int nNumVFPoints;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=255)]
        public QuavaLor.GVDISP_CLOCK_VFOFFSET[] offset;
        
        public void alloc()
        {
            // Creates all 255 elements up front; an element struct needing its own alloc would
            // still have to be set up separately.
            this.offset = new QuavaLor.GVDISP_CLOCK_VFOFFSET[255];
        }
    }
    
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct GVDISP_FANCURVE
    {
        /// <summary>
        /// Marshaled first, at offset 0, ahead of the step count and steps.
        /// </summary>
        public QuavaLor.GVDISP_FANCTRL_MODE mode;
        
        public int nStepCount;
        
        /// <summary>
        /// Fifteen GVDISP_FANCURVE_DATA elements are embedded inline after mode and nStepCount,
        /// regardless of nStepCount.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=15)]
        public QuavaLor.GVDISP_FANCURVE_DATA[] steps;
        
        public void alloc()
        {
            this.steps = new QuavaLor.GVDISP_FANCURVE_DATA[15];
        }
    }
    
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct GVDISP_THERMAL_TFINFO
    {
        /// <summary>
        /// The struct consists only of this inline array, so its marshaled size is exactly 15 times
        /// the size of GVDISP_PARAM_RANGE.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=15)]
        public QuavaLor.GVDISP_PARAM_RANGE[] stRanges;
        
        public void alloc()
        {
            this.stRanges = new QuavaLor.GVDISP_PARAM_RANGE[15];
        }
    }
    
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct GVDISP_THERMAL_TFPTS
    {
        /// <summary>
        /// The three inline elements come first, so nTemperatureCap sits after all three in the
        /// marshaled layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        public QuavaLor.GVDISP_THERMAL_TFPTS_VAL[] value;
        
        /// <summary>
        /// Its offset depends on the size of GVDISP_THERMAL_TFPTS_VAL, so a change to that struct
        /// moves this field.
        /// </summary>
        public int nTemperatureCap;
        
        public void alloc()
        {
            // Creates exactly the three elements SizeConst requires.
            this.value = new QuavaLor.GVDISP_THERMAL_TFPTS_VAL[3];
        }
    }

    /// <summary>
    /// With default packing the byte fields get padding: nSavePort at offset 0, three pad bytes,
    /// nRegAddrUsed at 4, szRegAddr at 8 through 263, nDataSize at 264, nI2cSpeed at 268, nDDCPort
    /// at 272, and the whole struct rounded up to 276 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct GVDISP_I2C_REGADDR
    {
        /// <summary>
        /// Being a single byte before an int, this field is followed by three padding bytes in the
        /// marshaled form; reordering fields changes every offset after it.
        /// </summary>
        public byte nSavePort;
        public int nRegAddrUsed;

        /// <summary>
        /// A 256-byte inline buffer, marshaled in place as raw bytes rather than a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] szRegAddr;

        public int nDataSize;
        public int nI2cSpeed;
        public byte nDDCPort;

        public void alloc()
        {
            // Gives szRegAddr the 256 bytes SizeConst expects; call before filling register bytes.
            this.szRegAddr = new byte[256];
        }
    }

    /// <summary>
    /// Every extern here uses ExactSpelling, so the runtime looks up only the named dllexp_ entry
    /// with no A or W suffix probing. The library is loaded on the first call, and a missing DLL or
    /// entry point surfaces then as DllNotFoundException or EntryPointNotFoundException.
    /// </summary>
    public class InvkGvLedApi
    {
        /// <summary>
        /// Cdecl callback type for device connection changes; the native side receives a function
        /// pointer, not the delegate object.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void GvDeviceStateChanged(int iConntState, int iDeviceID);

        /// <summary>
        /// Relative path including a subfolder, passed to the runtime's native library loader on
        /// first use.
        /// </summary>
        const string ModuleName = "GvDll\\GvLedLib.dll";

        /// <summary>
        /// iDeviceCount is passed by reference and can be read back. The int[] is blittable, so it
        /// is pinned and the library writes straight into the caller's array; no capacity is
        /// passed, so the array must already hold as many ids as the library may report.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedInitial", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedInitial(ref int iDeviceCount, int[] iDeviceIdArray, int iSyncMBLed, int iK7InitLater);

        /// <summary>
        /// Same buffer rules as GvLedInitial; only the third argument differs, an init type instead
        /// of the motherboard-sync flag.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedInitial2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedInitial2(ref int iDeviceCount, int[] iDeviceIdArray, int iInitType, int iK7InitLater);

        /// <summary>
        /// Fills the caller's id array in place with no capacity argument, like the initial calls.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetDevicies", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetDevicies(ref int iDeviceCount, int[] iDeviceIdArray);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetVersion", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetVersion(ref int iMajorVersion, ref int iMinorVersion);

        /// <summary>
        /// config goes by reference, so the library fills the caller's struct and the values are
        /// copied back after the call.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGet(int nIndex, ref GVLED_CFG_V1 config);

        /// <summary>
        /// config is passed by value, so any change the library makes to it is not seen by the
        /// caller. The optional iSyncN30Panel is filled in at the call site, so callers that omit
        /// it pass 0.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedSet(int nIndex, GVLED_CFG_V1 config, int iSyncN30Panel = 0);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedSave", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedSave(int nIndex, GVLED_CFG_V1 config);


        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN20LedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN20LedSet(int nIndex, GVLED_VCFG_N20 config);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN20FWVer", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN20FWVer(int nIndex, ref int iMajorVersion, ref int iMinorVersion);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvM5LedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvM5LedSet(int nIndex, GVLED_M5CFG config);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvM5LedApply", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvM5LedApply(int nIndex, GVLED_M5CFG config);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvKKBInitProfile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvKKBInitProfile(int nIndex);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvKKBLedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvKKBLedSet(int nIndex, GVLED_KCFG2 config);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvKKBLedApply", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvKKBLedApply(int nIndex, GVLED_KCFG2 config);

        /// <summary>
        /// Takes only plain ints, with no config struct.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvATC800Monitor", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvATC800Monitor(int nIndex, int iOn, int iRange, int iLedCount);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvATC800LedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvATC800LedSet(int nIndex, GVLED_ATC800CFG config);

        /// <summary>
        /// Reuses the GVLED_ATC800CFG layout, as do Gv208TIXEBLedSet, Gv208TIXEBLedApply and
        /// GvAIOV2LedSet; changing that struct affects every one of these calls.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvAIOLedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAIOLedSet(int nIndex, GVLED_ATC800CFG config);
        
        /// <summary>
        /// The byte[] is pinned and written in place; no length is passed, so the buffer must be
        /// large enough for whatever the library writes (GetModelName uses 200 bytes).
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetAIOModelName", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetAIOModelName(int nIndex, byte[] model_name);
        
        /// <summary>
        /// Takes no device index; the Card2 to Card4 variants below are separate entries for
        /// further cards, and GetModelName calls only this one and Card2.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetVgaModelName", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetVgaModelName(byte[] modeName);

        /// <summary>
        /// All three readings come back through the ref ints in one call.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetVgaInfo", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetVgaInfo(ref int iGpuTemp, ref int iGpuUsage, ref int iFanSpeed);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetVgaModelNameCard2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetVgaModelNameCard2(byte[] modeName);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetVgaModelNameCard3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetVgaModelNameCard3(byte[] modeName);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetVgaModelNameCard4", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetVgaModelNameCard4(byte[] modeName);

        /// <summary>
        /// Returns a single int per call, with nInfoType choosing which value.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetVgaInfo2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetVgaInfo2(int nInfoType, ref int nInfo);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetVgaInfoCard2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetVgaInfoCard2(ref int iGpuTemp, ref int iGpuUsage, ref int iFanSpeed);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetVgaInfo2Card2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetVgaInfo2Card2(int nInfoType, ref int nInfo);

        [DllImport(ModuleName, EntryPoint = "dllexp_Gv208TIXEBLedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint Gv208TIXEBLedSet(int nIndex, GVLED_ATC800CFG config);

        [DllImport(ModuleName, EntryPoint = "dllexp_Gv208TIXEBLedApply", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint Gv208TIXEBLedApply(int nIndex, GVLED_ATC800CFG config);

        [DllImport(ModuleName, EntryPoint = "dllexp_Gv208SAORUSXLedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint Gv208SAORUSXLedSet(int nIndex, GVLED_VCFG_N208SAX config);

        [DllImport(ModuleName, EntryPoint = "dllexp_Gv208SAORUSXLedApply", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint Gv208SAORUSXLedApply(int nIndex, GVLED_VCFG_N208SAX config);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvAC700GLedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAC700GLedSet(int nIndex, GVLED_AC700G_CFG config);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvAC700GLedApply", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAC700GLedApply(int nIndex, GVLED_AC700G_CFG config);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvAC700GCheckMBLed", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAC700GCheckMBLed(int nIndex, ref int iConnected);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvAC700GSetLedSource", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAC700GSetLedSource(int nIndex, int iSource);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvAC700GGetLedSource", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAC700GGetLedSource(int nIndex, ref int iSource);

        /// <summary>
        /// cfg is copied in by value; BackColor is a separate packed uint color.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30PanelAreaSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30PanelAreaSet(int nIndex, int nArea, GVLED_N30_CFG cfg, uint BackColor);
        
        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30GetPanelMode", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30GetPanelMode(int nIndex, ref int iMode, ref int iDisplayItem);

        /// <summary>
        /// If the library invokes this after GvVGAN30PanelSendImage returns, the caller must keep
        /// the delegate referenced, because the marshaled function pointer does not keep it from
        /// being collected.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void GvPanelProgress(int iPercent);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30SetPanelMode", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30SetPanelMode(int nIndex, int iMode);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30GetPanelSwitch", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30GetPanelSwitch(int nIndex, ref int iOn);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30SetPanelSwitch", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30SetPanelSwitch(int nIndex, int iOn);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30GetPanelDisplay", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30GetPanelDisplay(int nIndex, ref uint uDisplay, ref int iInterval);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30SetPanelDisplay", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30SetPanelDisplay(int nIndex, uint uDisplay, int iInterval);

        /// <summary>
        /// [Out] copies the library's writes back into iModes; iCount is passed by reference, so
        /// iModes must be allocated large enough for the count the library may return.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30GetPanelLoop", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30GetPanelLoop(int nIndex, [Out] int[] iModes, ref int iCount, ref int iInterval);

        /// <summary>
        /// Input only; iCount tells the library how many entries of iModes to read.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30SetPanelLoop", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30SetPanelLoop(int nIndex, int[] iModes, int iCount, int iInterval);

        /// <summary>
        /// The template config is filled in place through the reference; TPL_CFG is the type nested
        /// in VgaPanel.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30GetPanelTpl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30GetPanelTpl(int nIndex, ref VgaPanel.TPL_CFG cfg);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30SetPanelTpl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30SetPanelTpl(int nIndex, VgaPanel.TPL_CFG cfg);

        /// <summary>
        /// pData is pinned for the duration of the call, and uSize is a 64-bit byte count. iFinish
        /// is passed by reference so the library can report completion back to the caller.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30PanelSendImage", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30PanelSendImage(int nIndex, byte[] pData, ulong uSize, int nType, int nCount, int nDelay, [MarshalAs(UnmanagedType.FunctionPtr)] GvPanelProgress Progress, ref int iFinish);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30PanelSave", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30PanelSave(int nIndex);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30LedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30LedSet(int nIndex, VCFG_N30_LED_CFG cfg);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvVGAN30LedApply", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvVGAN30LedApply(int nIndex);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvN30WATERLedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvN30WATERLedSet(int nIndex, GVLED_N30WATER_CFG cfg);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvN30WATERLedApply", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvN30WATERLedApply(int nIndex, GVLED_N30WATER_CFG cfg);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvN307AorusLedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvN307AorusLedSet(int nIndex, GVLED_N30WATER_CFG cfg);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvN307AorusLedApply", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvN307AorusLedApply(int nIndex, GVLED_N30WATER_CFG cfg);

        /// <summary>
        /// The managed name differs from the export, which is dllexp_GvGetDefaultLed, so search by
        /// the export name when matching against the library. Neither color array has a length
        /// argument, so both must be sized for what the library writes.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvGetDefaultLed", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvGetProductDefaultLed(int nIndex, ref int iMode, UInt32[] iColorArray, ref int iMode2, uint[] iColor2Array);

        /// <summary>
        /// The first AIO panel call takes speed and brightness; the V2 call below takes only a mode
        /// and two colors.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvAIOPanelSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAIOPanelSet(int nIndex, int iMode, int iSpeed, int iBright, uint uColor1, uint uColor2);
        
        [DllImport(ModuleName, EntryPoint = "dllexp_GvAIOV2LedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAIOV2LedSet(int nIndex, GVLED_ATC800CFG config);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvAIOV2LedFanCountSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAIOV2LedFanCountSet(int nIndex, int iFanCount);

        /// <summary>
        /// Returns the fan count through the ref argument; pairs with the setter above.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvAIOV2LedFanCountGet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAIOV2LedFanCountGet(int nIndex, ref int iFanCount);
        
        [DllImport(ModuleName, EntryPoint = "dllexp_GvAIOV2PanelSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAIOV2PanelSet(int nIndex, int iMode, uint uColor1, uint uColor2);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvAIOV2GetPanelMode", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvAIOV2GetPanelMode(int nIndex, ref int iMode, ref int iDisplayItem);

        /// <summary>
        /// Same buffer rule as GvLedGetAIOModelName; GetModelName uses 200 bytes.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetAIOV2ModelName", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetAIOV2ModelName(int nIndex, byte[] model_name);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvSetRealTimeColor", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvSetRealTimeColor(int nIndex, uint uColor);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvCommLedSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvCommLedSet(int nIndex, GVLED_COMM_CFG cfg);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvCommLedApply", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvCommLedApply(int nIndex, uint uColor);

        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedGetDeviceFWVersion", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedGetDeviceFWVersion(int nIndex, ref int iMajorVersion, ref int iMinorVersion);
        
        [DllImport(ModuleName, EntryPoint = "dllexp_GvGetN4090IXEBSleepTime", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvGetN4090IXEBSleepTime(int nIndex, ref int iSleepTime);
        
        [DllImport(ModuleName, EntryPoint = "dllexp_GvSetN4090IXEBSleepTime", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvSetN4090IXEBSleepTime(int nIndex, int iSleepTime);
        
        /// <summary>
        /// A library that stores this pointer calls it after registration returns, so the delegate
        /// instance must stay referenced, for example in a static field, as long as it is
        /// registered; otherwise the garbage collector can reclaim it and the stored pointer
        /// becomes invalid.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "dllexp_GvLedSetDeviceStateChangeCallbackFunc", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvLedSetDeviceStateChangeCallbackFunc([MarshalAs(UnmanagedType.FunctionPtr)] GvDeviceStateChanged DevsStateChanged);

        /// <summary>
        /// Private instance helper. Each range branch tests only an upper bound and relies on
        /// earlier branches having excluded smaller ids, so the order of the chain matters. For
        /// example, 4400 fails the first two tests and is caught by the 4608 test, which reads the
        /// second card's name.
        /// </summary>
        string GetModelName(int nDevId)
        {
            // Ids below 4096 (0x1000) have no model.
            if (nDevId < 4096)
            {
                return "Unknown";
            }
            else if (nDevId < 4352)
            {
                // A fresh zeroed 200-byte buffer; the uint status of the call is not checked, so
                // the name is whatever the buffer holds afterward.
                byte[] model_name = new byte[200];
                GvLedGetVgaModelName(model_name);
                // Decodes all 200 bytes as UTF-8 and then removes every NUL character, which
                // strips the zero padding after the name.
                return Encoding.UTF8.GetString(model_name).Replace("\0", "");
            }
            else if (nDevId < 4608)
            {
                byte[] model_name = new byte[200];
                GvLedGetVgaModelNameCard2(model_name);
                return Encoding.UTF8.GetString(model_name).Replace("\0", "");
            }
            else if (nDevId < 8192)
            {
                return "Unknown";
            }
            else if (nDevId < 8209)  // 0x2000 ~ 0x2010 GK-XK700
            {
                return "GK-XK700";
            }
            else if (nDevId < 8225)  // 0x2010 ~ 0x2020 GK-AORUS K7
            {
                return "GK-AORUS K7";
            }
            else if (nDevId < 8241) // 0x2020 ~ 0x2030
            {
                return "GK-AORUS K9";
            }
            else if (nDevId < 8257) // 0x2030 ~ 0x2040
            {
                return "GK-AORUS K1";
            }
            else if (nDevId < 12288) // 0x3000 
            {
                return "Unknown";
            }
            else if (nDevId == (int)DEVICE_ID.M_XM300) 
            {
                return "GM-XM300";
            }
            else if (nDevId == (int)DEVICE_ID.M_M3)
            {
                return "GM-AORUS M3";
            }
            else if (nDevId == (int)DEVICE_ID.M_M5)
            {
                return "GM-AORUS M5";
            }
            else if (nDevId == (int)DEVICE_ID.M_M2)
            {
                return "GM-AORUS M2";
            }
            else if (nDevId == (int)DEVICE_ID.M_M4)
            {
                return "GM-AORUS M4";
            }
            else if (nDevId == (int)DEVICE_ID.X_1070IXEB)
            {
                return "GC-N1070IXEB-8GD";
            }
            else if (nDevId == (int)DEVICE_ID.X_1080IXEB)
            {
                return "GC-N1080IXEB-8GD";
            }
            else if (nDevId == (int)DEVICE_ID.X_XTC700)
            {
                return "GP-XTC700";
            }
            else if (nDevId == (int)DEVICE_ID.X_XC300W)
            {
                return "GP-XC300W";
            }
            else if (nDevId == (int)DEVICE_ID.X_XC700W)
            {
                return "GP-XC700W";
            }
            else if (nDevId == (int)DEVICE_ID.X_XH300)
            {
                return "GP-XH300";
            }
            else if (nDevId == (int)DEVICE_ID.X_H5)
            {
                return "GP-AORUS H5";
            }
            else if (nDevId == (int)DEVICE_ID.X_AC300W)
            {
                return "GB-AC300W";
            }
            else if (nDevId == (int)DEVICE_ID.X_ATC700)
            {
                return "GB-ATC700";
            }
            else if (nDevId == (int)DEVICE_ID.X_P7)
            {
                return "GP-AORUS P7";
            }
            else if (nDevId == (int)DEVICE_ID.X_AC300W_LITE)
            {
                return "GB-AC300W LITE";
            }
            else if (nDevId == (int)DEVICE_ID.X_ATC800)
            {
                return "GP-ATC800";
            }
            else if (nDevId == (int)DEVICE_ID.X_GAMINGBOX)
            {
                return "GAMING BOX";
            }
            else if (nDevId == (int)DEVICE_ID.X_AIO)
            {
                byte[] model_name = new byte[200];
                // Passes the device id itself as the nIndex argument, then decodes the buffer the
                // same way as the card names.
                InvkGvLedApi.GvLedGetAIOModelName(nDevId,model_name);
                return Encoding.UTF8.GetString(model_name).Replace("\0","");
            }
            else if (nDevId == (int)DEVICE_ID.X_AMP900)
            {
                return "GP-AMP900";
            }
            else if (nDevId == (int)DEVICE_ID.X_208TIXEB)
            {
                return "GC-N208TIXEB-11GC";
            }
            else if (nDevId == (int)DEVICE_ID.X_AC700G)
            {
                return "GB-AC700G";
            }
            else if (nDevId == (int)DEVICE_ID.X_AIOV2)
            {
                byte[] model_name = new byte[200];
                // Same handling as the first AIO branch, but through the V2 model-name export.
                InvkGvLedApi.GvLedGetAIOV2ModelName(nDevId,model_name);
                return Encoding.UTF8.GetString(model_name).Replace("\0","");
            }
            // Ids of 12288 or more that match no listed member fall through here. This spelling
            // differs in case from the earlier "Unknown" returns, so a caller testing for an
            // unknown model needs a case-insensitive comparison.
            return "UnKnown";
        }
    }
}
