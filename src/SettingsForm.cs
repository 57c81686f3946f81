/*
 * Settings dialog for a pointer controller. RefreshState copies the attached controller's values
 * into two panels of trackbars and check boxes, and ApplyChanges writes them back through
 * WiiMousePointerBaseController setters, adding the Motion Plus setters when the controller is a
 * WiiMouseMPPointerController. Every control change goes to OnSettingChanged, which refreshes the
 * value labels and calls UpdateButtons(true). Refresh and apply both read currentController, so a
 * controller must be attached first. The Motion Plus scale uses a split mapping between trackbar
 * and float, in GetScale and SetScale.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WiiMouseUtils;
using WiiMouseUtils.WiiMouseMPPointer;

internal sealed class SettingsForm : ControllerDialog
{
	/// <summary>
	/// Owns the ToolTip so that Dispose releases it.
	/// </summary>
	private IContainer components;

	private ToolTip toolTip;

	protected Label PointerSpeedLabel;

	protected TrackBar PointerSpeedTrack;

	protected CheckBox SmoothingCheck;

	protected Label SmoothingLabel;

	protected TrackBar SmoothingTrack;

	protected CheckBox RelativeCheck;

	protected Label DeadzoneLabel;

	protected TrackBar DeadzoneTrack;

	protected Label SensorLevelLabel;

	protected TrackBar SensorLevelTrack;

	protected CheckBox HoldToAimCheck;

	protected Label ScreenLabel;

	private ScreenComboBox screenCombo;

	private CheckBox horizontalScrollCheck;

	private CheckBox verticalScrollCheck;

	protected Label HorizontalValueLabel;

	protected Label HorizontalSensitivityLabel;

	protected TrackBar HorizontalSensitivityTrack;

	protected Label VerticalValueLabel;

	protected Label VerticalSensitivityLabel;

	protected TrackBar VerticalSensitivityTrack;

	protected Label ScrollValueLabel;

	protected Label ScrollSpeedLabel;

	protected TrackBar ScrollSpeedTrack;

	protected Label ScaleValueLabel;

	protected Label ScaleTrackLabel;

	/// <summary>
	/// Range 0–100; the default 50 maps to a scale of 1 through GetScale.
	/// </summary>
	protected TrackBar ScaleTrack;

	private Button resetScaleButton;

	private Label builtInMotionPlusLabel;

	protected Label ScaleLabel;

	private CheckBox latchCheck;

	private Panel pointerPanel;

	private Panel screenPanel;

	private BevelPanel verticalSeparator;

	private BevelPanel horizontalSeparator;

	internal SettingsForm()
	{
		InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Layout is suspended until every control is positioned and added. The track ranges set here
	/// bound what RefreshState may assign: SensorLevelTrack is 1–255, so its value fits the byte
	/// cast in ApplyChanges.
	/// </summary>
	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		PointerSpeedTrack = new TrackBar();
		PointerSpeedLabel = new Label();
		SmoothingCheck = new CheckBox();
		SmoothingTrack = new TrackBar();
		SmoothingLabel = new Label();
		toolTip = new ToolTip(components);
		DeadzoneTrack = new TrackBar();
		RelativeCheck = new CheckBox();
		HoldToAimCheck = new CheckBox();
		horizontalScrollCheck = new CheckBox();
		verticalScrollCheck = new CheckBox();
		DeadzoneLabel = new Label();
		SensorLevelTrack = new TrackBar();
		SensorLevelLabel = new Label();
		ScreenLabel = new Label();
		screenCombo = new ScreenComboBox();
		HorizontalSensitivityTrack = new TrackBar();
		HorizontalSensitivityLabel = new Label();
		HorizontalValueLabel = new Label();
		VerticalSensitivityTrack = new TrackBar();
		VerticalSensitivityLabel = new Label();
		VerticalValueLabel = new Label();
		ScrollSpeedTrack = new TrackBar();
		ScrollSpeedLabel = new Label();
		ScrollValueLabel = new Label();
		ScaleTrack = new TrackBar();
		ScaleTrackLabel = new Label();
		ScaleValueLabel = new Label();
		resetScaleButton = new Button();
		builtInMotionPlusLabel = new Label();
		ScaleLabel = new Label();
		latchCheck = new CheckBox();
		screenPanel = new Panel();
		pointerPanel = new Panel();
		verticalSeparator = new BevelPanel();
		horizontalSeparator = new BevelPanel();
		pnlControls.SuspendLayout();
		((ISupportInitialize)PointerSpeedTrack).BeginInit();
		((ISupportInitialize)SmoothingTrack).BeginInit();
		((ISupportInitialize)DeadzoneTrack).BeginInit();
		((ISupportInitialize)SensorLevelTrack).BeginInit();
		((ISupportInitialize)HorizontalSensitivityTrack).BeginInit();
		((ISupportInitialize)VerticalSensitivityTrack).BeginInit();
		((ISupportInitialize)ScrollSpeedTrack).BeginInit();
		((ISupportInitialize)ScaleTrack).BeginInit();
		screenPanel.SuspendLayout();
		pointerPanel.SuspendLayout();
		SuspendLayout();
		cancelButton.Location = new Point(591, 367);
		cancelButton.TabIndex = 3;
		applyButton.Location = new Point(12, 367);
		applyButton.TabIndex = 1;
		testButton.Location = new Point(93, 367);
		testButton.TabIndex = 2;
		pnlControls.Controls.Add(horizontalSeparator);
		pnlControls.Controls.Add(verticalSeparator);
		pnlControls.Controls.Add(pointerPanel);
		pnlControls.Controls.Add(screenPanel);
		pnlControls.Controls.Add(latchCheck);
		pnlControls.Controls.Add(verticalScrollCheck);
		pnlControls.Controls.Add(horizontalScrollCheck);
		pnlControls.Controls.Add(HoldToAimCheck);
		pnlControls.Controls.Add(RelativeCheck);
		pnlControls.Controls.Add(SmoothingCheck);
		pnlControls.Size = new Size(818, 334);
		pnlControls.TabIndex = 0;
		okButton.Location = new Point(753, 367);
		okButton.TabIndex = 5;
		resetDefaultsButton.Location = new Point(672, 367);
		resetDefaultsButton.TabIndex = 4;
		PointerSpeedTrack.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		PointerSpeedTrack.AutoSize = false;
		PointerSpeedTrack.LargeChange = 25;
		PointerSpeedTrack.Location = new Point(85, 68);
		PointerSpeedTrack.Maximum = 400;
		PointerSpeedTrack.Minimum = 25;
		PointerSpeedTrack.Name = StringDecoder.Decode(-1375328681);
		PointerSpeedTrack.Size = new Size(312, 35);
		PointerSpeedTrack.TabIndex = 21;
		PointerSpeedTrack.TickFrequency = 25;
		toolTip.SetToolTip(PointerSpeedTrack, StringDecoder.Decode(-1375328646));
		PointerSpeedTrack.Value = 250;
		PointerSpeedTrack.Scroll += new EventHandler(OnSettingChanged);
		PointerSpeedLabel.AutoSize = true;
		PointerSpeedLabel.Location = new Point(19, 78);
		PointerSpeedLabel.Name = StringDecoder.Decode(-1375328611);
		PointerSpeedLabel.Size = new Size(60, 13);
		PointerSpeedLabel.TabIndex = 20;
		PointerSpeedLabel.Text = StringDecoder.Decode(-1375328607);
		SmoothingCheck.AutoSize = true;
		SmoothingCheck.Location = new Point(17, 257);
		SmoothingCheck.Name = StringDecoder.Decode(-1375328589);
		SmoothingCheck.Size = new Size(334, 17);
		SmoothingCheck.TabIndex = 26;
		SmoothingCheck.Text = StringDecoder.Decode(-1375328549);
		toolTip.SetToolTip(SmoothingCheck, StringDecoder.Decode(-1375328492));
		SmoothingCheck.UseVisualStyleBackColor = true;
		SmoothingCheck.CheckedChanged += new EventHandler(OnSettingChanged);
		SmoothingTrack.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		SmoothingTrack.AutoSize = false;
		SmoothingTrack.LargeChange = 100;
		SmoothingTrack.Location = new Point(85, 127);
		SmoothingTrack.Maximum = 2000;
		SmoothingTrack.Minimum = 100;
		SmoothingTrack.Name = StringDecoder.Decode(-1375328390);
		SmoothingTrack.Size = new Size(312, 35);
		SmoothingTrack.SmallChange = 10;
		SmoothingTrack.TabIndex = 23;
		SmoothingTrack.TickFrequency = 100;
		toolTip.SetToolTip(SmoothingTrack, StringDecoder.Decode(-1375328372));
		SmoothingTrack.Value = 600;
		SmoothingTrack.Scroll += new EventHandler(OnSettingChanged);
		SmoothingLabel.AutoSize = true;
		SmoothingLabel.Location = new Point(22, 138);
		SmoothingLabel.Name = StringDecoder.Decode(-1375328294);
		SmoothingLabel.Size = new Size(57, 13);
		SmoothingLabel.TabIndex = 22;
		SmoothingLabel.Text = StringDecoder.Decode(-1375328275);
		DeadzoneTrack.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		DeadzoneTrack.AutoSize = false;
		DeadzoneTrack.Location = new Point(85, 186);
		DeadzoneTrack.Maximum = 100;
		DeadzoneTrack.Name = StringDecoder.Decode(-1375328259);
		DeadzoneTrack.Size = new Size(312, 35);
		DeadzoneTrack.TabIndex = 25;
		DeadzoneTrack.TickFrequency = 5;
		toolTip.SetToolTip(DeadzoneTrack, StringDecoder.Decode(-1375329280));
		DeadzoneTrack.Value = 10;
		DeadzoneTrack.Scroll += new EventHandler(OnSettingChanged);
		RelativeCheck.AutoSize = true;
		RelativeCheck.Location = new Point(17, 280);
		RelativeCheck.Name = StringDecoder.Decode(-1375329178);
		RelativeCheck.Size = new Size(306, 17);
		RelativeCheck.TabIndex = 27;
		RelativeCheck.Text = StringDecoder.Decode(-1375329146);
		toolTip.SetToolTip(RelativeCheck, StringDecoder.Decode(-1375329063));
		RelativeCheck.UseVisualStyleBackColor = true;
		RelativeCheck.CheckedChanged += new EventHandler(OnSettingChanged);
		HoldToAimCheck.AutoSize = true;
		HoldToAimCheck.Location = new Point(17, 303);
		HoldToAimCheck.Name = StringDecoder.Decode(-1375328967);
		HoldToAimCheck.Size = new Size(177, 17);
		HoldToAimCheck.TabIndex = 28;
		HoldToAimCheck.Text = StringDecoder.Decode(-1375328956);
		toolTip.SetToolTip(HoldToAimCheck, StringDecoder.Decode(-1375328903));
		HoldToAimCheck.UseVisualStyleBackColor = true;
		HoldToAimCheck.CheckedChanged += new EventHandler(OnSettingChanged);
		horizontalScrollCheck.AutoSize = true;
		horizontalScrollCheck.Location = new Point(418, 257);
		horizontalScrollCheck.Name = StringDecoder.Decode(-1375328820);
		horizontalScrollCheck.Size = new Size(354, 17);
		horizontalScrollCheck.TabIndex = 29;
		horizontalScrollCheck.Text = StringDecoder.Decode(-1375328814);
		toolTip.SetToolTip(horizontalScrollCheck, StringDecoder.Decode(-1375327710));
		horizontalScrollCheck.UseVisualStyleBackColor = true;
		horizontalScrollCheck.CheckedChanged += new EventHandler(OnSettingChanged);
		verticalScrollCheck.AutoSize = true;
		verticalScrollCheck.Location = new Point(418, 280);
		verticalScrollCheck.Name = StringDecoder.Decode(-1375327574);
		verticalScrollCheck.Size = new Size(345, 17);
		verticalScrollCheck.TabIndex = 30;
		verticalScrollCheck.Text = StringDecoder.Decode(-1375327555);
		toolTip.SetToolTip(verticalScrollCheck, StringDecoder.Decode(-1375327499));
		verticalScrollCheck.UseVisualStyleBackColor = true;
		verticalScrollCheck.CheckedChanged += new EventHandler(OnSettingChanged);
		DeadzoneLabel.AutoSize = true;
		DeadzoneLabel.Location = new Point(25, 198);
		DeadzoneLabel.Name = StringDecoder.Decode(-1375327387);
		DeadzoneLabel.Size = new Size(54, 13);
		DeadzoneLabel.TabIndex = 24;
		DeadzoneLabel.Text = StringDecoder.Decode(-1375327351);
		SensorLevelTrack.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		SensorLevelTrack.AutoSize = false;
		SensorLevelTrack.LargeChange = 15;
		SensorLevelTrack.Location = new Point(85, 9);
		SensorLevelTrack.Maximum = byte.MaxValue;
		SensorLevelTrack.Minimum = 1;
		SensorLevelTrack.Name = StringDecoder.Decode(-1375327333);
		SensorLevelTrack.Size = new Size(312, 35);
		SensorLevelTrack.SmallChange = 5;
		SensorLevelTrack.TabIndex = 19;
		SensorLevelTrack.TickFrequency = 15;
		SensorLevelTrack.Value = 192;
		SensorLevelTrack.Scroll += new EventHandler(OnSettingChanged);
		SensorLevelLabel.AutoSize = true;
		SensorLevelLabel.Location = new Point(3, 18);
		SensorLevelLabel.Name = StringDecoder.Decode(-1375327317);
		SensorLevelLabel.Size = new Size(76, 13);
		SensorLevelLabel.TabIndex = 18;
		SensorLevelLabel.Text = StringDecoder.Decode(-1375327300);
		ScreenLabel.AutoSize = true;
		ScreenLabel.Location = new Point(42, 15);
		ScreenLabel.Name = StringDecoder.Decode(-1375327295);
		ScreenLabel.Size = new Size(41, 13);
		ScreenLabel.TabIndex = 0;
		ScreenLabel.Text = StringDecoder.Decode(-1375327279);
		screenCombo.DropDownStyle = ComboBoxStyle.DropDownList;
		screenCombo.FormattingEnabled = true;
		screenCombo.Location = new Point(90, 12);
		screenCombo.Name = StringDecoder.Decode(-1375327250);
		screenCombo.Screen = -2;
		screenCombo.Size = new Size(167, 21);
		screenCombo.TabIndex = 1;
		screenCombo.Tag = StringDecoder.Decode(-1375327235);
		screenCombo.SelectedIndexChanged += new EventHandler(OnSettingChanged);
		HorizontalSensitivityTrack.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		HorizontalSensitivityTrack.AutoSize = false;
		HorizontalSensitivityTrack.LargeChange = 25;
		HorizontalSensitivityTrack.Location = new Point(111, 39);
		HorizontalSensitivityTrack.Maximum = 500;
		HorizontalSensitivityTrack.Minimum = 5;
		HorizontalSensitivityTrack.Name = StringDecoder.Decode(-1375328219);
		HorizontalSensitivityTrack.Size = new Size(218, 35);
		HorizontalSensitivityTrack.SmallChange = 5;
		HorizontalSensitivityTrack.TabIndex = 3;
		HorizontalSensitivityTrack.TickFrequency = 25;
		HorizontalSensitivityTrack.Value = 50;
		HorizontalSensitivityTrack.Scroll += new EventHandler(OnSettingChanged);
		HorizontalSensitivityLabel.AutoSize = true;
		HorizontalSensitivityLabel.Location = new Point(11, 48);
		HorizontalSensitivityLabel.Name = StringDecoder.Decode(-1375328183);
		HorizontalSensitivityLabel.Size = new Size(97, 13);
		HorizontalSensitivityLabel.TabIndex = 2;
		HorizontalSensitivityLabel.Text = StringDecoder.Decode(-1375328162);
		HorizontalValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		HorizontalValueLabel.Location = new Point(335, 48);
		HorizontalValueLabel.Name = StringDecoder.Decode(-1375328154);
		HorizontalValueLabel.Size = new Size(51, 13);
		HorizontalValueLabel.TabIndex = 4;
		HorizontalValueLabel.Text = StringDecoder.Decode(-1375328128);
		HorizontalValueLabel.TextAlign = ContentAlignment.TopRight;
		VerticalSensitivityTrack.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		VerticalSensitivityTrack.AutoSize = false;
		VerticalSensitivityTrack.LargeChange = 25;
		VerticalSensitivityTrack.Location = new Point(111, 80);
		VerticalSensitivityTrack.Maximum = 500;
		VerticalSensitivityTrack.Minimum = 5;
		VerticalSensitivityTrack.Name = StringDecoder.Decode(-1375328100);
		VerticalSensitivityTrack.Size = new Size(218, 35);
		VerticalSensitivityTrack.SmallChange = 5;
		VerticalSensitivityTrack.TabIndex = 6;
		VerticalSensitivityTrack.TickFrequency = 25;
		VerticalSensitivityTrack.Value = 27;
		VerticalSensitivityTrack.Scroll += new EventHandler(OnSettingChanged);
		VerticalSensitivityLabel.AutoSize = true;
		VerticalSensitivityLabel.Location = new Point(8, 89);
		VerticalSensitivityLabel.Name = StringDecoder.Decode(-1375328095);
		VerticalSensitivityLabel.Size = new Size(100, 13);
		VerticalSensitivityLabel.TabIndex = 5;
		VerticalSensitivityLabel.Text = StringDecoder.Decode(-1375328073);
		VerticalValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		VerticalValueLabel.Location = new Point(335, 89);
		VerticalValueLabel.Name = StringDecoder.Decode(-1375328048);
		VerticalValueLabel.Size = new Size(51, 13);
		VerticalValueLabel.TabIndex = 7;
		VerticalValueLabel.Text = StringDecoder.Decode(-1375328128);
		VerticalValueLabel.TextAlign = ContentAlignment.TopRight;
		ScrollSpeedTrack.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		ScrollSpeedTrack.AutoSize = false;
		ScrollSpeedTrack.LargeChange = 25;
		ScrollSpeedTrack.Location = new Point(111, 121);
		ScrollSpeedTrack.Maximum = 1000;
		ScrollSpeedTrack.Minimum = 5;
		ScrollSpeedTrack.Name = StringDecoder.Decode(-1375328005);
		ScrollSpeedTrack.Size = new Size(218, 35);
		ScrollSpeedTrack.SmallChange = 5;
		ScrollSpeedTrack.TabIndex = 9;
		ScrollSpeedTrack.TickFrequency = 25;
		ScrollSpeedTrack.Value = 200;
		ScrollSpeedTrack.Scroll += new EventHandler(OnSettingChanged);
		ScrollSpeedLabel.AutoSize = true;
		ScrollSpeedLabel.Location = new Point(17, 130);
		ScrollSpeedLabel.Name = StringDecoder.Decode(-1375327997);
		ScrollSpeedLabel.Size = new Size(91, 13);
		ScrollSpeedLabel.TabIndex = 8;
		ScrollSpeedLabel.Text = StringDecoder.Decode(-1375327956);
		ScrollValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		ScrollValueLabel.Location = new Point(335, 130);
		ScrollValueLabel.Name = StringDecoder.Decode(-1375327949);
		ScrollValueLabel.Size = new Size(51, 13);
		ScrollValueLabel.TabIndex = 10;
		ScrollValueLabel.Text = StringDecoder.Decode(-1375328128);
		ScrollValueLabel.TextAlign = ContentAlignment.TopRight;
		ScaleTrack.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		ScaleTrack.AutoSize = false;
		ScaleTrack.LargeChange = 25;
		ScaleTrack.Location = new Point(111, 162);
		ScaleTrack.Maximum = 100;
		ScaleTrack.Name = StringDecoder.Decode(-1375327919);
		ScaleTrack.Size = new Size(218, 35);
		ScaleTrack.SmallChange = 5;
		ScaleTrack.TabIndex = 12;
		ScaleTrack.TickFrequency = 10;
		ScaleTrack.Value = 50;
		ScaleTrack.Scroll += new EventHandler(OnSettingChanged);
		ScaleTrackLabel.AutoSize = true;
		ScaleTrackLabel.Location = new Point(54, 171);
		ScaleTrackLabel.Name = StringDecoder.Decode(-1375327899);
		ScaleTrackLabel.Size = new Size(54, 13);
		ScaleTrackLabel.TabIndex = 11;
		ScaleTrackLabel.Text = StringDecoder.Decode(-1375327862);
		ScaleValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		ScaleValueLabel.Location = new Point(335, 171);
		ScaleValueLabel.Name = StringDecoder.Decode(-1375327844);
		ScaleValueLabel.Size = new Size(51, 13);
		ScaleValueLabel.TabIndex = 13;
		ScaleValueLabel.Text = StringDecoder.Decode(-1375327834);
		ScaleValueLabel.TextAlign = ContentAlignment.TopRight;
		resetScaleButton.Location = new Point(114, 203);
		resetScaleButton.Name = StringDecoder.Decode(-1375327823);
		resetScaleButton.Size = new Size(75, 23);
		resetScaleButton.TabIndex = 15;
		resetScaleButton.Text = StringDecoder.Decode(-1375327802);
		resetScaleButton.UseVisualStyleBackColor = true;
		resetScaleButton.Click += new EventHandler(OnResetScaleClick);
		builtInMotionPlusLabel.AutoSize = true;
		builtInMotionPlusLabel.ForeColor = Color.DarkGreen;
		builtInMotionPlusLabel.Location = new Point(195, 208);
		builtInMotionPlusLabel.Name = StringDecoder.Decode(-1375327786);
		builtInMotionPlusLabel.Size = new Size(103, 13);
		builtInMotionPlusLabel.TabIndex = 16;
		builtInMotionPlusLabel.Text = StringDecoder.Decode(-1375327751);
		builtInMotionPlusLabel.Visible = false;
		ScaleLabel.AutoSize = true;
		ScaleLabel.Location = new Point(46, 208);
		ScaleLabel.Name = StringDecoder.Decode(-1375326714);
		ScaleLabel.Size = new Size(62, 13);
		ScaleLabel.TabIndex = 14;
		ScaleLabel.Text = StringDecoder.Decode(-1375326678);
		latchCheck.AutoSize = true;
		latchCheck.Location = new Point(418, 303);
		latchCheck.Name = StringDecoder.Decode(-1375326660);
		latchCheck.Size = new Size(274, 17);
		latchCheck.TabIndex = 31;
		latchCheck.Text = StringDecoder.Decode(-1375326630);
		latchCheck.UseVisualStyleBackColor = true;
		latchCheck.CheckedChanged += new EventHandler(OnSettingChanged);
		screenPanel.Controls.Add(builtInMotionPlusLabel);
		screenPanel.Controls.Add(HorizontalSensitivityTrack);
		screenPanel.Controls.Add(resetScaleButton);
		screenPanel.Controls.Add(VerticalSensitivityTrack);
		screenPanel.Controls.Add(ScrollSpeedTrack);
		screenPanel.Controls.Add(ScaleTrack);
		screenPanel.Controls.Add(ScaleValueLabel);
		screenPanel.Controls.Add(HorizontalSensitivityLabel);
		screenPanel.Controls.Add(ScrollValueLabel);
		screenPanel.Controls.Add(VerticalSensitivityLabel);
		screenPanel.Controls.Add(VerticalValueLabel);
		screenPanel.Controls.Add(ScrollSpeedLabel);
		screenPanel.Controls.Add(HorizontalValueLabel);
		screenPanel.Controls.Add(ScaleTrackLabel);
		screenPanel.Controls.Add(ScaleLabel);
		screenPanel.Controls.Add(ScreenLabel);
		screenPanel.Controls.Add(screenCombo);
		screenPanel.Location = new Point(6, 6);
		screenPanel.Name = StringDecoder.Decode(-1375326587);
		screenPanel.Size = new Size(400, 235);
		screenPanel.TabIndex = 32;
		pointerPanel.Controls.Add(SensorLevelTrack);
		pointerPanel.Controls.Add(PointerSpeedTrack);
		pointerPanel.Controls.Add(SmoothingTrack);
		pointerPanel.Controls.Add(DeadzoneTrack);
		pointerPanel.Controls.Add(PointerSpeedLabel);
		pointerPanel.Controls.Add(SensorLevelLabel);
		pointerPanel.Controls.Add(SmoothingLabel);
		pointerPanel.Controls.Add(DeadzoneLabel);
		pointerPanel.Location = new Point(412, 6);
		pointerPanel.Name = StringDecoder.Decode(-1375326552);
		pointerPanel.Size = new Size(400, 235);
		pointerPanel.TabIndex = 33;
		verticalSeparator.Location = new Point(405, 7);
		verticalSeparator.Name = StringDecoder.Decode(-1375326535);
		verticalSeparator.Size = new Size(3, 242);
		verticalSeparator.TabIndex = 34;
		horizontalSeparator.Location = new Point(6, 245);
		horizontalSeparator.Name = StringDecoder.Decode(-1375326519);
		horizontalSeparator.Size = new Size(806, 4);
		horizontalSeparator.TabIndex = 35;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(840, 401);
		Name = StringDecoder.Decode(-1375326504);
		Text = StringDecoder.Decode(-1375326476);
		pnlControls.ResumeLayout(false);
		pnlControls.PerformLayout();
		((ISupportInitialize)PointerSpeedTrack).EndInit();
		((ISupportInitialize)SmoothingTrack).EndInit();
		((ISupportInitialize)DeadzoneTrack).EndInit();
		((ISupportInitialize)SensorLevelTrack).EndInit();
		((ISupportInitialize)HorizontalSensitivityTrack).EndInit();
		((ISupportInitialize)VerticalSensitivityTrack).EndInit();
		((ISupportInitialize)ScrollSpeedTrack).EndInit();
		((ISupportInitialize)ScaleTrack).EndInit();
		screenPanel.ResumeLayout(false);
		screenPanel.PerformLayout();
		pointerPanel.ResumeLayout(false);
		pointerPanel.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}

	/// <summary>
	/// The range is split at 50. The upper half covers 1 to 10: 100 gives 1 + 50/5.5555553 = 10.
	/// The lower half covers 1 down to 0.1: 0 gives 1 − 50/55.555557 = 0.1.
	/// </summary>
	protected float GetScale()
	{
		if (ScaleTrack.Value >= 50)
		{
			return 1f + (float)(ScaleTrack.Value - 50) / 5.5555553f;
		}
		return 1f - (float)(50 - ScaleTrack.Value) / 55.555557f;
	}

	/// <summary>
	/// Inverse of GetScale, rounded to whole steps, so a round trip is not exact: 2 gives 50 + 5.56
	/// = 55.56, rounded to 56, which reads back as 2.08. Scales above 10 or below 0.1 fall outside
	/// 0–100 and throw.
	/// </summary>
	protected void SetScale(float scale)
	{
		if (scale >= 1f)
		{
			ScaleTrack.Value = (int)Math.Round(50f + (scale - 1f) * 5.5555553f);
		}
		else
		{
			ScaleTrack.Value = (int)Math.Round(50f - (1f - scale) * 55.555557f);
		}
	}

	/// <summary>
	/// The three integer tracks share one format string. The scale label shows the GetScale result
	/// rather than the raw track position.
	/// </summary>
	protected void UpdateValueLabels()
	{
		HorizontalValueLabel.Text = string.Format(StringDecoder.Decode(-1375326430), HorizontalSensitivityTrack.Value);
		VerticalValueLabel.Text = string.Format(StringDecoder.Decode(-1375326430), VerticalSensitivityTrack.Value);
		ScrollValueLabel.Text = string.Format(StringDecoder.Decode(-1375326430), ScrollSpeedTrack.Value);
		ScaleValueLabel.Text = string.Format(StringDecoder.Decode(-1375326401), GetScale());
	}

	/// <summary>
	/// Track positions are divided into controller units. For example, PointerSpeedTrack 250
	/// becomes 2.5, SmoothingTrack 600 becomes 6, and DeadzoneTrack 10 becomes 0.01.
	/// base.ApplyChanges runs last, after every value is written.
	/// </summary>
	protected override void ApplyChanges()
	{
		// The casts throw InvalidCastException if the attached controller is not a pointer
		// controller; the screen size, distance and scale belong to WiiMouseMPPointerController.
		currentController.SetScreen(screenCombo.Screen);
		((WiiMousePointerBaseController)currentController).SetOverlaySuppressed(HoldToAimCheck.Checked);
		((WiiMousePointerBaseController)currentController).GetOverlay().SetScale(PointerSpeedTrack.Value / 100f);
		((WiiMousePointerBaseController)currentController).SetScrollEnabled(SmoothingCheck.Checked);
		((WiiMousePointerBaseController)currentController).SetTrackingEnabled(RelativeCheck.Checked);
		((WiiMousePointerBaseController)currentController).SetTrackerScale(SmoothingTrack.Value / 100f);
		((WiiMousePointerBaseController)currentController).SetUniformScale(DeadzoneTrack.Value / 1000f);
		((WiiMousePointerBaseController)currentController).SetOverlayOpacity((byte)SensorLevelTrack.Value);
		((WiiMousePointerBaseController)currentController).SetHorizontalScroll(horizontalScrollCheck.Checked);
		((WiiMousePointerBaseController)currentController).SetVerticalScroll(verticalScrollCheck.Checked);
		// The three Motion Plus tracks are passed unscaled as centimetre values. The sensitivity
		// is passed through GetScale.
		if (currentController is WiiMouseMPPointerController)
		{
			((WiiMouseMPPointerController)currentController).SetScreenWidthCMs(HorizontalSensitivityTrack.Value);
			((WiiMouseMPPointerController)currentController).SetScreenHeightCMs(VerticalSensitivityTrack.Value);
			((WiiMouseMPPointerController)currentController).SetDistanceCMs(ScrollSpeedTrack.Value);
			((WiiMouseMPPointerController)currentController).SetMPSensitivity(GetScale());
		}
		((WiiMousePointerBaseController)currentController).SetLatchEnabled(latchCheck.Checked);
		base.ApplyChanges();
	}

	/// <summary>
	/// Controller values are rounded and assigned straight to the tracks. A stored value outside
	/// a track's Minimum–Maximum throws ArgumentOutOfRangeException. Assigning Checked or the
	/// screen raises CheckedChanged or SelectedIndexChanged, which runs OnSettingChanged during the
	/// refresh.
	/// </summary>
	protected override void RefreshState()
	{
		screenCombo.Screen = currentController.GetScreen();
		// Reverses the /100 in ApplyChanges, rounding so that 2.5 returns to 250.
		PointerSpeedTrack.Value = (int)Math.Round(((WiiMousePointerBaseController)currentController).GetOverlay().GetScale() * 100.0);
		SmoothingCheck.Checked = ((WiiMousePointerBaseController)currentController).IsScrollEnabled();
		RelativeCheck.Checked = ((WiiMousePointerBaseController)currentController).IsTrackingEnabled();
		SmoothingTrack.Value = (int)Math.Round(((WiiMousePointerBaseController)currentController).GetTrackerScale() * 100.0);
		// Reverses the /1000 in ApplyChanges, so 0.01 returns to 10.
		DeadzoneTrack.Value = (int)Math.Round(((WiiMousePointerBaseController)currentController).GetAverageScale() * 1000.0);
		SensorLevelTrack.Value = ((WiiMousePointerBaseController)currentController).GetOverlayOpacity();
		HoldToAimCheck.Checked = ((WiiMousePointerBaseController)currentController).IsOverlaySuppressed();
		horizontalScrollCheck.Checked = ((WiiMousePointerBaseController)currentController).IsHorizontalScroll();
		verticalScrollCheck.Checked = ((WiiMousePointerBaseController)currentController).IsVerticalScroll();
		if (currentController is WiiMouseMPPointerController)
		{
			// These casts truncate rather than round, so 49.9 becomes 49.
			HorizontalSensitivityTrack.Value = (int)((WiiMouseMPPointerController)currentController).GetScreenWidthCMs();
			VerticalSensitivityTrack.Value = (int)((WiiMouseMPPointerController)currentController).GetScreenHeightCMs();
			ScrollSpeedTrack.Value = (int)((WiiMouseMPPointerController)currentController).GetDistanceCMs();
			SetScale(((WiiMouseMPPointerController)currentController).GetMPSensitivity());
		}
		latchCheck.Checked = ((WiiMousePointerBaseController)currentController).IsLatchEnabled();
		// Runs after every track is assigned so the labels show the final values.
		UpdateValueLabels();
		base.RefreshState();
	}

	protected override void AttachController(WiiMouseBaseController controller)
	{
		base.AttachController(controller);
		// The screen panel's Motion Plus settings are shown only for the Motion Plus pointer.
		foreach (Control control in screenPanel.Controls)
		{
			// ScreenLabel and screenCombo always stay visible. builtInMotionPlusLabel is hidden
			// here. Every other control is shown only for a WiiMouseMPPointerController, and with
			// no controller the type test is false.
			control.Visible = control == screenCombo || control == ScreenLabel || (control != builtInMotionPlusLabel && currentController is WiiMouseMPPointerController);
		}
		// Shows the label again only when a wiimote is present, its extension type passes
		// ControllerHasMouseKeys, and its Motion Plus state reports BuiltIntoWiimote.
		if (currentController != null && currentController.GetWiimote() != null)
		{
			builtInMotionPlusLabel.Visible = WiimoteHandle.ControllerHasMouseKeys(currentController.GetWiimote().GetState().ExtensionType) && currentController.GetWiimote().GetState().MotionPlusState.BuiltIntoWiimote;
		}
	}

	protected void OnResetScaleClick(object sender, EventArgs e)
	{
		// Only opens the prompt; ScaleTrack is left unchanged.
		MotionPlusTracker.ShowCalibrationPrompt();
	}

	/// <summary>
	/// Handles Scroll, CheckedChanged and SelectedIndexChanged for every setting control, so it
	/// also runs while RefreshState assigns values.
	/// </summary>
	protected void OnSettingChanged(object sender, EventArgs e)
	{
		UpdateValueLabels();
		UpdateButtons(true);
	}
}
