using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WiiMouseUtils;
using WiiMouseUtils.WiiMouseFingers;
using WiiMouseUtils.WiiMouseGlasses;
using WiiMouseUtils.WiiMouseGlassesSingleLED;
using WiiMouseUtils.WiiMouseMPPointer;
using WiiMouseUtils.WiiMousePen;
using WiiMouseUtils.WiiMousePointer;
using WiiMouseUtils.WiiMouseSketchPen;
using Xunit;

// The controllers as ControllerManager makes them (constructor with the remote and the main form),
// driven by the stand-in remote's reports; the pointer is read from the X display.
[Collection("stand-in remote")]
public class ControllerTests : StandInRemoteTests
{
  const int ButtonPress = 4, ButtonRelease = 5;
  readonly Form owner = new Form();
  WiimoteHandle remote;
  readonly Rectangle screen = Screen.PrimaryScreen.Bounds;
  WiiMouseBaseController controller;

  public ControllerTests() : base("controller")
  {
    owner.Show();
    // As the main form's screen list does first, so the settings dialogs' screen lists find the
    // screens counted.
    ScreenManager.MakeIndex(0);
    // As the scan's InitializeDevice sets up each remote it finds.
    WiimoteHandle.EnumerateDevices(path => { remote = new WiimoteHandle(path); return false; });
    remote.Open();
    while (!remote.WaitUntilReady(100, 100)) { }
    remote.SetReportType(WiimoteLib.InputReport.IRExtensionAccel, ReportPriority.Maximum, true);
  }

  public override void Dispose()
  {
    controller.Dispose();
    controller.SetWiimote(null);
    foreach (Form left in Application.OpenForms.Cast<Form>().Where(f => f != owner).ToList())
    {
      left.Close();
    }
    owner.Dispose();
    base.Dispose();
  }

  static Bitmap Image() => new Bitmap(146, 70, PixelFormat.Format32bppArgb);

  T Make<T>(T made) where T : WiiMouseBaseController { controller = made; return made; }

  // Plays the lines; the remote then repeats the last state.
  void Play(params string[] lines) => File.WriteAllLines(reports, lines);

  static void Settle(int ms = 400) => Pump(() => false, ms);

  // Camera pixels of the stand-in (1024 x 768) for a point given 0..1.
  static string Dot(float x, float y) => $"{(int)(x * 1024)} {(int)(y * 768)} 2";

  // The X pointer once it has come to rest.
  static Point Pointer(InputTests.XWindow window)
  {
    Point last = window.Pointer();
    for (int i = 0; i < 50; i++)
    {
      Settle(150);
      Point now = window.Pointer();
      if (now == last) break;
      last = now;
    }
    return last;
  }

  // The button of the next X event of this type on the window, waiting for it; -1 if none comes.
  static int Next(InputTests.XWindow window, int type)
  {
    int button = window.Next(type);
    for (int i = 0; i < 300 && button == -1; i++)
    {
      Settle(10);
      button = window.Next(type);
    }
    return button;
  }

  [Fact]
  public void PointerFollowsTheDotsAndAClicksBScrollsWithTheDpad()
  {
    var c = Make(new WiiMousePointerController(remote, owner, Image(), new Point(73, 35), 0.5f, 1));
    // The standard cursor (no overlay cursor), so the X window gets the clicks.
    c.SetOverlaySuppressed(true);
    c.SetVerticalScroll(true);
    using (var window = new InputTests.XWindow(screen))
    {
      Play("ir " + Dot(0.4f, 0.5f) + ", " + Dot(0.6f, 0.5f));
      Point centre = Pointer(window);
      Assert.InRange(centre.X, screen.Width / 2 - 20, screen.Width / 2 + 20);
      Play("ir " + Dot(0.2f, 0.5f) + ", " + Dot(0.4f, 0.5f));
      Point moved = Pointer(window);
      Assert.True(Math.Abs(moved.X - centre.X) > screen.Width / 10, $"{centre} -> {moved}");
      Assert.InRange(moved.Y, centre.Y - 20, centre.Y + 20);

      Play("buttons A", "buttons none", "buttons B", "buttons none", "buttons Down", "buttons none");
      Assert.Equal(1, Next(window, ButtonPress));
      Assert.Equal(1, Next(window, ButtonRelease));
      Assert.Equal(3, Next(window, ButtonPress));
      Assert.Equal(3, Next(window, ButtonRelease));
      Assert.Equal(5, Next(window, ButtonPress));
      Assert.Equal(moved, window.Pointer());
    }
  }

