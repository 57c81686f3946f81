/*
 * Lists the stroke kinds the user can pick; the draw-mode menu entries appear in this order.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

partial class ScreenAnnotator
{
    internal enum DrawModeType
    {
        Freehand, Line, Ellipse, Rectangle, Rounded_Rectangle, Triangle, Arrow
    }
}
