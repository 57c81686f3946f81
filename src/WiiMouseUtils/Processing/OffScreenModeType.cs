/*
 * Off-screen handling modes, each with a FieldLabel for display. The member NaN is labeled as
 * ignoring mappings.
 */
namespace WiiMouseUtils.Processing
{
	public enum OffScreenModeType
	{
		[FieldLabel("Ignore Mappings")]
		NaN,
		[FieldLabel("Return to Center")]
		Center,
		[FieldLabel("Remember Last Position")]
		RememberLast,
		[FieldLabel("Extend to Outer Edge")]
		ExtendToEdgeOfLast,
	}
}
