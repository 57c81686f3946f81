using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WiimoteLib;
using PointF = System.Drawing.PointF;

/// <summary>
/// Turns two tracked light points into a pointer direction that stands for button presses, either
/// by tilting the pair or by holding it still.
/// </summary>
sealed class TiltHoldGesture: TwoFingerGesture
{
	/// <summary>
	/// The horizontal axis means a left press and the vertical axis a right press, as the press
	/// logic below maps them.
	/// </summary>
	protected readonly PointF horizontalAxis = new PointF (1, 0);
	protected readonly PointF verticalAxis = new PointF (0, -1);

	internal enum GestureMode
	{
		None,
		Tilt,
		Hold}
	;

	/// <summary>
	/// The values are distinct bits so several states can be tested at once with a mask, as
	/// IsHoldActive and UpdateSingleTouch do.
	/// </summary>
	internal enum GestureState
	{
		NothingDown = 1,
		Waiting = 2,
		Cancelling = 4,
		Activating = 8,
		LeftDown = 16,
		RightDown = 32}
	;

	internal enum DirectionMode
	{
		EitherDirection,
		ClockwiseOnly,
		AntiClockwiseOnly}
	;

	/// <summary>
	/// Angle in degrees from the horizontal axis at or beyond which a tilt counts as the vertical
	/// direction.
	/// </summary>
	protected float angleLimit = 10F;
	protected float holdSeconds = 3F;
	/// <summary>
	/// Distance the first point may drift from its start while waiting before the hold is cancelled
	/// into a left press.
	/// </summary>
	protected float moveThreshold = 0.05F;
	/// <summary>
	/// Two points closer than minDistance or farther than maxDistance do not count as a touch.
	/// </summary>
	protected float minDistance = 0.05F;
	protected float maxDistance = 0.2F;

	protected PointF startPoint;
	protected DirectionMode direction;
	protected GestureState state = GestureState.NothingDown;
	protected GestureMode mode;

	protected bool holdSkipped;
	protected DateTime waitStartedAt;

	internal TiltHoldGesture ()
	{
	}

	internal GestureState GetState ()
	{
		return this.state;
	}

	internal void SetState (GestureState state)
	{
		this.state = state;
	}

	internal float GetAngleLimit ()
	{
		return angleLimit;
	}

	internal void SetAngleLimit (float value)
	{
		angleLimit = value;
	}

	internal float GetMinDistance ()
	{
		return minDistance;
	}

	internal void SetMinDistance (float value)
	{
		minDistance = value;
	}

	internal float GetMaxDistance ()
	{
		return maxDistance;
	}

	internal void SetMaxDistance (float value)
	{
		maxDistance = value;
	}

	internal float GetHoldSeconds ()
	{
		return holdSeconds;
	}

	internal void SetHoldSeconds (float value)
	{
		holdSeconds = value;
	}

	internal float GetMoveThreshold ()
	{
		return moveThreshold;
	}

	internal void SetMoveThreshold (float value)
	{
		moveThreshold = value;
	}

	internal GestureMode GetMode ()
	{
		return mode;
	}

	internal void SetMode (GestureMode value)
	{
		mode = value;
	}

	internal DirectionMode GetDirection ()
	{
		return direction;
	}

	internal void SetDirection (DirectionMode value)
	{
		direction = value;
	}

	/// <summary>
	/// While a hold gesture is resolving, the pointer stays frozen at the point where waiting
	/// began.
	/// </summary>
	internal override PointF CurrentOutput {
		get {
			if (this.IsHoldActive ()) {
				return this.HeldOutput ();
			} else {
				return base.CurrentOutput;
			}
		}
	}

	/// <summary>
	/// Reading the held output settles a pending Activating or Cancelling state into the matching
	/// button state, so this getter changes state.
	/// </summary>
	protected PointF HeldOutput ()
	{
		if (GetState () == GestureState.Activating) {
			SetState (GestureState.RightDown);
		}

		if (GetState () == GestureState.Cancelling) {
			SetState (GestureState.LeftDown);
		}

		return startPoint;
	}

