/*
 * Shows one pen color as a checkable menu entry labelled with the color's name, with a filled
 * square of that color as its icon. ScreenAnnotator creates one per palette color in group 0 and
 * reads GetColor when it is clicked. A checked entry also gets a 2 px frame around the square, in
 * a color that ColorExtensions.GetContrastingColor picks for the item color.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

partial class ScreenAnnotator 
{
    protected sealed class ColorMenuItem : OptionMenuItem
    {
        protected Color color = Color.FromArgb(0);
        internal ColorMenuItem(bool selected, int group, Color color)
            : base(selected, group)
        {
            this.SetColor(color);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.IsChecked())
            {
                using (Pen p = new Pen(ColorExtensions.GetContrastingColor(this.GetColor()), 2f))
                {
                    // The icon's size follows the clip height. For a 22 px item, the frame is 12
                    // px at offset 5 and the 10 px fill at offset 6 is painted over it afterwards.
                    e.Graphics.DrawRectangle(p, new Rectangle(e.ClipRectangle.Left + 5, e.ClipRectangle.Top + 5, e.ClipRectangle.Height - 10, e.ClipRectangle.Height - 10));
                }
            }
            using (Brush b = new SolidBrush(this.GetColor()))
            {
                e.Graphics.FillRectangle(b, new Rectangle(e.ClipRectangle.Left + 6, e.ClipRectangle.Top + 6, e.ClipRectangle.Height - 12, e.ClipRectangle.Height - 12));
            }
        }
        internal Color GetColor()
        {
            return this.color;
        }
        internal void SetColor(Color color)
        {
            this.color = color;
            // The label follows color.Name, so a palette color such as Color.Red is labelled Red.
            this.Text = color.Name;
            this.Invalidate();
        }
    }
}
