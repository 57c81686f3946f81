using System;
using System.Drawing;

/// <summary>
/// A mouse button press, release or double click seen by the mouse hook; Data holds the X button
/// number.
/// </summary>
internal sealed class MouseButtonEvent : InjectedInput
{
  protected MouseButton ButtonValue;
  protected int ButtonData;
  protected ButtonState2 StateValue;

  public MouseButtonEvent(Point pt, bool isInjected, uint time, UIntPtr extra, MouseButton button, int data, ButtonState2 state) : base(pt, isInjected, time, extra)
  {
    ButtonValue = button;
    ButtonData = data;
    StateValue = state;
  }

  public MouseButton Button
  {
    get
    {
      return ButtonValue;
    }
  }

  public int Data
  {
    get
    {
      return ButtonData;
    }
  }

  public ButtonState2 State
  {
    get
    {
      return StateValue;
    }
  }
}
