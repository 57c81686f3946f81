using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Windows Bluetooth API calls DeviceScanner makes to find the radio and the remotes, to pair
/// (enable the HID service) and to unpair them.
/// </summary>
internal static class NativeBluetooth
{
	internal enum NativeServiceAction : uint
	{
		BLUETOOTH_SERVICE_DISABLE = 0,
		BLUETOOTH_SERVICE_ENABLE = 1,
	}

	/// <summary>BLUETOOTH_FIND_RADIO_PARAMS</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeFindState
	{
		internal uint Size;

		internal void Initialize()
		{
			this.Size = (uint)Marshal.SizeOf(typeof(NativeFindState));
		}
	}

	/// <summary>BLUETOOTH_DEVICE_SEARCH_PARAMS</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeSearchOptions
	{
		internal uint Size;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool ReturnAuthenticated;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool ReturnRemembered;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool ReturnUnknown;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool ReturnConnected;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool IssueInquiry;
		internal byte TimeoutMultiplier;
		internal IntPtr Radio;

		internal void Initialize()
		{
			this.Size = (uint)Marshal.SizeOf(typeof(NativeSearchOptions));
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeSystemTime
	{
		internal ushort Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds;
	}

	/// <summary>BLUETOOTH_DEVICE_INFO</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct NativeRadioInfo
	{
		internal uint Size;
		internal ulong Address;
		internal uint ClassOfDevice;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool Connected;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool Remembered;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool Authenticated;
		internal NativeSystemTime LastSeen;
		internal NativeSystemTime LastUsed;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 248)]
		internal string Name;

		internal void Initialize()
		{
			this.Size = (uint)Marshal.SizeOf(typeof(NativeRadioInfo));
		}
	}

	/// <summary>BLUETOOTH_ADDRESS</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeDeviceAddress
	{
		internal ulong Value;
	}

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindFirstRadio", SetLastError = true)]
	internal static extern IntPtr BluetoothFindFirstRadio(ref NativeFindState findParams, out IntPtr radio);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindRadioClose", SetLastError = true)]
	internal static extern bool BluetoothFindRadioClose(IntPtr find);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindFirstDevice", SetLastError = true)]
	internal static extern IntPtr BluetoothFindFirstDevice(ref NativeSearchOptions searchParams, ref NativeRadioInfo device);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindNextDevice", SetLastError = true)]
	internal static extern bool BluetoothFindNextDevice(IntPtr find, ref NativeRadioInfo device);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindDeviceClose", SetLastError = true)]
	internal static extern bool BluetoothFindDeviceClose(IntPtr find);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothSetServiceState", SetLastError = true)]
	internal static extern uint BluetoothSetServiceState(IntPtr radio, ref NativeRadioInfo device, ref Guid service, NativeServiceAction action);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothRemoveDevice", SetLastError = true)]
	internal static extern uint BluetoothRemoveDevice(ref NativeDeviceAddress address);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothEnableDiscovery", SetLastError = true)]
	internal static extern bool BluetoothEnableDiscovery(IntPtr radio, bool enabled);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothEnableIncomingConnections", SetLastError = true)]
	internal static extern bool BluetoothEnableIncomingConnections(IntPtr radio, bool enabled);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothUpdateDeviceRecord", SetLastError = true)]
	internal static extern uint BluetoothUpdateDeviceRecord(ref NativeRadioInfo device);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothGetDeviceInfo", SetLastError = true)]
	internal static extern uint BluetoothGetDeviceInfo(IntPtr radio, ref NativeRadioInfo device);
}
