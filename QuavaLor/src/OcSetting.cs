namespace QuavaLor
{
    // One point of the clock curve: clock (MHz) at a voltage
    public class OcVFPoint
    {
        public int Clock { get; set; }
        public int Voltage { get; set; }
    }

    // One point of the temperature curve: clock (MHz) allowed at a temperature
    public class TempClockPoint
    {
        public int Clock { get; set; }
        public int Temp { get; set; }
    }

    // The overclocking settings of one profile, kept by Profile in the groups "OC" and "OC4AMD"
    public class OcSetting
    {
        public int GpuClk { get; set; }
        public int MemClk { get; set; }
        public int Power { get; set; }
        public int Temp { get; set; }
        public int Vol { get; set; }
        public int nMode { get; set; }
        public bool bOc { get; set; }
        public bool bTempCurve { get; set; }
        public bool bLink { get; set; }
        public bool bLock { get; set; }
        public OcVFPoint[] vfs { get; set; }
        public TempClockPoint[] tfs { get; set; }
        public GvDisplay.GpuTuning GpuTuning { get; set; }

        public GVDISP_CLOCK_VFPTS toVfs()
        {
            GVDISP_CLOCK_VFPTS gVF = new GVDISP_CLOCK_VFPTS();
            gVF.alloc();
            gVF.nNumVFPoints = System.Math.Min(vfs.Length, gVF.vfs.Length);
            for (int i = 0; i < gVF.nNumVFPoints; i++)
            {
                gVF.vfs[i].value.nClock = vfs[i].Clock;
                gVF.vfs[i].value.nVoltage = vfs[i].Voltage;
            }
            return gVF;
        }

        public GVDISP_THERMAL_TFPTS toTfs()
        {
            GVDISP_THERMAL_TFPTS gTF = new GVDISP_THERMAL_TFPTS();
            gTF.alloc();
            for (int i = 0; i < gTF.value.Length; i++)
            {
                gTF.value[i].nClock = tfs[i].Clock;
                gTF.value[i].nTemperature = tfs[i].Temp;
            }
            gTF.nTemperatureCap = Temp;
            return gTF;
        }
    }
}
