/* Stand-in for the Windows HID and SetupAPI entries (hid.dll, setupapi.dll) that WiimoteHandle
   calls. The one HID device they list is the stand-in Wii Remote of remote.c: CreateFile on its
   path (stub_open_hid) gives one end of a socket pair whose other end the remote serves. */
#include <stdint.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>

#define REMOTE_PATH "\\\\?\\hid#vid_057e&pid_0306#standin-remote#{4d1e55b2-f16f-11cf-88cb-001111000030}"
#define DEVICE_SET 0x4849

typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } guid;
typedef struct { uint32_t size; guid class_guid; uint32_t flags; uintptr_t reserved; } interface_data;
typedef struct { uint32_t size; uint16_t vendor, product, version; } hidd_attributes;

static const guid hid_guid = { 0x4d1e55b2, 0xf16f, 0x11cf, { 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };

int remote_open(void);

void HidD_GetHidGuid(guid *hid)
{
  *hid = hid_guid;
}

intptr_t SetupDiGetClassDevs(const guid *class_guid, const char *enumerator, intptr_t parent, unsigned flags)
{
  return memcmp(class_guid, &hid_guid, sizeof hid_guid) == 0 ? DEVICE_SET : -1;
}

int SetupDiEnumDeviceInterfaces(intptr_t set, void *info, const guid *class_guid, unsigned index, interface_data *data)
{
  if (set != DEVICE_SET || index != 0) return 0;
  data->class_guid = hid_guid;
  data->flags = 1;
  data->reserved = 0;
  return 1;
}

/* The detail is a 4-byte size followed by the device path. */
int SetupDiGetDeviceInterfaceDetail(intptr_t set, interface_data *data, void *detail, unsigned size, unsigned *required, void *info)
{
  unsigned need = 4 + sizeof REMOTE_PATH;
  if (required) *required = need;
  if (set != DEVICE_SET || !detail || size < need) return 0;
  memcpy((char *)detail + 4, REMOTE_PATH, sizeof REMOTE_PATH);
  return 1;
}

int SetupDiDestroyDeviceInfoList(intptr_t set)
{
  return set == DEVICE_SET;
}

/* Only a handle to the stand-in remote (a local packet socket) has the remote's ids. */
int HidD_GetAttributes(intptr_t handle, hidd_attributes *attributes)
{
  int type = 0, domain = 0;
  socklen_t length = sizeof type;
  if (getsockopt((int)handle, SOL_SOCKET, SO_TYPE, &type, &length) != 0 || type != SOCK_SEQPACKET) return 0;
  length = sizeof domain;
  if (getsockopt((int)handle, SOL_SOCKET, SO_DOMAIN, &domain, &length) != 0 || domain != AF_UNIX) return 0;
  attributes->vendor = 0x057e;
  attributes->product = 0x0306;
  attributes->version = 0x0600;
  return 1;
}

int stub_open_hid(const char *path, unsigned access)
{
  if (strcasecmp(path, REMOTE_PATH) != 0) return -2;
  return remote_open();
}

/* kernel32's CancelIoEx, which WiimoteHandle calls before closing a remote's handle so that its
   reading thread's pending ReadFile ends: here it shuts the socket down. */
int CancelIoEx(intptr_t handle, void *overlapped)
{
  return shutdown((int)handle, SHUT_RDWR) == 0;
}
