/*
 * Converts between pixel coordinates and coordinates normalised to 0..1 across a screen's bounds,
 * where screen -2 means the whole virtual desktop, -1 the primary screen and 0 upward an entry of
 * ScreenManager.AllScreens. The remap methods go through absolute pixels to move a point or
 * rectangle from one screen's frame to another's. The drawing methods use the same conversions to
 * sketch every real monitor, scaled into a given rectangle.
 */
using System.Drawing;
using System.Windows.Forms;

internal static class ScreenGeometry
{
	internal static Rectangle GetScreenBounds(int screen)
	{
		if (screen >= 0)
		{
			ScreenManager.MakeIndex(screen);
		}
		ScreenInfo[] allScreens = ScreenManager.AllScreens;
		// Any index other than -1 (the primary screen) that is negative, out of range or not a
		// real monitor falls back to -2, the whole virtual desktop.
		if (screen != -1 && (screen < 0 || screen >= allScreens.Length || !allScreens[screen].Real))
		{
			screen = -2;
		}
		Rectangle result;
		if (screen == -2)
		{
			result = SystemInformation.VirtualScreen;
		}
		else if (screen == -1)
		{
			result = Screen.PrimaryScreen.Bounds;
		}
		else
		{
			result = allScreens[screen].Bounds;
		}
		return result;
	}

	internal static PointF RemapPoint(int fromScreen, PointF point, int toScreen)
	{
		// From bounds (0,0,1920,1080), (0.5,0.5) becomes pixel (960,540); on a desktop at
		// (-1920,0,3840,1080) that is (0.75,0.5).
		Point absolute = ScreenGeometry.ToAbsolutePoint(fromScreen, point.X, point.Y);
		return ScreenGeometry.ToNormalizedPoint(toScreen, absolute.X, absolute.Y);
	}

	internal static RectangleF RemapRectangle(int fromScreen, RectangleF rectangle, int toScreen)
	{
		// Both corners are remapped separately and the size is their difference, so the result
		// stays correct when the two screens differ in size.
		PointF location = ScreenGeometry.RemapPoint(fromScreen, rectangle.Location, toScreen);
		PointF pointF = ScreenGeometry.RemapPoint(fromScreen, new PointF(rectangle.Right, rectangle.Bottom), toScreen);
		return new RectangleF(location, new SizeF(pointF.X - location.X, pointF.Y - location.Y));
	}

	internal static PointF ToNormalizedPoint(int screen, int x, int y)
	{
		Rectangle rectangle = ScreenGeometry.GetScreenBounds(screen);
		return new PointF((float)(x - rectangle.Left) / (float)rectangle.Width, (float)(y - rectangle.Top) / (float)rectangle.Height);
	}

	internal static Point ToAbsolutePoint(int screen, float x, float y)
	{
		Rectangle rectangle = ScreenGeometry.GetScreenBounds(screen);
		// Casting to int truncates, so 0.9999 on a 1920-wide screen gives 1919, not 1920.
		return new Point(rectangle.Left + (int)(x * (float)rectangle.Width), rectangle.Top + (int)(y * (float)rectangle.Height));
	}

	internal static RectangleF ToNormalizedRectangle(int screen, Rectangle bounds)
	{
		Rectangle rectangle = ScreenGeometry.GetScreenBounds(screen);
		return new RectangleF((float)(bounds.Left - rectangle.Left) / (float)rectangle.Width, (float)(bounds.Top - rectangle.Top) / (float)rectangle.Height, (float)bounds.Width / (float)rectangle.Width, (float)bounds.Height / (float)rectangle.Height);
	}

	internal static Rectangle ToAbsoluteRectangle(int screen, RectangleF bounds)
	{
		Rectangle rectangle = ScreenGeometry.GetScreenBounds(screen);
		return new Rectangle(rectangle.Left + (int)(bounds.Left * (float)rectangle.Width), rectangle.Top + (int)(bounds.Top * (float)rectangle.Height), (int)(bounds.Width * (float)rectangle.Width), (int)(bounds.Height * (float)rectangle.Height));
	}

	internal static void DrawScreenNumbers(Graphics graphics, Font font, Rectangle bounds, Color color)
	{
		ScreenInfo[] allScreens = ScreenManager.AllScreens;
		for (int i = 0; i < allScreens.Length; i++)
		{
			ScreenGeometry.DrawScreenNumber(graphics, font, bounds, color, allScreens[i]);
		}
	}

	internal static void DrawScreenNumber(Graphics graphics, Font font, Rectangle bounds, Color color, ScreenInfo screen)
	{
		if (screen.Real)
		{
			// The screen's full unit rectangle is turned into pixels and then normalised against
			// the virtual desktop, giving its share of the desktop; on a 3840x1080 desktop, a
			// second 1920-wide screen at x 1920 yields (0.5,0,0.5,1).
			RectangleF rectangleF = ScreenGeometry.ToNormalizedRectangle(-2, ScreenGeometry.ToAbsoluteRectangle(screen.RealIndex, new RectangleF(0f, 0f, 1f, 1f)));
			// That share is scaled into bounds, so a 200x100 bounds gets a 100x100 outline on its
			// right half.
			Rectangle rect = new Rectangle(bounds.Left + (int)(rectangleF.Left * (float)bounds.Width), bounds.Top + (int)(rectangleF.Top * (float)bounds.Height), (int)(rectangleF.Width * (float)bounds.Width), (int)(rectangleF.Height * (float)bounds.Height));
			graphics.DrawRectangle(new Pen(color, 2f), rect);
			string text = (screen.RealIndex + 1).ToString();
			if (screen.Primary)
			{
				text += " (primary)";
			}
			StringFormat format = new StringFormat
			{
				Alignment = StringAlignment.Center,
				LineAlignment = StringAlignment.Center
			};
			// The label is centred on the outline's midpoint, both horizontally and vertically.
			graphics.DrawString(text, font, new SolidBrush(color), new PointF((float)rect.Width / 2f + (float)rect.Left, (float)rect.Height / 2f + (float)rect.Top), format);
		}
	}
}
