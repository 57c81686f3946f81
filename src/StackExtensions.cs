/*
 * Removes count items from the bottom of a stack; a count at or above the size clears the stack.
 */
using System.Collections.Generic;
using System.Linq;

internal static class StackExtensions {
  public static void RemoveBottom<T>(this Stack<T> stack, int count) {
    if (stack.Count > 0) {
      if (count >= stack.Count) {
        stack.Clear();
        return;
      }
      List<T> kept = new List<T>();
      // With 1 to 5 pushed (5 on top) and count 2, it pops 5, 4 and 3, then pushes 3, 4 and 5
      // back, leaving 3 at the bottom.
      for (int keepCount = stack.Count - count, index = 0; index < keepCount; index++) {
        kept.Add(stack.Pop());
      }
      stack.Clear();
      foreach (T item in kept.Reverse<T>()) {
        stack.Push(item);
      }
    }
  }
}
