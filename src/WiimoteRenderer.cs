/*
 * Draws a status panel for controller data with GDI+, built from small helpers that each draw at a
 * given Point and return an advanced Point. DrawDeviceStatus clears the clip to black and moves a
 * cursor down and across it, calling a helper for each section the WiimoteData reports as present.
 * It feeds each returned point to the next helper, or uses it to step to the next row. The static
 * constructor picks the label font family once, and that choice also decides which item labels the
 * Wiimote state row shows. The cube helpers transform vertex pairs with a Matrix4F, apply a simple
 * perspective divide and draw each pair as a line.
 */
using System;
using System.Drawing;

using Math3D;

internal static class WiimoteRenderer
{
	#region monospace font

	/// <summary>
	/// Family name used for the label font in DrawDeviceStatus; it is set once by the static
	/// constructor.
	/// </summary>
	private static string MonospaceFontFamily;
	/// <summary>
	/// True when the first family name could not be constructed; DrawDeviceStatus then uses plain
	/// digit and letter labels in the state row instead of symbol glyphs.
	/// </summary>
	private static bool NotSupportedMonospaceFontFamily;

	/// <summary>
	/// Probes the first family name by constructing a FontFamily, whose constructor throws when the
	/// family is not installed; the catch switches to the fallback name and sets the flag.
	/// </summary>
	static WiimoteRenderer()
	{
		MonospaceFontFamily = "MS ゴシック";
		NotSupportedMonospaceFontFamily = false;
		try
		{
			System.Drawing.FontFamily ff
				= new System.Drawing.FontFamily(MonospaceFontFamily);
			NotSupportedMonospaceFontFamily = (ff == null);
		}
		catch
		{
			MonospaceFontFamily = "MS Gothic";
			NotSupportedMonospaceFontFamily = true;
		}
	}

	#endregion // monospace font

	#region OnPaint utility

	/// <summary>
	/// Draws the label in white, then the content in dark gray on the line below, wrapped to width
	/// right. The returned point is right of the content by its width plus 10 and below it by its
	/// height: content 200 wide and 32 tall starting at (10, 24) returns (220, 56).
	/// </summary>
	internal static Point DrawTextLine(Graphics g, Font font, Point p,
		string label, string content, int right)
	{
		Brush brush = Brushes.White;
		SizeF size = g.MeasureString(label, font);

		g.DrawString(label, font, brush, p);
		p.Y += (int)font.GetHeight();

		// Measuring with a width limit gives the wrapped height, so long content grows downward
		// instead of running past right.
		size = g.MeasureString(content, font, right);
		RectangleF rect = new RectangleF(p.X, p.Y, size.Width, size.Height);
		g.DrawString(content, font, Brushes.DarkGray, rect);
		p.X += (int)(size.Width + 10);
		p.Y += (int)(size.Height);

		return p;
	}

	/// <summary>
	/// Draws the caption on one line and the items left to right on the next, red when the matching
	/// bools entry is true and dark gray otherwise. bools is indexed in step with strings, so it
	/// needs at least strings.Length entries. The returned point sits just right of the last item
	/// on the item line, so a caller can continue the row.
	/// </summary>
	internal static Point DrawButtonRow(Graphics g, Font font, Point p,
		string main, string[] strings, bool[] bools)
	{
		Brush brushOn = Brushes.Red;
		Brush brushOff = Brushes.DarkGray;
		Brush brushMain = Brushes.White;
		SizeF size = g.MeasureString(main, font);

		g.DrawString(main, font, brushMain, p);
		p.Y += (int)font.GetHeight();

		for (int i = 0; i < strings.Length; ++i)
		{
			// Items containing an arrow are drawn centred on a point half their width in and half
			// a line down, rather than from their top-left corner; both branches advance by width
			// plus 10.
			if (strings[i].Contains("→"))
			{
				using (StringFormat format = new StringFormat())
				{
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Center;
					size = g.MeasureString(strings[i], font);
					Point m = new Point(p.X + (int)(size.Width / 2),
						p.Y + (int)(font.GetHeight() * 0.5));
					g.DrawString(strings[i], font,
						(bools[i] ? brushOn : brushOff), m, format);

					p.X += (int)(size.Width + 10);
				}
			}
			else
			{
				size = g.MeasureString(strings[i], font);
				g.DrawString(strings[i], font, (bools[i] ? brushOn : brushOff), p);

				p.X += (int)(size.Width + 10);
			}
		}

		return p;
	}

