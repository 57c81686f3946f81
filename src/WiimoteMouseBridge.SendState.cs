/*
 * Per-device flags that one ControllerSession reads to decide what to send next for that device.
 */
using System;

internal sealed partial class WiimoteMouseBridge : IDisposable
{
    protected sealed class SendState
    {
        internal bool   StateSent;
        internal bool   ReportSent;
        internal bool   ForceSend;
        internal bool   Disconnected;
    }
}
