/* Stand-in for the Windows API (user32 window properties and the messages between programs).
   Window properties (SetProp/GetProp/RemoveProp) are kept in a registry shared by all programs of
   the user: one file per process in $TMPDIR/winapi-<uid>/ (lines "window value name"), so
   EnumChildWindows of the desktop window lists every window of a live process that has a property.
   SendMessageTimeout to a window of another process goes over that process's Unix socket in the
   same folder (WM_COPYDATA carries its data along); the receiving process hands it to its window
   through SendMessage. A window handle is the X window id Mono gives it, unique on the display. */
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <sys/un.h>
#include <dirent.h>
#include <unistd.h>
#include <X11/Xlib.h>

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam);

#define WM_COPYDATA 0x4A
#define MAX_PROPS 64
#define NAME_LEN 256

static pthread_mutex_t props_lock = PTHREAD_MUTEX_INITIALIZER;
static struct { intptr_t hwnd; int value; char name[NAME_LEN]; } props[MAX_PROPS];
static int listening;

static void registry_dir(char *path, size_t size)
{
  const char *tmp = getenv("TMPDIR");
  snprintf(path, size, "%s/winapi-%u", tmp && *tmp ? tmp : "/tmp", (unsigned)getuid());
  mkdir(path, 0700);
}

static void socket_path(char *path, size_t size, long pid)
{
  char dir[128];
  registry_dir(dir, sizeof dir);
  snprintf(path, size, "%s/%ld.sock", dir, pid);
}

/* Writes this process's properties to its registry file. Caller holds props_lock. */
static void publish(void)
{
  char dir[128], path[200], temp[210];
  registry_dir(dir, sizeof dir);
  snprintf(path, sizeof path, "%s/%ld", dir, (long)getpid());
  snprintf(temp, sizeof temp, "%s.new", path);
  FILE *f = fopen(temp, "w");
  if (!f) return;
  for (int i = 0; i < MAX_PROPS; i++)
    if (props[i].hwnd) fprintf(f, "%ld %d %s\n", (long)props[i].hwnd, props[i].value, props[i].name);
  fclose(f);
  rename(temp, path);
}

typedef int (*prop_visitor)(long pid, intptr_t hwnd, int value, const char *name, void *context);

/* Calls the visitor for every property of every live process; stops when it returns nonzero. */
static void visit_registry(prop_visitor visit, void *context)
{
  char dir[128], path[400], line[NAME_LEN + 64];
  registry_dir(dir, sizeof dir);
  DIR *d = opendir(dir);
  if (!d) return;
  struct dirent *entry;
  int stop = 0;
  while (!stop && (entry = readdir(d))) {
    char *end;
    long pid = strtol(entry->d_name, &end, 10);
    if (pid <= 0 || *end) continue;
    snprintf(path, sizeof path, "%s/%s", dir, entry->d_name);
    if (kill((pid_t)pid, 0) != 0 && errno == ESRCH) {
      unlink(path);
      socket_path(path, sizeof path, pid);
      unlink(path);
      continue;
    }
    FILE *f = fopen(path, "r");
    if (!f) continue;
    while (!stop && fgets(line, sizeof line, f)) {
      long hwnd;
      int value, used = 0;
      if (sscanf(line, "%ld %d %n", &hwnd, &value, &used) < 2 || !used) continue;
      line[strcspn(line, "\n")] = 0;
      stop = visit(pid, (intptr_t)hwnd, value, line + used, context);
    }
    fclose(f);
  }
  closedir(d);
}

/* ---- receiving messages from other processes ---- */
struct request { intptr_t hwnd; int msg; intptr_t wparam, lparam, data_id; int size; };

/* The window procedure may run later on the window's own thread (Mono hands a message sent from
   another thread across), so the last received data blocks are kept rather than freed at once. */
#define KEPT 16
static void *kept[KEPT];
static int kept_next;

