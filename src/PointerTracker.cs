using System;
using System.Collections.Generic;
using System.Drawing;
using WiimoteLib;
using PointF = System.Drawing.PointF;

/// <summary>
/// Turns the two light points into a cursor position and rotation, scaled by the points' spacing.
/// </summary>
class PointerTracker : OffScreenPointerController
{
	protected float angle;
	protected List<TrackedPoint> previousTouches = new List<TrackedPoint>();
	protected float drawDistortion = 1.2F;

	internal PointerTracker()
	{
	}

	/// <summary>
	/// Distorts a point with respect to a dynamically calculated ratio.
	/// </summary>
	/// <param name="state">
	/// The wiimote state when the calculation is being performed.
	/// </param>
	/// <param name="point">
	/// A reference value containing the point in unit space to modify.
	/// </param>
	/// <param name="dist">
	/// The distance between the two touch points, to be used to calculate the distortion.
	/// </param>
	protected void ScaleTowardsCenter(WiimoteState state, ref PointF point, float dist)
	{
		// The closer the points seem to each other, the less the position is spread. For example,
		// a distance of 0.2 with distortion 1.2 gives a factor of 1.5, so 0.6 becomes 0.65. A
		// distance of 1 divides by zero.
		var mouseDistortion = 1 / (1 - dist) * this.drawDistortion;
		point.X = (point.X - 0.5f) * mouseDistortion + 0.5f;
		point.Y = (point.Y - 0.5f) * mouseDistortion + 0.5f;
	}

	/// <summary>
	/// Removes the extra touch points.
	/// </summary>
	/// <param name="state">
	/// Wiimote state when touch points are being removed.
	/// </param>
	/// <param name="coll">
	/// The collection containing touch points.
	/// </param>
	protected void FilterTouches(WiimoteState state, List<TrackedPoint> coll)
	{
		if (coll.Count > 2)
		{
			// With more than two points, larger ones are kept and those whose group id is below
			// the first one's are dropped.
			coll.Sort(CompareBySize);
			var minTime = coll[0].GetGroupId();
			while (coll.Count > 2 && minTime > coll[coll.Count - 1].GetGroupId())
			{
				coll.RemoveAt(coll.Count - 1);
			}
		}
		ComputeDistancesAndSort(coll);
		while (coll.Count > 2)
		{
			coll.RemoveAt(coll.Count - 1);
		}
		// If one point vanishes, the previous point farther from the remaining one is reused so
		// tracking continues with a pair.
		if (coll.Count == 1 && this.previousTouches.Count == 2)
		{
			var tp = this.previousTouches[0];
			var tp2 = this.previousTouches[1];
			var dist = MathUtil.Distance(tp.GetPosition(), coll[0].GetPosition());
			var dist2 = MathUtil.Distance(tp2.GetPosition(), coll[0].GetPosition());
			if (dist > dist2)
			{
				coll.Add(tp);
			}
			else
			{
				coll.Add(tp2);
			}
		}
	}

	/// <summary>
	/// Calculates 'rotation' between two touch points
	/// based on the angle between them and the accelerometer.
	/// </summary>
	/// <param name="state"></param>
	/// <param name="coll"></param>
	/// <returns></returns>
	protected float ComputeAngle(WiimoteState state, List<TrackedPoint> coll)
	{
		float ret = 0;
		if (coll.Count == 2)
		{
			float orientation;
			var p2 = coll[1].GetPosition();

			orientation = (float)Math.Atan2(p2.Y - coll[0].GetPosition().Y, coll[1].GetPosition().X - coll[0].GetPosition().X) - (float)(Math.PI / 2);

			var Z = state.AccelState.Values.Z;
			var X = state.AccelState.Values.X;

			// The axis with the stronger acceleration decides which half-turn the angle belongs
			// to, since the points alone cannot tell the two apart.
			if (Math.Abs(Z) > Math.Abs(X))
			{
				while (orientation < 0)
					orientation += (float)Math.PI;

				while (orientation > (float)Math.PI)
					orientation -= (float)Math.PI;

				if (Z > 0)
					orientation += (float)Math.PI;
			}
			else
			{
				while (orientation < (float)(Math.PI / 2))
					orientation += (float)Math.PI;

				while (orientation > (float)(Math.PI * 3 / 2))
					orientation -= (float)Math.PI;

				if (X < 0)
				{
					orientation += (float)Math.PI;
				}
			}

			ret = orientation;
		}
		else
			ret =  (float)Math.Atan2(-state.AccelState.Values.Z, state.AccelState.Values.X);
		return ret;
	}

