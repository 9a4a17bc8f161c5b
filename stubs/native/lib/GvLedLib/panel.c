/* Stand-in, not vendor code: the LCD-panel functions of the lighting library stand-in
 * (lib/GvLedLib, see led.c; cdecl, dllexp_ + name, 0 = success). A lighting device has a panel when
 * the simulated hardware (sim.h) has a section [panel.0xID] with its size; that section holds the
 * panel's starting values and, in the state file, what was set since:
 *   mode, on (LED switch), display (sensor mask), interval (s), loop (modes), loopinterval (s),
 *   tpl0 / tpl1 (template of the image / animation mode: enable,x,y,colour),
 *   image (the last image received: size,type,count,delay,sum of its bytes), saved (last Save).
 * Each set call also keeps its fields (state key = the function) and logs one line (led_record). */
#include "led.h"
#include "sim.h"
#include <stdio.h>
#include <string.h>

typedef unsigned int u32;

/* VgaPanel.TPL_CFG: nType (0 image, 1 animation), bEnable, dataPos.X, dataPos.Y, clr */
typedef struct { int nType, bEnable, x, y; u32 clr; } TPL_CFG;
typedef void (*panel_progress)(int iPercent);

#define PANEL_LOOP_MAX 16  /* the callers' loop array */
#define PANEL_BLOCK 4096   /* bytes per transfer block */

/* 1 when id is a lighting device with a panel; sec gets the panel's section */
static int panel_find(int id, char *sec, size_t n)
{
    char led[64];
    if (!led_find(id, led, sizeof led)) return 0;
    snprintf(sec, n, "panel.0x%X", id);
    return sim_get(sec, "size") != NULL;
}

u32 dllexp_GvVGAN30GetPanelMode(int nIndex, int *iMode, int *iDisplayItem)
{
    char sec[64];
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    *iMode = (int)sim_int(sec, "mode", 0);
    *iDisplayItem = (int)sim_int(sec, "display", 0);
    return 0;
}

u32 dllexp_GvVGAN30SetPanelMode(int nIndex, int iMode)
{
    char sec[64], f[64];
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    sim_set(sec, "mode", "%d", iMode);
    snprintf(f, sizeof f, "iMode=%d", iMode);
    led_record(sec, nIndex, "GvVGAN30SetPanelMode", f);
    return 0;
}

u32 dllexp_GvVGAN30GetPanelSwitch(int nIndex, int *iOn)
{
    char sec[64];
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    *iOn = (int)sim_int(sec, "on", 1);
    return 0;
}

u32 dllexp_GvVGAN30SetPanelSwitch(int nIndex, int iOn)
{
    char sec[64], f[64];
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    sim_set(sec, "on", "%d", iOn);
    snprintf(f, sizeof f, "iOn=%d", iOn);
    led_record(sec, nIndex, "GvVGAN30SetPanelSwitch", f);
    return 0;
}

u32 dllexp_GvVGAN30GetPanelDisplay(int nIndex, u32 *uDisplay, int *iInterval)
{
    char sec[64];
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    *uDisplay = (u32)sim_int(sec, "display", 0);
    *iInterval = (int)sim_int(sec, "interval", 1);
    return 0;
}

u32 dllexp_GvVGAN30SetPanelDisplay(int nIndex, u32 uDisplay, int iInterval)
{
    char sec[64], f[64];
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    sim_set(sec, "display", "0x%X", uDisplay);
    sim_set(sec, "interval", "%d", iInterval);
    snprintf(f, sizeof f, "uDisplay=0x%X iInterval=%d", uDisplay, iInterval);
    led_record(sec, nIndex, "GvVGAN30SetPanelDisplay", f);
    return 0;
}

u32 dllexp_GvVGAN30GetPanelLoop(int nIndex, int *iModes, int *iCount, int *iInterval)
{
    char sec[64];
    int i;
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    for (i = 0; i < PANEL_LOOP_MAX; i++) {
        long v = sim_list(sec, "loop", i, -1);
        if (v == -1) break;
        iModes[i] = (int)v;
    }
    *iCount = i;
    *iInterval = (int)sim_int(sec, "loopinterval", 1);
    return 0;
}

