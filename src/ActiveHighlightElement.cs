/*
 * Draws a key button for a toggle key with a small corner indicator that shows whether the key is
 * toggled. It selects the button again when the toggle state has changed between activations.
 */
using System.Drawing;

internal sealed class ActiveHighlightElement : KeyButton {
  protected bool wasActive;
  internal ActiveHighlightElement(ElementList elements, InputSimulator.VirtualKey2 key, string label, RectangleF bounds) : base(elements, key, label, bounds) {
  }
  internal bool IsActive() {
    return InputSimulator.IsKeyToggled(source);
  }
  internal override void OnActivate() {
    // Compares the state with the one recorded at the last Deselect, so a toggle changed since
    // then forces Select before the base activation runs.
    if (IsActive() != wasActive) {
      Select();
    }
    base.OnActivate();
  }
  internal override void Deselect() {
    wasActive = IsActive();
    base.Deselect();
    RectangleF bounds = GetBounds();
    // Places the indicator in the lower right: for a 100x50 button at (0,0) this is the 30x10
    // rectangle at (60,35).
    bounds = new RectangleF(bounds.Left + bounds.Width * 0.6f, bounds.Top + bounds.Height * 0.7f, bounds.Width * 0.3f, bounds.Height * 0.2f);
    RoundedRectangleExtensions.FillAndDrawRoundedRectangle(GetCanvas().GetGraphics(), Pens.DarkGreen, new SolidBrush(wasActive ? Color.LightGreen : Color.DarkGreen), bounds, 2f);
  }
}
