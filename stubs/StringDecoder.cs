// Stand-in for the program's hidden-string decoder. The real strings are not to be decoded here:
// Decode returns a token made from the id alone, the same for the same id, and never real text:
// the id's unsigned value in 32 invariant decimal digits, zero-padded. Thirty-two digits also read
// as a Guid (its plain "N" form), so a hidden string that the program parses as one gets through.
using System.Globalization;

internal static class StringDecoder
{
  internal static string Decode(int id)
  {
    return ((uint)id).ToString("D32", CultureInfo.InvariantCulture);
  }
}
