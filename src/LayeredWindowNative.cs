using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Window and GDI calls for layered (per-pixel alpha, click-through, topmost) windows.
/// </summary>
internal static class LayeredWindowNative
{
	internal const int GWL_EXSTYLE = -20;
	internal const int WS_EX_TOPMOST = 0x8;
	internal const int WS_EX_TRANSPARENT = 0x20;
	internal const int WS_EX_TOOLWINDOW = 0x80;
	internal const int WS_EX_LAYERED = 0x80000;
	internal const int WS_EX_NOACTIVATE = 0x8000000;

	internal enum WindowZOrder
	{
		HWND_TOP = 0,
		HWND_TOPMOST = -1,
	}

	[Flags]
	internal enum SetWindowPosFlags : uint
	{
		SWP_NOSIZE = 0x1,
		SWP_NOMOVE = 0x2,
		SWP_NOZORDER = 0x4,
		SWP_NOACTIVATE = 0x10,
		SWP_SHOWWINDOW = 0x40,
		SWP_HIDEWINDOW = 0x80,
		SWP_NOCOPYBITS = 0x100,
		SWP_NOOWNERZORDER = 0x200,
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct NativePoint
	{
		internal int X;
		internal int Y;

		internal NativePoint(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeSize
	{
		internal int Width;
		internal int Height;

		internal NativeSize(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct BlendFunction
	{
		internal byte BlendOp;
		internal byte BlendFlags;
		internal byte SourceConstantAlpha;
		internal byte AlphaFormat;
	}

	[DllImport("user32.dll")]
	internal static extern IntPtr GetDC(IntPtr window);

	[DllImport("user32.dll")]
	internal static extern int ReleaseDC(IntPtr window, IntPtr dc);

	[DllImport("gdi32.dll")]
	internal static extern IntPtr CreateCompatibleDC(IntPtr dc);

	[DllImport("gdi32.dll")]
	internal static extern bool DeleteDC(IntPtr dc);

	[DllImport("gdi32.dll")]
	internal static extern IntPtr SelectObject(IntPtr dc, IntPtr gdiObject);

	[DllImport("gdi32.dll")]
	internal static extern bool DeleteObject(IntPtr gdiObject);

	[DllImport("user32.dll")]
	internal static extern bool UpdateLayeredWindow(IntPtr window, IntPtr destinationDC, ref NativePoint destination, ref NativeSize size, IntPtr sourceDC, ref NativePoint source, int colorKey, ref BlendFunction blend, int flags);

	[DllImport("user32.dll")]
	internal static extern int GetWindowLong(IntPtr window, int index);

	[DllImport("user32.dll")]
	internal static extern int SetWindowLong(IntPtr window, int index, int value);

	[DllImport("user32.dll", EntryPoint = "SetWindowPos")]
	private static extern bool SetWindowPosCore(IntPtr window, IntPtr insertAfter, int x, int y, int width, int height, SetWindowPosFlags flags);

	internal static bool SetWindowPos(IntPtr window, WindowZOrder insertAfter, int x, int y, int width, int height, SetWindowPosFlags flags)
	{
		return SetWindowPosCore(window, (IntPtr)(int)insertAfter, x, y, width, height, flags);
	}

	[DllImport("user32.dll")]
	internal static extern IntPtr WindowFromPoint(NativePoint point);

	[DllImport("user32.dll")]
	internal static extern IntPtr SendMessage(IntPtr window, int message, IntPtr wParam, IntPtr lParam);

	internal static bool SupportsWheelInput()
	{
		return SystemInformation.MouseWheelPresent;
	}

	/// <summary>
	/// Brings the window back above the others (e.g. a newly shown overlay) and shows it.
	/// </summary>
	internal static void Apply(IntPtr window)
	{
		SetWindowPos(window, WindowZOrder.HWND_TOP, 0, 0, 0, 0, SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_SHOWWINDOW);
	}
}
