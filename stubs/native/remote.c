/* Stand-in Wii Remote, reached through the HID stand-in (hid.c). Each open of its path gives the
   program one end of a packet socket pair; a thread here serves the other end as a remote does:
   it answers output reports (status 0x20, memory reads 0x21 of the EEPROM calibration block and
   of the extension, IR camera and speaker registers, acknowledgements 0x22) and keeps the LED,
   rumble, report mode, IR and speaker state it is sent in the state file named by
   WIIMOTE_STANDIN_STATE (default /tmp/wiimote-standin.state).
   Once the program has set a report mode, a second thread plays the report file named by
   WIIMOTE_STANDIN_REPORTS each time it appears or changes: one input report per line, encoded in
   the report mode last asked for. Lines hold fields separated by ';' (a field left out keeps its
   value; '#' starts a comment):
     buttons A B 1 2 + - Home Up Down Left Right | none
     accel X Y Z            acceleration in g
     ir X Y SIZE, X Y SIZE  up to four dots, camera pixels (0-1023, 0-767), size 0-15 | none
     pace MS                pause after each report from here on (default 10); in a continuous
                            report mode the remote repeats its state at this pace between plays
     wait MS                pause once, sends nothing
     extension nunchuk | classic | none   plugs or pulls an extension (the remote sends a status)
     battery N              battery level byte of the status report (0-200)
     motionplus YAW PITCH ROLL   Motion Plus rates in degrees per second (slow mode up to 400)
   With WIIMOTE_STANDIN_MOTIONPLUS set (not 0) when the program opens it, the remote has a Motion
   Plus: inactive, it answers at 0xA600FA; writing 0x04 to 0xA600FE activates it (it then stands at
   0xA400FA as the extension and sends its rates as the extension bytes), 0x55 to 0xA400F0 turns it
   off again. Rates are 14-bit values around 8192, 20 per degree per second in slow mode and 4.4 in
   fast mode. */
#include <ctype.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define REPORT 22
#define ZERO 0x80
#define ONE_G 0x1A

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* What the program set. */
static int leds, rumble, mode = 0x30, continuous, ir_enabled, speaker_enabled, speaker_muted = 1;
static long speaker_bytes;
/* What the user is doing with the remote. */
static int buttons, battery = 0xc0, extension;
static long pace = 10;
static double accel[3] = { 0, 0, 1 };
static int dots, dot_x[4], dot_y[4], dot_size[4];
static int motion_plus, motion_plus_active;
static double rates[3];  /* yaw, roll, pitch */

static unsigned char eeprom[0x1700];
static unsigned char registers_a2[256], registers_a4[256], registers_a6[256], registers_b0[256];

static const unsigned char extension_ids[][6] = {
  { 0, 0, 0, 0, 0, 0 },
  { 0x00, 0x00, 0xa4, 0x20, 0x00, 0x00 },  /* nunchuk */
  { 0x00, 0x00, 0xa4, 0x20, 0x01, 0x01 },  /* classic controller */
  { 0x00, 0x00, 0xa4, 0x20, 0x04, 0x05 },  /* active Motion Plus */
};
static const unsigned char motion_plus_id[6] = { 0x00, 0x00, 0xa6, 0x20, 0x00, 0x05 };

typedef struct { int fd; volatile int alive, mode_set; } session;

static void write_state(void)
{
  const char *path = getenv("WIIMOTE_STANDIN_STATE");
  char temp[4096];
  if (!path || !*path) path = "/tmp/wiimote-standin.state";
  snprintf(temp, sizeof temp, "%s.tmp", path);
  FILE *f = fopen(temp, "w");
  if (!f) return;
  fprintf(f, "leds %d %d %d %d\nrumble %d\nmode 0x%02x %s\nir %d mode %d\nspeaker %d muted %d bytes %ld\n",
          leds & 1, leds >> 1 & 1, leds >> 2 & 1, leds >> 3 & 1, rumble, mode,
          continuous ? "continuous" : "on-change", ir_enabled, registers_b0[0x33], speaker_enabled,
          speaker_muted, speaker_bytes);
  fclose(f);
  rename(temp, path);
}

static void send_report(session *s, unsigned char *report)
{
  send(s->fd, report, REPORT, MSG_NOSIGNAL);
}

static void put_buttons(unsigned char *report)
{
  report[1] = buttons & 0xff;
  report[2] = buttons >> 8 & 0xff;
}

static void send_status(session *s)
{
  unsigned char report[REPORT] = { 0x20 };
  pthread_mutex_lock(&lock);
  put_buttons(report);
  report[3] = (battery < 0x20 ? 0x01 : 0) | (extension || motion_plus_active ? 0x02 : 0) | (speaker_enabled ? 0x04 : 0)
            | (ir_enabled ? 0x08 : 0) | leds << 4;
  report[6] = battery;
  pthread_mutex_unlock(&lock);
  send_report(s, report);
}

