/*
 * Wraps one mouse input with optional wheel, button and move details and reports its kind from the
 * details that are present. The Stop flag is kept in step across the wrapper and each detail that
 * is present.
 */
using System;
using System.Drawing;

internal sealed class MouseInputEventArgs : InjectedInput {
  protected MouseWheelEventArgs wheelArgs;
  protected MouseButtonEvent clickArgs;
  protected MouseMoveEventArgs moveArgs;
  public MouseInputEventArgs(Point location, bool injected, uint time, UIntPtr extraInfo, MouseWheelEventArgs wheel, MouseButtonEvent click, MouseMoveEventArgs move) : base(location, injected, time, extraInfo) {
    wheelArgs = wheel;
    clickArgs = click;
    moveArgs = move;
  }
  public MouseActionKind Type {
    get {
      // When several details are set, the later checks win, so a click outranks a move and a move
      // outranks a wheel; with none set the kind is None.
      MouseActionKind type = MouseActionKind.None;
      if (wheelArgs != null) {
        type = MouseActionKind.Wheel;
      }
      if (moveArgs != null) {
        type = MouseActionKind.Move;
      }
      if (clickArgs != null) {
        type = MouseActionKind.Click;
      }
      return type;
    }
  }
  public MouseMoveEventArgs MoveEventArgs {
    get {
      return moveArgs;
    }
  }
  public MouseButtonEvent ClickEventArgs {
    get {
      return clickArgs;
    }
  }
  public MouseWheelEventArgs WheelEventArgs {
    get {
      return wheelArgs;
    }
  }
  public override bool Stop {
    get {
      // Reading Stop also writes the combined result back to the base, so a stop set on any detail
      // sticks to the wrapper afterwards.
      bool stop = base.Stop
        || (WheelEventArgs != null && WheelEventArgs.Stop)
        || (ClickEventArgs != null && ClickEventArgs.Stop)
        || (MoveEventArgs != null && MoveEventArgs.Stop);
      base.Stop = stop;
      return stop;
    }
    set {
      base.Stop = value;
      if (WheelEventArgs != null) {
        WheelEventArgs.Stop = value;
      }
      if (ClickEventArgs != null) {
        ClickEventArgs.Stop = value;
      }
      if (MoveEventArgs != null) {
        MoveEventArgs.Stop = value;
      }
    }
  }
}
