using System;
using System.Drawing;
using System.Windows.Forms;

using WiiMouseUtils.WiiMouseNamedPipe;

/// <summary>
/// Settings of the named-pipe controller: Motion Plus, off-screen movements and the pointer's
/// smoothing, jitter stop and dead zone.
/// </summary>
internal sealed class ControllerSettingsForm : ControllerDialog
{
	protected CheckBox MotionPlusCheckBox;
	protected CheckBox OffScreenCheckBox;
	protected Label SmoothingLabel;
	protected TrackBar SmoothingTrackBar;
	protected Label JitterStopLabel;
	protected TrackBar JitterStopTrackBar;
	protected Label DeadZoneLabel;
	protected TrackBar DeadZoneTrackBar;

	internal ControllerSettingsForm()
	{
		this.InitializeComponent();
	}

	/// <summary>
	/// The track bars hold hundredths (smoothing, dead zone) and thousandths (jitter stop).
	/// </summary>
	protected override void ApplyChanges()
	{
		WiiMouseNamedPipeController controller = (WiiMouseNamedPipeController)this.currentController;
		controller.SetMotionPlusEnabled(this.MotionPlusCheckBox.Checked);
		controller.SetOffScreenAllowed(this.OffScreenCheckBox.Checked);
		controller.SetSmoothing(this.SmoothingTrackBar.Value / 100f);
		controller.SetJitterStop(this.JitterStopTrackBar.Value / 1000f);
		controller.SetDeadZone(this.DeadZoneTrackBar.Value / 100f);
		base.ApplyChanges();
	}

	protected override void RefreshState()
	{
		WiiMouseNamedPipeController controller = (WiiMouseNamedPipeController)this.currentController;
		this.MotionPlusCheckBox.Checked = controller.IsMotionPlusEnabled();
		this.OffScreenCheckBox.Checked = controller.IsOffScreenAllowed();
		SetTrackValue(this.SmoothingTrackBar, controller.GetSmoothing() * 100f);
		SetTrackValue(this.JitterStopTrackBar, controller.GetJitterStop() * 1000f);
		SetTrackValue(this.DeadZoneTrackBar, controller.GetDeadZone() * 100f);
		base.RefreshState();
	}

	protected static void SetTrackValue(TrackBar track, float value)
	{
		track.Value = Math.Max(track.Minimum, Math.Min(track.Maximum, (int)Math.Round(value)));
	}

	protected void OnSettingChanged(object sender, EventArgs e)
	{
		this.UpdateButtons(true);
	}

	private void InitializeComponent()
	{
		this.MotionPlusCheckBox = new CheckBox();
		this.OffScreenCheckBox = new CheckBox();
		this.SmoothingLabel = new Label();
		this.SmoothingTrackBar = new TrackBar();
		this.JitterStopLabel = new Label();
		this.JitterStopTrackBar = new TrackBar();
		this.DeadZoneLabel = new Label();
		this.DeadZoneTrackBar = new TrackBar();
		this.pnlControls.SuspendLayout();
		this.SuspendLayout();
		this.MotionPlusCheckBox.AutoSize = true;
		this.MotionPlusCheckBox.Location = new Point(17, 12);
		this.MotionPlusCheckBox.Name = "MotionPlusCheckBox";
		this.MotionPlusCheckBox.Text = "Use Motion Plus";
		this.MotionPlusCheckBox.CheckedChanged += new EventHandler(this.OnSettingChanged);
		this.OffScreenCheckBox.AutoSize = true;
		this.OffScreenCheckBox.Location = new Point(17, 38);
		this.OffScreenCheckBox.Name = "OffScreenCheckBox";
		this.OffScreenCheckBox.Text = "Allow off-screen movements";
		this.OffScreenCheckBox.CheckedChanged += new EventHandler(this.OnSettingChanged);
		InitializeTrack(this.SmoothingLabel, this.SmoothingTrackBar, "Smoothing", 70, 100, 2000, 600);
		InitializeTrack(this.JitterStopLabel, this.JitterStopTrackBar, "Jitter stop", 115, 0, 100, 10);
		InitializeTrack(this.DeadZoneLabel, this.DeadZoneTrackBar, "Dead zone", 160, 100, 300, 120);
		this.pnlControls.Controls.Add(this.MotionPlusCheckBox);
		this.pnlControls.Controls.Add(this.OffScreenCheckBox);
		this.pnlControls.Controls.Add(this.SmoothingLabel);
		this.pnlControls.Controls.Add(this.SmoothingTrackBar);
		this.pnlControls.Controls.Add(this.JitterStopLabel);
		this.pnlControls.Controls.Add(this.JitterStopTrackBar);
		this.pnlControls.Controls.Add(this.DeadZoneLabel);
		this.pnlControls.Controls.Add(this.DeadZoneTrackBar);
		this.Name = "ControllerSettingsForm";
		this.Text = "Named Pipe";
		this.pnlControls.ResumeLayout(false);
		this.pnlControls.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private void InitializeTrack(Label label, TrackBar track, string text, int top, int minimum, int maximum, int value)
	{
		label.AutoSize = true;
		label.Location = new Point(14, top + 10);
		label.Text = text;
		track.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		track.AutoSize = false;
		track.Location = new Point(85, top);
		track.Size = new Size(312, 35);
		track.Minimum = minimum;
		track.Maximum = maximum;
		track.TickFrequency = (maximum - minimum) / 10;
		track.Value = value;
		track.Scroll += new EventHandler(this.OnSettingChanged);
	}
}
