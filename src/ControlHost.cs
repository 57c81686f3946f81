using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Hosts controls (the help pictures) inside a rich text box: each stands on one placeholder
/// character of the text, as a child window kept over that character while the text scrolls.
/// </summary>
internal static class ControlHost {
    private sealed class HostedControl {
        public Control Control;
        public int CharIndex;
        public bool Owned;
    }

    private static readonly Dictionary<RichTextBoxBase, List<HostedControl>> hosted = new Dictionary<RichTextBoxBase, List<HostedControl>>();

    /// <summary>
    /// Inserts a placeholder character at the index and puts the control over it; an owned
    /// control is disposed by DisposeOwnedControls.
    /// </summary>
    internal static void InsertControl(RichTextBoxBase textBox, Control control, int charIndex, bool owned) {
        List<HostedControl> controls;
        if (!hosted.TryGetValue(textBox, out controls)) {
            hosted[textBox] = controls = new List<HostedControl>();
            textBox.VScroll += delegate { PlaceControls(textBox); };
            textBox.HScroll += delegate { PlaceControls(textBox); };
            textBox.Resize += delegate { PlaceControls(textBox); };
        }
        textBox.Select(charIndex, 0);
        textBox.SelectedText = "\uFFFC";
        foreach (HostedControl other in controls)
            if (other.CharIndex >= charIndex)
                other.CharIndex++;
        controls.Add(new HostedControl { Control = control, CharIndex = charIndex, Owned = owned });
        textBox.Controls.Add(control);
        PlaceControls(textBox);
    }

    internal static void DisposeOwnedControls(RichTextBoxBase textBox) {
        List<HostedControl> controls;
        if (hosted.TryGetValue(textBox, out controls)) {
            foreach (HostedControl entry in controls.ToArray())
                if (entry.Owned) {
                    controls.Remove(entry);
                    textBox.Controls.Remove(entry.Control);
                    entry.Control.Dispose();
                }
        }
    }

    /// <summary>
    /// The client area of the control standing on the character, or null when none does.
    /// </summary>
    internal static Rectangle? GetObjectAreaAt(RichTextBoxBase textBox, int charIndex) {
        List<HostedControl> controls;
        if (hosted.TryGetValue(textBox, out controls))
            foreach (HostedControl entry in controls)
                if (entry.CharIndex == charIndex)
                    return entry.Control.Bounds;
        return null;
    }

    private static void PlaceControls(RichTextBoxBase textBox) {
        foreach (HostedControl entry in hosted[textBox])
            entry.Control.Location = textBox.GetPositionFromCharIndex(entry.CharIndex);
    }
}
