using System;
using System.Runtime.InteropServices;

/// <summary>
/// The system cursor calls: which system cursor to set, and a blank cursor to set it to.
/// </summary>
internal static class NativeCursorApi
{
    internal enum SystemCursors : uint
    {
        NormalArrow = 32512,
        Up = 32516,
        Hand = 32649,
        ApplicationStarting = 32650,
    }

    internal const uint SPI_SETCURSORS = 0x57;

    [DllImport("user32.dll")]
    internal static extern IntPtr CreateCursor(IntPtr instance, int hotSpotX, int hotSpotY, int width, int height, byte[] andMask, byte[] xorMask);

    [DllImport("user32.dll")]
    internal static extern bool SetSystemCursor(IntPtr cursor, SystemCursors id);

    [DllImport("user32.dll")]
    internal static extern bool SystemParametersInfo(uint action, uint parameter, IntPtr value, uint update);
}
