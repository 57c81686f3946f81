/*
 * Defines the destination classes and destination types that a mapping can target. Attributes
 * carry the display text and metadata. Each MappingDestinationTypeEnum member's Mapping attribute
 * gives a label, the input kind it expects and the MappingDestinationClassEnum it belongs to, so
 * code that reads the attributes can group the types by class. Mouse members also carry an integer
 * index and a MouseFlags value cast from an integer.
 */
using System;

namespace PPJoyInterface
{
	/// <summary>
	/// Each class except Unknown has a DeviceDescriptor with a prefix string. Axis, Button and Key
	/// also have a format string whose {0} takes a number.
	/// </summary>
	internal enum MappingDestinationClassEnum
	{
		Unknown,
		[DeviceDescriptor("Axis ", "Axis {0}")]
		Axis,
		/// <summary>
		/// Button and Key pass three extra booleans, and they differ only in the second one.
		/// </summary>
		[DeviceDescriptor("Button ", "Button {0}", false, false, true)]
		Button,
		[DeviceDescriptor("Key ", "Key {0}", false, true, true)]
		Key,
		/// <summary>
		/// Mouse gives no format string, only the prefix and three booleans.
		/// </summary>
		[DeviceDescriptor("Mouse ", true, true, false)]
		Mouse,
	}

	internal enum MappingDestinationTypeEnum
	{
		/// <summary>
		/// Unknown has no label and points at the Unknown class, so it pairs with no real
		/// destination.
		/// </summary>
		[Mapping(MappingAttribute.InputKind.Unknown, MappingDestinationClassEnum.Unknown)]
		Unknown,
		// Axis
		[Mapping("Analog", MappingAttribute.InputKind.TypeAnalog, MappingDestinationClassEnum.Axis)]
		Analog,
		[Mapping("Analog Minimum", MappingAttribute.InputKind.TypeAnalog, MappingDestinationClassEnum.Axis)]
		AnalogMin,
		[Mapping("Analog Maximum", MappingAttribute.InputKind.TypeAnalog, MappingDestinationClassEnum.Axis)]
		AnalogMax,
		// Button
		[Mapping("Digital", MappingAttribute.InputKind.TypeDigital, MappingDestinationClassEnum.Button)]
		Digital,
		[Mapping("Digital Half Minimum", MappingAttribute.InputKind.TypeDigital, MappingDestinationClassEnum.Button)]
		DigitalHalfMin,
		[Mapping("Digital Half Maximum", MappingAttribute.InputKind.TypeDigital, MappingDestinationClassEnum.Button)]
		DigitalHalfMax,
		// Keyboard or mouse button
		[Mapping("Virtual Key", MappingAttribute.InputKind.VirtualKey, MappingDestinationClassEnum.Key)]
		VirtualKey,
		[Mapping("Half Minimum", MappingAttribute.InputKind.VirtualKey, MappingDestinationClassEnum.Key)]
		VirtualKeyHalfMin,
		[Mapping("Half Maximum", MappingAttribute.InputKind.VirtualKey, MappingDestinationClassEnum.Key)]
		VirtualKeyHalfMax,
		// Mouse
		[Mapping("X", 0, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)228, MappingDestinationClassEnum.Mouse)]
		MouseX,
		[Mapping("Y", 1, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)232, MappingDestinationClassEnum.Mouse)]
		MouseY,
		[Mapping("Rel Right", 3, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)84, MappingDestinationClassEnum.Mouse)]
		MouseRelativeXRight,
		[Mapping("Rel Left", 2, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)148, MappingDestinationClassEnum.Mouse)]
		MouseRelativeXLeft,
		[Mapping("Rel Up", 5, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)152, MappingDestinationClassEnum.Mouse)]
		MouseRelativeYUp,
		[Mapping("Rel Down", 4, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)88, MappingDestinationClassEnum.Mouse)]
		MouseRelativeYDown,
		[Mapping("Wheel Up", 9, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)138, MappingDestinationClassEnum.Mouse)]
		MouseWheelUp,
		[Mapping("Wheel Down", 8, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)74, MappingDestinationClassEnum.Mouse)]
		MouseWheelDown,
		[Mapping("Wheel Left", 6, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)134, MappingDestinationClassEnum.Mouse)]
		MouseWheelLeft,
		[Mapping("Wheel Right", 7, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)70, MappingDestinationClassEnum.Mouse)]
		MouseWheelRight,
		[Mapping("DirectInput Rel X", 10, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)213, MappingDestinationClassEnum.Mouse)]
		MouseDIRelX,
		[Mapping("DirectInput Rel Y", 11, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)217, MappingDestinationClassEnum.Mouse)]
		MouseDIRelY,
		[Mapping("DirectInput X", 12, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)229, MappingDestinationClassEnum.Mouse)]
		MouseDIAbsX,
		[Mapping("DirectInput Y", 13, MappingAttribute.InputKind.Mouse, (MappingAttribute.MouseFlags)233, MappingDestinationClassEnum.Mouse)]
		MouseDIAbsY,
	}
}
