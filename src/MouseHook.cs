using System;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// Low-level mouse hook that raises move, click and wheel events.
/// </summary>
internal sealed class MouseHook : HookBase<MouseInputEventArgs>
{
    public event EventHandler<MouseMoveEventArgs> MouseMove;

    public event EventHandler<MouseButtonEvent> MouseClick;

    public event EventHandler<MouseWheelEventArgs> MouseWheel;

    protected void RaiseMouseWheel(MouseWheelEventArgs e)
    {
        if (MouseWheel != null)
        {
            MouseWheel(this, e);
        }
    }

    protected void RaiseMouseClick(MouseButtonEvent e)
    {
        if (MouseClick != null)
        {
            MouseClick(this, e);
        }
    }

    protected void RaiseMouseMove(MouseMoveEventArgs e)
    {
        if (MouseMove != null)
        {
            MouseMove(this, e);
        }
    }

    private MouseButton GetButton(NativeMethods.HookMessage message)
    {
        switch (message)
        {
            case NativeMethods.HookMessage.LBUTTONDOWN:
            case NativeMethods.HookMessage.LBUTTONUP:
            case NativeMethods.HookMessage.LBUTTONDBLCLK:
                return MouseButton.Left;
            case NativeMethods.HookMessage.RBUTTONDOWN:
            case NativeMethods.HookMessage.RBUTTONUP:
            case NativeMethods.HookMessage.RBUTTONDBLCLK:
                return MouseButton.Right;
            case NativeMethods.HookMessage.MBUTTONDOWN:
            case NativeMethods.HookMessage.MBUTTONUP:
            case NativeMethods.HookMessage.MBUTTONDBLCLK:
                return MouseButton.Middle;
            case NativeMethods.HookMessage.XBUTTONDOWN:
            case NativeMethods.HookMessage.XBUTTONUP:
            case NativeMethods.HookMessage.XBUTTONDBLCLK:
                return MouseButton.XButton;
            default:
                return MouseButton.None;
        }
    }

    private ButtonState2 GetButtonState(NativeMethods.HookMessage message)
    {
        switch (message)
        {
            case NativeMethods.HookMessage.LBUTTONDOWN:
            case NativeMethods.HookMessage.RBUTTONDOWN:
            case NativeMethods.HookMessage.MBUTTONDOWN:
            case NativeMethods.HookMessage.XBUTTONDOWN:
                return ButtonState2.Down;
            case NativeMethods.HookMessage.LBUTTONUP:
            case NativeMethods.HookMessage.RBUTTONUP:
            case NativeMethods.HookMessage.MBUTTONUP:
            case NativeMethods.HookMessage.XBUTTONUP:
                return ButtonState2.Up;
            case NativeMethods.HookMessage.LBUTTONDBLCLK:
            case NativeMethods.HookMessage.RBUTTONDBLCLK:
            case NativeMethods.HookMessage.MBUTTONDBLCLK:
            case NativeMethods.HookMessage.XBUTTONDBLCLK:
                return ButtonState2.DoubleClick;
            default:
                return ButtonState2.None;
        }
    }

    private FlowDirection2 GetWheelDirection(int delta, NativeMethods.HookMessage message)
    {
        switch (message)
        {
            case NativeMethods.HookMessage.MOUSEWHEEL:
                if (delta == 0)
                {
                    return FlowDirection2.VerticalNone;
                }
                if (delta < 0)
                {
                    return FlowDirection2.TowardsUser;
                }
                return FlowDirection2.AwayFromUser;
            case NativeMethods.HookMessage.MOUSEHWHEEL:
                if (delta == 0)
                {
                    return FlowDirection2.HorizontalNone;
                }
                if (delta < 0)
                {
                    return FlowDirection2.Left;
                }
                return FlowDirection2.Right;
            default:
                return FlowDirection2.None;
        }
    }

    protected override bool IsEnabled()
    {
        return true;
    }

    protected override NativeMethods.HookType GetHookKind()
    {
        return NativeMethods.HookType.WH_MOUSE_LL;
    }

    protected override MouseInputEventArgs ProcessHook(int code, IntPtr wParam, IntPtr lParam)
    {
        // lParam points to the MSLLHOOKSTRUCT and is only valid during this hook call. It is
        // copied out right away.
        NativeMethods.LowLevelMouseStruct hookData = (NativeMethods.LowLevelMouseStruct)Marshal.PtrToStructure(lParam, typeof(NativeMethods.LowLevelMouseStruct));
        // Injected events include the ones this program sends through SendInput. Handlers can use
        // the flag to ignore their own output.
        bool injected = (hookData.flags & NativeMethods.LowLevelMouseFlags.LLMHF_INJECTED) != 0;
        uint time = hookData.time;
        UIntPtr extraInfo = hookData.dwExtraInfo;
        Point point = (Point)hookData.pt;
        // The high word of mouseData holds the signed wheel delta or the X button number. The cast
        // to short keeps the sign, so 0xFF880000 becomes -120.
        int mouseData = (short)((hookData.mouseData & 0xFFFF0000L) >> 16);
        NativeMethods.HookMessage message = (NativeMethods.HookMessage)(int)wParam;
        MouseMoveEventArgs moveArgs = null;
        MouseButtonEvent clickArgs = null;
        MouseWheelEventArgs wheelArgs = null;
        switch (message)
        {
            case NativeMethods.HookMessage.MOUSEMOVE:
                moveArgs = new MouseMoveEventArgs(point, injected, time, extraInfo);
                RaiseMouseMove(moveArgs);
                break;
            case NativeMethods.HookMessage.MOUSEWHEEL:
            case NativeMethods.HookMessage.MOUSEHWHEEL:
                // One wheel notch is 120. Integer division turns smaller high-resolution deltas
                // into 0 notches, for example 60/120 = 0.
                wheelArgs = new MouseWheelEventArgs(point, injected, time, extraInfo, (uint)Math.Abs(mouseData / 120), GetWheelDirection(mouseData, message));
                RaiseMouseWheel(wheelArgs);
                break;
            case NativeMethods.HookMessage.LBUTTONDOWN:
            case NativeMethods.HookMessage.LBUTTONUP:
            case NativeMethods.HookMessage.LBUTTONDBLCLK:
            case NativeMethods.HookMessage.RBUTTONDOWN:
            case NativeMethods.HookMessage.RBUTTONUP:
            case NativeMethods.HookMessage.RBUTTONDBLCLK:
            case NativeMethods.HookMessage.MBUTTONDOWN:
            case NativeMethods.HookMessage.MBUTTONUP:
            case NativeMethods.HookMessage.MBUTTONDBLCLK:
            case NativeMethods.HookMessage.XBUTTONDOWN:
            case NativeMethods.HookMessage.XBUTTONUP:
            case NativeMethods.HookMessage.XBUTTONDBLCLK:
                clickArgs = new MouseButtonEvent(point, injected, time, extraInfo, GetButton(message), mouseData, GetButtonState(message));
                RaiseMouseClick(clickArgs);
                break;
        }
        // Only the member that matches the message is non-null. The others stay null.
        return new MouseInputEventArgs(point, injected, time, extraInfo, wheelArgs, clickArgs, moveArgs);
    }
}
