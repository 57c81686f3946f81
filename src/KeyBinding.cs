/*
 * Names a key combination that maps a set of source keys to one key to return. The HashSet
 * collapses duplicate keys in the params list.
 */
using System.Collections.Generic;
using System.Windows.Forms;

internal sealed class KeyBinding {
  protected string bindingName;
  protected Keys returnKey;
  /// <summary>
  /// SourceKeys returns this set itself, so callers can change the binding's keys.
  /// </summary>
  protected HashSet<Keys> sourceKeys = new HashSet<Keys>();
  public KeyBinding(string name, Keys key, params Keys[] keys) {
    foreach (Keys sourceKey in keys) {
      sourceKeys.Add(sourceKey);
    }
    bindingName = name;
    returnKey = key;
  }
  public HashSet<Keys> SourceKeys {
    get {
      return sourceKeys;
    }
  }
  public string Name {
    get {
      return bindingName;
    }
  }
  public Keys ReturnKey {
    get {
      return returnKey;
    }
  }
}
