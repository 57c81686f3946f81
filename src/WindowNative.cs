using System;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// Window styles and caret lookup for the on-screen keyboard overlay.
/// </summary>
internal static class WindowNative {
  internal const int ExStyleTopmost = 0x8;
  internal const int ExStyleToolWindow = 0x80;
  internal const int ExStyleNoActivate = 0x8000000;

  [StructLayout(LayoutKind.Sequential)]
  private struct NativeRect {
    internal int Left;
    internal int Top;
    internal int Right;
    internal int Bottom;
  }

  [StructLayout(LayoutKind.Sequential)]
  private struct GuiThreadInfo {
    internal int Size;
    internal int Flags;
    internal IntPtr Active;
    internal IntPtr Focus;
    internal IntPtr Capture;
    internal IntPtr MenuOwner;
    internal IntPtr MoveSize;
    internal IntPtr Caret;
    internal NativeRect CaretRect;
  }

  [StructLayout(LayoutKind.Sequential)]
  private struct NativePoint {
    internal int X;
    internal int Y;
  }

  [DllImport("user32.dll")]
  private static extern bool GetGUIThreadInfo(uint threadId, ref GuiThreadInfo info);

  [DllImport("user32.dll")]
  private static extern bool ClientToScreen(IntPtr window, ref NativePoint point);

  [DllImport("user32.dll")]
  private static extern bool GetWindowRect(IntPtr window, out NativeRect rect);

  /// <summary>
  /// The caret of the foreground thread in screen coordinates. Without a caret, the bounds of the
  /// focused (or else active) window are given instead and false is returned.
  /// </summary>
  internal static bool TryGetCaretBounds(out Rectangle bounds) {
    GuiThreadInfo info = new GuiThreadInfo();
    info.Size = Marshal.SizeOf(typeof(GuiThreadInfo));
    bounds = Rectangle.Empty;
    if (!GetGUIThreadInfo(0, ref info)) {
      return false;
    }
    if (info.Caret != IntPtr.Zero) {
      NativePoint topLeft = new NativePoint { X = info.CaretRect.Left, Y = info.CaretRect.Top };
      ClientToScreen(info.Caret, ref topLeft);
      bounds = new Rectangle(topLeft.X, topLeft.Y, info.CaretRect.Right - info.CaretRect.Left, info.CaretRect.Bottom - info.CaretRect.Top);
      return true;
    }
    IntPtr window = info.Focus != IntPtr.Zero ? info.Focus : info.Active;
    NativeRect rect;
    if (window != IntPtr.Zero && GetWindowRect(window, out rect)) {
      bounds = Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
    }
    return false;
  }
}
