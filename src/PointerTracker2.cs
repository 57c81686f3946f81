using System;
using System.Collections.Generic;
using System.Drawing;
using WiimoteLib;
using PointF = System.Drawing.PointF;

/// <summary>
/// Tracks light points seen by a Wii Remote that stays still (fingers or glasses): their position
/// drives the pointer and their scale, the distance of the points, tells whether they press.
/// </summary>
internal class PointerTracker2 : PointerTracker
{
	/// <summary>
	/// The scale times this multiplier below pressScale counts as a press.
	/// </summary>
	protected float scaleMultiplier = 1f;
	protected float pressScale = 0.1f;
	protected float currentScale = 10000f;

	protected bool threePointsActive;
	protected bool touchStateChange;

	protected PointF initialOffset;
	protected PointF currentOffset;
	protected PointF gestureCenter;
	/// <summary>
	/// (1, 0) presses the left button and (0, -1) the right one.
	/// </summary>
	protected PointF pressDirection = new PointF(1, 0);
	protected PointF pointerDirection = new PointF(1, 0);
	protected PointF lastPos = new PointF(0.5f, 0.5f);
	/// <summary>
	/// The point of the camera's view that maps to the middle of the screen.
	/// </summary>
	protected PointF center = new PointF(0.5f, 0.5f);

	internal PointerTracker2()
	{
	}

	/// <summary>
	/// The distance of the first two points, or the current scale with fewer.
	/// </summary>
	protected virtual float ComputeScale(List<TrackedPoint> points, float currentScale)
	{
		if (points.Count >= 2)
		{
			return MathUtil.Distance(points[0].GetPosition(), points[1].GetPosition());
		}
		return currentScale;
	}

	/// <summary>
	/// Takes the middle of the points as the position and commits it.
	/// </summary>
	protected virtual bool TryCommitGesture(List<TrackedPoint> points)
	{
		if (points.Count >= 1)
		{
			lastPos = ControllerRenderBase.AveragePosition(points);
			gestureCenter = lastPos;
			pointerDirection = pressDirection;
		}
		return FilterTouchPoints(points, 0f, 1f);
	}

	/// <summary>
	/// Spreads the last position about the centre by the pointer scale and, when it lies within
	/// min..max on both axes, moves the pointer there. Fails when no point is seen.
	/// </summary>
	protected bool FilterTouchPoints(List<TrackedPoint> points, float min, float max)
	{
		if (points.Count == 0)
		{
			return false;
		}
		PointF position = new PointF((lastPos.X - center.X) * drawDistortion + 0.5f, (lastPos.Y - center.Y) * drawDistortion + 0.5f);
		if (position.X < min || position.X > max || position.Y < min || position.Y > max)
		{
			return false;
		}
		this.forceOffScreen = ClampToScreen(position, (float)Math.Atan2(pointerDirection.Y, pointerDirection.X), this.forceOffScreen, out this.allowRecenter, out this.allowRotation);
		return true;
	}

	/// <summary>
	/// The pointer position, 0..1 on each axis.
	/// </summary>
	internal virtual PointF CurrentOutput
	{
		get
		{
			return GetOffScreenPosition();
		}
	}

	internal bool IsPressed()
	{
		return currentScale * scaleMultiplier < pressScale;
	}

	internal PointF GetPressDirection()
	{
		return pressDirection;
	}

	internal PointF GetCenter()
	{
		return center;
	}

	internal void SetCenter(PointF value)
	{
		center = value;
	}

	internal float GetScaleMultiplier()
	{
		return scaleMultiplier;
	}

	internal void SetScaleMultiplier(float value)
	{
		scaleMultiplier = value;
	}

	/// <summary>
	/// The points of this state give the scale, then the position; a state with no point to
	/// commit leaves the pointer off screen.
	/// </summary>
	internal override void ProcessState(WiimoteHandle handle, WiimoteState state)
	{
		List<TrackedPoint> points = ControllerRenderBase.GetVisibleSensors(state);
		currentScale = ComputeScale(points, currentScale);
		if (!TryCommitGesture(points))
		{
			this.forceOffScreen = true;
		}
		this.UpdateSmoothedPosition(this.forceOffScreen);
	}
}
