using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

// The pointer, the keyboard focus and Mono's windows are shared: these tests run on their own.
[CollectionDefinition("X display", DisableParallelization = true)]
public class XDisplayCollection { }

// Injected input reaches the X display (Xvfb) through the Windows API stand-in: checked by a plain
// X client window of the test's own, as another program would see it.
[Collection("X display")]
public class InputTests
{
  internal sealed class XWindow : IDisposable
  {
    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
    [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
    [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
    [DllImport("libX11.so.6")] static extern IntPtr XCreateSimpleWindow(IntPtr display, IntPtr parent, int x, int y, uint width, uint height, uint border, ulong borderColor, ulong background);
    [DllImport("libX11.so.6")] static extern int XSelectInput(IntPtr display, IntPtr window, long mask);
    [DllImport("libX11.so.6")] static extern int XMapRaised(IntPtr display, IntPtr window);
    [DllImport("libX11.so.6")] static extern int XSetInputFocus(IntPtr display, IntPtr window, int revert, IntPtr time);
    [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, bool discard);
    [DllImport("libX11.so.6")] static extern bool XCheckTypedWindowEvent(IntPtr display, IntPtr window, int type, byte[] ev);
    [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
    [DllImport("libX11.so.6")] static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child, out int rootX, out int rootY, out int winX, out int winY, out uint mask);

    readonly IntPtr display;
    internal readonly IntPtr Window;

    internal XWindow(Rectangle bounds)
    {
      display = XOpenDisplay(IntPtr.Zero);
      Window = XCreateSimpleWindow(display, XDefaultRootWindow(display), bounds.X, bounds.Y, (uint)bounds.Width, (uint)bounds.Height, 0, 0, 0xffffff);
      XSelectInput(display, Window, 0x1 | 0x2 | 0x4 | 0x8 | 0x20000); // key and button press/release, structure
      XMapRaised(display, Window);
      XSync(display, false);
      XSetInputFocus(display, Window, 1, IntPtr.Zero);
      XSync(display, false);
    }

    internal Point Pointer()
    {
      XQueryPointer(display, XDefaultRootWindow(display), out _, out _, out int x, out int y, out _, out _, out _);
      return new Point(x, y);
    }

    internal int Keycode(int keysym) => XKeysymToKeycode(display, (IntPtr)keysym);

    // The detail (button or keycode) of the next event of this type, or -1.
    internal int Next(int type)
    {
      byte[] ev = new byte[192];
      XSync(display, false);
      return XCheckTypedWindowEvent(display, Window, type, ev) ? BitConverter.ToInt32(ev, 84) : -1;
    }

    public void Dispose() => XCloseDisplay(display);
  }

  const int KeyPress = 2, ButtonPress = 4, ButtonRelease = 5;

  [Fact]
  public void InputSimulatorMovesTheXPointerAndClicksAndScrolls()
  {
    using (var window = new XWindow(new Rectangle(100, 100, 200, 200)))
    {
      InputSimulator.MoveMouseToAbsolute(150, 160);
      Assert.Equal(new Point(150, 160), window.Pointer());
      InputSimulator.MoveMouseBy(30, -20);
      Assert.Equal(new Point(180, 140), window.Pointer());
      Assert.Equal(window.Pointer(), CursorHelper2.GetCursorPosition());

      InputSimulator.SendKey(InputSimulator.VirtualKey2.LBUTTON, true, false);
      Assert.True(InputSimulator.IsKeyDown(InputSimulator.VirtualKey2.LBUTTON));
      InputSimulator.SendKey(InputSimulator.VirtualKey2.LBUTTON, false, false);
      Assert.False(InputSimulator.IsKeyDown(InputSimulator.VirtualKey2.LBUTTON));
      Assert.Equal(1, window.Next(ButtonPress));
      Assert.Equal(1, window.Next(ButtonRelease));

      // Two notches back (towards the user) turn the X wheel down twice: button 5.
      InputSimulator.SendMouseEvent(0, 0, -240, 0x0800);
      Assert.Equal(5, window.Next(ButtonPress));
      Assert.Equal(5, window.Next(ButtonPress));
      Assert.Equal(-1, window.Next(ButtonPress));
    }
  }

  [Fact]
  public void ExtendedKeysGoOutAsTheirOwnKeysNotTheirNumpadTwins()
  {
    using (var window = new XWindow(new Rectangle(0, 0, 50, 50)))
    {
      InputSimulator.SendKeys(new[] { InputSimulator.VirtualKey2.LEFT, InputSimulator.VirtualKey2.LEFT, InputSimulator.VirtualKey2.NUMPAD4, InputSimulator.VirtualKey2.NUMPAD4 }, new[] { true, false, true, false });
      Assert.Equal(window.Keycode(0xff51), window.Next(KeyPress)); // XK_Left
      Assert.Equal(window.Keycode(0xffb4), window.Next(KeyPress)); // XK_KP_4
    }
  }

  [Fact]
  public void SingleInstanceGuardRefusesASecondAcquire()
  {
    string name = "guard-test-" + Guid.NewGuid();
    Assert.True(SingleInstanceGuard.TryAcquire(name));
    Assert.False(SingleInstanceGuard.TryAcquire(name));
  }

  [Fact]
  public void BroadcastReachesTheWindowThatSetTheProperty()
  {
    var received = new System.Collections.Generic.List<string>();
    using (var first = new CommandHandler("handover-test"))
    using (var other = new CommandHandler("handover-other"))
    {
      first.SetProperty("cmd");
      first.AddHandler((sender, e) => received.Add(e.Payload().Message()));
      other.AddHandler((sender, e) => received.Add("wrong window"));
      CommandHandler.Broadcast("handover-test", "cmd", "SCAN POINTER");
      first.RemoveProperty("cmd");
      CommandHandler.Broadcast("handover-test", "cmd", "SCAN POINTER");
    }
    // Only the window holding the property gets it, once. The sender:message text is built with a
    // hidden format string, so its stand-in token arrives.
    Assert.Equal(new[] { StringDecoder.Decode(-1375307478) }, received);
  }

  static void Pump(int milliseconds)
  {
    DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
    while (DateTime.Now < end)
    {
      Application.DoEvents();
      System.Threading.Thread.Sleep(10);
    }
  }

  [Fact]
  public void AKeyClickedOnTheOnScreenKeyboardGoesToTheFocusedWindow()
  {
    using (var window = new XWindow(new Rectangle(200, 700, 300, 100)))
    {
      OverlayController.ShowOverlay();
      try
      {
        Pump(300);
        OverlayForm overlay = OverlayController.GetOverlay();
        // Placed next to the focused window, which has no caret.
        Assert.Equal(700 - overlay.Height - 10, overlay.Top);
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        var keyboard = (SceneControl)typeof(OverlayForm).GetField("overlayControl", flags).GetValue(overlay);
        var scene = (ElementList)typeof(SceneControl).GetField("scene", flags).GetValue(keyboard);
        RectangleF key = ((KeyButton)scene.FindByKey((InputSimulator.VirtualKey2)'F')).GetBounds();
        Point centre = keyboard.PointToScreen(new Point((int)(key.X + key.Width / 2), (int)(key.Y + key.Height / 2)));
        // Windows of earlier tests may still be settling: the pointer is placed again once they have.
        InputSimulator.MoveMouseToAbsolute(centre.X, centre.Y);
        Pump(300);
        InputSimulator.MoveMouseToAbsolute(centre.X, centre.Y);
        Pump(100);
        InputSimulator.SendKey(InputSimulator.VirtualKey2.LBUTTON, true, false);
        Pump(100);
        InputSimulator.SendKey(InputSimulator.VirtualKey2.LBUTTON, false, false);
        Pump(100);
        Assert.Equal(window.Keycode('f'), window.Next(KeyPress));
      }
      finally
      {
        OverlayController.HideOverlay();
      }
    }
  }

  [Fact]
  public void OnlyTheCallerThatShowedTheDrawingFormHidesIt()
  {
    object pen = new object(), other = new object();
    int shown = 0, closed = 0;
    FormSingleton.StateChangedHandler onShown = () => shown++, onClosed = () => closed++;
    FormSingleton.AddShownHandler(onShown);
    FormSingleton.AddClosedHandler(onClosed);
    try
    {
      Assert.True(FormSingleton.TryShow(pen));
      Pump(200);
      Assert.False(FormSingleton.TryShow(other));
      FormSingleton.TryHide(other);
      Pump(100);
      Assert.Equal(1, Application.OpenForms.OfType<ScreenAnnotator>().Count());
      FormSingleton.TryHide(pen);
      Pump(100);
      Assert.Empty(Application.OpenForms.OfType<ScreenAnnotator>());
      Assert.Equal((1, 1), (shown, closed));
    }
    finally
    {
      FormSingleton.RemoveShownHandler(onShown);
      FormSingleton.RemoveClosedHandler(onClosed);
    }
  }
}
