using WiimoteLib;

/// <summary>
/// Tells its handlers which of the Wii Remote's buttons changed since the previous state, then
/// passes the state on to the Motion Plus tracking.
/// </summary>
internal class WiimoteButtonWatcher : MotionPlusTracker
{
	/// <summary>
	/// Called with the buttons that changed (true where a button went down or up) and the buttons
	/// as they are now.
	/// </summary>
	internal delegate void ButtonChangedHandler(ButtonState changed, ButtonState current);

	protected ButtonChangedHandler buttonChanged;

	protected ButtonState previousButtons;

	internal void AddButtonChangedHandler(ButtonChangedHandler handler)
	{
		buttonChanged += handler;
	}

	internal void RemoveButtonChangedHandler(ButtonChangedHandler handler)
	{
		buttonChanged -= handler;
	}

	internal override void ProcessState(WiimoteHandle wiimote, WiimoteState state)
	{
		ButtonState current = state.ButtonState;
		ButtonState changed = new ButtonState();
		changed.A = current.A != previousButtons.A;
		changed.B = current.B != previousButtons.B;
		changed.Plus = current.Plus != previousButtons.Plus;
		changed.Home = current.Home != previousButtons.Home;
		changed.Minus = current.Minus != previousButtons.Minus;
		changed.One = current.One != previousButtons.One;
		changed.Two = current.Two != previousButtons.Two;
		changed.Up = current.Up != previousButtons.Up;
		changed.Down = current.Down != previousButtons.Down;
		changed.Left = current.Left != previousButtons.Left;
		changed.Right = current.Right != previousButtons.Right;
		previousButtons = current;

		if (buttonChanged != null && (changed.A || changed.B || changed.Plus || changed.Home || changed.Minus || changed.One ||
			changed.Two || changed.Up || changed.Down || changed.Left || changed.Right))
		{
			buttonChanged(changed, current);
		}

		base.ProcessState(wiimote, state);
	}
}
