/*
 * Defines the per-remote state class and the value-type structs it nests for buttons,
 * accelerometer, LEDs and each extension. Because nearly every member is a struct, MemberwiseClone
 * copies them by value, and Copy then gives the IR sensor array its own clone. The structs use
 * sequential layout and are serializable, and most fields carry Marker while the structs carry
 * Setting.
 */
using System;
using System.Runtime.InteropServices;

namespace WiimoteLib
{
	/// <summary>
	/// Everything one remote reports: filled from its input reports by WiimoteHandle, which hands
	/// a copy to the state-changed handlers.
	/// </summary>
	[Serializable]
	internal class WiimoteState
	{
		internal AccelCalibrationInfo AccelCalibrationInfo;
		internal AccelState AccelState;
		internal ButtonState ButtonState;
		/// <summary>
		/// IRState is a struct, but its IRSensors field is an array reference, so a plain
		/// memberwise copy would share it.
		/// </summary>
		internal IRState IRState;
		internal float Battery;
		internal bool Rumble;
		internal bool Extension;
		internal ExtensionType ExtensionType;
		internal NunchukState NunchukState;
		internal ClassicControllerState ClassicControllerState;
		internal BalanceBoardState BalanceBoardState;
		internal MotionPlusState MotionPlusState;
		internal LEDState LEDState;

		/// <summary>
		/// Allocates four sensor slots. Without this, IRSensors would be null and the Clone call in
		/// Copy would throw.
		/// </summary>
		internal WiimoteState()
		{
			this.IRState.IRSensors = new IRSensor[4];
		}

		internal WiimoteState Copy()
		{
			// This copies the struct fields by value, but copy.IRState.IRSensors still points at
			// the original array until the next line replaces it.
			WiimoteState copy = (WiimoteState)this.MemberwiseClone();
			// Array.Clone is shallow. After this, writes to this object's sensor slots no longer
			// show up in the copy, and the elements are copied the way Array.Clone copies them.
			copy.IRState.IRSensors = (IRSensor[])this.IRState.IRSensors.Clone();
			return copy;
		}
	}

	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	internal struct ClassicControllerCalibrationInfo
	{
	}

