/*
 * Provides float wrappers over System.Math, plus helpers that snap a value to a target when the
 * two lie within a tolerance.
 */
using System;

internal static class MathUtil2 {
  internal static float Abs(float value) {
    return Math.Abs(value);
  }
  internal static float SelectWithinTolerance(float value, float target, float tolerance) {
    // Because the comparison is negated, a NaN distance or one equal to the tolerance keeps value;
    // with tolerance 0.5 and target 1, 1.3 snaps to 1 but 1.5 does not.
    if (!(tolerance > Abs(value - target))) {
      return value;
    }
    return target;
  }
  internal static float SelectWithinEpsilon(float value, float target) {
    if (!(4.7683716e-07f > Abs(value - target))) {
      return value;
    }
    return target;
  }
  internal static float Sin(float angle) {
    return (float)Math.Sin(angle);
  }
  internal static float Cos(float angle) {
    return (float)Math.Cos(angle);
  }
  internal static float Tan(float angle) {
    return (float)Math.Tan(angle);
  }
  internal static void Swap<T>(ref T first, ref T second) {
    T temp = first;
    first = second;
    second = temp;
  }
}
