/*
 * Provides float wrappers over System.Math plus helpers for angles and 2D points. The point
 * helpers work in a unit square centred at (0.5, 0.5), where FlipAndRotatePoint builds on
 * RotatePoint and ProjectOntoSquare builds on Atan2 and Magnitude2.
 */
using System;
using System.Drawing;

static class MathUtil
{
	internal static float Pi = (float)Math.PI;

	internal static float Length3(float x, float y, float z)
	{
		return (float)Math.Sqrt(x * x + y * y + z * z);
	}

	internal static float NormalizeAngle(float x)
	{
		// Steps by whole turns until the degree value lies in [-180, 180]. For example, 190
		// becomes -170 and 540 becomes 180.
		for (; x > 180; x -= 360) ;
		for (; x < -180; x += 360) ;
		return x;
	}

	internal static float ArcCos(float x)
	{
		return (float)Math.Acos(x);
	}

	internal static float Abs(float x)
	{
		return Math.Abs(x);
	}

	internal static float Sqrt(float x)
	{
		return (float)Math.Sqrt(x);
	}

	internal static float Power(float x, float e)
	{
		return (float)Math.Pow(x, e);
	}

	internal static float ArcTan(float x)
	{
		return (float)Math.Atan(x);
	}

	internal static float ArcTan2(float y, float x)
	{
		return (float)Math.Atan2(y, x);
	}

	internal static float ArcSin(float x)
	{
		return (float)Math.Asin(x);
	}

	internal static float ArcTanRatio(float y, float x)
	{
		// When x is zero the result is Pi/2 whatever the sign of y, so every result lies in
		// (-Pi/2, Pi/2].
		if (x == 0) return Pi / 2;
		return (float)Math.Atan(y/x);
	}

	internal static float DegreesToRadians(float x)
	{
		return x * (float)Math.PI / 180;
	}

	internal static float RadiansToDegrees(float x)
	{
		return x * 180 / (float)Math.PI;
	}

	internal static float AngleBetween(PointF A, PointF B)
	{
		float angleA = MathUtil.ArcTanRatio(A.Y, A.X);
		float angleB = MathUtil.ArcTanRatio(B.Y, B.X);
		float dif = angleB - angleA;
		// ArcTanRatio gives only line directions, so the difference is folded by Pi into [-Pi/2,
		// Pi/2]. For example, angles -1.4 and 1.4 differ by 2.8, which becomes -(Pi - 2.8), about
		// -0.34.
		if (dif > Pi / 2)
			dif = -(MathUtil.Pi - dif);
		if (dif < -Pi / 2)
			dif += Pi;
		return dif;
	}

	// radian delta angle
	internal static float AngleDifference(float RA, float RB)
	{
		float dif = RB - RA;

		// The same folding by a full turn keeps the delta within [-Pi, Pi].
		if (dif > Pi)
			dif = -(2 * Pi - dif);
		if (dif < -Pi)
			dif += 2 * Pi;

		return dif;
	}

	internal static PointF RotatePoint(PointF pt, PointF anchor, float ang)
	{
		pt.X -= anchor.X;
		pt.Y -= anchor.Y;
		// Applies the standard rotation matrix by ang radians to the offset from anchor, then adds
		// anchor back.
		return new PointF(
			(float)(Math.Cos(ang) * (double)pt.X - Math.Sin(ang) * (double)pt.Y) + anchor.X,
			(float)(Math.Sin(ang) * (double)pt.X + Math.Cos(ang) * (double)pt.Y) + anchor.Y
			);
	}

	internal static float Distance(PointF A, PointF B)
	{
		return (float)Math.Sqrt(
			(float)Math.Pow(B.X - A.X, 2) +
			(float)Math.Pow(B.Y - A.Y, 2));
	}

	internal static PointF FlipAndRotatePoint(PointF pt, float angle)
	{
		// Mirrors y within the unit square, then turns the point about the square's centre by
		// angle minus a quarter turn.
		return MathUtil.RotatePoint(new PointF(pt.X, 1.0f - pt.Y), new PointF(0.5f, 0.5f), angle - (Pi/2));
	}

	internal static float Magnitude2(float x, float y)
	{
		return (float)Math.Sqrt(x * x + y * y);
	}

	internal static PointF ProjectOntoSquare(PointF pt)
	{
		float ang = (float)Math.Atan2(pt.Y - 0.5f, pt.X - 0.5f);
		float radius = (float)(Magnitude2(pt.Y - 0.5f, pt.X - 0.5f));

		if (radius == 0)
			return new PointF(0.5f, 0.5f);

		// Only the direction from the centre is kept: any nonzero offset moves out to sqrt(2)/2,
		// the centre-to-corner distance, and the clamps pull it onto the edge. For example, (1,
		// 0.5) becomes (1.207, 0.5) and then (1, 0.5).
		radius = (float)Math.Pow(2, 0.5f) * 0.5f;

		PointF p = new PointF((0.5f + (float)Math.Cos(ang) * radius), (0.5f + (float)Math.Sin(ang) * radius));

		if (p.X > 1) p.X = 1;
		if (p.Y > 1) p.Y = 1;
		if (p.X < 0) p.X = 0;
		if (p.Y < 0) p.Y = 0;

		return p;
	}
}
