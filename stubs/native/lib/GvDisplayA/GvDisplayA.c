/* Stand-in, not vendor code: the card driver library GvDll\GvDisplayA.dll, written from the
 * library's callers (InvkGvDisplay.cs). It exports only the functions the code calls (cdecl,
 * 0 = success). The cards are the sections [card0], [card1], ... of the simulated-hardware file
 * (sim.h); every value set is kept with sim_set, so the matching get returns it, and logged. */
#include "sim.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef unsigned int DWORD;
#define OK 0
#define FAIL 1
#define MAXLIST 800

/* the structs, byte for byte as the C# side marshals them */
typedef struct { int nMax, nMin, nStep; } GVDISP_PARAM_RANGE;
typedef struct { unsigned char acBus, acDevice, acFunction; } GVDISP_VGA_LOC;
typedef struct {
    int nNumCards;
    int nCardTypes[10];
    int nMemorySizes[10];
    unsigned short wVIDs[10], wDIDs[10], wSSIDs[10], wSVIDs[10];
    char szDevDescs[10][64];
    char szDrvDates[10][32];
    char szDrvVersions[10][32];
    GVDISP_VGA_LOC stLocs[10];
} GVDISP_VGA_INFO;
typedef struct { int nNumPerfLs; GVDISP_PARAM_RANGE stRanges[15]; } GVDISP_CLOCK_INFO;
typedef struct { int nNumPerfLs; int nPerfLClocks[15]; } GVDISP_CLOCKS;
typedef struct { int nIndex; int nVoltage; int nClock; } GVDISP_CLOCK_VFPT;
typedef struct { int nNumVFPoints; GVDISP_CLOCK_VFPT vfs[255]; } GVDISP_CLOCK_VFPTS;
typedef struct { int nIndex; int nOffset; } GVDISP_CLOCK_VFOFFSET;
typedef struct { int nNumVFPoints; GVDISP_CLOCK_VFOFFSET offset[255]; } GVDISP_CLOCK_VFSET;
typedef struct { int nDB, nRpm, nTemperature; } GVDISP_FANCURVE_DATA;
typedef struct { int mode; int nStepCount; GVDISP_FANCURVE_DATA steps[15]; } GVDISP_FANCURVE;
typedef struct { int nTemperature, nClock; } GVDISP_THERMAL_TFPTS_VAL;
typedef struct { GVDISP_THERMAL_TFPTS_VAL value[3]; int nTemperatureCap; } GVDISP_THERMAL_TFPTS;
typedef struct { int nGpuClkMin, nGpuClkMax, tuningType, autoVal, presetVal, vramLevel; } GVDISP_TUNING_VALUE;
typedef struct { GVDISP_PARAM_RANGE stLevel, stRange; } GVDISP_VOLTAGE_INFO;
typedef struct { int nLevel, nVoltage; } GVDISP_VOLTAGES;
typedef struct {
    int nGpuClock, nMemoryClock, nShaderClock;
    unsigned int nGpuVoltage;
    int nPower, nGpuUsage, nMemUsage, nTemperature, nTGP;
} GVDISP_CUR_PERF;
typedef struct {
    DWORD dwPerfs;
    int nCurPerfLevel, nGpuBaseClock, nGpuBoostClock, nMemBaseClock;
    unsigned int nGpuBaseVoltage, nMaxBaseVoltage;
    GVDISP_CUR_PERF curPerfs;
} GVDISP_ACTIVITY;

enum { VGA_ATI = 1, VGA_NVIDIA = 2 };
enum { DOM_GPU, DOM_MEMORY, DOM_SHADER, DOM_GPU_MIN, DOM_GPU_MAX };
enum { FAN_PERCENT, FAN_RPM };
enum { PERF_GPUCLK = 1, PERF_MEMCLK = 2, PERF_SHDCLK = 4, PERF_GPUVOL = 8, PERF_POWER = 16,
       PERF_GPUUSAGE = 32, PERF_TEMPERATURE = 64, PERF_MEMUSAGE = 128, PERF_TGP = 256 };
static const char *ram_names[] = { "UNKNOWN", "SDRAM", "DDR1", "DDR2", "DDR3", "DDR4", "DDR5",
                                   "LPDDR2", "DDR5X", "DDR6", "DDR6X" };

/* ---- the simulated card ---- */

