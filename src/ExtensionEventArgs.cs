using System;

/// <summary>
/// Data for a controller extension being connected or removed.
/// </summary>
internal sealed class ExtensionEventArgs : EventArgs
{
    internal WiimoteLib.ExtensionType extensionType;
    internal bool isConnected;

    /// <summary>
    /// isConnected is false when the extension was removed.
    /// </summary>
    internal ExtensionEventArgs(WiimoteLib.ExtensionType extensionType, bool isConnected)
    {
        this.extensionType = extensionType;
        this.isConnected = isConnected;
    }
}
