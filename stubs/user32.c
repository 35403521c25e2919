/*
 * Stand-in for Windows's user32.dll on Linux: a small library over X11 that exports only what
 * src/USER32.cs declares, so that EnumWindows lists the windows that Windows Forms under Mono
 * opens on the display named by DISPLAY. It is not Windows's window manager: a window is an X
 * window, the class name is WM_CLASS's class, the title _NET_WM_NAME or WM_NAME, the owner
 * WM_TRANSIENT_FOR, and GetAncestor knows GA_ROOTOWNER only (0 for any other flag).
 * Mono, asked for "user32.dll", loads libuser32.so from the assembly's folder.
 */
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include "utf16.h"

typedef int BOOL;
typedef BOOL (*WNDENUMPROC)(void *hwnd, int lParam);

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int x, y; } POINT;
typedef struct {
	unsigned int length, flags, showCmd;
	POINT ptMinPosition, ptMaxPosition;
	RECT rcNormalPosition;
} WINDOWPLACEMENT;

#define GA_ROOTOWNER 3
#define SW_SHOWNORMAL 1
#define SW_SHOWMINIMIZED 2
#define SW_SHOWMAXIMIZED 3

static Display *dpy;
static int (*prev_handler)(Display *, XErrorEvent *);
static int x_error;

/* A window that has gone away while it was asked about is an error of ours, not of the caller. */
static int trap(Display *d, XErrorEvent *e)
{
	if (d == dpy) { x_error = 1; return 0; }
	return prev_handler ? prev_handler(d, e) : 0;
}

/* Opens the display once, and traps X errors until end_call. */
static int begin_call(void)
{
	if (!dpy && !(dpy = XOpenDisplay(NULL)))
		return 0;
	x_error = 0;
	prev_handler = XSetErrorHandler(trap);
	return 1;
}

static int end_call(void)
{
	XSync(dpy, False);
	XSetErrorHandler(prev_handler);
	return !x_error;
}

/* The window's title as UTF-16, as to_utf16 writes it; 0 when it has none. */
static int title16(Window w, WCHAR *out, int max)
{
	static Atom net_wm_name, utf8_string;
	Atom type;
	int format, n = 0;
	unsigned long count, after;
	unsigned char *data = NULL;

	if (!begin_call())
		return 0;
	if (!net_wm_name) {
		net_wm_name = XInternAtom(dpy, "_NET_WM_NAME", False);
		utf8_string = XInternAtom(dpy, "UTF8_STRING", False);
	}
	if (XGetWindowProperty(dpy, w, net_wm_name, 0, 65536, False, utf8_string, &type, &format,
			&count, &after, &data) != Success || type != utf8_string) {
		if (data) XFree(data);
		data = NULL;
		XGetWindowProperty(dpy, w, XA_WM_NAME, 0, 65536, False, AnyPropertyType, &type, &format,
			&count, &after, &data);
	}
	if (end_call() && data && format == 8)
		n = to_utf16(data, type == utf8_string, out, max);
	if (data) XFree(data);
	return n;
}

BOOL EnumWindows(WNDENUMPROC lpEnumFunc, int lParam)
{
	Window root, parent, *children = NULL;
	unsigned int count = 0;
	BOOL go = 1;

	if (!begin_call())
		return 0;
	XQueryTree(dpy, DefaultRootWindow(dpy), &root, &parent, &children, &count);
	end_call();
	/* XQueryTree gives the stacking order bottom first: hand them on topmost first. */
	while (go && count > 0)
		go = lpEnumFunc((void *)children[--count], lParam);
	if (children) XFree(children);
	return go;
}

BOOL IsWindowVisible(void *hWnd)
{
	XWindowAttributes a;
	Status got;

	if (!begin_call())
		return 0;
	got = XGetWindowAttributes(dpy, (Window)hWnd, &a);
	return end_call() && got && a.map_state == IsViewable;
}

int GetClassNameW(void *hWnd, WCHAR *lpClassName, int nMaxCount)
{
	XClassHint hint = { NULL, NULL };
	int n = 0;

	if (nMaxCount <= 0 || !begin_call())
		return 0;
	XGetClassHint(dpy, (Window)hWnd, &hint);
	if (end_call() && hint.res_class) {
		n = to_utf16((unsigned char *)hint.res_class, 0, lpClassName, nMaxCount - 1);
		if (n > nMaxCount - 1) n = nMaxCount - 1;
		lpClassName[n] = 0;
	}
	if (hint.res_name) XFree(hint.res_name);
	if (hint.res_class) XFree(hint.res_class);
	return n;
}

int GetWindowTextLengthW(void *hWnd)
{
	return title16((Window)hWnd, NULL, 0);
}

int GetWindowTextW(void *hWnd, WCHAR *lpString, int nMaxCount)
{
	int n;

	if (nMaxCount <= 0)
		return 0;
	n = title16((Window)hWnd, lpString, nMaxCount - 1);
	if (n > nMaxCount - 1) n = nMaxCount - 1;
	lpString[n] = 0;
	return n;
}

void *GetAncestor(void *hwnd, unsigned int gaFlags)
{
	Window w = (Window)hwnd, owner;
	int depth;

	if (gaFlags != GA_ROOTOWNER || !begin_call())
		return NULL;
	/* The bound keeps an owner loop from hanging the caller. */
	for (depth = 0; depth < 64 && XGetTransientForHint(dpy, w, &owner) && owner; depth++)
		w = owner;
	end_call();
	return (void *)w;
}

BOOL GetWindowPlacement(void *hWnd, WINDOWPLACEMENT *lpwndpl)
{
	static Atom net_wm_state, hidden, max_vert, max_horz;
	Atom type, *state = NULL;
	int format, x, y;
	unsigned long count = 0, after, i;
	XWindowAttributes a;
	Window child;
	BOOL ok;

	if (lpwndpl->length != sizeof(WINDOWPLACEMENT) || !begin_call())
		return 0;
	ok = XGetWindowAttributes(dpy, (Window)hWnd, &a)
		&& XTranslateCoordinates(dpy, (Window)hWnd, a.root, 0, 0, &x, &y, &child);
	if (!net_wm_state) {
		net_wm_state = XInternAtom(dpy, "_NET_WM_STATE", False);
		hidden = XInternAtom(dpy, "_NET_WM_STATE_HIDDEN", False);
		max_vert = XInternAtom(dpy, "_NET_WM_STATE_MAXIMIZED_VERT", False);
		max_horz = XInternAtom(dpy, "_NET_WM_STATE_MAXIMIZED_HORZ", False);
	}
	XGetWindowProperty(dpy, (Window)hWnd, net_wm_state, 0, 64, False,
		XA_ATOM, &type, &format, &count, &after, (unsigned char **)&state);
	ok = end_call() && ok;
	if (ok) {
		memset(&lpwndpl->flags, 0, sizeof(WINDOWPLACEMENT) - sizeof(lpwndpl->length));
		lpwndpl->showCmd = SW_SHOWNORMAL;
		for (i = 0; state && i < count; i++) {
			if (state[i] == hidden)
				lpwndpl->showCmd = SW_SHOWMINIMIZED;
			else if ((state[i] == max_vert || state[i] == max_horz) && lpwndpl->showCmd == SW_SHOWNORMAL)
				lpwndpl->showCmd = SW_SHOWMAXIMIZED;
		}
		lpwndpl->rcNormalPosition.left = x;
		lpwndpl->rcNormalPosition.top = y;
		lpwndpl->rcNormalPosition.right = x + a.width;
		lpwndpl->rcNormalPosition.bottom = y + a.height;
	}
	if (state) XFree(state);
	return ok;
}
