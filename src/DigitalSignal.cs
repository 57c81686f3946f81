/*
 * Holds a single on/off flag for a controller input. Reads and writes go straight to that flag,
 * and the analog value and device dispatch are derived from it.
 */
#region

using System.Collections.Generic;

#endregion

/// <summary>
/// A controller input that is either on or off.
/// </summary>
internal class DigitalSignal : ControlBase
{
    #region Fields

    /// <summary>
    /// The one piece of state. IsPressed, IsHeld and ReadActive all return it unchanged.
    /// </summary>
    protected bool IsActive;

    #endregion

    #region Constructors

    internal DigitalSignal()
    {
        IsActive = false;
    }

    internal DigitalSignal(string name) : base(name)
    {
        IsActive = false;
    }

    #endregion

    #region Overrides

    internal override ControlKind GetKind()
    {
        return ControlKind.Digital;
    }

    internal override void Bind(List<ControllerDevice> devices)
    {
        // The current held state is passed along with the device list.
        EventDispatcher.Dispatch(this, devices, IsHeld());
    }

    internal override float GetAnalogValue()
    {
        // Maps the flag onto an analog scale: inactive gives 0, active gives 1.
        if (!IsActive)
        {
            return 0f;
        }
        return 1f;
    }

    internal override bool IsPressed()
    {
        return ReadActive();
    }

    internal override void SetPressed(bool value)
    {
        WriteActive(value);
    }

    internal override bool IsHeld()
    {
        return IsActive;
    }

    #endregion

    #region Internal methods

    internal bool ReadActive()
    {
        return IsActive;
    }

    internal void WriteActive(bool value)
    {
        IsActive = value;
    }

    #endregion
}
