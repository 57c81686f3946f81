using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Shows the user where a window went when it hides to the notification area (and where it comes
/// from when it is shown again): an animated rectangle between the window and the tray corner.
/// </summary>
internal static class VisibilityNotifier
{
    private const int IDANI_CAPTION = 3;

    [StructLayout(LayoutKind.Sequential)]
    private struct NativeRect
    {
        internal int Left;
        internal int Top;
        internal int Right;
        internal int Bottom;

        internal NativeRect(Rectangle rectangle)
        {
            Left = rectangle.Left;
            Top = rectangle.Top;
            Right = rectangle.Right;
            Bottom = rectangle.Bottom;
        }
    }

    [DllImport("user32.dll")]
    private static extern bool DrawAnimatedRects(IntPtr window, int animation, ref NativeRect from, ref NativeRect to);

    internal static void Notify(Control control, bool visible)
    {
        Rectangle work = Screen.PrimaryScreen.WorkingArea;
        NativeRect tray = new NativeRect(new Rectangle(work.Right - 32, work.Bottom - 16, 32, 16));
        NativeRect window = new NativeRect(control.Bounds);
        if (visible)
        {
            DrawAnimatedRects(control.Handle, IDANI_CAPTION, ref tray, ref window);
        }
        else
        {
            DrawAnimatedRects(control.Handle, IDANI_CAPTION, ref window, ref tray);
        }
    }
}