	/// <summary>
	/// Determines whether this instance should perform the hold - alternatively to the instant press.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance should hold the press; otherwise, <c>false</c>.
	/// </returns>
	protected bool IsHoldActive ()
	{
		// When the hold was skipped by an early release, pending states settle at once and the
		// live position is used instead of the frozen start point.
		if (holdSkipped) {
			if (GetState () == GestureState.Activating) {
				SetState (GestureState.RightDown);
			}
			if (GetState () == GestureState.Cancelling) {
				SetState (GestureState.LeftDown);
			}
			return false;
		} else {
			return (this.mode == GestureMode.Hold) && (((this.GetState () & (GestureState.Cancelling | GestureState.Activating)) != 0));
		}
	}

	/// <summary>
	/// Maps a vector between the two points to one of the two axes; the direction mode first zeroes
	/// the disallowed sign of Y. For example, with a 10 degree limit, a vector at 15 degrees gives
	/// the vertical axis.
	/// </summary>
	protected PointF ClampToAxis (PointF point)
	{
		if (this.GetDirection () != DirectionMode.EitherDirection) {

			if (this.GetDirection () == DirectionMode.AntiClockwiseOnly) {
				if (point.Y > 0)
					point.Y = 0;
			} else {
				if (point.Y < 0)
					point.Y = 0;
			}
		}

		if (Math.Abs (MathUtil.AngleBetween (this.horizontalAxis, point)) >= MathUtil.DegreesToRadians (this.angleLimit)) {
			return this.verticalAxis;
		} else {
			return this.horizontalAxis;
		}
	}

	#region Multi Touch Instant Press