	/// <summary>
	/// Draws a label, then a row of names with each value directly under its name. Columns advance
	/// by the name's width plus 10, so a value wider than its name can reach the next column.
	/// values needs at least names.Length entries, and the returned point is past the last value on
	/// the value row.
	/// </summary>
	internal static Point DrawValueTable(Graphics g,
		Font fontLabel, Font fontContent, Point p,
		string label, string[] names, string[] values)
	{
		Brush brush = Brushes.White;
		Brush dgray = Brushes.Gray;
		Brush dbrush = Brushes.DarkGray;
		SizeF size = g.MeasureString(label, fontLabel);

		// label
		g.DrawString(label, fontLabel, brush, p);
		p.Y += (int)fontLabel.GetHeight();

		// q tracks the value row, one label-font line below the names; p and q move right
		// together.
		Point q = p;
		q.Y += (int)fontLabel.GetHeight();

		for (int i = 0; i < names.Length; ++i)
		{
			size = g.MeasureString(names[i], fontLabel);
			g.DrawString(names[i], fontLabel, dgray, p);
			g.DrawString(values[i], fontContent, dbrush, q);

			p.X += (int)(size.Width + 10);
			q.X += (int)(size.Width + 10);
		}

		return q;
	}

	/// <summary>
	/// Draws a circle of diameter boxsize with a translucent marker positioned by x and y and sized
	/// by z. Everything is shifted down a third of boxsize so the label, bottom-aligned above the
	/// circle, fits. The returned point undoes that shift and is about 1.5 boxsize to the right.
	/// </summary>
	internal static Point DrawAccelerometer(Graphics g,
		Font font, Point p, string label, float boxsize,
		float x, float y, float z)
	{
		StringFormat format = new StringFormat();
		format.Alignment = StringAlignment.Center;
		format.LineAlignment = StringAlignment.Far;

		// The caller's smoothing mode is restored in finally, so antialiasing stays local to this
		// call even if drawing throws.
		System.Drawing.Drawing2D.SmoothingMode smoothing = g.SmoothingMode;
		g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
		try
		{
			x = ClampUnit(x);
			y = ClampUnit(y);
			z = ClampUnit(z);

			p.Y += (int)(boxsize / 3);

			float halfbox = boxsize / 2;
			// Marker size grows linearly with |z|, from boxsize/4 at z = 0 to 3*boxsize/8 at |z| =
			// 1; with boxsize 28 that is 7 to 10.5. The floor of 1 keeps it visible for tiny
			// boxes.
			float markersize = boxsize / 8 * (2 + Math.Abs(z));
			if (markersize < 1)
			{
				markersize = 1;
			}
			float halfmarker = markersize / 2;
			g.DrawString(label, font, Brushes.DarkGray,
				new PointF(p.X + halfbox, p.Y - halfbox), format);
			p.X += (int)(halfbox);
			g.DrawEllipse(Pens.DarkGray, new RectangleF(
				p.X - halfbox, p.Y - halfbox, boxsize, boxsize));
			// The marker centre moves at most halfbox - halfmarker from the circle centre, so at x
			// or y of ±1 its rim touches the circle along that axis; y is subtracted because
			// screen Y grows downward.
			g.FillEllipse(new SolidBrush(Color.FromArgb(128, Color.White)),
				new RectangleF(p.X - halfmarker + x * (halfbox - halfmarker),
					p.Y - halfmarker - y * (halfbox - halfmarker),
					markersize, markersize));

			p.X += (int)(boxsize * 1);
			p.Y -= (int)(boxsize / 3);
		}
		finally
		{
			g.SmoothingMode = smoothing;
		}
		return p;
	}

	/// <summary>
	/// Limits f to [-1, 1]; NaN fails both comparisons and comes back unchanged.
	/// </summary>
	internal static float ClampUnit(float f)
	{
		if (f > 1.0f)
		{
			f = 1.0f;
		}
		if (f < -1.0f)
		{
			f = -1.0f;
		}
		return f;
	}

	/// <summary>
	/// Draws a vertical bar boxsize high and boxsize/4 wide, filled from the bottom by value as a
	/// fraction of the height: value 0.25 with boxsize 28 fills 7 pixels starting 21 below the
	/// outline's top. The returned point is half a box right of the bar's centre, with Y back at
	/// its input.
	/// </summary>
	internal static Point DrawTriggerBar(Graphics g,
		Font font, Point p, string label, float boxsize,
		float value)
	{
		StringFormat format = new StringFormat();
		format.Alignment = StringAlignment.Center;
		format.LineAlignment = StringAlignment.Far;

		p.Y += (int)(boxsize / 3);

		float halfbox = boxsize / 2;
		float markersize = boxsize / 4;
		float halfmarker = markersize / 2;
		g.DrawString(label, font, Brushes.DarkGray,
			new PointF(p.X + halfbox, p.Y - halfbox), format);
		p.X += (int)(halfbox);
		// Raises the reference point to 4 pixels below the label's bottom edge; the outline then
		// starts halfmarker above it. The line at the end reverses both Y shifts.
		p.Y -= (int)halfbox - 4;

		g.DrawRectangle(new Pen(Color.FromArgb(128, Color.White)),
			p.X - halfmarker, p.Y - halfmarker, markersize, boxsize);
		g.FillRectangle(new SolidBrush(Color.FromArgb(128, Color.White)),
			p.X - halfmarker, p.Y - halfmarker + boxsize * (1 - value),
			markersize, boxsize * value);

		p.X += (int)(boxsize * 0.5);
		p.Y += (int)halfbox - 4 - (int)(boxsize / 3);

		return p;
	}