/* The program's side starts a thread of its own (a background thread, which the runtime does not
   wait for at exit) that calls WinApiServeNext over and over; without it, a plain thread serves. */
typedef void (*listener_starter)(void);
static listener_starter starter;
static int server = -1;

void WinApiSetListenerStarter(listener_starter s) { starter = s; }

/* Takes one message sent by another process, hands it to the window and answers; 0 once the
   socket is gone. */
int WinApiServeNext(void)
{
  int client = accept(server, NULL, NULL);
  if (client < 0) return errno == EINTR;
  struct request r;
  intptr_t result = 0;
  if (recv(client, &r, sizeof r, MSG_WAITALL) == sizeof r && r.size >= 0 && r.size < (1 << 24)) {
    intptr_t *block = malloc(3 * sizeof(intptr_t) + (size_t)r.size);
    unsigned char *data = (unsigned char *)(block + 3);
    if (block && (r.size == 0 || recv(client, data, (size_t)r.size, MSG_WAITALL) == r.size)) {
      intptr_t lparam = r.lparam;
      if (r.msg == WM_COPYDATA) {
        /* COPYDATASTRUCT: dwData, cbData (a DWORD in a pointer-sized slot), lpData */
        block[0] = r.data_id;
        block[1] = r.size;
        block[2] = (intptr_t)data;
        lparam = (intptr_t)block;
      }
      result = SendMessage(r.hwnd, r.msg, r.wparam, lparam);
      pthread_mutex_lock(&props_lock);
      free(kept[kept_next]);
      kept[kept_next] = block;
      kept_next = (kept_next + 1) % KEPT;
      pthread_mutex_unlock(&props_lock);
    } else {
      free(block);
    }
  }
  send(client, &result, sizeof result, MSG_NOSIGNAL);
  close(client);
  return 1;
}

static void *serve(void *arg)
{
  while (WinApiServeNext()) {}
  return NULL;
}

static void start_listening(void)
{
  struct sockaddr_un address = { .sun_family = AF_UNIX };
  socket_path(address.sun_path, sizeof address.sun_path, (long)getpid());
  unlink(address.sun_path);
  server = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0);
  if (server < 0) return;
  if (bind(server, (struct sockaddr *)&address, sizeof address) || listen(server, 8)) { close(server); server = -1; return; }
  listening = 1;
  if (starter) { starter(); return; }
  pthread_t thread;
  if (!pthread_create(&thread, NULL, serve, NULL)) pthread_detach(thread);
}

/* ---- user32 entries ---- */
intptr_t GetDesktopWindow(void)
{
  Display *d = XOpenDisplay(NULL);
  intptr_t root = 0;
  if (d) { root = (intptr_t)DefaultRootWindow(d); XCloseDisplay(d); }
  return root;
}

int SetProp(intptr_t hwnd, const char *name, int value)
{
  int free_slot = -1, i;
  if (!hwnd || !name || strlen(name) >= NAME_LEN || strchr(name, '\n')) return 0;
  pthread_mutex_lock(&props_lock);
  for (i = 0; i < MAX_PROPS; i++) {
    if (props[i].hwnd == hwnd && !strcmp(props[i].name, name)) break;
    if (!props[i].hwnd && free_slot < 0) free_slot = i;
  }
  if (i == MAX_PROPS) i = free_slot;
  if (i >= 0) {
    props[i].hwnd = hwnd;
    props[i].value = value;
    strcpy(props[i].name, name);
    if (!listening) start_listening();
    publish();
  }
  pthread_mutex_unlock(&props_lock);
  return i >= 0;
}

int RemoveProp(intptr_t hwnd, const char *name)
{
  int value = 0;
  if (!name) return 0;
  pthread_mutex_lock(&props_lock);
  for (int i = 0; i < MAX_PROPS; i++)
    if (props[i].hwnd == hwnd && !strcmp(props[i].name, name)) {
      value = props[i].value;
      props[i].hwnd = 0;
      publish();
      break;
    }
  pthread_mutex_unlock(&props_lock);
  return value;
}

