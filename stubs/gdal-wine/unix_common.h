/* Unix side of the gdal.dll/geos_c.dll Wine bridge: slots, plain answers for callbacks, path and stat conversion. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef long (*unixlib_entry_t)(void *params);
typedef union { int64_t i; uint64_t u; double d; float f; void *p; } bslot;
typedef struct stat VSIStatBufL; /* GDAL's VSIStatBufL on 64-bit Linux */

/* A progress callback of 005 cannot be called from here: progress simply continues. */
static int bridge_progress(double complete, const char *message, void *data)
{
    (void)complete; (void)message; (void)data;
    return 1;
}

#ifdef BRIDGE_GDAL
extern void CPLError(int eErrClass, int err_no, const char *fmt, ...) __attribute__((weak));

/* GDAL and PROJ read their data from Debian's folders. */
__attribute__((constructor)) static void bridge_init(void)
{
    setenv("GDAL_DATA", "/usr/share/gdal", 1);
    setenv("PROJ_LIB", "/usr/share/proj", 1);
    setenv("PROJ_DATA", "/usr/share/proj", 1);
}

/* A function 005 declares that this GDAL lacks: a failure that CPLGetLastErrorMsg reports. */
static long bridge_missing(bslot *p, const char *name)
{
    p[0].u = 0;
    if (CPLError) CPLError(3 /* CE_Failure */, 6 /* CPLE_NotSupported */, "%s is not in this GDAL build", name);
    return 0;
}

/* "/tmp/x" -> "Z:\tmp\x" (Wine maps drive Z: to the Unix root); other strings stay as they are. */
static char *bridge_windows_name(const char *s)
{
    size_t n;
    char *r;
    if (!s || s[0] != '/' || !strncmp(s, "/vsi", 4)) return NULL;
    n = strlen(s);
    r = malloc(n + 3);
    r[0] = 'Z'; r[1] = ':';
    for (size_t i = 0; i <= n; i++) r[2 + i] = s[i] == '/' ? '\\' : s[i];
    return r;
}

/* A Unix file name in a result goes back as a Windows path: a single string (kept per thread until the
   next call, like GDAL's own), or each entry of a string list the caller frees with CSLDestroy. */
static void bridge_result_to_windows(bslot *p, int list)
{
    static __thread char *last[8];
    static __thread int next;
    if (!p[0].p) return;
    if (list)
    {
        for (char **l = p[0].p; *l; l++)
        {
            char *w = bridge_windows_name(*l);
            if (w) { free(*l); *l = w; }
        }
    }
    else
    {
        char *w = bridge_windows_name(p[0].p);
        if (!w) return;
        free(last[next]);
        last[next] = w;
        next = (next + 1) % 8;
        p[0].p = w;
    }
}

/* The MSVC _stat64 layout that 005's WindowsVSIStatBufL reads (st_mode at 6, st_size at 24). */
static void bridge_stat_to_windows(void *out, const VSIStatBufL *st)
{
    unsigned char *b = out;
    uint16_t mode = (uint16_t)st->st_mode;
    int64_t size = st->st_size, at = st->st_atime, mt = st->st_mtime, ct = st->st_ctime;
    if (!b) return;
    memset(b, 0, 56);
    memcpy(b + 6, &mode, 2);
    memcpy(b + 24, &size, 8);
    memcpy(b + 32, &at, 8);
    memcpy(b + 40, &mt, 8);
    memcpy(b + 48, &ct, 8);
}
#endif

#ifdef BRIDGE_GEOS
/* GEOS errors of the running call, kept per thread; the PE side hands them to 005's handler afterwards. */
static __thread char geos_err[2048];
static __thread int geos_err_set;

static void bridge_geos_error(const char *message, void *data)
{
    (void)data;
    snprintf(geos_err, sizeof(geos_err), "%s", message ? message : "");
    geos_err_set = 1;
}

static void bridge_geos_err_reset(void)
{
    geos_err_set = 0;
}

static void *bridge_geos_err_take(void)
{
    return geos_err_set ? geos_err : NULL;
}

static long bridge_missing(bslot *p, const char *name)
{
    p[0].u = 0;
    snprintf(geos_err, sizeof(geos_err), "%s is not in this GEOS build", name);
    p[1].p = geos_err;
    return 0;
}
#endif