/* section of card idx, NULL when the hardware file has no such card */
static const char *card(int idx)
{
    static char sec[32];
    if (idx < 0 || idx >= 10) return NULL;
    snprintf(sec, sizeof sec, "card%d", idx);
    return sim_get(sec, "maker") ? sec : NULL;
}

static int card_type(const char *s)
{
    const char *m = sim_get(s, "maker");
    return m && !strcasecmp(m, "NVIDIA") ? VGA_NVIDIA : VGA_ATI;
}

static int has(const char *s, const char *key)
{
    const char *v = sim_get(s, key);
    return v && *v;
}

/* reads a comma-separated list into out (at most max entries); the count, or 0 when absent */
static int get_list(const char *s, const char *key, int *out, int max)
{
    const char *v = sim_get(s, key);
    char *end;
    int n = 0;
    if (!v || !*v) return 0;
    while (n < max) {
        out[n++] = (int)strtol(v, &end, 0);
        v = strchr(end, ',');
        if (!v) break;
        v++;
    }
    return n;
}

/* the state value of key, else the hardware list of defkey */
static int get_cur_list(const char *s, const char *key, const char *defkey, int *out, int max)
{
    int n = get_list(s, key, out, max);
    return n ? n : get_list(s, defkey, out, max);
}

static void set_list(const char *s, const char *key, const int *v, int n)
{
    static char buf[MAXLIST * 12];
    int i, len = 0;
    buf[0] = 0;
    for (i = 0; i < n; i++)
        len += snprintf(buf + len, sizeof buf - len, i ? ",%d" : "%d", v[i]);
    sim_set(s, key, "%s", buf);
}

static long cur_int(const char *s, const char *key, const char *defkey)
{
    long def = sim_int(s, defkey, 0);
    return sim_int(s, key, def);
}

/* a range given as max,min,step; 0 when absent */
static int get_range(const char *s, const char *key, int idx, GVDISP_PARAM_RANGE *r)
{
    int v[45];
    int n = get_list(s, key, v, 45);
    if (n < idx * 3 + 3) return 0;
    r->nMax = v[idx * 3];
    r->nMin = v[idx * 3 + 1];
    r->nStep = v[idx * 3 + 2];
    return 1;
}

static int in_range(const char *s, const char *key, int idx, int val)
{
    GVDISP_PARAM_RANGE r;
    return get_range(s, key, idx, &r) && val >= r.nMin && val <= r.nMax;
}

static const char *clock_domain(int id)
{
    return id == DOM_GPU ? "gpu" : id == DOM_MEMORY ? "mem" : NULL;
}

static int fan_count(const char *s) { return (int)sim_int(s, "fans", 0); }

/* ---- library ---- */

DWORD GvInitDispLib(void)
{
    sim_log("GvInitDispLib");
    return OK;
}

DWORD GvFreeDispLib(void)
{
    sim_log("GvFreeDispLib");
    return OK;
}

DWORD GvGetVgaInfo(GVDISP_VGA_INFO *p)
{
    int i;
    const char *s, *v;
    if (!p) return FAIL;
    memset(p, 0, sizeof *p);
    for (i = 0; i < 10 && (s = card(i)); i++) {
        p->nCardTypes[i] = card_type(s);
        p->nMemorySizes[i] = (int)sim_int(s, "memory_size", 0);
        p->wVIDs[i] = (unsigned short)sim_int(s, "vid", 0);
        p->wDIDs[i] = (unsigned short)sim_int(s, "did", 0);
        p->wSSIDs[i] = (unsigned short)sim_int(s, "ssid", 0);
        p->wSVIDs[i] = (unsigned short)sim_int(s, "svid", 0);
        if ((v = sim_get(s, "description"))) snprintf(p->szDevDescs[i], 64, "%s", v);
        if ((v = sim_get(s, "driver_date"))) snprintf(p->szDrvDates[i], 32, "%s", v);
        if ((v = sim_get(s, "driver_version"))) snprintf(p->szDrvVersions[i], 32, "%s", v);
        p->stLocs[i].acBus = (unsigned char)sim_list(s, "location", 0, 0);
        p->stLocs[i].acDevice = (unsigned char)sim_list(s, "location", 1, 0);
        p->stLocs[i].acFunction = (unsigned char)sim_list(s, "location", 2, 0);
        p->nNumCards = i + 1;
    }
    return OK;
}

