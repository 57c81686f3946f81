/*
 * Declares a marker attribute with no data that can be placed at most once on a field.
 */
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public sealed class UniqueFieldAttribute : Attribute {
  public UniqueFieldAttribute() {
  }
}
