using System;
using System.Collections.Generic;
using System.Linq;
using PPJoyInterface;

/// <summary>
/// Reads the MappingAttribute of each destination type: its kind, class, label and mouse flags.
/// </summary>
internal static class DestinationHelper
{
  /// <summary>
  /// True for a mouse destination that moves or scrolls in the positive direction.
  /// </summary>
  internal static bool IsPositive(MappingDestinationTypeEnum type)
  {
    return HasFlag(type, MappingAttribute.MouseFlags.MousePositive);
  }

  /// <summary>
  /// True for a relative mouse destination.
  /// </summary>
  internal static bool IsRelative(MappingDestinationTypeEnum type)
  {
    return HasFlag(type, MappingAttribute.MouseFlags.MouseRelative);
  }

  /// <summary>
  /// True for a mouse wheel destination.
  /// </summary>
  internal static bool IsWheel(MappingDestinationTypeEnum type)
  {
    return HasFlag(type, MappingAttribute.MouseFlags.MouseWheel);
  }

  /// <summary>
  /// True for a mouse destination on the horizontal axis.
  /// </summary>
  internal static bool IsHorizontal(MappingDestinationTypeEnum type)
  {
    return HasFlag(type, MappingAttribute.MouseFlags.MouseX);
  }

  /// <summary>
  /// True for a DirectInput mouse destination, which sets the axis directly.
  /// </summary>
  internal static bool IsDirectInput(MappingDestinationTypeEnum type)
  {
    return HasFlag(type, MappingAttribute.MouseFlags.MouseDirectInput);
  }

  /// <summary>
  /// The type's mapping attribute, or null when it has none.
  /// </summary>
  internal static MappingAttribute GetMappingAttribute(MappingDestinationTypeEnum type)
  {
    return EnumExtensions.GetAttribute<MappingAttribute>(type);
  }

  /// <summary>
  /// The destination types of one class, in declaration order.
  /// </summary>
  internal static IEnumerable<MappingDestinationTypeEnum> GetDestinationTypes(MappingDestinationClassEnum destinationClass)
  {
    return Enum.GetValues(typeof(MappingDestinationTypeEnum)).Cast<MappingDestinationTypeEnum>().Where(type => GetMappingAttribute(type) != null && GetMappingAttribute(type).GetDestination() == destinationClass);
  }

  /// <summary>
  /// The mouse destination type whose output text (as the grid lists it) is the given text, or
  /// Unknown.
  /// </summary>
  internal static MappingDestinationTypeEnum GetMouseDestinationType(string text)
  {
    foreach (MappingDestinationTypeEnum type in GetDestinationTypes(MappingDestinationClassEnum.Mouse))
    {
      if (MappingDestinationExtensions.FormatMessage(MappingDestinationClassEnum.Mouse, new object[] { GetMappingAttribute(type).GetDisplayText() }) == text)
      {
        return type;
      }
    }
    return MappingDestinationTypeEnum.Unknown;
  }

  /// <summary>
  /// The attribute of a mouse destination type, or null for any other type.
  /// </summary>
  internal static MappingAttribute GetMouseAttribute(MappingDestinationTypeEnum type)
  {
    MappingAttribute attribute = GetMappingAttribute(type);
    return attribute != null && attribute.GetDestination() == MappingDestinationClassEnum.Mouse ? attribute : null;
  }

  /// <summary>
  /// The attributes of all mouse destination types.
  /// </summary>
  internal static IEnumerable<MappingAttribute> GetMouseAttributes()
  {
    return GetDestinationTypes(MappingDestinationClassEnum.Mouse).Select(type => GetMappingAttribute(type));
  }

  /// <summary>
  /// The display text of a destination type.
  /// </summary>
  internal static string GetDestinationName(MappingDestinationTypeEnum type)
  {
    return GetMappingAttribute(type).GetDisplayText();
  }

  private static bool HasFlag(MappingDestinationTypeEnum type, MappingAttribute.MouseFlags flag)
  {
    MappingAttribute attribute = GetMappingAttribute(type);
    return attribute != null && (attribute.GetFlags() & flag) != 0;
  }
}