/* the feature flags: BOOL output first, card index second */
static DWORD feature_flag(int *out, int idx, const char *key)
{
    const char *s = card(idx);
    if (!s || !out) return FAIL;
    *out = (int)sim_int(s, key, 0);
    return OK;
}

DWORD GvIsNvBoost3(int *b, int idx) { return feature_flag(b, idx, "nv_boost3"); }
DWORD GvIsNvBoost4(int *b, int idx) { return feature_flag(b, idx, "nv_boost4"); }
DWORD GvIsSupportOcScan(int *b, int idx) { return feature_flag(b, idx, "oc_scan"); }

DWORD GvGetRamType(int idx, int *type)
{
    const char *s = card(idx), *v;
    int i;
    if (!s || !type || !(v = sim_get(s, "ram_type"))) return FAIL;
    for (i = 0; i < (int)(sizeof ram_names / sizeof *ram_names); i++)
        if (!strcasecmp(v, ram_names[i])) { *type = i; return OK; }
    return FAIL;
}

/* ---- clocks: each level's value is an offset to the boost (GPU) or base (memory) clock ---- */

static int clock_levels(const char *s, const char *dom, int *v, int def)
{
    char key[32], defkey[32];
    snprintf(key, sizeof key, "%s_clock", dom);
    snprintf(defkey, sizeof defkey, "%s_clock_default", dom);
    return def ? get_list(s, defkey, v, 15) : get_cur_list(s, key, defkey, v, 15);
}

static DWORD get_clocks(int idx, int id, GVDISP_CLOCKS *c, int def)
{
    const char *s = card(idx), *dom = clock_domain(id);
    int n;
    if (!s || !dom || !c) return FAIL;
    memset(c, 0, sizeof *c);
    if (!(n = clock_levels(s, dom, c->nPerfLClocks, def))) return FAIL;
    c->nNumPerfLs = n;
    return OK;
}

DWORD GvGetPerfClock(int idx, int id, GVDISP_CLOCKS *c) { return get_clocks(idx, id, c, 0); }
DWORD GvGetPerfClockDefault(int idx, int id, GVDISP_CLOCKS *c) { return get_clocks(idx, id, c, 1); }

DWORD GvGetPerfClockInfo(int idx, int id, GVDISP_CLOCK_INFO *info)
{
    const char *s = card(idx), *dom = clock_domain(id);
    int v[15], n, i;
    char key[32];
    if (!s || !dom || !info) return FAIL;
    memset(info, 0, sizeof *info);
    if (!(n = clock_levels(s, dom, v, 1))) return FAIL;
    snprintf(key, sizeof key, "%s_clock_range", dom);
    for (i = 0; i < n; i++)
        if (!get_range(s, key, i, &info->stRanges[i])) return FAIL;
    info->nNumPerfLs = n;
    return OK;
}

DWORD GvSetPerfClock(int idx, int id, int level, int clock)
{
    const char *s = card(idx), *dom = clock_domain(id);
    int v[15], n;
    char key[32];
    sim_log("GvSetPerfClock card=%d domain=%d level=%d clock=%d", idx, id, level, clock);
    if (!s || !dom) return FAIL;
    n = clock_levels(s, dom, v, 0);
    snprintf(key, sizeof key, "%s_clock_range", dom);
    if (level < 0 || level >= n || !in_range(s, key, level, clock)) return FAIL;
    v[level] = clock;
    snprintf(key, sizeof key, "%s_clock", dom);
    set_list(s, key, v, n);
    return OK;
}

/* ---- AMD clock tuning ---- */

/* min, max, tuning type, automatic value, preset value, memory timing level */
static int get_tuning(const char *s, int *t)
{
    return get_cur_list(s, "tuning", "tuning_default", t, 6) == 6;
}

DWORD GvGetClockTuningInfo(int idx, int id, GVDISP_CLOCK_INFO *info)
{
    const char *s = card(idx);
    const char *key = id == DOM_GPU_MIN ? "tuning_min_range" : id == DOM_GPU_MAX ? "tuning_max_range" : NULL;
    if (!s || !key || !info) return FAIL;
    memset(info, 0, sizeof *info);
    if (!get_range(s, key, 0, &info->stRanges[0])) return FAIL;
    info->nNumPerfLs = 1;
    return OK;
}

