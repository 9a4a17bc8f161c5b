/* Stand-in program, not vendor code: the OC scanner, run as "GvDll\scanner\OCScanner.exe <index>".
 * It "scans" card <index> as described in [ocscan<index>] of the simulated hardware (see sim.h):
 * Steps progress writes, Interval seconds apart, each raising the offsets of the first Points VF
 * points towards their found values (Offsets, a list whose last value holds for the points after
 * it), then the result. Each write replaces oc.ini beside the program: section [Result] with
 * Type (0 while scanning, 1 done), Avg (mean offset of the scanned points, MHz), Status, Stable,
 * Percent and Offset0..Offset254 (kHz, as the library reads them). Without a section for the card it writes nothing and fails.
 * While it runs, its process id is kept in the simulated state: the user32 stand-in's scanner window.
 * The hardware file is the one in GvDll\ (one folder up) unless GVSIM_HARDWARE names another. */
#define _GNU_SOURCE
#include "sim.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define NUM_OFFSETS 255

static int write_result(const char *path, int type, int percent, long status, const char *stable,
                        const long *offset, int points)
{
    char tmp[4200];
    long sum = 0;
    int i;
    FILE *f;
    snprintf(tmp, sizeof tmp, "%s.tmp", path);
    if (!(f = fopen(tmp, "w"))) return 0;
    for (i = 0; i < points; i++) sum += offset[i];
    fprintf(f, "[Result]\r\nType=%d\r\nAvg=%ld\r\nStatus=%ld\r\nStable=%s\r\nPercent=%d\r\n",
            type, points ? sum / points / 1000 : 0, status, stable, percent);
    for (i = 0; i < NUM_OFFSETS; i++)
        fprintf(f, "Offset%d=%ld\r\n", i, i < points ? offset[i] : 0);
    fclose(f);
    return rename(tmp, path) == 0; /* readers see a whole file */
}

int main(int argc, char **argv)
{
    char sec[64], exe[4096], path[4200];
    long found[NUM_OFFSETS], now[NUM_OFFSETS], status, last = 0;
    int steps, interval, points, step, i;
    const char *stable;
    ssize_t len;

    len = readlink("/proc/self/exe", exe, sizeof exe - 1);
    exe[len > 0 ? len : 0] = 0;
    if (strrchr(exe, '/')) *strrchr(exe, '/') = 0; /* the program's folder */
    snprintf(path, sizeof path, "%s/../hardware.txt", exe);
    setenv("GVSIM_HARDWARE", path, 0);
    snprintf(path, sizeof path, "%s/oc.ini", exe);

    snprintf(sec, sizeof sec, "ocscan%d", argc > 1 ? atoi(argv[1]) : 0);
    if (!sim_get(sec, "Points")) {
        fprintf(stderr, "Error: no card %s\n", argc > 1 ? argv[1] : "0");
        return 1;
    }
    steps = sim_int(sec, "Steps", 7);
    interval = sim_int(sec, "Interval", 2);
    points = sim_int(sec, "Points", 0);
    if (points > NUM_OFFSETS) points = NUM_OFFSETS;
    status = sim_int(sec, "Status", 0);
    stable = sim_get(sec, "Stable");
    stable = strdup(stable ? stable : "True");
    for (i = 0; i < points; i++)
        found[i] = last = sim_list(sec, "Offsets", i, last);

    sim_log("OCScanner index=%s steps=%d points=%d", argc > 1 ? argv[1] : "0", steps, points);
    sim_set("scanner", "pid", "%d", (int)getpid()); /* its window, for user32's FindWindow */
    for (step = 0; step < steps; step++) {
        for (i = 0; i < points; i++) now[i] = found[i] * step / steps;
        write_result(path, 0, step * 100 / steps, status, stable, now, points);
        sleep(interval);
    }
    return write_result(path, 1, 100, status, stable, found, points) ? 0 : 1;
}
