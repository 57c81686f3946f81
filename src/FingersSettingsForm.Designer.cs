using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using WiiMouseUtils;

using WiiMouseUtils.WiiMouseFingers;

partial class FingersSettingsForm
{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.SpeedTrackBar = new System.Windows.Forms.TrackBar();
        this.SpeedLabel = new System.Windows.Forms.Label();
        this.InvertedCheckBox = new System.Windows.Forms.CheckBox();
        this.SmoothingTrackBar = new System.Windows.Forms.TrackBar();
        this.SmoothingLabel = new System.Windows.Forms.Label();
        this.tipDescription = new System.Windows.Forms.ToolTip(this.components);
        this.ThresholdTrackBar = new System.Windows.Forms.TrackBar();
        this.ScaleTrackBar = new System.Windows.Forms.TrackBar();
        this.RangeTrackBar = new System.Windows.Forms.TrackBar();
        this.GripTrackBar = new System.Windows.Forms.TrackBar();
        this.ThresholdLabel = new System.Windows.Forms.Label();
        this.ScaleLabel = new System.Windows.Forms.Label();
        this.RangeLabel = new System.Windows.Forms.Label();
        this.GripLabel = new System.Windows.Forms.Label();
        this.CalibrateButton = new System.Windows.Forms.Button();
        this.CenteredCheckBox = new System.Windows.Forms.CheckBox();
        this.ResetButton = new System.Windows.Forms.Button();
        this.cmbScreens = new ScreenComboBox();
        this.ScreenLabel = new System.Windows.Forms.Label();
        this.pnlControls.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.SpeedTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.SmoothingTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ThresholdTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ScaleTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.RangeTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.GripTrackBar)).BeginInit();
        this.SuspendLayout();
        // 
        // cancelButton
        // 
        this.cancelButton.Location = new System.Drawing.Point(184, 400);
        this.cancelButton.TabIndex = 3;
        // 
        // applyButton
        // 
        this.applyButton.Location = new System.Drawing.Point(12, 400);
        this.applyButton.TabIndex = 1;
        // 
        // testButton
        // 
        this.testButton.Location = new System.Drawing.Point(93, 400);
        this.testButton.TabIndex = 2;
        // 
        // pnlControls
        // 
        this.pnlControls.Controls.Add(this.cmbScreens);
        this.pnlControls.Controls.Add(this.ScreenLabel);
        this.pnlControls.Controls.Add(this.ResetButton);
        this.pnlControls.Controls.Add(this.CalibrateButton);
        this.pnlControls.Controls.Add(this.GripLabel);
        this.pnlControls.Controls.Add(this.GripTrackBar);
        this.pnlControls.Controls.Add(this.CenteredCheckBox);
        this.pnlControls.Controls.Add(this.InvertedCheckBox);
        this.pnlControls.Controls.Add(this.ScaleLabel);
        this.pnlControls.Controls.Add(this.ThresholdLabel);
        this.pnlControls.Controls.Add(this.SmoothingLabel);
        this.pnlControls.Controls.Add(this.RangeLabel);
        this.pnlControls.Controls.Add(this.SpeedLabel);
        this.pnlControls.Controls.Add(this.ScaleTrackBar);
        this.pnlControls.Controls.Add(this.ThresholdTrackBar);
        this.pnlControls.Controls.Add(this.SmoothingTrackBar);
        this.pnlControls.Controls.Add(this.RangeTrackBar);
        this.pnlControls.Controls.Add(this.SpeedTrackBar);
        this.pnlControls.Size = new System.Drawing.Size(411, 367);
        this.pnlControls.TabIndex = 0;
        // 
        // okButton
        // 
        this.okButton.Location = new System.Drawing.Point(346, 400);
        this.okButton.TabIndex = 4;
        // 
        // resetDefaultsButton
        // 
        this.resetDefaultsButton.Location = new System.Drawing.Point(265, 400);
        // 
        // SpeedTrackBar
        // 
        this.SpeedTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.SpeedTrackBar.AutoSize = false;
        this.SpeedTrackBar.LargeChange = 25;
        this.SpeedTrackBar.Location = new System.Drawing.Point(94, 79);
        this.SpeedTrackBar.Maximum = 400;
        this.SpeedTrackBar.Minimum = 25;
        this.SpeedTrackBar.Name = "tbCursorSize";
        this.SpeedTrackBar.Size = new System.Drawing.Size(304, 35);
        this.SpeedTrackBar.TabIndex = 5;
        this.SpeedTrackBar.TickFrequency = 25;
        this.tipDescription.SetToolTip(this.SpeedTrackBar, "Cursor size multiplier, if you have problems, you may want to use a larger number" +
                ". Default = 2.5 (250)");
        this.SpeedTrackBar.Value = 250;
        this.SpeedTrackBar.Scroll += new System.EventHandler(this.OnSettingChanged);
        // 
        // SpeedLabel
        // 
        this.SpeedLabel.AutoSize = true;
        this.SpeedLabel.Location = new System.Drawing.Point(41, 88);
        this.SpeedLabel.Name = "lblCursorSize";
        this.SpeedLabel.Size = new System.Drawing.Size(47, 13);
        this.SpeedLabel.TabIndex = 4;
        this.SpeedLabel.Text = "Cursor:";
        // 
        // InvertedCheckBox
        // 
        this.InvertedCheckBox.AutoSize = true;
        this.InvertedCheckBox.Location = new System.Drawing.Point(17, 284);
        this.InvertedCheckBox.Name = "cbIROutputEnabled";
        this.InvertedCheckBox.Size = new System.Drawing.Size(334, 17);
        this.InvertedCheckBox.TabIndex = 14;
        this.InvertedCheckBox.Text = "Enable IR LED, this setting is NOT saved between WiiMouse sessions";
        this.tipDescription.SetToolTip(this.InvertedCheckBox, "If checked, turns on the IR LEDs above your screen");
        this.InvertedCheckBox.UseVisualStyleBackColor = true;
        this.InvertedCheckBox.CheckedChanged += new System.EventHandler(this.OnSettingChanged);
        // 
        // SmoothingTrackBar
        // 
        this.SmoothingTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.SmoothingTrackBar.AutoSize = false;
        this.SmoothingTrackBar.LargeChange = 100;
        this.SmoothingTrackBar.Location = new System.Drawing.Point(94, 161);
        this.SmoothingTrackBar.Maximum = 2000;
        this.SmoothingTrackBar.Minimum = 100;
        this.SmoothingTrackBar.Name = "tbBrightness";
        this.SmoothingTrackBar.Size = new System.Drawing.Size(304, 35);
        this.SmoothingTrackBar.SmallChange = 10;
        this.SmoothingTrackBar.TabIndex = 9;
        this.SmoothingTrackBar.TickFrequency = 100;
        this.tipDescription.SetToolTip(this.SmoothingTrackBar, "Adjust this setting to maximum brightness your environment allows. Default = 1.0 " +
                "(1000)");
        this.SmoothingTrackBar.Value = 600;
        this.SmoothingTrackBar.Scroll += new System.EventHandler(this.OnSettingChanged);
        // 
        // SmoothingLabel
        // 
        this.SmoothingLabel.AutoSize = true;
        this.SmoothingLabel.Location = new System.Drawing.Point(31, 170);
        this.SmoothingLabel.Name = "lblBrightness";
        this.SmoothingLabel.Size = new System.Drawing.Size(57, 13);
        this.SmoothingLabel.TabIndex = 8;
        this.SmoothingLabel.Text = "IR:";
        // 
        // ThresholdTrackBar
        // 
        this.ThresholdTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.ThresholdTrackBar.AutoSize = false;
        this.ThresholdTrackBar.Location = new System.Drawing.Point(94, 202);
        this.ThresholdTrackBar.Maximum = 100;
        this.ThresholdTrackBar.Name = "tbOpacity";
        this.ThresholdTrackBar.Size = new System.Drawing.Size(304, 35);
        this.ThresholdTrackBar.TabIndex = 11;
        this.ThresholdTrackBar.TickFrequency = 5;
        this.tipDescription.SetToolTip(this.ThresholdTrackBar, "Defines a threshold at which the camera image is dark enough for aiming, don\'t ch" +
                "ange unless you have good reason to. Default = 10 (10)");
        this.ThresholdTrackBar.Value = 10;
        this.ThresholdTrackBar.Scroll += new System.EventHandler(this.OnSettingChanged);
        // 
        // ScaleTrackBar
        // 
        this.ScaleTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.ScaleTrackBar.AutoSize = false;
        this.ScaleTrackBar.LargeChange = 10;
        this.ScaleTrackBar.Location = new System.Drawing.Point(94, 243);
        this.ScaleTrackBar.Maximum = 300;
        this.ScaleTrackBar.Minimum = 100;
        this.ScaleTrackBar.Name = "tbHotZone";
        this.ScaleTrackBar.Size = new System.Drawing.Size(304, 35);
        this.ScaleTrackBar.SmallChange = 5;
        this.ScaleTrackBar.TabIndex = 13;
        this.ScaleTrackBar.TickFrequency = 10;
        this.tipDescription.SetToolTip(this.ScaleTrackBar, "Hot zone is when, after reaching the edge of the screen, movements less than this" +
                " amount cause the mouse to suddenly teleport to the correct location. Default = " +
                "1.0 (100)");
        this.ScaleTrackBar.Value = 120;
        this.ScaleTrackBar.Scroll += new System.EventHandler(this.OnSettingChanged);
        // 
        // RangeTrackBar
        // 
        this.RangeTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.RangeTrackBar.AutoSize = false;
        this.RangeTrackBar.LargeChange = 25;
        this.RangeTrackBar.Location = new System.Drawing.Point(94, 120);
        this.RangeTrackBar.Maximum = 600;
        this.RangeTrackBar.Minimum = 100;
        this.RangeTrackBar.Name = "tbCursorShift";
        this.RangeTrackBar.Size = new System.Drawing.Size(304, 35);
        this.RangeTrackBar.SmallChange = 5;
        this.RangeTrackBar.TabIndex = 7;
        this.RangeTrackBar.TickFrequency = 25;
        this.tipDescription.SetToolTip(this.RangeTrackBar, "Moves the aiming location above your screen, this allows onscreen buttons and men" +
                "us to be selected. Default = 6.0 (60.0)");
        this.RangeTrackBar.Value = 200;
        this.RangeTrackBar.Scroll += new System.EventHandler(this.OnSettingChanged);
        // 
        // GripTrackBar
        // 
        this.GripTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.GripTrackBar.AutoSize = false;
        this.GripTrackBar.LargeChange = 15;
        this.GripTrackBar.Location = new System.Drawing.Point(96, 38);
        this.GripTrackBar.Maximum = 255;
        this.GripTrackBar.Minimum = 1;
        this.GripTrackBar.Name = "tbAimAdjust";
        this.GripTrackBar.Size = new System.Drawing.Size(302, 35);
        this.GripTrackBar.SmallChange = 5;
        this.GripTrackBar.TabIndex = 3;
        this.GripTrackBar.TickFrequency = 15;
        this.tipDescription.SetToolTip(this.GripTrackBar, "Sets the number of pixels to perform automatic steering adjustment when not being" +
                " moved. Default = 1");
        this.GripTrackBar.Value = 192;
        this.GripTrackBar.Scroll += new System.EventHandler(this.OnSettingChanged);
        // 
        // ThresholdLabel
        // 
        this.ThresholdLabel.AutoSize = true;
        this.ThresholdLabel.Location = new System.Drawing.Point(34, 211);
        this.ThresholdLabel.Name = "lblOpacity";
        this.ThresholdLabel.Size = new System.Drawing.Size(54, 13);
        this.ThresholdLabel.TabIndex = 10;
        this.ThresholdLabel.Text = "Dark:";
        // 
        // ScaleLabel
        // 
        this.ScaleLabel.AutoSize = true;
        this.ScaleLabel.Location = new System.Drawing.Point(27, 252);
        this.ScaleLabel.Name = "lblHotZone";
        this.ScaleLabel.Size = new System.Drawing.Size(61, 13);
        this.ScaleLabel.TabIndex = 12;
        this.ScaleLabel.Text = "Zone %:";
        // 
        // RangeLabel
        // 
        this.RangeLabel.AutoSize = true;
        this.RangeLabel.Location = new System.Drawing.Point(14, 129);
        this.RangeLabel.Name = "lblCursorShift";
        this.RangeLabel.Size = new System.Drawing.Size(74, 13);
        this.RangeLabel.TabIndex = 6;
        this.RangeLabel.Text = "Cursor shift up:";
        // 
        // GripLabel
        // 
        this.GripLabel.AutoSize = true;
        this.GripLabel.Location = new System.Drawing.Point(25, 47);
        this.GripLabel.Name = "lblAimAdjust";
        this.GripLabel.Size = new System.Drawing.Size(63, 13);
        this.GripLabel.TabIndex = 2;
        this.GripLabel.Text = "Aim Adjust:";
        // 
        // CalibrateButton
        // 
        this.CalibrateButton.Location = new System.Drawing.Point(17, 307);
        this.CalibrateButton.Name = "btnConfigure";
        this.CalibrateButton.Size = new System.Drawing.Size(113, 23);
        this.CalibrateButton.TabIndex = 15;
        this.CalibrateButton.Text = "IR Sensitivity...";
        this.CalibrateButton.UseVisualStyleBackColor = true;
        this.CalibrateButton.Click += new System.EventHandler(
            delegate
            {
                ((WiiMouseFingersController)this.currentController).BeginCalibration(this.CenterPoint, new WiiMouseFingersController.CalibrationCompletedHandler(this.HandleFingerEvent));
            }
        );
        // 
        // CenteredCheckBox
        // 
        this.CenteredCheckBox.AutoSize = true;
        this.CenteredCheckBox.Location = new System.Drawing.Point(17, 336);
        this.CenteredCheckBox.Name = "cbAlignmentMode";
        this.CenteredCheckBox.Size = new System.Drawing.Size(262, 17);
        this.CenteredCheckBox.TabIndex = 17;
        this.CenteredCheckBox.Text = "Mouse Alignment Mode, this setting is NOT saved between WiiMouse sessions";
        this.CenteredCheckBox.UseVisualStyleBackColor = true;
        this.CenteredCheckBox.CheckedChanged += new System.EventHandler(this.OnSettingChanged);
        // 
        // ResetButton
        // 
        this.ResetButton.Location = new System.Drawing.Point(137, 307);
        this.ResetButton.Name = "btnAutoDetect";
        this.ResetButton.Size = new System.Drawing.Size(113, 23);
        this.ResetButton.TabIndex = 16;
        this.ResetButton.Text = "Auto-Detect IRS";
        this.ResetButton.UseVisualStyleBackColor = true;
        this.ResetButton.Click += new System.EventHandler(
            delegate
            {
                this.CenterPoint = new PointF(0f, 0f);
                this.OnSettingChanged(this.ResetButton, new EventArgs());
            }
        );
        // 
        // cmbScreens
        // 
        this.cmbScreens.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbScreens.FormattingEnabled = true;
        this.cmbScreens.Location = new System.Drawing.Point(94, 11);
        this.cmbScreens.Name = "cmbScreens";
        this.cmbScreens.Screen = -2;
        this.cmbScreens.Size = new System.Drawing.Size(167, 21);
        this.cmbScreens.TabIndex = 1;
        this.cmbScreens.Tag = "Select the screen the sensor bar is under, this option is NOT saved between WiiMouse sessions";
        this.cmbScreens.SelectedIndexChanged += new System.EventHandler(this.OnSettingChanged);
        // 
        // ScreenLabel
        // 
        this.ScreenLabel.AutoSize = true;
        this.ScreenLabel.Location = new System.Drawing.Point(47, 14);
        this.ScreenLabel.Name = "lbScreens";
        this.ScreenLabel.Size = new System.Drawing.Size(41, 13);
        this.ScreenLabel.TabIndex = 0;
        this.ScreenLabel.Text = "Screen:";
        // 
        // FingersSettingsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(433, 434);
        this.Name = "Gyroscopic Wiimote calibration Settings";
        this.Text = "Gyroscopic Wiimote calibration Settings";
        this.pnlControls.ResumeLayout(false);
        this.pnlControls.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.SpeedTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.SmoothingTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ThresholdTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ScaleTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.RangeTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.GripTrackBar)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private global::System.Windows.Forms.ToolTip tipDescription;
    protected global::System.Windows.Forms.Label SpeedLabel;
    protected global::System.Windows.Forms.TrackBar SpeedTrackBar;
    protected global::System.Windows.Forms.CheckBox InvertedCheckBox;
    protected global::System.Windows.Forms.Label SmoothingLabel;
    protected global::System.Windows.Forms.TrackBar SmoothingTrackBar;
    protected global::System.Windows.Forms.Label ScaleLabel;
    protected global::System.Windows.Forms.Label ThresholdLabel;
    protected global::System.Windows.Forms.TrackBar ScaleTrackBar;
    protected global::System.Windows.Forms.TrackBar ThresholdTrackBar;
    protected global::System.Windows.Forms.Label RangeLabel;
    protected global::System.Windows.Forms.TrackBar RangeTrackBar;
    protected global::System.Windows.Forms.Label GripLabel;
    protected global::System.Windows.Forms.TrackBar GripTrackBar;
    protected global::System.Windows.Forms.CheckBox CenteredCheckBox;
    protected global::System.Windows.Forms.Button CalibrateButton;
    protected global::System.Windows.Forms.Button ResetButton;
    private ScreenComboBox cmbScreens;
    protected Label ScreenLabel;
}
