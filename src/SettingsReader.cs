/*
 * Parses a string of name=value pairs separated by semicolons into a dictionary once, in the
 * constructor, and serves typed lookups from it. Every typed Read falls back to its default when
 * the name is missing or its text fails to parse. Numeric parses use FormatProvider, points are
 * stored as two entries with X and Y suffixes, and enums are stored by member name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

/// <summary>
/// An empty marker attribute that carries no data.
/// </summary>
internal sealed class SettingAttribute : Attribute
{
    public SettingAttribute()
    {
    }
}

/// <summary>
/// Reads typed values from a string of name=value pairs.
/// </summary>
internal sealed class SettingsReader
{
    public const char Separator = ';';
    public const char NameValueSeparator = '=';
    public const string PointXFormatString = "{0}X";
    public const string PointYFormatString = "{0}Y";

    public static readonly IFormatProvider DefaultCulture = KeyValueWriter.DefaultCulture;
    protected Dictionary<string, string> values = new Dictionary<string, string>();
    protected IFormatProvider formatProvider = DefaultCulture;

    /// <summary>
    /// Parses the given settings string.
    /// </summary>
    /// <param name="theString"></param>
    public SettingsReader(string theString)
    {
        ParseSettings(theString);
    }

    protected void ParseSettings(string theString)
    {
        // "Speed=2;Grip=3" stores Speed and Grip. A pair with no '=' or with a second '=' is
        // skipped, a repeated name keeps its last value, and names match case-sensitively.
        foreach (var nameValue in theString.Split(SettingsReader.Separator))
        {
            var theCompound = nameValue.Split(SettingsReader.NameValueSeparator);
            if (theCompound.Length == 2)
                values[theCompound[0]] = theCompound[1];
        }
    }

    public string Read(string key)
    {
        string value;
        if (!values.TryGetValue(key, out value))
            return null;
        return value;
    }

    public PointF Read(object key, PointF defaultValue)
    {
        // The key "Grip" reads "GripX" and "GripY", and each falls back to its own default
        // coordinate.
        return new PointF(Read(String.Format(PointXFormatString, key.ToString()), defaultValue.X),
            Read(String.Format(PointYFormatString, key.ToString()), defaultValue.Y));
    }

    public Point Read(object key, Point defaultValue)
    {
        return new Point(Read(String.Format(PointXFormatString, key.ToString()), defaultValue.X),
            Read(String.Format(PointYFormatString, key.ToString()), defaultValue.Y));
    }

    public T Read<T>(object key, T defaultValue)
    {
        // A missing entry is replaced by the default's member name, which parses back to the
        // default; an unknown name ends in the catch, which also returns defaultValue.
        var theString = Read(key.ToString(), System.Enum.GetName(typeof(T), defaultValue));

        try
        {
            return (T)System.Enum.Parse(typeof(T), theString);
        }
        catch
        {

        }
        return defaultValue;
    }

    public string Read(string key, string defaultValue)
    {
        var value = Read(key);
        if (value != null)
            return value;
        return defaultValue;
    }

    public string Read(object key, string defaultValue)
    {
        return Read(key.ToString(), defaultValue);
    }

    public int Read(object key, int defaultValue)
    {
        try
        {
            // A missing name makes Read return null, which Int32.Parse rejects, so the catch
            // returns the default. The same holds for the byte, bool, float and double readers,
            // and bool.Parse ignores FormatProvider.
            return Int32.Parse(Read(key.ToString()), FormatProvider);
        }
        catch
        {
        }
        return defaultValue;
    }

    public byte Read(object key, byte defaultValue)
    {
        try
        {
            return Byte.Parse(Read(key.ToString()), FormatProvider);
        }
        catch
        {
        }

        return defaultValue;
    }

    public bool Read(object key, bool defaultValue)
    {
        try
        {
            return bool.Parse(Read(key.ToString()));
        }
        catch
        {
        }
        return defaultValue;
    }

    public float Read(object key, float defaultValue)
    {
        try
        {
            return float.Parse(Read(key.ToString()), FormatProvider);
        }
        catch
        {
        }
        return defaultValue;
    }

    public double Read(object key, double defaultValue)
    {
        try
        {
            return Double.Parse(Read(key.ToString()), FormatProvider);
        }
        catch
        {
        }
        return defaultValue;
    }

    public IFormatProvider FormatProvider
    {
        get { return formatProvider; }
        set { formatProvider = value; }
    }
}
