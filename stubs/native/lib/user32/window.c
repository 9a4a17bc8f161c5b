/* Stand-in, not Windows code: user32's FindWindow and SendMessage as QuavaLor calls them. The only
 * window here is the OC scanner's (GvDll\scanner\OCScanner.exe), which is there while that program
 * runs: it keeps its process id in the simulated state (see sim.h), and its title ends in
 * "OC Scanner" (after the maker's name). FindWindow finds it by that title; SendMessage with
 * WM_CLOSE ends the program (it exits just after the call, as a closed window's program does). Both
 * calls are written to the call log. */
#include "sim.h"
#include <signal.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define SCANNER_TITLE "OC Scanner"
#define WM_CLOSE 0x0010

/* the scanner program still runs as process pid (an ended one is gone, or a zombie) */
static int scanner_runs(long pid)
{
    char path[64], comm[64] = "", state = 'Z';
    FILE *f;
    snprintf(path, sizeof path, "/proc/%ld/stat", pid);
    if (pid <= 0 || !(f = fopen(path, "r"))) return 0;
    if (fscanf(f, "%*d (%63[^)]) %c", comm, &state) != 2) state = 'Z';
    fclose(f);
    return state != 'Z' && !strcmp(comm, "OCScanner.exe");
}

void *FindWindow(const char *cls, const char *name)
{
    long pid = sim_int("scanner", "pid", 0);
    size_t n = name ? strlen(name) : 0, t = strlen(SCANNER_TITLE);
    sim_log("FindWindow class=%s name=%s", cls ? cls : "(null)", name ? name : "(null)");
    if (n >= t && !strcmp(name + n - t, SCANNER_TITLE) && scanner_runs(pid))
        return (void *)(intptr_t)pid;
    return NULL;
}

int SendMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
    long pid = (long)(intptr_t)hwnd;
    sim_log("SendMessage hwnd=%p msg=0x%x wparam=%p lparam=%p", hwnd, msg, wparam, lparam);
    if (msg == WM_CLOSE && scanner_runs(pid))
        kill(pid, SIGTERM);
    return 0;
}
