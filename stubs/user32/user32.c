/* Stand-in for the Windows desktop (user32.dll), built into libuser32.so beside the exe.
 *
 * It keeps a small table of windows on two 1920x1080 monitors side by side (the primary at the
 * origin, the second to its right): the desktop shell (Progman holding SHELLDLL_DefView and its
 * SysListView32 icon view, across both), the taskbar (Shell_TrayWnd, 40 px at the bottom of the
 * primary), the game's own window and the windows the game creates. Each window has a class, a
 * title, a parent, an owner, styles (GWL_STYLE / GWL_EXSTYLE, WS_EX_TOPMOST for top-most), a
 * rectangle (relative to its parent), visibility and a minimized flag. The shell follows the
 * Windows 11 24H2 layout: message 0x052C sent to Progman spawns the wallpaper WorkerW as a child
 * of Progman, after SHELLDLL_DefView.
 *
 * The Unity player opens the game's window under Application.productName before any script
 * runs. This side cannot read that name, so the first lookup of a window by title alone
 * (FindWindow(NULL, title)) that matches no window opens the game's window under that title.
 *
 * StandIn_Reset() puts the desktop back to its start (for tests). */
#include <stdint.h>
#include <string.h>
#include <strings.h>

typedef void *HWND;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int cbSize; RECT rcMonitor; RECT rcWork; unsigned dwFlags; } MONITORINFO;
typedef int (*WNDENUMPROC)(HWND, intptr_t);
typedef int (*MONITORENUMPROC)(void *, void *, RECT *, intptr_t);

#define MAXWIN 64
#define HANDLE_BASE 0x100
#define MONITOR_HANDLE ((void *)0x10001) /* the primary; the second is MONITOR_HANDLE + 1 */
#define MONITORS 2
#define DESKTOP_HANDLE ((HWND)0x10010)
#define SCREEN_W 1920
#define SCREEN_H 1080
#define TASKBAR_H 40

#define WS_CHILD 0x40000000u
#define WS_VISIBLE 0x10000000u
#define WS_POPUP 0x80000000u
#define WS_OVERLAPPEDWINDOW 0x00CF0000u
#define WS_EX_TOPMOST 0x8u
#define WS_EX_TOOLWINDOW 0x80u
#define WS_EX_LAYERED 0x80000u
#define WS_EX_APPWINDOW 0x40000u

typedef struct {
    int used;
    char cls[64];
    char title[256];
    int parent, owner; /* table indexes, -1 = none (the desktop) */
    unsigned style, exstyle;
    int x, y, w, h; /* relative to the parent; screen coordinates for top-level windows */
    int iconic;
} Win;

static Win wins[MAXWIN];
static int started;
static int foreground = -1;
static int progman, defView, gameWindow = -1, workerW = -1;
static char wallpaper[260];

static void activateNext(int gone);

static int add(const char *cls, const char *title, int parent, unsigned style, unsigned exstyle,
               int x, int y, int w, int h)
{
    for (int i = 0; i < MAXWIN; i++) {
        if (wins[i].used) continue;
        memset(&wins[i], 0, sizeof(Win));
        wins[i].used = 1;
        strncpy(wins[i].cls, cls ? cls : "", sizeof wins[i].cls - 1);
        strncpy(wins[i].title, title ? title : "", sizeof wins[i].title - 1);
        wins[i].parent = parent;
        wins[i].owner = -1;
        wins[i].style = style;
        wins[i].exstyle = exstyle;
        wins[i].x = x; wins[i].y = y; wins[i].w = w; wins[i].h = h;
        return i;
    }
    return -1;
}

