using System;

/// <summary>
/// Thrown by WiimoteHandle.EnumerateDevices when no remote is present.
/// </summary>
internal sealed class ScanFailure : Exception
{
}
