/// <summary>
/// Tests the highlighters use to tell number tokens from words.
/// </summary>
internal static class Conversions
{
	/// <summary>
	/// True for a non-empty run of digits and periods, such as "10" or "1.5".
	/// </summary>
	internal static bool IsNumeric(string text)
	{
		if (text.Length == 0)
		{
			return false;
		}
		foreach (char c in text)
		{
			if ((c < '0' || c > '9') && c != '.')
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True for a non-empty run of digits only.
	/// </summary>
	internal static bool IsWholeNumeric(string text)
	{
		return IsNumeric(text) && text.IndexOf('.') == -1;
	}
}
