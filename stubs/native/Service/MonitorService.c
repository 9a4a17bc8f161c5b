/* Stand-in, not vendor code: Service\MonitorService.exe stop|run, which the LCD pages start around
 * sending an image to the panel (the monitoring service that feeds the panel stops, then runs again).
 * It keeps [service] MonitorService = stopped or running in the state file and logs the call (sim.h);
 * the hardware file, and so the default state and log beside it, is the one in GvDll\ (..\GvDll). */
#include "sim.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char exe[4096], path[4200];
    ssize_t len = readlink("/proc/self/exe", exe, sizeof exe - 1);
    exe[len > 0 ? len : 0] = 0;
    if (strrchr(exe, '/')) *strrchr(exe, '/') = 0; /* the program's folder */
    snprintf(path, sizeof path, "%s/../GvDll/hardware.txt", exe);
    setenv("GVSIM_HARDWARE", path, 0);
    if (argc < 2 || (strcmp(argv[1], "stop") && strcmp(argv[1], "run"))) {
        fprintf(stderr, "usage: MonitorService stop|run\n");
        return 1;
    }
    sim_set("service", "MonitorService", "%s", strcmp(argv[1], "stop") ? "running" : "stopped");
    sim_log("MonitorService %s", argv[1]);
    return 0;
}