DWORD GvGetClockTuningSupport(int idx, int id, unsigned long long *supported)
{
    const char *s = card(idx);
    static const char *keys[] = { "tuning_support_auto", "tuning_support_preset",
                                  "tuning_support_vram", "tuning_support_manual" };
    if (!s || !supported || id < 0 || id > 3 || !has(s, keys[id])) return FAIL;
    *supported = (unsigned long long)sim_int(s, keys[id], 0);
    return OK;
}

DWORD GvGetClockTuning(int idx, GVDISP_TUNING_VALUE *val)
{
    const char *s = card(idx);
    int t[6];
    if (!s || !val || !get_tuning(s, t)) return FAIL;
    val->nGpuClkMin = t[0];
    val->nGpuClkMax = t[1];
    val->tuningType = t[2];
    val->autoVal = t[3];
    val->presetVal = t[4];
    val->vramLevel = t[5];
    return OK;
}

DWORD GvSetClockTuning(int idx, GVDISP_TUNING_VALUE val)
{
    const char *s = card(idx);
    int t[6] = { val.nGpuClkMin, val.nGpuClkMax, val.tuningType, val.autoVal, val.presetVal, val.vramLevel };
    sim_log("GvSetClockTuning card=%d min=%d max=%d type=%d auto=%d preset=%d vram=%d",
            idx, t[0], t[1], t[2], t[3], t[4], t[5]);
    if (!s || !has(s, "tuning_default")) return FAIL;
    set_list(s, "tuning", t, 6);
    return OK;
}

DWORD GvSetClockTuningDefault(int idx)
{
    const char *s = card(idx);
    int t[6];
    sim_log("GvSetClockTuningDefault card=%d", idx);
    if (!s || get_list(s, "tuning_default", t, 6) != 6) return FAIL;
    set_list(s, "tuning", t, 6);
    return OK;
}

/* ---- voltage: the percent over-voltage (NVIDIA) and the voltage in microvolts (AMD) ---- */

DWORD GvGetPerfOVoltageInfo(int idx, GVDISP_PARAM_RANGE *r)
{
    const char *s = card(idx);
    if (!s || !r || !get_range(s, "overvoltage_range", 0, r)) return FAIL;
    return OK;
}

DWORD GvGetPerfOVoltage(int idx, int *pct)
{
    const char *s = card(idx);
    if (!s || !pct || !has(s, "overvoltage_range")) return FAIL;
    *pct = (int)cur_int(s, "overvoltage", "overvoltage_default");
    return OK;
}

DWORD GvGetPerfOVoltageDefault(int idx, int *pct)
{
    const char *s = card(idx);
    if (!s || !pct || !has(s, "overvoltage_range")) return FAIL;
    *pct = (int)sim_int(s, "overvoltage_default", 0);
    return OK;
}

DWORD GvSetPerfOVoltage(int idx, int pct)
{
    const char *s = card(idx);
    sim_log("GvSetPerfOVoltage card=%d percent=%d", idx, pct);
    if (!s || !in_range(s, "overvoltage_range", 0, pct)) return FAIL;
    sim_set(s, "overvoltage", "%d", pct);
    return OK;
}

DWORD GvGetPerfVoltageInfo(int idx, int id, GVDISP_VOLTAGE_INFO *info, int mode)
{
    const char *s = card(idx);
    (void)mode;
    if (!s || !info || id != 0) return FAIL;
    memset(info, 0, sizeof *info);
    if (!get_range(s, "voltage_range", 0, &info->stRange)) return FAIL;
    get_range(s, "voltage_level_range", 0, &info->stLevel);
    return OK;
}

DWORD GvGetPerfVoltage(int idx, int id, GVDISP_VOLTAGES *v, int mode)
{
    const char *s = card(idx);
    (void)mode;
    if (!s || !v || id != 0 || !has(s, "voltage_range")) return FAIL;
    v->nLevel = (int)cur_int(s, "voltage_level", "voltage_level_default");
    v->nVoltage = (int)cur_int(s, "voltage", "voltage_default");
    return OK;
}

