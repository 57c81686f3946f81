/// <summary>
/// An ExportInfoAttribute whose descriptor is a DigitalSignal built from its Description; both
/// constructors pass straight to the base.
/// </summary>
internal class ProfileEntry : ExportInfoAttribute
{
	internal ProfileEntry(int version, string name) : base(version, name)
	{
	}
	internal ProfileEntry(int version, string name, string description) : base(version, name, description)
	{
	}
	internal override ControlBase CreateDescriptor()
	{
		return new DigitalSignal(this.Description);
	}
}
