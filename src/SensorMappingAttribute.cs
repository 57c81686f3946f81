/// <summary>
/// An axis that is always moving (pointer, mouse, gravity, Motion Plus): its activity reads 0, so
/// picking the input being moved passes it over.
/// </summary>
internal sealed class SensorMappingAttribute : AxisMappingAttribute
{
	internal SensorMappingAttribute(int version, string name, float minimum, float maximum, string description) : base(version, name, minimum, maximum, description)
	{
	}

	internal override ControlBase CreateDescriptor()
	{
		return new SensorInput(this.minimum, this.maximum, this.Description);
	}

	private sealed class SensorInput : AnalogInput
	{
		internal SensorInput(float minimum, float maximum, string name) : base(minimum, maximum, name)
		{
		}

		internal override float GetAnalogValue()
		{
			return 0f;
		}
	}
}
