/*
 * Specializes a pointer tracker for two or three points: the scale is the distance between the
 * first two points after ComputeDistancesAndSort. A third point makes it track the offset between
 * those two. Committing with three points records the current offset and a gesture center from
 * AveragePositionCount(points, 2). It then filters the points against a band widened by
 * scaleTolerance.
 */
using System.Collections.Generic;
using System.Drawing;
using WiimoteLib;
using PointF = System.Drawing.PointF;

internal class TwoFingerGesture : PointerTracker2 {
  protected float scaleTolerance = 0.2f;
  internal TwoFingerGesture() {
    scaleMultiplier = 2.4f;
  }
  protected override float ComputeScale(List<TrackedPoint> points, float currentScale) {
    if (points.Count >= 2) {
      ComputeDistancesAndSort(points);
      float distance = MathUtil.Distance(points[0].GetPosition(), points[1].GetPosition());
      bool threePoints = points.Count == 3;
      // initialOffset is captured only on the update where a third point first appears, and is
      // kept until the count leaves three and returns to it.
      if (threePoints && !threePointsActive) {
        initialOffset = new PointF(points[1].GetPosition().X - points[0].GetPosition().X, points[1].GetPosition().Y - points[0].GetPosition().Y);
      }
      threePointsActive = threePoints;
      return distance;
    }
    return currentScale;
  }
  protected override bool TryCommitGesture(List<TrackedPoint> points) {
    if (points.Count <= 2) {
      return base.TryCommitGesture(points);
    }
    if (points.Count == 3) {
      ComputeDistancesAndSort(points);
      currentOffset = new PointF(points[1].GetPosition().X - points[0].GetPosition().X, points[1].GetPosition().Y - points[0].GetPosition().Y);
      PointF center = ControllerRenderBase.AveragePositionCount(points, 2);
      gestureCenter = center;
    }
    // With the default tolerance of 0.2, the bounds passed are -0.2 and 1.2.
    return FilterTouchPoints(points, -scaleTolerance, 1f + scaleTolerance);
  }
  internal override void DrawStatusText(Graphics graphics, int width, int height, WiimoteState state, WiimoteHandle handle, bool showText) {
    if (showText) {
      graphics.DrawString(StringDecoder.Decode(-1375331159), BodyFont, Brushes.Gray, 10f, 10f);
    }
    // The base is always called with showText false, whatever the caller passed.
    base.DrawStatusText(graphics, width, height, state, handle, false);
  }
}
