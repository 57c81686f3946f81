using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Keeps track of which keys are currently held down.
/// </summary>
internal sealed class KeyStateTracker
{
    /// <summary>
    /// Keys that are currently down.
    /// </summary>
    protected HashSet<Keys> pressedKeys = new HashSet<Keys>();

    /// <summary>
    /// Record the new state of a key.
    /// </summary>
    /// <param name="key">The key that changed.</param>
    /// <param name="isDown">Whether the key is now down.</param>
    /// <returns>Whether the state of the key differs from the recorded one.</returns>
    public bool KeyChanged(Keys key, bool isDown)
    {
        // Repeated reports of the same state return false. For example, auto-repeat key-downs do
        // not count as changes.
        if (isDown != pressedKeys.Contains(key))
        {
            if (isDown)
            {
                pressedKeys.Add(key);
            }
            else
            {
                pressedKeys.Remove(key);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The keys that are currently down.
    /// </summary>
    public IEnumerable<Keys> Down
    {
        get
        {
            // This returns the live set, not a copy. Changing keys while enumerating it throws.
            return pressedKeys;
        }
    }
}
