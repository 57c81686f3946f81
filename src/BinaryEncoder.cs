using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Writes values one after another as a string of hex characters, in the form HexStreamReader
/// reads back in the same order.
/// </summary>
internal sealed class BinaryEncoder
{
	/// <summary>
	/// Field containing the written data.
	/// </summary>
	protected System.Text.StringBuilder buffer = new System.Text.StringBuilder();

	/// <summary>
	/// Write an unsigned int value as 8 hex characters.
	/// </summary>
	public void Write(uint value)
	{
		buffer.Append(value.ToString("X8"));
	}

	/// <summary>
	/// Write an int value; its bits are written as an unsigned value, so -1 gives "FFFFFFFF".
	/// </summary>
	public void Write(int value)
	{
		Write((uint)value);
	}

	/// <summary>
	/// Write a bool value as one hex digit.
	/// </summary>
	public void Write(bool value)
	{
		buffer.Append(value ? '1' : '0');
	}

	/// <summary>
	/// Write a float value as its bytes in memory order, two hex digits each.
	/// </summary>
	public unsafe void Write(float value)
	{
		byte* ptr = (byte*)&value;
		for (int l = Marshal.SizeOf(typeof(float)), i = 0; i < l; i++)
		{
			buffer.Append(ptr[i].ToString("X2"));
		}
	}

	/// <summary>
	/// Write a string value: its length, then its characters as they are.
	/// </summary>
	public void Write(string value)
	{
		Write(value.Length);
		buffer.Append(value);
	}

	/// <summary>
	/// Write a key array: its count (0 for null), then each key.
	/// </summary>
	public void Write(Keys[] value)
	{
		if (value == null)
		{
			Write(0);
			return;
		}
		Write(value.Length);
		foreach (Keys key in value)
		{
			Write((int)key);
		}
	}

	/// <summary>
	/// Write a PointF value, X first.
	/// </summary>
	public void Write(PointF value)
	{
		Write(value.X);
		Write(value.Y);
	}

	/// <summary>
	/// Write a SizeF value, width first.
	/// </summary>
	public void Write(SizeF value)
	{
		Write(value.Width);
		Write(value.Height);
	}

	/// <summary>
	/// Write an enumerated type value as an int.
	/// </summary>
	public void WriteEnum<T>(T value)
	{
		Write(Convert.ToInt32(value));
	}

	/// <summary>
	/// The hex text written so far.
	/// </summary>
	public override string ToString()
	{
		return buffer.ToString();
	}
}
