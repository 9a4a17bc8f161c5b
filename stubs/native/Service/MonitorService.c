/* Stand-in, not vendor code: Service\MonitorService.exe stop|run, which the LCD pages start around
 * sending an image to the panel (the monitoring service that feeds the panel stops, then runs again).
 * It keeps [service] MonitorService = stopped or running in the state file and logs the call (sim.h). */
#include "sim.h"
#include <stdio.h>
#include <string.h>

int main(int argc, char **argv)
{
    if (argc < 2 || (strcmp(argv[1], "stop") && strcmp(argv[1], "run"))) {
        fprintf(stderr, "usage: MonitorService stop|run\n");
        return 1;
    }
    sim_set("service", "MonitorService", "%s", strcmp(argv[1], "stop") ? "running" : "stopped");
    sim_log("MonitorService %s", argv[1]);
    return 0;
}
