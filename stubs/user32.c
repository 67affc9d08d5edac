/*
 * Stand-in for Windows' user32.dll, not part of the library: these machines have no Windows, so
 * Mono loads this libuser32.so in its place. It is a small model of windows that holds only what
 * the library and the host stand-in (stubs/Host.cs) call. A window is any handle value a caller
 * names, with a parent, a position relative to the parent, a size, a style, a window procedure
 * and a place in its siblings' Z order. Posted messages wait in one queue for PeekMessage.
 */
#include <stdint.h>
#include <stdlib.h>

#define GW_CHILD 5
#define GWL_STYLE (-16)
#define GWL_WNDPROC (-4)
#define SW_NORMAL 1
#define SW_MAXIMIZE 3
#define SW_MINIMIZE 6
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002
#define SWP_SHOWWINDOW 0x0040
#define HWND_TOP 0
#define PM_REMOVE 1
#define WS_MAXIMIZE 0x01000000u
#define WS_VISIBLE 0x10000000u
#define WS_MINIMIZE 0x20000000u

typedef intptr_t (*WindowProcedure)(intptr_t hwnd, uint32_t message, intptr_t wParam, intptr_t lParam);

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;
typedef struct { intptr_t hwnd; uint32_t message; intptr_t wParam, lParam; } MSG;

typedef struct Window
{
    intptr_t hwnd, parent;
    int32_t x, y, width, height;
    uint32_t style;
    WindowProcedure procedure;
    long z;                 /* the highest z of a parent's children is the top of its Z order */
    struct Window *next;
} Window;

typedef struct Posted
{
    MSG msg;
    struct Posted *next;
} Posted;

static Window *windows;
static long topZ;
static Posted *firstPosted, **lastPosted = &firstPosted;

/* The window a handle names, made on first use, on top of its siblings. */
static Window *find(intptr_t hwnd)
{
    Window *w;

    for (w = windows; w; w = w->next)
    {
        if (w->hwnd == hwnd)
        {
            return w;
        }
    }
    w = calloc(1, sizeof *w);
    w->hwnd = hwnd;
    w->z = ++topZ;
    w->next = windows;
    windows = w;
    return w;
}

/* The screen position of a window's top-left corner: its position plus its parents'. */
static POINT origin(intptr_t hwnd)
{
    POINT p = { 0, 0 };
    Window *w;

    for (; hwnd; hwnd = w->parent)
    {
        w = find(hwnd);
        p.x += w->x;
        p.y += w->y;
    }
    return p;
}

intptr_t SetParent(intptr_t hwnd, intptr_t parent)
{
    Window *w = find(hwnd);
    intptr_t old = w->parent;

    w->parent = parent;
    w->z = ++topZ;
    return old;
}

intptr_t GetParent(intptr_t hwnd)
{
    return find(hwnd)->parent;
}

intptr_t GetWindow(intptr_t hwnd, int32_t command)
{
    Window *w, *top = NULL;

    if (command != GW_CHILD)
    {
        return 0;
    }
    for (w = windows; w; w = w->next)
    {
        if (w->parent == hwnd && (!top || w->z > top->z))
        {
            top = w;
        }
    }
    return top ? top->hwnd : 0;
}

int32_t GetWindowRect(intptr_t hwnd, RECT *rect)
{
    Window *w = find(hwnd);
    POINT p = origin(hwnd);

    rect->left = p.x;
    rect->top = p.y;
    rect->right = p.x + w->width;
    rect->bottom = p.y + w->height;
    return 1;
}

int32_t ScreenToClient(intptr_t hwnd, POINT *point)
{
    POINT p = origin(hwnd);

    point->x -= p.x;
    point->y -= p.y;
    return 1;
}

uint32_t GetWindowLong(intptr_t hwnd, int32_t index)
{
    return index == GWL_STYLE ? find(hwnd)->style : 0;
}

intptr_t SetWindowLong(intptr_t hwnd, int32_t index, intptr_t value)
{
    Window *w = find(hwnd);
    intptr_t old = 0;

    if (index == GWL_STYLE)
    {
        old = w->style;
        w->style = (uint32_t) value;
    }
    else if (index == GWL_WNDPROC)
    {
        old = (intptr_t) w->procedure;
        w->procedure = (WindowProcedure) value;
    }
    return old;
}

/* Returns whether the window was visible before. */
int32_t ShowWindow(intptr_t hwnd, int32_t command)
{
    Window *w = find(hwnd);
    int32_t wasVisible = (w->style & WS_VISIBLE) != 0;

    if (command == SW_NORMAL || command == SW_MAXIMIZE || command == SW_MINIMIZE)
    {
        w->style &= ~(WS_MAXIMIZE | WS_MINIMIZE);
        w->style |= command == SW_MAXIMIZE ? WS_MAXIMIZE : command == SW_MINIMIZE ? WS_MINIMIZE : 0;
    }
    w->style |= WS_VISIBLE;
    return wasVisible;
}

int32_t SetWindowPos(intptr_t hwnd, intptr_t insertAfter, int32_t x, int32_t y, int32_t width, int32_t height, uint32_t flags)
{
    Window *w = find(hwnd);

    if (!(flags & SWP_NOMOVE))
    {
        w->x = x;
        w->y = y;
    }
    if (!(flags & SWP_NOSIZE))
    {
        w->width = width;
        w->height = height;
    }
    if (insertAfter == HWND_TOP)
    {
        w->z = ++topZ;
    }
    if (flags & SWP_SHOWWINDOW)
    {
        w->style |= WS_VISIBLE;
    }
    return 1;
}

intptr_t SendMessage(intptr_t hwnd, uint32_t message, intptr_t wParam, intptr_t lParam)
{
    WindowProcedure procedure = find(hwnd)->procedure;

    return procedure ? procedure(hwnd, message, wParam, lParam) : 0;
}

int32_t PostMessage(intptr_t hwnd, uint32_t message, intptr_t wParam, intptr_t lParam)
{
    Posted *p = malloc(sizeof *p);

    p->msg.hwnd = hwnd;
    p->msg.message = message;
    p->msg.wParam = wParam;
    p->msg.lParam = lParam;
    p->next = NULL;
    *lastPosted = p;
    lastPosted = &p->next;
    return 1;
}

/* Hands over the oldest posted message, whatever its window; the filters are not modelled. */
int32_t PeekMessage(MSG *msg, intptr_t hwnd, uint32_t filterMin, uint32_t filterMax, uint32_t remove)
{
    Posted *p = firstPosted;

    if (!p)
    {
        return 0;
    }
    *msg = p->msg;
    if (remove & PM_REMOVE)
    {
        firstPosted = p->next;
        if (!firstPosted)
        {
            lastPosted = &firstPosted;
        }
        free(p);
    }
    return 1;
}
