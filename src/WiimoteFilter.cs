using System;
using WiimoteLib;

/// <summary>
/// The power-saving filter of a remote's states: while it is enabled the remote is in power save,
/// and the states its controller gets are filtered to rest (no buttons, no IR dots).
/// </summary>
internal sealed class WiimoteFilter : IDisposable
{
    private WiimoteHandle wiimote;
    private bool enabled = true;

    internal WiimoteFilter(WiimoteHandle wiimote)
    {
        this.wiimote = wiimote;
    }

    internal bool Enabled
    {
        set { this.enabled = value; }
    }

    internal bool PowerSave
    {
        get { return this.wiimote != null && this.enabled; }
    }

    /// <summary>
    /// True when the state may pass unchanged.
    /// </summary>
    internal bool ProcessWiimoteState(WiimoteState state)
    {
        return !this.PowerSave;
    }

    internal WiimoteState FilterState(WiimoteState state)
    {
        if (!this.PowerSave)
        {
            return state;
        }
        WiimoteState rest = state.Copy();
        rest.ButtonState = new ButtonState();
        rest.NunchukState.C = false;
        rest.NunchukState.Z = false;
        rest.ClassicControllerState.ButtonState = new ClassicControllerButtonState();
        for (int i = 0; i < rest.IRState.IRSensors.Length; i++)
        {
            rest.IRState.IRSensors[i].Found = false;
        }
        return rest;
    }

    public void Dispose()
    {
        this.wiimote = null;
    }
}