	/// <summary>
	/// The sketch pen controller reads A on each report, and a pressed A starts calibration.
	/// </summary>
	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct ButtonState
	{
		[Marker]
		internal bool A;
		[Marker]
		internal bool B;
		[Marker]
		internal bool Plus;
		[Marker]
		internal bool Home;
		[Marker]
		internal bool Minus;
		[Marker]
		internal bool One;
		[Marker]
		internal bool Two;
		[Marker]
		internal bool Up;
		[Marker]
		internal bool Down;
		[Marker]
		internal bool Left;
		[Marker]
		internal bool Right;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct ClassicControllerButtonState
	{
		[Marker]
		internal bool A;
		[Marker]
		internal bool B;
		[Marker]
		internal bool Plus;
		[Marker]
		internal bool Home;
		[Marker]
		internal bool Minus;
		[Marker]
		internal bool Up;
		[Marker]
		internal bool Down;
		[Marker]
		internal bool Left;
		[Marker]
		internal bool Right;
		[Marker]
		internal bool X;
		[Marker]
		internal bool Y;
		[Marker]
		internal bool ZL;
		[Marker]
		internal bool ZR;
		[Marker]
		internal bool TriggerL;
		[Marker]
		internal bool TriggerR;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct ClassicControllerState
	{
		/// <summary>
		/// ClassicControllerCalibrationInfo has no fields, so this member carries no data.
		/// </summary>
		[Marker]
		internal ClassicControllerCalibrationInfo CalibrationInfo;
		[Marker]
		internal ClassicControllerButtonState ButtonState;
		/// <summary>
		/// The controller keeps raw stick points alongside PointF values, and raw bytes for the
		/// triggers alongside floats.
		/// </summary>
		[Marker]
		internal Point RawJoystickL;
		[Marker]
		internal Point RawJoystickR;
		[Marker]
		internal PointF JoystickL;
		[Marker]
		internal PointF JoystickR;
		[Marker]
		internal byte RawTriggerL;
		[Marker]
		internal byte RawTriggerR;
		[Marker]
		internal float TriggerL;
		[Marker]
		internal float TriggerR;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct AccelCalibrationInfo
	{
		[Marker]
		internal uint X0;
		[Marker]
		internal uint Y0;
		[Marker]
		internal uint Z0;
		[Marker]
		internal uint XG;
		[Marker]
		internal uint YG;
		[Marker]
		internal uint ZG;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct AccelState
	{
		[Marker]
		internal Point3 RawValues;
		[Marker]
		internal Point3F Values;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct LEDState
	{
		[Marker]
		internal bool LED1;
		[Marker]
		internal bool LED2;
		[Marker]
		internal bool LED3;
		[Marker]
		internal bool LED4;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct MotionPlusCalibrationInfo
	{
		/// <summary>
		/// Unlike most fields in these structs, GyroCalibration has no Marker attribute.
		/// </summary>
		internal GyroCalibrationInfo GyroCalibration;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct NunchukCalibrationInfo
	{
		/// <summary>
		/// AccelCalibration has no Marker, unlike the byte stick limits that follow it.
		/// </summary>
		internal AccelCalibrationInfo AccelCalibration;
		[Marker]
		internal byte MinX;
		[Marker]
		internal byte MidX;
		[Marker]
		internal byte MaxX;
		[Marker]
		internal byte MinY;
		[Marker]
		internal byte MidY;
		[Marker]
		internal byte MaxY;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct NunchukState
	{
		[Marker]
		internal NunchukCalibrationInfo CalibrationInfo;
		[Marker]
		internal AccelState AccelState;
		[Marker]
		internal Point RawJoystick;
		[Marker]
		internal PointF Joystick;
		[Marker]
		internal bool C;
		[Marker]
		internal bool Z;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct BalanceBoardCalibrationInfo
	{
		/// <summary>
		/// Three calibration sets, each with four corner readings stored as shorts.
		/// </summary>
		[Marker]
		internal BalanceBoardSensors Kg0;
		[Marker]
		internal BalanceBoardSensors Kg17;
		[Marker]
		internal BalanceBoardSensors Kg34;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct BalanceBoardSensors
	{
		[Marker]
		internal short TopRight;
		[Marker]
		internal short TopLeft;
		[Marker]
		internal short BottomRight;
		[Marker]
		internal short BottomLeft;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct BalanceBoardSensorsF
	{
		[Marker]
		internal float TopRight;
		[Marker]
		internal float TopLeft;
		[Marker]
		internal float BottomRight;
		[Marker]
		internal float BottomLeft;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct BalanceBoardState
	{
		/// <summary>
		/// Each reading exists in three forms: raw shorts, floats in kilograms and floats in
		/// pounds, plus a total weight in each unit.
		/// </summary>
		[Marker]
		internal BalanceBoardSensorsF CalibrationSensor0ValuesKg;
		[Marker]
		internal BalanceBoardCalibrationInfo CalibrationInfo;
		[Marker]
		internal BalanceBoardSensors SensorValuesRaw;
		[Marker]
		internal BalanceBoardSensorsF SensorValuesKg;
		[Marker]
		internal BalanceBoardSensorsF SensorValuesLb;
		[Marker]
		internal float WeightKg;
		[Marker]
		internal float WeightLb;
		[Marker]
		internal PointF CenterOfGravity;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct GuitarButtonState
	{
		[Marker]
		internal bool StrumUp;
		[Marker]
		internal bool StrumDown;
		[Marker]
		internal bool Minus;
		[Marker]
		internal bool Plus;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct GuitarFretButtonState
	{
		[Marker]
		internal bool Green;
		[Marker]
		internal bool Red;
		[Marker]
		internal bool Yellow;
		[Marker]
		internal bool Blue;
		[Marker]
		internal bool Orange;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct GuitarState
	{
		/// <summary>
		/// FretButtonState and TouchbarState share the same five-color struct type.
		/// </summary>
		[Marker]
		internal GuitarType GuitarType;
		[Marker]
		internal GuitarButtonState ButtonState;
		[Marker]
		internal GuitarFretButtonState FretButtonState;
		[Marker]
		internal GuitarFretButtonState TouchbarState;
		[Marker]
		internal Point RawJoystick;
		[Marker]
		internal PointF Joystick;
		[Marker]
		internal byte RawWhammyBar;
		[Marker]
		internal float WhammyBar;
	}

	/// <summary>
	/// Only two guitar variants are distinguished.
	/// </summary>
	internal enum GuitarType
	{
		GuitarHero3,
		GuitarHeroWorldTour,
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct GyroCalibrationInfo
	{
		[Marker]
		internal uint Yaw0;
		[Marker]
		internal uint Roll0;
		[Marker]
		internal uint Pitch0;
		[Marker]
		internal uint YawG;
		[Marker]
		internal uint RollG;
		[Marker]
		internal uint PitchG;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct GyroState
	{
		/// <summary>
		/// RawValues and Values hold raw and converted readings, and each axis also has a separate
		/// fast flag.
		/// </summary>
		[Marker]
		internal Gyro3 RawValues;
		[Marker]
		internal Gyro3F Values;
		[Marker]
		internal bool YawFast;
		[Marker]
		internal bool RollFast;
		[Marker]
		internal bool PitchFast;
	}
}