  [Fact]
  public void MotionPlusRatesMoveTheMotionPlusPointer()
  {
    // A remote with a Motion Plus, connected anew; the controller turns its Motion Plus on.
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_MOTIONPLUS", "1");
    remote.Reconnect();
    while (!remote.WaitUntilReady(100, 100)) { }
    var c = Make(new WiiMouseMPPointerController(remote, owner, Image(), new Point(73, 35), 0.5f, 1));
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_MOTIONPLUS", null);
    c.SetOverlaySuppressed(true);
    Assert.True(Pump(() => remote.GetState().ExtensionType == WiimoteLib.ExtensionType.MotionPlus));
    using (var window = new InputTests.XWindow(screen))
    {
      // Held still in the tracker's resting pose, with no dots to re-zero it from, the
      // orientation is calibrated: the remote then points at the screen's centre.
      Play("accel 0 0 -1; motionplus 0 0 0; ir none");
      var tracker = Field<MotionPlusTracker>(c, "tracker");
      Assert.True(Pump(() => tracker.GetCalibrationStage() == MotionPlusTracker.CalibrationStage.WaitingForUse));
      Point centre = Pointer(window);
      Assert.InRange(centre.X, screen.Width / 2 - 20, screen.Width / 2 + 20);
      Assert.InRange(centre.Y, screen.Height / 2 - 20, screen.Height / 2 + 20);

      // Turning by roll moves the pointer sideways, by pitch up or down.
      Play("motionplus 0 0 30");
      Point turned = Pointer(window);
      Assert.True(Math.Abs(turned.X - centre.X) > screen.Width / 4, $"{centre} -> {turned}");
      Assert.InRange(turned.Y, centre.Y - 20, centre.Y + 20);
      // Still again, the heading is realigned to the centre.
      Play("motionplus 0 0 0");
      Assert.Equal(centre, Pointer(window));
      Play("motionplus 0 30 0");
      Point pitched = Pointer(window);
      Assert.True(Math.Abs(pitched.Y - centre.Y) > screen.Height / 4, $"{centre} -> {pitched}");
      Assert.InRange(pitched.X, centre.X - 20, centre.X + 20);
    }
  }

  [Fact]
  public void PenHomeShowsItsScreenAnnotatorAndTheNextTapHidesIt()
  {
    Make(new WiiMousePenPointerController(remote, owner, Image(), new Point(73, 35), 0.5f, 1));
    Play("buttons Home", "buttons none");
    Assert.True(Pump(() => Application.OpenForms.OfType<ScreenAnnotator>().Any()));
    Play("buttons Home", "buttons none");
    Assert.True(Pump(() => !Application.OpenForms.OfType<ScreenAnnotator>().Any()));
  }

