/* Stand-in for user32.dll's GetLastInputInfo (idle time), built into libuser32.so beside the
 * binaries, which Mono loads for "user32.dll". It answers from the X server's idle counter (the
 * XScreenSaver extension) on the clock that Mono's Environment.TickCount reads (CLOCK_MONOTONIC_COARSE, ms). */
#include <time.h>
#include <X11/Xlib.h>
#include <X11/extensions/scrnsaver.h>

typedef struct
{
    unsigned int cbSize;
    unsigned int dwTime;
} LASTINPUTINFO;

int GetLastInputInfo(LASTINPUTINFO *info)
{
    static Display *display;
    XScreenSaverInfo saver;
    struct timespec now;

    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
        return 0;
    if (!XScreenSaverQueryInfo(display, DefaultRootWindow(display), &saver))
        return 0;

    clock_gettime(CLOCK_MONOTONIC_COARSE, &now);
    info->dwTime = (unsigned int)(now.tv_sec * 1000 + now.tv_nsec / 1000000 - saver.idle);
    return 1;
}
