using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

/// <summary>
/// A panel with a rounded border
/// </summary>
public sealed class RoundedPanel : Panel
{
    /// <summary>
    /// A panel with a rounded border
    /// </summary>
    public RoundedPanel()
    {
    }

    /// <summary>
    /// Paints the rounded border
    /// </summary>
    /// <param name="pe"></param>
    protected override void OnPaint(PaintEventArgs pe)
    {
        base.OnPaint(pe);

        pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        var theRect = this.ClientRectangle;
        // Shrinks by one pixel so the right and bottom edges of the path stay inside the client
        // area.
        theRect.Width--;
        theRect.Height--;

        var thePath = GraphicsExtensions.CreateRoundedPath(pe.Graphics, theRect, 6);
        // Clips to the area outside the rounded path, so only the corners get the parent's
        // background.
        pe.Graphics.SetClip(thePath, CombineMode.Exclude);
        // Restores the full size so the corner fill reaches the last row and column.
        theRect.Width++;
        theRect.Height++;


        ButtonRenderer.DrawParentBackground(pe.Graphics, theRect, this);

        pe.Graphics.ResetClip();

        // The clip is reset first so the border can draw across the rounded edge.
        pe.Graphics.DrawPath(new Pen(SystemColors.ControlDark, 1.5f), thePath);
    }

}
