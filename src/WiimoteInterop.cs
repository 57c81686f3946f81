using System;
using System.Runtime.InteropServices;

/// <summary>
/// The messages of the named-pipe protocol that serves the Wii Remotes to other programs. Every
/// message is a struct sent as its marshalled bytes after a type id; both ends register the same
/// ids through RegisterCodec.
/// </summary>
public static class WiimoteInterop
{
	/// <summary>
	/// Registers every message type under its id, the same on the server and the client.
	/// </summary>
	internal static void RegisterCodec(TypeIdRegistry codec)
	{
		Type[] types = { typeof(FloatSetting), typeof(RumbleCommand), typeof(CalibrationData), typeof(ControllerStateReport),
			typeof(DisconnectNotice), typeof(DeviceIdRequest), typeof(DataToggle), typeof(CloseRequest), typeof(VersionInfo),
			typeof(AccelerometerReport), typeof(MemoryWriteRequest), typeof(ChunkHeader), typeof(FeatureFlags),
			typeof(ConnectionRequest), typeof(ReportModeRequest), typeof(WiimoteDeviceInfo), typeof(WiimoteData) };
		for (int i = 0; i < types.Length; i++)
		{
			codec.Register((uint)(i + 1), types[i]);
		}
	}

	public enum CalibratingType
	{
		NotCalibrating,
		Calibrating,
		CalibrationDone,
	}

	/// <summary>
	/// A single report, or continuous reports started or stopped.
	/// </summary>
	public enum ReportMode
	{
		DeviceDataSingle,
		DeviceDataContinuousStart,
		DeviceDataContinuousStop,
	}

	/// <summary>
	/// The sample format of a sound; cast to WiimoteHandle.SoundFormat.
	/// </summary>
	public enum ChannelType
	{
		PCM8Bit,
		ADPCM4Bit,
	}

