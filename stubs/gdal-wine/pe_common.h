/* PE side of the gdal.dll/geos_c.dll Wine bridge: the unix-call entry, path conversion, GEOS error delivery. */
#include <stdarg.h>
#include <stdint.h>
#include <string.h>
#include <windef.h>
#include <winbase.h>
#include <winnls.h>
#include <winternl.h>

/* Wine's unix-call interface (libwinecrt0 holds them; Debian's libwine-dev has no unixlib.h). */
typedef UINT64 unixlib_handle_t;
extern unixlib_handle_t __wine_unixlib_handle;
extern NTSTATUS (WINAPI *__wine_unix_call_dispatcher)(unixlib_handle_t, unsigned int, void *);
extern NTSTATUS WINAPI __wine_init_unix_call(void);

/* One argument or result: the Unix side reads the same 8-byte slots. */
typedef union { int64_t i; uint64_t u; double d; float f; void *p; } bslot;

#define BRIDGE_CALL(n, s) __wine_unix_call_dispatcher(__wine_unixlib_handle, (n), (s))

BOOL WINAPI DllMain(HINSTANCE inst, DWORD reason, void *reserved)
{
    if (reason == DLL_PROCESS_ATTACH)
    {
        DisableThreadLibraryCalls(inst);
        if (__wine_init_unix_call()) return FALSE;
    }
    return TRUE;
}

static void bridge_free(char *s)
{
    if (s) HeapFree(GetProcessHeap(), 0, s);
}

static char *bridge_strdup(const char *s, size_t n)
{
    char *r = HeapAlloc(GetProcessHeap(), 0, n + 1);
    memcpy(r, s, n);
    r[n] = 0;
    return r;
}

static char *(CDECL *p_wine_get_unix_file_name)(const WCHAR *);

/* Unix name of a Windows path; a tail that does not exist yet (a new file, a member of a .zip) is kept as
   written with '/' separators, after the longest head that Wine can map. */
static char *bridge_unix_name(const char *path)
{
    int n = MultiByteToWideChar(CP_UTF8, 0, path, -1, NULL, 0);
    WCHAR *w = HeapAlloc(GetProcessHeap(), 0, n * sizeof(WCHAR));
    char *u, *r;
    const char *cut;
    size_t len = strlen(path);

    if (!p_wine_get_unix_file_name)
        p_wine_get_unix_file_name = (void *)GetProcAddress(GetModuleHandleA("kernel32.dll"), "wine_get_unix_file_name");
    MultiByteToWideChar(CP_UTF8, 0, path, -1, w, n);
    u = p_wine_get_unix_file_name ? p_wine_get_unix_file_name(w) : NULL;
    HeapFree(GetProcessHeap(), 0, w);
    if (u)
    {
        r = bridge_strdup(u, strlen(u));
        HeapFree(GetProcessHeap(), 0, u);
        return r;
    }
    for (cut = path + len; cut > path && cut[-1] != '\\' && cut[-1] != '/'; cut--) ;
    if (cut <= path + 3 && !(cut == path + 3 && path[1] == ':')) return NULL;
    {
        char *head = bridge_strdup(path, cut - path - (cut > path + 3 ? 1 : 0));
        char *uh = bridge_unix_name(head);
        size_t hl, tl = strlen(cut);
        bridge_free(head);
        if (!uh) return NULL;
        hl = strlen(uh);
        r = HeapAlloc(GetProcessHeap(), 0, hl + tl + 2);
        memcpy(r, uh, hl);
        if (hl && uh[hl - 1] != '/') r[hl++] = '/';
        for (size_t i = 0; i <= tl; i++) r[hl + i] = cut[i] == '\\' ? '/' : cut[i];
        bridge_free(uh);
        return r;
    }
}

static int bridge_is_windows_abs(const char *s)
{
    return (((s[0] | 0x20) >= 'a' && (s[0] | 0x20) <= 'z') && s[1] == ':' && (s[2] == '\\' || s[2] == '/'))
        || (s[0] == '\\' && s[1] == '\\');
}

