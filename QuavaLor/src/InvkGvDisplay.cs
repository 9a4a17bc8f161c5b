using System;
using System.Runtime.InteropServices;

namespace QuavaLor
{
    public class InvkGvDisplay
    {
        private const string ModuleName = @"GvDll\GvDisplayA.dll";

        // GvInitDispLib
        /// Return Type: DWORD->unsigned int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvInitDispLib();

        // GvFreeDispLib
        /// Return Type: DWORD->unsigned int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvFreeDispLib();


        // GvIsVgaOnBoard
        /// Return Type: DWORD->unsigned int
        ///bOnBoard: BOOL*
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsVgaOnBoard(ref int bOnBoard, int nGpuIndex = 0);

        // GvIsNvNewSeries
        /// Return Type: DWORD->unsigned int
        ///bNewNvSerials: BOOL*
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsNvNewSeries(ref int bNewNvSerials, int nGpuIndex = 0);

        // GvIsNvBoost2
        /// Return Type: DWORD->unsigned int
        ///bNvBoost2: BOOL*
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsNvBoost2(ref int bNvBoost2, int nGpuIndex = 0);

        // GvIsNvBoost3
        /// Return Type: DWORD->unsigned int
        ///bNvBoost3: BOOL*
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsNvBoost3(ref int bNvBoost3, int nGpuIndex = 0);

        // GvIsNvBoost4
        /// Return Type: DWORD->unsigned int
        ///bNvBoost4: BOOL*
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsNvBoost4(ref int bNvBoost4, int nGpuIndex = 0);

        // GvIsNvBoost5
        /// Return Type: DWORD->unsigned int
        ///bNvBoost5: BOOL*
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsNvBoost5(ref int bNvBoost5, int nGpuIndex = 0);

        // GvIsOverDrive8
        /// Return Type: DWORD->unsigned int
        ///bOverDrive8: BOOL*
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsOverDrive8(ref int bOverDrive8, int nGpuIndex = 0);

        // GvIsOverDriveN
        /// Return Type: DWORD->unsigned int
        ///bOverDriveN: BOOL*
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsOverDriveN(ref int bOverDriveN, int nGpuIndex = 0);

        // GvIsSupportOcScan
        /// Return Type: DWORD->unsigned int
        ///bSupport: BOOL*
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsSupportOcScan(ref int bSupport, int nGpuIndex = 0);

        // GvIsNvSLI
        /// Return Type: DWORD->unsigned int
        ///bNvSLI: BOOL*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvIsNvSLI(ref int bNvSLI);

        // GvGetVgaInfo
        /// Return Type: DWORD->unsigned int
        ///pInfo: GVDISP_VGA_INFO*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetVgaInfo(ref GVDISP_VGA_INFO pInfo);

        // GvGetRamType
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///type: GVDISP_RAM_TYPE*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetRamType(int nGpuIndex, ref GVDISP_RAM_TYPE type);

        // GvGetPerfVoltageInfo
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_VOLTAGE_DOMAIN_ID
        ///Info: GVDISP_VOLTAGE_INFO*
        ///mode: GVDISP_CTRL_MODE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfVoltageInfo(int nGpuIndex, GVDISP_VOLTAGE_DOMAIN_ID id, ref GVDISP_VOLTAGE_INFO Info, GVDISP_CTRL_MODE mode = GVDISP_CTRL_MODE.DRIVER);

        // GvGetPerfVoltage
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_VOLTAGE_DOMAIN_ID
        ///Vols: GVDISP_VOLTAGES*
        ///mode: GVDISP_CTRL_MODE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfVoltage(int nGpuIndex, GVDISP_VOLTAGE_DOMAIN_ID id, ref GVDISP_VOLTAGES Vols, GVDISP_CTRL_MODE mode = GVDISP_CTRL_MODE.DRIVER);

        // GvGetPerfVoltageDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_VOLTAGE_DOMAIN_ID
        ///Vols: GVDISP_VOLTAGES*
        ///mode: GVDISP_CTRL_MODE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfVoltageDefault(int nGpuIndex, GVDISP_VOLTAGE_DOMAIN_ID id, ref GVDISP_VOLTAGES Vols, GVDISP_CTRL_MODE mode = GVDISP_CTRL_MODE.DRIVER);