	/// <summary>
	/// Calculates the distance between points upon the screen.
	/// </summary>
	/// <param name="state">
	/// The wiimote state while distance is being calculated.
	/// </param>
	/// <param name="coll">
	/// A collection containing the touch points.
	/// </param>
	protected float ComputeDistance(WiimoteState state, List<TrackedPoint> coll, float dist)
	{
		var ret = dist;
		if (coll.Count == 2)
		{
			ret = MathUtil.Distance(coll[0].GetPosition(), coll[1].GetPosition());
		}
		return ret;
	}

	internal override void DrawStatusText(Graphics g, int width, int height, WiimoteState state, WiimoteHandle handle, bool debug)
	{
		if (debug)
        {
            g.DrawString(StringDecoder.Decode(-1375332940), BodyFont, Brushes.Gray, 10, 10);
        }
		PointF pos; 
		var rot = this.GetOffScreenRotation();
		PointF p = this.GetOffScreenPosition();
		pos = new PointF(p.X * width, this.GetOffScreenPosition().Y * height);
		System.Drawing.Color color = this.IsOffScreen() ? System.Drawing.Color.Red : System.Drawing.Color.Green;
		g.DrawLine(new Pen(color), pos, new PointF(pos.X + (float)Math.Cos(rot) * 20, pos.Y + (float)Math.Sin(rot) * 20));
		g.FillEllipse(new SolidBrush(color), pos.X - 5, pos.Y - 5, 10, 10);
		base.DrawStatusText(g, width, height, state, handle, false);
	}

	internal override void ProcessState(WiimoteHandle handle, WiimoteState state)
	{
		
		var touchPoints = ControllerRenderBase.GetVisibleSensors(state);
		int originalCount = touchPoints.Count;
		FilterTouches(state, touchPoints);
		if (touchPoints.Count == 2)
		{
			// angle holds the point distance, not a rotation, and keeps its last value when the
			// pair is lost.
			this.angle = ComputeDistance(state, touchPoints, this.angle);
			float rotation = ComputeAngle(state, touchPoints);
			var newPoint = ControllerRenderBase.AveragePosition(touchPoints);
			
			ScaleTowardsCenter(state, ref newPoint, this.angle);
			// The calibration step gets the scaled point before flipping and rotation.
			var tmp = newPoint;

			newPoint = MathUtil.FlipAndRotatePoint(newPoint, rotation);
			this.previousTouches = touchPoints;
			this.forceOffScreen = ClampToScreen(newPoint, rotation, this.forceOffScreen, out this.allowRecenter, out this.allowRotation);
			this.ProcessPointerCalibration(tmp, rotation, state, originalCount, MathUtil.Distance(touchPoints[0].GetPosition(), touchPoints[1].GetPosition()), this.forceOffScreen);
		}
		else
		{
			// Without two points the pointer is forced off screen and both recentring and rotation
			// are allowed.
			this.forceOffScreen = true;
			this.allowRecenter = true;
			this.allowRotation = true;
		}
		this.UpdateSmoothedPosition(this.forceOffScreen);
		base.ProcessState(handle, state);
	}

	internal float GetScale()
	{
		return this.drawDistortion;
	}

	internal void SetScale(float value)
	{
		this.drawDistortion = value;
	}
}
