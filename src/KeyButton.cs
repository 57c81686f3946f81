/*
 * Draws one on-screen key as a rounded box with one or two legends, and turns left-button presses
 * on it into simulated key presses. HandleInput takes the canvas mouse capture on a press and
 * releases it on the matching release, calling SendButtonEvent each time. SendButtonEvent goes
 * through SetState to InputSimulator.SendKey, then dispatches a ButtonDown or ButtonUp event to
 * the canvas. The state field holds the key currently down, so SetState can release it before
 * pressing another key and OnDeactivate can release it. Deselect paints the key, and its size,
 * font and colours depend on whether it is hovered or held.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Draws the standard key on the GUI.
/// </summary>
internal class KeyButton : CanvasElement
{
    /// <summary>
    /// A standard key (can be toggled)
    /// </summary>
    /// <param name="myCanvas">The Canvas</param>
    /// <param name="theKey">The key</param>
    /// <param name="description">The text description</param>
    /// <param name="fRect">The box this key occupies</param>
    internal KeyButton(ElementList myCanvas, InputSimulator.VirtualKey2 theKey,
        string description, RectangleF fRect)
        : base(myCanvas, theKey, fRect)
    {
        this.text = description;
    }

    /// <summary>
    /// Holds the description of the key
    /// </summary>
    protected string text;

    /// <summary>
    /// The key currently held down by this button
    /// </summary>
    protected InputSimulator.VirtualKey2 state;

    // Sets the key up or down.
    protected virtual void SetState(InputSimulator.VirtualKey2 theKey, bool isDown, bool setToBase)
    {
        // Only one key is held at a time: pressing while another key is down first releases that
        // key through a recursive call with isDown false, which clears state and sends its key-up.
        if (isDown && this.state != InputSimulator.VirtualKey2.NONE)
            SetState(this.state, false, setToBase);
        if (!isDown)
            this.state = InputSimulator.VirtualKey2.NONE;
        else
            this.state = theKey;
        // The key is sent whether or not state changed, so releasing a key that is already up
        // still reaches InputSimulator.
        InputSimulator.SendKey(theKey, isDown, setToBase);
    }

    protected void DrawLabel(string descPart, RectangleF pnt, bool isTop, bool isSplit)
    {
        // pre-init default font
        Font theFont = null;
        var fontSize = GetFontSize();
        // Short legends get larger text: with GetFontSize giving 8, "Esc" is drawn at 12 while
        // "Shift" stays at 8.
        if (descPart.Length <= 3) fontSize *= 1.5f;

        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Near;
        if (isTop)
            format.LineAlignment = StringAlignment.Near;
        else
            format.LineAlignment = StringAlignment.Far;

        // The six arrow and window glyphs are drawn in the Symbol font at 1.6 times the size,
        // after being swapped for single letters below.
        if (descPart == "→" || descPart == "←" || descPart == "↓" || descPart == "➚" || descPart == "↑" || descPart == "⊞")
        {
            theFont = new Font("Symbol", fontSize * 1.6f, FontStyle.Regular, GraphicsUnit.Pixel);
            // isTop != false is the same as isTop, so only an unsplit top legend is centred both
            // ways, and a bottom legend is pushed to the far edge.
            if (!isSplit && isTop != false)
            {
                // Center align: e.g.
                // |     |     |
                // |     †     |
                // |     |     |
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Center;
            }
            else if (!isTop)
            {
                // Far align: e.g.
                // +-----+-----+
                // |     |     |
                // |     |     |
                // |     †     |
                // +-----+-----+
                format.LineAlignment = StringAlignment.Far;

            }
            // Each glyph is replaced by a single letter, and that letter is what DrawString
            // receives together with the Symbol font.
            if (descPart == "←") descPart = "I";
            else if (descPart == "↓") descPart = "J";
            else if (descPart == "→") descPart = "K";
            else if (descPart == "➚") descPart = "L";
            else if (descPart == "↑") descPart = "H";
            else if (descPart == "⊞") descPart = "N";
        }
        else
        {
            theFont = new Font("Tahoma", fontSize, FontStyle.Regular, GraphicsUnit.Pixel);
        }

        if (theFont != null)
        {
            GetCanvas().GetGraphics().DrawString(descPart, theFont, Brushes.Black, pnt, format);
            // The font is created for each legend and disposed right after drawing.
            theFont.Dispose();
            theFont = null;
        }
    }

    protected void DrawLabelArea(string descPart, RectangleF pnt, bool isTop, bool isSplit)
    {
        // on the area
        pnt.Inflate(-2, -2);
        // Unsplit legends use the whole box shrunk by 2 on each side; a split top legend gets the
        // upper half, and a bottom legend gets the lower half and is passed on as unsplit.
        if (!isSplit)
        {
            DrawLabel(descPart, pnt, isTop, isSplit);
        }
        else if (isTop)
        {
            DrawLabel(descPart, new RectangleF(pnt.Left, pnt.Top, pnt.Width, pnt.Height / 2), isTop, isSplit);
        }
        else
        {
            DrawLabel(descPart, new RectangleF(pnt.Left, pnt.Top + pnt.Height / 2, pnt.Width, pnt.Height / 2), isTop, false);
        }
    }

    /// <summary>
    /// Presses or releases this key
    /// </summary>
    internal virtual void SetActive(bool isClickDown)
    {
        // Uses the element's own key directly, without the numpad translation that SendButtonEvent
        // applies.
        SetState(source, isClickDown, false);
    }

    /// <summary>
    /// Presses or releases the key and notifies the canvas
    /// </summary>
    internal virtual void SendButtonEvent(bool isDown)
    {
        // When TranslateNumpadKey gives NONE, no key is sent, but the ButtonDown or ButtonUp event
        // is still dispatched and the key is selected again.
        var translatedKey = InputSimulator.TranslateNumpadKey(source);
        if (translatedKey != InputSimulator.VirtualKey2.NONE)
            SetState(translatedKey, isDown, false);
        GetCanvas().Dispatch(new ElementList.InputEvent(isDown ? "ButtonDown" : "ButtonUp", this));
        Select();
    }

    /// <summary>
    /// Catches any actions
    /// </summary>
    internal override bool HandleInput(ElementList.InputEvent mouseAction)
    {
        var ret = base.HandleInput(mouseAction);

        // Check mouse up and down in this class
        if ((mouseAction.Flags & ElementList.InputEventFlags.MouseMove) == ElementList.InputEventFlags.MouseMove)
            if (!HitTest(mouseAction.Location, true))
                return false;

        // Catch mouse down and up
        if ((mouseAction.Flags & ElementList.InputEventFlags.MouseButtonChange) == ElementList.InputEventFlags.MouseButtonChange)
            if (mouseAction.Buttons == System.Windows.Forms.MouseButtons.Left)
            {
                // Releases the key when this element holds the capture and the event is not marked
                // handled; the capture is dropped before the key-up is sent.
                if (canvas.GetCapture() == this && !mouseAction.Handled)
                {
                    canvas.Capture(null);
                    SendButtonEvent(false);
                    ret |= true;
                }
                else if (canvas.GetCapture() == null && mouseAction.Handled)
                {
                    // Presses the key when no element holds the capture and the event is marked
                    // handled; the key-down is sent before this element takes the capture.
                    SendButtonEvent(true);
                    canvas.Capture(this);
                    ret |= true;
                }
            }


        // Catch mouse in/out changes
        if ((mouseAction.Flags & ElementList.InputEventFlags.MouseOverChange) ==
            ElementList.InputEventFlags.MouseOverChange)
        {
            // Entering or leaving calls Select, and GetBounds, GetFontSize and Deselect all draw
            // differently while hovered.
            if (mouseAction.Exited || mouseAction.Entered)
                Select();
        }

        return ret;
    }

    /// <summary>
    /// Moves the snap point to the centre of this key if that is closer than the given distance
    /// </summary>
    /// <param name="mousePos">The mouse position</param>
    /// <param name="distance">The distance we have to beat or match</param>
    /// <param name="predictorLocation">The snap point found so far</param>
    internal override bool TryGetSnapPoint(PointF mousePos, ref float distance, ref PointF predictorLocation)
    {
        // Works on the unscaled bounds. For example, a centre at (5,5) and the mouse at (8,9) give
        // a distance of 5; if 6 was the best so far, the centre wins and distance becomes 5, while
        // an equal distance keeps the earlier point.
        var ptC = new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
        var newDistance = (float)Math.Sqrt(Math.Pow(ptC.X - mousePos.X, 2) + Math.Pow(ptC.Y - mousePos.Y, 2));

        if (newDistance < distance)
        {
            predictorLocation = ptC;
            distance = newDistance;
            return true;
        }
        return false;
    }

    internal override void OnDeactivate()
    {
        // Releases any held key, so none stays down after the element is deactivated.
        if (state != InputSimulator.VirtualKey2.NONE) SetState(state, false, false);
    }

    internal override void Deselect()
    {
        var rect = GetBounds();
        // Hovered keys get the active caption colours, and a held key overrides both colours with
        // the highlight pair.
        var fillpen = (GetCanvas().GetHover() == this ? SystemColors.GradientActiveCaption : SystemColors.GradientInactiveCaption);
        var drawpen = (GetCanvas().GetHover() == this ? SystemColors.HotTrack : SystemColors.GradientActiveCaption);

        if (IsSelected2())
        {
            fillpen = SystemColors.MenuHighlight;
            drawpen = SystemColors.Info;
        }

        RoundedRectangleExtensions.FillAndDrawRoundedRectangle(GetCanvas().GetGraphics(), new Pen(drawpen), new SolidBrush(fillpen), rect, 6);
        string[] description;

        // A leading "i|" splits only once, so "i|a|b" gives top "i" and bottom "a|b"; other
        // legends split on every bar, e.g. "1|!" gives "1" over "!", and "|∕" gives an empty top.
        if (this.text.StartsWith("i|"))
        {
            description = new string[] { "i", this.text.Substring(2) };
        }
        else
        {
            description = this.text.Split('|');
        }
        // A single part fills the box, two parts share it top and bottom, and parts past the
        // second are not drawn.
        if (description.Length >= 1)
            DrawLabelArea(description[0], rect, true, description.Length >= 2);
        if (description.Length >= 2)
            DrawLabelArea(description[1], rect, false, false);

        base.Deselect();
    }

    internal virtual bool IsSelected2()
    {
        return state != InputSimulator.VirtualKey2.NONE;
    }

    internal virtual RectangleF GetBounds()
    {
        var value = GetCanvas().ToClientRect(bounds);
        // Hovering grows the box by 30 percent of its size on each side, so a 40 by 20 box becomes
        // 64 by 32.
        if (GetCanvas().GetHover() == this)
            value.Inflate(value.Width * 0.3f, value.Height * 0.3f);
        return value;
    }

    internal virtual float GetFontSize()
    {
        // The font size follows the canvas width: a width of 1000 gives 8, or 14 when the key is
        // hovered.
        var fontSize = 0.008f * GetCanvas().GetBounds().Width;
        if (GetCanvas().GetHover() == this)
        {
            fontSize *= 1.75f;
        }
        return fontSize;
    }
}
