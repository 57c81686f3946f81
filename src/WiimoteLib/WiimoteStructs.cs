/*
 * Declares state structs for the drum and taiko extensions. DrumsState pairs each pad and the
 * pedal with a hit flag and an integer velocity, and adds Plus, Minus and a raw and converted
 * joystick. Unlike TaikoDrumState and most structs here, its fields carry no Marker attribute.
 */
using System;
using System.Runtime.InteropServices;

namespace WiimoteLib
{
	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct DrumsState
	{
		internal bool Red;
		internal bool Green;
		internal bool Blue;
		internal bool Orange;
		internal bool Yellow;
		internal bool Pedal;
		/// <summary>
		/// Velocities are plain ints, and no range is enforced by this struct.
		/// </summary>
		internal int RedVelocity;
		internal int GreenVelocity;
		internal int BlueVelocity;
		internal int OrangeVelocity;
		internal int YellowVelocity;
		internal int PedalVelocity;
		internal bool Plus;
		internal bool Minus;

		internal Point RawJoystick;
		internal PointF Joystick;
	}

	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct TaikoDrumState
	{
		[Marker]
		internal bool InnerLeft;
		[Marker]
		internal bool InnerRight;
		[Marker]
		internal bool OuterLeft;
		[Marker]
		internal bool OuterRight;
	}
}
