/// <summary>
/// An exported input read as an axis over the range min..max.
/// </summary>
internal class AxisMappingAttribute : ExportInfoAttribute
{
	protected float minimum;
	protected float maximum;

	internal AxisMappingAttribute(int version, string name, float minimum, float maximum, string description) : base(version, name, description)
	{
		this.minimum = minimum;
		this.maximum = maximum;
	}

	internal override ControlBase CreateDescriptor()
	{
		return new AnalogInput(this.minimum, this.maximum, this.Description);
	}
}
