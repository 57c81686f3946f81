/*
 * Field attribute describing one input mapping: an optional label, an index, the kind of input,
 * mouse flags and a PPJoy destination class. The shorter constructors all chain to the
 * five-argument one, filling what they omit with index -1, kind Unknown and flags None. The
 * kind-only form also sets destination Unknown. The getters return the stored values unchanged.
 */
using System;

using WiiMouseUtils;

#pragma warning disable CS1591

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
internal sealed class MappingAttribute : Attribute
{
  /// <summary>
  /// Single-bit values meant to be combined, e.g. MouseX | MouseRelative is 20.
  /// </summary>
  [Flags]
  internal enum MouseFlags
  {
    None = 0,
    MouseDirectInput = 1,
    MouseWheel = 2,
    MouseX = 4,
    MouseY = 8,
    MouseRelative = 16,
    MouseAbsolute = 32,
    MousePositive = 64,
    MouseNegative = 128
  }

  internal enum InputKind
  {
    Unknown,
    Mouse,
    VirtualKey,
    TypeAnalog,
    TypeDigital
  }

  protected string label;
  protected int index;
  protected MappingAttribute.InputKind kind;
  protected MappingAttribute.MouseFlags flags;
  protected PPJoyInterface.MappingDestinationClassEnum destination;

  internal MappingAttribute(string label, int index, MappingAttribute.InputKind kind, MappingAttribute.MouseFlags flags, PPJoyInterface.MappingDestinationClassEnum destination)
  {
  	this.destination = destination;
  	this.label = label;
  	this.index = index;
  	this.kind = kind;
  	this.flags = flags;
  }

  /// <summary>
  /// Chains through the four-argument form, which supplies MouseFlags.None.
  /// </summary>
  internal MappingAttribute(string label, MappingAttribute.InputKind kind, PPJoyInterface.MappingDestinationClassEnum destination) : this(label, -1, kind, destination)
  {
  }

  internal MappingAttribute(string label, int index, MappingAttribute.InputKind kind, PPJoyInterface.MappingDestinationClassEnum destination) : this(label, index, kind, MappingAttribute.MouseFlags.None, destination)
  {
  }

  internal MappingAttribute(string label, int index, PPJoyInterface.MappingDestinationClassEnum destination) : this(label, index, MappingAttribute.InputKind.Unknown, MappingAttribute.MouseFlags.None, destination)
  {
  }

  internal MappingAttribute(string label, PPJoyInterface.MappingDestinationClassEnum destination) : this(label, -1, MappingAttribute.InputKind.Unknown, MappingAttribute.MouseFlags.None, destination)
  {
  }

  internal MappingAttribute(MappingAttribute.InputKind kind, PPJoyInterface.MappingDestinationClassEnum destination) : this(null, -1, kind, MappingAttribute.MouseFlags.None, destination)
  {
  }

  internal MappingAttribute(MappingAttribute.InputKind kind) : this(null, -1, kind, MappingAttribute.MouseFlags.None, PPJoyInterface.MappingDestinationClassEnum.Unknown)
  {
  }

  internal string GetDisplayText()
  {
  	// An entry without a label gives null; otherwise the text is formatted from the destination's
  	// prefix and the label.
  	if (this.label == null)
  	{
  		return null;
  	}
  	return string.Format(StringDecoder.Decode(-1375325327), MappingDestinationExtensions.GetPrefix(this.destination), this.label);
  }

  internal int GetIndex()
  {
  	return this.index;
  }

	internal MappingAttribute.InputKind GetKind()
  {
  	return this.kind;
  }

  internal PPJoyInterface.MappingDestinationClassEnum GetDestination()
  {
  	return this.destination;
  }

  internal MappingAttribute.MouseFlags GetFlags()
  {
  	return this.flags;
  }
}