struct prop_query { intptr_t hwnd; const char *name; int value; long pid; };

static int find_prop(long pid, intptr_t hwnd, int value, const char *name, void *context)
{
  struct prop_query *q = context;
  if (hwnd != q->hwnd || (q->name && strcmp(name, q->name))) return 0;
  q->value = value;
  q->pid = pid;
  return 1;
}

int GetProp(intptr_t hwnd, const char *name)
{
  struct prop_query q = { hwnd, name, 0, 0 };
  if (!name) return 0;
  visit_registry(find_prop, &q);
  return q.value;
}

int SetPropA(intptr_t, const char *, int) __attribute__((alias("SetProp")));
int GetPropA(intptr_t, const char *) __attribute__((alias("GetProp")));
int RemovePropA(intptr_t, const char *) __attribute__((alias("RemoveProp")));

typedef int (*enum_proc)(intptr_t hwnd, intptr_t parameter);

#define MAX_LISTED 256
struct window_list { intptr_t windows[MAX_LISTED]; int count; };

static int list_window(long pid, intptr_t hwnd, int value, const char *name, void *context)
{
  struct window_list *list = context;
  for (int i = 0; i < list->count; i++) if (list->windows[i] == hwnd) return 0;
  if (list->count < MAX_LISTED) list->windows[list->count++] = hwnd;
  return 0;
}

/* The desktop's children are the registry's windows (those that have a property). */
int EnumChildWindows(intptr_t parent, enum_proc callback, intptr_t parameter)
{
  struct window_list list = { .count = 0 };
  if (parent && parent != GetDesktopWindow()) return 0;
  visit_registry(list_window, &list);
  for (int i = 0; i < list.count; i++)
    if (!callback(list.windows[i], parameter)) break;
  return 1;
}

int EnumWindows(enum_proc callback, intptr_t parameter)
{
  return EnumChildWindows(0, callback, parameter);
}

intptr_t SendMessageTimeout(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam, unsigned flags,
                            unsigned timeout, intptr_t *result)
{
  struct prop_query q = { hwnd, NULL, 0, 0 };
  visit_registry(find_prop, &q);
  if (!q.pid || q.pid == (long)getpid()) {
    intptr_t r = SendMessage(hwnd, msg, wparam, lparam);
    if (result) *result = r;
    return 1;
  }
  struct sockaddr_un address = { .sun_family = AF_UNIX };
  socket_path(address.sun_path, sizeof address.sun_path, q.pid);
  int s = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0);
  if (s < 0) return 0;
  struct timeval limit = { timeout / 1000, (timeout % 1000) * 1000 };
  setsockopt(s, SOL_SOCKET, SO_RCVTIMEO, &limit, sizeof limit);
  setsockopt(s, SOL_SOCKET, SO_SNDTIMEO, &limit, sizeof limit);
  struct request r = { hwnd, msg, wparam, lparam, 0, 0 };
  const void *data = NULL;
  if (msg == WM_COPYDATA && lparam) {
    const intptr_t *copy = (const intptr_t *)lparam;
    r.data_id = copy[0];
    r.size = (int)copy[1];
    data = (const void *)copy[2];
  }
  intptr_t answer = 0;
  int ok = !connect(s, (struct sockaddr *)&address, sizeof address)
           && send(s, &r, sizeof r, MSG_NOSIGNAL) == sizeof r
           && (r.size == 0 || send(s, data, (size_t)r.size, MSG_NOSIGNAL) == r.size)
           && recv(s, &answer, sizeof answer, MSG_WAITALL) == sizeof answer;
  close(s);
  if (result) *result = answer;
  return ok;
}
intptr_t SendMessageTimeoutA(intptr_t, int, intptr_t, intptr_t, unsigned, unsigned, intptr_t *) __attribute__((alias("SendMessageTimeout")));
