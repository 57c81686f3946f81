using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// Reads and sets the system cursor position in screen coordinates.
/// </summary>
internal static class CursorHelper2
{
    [StructLayout(LayoutKind.Sequential)]
    private struct NativePoint
    {
        internal int X;
        internal int Y;
    }

    [DllImport("user32.dll")]
    private static extern bool GetCursorPos(out NativePoint point);

    [DllImport("user32.dll")]
    private static extern bool SetCursorPos(int x, int y);

    internal static Point GetCursorPosition()
    {
        NativePoint point;
        GetCursorPos(out point);
        return new Point(point.X, point.Y);
    }

    internal static Point GetCurrentPosition()
    {
        return GetCursorPosition();
    }

    internal static void SetCursorPosition(Point point)
    {
        SetCursorPos(point.X, point.Y);
    }

    internal static void SetPosition(Point point)
    {
        SetCursorPosition(point);
    }
}
