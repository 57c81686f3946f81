using System;
using System.Drawing;

/// <summary>
/// A pointer move seen by the mouse hook.
/// </summary>
internal sealed class MouseMoveEventArgs : InjectedInput
{
  public MouseMoveEventArgs(Point pt, bool isInjected, uint time, UIntPtr extra) : base(pt, isInjected, time, extra)
  {
  }
}
