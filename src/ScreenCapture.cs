using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Takes a picture of part of the screen.
/// </summary>
internal static class ScreenCapture
{
    internal static Bitmap Capture(Rectangle bounds, bool includeCursor)
    {
        Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            if (includeCursor && Cursor.Current != null)
            {
                Point position = Cursor.Position;
                Cursor.Current.Draw(graphics, new Rectangle(position.X - bounds.X - Cursor.Current.HotSpot.X, position.Y - bounds.Y - Cursor.Current.HotSpot.Y, Cursor.Current.Size.Width, Cursor.Current.Size.Height));
            }
        }
        return bitmap;
    }
}
