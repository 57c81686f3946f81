/*
 * Shows one pen width as a checkable menu entry labelled in whole points, with a horizontal sample
 * line as its icon. ScreenAnnotator creates one per penWidths value in group 1 and reads GetWidth
 * when it is clicked.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

partial class ScreenAnnotator 
{
    protected sealed class WidthMenuItem : OptionMenuItem
    {
        protected float width = 1;
        internal WidthMenuItem(bool selected, int group, float lineWidth)
            : base(selected, group)
        {
            this.SetWidth(lineWidth);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.IsChecked())
            {
                // Sample lines are half the real width, and the checked halo adds 4 px. For
                // example, width 20 draws a 10 px black line over a 14 px white one.
                e.Graphics.DrawLine(new Pen(Color.White, (this.GetWidth() / 2) + 4), e.ClipRectangle.Left + 4, e.ClipRectangle.Top + (e.ClipRectangle.Height / 2), e.ClipRectangle.Left + (e.ClipRectangle.Height - 4), e.ClipRectangle.Top + (e.ClipRectangle.Height / 2));
            }
            e.Graphics.DrawLine(new Pen(Color.Black, this.GetWidth() / 2), e.ClipRectangle.Left + 6, e.ClipRectangle.Top + (e.ClipRectangle.Height / 2), e.ClipRectangle.Left + (e.ClipRectangle.Height - 6), e.ClipRectangle.Top + (e.ClipRectangle.Height / 2));
        }
        internal float GetWidth()
        {
            return this.width;
        }
        internal void SetWidth(float lineWidth)
        {
            this.width = lineWidth;
            // The label truncates fractions, so 2.5 is labelled "2 pt".
            this.Text = string.Format("{0} pt", (int)lineWidth);
            this.Invalidate();
        }
    }
}
