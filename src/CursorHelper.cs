using System.Windows.Forms;

/// <summary>
/// Cursor measurements for placing things below the mouse pointer.
/// </summary>
internal static class CursorHelper
{
    internal static int GetCursorHeight(Cursor cursor)
    {
        return cursor.Size.Height;
    }
}
