using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// Window and RichEdit messages, structures and calls used by the rich-text boxes.
/// </summary>
internal static class NativeMethods2
{
	internal enum WindowMessage
	{
		WM_SETREDRAW = 0x000B,
		WM_SETTEXT = 0x000C,
		WM_PAINT = 0x000F,
		WM_ERASEBKGND = 0x0014,
		WM_NCPAINT = 0x0085,
		WM_KEYFIRST = 0x0100,
		WM_KEYUP = 0x0101,
		WM_UNDO = 0x0304,
		EM_GETRECT = 0x00B2,
		EM_LINELENGTH = 0x00C1,
		EM_REPLACESEL = 0x00C2,
		EM_GETLINE = 0x00C4,
		EM_CANUNDO = 0x00C6,
		EM_UNDO = 0x00C7,
		EM_GETFIRSTVISIBLELINE = 0x00CE,
		EM_STREAMIN = 0x0449,
		EM_GETTEXTRANGE = 0x044B,
		EM_REDO = 0x0454,
		EM_CANREDO = 0x0455,
		EM_GETSCROLLPOS = 0x04DD,
		EM_SETSCROLLPOS = 0x04DE,
	}

	[Flags]
	internal enum CharFormatMask : uint
	{
		CFM_LINK = 0x20,
		CFM_HIDDEN = 0x100,
	}

	[Flags]
	internal enum CharFormatEffects : uint
	{
		CFE_LINK = 0x20,
		CFE_HIDDEN = 0x100,
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct PointStruct
	{
		public int horz;
		public int vert;

		public static explicit operator PointStruct(Point point)
		{
			PointStruct result;
			result.horz = point.X;
			result.vert = point.Y;
			return result;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeRect
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public static explicit operator Rectangle(NativeRect rect)
		{
			return Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom);
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct CHARRANGE
	{
		public int cpMin;
		public int cpMax;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct TEXTRANGE
	{
		public CHARRANGE chrg;
		public IntPtr lpstrText;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct CHARFORMAT2
	{
		public int cbSize;
		public uint dwMask;
		public uint dwEffects;
		public int yHeight;
		public int yOffset;
		public int crTextColor;
		public byte bCharSet;
		public byte bPitchAndFamily;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string szFaceName;
		public short wWeight;
		public short sSpacing;
		public int crBackColor;
		public int lcid;
		public int dwReserved;
		public short sStyle;
		public short wKerning;
		public byte bUnderlineType;
		public byte bAnimation;
		public byte bRevAuthor;
		public byte bReserved1;
	}

	internal static CHARFORMAT2 CreateCharFormat(CharFormatMask mask, CharFormatEffects effects)
	{
		CHARFORMAT2 format = new CHARFORMAT2();
		format.cbSize = Marshal.SizeOf(typeof(CHARFORMAT2));
		format.dwMask = (uint)mask;
		format.dwEffects = (uint)effects;
		return format;
	}

	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	internal static extern int SendMessage(IntPtr hWnd, WindowMessage msg, int wParam, int lParam);

	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	internal static extern int SendMessage(IntPtr hWnd, WindowMessage msg, int wParam, IntPtr lParam);

	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	internal static extern int SendMessage(IntPtr hWnd, WindowMessage msg, int wParam, ref PointStruct lParam);

	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	internal static extern int SendMessage(IntPtr hWnd, WindowMessage msg, int wParam, ref NativeRect lParam);

	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	internal static extern int SendMessage(IntPtr hWnd, WindowMessage msg, int wParam, ref TEXTRANGE lParam);

	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	internal static extern int SendMessage(IntPtr hWnd, uint msg, uint wParam, ref CHARFORMAT2 lParam);

	[DllImport("user32.dll")]
	internal static extern bool GetCursorPos(out PointStruct point);

	[DllImport("user32.dll", EntryPoint = "GetClientRect", SetLastError = true)]
	private static extern bool GetClientRectNative(IntPtr hWnd, out NativeRect rect);

	/// <summary>
	/// The client area of the window; a failed call throws only when asked to.
	/// </summary>
	internal static bool GetClientRect(IntPtr hWnd, out NativeRect rect, bool throwOnError)
	{
		bool result = GetClientRectNative(hWnd, out rect);
		if (!result && throwOnError)
		{
			throw new Win32Exception(Marshal.GetLastWin32Error());
		}
		return result;
	}
}
