/* Stand-in for the Windows API (user32/gdi32 input, cursor and window-style part). Injected input
   (SendInput, SetCursorPos) goes to the X display named by $DISPLAY through the XTest extension, so
   an injected move, click, wheel turn or key is seen by every X client (e.g. in Xvfb); GetCursorPos,
   GetKeyState and GetAsyncKeyState read the same display. Virtual keys, set-1 scan codes and X
   keysyms are joined by one table (US layout). The window calls the overlays make (SetWindowPos,
   UpdateLayeredWindow) are handed to the Mono window through SendMessage with the private messages
   below, answered by stubs/WindowCalls.cs; window styles are kept per window here. */
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/XKBlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam);

#define STUB_MSG_SETWINDOWPOS 0x7FF0
#define STUB_MSG_UPDATELAYERED 0x7FF1

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *display;

/* An X error on a window that went away is ignored (the default handler would end the process). */
static int ignore_error(Display *d, XErrorEvent *e) { return 0; }
#define GUARD_BEGIN XErrorHandler previous = XSetErrorHandler(ignore_error);
#define GUARD_END XSync(d, False); XSetErrorHandler(previous);

static Display *open_display(void)
{
  if (!display) display = XOpenDisplay(NULL);
  return display;
}

/* ---- virtual keys, scan codes (0xE0xx = extended) and keysyms ---- */
struct key_entry { unsigned short vk; unsigned short scan; KeySym sym; };
static const struct key_entry keys[] = {
  {0x08, 0x0E, XK_BackSpace}, {0x09, 0x0F, XK_Tab}, {0x0D, 0x1C, XK_Return}, {0x10, 0x2A, XK_Shift_L},
  {0x11, 0x1D, XK_Control_L}, {0x12, 0x38, XK_Alt_L}, {0x13, 0xE11D, XK_Pause}, {0x14, 0x3A, XK_Caps_Lock},
  {0x1B, 0x01, XK_Escape}, {0x20, 0x39, XK_space}, {0x21, 0xE049, XK_Prior}, {0x22, 0xE051, XK_Next},
  {0x23, 0xE04F, XK_End}, {0x24, 0xE047, XK_Home}, {0x25, 0xE04B, XK_Left}, {0x26, 0xE048, XK_Up},
  {0x27, 0xE04D, XK_Right}, {0x28, 0xE050, XK_Down}, {0x2C, 0xE037, XK_Print}, {0x2D, 0xE052, XK_Insert},
  {0x2E, 0xE053, XK_Delete},
  {0x30, 0x0B, XK_0}, {0x31, 0x02, XK_1}, {0x32, 0x03, XK_2}, {0x33, 0x04, XK_3}, {0x34, 0x05, XK_4},
  {0x35, 0x06, XK_5}, {0x36, 0x07, XK_6}, {0x37, 0x08, XK_7}, {0x38, 0x09, XK_8}, {0x39, 0x0A, XK_9},
  {0x41, 0x1E, XK_a}, {0x42, 0x30, XK_b}, {0x43, 0x2E, XK_c}, {0x44, 0x20, XK_d}, {0x45, 0x12, XK_e},
  {0x46, 0x21, XK_f}, {0x47, 0x22, XK_g}, {0x48, 0x23, XK_h}, {0x49, 0x17, XK_i}, {0x4A, 0x24, XK_j},
  {0x4B, 0x25, XK_k}, {0x4C, 0x26, XK_l}, {0x4D, 0x32, XK_m}, {0x4E, 0x31, XK_n}, {0x4F, 0x18, XK_o},
  {0x50, 0x19, XK_p}, {0x51, 0x10, XK_q}, {0x52, 0x13, XK_r}, {0x53, 0x1F, XK_s}, {0x54, 0x14, XK_t},
  {0x55, 0x16, XK_u}, {0x56, 0x2F, XK_v}, {0x57, 0x11, XK_w}, {0x58, 0x2D, XK_x}, {0x59, 0x15, XK_y},
  {0x5A, 0x2C, XK_z},
  {0x5B, 0xE05B, XK_Super_L}, {0x5C, 0xE05C, XK_Super_R}, {0x5D, 0xE05D, XK_Menu},
  {0x60, 0x52, XK_KP_0}, {0x61, 0x4F, XK_KP_1}, {0x62, 0x50, XK_KP_2}, {0x63, 0x51, XK_KP_3},
  {0x64, 0x4B, XK_KP_4}, {0x65, 0x4C, XK_KP_5}, {0x66, 0x4D, XK_KP_6}, {0x67, 0x47, XK_KP_7},
  {0x68, 0x48, XK_KP_8}, {0x69, 0x49, XK_KP_9}, {0x6A, 0x37, XK_KP_Multiply}, {0x6B, 0x4E, XK_KP_Add},
  {0x6C, 0x7E, XK_KP_Separator}, {0x6D, 0x4A, XK_KP_Subtract}, {0x6E, 0x53, XK_KP_Decimal},
  {0x6F, 0xE035, XK_KP_Divide},
  {0x70, 0x3B, XK_F1}, {0x71, 0x3C, XK_F2}, {0x72, 0x3D, XK_F3}, {0x73, 0x3E, XK_F4}, {0x74, 0x3F, XK_F5},
  {0x75, 0x40, XK_F6}, {0x76, 0x41, XK_F7}, {0x77, 0x42, XK_F8}, {0x78, 0x43, XK_F9}, {0x79, 0x44, XK_F10},
  {0x7A, 0x57, XK_F11}, {0x7B, 0x58, XK_F12}, {0x7C, 0x64, XK_F13}, {0x7D, 0x65, XK_F14},
  {0x7E, 0x66, XK_F15}, {0x7F, 0x67, XK_F16}, {0x80, 0x68, XK_F17}, {0x81, 0x69, XK_F18},
  {0x82, 0x6A, XK_F19}, {0x83, 0x6B, XK_F20}, {0x84, 0x6C, XK_F21}, {0x85, 0x6D, XK_F22},
  {0x86, 0x6E, XK_F23}, {0x87, 0x76, XK_F24},
  {0x90, 0xE045, XK_Num_Lock}, {0x91, 0x46, XK_Scroll_Lock},
  {0xA0, 0x2A, XK_Shift_L}, {0xA1, 0x36, XK_Shift_R}, {0xA2, 0x1D, XK_Control_L}, {0xA3, 0xE01D, XK_Control_R},
  {0xA4, 0x38, XK_Alt_L}, {0xA5, 0xE038, XK_Alt_R},
  {0xAD, 0xE020, 0x1008FF12}, {0xAE, 0xE02E, 0x1008FF11}, {0xAF, 0xE030, 0x1008FF13},
  {0xB0, 0xE019, 0x1008FF17}, {0xB1, 0xE010, 0x1008FF16}, {0xB2, 0xE024, 0x1008FF15}, {0xB3, 0xE022, 0x1008FF14},
  {0xBA, 0x27, XK_semicolon}, {0xBB, 0x0D, XK_equal}, {0xBC, 0x33, XK_comma}, {0xBD, 0x0C, XK_minus},
  {0xBE, 0x34, XK_period}, {0xBF, 0x35, XK_slash}, {0xC0, 0x29, XK_grave}, {0xDB, 0x1A, XK_bracketleft},
  {0xDC, 0x2B, XK_backslash}, {0xDD, 0x1B, XK_bracketright}, {0xDE, 0x28, XK_apostrophe}, {0xE2, 0x56, XK_less},
};
#define KEY_COUNT (sizeof keys / sizeof *keys)