  [Fact]
  public void SetWiimoteNullLeavesNoHandlerOnTheRemote()
  {
    var c = Make(new WiiMousePointerController(remote, owner, Image(), new Point(73, 35), 0.5f, 1));
    c.SetWiimote(null);
    var handlers = (Delegate)typeof(WiimoteHandle).GetField("WiimoteChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(remote);
    Assert.True(handlers == null || handlers.GetInvocationList().All(d => d.Target != c));
  }

  [Fact]
  public void SettingsFormAppliesToEachPointerType()
  {
    var pointer = Make(new WiiMousePointerController(remote, owner, Image(), new Point(73, 35), 0.5f, 1));
    ApplyInDialog<SettingsForm>(pointer, f =>
    {
      Assert.False(Field<TrackBar>(f, "ScaleTrack").Visible);
      Field<TrackBar>(f, "SmoothingTrack").Value = 1500;
      Field<CheckBox>(f, "HoldToAimCheck").Checked = true;
    });
    Assert.Equal(15f, pointer.GetTrackerScale());
    Assert.True(pointer.IsOverlaySuppressed());
    // The applied settings come back as a new start reads them.
    var again = Make(new WiiMousePointerController(remote, owner, Image(), new Point(73, 35), 0.5f, 1));
    again.DeserializeSettings(pointer.SerializeSettings());
    Assert.Equal(15f, again.GetTrackerScale());
    again.Dispose();
    again.SetWiimote(null);
    pointer.Dispose();
    pointer.SetWiimote(null);

    var motionPlus = Make(new WiiMouseMPPointerController(remote, owner, Image(), new Point(73, 35), 0.5f, 1));
    ApplyInDialog<SettingsForm>(motionPlus, f =>
    {
      Field<TrackBar>(f, "HorizontalSensitivityTrack").Value = 120;
      Field<TrackBar>(f, "DeadzoneTrack").Value = 40;
    });
    Assert.Equal(120f, motionPlus.GetScreenWidthCMs());
    Assert.Equal(0.04f, motionPlus.GetAverageScale(), 3);
  }

  [Fact]
  public void FingersMoveThePointerAPinchClicksAndCalibrationSetsTheCentre()
  {
    var c = Make(new WiiMouseFingersController(remote, owner, Image(), Image(), Image(), Image(), 1));
    c.SetOverlaySuppressed(true);
    using (var window = new InputTests.XWindow(screen))
    {
      Play("ir " + Dot(0.2f, 0.3f) + ", " + Dot(0.5f, 0.3f));
      Settle();
      // The dialog's calibration takes the dots' middle as the centre; Apply hands it over.
      ApplyInDialog<FingersSettingsForm>(c, f =>
      {
        PointF before = Field<PointF>(f, "CenterPoint");
        Field<Button>(f, "CalibrateButton").PerformClick();
        Assert.True(Pump(() => Field<PointF>(f, "CenterPoint") != before));
      });
      Assert.Equal(0.35f, c.GetCenterCalibration().X, 2);
      Assert.Equal(0.3f, c.GetCenterCalibration().Y, 2);
      Point centre = Pointer(window);
      Assert.InRange(centre.X, screen.Width / 2 - 20, screen.Width / 2 + 20);
      Assert.InRange(centre.Y, screen.Height / 2 - 20, screen.Height / 2 + 20);

      Play("ir " + Dot(0.33f, 0.3f) + ", " + Dot(0.37f, 0.3f));
      Assert.Equal(1, Next(window, ButtonPress));
      Play("ir " + Dot(0.2f, 0.3f) + ", " + Dot(0.5f, 0.3f));
      Assert.Equal(1, Next(window, ButtonRelease));
    }
  }

  [Fact]
  public void GlassesDotsMoveThePointer()
  {
    var c = Make(new WiiMouseGlassesController(remote, owner, Image(), Image(), Image(), Image(), 1));
    using (var window = new InputTests.XWindow(screen))
    {
      Play("ir " + Dot(0.45f, 0.5f) + ", " + Dot(0.55f, 0.5f));
      Point first = Pointer(window);
      Play("ir " + Dot(0.25f, 0.5f) + ", " + Dot(0.35f, 0.5f));
      Point moved = Pointer(window);
      Assert.NotEqual(first.X, moved.X);
      // The overlay dot shows where the pointer is.
      Assert.True(c.GetOverlay().IsShowing());
      Assert.True(c.GetOverlay().Bounds.Contains(moved), $"{c.GetOverlay().Bounds} {moved}");
    }
  }

  [Fact]
  public void SingleLedHeldStillRightClicks()
  {
    var c = Make(new WiiMouseGlassesSingleLEDController(remote, owner, Image(), Image(), Image(), Image(), 1));
    c.SetOverlaySuppressed(true);
    ApplyInDialog<SingleLedSettingsPanel>(c, f =>
    {
      Field<RadioButton>(f, "holdRadioButton").Checked = true;
      Field<TrackBar>(f, "holdTimeTrackBar").Value = 3;
    });
    Assert.Equal(TiltHoldGesture.GestureMode.Hold, c.GetRightClickMode());
    Assert.Equal(0.3f, c.GetHoldSeconds(), 3);
    using (var window = new InputTests.XWindow(screen))
    {
      Play("ir " + Dot(0.45f, 0.5f) + ", " + Dot(0.55f, 0.5f));
      Assert.Equal(3, Next(window, ButtonPress));
      Play("ir none");
      Assert.Equal(3, Next(window, ButtonRelease));
    }
  }

  [Fact]
  public void GlassesDialogAppliesItsSettings()
  {
    var c = Make(new WiiMouseGlassesController(remote, owner, Image(), Image(), Image(), Image(), 1));
    ApplyInDialog<MainForm>(c, f => Field<TrackBar>(f, "ThresholdTrackBar").Value = 50);
    Assert.Equal(0.05f, c.GetJitterStop(), 3);
  }

  [Fact]
  public void SketchPenCalibrationThenThePenDotPutsThePointerThereAndItIsSaved()
  {
    var c = Make(new WiiMouseSketchPenController(remote, owner, 1));
    PointF[] corners = { new PointF(0.2f, 0.2f), new PointF(0.8f, 0.2f), new PointF(0.8f, 0.8f), new PointF(0.2f, 0.8f) };
    Play("buttons A", "buttons none");
    Assert.True(Pump(() => c.IsPenDown()));
    foreach (PointF corner in corners)
    {
      Play("ir " + Dot(corner.X, corner.Y));
      Settle();
      Play("ir none");
      Settle();
    }
    Assert.True(Pump(() => !c.IsPenDown()));
    Assert.False(c.IsOutOfRange());
    using (var window = new InputTests.XWindow(screen))
    {
      // The first corner was the target 10% in from the top left.
      Play("ir " + Dot(0.2f, 0.2f));
      Point p = Pointer(window);
      Assert.InRange(p.X, screen.Width / 10 - 50, screen.Width / 10 + 50);
      Assert.InRange(p.Y, screen.Height / 10 - 50, screen.Height / 10 + 50);
      // The pen's dot presses the left button there; the pen leaving the camera's view releases it.
      Assert.Equal(1, Next(window, ButtonPress));
      Play("ir none");
      Assert.Equal(1, Next(window, ButtonRelease));
    }
    ApplyInDialog<SketchPenSettingsForm>(c, f => { Field<TrackBar>(f, "thresholdTrackBar").Value = 30; Field<TrackBar>(f, "keyboardTrackBar").Value = 150; });
    Assert.Equal(0.03f, c.GetJitterStop(), 3);
    Assert.Equal(150, c.GetKeyboardLedLostTimeout());
    // The dialog opens again on the applied keyboard time.
    ApplyInDialog<SketchPenSettingsForm>(c, f => Assert.Equal(150, Field<TrackBar>(f, "keyboardTrackBar").Value));

    string saved = c.SerializeSettings();
    var again = new WiiMouseSketchPenController(remote, owner, 1);
    again.DeserializeSettings(saved);
    Assert.False(again.IsOutOfRange());
    Assert.Equal(saved, again.SerializeSettings());
    again.Dispose();
    again.SetWiimote(null);
  }
}