	/// <summary>
	/// Same layout as DrawAccelerometer, but with a fixed marker of boxsize/4 and no clamping or
	/// antialiasing, so x and y are used as given. At x = 1 the marker centre is halfbox -
	/// halfmarker right of centre.
	/// </summary>
	internal static Point DrawStick(Graphics g,
		Font font, Point p, string label, float boxsize, float x, float y)
	{
		StringFormat format = new StringFormat();
		format.Alignment = StringAlignment.Center;
		format.LineAlignment = StringAlignment.Far;

		p.Y += (int)(boxsize / 3);

		float halfbox = boxsize / 2;
		float markersize = boxsize / 4;
		float halfmarker = markersize / 2;
		g.DrawString(label, font, Brushes.DarkGray,
			new PointF(p.X + halfbox, p.Y - halfbox), format);
		p.X += (int)(halfbox);
		g.DrawEllipse(Pens.DarkGray, new RectangleF(
			p.X - halfbox, p.Y - halfbox, boxsize, boxsize));
		g.FillEllipse(new SolidBrush(Color.FromArgb(128, Color.White)),
			new RectangleF(p.X - halfmarker + x * (halfbox - halfmarker),
				p.Y - halfmarker - y * (halfbox - halfmarker),
				markersize, markersize));

		p.X += (int)(boxsize * 1);
		p.Y -= (int)(boxsize / 3);

		return p;
	}

	/// <summary>
	/// Draws the orientation cube with fixed proportions of 0.3 by 0.2 and its axis lines.
	/// </summary>
	internal static void DrawOrientation(Graphics g, int cx, int cy, float scale,
		Matrix4F transform)
	{
		DrawOrientationCube(g, cx, cy, scale, 0.3f, 0.2f, transform, true);
	}

	/// <summary>
	/// Draws three sets of line pairs through DrawEdges: the box edges from CreateCubeVertices,
	/// optional short X and Y axis lines from the origin, then four lines from a point on +Z to the
	/// corners of a smaller rectangle. The box is drawn first, so the other lines overlap it.
	/// </summary>
	internal static void DrawOrientationCube(Graphics g, int cx, int cy, float scale,
		float width, float height, Matrix4F transform, bool axis)
	{
		const float normsize = 0.3f;
		// DrawEdges reads entries in pairs: 0-1 is the X axis, 2-3 is the Y axis, and 4 through 11
		// are four lines from (0, 0, 0.75) to the corners of a width by height rectangle at Z 0.6.
		Vector4F[] axispoints = new Vector4F[12]	{// X+, X, Y+, Y, Z+, Z1++, Z1-+, Z2++, Z2-+, Z3++, Z3-+
				new Vector4F(0, 0, 0, 0),	// X+
					new Vector4F(normsize, 0, 0, 0),
				new Vector4F(0, 0, 0, 0),	// Y+
					new Vector4F(0, normsize, 0, 0),
				new Vector4F(0, 0, 0.75f, 0),	// Z+
					new Vector4F(-width * 0.5f, -height * 0.5f, 0.6f, 0),	// X-Y-
				new Vector4F(0, 0, 0.75f, 0),	// Z+
					new Vector4F(-width * 0.5f, height * 0.5f, 0.6f, 0),	// X-Y+
				new Vector4F(0, 0, 0.75f, 0),	// Z+
					new Vector4F(width * 0.5f, height * 0.5f, 0.6f, 0),		// X+Y+
				new Vector4F(0, 0, 0.75f, 0),	// Z+
					new Vector4F(width * 0.5f, -height * 0.5f, 0.6f, 0),	// X+Y-
			};
		Vector4F[] points = axispoints;
		// Indices 0 to 23 cover all 12 edge pairs of the 24-vertex array.
		DrawEdges(g, cx, cy, scale, 0, 23, transform,
			CreateCubeVertices(width, height, 1.00f),
			Color.LightBlue, 3.0f, 128);
		// draw axis
		if (axis)
		{
			DrawEdges(g, cx, cy, scale, 0, 1, transform, points, Color.Red,
				2.0f, 96);
			DrawEdges(g, cx, cy, scale, 2, 3, transform, points, Color.LightGreen,
				2.0f, 96);
		}
		// points.Length - 1 is 11, so DrawEdges visits the pairs starting at 4, 6, 8 and 10.
		DrawEdges(g, cx, cy, scale, 4, points.Length - 1, transform, points,
			Color.LightBlue, 3.0f, 128);
	}

