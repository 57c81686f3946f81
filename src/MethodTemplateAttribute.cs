using System;

/// <summary>
/// Marks a script-facing method for the script editor's outline: the category is the outline
/// group (returned by Problem), then a description, and the parameters' names with their
/// descriptions in the same order.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public sealed class MethodTemplateAttribute : Attribute
{
	private readonly string category;
	private readonly string description;
	private readonly string[] parameterNames;
	private readonly string[] parameterDescriptions;
	private readonly string returnDescription;

	public MethodTemplateAttribute(string category, string description)
		: this(category, description, new string[0], new string[0])
	{
	}

	public MethodTemplateAttribute(string category, string description, string[] parameterNames, string[] parameterDescriptions)
		: this(category, description, parameterNames, parameterDescriptions, null)
	{
	}

	public MethodTemplateAttribute(string category, string description, string[] parameterNames, string[] parameterDescriptions, string returnDescription)
	{
		this.category = category;
		this.description = description;
		this.parameterNames = parameterNames;
		this.parameterDescriptions = parameterDescriptions;
		this.returnDescription = returnDescription;
	}

	public string[] ParameterNames()
	{
		return parameterNames;
	}

	public string[] ParameterValues()
	{
		return parameterDescriptions;
	}

	public string Description()
	{
		return description;
	}

	/// <summary>
	/// The category, under which the editor's outline groups the member.
	/// </summary>
	public string Problem()
	{
		return category;
	}
}

/// <summary>
/// Marks a script-facing property for the script editor's outline, like MethodTemplateAttribute;
/// only indexed properties have parameters.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public sealed class PropertyTemplateAttribute : Attribute
{
	private readonly string category;
	private readonly string description;

	public PropertyTemplateAttribute(string category, string description)
	{
		this.category = category;
		this.description = description;
	}

	public string[] ParameterNames()
	{
		return new string[0];
	}

	public string[] ParameterValues()
	{
		return new string[0];
	}

	public string Description()
	{
		return description;
	}

	public string Problem()
	{
		return category;
	}
}