static void start(void)
{
    if (started) return;
    started = 1;
    memset(wins, 0, sizeof wins);
    gameWindow = workerW = -1;
    wallpaper[0] = 0;
    progman = add("Progman", "Program Manager", -1, WS_POPUP | WS_VISIBLE, 0, 0, 0, MONITORS * SCREEN_W, SCREEN_H);
    defView = add("SHELLDLL_DefView", "", progman, WS_CHILD | WS_VISIBLE, 0, 0, 0, MONITORS * SCREEN_W, SCREEN_H);
    add("SysListView32", "FolderView", defView, WS_CHILD | WS_VISIBLE, 0, 0, 0, MONITORS * SCREEN_W, SCREEN_H);
    add("Shell_TrayWnd", "", -1, WS_POPUP | WS_VISIBLE, WS_EX_TOPMOST | WS_EX_TOOLWINDOW,
        0, SCREEN_H - TASKBAR_H, SCREEN_W, TASKBAR_H);
    foreground = progman;
}

void StandIn_Reset(void) { started = 0; start(); }

static int idx(HWND h)
{
    start();
    intptr_t i = (intptr_t)h - HANDLE_BASE;
    return (i >= 0 && i < MAXWIN && wins[i].used) ? (int)i : -1;
}

static HWND handle(int i) { return i < 0 ? 0 : (HWND)(intptr_t)(i + HANDLE_BASE); }

static int matches(int i, const char *cls, const char *title)
{
    return (!cls || strcasecmp(wins[i].cls, cls) == 0) && (!title || strcasecmp(wins[i].title, title) == 0);
}

HWND FindWindowEx(HWND parent, HWND childAfter, const char *cls, const char *title)
{
    start();
    int p = parent ? idx(parent) : -1;
    if (parent && p < 0) return 0;
    int from = childAfter ? idx(childAfter) + 1 : 0;
    for (int i = from; i < MAXWIN; i++)
        if (wins[i].used && wins[i].parent == p && matches(i, cls, title)) return handle(i);
    return 0;
}

HWND FindWindow(const char *cls, const char *title)
{
    HWND found = FindWindowEx(0, 0, cls, title);
    if (found || cls || !title || gameWindow >= 0) return found;
    /* The player's window: overlapped, visible, in front, covering the monitor. */
    gameWindow = add("UnityWndClass", title, -1, WS_OVERLAPPEDWINDOW | WS_VISIBLE, WS_EX_APPWINDOW,
                     0, 0, SCREEN_W, SCREEN_H);
    foreground = gameWindow;
    return handle(gameWindow);
}

HWND CreateWindowEx(unsigned exstyle, const char *cls, const char *title, unsigned style, int x, int y,
                    int w, int h, HWND parent, void *menu, void *instance, void *param)
{
    start();
    int p = parent ? idx(parent) : -1;
    int i = add(cls, title, (style & WS_CHILD) ? p : -1, style, exstyle, x, y, w, h);
    if (i < 0) return 0;
    if (!(style & WS_CHILD)) wins[i].owner = p;
    if ((style & WS_VISIBLE) && !(style & WS_CHILD)) foreground = i;
    return handle(i);
}

int DestroyWindow(HWND h)
{
    int i = idx(h);
    if (i < 0) return 0;
    for (int c = 0; c < MAXWIN; c++)
        if (wins[c].used && (wins[c].parent == i || wins[c].owner == i)) DestroyWindow(handle(c));
    activateNext(i);
    wins[i].used = 0;
    if (i == workerW) workerW = -1;
    if (i == gameWindow) gameWindow = -1;
    return 1;
}

int EnumWindows(WNDENUMPROC proc, intptr_t lParam)
{
    start();
    for (int i = 0; i < MAXWIN; i++)
        if (wins[i].used && wins[i].parent < 0 && !proc(handle(i), lParam)) return 0;
    return 1;
}

HWND GetParent(HWND h)
{
    int i = idx(h);
    if (i < 0) return 0;
    return handle(wins[i].parent >= 0 ? wins[i].parent : wins[i].owner);
}