/* type 0 sets the level, type 1 the value in microvolts */
DWORD GvSetPerfVoltage(int idx, int id, int type, unsigned int vol, int mode)
{
    const char *s = card(idx);
    sim_log("GvSetPerfVoltage card=%d domain=%d type=%d voltage=%u mode=%d", idx, id, type, vol, mode);
    if (!s || id != 0) return FAIL;
    if (type == 1 && in_range(s, "voltage_range", 0, (int)vol)) {
        sim_set(s, "voltage", "%u", vol);
        return OK;
    }
    if (type == 0 && in_range(s, "voltage_level_range", 0, (int)vol)) {
        sim_set(s, "voltage_level", "%u", vol);
        return OK;
    }
    return FAIL;
}

/* ---- power and temperature targets ---- */

static DWORD get_range_only(int idx, const char *key, GVDISP_PARAM_RANGE *r)
{
    const char *s = card(idx);
    return s && r && get_range(s, key, 0, r) ? OK : FAIL;
}

static DWORD get_target(int idx, const char *key, const char *defkey, int *val)
{
    const char *s = card(idx);
    if (!s || !val || !has(s, defkey)) return FAIL;
    *val = (int)(key ? cur_int(s, key, defkey) : sim_int(s, defkey, 0));
    return OK;
}

DWORD GvGetPowerInfo(int idx, GVDISP_PARAM_RANGE *r) { return get_range_only(idx, "power_range", r); }
DWORD GvGetPower(int idx, int *p) { return get_target(idx, "power", "power_default", p); }
DWORD GvGetPowerDefault(int idx, int *p) { return get_target(idx, NULL, "power_default", p); }

DWORD GvSetPower(int idx, int power)
{
    const char *s = card(idx);
    sim_log("GvSetPower card=%d power=%d", idx, power);
    if (!s || !in_range(s, "power_range", 0, power)) return FAIL;
    sim_set(s, "power", "%d", power);
    return OK;
}

DWORD GvGetTempInfo(int idx, GVDISP_PARAM_RANGE *r) { return get_range_only(idx, "temp_range", r); }
DWORD GvGetTemp(int idx, int *t) { return get_target(idx, "temp", "temp_default", t); }
DWORD GvGetTempDefault(int idx, int *t) { return get_target(idx, NULL, "temp_default", t); }

DWORD GvSetTemp(int idx, int temp, int remTdpLim)
{
    const char *s = card(idx);
    sim_log("GvSetTemp card=%d temp=%d remove_tdp_limit=%d", idx, temp, remTdpLim);
    if (!s || !in_range(s, "temp_range", 0, temp)) return FAIL;
    sim_set(s, "temp", "%d", temp);
    sim_set(s, "temp_remove_tdp_limit", "%d", remTdpLim != 0);
    return OK;
}

/* ---- temperature-clock points (3 points and the temperature cap) ---- */

static DWORD get_thermal(int idx, GVDISP_THERMAL_TFPTS *t, int def)
{
    const char *s = card(idx);
    int v[7], i;
    if (!s || !t) return FAIL;
    if ((def ? get_list(s, "thermal_default", v, 7) : get_cur_list(s, "thermal", "thermal_default", v, 7)) != 7)
        return FAIL;
    for (i = 0; i < 3; i++) {
        t->value[i].nTemperature = v[i * 2];
        t->value[i].nClock = v[i * 2 + 1];
    }
    t->nTemperatureCap = v[6];
    return OK;
}

DWORD GvGetClockThermal(int idx, GVDISP_THERMAL_TFPTS *t) { return get_thermal(idx, t, 0); }
DWORD GvGetClockThermalDefault(int idx, GVDISP_THERMAL_TFPTS *t) { return get_thermal(idx, t, 1); }

DWORD GvSetClockThermal(int idx, GVDISP_THERMAL_TFPTS t)
{
    const char *s = card(idx);
    int i, v[7];
    for (i = 0; i < 3; i++) {
        v[i * 2] = t.value[i].nTemperature;
        v[i * 2 + 1] = t.value[i].nClock;
    }
    v[6] = t.nTemperatureCap;
    sim_log("GvSetClockThermal card=%d points=%d/%d,%d/%d,%d/%d cap=%d", idx, v[0], v[1], v[2], v[3], v[4], v[5], v[6]);
    if (!s || !has(s, "thermal_default")) return FAIL;
    set_list(s, "thermal", v, 7);
    return OK;
}

/* ---- voltage-frequency curve: default clocks (MHz) plus an offset per point (MHz) ---- */