static void send_ack(session *s, int acknowledged, int error)
{
  unsigned char report[REPORT] = { 0x22 };
  pthread_mutex_lock(&lock);
  put_buttons(report);
  pthread_mutex_unlock(&lock);
  report[3] = acknowledged;
  report[4] = error;
  send_report(s, report);
}

/* The memory a read or write reaches: the EEPROM, or a register block (0xA2 speaker,
   0xA4 extension while one is plugged or the Motion Plus is active, 0xA6 the inactive Motion Plus,
   0xB0 IR camera). NULL when nothing answers there. */
static unsigned char *memory(int registers, long address, int size)
{
  if (!registers) return address + size <= (long)sizeof eeprom ? eeprom + address : NULL;
  if ((address & 0xff) + size > 256) return NULL;
  switch (address >> 16 & 0xfe) {
    case 0xa2: return registers_a2 + (address & 0xff);
    case 0xa4: return extension || motion_plus_active ? registers_a4 + (address & 0xff) : NULL;
    case 0xa6: return motion_plus && !motion_plus_active ? registers_a6 + (address & 0xff) : NULL;
    case 0xb0: return registers_b0 + (address & 0xff);
  }
  return NULL;
}

static void read_memory(session *s, int registers, long address, int size)
{
  unsigned char report[REPORT] = { 0x21 };
  pthread_mutex_lock(&lock);
  put_buttons(report);
  unsigned char *at = memory(registers, address, size);
  pthread_mutex_unlock(&lock);
  if (!at) {
    report[3] = 0x07 | 0xf0;  /* error: no memory there */
    report[4] = address >> 8;
    report[5] = address;
    send_report(s, report);
    return;
  }
  for (int done = 0; done < size; done += 16) {
    int chunk = size - done < 16 ? size - done : 16;
    memset(report + 3, 0, REPORT - 3);
    report[3] = (chunk - 1) << 4;
    report[4] = (address + done) >> 8;
    report[5] = address + done;
    memcpy(report + 6, at + done, chunk);
    send_report(s, report);
  }
}

static void write_memory(session *s, int registers, long address, int size, const unsigned char *data)
{
  pthread_mutex_lock(&lock);
  unsigned char *at = memory(registers, address, size);
  if (at) memcpy(at, data, size);
  int was_active = motion_plus_active;
  if (at && address == 0xa600fe && data[0] == 0x04) motion_plus_active = 1;
  if (at && address == 0xa400f0 && data[0] == 0x55) motion_plus_active = 0;
  if (motion_plus_active != was_active)
    memcpy(registers_a4 + 0xfa, extension_ids[motion_plus_active ? 3 : extension], 6);
  pthread_mutex_unlock(&lock);
  send_ack(s, 0x16, at ? 0 : 0x04);
  if (motion_plus_active != was_active) send_status(s);
}

static int accel_byte(double g)
{
  int raw = ZERO + (int)(g * ONE_G + (g < 0 ? -0.5 : 0.5));
  return raw < 0 ? 0 : raw > 255 ? 255 : raw;
}

