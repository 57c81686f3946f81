/* Stand-in for the Windows API (kernel32 part): the entries the program declares, doing their
   work on this machine where a job's result passes through them. Built into libwinapi.so by
   src/WiiMouse.csproj; WiiMouse's .config maps the Windows DLL names onto it (Mono dllmap).
   A handle is a file descriptor, so Mono's FileStream can read and write it as it is. */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#define INVALID_HANDLE ((intptr_t)-1)

/* Other parts of the stand-in claim the paths that are theirs (a remote's HID path, a named pipe,
   the virtual joystick): each returns a descriptor, or -2 when the path is not its own. */
int stub_open_hid(const char *path, unsigned access) __attribute__((weak));
int stub_open_pipe(const char *path, unsigned access) __attribute__((weak));
int stub_open_joystick(const char *path, unsigned access) __attribute__((weak));

static __thread unsigned last_error;

unsigned GetLastError(void) { return last_error; }

void RtlZeroMemory(void *destination, int length)
{
  memset(destination, 0, (size_t)length);
}

intptr_t CreateFile(const char *name, unsigned access, unsigned share, void *security,
                    unsigned disposition, unsigned flags, void *templ)
{
  int (*openers[])(const char *, unsigned) = { stub_open_hid, stub_open_pipe, stub_open_joystick };
  for (unsigned i = 0; i < sizeof openers / sizeof *openers; i++) {
    if (!openers[i]) continue;
    int fd = openers[i](name, access);
    if (fd >= 0) return fd;
    if (fd == -1) { last_error = 2; return INVALID_HANDLE; }
  }
  int mode = (access & 0x40000000) ? ((access & 0x80000000) ? O_RDWR : O_WRONLY) : O_RDONLY;
  if (disposition == 1 || disposition == 2 || disposition == 4) mode |= O_CREAT; /* CREATE_NEW, CREATE_ALWAYS, OPEN_ALWAYS */
  if (disposition == 2 || disposition == 5) mode |= O_TRUNC;
  int fd = open(name, mode, 0644);
  if (fd < 0) { last_error = errno == ENOENT ? 2 : 5; return INVALID_HANDLE; }
  return fd;
}

int ReadFile(intptr_t handle, void *buffer, unsigned count, unsigned *read_count, void *overlapped)
{
  ssize_t n = read((int)handle, buffer, count);
  if (read_count) *read_count = n > 0 ? (unsigned)n : 0;
  return n >= 0;
}

int WriteFile(intptr_t handle, const void *buffer, unsigned count, unsigned *written, void *overlapped)
{
  ssize_t n = write((int)handle, buffer, count);
  if (written) *written = n > 0 ? (unsigned)n : 0;
  return n >= 0;
}

int CloseHandle(intptr_t handle)
{
  return close((int)handle) == 0;
}

/* Process and thread priority: this machine keeps its own scheduling. */
intptr_t GetCurrentProcess(void) { return -1; }
intptr_t GetCurrentThread(void) { return -2; }
int SetPriorityClass(intptr_t process, unsigned priority) { return 1; }
int SetThreadPriority(intptr_t thread, int priority) { return 1; }
