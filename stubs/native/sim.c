/* Stand-in support, not vendor code: see sim.h. */
#define _GNU_SOURCE
#include "sim.h"
#include <dlfcn.h>
#include <libgen.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static char g_val[4096];

static int exists(const char *p) { return access(p, R_OK) == 0; }

static void own_dir(char *out, size_t n)
{
    Dl_info info;
    char buf[4096];
    if (dladdr((void *)own_dir, &info) && info.dli_fname && strchr(info.dli_fname, '/'))
        snprintf(buf, sizeof buf, "%s", info.dli_fname);
    else {
        ssize_t len = readlink("/proc/self/exe", buf, sizeof buf - 1);
        buf[len > 0 ? len : 0] = 0;
    }
    snprintf(out, n, "%s", dirname(buf));
}

static void hw_path(char *out, size_t n)
{
    const char *env = getenv("GVSIM_HARDWARE");
    char dir[4096];
    if (env && *env) { snprintf(out, n, "%s", env); return; }
    own_dir(dir, sizeof dir);
    snprintf(out, n, "%s/hardware.txt", dir);
    if (!exists(out))
        snprintf(out, n, "%s/GvDll/hardware.txt", dir);
}

static void side_path(const char *envname, const char *name, char *out, size_t n)
{
    const char *env = getenv(envname);
    char hw[4096];
    if (env && *env) { snprintf(out, n, "%s", env); return; }
    hw_path(hw, sizeof hw);
    snprintf(out, n, "%s/%s", dirname(hw), name);
}

static char *trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t') s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == '\n' || e[-1] == '\r' || e[-1] == ' ' || e[-1] == '\t')) *--e = 0;
    return s;
}

/* find key in section of file; 1 when found (value copied to out) */
static int lookup(const char *file, const char *sec, const char *key, char *out, size_t n)
{
    FILE *f = fopen(file, "r");
    char line[4096], cur[256] = "";
    int found = 0;
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        char *s = trim(line), *eq;
        if (*s == '#' || *s == ';' || !*s) continue;
        if (*s == '[') {
            char *e = strchr(s, ']');
            if (e) *e = 0;
            snprintf(cur, sizeof cur, "%s", s + 1);
            continue;
        }
        eq = strchr(s, '=');
        if (!eq || strcasecmp(cur, sec)) continue;
        *eq = 0;
        if (!strcasecmp(trim(s), key)) { snprintf(out, n, "%s", trim(eq + 1)); found = 1; }
    }
    fclose(f);
    return found;
}

const char *sim_get(const char *sec, const char *key)
{
    char path[4096];
    side_path("GVSIM_STATE", "state.txt", path, sizeof path);
    if (lookup(path, sec, key, g_val, sizeof g_val)) return g_val;
    hw_path(path, sizeof path);
    if (lookup(path, sec, key, g_val, sizeof g_val)) return g_val;
    return NULL;
}

long sim_int(const char *sec, const char *key, long def)
{
    const char *v = sim_get(sec, key);
    return v && *v ? strtol(v, NULL, 0) : def;
}

long sim_list(const char *sec, const char *key, int idx, long def)
{
    const char *v = sim_get(sec, key);
    char *end;
    long r;
    if (!v) return def;
    for (; idx > 0; idx--) {
        v = strchr(v, ',');
        if (!v) return def;
        v++;
    }
    r = strtol(v, &end, 0);
    return end == v ? def : r;
}

/* the state file is appended to; the last line of a key wins in lookup */
void sim_set(const char *sec, const char *key, const char *fmt, ...)
{
    char path[4096];
    FILE *f;
    va_list ap;
    side_path("GVSIM_STATE", "state.txt", path, sizeof path);
    f = fopen(path, "a");
    if (!f) return;
    fprintf(f, "[%s]\n%s=", sec, key);
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    fclose(f);
}

void sim_log(const char *fmt, ...)
{
    char path[4096];
    FILE *f;
    va_list ap;
    side_path("GVSIM_LOG", "calls.log", path, sizeof path);
    f = fopen(path, "a");
    if (!f) return;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    fclose(f);
}
