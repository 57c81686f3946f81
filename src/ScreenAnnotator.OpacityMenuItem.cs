/*
 * Shows one pen alpha value as a checkable menu entry labelled with a whole percentage. Its icon
 * is a short diagonal black stroke drawn with that alpha, so lower values look paler. A checked
 * entry gets a thick white bar behind the stroke. ScreenAnnotator creates one per penOpacities
 * value in group 3.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

partial class ScreenAnnotator 
{
    protected sealed class OpacityMenuItem : OptionMenuItem
    {
        protected byte opacity = 255;
        internal OpacityMenuItem(bool selected, int group, byte alpha)
            : base(selected, group)
        {
            this.SetOpacity(alpha);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            if (this.IsChecked())
            {
                using (Pen p = new Pen(Color.White, e.ClipRectangle.Height - 6))
                {
                    e.Graphics.DrawLine(p, e.ClipRectangle.Left + 4, e.ClipRectangle.Top + (e.ClipRectangle.Height / 2) - 1, e.ClipRectangle.Left + (e.ClipRectangle.Height - 2), e.ClipRectangle.Top + (e.ClipRectangle.Height / 2) - 1);
                }
            }
            // The stroke width is half the clip height, so a 22 px item draws an 11 px stroke.
            using (Pen p = new Pen(Color.FromArgb(this.opacity, Color.Black), e.ClipRectangle.Height / 2f))
            {
                e.Graphics.DrawLine(p, e.ClipRectangle.Left + 7, e.ClipRectangle.Top + e.ClipRectangle.Height - 10, e.ClipRectangle.Left + (e.ClipRectangle.Height - 5), e.ClipRectangle.Top + (e.ClipRectangle.Height / 2) - 3);
            }
        }
        internal byte GetOpacity()
        {
            return this.opacity;
        }
        internal void SetOpacity(byte alpha)
        {
            this.opacity = alpha;
            // Integer division truncates, so 128 is labelled 50%, 32 is labelled 12% and 255 is
            // labelled 100%.
            this.Text = string.Format("{0}%", this.opacity * 100 / 255);
            this.Invalidate();
        }
    }
}
