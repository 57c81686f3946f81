using System;
using System.Runtime.InteropServices;

namespace WiimoteLib
{
	//
	// <summary>Describes the current state of the Wii Motion Plus</summary>
	//
	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct MotionPlusState
	{
		//
		// <summary>The current state of the extension connection</summary>
		//
		[Marker]
		internal bool ExtensionConnected;
		//
		// <summary>Some other extension is using the Motion Plus wire connection</summary>
		//
		[Marker]
		internal bool PassThrough;
		//
		// <summary>Calibration info read from the Motion Plus</summary>
		//
		[Marker]
		internal MotionPlusCalibrationInfo CalibrationInfo;
		//
		// <summary>Current yaw, pitch, roll, fast flags</summary>
		//
		[Marker]
		internal GyroState GyroState;

		/// <summary>
		/// ExtensionId and MotionPlusStatus both define MotionPlusBuiltIn with the same value,
		/// 1099511627776.
		/// </summary>
		[Marker]
		internal bool BuiltIntoWiimote;

		[Marker]
		internal bool Available;

		[Marker]
		internal bool EnableIfAvailable;
	}
}