	/// <summary>
	/// Returns 24 vertices as 12 consecutive pairs, one pair per box edge, scaled from the ±1 cube
	/// to a box centred on the origin with the given full width, height and depth; width 0.3 makes
	/// each X ±0.15. A new array is built on each call, so the in-place scaling never carries over.
	/// </summary>
	internal static Vector4F[] CreateCubeVertices(float width, float height,
		float depth)
	{
		Vector4F[] cubepoints = new Vector4F[24] {// X+, X-, Y+, Y-, Z+, Z-
				new Vector4F(-1f, -1.0f, -1.0f, 1.0f),
				new Vector4F(+1f, -1.0f, -1.0f, 1.0f),
				new Vector4F(-1f, +1.0f, -1.0f, 1.0f),
				new Vector4F(+1f, +1.0f, -1.0f, 1.0f),
				new Vector4F(-1f, -1.0f, +1.0f, 1.0f),
				new Vector4F(+1f, -1.0f, +1.0f, 1.0f),
				new Vector4F(-1f, +1.0f, +1.0f, 1.0f),
				new Vector4F(+1f, +1.0f, +1.0f, 1.0f),

				new Vector4F(-1f, -1.0f, -1.0f, 1.0f),
				new Vector4F(-1f, -1.0f, +1.0f, 1.0f),
				new Vector4F(-1f, +1.0f, -1.0f, 1.0f),
				new Vector4F(-1f, +1.0f, +1.0f, 1.0f),

				new Vector4F(-1f, -1.0f, -1.0f, 1.0f),
				new Vector4F(-1f, +1.0f, -1.0f, 1.0f),
				new Vector4F(-1f, -1.0f, +1.0f, 1.0f),
				new Vector4F(-1f, +1.0f, +1.0f, 1.0f),

				new Vector4F(+1f, -1.0f, -1.0f, 1.0f),
				new Vector4F(+1f, -1.0f, +1.0f, 1.0f),
				new Vector4F(+1f, +1.0f, -1.0f, 1.0f),
				new Vector4F(+1f, +1.0f, +1.0f, 1.0f),

				new Vector4F(+1f, -1.0f, -1.0f, 1.0f),
				new Vector4F(+1f, +1.0f, -1.0f, 1.0f),
				new Vector4F(+1f, -1.0f, +1.0f, 1.0f),
				new Vector4F(+1f, +1.0f, +1.0f, 1.0f),
			};

		Vector4F[] points = cubepoints;

		width *= 0.5f;
		height *= 0.5f;
		depth *= 0.5f;
		for (int i = 0; i < points.Length; ++i)
		{
			points[i].X = points[i].X * width;
			points[i].Y = points[i].Y * height;
			points[i].Z = points[i].Z * depth;
		}
		return points;
	}

	/// <summary>
	/// Divides X and Y by Z/1.5 + 1, so points with positive Z move toward the centre and points
	/// with negative Z move outward. At Z = 0.75 the divisor is 1.5, so X = 0.3 becomes 0.2; Z = 0
	/// leaves the point as is, and Z and W are never changed.
	/// </summary>
	internal static void ApplyPerspective(ref Vector4F point)
	{
		// div0
		if (point.Z != 0.0f)
		{
			point.X = (float)(point.X / ((point.Z) / 1.5f + 1.0f));
			point.Y = (float)(point.Y / ((point.Z) / 1.5f + 1.0f));
		}
	}

	/// <summary>
	/// Draws a line from points[i] to points[i+1] for i = begin, begin+2 and so on while i &lt;=
	/// end, so end is the first index of the last pair. Each point is transformed,
	/// perspective-divided, scaled and offset to (cx, cy); only X and Y reach the screen.
	/// </summary>
	internal static void DrawEdges(Graphics g, int cx, int cy, float scale,
		int begin, int end, Matrix4F transform, Vector4F[] points, Color color,
		float width, int alpha)
	{
		using (Pen pen = new Pen(Color.FromArgb(alpha, color), width))
		{
			for (int i = begin; i <= end; i += 2)
			{
				Vector4F pt1 = Matrix4F.Transform(transform, points[i]);
				Vector4F pt2 = Matrix4F.Transform(transform, points[(i) + 1]);

				ApplyPerspective(ref pt1);
				ApplyPerspective(ref pt2);

				g.DrawLine(pen,
					new PointF((cx + pt1.X * scale), (cy + pt1.Y * scale)),
					new PointF((cx + pt2.X * scale), (cy + pt2.Y * scale))
				);
			}
		}
	}