/* One input report of the current state in the current mode. */
static void send_input(session *s)
{
  unsigned char report[REPORT] = { 0 };
  unsigned char ir[12], extension_bytes[21];
  pthread_mutex_lock(&lock);
  int format = mode;
  report[0] = format;
  put_buttons(report);
  memset(extension_bytes, 0, sizeof extension_bytes);
  if (motion_plus_active) {
    int raw[3], slow[3];
    for (int i = 0; i < 3; i++) {
      slow[i] = rates[i] > -400 && rates[i] < 400;
      raw[i] = 8192 + (int)(rates[i] * (slow[i] ? 20 : 4.4));
      raw[i] = raw[i] < 0 ? 0 : raw[i] > 16383 ? 16383 : raw[i];
    }
    extension_bytes[0] = raw[0];
    extension_bytes[1] = raw[1];
    extension_bytes[2] = raw[2];
    extension_bytes[3] = (raw[0] >> 8) << 2 | slow[0] << 1 | slow[2];
    extension_bytes[4] = (raw[1] >> 8) << 2 | slow[1] << 1 | (extension != 0);
    extension_bytes[5] = (raw[2] >> 8) << 2 | 0x02;
  } else if (extension == 1) {
    static const unsigned char neutral[6] = { 0x80, 0x80, 0x80, 0x80, 0x9a, 0x03 };
    memcpy(extension_bytes, neutral, sizeof neutral);
  }
  memset(ir, 0xff, sizeof ir);
  if (ir_enabled && (format == 0x33 || format == 0x36 || format == 0x37)) {
    for (int i = 0; i < dots; i++) {
      int x = dot_x[i], y = dot_y[i];
      if (format == 0x33) {
        ir[i * 3] = x;
        ir[i * 3 + 1] = y;
        ir[i * 3 + 2] = (y >> 8 & 3) << 6 | (x >> 8 & 3) << 4 | (dot_size[i] & 0x0f);
      } else {
        unsigned char *pair = ir + i / 2 * 5;
        if (i % 2 == 0) {
          pair[0] = x;
          pair[1] = y;
          pair[2] = (pair[2] & 0x0f) | (y >> 8 & 3) << 6 | (x >> 8 & 3) << 4;
        } else {
          pair[3] = x;
          pair[4] = y;
          pair[2] = (pair[2] & 0xf0) | (y >> 8 & 3) << 2 | (x >> 8 & 3);
        }
      }
    }
  }
  unsigned char acceleration[3] = { accel_byte(accel[0]), accel_byte(accel[1]), accel_byte(accel[2]) };
  pthread_mutex_unlock(&lock);
  switch (format) {
    case 0x30: break;
    case 0x31: memcpy(report + 3, acceleration, 3); break;
    case 0x32: memcpy(report + 3, extension_bytes, 8); break;
    case 0x33: memcpy(report + 3, acceleration, 3); memcpy(report + 6, ir, 12); break;
    case 0x34: memcpy(report + 3, extension_bytes, 19); break;
    case 0x35: memcpy(report + 3, acceleration, 3); memcpy(report + 6, extension_bytes, 16); break;
    case 0x36: memcpy(report + 3, ir, 10); memcpy(report + 13, extension_bytes, 9); break;
    case 0x37: memcpy(report + 3, acceleration, 3); memcpy(report + 6, ir, 10); memcpy(report + 16, extension_bytes, 6); break;
    case 0x3d: memcpy(report + 1, extension_bytes, 21); break;
    default: return;
  }
  send_report(s, report);
}

static void sleep_ms(long ms)
{
  struct timespec t = { ms / 1000, ms % 1000 * 1000000L };
  nanosleep(&t, NULL);
}

static int button_bit(const char *name)
{
  static const char *names[16] = { "Left", "Right", "Down", "Up", "+", 0, 0, 0,
                                   "2", "1", "B", "A", "-", 0, 0, "Home" };
  for (int i = 0; i < 16; i++)
    if (names[i] && strcasecmp(names[i], name) == 0) return 1 << i;
  if (strcasecmp(name, "Plus") == 0) return 1 << 4;
  if (strcasecmp(name, "Minus") == 0) return 1 << 12;
  if (strcasecmp(name, "One") == 0) return 1 << 9;
  if (strcasecmp(name, "Two") == 0) return 1 << 8;
  return 0;
}

/* Applies one line; returns 1 when it changed what the remote reports. */
static int play_line(session *s, char *line)
{
  int changed = 0, status = 0;
  char *comment = strchr(line, '#');
  if (comment) *comment = 0;
  char *saved;
  for (char *field = strtok_r(line, ";", &saved); field; field = strtok_r(NULL, ";", &saved)) {
    char word[32] = "";
    int used = 0;
    if (sscanf(field, " %31s %n", word, &used) < 1) continue;
    char *rest = field + used;
    pthread_mutex_lock(&lock);
    if (strcasecmp(word, "pace") == 0) pace = atol(rest);
    else if (strcasecmp(word, "wait") == 0) { pthread_mutex_unlock(&lock); sleep_ms(atol(rest)); continue; }
    else if (strcasecmp(word, "battery") == 0) { battery = atoi(rest); status = 1; }
    else if (strcasecmp(word, "buttons") == 0) {
      char name[16];
      int n;
      buttons = 0;
      while (sscanf(rest, " %15s%n", name, &n) == 1) { buttons |= button_bit(name); rest += n; }
      changed = 1;
    } else if (strcasecmp(word, "accel") == 0) {
      sscanf(rest, "%lf %lf %lf", &accel[0], &accel[1], &accel[2]);
      changed = 1;
    } else if (strcasecmp(word, "motionplus") == 0) {
      sscanf(rest, "%lf %lf %lf", &rates[0], &rates[2], &rates[1]);
      changed = 1;
    } else if (strcasecmp(word, "ir") == 0) {
      dots = 0;
      for (char *dot = rest; dot && dots < 4; dot = strchr(dot, ',') ? strchr(dot, ',') + 1 : NULL) {
        int x, y, size = 0;
        if (sscanf(dot, "%d %d %d", &x, &y, &size) < 2) break;
        dot_x[dots] = x; dot_y[dots] = y; dot_size[dots] = size;
        dots++;
      }
      changed = 1;
    } else if (strcasecmp(word, "extension") == 0) {
      char name[16] = "none";
      sscanf(rest, "%15s", name);
      extension = strncasecmp(name, "nunchuk", 7) == 0 ? 1 : strncasecmp(name, "classic", 7) == 0 ? 2 : 0;
      if (!motion_plus_active) memcpy(registers_a4 + 0xfa, extension_ids[extension], 6);
      status = 1;
    }
    pthread_mutex_unlock(&lock);
  }
  if (status) send_status(s);
  if (changed) send_input(s);
  return changed || status;
}