HWND SetParent(HWND child, HWND newParent)
{
    int c = idx(child), p = newParent ? idx(newParent) : -1;
    if (c < 0 || (newParent && p < 0)) return 0;
    int old = wins[c].parent;
    wins[c].parent = p;
    if (p >= 0) activateNext(c); /* only a top-level window is active */
    return old >= 0 ? handle(old) : DESKTOP_HANDLE;
}

int GetWindowLong(HWND h, int index)
{
    int i = idx(h);
    if (i < 0) return 0;
    return (int)(index == -16 ? wins[i].style : index == -20 ? wins[i].exstyle : 0);
}

int SetWindowLong(HWND h, int index, unsigned value)
{
    int i = idx(h);
    if (i < 0) return 0;
    int old = GetWindowLong(h, index);
    if (index == -16) wins[i].style = value;
    /* Top-most is set only through SetWindowPos, as on Windows. */
    if (index == -20) wins[i].exstyle = (value & ~WS_EX_TOPMOST) | (wins[i].exstyle & WS_EX_TOPMOST);
    return old;
}

int SetWindowPos(HWND h, int insertAfter, int x, int y, int cx, int cy, unsigned flags)
{
    int i = idx(h);
    if (i < 0) return 0;
    if (!(flags & 0x2)) { wins[i].x = x; wins[i].y = y; }        /* SWP_NOMOVE */
    if (!(flags & 0x1)) { wins[i].w = cx; wins[i].h = cy; }      /* SWP_NOSIZE */
    if (!(flags & 0x4)) {                                        /* SWP_NOZORDER */
        if (insertAfter == -1) wins[i].exstyle |= WS_EX_TOPMOST;  /* HWND_TOPMOST */
        if (insertAfter == -2 || insertAfter == 1) wins[i].exstyle &= ~WS_EX_TOPMOST; /* NOTOPMOST, BOTTOM */
    }
    if (flags & 0x40) wins[i].style |= WS_VISIBLE;               /* SWP_SHOWWINDOW */
    if (flags & 0x80) wins[i].style &= ~WS_VISIBLE;              /* SWP_HIDEWINDOW */
    return 1;
}

int GetWindowRect(HWND h, RECT *r)
{
    int i = idx(h);
    if (i < 0) return 0;
    int x = 0, y = 0;
    for (int p = wins[i].parent; p >= 0; p = wins[p].parent) { x += wins[p].x; y += wins[p].y; }
    r->left = x + wins[i].x;
    r->top = y + wins[i].y;
    r->right = r->left + wins[i].w;
    r->bottom = r->top + wins[i].h;
    return 1;
}

int SetLayeredWindowAttributes(HWND h, unsigned key, unsigned char alpha, unsigned flags)
{
    int i = idx(h);
    return i >= 0 && (wins[i].exstyle & WS_EX_LAYERED) ? 1 : 0;
}

intptr_t SendMessageTimeout(HWND h, unsigned msg, intptr_t wParam, intptr_t lParam, unsigned flags,
                            unsigned timeout, intptr_t *result)
{
    int i = idx(h);
    if (i < 0) return 0;
    if (i == progman && msg == 0x052C && workerW < 0) {
        /* Spawn the wallpaper WorkerW behind the icons: a child of Progman after SHELLDLL_DefView. */
        workerW = add("WorkerW", "", progman, WS_CHILD | WS_VISIBLE, 0, 0, 0, MONITORS * SCREEN_W, SCREEN_H);
    }
    if (result) *result = 0;
    return 1;
}

void *MonitorFromWindow(HWND h, unsigned flags)
{
    /* The monitor holding the window's centre (the nearest one); flag 0 (MONITOR_DEFAULTTONULL)
     * gives none for no window, the others the primary. */
    RECT r;
    if (!GetWindowRect(h, &r)) return flags ? MONITOR_HANDLE : 0;
    int m = (r.left + r.right) / 2 / SCREEN_W;
    return (char *)MONITOR_HANDLE + (m < 0 ? 0 : m >= MONITORS ? MONITORS - 1 : m);
}

