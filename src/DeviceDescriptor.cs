using System;

/// <summary>
/// Describes a mapping destination class: the prefix its output names start with, the format that
/// names one output, and three traits: flagged (MappingDialog keeps its output type fixed),
/// repeatable (released inputs are sent too, and no joystick is needed) and toggleable.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
internal sealed class DeviceDescriptor : Attribute
{
	private string prefix;
	private string messageFormat;
	private bool flagged;
	private bool repeatable;
	private bool toggleable;

	internal DeviceDescriptor(string prefix, string messageFormat) : this(prefix, messageFormat, false, false, false)
	{
	}

	internal DeviceDescriptor(string prefix, bool flagged, bool repeatable, bool toggleable) : this(prefix, null, flagged, repeatable, toggleable)
	{
	}

	internal DeviceDescriptor(string prefix, string messageFormat, bool flagged, bool repeatable, bool toggleable)
	{
		this.prefix = prefix;
		this.messageFormat = messageFormat;
		this.flagged = flagged;
		this.repeatable = repeatable;
		this.toggleable = toggleable;
	}

	internal string GetPrefix()
	{
		return prefix;
	}

	internal string GetMessageFormat()
	{
		return messageFormat;
	}

	internal bool IsFlagged()
	{
		return flagged;
	}

	internal bool IsRepeatable()
	{
		return repeatable;
	}

	internal bool IsToggleable()
	{
		return toggleable;
	}
}
