/*
 * Drives the LEDs of one graphics card through static InvkGvLedApi calls, choosing the native call
 * and the conversion of Vga_Cfg from the numeric device id. The constructor takes the slot number
 * from the id, reads the model name and fills a nine-entry per-area config table. Set handles
 * three devices by their full id; for the rest, the id's low byte picks a family-specific branch.
 * Several branches merge partial, per-area updates into the config table and then resend whole
 * zones, so state carries over from one Set call to the next. Save commits settings; for some
 * families it runs Set first so the table is current before the apply call.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace QuavaLor
{
    public class VgaLedApi
    {
        //nDeviceID = 32位 --> Bit[0:7]廠商型號ID類型, Bit[8:11]顯卡插槽ID, Bit[12:31]廠商型號ID

        int nIndex;   //显卡插槽ID
        /// <summary>
        /// Full id passed to every native call; its low byte selects the branch in Set and Save,
        /// and bits 8–11 give nIndex.
        /// </summary>
        int nDeviceId;
        public string sModelname;
        /// <summary>
        /// Nine slots indexed directly by Vga_Cfg.Area and kept between calls, so an update
        /// touching one area still resends the last known settings of the others; any Area of 9 or
        /// more throws IndexOutOfRangeException in the branches that index config by area.
        /// </summary>
        Vga_Cfg[] config = new Vga_Cfg[9];
        public VgaLedApi(int DeviceId)
        {
            nDeviceId = DeviceId;
            // Example: DeviceId 0x0213 gives (0x213 & 0xF00) >> 8 = 2 for the slot, while Set and
            // Save see low byte 0x13.
            nIndex = (DeviceId & 0xF00) >> 8;
            sModelname = GetModelname();
            // Pre-filling every slot means ToCfg and the 0x12/0x16 branches can convert config
            // entries before any area has ever been set.
            for (var i = 0; i < config.Length; i++)
            {
                config[i] = new Vga_Cfg();
            }
        }

        /// <summary>
        /// Slots 0–3 each have their own native getter; for any other slot no call is made, the
        /// buffer stays all zero and the result is an empty string.
        /// </summary>
        string GetModelname()
        {
            var buffer = new byte[200];
            switch (this.nIndex)
            {
                case 0:
                    InvkGvLedApi.GvLedGetVgaModelName(buffer);
                    break;
                case 1:
                    InvkGvLedApi.GvLedGetVgaModelNameCard2(buffer);
                    break;
                case 2:
                    InvkGvLedApi.GvLedGetVgaModelNameCard3(buffer);
                    break;
                case 3:
                    InvkGvLedApi.GvLedGetVgaModelNameCard4(buffer);
                    break;
            }
            // The 200-byte buffer is decoded as UTF-8 and every NUL is removed, not only the
            // trailing padding.
            return Encoding.UTF8.GetString(buffer).Replace("\0", "");
        }

        public void Set(Vga_Cfg[] cfg)
        {
            // These three devices are matched by full id ahead of the low-byte switch, and only
            // cfg[0] is sent; every later entry is ignored.
            if (nDeviceId == (int)DEVICE_ID.X_GAMINGBOX || nDeviceId == (int)DEVICE_ID.X_208TIXEB || nDeviceId == (int)DEVICE_ID.X_4090IXEB)
            {
                InvkGvLedApi.Gv208TIXEBLedSet(nDeviceId, cfg[0].ToIXEBCfg());
                return;
            }
            int nVgaType = nDeviceId & 0xFF;
            switch (nVgaType)
            {
                // Both types send cfg[0] through GvLedSave, the same call Save makes, so for these
                // cards Set already persists.
                case 0x01:
                case 0x08:
                    InvkGvLedApi.GvLedSave(nDeviceId, cfg[0].ToCfgV1());
                    return;
                // Areas 0–5 make up the combined N30 structure built by ToCfg, and areas 6 and up
                // are panel areas sent one by one afterwards.
                case 0x0C:
                    {
                        //N30
                        bool zero = false;
                        bool init = true;
                        List<Vga_Cfg> cfgNext = new List<Vga_Cfg>();
                        // When at least five entries target areas 0–5 but the first is not area 0,
                        // a copy of the first is prepended as area 0, so the All slot follows too;
                        // areas [1,2,3,4,5] become [0,1,2,3,4,5], and zero then becomes true.
                        if (cfg.Count(x => x.Area < 6) >= 5 && cfg[0].Area != 0)
                        {
                            var g = cfg[0].Clone();
                            g.Area = 0;
                            cfg = new Vga_Cfg[] { g }.Concat(cfg).ToArray();
                        }
                        // At most nine entries are read; when two entries name the same area, the
                        // later one wins in config.
                        for (int i = 0; i < cfg.Length && i < this.config.Length; i++)
                        {
                            // Any area-0 entry turns on nAllControl in the structure sent below.
                            zero |= cfg[i].Area == 0;
                            config[cfg[i].Area] = cfg[i];
                            if (cfg[i].Area < 6)
                            {
                                init = false;
                            }
                            else
                            {
                                cfgNext.Add(cfg[i]);
                            }
                        }

                        // The combined structure is resent only if some entry touched areas 0–5,
                        // and it carries all six slots, including ones kept from earlier calls.
                        if (!init)
                        {
                            InvkGvLedApi.GvVGAN30LedSet(nDeviceId, ToCfg(zero));
                        }

                        foreach (var i in cfgNext)
                        {
                            var c = i.ToN30Cfg();
                            // Panel areas are sent only for these converted types and only for
                            // Mode 0–2 or 4; anything else is stored in config but not sent.
                            if (new[] { 1, 3, 5, 7, 11 }.Contains(c.nType))
                            {
                                if (i.Mode <= 2 || i.Mode == 4)
                                {
                                    // The low bits carry the panel number and bits 4 and up carry
                                    // Mode+1; Area 6 with Mode 2 gives 1 | (3 << 4) = 0x31.
                                    InvkGvLedApi.GvVGAN30PanelAreaSet(nDeviceId, (i.Area - 5) | ((i.Mode + 1) << 4), c, 0);
                                }
                            }
                        }
                    }
                    break;
                case 0x0D:
                    // Uses the same call Save makes for this type, with cfg[0] only.
                    InvkGvLedApi.GvVGAN20LedSet(nDeviceId, cfg[0].ToN20Cfg());
                    break;
                case 0x0E:
                case 0x0F:
                    {
                        var cfg1 = cfg[0].ToN30WO();
                        // A nonzero area on the first entry means every entry is sent for its own
                        // area; otherwise the first entry is copied to areas 1 to 4 in turn.
                        if (cfg1.nArea > 0)
                        {
                            for (int i = 0; i < cfg.Length; i++)
                            {
                                InvkGvLedApi.GvN30WATERLedSet(nDeviceId, cfg[i].ToN30WO());
                            }
                        }
                        else
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                cfg1.nArea = i + 1;
                                InvkGvLedApi.GvN30WATERLedSet(nDeviceId, cfg1);
                            }
                        }
                    }
                    break;
                case 0x10:
                    {
                        List<Vga_Cfg> cfgNext = new List<Vga_Cfg>();
                        // With a global colour, cfg[0] is sent once for the main zones and then
                        // cloned as areas 5, 6 and 7 so the panels match it.
                        if (cfg[0].GlobalClr)
                        {
                            InvkGvLedApi.GvN307AorusLedSet(nDeviceId, cfg[0].ToN30WO());
                            for (int i = 0; i < 3; i++)
                            {
                                var c = cfg[0].Clone();
                                c.Area = 5 + i;
                                cfgNext.Add(c);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < cfg.Length; i++)
                            {
                                if (cfg[i].Area > 4)
                                {
                                    cfgNext.Add(cfg[i]);
                                }
                                else
                                {
                                    InvkGvLedApi.GvN307AorusLedSet(nDeviceId, cfg[i].ToN30WO());
                                    // Per-area sends are spaced 100 ms apart, and areas above 4
                                    // wait for the panel loop.
                                    System.Threading.Thread.Sleep(100);
                                }
                            }
                        }
                        foreach (var i in cfgNext)
                        {
                            var c = i.ToN30Cfg();
                            if (new[] { 1, 3, 5, 7, 11 }.Contains(c.nType))
                            {
                                if (i.Mode <= 2 || i.Mode == 4)
                                {
                                    // The offset here is 4, so Area 5 with Mode 0 becomes 1 | (1
                                    // << 4) = 0x11.
                                    InvkGvLedApi.GvVGAN30PanelAreaSet(nDeviceId, (i.Area - 4) | ((i.Mode + 1) << 4), c, 0);
                                }
                            }
                        }
                    }
                    break;
                // Two zones are tracked: config[0] for areas 1–3, with a colour per area in
                // clrArray, and config[1] for area 4; area 0 sets both.
                case 0x12:
                    {
                        if (cfg[0].Area == 0)
                        {
                            config[0] = cfg[0];
                            config[1] = cfg[0];
                            // Colour-array types 1, 2, 4 and 8 get every clrArray entry filled
                            // with the single colour.
                            if (cfg[0].Type == 1 || cfg[0].Type == 2 || cfg[0].Type == 4 || cfg[0].Type == 8)
                            {
                                config[0].clrArray[0] = cfg[0].Color;
                                config[0].clrArray[1] = cfg[0].Color;
                                config[0].clrArray[2] = cfg[0].Color;
                                config[0].clrArray[3] = cfg[0].Color;
                            }
                        }
                        else if (cfg[0].Area < 4)
                        {
                            if (cfg[0].Type == 1 || cfg[0].Type == 2 || cfg[0].Type == 4 || cfg[0].Type == 8)
                            {
                                var c = cfg[0].Clone();
                                // Starting from the stored colour array keeps the colours of areas
                                // absent from this call; area k writes index k−1 and an area-0
                                // entry writes indices 0–2. From [R,R,R,R], an area-2 entry of B
                                // gives [R,B,R,R].
                                c.clrArray = config[0].clrArray;
                                for (int i = 0; i < cfg.Length; i++)
                                {
                                    if (cfg[i].Area > 0)
                                    {
                                        c.clrArray[cfg[i].Area - 1] = cfg[i].Color;
                                    }
                                    else
                                    {
                                        c.clrArray[0] = c.clrArray[1] = c.clrArray[2] = cfg[i].Color;
                                    }
                                }
                                config[0] = c;
                            }
                            else
                            {
                                config[0] = cfg[0];
                            }
                        }
                        else if (cfg[0].Area == 4)
                        {
                            config[1] = cfg[0].Clone();
                        }
                        // In a non-global call, the first area-4 entry in the list, if any,
                        // replaces the area-4 zone.
                        if (cfg[0].Area != 0)
                        {
                            for (int i = 0; i < cfg.Length; i++)
                            {
                                if (cfg[i].Area == 4)
                                {
                                    config[1] = cfg[i].Clone();
                                    break;
                                }
                            }
                        }
                        var cfg1 = config[0].ToN30WO();
                        var cfg2 = config[1].ToN30WO();
                        // Zone areas are fixed at 1 and 4 with nGlobalClr cleared; when the back
                        // zone is off, its Color is carried in lGlobalClr.
                        cfg1.nArea = 1;
                        cfg2.nArea = 4;
                        cfg1.nGlobalClr = 0;
                        cfg2.nGlobalClr = 0;
                        if (!config[0].On)
                        {
                            cfg1.lGlobalClr = config[0].Color;
                        }
                        // Both zones are sent on every call, back zone first.
                        InvkGvLedApi.GvN307AorusLedSet(nDeviceId, cfg1);
                        InvkGvLedApi.GvN307AorusLedSet(nDeviceId, cfg2);
                    }
                    break;
                // Same split as 0x0C but with boundary 5: areas 0–4 go through GvCommLedSet, and
                // areas 5 and up become panels with offset 4.
                case 0x13:
                    {
                        bool zero = false;
                        bool init = true;
                        List<Vga_Cfg> cfgNext = new List<Vga_Cfg>();
                        for (int i = 0; i < cfg.Length && i < this.config.Length; i++)
                        {
                            zero |= cfg[i].Area == 0;
                            config[cfg[i].Area] = cfg[i];
                            if (cfg[i].Area < 5)
                            {
                                init = false;
                            }
                            else
                            {
                                cfgNext.Add(cfg[i]);
                            }
                        }
                        if (!init)
                        {
                            // A global colour sends cfg[0] alone; otherwise each area below 5 is
                            // sent with a 100 ms gap.
                            if (cfg[0].GlobalClr)
                            {
                                InvkGvLedApi.GvCommLedSet(nDeviceId, cfg[0].ToComm());
                            }
                            else
                            {
                                for (int i = 0; i < cfg.Length; i++)
                                {
                                    if (cfg[i].Area < 5)
                                    {
                                        InvkGvLedApi.GvCommLedSet(nDeviceId, cfg[i].ToComm());
                                        System.Threading.Thread.Sleep(100);
                                    }
                                }
                            }
                        }

                        foreach (var i in cfgNext)
                        {
                            var c = i.ToN30Cfg();
                            // Unlike types 0x0C and 0x10, type 11 is not accepted for panels here.
                            if (new[] { 1, 3, 5, 7 }.Contains(c.nType))
                            {
                                if (i.Mode <= 2 || i.Mode == 4)
                                {
                                    InvkGvLedApi.GvVGAN30PanelAreaSet(nDeviceId, (i.Area - 4) | ((i.Mode + 1) << 4), c, 0);
                                }
                            }
                        }
                    }
                    break;
                // Boundary 4 and the To407TAM conversion; panel numbers use offset 3, so Area 4
                // becomes panel 1.
                case 0x14:
                    {
                        bool zero = false;
                        bool init = true;
                        List<Vga_Cfg> cfgNext = new List<Vga_Cfg>();
                        for (int i = 0; i < cfg.Length && i < this.config.Length; i++)
                        {
                            zero |= cfg[i].Area == 0;
                            config[cfg[i].Area] = cfg[i];
                            if (cfg[i].Area < 4)
                            {
                                init = false;
                            }
                            else
                            {
                                cfgNext.Add(cfg[i]);
                            }
                        }
                        if (!init)
                        {
                            if (cfg[0].GlobalClr)
                            {
                                InvkGvLedApi.GvCommLedSet(nDeviceId, cfg[0].To407TAM());
                            }
                            else
                            {
                                for (int i = 0; i < cfg.Length; i++)
                                {
                                    if (cfg[i].Area < 4)
                                    {
                                        InvkGvLedApi.GvCommLedSet(nDeviceId, cfg[i].To407TAM());
                                        System.Threading.Thread.Sleep(100);
                                    }
                                }
                            }
                        }
                        foreach (var i in cfgNext)
                        {
                            var c = i.ToN30Cfg();
                            if (new[] { 1, 3, 5, 7 }.Contains(c.nType))
                            {
                                if (i.Mode <= 2 || i.Mode == 4)
                                {
                                    InvkGvLedApi.GvVGAN30PanelAreaSet(nDeviceId, (i.Area - 3) | ((i.Mode + 1) << 4), c, 0);
                                }
                            }
                        }
                    }
                    break;
                case 0x15:
                    {
                        bool zero = false;
                        bool init = true;
                        List<Vga_Cfg> cfgNext = new List<Vga_Cfg>();
                        for (int i = 0; i < cfg.Length && i < this.config.Length; i++)
                        {
                            zero |= cfg[i].Area == 0;
                            config[cfg[i].Area] = cfg[i];
                            if (cfg[i].Area < 5)
                            {
                                init = false;
                            }
                            else
                            {
                                cfgNext.Add(cfg[i]);
                            }
                        }
                        if (!init)
                        {
                            // The main part uses boundary 5, but the per-entry path sends only
                            // areas 0–3; entries of area 5 and up are stored in config and no
                            // panel call follows.
                            if (cfg[0].GlobalClr)
                            {
                                InvkGvLedApi.GvCommLedSet(nDeviceId, cfg[0].To407TAE());
                            }
                            else
                            {
                                for (int i = 0; i < cfg.Length; i++)
                                {
                                    if (cfg[i].Area < 4)
                                    {
                                        InvkGvLedApi.GvCommLedSet(nDeviceId, cfg[i].To407TAE());
                                        System.Threading.Thread.Sleep(100);
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    {
                        // Only low byte 0x16 is handled here; any other unmatched type leaves Set
                        // doing nothing.
                        if (nVgaType == 0x16)
                        {
                            // These flags limit the sends to the zones this call touched, whereas
                            // 0x12 always resends both zones.
                            bool setBack = false;
                            bool setF2 = false;
                            bool setF3 = false;

                            // Area 0 sets all three zones; colour-array types fill five clrArray
                            // entries here instead of four.
                            if (cfg[0].Area == 0)
                            {
                                setBack = true;
                                config[0] = cfg[0];
                                config[1] = cfg[0];
                                config[2] = cfg[0];
                                if (cfg[0].Type == 1 || cfg[0].Type == 2 || cfg[0].Type == 4 || cfg[0].Type == 8)
                                {
                                    config[0].clrArray[0] = cfg[0].Color;
                                    config[0].clrArray[1] = cfg[0].Color;
                                    config[0].clrArray[2] = cfg[0].Color;
                                    config[0].clrArray[3] = cfg[0].Color;
                                    config[0].clrArray[4] = cfg[0].Color;
                                }
                            }
                            else if (cfg[0].Area < 4)
                            {
                                // Areas 1–3 merge into the stored colour array the same way as in
                                // type 0x12.
                                setBack = true;
                                if (cfg[0].Type == 1 || cfg[0].Type == 2 || cfg[0].Type == 4 || cfg[0].Type == 8)
                                {
                                    Vga_Cfg rr = cfg[0].Clone();
                                    rr.clrArray = config[0].clrArray;
                                    for (int i = 0; i < cfg.Length; i++)
                                    {
                                        if (cfg[i].Area > 0)
                                        {
                                            rr.clrArray[cfg[i].Area - 1] = cfg[i].Color;
                                        }
                                        else
                                        {
                                            rr.clrArray[0] = rr.clrArray[1] = rr.clrArray[2] = cfg[i].Color;
                                        }
                                    }
                                    config[0] = rr;
                                }
                                else
                                {
                                    config[0] = cfg[0];
                                }
                            }
                            else if (cfg[0].Area == 4)
                            {
                                setF2 = true;
                                config[1] = cfg[0].Clone();
                            }
                            else if (cfg[0].Area == 5)
                            {
                                setF3 = true;
                                config[2] = cfg[0].Clone();
                            }
                            // Every area-4 or area-5 entry is applied with no early exit, so the
                            // last one of each wins, and its Color also goes into clrArray[0].
                            if (cfg[0].Area != 0)
                            {
                                for (int i = 0; i < cfg.Length; i++)
                                {
                                    if (cfg[i].Area == 4)
                                    {
                                        setF2 = true;
                                        config[1] = cfg[i].Clone();
                                        config[1].clrArray[0] = cfg[i].Color;
                                    }
                                    if (cfg[i].Area == 5)
                                    {
                                        setF3 = true;
                                        config[2] = cfg[i].Clone();
                                        config[2].clrArray[0] = cfg[i].Color;
                                    }
                                }
                            }
                            var cfg1 = config[0].ToN30WO();
                            var cfg2 = config[1].ToN30WO();
                            var cfg3 = config[2].ToN30WO();
                            // Fixed zone areas 1, 4 and 5 with nGlobalClr cleared; a back zone
                            // that is off passes its Color through lGlobalClr.
                            cfg1.nArea = 1;
                            cfg2.nArea = 4;
                            cfg3.nArea = 5;
                            cfg1.nGlobalClr = 0;
                            cfg2.nGlobalClr = 0;
                            cfg3.nGlobalClr = 0;
                            if (!config[0].On)
                            {
                                cfg1.lGlobalClr = config[0].Color;
                            }
                            if (setBack)
                            {
                                InvkGvLedApi.GvN307AorusLedSet(nDeviceId, cfg1);
                            }
                            if (setF2)
                            {
                                InvkGvLedApi.GvN307AorusLedSet(nDeviceId, cfg2);
                            }
                            if (setF3)
                            {
                                InvkGvLedApi.GvN307AorusLedSet(nDeviceId, cfg3);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Commits settings: the three full-id devices use the IXEB apply call, while types 0x0C,
        /// 0x12 and 0x16 run Set first so config is current and then apply. Types 0x0E–0x10 apply
        /// cfg[0] without Set, and 0x13–0x15 and all unmatched types do nothing here.
        /// </summary>
        public void Save(Vga_Cfg[] cfg)
        {
            if (nDeviceId == (int)DEVICE_ID.X_GAMINGBOX || nDeviceId == (int)DEVICE_ID.X_208TIXEB || nDeviceId == (int)DEVICE_ID.X_4090IXEB)
            {
                InvkGvLedApi.Gv208TIXEBLedApply(nDeviceId, cfg[0].ToIXEBCfg());
                return;
            }
            switch (nDeviceId & 0xFF)
            {
                case 0x01:
                case 0x08:
                    InvkGvLedApi.GvLedSave(nDeviceId, cfg[0].ToCfgV1());
                    break;
                case 0x0C:
                    Set(cfg);
                    InvkGvLedApi.GvVGAN30LedApply(nDeviceId);
                    break;
                case 0x0D:
                    InvkGvLedApi.GvVGAN20LedSet(nDeviceId, cfg[0].ToN20Cfg());
                    break;
                case 0x0E:
                case 0x0F:
                    InvkGvLedApi.GvN30WATERLedApply(nDeviceId, cfg[0].ToN30WO());
                    break;
                case 0x10:
                    InvkGvLedApi.GvN307AorusLedApply(nDeviceId, cfg[0].ToN30WO());
                    break;
                case 0x12:
                case 0x16:
                    Set(cfg);
                    InvkGvLedApi.GvN307AorusLedApply(nDeviceId, cfg[0].ToN30WO());
                    break;
            }
        }

        /// <summary>
        /// Maps slots 0–5 onto All, Front1–3, Side and Back; slots 6–8 hold panel areas and are
        /// left out. bAll becomes nAllControl 1 or 0.
        /// </summary>
        public VCFG_N30_LED_CFG ToCfg(bool bAll)
        {
            return new VCFG_N30_LED_CFG
            {
                nAllControl = bAll ? 1 : 0,
                AllCfg = config[0].ToN30Cfg(),
                Front1Cfg = config[1].ToN30Cfg(),
                Front2Cfg = config[2].ToN30Cfg(),
                Front3Cfg = config[3].ToN30Cfg(),
                SideCfg = config[4].ToN30Cfg(),
                BackCfg = config[5].ToN30Cfg()
            };
        }
    }
}
