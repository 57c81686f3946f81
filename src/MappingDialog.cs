/*
 * Provides a modal dialog that edits one ControlBinding: its destination type, inversion,
 * saturation, center, dead zones, sensitivity, tolerance, screen offset and modifier keys.
 * Assigning Mapping copies the binding's values into the controls, and ShowMappingDialog then
 * decides which sections appear and sizes the form before showing it. While the dialog is open, a
 * 10 ms timer draws a preview from a temporary copy of the binding with the current control values
 * applied, so the stored binding changes only when OK runs ApplyMappingSettings on it. Mapping and
 * Input must both be set before ShowMappingDialog, because section selection reads both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

/* -----------------------------------------------
 * Custom libraries
 * -------------------------------------------- */
using PPJoyInterface;

internal sealed class MappingDialog : Form
{
    private IContainer components;
    private GroupBox analogSettingsGroupBox;
    private Label negativeSaturationLabel;
    private TrackBar negativeSaturationTrackBar;
    private Label sensitivityValueLabel;
    private Label positiveSaturationValueLabel;
    private Label negativeSaturationValueLabel;
    private Label sensitivityLabel;
    private Label positiveSaturationLabel;
    private TrackBar sensitivityTrackBar;
    private TrackBar positiveSaturationTrackBar;
    private Label negativeDeadZoneValueLabel;
    private Label negativeDeadZoneLabel;
    private TrackBar negativeDeadZoneTrackBar;
    private Label positiveDeadZoneValueLabel;
    private Label positiveDeadZoneLabel;
    private TrackBar positiveDeadZoneTrackBar;
    private GroupBox previewGroupBox;
    private PictureBox previewPictureBox;
    private Timer previewTimer;
    private GroupBox modifierKeysGroupBox;
    private ListView modifierKeysListView;
    private Panel headerPanel;
    private Label destinationLabel;
    private CheckBox invertCheckBox;
    private DestinationComboBox destinationComboBox;
    private Panel buttonPanel;
    private Button cancelButton;
    private Button okButton;
    private Panel sectionsPanel;
    private GroupBox screenGroupBox;
    private ScreenComboBox screenComboBox;
    private Label screenLabel;
    private GroupBox toleranceGroupBox;
    private Label toleranceValueLabel;
    private Label toleranceLabel;
    private TrackBar toleranceTrackBar;
    private Label centerValueLabel;
    private Label centerLabel;
    private TrackBar centerTrackBar;
    private ContextMenuStrip resetContextMenu;
    private ToolStripMenuItem resetMenuItem;

    /// <summary>
    /// Binding being edited; it is written only when OK is clicked, and it is read by
    /// UpdateSectionTags, so it must be assigned before the dialog is shown.
    /// </summary>
    protected ControlBinding mapping;
    /// <summary>
    /// Source control passed to DrawMapping on every preview tick; its kind also decides whether
    /// the tolerance section is shown.
    /// </summary>
    protected ControlBase input;

    /// <summary>
    /// Starts true in the constructor; when false, UpdateSectionTags gives the analog group a Tag
    /// of 0, which hides it.
    /// </summary>
    protected bool showAnalogSettings;

