/// <summary>
/// Edits one ControlBinding through the key-capture dialog it derives from. ShowDialog copies the
/// binding's key, modifiers and wheel direction into the base dialog and shows it, then writes the
/// choices back only when the result is OK. Wheel directions are translated both ways between
/// FlowDirection2 values and the mouse-wheel destination types, and values that have no counterpart
/// become None or Unknown. The base dialog also receives a four-entry modifier table and key
/// display names from KeyBindingRegistry.
/// </summary>
internal sealed class KeyBindingDialog : KeyCaptureDialog {
    private System.ComponentModel.IContainer components;
    protected string inputName;
    protected ControlBinding mapping;

    /// <summary>
    /// Only stores the arguments; the mapping is first read in ShowDialog, so changes made to it
    /// before then are still picked up.
    /// </summary>
    public KeyBindingDialog(string inputName, ControlBinding mapping) {
        InitializeComponent();
        this.inputName = inputName;
        this.mapping = mapping;
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        this.SuspendLayout();
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(388, 424);
        this.Name = StringDecoder.Decode(-1375319993);
        this.Text = StringDecoder.Decode(-1375319955);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Sets the display name before the base handler runs, so that handler sees the registry name.
    /// </summary>
    protected override void SetEntryName(KeyNameEventArgs args) {
        args.Name = KeyBindingRegistry.GetKeyName(args.Key);
        base.SetEntryName(args);
    }

    /// <summary>
    /// Only the up direction takes its name from DestinationHelper; the other three use fixed
    /// strings, and any other direction is left to the base class.
    /// </summary>
    protected override void SetWheelEntryName(DirectionEventArgs args) {
        switch (args.Direction) {
        case FlowDirection2.AwayFromUser:
            args.Name = DestinationHelper.GetDestinationName(PPJoyInterface.MappingDestinationTypeEnum.MouseWheelUp);
            return;
        case FlowDirection2.TowardsUser:
            args.Name = StringDecoder.Decode(-1375319951);
            return;
        case FlowDirection2.Left:
            args.Name = StringDecoder.Decode(-1375319912);
            return;
        case FlowDirection2.Right:
            args.Name = StringDecoder.Decode(-1375319889);
            return;
        default:
            base.SetWheelEntryName(args);
            return;
        }
    }

    /// <summary>
    /// None and any other value give Unknown, which SaveToMapping then ignores.
    /// </summary>
    private PPJoyInterface.MappingDestinationTypeEnum ToDestinationType(FlowDirection2 direction) {
        switch (direction) {
        default:
            return PPJoyInterface.MappingDestinationTypeEnum.Unknown;
        case FlowDirection2.AwayFromUser:
            return PPJoyInterface.MappingDestinationTypeEnum.MouseWheelUp;
        case FlowDirection2.TowardsUser:
            return PPJoyInterface.MappingDestinationTypeEnum.MouseWheelDown;
        case FlowDirection2.Left:
            return PPJoyInterface.MappingDestinationTypeEnum.MouseWheelLeft;
        case FlowDirection2.Right:
            return PPJoyInterface.MappingDestinationTypeEnum.MouseWheelRight;
        }
    }

    /// <summary>
    /// Any non-wheel destination, such as VirtualKey, gives None, so LoadFromMapping shows no wheel
    /// direction for it.
    /// </summary>
    private FlowDirection2 ToWheelDirection(PPJoyInterface.MappingDestinationTypeEnum destinationType) {
        switch (destinationType) {
        default:
            return FlowDirection2.None;
        case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelDown:
            return FlowDirection2.TowardsUser;
        case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelLeft:
            return FlowDirection2.Left;
        case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelUp:
            return FlowDirection2.AwayFromUser;
        case PPJoyInterface.MappingDestinationTypeEnum.MouseWheelRight:
            return FlowDirection2.Right;
        }
    }

    /// <summary>
    /// Each entry pairs a generic key with its left and right variants; the Windows entry uses LWin
    /// itself as the generic key and lists RWin and LWin as its variants.
    /// </summary>
    protected override ModifierKeyState BuildModifierKeys() {
        KeyBinding[] bindings = new KeyBinding[4];
        bindings[0] = new KeyBinding(StringDecoder.Decode(-1375325376), System.Windows.Forms.Keys.Menu, new System.Windows.Forms.Keys[] { System.Windows.Forms.Keys.LMenu, System.Windows.Forms.Keys.RMenu });
        bindings[1] = new KeyBinding(StringDecoder.Decode(-1375325350), System.Windows.Forms.Keys.ControlKey, new System.Windows.Forms.Keys[] { System.Windows.Forms.Keys.LControlKey, System.Windows.Forms.Keys.RControlKey });
        bindings[2] = new KeyBinding(StringDecoder.Decode(-1375325336), System.Windows.Forms.Keys.ShiftKey, new System.Windows.Forms.Keys[] { System.Windows.Forms.Keys.LShiftKey, System.Windows.Forms.Keys.RShiftKey });
        bindings[3] = new KeyBinding(StringDecoder.Decode(-1375336695), System.Windows.Forms.Keys.LWin, new System.Windows.Forms.Keys[] { System.Windows.Forms.Keys.RWin, System.Windows.Forms.Keys.LWin });
        return new ModifierKeyState(bindings);
    }

    /// <summary>
    /// Key is filled only for a key-class mapping and is None otherwise; the wheel direction is
    /// derived separately from the destination type.
    /// </summary>
    protected void LoadFromMapping() {
        this.Text = string.Format(StringDecoder.Decode(-1375319881), inputName);
        Modifiers = mapping.GetModifierKeys();
        Key = mapping.IsKeyClass() ? mapping.GetVirtualKey() : System.Windows.Forms.Keys.None;
        MouseWheelDirection = ToWheelDirection(mapping.GetDestinationType());
    }

    /// <summary>
    /// Order matters here: a chosen key switches a non-key destination to VirtualKey before the key
    /// is stored, and a wheel choice, applied last, overwrites the destination type. When both are
    /// chosen, the wheel type wins while the virtual key stays stored. When neither is chosen, None
    /// is stored as the key and the destination type is left as it was.
    /// </summary>
    protected void SaveToMapping() {
        if (Key != System.Windows.Forms.Keys.None) {
            if (mapping.GetDestinationClass() != PPJoyInterface.MappingDestinationClassEnum.Key) {
                mapping.SetDestinationType(PPJoyInterface.MappingDestinationTypeEnum.VirtualKey);
            }
            mapping.SetVirtualKey(Key);
        } else {
            mapping.SetVirtualKey(System.Windows.Forms.Keys.None);
        }
        // Stores a copy of the array so the mapping and the dialog do not share it.
        mapping.SetModifierKeys((System.Windows.Forms.Keys[])Modifiers.Clone());
        if (MouseWheelDirection != FlowDirection2.None) {
            PPJoyInterface.MappingDestinationTypeEnum destinationType = ToDestinationType(MouseWheelDirection);
            if (destinationType != PPJoyInterface.MappingDestinationTypeEnum.Unknown) {
                mapping.SetDestinationType(destinationType);
            }
        }
    }

    /// <summary>
    /// Loads before showing and saves only on OK, so a cancelled or closed dialog leaves the
    /// mapping unchanged.
    /// </summary>
    public override System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner) {
        LoadFromMapping();
        System.Windows.Forms.DialogResult result = base.ShowDialog(owner);
        if (result == System.Windows.Forms.DialogResult.OK) {
            SaveToMapping();
        }
        return result;
    }

    /// <summary>
    /// The same object passed to the constructor; an OK result updates it in place.
    /// </summary>
    public ControlBinding Mapping {
        get {
            return mapping;
        }
    }

    public string InputName {
        get {
            return inputName;
        }
    }
}