	/// <summary>
	/// Draws the label, then a square of side boxsize with the orientation cube at its centre,
	/// scaled to half the box. The returned point is 10 right of the square, with Y back at its
	/// input.
	/// </summary>
	internal static Point DrawMotionPlus(Graphics g, Font font, Point p,
		string label, float boxsize,
		WiimoteInterop.Matrix4F rotation,
		WiimoteInterop.CalibratingType value)
	{
		Brush brush = Brushes.White;
		SizeF size = g.MeasureString(label, font);

		g.DrawString(label, font, brush, p);
		p.Y += (int)(font.GetHeight()) + 5;

		string strc = "";
		switch (value)
		{
			case WiimoteInterop.CalibratingType.Calibrating:
				strc = "キャリブレーション中...";
				break;
			case WiimoteInterop.CalibratingType.CalibrationDone:
				strc = "位置補正終了";
				break;
		}
		// Only the two calibration states set a message; any other value leaves strc empty and no
		// text is drawn.
		if (strc.Length > 0)
		{
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			g.DrawString(strc, font, brush, p.X + boxsize / 2, p.Y + boxsize / 2, format);
		}

		g.DrawRectangle(Pens.DarkGray, new Rectangle(p.X, p.Y, (int)boxsize, (int)boxsize));
		// The interop matrix is converted to this renderer's Matrix4F type before it reaches the
		// cube drawing.
		DrawOrientation(g, p.X + (int)boxsize / 2, p.Y + (int)boxsize / 2, (int)boxsize / 2,
			(Matrix4F)WiimoteInterop.Matrix4F.ConvertTo(rotation, typeof(Matrix4F)));

		p.X += (int)boxsize + 10;
		p.Y -= (int)(font.GetHeight()) + 5;

		return p;
	}

	/// <summary>
	/// Draws a box with a 1024:768 aspect ratio and boxsize height, up to four sensor dots, and a
	/// white pointer dot with a heading line twice the marker size long. Sensor locations and x, y
	/// are fractions of the box's width and height. z goes to Cos and Sin as radians, so 0 points
	/// right and increasing z turns the line clockwise on screen.
	/// </summary>
	internal static Point DrawIRCamera(
		Graphics g, Font font, Point p,
		string label, float boxsize,
		float x, float y, float z,
		WiimoteInterop.IRSensor sensor1,
		WiimoteInterop.IRSensor sensor2,
		WiimoteInterop.IRSensor sensor3,
		WiimoteInterop.IRSensor sensor4)
	{
		Brush brushc = Brushes.White;
		SizeF size = g.MeasureString(label, font);

		g.DrawString(label, font, brushc, p);
		p.Y += (int)(font.GetHeight()) + 5;

		// With boxsize 84 the width is 84 * 1024 / 768 = 112, using integer arithmetic.
		Rectangle rect = new Rectangle(p.X, p.Y, (int)boxsize * 1024 / 768, (int)boxsize);
		g.DrawRectangle(Pens.DarkGray, rect);

		float markersize = Math.Min(rect.Width, rect.Height) * 0.1f;
		// Clipping stops dots and the heading line outside the box from drawing over neighbouring
		// indicators; ResetClip ends it before returning.
		g.SetClip(rect);
		DrawIRSensor(g, rect, sensor1,
			Color.Blue, markersize * 0.5f);
		DrawIRSensor(g, rect, sensor2,
			Color.Green, markersize * 0.5f);
		DrawIRSensor(g, rect, sensor3,
			Color.Orange, markersize * 0.5f);
		DrawIRSensor(g, rect, sensor4,
			Color.Red, markersize * 0.5f);

		PointF pf = new PointF(rect.Left + rect.Width * x, rect.Top + rect.Height * y);

		g.FillEllipse(Brushes.White,
			new RectangleF(pf.X - markersize / 2, pf.Y - markersize / 2,
				markersize, markersize));
		g.DrawLine(Pens.White, pf, new PointF((float)(pf.X + Math.Cos(z) * markersize * 2),
			(float)(pf.Y + Math.Sin(z) * markersize * 2)));

		g.ResetClip();

		p.X += rect.Width + 10;
		p.Y -= (int)(font.GetHeight()) + 5;

		return p;
	}

