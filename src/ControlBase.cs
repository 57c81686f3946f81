/*
 * Abstract base for an input control that has a display name and its own sample buffer. Subclasses
 * report whether they are analog or digital and push their state into the given device list
 * through Bind. The pressed and level accessors throw unless overridden, so a subclass overrides
 * only the ones that fit its kind.
 */
using System;
using System.Collections.Generic;

internal abstract class ControlBase
{
  internal abstract void Bind(List<ControllerDevice> activeVJoyDevices); // Apply function

  protected SampleBuffer Samples = new SampleBuffer();

  protected string DisplayName = string.Empty; // Name string

  internal enum ControlKind
  {
    Analog,
    Digital
  }

  internal abstract ControlKind GetKind(); // Axis type

  internal ControlBase()
  {
  }

  internal ControlBase(string initialName)
  {
    DisplayName = initialName;
  }

  internal void ResetSamples()
  {
    Samples.ReleaseAll();
  }

  /// <summary>
  /// Returns the buffer's GetHighestIndex, read through GetSamples so it uses the same buffer that
  /// ResetSamples clears.
  /// </summary>
  internal int SampleCount()
  {
    return GetSamples().GetHighestIndex();
  }

  /// <summary>
  /// Unlike the other state accessors, this one returns 0 instead of throwing when it is not
  /// overridden.
  /// </summary>
  internal virtual float GetAnalogValue()
  {
    return 0f;
  }

  internal SampleBuffer GetSamples()
  {
    return Samples;
  }


  internal virtual bool IsPressed()
  {
    throw new Exception(StringDecoder.Decode(-1375309115));
  }

  internal virtual void SetPressed(bool enabled)
  {
    throw new Exception(StringDecoder.Decode(-1375309115));
  }

  internal virtual float GetLevel()
  {
    throw new Exception(StringDecoder.Decode(-1375309064));
  }

  internal virtual void SetLevel(float minimum)
  {
    throw new Exception(StringDecoder.Decode(-1375309064));
  }

  internal virtual bool IsHeld()
  {
    throw new Exception(StringDecoder.Decode(-1375309115));
  }

  internal virtual float GetRawLevel()
  {
    throw new Exception(StringDecoder.Decode(-1375309064));
  }

  internal virtual string GetName()
  {
    return DisplayName;
  }
}
