/* Stand-in for the Win32 API calls of the library (user32, gdi32, shell32, kernel32), see README.md,
 * Stand-ins. Mapped by Belveza.Forms.dll.config. Keeps only the state the calls imply and renders
 * nothing. VERTRES / DESKTOPVERTRES come from WIN32_VERTRES / WIN32_DESKTOPVERTRES (logical and
 * physical screen rows; an unset one equals the other, both unset: 1080). */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <sys/syscall.h>
#include <unistd.h>

typedef void *HANDLE;
typedef int BOOL;

#define HWND_TOPMOST (-1)
#define HWND_NOTOPMOST (-2)
#define SPI_GETFOREGROUNDLOCKTIMEOUT 0x2000
#define SPI_SETFOREGROUNDLOCKTIMEOUT 0x2001
#define VERTRES 10
#define DESKTOPVERTRES 117
#define MAX_TOPMOST 64

static HANDLE foreground;
static HANDLE topmost[MAX_TOPMOST];
static uint32_t foreground_lock_timeout = 200000;
static BOOL dpi_aware;

int BringWindowToTop(HANDLE hwnd) { return hwnd != NULL; }

int SetForegroundWindow(HANDLE hwnd)
{
    if (!hwnd)
        return 0;
    foreground = hwnd;
    return 1;
}

HANDLE GetForegroundWindow(void) { return foreground; }

/* Only the foreground lock timeout. pvParam is a pointer for GET and the value itself for SET. */
BOOL SystemParametersInfo(uint32_t action, uint32_t param, void *pv, uint32_t winIni)
{
    if (action == SPI_GETFOREGROUNDLOCKTIMEOUT && pv) {
        *(uint32_t *)pv = foreground_lock_timeout;
        return 1;
    }
    if (action == SPI_SETFOREGROUNDLOCKTIMEOUT) {
        foreground_lock_timeout = (uint32_t)(uintptr_t)pv;
        return 1;
    }
    return 0;
}

/* Windows are not tracked beyond the foreground and top-most state: none is minimised. */
int IsIconic(HANDLE hwnd) { return 0; }

int ShowWindow(HANDLE hwnd, int cmd) { return hwnd != NULL; }

/* All of this process's windows belong to the thread that asks (the UI thread). */
int GetWindowThreadProcessId(HANDLE hwnd, int reserved) { return hwnd ? (int)syscall(SYS_gettid) : 0; }

BOOL AttachThreadInput(int idAttach, int idAttachTo, BOOL attach) { return idAttach != 0 && idAttachTo != 0; }

int SetWindowPos(HANDLE hwnd, int insertAfter, int x, int y, int cx, int cy, int flags)
{
    int i, free_slot = -1;
    if (!hwnd)
        return 0;
    for (i = 0; i < MAX_TOPMOST; i++) {
        if (topmost[i] == hwnd) {
            if (insertAfter == HWND_NOTOPMOST)
                topmost[i] = NULL;
            return 1;
        }
        if (!topmost[i] && free_slot < 0)
            free_slot = i;
    }
    if (insertAfter == HWND_TOPMOST) {
        if (free_slot < 0)
            return 0;
        topmost[free_slot] = hwnd;
    }
    return 1;
}

BOOL SetProcessDPIAware(void)
{
    dpi_aware = 1;
    return 1;
}

int GetDeviceCaps(HANDLE hdc, int index)
{
    const char *logical = getenv("WIN32_VERTRES"), *physical = getenv("WIN32_DESKTOPVERTRES");
    if (!logical)
        logical = physical;
    if (!physical)
        physical = logical;
    if (index == VERTRES)
        return logical ? atoi(logical) : 1080;
    if (index == DESKTOPVERTRES)
        return physical ? atoi(physical) : 1080;
    return 0;
}

/* Under Mono an HICON is a libgdiplus image: each icon handed out is a blank (transparent) bitmap. */
static void *gdiplus(const char *name)
{
    static void *lib;
    if (!lib)
        lib = dlopen("libgdiplus.so.0", RTLD_NOW);
    return lib ? dlsym(lib, name) : NULL;
}

static HANDLE blank_icon(int size)
{
    int (*create)(int, int, int, int, void *, HANDLE *) = gdiplus("GdipCreateBitmapFromScan0");
    HANDLE bitmap = NULL;
    if (!create)
        return NULL;
    if (create(size, size, 0, 0x26200A /* PixelFormat32bppARGB */, NULL, &bitmap) == 18 /* GdiplusNotInitialized */) {
        struct { uint32_t version; void *callback; BOOL noThread, noCodecs; } input = { 1, NULL, 0, 0 };
        uintptr_t token;
        int (*startup)(uintptr_t *, void *, void *) = gdiplus("GdiplusStartup");
        if (startup && startup(&token, &input, NULL) == 0)
            create(size, size, 0, 0x26200A, NULL, &bitmap);
    }
    return bitmap;
}

/* Every existing file has one icon (index 0), large 32x32 and small 16x16. */
int ExtractIconEx(const char *file, int index, HANDLE *large, HANDLE *small, int count)
{
    int extracted = 0;
    if (!file || access(file, R_OK) != 0)
        return 0;
    if (index == -1 && !large && !small)
        return 1;
    if (index != 0 || count < 1)
        return 0;
    if (large && (large[0] = blank_icon(32)))
        extracted = 1;
    if (small && (small[0] = blank_icon(16)))
        extracted = 1;
    return extracted;
}

int DestroyIcon(HANDLE icon)
{
    int (*dispose)(HANDLE) = gdiplus("GdipDisposeImage");
    return icon && dispose && dispose(icon) == 0;
}

BOOL IsWow64Process(HANDLE process, BOOL *wow64)
{
    *wow64 = 0;
    return 1;
}
