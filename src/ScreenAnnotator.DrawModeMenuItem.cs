/*
 * Shows one DrawModeType as a checkable menu entry labelled with the mode name and painted with a
 * small sample of the shape. The icon reuses ScreenAnnotator.DrawShape, the same routine that
 * draws strokes on the canvas. It passes drawingUnfinished as true, so Freehand appears as a
 * Bezier curve instead of a straight segment. A checked entry gets a 6 px white outline under the
 * 1.6 px black one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

partial class ScreenAnnotator 
{
    protected sealed class DrawModeMenuItem : OptionMenuItem
    {
        protected DrawModeType drawMode;
        internal DrawModeMenuItem(bool selected, int group, DrawModeType drawMode)
            : base(selected, group)
        {
            this.SetDrawMode(drawMode);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            if (this.IsChecked())
            {
                using (Pen p = new Pen(Color.White, 6f))
                {
                    ScreenAnnotator.DrawShape(e.Graphics, p, new Point(e.ClipRectangle.Left + 6, e.ClipRectangle.Top + 5), new Point(e.ClipRectangle.Bottom - 5, e.ClipRectangle.Bottom - 6), this.GetDrawMode(), true);
                }
            }
            using (Pen p = new Pen(Color.Black, 1.6f))
            {
                ScreenAnnotator.DrawShape(e.Graphics, p, new Point(e.ClipRectangle.Left + 6, e.ClipRectangle.Top + 5), new Point(e.ClipRectangle.Bottom - 5, e.ClipRectangle.Bottom - 6), this.GetDrawMode(), true);
            }
        }
        internal DrawModeType GetDrawMode()
        {
            return this.drawMode;
        }
        internal void SetDrawMode(DrawModeType drawMode)
        {
            this.drawMode = drawMode;
            // Underscores become spaces, so Rounded_Rectangle is labelled "Rounded Rectangle".
            this.Text = this.drawMode.ToString().Replace('_', ' ');
            this.Invalidate();
        }
    }
}
