/* Stand-in for the virtual joystick driver (the PPJoy IOCTL device ControllerDevice opens): sixteen
   joysticks, numbered 1 to 16. CreateFile of the path ControllerDevice builds (its two hidden
   strings, which the StringDecoder stand-in turns into their tokens, then the joystick number)
   opens the file joystick<N> in $WIIMOUSE_JOYSTICK_DIR (default /tmp/wiimouse-joystick), and each
   state sent with DeviceIoControl(0x220000) replaces that file's text with the state as sent:
     axes <count> <value>...      (1..32767, centre 16384)
     buttons <count> <0|1>...
   so a run can read the joystick's current state there. */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define JOYSTICK_PATH "0000000000000000000000291967337700000000000000000000002919673360"
#define JOYSTICK_COUNT 16
#define SET_STATE_CODE 0x220000u
#define STATE_SIGNATURE 0x53544143u

static const char *joystick_dir(void)
{
  const char *dir = getenv("WIIMOUSE_JOYSTICK_DIR");
  return dir && *dir ? dir : "/tmp/wiimouse-joystick";
}

int stub_open_joystick(const char *path, unsigned access)
{
  size_t prefix = strlen(JOYSTICK_PATH);
  if (!path || strncmp(path, JOYSTICK_PATH, prefix) != 0) return -2;
  char *end;
  long number = strtol(path + prefix, &end, 10);
  if (path[prefix] == 0 || *end != 0 || number < 1 || number > JOYSTICK_COUNT) return -1;
  char file[4096];
  mkdir(joystick_dir(), 0755);
  snprintf(file, sizeof file, "%s/joystick%ld", joystick_dir(), number);
  return open(file, O_RDWR | O_CREAT, 0644);
}

/* Whether the descriptor is one of the joystick files. */
static int is_joystick(int fd)
{
  char link[64], target[4096], prefix[4096];
  snprintf(link, sizeof link, "/proc/self/fd/%d", fd);
  ssize_t n = readlink(link, target, sizeof target - 1);
  if (n < 0) return 0;
  target[n] = 0;
  char dir[4096];
  if (!realpath(joystick_dir(), dir)) return 0;
  snprintf(prefix, sizeof prefix, "%s/joystick", dir);
  return strncmp(target, prefix, strlen(prefix)) == 0;
}

unsigned DeviceIoControl(intptr_t handle, unsigned code, const unsigned char *in, int in_size,
                         void *out, int out_size, int *returned, void *overlapped)
{
  if (returned) *returned = 0;
  if (code != SET_STATE_CODE || !in || in_size < 6 || !is_joystick((int)handle)) return 0;
  uint32_t signature;
  memcpy(&signature, in, 4);
  int axes = in[4];
  if (signature != STATE_SIGNATURE || in_size < 6 + axes * 4) return 0;
  int buttons = in[5 + axes * 4];
  if (in_size < 6 + axes * 4 + buttons) return 0;

  char text[8192];
  int len = snprintf(text, sizeof text, "axes %d", axes);
  for (int i = 0; i < axes; i++) {
    int32_t value;
    memcpy(&value, in + 5 + i * 4, 4);
    len += snprintf(text + len, sizeof text - len, " %d", value);
  }
  len += snprintf(text + len, sizeof text - len, "\nbuttons %d", buttons);
  for (int i = 0; i < buttons; i++)
    len += snprintf(text + len, sizeof text - len, " %d", in[6 + axes * 4 + i] ? 1 : 0);
  len += snprintf(text + len, sizeof text - len, "\n");

  int fd = (int)handle;
  if (pwrite(fd, text, (size_t)len, 0) != len || ftruncate(fd, len) != 0) return 0;
  return 1;
}
