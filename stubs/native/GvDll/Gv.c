/* Stand-in, not vendor code: GvDll\Gv.exe <index> prints "Model#Bios#PID" of that card of the
 * simulated hardware (section [cardN], see sim.h), with no trailing newline. */
#include "sim.h"
#include <stdio.h>
#include <stdlib.h>

int main(int argc, char **argv)
{
    char sec[32];
    const char *model, *bios, *pid;
    snprintf(sec, sizeof sec, "card%d", argc > 1 ? atoi(argv[1]) : 0);
    if (!sim_get(sec, "maker")) {
        fprintf(stderr, "no card %s\n", sec);
        return 1;
    }
    model = sim_get(sec, "model");
    printf("%s#", model ? model : "");
    bios = sim_get(sec, "bios");
    printf("%s#", bios ? bios : "");
    pid = sim_get(sec, "pid");
    printf("%s", pid ? pid : "");
    return 0;
}