	/// <summary>
	/// Draws a 43:24 box with dashed centre lines and a dot for the centre of gravity. x is divided
	/// by 21.5 and y by 12, clamped, and mapped so -1 is the left or top edge and +1 the right or
	/// bottom edge: x = 10.75 gives 0.5, three quarters of the way across. Since 43:24 equals
	/// 2*21.5 to 2*12, one input unit moves the dot the same distance on both axes.
	/// </summary>
	internal static Point DrawBalanceCenter(
		Graphics g, Font font, Point p,
		string label, float boxsize,
		float x, float y, bool calibrating)
	{
		Brush brushc = Brushes.White;
		SizeF size = g.MeasureString(label, font);

		g.DrawString(label, font, brushc, p);
		p.Y += (int)(font.GetHeight()) + 5;

		Rectangle rect = new Rectangle(p.X, p.Y, (int)(boxsize * 43f / 24f), (int)boxsize);
		g.DrawRectangle(Pens.DarkGray, rect);

		float markersize = Math.Min(rect.Width, rect.Height) * 0.1f;
		g.SetClip(rect);

		x = ClampUnit(x / 21.5f);
		y = ClampUnit(y / 12f);
		PointF pf = new PointF(rect.Left + rect.Width * (x + 1) / 2,
			rect.Top + rect.Height * (y + 1) / 2);

		using (Pen pen = new Pen(Color.DarkGray, 1f))
		{
			pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			g.DrawLine(pen, rect.Left + rect.Width / 2, rect.Top,
				rect.Left + rect.Width / 2, rect.Bottom);
			g.DrawLine(pen, rect.Left, rect.Top + rect.Height / 2,
				rect.Right, rect.Top + rect.Height / 2);
		}

		g.FillEllipse(Brushes.LightBlue,
			new RectangleF(pf.X - markersize / 2, pf.Y - markersize / 2,
				markersize, markersize));

		// While calibrating, the message is drawn a quarter of the way down the box, above the
		// horizontal centre line.
		if (calibrating)
		{
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			g.DrawString("キャリブレーション中...", font, brushc,
				rect.Left + rect.Width / 2f, rect.Top + rect.Height * 0.25f, format);
		}

		g.ResetClip();

		p.X += rect.Width + 10;
		p.Y -= (int)(font.GetHeight()) + 5;

		return p;
	}

	/// <summary>
	/// Draws the label and, on the next line, a 100-pixel bar half a line high, filled to
	/// rect.Width * (value - min) / max; with min 0 and max 100, a value of 40 fills 40 pixels. The
	/// returned point moves down only one line, so callers step Y themselves.
	/// </summary>
	internal static Point DrawBatteryBar(Graphics g, Font font, Point p,
		string label,
		float value, float min, float max)
	{
		Brush brush = Brushes.White;
		SizeF size = g.MeasureString(label, font);

		g.DrawString(label, font, brush, p);
		p.Y += (int)(font.GetHeight());

		Rectangle rect = new Rectangle(p.X, p.Y + (int)(font.GetHeight() * 0.25f),
			100, (int)(font.GetHeight() * 0.5f));
		g.DrawRectangle(Pens.DarkGray, rect);
		g.FillRectangle(Brushes.DarkGray,
			new RectangleF(
				rect.Left, rect.Top,
					rect.Width * ((value - min) / max), rect.Height));

		return p;
	}

	/// <summary>
	/// A sensor that is not found draws nothing. Otherwise a half-transparent dot sits at its
	/// location as a fraction of the clip rectangle, with diameter r * (1 + Size/15), so Size 15
	/// doubles it.
	/// </summary>
	internal static void DrawIRSensor(
		Graphics graph, Rectangle clip,
		WiimoteInterop.IRSensor sensor, Color color, float r)
	{
		if (sensor.Found)
		{
			color = Color.FromArgb(128, color);
			PointF p = new PointF(
				clip.Left + clip.Width * sensor.Location.X,
				clip.Top + clip.Height * sensor.Location.Y);
			if (sensor.Size != 0)
			{
				r *= 1 + sensor.Size / 15f;
			}
			graph.FillEllipse(new SolidBrush(color),
				new RectangleF(p.X - r / 2, p.Y - r / 2, r, r));
		}
	}

	#endregion // OnPaint utility

	#region Common indicator view model

