using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using WiimoteLib;

/// <summary>
/// One Wii Remote reached through the HID layer: found with SetupAPI and hid.dll, opened with
/// CreateFile, its input reports read on a thread of its own and parsed into a WiimoteState, its
/// output reports (LEDs, rumble, report mode, IR camera, status, memory, speaker) written to the
/// same handle.
/// </summary>
internal class WiimoteHandle : IDisposable
{
	internal delegate bool DeviceFoundHandler(string devicePath);

	internal enum PlaybackMode
	{
		Queue,
		StopAllAndPlay,
		DontPlay,
	}

	internal enum SoundFormat
	{
		PCM8Bit,
		ADPCM,
	}

	#region -= HID access =-

	private const int VendorId = 0x057E;
	private const int ProductWiimote = 0x0306;
	private const int ProductWiimotePlus = 0x0330;
	private const int ReportLength = 22;
	private const uint DIGCF_PRESENT = 0x02;
	private const uint DIGCF_DEVICEINTERFACE = 0x10;
	private const uint GENERIC_READ = 0x80000000;
	private const uint GENERIC_WRITE = 0x40000000;
	private const uint FILE_SHARE_READ_WRITE = 0x03;
	private const uint OPEN_EXISTING = 3;

	[StructLayout(LayoutKind.Sequential)]
	private struct DeviceInterfaceData
	{
		internal int Size;
		internal Guid InterfaceClassGuid;
		internal int Flags;
		internal IntPtr Reserved;
	}

	[StructLayout(LayoutKind.Sequential)]
	private struct HiddAttributes
	{
		internal int Size;
		internal ushort VendorID;
		internal ushort ProductID;
		internal ushort VersionNumber;
	}

	[DllImport("hid.dll")]
	private static extern void HidD_GetHidGuid(out Guid hidGuid);

	[DllImport("hid.dll")]
	private static extern bool HidD_GetAttributes(IntPtr device, ref HiddAttributes attributes);

