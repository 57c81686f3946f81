/*
 * Tracks which modifier bindings are held. Each KeyBinding maps several source keys to one return
 * key, and a count of its pressed source keys is kept per binding. KeyChanged goes through the
 * KeyStateTracker first and adjusts counts only when the tracker reports a real change, so
 * repeated down events are not counted twice. Bindings can be replaced at runtime, and keys
 * already down are replayed into the new maps. Results come back as return keys or as joined
 * binding names, optionally leaving out the binding of one key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

internal sealed class ModifierKeyState
{
  #region Members

  protected KeyStateTracker Tracker = new KeyStateTracker();

  protected HashSet<Keys> ReturnKeySet = new HashSet<Keys>();
  /// <summary>
  /// Each source key maps to a single binding; Add throws if two bindings list the same source key.
  /// </summary>
  protected Dictionary<Keys, KeyBinding> KeyToModifier = new Dictionary<Keys, KeyBinding>();
  /// <summary>
  /// Holds only bindings with at least one source key down, so its Count is the number of held
  /// bindings.
  /// </summary>
  protected Dictionary<KeyBinding, int> ModifierCounts = new Dictionary<KeyBinding, int>();

  #endregion Members

  #region Functions

  protected string JoinNames(IEnumerable<KeyBinding> return_keydata)
  {
    StringBuilder shortcutString = new StringBuilder();

    foreach (KeyBinding shortcutItem in return_keydata)
    {
      if (shortcutString.Length != 0x0)
      {
        shortcutString.Append(StringDecoder.Decode(-1375319450));
      }

      shortcutString.Append(shortcutItem.Name);
    }

    return shortcutString.ToString();
  }

  /// <summary>
  /// Held bindings minus the one that owns debounceKey; if debounceKey maps to no binding, nothing
  /// is left out.
  /// </summary>
  protected HashSet<KeyBinding> GetOtherModifiers(Keys debounceKey)
  {
    HashSet<KeyBinding> modifiers = new HashSet<KeyBinding>();
    KeyBinding debounce = null;

    KeyToModifier.TryGetValue(debounceKey, out debounce);

    foreach (KeyBinding currentKeyModifier in ModifierCounts.Keys)
    {
      if (debounce == null || (currentKeyModifier != debounce))
      {
        modifiers.Add(currentKeyModifier);
      }
    }

    return modifiers;
  }

  #endregion Functions

  #region Methods

  public ModifierKeyState(params KeyBinding[] inputData)
  {
    SetKeyModifierDetails(inputData);
  }

  public void SetKeyModifierDetails(params KeyBinding[] inputData)
  {
    KeyToModifier.Clear();
    ModifierCounts.Clear();
    ReturnKeySet.Clear();

    // Keys down in the old tracker are replayed into a fresh one after the maps are rebuilt; a
    // held key that now maps to a binding starts that binding at count 1.
    KeyStateTracker oldTracker = Tracker;
    Tracker = new KeyStateTracker();

    foreach (KeyBinding currentKeyReturn in inputData)
    {
      ReturnKeySet.Add(currentKeyReturn.ReturnKey);

      foreach (Keys hashSetKey in currentKeyReturn.SourceKeys)
      {
        KeyToModifier.Add(hashSetKey, currentKeyReturn);
      }
    }

    foreach (Keys inputDataKey in oldTracker.Down)
    {
      KeyChanged(inputDataKey, true);
    }
  }

  public string ReturnKeysToString(IEnumerable<Keys> return_keys)
  {
    // Matches by return key, not source key; the set removes the repeats that come from one
    // binding appearing once per source key.
    HashSet<KeyBinding> return_keyData = new HashSet<KeyBinding>(KeyToModifier.Values.Where(selection => return_keys.Contains(selection.ReturnKey)));
    return JoinNames(return_keyData);
  }

  public string ToString(Keys debounceKey)
  {
    HashSet<KeyBinding> hmodifiers = GetOtherModifiers(debounceKey);
    return JoinNames(hmodifiers);
  }

  public bool KeyChanged(Keys key, bool downNow)
  {
    bool hasChanged = Tracker.KeyChanged(key, downNow);

    if (hasChanged)
    {
      KeyBinding run;
      if (KeyToModifier.TryGetValue(key, out run))
      {
        int count;
        // Two pressed source keys of one binding give count 2; releasing one leaves 1 and
        // releasing both removes the entry. A release with no entry is ignored.
        if (ModifierCounts.TryGetValue(run, out count))
        {
          count += (downNow) ? 1 : -1;

          if (count > 0)
          {
            ModifierCounts[run] = count;
          }
          else
          {
            ModifierCounts.Remove(run);
          }
        }
        else if (downNow)
        {
          ModifierCounts[run] = 1;
        }
      }
    }

    return hasChanged;
  }

  public Keys[] Modifiers(Keys debounceKey)
  {
    HashSet<KeyBinding> hmodifiers = GetOtherModifiers(debounceKey);
    HashSet<Keys> return_keys = new HashSet<Keys>();

    foreach (KeyBinding currentOutputArray in hmodifiers)
    {
      return_keys.Add(currentOutputArray.ReturnKey);
    }

    return return_keys.ToArray();
  }

  /// <summary>
  /// Keys that are already return keys pass through, source keys become their binding's return key,
  /// and any other key is dropped; duplicates collapse.
  /// </summary>
  public Keys[] TranslateKeys(IEnumerable<Keys> keysIn)
  {
    if (keysIn == null)
    {
      return new Keys[0];
    }

    HashSet<Keys> keysOut = new HashSet<Keys>();

    foreach (Keys key in keysIn)
    {
      if (ReturnKeySet.Contains(key))
      {
        keysOut.Add(key);
      }

      KeyBinding trans;
      if (KeyToModifier.TryGetValue(key, out trans))
      {
        keysOut.Add(trans.ReturnKey);
      }
    }

    return keysOut.ToArray();
  }

  public override string ToString()
  {
    return ToString(Keys.None);
  }

  public int DownCount
  {
    get
    {
      return ModifierCounts.Count;
    }
  }

  public KeyStateTracker KeyDownTracker
  {
    get
    {
      return Tracker;
    }
  }

  #endregion Methods
}
