/*
 * Builds and drives the settings dialog for a PPJoy controller: pointer sliders, screen choice,
 * off-screen mode, the mapping grid and a script. AttachController subscribes to the Wiimote's
 * extension events and the controller's state changes, loads the mappings and shows panels by
 * extension type; DetachController hides those panels and removes the same handlers. RefreshState
 * copies controller values into the controls, scaling floats to integer trackbar ranges, and
 * ApplyChanges reverses that scaling once the mappings validate. Each control's change event goes
 * through OnSettingChanged, and the script text is held in ScriptText and updated through
 * SetScriptText.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using WiiMouseUtils;
using WiiMouseUtils.WiiMousePPJoy;
using WiiMouseUtils.Processing;

/// <summary>
/// PPJoy-specific UI functionality applicable to mouse, keyboard and emulated axis and buttons.
/// </summary>
internal sealed class PpJoySettingsForm : ControllerDialog
{
	private System.ComponentModel.IContainer components;
	protected System.Windows.Forms.TabControl MainTabs;
	protected MappingGridControl MappingEditor;
	protected System.Windows.Forms.TabPage MappingTab;
	protected System.Windows.Forms.TabPage SettingsTab;
	protected ScreenComboBox ScreenSelector;
	protected System.Windows.Forms.Label ScreenLabel;
	protected System.Windows.Forms.CheckBox CursorOptionCheck;
	protected System.Windows.Forms.Label ScaleLabel;
	protected System.Windows.Forms.Label DeadZoneLabel;
	protected System.Windows.Forms.Label SensitivityLabel;
	protected System.Windows.Forms.TrackBar ScaleBar;
	protected System.Windows.Forms.TrackBar DeadZoneBar;
	protected System.Windows.Forms.TrackBar SensitivityBar;
	private RoundedPanel pointerPanel;
	private System.Windows.Forms.Label label7;
	private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
	private System.Windows.Forms.Panel panel2;
	private System.Windows.Forms.Panel panel3;
	private System.Windows.Forms.Label lblPPJoy;
	private System.Windows.Forms.Label labelPPJoyNotFound;
	private System.Windows.Forms.Button btnSwitchToPPJoy;
	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.Label labelPPJoyFailed;
	private System.Windows.Forms.Panel panel4;
	private System.Windows.Forms.Label label10;
	private System.Windows.Forms.CheckBox cbClicksEnhancePrecision;
	private System.Windows.Forms.Label label9;
	private System.Windows.Forms.Button btnCalibrate;
	protected System.Windows.Forms.Label extensionLabel;
	private OffScreenModeComponent _combooffscreen;
	private System.Windows.Forms.TableLayoutPanel tlpMacroUI;
	private System.Windows.Forms.GroupBox gbxScripting;
	private System.Windows.Forms.Label lblScriptError;
	private System.Windows.Forms.Button btnClearScript;
	private System.Windows.Forms.Button btnLoadScript;
	private System.Windows.Forms.Label lblCurrentScriptLoadStatus;
	private System.Windows.Forms.TabPage tbpMotionSense;
	private System.Windows.Forms.TableLayoutPanel tlpMotionSenseUI;
	private DebugOutputPanel m_MacroPlaybackUI;
	private System.Windows.Forms.GroupBox gbxMacroPlayback;
	private System.Windows.Forms.CheckBox cbPointerInsideScreen;
	/// <summary>
	/// Null until the first SetScriptText call; SetScriptText uses that null to tell the initial
	/// load apart from a later edit.
	/// </summary>
	protected string ScriptText;

	/// <summary>
	/// Entry point for the mouse/keyboard mapper UI.
	/// </summary>
	internal PpJoySettingsForm() : base()
	{
		// Required for Windows Form Designer support
		InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if(disposing && (components != null))
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Casts on every read, so it throws InvalidCastException if currentController is not a
	/// WiiMousePPJoyController.
	/// </summary>
	private WiiMousePPJoyController ppController
	{
		get
		{
			return (WiiMousePPJoyController)currentController;
		}
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Initializes the form.
	/// </summary>
	private void InitializeComponent()
	{
		this.MappingEditor = new MappingGridControl();
		this.ScreenSelector = new ScreenComboBox();
		this.MainTabs = new TabControl();
		this.SettingsTab = new System.Windows.Forms.TabPage();
		this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
		this.panel1 = new System.Windows.Forms.Panel();
		this.ScreenLabel = new System.Windows.Forms.Label();
		this.panel2 = new System.Windows.Forms.Panel();
		this.cbPointerInsideScreen = new System.Windows.Forms.CheckBox();
		this.extensionLabel = new System.Windows.Forms.Label();
		this._combooffscreen = new OffScreenModeComponent();
		this.pointerPanel = new RoundedPanel();
		this.CursorOptionCheck = new System.Windows.Forms.CheckBox();
		this.ScaleLabel = new System.Windows.Forms.Label();
		this.SensitivityBar = new System.Windows.Forms.TrackBar();
		this.DeadZoneLabel = new System.Windows.Forms.Label();
		this.DeadZoneBar = new System.Windows.Forms.TrackBar();
		this.SensitivityLabel = new System.Windows.Forms.Label();
		this.ScaleBar = new System.Windows.Forms.TrackBar();
		this.label7 = new System.Windows.Forms.Label();
		this.panel4 = new System.Windows.Forms.Panel();
		this.btnCalibrate = new System.Windows.Forms.Button();
		this.label10 = new System.Windows.Forms.Label();
		this.cbClicksEnhancePrecision = new System.Windows.Forms.CheckBox();
		this.label9 = new System.Windows.Forms.Label();
		this.panel3 = new System.Windows.Forms.Panel();
		this.lblPPJoy = new System.Windows.Forms.Label();
		this.labelPPJoyFailed = new System.Windows.Forms.Label();
		this.labelPPJoyNotFound = new System.Windows.Forms.Label();
		this.btnSwitchToPPJoy = new System.Windows.Forms.Button();
		this.MappingTab = new System.Windows.Forms.TabPage();
		this.tlpMacroUI = new System.Windows.Forms.TableLayoutPanel();
		this.tbpMotionSense = new System.Windows.Forms.TabPage();
		this.tlpMotionSenseUI = new System.Windows.Forms.TableLayoutPanel();
		this.gbxScripting = new System.Windows.Forms.GroupBox();
		this.lblCurrentScriptLoadStatus = new System.Windows.Forms.Label();
		this.lblScriptError = new System.Windows.Forms.Label();
		this.btnClearScript = new System.Windows.Forms.Button();
		this.btnLoadScript = new System.Windows.Forms.Button();
		this.gbxMacroPlayback = new System.Windows.Forms.GroupBox();
		this.m_MacroPlaybackUI = new DebugOutputPanel();
		this.pnlControls.SuspendLayout();
		this.MainTabs.SuspendLayout();
		this.SettingsTab.SuspendLayout();
		this.flowLayoutPanel1.SuspendLayout();
		this.panel1.SuspendLayout();
		this.panel2.SuspendLayout();
		this.pointerPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.SensitivityBar)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.DeadZoneBar)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.ScaleBar)).BeginInit();
		this.panel4.SuspendLayout();
		this.panel3.SuspendLayout();
		this.MappingTab.SuspendLayout();
		this.tlpMacroUI.SuspendLayout();
		this.tbpMotionSense.SuspendLayout();
		this.tlpMotionSenseUI.SuspendLayout();
		this.gbxScripting.SuspendLayout();
		this.gbxMacroPlayback.SuspendLayout();
		this.SuspendLayout();
		// 
		// cancelButton
		// 
		this.cancelButton.Location = new System.Drawing.Point(461, 442);
		this.cancelButton.Margin = new System.Windows.Forms.Padding(4);
		this.cancelButton.TabIndex = 3;
		// 
		// applyButton
		// 
		this.applyButton.Location = new System.Drawing.Point(11, 442);
		this.applyButton.Margin = new System.Windows.Forms.Padding(4);
		this.applyButton.TabIndex = 1;
		// 
		// testButton
		// 
		this.testButton.Location = new System.Drawing.Point(92, 442);
		this.testButton.Margin = new System.Windows.Forms.Padding(4);
		this.testButton.TabIndex = 2;
		// 
		// okButton
		// 
		this.okButton.Location = new System.Drawing.Point(623, 442);
		this.okButton.Margin = new System.Windows.Forms.Padding(4);
		this.okButton.TabIndex = 5;
		// 
		// resetDefaultsButton
		// 
		this.resetDefaultsButton.Location = new System.Drawing.Point(542, 442);
		this.resetDefaultsButton.Margin = new System.Windows.Forms.Padding(4);
		this.resetDefaultsButton.TabIndex = 4;
		// 
		// pnlControls
		// 
		this.pnlControls.Controls.Add(this.MainTabs);
		this.pnlControls.Margin = new System.Windows.Forms.Padding(4);
		this.pnlControls.Size = new System.Drawing.Size(688, 409);
		this.pnlControls.TabIndex = 0;
		// 
		// MappingEditor
		// 
		this.MappingEditor.Dock = System.Windows.Forms.DockStyle.Fill;
		this.MappingEditor.Location = new System.Drawing.Point(4, 4);
		this.MappingEditor.Margin = new System.Windows.Forms.Padding(4);
		this.MappingEditor.Name = "tabMappings";
		this.MappingEditor.Size = new System.Drawing.Size(658, 361);
		this.MappingEditor.TabIndex = 1;
		this.MappingEditor.MappingsChanged += new MappingGridControl.MappingsChangedHandler(delegate(MappingGridControl sender)
		{
				OnSettingChanged(sender, new System.EventArgs());
		});
		// 
		// ScreenSelector
		// 
		this.ScreenSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.ScreenSelector.FormattingEnabled = true;
		this.ScreenSelector.Location = new System.Drawing.Point(24, 23);
		this.ScreenSelector.Name = "cbxScreens";
		this.ScreenSelector.Screen = -2;
		this.ScreenSelector.Size = new System.Drawing.Size(167, 21);
		this.ScreenSelector.TabIndex = 1;
		this.ScreenSelector.Tag = "The screen to use for pointing";
		this.ScreenSelector.SelectedIndexChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// MainTabs
		// 
		this.MainTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
		this.MainTabs.Controls.Add(this.SettingsTab);
		this.MainTabs.Controls.Add(this.MappingTab);
		this.MainTabs.Controls.Add(this.tbpMotionSense);
		this.MainTabs.Location = new System.Drawing.Point(4, 4);
		this.MainTabs.Name = "tabControl";
		this.MainTabs.SelectedIndex = 0;
		this.MainTabs.Size = new System.Drawing.Size(680, 401);
		this.MainTabs.TabIndex = 0;
		// 
		// SettingsTab
		// 
		this.SettingsTab.Controls.Add(this.flowLayoutPanel1);
		this.SettingsTab.Location = new System.Drawing.Point(4, 22);
		this.SettingsTab.Name = "tabMouseKeys";
		this.SettingsTab.Padding = new System.Windows.Forms.Padding(3);
		this.SettingsTab.Size = new System.Drawing.Size(672, 375);
		this.SettingsTab.TabIndex = 1;
		this.SettingsTab.Text = "Pointing, Moving and Keys";
		this.SettingsTab.UseVisualStyleBackColor = true;
		// 
		// flowLayoutPanel1
		// 
		this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
		this.flowLayoutPanel1.Controls.Add(this.panel1);
		this.flowLayoutPanel1.Controls.Add(this.panel2);
		this.flowLayoutPanel1.Controls.Add(this.panel4);
		this.flowLayoutPanel1.Controls.Add(this.panel3);
		this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
		this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 6);
		this.flowLayoutPanel1.Name = "flowLayoutPanel1";
		this.flowLayoutPanel1.Size = new System.Drawing.Size(663, 363);
		this.flowLayoutPanel1.TabIndex = 23;
		// 
		// panel1
		// 
		this.panel1.Controls.Add(this.ScreenLabel);
		this.panel1.Controls.Add(this.ScreenSelector);
		this.panel1.Location = new System.Drawing.Point(3, 3);
		this.panel1.Name = "panel1";
		this.panel1.Size = new System.Drawing.Size(491, 53);
		this.panel1.TabIndex = 22;
		// 
		// ScreenLabel
		// 
		this.ScreenLabel.AutoSize = true;
		this.ScreenLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
		this.ScreenLabel.Location = new System.Drawing.Point(-3, 0);
		this.ScreenLabel.Name = "label11";
		this.ScreenLabel.Size = new System.Drawing.Size(103, 13);
		this.ScreenLabel.TabIndex = 0;
		this.ScreenLabel.Text = "Screen To Use (IR)";
		// 
		// panel2
		// 
		this.panel2.Controls.Add(this.cbPointerInsideScreen);
		this.panel2.Controls.Add(this.extensionLabel);
		this.panel2.Controls.Add(this._combooffscreen);
		this.panel2.Controls.Add(this.pointerPanel);
		this.panel2.Controls.Add(this.label7);
		this.panel2.Location = new System.Drawing.Point(3, 62);
		this.panel2.Name = "panel2";
		this.panel2.Size = new System.Drawing.Size(491, 248);
		this.panel2.TabIndex = 21;
		// 
		// cbPointerInsideScreen
		// 
		this.cbPointerInsideScreen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.cbPointerInsideScreen.AutoSize = true;
		this.cbPointerInsideScreen.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.cbPointerInsideScreen.Location = new System.Drawing.Point(151, 222);
		this.cbPointerInsideScreen.Name = "cbPointerInsideScreen";
		this.cbPointerInsideScreen.Size = new System.Drawing.Size(247, 17);
		this.cbPointerInsideScreen.TabIndex = 12;
		this.cbPointerInsideScreen.Text = "Hide cursor when outside of screen (may help FPS)";
		this.cbPointerInsideScreen.UseVisualStyleBackColor = true;
		this.cbPointerInsideScreen.CheckedChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// extensionLabel
		// 
		this.extensionLabel.AutoSize = true;
		this.extensionLabel.ForeColor = System.Drawing.SystemColors.ControlText;
		this.extensionLabel.Location = new System.Drawing.Point(21, 199);
		this.extensionLabel.Name = "label16";
		this.extensionLabel.Size = new System.Drawing.Size(174, 13);
		this.extensionLabel.TabIndex = 12;
		this.extensionLabel.Text = "Off-Screen Behaviour:";
		// 
		// _combooffscreen
		// 
		this._combooffscreen.BoxedValue = null;
		this._combooffscreen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._combooffscreen.FormattingEnabled = true;
		this._combooffscreen.Location = new System.Drawing.Point(201, 196);
		this._combooffscreen.Name = "_combooffscreen";
		this._combooffscreen.Size = new System.Drawing.Size(198, 21);
		this._combooffscreen.TabIndex = 11;
		this._combooffscreen.Value = OffScreenModeType.NaN;
		this._combooffscreen.SelectedIndexChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// pointerPanel
		// 
		this.pointerPanel.BackColor = System.Drawing.SystemColors.ControlLight;
		this.pointerPanel.Controls.Add(this.CursorOptionCheck);
		this.pointerPanel.Controls.Add(this.ScaleLabel);
		this.pointerPanel.Controls.Add(this.SensitivityBar);
		this.pointerPanel.Controls.Add(this.DeadZoneLabel);
		this.pointerPanel.Controls.Add(this.DeadZoneBar);
		this.pointerPanel.Controls.Add(this.SensitivityLabel);
		this.pointerPanel.Controls.Add(this.ScaleBar);
		this.pointerPanel.Location = new System.Drawing.Point(24, 16);
		this.pointerPanel.Name = "pointerPanel";
		this.pointerPanel.Size = new System.Drawing.Size(443, 169);
		this.pointerPanel.TabIndex = 10;
		// 
		// CursorOptionCheck
		// 
		this.CursorOptionCheck.AutoSize = true;
		this.CursorOptionCheck.Location = new System.Drawing.Point(28, 141);
		this.CursorOptionCheck.Name = "cbIREnabled";
		this.CursorOptionCheck.Size = new System.Drawing.Size(309, 17);
		this.CursorOptionCheck.TabIndex = 15;
		this.CursorOptionCheck.Text = "IR Pointing (deselect when using MotionPlus on the Wiimote)";
		this.CursorOptionCheck.UseVisualStyleBackColor = true;
		this.CursorOptionCheck.CheckedChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// ScaleLabel
		// 
		this.ScaleLabel.AutoSize = true;
		this.ScaleLabel.Location = new System.Drawing.Point(18, 109);
		this.ScaleLabel.Name = "label12";
		this.ScaleLabel.Size = new System.Drawing.Size(61, 13);
		this.ScaleLabel.TabIndex = 13;
		this.ScaleLabel.Text = "Time Scale";
		// 
		// SensitivityBar
		// 
		this.SensitivityBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
		this.SensitivityBar.AutoSize = false;
		this.SensitivityBar.LargeChange = 100;
		this.SensitivityBar.Location = new System.Drawing.Point(85, 18);
		this.SensitivityBar.Maximum = 2000;
		this.SensitivityBar.Minimum = 100;
		this.SensitivityBar.Name = "tbSensitivity";
		this.SensitivityBar.Size = new System.Drawing.Size(344, 35);
		this.SensitivityBar.SmallChange = 10;
		this.SensitivityBar.TabIndex = 10;
		this.SensitivityBar.TickFrequency = 100;
		this.SensitivityBar.Value = 600;
		this.SensitivityBar.Scroll += new System.EventHandler(this.OnSettingChanged);
		// 
		// DeadZoneLabel
		// 
		this.DeadZoneLabel.AutoSize = true;
		this.DeadZoneLabel.Location = new System.Drawing.Point(25, 68);
		this.DeadZoneLabel.Name = "label13";
		this.DeadZoneLabel.Size = new System.Drawing.Size(54, 13);
		this.DeadZoneLabel.TabIndex = 11;
		this.DeadZoneLabel.Text = "Smoothing";
		// 
		// DeadZoneBar
		// 
		this.DeadZoneBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
		this.DeadZoneBar.AutoSize = false;
		this.DeadZoneBar.Location = new System.Drawing.Point(85, 59);
		this.DeadZoneBar.Maximum = 100;
		this.DeadZoneBar.Name = "tbSmoothing";
		this.DeadZoneBar.Size = new System.Drawing.Size(344, 35);
		this.DeadZoneBar.TabIndex = 12;
		this.DeadZoneBar.TickFrequency = 5;
		this.DeadZoneBar.Value = 10;
		this.DeadZoneBar.Scroll += new System.EventHandler(this.OnSettingChanged);
		// 
		// SensitivityLabel
		// 
		this.SensitivityLabel.AutoSize = true;
		this.SensitivityLabel.Location = new System.Drawing.Point(22, 27);
		this.SensitivityLabel.Name = "label8";
		this.SensitivityLabel.Size = new System.Drawing.Size(57, 13);
		this.SensitivityLabel.TabIndex = 9;
		this.SensitivityLabel.Text = "Sensitivity";
		// 
		// ScaleBar
		// 
		this.ScaleBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
		this.ScaleBar.AutoSize = false;
		this.ScaleBar.LargeChange = 10;
		this.ScaleBar.Location = new System.Drawing.Point(85, 100);
		this.ScaleBar.Maximum = 300;
		this.ScaleBar.Minimum = 100;
		this.ScaleBar.Name = "tbDetectionAngle";
		this.ScaleBar.Size = new System.Drawing.Size(344, 35);
		this.ScaleBar.SmallChange = 5;
		this.ScaleBar.TabIndex = 14;
		this.ScaleBar.TickFrequency = 10;
		this.ScaleBar.Value = 120;
		this.ScaleBar.Scroll += new System.EventHandler(this.OnSettingChanged);
		// 
		// label7
		// 
		this.label7.AutoSize = true;
		this.label7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
		this.label7.Location = new System.Drawing.Point(-3, 0);
		this.label7.Name = "label7";
		this.label7.Size = new System.Drawing.Size(40, 13);
		this.label7.TabIndex = 0;
		this.label7.Text = "Pointer";
		// 
		// panel4
		// 
		this.panel4.Controls.Add(this.btnCalibrate);
		this.panel4.Controls.Add(this.label10);
		this.panel4.Controls.Add(this.cbClicksEnhancePrecision);
		this.panel4.Controls.Add(this.label9);
		this.panel4.Location = new System.Drawing.Point(3, 316);
		this.panel4.Name = "panel4";
		this.panel4.Size = new System.Drawing.Size(491, 42);
		this.panel4.TabIndex = 23;
		// 
		// btnCalibrate
		// 
		this.btnCalibrate.Location = new System.Drawing.Point(201, 13);
		this.btnCalibrate.Name = "cb0SpeedIsOneTimeStep";
		this.btnCalibrate.Size = new System.Drawing.Size(75, 23);
		this.btnCalibrate.TabIndex = 19;
		this.btnCalibrate.Text = "Retry";
		this.btnCalibrate.UseVisualStyleBackColor = true;
		this.btnCalibrate.Click += new System.EventHandler(delegate(object sender, System.EventArgs e)
		{
				MotionPlusTracker.ShowCalibrationPrompt();
		});
		// 
		// label10
		// 
		this.label10.AutoSize = true;
		this.label10.ForeColor = System.Drawing.Color.DarkGreen;
		this.label10.Location = new System.Drawing.Point(282, 18);
		this.label10.Name = "label10";
		this.label10.Size = new System.Drawing.Size(103, 13);
		this.label10.TabIndex = 18;
		this.label10.Text = "(natively used by MotionPlus)";
		this.label10.Visible = false;
		// 
		// cbClicksEnhancePrecision
		// 
		this.cbClicksEnhancePrecision.AutoSize = true;
		this.cbClicksEnhancePrecision.Location = new System.Drawing.Point(24, 17);
		this.cbClicksEnhancePrecision.Name = "cbClicksEnhancePrecision";
		this.cbClicksEnhancePrecision.Size = new System.Drawing.Size(171, 17);
		this.cbClicksEnhancePrecision.TabIndex = 15;
		this.cbClicksEnhancePrecision.Text = "Clicking Increases Precision";
		this.cbClicksEnhancePrecision.UseVisualStyleBackColor = true;
		this.cbClicksEnhancePrecision.CheckedChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// label9
		// 
		this.label9.AutoSize = true;
		this.label9.ForeColor = System.Drawing.SystemColors.ActiveCaption;
		this.label9.Location = new System.Drawing.Point(3, 0);
		this.label9.Name = "label9";
		this.label9.Size = new System.Drawing.Size(62, 13);
		this.label9.TabIndex = 14;
		this.label9.Text = "Miscellany";
		// 
		// panel3
		// 
		this.panel3.Controls.Add(this.lblPPJoy);
		this.panel3.Controls.Add(this.labelPPJoyFailed);
		this.panel3.Controls.Add(this.labelPPJoyNotFound);
		this.panel3.Controls.Add(this.btnSwitchToPPJoy);
		this.panel3.Location = new System.Drawing.Point(500, 3);
		this.panel3.Name = "panel3";
		this.panel3.Size = new System.Drawing.Size(491, 77);
		this.panel3.TabIndex = 20;
		// 
		// lblPPJoy
		// 
		this.lblPPJoy.Location = new System.Drawing.Point(25, 16);
		this.lblPPJoy.Name = "lblPPJoy";
		this.lblPPJoy.Size = new System.Drawing.Size(290, 30);
		this.lblPPJoy.TabIndex = 16;
		this.lblPPJoy.Text = "PPJoy driver failed to load - please ensure it is correctly installed";
		// 
		// labelPPJoyFailed
		// 
		this.labelPPJoyFailed.AutoSize = true;
		this.labelPPJoyFailed.ForeColor = System.Drawing.Color.Red;
		this.labelPPJoyFailed.Location = new System.Drawing.Point(105, 51);
		this.labelPPJoyFailed.Name = "labelPPJoyFailed";
		this.labelPPJoyFailed.Size = new System.Drawing.Size(65, 13);
		this.labelPPJoyFailed.TabIndex = 14;
		this.labelPPJoyFailed.Text = "PPJoy Failed";
		this.labelPPJoyFailed.Visible = false;
		// 
		// labelPPJoyNotFound
		// 
		this.labelPPJoyNotFound.AutoSize = true;
		this.labelPPJoyNotFound.ForeColor = System.Drawing.SystemColors.ActiveCaption;
		this.labelPPJoyNotFound.Location = new System.Drawing.Point(3, 0);
		this.labelPPJoyNotFound.Name = "labelPPJoyNotFound";
		this.labelPPJoyNotFound.Size = new System.Drawing.Size(77, 13);
		this.labelPPJoyNotFound.TabIndex = 14;
		this.labelPPJoyNotFound.Text = "PPJoy Driver ";
		// 
		// btnSwitchToPPJoy
		// 
		this.btnSwitchToPPJoy.Location = new System.Drawing.Point(24, 46);
		this.btnSwitchToPPJoy.Name = "btnSwitchToPPJoy";
		this.btnSwitchToPPJoy.Size = new System.Drawing.Size(75, 23);
		this.btnSwitchToPPJoy.TabIndex = 15;
		this.btnSwitchToPPJoy.Text = "Retry";
		this.btnSwitchToPPJoy.UseVisualStyleBackColor = true;
		this.btnSwitchToPPJoy.Click += new System.EventHandler(delegate(object sender, System.EventArgs e)
		{
				if(GetController()!=null)
				{
					GetController().GetWiimote().Reconnect();
				}
		});
		// 
		// MappingTab
		// 
		this.MappingTab.Controls.Add(this.tlpMacroUI);
		this.MappingTab.Location = new System.Drawing.Point(4, 22);
		this.MappingTab.Name = "tbpMacros";
		this.MappingTab.Padding = new System.Windows.Forms.Padding(3);
		this.MappingTab.Size = new System.Drawing.Size(672, 375);
		this.MappingTab.TabIndex = 0;
		this.MappingTab.Text = "Macros";
		this.MappingTab.UseVisualStyleBackColor = true;
		// 
		// tlpMacroUI
		// 
		this.tlpMacroUI.ColumnCount = 1;
		this.tlpMacroUI.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
		this.tlpMacroUI.Controls.Add(this.MappingEditor, 0, 0);
		this.tlpMacroUI.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tlpMacroUI.Location = new System.Drawing.Point(3, 3);
		this.tlpMacroUI.Name = "tlpMacroUI";
		this.tlpMacroUI.RowCount = 1;
		this.tlpMacroUI.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 86.89655F));
		this.tlpMacroUI.Size = new System.Drawing.Size(666, 369);
		this.tlpMacroUI.TabIndex = 2;
		// 
		// tbpMotionSense
		// 
		this.tbpMotionSense.Controls.Add(this.tlpMotionSenseUI);
		this.tbpMotionSense.Location = new System.Drawing.Point(4, 22);
		this.tbpMotionSense.Name = "tbpMotionSense";
		this.tbpMotionSense.Padding = new System.Windows.Forms.Padding(3);
		this.tbpMotionSense.Size = new System.Drawing.Size(672, 375);
		this.tbpMotionSense.TabIndex = 2;
		this.tbpMotionSense.Text = "Motion Sense";
		this.tbpMotionSense.UseVisualStyleBackColor = true;
		// 
		// tlpMotionSenseUI
		// 
		this.tlpMotionSenseUI.ColumnCount = 1;
		this.tlpMotionSenseUI.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.tlpMotionSenseUI.Controls.Add(this.gbxScripting, 0, 0);
		this.tlpMotionSenseUI.Controls.Add(this.gbxMacroPlayback, 0, 1);
		this.tlpMotionSenseUI.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tlpMotionSenseUI.Location = new System.Drawing.Point(3, 3);
		this.tlpMotionSenseUI.Name = "tlpMotionSenseUI";
		this.tlpMotionSenseUI.RowCount = 2;
		this.tlpMotionSenseUI.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.tlpMotionSenseUI.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.tlpMotionSenseUI.Size = new System.Drawing.Size(666, 369);
		this.tlpMotionSenseUI.TabIndex = 0;
		// 
		// gbxScripting
		// 
		this.gbxScripting.Controls.Add(this.lblCurrentScriptLoadStatus);
		this.gbxScripting.Controls.Add(this.lblScriptError);
		this.gbxScripting.Controls.Add(this.btnClearScript);
		this.gbxScripting.Controls.Add(this.btnLoadScript);
		this.gbxScripting.Dock = System.Windows.Forms.DockStyle.Fill;
		this.gbxScripting.Location = new System.Drawing.Point(3, 3);
		this.gbxScripting.Name = "gbxScripting";
		this.gbxScripting.Size = new System.Drawing.Size(660, 51);
		this.gbxScripting.TabIndex = 2;
		this.gbxScripting.TabStop = false;
		this.gbxScripting.Text = "Script";
		// 
		// lblCurrentScriptLoadStatus
		// 
		this.lblCurrentScriptLoadStatus.AutoSize = true;
		this.lblCurrentScriptLoadStatus.ForeColor = System.Drawing.Color.Blue;
		this.lblCurrentScriptLoadStatus.Location = new System.Drawing.Point(452, 24);
		this.lblCurrentScriptLoadStatus.Name = "lblCurrentScriptLoadStatus";
		this.lblCurrentScriptLoadStatus.Size = new System.Drawing.Size(126, 13);
		this.lblCurrentScriptLoadStatus.TabIndex = 1;
		this.lblCurrentScriptLoadStatus.Text = "CURRENT SCRIPT LOADED";
		this.lblCurrentScriptLoadStatus.Visible = false;
		// 
		// lblScriptError
		// 
		this.lblScriptError.AutoSize = true;
		this.lblScriptError.ForeColor = System.Drawing.Color.Red;
		this.lblScriptError.Location = new System.Drawing.Point(177, 24);
		this.lblScriptError.Name = "lblScriptError";
		this.lblScriptError.Size = new System.Drawing.Size(103, 13);
		this.lblScriptError.TabIndex = 1;
		this.lblScriptError.Text = "No script loaded";
		this.lblScriptError.Visible = false;
		// 
		// btnClearScript
		// 
		this.btnClearScript.Enabled = false;
		this.btnClearScript.Location = new System.Drawing.Point(96, 19);
		this.btnClearScript.Name = "btnClearScript";
		this.btnClearScript.Size = new System.Drawing.Size(75, 23);
		this.btnClearScript.TabIndex = 0;
		this.btnClearScript.Text = "&Clear Script";
		this.btnClearScript.UseVisualStyleBackColor = true;
		this.btnClearScript.Click += new System.EventHandler(this.ConfirmClearScript);
		// 
		// btnLoadScript
		// 
		this.btnLoadScript.Enabled = false;
		this.btnLoadScript.Location = new System.Drawing.Point(15, 19);
		this.btnLoadScript.Name = "btnLoadScript";
		this.btnLoadScript.Size = new System.Drawing.Size(75, 23);
		this.btnLoadScript.TabIndex = 0;
		this.btnLoadScript.Text = "&Load Script";
		this.btnLoadScript.UseVisualStyleBackColor = true;
		this.btnLoadScript.Click += new System.EventHandler(this.GenerateScript);
		// 
		// gbxMacroPlayback
		// 
		this.gbxMacroPlayback.Controls.Add(this.m_MacroPlaybackUI);
		this.gbxMacroPlayback.Dock = System.Windows.Forms.DockStyle.Fill;
		this.gbxMacroPlayback.Location = new System.Drawing.Point(3, 60);
		this.gbxMacroPlayback.Name = "gbxMacroPlayback";
		this.gbxMacroPlayback.Size = new System.Drawing.Size(660, 306);
		this.gbxMacroPlayback.TabIndex = 3;
		this.gbxMacroPlayback.TabStop = false;
		this.gbxMacroPlayback.Text = "Macro Playback";
		// 
		// m_MacroPlaybackUI
		// 
		this.m_MacroPlaybackUI.Dock = System.Windows.Forms.DockStyle.Fill;
		this.m_MacroPlaybackUI.Location = new System.Drawing.Point(3, 16);
		this.m_MacroPlaybackUI.Margin = new System.Windows.Forms.Padding(4);
		this.m_MacroPlaybackUI.Name = "m_MacroPlaybackUI";
		this.m_MacroPlaybackUI.Padding = new System.Windows.Forms.Padding(12);
		this.m_MacroPlaybackUI.Size = new System.Drawing.Size(654, 287);
		this.m_MacroPlaybackUI.TabIndex = 3;
		// 
		// PpJoySettingsForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(710, 477);
		this.Margin = new System.Windows.Forms.Padding(4);
		this.Name = "PPJoyConfigurationUI";
		this.Text = "WiiMouse Configuration";
		this.pnlControls.ResumeLayout(false);
		this.MainTabs.ResumeLayout(false);
		this.SettingsTab.ResumeLayout(false);
		this.flowLayoutPanel1.ResumeLayout(false);
		this.panel1.ResumeLayout(false);
		this.panel1.PerformLayout();
		this.panel2.ResumeLayout(false);
		this.panel2.PerformLayout();
		this.pointerPanel.ResumeLayout(false);
		this.pointerPanel.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.SensitivityBar)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.DeadZoneBar)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.ScaleBar)).EndInit();
		this.panel4.ResumeLayout(false);
		this.panel4.PerformLayout();
		this.panel3.ResumeLayout(false);
		this.panel3.PerformLayout();
		this.MappingTab.ResumeLayout(false);
		this.tlpMacroUI.ResumeLayout(false);
		this.tbpMotionSense.ResumeLayout(false);
		this.tlpMotionSenseUI.ResumeLayout(false);
		this.gbxScripting.ResumeLayout(false);
		this.gbxScripting.PerformLayout();
		this.gbxMacroPlayback.ResumeLayout(false);
		this.ResumeLayout(false);
		this.PerformLayout();

	}

	/// <summary>
	/// Hides the "PPJoy Failed" flag.
	/// </summary>
	protected void ClearConflictWarning()
	{
		// Called on the UI thread through Invoke from OnExtensionDisconnected.
		labelPPJoyFailed.Visible=false;
	}
	#endregion

	#region Overrides
	protected override void DetachController(WiiMouseBaseController controller)
	{
		// Hides every controller-dependent panel before unsubscribing, so nothing from the old
		// controller stays on screen.
		panel3.Visible=false;
		labelPPJoyFailed.Visible=false;
		panel2.Visible=false;
		panel4.Visible=false;
		MappingEditor.SetMappings(null);
		// Each removal builds a new delegate from the same method and target as the one added in
		// AttachController.
		ppController.RemoveStateChanged(new EventHandler<EventArgs>(this.OnConnectedCountChanged));
		GetController().GetWiimote().RemoveExtensionConnected(new EventHandler<EventArgs>(this.OnExtensionConnected));
		GetController().GetWiimote().RemoveExtensionDisconnected(new EventHandler<EventArgs>(this.OnExtensionDisconnected));
		base.DetachController(controller);
	}

	protected override void AttachController(WiiMouseBaseController controller)
	{
		GetController().GetWiimote().AddExtensionConnected(new EventHandler<EventArgs>(this.OnExtensionConnected));
		GetController().GetWiimote().AddExtensionDisconnected(new EventHandler<EventArgs>(this.OnExtensionDisconnected));
		ppController.AddStateChanged(new EventHandler<EventArgs>(this.OnConnectedCountChanged));
		// Uses the controller argument directly, because currentController may not point at it
		// until base.AttachController runs below.
		MappingEditor.SetMappings(((WiiMousePPJoyController)controller).GetMappings());
		// Visibility comes from the extension connected right now: the driver panel needs IR, the
		// pointer and miscellany panels need mouse keys, and label10 also needs MotionPlus built
		// into the Wiimote.
		panel3.Visible=WiimoteHandle.ControllerHasIR(currentController.GetWiimote().GetState().ExtensionType);
		panel2.Visible=WiimoteHandle.ControllerHasMouseKeys(currentController.GetWiimote().GetState().ExtensionType);
		panel4.Visible=WiimoteHandle.ControllerHasMouseKeys(currentController.GetWiimote().GetState().ExtensionType);
		label10.Visible=WiimoteHandle.ControllerHasMouseKeys(currentController.GetWiimote().GetState().ExtensionType)&&currentController.GetWiimote().GetState().MotionPlusState.BuiltIntoWiimote;
		base.AttachController(controller);
	}

	protected override void ApplyChanges()
	{
		// If validation fails, nothing is written, not even the scalar settings, and
		// base.ApplyChanges is skipped.
		if(MappingEditor.ValidateMappings())
		{
			ppController.SetScrollLockDisabled(cbPointerInsideScreen.Checked);
			ppController.SetMouseInputScreen(ScreenSelector.Screen);
			ppController.SetAllowOffScreen(CursorOptionCheck.Checked);
			// Trackbar integers become floats here, e.g. SensitivityBar 600 gives 6.0 (range 1.0
			// to 20.0), DeadZoneBar 10 / 1000 gives 0.01 (range 0 to 0.1) and ScaleBar 120 gives
			// 1.2 (range 1.0 to 3.0).
			ppController.SetSmoothing(SensitivityBar.Value/100f);
			ppController.SetJitterStop(DeadZoneBar.Value/1000f);
			ppController.SetDeadZone(ScaleBar.Value/100f);
			ppController.SetMotionPlusEnabled(cbClicksEnhancePrecision.Checked);
			ppController.SetOffScreenMode(_combooffscreen.Value);
			ppController.SetScript(GetScriptText());
			MappingEditor.SaveMappings();
			base.ApplyChanges();
		}
	}

	protected override void RefreshState()
	{
		ScreenSelector.Screen=ppController.GetMouseInputScreen();
		CursorOptionCheck.Checked=ppController.GetAllowOffScreen();
		// Inverse of the scaling in ApplyChanges; Math.Round keeps 0.6 from landing on 59 through
		// float error. A stored value outside a bar's Minimum and Maximum makes TrackBar.Value
		// throw ArgumentOutOfRangeException.
		SensitivityBar.Value=(int)Math.Round(ppController.GetSmoothing()*100d);
		DeadZoneBar.Value=(int)Math.Round(ppController.GetJitterStop()*1000d);
		ScaleBar.Value=(int)Math.Round(ppController.GetDeadZone()*100d);
		cbClicksEnhancePrecision.Checked=ppController.IsMotionPlusEnabled();
		_combooffscreen.Value=ppController.GetOffScreenMode();
		cbPointerInsideScreen.Checked=ppController.GetScrollLockDisabled();
		SetScriptText(ppController.GetScript());
		MappingEditor.RefreshRows();
		base.RefreshState();
	}

	/// <summary>
	/// Pairs with OnShown: the depth goes up once when the dialog appears and down once when it
	/// closes.
	/// </summary>
	protected override void OnClosed(EventArgs e)
	{
		PointerController.AdjustBatchDepth(false);
	}

	protected override void OnShown(EventArgs e)
	{
		PointerController.AdjustBatchDepth(true);
	}
	#endregion

	/// <summary>
	/// Updates the script buttons and the script status label.
	/// </summary>
	protected void UpdateScriptStatus()
	{
		// With a script present the button reads Load; with empty text it reads New, and Clear
		// stays disabled.
		btnLoadScript.Text=GetScriptText().Length>0 ? "&Load Script" : "&New Script";
		btnLoadScript.Enabled=true;
		btnClearScript.Enabled=GetScriptText().Length>0;
		if(GetScriptText().Length>0)
		{
			// A positive count shows red text and returns early; zero falls through to the green
			// "Script OK" text.
			int errors=WiimoteScriptPPJoyMapper.RunScriptFunctionInt(GetScriptText());
			if(errors>0)
			{
				lblScriptError.Text=string.Format("Script errors: {0}",errors);
				lblScriptError.ForeColor=Color.Red;
				lblScriptError.Visible=true;
				return;
			}
			lblScriptError.Text=string.Format("Script OK ({0} errors)",errors);
			lblScriptError.ForeColor=Color.LightGreen;
			lblScriptError.Visible=true;
			return;
		}
		// Reached only when the script text is empty.
		lblScriptError.Text="No script";
		lblScriptError.ForeColor=Color.Green;
		lblScriptError.Visible=true;
	}

	#region Event Handlers
	protected void OnConnectedCountChanged(object sender, EventArgs e)
	{
		// BeginInvoke queues the label update on the UI thread without blocking whoever raised the
		// state change.
		BeginInvoke(new UiCallback(delegate(){
			int count=ppController.GetScriptErrors().Count;
			if(count>0)
			{
				lblCurrentScriptLoadStatus.Text=string.Format("Script messages: {0}",count);
				lblCurrentScriptLoadStatus.Visible=true;
				return;
			}
			lblCurrentScriptLoadStatus.Visible=false;
		}
			));
	}

	protected void OnExtensionDisconnected(object sender, EventArgs e)
	{
		// Invoke blocks the raising thread until the flag is hidden.
		this.Invoke(new UiCallback(ClearConflictWarning));
	}

	protected void OnExtensionConnected(object sender, EventArgs e)
	{
		// The failure flag appears only while the driver panel is visible, meaning the current
		// extension has IR.
		this.Invoke(new UiCallback(delegate() { if(panel3.Visible) labelPPJoyFailed.Visible=true;}));
	}

	protected void ConfirmClearScript(object sender,EventArgs e)
	{
		// An empty script skips the prompt entirely; the default button is No, so pressing Enter
		// keeps the script.
		if(GetScriptText().Length>0&&MessageBox.Show(this,"Are you sure you want to clear the script?","Clear Script",MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button2)==DialogResult.Yes)
		{
			SetScriptText(string.Empty);
		}
	}

	protected void GenerateScript(object sender,EventArgs e)
	{
		ppController.GetScriptErrors();
		WiiMouseBaseController contr;
		// The controller object stays locked for the whole modal dialog, so other code locking the
		// same object waits until the dialog closes.
		lock(contr=currentController)
		{
			SetScriptText(ppController.OpenScriptDialog(this,GetScriptText()));
		}
	}

	/// <summary>
	/// Every control's change event lands here and marks the dialog as having pending changes.
	/// </summary>
	protected void OnSettingChanged(object sender,EventArgs e)
	{
		UpdateButtons(true);
	}
	#endregion

	/// <summary>
	/// Gets the current script.
	/// </summary>
	protected string GetScriptText()
	{
		return ScriptText;
	}

	/// <summary>
	/// Sets the current script and refreshes the script status when it changes.
	/// </summary>
	protected void SetScriptText(string value)
	{
		// check if we're changing anything
		if((ScriptText==null)||(!ScriptText.Equals(value)))
		{
			// The first assignment, from null during RefreshState, updates the status without
			// marking the dialog dirty; later changes such as "x" to "" do mark it dirty.
			bool triggerUpdates=(ScriptText!=null);
			ScriptText=value;
			UpdateScriptStatus();
			if(triggerUpdates) OnSettingChanged(this.btnLoadScript,new EventArgs());
		}
	}

	protected delegate void UiCallback();
}
