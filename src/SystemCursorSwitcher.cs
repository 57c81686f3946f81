using System;

/// <summary>
/// Hides system cursors (a blank cursor takes their place, e.g. while a controller draws its own
/// pointer) and brings them all back.
/// </summary>
internal static class SystemCursorSwitcher
{
    private const int Size = 32;

    internal static void Replace(NativeCursorApi.SystemCursors cursor)
    {
        byte[] andMask = new byte[Size * Size / 8];
        byte[] xorMask = new byte[Size * Size / 8];
        for (int i = 0; i < andMask.Length; i++)
        {
            andMask[i] = 0xFF;
        }
        // SetSystemCursor takes over (and later destroys) the cursor it is given.
        NativeCursorApi.SetSystemCursor(NativeCursorApi.CreateCursor(IntPtr.Zero, 0, 0, Size, Size, andMask, xorMask), cursor);
    }

    internal static void RestoreAll()
    {
        NativeCursorApi.SystemParametersInfo(NativeCursorApi.SPI_SETCURSORS, 0, IntPtr.Zero, 0);
    }
}
