using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

// Injected input reaches the X display (Xvfb) through the Windows API stand-in.
public class InputTests
{
  [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
  [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
  [DllImport("libX11.so.6")] static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child, out int rootX, out int rootY, out int winX, out int winY, out uint mask);

  static Point XPointer(out uint mask)
  {
    IntPtr display = XOpenDisplay(IntPtr.Zero);
    XQueryPointer(display, XDefaultRootWindow(display), out _, out _, out int x, out int y, out _, out _, out mask);
    return new Point(x, y);
  }

  [Fact]
  public void InputSimulatorMovesTheXPointerAbsoluteAndRelative()
  {
    Rectangle screen = Screen.PrimaryScreen.Bounds;
    InputSimulator.MoveMouseToAbsolute(screen.Width / 2, screen.Height / 4);
    Assert.Equal(new Point(screen.Width / 2, screen.Height / 4), XPointer(out _));
    InputSimulator.MoveMouseBy(-10, 7);
    Assert.Equal(new Point(screen.Width / 2 - 10, screen.Height / 4 + 7), XPointer(out _));
    Assert.Equal(XPointer(out _), CursorHelper2.GetCursorPosition());
  }

  [Fact]
  public void InputSimulatorButtonIsHeldOnTheXDisplayUntilReleased()
  {
    InputSimulator.SendKey(InputSimulator.VirtualKey2.LBUTTON, true, false);
    XPointer(out uint mask);
    Assert.True(InputSimulator.IsKeyDown(InputSimulator.VirtualKey2.LBUTTON));
    InputSimulator.SendKey(InputSimulator.VirtualKey2.LBUTTON, false, false);
    XPointer(out uint after);
    Assert.Equal(0x100u, mask & 0x100u);
    Assert.Equal(0u, after & 0x100u);
  }
}
