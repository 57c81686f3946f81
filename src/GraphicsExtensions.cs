/*
 * Extension helpers that build a closed rounded-rectangle GraphicsPath and stroke it with a pen,
 * disposing the path after drawing. The Graphics receiver only serves to make them extension
 * calls.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

#pragma warning disable CS1591

internal static class GraphicsExtensions
{
	internal static GraphicsPath CreateRoundedPath(this Graphics graphics, float x, float y, float width, float height, float radius)
	{
		GraphicsPath graphicsPath = new GraphicsPath();
		// A zero or negative radius becomes a tiny positive one, so the corner arcs keep a nonzero
		// size.
		if (radius <= 0f)
		{
			radius = 1E-06f;
		}
		// Edges go clockwise from the top left, and each corner arc sits in a square with sides of
		// twice the radius. For x=0, y=0, width 100, height 50 and radius 10, the top line runs
		// from 10 to 80 and the first arc sits at (80,0), sized 20, sweeping from 270 degrees.
		graphicsPath.AddLine(x + radius, y, x + width - radius * 2f, y);
		graphicsPath.AddArc(x + width - radius * 2f, y, radius * 2f, radius * 2f, 270f, 90f);
		graphicsPath.AddLine(x + width, y + radius, x + width, y + height - radius * 2f);
		graphicsPath.AddArc(x + width - radius * 2f, y + height - radius * 2f, radius * 2f, radius * 2f, 0f, 90f);
		graphicsPath.AddLine(x + width - radius * 2f, y + height, x + radius, y + height);
		graphicsPath.AddArc(x, y + height - radius * 2f, radius * 2f, radius * 2f, 90f, 90f);
		graphicsPath.AddLine(x, y + height - radius * 2f, x, y + radius);
		graphicsPath.AddArc(x, y, radius * 2f, radius * 2f, 180f, 90f);
		graphicsPath.CloseFigure();
		return graphicsPath;
	}

	internal static GraphicsPath CreateRoundedPath(this Graphics graphics, RectangleF rect, float radius)
	{
		return graphics.CreateRoundedPath(rect.Left, rect.Top, rect.Width, rect.Height, radius);
	}

	internal static void DrawRoundedRectangle(this Graphics graphics, Pen pen, float x, float y, float width, float height, float radius)
	{
		GraphicsPath graphicsPath = graphics.CreateRoundedPath(x, y, width, height, radius);
		graphics.DrawPath(pen, graphicsPath);
		graphicsPath.Dispose();
	}

	internal static void DrawRoundedRectangle(this Graphics graphics, Pen pen, RectangleF rect, float radius)
	{
		GraphicsPath graphicsPath = graphics.CreateRoundedPath(rect.Left, rect.Top, rect.Width, rect.Height, radius);
		graphics.DrawPath(pen, graphicsPath);
		graphicsPath.Dispose();
	}
}