static const struct key_entry *by_vk(unsigned vk)
{
  for (unsigned i = 0; i < KEY_COUNT; i++) if (keys[i].vk == vk) return &keys[i];
  return NULL;
}

/* Left/right keys come after the generic ones in the table, so `sided` picks them. */
static const struct key_entry *by_scan(unsigned scan, int sided)
{
  const struct key_entry *found = NULL;
  for (unsigned i = 0; i < KEY_COUNT; i++)
    if (keys[i].scan == scan) { found = &keys[i]; if (!sided) break; }
  return found;
}

unsigned MapVirtualKey(unsigned code, unsigned type)
{
  const struct key_entry *e;
  switch (type) {
  case 0: /* VK_TO_VSC */
    e = by_vk(code); return e ? (e->scan & 0xFF) : 0;
  case 4: /* VK_TO_VSC_EX */
    e = by_vk(code); return e ? e->scan : 0;
  case 1: /* VSC_TO_VK */
  case 3: /* VSC_TO_VK_EX */
    e = by_scan(code, type == 3); return e ? e->vk : 0;
  case 2: /* VK_TO_CHAR */
    e = by_vk(code);
    if (!e || e->sym >= 0x100) return 0;
    return (e->sym >= 'a' && e->sym <= 'z') ? (unsigned)(e->sym - 32) : (unsigned)e->sym;
  }
  return 0;
}
unsigned MapVirtualKeyA(unsigned code, unsigned type) __attribute__((alias("MapVirtualKey")));
unsigned MapVirtualKeyW(unsigned code, unsigned type) __attribute__((alias("MapVirtualKey")));

