using System.Drawing;

/// <summary>
/// A modifier key that stays down once clicked (shown selected) until it is clicked again or, when
/// releasing on the next key, until another key of the keyboard has been pressed and let go.
/// </summary>
internal sealed class LatchingEventTrigger : KeyButton
{
    private readonly bool releaseOnNextKey;

    internal LatchingEventTrigger(ElementList myCanvas, InputSimulator.VirtualKey2 theKey, string description, RectangleF fRect, bool releaseOnNextKey)
        : base(myCanvas, theKey, description, fRect)
    {
        this.releaseOnNextKey = releaseOnNextKey;
    }

    internal override void SendButtonEvent(bool isDown)
    {
        if (isDown)
        {
            SetState(source, !IsSelected2(), false);
        }
        GetCanvas().Dispatch(new ElementList.InputEvent(isDown ? "ButtonDown" : "ButtonUp", this));
        Select();
    }

    internal override bool HandleInput(ElementList.InputEvent mouseAction)
    {
        if ((mouseAction.Flags & ElementList.InputEventFlags.CustomEvent) == ElementList.InputEventFlags.CustomEvent)
        {
            if (releaseOnNextKey && mouseAction.Name == "ButtonUp" && IsSelected2() && !(mouseAction.Target is LatchingEventTrigger))
            {
                SetState(source, false, false);
                Select();
            }
            return false;
        }
        return base.HandleInput(mouseAction);
    }
}
