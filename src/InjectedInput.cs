/*
 * Read-only input event record holding a screen point, an injected flag, a timestamp and an
 * extra-info pointer, all set once in the constructor.
 */
using System;
using System.Drawing;

internal class InjectedInput
  : InputEventBase
{
  protected bool InjectedFlag;
  protected uint TimeStamp;
  protected UIntPtr ExtraData;
  protected Point Location;

  public InjectedInput(Point pt, bool isInjected, uint time, UIntPtr extra)
  {
    InjectedFlag = isInjected;
    TimeStamp = time;
    ExtraData = extra;
    Location = pt;
  }

  public Point Point
  {
    get
    {
      return Location;
    }
  }

  public bool Injected
  {
    get
    {
      return InjectedFlag;
    }
  }

  public uint Time
  {
    get
    {
      return TimeStamp;
    }
  }

  public UIntPtr ExtraInfo
  {
    get
    {
      return ExtraData;
    }
  }
}
