/*
 * Turns pointer actions into cursor moves and wheel events, applied either to the real cursor or
 * to a private batch position. SubmitAction wraps its arguments in a PointerAction and either
 * hands it to the registered handlers or runs it through ExecuteAction, which takes a wheel path,
 * a single-axis path or a clamped general path. Positions are worked in a normalized range of -1
 * to 1 per screen and mapped to 0 to 1 through ToUnit before ScreenGeometry turns them into
 * pixels. While the batch depth is positive, moves only update batchPosition, clamped to the
 * virtual screen, and no input is sent; outside a batch, real input is sent only when emulation is
 * enabled.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

internal static class PointerController
{
	private const uint MOUSEEVENTF_WHEEL = 0x0800;
	private const uint MOUSEEVENTF_HWHEEL = 0x1000;

	/// <summary>
	/// Multicast handler list; when it is non-null, SubmitAction passes actions to it instead of
	/// executing them.
	/// </summary>
	private static PointerActionHandler actionHandlers;
	/// <summary>
	/// While a batch is open, only actions from this source get past SubmitAction.
	/// </summary>
	private static ControlBinding activeSource = null;
	/// <summary>
	/// Nesting count for batching; AdjustBatchDepth keeps it from going below zero.
	/// </summary>
	private static int batchDepth = 0;
	private static bool emulationEnabled = true;
	private static Point batchPosition = default(Point);
	/// <summary>
	/// Fractional wheel notches carried between EmitWheelDelta calls, X for horizontal and Y for
	/// vertical.
	/// </summary>
	private static PointF wheelRemainder = default(PointF);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	internal static void AddActionHandler(PointerActionHandler handler)
	{
		actionHandlers += handler;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	internal static void RemoveActionHandler(PointerActionHandler handler)
	{
		actionHandlers -= handler;
	}

	// queue a pointer action, honouring the active source while batching
	internal static void SubmitAction(
		ControlBinding source,
		ControlBase context,
		bool negated,
		float amount,
		bool absolute,
		Keys[] keys,
		bool forward,
		bool relative,
		bool wheel,
		bool horizontal,
		bool axisSet)
	{
		// Actions from any other source are dropped silently while a batch is open.
		if (IsBatching() && source != activeSource)
			return;

		PointerAction action = new PointerAction(source, context, negated, amount, absolute, keys, forward, relative, wheel, horizontal, axisSet);

		// Handlers replace direct execution, so a handler that wants the move must call
		// ExecuteAction itself.
		if (actionHandlers != null)
		{
			actionHandlers(action);
		}
		else
		{
			ExecuteAction(action);
		}
	}

	internal static void ExecuteAction(PointerAction action)
	{
		ControlBinding source = action.GetSource();

		if (action.IsWheel())
		{
			// Absolute wheel actions add one tolerance-sized step when negated and zero otherwise,
			// which leaves the stored remainder unchanged.
			if (action.IsAbsolute())
			{
				EmitWheelDelta(action.IsNegated() ? source.GetTolerance() : 0f, action.IsForward(), action.IsHorizontal(), source, action.GetKeys());
			}
			else
			{
				EmitWheelDelta(action.GetAmount() * source.GetTolerance(), action.IsForward(), action.IsHorizontal(), source, action.GetKeys());
			}
			return;
		}

		if (action.IsAxisSet())
		{
			if (action.IsRelative())
			{
				// Relative axis moves shift by a tenth of amount times tolerance, taken as a
				// fraction of the screen size; amount 1 and tolerance 0.5 on a 1920-pixel-wide
				// screen move (int)(0.05*1920) = 96 pixels.
				MoveRelativeAxis(source.GetScreenOffset(), action.IsHorizontal(), action.GetAmount() * source.GetTolerance() * 0.1f);
			}
			else
			{
				// Non-relative axis-set actions put one axis at amount on the -1 to 1 scale and
				// leave the other where it is.
				MoveToScreenEdge(source.GetScreenOffset(), action.IsHorizontal(), action.GetAmount());
			}
			return;
		}

		// Pulls the cursor back onto the source's screen first, so the relative addition below
		// starts from an in-range axis value.
		ClampCursorToBounds(source.GetScreenOffset());

		float value = 0f;
		// Absolute actions give plus or minus tolerance when negated and 0 otherwise; relative
		// ones give plus or minus amount times tolerance; any other action uses amount as the
		// target.
		if (action.IsAbsolute())
		{
			if (action.IsNegated())
			{
				if (action.IsForward())
					value += source.GetTolerance();
				else
					value -= source.GetTolerance();
			}
		}
		else if (action.IsRelative())
		{
			if (action.IsForward())
				value += action.GetAmount() * source.GetTolerance();
			else
				value -= action.GetAmount() * source.GetTolerance();
		}
		else
		{
			value = action.GetAmount();
		}

		if (action.IsRelative())
		{
			// Relative values are offsets from the current axis: forward, amount 0.5, tolerance
			// 0.2 and current X 0.3 give 0.4, which SetAbsoluteAxis maps to 0.7 of the screen
			// width.
			value += GetNormalizedAxis(source.GetScreenOffset(), action.IsHorizontal());
		}

		SetAbsoluteAxis(source.GetScreenOffset(), action.IsHorizontal(), value);
	}

	internal static void MoveRelativeAxis(int screen, bool horizontal, float amount)
	{
		MoveRelativeFraction(screen, horizontal ? amount : 0f, horizontal ? 0f : amount);
	}

	internal static void MoveRelativeFraction(int screen, float dx, float dy)
	{
		// Pixel offsets are truncated toward zero, so moves smaller than one pixel are lost.
		Rectangle bounds = ScreenGeometry.GetScreenBounds(screen);
		MoveRelative((int)(dx * bounds.Width), (int)(dy * bounds.Height));
	}

	internal static void MoveToScreenEdge(int screen, bool horizontal, float value)
	{
		// The untouched axis is read back in normalized form so that the absolute move keeps it in
		// place.
		float x = horizontal ? value : GetNormalizedAxis(screen, true);
		float y = !horizontal ? value : GetNormalizedAxis(screen, false);
		Point point = ScreenGeometry.ToAbsolutePoint(screen, ToUnit(x), ToUnit(y));
		MoveAbsolute(point.X, point.Y);
	}

	internal static void MoveToFraction(int screen, float x, float y)
	{
		Point point = ScreenGeometry.ToAbsolutePoint(screen, ToUnit(x), ToUnit(y));
		MoveAbsolute(point.X, point.Y);
	}

	internal static void ClampToScreen()
	{
		if (IsBatching())
		{
			Rectangle screen = SystemInformation.VirtualScreen;
			if (batchPosition.X > screen.Right)
				batchPosition.X = screen.Right;
			if (batchPosition.Y > screen.Bottom)
				batchPosition.Y = screen.Bottom;
			if (batchPosition.X < screen.Left)
				batchPosition.X = screen.Left;
			if (batchPosition.Y < screen.Top)
				batchPosition.Y = screen.Top;
		}
	}

	internal static void MoveAbsolute(int x, int y)
	{
		if (IsBatching())
		{
			// Inside a batch no input is sent; the move is only recorded on the virtual position.
			SetCurrentPosition(new Point(x, y));
		}
		else if (IsEmulationEnabled())
		{
			InputSimulator.MoveMouseToAbsolute(x, y);
		}
	}

	internal static void MoveRelative(int dx, int dy)
	{
		if (IsBatching())
		{
			Point point = GetCurrentPosition();
			point.X += dx;
			point.Y += dy;
			SetCurrentPosition(point);
		}
		else if (IsEmulationEnabled() && (dx != 0 || dy != 0))
		{
			InputSimulator.MoveMouseBy(dx, dy);
		}
	}

	internal static void MoveCursorTo(int x, int y)
	{
		MoveAbsolute(x, y);
	}

	internal static void SetAbsoluteAxis(int screen, bool horizontal, float value)
	{
		// Converts from -1..1 to 0..1 and replaces only the chosen coordinate of the current
		// position.
		value = ToUnit(value);

		if (horizontal)
		{
			Point point = ScreenGeometry.ToAbsolutePoint(screen, value, 0f);
			SetCurrentPosition(new Point(point.X, GetCurrentPosition().Y));
		}
		else
		{
			Point point = ScreenGeometry.ToAbsolutePoint(screen, 0f, value);
			SetCurrentPosition(new Point(GetCurrentPosition().X, point.Y));
		}
	}

	// accumulate wheel movement and emit whole notches
	internal static void EmitWheelDelta(float amount, bool forward, bool horizontal, object owner, Keys[] keys)
	{
		if (amount != 0f)
		{
			// The amount is negated when exactly one of forward and horizontal is true, so
			// vertical forward and horizontal backward steps change sign.
			if (forward ^ horizontal)
				amount = -amount;

			if (horizontal)
				wheelRemainder.X += amount;
			else
				wheelRemainder.Y += amount;
		}

		// Whole notches are sent once a remainder reaches magnitude 1: Y at 0.6 plus 0.7 gives
		// 1.3, which sends 120 and keeps 0.3, while -1.3 truncates to -1, sending -120 and keeping
		// -0.3.
		bool vertical = Math.Abs(wheelRemainder.Y) >= 1d;
		bool sideways = Math.Abs(wheelRemainder.X) >= 1d;

		if (sideways || vertical)
		{
			Point point = GetCurrentPosition();
			bool claimed = false;

			// Modifier keys are claimed for the owner only around real wheel events, and they are
			// released afterwards only if the claim succeeded.
			if (!IsBatching() && IsEmulationEnabled() && keys != null && keys.Length > 0)
				claimed = KeyBindingRegistry.ClaimKeyChord(owner, true, keys);

			if (vertical)
			{
				if (!IsBatching() && IsEmulationEnabled())
					InputSimulator.SendMouseEvent(point.X, point.Y, (int)wheelRemainder.Y * 120, MOUSEEVENTF_WHEEL);
				// The whole part is removed even while batching or with emulation off, so those
				// notches are used up without being sent.
				wheelRemainder.Y -= (int)wheelRemainder.Y;
			}

			if (sideways)
			{
				if (!IsBatching() && IsEmulationEnabled())
					InputSimulator.SendMouseEvent(point.X, point.Y, (int)wheelRemainder.X * 120, MOUSEEVENTF_HWHEEL);
				wheelRemainder.X -= (int)wheelRemainder.X;
			}

			if (claimed)
				KeyBindingRegistry.ClaimKeyChord(owner, false, keys);
		}
	}

	internal static void SetNormalizedPosition(int screen, PointF point)
	{
		SetCurrentPosition(ScreenGeometry.ToAbsolutePoint(screen, ToUnit(point.X), ToUnit(point.Y)));
	}

	/// <summary>
	/// Maps -1..1 onto 0..1: -1 gives 0, 0 gives 0.5 and 1 gives 1; ToNormalized is its inverse.
	/// </summary>
	internal static float ToUnit(float value)
	{
		return (value + 1f) / 2f;
	}

	internal static PointF ToUnitPoint(PointF point)
	{
		return new PointF(ToUnit(point.X), ToUnit(point.Y));
	}

	internal static float ToNormalized(float value)
	{
		return value * 2f - 1f;
	}

	internal static PointF ToNormalizedPoint(PointF point)
	{
		return new PointF(ToNormalized(point.X), ToNormalized(point.Y));
	}

	/// <summary>
	/// True when the cursor lies outside -1..1 by more than margin on either axis.
	/// </summary>
	internal static bool IsOutsideBounds(int screen, float margin)
	{
		PointF point = GetNormalizedPosition(screen);
		return point.X < -1f - margin || point.Y < -1f - margin || point.X > 1f + margin || point.Y > 1f + margin;
	}

	/// <summary>
	/// Clamps each normalized axis to -1..1 and writes the position back, which puts a cursor that
	/// was off this screen onto its nearest edge.
	/// </summary>
	internal static void ClampCursorToBounds(int screen)
	{
		PointF point = GetNormalizedPosition(screen);
		if (point.X < -1f)
			point.X = -1f;
		if (point.X > 1f)
			point.X = 1f;
		if (point.Y < -1f)
			point.Y = -1f;
		if (point.Y > 1f)
			point.Y = 1f;
		SetNormalizedPosition(screen, point);
	}

	internal static float GetNormalizedAxis(int screen, bool horizontal)
	{
		PointF point = GetNormalizedPosition(screen);
		return horizontal ? point.X : point.Y;
	}

	internal static PointF GetNormalizedPosition(int screen)
	{
		Point point = GetCurrentPosition();
		// ScreenGeometry gives a 0..1 position, which is then stretched to -1..1.
		return ToNormalizedPoint(ScreenGeometry.ToNormalizedPoint(screen, point.X, point.Y));
	}

	internal static void SetActiveSource(ControlBinding source)
	{
		activeSource = source;
	}

	internal static bool IsEmulationEnabled()
	{
		return emulationEnabled;
	}

	internal static void SetEmulationEnabled(bool enabled)
	{
		emulationEnabled = enabled;
	}

	internal static bool IsBatching()
	{
		return batchDepth > 0;
	}

	internal static void AdjustBatchDepth(bool begin)
	{
		// Begin and end calls are expected to pair; extra end calls stop at zero instead of going
		// negative.
		if (begin)
			batchDepth++;
		else
			batchDepth--;

		if (batchDepth < 0)
			batchDepth = 0;
	}

	internal static Point GetCurrentPosition()
	{
		if (IsBatching())
		{
			ClampToScreen();
			return batchPosition;
		}
		return CursorHelper2.GetCursorPosition();
	}

	internal static void SetCurrentPosition(Point point)
	{
		// Outside a batch with emulation off, the new position is discarded.
		if (IsBatching())
		{
			batchPosition = point;
			ClampToScreen();
		}
		else if (IsEmulationEnabled())
		{
			CursorHelper2.SetCursorPosition(point);
		}
	}

	/// <summary>
	/// Snapshot of one SubmitAction call; ExecuteAction tests its flags in order, wheel first, then
	/// axis-set, then the general case.
	/// </summary>
	internal sealed class PointerAction
	{
		private ControlBinding source;
		private ControlBase context;
		private bool negated;
		private bool axisSet;
		private float amount;
		private bool absolute;
		private bool forward;
		private bool relative;
		private bool horizontal;
		private bool wheel;
		private Keys[] keys;

		internal PointerAction(
			ControlBinding source,
			ControlBase context,
			bool negated,
			float amount,
			bool absolute,
			Keys[] keys,
			bool forward,
			bool relative,
			bool wheel,
			bool horizontal,
			bool axisSet)
		{
			this.axisSet = axisSet;
			this.source = source;
			this.context = context;
			this.keys = keys;
			this.negated = negated;
			this.amount = amount;
			this.absolute = absolute;
			this.forward = forward;
			this.relative = relative;
			this.wheel = wheel;
			this.horizontal = horizontal;
		}

		internal ControlBinding GetSource() { return source; }
		internal Keys[] GetKeys() { return keys; }
		internal bool IsWheel() { return wheel; }
		internal bool IsAxisSet() { return axisSet; }
		internal ControlBase GetContext() { return context; }
		internal bool IsAbsolute() { return absolute; }
		internal bool IsNegated() { return negated; }
		internal float GetAmount() { return amount; }
		internal bool IsForward() { return forward; }
		internal bool IsRelative() { return relative; }
		internal bool IsHorizontal() { return horizontal; }
	}

	internal delegate void PointerActionHandler(PointerAction action);
}