static int vf_points(const char *s, int *volt, int *clock, int *offset)
{
    int n = get_list(s, "vf_voltage", volt, 255), i;
    if (get_list(s, "vf_clock", clock, 255) != n) return 0;
    for (i = 0; i < n; i++) offset[i] = 0;
    get_list(s, "vf_offset", offset, n);
    return n;
}

DWORD GvGetVfClock(int idx, int id, GVDISP_CLOCK_VFPTS *p)
{
    const char *s = card(idx);
    int volt[255], clock[255], off[255], n, i;
    if (!s || !p || id != DOM_GPU || !(n = vf_points(s, volt, clock, off))) return FAIL;
    p->nNumVFPoints = n;
    for (i = 0; i < n; i++) {
        p->vfs[i].nIndex = i;
        p->vfs[i].nVoltage = volt[i];
        p->vfs[i].nClock = clock[i] + off[i];
    }
    return OK;
}

/* the offsets come back in kHz */
DWORD GvGetVfClockOffset(int idx, int id, GVDISP_CLOCK_VFSET *p)
{
    const char *s = card(idx);
    int volt[255], clock[255], off[255], n, i;
    if (!s || !p || id != DOM_GPU || !(n = vf_points(s, volt, clock, off))) return FAIL;
    p->nNumVFPoints = n;
    for (i = 0; i < n; i++) {
        p->offset[i].nIndex = i;
        p->offset[i].nOffset = off[i] * 1000;
    }
    return OK;
}

DWORD GvSetVfClock(int idx, int id, int point, int offset)
{
    const char *s = card(idx);
    int volt[255], clock[255], off[255], n;
    sim_log("GvSetVfClock card=%d domain=%d point=%d offset=%d", idx, id, point, offset);
    if (!s || id != DOM_GPU || !(n = vf_points(s, volt, clock, off)) || point < 0 || point >= n
        || !in_range(s, "vf_offset_range", 0, offset))
        return FAIL;
    off[point] = offset;
    set_list(s, "vf_offset", off, n);
    return OK;
}

/* ---- fans ---- */

DWORD GvGetFanCtrlCount(int idx, int *count)
{
    const char *s = card(idx);
    if (!s || !count) return FAIL;
    *count = fan_count(s);
    return OK;
}

static int fan_ok(const char *s, int fan) { return s && fan >= 0 && fan < fan_count(s); }

DWORD GvGetFanSpeedInfo(int idx, int fan, int type, GVDISP_PARAM_RANGE *r, int mode)
{
    const char *s = card(idx);
    (void)mode;
    if (!fan_ok(s, fan) || !r) return FAIL;
    return get_range(s, type == FAN_RPM ? "fan_rpm_range" : "fan_percent_range", 0, r) ? OK : FAIL;
}

/* a fan's curve: state fanN_curve (mode,count,db,rpm,temp,...), else the default fan_curve */
static int fan_curve(const char *s, int fan, GVDISP_FANCURVE *c, int def)
{
    int v[2 + 45], n, i;
    char key[32];
    memset(c, 0, sizeof *c);
    snprintf(key, sizeof key, "fan%d_curve", fan);
    if (!def && (n = get_list(s, key, v, 47)) >= 2) {
        c->mode = v[0];
        c->nStepCount = v[1];
        memcpy(c->steps, v + 2, sizeof(int) * (n - 2));
        return 1;
    }
    n = get_list(s, "fan_curve", v, 45);
    c->nStepCount = n / 3;
    for (i = 0; i < c->nStepCount; i++) {
        c->steps[i].nDB = v[i * 3];
        c->steps[i].nRpm = v[i * 3 + 1];
        c->steps[i].nTemperature = v[i * 3 + 2];
    }
    return n >= 3;
}

static DWORD get_fan_curve(int idx, GVDISP_FANCURVE *c, int fan, int def)
{
    const char *s = card(idx);
    if (!fan_ok(s, fan) || !c || !fan_curve(s, fan, c, def)) return FAIL;
    return OK;
}

DWORD GvGetFanCurve(int idx, GVDISP_FANCURVE *c, int fan) { return get_fan_curve(idx, c, fan, 0); }
DWORD GvGetFanCurveDefault(int idx, GVDISP_FANCURVE *c, int fan) { return get_fan_curve(idx, c, fan, 1); }

