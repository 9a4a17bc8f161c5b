/*
 * Mirrors a native record of graphics-card data as fixed-size inline arrays, 10 slots per field,
 * plus a card count. alloc sizes each array to its SizeConst and resets nNumCards to 0. The three
 * string properties pass a char buffer, a per-slot width and nNumCards to Common.getStrings.
 */
using System.Runtime.InteropServices;

namespace QuavaLor
{
    public struct GVDISP_VGA_INFO
    {
        public int nNumCards;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public VGA_TYPE[] nCardTypes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public int[] nMemorySizes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ushort[] wVIDs;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ushort[] wDIDs;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ushort[] wSSIDs;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ushort[] wSVIDs;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 640)]
        public char[] szDevDescs;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 320)]
        public char[] szDrvDates;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 320)]
        public char[] szDrvVersions;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public GVDISP_VGA_LOC[] stLocs;

        /// <summary>
        /// Each length here must stay equal to the SizeConst on its field so the arrays match the
        /// inline layout.
        /// </summary>
        public void alloc()
        {
            nNumCards = 0;
            nCardTypes = new VGA_TYPE[10];
            nMemorySizes = new int[10];
            wVIDs = new ushort[10];
            wDIDs = new ushort[10];
            wSSIDs = new ushort[10];
            wSVIDs = new ushort[10];
            szDevDescs = new char[640];
            szDrvDates = new char[320];
            szDrvVersions = new char[320];
            stLocs = new GVDISP_VGA_LOC[10];
        }

        public string[] sDevDescs
        {
            // After alloc alone nNumCards is 0, so this passes a count of 0.
            get { return (Common.getStrings(szDevDescs, 64, nNumCards)); }
        }

        public string[] sDrvDates
        {
            get { return (Common.getStrings(szDrvDates, 32, nNumCards)); }
        }

        public string[] sDrvVersions
        {
            get { return (Common.getStrings(szDrvVersions, 32, nNumCards)); }
        }
    }
}
