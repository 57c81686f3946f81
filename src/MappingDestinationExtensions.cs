using System;
using System.Collections.Generic;
using System.Linq;
using PPJoyInterface;

/// <summary>
/// Provides metadata and extension methods for controlling user-interface interactions with
/// the minute details of <seealso cref="PPJoyInterface.MappingDestinationClassEnum"/>.
/// </summary>
internal static class MappingDestinationExtensions
{
  /// <summary>
  /// Builds the lookup once per process; values without a DeviceDescriptor get no entry, and every
  /// lookup then treats them as having no descriptor.
  /// </summary>
  static MappingDestinationExtensions()
  {
    _mapEntryUI = new Dictionary<MappingDestinationClassEnum, DeviceDescriptor>();

    IEnumerable<MappingDestinationClassEnum> mappingDestinations = Enum.GetValues(typeof(MappingDestinationClassEnum)).Cast<MappingDestinationClassEnum>();

    foreach (MappingDestinationClassEnum mde in mappingDestinations)
    {
      DeviceDescriptor attribute = EnumExtensions.GetAttribute<DeviceDescriptor>(mde);
      if (attribute != null)
        _mapEntryUI[mde] = attribute;
    }
  }

  /// <summary>
  /// Returns true iff <paramref name="controlTag"/> starts with the prefix of <paramref name="mde"/>.
  /// </summary>
  /// <param name="mde"></param>
  /// <param name="controlTag"></param>
  /// <returns></returns>
  internal static bool MatchesPrefix(this MappingDestinationClassEnum mde, string controlTag)
  {
    DeviceDescriptor attr = GetInfo(mde);
    // Throws if controlTag is null and the descriptor has a prefix.
    return attr != null && attr.GetPrefix() != null && controlTag.StartsWith(attr.GetPrefix());
  }

  internal static string FormatMessage(this MappingDestinationClassEnum mde, Object[] args)
  {
    DeviceDescriptor attr = GetInfo(mde);

    if (attr == null || attr.GetMessageFormat() == null)
      return string.Concat(args);

    return string.Format(attr.GetMessageFormat(), args);
  }

  /// <summary>
  /// Returns true if <paramref name="mde"/> is flagged by its descriptor.
  /// </summary>
  /// <param name="mde"></param>
  /// <returns></returns>
  internal static bool IsFlagged(this MappingDestinationClassEnum mde)
  {
    DeviceDescriptor attr = GetInfo(mde);
    if (attr == null)
      return false;

    return attr.IsFlagged();
  }

  /// <summary>
  /// Returns the statically provided prefix for <paramref name="mde"/> or
  /// <see cref="string.Empty"/> if no descriptor is provided.
  /// </summary>
  /// <param name="mde"></param>
  /// <returns></returns>
  internal static string GetPrefix(this MappingDestinationClassEnum mde)
  {
    DeviceDescriptor attr = GetInfo(mde);
    if (attr == null)
      return String.Empty;

    // May still return null when a descriptor exists but has no prefix.
    return attr.GetPrefix();
  }

  internal static DeviceDescriptor GetInfo(this MappingDestinationClassEnum mde)
  {
    DeviceDescriptor result = null;
    // TryGetValue leaves result null for a missing key, so callers receive null, never an
    // exception.
    _mapEntryUI.TryGetValue(mde, out result);

    return result;
  }

  /// <summary>
  /// Static dictionary mapping our <seealso cref="MappingDestinationClassEnum"/> keys to their descriptors for quick access.
  /// </summary>
  private static Dictionary<MappingDestinationClassEnum, DeviceDescriptor> _mapEntryUI;
}