	/// <summary>
	/// Fills the clip with black and lays out rows from (10, 10): optional HID path, battery,
	/// balance board, Wiimote buttons and state, nunchuk and classic controller. Then comes a band
	/// where the centre-of-gravity, pointer and MotionPlus boxes sit side by side. pt holds the row
	/// start and end holds the cursor returned by helpers; both fonts are disposed when drawing
	/// ends.
	/// </summary>
	internal static void DrawDeviceStatus(Graphics g, Rectangle clip,
		WiimoteInterop.WiimoteData data,
		WiimoteInterop.WiimoteDeviceInfo info)
	{
		using (Font FontInfo = new Font(MonospaceFontFamily, 14, GraphicsUnit.Pixel))
		using (Font FontValue = new Font(@"Arial", 14, GraphicsUnit.Pixel))
		{
			float FontInfoHeight = FontInfo.GetHeight();
			float FontValueHeight = FontInfo.GetHeight();
			// valuelabel is the vertical step for one caption-plus-items row; indicatorbox sizes
			// the circular and bar indicators to two label lines.
			float valuelabel = FontInfoHeight * 2
				+ FontValueHeight;
			float indicatorbox = FontInfoHeight * 2;

			g.FillRectangle(Brushes.Black, clip);
			Point pt = new Point(10, 10);

			// Header
			Point end;
			// The HID line is drawn only when a non-empty path is known.
			if (info.HIDDevicePath != null && info.HIDDevicePath.Length > 0)
			{
				end = WiimoteRenderer.DrawTextLine(g, FontInfo,
					pt, "HID:", info.HIDDevicePath, clip.Width - clip.Left);
				pt.Y += end.Y + (int)(FontValueHeight);
			}
			WiimoteRenderer.DrawBatteryBar(g, FontInfo, pt,
				"BAT:", data.BatteryLevel, 0, 100);
			pt.Y += (int)valuelabel;

			// Balance Board
			if (data.HasBalanceBoard)
			{
				end = WiimoteRenderer.DrawButtonRow(g, FontInfo, pt,
					"Balance Board:", new string[] { "Button", "LED" },
					new bool[] { data.BalanceBoardButton, data.BalanceBoardLed });
				pt.Y += (int)(valuelabel);

				end = WiimoteRenderer.DrawValueTable(g,
					FontInfo, FontValue, pt,
					"Additional Data:",
					new string[] { "KG", "Top Left", "Top Right", "Bottom Left", "Bottom Right" },
					new string[] { string.Format("{0,6:N2}", data.BalanceBoardKg),
						string.Format("{0,6:N2}", data.BalanceBoardKgTopLeftKg),
						string.Format("{0,6:N2}", data.BalanceBoardKgTopRightKg),
						string.Format("{0,6:N2}", data.BalanceBoardKgBottomLeftKg),
						string.Format("{0,6:N2}", data.BalanceBoardKgBottomRightKg)
					});
				pt.Y = end.Y + (int)(valuelabel);
			}

			// Wiimote
			if (data.HasWiimote)
			{
				// Wiimote Buttons
				end = WiimoteRenderer.DrawButtonRow(g, FontInfo, pt,
					data.MotionPlusBuiltIn ? "WiiHandler2:" : "Wiimote:",
					new string[] { "A", "B", "1", "2", "-", "+", "HOME",
						"LEFT", "RIGHT", "UP", "DOWN" },
					new bool[] { data.WiimoteButtonA, data.WiimoteButtonB,
						data.WiimoteButton1, data.WiimoteButton2,
						data.WiimoteButtonMinus, data.WiimoteButtonPlus, data.WiimoteButtonHome,
						data.WiimoteDPadLeft, data.WiimoteDPadRight,
						data.WiimoteDPadUp, data.WiimoteDPadDown });
				// The accelerometer starts at the point DrawButtonRow returned, so it continues
				// the button row to the right of the last button.
				end = WiimoteRenderer.DrawAccelerometer(g, FontInfo,
					end, "ACC:", indicatorbox,
					data.WiimoteAccelX, data.WiimoteAccelY, data.WiimoteAccelZ);
				pt.Y += (int)(valuelabel);

				// Wiimote Status
				end = WiimoteRenderer.DrawButtonRow(g, FontInfo, pt,
					data.MotionPlusBuiltIn ? "WiiHandler2 State:" : "Wiimote State:",
					new string[] {
						(WiimoteRenderer.NotSupportedMonospaceFontFamily ? "11111111" : "□□□□□□□□"),
						(WiimoteRenderer.NotSupportedMonospaceFontFamily ? "4321*PC2" : "④③②①＊Ｐ②"),
						"LED1", "LED2", "LED3", "LED4",
						"PLUS", "MINUS" },
					new bool[] {
						data.WiimoteSoundsRunning, data.WiimoteRumble,
						data.WiimoteLed1, data.WiimoteLed2,
						data.WiimoteLed3, data.WiimoteLed4,
						data.MotionPlusBuiltIn, data.MotionPlusAvailable,
						data.MotionPlusBuiltIn
					});
				pt.Y += (int)(valuelabel);
			}

			// Nunchuk
			if (data.HasNunchuk)
			{
				// Nunchuk Buttons
				end = WiimoteRenderer.DrawButtonRow(g, FontInfo, pt,
					"Nunchuk:",
					new string[] { "C", "Z" },
					new bool[] {
						data.NunchukButtonC,
						data.NunchukButtonZ
					});
				// Moves the cursor back to the caption's right edge, keeping the item line's Y,
				// before drawing the stick.
				end.X = pt.X + (int)g.MeasureString("Nunchuk:", FontInfo).Width;

				end = WiimoteRenderer.DrawStick(g, FontInfo, end,
					"STICK:",
					indicatorbox,
					data.NunchukStickX, data.NunchukStickY);
				// The nunchuk passes AccelZ as the vertical input and AccelY as the size input,
				// unlike the Wiimote call above.
				end = WiimoteRenderer.DrawAccelerometer(g, FontInfo, end, "ACC:", indicatorbox,
					data.NunchukAccelX, data.NunchukAccelZ, data.NunchukAccelY);

				pt.Y += (int)(valuelabel);
			}

			// Classic Controller
			if (data.HasClassicController)
			{
				// Classic Cotroller Buttons
				end = WiimoteRenderer.DrawButtonRow(g, FontInfo, pt,
					"Classic C.C.:",
					new string[] { "A", "B", "X", "Y", "-", "+", "HOME",
						"LEFT", "RIGHT", "UP", "DOWN", "L", "R", "ZL", "ZR" },
					new bool[] { data.ClassicControllerButtonA,
						data.ClassicControllerButtonB,
						data.ClassicControllerButtonX,
						data.ClassicControllerButtonY,
						data.ClassicControllerButtonMinus,
						data.ClassicControllerButtonPlus,
						data.ClassicControllerButtonHome,
						data.ClassicControllerDPadLeft,
						data.ClassicControllerDPadRight,
						data.ClassicControllerDPadUp,
						data.ClassicControllerDPadDown,
						data.ClassicControllerButtonL,
						data.ClassicControllerButtonR,
						data.ClassicControllerButtonZl,
						data.ClassicControllerButtonZr
					}
				);

				// Sticks and triggers chain from each returned point, continuing the button row to
				// the right.
				end = WiimoteRenderer.DrawStick(g, FontInfo, end,
					"L",
					indicatorbox,
					data.ClassicControllerLeftStickX, data.ClassicControllerLeftStickY);
				end = WiimoteRenderer.DrawStick(g, FontInfo, end,
					"R",
					indicatorbox,
					data.ClassicControllerRightStickX, data.ClassicControllerRightStickY);
				end = WiimoteRenderer.DrawTriggerBar(g, FontInfo, end,
					"L",
					indicatorbox,
					data.ClassicControllerL);
				end = WiimoteRenderer.DrawTriggerBar(g, FontInfo, end,
					"R",
					indicatorbox,
					data.ClassicControllerR);
				pt.Y += (int)(valuelabel);
			}

			// Balance Board
			if (data.HasBalanceBoard)
			{
				// From here each section sets pt to the returned point, so the centre-of-gravity,
				// pointer and MotionPlus boxes line up left to right at the same Y instead of
				// stacking.
				end = WiimoteRenderer.DrawBalanceCenter(
					g, FontInfo, pt,
					"CoG:",
					valuelabel * 2,
					data.BalanceBoardCenterOfGravityX,
					data.BalanceBoardCenterOfGravityY,
					data.BalanceBoardCalibrating);
				pt = end;
			}

			// Wiimote
			if (data.HasWiimote)
			{
				// Wiimote Pointer
				end = WiimoteRenderer.DrawIRCamera(
					g, FontInfo, pt,
					"Pointer:",
					valuelabel * 2,
					data.WiimotePointerX, data.WiimotePointerY,
					data.WiimotePointerRotation,
					data.WiimoteIRSensor1,
					data.WiimoteIRSensor2,
					data.WiimoteIRSensor3,
					data.WiimoteIRSensor4);
				pt = end;
			}

			// MotionPlus Register Data
			if (data.MotionPlusActive)
			{
				end = WiimoteRenderer.DrawMotionPlus(
					g, FontInfo,
					pt,
					"R Vector:",
					valuelabel * 2,
					data.MotionPlusRotationMatrix,
					data.MotionPlusCalibrating
				);
				pt = end;
			}
		}
	}

	#endregion // Common indicator view model
}
