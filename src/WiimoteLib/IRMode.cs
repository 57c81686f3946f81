namespace WiimoteLib
{
	//
	// <summary>Infrared camera pixel tracking modes</summary>
	//
	[Setting]
	internal enum IRMode : byte
	{
		/// <summary>
		/// Values skip 2 and 4, so casting other bytes yields unnamed members.
		/// </summary>
		Off = 0x00,
		Basic = 0x01,
		Extended = 0x03,
		Full = 0x05
	}
}