/* ---- key state as this process has seen it ---- */
static unsigned char toggled[256], queried_down[256], pressed_since_query[256];

static int keycode_down(Display *d, KeySym sym)
{
  char map[32];
  KeyCode code = XKeysymToKeycode(d, sym);
  if (!code) return 0;
  XQueryKeymap(d, map);
  return (map[code / 8] >> (code % 8)) & 1;
}

static int vk_down(Display *d, unsigned vk)
{
  Window root, child;
  int rx, ry, wx, wy;
  unsigned mask = 0;
  unsigned buttons[] = { 0, Button1Mask, Button3Mask, 0, Button2Mask };
  if (vk >= 1 && vk <= 4 && vk != 3) {
    XQueryPointer(d, DefaultRootWindow(d), &root, &child, &rx, &ry, &wx, &wy, &mask);
    return (mask & buttons[vk]) != 0;
  }
  if (vk == 0x10) return keycode_down(d, XK_Shift_L) || keycode_down(d, XK_Shift_R);
  if (vk == 0x11) return keycode_down(d, XK_Control_L) || keycode_down(d, XK_Control_R);
  if (vk == 0x12) return keycode_down(d, XK_Alt_L) || keycode_down(d, XK_Alt_R);
  const struct key_entry *e = by_vk(vk);
  return e ? keycode_down(d, e->sym) : 0;
}

static int vk_toggled(Display *d, unsigned vk)
{
  const char *name = vk == 0x14 ? "Caps Lock" : vk == 0x90 ? "Num Lock" : vk == 0x91 ? "Scroll Lock" : NULL;
  Bool on = False;
  if (name && XkbGetNamedIndicator(d, XInternAtom(d, name, False), NULL, &on, NULL, NULL)) return on;
  return toggled[vk & 0xFF];
}

unsigned short GetKeyState(int vk)
{
  unsigned short state = 0;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d) state = (vk_down(d, vk & 0xFF) ? 0x8000 : 0) | (vk_toggled(d, vk & 0xFF) ? 1 : 0);
  pthread_mutex_unlock(&lock);
  return state;
}

short GetAsyncKeyState(int vk)
{
  unsigned short state = 0;
  vk &= 0xFF;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d) {
    int down = vk_down(d, vk);
    if (down) state |= 0x8000;
    if (pressed_since_query[vk] || (down && !queried_down[vk])) state |= 1;
    queried_down[vk] = (unsigned char)down;
    pressed_since_query[vk] = 0;
  }
  pthread_mutex_unlock(&lock);
  return (short)state;
}

/* ---- SendInput ---- */
#define MOUSEEVENTF_MOVE 0x0001
#define MOUSEEVENTF_ABSOLUTE 0x8000
#define MOUSEEVENTF_VIRTUALDESK 0x4000
#define MOUSEEVENTF_WHEEL 0x0800
#define MOUSEEVENTF_HWHEEL 0x1000
#define KEYEVENTF_EXTENDEDKEY 1
#define KEYEVENTF_KEYUP 2
#define KEYEVENTF_UNICODE 4
#define KEYEVENTF_SCANCODE 8

struct mouse_input { int dx, dy, data; unsigned flags, time; };
struct keyboard_input { unsigned short vk, scan; unsigned flags, time; };

static int wheel_rest, hwheel_rest;

static void click(Display *d, unsigned button, int count)
{
  for (int i = 0; i < count; i++) {
    XTestFakeButtonEvent(d, button, True, CurrentTime);
    XTestFakeButtonEvent(d, button, False, CurrentTime);
  }
}

