/* Stand-in, not vendor code: GvDll\ADLXGPUTUning.exe <0|1> <id> applies the automatic (0, id =
 * automatic choice) or preset (1, id = preset) tuning to the AMD card of the simulated hardware
 * (sim.h), in the tuning the card driver stand-in (GvDisplayA) keeps: min, max, type, automatic
 * value, preset value, memory timing level. The card must list the choice as supported. */
#include "sim.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int main(int argc, char **argv)
{
    char sec[32];
    const char *maker, *cur;
    int i, mode, id, t[6];
    if (argc < 3) {
        fprintf(stderr, "usage: ADLXGPUTUning <0|1> <id>\n");
        return 2;
    }
    mode = atoi(argv[1]);
    id = atoi(argv[2]);
    sim_log("ADLXGPUTUning mode=%d id=%d", mode, id);
    for (i = 0; i < 10; i++) {
        snprintf(sec, sizeof sec, "card%d", i);
        if ((maker = sim_get(sec, "maker")) && !strcasecmp(maker, "AMD"))
            break;
    }
    if (i == 10 || (mode != 0 && mode != 1) || id < 0 || id > 31
        || !(sim_int(sec, mode ? "tuning_support_preset" : "tuning_support_auto", 0) & (1L << id))) {
        fprintf(stderr, "Error: tuning %d/%d not supported\n", mode, id);
        return 1;
    }
    cur = sim_get(sec, "tuning");
    if (!cur || !*cur) cur = sim_get(sec, "tuning_default");
    for (i = 0; i < 6; i++) t[i] = 0;
    for (i = 0; i < 6 && cur; i++) {
        t[i] = (int)strtol(cur, NULL, 0);
        cur = strchr(cur, ',');
        if (cur) cur++;
    }
    t[2] = mode;
    t[3 + mode] = id;
    sim_set(sec, "tuning", "%d,%d,%d,%d,%d,%d", t[0], t[1], t[2], t[3], t[4], t[5]);
    return 0;
}