u32 dllexp_GvVGAN30SetPanelLoop(int nIndex, const int *iModes, int iCount, int iInterval)
{
    char sec[64], list[256] = "", f[320];
    int i;
    size_t n = 0;
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    if (iCount > PANEL_LOOP_MAX) iCount = PANEL_LOOP_MAX;
    for (i = 0; i < iCount; i++)
        n += snprintf(list + n, sizeof list - n, "%s%d", i ? "," : "", iModes[i]);
    sim_set(sec, "loop", "%s", list);
    sim_set(sec, "loopinterval", "%d", iInterval);
    snprintf(f, sizeof f, "iModes=%s iCount=%d iInterval=%d", list, iCount, iInterval);
    led_record(sec, nIndex, "GvVGAN30SetPanelLoop", f);
    return 0;
}

u32 dllexp_GvVGAN30GetPanelTpl(int nIndex, TPL_CFG *cfg)
{
    char sec[64], key[16];
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    snprintf(key, sizeof key, "tpl%d", cfg->nType);
    cfg->bEnable = (int)sim_list(sec, key, 0, 0);
    cfg->x = (int)sim_list(sec, key, 1, 0);
    cfg->y = (int)sim_list(sec, key, 2, 0);
    cfg->clr = (u32)sim_list(sec, key, 3, 0xFFFFFF);
    return 0;
}

u32 dllexp_GvVGAN30SetPanelTpl(int nIndex, TPL_CFG cfg)
{
    char sec[64], key[16], f[128];
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    snprintf(key, sizeof key, "tpl%d", cfg.nType);
    sim_set(sec, key, "%d,%d,%d,0x%X", cfg.bEnable != 0, cfg.x, cfg.y, cfg.clr);
    snprintf(f, sizeof f, "nType=%d bEnable=%d x=%d y=%d clr=0x%X", cfg.nType, cfg.bEnable != 0, cfg.x, cfg.y, cfg.clr);
    led_record(sec, nIndex, "GvVGAN30SetPanelTpl", f);
    return 0;
}

/* takes the image block by block, telling the percent taken after each block; *iFinish is 1 when
 * every byte was taken */
u32 dllexp_GvVGAN30PanelSendImage(int nIndex, const unsigned char *pData, unsigned long long uSize,
                                  int nType, int nCount, int nDelay, panel_progress Progress, int *iFinish)
{
    char sec[64], f[160];
    unsigned long long done = 0, i;
    u32 sum = 0;
    *iFinish = 0;
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    while (done < uSize) {
        unsigned long long end = done + PANEL_BLOCK < uSize ? done + PANEL_BLOCK : uSize;
        for (i = done; i < end; i++) sum += pData[i];
        done = end;
        if (Progress) Progress((int)(done * 100 / uSize));
    }
    *iFinish = 1;
    sim_set(sec, "image", "%llu,%d,%d,%d,%u", uSize, nType, nCount, nDelay, sum);
    snprintf(f, sizeof f, "uSize=%llu nType=%d nCount=%d nDelay=%d sum=%u", uSize, nType, nCount, nDelay, sum);
    led_record(sec, nIndex, "GvVGAN30PanelSendImage", f);
    return 0;
}

/* keeps what is set now as the panel's saved settings */
u32 dllexp_GvVGAN30PanelSave(int nIndex)
{
    char sec[64], f[512], loop[256];
    const char *v;
    if (!panel_find(nIndex, sec, sizeof sec)) return GVLED_ERR_DEVICE;
    v = sim_get(sec, "loop");
    snprintf(loop, sizeof loop, "%s", v ? v : "");
    snprintf(f, sizeof f, "mode=%ld on=%ld display=0x%lX interval=%ld loop=%s loopinterval=%ld",
             sim_int(sec, "mode", 0), sim_int(sec, "on", 1), sim_int(sec, "display", 0),
             sim_int(sec, "interval", 1), loop, sim_int(sec, "loopinterval", 1));
    sim_set(sec, "saved", "%s", f);
    led_record(sec, nIndex, "GvVGAN30PanelSave", f);
    return 0;
}