static void wheel(Display *d, int *rest, int delta, unsigned forward, unsigned back)
{
  *rest += delta;
  while (*rest >= 120) { click(d, forward, 1); *rest -= 120; }
  while (*rest <= -120) { click(d, back, 1); *rest += 120; }
}

static void send_mouse(Display *d, const struct mouse_input *m)
{
  if (m->flags & MOUSEEVENTF_MOVE) {
    if (m->flags & MOUSEEVENTF_ABSOLUTE) {
      /* Normalized 0..65535 over the primary screen, or the whole desktop with VIRTUALDESK; an X
         screen is the whole desktop (Xinerama monitors share it), the primary one included. */
      int w = DisplayWidth(d, DefaultScreen(d)), h = DisplayHeight(d, DefaultScreen(d));
      long x = ((long)m->dx * w + 32767) / 65535, y = ((long)m->dy * h + 32767) / 65535;
      if (x >= w) x = w - 1;
      if (y >= h) y = h - 1;
      XTestFakeMotionEvent(d, -1, (int)x, (int)y, CurrentTime);
    } else {
      XTestFakeRelativeMotionEvent(d, m->dx, m->dy, CurrentTime);
    }
  }
  static const struct { unsigned down, up, button; } buttons[] = {
    {0x02, 0x04, 1}, {0x08, 0x10, 3}, {0x20, 0x40, 2}, {0x80, 0x100, 0}
  };
  for (unsigned i = 0; i < 4; i++) {
    unsigned button = buttons[i].button ? buttons[i].button : (m->data == 2 ? 9 : 8);
    if (m->flags & buttons[i].down) {
      XTestFakeButtonEvent(d, button, True, CurrentTime);
      if (button <= 3) pressed_since_query[button == 1 ? 1 : button == 3 ? 2 : 4] = 1;
    }
    if (m->flags & buttons[i].up) XTestFakeButtonEvent(d, button, False, CurrentTime);
  }
  if (m->flags & MOUSEEVENTF_WHEEL) wheel(d, &wheel_rest, m->data, 4, 5);
  if (m->flags & MOUSEEVENTF_HWHEEL) wheel(d, &hwheel_rest, m->data, 7, 6);
}

static void send_key(Display *d, const struct keyboard_input *k)
{
  KeySym sym = NoSymbol;
  unsigned vk = k->vk;
  int up = (k->flags & KEYEVENTF_KEYUP) != 0;
  if (k->flags & KEYEVENTF_UNICODE) {
    sym = k->scan < 0x100 ? k->scan : 0x01000000 | k->scan;
  } else {
    if (k->flags & KEYEVENTF_SCANCODE) {
      /* The E0 prefix may come as the extended flag or in the scan code's high byte (E1: Pause). */
      int extended = (k->flags & KEYEVENTF_EXTENDEDKEY) || (k->scan >> 8) == 0xE0;
      unsigned scan = (k->scan >> 8) == 0xE1 ? k->scan : (extended ? 0xE000u : 0u) | (k->scan & 0xFF);
      const struct key_entry *e = by_scan(scan, 1);
      vk = e ? e->vk : 0;
    }
    const struct key_entry *e = by_vk(vk);
    if (e) sym = e->sym;
  }
  KeyCode code = sym == NoSymbol ? 0 : XKeysymToKeycode(d, sym);
  if (!code) return;
  XTestFakeKeyEvent(d, code, up ? False : True, CurrentTime);
  if (!up && vk < 256) { toggled[vk] ^= 1; pressed_since_query[vk] = 1; }
}

unsigned SendInput(unsigned count, const unsigned char *inputs, int size)
{
  /* 28 bytes: the 32-bit INPUT (union at offset 4); 40 bytes: the 64-bit one (union at 8). The
     union's pointer-sized dwExtraInfo is not read. */
  int offset = size == 28 ? 4 : size == 40 ? 8 : -1;
  unsigned sent = 0;
  if (offset < 0 || !inputs) return 0;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d) {
    for (unsigned i = 0; i < count; i++) {
      const unsigned char *input = inputs + (size_t)i * size;
      int type;
      memcpy(&type, input, sizeof type);
      if (type == 0) {
        struct mouse_input m;
        memcpy(&m, input + offset, sizeof m);
        send_mouse(d, &m);
      } else if (type == 1) {
        struct keyboard_input k;
        memcpy(&k, input + offset, sizeof k);
        send_key(d, &k);
      } else {
        continue; /* hardware input has no X counterpart */
      }
      sent++;
    }
    XSync(d, False);
  }
  pthread_mutex_unlock(&lock);
  return sent;
}