int GetMonitorInfo(void *monitor, MONITORINFO *info)
{
    start();
    intptr_t m = (char *)monitor - (char *)MONITOR_HANDLE;
    if (m < 0 || m >= MONITORS || info->cbSize < (int)sizeof(MONITORINFO)) return 0;
    info->rcMonitor = (RECT){m * SCREEN_W, 0, (m + 1) * SCREEN_W, SCREEN_H};
    info->rcWork = (RECT){m * SCREEN_W, 0, (m + 1) * SCREEN_W, SCREEN_H - (m ? 0 : TASKBAR_H)};
    info->dwFlags = !m; /* MONITORINFOF_PRIMARY */
    return 1;
}

int EnumDisplayMonitors(void *hdc, RECT *clip, MONITORENUMPROC proc, intptr_t data)
{
    for (int m = 0; m < MONITORS; m++) {
        RECT r = {m * SCREEN_W, 0, (m + 1) * SCREEN_W, SCREEN_H};
        if (!proc((char *)MONITOR_HANDLE + m, hdc, &r, data)) return 0;
    }
    return 1;
}

/* SPI_GETDESKWALLPAPER (115) copies the wallpaper path (empty: a solid colour) into the buffer;
 * SPI_SETDESKWALLPAPER (20) sets it. */
int SystemParametersInfo(int action, int param, char *value, int winIni)
{
    start();
    if (action == 115) {
        if (!value || param <= 0) return 0;
        strncpy(value, wallpaper, param - 1);
        value[param - 1] = 0;
        return 1;
    }
    if (action == 20) {
        strncpy(wallpaper, value ? value : "", sizeof wallpaper - 1);
        return 1;
    }
    return 0;
}

/* When the foreground window goes away (or becomes a child), Windows activates the next window:
 * the game's if it is shown and not minimized, else the desktop. */
static void activateNext(int gone)
{
    if (foreground != gone) return;
    int g = gameWindow;
    foreground = (g >= 0 && g != gone && (wins[g].style & WS_VISIBLE) && !wins[g].iconic) ? g : progman;
}

static int isOwnWindow(int i) { return i >= 0 && strcmp(wins[i].cls, "Progman") && strcmp(wins[i].cls, "Shell_TrayWnd"); }

/* The active window of the calling thread: the foreground window when it is one of the game's. */
HWND GetActiveWindow(void) { start(); return isOwnWindow(foreground) ? handle(foreground) : 0; }

int SetForegroundWindow(HWND h)
{
    int i = idx(h);
    if (i < 0) return 0;
    foreground = i;
    return 1;
}

int ShowWindow(HWND h, int cmd)
{
    int i = idx(h);
    if (i < 0) return 0;
    int wasVisible = (wins[i].style & WS_VISIBLE) != 0;
    switch (cmd) {
    case 0: /* SW_HIDE */
        wins[i].style &= ~WS_VISIBLE;
        activateNext(i);
        break;
    case 2: case 6: case 7: case 11: /* minimize: stays visible, loses activation */
        wins[i].style |= WS_VISIBLE;
        wins[i].iconic = 1;
        activateNext(i);
        break;
    case 1: case 9: /* SW_SHOWNORMAL, SW_RESTORE */
        wins[i].style |= WS_VISIBLE;
        wins[i].iconic = 0;
        foreground = i;
        break;
    case 5: /* SW_SHOW: shown in its current state and activated */
        wins[i].style |= WS_VISIBLE;
        foreground = i;
        break;
    default: /* the rest */
        wins[i].style |= WS_VISIBLE;
        break;
    }
    return wasVisible;
}

int IsWindowVisible(HWND h)
{
    for (int i = idx(h); i >= 0; i = wins[i].parent)
        if (!(wins[i].style & WS_VISIBLE)) return 0;
    return idx(h) >= 0;
}

int IsIconic(HWND h)
{
    int i = idx(h);
    return i >= 0 && wins[i].iconic;
}
