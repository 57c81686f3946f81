// Stand-in for the Windows API's window placement and layered-window calls under Mono: the native
// stand-in (stubs/native/input.c) turns SetWindowPos and UpdateLayeredWindow into the private
// messages below, which are carried out here on the Mono window: placed, shown or hidden without
// activation, kept on top; a layered window shows the bitmap as its background (X has no
// per-pixel alpha without a compositor, so transparent pixels show the window's back colour).
// Messages that other processes send to this one's windows are taken by a background thread
// started here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal static partial class WindowMessages
{
  private const int SetWindowPosMessage = 0x7FF0;
  private const int UpdateLayeredMessage = 0x7FF1;

  [StructLayout(LayoutKind.Sequential)]
  private struct WindowPos
  {
    internal IntPtr After;
    internal int X, Y, Width, Height;
    internal uint Flags;
  }

  [StructLayout(LayoutKind.Sequential)]
  private struct LayeredUpdate
  {
    internal int X, Y, Width, Height;
    internal IntPtr Bitmap;
    internal int Alpha;
  }

  private delegate void ListenerStarter();

  [DllImport("user32.dll")]
  private static extern void WinApiSetListenerStarter(ListenerStarter starter);

  [DllImport("user32.dll")]
  private static extern int WinApiServeNext();

  private static ListenerStarter listenerStarter;

  /// <summary>
  /// Messages from other processes (stubs/native/windows.c) are taken by a background thread, so
  /// the program can end while it waits.
  /// </summary>
  [System.Runtime.CompilerServices.ModuleInitializer]
  internal static void RegisterListener()
  {
    try
    {
      listenerStarter = () => new System.Threading.Thread(() => { while (WinApiServeNext() != 0) { } }) { IsBackground = true }.Start();
      WinApiSetListenerStarter(listenerStarter);
    }
    catch (Exception)
    {
      // Without the native stand-in (as on Windows) the real user32 answers.
    }
  }

  private static readonly Dictionary<IntPtr, Image> layeredImages = new Dictionary<IntPtr, Image>();

  private static void Xplat(string name, params object[] args)
  {
    Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
    foreach (MethodInfo method in xplat.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
    {
      if (method.Name == name && method.GetParameters().Length == args.Length)
      {
        method.Invoke(null, args);
        return;
      }
    }
  }

  /// <summary>
  /// The control that owns the window, or null; under Mono, Control.FromHandle throws for a window
  /// of a plain NativeWindow (such as the program's hidden command window).
  /// </summary>
  private static Control ControlOf(IntPtr hwnd)
  {
    NativeWindow window = NativeWindow.FromHandle(hwnd);
    return window != null && window.GetType().DeclaringType != typeof(Control) ? null : Control.FromHandle(hwnd);
  }

  internal static bool TryWindowCalls(Control c, int msg, IntPtr wParam, IntPtr lParam, out IntPtr result)
  {
    result = IntPtr.Zero;
    if (msg != SetWindowPosMessage && msg != UpdateLayeredMessage)
    {
      return false;
    }
    if (c == null)
    {
      return true;
    }
    if (msg == SetWindowPosMessage)
    {
      WindowPos pos = (WindowPos)Marshal.PtrToStructure(lParam, typeof(WindowPos));
      if ((pos.Flags & 0x2) == 0)
      {
        c.Location = new Point(pos.X, pos.Y);
      }
      if ((pos.Flags & 0x1) == 0)
      {
        c.Size = new Size(pos.Width, pos.Height);
      }
      if ((pos.Flags & 0x4) == 0 && (pos.After == (IntPtr)(-1) || pos.After == (IntPtr)(-2)))
      {
        Xplat("SetTopmost", c.Handle, pos.After == (IntPtr)(-1));
      }
      if ((pos.Flags & 0xC0) != 0)
      {
        // The control then sees its window as shown or hidden, as Windows' own window state would.
        bool show = (pos.Flags & 0x40) != 0;
        Xplat("SetVisible", c.Handle, show, show && (pos.Flags & 0x10) == 0);
        typeof(Control).GetField("is_visible", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(c, show);
      }
      if ((pos.Flags & 0x80) == 0 && (pos.Flags & 0x4) == 0 && pos.After != (IntPtr)1)
      {
        Xplat("SetZOrder", c.Handle, IntPtr.Zero, true, false);
      }
      result = (IntPtr)1;
      return true;
    }
    LayeredUpdate update = (LayeredUpdate)Marshal.PtrToStructure(lParam, typeof(LayeredUpdate));
    Bitmap image = Image.FromHbitmap(update.Bitmap);
    c.Bounds = new Rectangle(update.X, update.Y, update.Width, update.Height);
    c.BackgroundImage = image;
    Image old;
    if (layeredImages.TryGetValue(c.Handle, out old))
    {
      old.Dispose();
    }
    layeredImages[c.Handle] = image;
    if (c is Form)
    {
      ((Form)c).Opacity = update.Alpha / 255.0;
    }
    c.Invalidate();
    result = (IntPtr)1;
    return true;
  }
}