/* ---- cursor ---- */
struct point { int x, y; };

int GetCursorPos(struct point *p)
{
  Window root, child;
  int wx, wy, ok = 0;
  unsigned mask;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d && p) ok = XQueryPointer(d, DefaultRootWindow(d), &root, &child, &p->x, &p->y, &wx, &wy, &mask);
  pthread_mutex_unlock(&lock);
  return ok;
}

int SetCursorPos(int x, int y)
{
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d) { XTestFakeMotionEvent(d, -1, x, y, CurrentTime); XSync(d, False); }
  pthread_mutex_unlock(&lock);
  return d != NULL;
}

/* The deepest X window under a screen point (Mono's window handles are X window ids). */
intptr_t WindowFromPoint(struct point p)
{
  Window found = 0, parent, child;
  int x, y;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d) {
    GUARD_BEGIN
    parent = DefaultRootWindow(d);
    while (XTranslateCoordinates(d, DefaultRootWindow(d), parent, p.x, p.y, &x, &y, &child) && child) {
      found = child;
      parent = child;
    }
    GUARD_END
  }
  pthread_mutex_unlock(&lock);
  return (intptr_t)found;
}

/* ---- window styles (a 32-bit LONG kept per window and index) and position ---- */
#define STYLE_SLOTS 256
static struct { intptr_t hwnd; int index; int value; } styles[STYLE_SLOTS];

int GetWindowLong(intptr_t hwnd, int index)
{
  int value = 0;
  pthread_mutex_lock(&lock);
  for (int i = 0; i < STYLE_SLOTS; i++)
    if (styles[i].hwnd == hwnd && styles[i].index == index) { value = styles[i].value; break; }
  pthread_mutex_unlock(&lock);
  return value;
}

int SetWindowLong(intptr_t hwnd, int index, int value)
{
  int old = 0, free_slot = -1, i;
  pthread_mutex_lock(&lock);
  for (i = 0; i < STYLE_SLOTS; i++) {
    if (styles[i].hwnd == hwnd && styles[i].index == index) break;
    if (!styles[i].hwnd && free_slot < 0) free_slot = i;
  }
  if (i == STYLE_SLOTS) i = free_slot >= 0 ? free_slot : 0;
  old = styles[i].hwnd == hwnd ? styles[i].value : 0;
  styles[i].hwnd = hwnd; styles[i].index = index; styles[i].value = value;
  pthread_mutex_unlock(&lock);
  return old;
}
int GetWindowLongA(intptr_t hwnd, int index) __attribute__((alias("GetWindowLong")));
int GetWindowLongW(intptr_t hwnd, int index) __attribute__((alias("GetWindowLong")));
int SetWindowLongA(intptr_t hwnd, int index, int value) __attribute__((alias("SetWindowLong")));
int SetWindowLongW(intptr_t hwnd, int index, int value) __attribute__((alias("SetWindowLong")));

struct window_pos { intptr_t after; int x, y, cx, cy; unsigned flags; };

int SetWindowPos(intptr_t hwnd, intptr_t after, int x, int y, int cx, int cy, unsigned flags)
{
  struct window_pos pos = { after, x, y, cx, cy, flags };
  SendMessage(hwnd, STUB_MSG_SETWINDOWPOS, 0, (intptr_t)&pos);
  return 1;
}

/* ---- device contexts: a DC remembers the object selected into it ---- */
#define DC_SLOTS 64
static intptr_t dc_selected[DC_SLOTS];
static unsigned char dc_used[DC_SLOTS];
#define DC_BASE 0x7D000000

static intptr_t new_dc(void)
{
  intptr_t dc = 0;
  pthread_mutex_lock(&lock);
  for (int i = 0; i < DC_SLOTS; i++)
    if (!dc_used[i]) { dc_used[i] = 1; dc_selected[i] = 0; dc = DC_BASE + i; break; }
  pthread_mutex_unlock(&lock);
  return dc;
}

