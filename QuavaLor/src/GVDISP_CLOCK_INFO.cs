/*
 * Holds a count and 15 inline ranges; alloc sizes the array to match the declared SizeConst.
 */
using System.Runtime.InteropServices;

namespace QuavaLor
{
    public struct GVDISP_CLOCK_INFO
    {
        public int nNumPerfLs;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public GVDISP_PARAM_RANGE[] stRanges;

        public void alloc()
        {
            stRanges = new GVDISP_PARAM_RANGE[15];
        }
    }
}
