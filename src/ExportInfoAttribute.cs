using System;

/// <summary>
/// Names one exported input on an enum member. The version orders the active entries (-1 leaves
/// the entry out of them), the name is its key in a ProfileIndex, and CreateDescriptor makes the
/// control that holds the input's value.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
internal abstract class ExportInfoAttribute : Attribute
{
	protected int version;
	protected string name;

	internal ExportInfoAttribute(int version, string name)
	{
		this.version = version;
		this.name = name;
	}

	internal ExportInfoAttribute(int version, string name, string description) : this(version, name)
	{
		this.Description = description;
	}

	internal string Description { get; set; }

	internal int GetVersion()
	{
		return this.version;
	}

	internal string GetName()
	{
		return this.name;
	}

	internal abstract ControlBase CreateDescriptor();
}
