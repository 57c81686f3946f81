using System;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// The Windows hook calls and the low-level mouse hook's data.
/// </summary>
internal static class NativeMethods
{
  internal enum HookType
  {
    WH_MOUSE_LL = 14
  }

  internal enum HookMessage
  {
    MOUSEMOVE = 0x200,
    LBUTTONDOWN = 0x201,
    LBUTTONUP = 0x202,
    LBUTTONDBLCLK = 0x203,
    RBUTTONDOWN = 0x204,
    RBUTTONUP = 0x205,
    RBUTTONDBLCLK = 0x206,
    MBUTTONDOWN = 0x207,
    MBUTTONUP = 0x208,
    MBUTTONDBLCLK = 0x209,
    MOUSEWHEEL = 0x20A,
    XBUTTONDOWN = 0x20B,
    XBUTTONUP = 0x20C,
    XBUTTONDBLCLK = 0x20D,
    MOUSEHWHEEL = 0x20E
  }

  [Flags]
  internal enum LowLevelMouseFlags : uint
  {
    LLMHF_INJECTED = 1
  }

  [StructLayout(LayoutKind.Sequential)]
  internal struct LowLevelMouseStruct
  {
    public Point pt;
    public uint mouseData;
    public LowLevelMouseFlags flags;
    public uint time;
    public UIntPtr dwExtraInfo;
  }

  internal delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

  [DllImport("user32.dll", SetLastError = true)]
  internal static extern IntPtr SetWindowsHookEx(HookType hookType, HookProc callback, IntPtr module, uint threadId);

  [DllImport("user32.dll", SetLastError = true)]
  internal static extern bool UnhookWindowsHookEx(IntPtr hook);

  [DllImport("user32.dll")]
  internal static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

  [DllImport("kernel32.dll")]
  internal static extern IntPtr GetModuleHandle(string moduleName);
}