static int dc_slot(intptr_t dc) { return dc >= DC_BASE && dc < DC_BASE + DC_SLOTS ? (int)(dc - DC_BASE) : -1; }

intptr_t GetDC(intptr_t hwnd) { return new_dc(); }
intptr_t CreateCompatibleDC(intptr_t dc) { return new_dc(); }

int ReleaseDC(intptr_t hwnd, intptr_t dc)
{
  int slot = dc_slot(dc);
  if (slot >= 0) dc_used[slot] = 0;
  return slot >= 0;
}

int DeleteDC(intptr_t dc) { return ReleaseDC(0, dc); }

intptr_t SelectObject(intptr_t dc, intptr_t object)
{
  int slot = dc_slot(dc);
  if (slot < 0) return 0;
  intptr_t old = dc_selected[slot];
  dc_selected[slot] = object;
  return old;
}

/* Under Mono, Bitmap.GetHbitmap hands out a libgdiplus image; deleting it disposes that image. */
int DeleteObject(intptr_t object)
{
  int (*dispose)(void *) = (int (*)(void *))dlsym(RTLD_DEFAULT, "GdipDisposeImage");
  if (!object || dc_slot(object) >= 0) return 0;
  return dispose ? dispose((void *)object) == 0 : 1;
}

struct layered_update { int x, y, width, height; intptr_t bitmap; int alpha; };

int UpdateLayeredWindow(intptr_t hwnd, intptr_t screen_dc, struct point *dest, struct point *size,
                        intptr_t source_dc, struct point *source, unsigned key, const unsigned char *blend,
                        unsigned flags)
{
  int slot = dc_slot(source_dc);
  struct layered_update update = { dest ? dest->x : 0, dest ? dest->y : 0, size ? size->x : 0, size ? size->y : 0,
                                   slot >= 0 ? dc_selected[slot] : 0, blend ? blend[2] : 255 };
  if (!update.bitmap) return 0;
  return SendMessage(hwnd, STUB_MSG_UPDATELAYERED, 0, (intptr_t)&update) != 0;
}

/* Outlines moving from one rectangle to the other, drawn inverted on the root window. */
struct rect { int left, top, right, bottom; };

int DrawAnimatedRects(intptr_t hwnd, int animation, const struct rect *from, const struct rect *to)
{
  const int steps = 8;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d && from && to) {
    Window root = DefaultRootWindow(d);
    XGCValues values = { .function = GXinvert, .subwindow_mode = IncludeInferiors };
    GC gc = XCreateGC(d, root, GCFunction | GCSubwindowMode, &values);
    for (int i = 0; i <= steps; i++) {
      int l = from->left + (to->left - from->left) * i / steps, t = from->top + (to->top - from->top) * i / steps;
      int r = from->right + (to->right - from->right) * i / steps, b = from->bottom + (to->bottom - from->bottom) * i / steps;
      XDrawRectangle(d, root, gc, l, t, (unsigned)(r > l ? r - l : 1), (unsigned)(b > t ? b - t : 1));
      XSync(d, False);
      usleep(15000);
      XDrawRectangle(d, root, gc, l, t, (unsigned)(r > l ? r - l : 1), (unsigned)(b > t ? b - t : 1));
    }
    XFreeGC(d, gc);
    XSync(d, False);
  }
  pthread_mutex_unlock(&lock);
  return d != NULL;
}

/* ---- focus and window rectangles ---- */
struct gui_thread_info { int size, flags; intptr_t active, focus, capture, menu_owner, move_size, caret; struct rect caret_rect; };

/* The X input focus stands for the focused and active window; X keeps no caret for other programs. */
int GetGUIThreadInfo(unsigned thread, struct gui_thread_info *info)
{
  Window focus = 0;
  int revert;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d) XGetInputFocus(d, &focus, &revert);
  pthread_mutex_unlock(&lock);
  if (!d || !info) return 0;
  if (focus == PointerRoot) focus = 0;
  info->flags = 0;
  info->active = info->focus = (intptr_t)focus;
  info->capture = info->menu_owner = info->move_size = info->caret = 0;
  memset(&info->caret_rect, 0, sizeof info->caret_rect);
  return 1;
}

