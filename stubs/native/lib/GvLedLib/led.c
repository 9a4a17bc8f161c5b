/* Stand-in, not vendor code: the lighting library GvDll\GvLedLib.dll (cdecl, entry points
 * dllexp_ + name, 0 = success), for Mono through the dllmap in QuavaLor.dll.config. Only the
 * functions the library calls. The devices come from the simulated hardware (sim.h):
 *   [leds] ids = the connected devices, in the order GvLedInitial2 lists them
 *   [led.0xID] name (graphics cards: the model name of the card in the id's slot, bits 8-11),
 *              fw = major,minor; default, default2 = mode,colour0..colour7; sleep = sleep time
 * Each set/apply call keeps the fields it received (state key = the function) and logs one line
 * "function id=0xID field=value ...". The LCD-panel functions are in panel.c. */
#include "led.h"
#include "sim.h"
#include <stdarg.h>
#include <stdio.h>
#include <string.h>

typedef unsigned int u32;

/* the C# structs of GvLedStructs.cs, field for field */
typedef struct { int nType, nSpeed; u32 dwTime1, dwTime2, dwTime3; int nMinBright, nMaxBright;
    u32 dwColor; int nAngle, nOn, nSync; } GVLED_CFG_V1;
typedef struct { int nType, nSpeed, nBright, nClrIndex, nGlobalClr;
    u32 lGlobalClr, lFrontClr, lSideClr, lBackClr, lFan1Clr[8], lFan2Clr[8], lFan3Clr[8]; } GVLED_VCFG_N20;
typedef struct { int nType, nBright, nSpeed, nGlobalClr, nStartWay, nTimes, nWidth, nAngle, nOn, nCount;
    u32 clrArray[10]; int iEachKeyArr[132]; } GVLED_KCFG2;
typedef struct { int nType; u32 uColor; int nBright, nSpeed, nGlobalClr; int iEachKeyArr[23]; } GVLED_M5CFG;
/* GVLED_ATC800CFG and GVLED_COMM_CFG */
typedef struct { int nType, nSpeed, nBright, nClrIndex, nGlobalClr, nArea;
    u32 lGlobalClr, lFrontClr, lSideClr, lBackClr, lFan1Clr[8], lFan2Clr[8], lFan3Clr[8]; } GVLED_ATC800CFG;
typedef struct { int nType; u32 lGlobalClr; int nBright, nSpeed, nClrIndex; u32 lClrArr[8]; } GVLED_AC700G_CFG;
typedef struct { int nType, nSpeed, nBright, nDirection, nClrIndex, nClrCount; u32 lClrArr[8]; } GVLED_N30_CFG;
typedef struct { int nAllControl; GVLED_N30_CFG AllCfg, Front1Cfg, Front2Cfg, Front3Cfg, SideCfg, BackCfg; } VCFG_N30_LED_CFG;
typedef struct { int nType, nSpeed, nBright; u32 lGlobalClr; int nGlobalClr, nArea, nDirection, nClrIndex;
    u32 lFan1Clr[8]; } GVLED_N30WATER_CFG;

#define MODEL_NAME_LEN 200 /* the callers' buffer */

/* the fields of one call, "name=value ..." */
typedef struct { char s[8192]; size_t n; } line_t;

static void add(line_t *l, const char *fmt, ...)
{
    va_list ap;
    if (l->n >= sizeof l->s) return;
    va_start(ap, fmt);
    l->n += vsnprintf(l->s + l->n, sizeof l->s - l->n, fmt, ap);
    va_end(ap);
}

/* name=v0,v1,... colours in hex, other values in decimal */
static void arr(line_t *l, const char *name, const void *a, int n, int hex)
{
    int i;
    add(l, " %s=", name);
    for (i = 0; i < n; i++)
        add(l, hex ? "%s0x%X" : "%s%d", i ? "," : "", ((const int *)a)[i]);
}

int led_find(int id, char *sec, size_t n)
{
    int i;
    for (i = 0; i < GVLED_MAX_DEVICES; i++) {
        long v = sim_list("leds", "ids", i, -1);
        if (v == -1) break;
        if (v == id) {
            snprintf(sec, n, "led.0x%X", id);
            return 1;
        }
    }
    return 0;
}

void led_record(const char *sec, int id, const char *func, const char *fields)
{
    sim_set(sec, func, "%s", fields);
    sim_log("%s id=0x%X%s%s", func, id, *fields ? " " : "", fields);
}

