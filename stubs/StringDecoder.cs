// Stand-in for the program's hidden-string decoder. The real strings are not to be decoded here:
// Decode returns a token made from the id alone (its invariant decimal text), the same for the same
// id, and never real text.
using System.Globalization;

internal static class StringDecoder
{
  internal static string Decode(int id)
  {
    return id.ToString(CultureInfo.InvariantCulture);
  }
}
