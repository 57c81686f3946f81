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

		internal void cpg()
		{
			this.Size = (uint)Marshal.SizeOf(typeof(NativeFindState));
		}
	}

	/// <summary>BLUETOOTH_DEVICE_SEARCH_PARAMS: cnq/cnr/cnp/cnt/cns return authenticated,
	/// remembered, unknown, connected devices and issue an inquiry; cnu is the timeout
	/// multiplier, cnv the radio.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeSearchOptions
	{
		internal uint Size;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool cnq;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool cnr;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool cnp;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool cnt;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool cns;
		internal byte cnu;
		internal IntPtr cnv;

		internal void cnw()
		{
			this.Size = (uint)Marshal.SizeOf(typeof(NativeSearchOptions));
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeSystemTime
	{
		internal ushort Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds;
	}

	/// <summary>BLUETOOTH_DEVICE_INFO: cow is the address, cox the class of device, cpd the
	/// name.</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct NativeRadioInfo
	{
		internal uint Size;
		internal ulong cow;
		internal uint cox;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool Connected;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool Remembered;
		[MarshalAs(UnmanagedType.Bool)]
		internal bool Authenticated;
		internal NativeSystemTime LastSeen;
		internal NativeSystemTime LastUsed;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 248)]
		internal string cpd;

		internal void cpe()
		{
			this.Size = (uint)Marshal.SizeOf(typeof(NativeRadioInfo));
		}
	}

	/// <summary>BLUETOOTH_ADDRESS</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeDeviceAddress
	{
		internal ulong cph;
	}

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindFirstRadio", SetLastError = true)]
	internal static extern IntPtr cnh(ref NativeFindState findParams, out IntPtr radio);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindRadioClose", SetLastError = true)]
	internal static extern bool cnj(IntPtr find);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindFirstDevice", SetLastError = true)]
	internal static extern IntPtr cmx(ref NativeSearchOptions searchParams, ref NativeRadioInfo device);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindNextDevice", SetLastError = true)]
	internal static extern bool cmy(IntPtr find, ref NativeRadioInfo device);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothFindDeviceClose", SetLastError = true)]
	internal static extern bool cmz(IntPtr find);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothSetServiceState", SetLastError = true)]
	internal static extern uint cnc(IntPtr radio, ref NativeRadioInfo device, ref Guid service, NativeServiceAction action);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothRemoveDevice", SetLastError = true)]
	internal static extern uint cnb(ref NativeDeviceAddress address);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothEnableDiscovery", SetLastError = true)]
	internal static extern bool cnl(IntPtr radio, bool enabled);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothEnableIncomingConnections", SetLastError = true)]
	internal static extern bool cnm(IntPtr radio, bool enabled);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothUpdateDeviceRecord", SetLastError = true)]
	internal static extern uint cnn(ref NativeRadioInfo device);

	[DllImport("irprops.cpl", EntryPoint = "BluetoothGetDeviceInfo", SetLastError = true)]
	internal static extern uint cng(IntPtr radio, ref NativeRadioInfo device);
}
