/* Stand-in for the Windows user32 functions that CADView declares in winApi.cs, for Mono on X11.
 * Built as libuser32.so beside CADView.exe, where Mono finds it for "user32.dll".
 * A message is sent as the ClientMessage (_SWF_PostMessageAtom: hwnd, msg, wParam, lParam) that
 * Mono's X11 driver hands to that window's WndProc; SendMessage does not wait for the answer.
 * Handles are X window ids. One X connection, shared by all threads under a lock. */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <pthread.h>
#include <string.h>

typedef struct { int Left, Top, Right, Bottom; } RECT;

static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int (*other_handler)(Display *, XErrorEvent *);
static int failed;

static int on_error(Display *d, XErrorEvent *e) { failed = 1; return 0; }

/* Takes the lock and the connection; X errors until leave() only mark the call as failed. */
static Display *enter(void)
{
	pthread_mutex_lock(&lock);
	if (!dpy)
		dpy = XOpenDisplay(NULL);
	failed = 0;
	other_handler = XSetErrorHandler(on_error);
	return dpy;
}

static unsigned long leave(unsigned long result)
{
	if (dpy)
		XSync(dpy, False);
	XSetErrorHandler(other_handler);
	pthread_mutex_unlock(&lock);
	return failed ? 0 : result;
}

/* The top-level window (a child of the root) that holds w. */
static Window toplevel(Display *d, Window w)
{
	Window root, parent, *kids;
	unsigned n;
	while (XQueryTree(d, w, &root, &parent, &kids, &n)) {
		if (kids)
			XFree(kids);
		if (parent == root)
			break;
		w = parent;
	}
	return w;
}

int PostMessage(Window w, int msg, int wparam, int lparam)
{
	XEvent e;
	Display *d = enter();
	if (!d)
		return leave(0);
	memset(&e, 0, sizeof e);
	e.xclient.type = ClientMessage;
	e.xclient.window = w;
	e.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
	e.xclient.format = 32;
	e.xclient.data.l[0] = w;
	e.xclient.data.l[1] = msg;
	e.xclient.data.l[2] = wparam;
	e.xclient.data.l[3] = lparam;
	XSendEvent(d, w, False, NoEventMask, &e);
	return leave(1);
}

int SendMessage(Window w, int msg, int wparam, int lparam)
{
	PostMessage(w, msg, wparam, lparam);
	return 0;
}

int GetWindowRect(Window w, RECT *r)
{
	XWindowAttributes a;
	Window child;
	int x, y;
	Display *d = enter();
	if (!d || !w || !XGetWindowAttributes(d, w, &a) || !XTranslateCoordinates(d, w, a.root, 0, 0, &x, &y, &child))
		return leave(0);
	r->Left = x;
	r->Top = y;
	r->Right = x + a.width;
	r->Bottom = y + a.height;
	return leave(1);
}

/* The top-level window with that title, answered as its first child: Mono's handle for a form. */
Window FindWindow(const char *cls, const char *title)
{
	Window root, parent, *kids, *inner, found = 0;
	unsigned n, m, i;
	char *name;
	Display *d = enter();
	if (d && title && XQueryTree(d, DefaultRootWindow(d), &root, &parent, &kids, &n)) {
		for (i = 0; i < n && !found; i++) {
			if (!XFetchName(d, kids[i], &name))
				continue;
			if (!strcmp(name, title) && XQueryTree(d, kids[i], &root, &parent, &inner, &m)) {
				found = m ? inner[0] : kids[i];
				if (inner)
					XFree(inner);
			}
			XFree(name);
		}
		if (kids)
			XFree(kids);
	}
	return leave(found);
}

/* The owner's process id from the top-level's _NET_WM_PID, 0 where it has none. X knows no threads: 0. */
int GetWindowThreadProcessId(Window w, int *pid)
{
	Atom type;
	int format;
	unsigned long count, rest;
	unsigned char *data = NULL;
	Display *d = enter();
	*pid = 0;
	if (d && w && XGetWindowProperty(d, toplevel(d, w), XInternAtom(d, "_NET_WM_PID", False), 0, 1, False,
			XA_CARDINAL, &type, &format, &count, &rest, &data) == Success && count)
		*pid = (int)*(long *)data;
	if (data)
		XFree(data);
	leave(0);
	return 0;
}

int ShowWindowAsync(Window w, int cmd)
{
	Display *d = enter();
	if (d)
		XMapRaised(d, toplevel(d, w));
	return leave(d != NULL);
}

int SetForegroundWindow(Window w)
{
	Display *d = enter();
	if (d) {
		XRaiseWindow(d, toplevel(d, w));
		XSetInputFocus(d, w, RevertToParent, CurrentTime);
	}
	return leave(d != NULL);
}

int ReleaseCapture(void)
{
	Display *d = enter();
	if (d)
		XUngrabPointer(d, CurrentTime);
	return leave(d != NULL);
}
