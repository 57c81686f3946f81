using System;

/// <summary>
/// Tells that a remote went inactive (IsActive false) or became active.
/// </summary>
internal sealed class StateChangedEventArgs : EventArgs
{
    internal bool IsActive;

    internal StateChangedEventArgs(bool isActive)
    {
        this.IsActive = isActive;
    }
}