    internal MappingDialog()
    {
        this.showAnalogSettings = true;
        this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        // components owns the reset context menu and the preview timer, so disposing it also
        // disposes the timer.
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Trackbars hold settings in thousandths: ApplyMappingSettings divides by 1000, and the value
    /// labels show Value / 10, so 1000 displays as 100. Each trackbar's Tag string is the value
    /// that the reset menu item restores through Convert.ToInt32. The Tag strings set here on the
    /// section group boxes are replaced by integers in UpdateSectionTags before LayoutSections
    /// casts them. On each timer tick the preview bitmap is created once at the picture box's
    /// client size and redrawn onto a ControlBinding copy of mapping.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        this.analogSettingsGroupBox = new GroupBox();
        this.sensitivityValueLabel = new Label();
        this.positiveDeadZoneValueLabel = new Label();
        this.negativeDeadZoneValueLabel = new Label();
        this.positiveSaturationValueLabel = new Label();
        this.centerValueLabel = new Label();
        this.negativeSaturationValueLabel = new Label();
        this.sensitivityLabel = new Label();
        this.positiveDeadZoneLabel = new Label();
        this.negativeDeadZoneLabel = new Label();
        this.positiveSaturationLabel = new Label();
        this.centerLabel = new Label();
        this.negativeSaturationLabel = new Label();
        this.sensitivityTrackBar = new TrackBar();
        this.resetContextMenu = new ContextMenuStrip(this.components);
        this.resetMenuItem = new ToolStripMenuItem();
        this.positiveDeadZoneTrackBar = new TrackBar();
        this.negativeDeadZoneTrackBar = new TrackBar();
        this.centerTrackBar = new TrackBar();
        this.positiveSaturationTrackBar = new TrackBar();
        this.negativeSaturationTrackBar = new TrackBar();
        this.previewGroupBox = new GroupBox();
        this.previewPictureBox = new PictureBox();
        this.previewTimer = new Timer(this.components);
        this.modifierKeysGroupBox = new GroupBox();
        this.modifierKeysListView = new ListView();
        this.headerPanel = new Panel();
        this.destinationLabel = new Label();
        this.invertCheckBox = new CheckBox();
        this.destinationComboBox = new DestinationComboBox();
        this.buttonPanel = new Panel();
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.sectionsPanel = new Panel();
        this.toleranceGroupBox = new GroupBox();
        this.toleranceValueLabel = new Label();
        this.toleranceLabel = new Label();
        this.toleranceTrackBar = new TrackBar();
        this.screenGroupBox = new GroupBox();
        this.screenLabel = new Label();
        this.screenComboBox = new ScreenComboBox();
        this.analogSettingsGroupBox.SuspendLayout();
        ((ISupportInitialize) (this.sensitivityTrackBar)).BeginInit();
        this.resetContextMenu.SuspendLayout();
        ((ISupportInitialize) (this.positiveDeadZoneTrackBar)).BeginInit();
        ((ISupportInitialize) (this.negativeDeadZoneTrackBar)).BeginInit();
        ((ISupportInitialize) (this.centerTrackBar)).BeginInit();
        ((ISupportInitialize) (this.positiveSaturationTrackBar)).BeginInit();
        ((ISupportInitialize) (this.negativeSaturationTrackBar)).BeginInit();
        this.previewGroupBox.SuspendLayout();
        ((ISupportInitialize) (this.previewPictureBox)).BeginInit();
        this.modifierKeysGroupBox.SuspendLayout();
        this.headerPanel.SuspendLayout();
        this.buttonPanel.SuspendLayout();
        this.sectionsPanel.SuspendLayout();
        this.toleranceGroupBox.SuspendLayout();
        ((ISupportInitialize) (this.toleranceTrackBar)).BeginInit();
        this.screenGroupBox.SuspendLayout();
        this.SuspendLayout();
        this.analogSettingsGroupBox.Controls.Add(this.sensitivityValueLabel);
        this.analogSettingsGroupBox.Controls.Add(this.positiveDeadZoneValueLabel);
        this.analogSettingsGroupBox.Controls.Add(this.negativeDeadZoneValueLabel);
        this.analogSettingsGroupBox.Controls.Add(this.positiveSaturationValueLabel);
        this.analogSettingsGroupBox.Controls.Add(this.centerValueLabel);
        this.analogSettingsGroupBox.Controls.Add(this.negativeSaturationValueLabel);
        this.analogSettingsGroupBox.Controls.Add(this.sensitivityLabel);
        this.analogSettingsGroupBox.Controls.Add(this.positiveDeadZoneLabel);
        this.analogSettingsGroupBox.Controls.Add(this.negativeDeadZoneLabel);
        this.analogSettingsGroupBox.Controls.Add(this.positiveSaturationLabel);
        this.analogSettingsGroupBox.Controls.Add(this.centerLabel);
        this.analogSettingsGroupBox.Controls.Add(this.negativeSaturationLabel);
        this.analogSettingsGroupBox.Controls.Add(this.sensitivityTrackBar);
        this.analogSettingsGroupBox.Controls.Add(this.positiveDeadZoneTrackBar);
        this.analogSettingsGroupBox.Controls.Add(this.negativeDeadZoneTrackBar);
        this.analogSettingsGroupBox.Controls.Add(this.centerTrackBar);
        this.analogSettingsGroupBox.Controls.Add(this.positiveSaturationTrackBar);
        this.analogSettingsGroupBox.Controls.Add(this.negativeSaturationTrackBar);
        this.analogSettingsGroupBox.Location = new Point(6, 6);
        this.analogSettingsGroupBox.Name = StringDecoder.Decode(-1375337882);
        this.analogSettingsGroupBox.Size = new Size(362, 422);
        this.analogSettingsGroupBox.TabIndex = 3;
        this.analogSettingsGroupBox.TabStop = false;
        this.analogSettingsGroupBox.Tag = StringDecoder.Decode(-1375337843);
        this.analogSettingsGroupBox.Text = StringDecoder.Decode(-1375337851);
        this.sensitivityValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.sensitivityValueLabel.AutoSize = true;
        this.sensitivityValueLabel.Location = new Point(305, 374);
        this.sensitivityValueLabel.Name = StringDecoder.Decode(-1375337823);
        this.sensitivityValueLabel.Size = new Size(21, 13);
        this.sensitivityValueLabel.TabIndex = 17;
        this.sensitivityValueLabel.Text = StringDecoder.Decode(-1375337804);
        this.positiveDeadZoneValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.positiveDeadZoneValueLabel.AutoSize = true;
        this.positiveDeadZoneValueLabel.Location = new Point(305, 310);
        this.positiveDeadZoneValueLabel.Name = StringDecoder.Decode(-1375337779);
        this.positiveDeadZoneValueLabel.Size = new Size(21, 13);
        this.positiveDeadZoneValueLabel.TabIndex = 14;
        this.positiveDeadZoneValueLabel.Text = StringDecoder.Decode(-1375337804);
        this.negativeDeadZoneValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.negativeDeadZoneValueLabel.AutoSize = true;
        this.negativeDeadZoneValueLabel.Location = new Point(305, 245);
        this.negativeDeadZoneValueLabel.Name = StringDecoder.Decode(-1375337747);
        this.negativeDeadZoneValueLabel.Size = new Size(21, 13);
        this.negativeDeadZoneValueLabel.TabIndex = 11;
        this.negativeDeadZoneValueLabel.Text = StringDecoder.Decode(-1375337804);
        this.positiveSaturationValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.positiveSaturationValueLabel.AutoSize = true;
        this.positiveSaturationValueLabel.Location = new Point(305, 180);
        this.positiveSaturationValueLabel.Name = StringDecoder.Decode(-1375337715);
        this.positiveSaturationValueLabel.Size = new Size(21, 13);
        this.positiveSaturationValueLabel.TabIndex = 8;
        this.positiveSaturationValueLabel.Text = StringDecoder.Decode(-1375337804);
        this.centerValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.centerValueLabel.AutoSize = true;
        this.centerValueLabel.Location = new Point(305, 50);
        this.centerValueLabel.Name = StringDecoder.Decode(-1375337705);
        this.centerValueLabel.Size = new Size(21, 13);
        this.centerValueLabel.TabIndex = 2;
        this.centerValueLabel.Text = StringDecoder.Decode(-1375337804);
        this.negativeSaturationValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.negativeSaturationValueLabel.AutoSize = true;
        this.negativeSaturationValueLabel.Location = new Point(305, 115);
        this.negativeSaturationValueLabel.Name = StringDecoder.Decode(-1375337668);
        this.negativeSaturationValueLabel.Size = new Size(21, 13);
        this.negativeSaturationValueLabel.TabIndex = 5;
        this.negativeSaturationValueLabel.Text = StringDecoder.Decode(-1375337804);
        this.sensitivityLabel.AutoSize = true;
        this.sensitivityLabel.Location = new Point(12, 348);
        this.sensitivityLabel.Name = StringDecoder.Decode(-1375337658);
        this.sensitivityLabel.Size = new Size(54, 13);
        this.sensitivityLabel.TabIndex = 15;
        this.sensitivityLabel.Text = StringDecoder.Decode(-1375327862);
        this.positiveDeadZoneLabel.AutoSize = true;
        this.positiveDeadZoneLabel.Location = new Point(12, 284);
        this.positiveDeadZoneLabel.Name = StringDecoder.Decode(-1375337644);
        this.positiveDeadZoneLabel.Size = new Size(118, 13);
        this.positiveDeadZoneLabel.TabIndex = 12;
        this.positiveDeadZoneLabel.Text = StringDecoder.Decode(-1375337601);
        this.negativeDeadZoneLabel.AutoSize = true;
        this.negativeDeadZoneLabel.Location = new Point(12, 219);
        this.negativeDeadZoneLabel.Name = StringDecoder.Decode(-1375337574);
        this.negativeDeadZoneLabel.Size = new Size(115, 13);
        this.negativeDeadZoneLabel.TabIndex = 9;
        this.negativeDeadZoneLabel.Text = StringDecoder.Decode(-1375337563);
        this.positiveSaturationLabel.AutoSize = true;
        this.positiveSaturationLabel.Location = new Point(12, 154);
        this.positiveSaturationLabel.Name = StringDecoder.Decode(-1375337536);
        this.positiveSaturationLabel.Size = new Size(108, 13);
        this.positiveSaturationLabel.TabIndex = 6;
        this.positiveSaturationLabel.Text = StringDecoder.Decode(-1375337515);
        this.centerLabel.AutoSize = true;
        this.centerLabel.Location = new Point(12, 24);
        this.centerLabel.Name = StringDecoder.Decode(-1375337475);
        this.centerLabel.Size = new Size(35, 13);
        this.centerLabel.TabIndex = 0;
        this.centerLabel.Text = StringDecoder.Decode(-1375338483);
        this.negativeSaturationLabel.AutoSize = true;
        this.negativeSaturationLabel.Location = new Point(12, 89);
        this.negativeSaturationLabel.Name = StringDecoder.Decode(-1375338470);
        this.negativeSaturationLabel.Size = new Size(105, 13);
        this.negativeSaturationLabel.TabIndex = 3;
        this.negativeSaturationLabel.Text = StringDecoder.Decode(-1375338449);
        this.sensitivityTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.sensitivityTrackBar.ContextMenuStrip = this.resetContextMenu;
        this.sensitivityTrackBar.LargeChange = 100;
        this.sensitivityTrackBar.Location = new Point(15, 363);
        this.sensitivityTrackBar.Maximum = 3000;
        this.sensitivityTrackBar.Name = StringDecoder.Decode(-1375338441);
        this.sensitivityTrackBar.Size = new Size(284, 45);
        this.sensitivityTrackBar.SmallChange = 10;
        this.sensitivityTrackBar.TabIndex = 16;
        this.sensitivityTrackBar.Tag = StringDecoder.Decode(-1375338428);
        this.sensitivityTrackBar.TickFrequency = 200;
        this.sensitivityTrackBar.ValueChanged += delegate(object sender, EventArgs e)
        {
            this.sensitivityValueLabel.Text = (this.sensitivityTrackBar.Value / 10.0f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324001);
        };
        ToolStripItemCollection items = this.resetContextMenu.Items;
        ToolStripItem[] toolStripItems = new ToolStripItem[1]
        {
            this.resetMenuItem
        };
        items.AddRange(toolStripItems);
        this.resetContextMenu.Name = StringDecoder.Decode(-1375338401);
        this.resetContextMenu.Size = new Size(222, 26);
        this.resetMenuItem.Name = StringDecoder.Decode(-1375338400);
        this.resetMenuItem.Size = new Size(221, 22);
        this.resetMenuItem.Text = StringDecoder.Decode(-1375338377);
        this.resetMenuItem.Click += delegate(object sender, EventArgs e)
        {
            if (this.resetContextMenu.SourceControl is TrackBar)
            {
                ((TrackBar) this.resetContextMenu.SourceControl).Value = Convert.ToInt32((string) ((TrackBar) this.resetContextMenu.SourceControl).Tag);
            }
        };
        this.positiveDeadZoneTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.positiveDeadZoneTrackBar.ContextMenuStrip = this.resetContextMenu;
        this.positiveDeadZoneTrackBar.LargeChange = 100;
        this.positiveDeadZoneTrackBar.Location = new Point(15, 298);
        this.positiveDeadZoneTrackBar.Maximum = 1000;
        this.positiveDeadZoneTrackBar.Name = StringDecoder.Decode(-1375338325);
        this.positiveDeadZoneTrackBar.Size = new Size(284, 45);
        this.positiveDeadZoneTrackBar.SmallChange = 10;
        this.positiveDeadZoneTrackBar.TabIndex = 13;
        this.positiveDeadZoneTrackBar.Tag = StringDecoder.Decode(-1375337843);
        this.positiveDeadZoneTrackBar.TickFrequency = 100;
        this.positiveDeadZoneTrackBar.ValueChanged += this.SaturationTrackChanged;
        this.negativeDeadZoneTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.negativeDeadZoneTrackBar.ContextMenuStrip = this.resetContextMenu;
        this.negativeDeadZoneTrackBar.LargeChange = 100;
        this.negativeDeadZoneTrackBar.Location = new Point(15, 234);
        this.negativeDeadZoneTrackBar.Maximum = 1000;
        this.negativeDeadZoneTrackBar.Name = StringDecoder.Decode(-1375338315);
        this.negativeDeadZoneTrackBar.Size = new Size(284, 45);
        this.negativeDeadZoneTrackBar.SmallChange = 10;
        this.negativeDeadZoneTrackBar.TabIndex = 10;
        this.negativeDeadZoneTrackBar.Tag = StringDecoder.Decode(-1375337843);
        this.negativeDeadZoneTrackBar.TickFrequency = 100;
        this.negativeDeadZoneTrackBar.ValueChanged += delegate(object sender, EventArgs e)
        {
            this.negativeDeadZoneValueLabel.Text = (this.negativeDeadZoneTrackBar.Value / 10.0f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324001);
        };
        this.centerTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.centerTrackBar.ContextMenuStrip = this.resetContextMenu;
        this.centerTrackBar.LargeChange = 100;
        this.centerTrackBar.Location = new Point(15, 39);
        this.centerTrackBar.Maximum = 1000;
        this.centerTrackBar.Minimum = -1000;
        this.centerTrackBar.Name = StringDecoder.Decode(-1375338273);
        this.centerTrackBar.Size = new Size(284, 45);
        this.centerTrackBar.SmallChange = 10;
        this.centerTrackBar.TabIndex = 1;
        this.centerTrackBar.Tag = StringDecoder.Decode(-1375337843);
        this.centerTrackBar.TickFrequency = 100;
        this.centerTrackBar.ValueChanged += this.MinimumTrackChanged;
        this.positiveSaturationTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.positiveSaturationTrackBar.ContextMenuStrip = this.resetContextMenu;
        this.positiveSaturationTrackBar.LargeChange = 100;
        this.positiveSaturationTrackBar.Location = new Point(15, 169);
        this.positiveSaturationTrackBar.Maximum = 1000;
        this.positiveSaturationTrackBar.Name = StringDecoder.Decode(-1375338258);
        this.positiveSaturationTrackBar.Size = new Size(284, 45);
        this.positiveSaturationTrackBar.SmallChange = 10;
        this.positiveSaturationTrackBar.TabIndex = 7;
        this.positiveSaturationTrackBar.Tag = StringDecoder.Decode(-1375337843);
        this.positiveSaturationTrackBar.TickFrequency = 100;
        this.positiveSaturationTrackBar.ValueChanged += delegate(object sender, EventArgs e)
        {
            this.positiveSaturationValueLabel.Text = (this.positiveSaturationTrackBar.Value / 10.0f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324001);
        };
        this.negativeSaturationTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.negativeSaturationTrackBar.ContextMenuStrip = this.resetContextMenu;
        this.negativeSaturationTrackBar.LargeChange = 100;
        this.negativeSaturationTrackBar.Location = new Point(15, 104);
        this.negativeSaturationTrackBar.Maximum = 1000;
        this.negativeSaturationTrackBar.Name = StringDecoder.Decode(-1375338254);
        this.negativeSaturationTrackBar.Size = new Size(284, 45);
        this.negativeSaturationTrackBar.SmallChange = 10;
        this.negativeSaturationTrackBar.TabIndex = 4;
        this.negativeSaturationTrackBar.Tag = StringDecoder.Decode(-1375337843);
        this.negativeSaturationTrackBar.TickFrequency = 100;
        this.negativeSaturationTrackBar.ValueChanged += delegate(object sender, EventArgs e)
        {
            this.negativeSaturationValueLabel.Text = (this.negativeSaturationTrackBar.Value / 10.0f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324001);
        };
        this.previewGroupBox.Controls.Add(this.previewPictureBox);
        this.previewGroupBox.Location = new Point(374, 6);
        this.previewGroupBox.Name = StringDecoder.Decode(-1375338234);
        this.previewGroupBox.Size = new Size(366, 339);
        this.previewGroupBox.TabIndex = 6;
        this.previewGroupBox.TabStop = false;
        this.previewGroupBox.Tag = StringDecoder.Decode(-1375338218);
        this.previewGroupBox.Text = StringDecoder.Decode(-1375338193);
        this.previewPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.previewPictureBox.BackColor = Color.Black;
        this.previewPictureBox.BorderStyle = BorderStyle.Fixed3D;
        this.previewPictureBox.Location = new Point(7, 20);
        this.previewPictureBox.Name = StringDecoder.Decode(-1375338179);
        this.previewPictureBox.Size = new Size(353, 308);
        this.previewPictureBox.TabIndex = 0;
        this.previewPictureBox.TabStop = false;
        this.previewTimer.Interval = 10;
        this.previewTimer.Tick += delegate(object sender, EventArgs e)
        {
            if (this.previewPictureBox.Image == null)
            {
                this.previewPictureBox.Image = new Bitmap(this.previewPictureBox.ClientSize.Width, this.previewPictureBox.ClientSize.Height);
            }

            using (Graphics graphics = Graphics.FromImage(this.previewPictureBox.Image))
            {
                using (ControlBinding binding = new ControlBinding(this.mapping))
                {
                    this.ApplyMappingSettings(binding);
                    binding.ClaimMouse();
                    graphics.Clear(Color.Black);
                    binding.DrawMapping(graphics, this.Font, this.previewPictureBox.ClientRectangle, this.input, binding.IsPositiveOnly());
                    binding.ReleaseMouse();
                }

                this.previewPictureBox.Invalidate();
            }
        };
        this.modifierKeysGroupBox.Controls.Add(this.modifierKeysListView);
        this.modifierKeysGroupBox.Location = new Point(6, 434);
        this.modifierKeysGroupBox.Name = StringDecoder.Decode(-1375338163);
        this.modifierKeysGroupBox.Size = new Size(362, 54);
        this.modifierKeysGroupBox.TabIndex = 7;
        this.modifierKeysGroupBox.TabStop = false;
        this.modifierKeysGroupBox.Tag = StringDecoder.Decode(-1375338158);
        this.modifierKeysGroupBox.Text = StringDecoder.Decode(-1375338134);
        this.modifierKeysListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.modifierKeysListView.CheckBoxes = true;
        this.modifierKeysListView.Location = new Point(7, 19);
        this.modifierKeysListView.MultiSelect = false;
        this.modifierKeysListView.Name = StringDecoder.Decode(-1375338114);
        this.modifierKeysListView.Scrollable = false;
        this.modifierKeysListView.Size = new Size(349, 29);
        this.modifierKeysListView.TabIndex = 0;
        this.modifierKeysListView.Tag = StringDecoder.Decode(-1375338158);
        this.modifierKeysListView.TileSize = new Size(1, 1);
        this.modifierKeysListView.UseCompatibleStateImageBehavior = false;
        this.modifierKeysListView.View = View.List;
        this.headerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.headerPanel.Controls.Add(this.destinationLabel);
        this.headerPanel.Controls.Add(this.invertCheckBox);
        this.headerPanel.Controls.Add(this.destinationComboBox);
        this.headerPanel.Location = new Point(0, 0);
        this.headerPanel.Name = StringDecoder.Decode(-1375327193);
        this.headerPanel.Size = new Size(759, 56);
        this.headerPanel.TabIndex = 8;
        this.destinationLabel.AutoSize = true;
        this.destinationLabel.Location = new Point(12, 9);
        this.destinationLabel.Name = StringDecoder.Decode(-1375338109);
        this.destinationLabel.Size = new Size(31, 13);
        this.destinationLabel.TabIndex = 3;
        this.destinationLabel.Text = StringDecoder.Decode(-1375338095);
        this.invertCheckBox.AutoSize = true;
        this.invertCheckBox.Location = new Point(53, 33);
        this.invertCheckBox.Name = StringDecoder.Decode(-1375338068);
        this.invertCheckBox.Size = new Size(181, 17);
        this.invertCheckBox.TabIndex = 5;
        this.invertCheckBox.Text = StringDecoder.Decode(-1375338052);
        this.invertCheckBox.UseVisualStyleBackColor = true;
        this.destinationComboBox.DrawMode = DrawMode.OwnerDrawVariable;
        this.destinationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.destinationComboBox.FormattingEnabled = true;
        this.destinationComboBox.Location = new Point(53, 6);
        this.destinationComboBox.Name = StringDecoder.Decode(-1375338029);
        this.destinationComboBox.Size = new Size(249, 21);
        this.destinationComboBox.TabIndex = 4;
        this.destinationComboBox.GetItemDrawText += new DestinationComboBox.ItemDrawTextHandler(this.DestinationGetItemDrawText);
        this.buttonPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.buttonPanel.Controls.Add(this.cancelButton);
        this.buttonPanel.Controls.Add(this.okButton);
        this.buttonPanel.Location = new Point(0, 703);
        this.buttonPanel.Name = StringDecoder.Decode(-1375325528);
        this.buttonPanel.Size = new Size(759, 40);
        this.buttonPanel.TabIndex = 9;
        this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new Point(672, 7);
        this.cancelButton.Name = StringDecoder.Decode(-1375330214);
        this.cancelButton.Size = new Size(75, 23);
        this.cancelButton.TabIndex = 7;
        this.cancelButton.Text = StringDecoder.Decode(-1375325512);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Location = new Point(12, 7);
        this.okButton.Name = StringDecoder.Decode(-1375330097);
        this.okButton.Size = new Size(75, 23);
        this.okButton.TabIndex = 6;
        this.okButton.Text = StringDecoder.Decode(-1375325515);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += this.OkButtonClick;
        this.sectionsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.sectionsPanel.Controls.Add(this.toleranceGroupBox);
        this.sectionsPanel.Controls.Add(this.screenGroupBox);
        this.sectionsPanel.Controls.Add(this.previewGroupBox);
        this.sectionsPanel.Controls.Add(this.analogSettingsGroupBox);
        this.sectionsPanel.Controls.Add(this.modifierKeysGroupBox);
        this.sectionsPanel.Location = new Point(0, 56);
        this.sectionsPanel.Name = StringDecoder.Decode(-1375338016);
        this.sectionsPanel.Size = new Size(759, 648);
        this.sectionsPanel.TabIndex = 10;
        this.toleranceGroupBox.Controls.Add(this.toleranceValueLabel);
        this.toleranceGroupBox.Controls.Add(this.toleranceLabel);
        this.toleranceGroupBox.Controls.Add(this.toleranceTrackBar);
        this.toleranceGroupBox.Location = new Point(6, 550);
        this.toleranceGroupBox.Name = StringDecoder.Decode(-1375338000);
        this.toleranceGroupBox.Size = new Size(362, 91);
        this.toleranceGroupBox.TabIndex = 9;
        this.toleranceGroupBox.TabStop = false;
        this.toleranceGroupBox.Tag = StringDecoder.Decode(-1375338158);
        this.toleranceGroupBox.Text = StringDecoder.Decode(-1375336957);
        this.toleranceValueLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.toleranceValueLabel.AutoSize = true;
        this.toleranceValueLabel.Location = new Point(305, 50);
        this.toleranceValueLabel.Name = StringDecoder.Decode(-1375336914);
        this.toleranceValueLabel.Size = new Size(21, 13);
        this.toleranceValueLabel.TabIndex = 15;
        this.toleranceValueLabel.Text = StringDecoder.Decode(-1375337804);
        this.toleranceLabel.AutoSize = true;
        this.toleranceLabel.Location = new Point(12, 24);
        this.toleranceLabel.Name = StringDecoder.Decode(-1375336884);
        this.toleranceLabel.Size = new Size(54, 13);
        this.toleranceLabel.TabIndex = 16;
        this.toleranceLabel.Text = StringDecoder.Decode(-1375327862);
        this.toleranceTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.toleranceTrackBar.LargeChange = 100;
        this.toleranceTrackBar.Location = new Point(15, 40);
        this.toleranceTrackBar.Maximum = 3000;
        this.toleranceTrackBar.Minimum = 1;
        this.toleranceTrackBar.Name = StringDecoder.Decode(-1375336875);
        this.toleranceTrackBar.Size = new Size(284, 45);
        this.toleranceTrackBar.SmallChange = 10;
        this.toleranceTrackBar.TabIndex = 17;
        this.toleranceTrackBar.TickFrequency = 200;
        this.toleranceTrackBar.Value = 1;
        this.toleranceTrackBar.ValueChanged += this.PulseTrackChanged;
        this.screenGroupBox.Controls.Add(this.screenLabel);
        this.screenGroupBox.Controls.Add(this.screenComboBox);
        this.screenGroupBox.Location = new Point(6, 490);
        this.screenGroupBox.Name = StringDecoder.Decode(-1375336835);
        this.screenGroupBox.Size = new Size(362, 54);
        this.screenGroupBox.TabIndex = 8;
        this.screenGroupBox.TabStop = false;
        this.screenGroupBox.Tag = StringDecoder.Decode(-1375338158);
        this.screenGroupBox.Text = StringDecoder.Decode(-1375336807);
        this.screenLabel.AutoSize = true;
        this.screenLabel.Location = new Point(12, 26);
        this.screenLabel.Name = StringDecoder.Decode(-1375336795);
        this.screenLabel.Size = new Size(76, 13);
        this.screenLabel.TabIndex = 1;
        this.screenLabel.Text = StringDecoder.Decode(-1375336757);
        this.screenComboBox.FormattingEnabled = true;
        this.screenComboBox.Location = new Point(94, 23);
        this.screenComboBox.Name = StringDecoder.Decode(-1375336737);
        this.screenComboBox.Screen = -2;
        this.screenComboBox.Size = new Size(169, 21);
        this.screenComboBox.TabIndex = 0;
        this.AutoScaleDimensions = new SizeF(6.0f, 13.0f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(759, 743);
        this.Controls.Add(this.headerPanel);
        this.Controls.Add(this.buttonPanel);
        this.Controls.Add(this.sectionsPanel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringDecoder.Decode(-1375336733);
        this.StartPosition = FormStartPosition.CenterParent;
        this.Shown += this.OnShown;
        this.analogSettingsGroupBox.ResumeLayout(false);
        this.analogSettingsGroupBox.PerformLayout();
        ((ISupportInitialize) (this.sensitivityTrackBar)).EndInit();
        this.resetContextMenu.ResumeLayout(false);
        ((ISupportInitialize) (this.positiveDeadZoneTrackBar)).EndInit();
        ((ISupportInitialize) (this.negativeDeadZoneTrackBar)).EndInit();
        ((ISupportInitialize) (this.centerTrackBar)).EndInit();
        ((ISupportInitialize) (this.positiveSaturationTrackBar)).EndInit();
        ((ISupportInitialize) (this.negativeSaturationTrackBar)).EndInit();
        this.previewGroupBox.ResumeLayout(false);
        ((ISupportInitialize) (this.previewPictureBox)).EndInit();
        this.modifierKeysGroupBox.ResumeLayout(false);
        this.headerPanel.ResumeLayout(false);
        this.headerPanel.PerformLayout();
        this.buttonPanel.ResumeLayout(false);
        this.sectionsPanel.ResumeLayout(false);
        this.toleranceGroupBox.ResumeLayout(false);
        this.toleranceGroupBox.PerformLayout();
        ((ISupportInitialize) (this.toleranceTrackBar)).EndInit();
        this.screenGroupBox.ResumeLayout(false);
        this.screenGroupBox.PerformLayout();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Section tags and layout are recomputed on every call, so the form's size matches the current
    /// mapping, input and ShowAnalogSettings.
    /// </summary>
    internal DialogResult ShowMappingDialog()
    {
        this.UpdateSectionTags();
        return this.ShowDialog();
    }

    internal DialogResult ShowMappingDialog(IWin32Window owner)
    {
        this.UpdateSectionTags();
        return this.ShowDialog(owner);
    }

    /// <summary>
    /// The setter immediately calls LoadFromMapping, so the controls reflect the new binding before
    /// the dialog is shown.
    /// </summary>
    public ControlBinding Mapping
    {
	    get
	    {
            return this.mapping;
        }
	    set
	    {
            this.mapping = value; 
            this.LoadFromMapping();
        }
    }

    /// <summary>
    /// Only stored; the new value takes effect on the next preview tick and on the next
    /// ShowMappingDialog.
    /// </summary>
    public ControlBase Input
    {
	    get
	    {
            return this.input;
        }
	    set
	    { 
            this.input = value;
        }
    }

    /// <summary>
    /// Read only by UpdateSectionTags, so a change applies at the next ShowMappingDialog.
    /// </summary>
    public bool ShowAnalogSettings {
	    get {
            return this.showAnalogSettings;
        }
	    set {
            this.showAnalogSettings = value;
        }
    }

    /// <summary>
    /// Copies every control into the given binding; a null binding is ignored. Trackbar values
    /// become fractions, so sensitivity 1500 gives 1.5 and center -250 gives -0.25. It is used both
    /// on the temporary preview copy and, on OK, on the stored mapping.
    /// </summary>
    protected void ApplyMappingSettings(ControlBinding binding)
    {
        if (binding != null)
        {
            // With no selected destination (SelectedIndex -1), the binding keeps its current type.
            if (this.destinationComboBox.SelectedIndex >= 0)
            {
                binding.SetDestinationType((MappingDestinationTypeEnum) this.destinationComboBox.Items[this.destinationComboBox.SelectedIndex]);
            }
            binding.SetScreenOffset(this.screenComboBox.Screen);
            binding.SetInverted(this.invertCheckBox.Checked);
            binding.SetNegativeSaturation(this.negativeSaturationTrackBar.Value / 1000.0f);
            binding.SetPositiveSaturation(this.positiveSaturationTrackBar.Value / 1000.0f);
            binding.SetCenter(this.centerTrackBar.Value / 1000.0f);
            binding.SetNegativeDeadZone(this.negativeDeadZoneTrackBar.Value / 1000.0f);
            binding.SetPositiveDeadZone(this.positiveDeadZoneTrackBar.Value / 1000.0f);
            binding.SetSensitivity(this.sensitivityTrackBar.Value / 1000.0f);
            binding.SetTolerance(this.toleranceTrackBar.Value / 1000.0f);
            // Item Tags hold the Keys values that LoadFromMapping stored, so checked items convert
            // directly to keys.
            List<Keys> list = new List<Keys>();
            foreach (ListViewItem item in this.modifierKeysListView.Items)
            {
                if (item.Checked)
                {
                    Keys keys = (Keys) item.Tag;
                    list.Add(keys);
                }
            }

            // When no modifier is checked, the binding receives null rather than an empty array.
            if (list.Count == 0)
            {
                binding.SetModifierKeys(null);
                return;
            }
            else
            {
                binding.SetModifierKeys(list.ToArray());
            }
        }
    }

    /// <summary>
    /// Tag meanings for LayoutSections: -1 means the preview, 0 means hidden, and any positive
    /// value means stacked in the left column. The distinct positive numbers do not set the order;
    /// the order in sectionsPanel.Controls does. Modifier keys appear for key destinations and
    /// mouse wheel destinations. Screen appears for mouse destinations that are not positive-only.
    /// Tolerance appears for mouse destinations when the input is digital, or when the mapping is
    /// horizontal or positive-only.
    /// </summary>
    protected void UpdateSectionTags()
    {
        this.previewGroupBox.Tag = -1;
        this.analogSettingsGroupBox.Tag = this.showAnalogSettings ? 1 : 0;
        this.modifierKeysGroupBox.Tag = this.mapping.GetDestinationClass() == MappingDestinationClassEnum.Key || (this.mapping.GetDestinationClass() == MappingDestinationClassEnum.Mouse && DestinationHelper.IsWheel(this.mapping.GetDestinationType())) ? 2 : 0;
        this.screenGroupBox.Tag = this.mapping.GetDestinationClass() == MappingDestinationClassEnum.Mouse && !this.mapping.IsPositiveOnly() ? 3 : 0;
        this.toleranceGroupBox.Tag = this.mapping.GetDestinationClass() == MappingDestinationClassEnum.Mouse && (this.input.GetKind() == ControlBase.ControlKind.Digital || this.mapping.IsHorizontal() || this.mapping.IsPositiveOnly())
            ? 4 : 0;
        this.LayoutSections();
    }

    /// <summary>
    /// Stacks the positive-tagged sections 6 px apart, then places the preview below them if the
    /// stack is under 300 px tall, otherwise beside them. With only the analog group shown, yValue
    /// is 6+422+6=434, so the preview goes right at Left 374, maxWidth becomes 740, the preview's
    /// height stretches to 422, and ClientSize becomes 746 by 434+56+40=530.
    /// </summary>
    protected void LayoutSections()
    {
        const int iSpace = 6;

        var maxWidth = iSpace;
        var yValue = iSpace;
        foreach (Control c in this.sectionsPanel.Controls)
        {
            // Every control in sectionsPanel must hold an int Tag here, or the cast throws.
            if ((int) c.Tag > 0)
            {
                c.Left = iSpace;
                c.Top = yValue;
                maxWidth = Math.Max(maxWidth, c.Width + iSpace);
                yValue += c.Height + iSpace;
            }
            c.Visible = (int) c.Tag != 0;
        }

        // For example, modifier keys alone give yValue 66, so the preview sits at Top 66 and
        // yValue grows to 66+339+6=411.
        if (yValue < 300)
        {
            foreach (Control c in this.sectionsPanel.Controls)
            {
                if ((int) c.Tag == -1)
                {
                    c.Left = iSpace;
                    c.Top = yValue;
                    maxWidth = Math.Max(maxWidth, c.Width + iSpace);
                    yValue += c.Height + iSpace;
                }
                c.Visible = (int) c.Tag != 0;
            }
        }
        else
        {
            foreach (Control c in this.sectionsPanel.Controls)
            {
                if ((int) c.Tag == -1)
                {
                    c.Left = maxWidth + iSpace;
                    c.Top = iSpace;
                    maxWidth = c.Left + c.Width;
                    yValue = Math.Max(yValue, c.Height + iSpace);
                    // Stretches the preview to the full stack height, minus the top and bottom
                    // gaps, without ever shrinking it.
                    c.Height = Math.Max(yValue - iSpace*2, c.Height);
                }
                c.Visible = (int) c.Tag != 0;
            }
        }

        // Header and button panel heights are added because sectionsPanel only covers the area
        // between them.
        this.ClientSize = new Size(maxWidth + iSpace, yValue + this.headerPanel.Height + this.buttonPanel.Height);
    }

    protected void ApplyToMapping() {
        this.ApplyMappingSettings(this.mapping);
    }

    /// <summary>
    /// With a binding, this fills the destination list for its class and, for key or wheel
    /// destinations, adds the four modifier items and checks those already set on the binding.
    /// Trackbar values are the binding values times 1000, truncated, so 0.25 becomes 250.
    /// TrackBar.Value throws when given a value outside its range, so center must lie in -1..1,
    /// saturation and dead zones in 0..1, sensitivity in 0..3, and tolerance in 0.001..3.
    /// </summary>
    protected void LoadFromMapping()
    {
        if (this.mapping != null)
        {
            MappingDestinationClassEnum md = this.mapping.GetDestinationClass();
            // A class value of 0 adds no destination types, so the list stays empty.
            if (md != 0)
            {
                foreach (MappingDestinationTypeEnum md2 in DestinationHelper.GetDestinationTypes(md))
                {
                    this.destinationComboBox.Items.Add(md2);
                }
            }

            if (md == MappingDestinationClassEnum.Key || (this.mapping.GetDestinationClass() == MappingDestinationClassEnum.Mouse && DestinationHelper.IsWheel(this.mapping.GetDestinationType())))
            {
                this.modifierKeysListView.Clear();
                this.modifierKeysListView.Items.Add(new ListViewItem
                {
                    Tag = Keys.ShiftKey,
                    Text = StringDecoder.Decode(-1375325336)
                });
                this.modifierKeysListView.Items.Add(new ListViewItem
                {
                    Tag = Keys.ControlKey,
                    Text = StringDecoder.Decode(-1375325350)
                });
                this.modifierKeysListView.Items.Add(new ListViewItem
                {
                    Tag = Keys.Menu,
                    Text = StringDecoder.Decode(-1375325376)
                });
                this.modifierKeysListView.Items.Add(new ListViewItem
                {
                    Tag = Keys.LWin,
                    Text = StringDecoder.Decode(-1375336695)
                });

                if (this.mapping.GetModifierKeys() != null)
                {
                    for (int i = 0; i < this.modifierKeysListView.Items.Count; i++)
                    {
                        Keys keys = (Keys) this.modifierKeysListView.Items[i].Tag;

                        foreach (Keys keys2 in this.mapping.GetModifierKeys())
                        {
                            if (keys2 == keys)
                            {
                                this.modifierKeysListView.Items[i].Checked = true;
                                break;
                            }
                        }
                    }
                }
            }

            this.screenComboBox.Screen = this.mapping.GetScreenOffset();
            // IndexOf returns -1 when the type is not in the list, which leaves nothing selected.
            this.destinationComboBox.SelectedIndex = this.destinationComboBox.Items.IndexOf(this.mapping.GetDestinationType());
            // The destination choice is locked when the class is flagged.
            this.destinationComboBox.Enabled = !MappingDestinationExtensions.IsFlagged(md);
            this.invertCheckBox.Enabled = true;
            this.invertCheckBox.Checked = this.mapping.GetInverted();
            this.negativeSaturationTrackBar.Value = (int) (this.mapping.GetNegativeSaturation() * 1000.0f);
            this.positiveSaturationTrackBar.Value = (int) (this.mapping.GetPositiveSaturation() * 1000.0f);
            this.centerTrackBar.Value = (int) (this.mapping.GetCenter() * 1000.0f);
            this.negativeDeadZoneTrackBar.Value = (int) (this.mapping.GetNegativeDeadZone() * 1000.0f);
            this.positiveDeadZoneTrackBar.Value = (int) (this.mapping.GetPositiveDeadZone() * 1000.0f);
            this.sensitivityTrackBar.Value = (int) (this.mapping.GetSensitivity() * 1000.0f);
            this.toleranceTrackBar.Value = (int) (this.mapping.GetTolerance()*1000.0f);
        }
        else
        {
            // With no binding, the controls are reset to neutral values, with sensitivity 1000
            // meaning 1.0, and the editing controls are disabled.
            this.negativeSaturationTrackBar.Value = this.positiveSaturationTrackBar.Value = this.centerTrackBar.Value = this.negativeDeadZoneTrackBar.Value = 0;
            this.sensitivityTrackBar.Value = 1000;
            this.negativeSaturationTrackBar.Enabled = this.positiveSaturationTrackBar.Enabled = this.centerTrackBar.Enabled = this.sensitivityTrackBar.Enabled = this.destinationComboBox.Enabled = false;
            this.destinationComboBox.Items.Clear();
            this.invertCheckBox.Checked = false;
            this.invertCheckBox.Enabled = false;
            this.modifierKeysListView.Clear();
            this.Text = StringDecoder.Decode(-1375336701);
        }
    }

    /// <summary>
    /// Updates the center value label with centerTrackBar.Value / 10.
    /// </summary>
    protected void MinimumTrackChanged(object sender, EventArgs e)
    {
        this.centerValueLabel.Text = (this.centerTrackBar.Value / 10.0f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324001);
    }

    /// <summary>
    /// Updates the positive dead zone label with positiveDeadZoneTrackBar.Value / 10.
    /// </summary>
    protected void SaturationTrackChanged(object sender, EventArgs e)
    {
        this.positiveDeadZoneValueLabel.Text = (this.positiveDeadZoneTrackBar.Value / 10.0f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324001);
    }

    /// <summary>
    /// Updates the tolerance label; with the trackbar minimum of 1, the smallest display is 0.1.
    /// </summary>
    protected void PulseTrackChanged(object sender, EventArgs e)
    {
        this.toleranceValueLabel.Text = (this.toleranceTrackBar.Value / 10.0f).ToString(StringDecoder.Decode(-1375324041)) + StringDecoder.Decode(-1375324001);
    }

    /// <summary>
    /// The preview timer starts only once the form is shown, so no preview is drawn before it is
    /// visible.
    /// </summary>
    protected void OnShown(object sender, EventArgs e)
    {
        this.previewTimer.Enabled = true;
    }

    protected void OkButtonClick(object sender, EventArgs e)
    {
        // okButton's DialogResult closes the dialog after this handler copies the controls into
        // the stored mapping.
        this.ApplyToMapping();
    }

    /// <summary>
    /// Replaces the destination item's text with the display text from its MappingAttribute when
    /// one exists; otherwise the enum value is drawn as it is.
    /// </summary>
    private void DestinationGetItemDrawText(object sender, DestinationComboBox.ItemDrawTextEventArgs e)
    {
        MappingAttribute md = DestinationHelper.GetMappingAttribute((MappingDestinationTypeEnum) e.TextObject);
        if (md != null)
        {
            string text = DestinationHelper.GetMappingAttribute((MappingDestinationTypeEnum) e.TextObject).GetDisplayText();
            if (text != null)
            {
                e.TextObject = text;
            }
        }
    }
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        // Stopping the timer here ends preview redraws once the dialog has closed.
        this.previewTimer.Enabled = false;
        base.OnFormClosed(e);
    }
}