        // GvSetPerfVoltage
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_VOLTAGE_DOMAIN_ID
        ///type: GVDISP_VOLTAGE_TYPE
        ///nVol: unsigned int
        ///mode: GVDISP_CTRL_MODE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPerfVoltage(int nGpuIndex, GVDISP_VOLTAGE_DOMAIN_ID id, GVDISP_VOLTAGE_TYPE type, uint nVol, GVDISP_CTRL_MODE mode = GVDISP_CTRL_MODE.DRIVER);

        // GvSetPerfVoltageDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_VOLTAGE_DOMAIN_ID
        ///mode: GVDISP_CTRL_MODE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPerfVoltageDefault(int nGpuIndex, GVDISP_VOLTAGE_DOMAIN_ID id, GVDISP_CTRL_MODE mode = GVDISP_CTRL_MODE.DRIVER);

        // GvGetPerfOVoltageInfo
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///Range: GVDISP_PARAM_RANGE*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfOVoltageInfo(int nGpuIndex, ref GVDISP_PARAM_RANGE Range);

        // GvGetPerfOVoltage
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nPercent: int*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfOVoltage(int nGpuIndex, ref int nPercent);

        // GvGetPerfOVoltageDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nPercent: int*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfOVoltageDefault(int nGpuIndex, ref int nPercent);

        // GvSetPerfOVoltage
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nPercent: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPerfOVoltage(int nGpuIndex, int nPercent);

        // GvSetPerfOVoltageDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPerfOVoltageDefault(int nGpuIndex);

        // GvGetPerfClockInfo
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///Info: GVDISP_CLOCK_INFO*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfClockInfo(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id, ref GVDISP_CLOCK_INFO Info);

        // GvGetPerfClock
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///Clks: GVDISP_CLOCKS*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfClock(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id, ref GVDISP_CLOCKS Clks);

        // GvGetPerfClockDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///Clks: GVDISP_CLOCKS*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfClockDefault(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id, ref GVDISP_CLOCKS Clks);

        // GvSetPerfClock
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///nPLevel: int
        ///nClock: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPerfClock(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id, int nPLevel,
                                                 int nClock);

        // GvSetPerfClockDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPerfClockDefault(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id);

        // GvGetVfClockInfo
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///Info: GVDISP_CLOCK_VFINFO*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetVfClockInfo(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id, ref GVDISP_CLOCK_VFINFO Info);

        // GvGetVfClock
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///Clks: GVDISP_CLOCK_VFPTS*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetVfClock(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id, ref GVDISP_CLOCK_VFPTS Clks);

        // GvGetVfClockOffset
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///Clks: GVDISP_CLOCK_VFSET*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetVfClockOffset(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id, ref GVDISP_CLOCK_VFSET Clks);

        // GvGetVfClockSet
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nIndex: int
        ///nClock: int*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetVfClockSet(int nGpuIndex, int nIndex, ref int nClock);

        // GvGetVfClockDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///Clks: GVDISP_CLOCK_VFPTS*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetVfClockDefault(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id, ref GVDISP_CLOCK_VFPTS Clks);

