/*
 * Sends an LED setting to one device through InvkGvLedApi, with the call and struct format chosen
 * by the device id. M_M5 and M_M4 get the GVLED_M5CFG form, and M_M3 and M_M2 get the GVLED_CFG_V1
 * form. The last setting passed in is kept, so Save() with no argument sends what Set stored.
 */
namespace QuavaLor
{
    class MsLedApi
    {
        DEVICE_ID DeviceId;

        /// <summary>
        /// Starts as a default Ms_Cfg, so Save() before any Set sends those defaults.
        /// </summary>
        Ms_Cfg config = new Ms_Cfg();

        public MsLedApi(DEVICE_ID Id)
        {
            DeviceId = Id;
        }


        public uint Set(Ms_Cfg cfg)
        {
            config = cfg;

            switch (DeviceId)
            {
                case DEVICE_ID.M_M5:
                case DEVICE_ID.M_M4:
                    return InvkGvLedApi.GvM5LedSet(((int)DeviceId), cfg.ToCfg());
                case DEVICE_ID.M_M3:
                case DEVICE_ID.M_M2:
                    return InvkGvLedApi.GvLedSave(((int)DeviceId), cfg.ToCfgV1());
            }

            // Any other device id sends nothing and returns 0.
            return 0;
        }

        public uint Save(Ms_Cfg cfg = null)
        {
            if(cfg != null) config = cfg;

            switch (DeviceId)
            {
                case DEVICE_ID.M_M5:
                case DEVICE_ID.M_M4:
                    return InvkGvLedApi.GvM5LedApply(((int)DeviceId), config.ToCfg());
                case DEVICE_ID.M_M3:
                case DEVICE_ID.M_M2:
                    return InvkGvLedApi.GvLedSave(((int)DeviceId), config.ToCfgV1());
            }

            return 0;
        }
    }
}
