/*
 * Shows and hides one lazily created overlay form by reference count and records its bounds at
 * show time for point hit tests.
 */
using System.Windows.Forms;

internal static class OverlayController
{
  private static OverlayForm overlay = null;
  private static System.Drawing.Rectangle overlayBounds = new System.Drawing.Rectangle();
  private static int showCount = 0;

  internal static void ShowOverlay()
  {
    if (showCount == 0)
    {
      if (overlay == null)
      {
        overlay = new CursorFactory();
      }

      overlay.PositionNearSelection();

      overlayBounds = new System.Drawing.Rectangle(overlay.Location, overlay.Size);
      overlay.Show();
    }

    // Only the first call positions and shows the form; nested calls just raise the count, and the
    // matching last HideOverlay hides it.
    showCount++;
  }

  internal static bool ContainsPoint(System.Drawing.Point p)
  {
    // Edges are inclusive and use the bounds captured when the overlay was last shown.
    return (IsOverlayVisible()) && ((p.X >= overlayBounds.Left) && (p.Y >= overlayBounds.Top) && (p.X <= overlayBounds.Right) && (p.Y <= overlayBounds.Bottom));
  }

  internal static void HideOverlay()
  {
    showCount--;

    if (showCount == 0)
    {
      overlay.Hide();
    }
  }

  internal static bool IsOverlayVisible()
  {
    return overlay != null && overlay.Visible;
  }

  internal static OverlayForm GetOverlay()
  {
    return overlay;
  }
}
