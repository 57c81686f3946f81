/*
 * Draws a canvas badge for a virtual key's toggle state: a rounded bar, filled light green when
 * the key is toggled and dark green when not, above a framed label. Deselect records the state and
 * paints. OnActivate calls Select only when the key's state has changed since that record.
 */
using System.Windows.Forms;
using System.Drawing;
using WiiMouseUtils;

/// <summary>
/// Badge that shows whether a key's toggle state is on.
/// </summary>
internal sealed class StatusBadge : CanvasElement
{
    #region Fields

    protected bool lastState;
    protected string label;

    #endregion

    #region Constructor

    internal StatusBadge(ElementList canvas, InputSimulator.VirtualKey2 key, string message, RectangleF bounds)
        : base(canvas, key, bounds)
    {
        label = message;
    }

    #endregion

    #region Accessors

    internal bool ComputeState()
    {
        return InputSimulator.IsKeyToggled(source);
    }

    #endregion

    #region Methods

    internal override void OnActivate()
    {
        // Compares against the state recorded by the last Deselect, so Select is not called while
        // the key's state is unchanged.
        if (ComputeState() != lastState)
        {
            Select();
        }
        base.OnActivate();
    }

    internal override void Deselect()
    {
        // Save this in case we change the status while the form is active (same time)
        lastState = ComputeState();

        base.Deselect();

        // For a 100x50 client box, the bar is 60x10 at offset (20, 2.5) and the label frame is
        // 40x25 at offset (30, 25), both from the box's corner.
        RectangleF box = GetCanvas().ToClientRect(bounds);

        RectangleF buttonBounds = new RectangleF(
            box.Left + (box.Width * 0.2f),
            box.Top + (box.Height * 0.05f),
            box.Width * 0.6f,
            box.Height * 0.2f
            );

        RoundedRectangleExtensions.FillAndDrawRoundedRectangle(GetCanvas().GetGraphics(), Pens.DarkGreen, new SolidBrush(lastState ? Color.LightGreen : Color.DarkGreen), buttonBounds, 2f);

        RectangleF textBounds = new RectangleF(
            box.Left + (box.Width * 0.30f),
            box.Top + (box.Height * 0.5f),
            box.Width * 0.40f,
            box.Height * 0.50f);

        DrawLabel(label, textBounds);
        RoundedRectangleExtensions.DrawRoundedRectangle(GetCanvas().GetGraphics(), Pens.Black, textBounds.Left, textBounds.Top, textBounds.Width, textBounds.Height, 2f);
    }

    protected void DrawLabel(string msg, RectangleF textBounds)
    {
        System.Drawing.Font font = null;

        // 1.6% of the canvas width
        float size = (0.016f) * GetCanvas().GetBounds().Width;

        // On a 500-pixel-wide canvas the font is 8 px. The text is centered horizontally and
        // aligned to the bottom of textBounds.
        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Far;

        // A label equal to ResourceUtils.IndicatorFormLeft is drawn as the single character "3" in
        // Webdings and moved down by a tenth of the box height. Other labels are drawn in the
        // Symbol font.
        if (msg == ResourceUtils.IndicatorFormLeft)
        {
            font = new System.Drawing.Font("Webdings", 
                size,
                FontStyle.Regular,
                GraphicsUnit.Pixel);
            
            msg = "3";
            textBounds.Offset(0, textBounds.Height * 0.1f);
        }
        else
        {
            font = new System.Drawing.Font("Symbol",
                size,
                FontStyle.Regular,
                GraphicsUnit.Pixel);
        }

        if(font != null)
        {
            GetCanvas().GetGraphics().DrawString(msg, font, SystemBrushes.WindowText, textBounds, format);
            font.Dispose();
        }
    }

    #endregion
}
