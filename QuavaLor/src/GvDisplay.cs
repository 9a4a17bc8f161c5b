/*
 * Enumerates graphics cards through the native display library (InvkGvDisplay) and exposes
 * per-card reading and setting of clocks, voltage, power, temperature limit, fans and frequency
 * curves. Enum fills a static cache once, giving each card a feature bitmask built from probe
 * calls, and reads model name, BIOS version and PID from a helper executable. Each GvDisplay
 * instance is bound to one card index. Its constructor reads scale factors, defaults, setting
 * ranges and default curves, which later calls use to convert displayed values to driver offsets
 * and back. An OC scan runs a separate scanner process on a background thread and polls an ini
 * file for its results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using System.Threading;
using System.Xml.Serialization;
using QuavaLor.common;

namespace QuavaLor
{
    /// <summary>
    /// All instances share the static cards cache. Per-instance fields hold the conversion factors
    /// and defaults read once in the constructor for _GpuIndex.
    /// </summary>
    public class GvDisplay
    {
        /// <summary>
        /// FindWindow and SendMessage are used by OcScanStop to reach the scanner window by its
        /// title.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Stays null until Enum runs. After that, Enum returns this same array without asking the
        /// library again, so the card list is fixed for the process lifetime.
        /// </summary>
        static VgaInfo[] cards=null;
        public static void Init()
        {            
            InvkGvDisplay.GvInitDispLib();
        }

        public static void Free()
        {
            InvkGvDisplay.GvFreeDispLib();
        }

        /// <summary>
        /// Builds one VgaInfo per card from a single GvGetVgaInfo call, then probes vendor-specific
        /// capabilities into the Feature bitmask. Bit n of the mask means (Feature)n is supported,
        /// so the mask is always built with 1 &lt;&lt; (int)Feature.X.
        /// </summary>
        public static VgaInfo[] Enum()
        {
            if(cards!= null)
            {
                return cards;
            }
            GVDISP_VGA_INFO vginfo = new GVDISP_VGA_INFO();
            vginfo.alloc();
            InvkGvDisplay.GvGetVgaInfo(ref vginfo);
            cards = new VgaInfo[vginfo.nNumCards];
            for (int i = 0; i < vginfo.nNumCards; i++)
            {
                cards[i] = new VgaInfo();
                cards[i].CardIndex = i;
                cards[i].CardType = (int)vginfo.nCardTypes[i];
                cards[i].MemorySize = vginfo.nMemorySizes[i];
                cards[i].VID = vginfo.wVIDs[i];
                cards[i].DID = vginfo.wDIDs[i];
                cards[i].SSID = vginfo.wSSIDs[i];
                cards[i].SVID = vginfo.wSVIDs[i];
                cards[i].DevDesc = vginfo.sDevDescs[i];
                cards[i].DrvDate = vginfo.sDrvDates[i];
                cards[i].DrvVersion = vginfo.sDrvVersions[i];
                VgaLocation l = new VgaLocation();
                l.Bus = vginfo.stLocs[i].acBus;
                l.Device = vginfo.stLocs[i].acDevice;
                l.Function = vginfo.stLocs[i].acFunction;
                cards[i].Loc = l;
                // Every card starts with only the MemClock bit (MemClock is 2, so the mask is 4).
                // The vendor branches below OR further bits in.
                cards[i].Feature = (1 << (int)Feature.MemClock);
                // The helper output is split on '#' into model, BIOS and PID. exec turns empty or
                // error output into "#", which splits into two parts and therefore takes the
                // empty-strings branch.
                string n = GetModelnameAndBios(i);
                if (n.Split('#').Length < 3)
                {
                    cards[i].Modelname = "";
                    cards[i].BiosVersion = "";
                    cards[i].PID = "";
                }
                else
                {
                    cards[i].Modelname = n.Split('#')[0];
                    cards[i].BiosVersion = n.Split('#')[1];
                    cards[i].PID = n.Split('#')[2];
                }

                // support and stop are shared by all probes of this card. A bit counts only when
                // the call returns 0 and, where the probe returns a flag, that flag is set.
                int support = 0;
                bool stop = false;
                // On ATI cards the bits depend on which native queries succeed. A successful
                // GPU_MIN tuning query enables both the min and max clock bits. FanSpeed is set
                // without a probe, and ZeroFan needs the returned stop flag to be true.
                if (cards[i].CardType == (int)VGA_TYPE.ATI) {
                    GVDISP_CLOCK_INFO gpuMin = new GVDISP_CLOCK_INFO();
                    gpuMin.alloc();
                    if (InvkGvDisplay.GvGetClockTuningInfo(i, GVDISP_CLOCK_DOMAIN_ID.GPU_MIN, ref gpuMin) == 0) {
                        cards[i].Feature |= (1 << (int)Feature.GpuMinClock)|(1 << (int)Feature.GpuMaxClock);
                    }

                    GVDISP_POWER_INFO power = new GVDISP_POWER_INFO();
                    if (InvkGvDisplay.GvGetPowerInfo(i, ref power) == 0) {
                        cards[i].Feature |= (1 << (int)Feature.Power);
                    }

                    GVDISP_VOLTAGE_INFO gpuVol = new GVDISP_VOLTAGE_INFO();
                    if (InvkGvDisplay.GvGetPerfVoltageInfo(i, GVDISP_VOLTAGE_DOMAIN_ID.GPU, ref gpuVol, GVDISP_CTRL_MODE.DRIVER) == 0) {
                        cards[i].Feature |= (1 << (int)Feature.GpuVoltage);
                    }

                    cards[i].Feature |= (1 << (int)Feature.FanSpeed);

                    if (InvkGvDisplay.GvGetZeroFan(i, ref stop, -1) == 0 && stop) {
                        cards[i].Feature |= (1 << (int)Feature.ZeroFan);
                    }
                }
                // On NVIDIA cards GpuClock, Power and Temperature are set without probing.
                // FanSpeed is withheld for model names containing " WB-". ZeroFan is set whenever
                // the query returns 0, whatever the returned flag.
                if (cards[i].CardType == (int)VGA_TYPE.NVIDIA) {
                    cards[i].Feature |= (1 << (int)Feature.GpuClock);
                    if (!cards[i].Modelname.Contains(" WB-")) {
                        cards[i].Feature |= (1 << (int)Feature.FanSpeed);
                    }
                    cards[i].Feature |= (1 << (int)Feature.Power);
                    cards[i].Feature |= (1 << (int)Feature.Temperature);
                    if(InvkGvDisplay.GvIsNvBoost4(ref support, i) == 0 && support == 1) {
                        cards[i].Feature |= (1 << (int)Feature.TempCurve);
                    }
                    if (InvkGvDisplay.GvIsNvBoost3(ref support, i) == 0 && support == 1) {
                        cards[i].Feature |= (1 << (int)Feature.GpuVoltage);
                    }
                    if (InvkGvDisplay.GvIsSupportOcScan(ref support, i) == 0 && support == 1) {
                        cards[i].Feature |= (1 << (int)Feature.OcScan);
                    }
                    if (InvkGvDisplay.GvGetZeroFan(i, ref stop, -1) == 0) {
                        cards[i].Feature |= (1 << (int)Feature.ZeroFan);
                    }
                }
            }
            return cards;
        }
        /// <summary>
        /// Looks up this instance's card in the shared cache. Any exception from the lookup, such
        /// as an index out of range, yields null.
        /// </summary>
        public VgaInfo info
        {
            get
            {
                try
                {
                    return cards[_GpuIndex];
                }
                catch(Exception)
                {
                    return null;
                }
            }
        }
        public SettingRange Range
        {
            get
            {
                return _range;
            }
        }
        /// <summary>
        /// Runs the helper executable with the card index as its only argument and returns its raw
        /// standard output, or "#" as exec substitutes.
        /// </summary>
        private static string GetModelnameAndBios(int nIndex)
        {
            return exec(Path.Combine(Common.AssemblyDirectory, "GvDll\\Gv.exe"), nIndex.ToString());
        }

        /// <summary>
        /// Starts the process with both streams redirected and checks HasExited once per second. It
        /// then reads all standard output and drains standard error.
        /// </summary>
        private static string exec(string exePath, string parameters)
        {
            Process proc = Process.Start(new ProcessStartInfo
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                UseShellExecute = false,
                FileName = exePath,
                Arguments = parameters,
                Verb = "runas"
            });
            StreamReader str = proc.StandardOutput;
            StreamReader err = proc.StandardError;
            while (!proc.HasExited)
            {
                Thread.Sleep(1000);
            }

            string ret = str.ReadToEnd();
            err.ReadToEnd();
            proc.Dispose();

            // Empty output, or output containing "Error", becomes "#" so that callers' '#' split
            // yields fewer than three fields.
            if (string.IsNullOrEmpty(ret) || ret.IndexOf("Error") >= 0)
            {
                ret = "#";
            }

            return ret;
        }

        /// <summary>
        /// Starts the program through the shell with the runas verb and returns at once. The caller
        /// polls the returned Process; OcScanBegin does so with HasExited.
        /// </summary>
        public static Process execnowait(string exePath, string parameters)
        {
            Process proc = Process.Start(new ProcessStartInfo
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = false,
                UseShellExecute = true,
                FileName = exePath,
                Arguments = parameters,
                Verb = "runas"
            });
            return proc;
        }

        /// <summary>
        /// Defaults to one fan and is overwritten by GvGetFanCtrlCount in the constructor.
        /// </summary>
        int _FanCount = 1;
        int _GpuIndex;
        /// <summary>
        /// Factor between the driver's memory clock and the displayed memory clock. It is chosen
        /// from the RAM type in the constructor and applied in GetRange, GetPerformance,
        /// SetPerformance and GetMonitorData.
        /// </summary>
        int _MemDouble = 1;
        SettingRange _range;
        /// <summary>
        /// Added to the driver's top performance-level GPU clock to get the displayed clock, and
        /// subtracted again in SetPerformance.
        /// </summary>
        int _GpuBoostClk;
        int _GpuBaseClk;
        /// <summary>
        /// Already multiplied by _MemDouble, so it is in displayed units and can be added directly
        /// to scaled memory clocks.
        /// </summary>
        int _MemBaseClk;
        int _GpuDefaultClk;
        int _GpuDefaultMinClk;
        int _GpuDefaultMaxClk;
        int _MemDefaultClk;

        int _PowerDefault;
        int _TempDefault;
        int _VolDefault;
        /// <summary>
        /// Set only when GetRange succeeds for GpuClock or MemClock. SetPerformance writes to level
        /// count - 1, so the matching range must have been read first; the constructor does this
        /// for each card whose feature bit is set.
        /// </summary>
        int _GpuNumPerfL;
        int _MemNumPerfL;
        /// <summary>
        /// Default curves are captured once at construction. SetClockCurve sends differences from
        /// _clkDefaultCurve.
        /// </summary>
        GVDISP_CLOCK_VFPTS _clkDefaultCurve;
        GVDISP_THERMAL_TFPTS _TempDefaultCurve;
        FanCurve[] _fancurve;
        Process _OcScanProcess;
        /// <summary>
        /// Set by OcScanBegin and cleared by OcScanStop. The scan thread checks it between its
        /// startup steps.
        /// </summary>
        bool _bScaning=false;

        /// <summary>
        /// Construction order matters. _MemDouble and _MemBaseClk must be known before the memory
        /// default and range are computed, _GpuBoostClk before the GPU clock default and range, and
        /// _fancurve must exist before GetRange(FanSpeed) fills it.
        /// </summary>
        public GvDisplay(int nIndex)
        {
            _GpuIndex = nIndex;
            if(cards == null)
            {
                Enum();
            }
            _range = new SettingRange();
            InvkGvDisplay.GvGetFanCtrlCount(_GpuIndex, ref _FanCount);
            // With no fan controllers, _fancurve stays null and the FanSpeed range loop below runs
            // zero times.
            if(_FanCount > 0)
            {
                _fancurve = new FanCurve[_FanCount];
            }
            // RAM multiplier: on NVIDIA any type from DDR3 upward gives 2. On other cards DDR3
            // gives 2, DDR5 gives 4 and DDR6 gives 8, and anything else keeps 1. For example, a
            // non-NVIDIA DDR6 card reporting 1750 shows 1750 * 8 = 14000.
            GVDISP_RAM_TYPE r = GVDISP_RAM_TYPE.UNKNOWN;
            if (InvkGvDisplay.GvGetRamType(_GpuIndex, ref r) == 0)
            {
                if (IsNvCard && r >= GVDISP_RAM_TYPE.DDR3)
                {
                    _MemDouble = 2;
                }
                if(!IsNvCard && r == GVDISP_RAM_TYPE.DDR3)
                {
                    _MemDouble = 2;
                }
                if (!IsNvCard && r == GVDISP_RAM_TYPE.DDR5)
                {
                    _MemDouble = 4;
                }
                if (!IsNvCard && r == GVDISP_RAM_TYPE.DDR6)
                {
                    _MemDouble = 8;
                }
            }
            
            // AMD tuning is reset to its default before the reads below, so the values captured
            // here are those of the default tuning.
            if (IsAmdCard)
            {
                InvkGvDisplay.GvSetClockTuningDefault(_GpuIndex);
            }
            GVDISP_ACTIVITY activity = new GVDISP_ACTIVITY();
            if(InvkGvDisplay.GvGetActivity(_GpuIndex, ref activity) == 0)
            {
                _GpuBaseClk = activity.nGpuBaseClock;
                _GpuBoostClk = activity.nGpuBoostClock;
                _MemBaseClk = activity.nMemBaseClock * _MemDouble;
            }

            GVDISP_CLOCKS clocks = new GVDISP_CLOCKS();
            GVDISP_TUNING_VALUE tuning = new GVDISP_TUNING_VALUE();
            GVDISP_VOLTAGES voltages = new GVDISP_VOLTAGES();

            if (InvkGvDisplay.GvGetPerfClockDefault(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU, ref clocks) == 0)
            {
                // The default GPU clock is the last, highest performance level plus the boost
                // clock. For example, a level value of 100 with a 1800 boost gives 1900.
                _GpuDefaultClk = clocks.nPerfLClocks[clocks.nNumPerfLs - 1] + _GpuBoostClk;
            }

            if (IsAmdCard && InvkGvDisplay.GvGetClockTuning(_GpuIndex, ref tuning) == 0)
            {
                _GpuDefaultMinClk = tuning.nGpuClkMin;
                _GpuDefaultMaxClk = tuning.nGpuClkMax;
            }


            // The default memory clock is the top level times the multiplier plus the base. For
            // example, 500 * 2 + 7000 gives 8000. On AMD the current perf clock read next replaces
            // it when that call succeeds.
            if (InvkGvDisplay.GvGetPerfClockDefault(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.MEMORY, ref clocks) == 0)
            {
                _MemDefaultClk = clocks.nPerfLClocks[clocks.nNumPerfLs - 1] * _MemDouble + _MemBaseClk;
            }

            if (IsAmdCard && InvkGvDisplay.GvGetPerfClock(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.MEMORY, ref clocks) == 0)
            {
                _MemDefaultClk = clocks.nPerfLClocks[clocks.nNumPerfLs - 1] * _MemDouble + _MemBaseClk;
            }

            int val=0;

            // For power and voltage, a successful AMD read of the current value overrides the
            // default just read.
            if (InvkGvDisplay.GvGetPowerDefault(_GpuIndex, ref val) == 0)
            {                
                _PowerDefault = val;
            }
            if (IsAmdCard && InvkGvDisplay.GvGetPower(_GpuIndex, ref val) == 0)
            {
                _PowerDefault = val;
            }

            if (InvkGvDisplay.GvGetTempDefault(_GpuIndex, ref val) == 0)
            {                
                _TempDefault = val;
            }

            if (InvkGvDisplay.GvGetPerfOVoltageDefault(_GpuIndex, ref val) == 0)
            {          
                _VolDefault = val;
            }
            if (IsAmdCard && InvkGvDisplay.GvGetPerfVoltage(_GpuIndex, GVDISP_VOLTAGE_DOMAIN_ID.GPU, ref voltages, GVDISP_CTRL_MODE.DRIVER) == 0)
            {
                // The AMD driver voltage is divided by 1000 into the unit that SetPerformance
                // multiplies back by 1000.
                _VolDefault = voltages.nVoltage / 1000;
            }

            // Walks the feature values from GpuClock (1) to GpuMaxClock (11) and fills the
            // matching range only for bits set on this card. ZeroFan, OcScan and TempCurve have no
            // case, and ranges for unset bits remain null.
            for (int i = (int)Feature.GpuClock; i < (int)Feature.Qty; i++)
            {
                if((1<<i & info.Feature )!= 0)
                {
                    switch ((Feature)i)
                    {
                        case Feature.GpuClock:
                            _range.GpuClk = GetRange(i);
                            break;
                        case Feature.GpuMinClock:                            
                            _range.GpuMinClk = GetRange(i);
                            break;
                        case Feature.GpuMaxClock:
                            _range.GpuMaxClk = GetRange(i);
                            break;
                        case Feature.MemClock:
                            _range.MemClk = GetRange(i);
                            break;
                        case Feature.GpuVoltage:
                            _range.GpuVol = GetRange(i);
                            break;
                        case Feature.Power:
                            _range.Power = GetRange(i);
                            break;
                        case Feature.Temperature:
                            _range.Temp = GetRange(i);
                            break;
                        case Feature.FanSpeed:
                            // Each fan gets a percent range and an RPM range. GetRange(FanSpeed)
                            // also stores that fan's default curve in _fancurve[j].
                            _range.FanSpd = new ParamRange[_FanCount];
                            _range.FanRpm = new ParamRange[_FanCount];
                            for (int j = 0; j < _FanCount; j++)
                            {
                                _range.FanSpd[j] = GetRange(i, (int)(GVDISP_FANSPD_TYPE.PERCENT), j);
                                _range.FanRpm[j] = GetRange(i, (int)(GVDISP_FANSPD_TYPE.RPM), j);
                            }
                            break;
                    }
                }
            }
            GetCurClockCurve(ref _clkDefaultCurve, true);
            GetTempClockCurve(ref _TempDefaultCurve, true);
        }

        /// <summary>
        /// Vendor checks read the cached card through info, which depends on the shared cache
        /// having been filled.
        /// </summary>
        public bool IsNvCard { get { return info.CardType == (int)VGA_TYPE.NVIDIA;} }
        public bool IsAmdCard { get { return info.CardType == (int)VGA_TYPE.ATI; } }
        public int FanCount { get { return _FanCount;} }
        public FanCurve[] FanDefault { get { return _fancurve; } }
        public int GpuDefaultClk { get { return _GpuDefaultClk; } }
        public int GpuDefaultMinClk { get { return _GpuDefaultMinClk; } }
        public int GpuDefaultMaxClk { get { return _GpuDefaultMaxClk; } }
        public int MemDefaultClk { get { return _MemDefaultClk; } }
        public int PowerDefault { get { return _PowerDefault; } }
        public int TempDefault { get { return _TempDefault; } }
        public int VolDefault { get { return _VolDefault; } }
        public GVDISP_CLOCK_VFPTS clkDefaultCurve { get { return _clkDefaultCurve;} }
        public GVDISP_THERMAL_TFPTS TempDefaultCurve { get { return _TempDefaultCurve; } }

        /// <summary>
        /// Converts a displayed value into what the driver expects, reversing GetPerformance, and
        /// returns true only when the native call returns 0. For memory, (8000 - 7000) / 2 gives a
        /// level value of 500, with integer division truncating. For the fan cases nValue2 is the
        /// fan index, and for Temperature nValue2 == 1 is passed as the boolean flag.
        /// </summary>
        public bool SetPerformance(Perf Type,int nValue1,int nValue2=0)
        {
            switch (Type)
            {
                case Perf.GpuClock:
                    return InvkGvDisplay.GvSetPerfClock(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU, _GpuNumPerfL - 1, nValue1 - _GpuBoostClk) == 0;              
                case Perf.MemClock:
                    return InvkGvDisplay.GvSetPerfClock(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.MEMORY, _MemNumPerfL - 1, (nValue1 - _MemBaseClk) / _MemDouble) == 0;
                case Perf.GpuVoltage:
                    if (IsNvCard)
                    {
                        return InvkGvDisplay.GvSetPerfOVoltage(_GpuIndex, nValue1) == 0;
                    }
                    // On non-NVIDIA cards the voltage is multiplied by 1000 back to driver units,
                    // matching the division in GetRange and the constructor.
                    return InvkGvDisplay.GvSetPerfVoltage(_GpuIndex, GVDISP_VOLTAGE_DOMAIN_ID.GPU, GVDISP_VOLTAGE_TYPE.VALUE, (uint)(nValue1 * 1000), GVDISP_CTRL_MODE.DRIVER) == 0;
                case Perf.Power:
                    return InvkGvDisplay.GvSetPower(_GpuIndex, nValue1) == 0;
                case Perf.Temperature:
                    return InvkGvDisplay.GvSetTemp(_GpuIndex, nValue1, nValue2 == 1) == 0;
                case Perf.FanSpeed:                                                             
                    return InvkGvDisplay.GvSetCurrentFanSpeed(_GpuIndex, nValue2, GVDISP_FANSPD_TYPE.PERCENT, nValue1, GVDISP_CTRL_MODE.DRIVER) == 0;
                case Perf.FanRpm:
                    return InvkGvDisplay.GvSetCurrentFanSpeed(_GpuIndex, nValue2, GVDISP_FANSPD_TYPE.RPM, nValue1, GVDISP_CTRL_MODE.DRIVER) == 0;
                default:
                    return false;
            }
        }

        public bool SetTuning(GpuTuning tuning)
        {
            // Converts the tuning to the native struct and passes it in a single call.
            return InvkGvDisplay.GvSetClockTuning(_GpuIndex, tuning.toVal()) == 0;
        }

        /// <summary>
        /// tuning is replaced by a new object even when the native call fails; only the return
        /// value shows the failure.
        /// </summary>
        public bool GetTuning(ref GpuTuning tuning)
        {
            GVDISP_TUNING_VALUE val = new GVDISP_TUNING_VALUE();
            uint ret = InvkGvDisplay.GvGetClockTuning(_GpuIndex, ref val);
            tuning = new GpuTuning(val);
            return ret == 0;
        }

        /// <summary>
        /// Decodes a support bitmask into the list of set bit positions: bits 0–3 for AUTO, 1–5 for
        /// PRESET and 0–5 for VRAM_LEVEL. For example, a mask of 0b1010 for AUTO gives [1, 3]. The
        /// list is cleared first and stays empty for other tuning types or when no bits are set.
        /// </summary>
        public bool GetTuningSupport(GVDISP_CLOCK_TUNING_ID TuningType,List<int> lstSupport)
        {
            ulong suppoert = 0;
            lstSupport.Clear();           
            uint ret=InvkGvDisplay.GvGetClockTuningSupport(_GpuIndex, TuningType, ref suppoert);

            switch (TuningType)
            {
                case GVDISP_CLOCK_TUNING_ID.AUTO:
                    for (int i = 0; i <= 3;i++)
                    {
                        if ((suppoert & (ulong)1<<i)!= 0)
                        {
                            lstSupport.Add(i);
                        }
                    }
                    break;
                case GVDISP_CLOCK_TUNING_ID.PRESET:
                    for (int i = 1; i <= 5; i++)
                    {
                        if ((suppoert & (ulong)1 << i) != 0)
                        {
                            lstSupport.Add(i);
                        }
                    }
                    break;
                case GVDISP_CLOCK_TUNING_ID.VRAM_LEVEL:
                    for (int i = 0; i <= 5; i++)
                    {
                        if ((suppoert & (ulong)1 << i)!=0)
                        {
                            lstSupport.Add(i);
                        }
                    }
                    break;
            }
            return ret == 0;
        }

        /// <summary>
        /// Returns displayed values. GPU clock is the top level plus boost, and memory is the top
        /// level times the multiplier plus base. nValue is left untouched when a clock read fails.
        /// Voltage is read through the O-voltage call for every vendor, and nIndex selects the fan
        /// for the fan cases.
        /// </summary>
        public bool GetPerformance(Perf Type,ref int nValue,int nIndex=0)
        {
            switch (Type)
            {
                case Perf.GpuClock:
                    GVDISP_CLOCKS gClocks = new GVDISP_CLOCKS();
                    if(InvkGvDisplay.GvGetPerfClock(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU, ref gClocks) != 0)
                    {
                        return false;
                    }
                    nValue = gClocks.nPerfLClocks[gClocks.nNumPerfLs - 1] + _GpuBoostClk;
                    return true;
                case Perf.MemClock:
                    GVDISP_CLOCKS mClocks = new GVDISP_CLOCKS();
                    if (InvkGvDisplay.GvGetPerfClock(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.MEMORY, ref mClocks) != 0)
                    {
                        return false;
                    }
                    nValue = mClocks.nPerfLClocks[mClocks.nNumPerfLs - 1] * _MemDouble + _MemBaseClk;
                    return true;
                case Perf.GpuVoltage:
                  return InvkGvDisplay.GvGetPerfOVoltage(_GpuIndex, ref nValue) == 0;
                case Perf.Power:
                    return InvkGvDisplay.GvGetPower(_GpuIndex, ref nValue) == 0;
                case Perf.Temperature:
                    return InvkGvDisplay.GvGetTemp(_GpuIndex, ref nValue) == 0;
                case Perf.FanSpeed:           
                        return InvkGvDisplay.GvGetCurrentFanSpeed(_GpuIndex, nIndex, GVDISP_FANSPD_TYPE.PERCENT, ref nValue, GVDISP_CTRL_MODE.DRIVER) == 0;
                case Perf.FanRpm:                  
                   return InvkGvDisplay.GvGetCurrentFanSpeed(_GpuIndex, nIndex, GVDISP_FANSPD_TYPE.RPM, ref nValue, GVDISP_CTRL_MODE.DRIVER) == 0;
                default:
                    return false;
            }
        }

        #region FAN

        /// <summary>
        /// Each mode first sets the zero-fan state and waits 100 ms before writing a curve. The
        /// result of that first zero-fan call is ignored. nFanIndex -1 is passed through to the
        /// library, and for range lookups it is clamped to fan 0.
        /// </summary>
        public bool SetFanSetting(FanSetting setting,int nFanIndex=-1)
        {
            switch (setting.Mode)
            {
                case FanSetting.FanMode.Auto:
                    {
                        InvkGvDisplay.GvSetZeroFan(_GpuIndex, setting.Stop, nFanIndex);
                        Thread.Sleep(100);
                        // toDisp clears every RPM field, so the NVIDIA branches below fill RPMs
                        // back in themselves.
                        GVDISP_FANCURVE curve = setting.Curve.toDisp(true);
                        if (IsNvCard)
                        {
                            // On NVIDIA, Auto mode with Stop set writes nothing after the initial
                            // zero-fan call and returns true.
                            if (!setting.Stop)
                            {
                                for (int i = 0; i < curve.nStepCount; i++)
                                {
                                    // The first NVIDIA point is pinned to the fan's minimum RPM.
                                    // With nFanIndex -1 this reads FanRpm[Math.Max(-1, 0)] =
                                    // FanRpm[0].Min. This needs Range.FanRpm, which exists only
                                    // when the card has the FanSpeed bit.
                                    curve.steps[i].nRpm = i == 0 ? (int)this.Range.FanRpm[Math.Max(nFanIndex, 0)].Min : setting.Curve.curve[i].Rpm;
                                }

                                if (InvkGvDisplay.GvSetFanCurve(_GpuIndex, curve, nFanIndex) != 0)
                                {
                                    return false;
                                }

                                if (InvkGvDisplay.GvSetZeroFan(_GpuIndex, setting.Stop, nFanIndex) != 0)
                                {
                                    return false;
                                }
                            }
                        }
                        else if (IsAmdCard)
                        {
                            if (InvkGvDisplay.GvSetFanCurve(_GpuIndex, curve, nFanIndex) != 0)
                            {
                                return false;
                            }

                            // AMD applies the stop flag to all fans (-1) after the curve, whatever
                            // nFanIndex was.
                            if (InvkGvDisplay.GvSetZeroFan(_GpuIndex, setting.Stop, -1) != 0)
                            {
                                return false;
                            }
                        }
                    }
                    break;
                // Manual mode turns zero-fan off for all fans. NVIDIA then writes the curve with
                // its stored RPMs. Other cards set setting.Speed as a percent on every fan,
                // ignoring each result and nFanIndex.
                case FanSetting.FanMode.Manual:
                    {
                        InvkGvDisplay.GvSetZeroFan(_GpuIndex, false, -1);
                        Thread.Sleep(100);
                        if (IsNvCard)
                        {
                            GVDISP_FANCURVE curve = setting.Curve.toDisp(true);
                            for (int i = 0; i < curve.nStepCount; i++)
                            {
                                curve.steps[i].nRpm = setting.Curve.curve[i].Rpm;
                            }
                            if (InvkGvDisplay.GvSetFanCurve(_GpuIndex, curve, nFanIndex) != 0)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < this.FanCount; i++)
                            {
                                this.SetPerformance(Perf.FanSpeed, setting.Speed, i);
                            }
                        }
                    }
                    break;
                // Custom mode writes the curve in MANUAL control mode, which replaces the AUTO
                // mode toDisp sets. NVIDIA points carry their RPMs and others their percent
                // speeds, and AMD then reapplies the stop flag to all fans.
                case FanSetting.FanMode.Custom:
                    {
                        InvkGvDisplay.GvSetZeroFan(_GpuIndex, false, nFanIndex);
                        Thread.Sleep(100);
                        GVDISP_FANCURVE curve = setting.Curve.toDisp(true);
                        if (IsNvCard)
                        {
                            for (int i = 0; i < curve.nStepCount; i++)
                            {
                                curve.steps[i].nRpm = setting.Curve.curve[i].Rpm;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < curve.nStepCount; i++)
                            {
                                curve.steps[i].nDB = setting.Curve.curve[i].Speed;
                            }
                        }
                        curve.mode = GVDISP_FANCTRL_MODE.MANUAL;
                        if (InvkGvDisplay.GvSetFanCurve(_GpuIndex, curve, nFanIndex) != 0)
                        {
                            return false;
                        }
                        if (IsAmdCard && InvkGvDisplay.GvSetZeroFan(_GpuIndex, setting.Stop, -1) != 0)
                        {
                            return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Reads either the current or the default curve for fan nIndex. curve is replaced only
        /// when the chosen read returns 0.
        /// </summary>
        public bool GetFanCurve(ref FanCurve curve,int nIndex,bool bDefault=false)
        {
            GVDISP_FANCURVE gv_curve = new GVDISP_FANCURVE();
            gv_curve.alloc();
            if (!bDefault && InvkGvDisplay.GvGetFanCurve(_GpuIndex, ref gv_curve, nIndex) != 0)
            {
                return false;
            }
            if (bDefault && InvkGvDisplay.GvGetFanCurveDefault(_GpuIndex, ref gv_curve, nIndex) != 0)
            {
                return false;
            }
            curve = new FanCurve(gv_curve);
            return true;
        }

        #endregion

        /// <summary>
        /// Types holds Perf values. Each one indexes nFlgs at value - 1 to build the activity
        /// request, so {1, 6} requests GPUCLK | POWER. FanSpeed and FanRpm map to 0 because fans
        /// are read one by one afterwards.
        /// </summary>
        public bool GetMonitorData(int[] Types, ref Monitor data)
        {
            uint flgs = 0;
            uint[] nFlgs = new uint[] { GVDISP_PERF.GPUCLK, GVDISP_PERF.MEMCLK, GVDISP_PERF.GPUVOL, 0, 0, GVDISP_PERF.POWER, GVDISP_PERF.TEMPERATURE, GVDISP_PERF.GPUUSAGE };

            for (int i = 0; i < Types.Length; i++)
                flgs |= nFlgs[Types[i] - 1];

            GVDISP_ACTIVITY activty = new GVDISP_ACTIVITY();
            activty.dwPerfs = flgs;
            // The struct is copied to unmanaged memory for the native call and copied back. The
            // buffer is freed on both the failure and success paths.
            var activtyPointer = Marshal.AllocHGlobal(Marshal.SizeOf(activty));
            Marshal.StructureToPtr(activty, activtyPointer, true);
            if (InvkGvDisplay.GvGetActivity1(_GpuIndex, activtyPointer) != 0)
            {
                Marshal.FreeHGlobal(activtyPointer);
                return false;
            }
            activty = (GVDISP_ACTIVITY)Marshal.PtrToStructure(activtyPointer, typeof(GVDISP_ACTIVITY));
            Marshal.FreeHGlobal(activtyPointer);
            data = new Monitor(activty, _FanCount);
            // The memory clock is scaled by _MemDouble, but unlike GetPerformance no base clock is
            // added.
            data.MemClk *= _MemDouble;
            // Fan reads ignore their return codes, so a fan whose read fails keeps 0 in the new
            // Monitor arrays.
            for (int i = 0; i < _FanCount; i++)
            {
                if (Types.ToList().Contains((int)Perf.FanSpeed))
                {
                    InvkGvDisplay.GvGetCurrentFanSpeed(_GpuIndex, i, GVDISP_FANSPD_TYPE.PERCENT, ref data.FanSpd[i], GVDISP_CTRL_MODE.DRIVER);
                }
                if (Types.ToList().Contains((int)Perf.FanRpm))
                {
                    InvkGvDisplay.GvGetCurrentFanSpeed(_GpuIndex, i, GVDISP_FANSPD_TYPE.RPM, ref data.FanRpm[i], GVDISP_CTRL_MODE.DRIVER);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the settable range for one feature in displayed units. Any failed native query
        /// gives an empty range of all zeros. For fans, nType selects the percent or RPM query and
        /// nIndex the fan.
        /// </summary>
        public ParamRange GetRange(int nFeature, int nType = 0, int nIndex = 0)
        {
            switch ((Feature)(nFeature))
            {                
                case Feature.GpuClock:
                    GVDISP_CLOCK_INFO gClocks = new GVDISP_CLOCK_INFO();
                    gClocks.alloc();
                    if (InvkGvDisplay.GvGetPerfClockInfo(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU, ref gClocks) != 0)
                    {
                        return new ParamRange();
                    }
                    // Records the level count for SetPerformance, then shifts the top level's
                    // range by the boost clock. For example, 0..200 with a 1800 boost becomes
                    // 1800..2000.
                    this._GpuNumPerfL = gClocks.nNumPerfLs;
                    gClocks.stRanges[gClocks.nNumPerfLs - 1].nMax += _GpuBoostClk;
                    gClocks.stRanges[gClocks.nNumPerfLs - 1].nMin += _GpuBoostClk;
                    return new ParamRange(gClocks.stRanges[gClocks.nNumPerfLs - 1]);
                case Feature.GpuMinClock:
                    GVDISP_CLOCK_INFO gpuMin = new GVDISP_CLOCK_INFO();
                    gpuMin.alloc();
                    if (InvkGvDisplay.GvGetClockTuningInfo(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU_MIN, ref gpuMin) != 0)
                    {
                        return new ParamRange();
                    }
                    return new ParamRange(gpuMin.stRanges[0]);
                case Feature.GpuMaxClock:
                    GVDISP_CLOCK_INFO gpuMax = new GVDISP_CLOCK_INFO();
                    gpuMax.alloc();
                    if (InvkGvDisplay.GvGetClockTuningInfo(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU_MAX, ref gpuMax) != 0)
                    {
                        return new ParamRange();
                    }
                    return new ParamRange(gpuMax.stRanges[0]);
                case Feature.MemClock:
                    GVDISP_CLOCK_INFO mClocks = new GVDISP_CLOCK_INFO();
                    mClocks.alloc();
                    if (InvkGvDisplay.GvGetPerfClockInfo(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.MEMORY, ref mClocks) != 0)
                    {
                        return new ParamRange();
                    }
                    ParamRange ret = new ParamRange(mClocks.stRanges[mClocks.nNumPerfLs - 1]);                    
                    GVDISP_RAM_TYPE type = GVDISP_RAM_TYPE.UNKNOWN;
                    // If the RAM type query fails, the raw unscaled range is returned and
                    // _MemNumPerfL is not recorded.
                    if (InvkGvDisplay.GvGetRamType(_GpuIndex, ref type) != 0)
                    {
                        return ret;
                    }
                    _MemNumPerfL = mClocks.nNumPerfLs;
                    // Scales min, max and step by the multiplier, then shifts only min and max by
                    // the base. For example, 0..500 step 5 with ×2 and base 7000 gives 7000..8000
                    // step 10.
                    ret.multiplier(_MemDouble);
                    ret.Min += _MemBaseClk;
                    ret.Max += _MemBaseClk;
                    return ret;
                case Feature.GpuVoltage:
                    if (IsNvCard)
                    {
                        GVDISP_PARAM_RANGE gpuVol = new GVDISP_PARAM_RANGE();
                        if (InvkGvDisplay.GvGetPerfOVoltageInfo(_GpuIndex, ref gpuVol) != 0)
                        {
                            return new ParamRange();
                        }
                        return new ParamRange(gpuVol);
                    }
                    else
                    {
                        GVDISP_VOLTAGE_INFO gpuVol = new GVDISP_VOLTAGE_INFO();
                        if (InvkGvDisplay.GvGetPerfVoltageInfo(_GpuIndex, GVDISP_VOLTAGE_DOMAIN_ID.GPU, ref gpuVol, GVDISP_CTRL_MODE.DRIVER) != 0)
                        {
                            return new ParamRange();
                        }
                        // Non-NVIDIA voltage limits and step are divided by 1000, as the current
                        // value is in the constructor.
                        gpuVol.stRange.nMax /= 1000;
                        gpuVol.stRange.nMin /= 1000;
                        gpuVol.stRange.nStep /= 1000;
                        return new ParamRange(gpuVol.stRange);
                    }
                case Feature.Power:
                    GVDISP_POWER_INFO power = new GVDISP_POWER_INFO();

                    if (InvkGvDisplay.GvGetPowerInfo(_GpuIndex, ref power) != 0)
                    {
                        return new ParamRange();
                    }
                    return new ParamRange(power.stRange);
                case Feature.Temperature:
                    GVDISP_TEMP_INFO temp = new GVDISP_TEMP_INFO();
                    if (InvkGvDisplay.GvGetTempInfo(_GpuIndex, ref temp) != 0)
                    {
                        return new ParamRange();
                    }
                    return new ParamRange(temp.stRange);
                case Feature.FanSpeed:
                    GVDISP_FANSPEED_INFO fan = new GVDISP_FANSPEED_INFO();


                    if (InvkGvDisplay.GvGetFanSpeedInfo(_GpuIndex, nIndex, (GVDISP_FANSPD_TYPE)(nType), ref fan, GVDISP_CTRL_MODE.DRIVER) != 0)
                    {
                        return new ParamRange();
                    }
                    ParamRange ret2 = new ParamRange(fan.stRange);
                    GVDISP_FANCURVE cur = new GVDISP_FANCURVE();

                    // If the default curve cannot be read, the driver range is returned and no
                    // default curve is stored for this fan.
                    if (InvkGvDisplay.GvGetFanCurveDefault(_GpuIndex, ref cur, nIndex) != 0)
                    {
                        return ret2;
                    }
                    int j = 0;
                    // Stores the default curve for this fan. _fancurve must already hold at least
                    // nIndex + 1 slots, which the constructor sizes to the fan count.
                    this._fancurve[nIndex] = new FanCurve(cur.nStepCount);
                    foreach (GVDISP_FANCURVE_DATA p in cur.steps)
                    {
                        if (j >= cur.nStepCount)
                        {
                            break;
                        }
                        this._fancurve[nIndex].curve[j++] = new FanPoint(p.nDB, p.nRpm, p.nTemperature);

                        // When the driver reports a minimum of 0, the first curve point with a
                        // nonzero nDB supplies it: nDB when nType is 0, otherwise nRpm. For
                        // example, points with nDB 0, 30, 50 give Min 30 for nType 0.
                        if (p.nDB != 0 && ret2.Min == 0)
                        {
                            ret2.Min = nType == 0 ? p.nDB : p.nRpm;
                        }
                    }
                    return ret2;
                default:
                    return new ParamRange();
            }
        }

        /// <summary>
        /// Runs the whole scan on a new thread, so fnOcScan is called from that thread rather than
        /// the caller's. OcScanStop can abandon the scan only at the three _bScaning checks before
        /// polling begins. After that, the loop ends when the results report a nonzero type or the
        /// scanner process exits.
        /// </summary>
        public void OcScanBegin(OcScanProcessDelegate fnOcScan)
        {
            _bScaning = true;
            Thread th = new Thread(new ThreadStart(() =>
                   {
                       OcResult result = new OcResult();
                       // Deleting the old ini first means the results polled below come from this
                       // run.
                       result.Clear();
                       if (!_bScaning)
                       {
                           return;
                       }
                       _OcScanProcess = execnowait(Path.Combine(Common.AssemblyDirectory, "GvDll\\scanner\\OCScanner.exe"), _GpuIndex.ToString());
                       result.ReadFromIni();
                       int nCount = 5;
                       // Waits up to five seconds. If the scanner has already exited by then, it
                       // is started once more.
                       while (!_OcScanProcess.HasExited && nCount-- > 0)
                       {
                           Thread.Sleep(1000);
                       }
                       if (!_bScaning)
                       {
                           return;
                       }
                       if (_OcScanProcess.HasExited)
                       {
                           _OcScanProcess = execnowait(Path.Combine(Common.AssemblyDirectory, "GvDll\\scanner\\OCScanner.exe"), _GpuIndex.ToString());
                       }
                       Thread.Sleep(5000);
                       if (!_bScaning)
                       {
                           return;
                       }
                       // Polls the ini every two seconds and reports each reading. A final read
                       // and callback after the loop deliver the last state.
                       while (result.nType == 0 && !_OcScanProcess.HasExited)
                       {
                           Thread.Sleep(2000);
                           result.ReadFromIni();
                           if (fnOcScan!=null)
                           {
                               fnOcScan(result);
                           }
                       }
                       result.ReadFromIni();
                       if (fnOcScan != null)
                       {
                           fnOcScan(result);
                       }
                   }));
            th.Start();
        }

        /// <summary>
        /// Sends a fixed message to the scanner window found by its title, if one exists, and
        /// clears the flag that the scan thread checks.
        /// </summary>
        public void OcScanStop()
        {
            IntPtr window = GvDisplay.FindWindow(null, "GIGABYTE OC Scanner");
            if (window != IntPtr.Zero)
            {
                GvDisplay.SendMessage(window, 0x0010, IntPtr.Zero, IntPtr.Zero);                
            }
            _bScaning = false;
        }

        /// <summary>
        /// Reads the per-point GPU clock offsets. With bDefault, every offset read is then set to 0
        /// while the point count is kept, giving an all-zero offset set of the same shape.
        /// </summary>
        public void GetClockCurveOffset(ref GVDISP_CLOCK_VFSET vfs,bool bDefault=false)
        {
            vfs.alloc();
            InvkGvDisplay.GvGetVfClockOffset(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU, ref vfs);
            for (int i = 0; i < vfs.nNumVFPoints&& bDefault; i++)
            {               
                vfs.offset[i].nOffset = 0;
            }
        }

        /// <summary>
        /// Offsets are divided by 1000 before being applied to point i, with integer division. For
        /// example, 15000 becomes 15 and 999 becomes 0. Each call's result is ignored.
        /// </summary>
        public void SetClockCurveOffset(int[] nOffset)
        {
            for (int i = 0; i < nOffset.Length; i++)
            {
                InvkGvDisplay.GvSetVfClock(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU, i, nOffset[i] / 1000);
            }
        }

        /// <summary>
        /// Each point is sent as its difference from the default curve. For example, a target of
        /// 1950 over a default of 1900 sends 50. gVF must not have more points than
        /// _clkDefaultCurve.
        /// </summary>
        public  void SetClockCurve(GVDISP_CLOCK_VFPTS gVF)
        {
            for (int i = 0; i < gVF.nNumVFPoints; i++)
            {
                InvkGvDisplay.GvSetVfClock(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU, i, gVF.vfs[i].value.nClock - _clkDefaultCurve.vfs[i].value.nClock);
            }
        }

        public void SetTempCurve(GVDISP_THERMAL_TFPTS tfps)
        {            
            InvkGvDisplay.GvSetClockThermal(_GpuIndex, tfps);
        }

        /// <summary>
        /// Reads the current voltage-frequency curve. With bDefault it also reads the offsets and
        /// subtracts offset / 1000 from each point's clock, giving the default curve. For example,
        /// 1950 with an offset of 50000 gives 1900. The constructor uses this to fill
        /// _clkDefaultCurve.
        /// </summary>
        public void GetCurClockCurve(ref GVDISP_CLOCK_VFPTS gVF,bool bDefault=false)
        {
            GVDISP_CLOCK_VFSET vfs  = new GVDISP_CLOCK_VFSET();
            vfs.alloc();
            gVF.alloc();
            gVF.nNumVFPoints = 0;
            InvkGvDisplay.GvGetVfClock(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU, ref gVF);
            if (bDefault)
            {
                InvkGvDisplay.GvGetVfClockOffset(_GpuIndex, GVDISP_CLOCK_DOMAIN_ID.GPU, ref vfs);
            }
            for (int i = 0; i < vfs.nNumVFPoints && bDefault;i++)
            {
                gVF.vfs[i].value.nClock = gVF.vfs[i].value.nClock - vfs.offset[i].nOffset / 1000;
            }
        }

        /// <summary>
        /// Builds a five-point thermal curve. The three given points go in the middle. The first
        /// point is (highest GPU clock, lowest temperature) and the last is (lowest clock, highest
        /// temperature), both taken from Range. This needs Range.GpuClk and Range.Temp, which are
        /// filled only when those feature bits are set.
        /// </summary>
        public GVDISP_THERMAL_TFPTS ToCurve(GVDISP_THERMAL_TFPTS vf)
        {
            GVDISP_THERMAL_TFPTS gvTF = new GVDISP_THERMAL_TFPTS();
            gvTF.value = new GVDISP_THERMAL_TFPTS_VAL[5];
            for (int i = 0; i < 3; i++)
            {
                gvTF.value[i + 1] = vf.value[i];
            }
            gvTF.value[0].nClock = (int)this.Range.GpuClk.Max;
            gvTF.value[0].nTemperature = (int)this.Range.Temp.Min;

            gvTF.value[4].nClock = (int)this.Range.GpuClk.Min;
            gvTF.value[4].nTemperature = (int)this.Range.Temp.Max;
            return gvTF;
        }

        /// <summary>
        /// bDefault selects the default thermal curve instead of the current one. tVF receives
        /// whatever the native call writes.
        /// </summary>
        public void GetTempClockCurve(ref GVDISP_THERMAL_TFPTS tVF, bool bDefault = false)
        {
            GVDISP_THERMAL_TFPTS def = new GVDISP_THERMAL_TFPTS();
            def.alloc();
            if (bDefault)
            {
                InvkGvDisplay.GvGetClockThermalDefault(_GpuIndex, ref tVF);
                return;
            }            
            InvkGvDisplay.GvGetClockThermal(_GpuIndex, ref tVF);
        }

        /// <summary>
        /// Each value is a bit position in VgaInfo.Feature, and Qty bounds the constructor's range
        /// loop. Starting at 1 leaves bit 0 unused, so GpuMaxClock (11) is bit 2048.
        /// </summary>
        public enum Feature
        {
            GpuClock=1,
            MemClock,
            GpuVoltage,
            FanSpeed,
            Power,
            Temperature,
            ZeroFan,
            OcScan,

            TempCurve,
            GpuMinClock,
            GpuMaxClock,
            Qty,

        }
       
       
        public struct VgaLocation
        {
            public byte Bus { get; set; }
            public byte Device { get; set; }
            public byte Function { get; set; }
        }
        public class VgaInfo
        {
            public int CardIndex { get; set; }
            public int CardType { get; set; }
            public string Modelname { get; set; }
            public string BiosVersion { get; set; }
            public string PID { get; set; }
            public int MemorySize { get; set; }
            public ushort VID { get; set; }
            public ushort DID { get; set; }
            public ushort SSID { get; set; }
            public ushort SVID { get; set; }
            public string DevDesc { get; set; }
            public string DrvDate { get; set; }
                public string DrvVersion { get; set; }

                public string FwVersion { get; set; }
                public VgaLocation Loc { get; set; }
                public uint Feature { get; set; }

            /// <summary>
            /// Tests the bit at the feature's value. For example, Power (5) tests 32.
            /// </summary>
            public bool IsSupport(Feature feature)
            {
                return ((Feature & (1 << (int)feature))!=0);            
            }
        }
        /// <summary>
        /// An all-zero range is what GetRange returns on failure.
        /// </summary>
        public class ParamRange
        {
            public long Min { get; set; }
            public long Max { get; set; }
            public long Step { get; set; }
            public ParamRange()
            {
                Min = Max = Step = 0;
            }
            public ParamRange(GVDISP_PARAM_RANGE r)
            {
                Min = r.nMin;
                Max = r.nMax;
                Step = r.nStep;
            }
            /// <summary>
            /// Scales all three fields, including Step, by the same factor.
            /// </summary>
            public void multiplier(int n)
            {
                Min *= n;
                Max *= n;
                Step *= n;
            }
        }

        /// <summary>
        /// Fields stay null for features the card does not report. FanSpd and FanRpm have one entry
        /// per fan.
        /// </summary>
        public class SettingRange
        {
            public ParamRange GpuClk { get; set; }
            public ParamRange GpuMinClk { get; set; }
            public ParamRange GpuMaxClk { get; set; }
            public ParamRange MemClk { get; set; }
            public ParamRange GpuVol { get; set; }
            public ParamRange Power { get; set; }
            public ParamRange Temp { get; set; }
            public ParamRange[] FanSpd { get; set; }
            public ParamRange[] FanRpm { get; set; }
        }
        /// <summary>
        /// GetMonitorData indexes its flag table with value - 1, so the order here must match that
        /// table: 1 through 8 map to its eight entries.
        /// </summary>
        public enum Perf
        {
            GpuClock = 1,
            MemClock,
            GpuVoltage,
            FanSpeed,
            FanRpm,
            Power,
            Temperature,
            GpuUsage,
            Qty
        }

        public class FanPoint
        {
            public int Speed { get; set; }
            public int Rpm { get; set; }
            public int Temperature { get; set; }

            public FanPoint()
            {
            }

            public FanPoint(int s,int r,int t)
            {
                Speed = s;
                Rpm = r;
                Temperature = t;
            }                       

            /// <summary>
            /// With bZeroRpm, the RPM field is sent as 0 while speed and temperature are kept.
            /// </summary>
            public GVDISP_FANCURVE_DATA toDisp(bool bZeroRpm = false)
            {
                return new GVDISP_FANCURVE_DATA() { nDB = this.Speed, nRpm = bZeroRpm ? 0 : this.Rpm, nTemperature = this.Temperature };
            }
        }
        public class FanCurve
        {
            public FanPoint[] curve { get; set; }

            public FanCurve()
            {
            }
            public FanCurve(int nPoint)
            {
                curve = new FanPoint[nPoint];
            }

            public FanCurve(GVDISP_FANCURVE c)
            {
                curve = new FanPoint[c.nStepCount];
                for (int i = 0; i < c.nStepCount; i++)
                {
                    curve[i] = new FanPoint(c.steps[i].nDB, c.steps[i].nRpm, c.steps[i].nTemperature);
                }
            }

            /// <summary>
            /// Always produces AUTO mode with one step per point. SetFanSetting overrides the mode
            /// and RPMs where needed.
            /// </summary>
            public GVDISP_FANCURVE toDisp(bool bZeroRpm = false)
            {
                GVDISP_FANCURVE gv_curve = new GVDISP_FANCURVE();
                gv_curve.alloc();
                gv_curve.mode = GVDISP_FANCTRL_MODE.AUTO;
                gv_curve.nStepCount = curve.Length;
                for (int k = 0; k < curve.Length; k++)
                {
                    gv_curve.steps[k] = curve[k].toDisp(bZeroRpm);
                }
                return gv_curve;
            }

            /// <summary>
            /// Copies by serializing to XML in memory and reading it back, so the clone shares no
            /// FanPoint objects with the original.
            /// </summary>
            public FanCurve DeepClone()
            {
                object result;
                using (var stream = new MemoryStream())
                {
                    var serializer = new XmlSerializer(typeof(FanCurve));
                    serializer.Serialize(stream, this);
                    stream.Seek(0, SeekOrigin.Begin);
                    result = serializer.Deserialize(stream);
                    stream.Close();
                }
                return (FanCurve)result;
            }
        }

        public class FanSetting
        {
            public FanCurve Curve { get; set; }
            public bool Stop { get; set; }
            public int Speed { get; set; }
            public FanMode Mode { get; set; }

            /// <summary>
            /// Shallow copy: the clone shares the same Curve object, so changing its points affects
            /// both. DeepClone below copies the curve as well.
            /// </summary>
            public FanSetting Clone()
            {
                return (FanSetting)MemberwiseClone();
            }

            public FanSetting DeepClone()
            {
                object result;
                using (var stream = new MemoryStream())
                {
                    var serializer = new XmlSerializer(typeof(FanSetting));
                    serializer.Serialize(stream, this);
                    stream.Seek(0, SeekOrigin.Begin);
                    result = serializer.Deserialize(stream);
                    stream.Close();
                }
                return (FanSetting)result;
            }

            public enum FanMode
            {
                Auto,
                Manual,
                Custom
            }
        }
        /// <summary>
        /// Receives scan results read from the scanner's ini file.
        /// </summary>
        public delegate void OcScanProcessDelegate(OcResult result);
        public class Monitor
        {
            public int GpuClk { get; set; }
            public int MemClk { get; set; }
            public uint GpuVol { get; set; }
            public int[] FanSpd { get; set; }
            public int[] FanRpm { get; set; }
            public int Power { get; set; }
            public int GpuUsage { get; set; }
            public int Temperature { get; set; }

            public Monitor(int FanCount)
            {
                FanSpd= new int[FanCount];
                FanRpm= new int[FanCount];
            }
            /// <summary>
            /// Only the fields present in the activity struct are copied. The fan arrays start as
            /// zeros sized to FanCount, for GetMonitorData to fill per fan.
            /// </summary>
            public Monitor(GVDISP_ACTIVITY data,int FanCount=1)
            {
                GpuClk = data.curPerfs.nGpuClock;
                MemClk = data.curPerfs.nMemoryClock;
                GpuVol = data.curPerfs.nGpuVoltage;
                Power = data.curPerfs.nPower;
                GpuUsage = data.curPerfs.nGpuUsage;
                Temperature = data.curPerfs.nTemperature;
                FanSpd = new int[FanCount];
                FanRpm = new int[FanCount];
            }
        }
        public class GpuTuning
        {
            public int nGpuClkMin { get; set; }
            public int nGpuClkMax { get; set; }
            public GVDISP_CLOCK_TUNING_ID tuningType { get; set; }
            public GVDISP_CLOCK_AUTO_ID autoVal { get; set; }
            public GVDISP_CLOCK_PRESET_ID presetVal { get; set; }
            public GVDISP_CLOCK_VRAM_LEVEL_ID vramLevel { get; set; }

            public GpuTuning()
            {

            }
            /// <summary>
            /// Copies field by field from the native tuning struct; toVal does the reverse.
            /// </summary>
            public GpuTuning(GVDISP_TUNING_VALUE val)
            {
                nGpuClkMin = val.nGpuClkMin;
                nGpuClkMax= val.nGpuClkMax;
                tuningType = val.tuningType;
                autoVal = val.autoVal;
                presetVal = val.presetVal;
                vramLevel = val.vramLevel;
            }

            public GVDISP_TUNING_VALUE toVal()
            {
                return new GVDISP_TUNING_VALUE() { nGpuClkMin = this.nGpuClkMin,nGpuClkMax = this.nGpuClkMax,
                    tuningType = this.tuningType,autoVal = this.autoVal,presetVal = this.presetVal,vramLevel = this.vramLevel};
            }
        }
        /// <summary>
        /// Holds one reading of the scanner's result file. nOffset has room for exactly the 255
        /// keys Offset0 to Offset254 that ReadFromIni reads.
        /// </summary>
        public class OcResult
        {
            public int nPercent;
            public bool bStable;
            public int nType;
            public int nAvg;
            public int nStatus;
            public int[] nOffset;
            public OcResult()
            {
                nOffset = new int[255];
            }

            /// <summary>
            /// Reads every field from the Result section of the scanner's ini next to the assembly,
            /// each time it is called.
            /// </summary>
            public void ReadFromIni()
            {
                QuavaLor.common.Ini ini = new Ini(Path.Combine(Common.AssemblyDirectory, "GvDll\\scanner\\oc.ini"));
                ini.Read("Result", "Type", ref nType);
                ini.Read("Result", "Avg", ref nAvg);
                ini.Read("Result", "Status", ref nStatus);
                ini.Read("Result", "Stable", ref bStable);
                ini.Read("Result", "Percent", ref nPercent);
                for (int i = 0; i < 255; i++)
                {
                    ini.Read("Result", "Offset" + i.ToString(), ref nOffset[i]);
                }
            }

            /// <summary>
            /// Deletes the result file if present, so a new scan does not start from the previous
            /// run's values.
            /// </summary>
            public void Clear()
            {
                String iniPath = Path.Combine(Common.AssemblyDirectory, "GvDll\\scanner\\oc.ini");
                if (File.Exists(iniPath))
                {
                    File.Delete(iniPath);
                }
            }
        }
            
    }
}
