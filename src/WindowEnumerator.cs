using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Lists the child windows of a window (the top-level windows for the desktop window), keeping each
/// one the callback leaves marked to be included.
/// </summary>
internal sealed class WindowEnumerator
{
    internal delegate void WindowCallback(IntPtr window, ref bool include);

    private delegate bool EnumWindowsProc(IntPtr window, IntPtr parameter);

    [DllImport("user32.dll")]
    private static extern bool EnumChildWindows(IntPtr parent, EnumWindowsProc callback, IntPtr parameter);

    private readonly WindowCallback callback;

    internal WindowEnumerator(WindowCallback callback)
    {
        this.callback = callback;
    }

    internal IEnumerable<IntPtr> GetChildWindows(IntPtr parent)
    {
        List<IntPtr> windows = new List<IntPtr>();
        EnumWindowsProc proc = (IntPtr window, IntPtr parameter) =>
        {
            bool include = true;
            callback(window, ref include);
            if (include)
            {
                windows.Add(window);
            }
            return true;
        };
        EnumChildWindows(parent, proc, IntPtr.Zero);
        GC.KeepAlive(proc);
        return windows;
    }
}