/* looks the device up, keeps and logs the line; 0 or GVLED_ERR_DEVICE */
static u32 done(int id, const char *func, line_t *l)
{
    char sec[64];
    if (!led_find(id, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    led_record(sec, id, func, l->s + (*l->s == ' '));
    return 0;
}

u32 dllexp_GvLedInitial2(int *iDeviceCount, int *iDeviceIdArray, int iInitType, int iK7InitLater)
{
    int i;
    (void)iInitType; (void)iK7InitLater;
    for (i = 0; i < GVLED_MAX_DEVICES; i++) {
        long v = sim_list("leds", "ids", i, -1);
        if (v == -1) break;
        iDeviceIdArray[i] = (int)v;
    }
    *iDeviceCount = i;
    return 0;
}

u32 dllexp_GvLedGetDeviceFWVersion(int nIndex, int *iMajorVersion, int *iMinorVersion)
{
    char sec[64];
    if (!led_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    *iMajorVersion = (int)sim_list(sec, "fw", 0, 0);
    *iMinorVersion = (int)sim_list(sec, "fw", 1, 0);
    return 0;
}

/* mode,colour0..colour7 of key into the caller's mode and 8 colours */
static void get_default(const char *sec, const char *key, int *mode, u32 *colors)
{
    int i;
    *mode = (int)sim_list(sec, key, 0, 0);
    for (i = 0; i < 8; i++)
        colors[i] = (u32)sim_list(sec, key, i + 1, 0);
}

u32 dllexp_GvGetDefaultLed(int nIndex, int *iMode, u32 *iColorArray, int *iMode2, u32 *iColor2Array)
{
    char sec[64];
    if (!led_find(nIndex, sec, sizeof sec) || !sim_get(sec, "default")) return GVLED_ERR_DEVICE;
    get_default(sec, "default", iMode, iColorArray);
    get_default(sec, "default2", iMode2, iColor2Array);
    return 0;
}

/* model name of the graphics card in slot: the first card lighting device (0x1000-0x1FFF) there */
static u32 vga_model_name(int slot, char *modeName)
{
    char sec[64];
    const char *name;
    int i;
    for (i = 0; i < GVLED_MAX_DEVICES; i++) {
        long v = sim_list("leds", "ids", i, -1);
        if (v == -1) break;
        if (v < 0x1000 || v >= 0x2000 || ((v >> 8) & 0xF) != slot) continue;
        snprintf(sec, sizeof sec, "led.0x%lX", v);
        name = sim_get(sec, "name");
        snprintf(modeName, MODEL_NAME_LEN, "%s", name ? name : "");
        return 0;
    }
    return GVLED_ERR_DEVICE;
}

u32 dllexp_GvLedGetVgaModelName(char *modeName) { return vga_model_name(0, modeName); }
u32 dllexp_GvLedGetVgaModelNameCard2(char *modeName) { return vga_model_name(1, modeName); }
u32 dllexp_GvLedGetVgaModelNameCard3(char *modeName) { return vga_model_name(2, modeName); }
u32 dllexp_GvLedGetVgaModelNameCard4(char *modeName) { return vga_model_name(3, modeName); }

u32 dllexp_GvSetRealTimeColor(int nIndex, u32 uColor)
{
    line_t l = { "", 0 };
    add(&l, " uColor=0x%X", uColor);
    return done(nIndex, "GvSetRealTimeColor", &l);
}

static u32 set_v1(int nIndex, const char *func, GVLED_CFG_V1 c)
{
    line_t l = { "", 0 };
    add(&l, " nType=%d nSpeed=%d dwTime1=%u dwTime2=%u dwTime3=%u nMinBright=%d nMaxBright=%d"
        " dwColor=0x%X nAngle=%d nOn=%d nSync=%d", c.nType, c.nSpeed, c.dwTime1, c.dwTime2, c.dwTime3,
        c.nMinBright, c.nMaxBright, c.dwColor, c.nAngle, c.nOn, c.nSync);
    return done(nIndex, func, &l);
}

u32 dllexp_GvLedSave(int nIndex, GVLED_CFG_V1 config) { return set_v1(nIndex, "GvLedSave", config); }

static u32 set_kb(int nIndex, const char *func, GVLED_KCFG2 c)
{
    line_t l = { "", 0 };
    add(&l, " nType=%d nBright=%d nSpeed=%d nGlobalClr=%d nStartWay=%d nTimes=%d nWidth=%d nAngle=%d"
        " nOn=%d nCount=%d", c.nType, c.nBright, c.nSpeed, c.nGlobalClr, c.nStartWay, c.nTimes,
        c.nWidth, c.nAngle, c.nOn, c.nCount);
    arr(&l, "clrArray", c.clrArray, 10, 1);
    arr(&l, "iEachKeyArr", c.iEachKeyArr, 132, 0);
    return done(nIndex, func, &l);
}

u32 dllexp_GvKKBLedSet(int nIndex, GVLED_KCFG2 config) { return set_kb(nIndex, "GvKKBLedSet", config); }
u32 dllexp_GvKKBLedApply(int nIndex, GVLED_KCFG2 config) { return set_kb(nIndex, "GvKKBLedApply", config); }

static u32 set_m5(int nIndex, const char *func, GVLED_M5CFG c)
{
    line_t l = { "", 0 };
    add(&l, " nType=%d uColor=0x%X nBright=%d nSpeed=%d nGlobalClr=%d",
        c.nType, c.uColor, c.nBright, c.nSpeed, c.nGlobalClr);
    arr(&l, "iEachKeyArr", c.iEachKeyArr, 23, 0);
    return done(nIndex, func, &l);
}

u32 dllexp_GvM5LedSet(int nIndex, GVLED_M5CFG config) { return set_m5(nIndex, "GvM5LedSet", config); }
u32 dllexp_GvM5LedApply(int nIndex, GVLED_M5CFG config) { return set_m5(nIndex, "GvM5LedApply", config); }

/* GVLED_ATC800CFG, GVLED_COMM_CFG and (without nArea) GVLED_VCFG_N20 */
static void add_fans(line_t *l, u32 g, u32 f, u32 s, u32 b, const u32 *f1, const u32 *f2, const u32 *f3)
{
    add(l, " lGlobalClr=0x%X lFrontClr=0x%X lSideClr=0x%X lBackClr=0x%X", g, f, s, b);
    arr(l, "lFan1Clr", f1, 8, 1);
    arr(l, "lFan2Clr", f2, 8, 1);
    arr(l, "lFan3Clr", f3, 8, 1);
}

static u32 set_atc(int nIndex, const char *func, GVLED_ATC800CFG c)
{
    line_t l = { "", 0 };
    add(&l, " nType=%d nSpeed=%d nBright=%d nClrIndex=%d nGlobalClr=%d nArea=%d",
        c.nType, c.nSpeed, c.nBright, c.nClrIndex, c.nGlobalClr, c.nArea);
    add_fans(&l, c.lGlobalClr, c.lFrontClr, c.lSideClr, c.lBackClr, c.lFan1Clr, c.lFan2Clr, c.lFan3Clr);
    return done(nIndex, func, &l);
}

u32 dllexp_Gv208TIXEBLedSet(int nIndex, GVLED_ATC800CFG config) { return set_atc(nIndex, "Gv208TIXEBLedSet", config); }
u32 dllexp_Gv208TIXEBLedApply(int nIndex, GVLED_ATC800CFG config) { return set_atc(nIndex, "Gv208TIXEBLedApply", config); }
u32 dllexp_GvCommLedSet(int nIndex, GVLED_ATC800CFG cfg) /* GVLED_COMM_CFG */ { return set_atc(nIndex, "GvCommLedSet", cfg); }

u32 dllexp_GvVGAN20LedSet(int nIndex, GVLED_VCFG_N20 c)
{
    line_t l = { "", 0 };
    add(&l, " nType=%d nSpeed=%d nBright=%d nClrIndex=%d nGlobalClr=%d",
        c.nType, c.nSpeed, c.nBright, c.nClrIndex, c.nGlobalClr);
    add_fans(&l, c.lGlobalClr, c.lFrontClr, c.lSideClr, c.lBackClr, c.lFan1Clr, c.lFan2Clr, c.lFan3Clr);
    return done(nIndex, "GvVGAN20LedSet", &l);
}

static u32 set_case(int nIndex, const char *func, GVLED_AC700G_CFG c)
{
    line_t l = { "", 0 };
    add(&l, " nType=%d lGlobalClr=0x%X nBright=%d nSpeed=%d nClrIndex=%d",
        c.nType, c.lGlobalClr, c.nBright, c.nSpeed, c.nClrIndex);
    arr(&l, "lClrArr", c.lClrArr, 8, 1);
    return done(nIndex, func, &l);
}

u32 dllexp_GvAC700GLedSet(int nIndex, GVLED_AC700G_CFG config) { return set_case(nIndex, "GvAC700GLedSet", config); }
u32 dllexp_GvAC700GLedApply(int nIndex, GVLED_AC700G_CFG config) { return set_case(nIndex, "GvAC700GLedApply", config); }

/* one GVLED_N30_CFG, its field names after prefix */
static void add_n30(line_t *l, const char *prefix, const GVLED_N30_CFG *c)
{
    char name[64];
    add(l, " %snType=%d %snSpeed=%d %snBright=%d %snDirection=%d %snClrIndex=%d %snClrCount=%d",
        prefix, c->nType, prefix, c->nSpeed, prefix, c->nBright, prefix, c->nDirection,
        prefix, c->nClrIndex, prefix, c->nClrCount);
    snprintf(name, sizeof name, "%slClrArr", prefix);
    arr(l, name, c->lClrArr, 8, 1);
}

u32 dllexp_GvVGAN30LedSet(int nIndex, VCFG_N30_LED_CFG cfg)
{
    line_t l = { "", 0 };
    add(&l, " nAllControl=%d", cfg.nAllControl);
    add_n30(&l, "All.", &cfg.AllCfg);
    add_n30(&l, "Front1.", &cfg.Front1Cfg);
    add_n30(&l, "Front2.", &cfg.Front2Cfg);
    add_n30(&l, "Front3.", &cfg.Front3Cfg);
    add_n30(&l, "Side.", &cfg.SideCfg);
    add_n30(&l, "Back.", &cfg.BackCfg);
    return done(nIndex, "GvVGAN30LedSet", &l);
}

u32 dllexp_GvVGAN30PanelAreaSet(int nIndex, int nArea, GVLED_N30_CFG cfg, u32 BackColor)
{
    line_t l = { "", 0 };
    add(&l, " nArea=0x%X", nArea);
    add_n30(&l, "", &cfg);
    add(&l, " BackColor=0x%X", BackColor);
    return done(nIndex, "GvVGAN30PanelAreaSet", &l);
}

u32 dllexp_GvVGAN30LedApply(int nIndex)
{
    line_t l = { "", 0 };
    return done(nIndex, "GvVGAN30LedApply", &l);
}

static u32 set_water(int nIndex, const char *func, GVLED_N30WATER_CFG c)
{
    line_t l = { "", 0 };
    add(&l, " nType=%d nSpeed=%d nBright=%d lGlobalClr=0x%X nGlobalClr=%d nArea=%d nDirection=%d nClrIndex=%d",
        c.nType, c.nSpeed, c.nBright, c.lGlobalClr, c.nGlobalClr, c.nArea, c.nDirection, c.nClrIndex);
    arr(&l, "lFan1Clr", c.lFan1Clr, 8, 1);
    return done(nIndex, func, &l);
}

u32 dllexp_GvN30WATERLedSet(int nIndex, GVLED_N30WATER_CFG cfg) { return set_water(nIndex, "GvN30WATERLedSet", cfg); }
u32 dllexp_GvN30WATERLedApply(int nIndex, GVLED_N30WATER_CFG cfg) { return set_water(nIndex, "GvN30WATERLedApply", cfg); }
u32 dllexp_GvN307AorusLedSet(int nIndex, GVLED_N30WATER_CFG cfg) { return set_water(nIndex, "GvN307AorusLedSet", cfg); }
u32 dllexp_GvN307AorusLedApply(int nIndex, GVLED_N30WATER_CFG cfg) { return set_water(nIndex, "GvN307AorusLedApply", cfg); }

/* only a device with a sleep time in the hardware file (the 4090 IXEB) has one */
u32 dllexp_GvGetN4090IXEBSleepTime(int nIndex, int *iSleepTime)
{
    char sec[64];
    if (!led_find(nIndex, sec, sizeof sec) || !sim_get(sec, "sleep")) return GVLED_ERR_DEVICE;
    *iSleepTime = (int)sim_int(sec, "sleep", 0);
    return 0;
}

u32 dllexp_GvSetN4090IXEBSleepTime(int nIndex, int iSleepTime)
{
    char sec[64], fields[64];
    if (!led_find(nIndex, sec, sizeof sec) || !sim_get(sec, "sleep")) return GVLED_ERR_DEVICE;
    snprintf(fields, sizeof fields, "iSleepTime=%d", iSleepTime);
    sim_set(sec, "sleep", "%d", iSleepTime);
    led_record(sec, nIndex, "GvSetN4090IXEBSleepTime", fields);
    return 0;
}
