/* Stand-in for the Windows kernel32 functions that the project imports (IniFiles: the INI file
 * reading and writing; AppUpdater: CloseHandle), for Mono on Linux, where there is no kernel32.
 * Built to libkernel32.so and libKernel32.so, found through LD_LIBRARY_PATH. */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* A "[name]" line: sets *in to whether it names section. */
static int header(char *s, const char *section, int *in)
{
    char *e;
    if (*s != '[') return 0;
    if ((e = strchr(s, ']')) != NULL) *e = 0;
    *in = strcasecmp(trim(s + 1), section) == 0;
    return 1;
}

/* A "key=value" line of key: the value, else NULL. */
static char *entry(char *s, const char *key)
{
    char *eq = strchr(s, '=');
    if (*s == ';' || eq == NULL) return NULL;
    *eq = 0;
    return strcasecmp(trim(s), key) == 0 ? trim(eq + 1) : NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char line[4096], *value = NULL, *s;
    int in = 0;
    FILE *f = fopen(path, "r");
    while (f != NULL && value == NULL && fgets(line, sizeof line, f) != NULL)
    {
        s = trim(line);
        if (!header(s, section, &in) && in) value = entry(s, key);
    }
    if (f != NULL) fclose(f);
    if (value == NULL) value = (char *)(def != NULL ? def : "");
    if (size <= 0) return 0;
    strncpy(ret, value, size - 1);
    ret[size - 1] = 0;
    return (int)strlen(ret);
}

/* Sets key in section, creating the file, the section or the key when missing. */
long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char line[4096], copy[4096], *out = NULL, *s;
    size_t len = 0;
    int in = 0, seen = 0, done = 0;
    FILE *f = fopen(path, "r"), *o = open_memstream(&out, &len);
    while (f != NULL && fgets(line, sizeof line, f) != NULL)
    {
        strcpy(copy, line);
        s = trim(copy);
        if (*s == '[' && in && !done)
        {
            fprintf(o, "%s=%s\n", key, val);
            done = 1;
        }
        if (header(s, section, &in))
            seen |= in;
        else if (in && !done && entry(s, key) != NULL)
        {
            fprintf(o, "%s=%s\n", key, val);
            done = 1;
            continue;
        }
        fputs(line, o);
    }
    if (f != NULL) fclose(f);
    fflush(o);
    if (len > 0 && out[len - 1] != '\n') fputc('\n', o);
    if (!done && !seen) fprintf(o, "[%s]\n", section);
    if (!done) fprintf(o, "%s=%s\n", key, val);
    fclose(o);
    f = fopen(path, "w");
    if (f != NULL)
    {
        fwrite(out, 1, len, f);
        fclose(f);
    }
    free(out);
    return f != NULL;
}

int CloseHandle(void *handle)
{
    return 1;
}
