/*
 * Holds keyboard lighting settings and sends them to the native layer through InvkGvLedApi. Kb_Cfg
 * is built from defaults, from a few values or from a shared LedCfg, and ToCfg packs it into
 * GVLED_KCFG2, folding the on/off flag into style and brightness. KbLedApi remembers the last
 * config given to Set or Save. Save() with no argument therefore applies whatever Set sent most
 * recently, or the defaults if nothing was set.
 */
namespace QuavaLor
{
    public class Kb_Cfg
    {
        public int Type;
        public int Speed;

        public int Bright;
        public bool StartWay;
        public int Times;
        public int Width;
        public int Angle;

        public bool On;

        public int ClrCount;
        public uint[] clrArray;

        public bool GlobalClr;      //73SKU EachKey

        public int[] EachKeyArr;    //73 SKU EachKey


        public Kb_Cfg()
        {
            Type = 0;
            Speed = 10;

            Bright = 10;

            StartWay = false;
            Times = 0;
            Width = 0;
            Angle = 0;

            On = true;

            ClrCount = 1;
            // ClrCount 1 matches this array, since only the first of the ten slots carries a
            // color.
            clrArray = new uint[10] { 0xff0000, 0, 0, 0, 0, 0, 0, 0, 0, 0 };

            GlobalClr = false;
            EachKeyArr = new int[132];  //7.3 kb eachkey array
            System.Array.Clear(EachKeyArr, 0, EachKeyArr.Length);

        }

        public Kb_Cfg(int _mode, int _brig, int _sp, bool _global_flag)
        {
            Type = _mode;
            Speed = _sp;
            Bright = _brig;

            StartWay = false;
            Times = 0;
            Width = 0;
            Angle = 0;

            On = true;

            ClrCount = 1;
            clrArray = new uint[10] { 0xff0000, 0, 0, 0, 0, 0, 0, 0, 0, 0 };

            GlobalClr = _global_flag;
            EachKeyArr = new int[132];  //7.3 kb eachkey array
            System.Array.Clear(EachKeyArr, 0, EachKeyArr.Length);
        }

        public Kb_Cfg(LedCfg cfg)
        {
            Type        = cfg.Style;
            Speed       = cfg.Speed;
            // A switched-off source arrives with brightness 0, so On and Bright already agree
            // before ToCfg runs.
            Bright      = cfg.On ? cfg.Bright : 0;
            StartWay    = cfg.StartWay;
            Times       = cfg.Times;
            Width       = cfg.Width;
            Angle       = cfg.Angle;
            On          = cfg.On;

            ClrCount    = cfg.ClrCount;
            // Both arrays are taken by reference from the LedCfg, so later changes to it reach
            // this config and the struct built from it.
            clrArray    = cfg.clrArray;

            GlobalClr   = cfg.GlobalClr;

            EachKeyArr = cfg.EachKeyArr;
        }

        public GVLED_KCFG2 ToCfg()
        {
            var cfg  = new GVLED_KCFG2(On ? Type : 1/*closed style is steady*/, Bright, Speed, GlobalClr ? 1 : 0);

            cfg.nStartWay  = StartWay ? 1 : 0;
            cfg.nTimes     = Times;
            cfg.nWidth     = Width;
            cfg.nAngle     = Angle;
            cfg.nOn        = On ? 1 : 0;
            cfg.nCount     = ClrCount;
            // Copies only as many entries as both arrays hold. If the local array is longer, the
            // extra entries are dropped; if it is shorter, the remaining struct slots are left
            // untouched.
            for (int i = 0; i < clrArray.Length && i < cfg.clrArray.Length ; i++)
            {
                cfg.clrArray[i] = clrArray[i];
            }
            cfg.iEachKeyArr = EachKeyArr;
            cfg.nGlobalClr = GlobalClr ? 1 : 0 ;
            cfg.nBright    = On ? Bright : 0;
            cfg.nSpeed     = Speed;

            return cfg;
        }
    }

    class KbLedApi
    {
        DEVICE_ID DeviceId;
        public Kb_Cfg config = new Kb_Cfg();

        public KbLedApi(DEVICE_ID Id)
        {
            DeviceId = Id;
        }

        public uint Set(Kb_Cfg cfg)
        {
            config = cfg;

            return InvkGvLedApi.GvKKBLedSet((int) DeviceId, cfg.ToCfg());
        }

        public uint Save(Kb_Cfg cfg = null)
        {
            if (cfg != null)
            {
                config = cfg;
            }

            return InvkGvLedApi.GvKKBLedApply((int) DeviceId, config.ToCfg());
        }
    }
}
