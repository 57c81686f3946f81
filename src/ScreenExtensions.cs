/*
 * Adds a Resolution extension that casts the screen info to ScreenManager and reads each screen's
 * resolution, falling back to Size.Empty.
 */
using System.Drawing;

static class ScreenExtensions {
    public static Size Resolution(this ScreenInfo screens) {
        ScreenManager manager = (ScreenManager)screens;
        return manager.GetScreenValue((System.Windows.Forms.Screen screen) => ScreenMetrics.Resolution(screen), Size.Empty);
    }
}