static void keep_fan_curve(const char *s, int fan, const GVDISP_FANCURVE *c)
{
    int v[2 + 45], i;
    char key[32];
    v[0] = c->mode;
    v[1] = c->nStepCount;
    for (i = 0; i < c->nStepCount; i++) {
        v[2 + i * 3] = c->steps[i].nDB;
        v[3 + i * 3] = c->steps[i].nRpm;
        v[4 + i * 3] = c->steps[i].nTemperature;
    }
    snprintf(key, sizeof key, "fan%d_curve", fan);
    set_list(s, key, v, 2 + c->nStepCount * 3);
    /* a curve takes over from a fixed speed */
    snprintf(key, sizeof key, "fan%d_speed", fan);
    sim_set(s, key, "%s", "");
}

/* fan -1 means every fan */
DWORD GvSetFanCurve(int idx, GVDISP_FANCURVE c, int fan)
{
    const char *s = card(idx);
    int i;
    char buf[400];
    int len = 0;
    for (i = 0; i < c.nStepCount && i < 15; i++)
        len += snprintf(buf + len, sizeof buf - len, " %d/%d/%d", c.steps[i].nDB, c.steps[i].nRpm, c.steps[i].nTemperature);
    buf[len] = 0;
    sim_log("GvSetFanCurve card=%d fan=%d mode=%d steps=%d%s", idx, fan, c.mode, c.nStepCount, buf);
    if (!s || c.nStepCount < 1 || c.nStepCount > 15 || (fan != -1 && !fan_ok(s, fan))) return FAIL;
    for (i = 0; i < fan_count(s); i++)
        if (fan == -1 || fan == i) keep_fan_curve(s, i, &c);
    return OK;
}

DWORD GvGetZeroFan(int idx, int *enable, int fan)
{
    const char *s = card(idx);
    (void)fan;
    if (!s || !enable || !sim_int(s, "zero_fan", 0)) return FAIL;
    *enable = (int)cur_int(s, "zero_fan_on", "zero_fan_default");
    return OK;
}

DWORD GvSetZeroFan(int idx, int enable, int fan)
{
    const char *s = card(idx);
    sim_log("GvSetZeroFan card=%d enable=%d fan=%d", idx, enable, fan);
    if (!s || !sim_int(s, "zero_fan", 0)) return FAIL;
    sim_set(s, "zero_fan_on", "%d", enable != 0);
    return OK;
}

static int rpm_max(const char *s)
{
    GVDISP_PARAM_RANGE r;
    return get_range(s, "fan_rpm_range", 0, &r) && r.nMax > 0 ? r.nMax : 1;
}

/* the speed a fan runs at: its fixed speed, else its curve at the current temperature */
static int fan_speed(const char *s, int fan, int type)
{
    GVDISP_FANCURVE c;
    int fixed[2], temp, i, pct, rpm;
    char key[32];
    snprintf(key, sizeof key, "fan%d_speed", fan);
    if (get_list(s, key, fixed, 2) == 2) {
        if (fixed[0] == type) return fixed[1];
        return type == FAN_RPM ? fixed[1] * rpm_max(s) / 100 : fixed[1] * 100 / rpm_max(s);
    }
    fan_curve(s, fan, &c, 0);
    temp = (int)sim_int(s, "sensor_temperature", 0);
    if (c.nStepCount < 1) return 0;
    if (temp < c.steps[0].nTemperature && cur_int(s, "zero_fan_on", "zero_fan_default"))
        return 0;
    for (i = 1; i < c.nStepCount && c.steps[i].nTemperature <= temp; i++)
        ;
    if (i == c.nStepCount || temp <= c.steps[0].nTemperature) {
        i = temp <= c.steps[0].nTemperature ? 0 : c.nStepCount - 1;
        pct = c.steps[i].nDB;
        rpm = c.steps[i].nRpm;
    } else {
        GVDISP_FANCURVE_DATA *a = &c.steps[i - 1], *b = &c.steps[i];
        int span = b->nTemperature - a->nTemperature;
        pct = a->nDB + (b->nDB - a->nDB) * (temp - a->nTemperature) / (span ? span : 1);
        rpm = a->nRpm + (b->nRpm - a->nRpm) * (temp - a->nTemperature) / (span ? span : 1);
    }
    if (type == FAN_RPM) return rpm ? rpm : pct * rpm_max(s) / 100;
    return pct ? pct : rpm * 100 / rpm_max(s);
}

