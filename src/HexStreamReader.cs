using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// This reads values one after another from a string of hex characters. Every read advances the
/// position, so values must be read in the order they were written. Reading past the end throws.
/// </summary>
internal sealed class HexStreamReader
{
    #region Private Fields
	/// <summary>
	/// Field containing the data to use.
	/// </summary>
	protected System.Text.StringBuilder buffer;

	/// <summary>
	/// Field containing the current position in the data stream.
	/// </summary>
	protected int position = 0;
	#endregion

    #region Constructors
	/// <summary>
	/// Default constructor.
	/// </summary>
	/// <param name="data">The string to read binary data from.</param>
	public HexStreamReader(string data)
	{
		buffer = new System.Text.StringBuilder(data);
		position = 0;
	}
	#endregion
	#region Private Methods
	/// <summary>
	/// Convert a string into a float value.
	/// </summary>
	/// <param name="s">String to read the value from.</param>
	/// <returns>Returns a float value.</returns>
	private static unsafe float FloatFromBytes(string s)
	{
		float f = 0;
		byte* ptr = (byte*)&f;
		for (int l = Marshal.SizeOf(typeof(float)), i = 0; i < l; i++)
		{
			// Each pair of hex digits fills one byte in memory order, so the byte order is that of
			// the host machine.
			ptr[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
		}
		return f;
	}

	/// <summary>
	/// Convert a string into a double value.
	/// </summary>
	/// <param name="s">String to read the value from.</param>
	/// <returns>Returns a double value.</returns>
	private static unsafe double DoubleFromBytes(string s)
	{
		double d = 0;
		byte* ptr = (byte*)&d;
		for (int l = Marshal.SizeOf(typeof(double)), i = 0; i < l; i++)
		{
			ptr[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
		}
		return d;
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Load the key array from the specified hex value data stream.
	/// </summary>
	/// <returns>Returns the key arrangement specified.</returns>
	public Keys[] ReadKeysArray()
	{
		int cnt = ReadInt();
		// A count of zero or less gives null rather than an empty array, and no further values are
		// read.
		if (cnt > 0)
		{
			Keys[] outKeys = new Keys[cnt];
			for (int idx = 0; idx < cnt; idx++)
			{
				outKeys[idx] = (Keys)ReadInt();
			}

			return outKeys;
		}
		return null;
	}

	/// <summary>
	/// Read length of hex characters as a string.
	/// </summary>
	/// <param name="length">Number of characters to read.</param>
	/// <returns>Returns a string of the specified length.</returns>
	public string ReadString(int length)
	{
		string sRtn = buffer.ToString(position, length);
		position += length;
		return sRtn;
	}

	/// <summary>
	/// Read a bool value.
	/// </summary>
	/// <returns>Returns a bool value that indicates true or false.</returns>
	public bool ReadBool()
	{
		// A bool takes one hex digit, and only "1" means true.
		return Convert.ToInt32(ReadString(1), 16) == 1;
	}

	/// <summary>
	/// Read a byte value.
	/// </summary>
	/// <returns>Returns a byte value.</returns>
	public byte ReadByte()
	{
		return Convert.ToByte(ReadString(2), 16);
	}

	/// <summary>
	/// Read a PointF value.
	/// </summary>
	/// <returns>Returns a PointF object containing the value.</returns>
	public PointF ReadPointF()
	{
		// C# evaluates arguments left to right, so X is read before Y.
		return new PointF(ReadFloat(), ReadFloat());
	}

	/// <summary>
	/// Read a Point value.
	/// </summary>
	/// <returns>Returns a Point object containing the value.</returns>
	public Point ReadPoint()
	{
		return new Point(ReadInt(), ReadInt());
	}

	/// <summary>
	/// Read a Rectangle value.
	/// </summary>
	/// <returns>Returns a Rectangle object containing the value.</returns>
	public Rectangle ReadRectangle()
	{
		return new Rectangle(ReadInt(), ReadInt(), ReadInt(), ReadInt());
	}

	/// <summary>
	/// Read a RectangleF value.
	/// </summary>
	/// <returns>Returns a RectangleF object containing the value.</returns>
	public RectangleF ReadRectangleF()
	{
		return new RectangleF(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
	}

	/// <summary>
	/// Read a string value.
	/// </summary>
	/// <returns>Returns a string value.</returns>
	public string ReadString()
	{
		int length = ReadInt();
		return ReadString(length);
	}

	/// <summary>
	/// Read an unsigned int value.
	/// </summary>
	/// <returns>Returns an unsigned int value.</returns>
	public uint ReadUint()
	{
		// The value takes 8 hex characters. For example, "0000000A" gives 10.
		return Convert.ToUInt32(ReadString(Marshal.SizeOf(typeof(uint)) * 2), 16);
	}

	/// <summary>
	/// Read a SizeF value.
	/// </summary>
	/// <returns>Returns a SizeF object containing the value.</returns>
	public SizeF ReadSizeF()
	{
		return new SizeF(ReadFloat(), ReadFloat());
	}

	/// <summary>
	/// Read a Size value.
	/// </summary>
	/// <returns>Returns a Size object containing the value.</returns>
	public Size ReadSize()
	{
		return new Size(ReadInt(), ReadInt());
	}
	
	/// <summary>
	/// Read an int value.
	/// </summary>
	/// <returns>Returns an int object containing the value.</returns>
	public int ReadInt()
	{
		// The unsigned value is reinterpreted as an int, so "FFFFFFFF" gives -1.
		return (int)ReadUint();
	}

	/// <summary>
	/// Read a double value.
	/// </summary>
	/// <returns>Returns a double object containing the value.</returns>
	public double ReadDouble()
	{
		return DoubleFromBytes(ReadString(Marshal.SizeOf(typeof(double)) * 2));
	}

	/// <summary>
	/// Read an enumerated type value.
	/// </summary>
	/// <typeparam name="T">An enumerated type object.</typeparam>
	/// <returns>Returns an enumerated type object containing the value.</returns>
	public T ReadEnum<T>()
	{
		return (T)Enum.ToObject(typeof(T), ReadInt());
	}

	/// <summary>
	/// Read a float value.
	/// </summary>
	/// <returns>Returns a float object containing the value.</returns>
	public float ReadFloat()
	{
		return FloatFromBytes(ReadString(Marshal.SizeOf(typeof(float)) * 2));
	}

	/// <summary>
	/// Reset the stream to the beginning of array.
	/// </summary>
	public void Reset()
	{
		position = 0;
	}
	#endregion

	#region Properties
	/// <summary>
	/// Get the number of bytes left in the stream.
	/// </summary>
	public int BytesLeft
	{
		get
		{
			// This counts remaining characters, which is two per byte of encoded data.
			return buffer.Length - position;
		}
	}
	#endregion
}
