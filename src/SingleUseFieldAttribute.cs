/*
 * Marks a field; it may be applied at most once per field and carries no data.
 */
using System;

[System.AttributeUsage(AttributeTargets.Field, AllowMultiple=false)]
public sealed class SingleUseFieldAttribute : Attribute
{
	public SingleUseFieldAttribute()
		: base()
	{
	
	}
}