        // GvSetVfClock
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///nIndex: int
        ///nClock: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetVfClock(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id, int nIndex,
                                               int nClock);

        // GvSetVfClockDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetVfClockDefault(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id);

        // GvGetClockTuningSupport
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_TUNING_ID
        ///pSupported: unsigned __int64*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetClockTuningSupport(int nGpuIndex, GVDISP_CLOCK_TUNING_ID id,
                                                          ref ulong pSupported);

        // GvGetClockTuningInfo
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_CLOCK_DOMAIN_ID
        ///pInfo: GVDISP_CLOCK_INFO*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetClockTuningInfo(int nGpuIndex, GVDISP_CLOCK_DOMAIN_ID id,
                                                       ref GVDISP_CLOCK_INFO pInfo);

        // GvGetClockTuning
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///pVal: GVDISP_TUNING_VALUE*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetClockTuning(int nGpuIndex, ref GVDISP_TUNING_VALUE pVal);

        // GvSetClockTuning
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///val: GVDISP_TUNING_VALUE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetClockTuning(int nGpuIndex, GVDISP_TUNING_VALUE val);

        // GvSetClockTuningDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetClockTuningDefault(int nGpuIndex);

        // GvGetPerfDisplayClockRange
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_DISPLAY_DOMAIN_ID
        ///Range: GVDISP_DISPLAY_RANGE*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfDisplayClockRange(int nGpuIndex, GVDISP_DISPLAY_DOMAIN_ID id,
                                                             ref GVDISP_DISPLAY_RANGE Range);

        // GvGetPerfDisplayClock
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_DISPLAY_DOMAIN_ID
        ///Clks: GVDISP_DISPLAY*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfDisplayClock(int nGpuIndex, GVDISP_DISPLAY_DOMAIN_ID id,
                                                        ref GVDISP_DISPLAY Clks);

        // GvGetPerfDisplayClockDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_DISPLAY_DOMAIN_ID
        ///Clks: GVDISP_DISPLAY*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPerfDisplayClockDefault(int nGpuIndex, GVDISP_DISPLAY_DOMAIN_ID id,
                                                               ref GVDISP_DISPLAY Clks);

        // GvSetPerfDisplayClock
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_DISPLAY_DOMAIN_ID
        ///Clks: GVDISP_DISPLAY*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPerfDisplayClock(int nGpuIndex, GVDISP_DISPLAY_DOMAIN_ID id,
                                                        ref GVDISP_DISPLAY Clks);

        // GvSetPerfDisplayClockRange
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///id: GVDISP_DISPLAY_DOMAIN_ID
        ///Range: GVDISP_DISPLAY_RANGE*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPerfDisplayClockRange(int nGpuIndex, GVDISP_DISPLAY_DOMAIN_ID id,
                                                             ref GVDISP_DISPLAY_RANGE Range);

        // GvGetFanCtrlMode
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///mode: GVDISP_CTRL_MODE*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetFanCtrlMode(int nGpuIndex, ref GVDISP_CTRL_MODE mode);

        // GvSetFanCtrlMode
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///mode: GVDISP_CTRL_MODE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetFanCtrlMode(int nGpuIndex, GVDISP_CTRL_MODE mode);

        // GvGetFanCtrlCount
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nCount: int*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetFanCtrlCount(int nGpuIndex, ref int nCount);

        // GvGetFanSpeedInfo
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///iFanIndex: int
        ///type: GVDISP_FANSPD_TYPE
        ///Info: GVDISP_FANSPEED_INFO*
        ///mode: GVDISP_CTRL_MODE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetFanSpeedInfo(int nGpuIndex, int iFanIndex, GVDISP_FANSPD_TYPE type,
                                                    ref GVDISP_FANSPEED_INFO Info,
                                                    GVDISP_CTRL_MODE mode = GVDISP_CTRL_MODE.DRIVER);

        // GvGetCurrentFanSpeed
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///iFanIndex: int
        ///type: GVDISP_FANSPD_TYPE
        ///nFanSpeed: int*
        ///mode: GVDISP_CTRL_MODE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetCurrentFanSpeed(int nGpuIndex, int iFanIndex, GVDISP_FANSPD_TYPE type,
                                                       ref int nFanSpeed,
                                                       GVDISP_CTRL_MODE mode = GVDISP_CTRL_MODE.DRIVER);

        // GvSetCurrentFanSpeed
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///iFanIndex: int
        ///type: GVDISP_FANSPD_TYPE
        ///nFanSpeed: int
        ///mode: GVDISP_CTRL_MODE
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetCurrentFanSpeed(int nGpuIndex, int iFanIndex, GVDISP_FANSPD_TYPE type,
                                                       int nFanSpeed,
                                                       GVDISP_CTRL_MODE mode = GVDISP_CTRL_MODE.DRIVER);

        // GvSetFanSpeedDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetFanSpeedDefault(int nGpuIndex);

        // GvGetFanCurveDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///curve: GVDISP_FANCURVE*
        ///nFanIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetFanCurveDefault(int nGpuIndex, ref GVDISP_FANCURVE curve, int nFanIndex = 0);

        // GvGetFanCurve
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///curve: GVDISP_FANCURVE*
        ///nFanIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetFanCurve(int nGpuIndex, ref GVDISP_FANCURVE curve, int nFanIndex = 0);

        // GvSetFanCurve
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///curve: GVDISP_FANCURVE
        ///nFanIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetFanCurve(int nGpuIndex, GVDISP_FANCURVE curve, int nFanIndex = -1);

        // GvGetZeroFan
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///bEnable: bool*
        ///nFanIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetZeroFan(int nGpuIndex, ref bool bEnable, int nFanIndex = -1);

        // GvSetZeroFan
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///bEnable: bool
        ///nFanIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetZeroFan(int nGpuIndex, bool bEnable, int nFanIndex = -1);

        // GvGetPowerInfo
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///pInfo: GVDISP_POWER_INFO*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPowerInfo(int nGpuIndex, ref GVDISP_POWER_INFO pInfo);

        // GvGetPower
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nPower: int*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPower(int nGpuIndex, ref int nPower);

        // GvGetPowerDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nPower: int*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetPowerDefault(int nGpuIndex, ref int nPower);

        // GvSetPower
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nPower: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPower(int nGpuIndex, int nPower);

        // GvSetPowerDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetPowerDefault(int nGpuIndex);


        // GvGetTempInfo
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///Info: GVDISP_TEMP_INFO*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetTempInfo(int nGpuIndex, ref GVDISP_TEMP_INFO Info);

        // GvGetTemp
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nTemp: int*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetTemp(int nGpuIndex, ref int nTemp);

        // GvGetTempDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nTemp: int*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetTempDefault(int nGpuIndex, ref int nTemp);

        // GvSetTemp
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///nTemp: int
        ///bRemTdpLim: bool
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetTemp(int nGpuIndex, int nTemp, bool bRemTdpLim = false);

        // GvSetTempDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetTempDefault(int nGpuIndex);

        // GvGetClockThermalInfo
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///thermInfo: GVDISP_THERMAL_TFINFO*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetClockThermalInfo(int nGpuIndex, ref GVDISP_THERMAL_TFINFO thermInfo);

        // GvGetClockThermal
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///thermInfo: GVDISP_THERMAL_TFPTS*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetClockThermal(int nGpuIndex, ref GVDISP_THERMAL_TFPTS thermInfo);

        // GvGetClockThermalDefault
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///thermInfo: GVDISP_THERMAL_TFPTS*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetClockThermalDefault(int nGpuIndex, ref GVDISP_THERMAL_TFPTS thermInfo);

        // GvSetClockThermal
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///thermInfo: GVDISP_THERMAL_TFPTS
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvSetClockThermal(int nGpuIndex, GVDISP_THERMAL_TFPTS thermInfo);

        // GvGetActivity
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///Activity: GVDISP_ACTIVITY*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetActivity(int nGpuIndex, ref GVDISP_ACTIVITY Activity);

        // GvGetActivity
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///Activity: GVDISP_ACTIVITY1*
        [DllImport(ModuleName, EntryPoint = "GvGetActivity", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvGetActivity1(int nGpuIndex, IntPtr Activity);


        // GvWriteI2C
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///pRegAddr: GVDISP_I2C_REGADDR*
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvWriteI2C(int nGpuIndex, ref GVDISP_I2C_REGADDR pRegAddr);

        // GvReadI2C
        /// Return Type: DWORD->unsigned int
        ///nGpuIndex: int
        ///pRegAddr: GVDISP_I2C_REGADDR*
        ///szData: byte*
        ///nSize: int
        [DllImport(ModuleName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern uint GvReadI2C(int nGpuIndex, ref GVDISP_I2C_REGADDR pRegAddr, byte[] szData, 
                                            int nSize = 4);
    }
}
