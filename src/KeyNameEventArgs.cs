using System;
using System.Windows.Forms;

/// <summary>
/// Carries a key and its display name.
/// </summary>
internal sealed class KeyNameEventArgs : EventArgs
{
    protected Keys key;
    protected string name;

    public KeyNameEventArgs(Keys theKey)
    {
        this.key = theKey;
        // The display name starts as the enum name and may be replaced by a handler.
        this.name = theKey.ToString();
    }

    public Keys Key { get { return key; } }
    public string Name { get { return name; } set { name = value; } }
}
