/*
 * A WinForms settings dialog for a sketch-pen controller. RefreshState copies the controller's
 * values into track bars, check boxes, radio buttons and a screen list, and ApplyChanges writes
 * them back. Every user edit goes through OnControlChanged, which updates the moved track bar's
 * value label, recomputes which press-and-hold controls are enabled, and calls
 * UpdateButtons(true). While a controller is attached, a timer polls the pen to show a colored
 * status line. Both calibration buttons first confirm any unapplied screen selection. Closing the
 * form while the pen is out of range offers calibration instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WiiMouseUtils;
using WiiMouseUtils.WiiMouseSketchPen;

internal sealed class SketchPenSettingsForm : ControllerDialog
{
    internal SketchPenSettingsForm()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Disposing components also releases statusTimer and helpTopicProvider, because both were
    /// created with it as their container.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Layout is suspended and the track bars are put in BeginInit first, then resumed at the end,
    /// so layout runs once after all properties are set. Track bar ranges are opacity 0–99, scale
    /// 0–500, threshold 0–100, keyboard 0–250 and drag 1–1000. ApplyChanges and RefreshState
    /// convert between these ranges and the controller's values. In the calibrate handler, if
    /// SetActive(true) returns false and the user answers Yes, simple calibration runs through
    /// simpleCalibrateButton.PerformClick.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        calibrateButton = new Button();
        screenListView = new ScreenListView();
        opacityLabel = new Label();
        opacityTrackBar = new TrackBar();
        appearanceHeaderLabel = new Label();
        screensHeaderLabel = new Label();
        calibrationOptionCheckBox = new CheckBox();
        statusTimer = new Timer(components);
        statusLabel = new Label();
        scaleLabel = new Label();
        scaleTrackBar = new TrackBar();
        scaleValueLabel = new Label();
        simpleCalibrateButton = new Button();
        appearancePanel = new RoundedPanel();
        thresholdLabel = new Label();
        thresholdTrackBar = new TrackBar();
        calibrationPanel = new RoundedPanel();
        calibrationHeaderLabel = new Label();
        screensPanel = new RoundedPanel();
        pressAndHoldPanel = new RoundedPanel();
        keyboardLabel = new Label();
        keyboardValueLabel = new Label();
        keyboardTrackBar = new TrackBar();
        showKeyboardRadioButton = new RadioButton();
        rightClickRadioButton = new RadioButton();
        dragOptionCheckBox = new CheckBox();
        dragLabel = new Label();
        dragValueLabel = new Label();
        dragTrackBar = new TrackBar();
        pressAndHoldCheckBox = new CheckBox();
        pressAndHoldHeaderLabel = new Label();
        splitContainer = new SplitContainer();
        calibrationHintLabel = new Label();
        helpTopicProvider = new HelpTopicProvider(components);
        pnlControls.SuspendLayout();
        ((ISupportInitialize)opacityTrackBar).BeginInit();
        ((ISupportInitialize)scaleTrackBar).BeginInit();
        appearancePanel.SuspendLayout();
        ((ISupportInitialize)thresholdTrackBar).BeginInit();
        calibrationPanel.SuspendLayout();
        screensPanel.SuspendLayout();
        pressAndHoldPanel.SuspendLayout();
        ((ISupportInitialize)keyboardTrackBar).BeginInit();
        ((ISupportInitialize)dragTrackBar).BeginInit();
        splitContainer.Panel1.SuspendLayout();
        splitContainer.Panel2.SuspendLayout();
        splitContainer.SuspendLayout();
        SuspendLayout();
        cancelButton.Location = new Point(570, 421);
        cancelButton.TabIndex = 3;
        helpTopicProvider.SetTopicName(cancelButton, null);
        applyButton.Location = new Point(12, 421);
        applyButton.TabIndex = 1;
        helpTopicProvider.SetTopicName(applyButton, null);
        testButton.Location = new Point(93, 421);
        testButton.TabIndex = 2;
        helpTopicProvider.SetTopicName(testButton, null);
        okButton.Location = new Point(732, 421);
        okButton.TabIndex = 5;
        helpTopicProvider.SetTopicName(okButton, null);
        resetDefaultsButton.Location = new Point(651, 421);
        resetDefaultsButton.TabIndex = 4;
        helpTopicProvider.SetTopicName(resetDefaultsButton, null);
        pnlControls.Controls.Add(splitContainer);
        pnlControls.Size = new Size(797, 382);
        pnlControls.TabIndex = 0;
        helpTopicProvider.SetTopicName(pnlControls, null);
        calibrateButton.Location = new Point(15, 13);
        calibrateButton.Name = StringDecoder.Decode(-1375324296);
        calibrateButton.Size = new Size(108, 23);
        calibrateButton.TabIndex = 0;
        calibrateButton.Text = StringDecoder.Decode(-1375324285);
        helpTopicProvider.SetTopicName(calibrateButton, null);
        calibrateButton.UseVisualStyleBackColor = true;
        calibrateButton.Click += delegate (object sender, EventArgs e)
        {
            if (ConfirmScreens() && !((WiiMouseSketchPenController)GetController()).SetActive(true) && MessageBox.Show(StringDecoder.Decode(-1375323722), StringDecoder.Decode(-1375322578), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                simpleCalibrateButton.PerformClick();
            }
        };
        screenListView.Dock = DockStyle.Fill;
        screenListView.Location = new Point(8, 8);
        screenListView.Name = StringDecoder.Decode(-1375324244);
        screenListView.Screens = new int[0];
        screenListView.Size = new Size(349, 148);
        screenListView.TabIndex = 0;
        helpTopicProvider.SetTopicName(screenListView, null);
        screenListView.UseCompatibleStateImageBehavior = false;
        screenListView.ScreensChanged += OnControlChanged;
        opacityLabel.AutoSize = true;
        opacityLabel.Location = new Point(42, 69);
        opacityLabel.Name = StringDecoder.Decode(-1375328294);
        opacityLabel.Size = new Size(57, 13);
        opacityLabel.TabIndex = 3;
        opacityLabel.Text = StringDecoder.Decode(-1375328275);
        helpTopicProvider.SetTopicName(opacityLabel, null);
        opacityTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        opacityTrackBar.AutoSize = false;
        opacityTrackBar.Location = new Point(105, 60);
        opacityTrackBar.Maximum = 99;
        opacityTrackBar.Name = StringDecoder.Decode(-1375328390);
        opacityTrackBar.Size = new Size(254, 35);
        opacityTrackBar.TabIndex = 4;
        opacityTrackBar.TickFrequency = 5;
        helpTopicProvider.SetTopicName(opacityTrackBar, null);
        opacityTrackBar.Value = 99;
        opacityTrackBar.Scroll += OnControlChanged;
        appearanceHeaderLabel.AutoSize = true;
        appearanceHeaderLabel.Location = new Point(6, 202);
        appearanceHeaderLabel.Name = StringDecoder.Decode(-1375324228);
        appearanceHeaderLabel.Size = new Size(63, 13);
        appearanceHeaderLabel.TabIndex = 2;
        appearanceHeaderLabel.Text = StringDecoder.Decode(-1375324215);
        helpTopicProvider.SetTopicName(appearanceHeaderLabel, null);
        screensHeaderLabel.AutoSize = true;
        screensHeaderLabel.Location = new Point(6, 7);
        screensHeaderLabel.Name = StringDecoder.Decode(-1375324198);
        screensHeaderLabel.Size = new Size(92, 13);
        screensHeaderLabel.TabIndex = 0;
        screensHeaderLabel.Text = StringDecoder.Decode(-1375324181);
        helpTopicProvider.SetTopicName(screensHeaderLabel, null);
        calibrationOptionCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        calibrationOptionCheckBox.AutoSize = true;
        calibrationOptionCheckBox.Location = new Point(41, 42);
        calibrationOptionCheckBox.Name = StringDecoder.Decode(-1375324173);
        calibrationOptionCheckBox.Size = new Size(318, 17);
        calibrationOptionCheckBox.TabIndex = 3;
        calibrationOptionCheckBox.Text = StringDecoder.Decode(-1375325159);
        helpTopicProvider.SetTopicName(calibrationOptionCheckBox, null);
        calibrationOptionCheckBox.UseVisualStyleBackColor = true;
        calibrationOptionCheckBox.Click += OnControlChanged;
        statusTimer.Tick += delegate (object sender, EventArgs e)
        {
            if (((WiiMouseSketchPenController)GetController()).IsPenDown())
            {
                statusLabel.ForeColor = SystemColors.ControlText;
                statusLabel.Text = StringDecoder.Decode(-1375322420);
                return;
            }
            if (((WiiMouseSketchPenController)GetController()).IsOutOfRange())
            {
                statusLabel.ForeColor = Color.Red;
                statusLabel.Text = StringDecoder.Decode(-1375322387);
                return;
            }
            statusLabel.ForeColor = Color.Green;
            statusLabel.Text = StringDecoder.Decode(-1375322350);
        };
        statusLabel.ForeColor = Color.Red;
        statusLabel.Location = new Point(11, 63);
        statusLabel.Name = StringDecoder.Decode(-1375325089);
        statusLabel.Size = new Size(346, 30);
        statusLabel.TabIndex = 2;
        statusLabel.Text = StringDecoder.Decode(-1375325063);
        statusLabel.TextAlign = ContentAlignment.MiddleCenter;
        helpTopicProvider.SetTopicName(statusLabel, null);
        scaleLabel.AutoSize = true;
        scaleLabel.Location = new Point(7, 23);
        scaleLabel.Name = StringDecoder.Decode(-1375325048);
        scaleLabel.Size = new Size(92, 13);
        scaleLabel.TabIndex = 0;
        scaleLabel.Text = StringDecoder.Decode(-1375325040);
        helpTopicProvider.SetTopicName(scaleLabel, null);
        scaleTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        scaleTrackBar.AutoSize = false;
        scaleTrackBar.LargeChange = 40;
        scaleTrackBar.Location = new Point(105, 13);
        scaleTrackBar.Maximum = 500;
        scaleTrackBar.Name = StringDecoder.Decode(-1375325017);
        scaleTrackBar.Size = new Size(192, 35);
        scaleTrackBar.SmallChange = 10;
        scaleTrackBar.TabIndex = 1;
        scaleTrackBar.TickFrequency = 20;
        helpTopicProvider.SetTopicName(scaleTrackBar, null);
        scaleTrackBar.Value = 99;
        scaleTrackBar.Scroll += OnControlChanged;
        scaleValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        scaleValueLabel.AutoSize = true;
        scaleValueLabel.Location = new Point(300, 23);
        scaleValueLabel.Name = StringDecoder.Decode(-1375324978);
        scaleValueLabel.Size = new Size(59, 13);
        scaleValueLabel.TabIndex = 2;
        scaleValueLabel.Text = StringDecoder.Decode(-1375324949);
        helpTopicProvider.SetTopicName(scaleValueLabel, null);
        simpleCalibrateButton.Location = new Point(129, 13);
        simpleCalibrateButton.Name = StringDecoder.Decode(-1375324932);
        simpleCalibrateButton.Size = new Size(86, 23);
        simpleCalibrateButton.TabIndex = 1;
        simpleCalibrateButton.Text = StringDecoder.Decode(-1375324926);
        helpTopicProvider.SetTopicName(simpleCalibrateButton, null);
        simpleCalibrateButton.UseVisualStyleBackColor = true;
        simpleCalibrateButton.Click += OnSimpleCalibrateClick;
        appearancePanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        appearancePanel.BackColor = SystemColors.ControlLight;
        appearancePanel.Controls.Add(thresholdLabel);
        appearancePanel.Controls.Add(thresholdTrackBar);
        appearancePanel.Controls.Add(scaleLabel);
        appearancePanel.Controls.Add(scaleValueLabel);
        appearancePanel.Controls.Add(scaleTrackBar);
        appearancePanel.Controls.Add(opacityTrackBar);
        appearancePanel.Controls.Add(opacityLabel);
        appearancePanel.Location = new Point(18, 218);
        appearancePanel.Name = StringDecoder.Decode(-1375324906);
        appearancePanel.Size = new Size(365, 151);
        appearancePanel.TabIndex = 3;
        helpTopicProvider.SetTopicName(appearancePanel, null);
        thresholdLabel.AutoSize = true;
        thresholdLabel.Location = new Point(46, 110);
        thresholdLabel.Name = StringDecoder.Decode(-1375327387);
        thresholdLabel.Size = new Size(54, 13);
        thresholdLabel.TabIndex = 5;
        thresholdLabel.Text = StringDecoder.Decode(-1375327351);
        helpTopicProvider.SetTopicName(thresholdLabel, null);
        thresholdTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        thresholdTrackBar.AutoSize = false;
        thresholdTrackBar.Location = new Point(105, 105);
        thresholdTrackBar.Maximum = 100;
        thresholdTrackBar.Name = StringDecoder.Decode(-1375328259);
        thresholdTrackBar.Size = new Size(254, 35);
        thresholdTrackBar.TabIndex = 6;
        thresholdTrackBar.TickFrequency = 5;
        helpTopicProvider.SetTopicName(thresholdTrackBar, null);
        thresholdTrackBar.Value = 10;
        thresholdTrackBar.Scroll += OnControlChanged;
        calibrationPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        calibrationPanel.BackColor = SystemColors.ControlLight;
        calibrationPanel.Controls.Add(simpleCalibrateButton);
        calibrationPanel.Controls.Add(calibrateButton);
        calibrationPanel.Controls.Add(statusLabel);
        calibrationPanel.Controls.Add(calibrationOptionCheckBox);
        calibrationPanel.Location = new Point(21, 266);
        calibrationPanel.Name = StringDecoder.Decode(-1375324871);
        calibrationPanel.Size = new Size(366, 103);
        calibrationPanel.TabIndex = 7;
        helpTopicProvider.SetTopicName(calibrationPanel, null);
        calibrationHeaderLabel.AutoSize = true;
        calibrationHeaderLabel.Location = new Point(7, 250);
        calibrationHeaderLabel.Name = StringDecoder.Decode(-1375324851);
        calibrationHeaderLabel.Size = new Size(56, 13);
        calibrationHeaderLabel.TabIndex = 6;
        calibrationHeaderLabel.Text = StringDecoder.Decode(-1375324846);
        helpTopicProvider.SetTopicName(calibrationHeaderLabel, null);
        screensPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        screensPanel.BackColor = SystemColors.ControlLight;
        screensPanel.Controls.Add(screenListView);
        screensPanel.Location = new Point(18, 23);
        screensPanel.Name = StringDecoder.Decode(-1375324828);
        screensPanel.Padding = new Padding(8);
        screensPanel.Size = new Size(365, 164);
        screensPanel.TabIndex = 1;
        helpTopicProvider.SetTopicName(screensPanel, null);
        pressAndHoldPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        pressAndHoldPanel.BackColor = SystemColors.ControlLight;
        pressAndHoldPanel.Controls.Add(keyboardLabel);
        pressAndHoldPanel.Controls.Add(keyboardValueLabel);
        pressAndHoldPanel.Controls.Add(keyboardTrackBar);
        pressAndHoldPanel.Controls.Add(showKeyboardRadioButton);
        pressAndHoldPanel.Controls.Add(rightClickRadioButton);
        pressAndHoldPanel.Controls.Add(dragOptionCheckBox);
        pressAndHoldPanel.Controls.Add(dragLabel);
        pressAndHoldPanel.Controls.Add(dragValueLabel);
        pressAndHoldPanel.Controls.Add(dragTrackBar);
        pressAndHoldPanel.Controls.Add(pressAndHoldCheckBox);
        pressAndHoldPanel.Location = new Point(21, 23);
        pressAndHoldPanel.Name = StringDecoder.Decode(-1375324811);
        pressAndHoldPanel.Size = new Size(366, 216);
        pressAndHoldPanel.TabIndex = 5;
        helpTopicProvider.SetTopicName(pressAndHoldPanel, null);
        keyboardLabel.Location = new Point(31, 171);
        keyboardLabel.Name = StringDecoder.Decode(-1375324794);
        keyboardLabel.Size = new Size(92, 31);
        keyboardLabel.TabIndex = 6;
        keyboardLabel.Text = StringDecoder.Decode(-1375324762);
        keyboardLabel.TextAlign = ContentAlignment.MiddleRight;
        helpTopicProvider.SetTopicName(keyboardLabel, null);
        keyboardValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        keyboardValueLabel.AutoSize = true;
        keyboardValueLabel.Location = new Point(300, 181);
        keyboardValueLabel.Name = StringDecoder.Decode(-1375324709);
        keyboardValueLabel.Size = new Size(59, 13);
        keyboardValueLabel.TabIndex = 8;
        keyboardValueLabel.Text = StringDecoder.Decode(-1375324949);
        helpTopicProvider.SetTopicName(keyboardValueLabel, null);
        keyboardTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        keyboardTrackBar.AutoSize = false;
        keyboardTrackBar.LargeChange = 40;
        keyboardTrackBar.Location = new Point(129, 171);
        keyboardTrackBar.Maximum = 250;
        keyboardTrackBar.Name = StringDecoder.Decode(-1375324688);
        keyboardTrackBar.Size = new Size(169, 35);
        keyboardTrackBar.SmallChange = 10;
        keyboardTrackBar.TabIndex = 7;
        keyboardTrackBar.TickFrequency = 10;
        helpTopicProvider.SetTopicName(keyboardTrackBar, null);
        keyboardTrackBar.Value = 99;
        keyboardTrackBar.Scroll += OnControlChanged;
        showKeyboardRadioButton.AutoSize = true;
        showKeyboardRadioButton.Location = new Point(30, 143);
        showKeyboardRadioButton.Name = StringDecoder.Decode(-1375323617);
        showKeyboardRadioButton.Size = new Size(165, 17);
        showKeyboardRadioButton.TabIndex = 5;
        showKeyboardRadioButton.TabStop = true;
        showKeyboardRadioButton.Text = StringDecoder.Decode(-1375323589);
        helpTopicProvider.SetTopicName(showKeyboardRadioButton, null);
        showKeyboardRadioButton.UseVisualStyleBackColor = true;
        showKeyboardRadioButton.Click += OnControlChanged;
        rightClickRadioButton.AutoSize = true;
        rightClickRadioButton.Location = new Point(30, 39);
        rightClickRadioButton.Name = StringDecoder.Decode(-1375323554);
        rightClickRadioButton.Size = new Size(119, 17);
        rightClickRadioButton.TabIndex = 5;
        rightClickRadioButton.TabStop = true;
        rightClickRadioButton.Text = StringDecoder.Decode(-1375323524);
        helpTopicProvider.SetTopicName(rightClickRadioButton, null);
        rightClickRadioButton.UseVisualStyleBackColor = true;
        rightClickRadioButton.Click += OnControlChanged;
        dragOptionCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        dragOptionCheckBox.AutoSize = true;
        dragOptionCheckBox.Location = new Point(58, 105);
        dragOptionCheckBox.Name = StringDecoder.Decode(-1375323515);
        dragOptionCheckBox.Size = new Size(214, 17);
        dragOptionCheckBox.TabIndex = 4;
        dragOptionCheckBox.Text = StringDecoder.Decode(-1375323464);
        helpTopicProvider.SetTopicName(dragOptionCheckBox, null);
        dragOptionCheckBox.UseVisualStyleBackColor = true;
        dragOptionCheckBox.Click += OnControlChanged;
        dragLabel.AutoSize = true;
        dragLabel.Location = new Point(55, 69);
        dragLabel.Name = StringDecoder.Decode(-1375323413);
        dragLabel.Size = new Size(93, 13);
        dragLabel.TabIndex = 1;
        dragLabel.Text = StringDecoder.Decode(-1375323401);
        helpTopicProvider.SetTopicName(dragLabel, null);
        dragValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        dragValueLabel.AutoSize = true;
        dragValueLabel.Location = new Point(323, 74);
        dragValueLabel.Name = StringDecoder.Decode(-1375323362);
        dragValueLabel.Size = new Size(36, 13);
        dragValueLabel.TabIndex = 3;
        dragValueLabel.Text = StringDecoder.Decode(-1375323329);
        helpTopicProvider.SetTopicName(dragValueLabel, null);
        dragTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        dragTrackBar.AutoSize = false;
        dragTrackBar.LargeChange = 100;
        dragTrackBar.Location = new Point(154, 64);
        dragTrackBar.Maximum = 1000;
        dragTrackBar.Minimum = 1;
        dragTrackBar.Name = StringDecoder.Decode(-1375323317);
        dragTrackBar.Size = new Size(168, 35);
        dragTrackBar.SmallChange = 50;
        dragTrackBar.TabIndex = 2;
        dragTrackBar.TickFrequency = 50;
        helpTopicProvider.SetTopicName(dragTrackBar, null);
        dragTrackBar.Value = 99;
        dragTrackBar.Scroll += OnControlChanged;
        pressAndHoldCheckBox.AutoSize = true;
        pressAndHoldCheckBox.Location = new Point(13, 13);
        pressAndHoldCheckBox.Name = StringDecoder.Decode(-1375323306);
        pressAndHoldCheckBox.Size = new Size(223, 17);
        pressAndHoldCheckBox.TabIndex = 0;
        pressAndHoldCheckBox.Text = StringDecoder.Decode(-1375323280);
        helpTopicProvider.SetTopicName(pressAndHoldCheckBox, null);
        pressAndHoldCheckBox.UseVisualStyleBackColor = true;
        pressAndHoldCheckBox.Click += OnControlChanged;
        pressAndHoldHeaderLabel.AutoSize = true;
        pressAndHoldHeaderLabel.Location = new Point(7, 7);
        pressAndHoldHeaderLabel.Name = StringDecoder.Decode(-1375323218);
        pressAndHoldHeaderLabel.Size = new Size(75, 13);
        pressAndHoldHeaderLabel.TabIndex = 4;
        pressAndHoldHeaderLabel.Text = StringDecoder.Decode(-1375323201);
        helpTopicProvider.SetTopicName(pressAndHoldHeaderLabel, null);
        splitContainer.Dock = DockStyle.Fill;
        splitContainer.Location = new Point(0, 0);
        splitContainer.Name = StringDecoder.Decode(-1375323198);
        splitContainer.Panel1.Controls.Add(appearanceHeaderLabel);
        splitContainer.Panel1.Controls.Add(appearancePanel);
        splitContainer.Panel1.Controls.Add(screensHeaderLabel);
        splitContainer.Panel1.Controls.Add(screensPanel);
        helpTopicProvider.SetTopicName(splitContainer.Panel1, null);
        splitContainer.Panel2.Controls.Add(calibrationHintLabel);
        splitContainer.Panel2.Controls.Add(calibrationHeaderLabel);
        splitContainer.Panel2.Controls.Add(pressAndHoldHeaderLabel);
        splitContainer.Panel2.Controls.Add(calibrationPanel);
        splitContainer.Panel2.Controls.Add(pressAndHoldPanel);
        helpTopicProvider.SetTopicName(splitContainer.Panel2, null);
        splitContainer.Size = new Size(797, 382);
        splitContainer.SplitterDistance = 393;
        splitContainer.TabIndex = 8;
        helpTopicProvider.SetTopicName(splitContainer, null);
        calibrationHintLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        calibrationHintLabel.AutoSize = true;
        calibrationHintLabel.Location = new Point(119, 250);
        calibrationHintLabel.Name = StringDecoder.Decode(-1375323169);
        calibrationHintLabel.Size = new Size(268, 13);
        calibrationHintLabel.TabIndex = 8;
        calibrationHintLabel.Text = StringDecoder.Decode(-1375323162);
        calibrationHintLabel.TextAlign = ContentAlignment.TopRight;
        helpTopicProvider.SetTopicName(calibrationHintLabel, null);
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(819, 456);
        Name = StringDecoder.Decode(-1375324122);
        Text = StringDecoder.Decode(-1375324078);
        helpTopicProvider.SetTopicName(this, StringDecoder.Decode(-1375324122));
        pnlControls.ResumeLayout(false);
        ((ISupportInitialize)opacityTrackBar).EndInit();
        ((ISupportInitialize)scaleTrackBar).EndInit();
        appearancePanel.ResumeLayout(false);
        appearancePanel.PerformLayout();
        ((ISupportInitialize)thresholdTrackBar).EndInit();
        calibrationPanel.ResumeLayout(false);
        calibrationPanel.PerformLayout();
        screensPanel.ResumeLayout(false);
        pressAndHoldPanel.ResumeLayout(false);
        pressAndHoldPanel.PerformLayout();
        ((ISupportInitialize)keyboardTrackBar).EndInit();
        ((ISupportInitialize)dragTrackBar).EndInit();
        splitContainer.Panel1.ResumeLayout(false);
        splitContainer.Panel1.PerformLayout();
        splitContainer.Panel2.ResumeLayout(false);
        splitContainer.Panel2.PerformLayout();
        splitContainer.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    private bool SameScreens(int[] first, int[] second)
    {
        // Compares the two arrays as sets, so order and duplicates are ignored; for example
        // {1,2,2} and {2,1} count as the same.
        return first.Except(second).Count() == 0 && second.Except(first).Count() == 0;
    }

    protected void UpdateScaleLabel()
    {
        // The raw track bar value is divided by 1000 for display, so 250 is formatted from 0.25.
        // The controller itself receives the raw value.
        scaleValueLabel.Text = (scaleTrackBar.Value / 1000f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324029);
    }

    protected void UpdateKeyboardLabel()
    {
        keyboardValueLabel.Text = (keyboardTrackBar.Value / 1000f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324029);
    }

    protected void UpdateDragLabel()
    {
        // Uses the same divide-by-1000 rule as the other two labels but appends a different
        // suffix.
        dragValueLabel.Text = (dragTrackBar.Value / 1000f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324001);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Closing by the user while IsOutOfRange() is true offers calibration instead of closing; the
        // GetController() null check keeps a detached form closable.
        if (e.CloseReason == CloseReason.UserClosing && GetController() != null && ((WiiMouseSketchPenController)GetController()).IsOutOfRange() && MessageBox.Show(StringDecoder.Decode(-1375324009), StringDecoder.Decode(-1375323948), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            e.Cancel = true;
            calibrateButton.PerformClick();
        }
        // The base handler is still called when closing was cancelled, so it sees e.Cancel already
        // set.
        base.OnFormClosing(e);
    }

    protected void OnControlChanged(object sender, EventArgs e)
    {
        // Only track bar senders refresh a value label; check boxes, radio buttons and the screen
        // list skip straight to the shared updates below.
        if (sender == scaleTrackBar)
        {
            UpdateScaleLabel();
        }

        if (sender == keyboardTrackBar)
        {
            UpdateKeyboardLabel();
        }

        if (sender == dragTrackBar)
        {
            UpdateDragLabel();
        }

        UpdateEnabledStates();
        UpdateButtons(true);
    }

    protected void UpdateEnabledStates()
    {
        // The press-and-hold check box gates both groups. For example, checked with RightClick
        // selected enables the drag controls and disables the keyboard controls; unchecked
        // disables all of them.
        bool enabled = pressAndHoldCheckBox.Checked;
        showKeyboardRadioButton.Enabled = enabled;
        rightClickRadioButton.Enabled = enabled;
        dragLabel.Enabled = (enabled && rightClickRadioButton.Checked);
        dragValueLabel.Enabled = (enabled && rightClickRadioButton.Checked);
        dragTrackBar.Enabled = (enabled && rightClickRadioButton.Checked);
        dragOptionCheckBox.Enabled = (enabled && rightClickRadioButton.Checked);
        keyboardLabel.Enabled = (enabled && showKeyboardRadioButton.Checked);
        keyboardValueLabel.Enabled = (enabled && showKeyboardRadioButton.Checked);
        keyboardTrackBar.Enabled = (enabled && showKeyboardRadioButton.Checked);
    }

    protected override void AttachController(WiiMouseBaseController controller)
    {
        base.AttachController(controller);
        // The timer starts only after the base attach and stops before the base detach, so its
        // ticks run only while a controller is attached.
        statusTimer.Enabled = true;
    }

    protected override void DetachController(WiiMouseBaseController controller)
    {
        statusTimer.Enabled = false;
        base.DetachController(controller);
    }

    protected override void ApplyChanges()
    {
        // Opacity is divided by 100 (99 becomes 0.99), and threshold and drag are divided by 1000
        // (10 becomes 0.01). Scale and keyboard are passed unchanged.
        WiiMouseSketchPenController wiiMouseSketchPenController = (WiiMouseSketchPenController)currentController;
        wiiMouseSketchPenController.SetButtonMap(screenListView.Screens);
        wiiMouseSketchPenController.SetSmoothing(opacityTrackBar.Value / 100f);
        wiiMouseSketchPenController.SetAutoCalibrate(calibrationOptionCheckBox.Checked);
        wiiMouseSketchPenController.SetLedLostTimeout(scaleTrackBar.Value);
        wiiMouseSketchPenController.SetKeyboardLedLostTimeout(keyboardTrackBar.Value);
        wiiMouseSketchPenController.SetJitterStop(thresholdTrackBar.Value / 1000f);
        wiiMouseSketchPenController.SetDualLedRightClickMinDistance(dragTrackBar.Value / 1000f);
        wiiMouseSketchPenController.SetDualLedRightClick(pressAndHoldCheckBox.Checked);
        wiiMouseSketchPenController.SetAllowRightToLeft(dragOptionCheckBox.Checked);
        wiiMouseSketchPenController.SetDualLedMode(rightClickRadioButton.Checked ? WiiMouseSketchPenController.PenButtonMode.RightClick : WiiMouseSketchPenController.PenButtonMode.ShowKeyboard);
        base.ApplyChanges();
    }

    protected override void RefreshState()
    {
        WiiMouseSketchPenController wiiMouseSketchPenController = (WiiMouseSketchPenController)currentController;
        screenListView.Screens = wiiMouseSketchPenController.GetButtonMap();
        // Rounding undoes the scaling in ApplyChanges without float truncation. A TrackBar throws
        // if Value falls outside Minimum..Maximum, so a drag distance below 0.0005 rounds to 0 and
        // fails against Minimum 1.
        opacityTrackBar.Value = (int)Math.Round(wiiMouseSketchPenController.GetSmoothing() * 100f);
        calibrationOptionCheckBox.Checked = wiiMouseSketchPenController.GetAutoCalibrate();
        scaleTrackBar.Value = wiiMouseSketchPenController.GetLedLostTimeout();
        keyboardTrackBar.Value = wiiMouseSketchPenController.GetKeyboardLedLostTimeout();
        thresholdTrackBar.Value = (int)Math.Round(wiiMouseSketchPenController.GetJitterStop() * 1000.0);
        dragTrackBar.Value = (int)Math.Round(wiiMouseSketchPenController.GetDualLedRightClickMinDistance() * 1000f);
        pressAndHoldCheckBox.Checked = wiiMouseSketchPenController.GetDualLedRightClick();
        dragOptionCheckBox.Checked = wiiMouseSketchPenController.GetAllowRightToLeft();
        // Each radio button is set separately, so a mode that is neither value leaves both
        // unchecked.
        rightClickRadioButton.Checked = (wiiMouseSketchPenController.GetDualLedMode() == WiiMouseSketchPenController.PenButtonMode.RightClick);
        showKeyboardRadioButton.Checked = (wiiMouseSketchPenController.GetDualLedMode() == WiiMouseSketchPenController.PenButtonMode.ShowKeyboard);
        // Setting Value or Checked in code raises neither Scroll nor Click, so OnControlChanged
        // does not run here. The labels and enabled states must be refreshed explicitly.
        UpdateScaleLabel();
        UpdateDragLabel();
        UpdateKeyboardLabel();
        UpdateEnabledStates();
        base.RefreshState();
    }

    protected bool ConfirmScreens()
    {
        // Differing screens prompt the user. No aborts calibration; Yes runs the test button's
        // click handling and then returns true.
        if (!SameScreens(((WiiMouseSketchPenController)currentController).GetButtonMap(), screenListView.Screens))
        {
            if (MessageBox.Show(StringDecoder.Decode(-1375323905), StringDecoder.Decode(-1375323735), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return false;
            }

            testButton.PerformClick();
        }

        return true;
    }

    private void OnSimpleCalibrateClick(object sender, EventArgs e)
    {
        // SetActive(false) is the simple calibration; a false result means it could not start.
        if (ConfirmScreens() && !((WiiMouseSketchPenController)GetController()).SetActive(false))
        {
            MessageBox.Show(StringDecoder.Decode(-1375322535), StringDecoder.Decode(-1375322462), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// This container is the owner that Dispose releases.
    /// </summary>
    private IContainer components;
    private Button calibrateButton;
    private ScreenListView screenListView;
    protected Label opacityLabel;
    protected TrackBar opacityTrackBar;
    private Label appearanceHeaderLabel;
    private Label screensHeaderLabel;
    private CheckBox calibrationOptionCheckBox;
    /// <summary>
    /// This timer is enabled only between AttachController and DetachController.
    /// </summary>
    private Timer statusTimer;
    private Label statusLabel;
    protected Label scaleLabel;
    protected TrackBar scaleTrackBar;
    private Label scaleValueLabel;
    private Button simpleCalibrateButton;
    private RoundedPanel appearancePanel;
    private RoundedPanel calibrationPanel;
    protected Label thresholdLabel;
    protected TrackBar thresholdTrackBar;
    private RoundedPanel screensPanel;
    private Label calibrationHeaderLabel;
    private Label pressAndHoldHeaderLabel;
    private RoundedPanel pressAndHoldPanel;
    protected Label dragLabel;
    private Label dragValueLabel;
    protected TrackBar dragTrackBar;
    private CheckBox pressAndHoldCheckBox;
    private SplitContainer splitContainer;
    private CheckBox dragOptionCheckBox;
    private RadioButton showKeyboardRadioButton;
    private RadioButton rightClickRadioButton;
    protected Label keyboardLabel;
    private Label keyboardValueLabel;
    protected TrackBar keyboardTrackBar;
    private Label calibrationHintLabel;
    private HelpTopicProvider helpTopicProvider;
}
