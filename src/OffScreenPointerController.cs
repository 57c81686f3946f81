using System;
using System.Drawing;
using WiimoteLib;
using PointF = System.Drawing.PointF;
using WiiMouseUtils.Processing;
using static WiimoteInterop;

/// <summary>
/// Pointer controller that smooths the pointer position and handles the pointer leaving the screen.
/// </summary>
internal class OffScreenPointerController : WiimoteButtonWatcher
{
	#region Protected Properties
	/// <summary>
	/// Last rotation value.
	/// </summary>
	protected float lastRotation;

	/// <summary>
	/// If true there is a previous position, otherwise false.
	/// </summary>
	protected bool hasPrevious;

	/// <summary>
	/// The current smoothed position of the pointer.
	/// </summary>
	protected PointF smoothedPosition = new PointF();

	/// <summary>
	/// The last raw pointer position.
	/// </summary>
	protected PointF rawPosition = new PointF();

	/// <summary>
	/// If true the pointer is always treated as off screen.
	/// </summary>
	protected bool forceOffScreen = true;

	/// <summary>
	/// If true recentering is allowed.
	/// </summary>
	protected bool allowRecenter = true;

	/// <summary>
	/// If true rotation is allowed.
	/// </summary>
	protected bool allowRotation = true;

	/// <summary>
	/// If true positions are also taken when outside the bounds.
	/// </summary>
	protected bool smoothingEnabled = true;

	/// <summary>
	/// Minimum change before the smoothed position moves.
	/// </summary>
	protected PointF smoothingThreshold = new PointF(0.01f, 0.01f);

	/// <summary>
	/// Divisor applied to each smoothing step.
	/// </summary>
	protected float smoothingDivisor = 6.0f;

	/// <summary>
	/// How to report the pointer when off screen.
	/// </summary>
	protected OffScreenModeType offScreenMode = OffScreenModeType.RememberLast;
	#endregion

	/// <summary>
	/// Default constructor.
	/// </summary>
	public OffScreenPointerController()
	{
	}

	#region Protected Methods
	/// <summary>
	/// Clamp the incoming position to the screen and store it with the associated rotation value.
	/// </summary>
	/// <param name="pointerPosition">The position the pointer should be at.</param>
	/// <param name="rotation">The rotation of the pointer in radians.</param>
	/// <param name="forceUpdate">Set this to true to make the filter update immediately.</param>
	/// <param name="outXOns">Gets set to true if X was outside the bounds, otherwise false.</param>
	/// <param name="outYOns">Gets set to true if Y was outside the bounds, otherwise false.</param>
	/// <returns>Returns true if the position is outside the allowable bounds, otherwise false.</returns>
	protected bool ClampToScreen(PointF pointerPosition, float rotation, bool forceUpdate, out bool outXOns, out bool outYOns)
	{
		bool offScreen = false;
		outXOns = false;
		outYOns = false;

		// Positions are normalized to the range 0 to 1 on each axis. Each axis is clamped
		// separately and flagged when it was out of range.
		if (pointerPosition.X > 1.0f)
		{
			pointerPosition.X = 1.0f;
			offScreen = true;
			outXOns = true;
		}

		if (pointerPosition.X < 0.0f)
		{
			pointerPosition.X = 0.0f;
			offScreen = true;
			outXOns = true;
		}

		if (pointerPosition.Y > 1.0f)
		{
			pointerPosition.Y = 1.0f;
			offScreen = true;
			outYOns = true;
		}

		if (pointerPosition.Y < 0.0f)
		{
			pointerPosition.Y = 0.0f;
			offScreen = true;
			outYOns = true;
		}

		// With smoothing off, an out-of-range position is not stored, so the last on-screen
		// position and rotation are kept.
		if (this.smoothingEnabled || !offScreen)
		{
			//Force the update on the first position so the filter doesn't start off at 0,0.
			if (!hasPrevious || forceUpdate)
			{
				this.smoothedPosition = pointerPosition;
				this.rawPosition = pointerPosition;
				hasPrevious = true;
			}
			else
			{
				this.rawPosition = pointerPosition;
			}

			this.lastRotation = rotation;
		}

		return offScreen;
	}

