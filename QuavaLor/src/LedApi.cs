/*
 * Wraps a native LED control library in one class. Static members call InvkGvLedApi to discover
 * connected devices, cache their IDs, translate between product IDs (PIDs) and DEVICE_ID values,
 * and sort the cached IDs into lists. Each instance stands for one device: it is built from either
 * a PID or a device ID and derives the other with TransDeviceId or GetPIDId. Its Set overloads
 * classify the PID with GetDeviceType, turn the generic LedCfg into a family-specific config and
 * forward it to a per-family controller created on first use, which either applies or saves it.
 * Init must run before the static list methods, which read the shared DeviceIds array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavaLor
{
    //  该类实现LED控制库.dll方法
    public class LedApi
    {
        /// <summary>
        /// Device IDs reported by the native library, shared by all instances. It is null until
        /// Init runs, so the list methods must not be called before that, because reading Length on
        /// null throws.
        /// </summary>
        private static int[] DeviceIds = null;
        /// <summary>
        /// Product ID of the bound device. Set(LedCfg) passes it to GetDeviceType to pick the
        /// controller family.
        /// </summary>
        private uint PID;
        /// <summary>
        /// Device ID passed to the native calls. It is 0 when the instance was built from a PID
        /// that TransDeviceId does not list.
        /// </summary>
        private int DeviceId;

        /// <summary>
        /// One controller per family, each created by the matching private Set overload on first
        /// use and reused afterwards. The device ID a controller receives when it is created stays
        /// fixed for that controller.
        /// </summary>
        private KbLedApi kbled = null;
        private MsLedApi msled = null;
        private XLedApi xled = null;
        private CaseLedApi cled = null;
        private VgaLedApi vled = null;

        /// <summary>
        /// Loads the device list only once. Later calls return 0 without touching the native
        /// library unless reload is true; otherwise the native status code is returned.
        /// </summary>
        public static uint Init(bool reload = false)
        {
            if (DeviceIds != null && !reload)
                return 0;

            int iDevNum = 0;
            // Fixed 100-entry buffer for the native call. Only the first iDevNum entries are
            // copied into DeviceIds.
            int[] iDeviceIdArray = new int[100];
            uint ret = InvkGvLedApi.GvLedInitial2(ref iDevNum, iDeviceIdArray, 1, 1);

            // 防止数量和实际不符的情况
            DeviceIds = new int[iDevNum];
            // 获取设备ID
            for (int i = 0; i < iDevNum; i++)
            {
                DeviceIds[i] = iDeviceIdArray[i];
            }

            return ret;
        }

        /// <summary>
        /// Maps a PID to its DEVICE_ID. A PID with no case returns 0, cast to DEVICE_ID.
        /// </summary>
        public static DEVICE_ID TransDeviceId(uint PID)
        {
            switch (PID)
            {
                case 0x7A19: // XK700-104
                    return DEVICE_ID.K_XK700_104;
                case 0x7A1A: // XK700-105
                    return DEVICE_ID.K_XK700_105;
                case 0x7A2A: // XK700-106
                    return DEVICE_ID.K_XK700_106;
                case 0x7A2B: // XK700-109
                    return DEVICE_ID.K_XK700_109;
                case 0x7A2C: // K7-104
                    return DEVICE_ID.K_K7_104;
                case 0x7A2D: // K7-105
                    return DEVICE_ID.K_K7_105;
                case 0x7A2E: // K7-106
                    return DEVICE_ID.K_K7_106;
                case 0x7A2F: // K7-109
                    return DEVICE_ID.K_K7_109;
                case 0x7A4A: // K1-104
                    return DEVICE_ID.K_K1_104;
                case 0x7A4B:  // K1-105
                    return DEVICE_ID.K_K1_105;
                case 0x7A35: // K9-104
                    return DEVICE_ID.K_K9_104;

                case 0x7A13: //// XM300
                    return DEVICE_ID.M_XM300;
                case 0x7A28: //// M3
                    return DEVICE_ID.M_M3;
                case 0x7A36: //// M5
                    return DEVICE_ID.M_M5;
                case 0x7A40: //// M2
                    return DEVICE_ID.M_M2;
                case 0x7A3F: //// M4
                    return DEVICE_ID.M_M4;

                case 0x7A27: // X3以上所有显卡灯带 1070TIXEB
                    return DEVICE_ID.X_1070IXEB;
                case 0x7A3C: // X3以上所有显卡灯带 1080TIXEB
                    return DEVICE_ID.X_1080IXEB;
                case 0x7A23: // XTC700
                    return DEVICE_ID.X_XTC700;
                case 0x7A21: // X3C
                    return DEVICE_ID.X_XC300W;
                case 0x7A22://XC700w
                    return DEVICE_ID.X_XC700W;
                case 0x7A24://XH300
                    return DEVICE_ID.X_XH300;
                case 0x7A34://H5
                    return DEVICE_ID.X_H5;
                case 0x7A29://ATC700
                    return DEVICE_ID.X_ATC700;
                case 0x7A32://P7
                    return DEVICE_ID.X_P7;
                case 0x7A30://风扇灯光
                    return DEVICE_ID.X_AC300W;
                case 0x7A3D://AC300W_LITE
                        return DEVICE_ID.X_AC300W_LITE;
                case 0x7A42://ATC800
                    return DEVICE_ID.X_ATC800;
                case 0x7A3E://X_GAMING_BOX
                    return DEVICE_ID.X_GAMINGBOX;
                case 0x7A46://一体机240单灯控制
                    return DEVICE_ID.X_AIO;
                // 0x7A4F shares X_AIO with 0x7A46, so the mapping is not one-to-one:
                // GetPIDId(X_AIO) gives 0x7A46, and a round trip that starts at 0x7A4F ends at
                // 0x7A46.
                case 0x7A4F:
                    return DEVICE_ID.X_AIO;
                case 0x7A48://AMP900
                    return DEVICE_ID.X_AMP900;
                case 0x7A49://显卡208T-IXEB
                    return DEVICE_ID.X_208TIXEB;
                case 0x7A4C://显卡环境灯
                    return DEVICE_ID.X_AC700G;
                case 0x7A4D://超级单灯控制器
                    return DEVICE_ID.X_AIOV2;
                case 0x7A4E://无灯超级单灯控制器
                    return DEVICE_ID.X_AIO_NO_LED;
                case 0x7A50://显卡
                    return DEVICE_ID.X_P1200W;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reverse of TransDeviceId. An ID with no case returns PID 0, which GetDeviceType
        /// classifies as VGA, so a LedApi built from such an ID takes the VGA path in Set(LedCfg).
        /// </summary>
        public static uint GetPIDId(DEVICE_ID ID)
        {
            switch (ID)
            {
                case DEVICE_ID.K_XK700_104: // XK700
                    return 0x7A19;
                case DEVICE_ID.K_XK700_105: // XK700
                    return 0x7A1A;
                case DEVICE_ID.K_XK700_106: // XK700
                    return 0x7A2A;
                case DEVICE_ID.K_XK700_109: // XK700
                    return 0x7A2B;
                case DEVICE_ID.K_K7_104: // K7
                    return 0x7A2C;
                case DEVICE_ID.K_K7_105: // K7
                    return 0x7A2D;
                case DEVICE_ID.K_K7_106: // K7
                    return 0x7A2E;
                case DEVICE_ID.K_K7_109: // K7
                    return 0x7A2F;
                case DEVICE_ID.K_K1_104: // K1
                    return 0x7A4A;
                case DEVICE_ID.K_K1_105:  // K1
                    return 0x7A4B;
                case DEVICE_ID.K_K9_104:
                    return 0x7A35;

                case DEVICE_ID.M_XM300: //// XM300
                    return 0x7A13;
                case DEVICE_ID.M_M3: //// M3
                    return 0x7A28;
                case DEVICE_ID.M_M5: //// M5
                    return 0x7A36;
                case DEVICE_ID.M_M2: //// M2
                    return 0x7A40;
                case DEVICE_ID.M_M4: //// M4
                    return 0x7A3F;

                case DEVICE_ID.X_1070IXEB: // X3以上所有显卡灯带 (X3_1070_TIXEB)
                    return 0x7A27;
                case DEVICE_ID.X_1080IXEB: // X3以上所有显卡灯带 (X3_1080_TIXEB)
                    return 0x7A3C;
                case DEVICE_ID.X_XTC700: // XTC700
                    return 0x7A23;
                case DEVICE_ID.X_XC300W: // X3C
                    return 0x7A21;
                case DEVICE_ID.X_XC700W://XC700w
                    return 0x7A22;
                case DEVICE_ID.X_XH300://XH300
                    return 0x7A24;
                case DEVICE_ID.X_H5://H5
                    return 0x7A34;
                case DEVICE_ID.X_ATC700://ATC700
                    return 0x7A29;
                case DEVICE_ID.X_P7://P7
                    return 0x7A32;
                case DEVICE_ID.X_AC300W://风扇灯光
                    return 0x7A30;
                case DEVICE_ID.X_AC300W_LITE://风扇Lite灯光
                    return 0x7A3D;
                case DEVICE_ID.X_ATC800://ATC800
                    return 0x7A42;
                case DEVICE_ID.X_GAMINGBOX://X_GAMING_BOX
                    return 0x7A3E;
                case DEVICE_ID.X_AIO://一体机240单灯控制
                    return 0x7A46;
                case DEVICE_ID.X_AMP900://AMP900
                    return 0x7A48;
                case DEVICE_ID.X_208TIXEB://显卡208T-IXEB
                    return 0x7A49;
                case DEVICE_ID.X_AC700G://显卡环境灯
                    return 0x7A4C;
                case DEVICE_ID.X_AIOV2://AIO单灯控制器
                    return 0x7A4D;
                case DEVICE_ID.X_AIO_NO_LED://无灯AIO单灯控制器
                    return 0x7A4E;
                case DEVICE_ID.X_P1200W://显卡
                    return 0x7A50;
                // X_4090IXEB shares PID 0x7A49 with X_208TIXEB, so GetDeviceType classifies both
                // as SINGLE.
                case DEVICE_ID.X_4090IXEB:// 4090双灯控制器
                    return 0x7A49;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Groups PIDs into the families that Set(LedCfg) dispatches on. 0x7A4C is the only CASE
        /// entry, and PID 0 (from GetPIDId on an unlisted ID) maps to VGA.
        /// </summary>
        private static LED_TYPE GetDeviceType(uint PID)
        {
            switch (PID)
            {
                case 0x7A19: // XK700-104
                case 0x7A1A: // XK700-105
                case 0x7A2A: // XK700-106
                case 0x7A2B: // XK700-109
                case 0x7A2C: // K7-104
                case 0x7A2D: // K7-105
                case 0x7A2E: // K7-106
                case 0x7A2F: // K7-109
                case 0x7A35: // K9-104
                case 0x7A4A: // K1-104
                case 0x7A4B:  // K1-105
                    return LED_TYPE.KEYBOARD;

                // XM300 1次数据，M3 1次数据，M5 1次数据
                case 0x7A13: //// XM300
                case 0x7A28: //// M3
                case 0x7A36: //// M5
                case 0x7A40: //// M2
                case 0x7A3F: //// M4
                    return LED_TYPE.MOUSE;

                case 0x7A27: // X3以上所有显卡灯带
                case 0x7A3C: // X3以上所有显卡灯带
                case 0x7A23: // XTC700
                case 0x7A21: // X3C
                case 0x7A22: // XC700w
                case 0x7A24://XH300
                case 0x7A34://H5
                case 0x7A29: //ATC700
                case 0x7A32: //P7 
                case 0x7A30: //风扇灯光
                case 0x7A3D: //AC300W_LITE
                case 0x7A42://ATC800
                case 0x7A3E://X_GAMING_BOX
                case 0x7A48://AMP900
                case 0x7A49://显卡208T-IXEB
                    return LED_TYPE.SINGLE;

                case 0x7A4C://显卡环境灯
                    return LED_TYPE.CASE;
                // COOLER has no branch in Set(LedCfg), so a config sent to a device with one of
                // these PIDs is dropped without error.
                case 0x7A46://一体机240单灯控制
                case 0x7A4D://AIO单灯控制器
                case 0x7A4E://无灯AIO单灯控制器
                case 0x7A4F:
                    return LED_TYPE.COOLER;
                case 0:
                    return LED_TYPE.VGA;
                // UNKNOWN likewise matches no branch in Set(LedCfg), so nothing is sent.
                default:
                    return LED_TYPE.UNKNOWN;
            }
        }

        /// <summary>
        /// Keeps cached IDs that pass two tests, in their cached order. The first test is
        /// value-based and the second checks the low byte.
        /// </summary>
        public static int[] GetVgaDevices()
        {
            List<int> deviceList = new List<int>();

            for (int i = 0; i < DeviceIds.Length; i++)
            {
                // The three named DEVICE_ID values pass this first test even when they are above
                // 8192, but they still go through the low-byte filter below.
                if (DeviceIds[i] <= 8192 || DeviceIds[i] == (int)DEVICE_ID.X_GAMINGBOX || DeviceIds[i] == (int)DEVICE_ID.X_208TIXEB || DeviceIds[i] == (int)DEVICE_ID.X_4090IXEB)
                {
                    // Excluded low bytes are 0x02–0x06 and 0x09–0x0B, and the 0xFF mask ignores
                    // the higher bits. For example, 0x0101 has low byte 0x01 and is kept, while
                    // 0x0102 has low byte 0x02 and is dropped.
                    if ((DeviceIds[i] & 0xFF) != 0x02 &&
                        (DeviceIds[i] & 0xFF) != 0x03 &&
                        (DeviceIds[i] & 0xFF) != 0x04 &&
                        (DeviceIds[i] & 0xFF) != 0x09 &&
                        (DeviceIds[i] & 0xFF) != 0x0B
                        && (DeviceIds[i] & 0xFF) != 0x06
                        && (DeviceIds[i] & 0xFF) != 0x5
                        && (DeviceIds[i] & 0xFF) != 0xA
                        )
                        deviceList.Add(DeviceIds[i]);
                }
            }

            return deviceList.ToArray();
        }

        public static int[] GetPeripheralDevices()
        {
            List<int> deviceList = new List<int>();

            for (int i = 0; i < DeviceIds.Length; i++)
            {
                // The value test alone decides; there is no low-byte filtering here.
                if (DeviceIds[i] >= 8192)
                {
                    deviceList.Add(DeviceIds[i]);
                }
            }

            return deviceList.ToArray();
        }


        /// <summary>
        /// Returns the cached array itself, not a copy, so writing to the result changes what the
        /// other list methods see. It is null before Init.
        /// </summary>
        public static int[] GetAllLedDevices()
        {
            return DeviceIds;
        }

        // 实时同步颜色值
        public static void SyncColor(int DeviceId, uint Color)
        {
            // Pushes one color straight to the given device, with no controller, config or family
            // check in between.
            InvkGvLedApi.GvSetRealTimeColor(DeviceId, Color);
        }

        /// <summary>
        /// Binds by PID. DeviceId becomes 0 when the PID is unlisted, and GetDeviceType then
        /// returns UNKNOWN, so Set(LedCfg) sends nothing.
        /// </summary>
        public LedApi(uint uPID)
        {
            PID = uPID;
            DeviceId = (int)TransDeviceId(PID);
        }

        /// <summary>
        /// Binds by device ID. The PID is derived and is 0 for unlisted IDs, which sends
        /// Set(LedCfg) down the VGA path.
        /// </summary>
        public LedApi(int nDeviceId)
        {
            PID = GetPIDId((DEVICE_ID)nDeviceId);
            DeviceId = nDeviceId;
        }

        public int GetVersion()
        {
            try
            {
                int iPid = 0, iFwVer = 0;
                InvkGvLedApi.GvLedGetDeviceFWVersion((DeviceId), ref iPid, ref iFwVer);

                // Combines the two native values as iPid * 10 + iFwVer. For example, iPid 2 and
                // iFwVer 3 give 23. Any exception from the native call yields 0.
                return iFwVer + iPid * (0x0A);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /* 外部控制内部器件 */
        // 单数据
        public void Set(LedCfg cfg, bool bSave = false)
        {
            // Each case builds a family-specific config from the generic one and calls the
            // matching private overload, which applies it when bSave is false and saves it
            // otherwise.
            switch (GetDeviceType(PID))
            {
                case LED_TYPE.KEYBOARD:
                    Set(new Kb_Cfg(cfg), bSave);
                    break;
                case LED_TYPE.MOUSE:
                    Set(new Ms_Cfg(cfg), bSave);
                    break;
                case LED_TYPE.SINGLE:
                    Set(new XLed_Cfg(cfg), bSave);
                    break;
                case LED_TYPE.CASE:
                    Set(new Case_Cfg(cfg), bSave);
                    break;
                case LED_TYPE.VGA:
                    Set(new Vga_Cfg(cfg), bSave);
                    break;
            }
        }

        // 多数据
        public void Set(LedCfg[] cfg, bool bSave = false)
        {
            // Unlike the single-config overload, this one does not consult GetDeviceType. Every
            // entry becomes a Vga_Cfg, and the whole array goes to the VGA controller in one call;
            // an empty input is forwarded as an empty batch.
            Vga_Cfg[] vga_cfgs = new Vga_Cfg[cfg.Length];
            for (int i = 0; i < cfg.Length; i++)
            {
                vga_cfgs[i] = new Vga_Cfg(cfg[i]);
            }

            Set(vga_cfgs, bSave);
        }

        // 实时同步颜色值
        public void Sync(uint Color)
        {
            // Instance form of SyncColor, using the DeviceId fixed at construction.
            InvkGvLedApi.GvSetRealTimeColor(DeviceId, Color);
        }


        private void Set(Kb_Cfg cfg, bool bSave = false)
        {
            if (kbled == null)
            {
                // The keyboard controller is built from the PID's translation, not from the stored
                // DeviceId.
                kbled = new KbLedApi(TransDeviceId(PID));
            }

            if (!bSave)
                kbled.Set(cfg);
            else
                kbled.Save(cfg);
        }

        private void Set(Ms_Cfg cfg, bool bSave = false)
        {
            if (msled == null)
            {
                msled = new MsLedApi(TransDeviceId(PID));
            }

            if (!bSave)
                msled.Set(cfg);
            else
                msled.Save(cfg);
        }

        private void Set(XLed_Cfg cfg, bool bSave = false)
        {
            if (xled == null)
            {
                // Uses the stored DeviceId when it is non-zero, so an instance built from a device
                // ID keeps that exact ID. For example, X_4090IXEB stays X_4090IXEB instead of
                // becoming X_208TIXEB through their shared PID. Only a zero DeviceId falls back to
                // translating the PID.
                xled = new XLedApi(DeviceId == 0 ? TransDeviceId(PID) : (DEVICE_ID)DeviceId);
            }

            if (!bSave)
                xled.Set(cfg);
            else
                xled.Save(cfg);
        }


        private void Set(Case_Cfg cfg, bool bSave = false)
        {
            if (cled == null)
            {
                cled = new CaseLedApi(TransDeviceId(PID));
            }
            if (!bSave)
                cled.Set(cfg);
            else
                cled.Save(cfg);
        }

        private void Set(Vga_Cfg cfg, bool bSave = false)
        {
            if (vled == null)
            {
                // The VGA controller gets the raw DeviceId rather than a translation of the PID.
                vled = new VgaLedApi(DeviceId);
            }

            // A single config is wrapped in a one-element array because the VGA controller takes
            // arrays. vled is shared with the array overload below, so both feed the same
            // controller.
            if (!bSave)
                vled.Set(new Vga_Cfg[] { cfg });
            else
                vled.Save(new Vga_Cfg[] { cfg });
        }

        /// <summary>
        /// Array counterpart used by the public Set(LedCfg[]). It creates vled only if the
        /// single-config overload has not already done so.
        /// </summary>
        private void Set(Vga_Cfg[] cfg, bool bSave = false)
        {
            if (vled == null)
            {
                vled = new VgaLedApi(DeviceId);
            }

            if (!bSave)
                vled.Set(cfg);
            else
                vled.Save(cfg);
        }

        public static uint GvGetProductDefaultLed(int nIndex, ref int iMode, uint[] iColorArray, ref int iMode2, uint[] iColor2Array)
        {
            // Plain pass-through to the native default-LED query. All arguments go through
            // unchanged, and the native status code is returned.
            return InvkGvLedApi.GvGetProductDefaultLed(nIndex, ref iMode, iColorArray, ref iMode2, iColor2Array);
        }
    }
}
