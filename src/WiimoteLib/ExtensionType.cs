namespace WiimoteLib
{
	//
	// <summary>Extension controller types.</summary>
	//
	[Setting]
	internal enum ExtensionType : uint
	{
		//
		// <summary>No extension has been initialized.</summary>
		//
		NotInitialized,
		//
		// <summary>No extension attached.</summary>
		//
		None,
		//
		// <summary>Nunchuk</summary>
		//
		Nunchuk,
		//
		// <summary>Classic Controller or Classic Controller Pro</summary>
		//
		ClassicController,
		//
		// <summary>Guitar Hero 3 and World Tour guitars</summary>
		//
		Guitar,
		//
		// <summary>Drum controller</summary>
		//
		Drums,
		//
		// <summary>Balance Board</summary>
		//
		BalanceBoard,
		//
		// <summary>Taiko tatacon controller</summary>
		//
		TaikoDrum,
		//
		// <summary>Motion Plus</summary>
		//
		MotionPlus,
		//
		// <summary>Motion Plus with Nunchuk</summary>
		//
		MotionPlusNunchuk,
		//
		// <summary>Motion Plus with Classic Controller or Classic Controller Pro</summary>
		//
		MotionPlusClassicController,
		//
		// <summary>Motion Plus with passthrough disabled</summary>
		//
		MotionPlusPassThroughDisable,
		//
		// <summary>Nunchuk through Motion Plus.</summary>
		//
		NunchukThroughMotionPlus,
		//
		// <summary>Classic Controller through Motion Plus.</summary>
		//
		ClassicControllerThroughMotionPlus,
		//
		// <summary>MotionPlus partially inserted</summary>
		//
		MotionPlusPartiallyInserted,
		//
		// <summary>Partially inserted extension</summary>
		//
		PartiallyInserted,
		//
		// <summary>Unknown extension controller</summary>
		//
		UnknownExtension
	}
}
