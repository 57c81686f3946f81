using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Measurements of a monitor.
/// </summary>
static class ScreenMetrics {
    public static Size Resolution(Screen screen) {
        return screen.Bounds.Size;
    }
}
