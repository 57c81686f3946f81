/*
 * Per-enum cache built once by the static constructor: each value of TEnum that carries an
 * ExportInfoAttribute is mapped to it. Those whose version isn't -1 form an active list sorted by
 * ascending version. Get looks up a single value and returns null when it has no attribute, and
 * RegisterAll adds every active item to a ProfileIndex in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS1591

internal static class EnumRegistry<TEnum>
{
  private static Dictionary<TEnum, ExportInfoAttribute> itemsByValue;
  private static List<ExportInfoAttribute> activeItems;

  static EnumRegistry()
  {
    IEnumerable<TEnum> enumerable = Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
  	EnumRegistry<TEnum>.itemsByValue = new Dictionary<TEnum, ExportInfoAttribute>();
    foreach (TEnum current in enumerable)
    {
      ExportInfoAttribute info = EnumExtensions.GetAttribute<ExportInfoAttribute>((Enum)Enum.ToObject(typeof(TEnum), current));
      if (info != null)
      {
        EnumRegistry<TEnum>.itemsByValue[current] = info;
      }
    }

		EnumRegistry<TEnum>.activeItems = new List<ExportInfoAttribute>();
		Dictionary<TEnum, ExportInfoAttribute>.ValueCollection values = EnumRegistry<TEnum>.itemsByValue.Values;
		// Version -1 marks an entry to leave out; versions 3, 1, 2 end up ordered 1, 2, 3.
		EnumRegistry<TEnum>.activeItems = new List<ExportInfoAttribute>(from item in values
			where item.GetVersion() != -1
			select item);
		List<ExportInfoAttribute> list = EnumRegistry<TEnum>.activeItems;
		list.Sort(delegate(ExportInfoAttribute first, ExportInfoAttribute second)
		{
	  	return first.GetVersion() - second.GetVersion();
		});
  }

	internal static IEnumerable<ExportInfoAttribute> GetActiveItems()
	{
		return EnumRegistry<TEnum>.activeItems;
	}

	internal static int RegisterAll(ProfileIndex index)
	{
		// Returns how many descriptors were added, which equals the number of active items.
		int num = 0;
		foreach (ExportInfoAttribute current in EnumRegistry<TEnum>.GetActiveItems())
		{
			index.Add(current.GetName(), current.CreateDescriptor());
			num++;
		}
		return num;
	}

	internal static ExportInfoAttribute Get(TEnum value)
	{
		ExportInfoAttribute result = null;
		EnumRegistry<TEnum>.itemsByValue.TryGetValue(value, out result);
		return result;
	}
}