/* A file name for GDAL: "C:\x\a.tif", "Z:/tmp/a.shp", "\\server\share\x" and relative names go to Unix
   paths; "/vsizip/C:\x.zip/a.shp" has its embedded Windows path converted; Unix paths, URLs and
   "DRIVER:..." strings pass unchanged. only_abs: convert absolute Windows paths only (config values). */
static char *bridge_to_unix(const char *s, int only_abs)
{
    size_t pre = 0;
    char *u, *r;

    if (!s || !s[0]) return NULL;
    if (!strncmp(s, "/vsi", 4))
    {
        const char *q = s;
        while (*q && !bridge_is_windows_abs(q)) q++;
        if (!*q) return NULL;
        pre = q - s;
    }
    else if (s[0] == '/' || (only_abs && !bridge_is_windows_abs(s)))
        return NULL;
    else if (!bridge_is_windows_abs(s) && strchr(s, ':'))
        return NULL;
    u = bridge_unix_name(s + pre);
    if (!u) return NULL;
    r = HeapAlloc(GetProcessHeap(), 0, pre + strlen(u) + 1);
    memcpy(r, s, pre);
    strcpy(r + pre, u);
    bridge_free(u);
    return r;
}

/* A copy of a NULL-terminated list of file names with each entry as bridge_to_unix makes it. */
static char **bridge_list_to_unix(char **list)
{
    size_t n = 0;
    char **r;
    if (!list) return NULL;
    while (list[n]) n++;
    r = HeapAlloc(GetProcessHeap(), 0, (n + 1) * sizeof(char *));
    for (size_t i = 0; i < n; i++)
    {
        char *c = bridge_to_unix(list[i], 0);
        r[i] = c ? c : bridge_strdup(list[i], strlen(list[i]));
    }
    r[n] = NULL;
    return r;
}

static void bridge_free_list(char **list)
{
    if (!list) return;
    for (char **l = list; *l; l++) bridge_free(*l);
    HeapFree(GetProcessHeap(), 0, list);
}

/* GDALRasterIOExtraArg (version 1 layout): a copy with no progress callback. */
typedef struct { int nVersion; int eResampleAlg; void *pfnProgress; void *pProgressData;
                 int bFloatingPointWindowValidity; double dfXOff, dfYOff, dfXSize, dfYSize; } bridge_extra_arg;

static void *bridge_extra_arg_copy(bridge_extra_arg *copy, const void *arg)
{
    if (!arg) return NULL;
    memcpy(copy, arg, sizeof(*copy));
    copy->pfnProgress = NULL;
    copy->pProgressData = NULL;
    return copy;
}

/* GEOS error handlers of 005, per context: the Unix side keeps the message of a failed call and the PE
   side hands it to the handler once the call has returned. */
typedef void (CDECL *bridge_geos_handler)(const char *, void *);
static struct { void *ctx; bridge_geos_handler fn; void *data; } geos_handlers[256];
static SRWLOCK geos_lock = SRWLOCK_INIT;

static void bridge_geos_set_handler(void *ctx, void *fn, void *data)
{
    int i, free_slot = -1;
    AcquireSRWLockExclusive(&geos_lock);
    for (i = 0; i < 256; i++)
    {
        if (geos_handlers[i].ctx == ctx) break;
        if (!geos_handlers[i].ctx && free_slot < 0) free_slot = i;
    }
    if (i == 256) i = free_slot;
    if (i >= 0)
    {
        geos_handlers[i].ctx = fn ? ctx : NULL;
        geos_handlers[i].fn = (bridge_geos_handler)fn;
        geos_handlers[i].data = data;
    }
    ReleaseSRWLockExclusive(&geos_lock);
}

static void bridge_geos_deliver(void *ctx, const char *msg)
{
    bridge_geos_handler fn = NULL;
    void *data = NULL;
    AcquireSRWLockShared(&geos_lock);
    for (int i = 0; i < 256; i++)
        if (geos_handlers[i].ctx == ctx) { fn = geos_handlers[i].fn; data = geos_handlers[i].data; break; }
    ReleaseSRWLockShared(&geos_lock);
    if (fn) fn(msg, data);
}
