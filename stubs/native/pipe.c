/* Stand-in for the Windows API (named pipes and cross-process memory). A pipe \\.\pipe\NAME lives
   in the folder winapi-pipe-NAME under $WINAPI_PIPE_ROOT (default /tmp): each server instance
   (CreateNamedPipe) is a Unix domain socket listening there, ConnectNamedPipe waits for a client
   on it, and CreateFile on the pipe name connects to a listening instance. The handle stays one
   descriptor, which Mono's FileStream reads and writes. Memory that one process allocates in
   another (VirtualAllocEx) is a POSIX shared-memory object named from the target process and the
   address handed out; the Read/Write/VirtualFree calls on that address go through it, so the
   bytes pass between the processes. */
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/mman.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/un.h>
#include <unistd.h>

#define INVALID_HANDLE ((intptr_t)-1)

/* Mono reads and writes only descriptors it opened itself: the managed side (stubs/NativeHandles.cs)
   hands over a descriptor number Mono knows, and the real one is moved onto it. */
typedef int (*handle_maker)(void);
static handle_maker make_handle;

void WinApiSetHandleMaker(handle_maker maker) { make_handle = maker; }

int stub_mono_handle(int fd)
{
  if (!make_handle || fd < 0) return fd;
  int known = make_handle();
  if (known < 0) return fd;
  dup2(fd, known);
  close(fd);
  return known;
}

/* The folder of a pipe name, or 0 when the path is not \\.\pipe\... */
static int pipe_folder(const char *path, char *folder, size_t size)
{
  const char *root = getenv("WINAPI_PIPE_ROOT");
  if (!path || strncasecmp(path, "\\\\.\\pipe\\", 9) != 0) return 0;
  int n = snprintf(folder, size, "%s/winapi-pipe-", root ? root : "/tmp");
  for (const char *p = path + 9; *p && n < 140; p++)
    folder[n++] = (isalnum((unsigned char)*p) || *p == '-' || *p == '.') ? *p : '_';
  folder[n] = 0;
  return 1;
}

intptr_t CreateNamedPipe(const char *name, unsigned open_mode, unsigned pipe_mode, unsigned max_instances,
                         unsigned out_size, unsigned in_size, unsigned timeout, void *security)
{
  static int instance;
  struct sockaddr_un address = { .sun_family = AF_UNIX };
  char folder[160];
  if (!pipe_folder(name, folder, sizeof folder)) return INVALID_HANDLE;
  mkdir(folder, 0777);
  int fd = socket(AF_UNIX, SOCK_STREAM, 0);
  if (fd < 0) return INVALID_HANDLE;
  snprintf(address.sun_path, sizeof address.sun_path, "%s/%d.%d", folder, (int)getpid(), __sync_add_and_fetch(&instance, 1));
  unlink(address.sun_path);
  if (bind(fd, (struct sockaddr *)&address, sizeof address) != 0 || listen(fd, 1) != 0) {
    close(fd);
    return INVALID_HANDLE;
  }
  return stub_mono_handle(fd);
}

/* Waits for a client; the instance's handle then carries the connection. As on Windows, a signal
   (Mono's thread abort) doesn't end the wait: only a client does. */
int ConnectNamedPipe(intptr_t pipe, void *overlapped)
{
  struct sockaddr_un address;
  socklen_t length = sizeof address;
  if (getsockname((int)pipe, (struct sockaddr *)&address, &length) != 0) return 0;
  int client;
  do client = accept((int)pipe, 0, 0); while (client < 0 && errno == EINTR);
  if (client < 0) return 0;
  unlink(address.sun_path);
  dup2(client, (int)pipe);
  close(client);
  return 1;
}

/* CreateFile on a pipe name: a descriptor connected to a waiting instance, -1 when none waits,
   -2 when the path is not a pipe name. */
