/* Stand-in, not Windows code: kernel32's private-profile (INI file) functions as QuavaLor.common.Ini
 * calls them (ANSI strings), working on real files for Mono on Linux. Backslashes in the path are
 * taken as '/'. Sections and keys match without regard to case; a value is trimmed of blanks and of
 * one pair of enclosing quotes; written files get "key=value" lines ending in CR LF. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char **line; int n; } ini_t;

static char *unix_path(const char *path)
{
    char *p = strdup(path ? path : ""), *c;
    for (c = p; *c; c++)
        if (*c == '\\') *c = '/';
    return p;
}

static void ini_load(const char *path, ini_t *ini)
{
    char *p = unix_path(path), buf[4096];
    FILE *f = fopen(p, "r");
    ini->line = NULL;
    ini->n = 0;
    free(p);
    if (!f) return;
    while (fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        ini->line = realloc(ini->line, (ini->n + 1) * sizeof(char *));
        ini->line[ini->n++] = strdup(buf);
    }
    fclose(f);
}

static int ini_save(const char *path, ini_t *ini)
{
    char *p = unix_path(path);
    FILE *f = fopen(p, "w");
    int i;
    free(p);
    if (!f) return 0;
    for (i = 0; i < ini->n; i++)
        fprintf(f, "%s\r\n", ini->line[i]);
    return fclose(f) == 0;
}

static void ini_free(ini_t *ini)
{
    int i;
    for (i = 0; i < ini->n; i++) free(ini->line[i]);
    free(ini->line);
}

/* copy s without its leading and trailing blanks to out (n bytes) */
static void trimmed(const char *s, size_t len, char *out, size_t n)
{
    while (len && (*s == ' ' || *s == '\t')) s++, len--;
    while (len && (s[len - 1] == ' ' || s[len - 1] == '\t')) len--;
    if (len >= n) len = n - 1;
    memcpy(out, s, len);
    out[len] = 0;
}

/* name of the section that line i opens, in out; 0 when it opens none */
static int section_of(const char *line, char *out, size_t n)
{
    const char *s = line + strspn(line, " \t"), *e;
    if (*s != '[' || !(e = strchr(s, ']'))) return 0;
    trimmed(s + 1, e - s - 1, out, n);
    return 1;
}

/* line of [sec], -1 when absent; *end = the line after its last line */
static int find_section(ini_t *ini, const char *sec, int *end)
{
    char name[1024];
    int i, at = -1;
    for (i = 0; i < ini->n; i++) {
        if (!section_of(ini->line[i], name, sizeof name)) continue;
        if (at >= 0) break;
        if (!strcasecmp(name, sec)) at = i;
    }
    *end = i;
    return at;
}

/* line of key between from and end, -1 when absent; *val points into the line after '=' */
static int find_key(ini_t *ini, int from, int end, const char *key, const char **val)
{
    char name[1024];
    int i;
    for (i = from; i < end; i++) {
        const char *eq = strchr(ini->line[i], '=');
        if (!eq) continue;
        trimmed(ini->line[i], eq - ini->line[i], name, sizeof name);
        if (!strcasecmp(name, key)) { *val = eq + 1; return i; }
    }
    return -1;
}

int GetPrivateProfileString(const char *sec, const char *key, const char *def, char *ret, int size,
                            const char *path)
{
    ini_t ini;
    char val[4096];
    const char *v;
    int end, at, len;
    if (!ret || size <= 0) return 0;
    ini_load(path, &ini);
    at = find_section(&ini, sec, &end);
    if (at >= 0 && find_key(&ini, at + 1, end, key, &v) >= 0) {
        trimmed(v, strlen(v), val, sizeof val);
        len = strlen(val);
        if (len >= 2 && (val[0] == '"' || val[0] == '\'') && val[len - 1] == val[0]) {
            memmove(val, val + 1, len - 2);
            val[len - 2] = 0;
        }
    } else
        trimmed(def ? def : "", strlen(def ? def : ""), val, sizeof val);
    ini_free(&ini);
    len = strlen(val);
    if (len > size - 1) len = size - 1;
    memcpy(ret, val, len);
    ret[len] = 0;
    return len;
}

/* the section names, each ending in NUL, then one more NUL; cut to size, returns the count
 * of characters copied without the last NUL (size - 2 when cut) */
int GetPrivateProfileSectionNames(char *buf, int size, const char *path)
{
    ini_t ini;
    char name[1024];
    int i, pos = 0, len;
    if (!buf || size <= 0) return 0;
    if (size == 1) { buf[0] = 0; return 0; }
    ini_load(path, &ini);
    for (i = 0; i < ini.n; i++) {
        if (!section_of(ini.line[i], name, sizeof name)) continue;
        len = strlen(name) + 1;
        if (pos + len > size - 1) {
            memcpy(buf + pos, name, size - 2 - pos);
            buf[size - 2] = buf[size - 1] = 0;
            ini_free(&ini);
            return size - 2;
        }
        memcpy(buf + pos, name, len);
        pos += len;
    }
    ini_free(&ini);
    buf[pos] = 0;
    return pos;
}

/* sets key=value in sec (creating the section and the file); a NULL value deletes the key,
 * a NULL key the whole section. Nonzero on success. */
long WritePrivateProfileString(const char *sec, const char *key, const char *value, const char *path)
{
    ini_t ini;
    const char *v;
    char *line = NULL;
    int end, at, k, ok;
    if (!sec) return 0;
    ini_load(path, &ini);
    at = find_section(&ini, sec, &end);
    if (!key || !value) {
        int from = at, to = end;
        if (key && at >= 0) from = find_key(&ini, at + 1, end, key, &v), to = from + 1;
        if (from >= 0) {
            for (k = from; k < to; k++) free(ini.line[k]);
            memmove(ini.line + from, ini.line + to, (ini.n - to) * sizeof(char *));
            ini.n -= to - from;
        }
    } else {
        if (asprintf(&line, "%s=%s", key, value) < 0) line = NULL;
        ini.line = realloc(ini.line, (ini.n + 2) * sizeof(char *));
        if (at < 0) {
            if (asprintf(&ini.line[ini.n], "[%s]", sec) < 0) ini.line[ini.n] = strdup("");
            ini.line[++ini.n] = line;
            ini.n++;
        } else if ((k = find_key(&ini, at + 1, end, key, &v)) >= 0) {
            free(ini.line[k]);
            ini.line[k] = line;
        } else {
            /* after the section's last key (blank lines stay before the next section) */
            while (end > at + 1 && !*ini.line[end - 1]) end--;
            memmove(ini.line + end + 1, ini.line + end, (ini.n - end) * sizeof(char *));
            ini.line[end] = line;
            ini.n++;
        }
    }
    ok = ini_save(path, &ini);
    ini_free(&ini);
    return ok;
}
