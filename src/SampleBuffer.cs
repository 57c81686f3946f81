using System.Collections.Generic;

/// <summary>
/// The output bindings of one control.
/// </summary>
internal sealed class SampleBuffer : List<ControlBinding>
{
  /// <summary>
  /// Removes every binding, releasing any key a binding still holds.
  /// </summary>
  internal void ReleaseAll()
  {
    foreach (ControlBinding binding in this)
    {
      binding.Dispose();
    }
    Clear();
  }

  /// <summary>
  /// The highest joystick index the bindings target, or -1 when none does.
  /// </summary>
  internal int GetHighestIndex()
  {
    int highest = -1;
    foreach (ControlBinding binding in this)
    {
      if (binding.GetIndex() > highest)
        highest = binding.GetIndex();
    }
    return highest;
  }
}