	[DllImport("setupapi.dll", CharSet = CharSet.Auto)]
	private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr parent, uint flags);

	[DllImport("setupapi.dll", SetLastError = true)]
	private static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid, int memberIndex, ref DeviceInterfaceData deviceInterfaceData);

	[DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
	private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref DeviceInterfaceData deviceInterfaceData, IntPtr detail, int detailSize, out int requiredSize, IntPtr deviceInfoData);

	[DllImport("setupapi.dll")]
	private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
	private static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

	[DllImport("kernel32.dll", SetLastError = true)]
	private static extern bool ReadFile(IntPtr file, byte[] buffer, int count, out int read, IntPtr overlapped);

	[DllImport("kernel32.dll", SetLastError = true)]
	private static extern bool WriteFile(IntPtr file, byte[] buffer, int count, out int written, IntPtr overlapped);

	[DllImport("kernel32.dll", SetLastError = true)]
	private static extern bool CancelIoEx(IntPtr file, IntPtr overlapped);

	[DllImport("kernel32.dll", SetLastError = true)]
	private static extern bool CloseHandle(IntPtr handle);

	private static readonly IntPtr InvalidHandle = new IntPtr(-1);

	/// <summary>
	/// Calls found with the path of each remote present, until it returns false. Throws
	/// ScanFailure when no remote is present.
	/// </summary>
	internal static void EnumerateDevices(DeviceFoundHandler found)
	{
		Guid guid;
		HidD_GetHidGuid(out guid);
		IntPtr set = SetupDiGetClassDevs(ref guid, null, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
		bool any = false;
		try
		{
			DeviceInterfaceData data = new DeviceInterfaceData();
			data.Size = Marshal.SizeOf(data);
			for (int index = 0; SetupDiEnumDeviceInterfaces(set, IntPtr.Zero, ref guid, index, ref data); index++)
			{
				string path = GetInterfacePath(set, ref data);
				if (path == null || !IsRemote(path))
				{
					continue;
				}
				any = true;
				if (!found(path))
				{
					break;
				}
			}
		}
		finally
		{
			SetupDiDestroyDeviceInfoList(set);
		}
		if (!any)
		{
			throw new ScanFailure();
		}
	}

	private static string GetInterfacePath(IntPtr set, ref DeviceInterfaceData data)
	{
		int size;
		SetupDiGetDeviceInterfaceDetail(set, ref data, IntPtr.Zero, 0, out size, IntPtr.Zero);
		if (size <= 4)
		{
			return null;
		}
		IntPtr detail = Marshal.AllocHGlobal(size);
		try
		{
			Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 4 + Marshal.SystemDefaultCharSize);
			if (!SetupDiGetDeviceInterfaceDetail(set, ref data, detail, size, out size, IntPtr.Zero))
			{
				return null;
			}
			return Marshal.PtrToStringAuto(new IntPtr(detail.ToInt64() + 4));
		}
		finally
		{
			Marshal.FreeHGlobal(detail);
		}
	}

	private static bool IsRemote(string path)
	{
		IntPtr device = CreateFile(path, 0, FILE_SHARE_READ_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
		if (device == InvalidHandle)
		{
			return false;
		}
		HiddAttributes attributes = new HiddAttributes();
		attributes.Size = Marshal.SizeOf(attributes);
		bool remote = HidD_GetAttributes(device, ref attributes) && attributes.VendorID == VendorId && (attributes.ProductID == ProductWiimote || attributes.ProductID == ProductWiimotePlus);
		CloseHandle(device);
		return remote;
	}

	#endregion

	private static readonly List<WiimoteHandle> Opened = new List<WiimoteHandle>();

	private readonly string devicePath;
	private readonly object writeLock = new object();
	private readonly WiimoteState state = new WiimoteState();
	private readonly Queue<PendingRead> pendingReads = new Queue<PendingRead>();
	private readonly ManualResetEvent ready = new ManualResetEvent(false);
	private IntPtr handle = InvalidHandle;
	private Thread readThread;
	private bool lost;
	private bool statusReceived;
	private bool calibrated;
	private DateTime lastDataReport = DateTime.MinValue;
	private InputReport reportType = InputReport.Buttons;
	private ReportPriority sensitivity = ReportPriority.Maximum;
	private bool continuous;
	private bool motionPlusCalibrating;
	private bool balanceBoardCalibrating;

	internal event EventHandler<WiimoteReportArgs> WiimoteChanged;
	internal event EventHandler<ExtensionEventArgs> WiimoteExtensionChanged;
	private EventHandler<StateChangedEventArgs> extensionChanged;
	private EventHandler<EventArgs> extensionConnected;
	private EventHandler<EventArgs> extensionDisconnected;
	private EventHandler tick;

	private sealed class PendingRead
	{
		internal int Address;
		internal byte[] Data;
		internal int Received;
		internal Action<byte[]> Done;
	}

	internal WiimoteHandle(string devicePath)
	{
		this.devicePath = devicePath;
	}

	#region -= Connection =-

	/// <summary>
	/// Opens the device, starts reading its reports and asks for its status and accelerometer
	/// calibration; WaitUntilReady waits for the answers.
	/// </summary>
	internal void Open()
	{
		IntPtr opened = CreateFile(this.devicePath, GENERIC_READ | GENERIC_WRITE, FILE_SHARE_READ_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
		if (opened == InvalidHandle)
		{
			throw new IOException(this.devicePath);
		}
		this.handle = opened;
		this.lost = false;
		this.statusReceived = false;
		this.calibrated = false;
		this.ready.Reset();
		lock (this.pendingReads)
		{
			this.pendingReads.Clear();
		}
		this.readThread = new Thread(new ThreadStart(this.ReadLoop));
		this.readThread.IsBackground = true;
		this.readThread.Start();
		lock (Opened)
		{
			Opened.Add(this);
		}
		this.RequestStatus();
		this.RequestCalibration();
	}

	/// <summary>
	/// The inactive Motion Plus is asked for first, so the remote is ready only once it is known.
	/// </summary>
	private void RequestCalibration()
	{
		this.ReadMemory(0xA600FA, 6, delegate (byte[] data)
		{
			this.state.MotionPlusState.Available = data != null && data[2] == 0xA6 && data[5] == 0x05;
		});
		this.ReadMemory(0x0016, 7, delegate (byte[] data)
		{
			if (data != null)
			{
				this.state.AccelCalibrationInfo.X0 = data[0];
				this.state.AccelCalibrationInfo.Y0 = data[1];
				this.state.AccelCalibrationInfo.Z0 = data[2];
				this.state.AccelCalibrationInfo.XG = data[4];
				this.state.AccelCalibrationInfo.YG = data[5];
				this.state.AccelCalibrationInfo.ZG = data[6];
				this.calibrated = true;
				this.UpdateReady();
			}
		});
	}

	/// <summary>
	/// Waits up to timeout ms for the status and calibration answers; when they have not come,
	/// asks again and waits retryAfter ms more. True once the remote is set up.
	/// </summary>
	internal bool WaitUntilReady(int timeout, int retryAfter)
	{
		if (this.ready.WaitOne(timeout))
		{
			return true;
		}
		if (this.lost)
		{
			throw new IOException(this.devicePath);
		}
		if (!this.statusReceived)
		{
			this.RequestStatus();
		}
		if (!this.calibrated)
		{
			this.RequestCalibration();
		}
		return this.ready.WaitOne(retryAfter);
	}

	private void UpdateReady()
	{
		if (this.statusReceived && this.calibrated)
		{
			this.ready.Set();
		}
	}

	internal void Reconnect()
	{
		this.Close();
		this.Open();
		this.SetLEDs(this.state.LEDState.LED1, this.state.LEDState.LED2, this.state.LEDState.LED3, this.state.LEDState.LED4);
		this.SetReportType(this.reportType, this.sensitivity, this.continuous);
	}

	internal void Close()
	{
		IntPtr current = this.handle;
		this.handle = InvalidHandle;
		if (current != InvalidHandle)
		{
			CancelIoEx(current, IntPtr.Zero);
			CloseHandle(current);
		}
		lock (Opened)
		{
			Opened.Remove(this);
		}
	}

	public void Dispose()
	{
		this.StopPlayback();
		this.Close();
	}

	internal static void ReleaseAll()
	{
		WiimoteHandle[] all;
		lock (Opened)
		{
			all = Opened.ToArray();
		}
		foreach (WiimoteHandle handle in all)
		{
			handle.Dispose();
		}
	}

	internal string GetName()
	{
		return this.devicePath;
	}

	internal string GetDevicePath()
	{
		return this.devicePath;
	}

	internal string GetHidDevicePath()
	{
		return this.devicePath;
	}

	internal bool IsConnected()
	{
		return this.handle != InvalidHandle && !this.lost;
	}

	internal bool IsAvailable()
	{
		return this.IsConnected() && this.ready.WaitOne(0);
	}

	/// <summary>
	/// True while data reports keep coming (one within the last second).
	/// </summary>
	internal bool IsReporting()
	{
		return this.IsConnected() && (DateTime.Now - this.lastDataReport).TotalSeconds < 1.0;
	}

	internal WiimoteState GetState()
	{
		return this.state;
	}

	internal WiimoteState GetExtension()
	{
		return this.state;
	}

	#endregion

	#region -= Events =-

	internal void AddStateChanged(EventHandler<WiimoteReportArgs> handler)
	{
		this.WiimoteChanged += handler;
	}

	internal void RemoveStateChanged(EventHandler<WiimoteReportArgs> handler)
	{
		this.WiimoteChanged -= handler;
	}

	internal void AddExtensionHandler(EventHandler<ExtensionEventArgs> handler)
	{
		this.WiimoteExtensionChanged += handler;
	}

	internal void RemoveExtensionHandler(EventHandler<ExtensionEventArgs> handler)
	{
		this.WiimoteExtensionChanged -= handler;
	}

	/// <summary>
	/// Handlers are told when the remote stops answering (IsActive false).
	/// </summary>
	internal void AddExtensionChanged(EventHandler<StateChangedEventArgs> handler)
	{
		this.extensionChanged += handler;
	}

	internal void RemoveExtensionChanged(EventHandler<StateChangedEventArgs> handler)
	{
		this.extensionChanged -= handler;
	}

	internal void AddExtensionConnected(EventHandler<EventArgs> handler)
	{
		this.extensionConnected += handler;
	}

	internal void RemoveExtensionConnected(EventHandler<EventArgs> handler)
	{
		this.extensionConnected -= handler;
	}

	internal void AddExtensionDisconnected(EventHandler<EventArgs> handler)
	{
		this.extensionDisconnected += handler;
	}

	internal void RemoveExtensionDisconnected(EventHandler<EventArgs> handler)
	{
		this.extensionDisconnected -= handler;
	}

	/// <summary>
	/// Handlers are called each time a sound has finished playing.
	/// </summary>
	internal void AddTickHandler(EventHandler handler)
	{
		this.tick += handler;
	}

	internal void RemoveTickHandler(EventHandler handler)
	{
		this.tick -= handler;
	}

	private void RaiseStateChanged()
	{
		EventHandler<WiimoteReportArgs> handler = this.WiimoteChanged;
		if (handler != null)
		{
			handler(this, new WiimoteReportArgs(this.state.Copy()));
		}
	}

	private void RaiseExtensionChanged(bool connected)
	{
		EventHandler<ExtensionEventArgs> handler = this.WiimoteExtensionChanged;
		if (handler != null)
		{
			handler(this, new ExtensionEventArgs(this.state.ExtensionType, connected));
		}
		EventHandler<EventArgs> plain = connected ? this.extensionConnected : this.extensionDisconnected;
		if (plain != null)
		{
			plain(this, EventArgs.Empty);
		}
	}

	#endregion

	#region -= Extension type predicates =-

	internal static bool IsWiimote(ExtensionType type)
	{
		return type != ExtensionType.BalanceBoard;
	}

	internal static bool IsNunchuk(ExtensionType type)
	{
		return type == ExtensionType.Nunchuk || type == ExtensionType.MotionPlusNunchuk || type == ExtensionType.NunchukThroughMotionPlus;
	}

	internal static bool IsClassicController(ExtensionType type)
	{
		return type == ExtensionType.ClassicController || type == ExtensionType.MotionPlusClassicController || type == ExtensionType.ClassicControllerThroughMotionPlus;
	}

	internal static bool IsBalanceBoard(ExtensionType type)
	{
		return type == ExtensionType.BalanceBoard;
	}

	internal static bool IsMotionPlus(ExtensionType type)
	{
		return type == ExtensionType.MotionPlus || type == ExtensionType.MotionPlusNunchuk || type == ExtensionType.MotionPlusClassicController || type == ExtensionType.MotionPlusPassThroughDisable;
	}

	internal static bool HasAccelerometer(ExtensionType type)
	{
		return IsWiimote(type);
	}

	internal static bool ControllerHasIR(ExtensionType type)
	{
		return IsWiimote(type);
	}

	internal static bool ControllerHasMouseKeys(ExtensionType type)
	{
		return IsWiimote(type);
	}

	internal static bool SupportsMotionPlus(ExtensionType type)
	{
		return IsMotionPlus(type);
	}

	internal static bool SupportsWiimotePlusNunchuk(ExtensionType type)
	{
		return IsNunchuk(type);
	}

	internal static bool SupportsClassicWithMotionPlus(ExtensionType type)
	{
		return IsClassicController(type);
	}

	#endregion

	#region -= Output reports =-

	private void WriteReport(byte[] report)
	{
		IntPtr current = this.handle;
		if (current == InvalidHandle)
		{
			return;
		}
		if (this.state.Rumble)
		{
			report[1] |= 0x01;
		}
		int written;
		lock (this.writeLock)
		{
			if (!WriteFile(current, report, report.Length, out written, IntPtr.Zero))
			{
				this.lost = true;
			}
		}
	}

	private void SendReport(params byte[] bytes)
	{
		byte[] report = new byte[ReportLength];
		Array.Copy(bytes, report, bytes.Length);
		this.WriteReport(report);
	}

	/// <summary>
	/// Addresses above 0xFFFF are registers (speaker, extension, IR camera), the others EEPROM.
	/// </summary>
	private void WriteMemory(int address, params byte[] data)
	{
		byte[] report = new byte[ReportLength];
		report[0] = 0x16;
		report[1] = (byte)(address > 0xFFFF ? 0x04 : 0x00);
		report[2] = (byte)(address >> 16);
		report[3] = (byte)(address >> 8);
		report[4] = (byte)address;
		report[5] = (byte)data.Length;
		Array.Copy(data, 0, report, 6, data.Length);
		this.WriteReport(report);
	}

	/// <summary>
	/// The answer comes as 0x21 reports; done gets the bytes, or null when the remote reports an
	/// error.
	/// </summary>
	private void ReadMemory(int address, int size, Action<byte[]> done)
	{
		PendingRead read = new PendingRead();
		read.Address = address;
		read.Data = new byte[size];
		read.Done = done;
		lock (this.pendingReads)
		{
			this.pendingReads.Enqueue(read);
		}
		this.SendReport(0x17, (byte)(address > 0xFFFF ? 0x04 : 0x00), (byte)(address >> 16), (byte)(address >> 8), (byte)address, (byte)(size >> 8), (byte)size);
	}

	internal void RequestStatus()
	{
		this.SendReport(0x15, 0x00);
	}

	internal void SetLEDs(bool led1, bool led2, bool led3, bool led4)
	{
		this.state.LEDState.LED1 = led1;
		this.state.LEDState.LED2 = led2;
		this.state.LEDState.LED3 = led3;
		this.state.LEDState.LED4 = led4;
		this.SendReport(0x11, (byte)((led1 ? 0x10 : 0) | (led2 ? 0x20 : 0) | (led3 ? 0x40 : 0) | (led4 ? 0x80 : 0)));
	}

	internal void SetRumble(bool on)
	{
		this.state.Rumble = on;
		this.SetLEDs(this.state.LEDState.LED1, this.state.LEDState.LED2, this.state.LEDState.LED3, this.state.LEDState.LED4);
	}

	internal void SetReportType(InputReport type, bool continuous)
	{
		this.SetReportType(type, this.sensitivity, continuous);
	}

	/// <summary>
	/// Report types that carry IR data turn the camera on at the given sensitivity, in extended
	/// mode for 0x33 and basic mode for 0x36/0x37; the others turn it off.
	/// </summary>
	internal void SetReportType(InputReport type, ReportPriority sensitivity, bool continuous)
	{
		this.reportType = type;
		this.sensitivity = sensitivity;
		this.continuous = continuous;
		switch ((int)type)
		{
			case 0x33:
				this.EnableIR(IRMode.Extended, sensitivity);
				break;
			case 0x36:
			case 0x37:
				this.EnableIR(IRMode.Basic, sensitivity);
				break;
			default:
				this.state.IRState.Mode = IRMode.Off;
				this.SendReport(0x13, 0x00);
				this.SendReport(0x1A, 0x00);
				break;
		}
		this.SendReportType();
	}

	private void SendReportType()
	{
		this.SendReport(0x12, (byte)(this.continuous ? 0x04 : 0x00), (byte)this.reportType);
	}

	private static readonly byte[][] SensitivityBlocks = new byte[][]
	{
		new byte[] { 0x02, 0x00, 0x00, 0x71, 0x01, 0x00, 0x64, 0x00, 0xFE, 0xFD, 0x05 },
		new byte[] { 0x02, 0x00, 0x00, 0x71, 0x01, 0x00, 0x96, 0x00, 0xB4, 0xB3, 0x04 },
		new byte[] { 0x02, 0x00, 0x00, 0x71, 0x01, 0x00, 0xAA, 0x00, 0x64, 0x63, 0x03 },
		new byte[] { 0x02, 0x00, 0x00, 0x71, 0x01, 0x00, 0xC8, 0x00, 0x36, 0x35, 0x03 },
		new byte[] { 0x07, 0x00, 0x00, 0x71, 0x01, 0x00, 0x72, 0x00, 0x20, 0x1F, 0x03 },
		new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x90, 0x00, 0x41, 0x40, 0x00 },
	};

	private void EnableIR(IRMode mode, ReportPriority sensitivity)
	{
		byte[] block = SensitivityBlocks[(int)sensitivity];
		this.state.IRState.Mode = mode;
		this.SendReport(0x13, 0x04);
		this.SendReport(0x1A, 0x04);
		this.WriteMemory(0xB00030, 0x08);
		this.WriteMemory(0xB00000, block[0], block[1], block[2], block[3], block[4], block[5], block[6], block[7], block[8]);
		this.WriteMemory(0xB0001A, block[9], block[10]);
		this.WriteMemory(0xB00033, (byte)mode);
		this.WriteMemory(0xB00030, 0x08);
	}

	#endregion

	#region -= Motion Plus and Balance Board =-

	internal bool HasMotionPlus()
	{
		return this.state.MotionPlusState.Available;
	}

	internal bool GetMotionPlusType()
	{
		return this.state.MotionPlusState.EnableIfAvailable;
	}

	internal void SetMotionPlusType(bool enable)
	{
		this.EnableMotionPlus(enable);
	}

	internal void SetSensorEnabled(bool enable)
	{
		this.EnableMotionPlus(enable);
	}

	/// <summary>
	/// Activates the Motion Plus when the remote has one (writing 0x04 to 0xA600FE), or
	/// deactivates it (0x55 to 0xA400F0).
	/// </summary>
	internal void EnableMotionPlus(bool enable)
	{
		this.state.MotionPlusState.EnableIfAvailable = enable;
		if (this.state.MotionPlusState.Available)
		{
			if (enable)
			{
				this.WriteMemory(0xA600FE, 0x04);
			}
			else
			{
				this.WriteMemory(0xA400F0, 0x55);
			}
		}
	}

	/// <summary>
	/// The next data report's gyro values become the Motion Plus zero point and its sensor
	/// values the Balance Board's zero weight.
	/// </summary>
	internal void CalculateMotionPlusBias()
	{
		this.motionPlusCalibrating = true;
		this.balanceBoardCalibrating = true;
	}

	internal bool IsMotionPlusCalibrating()
	{
		return this.motionPlusCalibrating;
	}

	internal bool IsBalanceBoardCalibrating()
	{
		return this.balanceBoardCalibrating;
	}

	#endregion

	#region -= Input reports =-

	private void ReadLoop()
	{
		IntPtr current = this.handle;
		byte[] report = new byte[ReportLength];
		int count;
		while (current == this.handle && ReadFile(current, report, ReportLength, out count, IntPtr.Zero) && count > 0)
		{
			this.ParseReport(report);
		}
		if (current == this.handle)
		{
			this.lost = true;
			EventHandler<StateChangedEventArgs> handler = this.extensionChanged;
			if (handler != null)
			{
				handler(this, new StateChangedEventArgs(false));
			}
		}
	}

	private void ParseReport(byte[] report)
	{
		int type = report[0];
		if (type >= 0x20 && type <= 0x3F)
		{
			this.ParseButtons(report);
		}
		switch (type)
		{
			case 0x20:
				this.ParseStatus(report);
				break;
			case 0x21:
				this.ParseReadReply(report);
				break;
			case 0x22:
				break;
			case 0x31:
				this.ParseAccel(report, 3);
				break;
			case 0x32:
				this.ParseExtension(report, 3);
				break;
			case 0x33:
				this.ParseAccel(report, 3);
				this.ParseIR(report, 6, IRMode.Extended);
				break;
			case 0x34:
				this.ParseExtension(report, 3);
				break;
			case 0x35:
				this.ParseAccel(report, 3);
				this.ParseExtension(report, 6);
				break;
			case 0x36:
				this.ParseIR(report, 3, IRMode.Basic);
				this.ParseExtension(report, 13);
				break;
			case 0x37:
				this.ParseAccel(report, 3);
				this.ParseIR(report, 6, IRMode.Basic);
				this.ParseExtension(report, 16);
				break;
		}
		if (type >= 0x30 && type <= 0x3F)
		{
			this.lastDataReport = DateTime.Now;
			this.motionPlusCalibrating = false;
			this.balanceBoardCalibrating = false;
		}
		if (type == 0x20 || type >= 0x30 && type <= 0x3F)
		{
			this.RaiseStateChanged();
		}
	}

	private void ParseButtons(byte[] report)
	{
		this.state.ButtonState.Left = (report[1] & 0x01) != 0;
		this.state.ButtonState.Right = (report[1] & 0x02) != 0;
		this.state.ButtonState.Down = (report[1] & 0x04) != 0;
		this.state.ButtonState.Up = (report[1] & 0x08) != 0;
		this.state.ButtonState.Plus = (report[1] & 0x10) != 0;
		this.state.ButtonState.Two = (report[2] & 0x01) != 0;
		this.state.ButtonState.One = (report[2] & 0x02) != 0;
		this.state.ButtonState.B = (report[2] & 0x04) != 0;
		this.state.ButtonState.A = (report[2] & 0x08) != 0;
		this.state.ButtonState.Minus = (report[2] & 0x10) != 0;
		this.state.ButtonState.Home = (report[2] & 0x80) != 0;
	}

	/// <summary>
	/// A status report resets the remote's reporting, so the report type is sent again; an
	/// extension that came is identified by reading 0xA400FA. While the Motion Plus is asked to be
	/// active it is that extension, and writing 0x55 to 0xA400F0 would turn it off.
	/// </summary>
	private void ParseStatus(byte[] report)
	{
		bool extension = (report[3] & 0x02) != 0;
		this.state.LEDState.LED1 = (report[3] & 0x10) != 0;
		this.state.LEDState.LED2 = (report[3] & 0x20) != 0;
		this.state.LEDState.LED3 = (report[3] & 0x40) != 0;
		this.state.LEDState.LED4 = (report[3] & 0x80) != 0;
		this.state.Battery = 100.0f * report[6] / 192.0f;
		bool first = !this.statusReceived;
		this.statusReceived = true;
		if (extension && (first || !this.state.Extension))
		{
			if (!this.state.MotionPlusState.Available || !this.state.MotionPlusState.EnableIfAvailable)
			{
				this.WriteMemory(0xA400F0, 0x55);
				this.WriteMemory(0xA400FB, 0x00);
			}
			this.ReadMemory(0xA400FA, 6, this.OnExtensionId);
		}
		else if (!extension && this.state.Extension)
		{
			this.state.Extension = false;
			this.state.ExtensionType = ExtensionType.None;
			this.RaiseExtensionChanged(false);
		}
		else if (!extension)
		{
			this.state.ExtensionType = ExtensionType.None;
		}
		if (!first)
		{
			this.SendReportType();
		}
		this.UpdateReady();
	}

	private void OnExtensionId(byte[] data)
	{
		if (data == null)
		{
			return;
		}
		long id = 0;
		for (int i = 0; i < 6; i++)
		{
			id = id << 8 | data[i];
		}
		ExtensionType type;
		switch ((ExtensionId)id)
		{
			case ExtensionId.Nunchuk: type = ExtensionType.Nunchuk; break;
			case ExtensionId.ClassicController: type = ExtensionType.ClassicController; break;
			case ExtensionId.Guitar: type = ExtensionType.Guitar; break;
			case ExtensionId.Drums: type = ExtensionType.Drums; break;
			case ExtensionId.BalanceBoard: type = ExtensionType.BalanceBoard; break;
			case ExtensionId.TaikoDrum: type = ExtensionType.TaikoDrum; break;
			case ExtensionId.MotionPlus: type = ExtensionType.MotionPlus; break;
			case ExtensionId.MotionPlusNunchuk: type = ExtensionType.MotionPlusNunchuk; break;
			case ExtensionId.MotionPlusClassicController: type = ExtensionType.MotionPlusClassicController; break;
			case ExtensionId.PartiallyInserted: type = ExtensionType.PartiallyInserted; break;
			default: type = ExtensionType.UnknownExtension; break;
		}
		if (IsMotionPlus(type) && this.state.MotionPlusState.CalibrationInfo.GyroCalibration.Yaw0 == 0)
		{
			// The zero point stays 8192 until CalculateMotionPlusBias takes one.
			GyroCalibrationInfo zero = this.state.MotionPlusState.CalibrationInfo.GyroCalibration;
			zero.Yaw0 = zero.Roll0 = zero.Pitch0 = 0x2000;
			this.state.MotionPlusState.CalibrationInfo.GyroCalibration = zero;
		}
		if (type == ExtensionType.Nunchuk)
		{
			this.ReadMemory(0xA40020, 14, delegate (byte[] calibration)
			{
				if (calibration != null)
				{
					this.state.NunchukState.CalibrationInfo.AccelCalibration.X0 = calibration[0];
					this.state.NunchukState.CalibrationInfo.AccelCalibration.Y0 = calibration[1];
					this.state.NunchukState.CalibrationInfo.AccelCalibration.Z0 = calibration[2];
					this.state.NunchukState.CalibrationInfo.AccelCalibration.XG = calibration[4];
					this.state.NunchukState.CalibrationInfo.AccelCalibration.YG = calibration[5];
					this.state.NunchukState.CalibrationInfo.AccelCalibration.ZG = calibration[6];
					this.state.NunchukState.CalibrationInfo.MaxX = calibration[8];
					this.state.NunchukState.CalibrationInfo.MinX = calibration[9];
					this.state.NunchukState.CalibrationInfo.MidX = calibration[10];
					this.state.NunchukState.CalibrationInfo.MaxY = calibration[11];
					this.state.NunchukState.CalibrationInfo.MinY = calibration[12];
					this.state.NunchukState.CalibrationInfo.MidY = calibration[13];
				}
			});
		}
		this.state.Extension = true;
		this.state.ExtensionType = type;
		this.RaiseExtensionChanged(true);
		this.SendReportType();
	}

	private void ParseReadReply(byte[] report)
	{
		PendingRead read;
		lock (this.pendingReads)
		{
			if (this.pendingReads.Count == 0)
			{
				return;
			}
			read = this.pendingReads.Peek();
		}
		int size = (report[3] >> 4) + 1;
		int offset = (report[4] << 8 | report[5]) - (read.Address & 0xFFFF);
		bool failed = (report[3] & 0x0F) != 0;
		if (!failed && offset >= 0)
		{
			Array.Copy(report, 6, read.Data, offset, Math.Min(size, read.Data.Length - offset));
			read.Received = offset + size;
		}
		if (failed || read.Received >= read.Data.Length)
		{
			lock (this.pendingReads)
			{
				this.pendingReads.Dequeue();
			}
			read.Done(failed ? null : read.Data);
		}
	}

	private static float Scale(int raw, uint zero, uint gravity)
	{
		return gravity == zero ? 0.0f : (raw - (float)zero) / (gravity - (float)zero);
	}

	private void ParseAccel(byte[] report, int offset)
	{
		AccelCalibrationInfo calibration = this.state.AccelCalibrationInfo;
		this.state.AccelState.RawValues.X = report[offset];
		this.state.AccelState.RawValues.Y = report[offset + 1];
		this.state.AccelState.RawValues.Z = report[offset + 2];
		this.state.AccelState.Values.X = Scale(report[offset], calibration.X0, calibration.XG);
		this.state.AccelState.Values.Y = Scale(report[offset + 1], calibration.Y0, calibration.YG);
		this.state.AccelState.Values.Z = Scale(report[offset + 2], calibration.Z0, calibration.ZG);
	}

	/// <summary>
	/// Extended mode has 3 bytes per dot (with its size), basic mode 5 bytes per pair of dots.
	/// Positions are normalised by the camera's 1024x768 range.
	/// </summary>
	private void ParseIR(byte[] report, int offset, IRMode mode)
	{
		IRSensor[] sensors = this.state.IRState.IRSensors;
		for (int i = 0; i < 4; i++)
		{
			int x, y, size = 0;
			if (mode == IRMode.Extended)
			{
				int at = offset + i * 3;
				x = report[at] | (report[at + 2] >> 4 & 0x03) << 8;
				y = report[at + 1] | (report[at + 2] >> 6 & 0x03) << 8;
				size = report[at + 2] & 0x0F;
			}
			else
			{
				int at = offset + i / 2 * 5;
				if (i % 2 == 0)
				{
					x = report[at] | (report[at + 2] >> 4 & 0x03) << 8;
					y = report[at + 1] | (report[at + 2] >> 6 & 0x03) << 8;
				}
				else
				{
					x = report[at + 3] | (report[at + 2] & 0x03) << 8;
					y = report[at + 4] | (report[at + 2] >> 2 & 0x03) << 8;
				}
			}
			sensors[i].Found = y != 1023;
			sensors[i].Size = size;
			sensors[i].RawPosition.X = x;
			sensors[i].RawPosition.Y = y;
			sensors[i].Position.X = x / 1023.0f;
			sensors[i].Position.Y = y / 767.0f;
		}
		if (sensors[0].Found && sensors[1].Found)
		{
			this.state.IRState.RawMidpoint.X = (sensors[0].RawPosition.X + sensors[1].RawPosition.X) / 2;
			this.state.IRState.RawMidpoint.Y = (sensors[0].RawPosition.Y + sensors[1].RawPosition.Y) / 2;
			this.state.IRState.Midpoint.X = (sensors[0].Position.X + sensors[1].Position.X) / 2.0f;
			this.state.IRState.Midpoint.Y = (sensors[0].Position.Y + sensors[1].Position.Y) / 2.0f;
		}
		else if (sensors[0].Found)
		{
			this.state.IRState.RawMidpoint = sensors[0].RawPosition;
			this.state.IRState.Midpoint = sensors[0].Position;
		}
	}

	/// <summary>
	/// Motion Plus data (bit 1 of its sixth byte set) holds yaw, roll and pitch as 14-bit values
	/// around the zero point, 20 per degree per second in slow mode and 4.4 in fast mode.
	/// </summary>
	private void ParseMotionPlus(byte[] report, int offset)
	{
		GyroCalibrationInfo zero = this.state.MotionPlusState.CalibrationInfo.GyroCalibration;
		Gyro3 raw;
		raw.Yaw = report[offset] | (report[offset + 3] >> 2) << 8;
		raw.Roll = report[offset + 1] | (report[offset + 4] >> 2) << 8;
		raw.Pitch = report[offset + 2] | (report[offset + 5] >> 2) << 8;
		if (this.motionPlusCalibrating)
		{
			zero.Yaw0 = (uint)raw.Yaw;
			zero.Roll0 = (uint)raw.Roll;
			zero.Pitch0 = (uint)raw.Pitch;
			this.state.MotionPlusState.CalibrationInfo.GyroCalibration = zero;
		}
		GyroState gyro = this.state.MotionPlusState.GyroState;
		gyro.RawValues = raw;
		gyro.YawFast = (report[offset + 3] & 0x02) == 0;
		gyro.RollFast = (report[offset + 4] & 0x02) == 0;
		gyro.PitchFast = (report[offset + 3] & 0x01) == 0;
		gyro.Values.Yaw = (raw.Yaw - (float)zero.Yaw0) / (gyro.YawFast ? 4.4f : 20.0f);
		gyro.Values.Roll = (raw.Roll - (float)zero.Roll0) / (gyro.RollFast ? 4.4f : 20.0f);
		gyro.Values.Pitch = (raw.Pitch - (float)zero.Pitch0) / (gyro.PitchFast ? 4.4f : 20.0f);
		this.state.MotionPlusState.GyroState = gyro;
		this.state.MotionPlusState.ExtensionConnected = (report[offset + 4] & 0x01) != 0;
	}

	private void ParseExtension(byte[] report, int offset)
	{
		if (this.state.Extension && IsMotionPlus(this.state.ExtensionType) && (report[offset + 5] & 0x02) != 0)
		{
			this.ParseMotionPlus(report, offset);
			return;
		}
		if (!this.state.Extension || this.state.ExtensionType != ExtensionType.Nunchuk)
		{
			return;
		}
		NunchukCalibrationInfo calibration = this.state.NunchukState.CalibrationInfo;
		this.state.NunchukState.RawJoystick.X = report[offset];
		this.state.NunchukState.RawJoystick.Y = report[offset + 1];
		this.state.NunchukState.Joystick.X = calibration.MaxX == calibration.MinX ? 0.0f : (report[offset] - (float)calibration.MidX) / (calibration.MaxX - calibration.MinX);
		this.state.NunchukState.Joystick.Y = calibration.MaxY == calibration.MinY ? 0.0f : (report[offset + 1] - (float)calibration.MidY) / (calibration.MaxY - calibration.MinY);
		this.state.NunchukState.AccelState.RawValues.X = report[offset + 2];
		this.state.NunchukState.AccelState.RawValues.Y = report[offset + 3];
		this.state.NunchukState.AccelState.RawValues.Z = report[offset + 4];
		this.state.NunchukState.AccelState.Values.X = Scale(report[offset + 2], calibration.AccelCalibration.X0, calibration.AccelCalibration.XG);
		this.state.NunchukState.AccelState.Values.Y = Scale(report[offset + 3], calibration.AccelCalibration.Y0, calibration.AccelCalibration.YG);
		this.state.NunchukState.AccelState.Values.Z = Scale(report[offset + 4], calibration.AccelCalibration.Z0, calibration.AccelCalibration.ZG);
		this.state.NunchukState.C = (report[offset + 5] & 0x02) == 0;
		this.state.NunchukState.Z = (report[offset + 5] & 0x01) == 0;
	}

	#endregion

	#region -= Speaker =-

	private sealed class Sound
	{
		internal SoundFormat Format;
		internal float SampleRate;
		internal float Volume;
		internal Stream Data;
		internal int RepeatCount;
		internal uint Duration;
	}

	private readonly Queue<Sound> sounds = new Queue<Sound>();
	private Thread soundThread;
	private volatile bool stopSound;
	private volatile bool speakerOn;
	private float streamSampleRate = 3000.0f;
	private float streamVolume = 0.5f;

	internal bool AreSoundsRunning()
	{
		lock (this.sounds)
		{
			return this.soundThread != null;
		}
	}

	/// <summary>
	/// Turns the speaker on (enable, mute, configure, unmute) or off.
	/// </summary>
	internal void SetSpeaker(bool on)
	{
		this.speakerOn = on;
		if (on)
		{
			this.ConfigureSpeaker(SoundFormat.PCM8Bit, this.streamSampleRate, this.streamVolume);
		}
		else
		{
			this.SendReport(0x19, 0x04);
			this.SendReport(0x14, 0x00);
		}
	}

	private void ConfigureSpeaker(SoundFormat format, float sampleRate, float volume)
	{
		int rate = (int)((format == SoundFormat.PCM8Bit ? 12000000 : 6000000) / Math.Max(sampleRate, 1.0f));
		byte level = (byte)(Math.Max(0.0f, Math.Min(volume, 1.0f)) * (format == SoundFormat.PCM8Bit ? 0xFF : 0x40));
		this.SendReport(0x14, 0x04);
		this.SendReport(0x19, 0x04);
		this.WriteMemory(0xA20009, 0x01);
		this.WriteMemory(0xA20001, 0x08);
		this.WriteMemory(0xA20001, 0x00, (byte)(format == SoundFormat.PCM8Bit ? 0x40 : 0x00), (byte)rate, (byte)(rate >> 8), level, 0x00, 0x00);
		this.WriteMemory(0xA20008, 0x01);
		this.SendReport(0x19, 0x00);
	}

	/// <summary>
	/// The sample rate, volume and sample size later streams use.
	/// </summary>
	internal void ConfigureStream(float sampleRate, float volume, byte bitDepth, int bufferSize, PlaybackMode mode, int repeatCount)
	{
		this.streamSampleRate = sampleRate;
		this.streamVolume = volume;
		if (mode == PlaybackMode.StopAllAndPlay)
		{
			this.StopPlayback();
		}
		this.ConfigureSpeaker(bitDepth == 8 ? SoundFormat.PCM8Bit : SoundFormat.ADPCM, sampleRate, volume);
	}

	/// <summary>
	/// Plays the stream's samples, repeatCount times (at least once), cut off after duration ms
	/// when duration is not 0. Queue waits for the sounds before it; StopAllAndPlay stops them;
	/// DontPlay plays only when nothing is playing. The two callbacks are not used.
	/// </summary>
	internal void PlayStream(SoundFormat format, float sampleRate, float volume, Stream data, EventHandler started, EventHandler finished, PlaybackMode mode, int repeatCount, uint duration)
	{
		Sound sound = new Sound();
		sound.Format = format;
		sound.SampleRate = sampleRate;
		sound.Volume = volume;
		sound.Data = data;
		sound.RepeatCount = repeatCount;
		sound.Duration = duration;
		this.Enqueue(sound, mode, 0);
	}

	/// <summary>
	/// A tone of freq Hz for length ms: each period is half the shape's low nibble, half its
	/// high nibble (4-bit samples around 8), played as 8-bit PCM.
	/// </summary>
	internal void PlayTone(float freq, float volume, byte shape, int length, PlaybackMode mode, int dontPlayWaitMS)
	{
		const float rate = 4000.0f;
		int period = Math.Max(2, (int)(rate / Math.Max(freq, 1.0f)));
		byte[] samples = new byte[(int)(rate * length / 1000)];
		for (int i = 0; i < samples.Length; i++)
		{
			int nibble = i % period < period / 2 ? shape & 0x0F : shape >> 4;
			samples[i] = (byte)(sbyte)((nibble - 8) * 16);
		}
		Sound sound = new Sound();
		sound.Format = SoundFormat.PCM8Bit;
		sound.SampleRate = rate;
		sound.Volume = volume;
		sound.Data = new MemoryStream(samples);
		sound.RepeatCount = 1;
		this.Enqueue(sound, mode, dontPlayWaitMS);
	}

	internal void PlayClick()
	{
		this.PlayTone(1000.0f, 0.5f, 0xF0, 50, PlaybackMode.Queue, 0);
	}

	internal void StopStream()
	{
		this.stopSound = true;
	}

	internal void StopPlayback()
	{
		lock (this.sounds)
		{
			this.sounds.Clear();
		}
		this.stopSound = true;
	}

	internal void PlayStop()
	{
		this.StopPlayback();
	}

	private void Enqueue(Sound sound, PlaybackMode mode, int dontPlayWaitMS)
	{
		if (mode == PlaybackMode.DontPlay)
		{
			DateTime until = DateTime.Now.AddMilliseconds(dontPlayWaitMS);
			while (this.AreSoundsRunning() && DateTime.Now < until)
			{
				Thread.Sleep(10);
			}
			if (this.AreSoundsRunning())
			{
				return;
			}
		}
		else if (mode == PlaybackMode.StopAllAndPlay)
		{
			this.StopPlayback();
			Thread current = this.soundThread;
			if (current != null)
			{
				current.Join();
			}
		}
		lock (this.sounds)
		{
			this.sounds.Enqueue(sound);
			if (this.soundThread == null)
			{
				this.stopSound = false;
				this.soundThread = new Thread(new ThreadStart(this.SoundLoop));
				this.soundThread.IsBackground = true;
				this.soundThread.Start();
			}
		}
	}

	/// <summary>
	/// Sends each sound as 0x18 reports of 20 samples, paced at its sample rate.
	/// </summary>
	private void SoundLoop()
	{
		while (true)
		{
			Sound sound;
			lock (this.sounds)
			{
				if (this.sounds.Count == 0 || this.stopSound)
				{
					this.soundThread = null;
					return;
				}
				sound = this.sounds.Dequeue();
			}
			this.ConfigureSpeaker(sound.Format, sound.SampleRate, sound.Volume);
			float samplesPerByte = sound.Format == SoundFormat.PCM8Bit ? 1.0f : 2.0f;
			DateTime start = DateTime.Now;
			byte[] chunk = new byte[20];
			for (int pass = 0; pass < Math.Max(1, sound.RepeatCount) && !this.stopSound; pass++)
			{
				if (sound.Data.CanSeek)
				{
					sound.Data.Position = 0;
				}
				int count;
				DateTime next = DateTime.Now;
				while (!this.stopSound && (count = sound.Data.Read(chunk, 0, chunk.Length)) > 0)
				{
					if (sound.Duration != 0 && (DateTime.Now - start).TotalMilliseconds >= sound.Duration)
					{
						break;
					}
					byte[] report = new byte[ReportLength];
					report[0] = 0x18;
					report[1] = (byte)(count << 3);
					Array.Copy(chunk, 0, report, 2, count);
					this.WriteReport(report);
					next = next.AddMilliseconds(1000.0 * count * samplesPerByte / sound.SampleRate);
					TimeSpan wait = next - DateTime.Now;
					if (wait > TimeSpan.Zero)
					{
						Thread.Sleep(wait);
					}
				}
			}
			sound.Data.Dispose();
			this.SendReport(0x19, 0x04);
			EventHandler handler = this.tick;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}

	#endregion
}
