using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

/// <summary>
/// The monitors by index: the real ones, followed by placeholders up to the highest index the
/// settings have asked for (a monitor that is not connected now). Changed is raised when the list
/// changes.
/// </summary>
internal sealed class ScreenManager : ScreenInfo
{
	private static int count;
	private static int lastLength = Screen.AllScreens.Length;

	internal static event EventHandler Changed;

	static ScreenManager()
	{
		SystemEvents.DisplaySettingsChanged += (object sender, EventArgs e) => OnChanged();
	}

	private readonly int index;

	private ScreenManager(int index)
	{
		this.index = index;
	}

	/// <summary>
	/// The number of monitors asked for; the list is never shorter than the real monitors.
	/// </summary>
	internal static int Count
	{
		get { return count; }
		set
		{
			count = value;
			OnChanged();
		}
	}

	internal static ScreenInfo[] AllScreens
	{
		get
		{
			ScreenInfo[] screens = new ScreenInfo[Math.Max(count, Screen.AllScreens.Length)];
			for (int i = 0; i < screens.Length; i++)
			{
				screens[i] = new ScreenManager(i);
			}
			return screens;
		}
	}

	/// <summary>
	/// Makes the list reach the given index.
	/// </summary>
	internal static void MakeIndex(int index)
	{
		if (index + 1 > count)
		{
			Count = index + 1;
		}
	}

	private static void OnChanged()
	{
		int length = Math.Max(count, Screen.AllScreens.Length);
		if (length != lastLength)
		{
			lastLength = length;
			Changed?.Invoke(null, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A value of the real monitor, or the fallback for a placeholder.
	/// </summary>
	internal T GetScreenValue<T>(Func<Screen, T> value, T fallback)
	{
		Screen screen = RealScreen;
		return screen != null ? value(screen) : fallback;
	}

	public Screen RealScreen
	{
		get
		{
			Screen[] screens = Screen.AllScreens;
			return index < screens.Length ? screens[index] : null;
		}
	}

	public Rectangle Bounds => GetScreenValue((Screen screen) => screen.Bounds, Rectangle.Empty);

	public int BitsPerPixel => GetScreenValue((Screen screen) => screen.BitsPerPixel, 0);

	public bool Primary => GetScreenValue((Screen screen) => screen.Primary, false);

	public string DeviceName => GetScreenValue((Screen screen) => screen.DeviceName, string.Empty);

	public Rectangle WorkingArea => GetScreenValue((Screen screen) => screen.WorkingArea, Rectangle.Empty);

	public int RealIndex => index;

	public bool Real => RealScreen != null;
}
