/*
 * Lists the controller modes a user can pick. Each ControllerInfo attribute gives a display label,
 * an uppercase key, two booleans and the controller class tied to that mode. Unknown is pinned to
 * -1, so Pointer takes 0 and the later members count up from there.
 */
using System;
using WiiMouseUtils.WiiMouseFingers;
using WiiMouseUtils.WiiMouseGlasses;
using WiiMouseUtils.WiiMouseGlassesSingleLED;
using WiiMouseUtils.WiiMouseMPPointer;
using WiiMouseUtils.WiiMousePen;
using WiiMouseUtils.WiiMousePointer;
using WiiMouseUtils.WiiMousePPJoy;
using WiiMouseUtils.WiiMouseSketchPen;
using WiiMouseUtils.WiiMouseNamedPipe;

namespace WiiMouse
{
	internal enum ControllerType
	{
		Unknown = -1,
		[ControllerInfo("Mouse Pointer", "POINTER", false, false, typeof(WiiMousePointerController))]
		Pointer,
		[ControllerInfo("Motion Plus Mouse Pointer", "MPPOINTER", false, false, typeof(WiiMouseMPPointerController))]
		MPPointer,
		[ControllerInfo("Mouse Pen Pointer", "PENPOINTER", false, false, typeof(WiiMousePenPointerController))]
		PenPointer,
		[ControllerInfo("Sketch Pen (Whiteboard)", "SKETCHPEN", false, false, typeof(WiiMouseSketchPenController))]
		SketchPen,
		/// <summary>
		/// Fingers, Glasses and GlassesSingleLED set the first boolean. PPJoystick and NamedPipe
		/// set the second one instead.
		/// </summary>
		[ControllerInfo("Mouse Fingers", "FINGERS", true, false, typeof(WiiMouseFingersController))]
		Fingers,
		[ControllerInfo("Mouse Glasses", "GLASSES", true, false, typeof(WiiMouseGlassesController))]
		Glasses,
		[ControllerInfo("Mouse Glasses Single LED", "GLASSESSINGLELED", true, false, typeof(WiiMouseGlassesSingleLEDController))]
		GlassesSingleLED,
		[ControllerInfo("Custom / Script / PP Joystick", "JOYSTICK", false, true, typeof(WiiMousePPJoyController))]
		PPJoystick,
		[ControllerInfo("Named Pipe", "NAMEDPIPE", false, true, typeof(WiiMouseNamedPipeController))]
		NamedPipe,
	}
}