	/// <summary>
	/// Update the smoothed position.
	/// </summary>
	/// <param name="leaveAlone">If true the smoothed position jumps to the last raw position, otherwise it moves a step towards it.</param>
	protected void UpdateSmoothedPosition(bool leaveAlone)
	{
		if (leaveAlone)
		{
			this.smoothedPosition.X = this.rawPosition.X;
			this.smoothedPosition.Y = this.rawPosition.Y;
		}
		else
		{
			// The smoothed position moves only when either axis differs from the raw position by
			// more than the threshold, and then both axes step by 1/divisor of the gap. For
			// example, with raw X 0.6, smoothed X 0.0 and a divisor of 6, X becomes 0.1.
			if ((Math.Abs(this.rawPosition.X - this.smoothedPosition.X) > this.smoothingThreshold.X) ||
				(Math.Abs(this.rawPosition.Y - this.smoothedPosition.Y) > this.smoothingThreshold.Y))
			{
				this.smoothedPosition.X += (this.rawPosition.X - this.smoothedPosition.X) / this.smoothingDivisor;
				this.smoothedPosition.Y += (this.rawPosition.Y - this.smoothedPosition.Y) / this.smoothingDivisor;
			}
		}
	}
	#endregion
	#region Internal Methods
	/// <summary>
	/// Write the pointer position and rotation into the report data.
	/// </summary>
	/// <param name="extnType">Extension type attached to the Wii Remote.</param>
	/// <param name="notification">Report data to update.</param>
	/// <param name="filter">Device information of the report.</param>
	/// <param name="prevEnabledExtensionType">Last extension type used.</param>
	internal override void UpdateReport(ExtensionType extnType, ref WiimoteData notification, ref WiimoteDeviceInfo filter, ExtensionType prevEnabledExtensionType)
	{
		// Pointer values are written only for extension types that ControllerHasMouseKeys accepts. NaN is written
		// only when the previous type was not accepted either. Otherwise the values already in the
		// report stay as they are.
		if (WiimoteHandle.ControllerHasMouseKeys(extnType))
		{
			PointF position = GetOffScreenPosition();

			notification.WiimotePointerX = position.X;
			notification.WiimotePointerY = position.Y;
			notification.WiimotePointerRotation = GetOffScreenRotation();
		}
		else if (!WiimoteHandle.ControllerHasMouseKeys(prevEnabledExtensionType))
		{
			notification.WiimotePointerX = Single.NaN;
			notification.WiimotePointerY = Single.NaN;
			notification.WiimotePointerRotation = Single.NaN;
		}

		base.UpdateReport(extnType, ref notification, ref filter, prevEnabledExtensionType);
	}

	/// <summary>
	/// Get the smoothing divisor.
	/// </summary>
	internal float GetSmoothingDivisor()
	{
		return smoothingDivisor;
	}

	/// <summary>
	/// Set the smoothing divisor.
	/// </summary>
	internal void SetSmoothingDivisor(float value)
	{
		smoothingDivisor = value;
	}

	/// <summary>
	/// Get whether smoothing is enabled.
	/// </summary>
	internal bool IsSmoothingEnabled()
	{
		return smoothingEnabled;
	}

	/// <summary>
	/// Set whether smoothing is enabled.
	/// </summary>
	internal void SetSmoothingEnabled(bool value)
	{
		smoothingEnabled = value;
	}

	/// <summary>
	/// Get the smoothing threshold.
	/// </summary>
	internal PointF GetSmoothingThreshold()
	{
		return smoothingThreshold;
	}

	/// <summary>
	/// Set the smoothing threshold.
	/// </summary>
	internal void SetSmoothingThreshold(PointF value)
	{
		smoothingThreshold = value;
	}

	/// <summary>
	/// Gets whether or not the pointer is off screen.
	/// </summary>
	internal override bool IsOffScreen()
	{
		// forceOffScreen starts as true, so the pointer counts as off screen until that flag is
		// cleared.
		return this.forceOffScreen | base.IsOffScreen();
	}

	/// <summary>
	/// Gets whether recentering is allowed.
	/// </summary>
	internal bool CanRecenter()
	{
		return this.allowRecenter;
	}

	/// <summary>
	/// Gets whether rotation is allowed.
	/// </summary>
	internal bool CanRotate()
	{
		return this.allowRotation;
	}

	/// <summary>
	/// Get the current pointer position.
	/// </summary>
	internal PointF GetOffScreenPosition()
	{
		//Determine if we have a position that's off screen or not
		if (IsOffScreen())
		{
			// The off-screen mode decides the reported position: NaN, the centre, the last
			// smoothed point, or that point projected onto the square edge.
			switch (offScreenMode)
			{
				case OffScreenModeType.NaN:
					return new PointF(Single.NaN, Single.NaN);

				case OffScreenModeType.Center:
					return new PointF(0.5f, 0.5f);

				case OffScreenModeType.RememberLast:
					return smoothedPosition;

				case OffScreenModeType.ExtendToEdgeOfLast:
					return MathUtil.ProjectOntoSquare(smoothedPosition);

				default:
					return new PointF(0.5f, 0.5f);
			}
		}

		return smoothedPosition;
	}

	/// <summary>
	/// Get the current rotation relative to the upright position.
	/// </summary>
	internal float GetOffScreenRotationOffset()
	{
		// The offset is measured from 3π/2 and its sign is negated.
		return -MathUtil.AngleDifference(GetOffScreenRotation(), (float)((3.0f * Math.PI) / 2.0f));
	}

	/// <summary>
	/// Get the current rotation.
	/// </summary>
	internal float GetOffScreenRotation()
	{
		//Determine if we have a position that's off screen or not
		if (IsOffScreen())
		{
			switch (offScreenMode)
			{
				case OffScreenModeType.NaN:
					return Single.NaN;

				case OffScreenModeType.Center:
					// The centre mode reports a fixed rotation of -π/2.
					return -MathUtil.Pi / 2.0f;

				case OffScreenModeType.RememberLast:
				case OffScreenModeType.ExtendToEdgeOfLast:
					return lastRotation;

				default:
					return -MathUtil.Pi / 2.0f;
			}
		}

		return lastRotation;
	}

	/// <summary>
	/// Get the off screen mode.
	/// </summary>
	internal OffScreenModeType GetOffScreenMode()
	{
		return offScreenMode;
	}

	/// <summary>
	/// Set the off screen mode.
	/// </summary>
	internal void SetOffScreenMode(OffScreenModeType value)
	{
		offScreenMode = value;
	}
	#endregion
}