DWORD GvGetCurrentFanSpeed(int idx, int fan, int type, int *speed, int mode)
{
    const char *s = card(idx);
    (void)mode;
    if (!fan_ok(s, fan) || !speed) return FAIL;
    *speed = fan_speed(s, fan, type);
    return OK;
}

DWORD GvSetCurrentFanSpeed(int idx, int fan, int type, int speed, int mode)
{
    const char *s = card(idx);
    char key[32];
    sim_log("GvSetCurrentFanSpeed card=%d fan=%d type=%d speed=%d mode=%d", idx, fan, type, speed, mode);
    if (!fan_ok(s, fan) || !in_range(s, type == FAN_RPM ? "fan_rpm_range" : "fan_percent_range", 0, speed))
        return FAIL;
    snprintf(key, sizeof key, "fan%d_speed", fan);
    sim_set(s, key, "%d,%d", type, speed);
    return OK;
}

/* back to the default curve and zero-RPM setting on every fan */
DWORD GvSetFanSpeedDefault(int idx)
{
    const char *s = card(idx);
    char key[32];
    int i;
    sim_log("GvSetFanSpeedDefault card=%d", idx);
    if (!s) return FAIL;
    for (i = 0; i < fan_count(s); i++) {
        snprintf(key, sizeof key, "fan%d_curve", i);
        sim_set(s, key, "%s", "");
        snprintf(key, sizeof key, "fan%d_speed", i);
        sim_set(s, key, "%s", "");
    }
    if (sim_int(s, "zero_fan", 0))
        sim_set(s, "zero_fan_on", "%ld", sim_int(s, "zero_fan_default", 0));
    return OK;
}

/* ---- activity: the base clocks, and the current readings asked for in dwPerfs ---- */

DWORD GvGetActivity(int idx, GVDISP_ACTIVITY *a)
{
    const char *s = card(idx);
    GVDISP_CLOCKS gpu, mem;
    DWORD want;
    if (!s || !a) return FAIL;
    want = a->dwPerfs;
    memset(&a->curPerfs, 0, sizeof a->curPerfs);
    a->nCurPerfLevel = 0;
    a->nGpuBaseClock = (int)sim_int(s, "base_clock", 0);
    a->nGpuBoostClock = (int)sim_int(s, "boost_clock", 0);
    a->nMemBaseClock = (int)sim_int(s, "memory_clock", 0);
    a->nGpuBaseVoltage = (unsigned)sim_list(s, "vf_voltage", 0, 0);
    a->nMaxBaseVoltage = (unsigned)sim_int(s, "max_voltage", 0);
    if (get_clocks(idx, DOM_GPU, &gpu, 0) == OK) a->nCurPerfLevel = gpu.nNumPerfLs - 1;
    if (want & PERF_GPUCLK)
        a->curPerfs.nGpuClock = a->nGpuBoostClock + (gpu.nNumPerfLs ? gpu.nPerfLClocks[gpu.nNumPerfLs - 1] : 0);
    if ((want & PERF_MEMCLK) && get_clocks(idx, DOM_MEMORY, &mem, 0) == OK)
        a->curPerfs.nMemoryClock = a->nMemBaseClock + mem.nPerfLClocks[mem.nNumPerfLs - 1];
    if (want & PERF_SHDCLK) a->curPerfs.nShaderClock = a->curPerfs.nGpuClock;
    /* millivolts: the set voltage where the card takes one, else the sensor */
    if (want & PERF_GPUVOL)
        a->curPerfs.nGpuVoltage = has(s, "voltage_range") ? (unsigned)(cur_int(s, "voltage", "voltage_default") / 1000)
                                                           : (unsigned)sim_int(s, "sensor_voltage", 0);
    if (want & PERF_POWER) a->curPerfs.nPower = (int)sim_int(s, "sensor_power", 0);
    if (want & PERF_GPUUSAGE) a->curPerfs.nGpuUsage = (int)sim_int(s, "sensor_usage", 0);
    if (want & PERF_MEMUSAGE) a->curPerfs.nMemUsage = (int)sim_int(s, "sensor_memory_usage", 0);
    if (want & PERF_TEMPERATURE) a->curPerfs.nTemperature = (int)sim_int(s, "sensor_temperature", 0);
    if (want & PERF_TGP) a->curPerfs.nTGP = (int)sim_int(s, "sensor_tgp", 0);
    return OK;
}
