/* Stand-in for the Windows API (the rich-text editor's part): GetClientRect and GetCursorPos on
   the X display. Under Mono a window handle is its X window, so the client rectangle is that
   window's size; the cursor position is the pointer's place on the root window. Both are weak, so
   an entry of the same name elsewhere in the stand-in takes precedence. */
#include <stdint.h>
#include <pthread.h>
#include <X11/Xlib.h>

typedef struct { int left, top, right, bottom; } win_rect;
typedef struct { int x, y; } win_point;

static Display *editor_display;
static pthread_mutex_t editor_lock = PTHREAD_MUTEX_INITIALIZER;
static int editor_failed;

static int ignore_error(Display *display, XErrorEvent *error) { editor_failed = 1; return 0; }

static Display *display_locked(void)
{
  if (!editor_display)
    editor_display = XOpenDisplay(NULL);
  return editor_display;
}

__attribute__((weak)) int GetClientRect(intptr_t hwnd, win_rect *rect)
{
  Window root;
  int x, y, ok = 0;
  unsigned width, height, border, depth;
  pthread_mutex_lock(&editor_lock);
  Display *display = display_locked();
  if (display && hwnd)
  {
    /* A handle that is no X window must fail the call, not end the program. */
    int (*previous)(Display *, XErrorEvent *) = XSetErrorHandler(ignore_error);
    editor_failed = 0;
    ok = XGetGeometry(display, (Drawable)hwnd, &root, &x, &y, &width, &height, &border, &depth);
    XSync(display, False);
    XSetErrorHandler(previous);
    ok = ok && !editor_failed;
  }
  pthread_mutex_unlock(&editor_lock);
  rect->left = rect->top = 0;
  rect->right = ok ? (int)width : 0;
  rect->bottom = ok ? (int)height : 0;
  return ok;
}

__attribute__((weak)) int GetCursorPos(win_point *point)
{
  Window root, child;
  int root_x = 0, root_y = 0, x, y, ok = 0;
  unsigned mask;
  pthread_mutex_lock(&editor_lock);
  Display *display = display_locked();
  if (display)
    ok = XQueryPointer(display, DefaultRootWindow(display), &root, &child, &root_x, &root_y, &x, &y, &mask);
  pthread_mutex_unlock(&editor_lock);
  point->x = root_x;
  point->y = root_y;
  return ok;
}
