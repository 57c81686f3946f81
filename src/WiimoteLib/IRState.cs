using System;
using System.Runtime.InteropServices;

namespace WiimoteLib
{
	//
	// <summary>Raw and normalized data for the mote's infrared sensors.</summary>
	//
	[Serializable]
	[Setting]
	[StructLayout(LayoutKind.Sequential)]
	internal struct IRState
	{
		//
		// <summary>The current mode the IR sensors are operating in.</summary>
		//
		[Marker]
		internal IRMode Mode;
		//
		// <summary>The state of each of the IR sensors.</summary>
		//
		[Marker]
		internal IRSensor[] IRSensors;
		//
		// <summary>The midpoint of all sensors that can currently be see, in raw values.</summary>
		//
		[Marker]
		internal Point RawMidpoint;
		//
		// <summary>The midpoint of all sensors that can currently be see, normalized (0.0, 0.0 - 1.0, 1.0)</summary>
		//
		[Marker]
		internal PointF Midpoint;
	}
}
