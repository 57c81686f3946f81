/*
 * Accumulates name=value pairs into one string with ';' between pairs, so successive Write calls
 * build text such as "a=1;b=2", which Text returns and Clear empties. Every overload reduces to
 * the string Write: the name goes through ToString, and numbers are formatted with FormatProvider,
 * which starts as en-US.
 */
using System;

sealed class KeyValueWriter
{
	public static readonly IFormatProvider DefaultCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

	public const char Separator          = ';';
	public const char NameValueSeparator = '=';
	public const string PointXFormatString = "{0}X";
	public const string PointYFormatString = "{0}Y";

	protected System.Text.StringBuilder builder = new System.Text.StringBuilder();
	protected System.IFormatProvider culture      = DefaultCulture;

	public KeyValueWriter()
	{
	}

	/// <summary>
	/// No separator comes before the first pair, so the builder's length decides whether ';' is
	/// needed. Names and values are appended as given, so a ';' or '=' inside them ends up in the
	/// text unchanged.
	/// </summary>
	public void Write(string name, string value)
	{
		if (builder.Length > 0) {
			builder.Append(Separator);
		}
		builder.Append(name);
		builder.Append(NameValueSeparator);
		builder.Append(value);
	}

	#region Write-overloads
	//
	public void Write(object name, string value)
	{
		this.Write(name.ToString(), value);
	}

	public void Write(object name, int value) 
	{
		this.Write(name.ToString(), value.ToString(this.FormatProvider));
	}

	/// <summary>
	/// Writes the enum member's name. Enum.GetName throws when T is not an enum type, and it gives
	/// null for an undefined value, which leaves nothing after the '='.
	/// </summary>
	public void Write<T>(object name, T value)
	{
		this.Write(name.ToString(), Enum.GetName(typeof(T), value));
	}

	/// <summary>
	/// Splits a point into two pairs using the X and Y suffix formats. For example, name "Pos" with
	/// (1.5, 2) yields "PosX=1.5;PosY=2".
	/// </summary>
	public void Write(object name, System.Drawing.PointF value)
	{
		this.Write(string.Format(PointXFormatString, name.ToString()), value.X);
		this.Write(string.Format(PointYFormatString, name.ToString()), value.Y);
	}

	public void Write(object name, System.Drawing.Point value)
	{
		this.Write(string.Format(PointXFormatString, name.ToString()), value.X);
		this.Write(string.Format(PointYFormatString, name.ToString()), value.Y);
	}

	public void Write(object name, bool value)
	{
		this.Write(name.ToString(), value.ToString());
	}

	public void Write(object name, byte value)
	{
		this.Write(name.ToString(), value.ToString(this.FormatProvider));
	}

	public void Write(object name, float value)
	{
		this.Write(name.ToString(), value.ToString(this.FormatProvider));
	}

	public void Write(object name, double value)
	{
		this.Write(name.ToString(), value.ToString(this.FormatProvider));
	}
	#endregion // Write-overloads

	public void Clear()
	{
		// Setting Length to zero empties the text but keeps the current FormatProvider.
		builder.Length = 0;
	}

	// provides IFormatProvider for the Write-operations
	public IFormatProvider FormatProvider
	{
		get { return culture; }
		set { culture = value; }
	}

	public string Text
	{
		get { return builder.ToString(); }
	}
}