	/// <summary>
	/// How a sound is played; cast to WiimoteHandle.PlaybackMode.
	/// </summary>
	public enum DataFormat
	{
		Queue,
		StopAllAndPlay,
		DontPlay,
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct FloatSetting
	{
		public int DeviceId;
		public float Value;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct RumbleCommand
	{
		public int DeviceId;
		public bool Enabled;
	}

	/// <summary>
	/// Plays a sound uploaded earlier under BufferId.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CalibrationData
	{
		public int DeviceId;
		public int BufferId;
		public float SampleRate;
		public float Volume;
		public DataFormat Mode;
		public int RepeatCount;
		public uint Duration;
	}

	/// <summary>
	/// Plays a sound file by its path.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ControllerStateReport
	{
		public int DeviceId;
		public float SampleRate;
		public float Volume;
		public ChannelType Format;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string FilePath;
		public DataFormat Mode;
		public int RepeatCount;
		public uint Duration;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DisconnectNotice
	{
		public int DeviceId;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DeviceIdRequest
	{
		public int DeviceId;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DataToggle
	{
		public int DeviceId;
		public bool Enabled;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct CloseRequest
	{
		public int BufferId;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct VersionInfo
	{
		public byte DeviceCount;
		public fixed int DeviceIds[16];
		public uint ProcessId;
		public int Major;
		public int Minor;
		public int Build;
		public int Revision;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct AccelerometerReport
	{
		public int DeviceId;
		public float SampleRate;
		public float Volume;
		public byte BitDepth;
		public int BufferSize;
		public DataFormat Mode;
		public int RepeatCount;
	}

	/// <summary>
	/// One chunk of a sound upload.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct MemoryWriteRequest
	{
		public int BufferId;
		public float SampleRate;
		public int ChunkIndex;
		public int TotalSize;
		public int ChunkSize;
		public ChannelType Format;
		public fixed byte Data[512];
	}

	/// <summary>
	/// A sound upload through shared memory.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ChunkHeader
	{
		public int BufferId;
		public float SampleRate;
		public int TotalSize;
		public ChannelType Format;
		public IntPtr SharedMemory;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct FeatureFlags
	{
		public int DeviceId;
		public bool Feature1;
		public bool Feature2;
		public bool Feature3;
		public bool Feature4;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ConnectionRequest
	{
		public int DeviceId;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ReportModeRequest
	{
		public int DeviceId;
		public ReportMode Mode;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct WiimoteDeviceInfo
	{
		public int ID;
		public bool Available;
		public bool HasWiimote;
		public bool HasNunchuk;
		public bool HasClassicController;
		public bool HasBalanceBoard;
		public bool MotionPlusActive;
		public float BatteryLevel;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string HIDDevicePath;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct IRLocation
	{
		public float X;
		public float Y;
	}

	/// <summary>
	/// One IR dot, at 0..1 of the camera's view.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct IRSensor
	{
		public bool Found;
		public IRLocation Location;
		public byte Size;
	}

	/// <summary>
	/// A 4x4 matrix, row by row, as Math3D.Matrix4F holds it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Matrix4F
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		/// <summary>
		/// Copies a Math3D.Matrix4F.
		/// </summary>
		public static Matrix4F FromObject(object value)
		{
			Math3D.Matrix4F m = (Math3D.Matrix4F)value;
			Matrix4F result;
			result.M11 = m.M11; result.M12 = m.M12; result.M13 = m.M13; result.M14 = m.M14;
			result.M21 = m.M21; result.M22 = m.M22; result.M23 = m.M23; result.M24 = m.M24;
			result.M31 = m.M31; result.M32 = m.M32; result.M33 = m.M33; result.M34 = m.M34;
			result.M41 = m.M41; result.M42 = m.M42; result.M43 = m.M43; result.M44 = m.M44;
			return result;
		}

		/// <summary>
		/// Builds the Math3D.Matrix4F and converts it to the given type.
		/// </summary>
		public static object ConvertTo(Matrix4F value, Type type)
		{
			Math3D.Matrix4F m = new Math3D.Matrix4F(
				value.M11, value.M12, value.M13, value.M14,
				value.M21, value.M22, value.M23, value.M24,
				value.M31, value.M32, value.M33, value.M34,
				value.M41, value.M42, value.M43, value.M44);
			return Convert.ChangeType(m, type);
		}
	}

	/// <summary>
	/// The live data of one remote and its extensions.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WiimoteData
	{
		public int ID;
		public float BatteryLevel;
		public bool WiimoteSoundsRunning;

		public bool HasWiimote;
		public bool WiimoteButton1;
		public bool WiimoteButton2;
		public bool WiimoteButtonA;
		public bool WiimoteButtonB;
		public bool WiimoteButtonHome;
		public bool WiimoteButtonMinus;
		public bool WiimoteButtonPlus;
		public bool WiimoteDPadUp;
		public bool WiimoteDPadDown;
		public bool WiimoteDPadLeft;
		public bool WiimoteDPadRight;
		public bool WiimoteLed1;
		public bool WiimoteLed2;
		public bool WiimoteLed3;
		public bool WiimoteLed4;
		public bool WiimoteRumble;
		public float WiimoteAccelX;
		public float WiimoteAccelY;
		public float WiimoteAccelZ;
		public IRSensor WiimoteIRSensor1;
		public IRSensor WiimoteIRSensor2;
		public IRSensor WiimoteIRSensor3;
		public IRSensor WiimoteIRSensor4;
		public float WiimotePointerX;
		public float WiimotePointerY;
		public float WiimotePointerRotation;

		public bool HasNunchuk;
		public bool NunchukButtonC;
		public bool NunchukButtonZ;
		public float NunchukAccelX;
		public float NunchukAccelY;
		public float NunchukAccelZ;
		public float NunchukStickX;
		public float NunchukStickY;

		public bool HasClassicController;
		public bool ClassicControllerButtonA;
		public bool ClassicControllerButtonB;
		public bool ClassicControllerButtonX;
		public bool ClassicControllerButtonY;
		public bool ClassicControllerDPadUp;
		public bool ClassicControllerDPadDown;
		public bool ClassicControllerDPadLeft;
		public bool ClassicControllerDPadRight;
		public bool ClassicControllerButtonMinus;
		public bool ClassicControllerButtonPlus;
		public bool ClassicControllerButtonHome;
		public bool ClassicControllerButtonZl;
		public bool ClassicControllerButtonZr;
		public bool ClassicControllerButtonL;
		public bool ClassicControllerButtonR;
		public float ClassicControllerL;
		public float ClassicControllerR;
		public float ClassicControllerLeftStickX;
		public float ClassicControllerLeftStickY;
		public float ClassicControllerRightStickX;
		public float ClassicControllerRightStickY;

		public bool HasBalanceBoard;
		public bool BalanceBoardCalibrating;
		public bool BalanceBoardButton;
		public bool BalanceBoardLed;
		public float BalanceBoardKg;
		public float BalanceBoardKgTopLeftKg;
		public float BalanceBoardKgTopRightKg;
		public float BalanceBoardKgBottomLeftKg;
		public float BalanceBoardKgBottomRightKg;
		public float BalanceBoardCenterOfGravityX;
		public float BalanceBoardCenterOfGravityY;

		public bool MotionPlusAvailable;
		public bool MotionPlusBuiltIn;
		public bool MotionPlusEnableIfAvailable;
		public bool MotionPlusActive;
		public bool MotionPlusIsCalibrating;
		public CalibratingType MotionPlusCalibrating;
		public float MotionPlusRoll;
		public float MotionPlusPitch;
		public float MotionPlusYaw;
		public float MotionPlusPointerX;
		public float MotionPlusPointerY;
		public float MotionPlusPointerZ;
		public Matrix4F MotionPlusRotationMatrix;
	}
}
