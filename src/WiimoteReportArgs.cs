using System;
using System.Windows.Forms;

using WiimoteLib;

sealed class WiimoteReportArgs : EventArgs {
	internal WiimoteState state;

	internal WiimoteReportArgs(WiimoteState state) {
		this.state = state;
	}
}

static class BlockCipher {
	public static byte[] TransformBytes(byte[] key, byte[] data)
	{
		byte seed = key[1];
		int length = data.Length;
		byte previous = (byte) (length + 11 ^ seed + 7);
		uint state = ((uint) key[0] | ((uint) key[2] << 8)) + ((uint) previous << 3);
		ushort stream = 0;
		for (int i = 0; i < length; i++)
		{
			if ((i & 1) == 0)
			{
				state = state * 214013 + 2531011;
				stream = (ushort) (state >> 16);
			}
			byte streamByte = (byte) stream;
			stream >>= 8;
			byte current = data[i];
			data[i] = (byte) (current ^ seed ^ previous + 3 ^ streamByte);
			previous = current;
		}
		return data;
	}
}