int ClientToScreen(intptr_t hwnd, struct point *p)
{
  Window child;
  int ok = 0;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d && p && hwnd) {
    GUARD_BEGIN
    ok = XTranslateCoordinates(d, (Window)hwnd, DefaultRootWindow(d), p->x, p->y, &p->x, &p->y, &child);
    GUARD_END
  }
  pthread_mutex_unlock(&lock);
  return ok;
}

int GetWindowRect(intptr_t hwnd, struct rect *r)
{
  XWindowAttributes attributes;
  Window child;
  int ok = 0;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d && r && hwnd) {
    GUARD_BEGIN
    if (XGetWindowAttributes(d, (Window)hwnd, &attributes)) {
      ok = XTranslateCoordinates(d, (Window)hwnd, DefaultRootWindow(d), 0, 0, &r->left, &r->top, &child);
      r->right = r->left + attributes.width;
      r->bottom = r->top + attributes.height;
    }
    GUARD_END
  }
  pthread_mutex_unlock(&lock);
  return ok;
}

/* ---- system cursors: the X root window's cursor stands for the system arrow ---- */
#define OCR_NORMAL 32512
#define SPI_SETCURSORS 0x57

/* A cursor made from AND/XOR masks; where the AND bit is set and the XOR bit clear the pixel is
   transparent, so an all-ones AND mask with a zero XOR mask is an invisible cursor. */
intptr_t CreateCursor(intptr_t instance, int hot_x, int hot_y, int width, int height, const unsigned char *and_mask,
                      const unsigned char *xor_mask)
{
  Cursor cursor = 0;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d && width > 0 && height > 0) {
    int stride = (width + 15) / 16 * 2, xstride = (width + 7) / 8;
    char *shape = calloc((size_t)(xstride * height), 1), *mask = calloc((size_t)(xstride * height), 1);
    for (int y = 0; y < height; y++)
      for (int x = 0; x < width; x++) {
        int bit = (and_mask[y * stride + x / 8] >> (7 - x % 8)) & 1, on = (xor_mask[y * stride + x / 8] >> (7 - x % 8)) & 1;
        if (!bit || on) mask[y * xstride + x / 8] |= (char)(1 << (x % 8));
        if (on) shape[y * xstride + x / 8] |= (char)(1 << (x % 8));
      }
    Window root = DefaultRootWindow(d);
    Pixmap source = XCreateBitmapFromData(d, root, shape, (unsigned)width, (unsigned)height);
    Pixmap visible = XCreateBitmapFromData(d, root, mask, (unsigned)width, (unsigned)height);
    XColor black = { 0 }, white = { .red = 0xFFFF, .green = 0xFFFF, .blue = 0xFFFF };
    cursor = XCreatePixmapCursor(d, source, visible, &white, &black, (unsigned)hot_x, (unsigned)hot_y);
    XFreePixmap(d, source);
    XFreePixmap(d, visible);
    free(shape);
    free(mask);
    XFlush(d);
  }
  pthread_mutex_unlock(&lock);
  return (intptr_t)cursor;
}

int SetSystemCursor(intptr_t cursor, unsigned id)
{
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d && cursor) {
    if (id == OCR_NORMAL) XDefineCursor(d, DefaultRootWindow(d), (Cursor)cursor);
    XFreeCursor(d, (Cursor)cursor);
    XFlush(d);
  }
  pthread_mutex_unlock(&lock);
  return d != NULL && cursor != 0;
}

int SystemParametersInfo(unsigned action, unsigned parameter, void *value, unsigned update)
{
  if (action != SPI_SETCURSORS) return 0;
  pthread_mutex_lock(&lock);
  Display *d = open_display();
  if (d) { XUndefineCursor(d, DefaultRootWindow(d)); XFlush(d); }
  pthread_mutex_unlock(&lock);
  return d != NULL;
}
int SystemParametersInfoA(unsigned, unsigned, void *, unsigned) __attribute__((alias("SystemParametersInfo")));
int SystemParametersInfoW(unsigned, unsigned, void *, unsigned) __attribute__((alias("SystemParametersInfo")));
