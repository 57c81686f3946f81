/*
 * Builds a settings panel for the single-LED glasses controller on top of the inherited MainForm
 * layout. It repositions the inherited controls and adds two groups: a right-click gesture group
 * (none, tilt or hold, with direction, angle, hold time and cancel distance) and a min/max click
 * distance group. Trackbars hold integers, which ApplyChanges divides by 10 or 1000 before passing
 * them to the controller, and RefreshState multiplies back and rounds. Every added control reports
 * to OnControlChanged, which refreshes enabled states and value labels and keeps min at or below
 * max.
 */
using System;
using System.Windows.Forms;
using WiiMouseUtils.WiiMouseGlassesSingleLED;

internal sealed class SingleLedSettingsPanel : MainForm
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.GroupBox rightClickGroupBox;
    private System.Windows.Forms.ComboBox directionComboBox;
    private System.Windows.Forms.RadioButton noneRadioButton;
    private System.Windows.Forms.RadioButton holdRadioButton;
    private System.Windows.Forms.RadioButton tiltRadioButton;
    /// <summary>
    /// Stores tenths of a degree, 10..900, so 1.0 to 90.0 degrees reach the controller.
    /// </summary>
    private System.Windows.Forms.TrackBar tiltAngleTrackBar;
    private System.Windows.Forms.Label tiltAngleLabel;
    private System.Windows.Forms.Label directionLabel;
    private System.Windows.Forms.Label tiltAngleValueLabel;
    /// <summary>
    /// Stores tenths of a second, 1..200, so 0.1 to 20.0 seconds.
    /// </summary>
    private System.Windows.Forms.TrackBar holdTimeTrackBar;
    private System.Windows.Forms.Label holdTimeLabel;
    private System.Windows.Forms.Label holdTimeValueLabel;
    /// <summary>
    /// Stores thousandths, 1..200, so 0.001 to 0.2 reach the controller.
    /// </summary>
    private System.Windows.Forms.TrackBar cancelDistanceTrackBar;
    private System.Windows.Forms.Label cancelDistanceLabel;
    private System.Windows.Forms.Label cancelDistanceValueLabel;
    private System.Windows.Forms.GroupBox clickDistanceGroupBox;
    /// <summary>
    /// The min and max bars both store thousandths, 1..300. OnControlChanged keeps min no greater
    /// than max.
    /// </summary>
    private System.Windows.Forms.TrackBar maxClickDistanceTrackBar;
    private System.Windows.Forms.TrackBar minClickDistanceTrackBar;
    private System.Windows.Forms.Label maxClickDistanceLabel;
    private System.Windows.Forms.Label maxClickDistanceValueLabel;
    private System.Windows.Forms.Label minClickDistanceLabel;
    private System.Windows.Forms.Label minClickDistanceValueLabel;

    internal SingleLedSettingsPanel()
    {
        // This must run first, because every later call reads the controls it creates.
        InitializeComponent();
        // No radio button is checked yet, so every tilt and hold control starts disabled until a
        // mode is set.
        UpdateEnabledStates();
        // The labels start from the designer values. For example, the tilt bar's 50 is shown as 50
        // / 10 = 5.0.
        UpdateTiltDurationLabel();
        UpdateHoldDurationLabel();
        UpdateHoldFadeLabel();
        UpdateIntervalLabels();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Each BeginInit or SuspendLayout here is paired with an EndInit or ResumeLayout at the end.
    /// The added radio buttons and combo box feed OnControlChanged through their change events, and
    /// the added trackbars through Scroll.
    /// </summary>
    private void InitializeComponent()
    {
        noneRadioButton = new System.Windows.Forms.RadioButton();
        tiltRadioButton = new System.Windows.Forms.RadioButton();
        holdRadioButton = new System.Windows.Forms.RadioButton();
        rightClickGroupBox = new System.Windows.Forms.GroupBox();
        cancelDistanceTrackBar = new System.Windows.Forms.TrackBar();
        holdTimeTrackBar = new System.Windows.Forms.TrackBar();
        cancelDistanceLabel = new System.Windows.Forms.Label();
        tiltAngleTrackBar = new System.Windows.Forms.TrackBar();
        cancelDistanceValueLabel = new System.Windows.Forms.Label();
        holdTimeLabel = new System.Windows.Forms.Label();
        holdTimeValueLabel = new System.Windows.Forms.Label();
        tiltAngleValueLabel = new System.Windows.Forms.Label();
        tiltAngleLabel = new System.Windows.Forms.Label();
        directionLabel = new System.Windows.Forms.Label();
        directionComboBox = new System.Windows.Forms.ComboBox();
        clickDistanceGroupBox = new System.Windows.Forms.GroupBox();
        maxClickDistanceTrackBar = new System.Windows.Forms.TrackBar();
        minClickDistanceTrackBar = new System.Windows.Forms.TrackBar();
        maxClickDistanceLabel = new System.Windows.Forms.Label();
        maxClickDistanceValueLabel = new System.Windows.Forms.Label();
        minClickDistanceLabel = new System.Windows.Forms.Label();
        minClickDistanceValueLabel = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)SpeedTrackBar).BeginInit();
        ((System.ComponentModel.ISupportInitialize)SmoothingTrackBar).BeginInit();
        ((System.ComponentModel.ISupportInitialize)ScaleTrackBar).BeginInit();
        ((System.ComponentModel.ISupportInitialize)ThresholdTrackBar).BeginInit();
        ((System.ComponentModel.ISupportInitialize)RangeTrackBar).BeginInit();
        ((System.ComponentModel.ISupportInitialize)GripTrackBar).BeginInit();
        pnlControls.SuspendLayout();
        rightClickGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)cancelDistanceTrackBar).BeginInit();
        ((System.ComponentModel.ISupportInitialize)holdTimeTrackBar).BeginInit();
        ((System.ComponentModel.ISupportInitialize)tiltAngleTrackBar).BeginInit();
        clickDistanceGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)maxClickDistanceTrackBar).BeginInit();
        ((System.ComponentModel.ISupportInitialize)minClickDistanceTrackBar).BeginInit();
        this.SuspendLayout();
        // 
        // SpeedTrackBar
        // 
        this.SpeedTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
        this.SpeedTrackBar.Size = new System.Drawing.Size(397, 35);
        // 
        // InvertedCheckBox
        // 
        this.InvertedCheckBox.Location = new System.Drawing.Point(19, 240);
        this.InvertedCheckBox.TabIndex = 12;
        // 
        // SmoothingLabel
        // 
        this.SmoothingLabel.Location = new System.Drawing.Point(31, 120);
        this.SmoothingLabel.TabIndex = 6;
        // 
        // SmoothingTrackBar
        // 
        this.SmoothingTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
        this.SmoothingTrackBar.Location = new System.Drawing.Point(94, 120);
        this.SmoothingTrackBar.Size = new System.Drawing.Size(397, 35);
        this.SmoothingTrackBar.TabIndex = 7;
        // 
        // ScaleLabel
        // 
        this.ScaleLabel.Location = new System.Drawing.Point(27, 202);
        this.ScaleLabel.TabIndex = 10;
        // 
        // ThresholdLabel
        // 
        this.ThresholdLabel.Location = new System.Drawing.Point(34, 161);
        this.ThresholdLabel.TabIndex = 8;
        // 
        // ScaleTrackBar
        // 
        this.ScaleTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
        this.ScaleTrackBar.Location = new System.Drawing.Point(94, 202);
        this.ScaleTrackBar.Size = new System.Drawing.Size(397, 35);
        this.ScaleTrackBar.TabIndex = 11;
        // 
        // ThresholdTrackBar
        // 
        this.ThresholdTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
        this.ThresholdTrackBar.Location = new System.Drawing.Point(94, 161);
        this.ThresholdTrackBar.Size = new System.Drawing.Size(397, 35);
        this.ThresholdTrackBar.TabIndex = 9;
        // 
        // RangeLabel
        // 
        this.RangeLabel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        this.RangeLabel.Location = new System.Drawing.Point(994, 0);
        this.RangeLabel.Size = new System.Drawing.Size(0, 13);
        this.RangeLabel.Text = string.Empty;
        this.RangeLabel.Visible = false;
        // 
        // RangeTrackBar
        // 
        this.RangeTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        this.RangeTrackBar.Location = new System.Drawing.Point(976, 0);
        this.RangeTrackBar.Size = new System.Drawing.Size(18, 35);
        this.RangeTrackBar.Visible = false;
        // 
        // GripTrackBar
        // 
        this.GripTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
        this.GripTrackBar.Size = new System.Drawing.Size(396, 35);
        // 
        // CenteredCheckBox
        // 
        this.CenteredCheckBox.Location = new System.Drawing.Point(17, 292);
        this.CenteredCheckBox.TabIndex = 15;
        // 
        // CalibrateButton
        // 
        this.CalibrateButton.Location = new System.Drawing.Point(17, 263);
        this.CalibrateButton.TabIndex = 13;
        // 
        // ResetButton
        // 
        this.ResetButton.Location = new System.Drawing.Point(137, 263);
        this.ResetButton.TabIndex = 14;
        // 
        // cancelButton
        // 
        this.cancelButton.Location = new System.Drawing.Point(767, 525);
        // 
        // applyButton
        // 
        this.applyButton.Location = new System.Drawing.Point(12, 525);
        // 
        // testButton
        // 
        this.testButton.Location = new System.Drawing.Point(93, 525);
        // 
        // pnlControls
        // 
        this.pnlControls.Controls.Add(clickDistanceGroupBox);
        this.pnlControls.Controls.Add(rightClickGroupBox);
        this.pnlControls.Size = new System.Drawing.Size(994, 492);
        this.pnlControls.Controls.SetChildIndex(this.ThresholdLabel, 0);
        this.pnlControls.Controls.SetChildIndex(this.ScaleLabel, 0);
        this.pnlControls.Controls.SetChildIndex(this.SmoothingLabel, 0);
        this.pnlControls.Controls.SetChildIndex(this.CalibrateButton, 0);
        this.pnlControls.Controls.SetChildIndex(this.InvertedCheckBox, 0);
        this.pnlControls.Controls.SetChildIndex(this.ResetButton, 0);
        this.pnlControls.Controls.SetChildIndex(this.CenteredCheckBox, 0);
        this.pnlControls.Controls.SetChildIndex(this.ScaleTrackBar, 0);
        this.pnlControls.Controls.SetChildIndex(this.ThresholdTrackBar, 0);
        this.pnlControls.Controls.SetChildIndex(this.SmoothingTrackBar, 0);
        this.pnlControls.Controls.SetChildIndex(this.ScreenLabel, 0);
        this.pnlControls.Controls.SetChildIndex(this.rightClickGroupBox, 0);
        this.pnlControls.Controls.SetChildIndex(this.clickDistanceGroupBox, 0);
        this.pnlControls.Controls.SetChildIndex(this.GripTrackBar, 0);
        this.pnlControls.Controls.SetChildIndex(this.GripLabel, 0);
        this.pnlControls.Controls.SetChildIndex(this.RangeTrackBar, 0);
        this.pnlControls.Controls.SetChildIndex(this.RangeLabel, 0);
        this.pnlControls.Controls.SetChildIndex(this.SpeedTrackBar, 0);
        this.pnlControls.Controls.SetChildIndex(this.SpeedLabel, 0);
        // 
        // okButton
        // 
        this.okButton.Location = new System.Drawing.Point(929, 525);
        // 
        // resetDefaultsButton
        // 
        this.resetDefaultsButton.Location = new System.Drawing.Point(848, 525);
        // 
        // noneRadioButton
        // 
        this.noneRadioButton.AutoSize = true;
        this.noneRadioButton.Location = new System.Drawing.Point(17, 28);
        this.noneRadioButton.Name = StringDecoder.Decode(-1375317303);
        this.noneRadioButton.Size = new System.Drawing.Size(158, 17);
        this.noneRadioButton.TabIndex = 0;
        this.noneRadioButton.TabStop = true;
        this.noneRadioButton.Text = StringDecoder.Decode(-1375317306);
        this.noneRadioButton.UseVisualStyleBackColor = true;
        this.noneRadioButton.CheckedChanged += new System.EventHandler(OnControlChanged);
        // 
        // tiltRadioButton
        // 
        this.tiltRadioButton.AutoSize = true;
        this.tiltRadioButton.Location = new System.Drawing.Point(17, 62);
        this.tiltRadioButton.Name = StringDecoder.Decode(-1375317253);
        this.tiltRadioButton.Size = new System.Drawing.Size(232, 17);
        this.tiltRadioButton.TabIndex = 1;
        this.tiltRadioButton.TabStop = true;
        this.tiltRadioButton.Text = StringDecoder.Decode(-1375317240);
        this.tiltRadioButton.UseVisualStyleBackColor = true;
        this.tiltRadioButton.CheckedChanged += new System.EventHandler(OnControlChanged);
        // 
        // holdRadioButton
        // 
        this.holdRadioButton.AutoSize = true;
        this.holdRadioButton.Location = new System.Drawing.Point(17, 165);
        this.holdRadioButton.Name = StringDecoder.Decode(-1375317188);
        this.holdRadioButton.Size = new System.Drawing.Size(203, 17);
        this.holdRadioButton.TabIndex = 7;
        this.holdRadioButton.TabStop = true;
        this.holdRadioButton.Text = StringDecoder.Decode(-1375317175);
        this.holdRadioButton.UseVisualStyleBackColor = true;
        this.holdRadioButton.CheckedChanged += new System.EventHandler(OnControlChanged);
        // 
        // rightClickGroupBox
        // 
        this.rightClickGroupBox.Controls.Add(this.cancelDistanceTrackBar);
        this.rightClickGroupBox.Controls.Add(this.holdTimeTrackBar);
        this.rightClickGroupBox.Controls.Add(this.cancelDistanceLabel);
        this.rightClickGroupBox.Controls.Add(this.tiltAngleTrackBar);
        this.rightClickGroupBox.Controls.Add(this.cancelDistanceValueLabel);
        this.rightClickGroupBox.Controls.Add(this.holdTimeLabel);
        this.rightClickGroupBox.Controls.Add(this.holdTimeValueLabel);
        this.rightClickGroupBox.Controls.Add(this.tiltAngleValueLabel);
        this.rightClickGroupBox.Controls.Add(this.tiltAngleLabel);
        this.rightClickGroupBox.Controls.Add(this.directionLabel);
        this.rightClickGroupBox.Controls.Add(this.directionComboBox);
        this.rightClickGroupBox.Controls.Add(this.noneRadioButton);
        this.rightClickGroupBox.Controls.Add(this.holdRadioButton);
        this.rightClickGroupBox.Controls.Add(this.tiltRadioButton);
        this.rightClickGroupBox.Location = new System.Drawing.Point(496, 17);
        this.rightClickGroupBox.Name = StringDecoder.Decode(-1375317148);
        this.rightClickGroupBox.Size = new System.Drawing.Size(474, 292);
        this.rightClickGroupBox.TabIndex = 16;
        this.rightClickGroupBox.TabStop = false;
        this.rightClickGroupBox.Text = StringDecoder.Decode(-1375317109);
        // 
        // cancelDistanceTrackBar
        // 
        this.cancelDistanceTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
        this.cancelDistanceTrackBar.LargeChange = 10;
        this.cancelDistanceTrackBar.Location = new System.Drawing.Point(122, 227);
        this.cancelDistanceTrackBar.Maximum = 200;
        this.cancelDistanceTrackBar.Minimum = 1;
        this.cancelDistanceTrackBar.Name = StringDecoder.Decode(-1375317104);
        this.cancelDistanceTrackBar.Size = new System.Drawing.Size(281, 45);
        this.cancelDistanceTrackBar.TabIndex = 12;
        this.cancelDistanceTrackBar.TickFrequency = 10;
        this.cancelDistanceTrackBar.Value = 50;
        this.cancelDistanceTrackBar.Scroll += new System.EventHandler(OnControlChanged);
        // 
        // holdTimeTrackBar
        // 
        this.holdTimeTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
        this.holdTimeTrackBar.LargeChange = 10;
        this.holdTimeTrackBar.Location = new System.Drawing.Point(122, 188);
        this.holdTimeTrackBar.Maximum = 200;
        this.holdTimeTrackBar.Minimum = 1;
        this.holdTimeTrackBar.Name = StringDecoder.Decode(-1375317061);
        this.holdTimeTrackBar.Size = new System.Drawing.Size(281, 45);
        this.holdTimeTrackBar.SmallChange = 25;
        this.holdTimeTrackBar.TabIndex = 9;
        this.holdTimeTrackBar.TickFrequency = 10;
        this.holdTimeTrackBar.Value = 30;
        this.holdTimeTrackBar.Scroll += new System.EventHandler(OnControlChanged);
        // 
        // cancelDistanceLabel
        // 
        this.cancelDistanceLabel.AutoSize = true;
        this.cancelDistanceLabel.Location = new System.Drawing.Point(36, 236);
        this.cancelDistanceLabel.Name = StringDecoder.Decode(-1375317052);
        this.cancelDistanceLabel.Size = new System.Drawing.Size(85, 13);
        this.cancelDistanceLabel.TabIndex = 11;
        this.cancelDistanceLabel.Text = StringDecoder.Decode(-1375317024);
        // 
        // tiltAngleTrackBar
        // 
        this.tiltAngleTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
        this.tiltAngleTrackBar.LargeChange = 50;
        this.tiltAngleTrackBar.Location = new System.Drawing.Point(122, 114);
        this.tiltAngleTrackBar.Maximum = 900;
        this.tiltAngleTrackBar.Minimum = 10;
        this.tiltAngleTrackBar.Name = StringDecoder.Decode(-1375317002);
        this.tiltAngleTrackBar.Size = new System.Drawing.Size(281, 45);
        this.tiltAngleTrackBar.SmallChange = 10;
        this.tiltAngleTrackBar.TabIndex = 5;
        this.tiltAngleTrackBar.TickFrequency = 50;
        this.tiltAngleTrackBar.Value = 50;
        this.tiltAngleTrackBar.Scroll += new System.EventHandler(OnControlChanged);
        // 
        // cancelDistanceValueLabel
        // 
        this.cancelDistanceValueLabel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        this.cancelDistanceValueLabel.AutoSize = true;
        this.cancelDistanceValueLabel.Location = new System.Drawing.Point(409, 236);
        this.cancelDistanceValueLabel.Name = StringDecoder.Decode(-1375318000);
        this.cancelDistanceValueLabel.Size = new System.Drawing.Size(21, 13);
        this.cancelDistanceValueLabel.TabIndex = 13;
        this.cancelDistanceValueLabel.Text = StringDecoder.Decode(-1375337804);
        // 
        // holdTimeLabel
        // 
        this.holdTimeLabel.AutoSize = true;
        this.holdTimeLabel.Location = new System.Drawing.Point(36, 197);
        this.holdTimeLabel.Name = StringDecoder.Decode(-1375317967);
        this.holdTimeLabel.Size = new System.Drawing.Size(76, 13);
        this.holdTimeLabel.TabIndex = 8;
        this.holdTimeLabel.Text = StringDecoder.Decode(-1375317925);
        // 
        // holdTimeValueLabel
        // 
        this.holdTimeValueLabel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        this.holdTimeValueLabel.AutoSize = true;
        this.holdTimeValueLabel.Location = new System.Drawing.Point(409, 197);
        this.holdTimeValueLabel.Name = StringDecoder.Decode(-1375317905);
        this.holdTimeValueLabel.Size = new System.Drawing.Size(38, 13);
        this.holdTimeValueLabel.TabIndex = 10;
        this.holdTimeValueLabel.Text = StringDecoder.Decode(-1375317874);
        // 
        // tiltAngleValueLabel
        // 
        this.tiltAngleValueLabel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        this.tiltAngleValueLabel.AutoSize = true;
        this.tiltAngleValueLabel.Location = new System.Drawing.Point(409, 123);
        this.tiltAngleValueLabel.Name = StringDecoder.Decode(-1375317861);
        this.tiltAngleValueLabel.Size = new System.Drawing.Size(17, 13);
        this.tiltAngleValueLabel.TabIndex = 6;
        this.tiltAngleValueLabel.Text = StringDecoder.Decode(-1375317851);
        // 
        // tiltAngleLabel
        // 
        this.tiltAngleLabel.AutoSize = true;
        this.tiltAngleLabel.Location = new System.Drawing.Point(36, 123);
        this.tiltAngleLabel.Name = StringDecoder.Decode(-1375317826);
        this.tiltAngleLabel.Size = new System.Drawing.Size(80, 13);
        this.tiltAngleLabel.TabIndex = 4;
        this.tiltAngleLabel.Text = StringDecoder.Decode(-1375317799);
        // 
        // directionLabel
        // 
        this.directionLabel.AutoSize = true;
        this.directionLabel.Location = new System.Drawing.Point(50, 90);
        this.directionLabel.Name = StringDecoder.Decode(-1375317778);
        this.directionLabel.Size = new System.Drawing.Size(66, 13);
        this.directionLabel.TabIndex = 2;
        this.directionLabel.Text = StringDecoder.Decode(-1375317771);
        // 
        // directionComboBox
        // 
        this.directionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.directionComboBox.FormattingEnabled = true;
        this.directionComboBox.Items.AddRange(new object[] {StringDecoder.Decode(-1375317734), StringDecoder.Decode(-1375317700), StringDecoder.Decode(-1375317695)});
        this.directionComboBox.Location = new System.Drawing.Point(122, 87);
        this.directionComboBox.Name = StringDecoder.Decode(-1375317653);
        this.directionComboBox.Size = new System.Drawing.Size(173, 21);
        this.directionComboBox.TabIndex = 3;
        this.directionComboBox.SelectedIndexChanged += new System.EventHandler(OnControlChanged);
        // 
        // clickDistanceGroupBox
        // 
        this.clickDistanceGroupBox.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right);
        this.clickDistanceGroupBox.Controls.Add(this.maxClickDistanceTrackBar);
        this.clickDistanceGroupBox.Controls.Add(this.minClickDistanceTrackBar);
        this.clickDistanceGroupBox.Controls.Add(this.maxClickDistanceLabel);
        this.clickDistanceGroupBox.Controls.Add(this.maxClickDistanceValueLabel);
        this.clickDistanceGroupBox.Controls.Add(this.minClickDistanceLabel);
        this.clickDistanceGroupBox.Controls.Add(this.minClickDistanceValueLabel);
        this.clickDistanceGroupBox.Location = new System.Drawing.Point(17, 328);
        this.clickDistanceGroupBox.Name = StringDecoder.Decode(-1375317647);
        this.clickDistanceGroupBox.Size = new System.Drawing.Size(953, 146);
        this.clickDistanceGroupBox.TabIndex = 17;
        this.clickDistanceGroupBox.TabStop = false;
        this.clickDistanceGroupBox.Text = StringDecoder.Decode(-1375317626);
        // 
        // maxClickDistanceTrackBar
        // 
        this.maxClickDistanceTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right);
        this.maxClickDistanceTrackBar.LargeChange = 10;
        this.maxClickDistanceTrackBar.Location = new System.Drawing.Point(509, 69);
        this.maxClickDistanceTrackBar.Maximum = 300;
        this.maxClickDistanceTrackBar.Minimum = 1;
        this.maxClickDistanceTrackBar.Name = StringDecoder.Decode(-1375317590);
        this.maxClickDistanceTrackBar.Size = new System.Drawing.Size(387, 45);
        this.maxClickDistanceTrackBar.TabIndex = 15;
        this.maxClickDistanceTrackBar.TickFrequency = 10;
        this.maxClickDistanceTrackBar.Value = 200;
        this.maxClickDistanceTrackBar.Scroll += new System.EventHandler(OnControlChanged);
        // 
        // minClickDistanceTrackBar
        // 
        this.minClickDistanceTrackBar.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right);
        this.minClickDistanceTrackBar.LargeChange = 10;
        this.minClickDistanceTrackBar.Location = new System.Drawing.Point(33, 69);
        this.minClickDistanceTrackBar.Maximum = 300;
        this.minClickDistanceTrackBar.Minimum = 1;
        this.minClickDistanceTrackBar.Name = StringDecoder.Decode(-1375317581);
        this.minClickDistanceTrackBar.Size = new System.Drawing.Size(391, 45);
        this.minClickDistanceTrackBar.TabIndex = 15;
        this.minClickDistanceTrackBar.TickFrequency = 10;
        this.minClickDistanceTrackBar.Value = 50;
        this.minClickDistanceTrackBar.Scroll += new System.EventHandler(OnControlChanged);
        // 
        // maxClickDistanceLabel
        // 
        this.maxClickDistanceLabel.AutoSize = true;
        this.maxClickDistanceLabel.Location = new System.Drawing.Point(493, 40);
        this.maxClickDistanceLabel.Name = StringDecoder.Decode(-1375317540);
        this.maxClickDistanceLabel.Size = new System.Drawing.Size(216, 13);
        this.maxClickDistanceLabel.TabIndex = 14;
        this.maxClickDistanceLabel.Text = StringDecoder.Decode(-1375317534);
        // 
        // maxClickDistanceValueLabel
        // 
        this.maxClickDistanceValueLabel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        this.maxClickDistanceValueLabel.AutoSize = true;
        this.maxClickDistanceValueLabel.Location = new System.Drawing.Point(905, 78);
        this.maxClickDistanceValueLabel.Name = StringDecoder.Decode(-1375316460);
        this.maxClickDistanceValueLabel.Size = new System.Drawing.Size(21, 13);
        this.maxClickDistanceValueLabel.TabIndex = 16;
        this.maxClickDistanceValueLabel.Text = StringDecoder.Decode(-1375337804);
        // 
        // minClickDistanceLabel
        // 
        this.minClickDistanceLabel.AutoSize = true;
        this.minClickDistanceLabel.Location = new System.Drawing.Point(17, 40);
        this.minClickDistanceLabel.Name = StringDecoder.Decode(-1375316429);
        this.minClickDistanceLabel.Size = new System.Drawing.Size(213, 13);
        this.minClickDistanceLabel.TabIndex = 14;
        this.minClickDistanceLabel.Text = StringDecoder.Decode(-1375316387);
        // 
        // minClickDistanceValueLabel
        // 
        this.minClickDistanceValueLabel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        this.minClickDistanceValueLabel.AutoSize = true;
        this.minClickDistanceValueLabel.Location = new System.Drawing.Point(430, 78);
        this.minClickDistanceValueLabel.Name = StringDecoder.Decode(-1375316337);
        this.minClickDistanceValueLabel.Size = new System.Drawing.Size(21, 13);
        this.minClickDistanceValueLabel.TabIndex = 16;
        this.minClickDistanceValueLabel.Text = StringDecoder.Decode(-1375337804);
        // 
        // SingleLedSettingsPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(1016, 559);
        this.Name = StringDecoder.Decode(-1375316306);
        this.Text = StringDecoder.Decode(-1375316268);
        ((System.ComponentModel.ISupportInitialize)this.SpeedTrackBar).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.SmoothingTrackBar).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.ScaleTrackBar).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.ThresholdTrackBar).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.RangeTrackBar).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.GripTrackBar).EndInit();
        this.pnlControls.ResumeLayout(false);
        this.pnlControls.PerformLayout();
        this.rightClickGroupBox.ResumeLayout(false);
        this.rightClickGroupBox.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)this.cancelDistanceTrackBar).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.holdTimeTrackBar).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.tiltAngleTrackBar).EndInit();
        this.clickDistanceGroupBox.ResumeLayout(false);
        this.clickDistanceGroupBox.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)this.maxClickDistanceTrackBar).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.minClickDistanceTrackBar).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    // returns the currently selected right-click gesture mode
    internal TiltHoldGesture.GestureMode GetMode()
    {
        // Hold is tested before Tilt. With neither checked, including the none button, None is
        // returned.
        if (holdRadioButton.Checked) {
            return TiltHoldGesture.GestureMode.Hold;
        }
        if (tiltRadioButton.Checked) {
            return TiltHoldGesture.GestureMode.Tilt;
        }
        return TiltHoldGesture.GestureMode.None;
    }
    // changes the currently selected right-click gesture mode to the indicated value
    internal void SetMode(TiltHoldGesture.GestureMode mode)
    {
        // None and any unlisted value fall to default. Checking one button clears the others in
        // the same group box, and its CheckedChanged reaches OnControlChanged, which updates the
        // enabled states.
        switch (mode) {
            default:
                noneRadioButton.Checked = true;
            break;

            case TiltHoldGesture.GestureMode.Hold:
                holdRadioButton.Checked = true;
            break;

            case TiltHoldGesture.GestureMode.Tilt:
                tiltRadioButton.Checked = true;
            break;
        }
    }
    // returns the currently selected tilt direction
    internal TiltHoldGesture.DirectionMode GetDirection()
    {
        // An index of -1 means nothing is selected, for example before SetDirection has run.
        if (directionComboBox.SelectedIndex == -1) {
            return TiltHoldGesture.DirectionMode.EitherDirection;
        }
        // The combo items must stay in the same order as the enum's numeric values 0..2.
        return (TiltHoldGesture.DirectionMode)directionComboBox.SelectedIndex;
    }
    // changes the currently selected tilt direction
    internal void SetDirection(TiltHoldGesture.DirectionMode direction)
    {
        // ComboBox throws ArgumentOutOfRangeException for an index below -1 or past the last item,
        // and -1 clears the selection.
        directionComboBox.SelectedIndex = (int)direction;
    }
    // writes the control values to the current controller
    protected override void ApplyChanges()
    {
        // The cast throws InvalidCastException if currentController is any other type.
        WiiMouseGlassesSingleLEDController controller = (WiiMouseGlassesSingleLEDController)currentController;
        controller.SetRightClickMode(GetMode());
        controller.SetRightClickTiltMode(GetDirection());
        // With the designer defaults, this sends tilt 50 → 5.0 degrees, hold 30 → 3.0 s, cancel 50
        // → 0.05, min 50 → 0.05 and max 200 → 0.2.
        controller.SetTiltAngleDegrees(tiltAngleTrackBar.Value / 10f);
        controller.SetHoldSeconds(holdTimeTrackBar.Value / 10f);
        controller.SetCancelDistance(cancelDistanceTrackBar.Value / 1000f);
        controller.SetMinDistClick(minClickDistanceTrackBar.Value / 1000f);
        controller.SetMaxDistClick(maxClickDistanceTrackBar.Value / 1000f);
        // The base call runs only after every controller setter.
        base.ApplyChanges();
    }
    // reads the control values from the current controller
    protected override void RefreshState()
    {
        WiiMouseGlassesSingleLEDController controller = (WiiMouseGlassesSingleLEDController)currentController;
        SetMode(controller.GetRightClickMode());
        SetDirection(controller.GetRightClickTiltMode());
        // Each bar holds the controller value scaled back up and rounded, and TrackBar.Value
        // throws if the result lies outside the bar's Minimum..Maximum. A tilt of 5.04 degrees
        // becomes 50; 95 degrees (950) would be past the 900 maximum.
        tiltAngleTrackBar.Value = (int)Math.Round(controller.GetTiltAngleDegrees() * 10f);
        holdTimeTrackBar.Value = (int)Math.Round(controller.GetHoldSeconds() * 10f);
        cancelDistanceTrackBar.Value = (int)Math.Round(controller.GetCancelDistance() * 1000f);
        minClickDistanceTrackBar.Value = (int)Math.Round(controller.GetMinDistClick() * 1000f);
        maxClickDistanceTrackBar.Value = (int)Math.Round(controller.GetMaxDistClick() * 1000f);
        // Setting Value in code does not raise Scroll, so OnControlChanged does not run; the
        // labels are refreshed here instead. The min/max ordering is not enforced here either.
        UpdateTiltDurationLabel();
        UpdateHoldDurationLabel();
        UpdateHoldFadeLabel();
        UpdateIntervalLabels();
        base.RefreshState();
    }
    // synchronizes the enabled-ness of settings-tool GUI elements to other settings-tool GUI elements
    protected void UpdateEnabledStates()
    {
        // The tilt controls follow the tilt button and the hold controls follow the hold button.
        // When none is checked, both sets are disabled.
        this.tiltAngleLabel.Enabled = this.tiltRadioButton.Checked;
        this.tiltAngleTrackBar.Enabled = this.tiltRadioButton.Checked;
        this.tiltAngleValueLabel.Enabled = this.tiltRadioButton.Checked;
        this.directionComboBox.Enabled = this.tiltRadioButton.Checked;
        this.directionLabel.Enabled = this.tiltRadioButton.Checked;
        this.holdTimeLabel.Enabled = this.holdRadioButton.Checked;
        this.holdTimeValueLabel.Enabled = this.holdRadioButton.Checked;
        this.holdTimeTrackBar.Enabled = this.holdRadioButton.Checked;
        this.cancelDistanceTrackBar.Enabled = this.holdRadioButton.Checked;
        this.cancelDistanceLabel.Enabled = this.holdRadioButton.Checked;
        this.cancelDistanceValueLabel.Enabled = this.holdRadioButton.Checked;
    }
    // updates the tilt angle label to reflect the state of the trackbar
    protected void UpdateTiltDurationLabel()
    {
        // The bar stores tenths, for example 123 → 12.3, before formatting and appending the
        // suffix.
        this.tiltAngleValueLabel.Text = (this.tiltAngleTrackBar.Value / 10f).ToString(StringDecoder.Decode(-1375316221)) + StringDecoder.Decode(-1375316195);
    }
    // updates the hold time label to reflect the state of the trackbar
    protected void UpdateHoldDurationLabel()
    {
        this.holdTimeValueLabel.Text = (this.holdTimeTrackBar.Value / 10f).ToString(StringDecoder.Decode(-1375316221)) + StringDecoder.Decode(-1375324029);
    }
    // updates the cancel distance label to reflect the state of the trackbar
    protected void UpdateHoldFadeLabel()
    {
        // The cancel bar value is divided by 10 here, for example 50 → 5.0.
        this.cancelDistanceValueLabel.Text = (this.cancelDistanceTrackBar.Value / 10f).ToString(StringDecoder.Decode(-1375316221)) + StringDecoder.Decode(-1375324001);
    }
    // updates the min/max click distance labels to reflect the state of the trackbars
    protected void UpdateIntervalLabels()
    {
        // Both click-distance labels also divide by 10 and use the same format and suffix.
        this.minClickDistanceValueLabel.Text = (this.minClickDistanceTrackBar.Value / 10f).ToString(StringDecoder.Decode(-1375316221)) + StringDecoder.Decode(-1375324001);
        this.maxClickDistanceValueLabel.Text = (this.maxClickDistanceTrackBar.Value / 10f).ToString(StringDecoder.Decode(-1375316221)) + StringDecoder.Decode(-1375324001);
    }
    // changes GUI/prefs to reflect user picking a new value
    protected void OnControlChanged(object sender, System.EventArgs e)
    {
        // CheckedChanged fires on the button losing its check as well as on the one gaining it.
        if (sender is System.Windows.Forms.RadioButton) {
            UpdateEnabledStates();
        }
        if (sender == tiltAngleTrackBar) {
            UpdateTiltDurationLabel();
        }
        else if (sender == holdTimeTrackBar) {
            UpdateHoldDurationLabel();
        }
        else if (sender == cancelDistanceTrackBar) {
            UpdateHoldFadeLabel();
        }
        else if (sender == minClickDistanceTrackBar || sender == maxClickDistanceTrackBar) {
            // Example: min moved to 120 while max is 100, so max becomes 120. If max is moved to
            // 40 with min at 50, min drops to 40.
            if (minClickDistanceTrackBar.Value > maxClickDistanceTrackBar.Value) {
                if (sender == minClickDistanceTrackBar) {
                    // This assignment does not raise Scroll, so the handler is not re-entered.
                    maxClickDistanceTrackBar.Value = minClickDistanceTrackBar.Value;
                }
                else {
                    minClickDistanceTrackBar.Value = maxClickDistanceTrackBar.Value;
                }
            }
            UpdateIntervalLabels();
        }
        // This runs after every change, whichever control sent it.
        UpdateButtons(true);
    }
}
