/* Stand-in for the Windows Bluetooth API (bthprops.cpl / irprops.cpl) that DeviceScanner calls
   through NativeBluetooth. This machine has one radio (a non-zero handle) that knows no devices:
   the search lists none and goes on to enumerate the HID devices, where the stand-in remote is. */
#include <stdint.h>

#define RADIO 0x7261
#define RADIO_FIND 0x7266
#define ERROR_NOT_FOUND 1168

intptr_t BluetoothFindFirstRadio(const void *params, intptr_t *radio)
{
  *radio = RADIO;
  return RADIO_FIND;
}

int BluetoothFindRadioClose(intptr_t find) { return find == RADIO_FIND; }

intptr_t BluetoothFindFirstDevice(const void *params, void *device) { return 0; }
int BluetoothFindNextDevice(intptr_t find, void *device) { return 0; }
int BluetoothFindDeviceClose(intptr_t find) { return 0; }

unsigned BluetoothSetServiceState(intptr_t radio, const void *device, const void *service, unsigned action) { return ERROR_NOT_FOUND; }
unsigned BluetoothRemoveDevice(const void *address) { return ERROR_NOT_FOUND; }
int BluetoothEnableDiscovery(intptr_t radio, int enabled) { return 1; }
int BluetoothEnableIncomingConnections(intptr_t radio, int enabled) { return 1; }
unsigned BluetoothUpdateDeviceRecord(const void *device) { return ERROR_NOT_FOUND; }
unsigned BluetoothGetDeviceInfo(intptr_t radio, void *device) { return ERROR_NOT_FOUND; }
