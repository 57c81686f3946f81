using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// A dialog that captures a key (a mouse button clicked on the capture box counts as its key), the
/// modifier keys held with it, and a mouse wheel direction. Subclasses name the entries and say
/// which keys are modifiers.
/// </summary>
internal class KeyCaptureDialog : Form
{
    protected ModifierKeyState ModifierState;

    private Keys key = Keys.None;
    private Keys[] modifiers = new Keys[0];
    private FlowDirection2 wheelDirection = FlowDirection2.None;

    private TextBox captureBox;
    private Label modifiersLabel;
    private ComboBox wheelComboBox;
    private Button clearButton;
    private Button okButton;
    private Button cancelButton;

    private static readonly FlowDirection2[] WheelDirections = new FlowDirection2[] { FlowDirection2.None, FlowDirection2.AwayFromUser, FlowDirection2.TowardsUser, FlowDirection2.Left, FlowDirection2.Right };

    /// <summary>
    /// Raised with each key shown, after its name is set.
    /// </summary>
    public event ItemChangedHandler KeyNamed;

    /// <summary>
    /// Raised with each wheel direction listed, after its name is set.
    /// </summary>
    public event StateChangedHandler WheelDirectionNamed;

    public KeyCaptureDialog()
    {
        ModifierState = BuildModifierKeys();

        Label captureLabel = new Label();
        captureLabel.AutoSize = true;
        captureLabel.Location = new Point(12, 12);
        captureLabel.Text = "Press a key, or click the box with a mouse button:";

        captureBox = new TextBox();
        captureBox.ReadOnly = true;
        captureBox.Location = new Point(12, 32);
        captureBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        captureBox.Width = 360;
        captureBox.PreviewKeyDown += delegate(object sender, PreviewKeyDownEventArgs e) { e.IsInputKey = true; };
        captureBox.KeyDown += new KeyEventHandler(OnCaptureKeyDown);
        captureBox.KeyUp += new KeyEventHandler(OnCaptureKeyUp);
        captureBox.MouseDown += new MouseEventHandler(OnCaptureMouseDown);
        captureBox.MouseWheel += new MouseEventHandler(OnCaptureMouseWheel);

        modifiersLabel = new Label();
        modifiersLabel.AutoSize = true;
        modifiersLabel.Location = new Point(12, 60);

        Label wheelLabel = new Label();
        wheelLabel.AutoSize = true;
        wheelLabel.Location = new Point(12, 90);
        wheelLabel.Text = "Mouse wheel:";

        wheelComboBox = new ComboBox();
        wheelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        wheelComboBox.Location = new Point(12, 110);
        wheelComboBox.Width = 200;
        wheelComboBox.SelectedIndexChanged += delegate(object sender, EventArgs e)
        {
            if (wheelComboBox.SelectedIndex >= 0)
                wheelDirection = WheelDirections[wheelComboBox.SelectedIndex];
        };

        clearButton = new Button();
        clearButton.Text = "Clear";
        clearButton.Location = new Point(12, 150);
        clearButton.Click += delegate(object sender, EventArgs e)
        {
            Key = Keys.None;
            Modifiers = null;
            MouseWheelDirection = FlowDirection2.None;
        };

        okButton = new Button();
        okButton.Text = "OK";
        okButton.DialogResult = DialogResult.OK;
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        okButton.Location = new Point(216, 392);

        cancelButton = new Button();
        cancelButton.Text = "Cancel";
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.Location = new Point(297, 392);

        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(384, 424);
        Controls.AddRange(new Control[] { captureLabel, captureBox, modifiersLabel, wheelLabel, wheelComboBox, clearButton, okButton, cancelButton });
    }

    /// <summary>
    /// The captured key, or None.
    /// </summary>
    public Keys Key
    {
        get { return key; }
        set
        {
            key = value;
            ShowKey();
        }
    }

    /// <summary>
    /// The modifier keys held with the key; never null.
    /// </summary>
    public Keys[] Modifiers
    {
        get { return modifiers; }
        set
        {
            modifiers = value ?? new Keys[0];
            ShowKey();
        }
    }

    public FlowDirection2 MouseWheelDirection
    {
        get { return wheelDirection; }
        set
        {
            wheelDirection = value;
            // The list is filled when the dialog loads, which shows the direction then.
            if (wheelComboBox.Items.Count == WheelDirections.Length)
                wheelComboBox.SelectedIndex = Array.IndexOf(WheelDirections, value);
        }
    }

    /// <summary>
    /// Shows the dialog; subclasses load and save their entry around it.
    /// </summary>
    public new virtual DialogResult ShowDialog(IWin32Window owner)
    {
        return base.ShowDialog(owner);
    }

    /// <summary>
    /// Which keys count as modifiers and how they are named.
    /// </summary>
    protected virtual ModifierKeyState BuildModifierKeys()
    {
        return new ModifierKeyState();
    }

    protected virtual void SetEntryName(KeyNameEventArgs args)
    {
        if (KeyNamed != null)
            KeyNamed(this, args);
    }

    protected virtual void SetWheelEntryName(DirectionEventArgs args)
    {
        if (WheelDirectionNamed != null)
            WheelDirectionNamed(this, args);
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // The wheel list is named here, once the subclass is fully built.
        FlowDirection2 direction = wheelDirection;
        wheelComboBox.Items.Clear();
        foreach (FlowDirection2 listed in WheelDirections)
        {
            DirectionEventArgs args = new DirectionEventArgs(listed);
            SetWheelEntryName(args);
            wheelComboBox.Items.Add(args.Name);
        }
        MouseWheelDirection = direction;
        ShowKey();
        captureBox.Focus();
    }

    private void ShowKey()
    {
        if (captureBox == null)
            return;
        KeyNameEventArgs args = new KeyNameEventArgs(key);
        SetEntryName(args);
        captureBox.Text = key == Keys.None ? string.Empty : args.Name;
        modifiersLabel.Text = ModifierState.ReturnKeysToString(modifiers);
    }

    private bool IsModifier(Keys pressed)
    {
        return ModifierState.TranslateKeys(new Keys[] { pressed }).Length > 0;
    }

    private void OnCaptureKeyDown(object sender, KeyEventArgs e)
    {
        ModifierState.KeyChanged(e.KeyCode, true);
        if (!IsModifier(e.KeyCode))
        {
            // The modifiers are the ones held with the key, the key's own binding left out.
            modifiers = ModifierState.TranslateKeys(ModifierState.KeyDownTracker.Down.Where(down => down != e.KeyCode).ToArray());
            Key = e.KeyCode;
        }
        e.Handled = true;
        e.SuppressKeyPress = true;
    }

    private void OnCaptureKeyUp(object sender, KeyEventArgs e)
    {
        ModifierState.KeyChanged(e.KeyCode, false);
        e.Handled = true;
    }

    private void OnCaptureMouseDown(object sender, MouseEventArgs e)
    {
        switch (e.Button)
        {
            case MouseButtons.Left:
                Key = Keys.LButton;
                break;
            case MouseButtons.Right:
                Key = Keys.RButton;
                break;
            case MouseButtons.Middle:
                Key = Keys.MButton;
                break;
            case MouseButtons.XButton1:
                Key = Keys.XButton1;
                break;
            case MouseButtons.XButton2:
                Key = Keys.XButton2;
                break;
        }
    }

    private void OnCaptureMouseWheel(object sender, MouseEventArgs e)
    {
        if (e.Delta != 0)
            MouseWheelDirection = e.Delta > 0 ? FlowDirection2.AwayFromUser : FlowDirection2.TowardsUser;
    }
}
