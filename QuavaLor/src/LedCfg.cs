/*
 * Carries one lighting configuration for any supported device as a flat set of properties, and
 * some property groups are used only by some device kinds. The Case_Cfg and Kb_Cfg constructors
 * read from it. Clone makes a copy that shares no array with the original.
 */
using System.Linq;

namespace QuavaLor
{
    public class LedCfg
    {
        public ushort DeviceId      { get; set; }
        public int    Style         { get; set; }
        public int    Speed         { get; set; }
        public int    Bright        { get; set; }

        public uint   Color         { get; set; }
        public bool   GlobalClr     { get; set; } //RGBLED 73SKU eachkey flag

        //For bezel
        public bool   On            { get; set; }

        //For spectrum
        public bool   StartWay      { get; set;}
        public int    Times         { get; set; }
        public int    Width         { get; set; }
        public int    Angle         { get; set; }

        //For Cooler AC700
        public int    Mode          { get; set; }
        public int    Area          { get; set; }
        public int    CmbIndex      { get; set; }
        public int    ColorIndex    { get; set; }
        public int    ClrCount      { get; set; }
        public uint[] clrArray      { get; set; }
        public uint[] fanClrArray   { get; set; }

        //For 7.3 KB
        public int[] EachKeyArr { get; set; }


        /// <summary>
        /// MemberwiseClone alone would leave the three arrays shared, so each non-null array is
        /// replaced by a full-length copy, and a null array stays null in the clone. Editing the
        /// clone's colors or per-key values then leaves the source untouched.
        /// </summary>
        public LedCfg Clone()
        {
            var  led     = (LedCfg) this.MemberwiseClone();
            if (this.clrArray != null) 
            {
                led.clrArray     =  new System.ArraySegment<uint>( this.clrArray, 0, this.clrArray.Length).ToArray();
            }

            if (this.fanClrArray != null)
            {
                led.fanClrArray  =  new System.ArraySegment<uint>(this.fanClrArray, 0, this.fanClrArray.Length).ToArray();
            }

            if (this.EachKeyArr != null)
            {
                led.EachKeyArr   =  new System.ArraySegment<int>(this.EachKeyArr, 0, this.EachKeyArr.Length).ToArray();
            }
            return led;
        }

    }
}
