using System;
using System.Drawing;

/// <summary>
/// A wheel turn seen by the mouse hook: whole notches and the direction.
/// </summary>
internal sealed class MouseWheelEventArgs : InjectedInput
{
  protected uint NotchCount;
  protected FlowDirection2 WheelDirection;

  public MouseWheelEventArgs(Point pt, bool isInjected, uint time, UIntPtr extra, uint notches, FlowDirection2 direction) : base(pt, isInjected, time, extra)
  {
    NotchCount = notches;
    WheelDirection = direction;
  }

  public uint Notches
  {
    get
    {
      return NotchCount;
    }
  }

  public FlowDirection2 Direction
  {
    get
    {
      return WheelDirection;
    }
  }
}
