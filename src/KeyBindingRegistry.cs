using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Presses and releases keys (and mouse buttons, which are keys too) on behalf of their owners: a
/// key goes down when its first owner presses it and up when its last owner lets go, so bindings
/// sharing a key do not release it under each other. Also names the keys a binding can send.
/// </summary>
internal static class KeyBindingRegistry
{
  private static readonly Dictionary<Keys, HashSet<object>> keyOwners = new Dictionary<Keys, HashSet<object>>();
  private static SortedDictionary<string, Keys> keyNames;

  /// <summary>
  /// Presses (down) or releases the key for the owner, with the modifier keys held around it.
  /// Returns false when the key could not be sent, so the caller tries again. The last argument is
  /// passed false by every caller and changes nothing.
  /// </summary>
  internal static bool SetKeyOwnership(object owner, Keys key, bool down, Keys[] modifiers, bool reserved)
  {
    lock (keyOwners)
    {
      if (key == Keys.None)
      {
        return ClaimKeyChord(owner, down, modifiers);
      }
      HashSet<object> owners;
      if (!keyOwners.TryGetValue(key, out owners))
      {
        owners = new HashSet<object>();
        keyOwners[key] = owners;
      }
      if (down)
      {
        if (owners.Contains(owner))
        {
          return true;
        }
        ClaimKeyChord(owner, true, modifiers);
        if (owners.Count == 0 && !SendKey(key, true))
        {
          ClaimKeyChord(owner, false, modifiers);
          return false;
        }
        owners.Add(owner);
        return true;
      }
      if (!owners.Remove(owner))
      {
        return true;
      }
      if (owners.Count == 0 && !SendKey(key, false))
      {
        owners.Add(owner);
        return false;
      }
      ClaimKeyChord(owner, false, modifiers);
      return true;
    }
  }

  /// <summary>
  /// Presses or releases each key of a chord for the owner. Returns whether all of them went.
  /// </summary>
  internal static bool ClaimKeyChord(object owner, bool down, Keys[] keys)
  {
    bool result = true;
    if (keys != null)
    {
      foreach (Keys key in keys)
      {
        if (key != Keys.None)
        {
          result &= SetKeyOwnership(owner, key, down, null, false);
        }
      }
    }
    return result;
  }

  /// <summary>
  /// The name of every key a binding can send, with its key. Names have no spaces.
  /// </summary>
  internal static IDictionary<string, Keys> GetKeyNameMap()
  {
    if (keyNames == null)
    {
      SortedDictionary<string, Keys> names = new SortedDictionary<string, Keys>(StringComparer.OrdinalIgnoreCase);
      foreach (Keys key in Enum.GetValues(typeof(Keys)))
      {
        if ((key & Keys.Modifiers) == 0 && key != Keys.None && key != Keys.KeyCode)
        {
          names[GetKeyName(key)] = key;
        }
      }
      keyNames = names;
    }
    return keyNames;
  }

  internal static string GetKeyName(Keys key)
  {
    return key.ToString();
  }

  private static bool SendKey(Keys key, bool down)
  {
    return InputSimulator.SendKey((InputSimulator.VirtualKey2)(ushort)(key & Keys.KeyCode), down, false);
  }
}