static void play_file(session *s, const char *path)
{
  FILE *f = fopen(path, "r");
  char line[1024];
  if (!f) return;
  while (s->alive && fgets(line, sizeof line, f))
    if (play_line(s, line)) sleep_ms(pace);
  fclose(f);
}

/* Plays the report file each time it appears or changes, once a report mode has been set.
   Between plays, a continuous report mode repeats the current state at the pace. */
static void *player(void *argument)
{
  session *s = argument;
  struct stat played = { 0 };
  while (s->alive) {
    const char *path = getenv("WIIMOTE_STANDIN_REPORTS");
    struct stat now;
    if (s->mode_set && path && stat(path, &now) == 0
        && (now.st_ino != played.st_ino || now.st_size != played.st_size
            || now.st_mtim.tv_sec != played.st_mtim.tv_sec || now.st_mtim.tv_nsec != played.st_mtim.tv_nsec)) {
      played = now;
      play_file(s, path);
    } else if (s->mode_set && continuous) {
      send_input(s);
      sleep_ms(pace);
    } else {
      sleep_ms(20);
    }
  }
  return NULL;
}

/* Answers the program's output reports. The rumble bit is bit 0 of every one of them. */
static void *serve(void *argument)
{
  session *s = argument;
  unsigned char report[REPORT + 10];
  pthread_t player_thread;
  pthread_create(&player_thread, NULL, player, s);
  for (;;) {
    ssize_t n = recv(s->fd, report, sizeof report, 0);
    if (n <= 0) break;
    if (n < 2) continue;
    int flags = report[1];
    pthread_mutex_lock(&lock);
    if (report[0] >= 0x10 && report[0] <= 0x1a) rumble = flags & 1;
    switch (report[0]) {
      case 0x11: leds = flags >> 4; break;
      case 0x12: continuous = (flags & 0x04) != 0; mode = report[2]; s->mode_set = 1; break;
      case 0x13: case 0x1a: ir_enabled = (flags & 0x04) != 0; break;
      case 0x14: speaker_enabled = (flags & 0x04) != 0; break;
      case 0x19: speaker_muted = (flags & 0x04) != 0; break;
      case 0x18: speaker_bytes += flags >> 3; break;
    }
    write_state();
    pthread_mutex_unlock(&lock);
    long address = (long)report[2] << 16 | report[3] << 8 | report[4];
    switch (report[0]) {
      case 0x15: send_status(s); break;
      case 0x16: write_memory(s, flags & 0x04, address, report[5] > 16 ? 16 : report[5], report + 6); break;
      case 0x17: read_memory(s, flags & 0x04, address, report[5] << 8 | report[6]); break;
      default: if (flags & 0x02) send_ack(s, report[0], 0); break;
    }
  }
  s->alive = 0;
  pthread_join(player_thread, NULL);
  close(s->fd);
  free(s);
  return NULL;
}

int remote_open(void)
{
  static const unsigned char calibration[10] = { ZERO, ZERO, ZERO, 0, ZERO + ONE_G, ZERO + ONE_G, ZERO + ONE_G, 0, 0x40, 0 };
  static const unsigned char nunchuk_calibration[14] = { 0x80, 0x80, 0x80, 0, 0x9a, 0x9a, 0x9a, 0, 0xe0, 0x20, 0x80, 0xe0, 0x20, 0x80 };
  int pair[2];
  pthread_t thread;
  if (socketpair(AF_UNIX, SOCK_SEQPACKET, 0, pair) != 0) return -1;
  pthread_mutex_lock(&lock);
  memcpy(eeprom + 0x16, calibration, sizeof calibration);
  memcpy(registers_a4 + 0x20, nunchuk_calibration, sizeof nunchuk_calibration);
  /* A remote that connects anew has its Motion Plus off. */
  const char *plus = getenv("WIIMOTE_STANDIN_MOTIONPLUS");
  motion_plus = plus && *plus && strcmp(plus, "0") != 0;
  motion_plus_active = 0;
  memcpy(registers_a6 + 0xfa, motion_plus_id, 6);
  memcpy(registers_a4 + 0xfa, extension_ids[extension], 6);
  pthread_mutex_unlock(&lock);
  session *s = calloc(1, sizeof *s);
  s->fd = pair[1];
  s->alive = 1;
  pthread_create(&thread, NULL, serve, s);
  pthread_detach(thread);
  return pair[0];
}
