using System.Collections.Generic;

/// <summary>
/// Hands a control's current value to each of its bindings, with the joystick the binding targets.
/// </summary>
internal static class EventDispatcher
{
  /// <summary>
  /// Applies a digital control's state through its bindings.
  /// </summary>
  internal static void Dispatch(ControlBase control, List<ControllerDevice> devices, bool state)
  {
    foreach (ControlBinding binding in control.GetSamples())
    {
      ControllerDevice device = GetDevice(binding, devices);
      if (device != null || binding.IsRepeatable())
      {
        binding.ApplyDigitalInput(control, device, state);
      }
    }
  }

  /// <summary>
  /// Applies an analog control's level (-1..1) through its bindings.
  /// </summary>
  internal static void CommitMouseAction(ControlBase control, List<ControllerDevice> devices, float level)
  {
    foreach (ControlBinding binding in control.GetSamples())
    {
      ControllerDevice device = GetDevice(binding, devices);
      if (device != null || binding.IsRepeatable())
      {
        binding.ApplyAnalogInput(control, device, level);
      }
    }
  }

  /// <summary>
  /// The joystick at the binding's index, or null for "Anywhere" (-1) or a joystick not present;
  /// only key and mouse bindings, which need no joystick, go on without one.
  /// </summary>
  private static ControllerDevice GetDevice(ControlBinding binding, List<ControllerDevice> devices)
  {
    int index = binding.GetIndex();
    if (devices == null || index < 0 || index >= devices.Count)
    {
      return null;
    }
    return devices[index];
  }
}
