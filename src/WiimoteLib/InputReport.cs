namespace WiimoteLib
{
	// <summary>Data reporting modes - controls what data is sent by the wiimote</summary>
	internal enum InputReport : byte
	{
		// <summary>Status and battery information was requested</summary>
		Status = 0x20,
		ReadData = 0x21,
		OutputReportAck = 0x22,

		// <summary>Core buttons only.</summary>
		Buttons = 0x30,
		// <summary>Core buttons and accelerometer.</summary>
		ButtonsAccel = 0x31,
		// <summary>Core buttons, accelerometer, and IR sensor (12 bytes).</summary>
		IRAccel = 0x33,

		// <summary>Core buttons and 8 extension bytes.</summary>
		ButtonsExtension = 0x34,
		// <summary>Core buttons, accelerometer, and 6 extension bytes.</summary>
		ExtensionAccel = 0x35,
		/// <summary>
		/// The sketch pen controller switches to this report when an extension connects and back to
		/// IRAccel when it disconnects.
		/// </summary>
		IRExtensionAccel = 0x37
	}
}
