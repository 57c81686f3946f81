/*
 * Returns black for light colors and white for dark ones, splitting at a channel sum of 382 out of
 * 765.
 */
using System.Drawing;

internal static class ColorExtensions {
  internal static Color GetContrastingColor(this Color color) {
    if (color.R + color.G + color.B >= 382) {
      return Color.Black;
    }
    return Color.White;
  }
}