int stub_open_pipe(const char *path, unsigned access)
{
  char folder[160];
  if (!pipe_folder(path, folder, sizeof folder)) return -2;
  DIR *dir = opendir(folder);
  if (!dir) return -1;
  int fd = -1;
  for (struct dirent *entry; fd < 0 && (entry = readdir(dir)) != 0;) {
    if (entry->d_name[0] == '.') continue;
    struct sockaddr_un address = { .sun_family = AF_UNIX };
    snprintf(address.sun_path, sizeof address.sun_path, "%s/%s", folder, entry->d_name);
    fd = socket(AF_UNIX, SOCK_STREAM, 0);
    if (connect(fd, (struct sockaddr *)&address, sizeof address) != 0) {
      if (errno == ECONNREFUSED) unlink(address.sun_path); /* left by a process that has ended */
      close(fd);
      fd = -1;
    }
  }
  closedir(dir);
  return fd < 0 ? -1 : stub_mono_handle(fd);
}

/* A process handle is a descriptor on /proc/PID, so CloseHandle closes it like any other. */
intptr_t OpenProcess(unsigned access, int inherit, unsigned pid)
{
  char path[32];
  snprintf(path, sizeof path, "/proc/%u", pid);
  int fd = pid ? open(path, O_RDONLY | O_DIRECTORY) : -1;
  return fd < 0 ? 0 : fd;
}

static int process_id(intptr_t process)
{
  char link[32], target[64];
  if (process == -1) return getpid(); /* GetCurrentProcess() */
  snprintf(link, sizeof link, "/proc/self/fd/%d", (int)process);
  ssize_t n = readlink(link, target, sizeof target - 1);
  if (n <= 0) return -1;
  target[n] = 0;
  return strncmp(target, "/proc/", 6) == 0 ? atoi(target + 6) : -1;
}

static void memory_name(char *name, size_t size, int pid, uintptr_t address)
{
  snprintf(name, size, "/winapi-memory-%d-%lx", pid, (unsigned long)address);
}

/* Maps the shared block at address in the process, or returns 0 when the address is no such block. */
static void *map_block(intptr_t process, uintptr_t address, size_t *size)
{
  char name[64];
  struct stat info;
  memory_name(name, sizeof name, process_id(process), address);
  int fd = shm_open(name, O_RDWR, 0);
  if (fd < 0) return 0;
  void *block = fstat(fd, &info) == 0 ? mmap(0, (size_t)info.st_size, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0) : MAP_FAILED;
  close(fd);
  *size = (size_t)info.st_size;
  return block == MAP_FAILED ? 0 : block;
}

void *VirtualAllocEx(intptr_t process, void *address, size_t size, unsigned type, unsigned protect)
{
  static unsigned counter;
  char name[64];
  int pid = process_id(process);
  if (pid < 0 || size == 0) return 0;
  /* The address names the block: page aligned, different for each allocating process. */
  uintptr_t block = ((uintptr_t)0x7d00000000 + ((uintptr_t)getpid() << 24) + ((uintptr_t)__sync_add_and_fetch(&counter, 1) << 12));
  memory_name(name, sizeof name, pid, block);
  int fd = shm_open(name, O_RDWR | O_CREAT | O_EXCL, 0600);
  if (fd < 0) return 0;
  int ok = ftruncate(fd, (off_t)size) == 0;
  close(fd);
  if (!ok) { shm_unlink(name); return 0; }
  return (void *)block;
}

static int copy_block(intptr_t process, uintptr_t address, void *buffer, size_t count, size_t *done, int write)
{
  size_t size;
  char *block = map_block(process, address, &size);
  if (done) *done = 0;
  if (!block) {
    if (process != -1) return 0;
    memcpy(write ? (void *)address : buffer, write ? buffer : (void *)address, count); /* own memory */
  }
  else {
    if (count > size) count = size;
    memcpy(write ? block : buffer, write ? buffer : block, count);
    munmap(block, size);
  }
  if (done) *done = count;
  return 1;
}

int WriteProcessMemory(intptr_t process, void *address, void *buffer, size_t count, size_t *written)
{
  return copy_block(process, (uintptr_t)address, buffer, count, written, 1);
}

int ReadProcessMemory(intptr_t process, void *address, void *buffer, size_t count, size_t *read)
{
  return copy_block(process, (uintptr_t)address, buffer, count, read, 0);
}

int VirtualFreeEx(intptr_t process, void *address, size_t size, unsigned type)
{
  char name[64];
  memory_name(name, sizeof name, process_id(process), (uintptr_t)address);
  return shm_unlink(name) == 0;
}