	/// <summary>
	/// Determines what buttons should be pressed with respect to two touch points,
	/// based on how it's been changed since first detected.
	/// </summary>
	/// <param name="touchPoints">
	/// A list of two already ordered tracked points.
	/// </param>
	/// <param name="state">
	/// A reference to the type buttons being pressed.
	/// </param>
	/// <param name="pointerPosition">
	/// A reference to the resulting direction.
	/// </param>
	/// <param name="timeConstrained">
	/// A reference to whether the button presses need to occur inside a timeframe
	/// </param>
	protected void UpdateSingleTouch (List<TrackedPoint> touchPoints, ref GestureState state, ref PointF pointerPosition, ref bool timeConstrained)
	{
		// A button is already down, so keep reporting its axis until the touch ends.
		if ((state & (GestureState.LeftDown | GestureState.RightDown)) != 0) {
			if (state == GestureState.RightDown) {
				pointerPosition = verticalAxis;
			} else {
				pointerPosition = horizontalAxis;
			}
			timeConstrained = true;
		} else {
			// A fresh touch after a completed press starts a new wait and records where it began.
			if (timeConstrained && (state == GestureState.NothingDown)) {

				timeConstrained = false;

				holdSkipped = false;
				state = GestureState.Waiting;
				waitStartedAt = DateTime.Now;

				startPoint = touchPoints [0].GetPosition ();
			} else {
				if (state == GestureState.Waiting) {
					// Moving too far counts as a left press; staying still for holdSeconds counts
					// as a right press.
					if (MathUtil.Distance (touchPoints [0].GetPosition (), startPoint) > moveThreshold) {
						timeConstrained = true;
						pointerPosition = horizontalAxis;
						state = GestureState.Cancelling;
					} else if (DateTime.Now.Subtract (waitStartedAt).TotalSeconds >= holdSeconds) {
						state = GestureState.Activating;
						pointerPosition = verticalAxis;
						timeConstrained = true;
					} else {
						timeConstrained = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Determines what buttons should be pressed with respect to a single touch point,
	/// based on how it's been changed since first detected. 
	/// </summary>
	/// <param name="touchPoints">
	/// A list containing the tracked points.
	/// </param>
	/// <param name="state">
	/// A reference to the type buttons being pressed.
	/// </param>
	/// <param name="pointerPosition">
	/// A reference to the resulting direction.
	/// </param>
	/// <param name="timeConstrained">
	/// A reference to whether the button presses need to occur inside a timeframe
	/// </param>
	protected void UpdateHoldRelease (List<TrackedPoint> touchPoints, ref GestureState state, ref PointF pointerPosition, ref bool timeConstrained)
	{
		// Points were lost or left the distance band while in Hold mode.
		if ((state == GestureState.Activating) || (state == GestureState.Cancelling)) {
			// Activating entered from Waiting state.
			timeConstrained = true;

			if (state == GestureState.Activating) {
				pointerPosition = verticalAxis;
			} else {
				pointerPosition = horizontalAxis;
			}

		} else if (state == GestureState.Waiting) {
			// Releasing before the hold time elapsed is taken as a quick left press, and
			// holdSkipped stops the start point from being frozen.
			timeConstrained = true;
			holdSkipped = true;
			pointerPosition = horizontalAxis;
			state = GestureState.Cancelling;
		} else if ((state == GestureState.LeftDown) || (state == GestureState.RightDown)) {
			// User has stopped holding a button properly, so expect another new session.
			state = GestureState.NothingDown;
			timeConstrained = false;
		}
	}

	/// <summary>
	/// Returns a tiny radius while a valid two-point touch exists and a huge one otherwise, so the
	/// touch either commits or is rejected; with no points the given radius is passed through.
	/// </summary>
	protected override float ComputeScale (List<TrackedPoint> touchPoints, float radius)
	{
		if (touchPoints.Count >= 1) {

			// Sorting by X keeps point 0 as the left point, which the tilt vector and the start
			// point rely on.
			this.SortByX (touchPoints);
			
			bool touched = touchPoints.Count == 2;
			float tpDistance;

			if (touched) {
				
				tpDistance = MathUtil.Distance (touchPoints [0].GetPosition (), touchPoints [1].GetPosition ());
				touched = (tpDistance > minDistance) && (tpDistance < maxDistance);
			}

			GestureState localState = this.GetState ();
			if (!touched && this.mode == GestureMode.Hold) {
				UpdateHoldRelease (touchPoints, ref localState, ref this.pressDirection, ref touched);
			} else {
				
				if (touched) {
					// Direction is only recalculated on the frame where the touch starts, not
					// while it is held.
					if (touchStateChange == false) {
						if (this.mode != GestureMode.None) {
							if (this.mode == GestureMode.Tilt) {
								this.pressDirection = this.ClampToAxis (new PointF (touchPoints [1].GetPosition ().X - touchPoints [0].GetPosition ().X, touchPoints [1].GetPosition ().Y - touchPoints [0].GetPosition ().Y));

							} else {
								UpdateSingleTouch (touchPoints, ref localState, ref this.pressDirection, ref touched);

							}
						} else {
							this.pressDirection = horizontalAxis;
						}
					}
				}
			}

			// The touch flag from this frame is compared on the next frame to detect a touch
			// starting.
			touchStateChange = touched;

			this.SetState (localState);

			float calcRadius;
			if (touched) {
				calcRadius = 0.01f;
			} else {
				calcRadius = 10000f;
			}
			return calcRadius;
		} else {
			return radius;
		}

	}

	
	/// <summary>
	/// Sets the final pointer direction from the mode and state, and keeps the leftmost point as
	/// the last position.
	/// </summary>
	protected override bool TryCommitGesture (List<TrackedPoint> touchPoints)
	{
		
		if (touchPoints.Count >= 1) {

			this.SortByX (touchPoints);

			if (this.mode != GestureMode.None) {
				if (this.mode == GestureMode.Tilt) {
					if (touchPoints.Count == 2) 
						this.pointerDirection = this.ClampToAxis (new PointF (touchPoints [1].GetPosition ().X - touchPoints [0].GetPosition ().X, touchPoints [1].GetPosition ().Y - touchPoints [0].GetPosition ().Y));
					else
						this.pointerDirection = horizontalAxis;
				} else {
					if ((GetState () == GestureState.RightDown) || (GetState () == GestureState.Activating)) {
						this.pointerDirection = verticalAxis;
					} else {
						this.pointerDirection = horizontalAxis;
					}
				}
			} else {
				this.pointerDirection = new PointF (1, 0);
			}


			PointF pos = touchPoints [0].GetPosition ();
			this.lastPos = pos;
		}
		return FilterTouchPoints (touchPoints, -scaleTolerance, scaleTolerance + 1);
	}


	#endregion

	internal override void DrawStatusText(Graphics g, int width, int height, WiimoteState state, WiimoteHandle handle, bool debug)
	{
		if (debug)
        {
            g.DrawString(StringDecoder.Decode(-1375331140), BodyFont, Brushes.Gray, 10, 10);
        }
		base.DrawStatusText (g, width, height, state, handle, false);
	}
}
