using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Threading;
using WiimoteLib;
using WiiMouseUtils.Processing;
using Xunit;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;

// The trackers each controller hands its remote's states to: the pointer from the sensor bar's two
// dots, button changes, Motion Plus orientation, the finger pinch, the glasses' tilt-hold and the
// sketch pen's four-corner calibration.
public class TrackerTests
{
  // A state as the remote reports it: buttons, accelerometer, up to four IR dots (0..1 of the
  // camera's view), extension and Motion Plus rates in degrees per second.
  static WiimoteState State(params PointF[] dots)
  {
    var s = new WiimoteState();
    s.ExtensionType = ExtensionType.None;
    s.AccelState.Values.Z = 1f;
    for (int i = 0; i < dots.Length; i++)
    {
      s.IRState.IRSensors[i].Found = true;
      s.IRState.IRSensors[i].Position.X = dots[i].X;
      s.IRState.IRSensors[i].Position.Y = dots[i].Y;
      s.IRState.IRSensors[i].Size = 2;
    }
    return s;
  }

  static void Near(float expected, float actual, float tolerance = 0.001f)
  {
    Assert.InRange(actual, expected - tolerance, expected + tolerance);
  }

  [Fact]
  public void MotionPlusRatesTurnThePointerVector()
  {
    var tracker = new PointerState();
    var data = new WiimoteInterop.WiimoteData();
    var info = new WiimoteInterop.WiimoteDeviceInfo();
    var s = State();
    s.ExtensionType = ExtensionType.MotionPlus;
    s.AccelState.Values.Z = 0f;
    s.MotionPlusState.GyroState.Values.Pitch = 90f;
    tracker.ProcessState(null, s);
    Thread.Sleep(100);
    tracker.ProcessState(null, s);

    // About 0.1 s at 90 degrees per second pitches the remote by about 9 degrees, which tilts
    // its pointer vector from (0, 0, 1) towards -Y.
    Assert.InRange(tracker.GetPitch(), 5f, 30f);
    tracker.UpdateReport(s.ExtensionType, ref data, ref info, ExtensionType.None);
    double pitch = tracker.GetPitch() * Math.PI / 180;
    Near(tracker.GetPitch(), data.MotionPlusPitch);
    Near(0f, data.MotionPlusPointerX);
    Near((float)-Math.Sin(pitch), data.MotionPlusPointerY);
    Near((float)Math.Cos(pitch), data.MotionPlusPointerZ);
    Assert.Equal(WiimoteInterop.CalibratingType.NotCalibrating, data.MotionPlusCalibrating);

    // The matrix sent to pipe clients comes back as the tracker's orientation.
    var back = (Math3D.Matrix4F)WiimoteInterop.Matrix4F.ConvertTo(data.MotionPlusRotationMatrix, typeof(Math3D.Matrix4F));
    Assert.Equal(tracker.GetOrientation(), back);
  }

  [Fact]
  public void FingersPinchPressesAtTheirCentre()
  {
    var tracker = new PointerTracker2();
    tracker.SetScale(1f);
    tracker.ProcessState(null, State(new PointF(0.3f, 0.4f), new PointF(0.5f, 0.4f)));
    Assert.False(tracker.IsPressed());
    Near(0.4f, tracker.CurrentOutput.X);
    Near(0.4f, tracker.CurrentOutput.Y);

    // The fingers close in to 0.04 apart: a press.
    tracker.ProcessState(null, State(new PointF(0.38f, 0.4f), new PointF(0.42f, 0.4f)));
    Assert.True(tracker.IsPressed());
    Assert.Equal(new PointF(1, 0), tracker.GetPressDirection());
  }

  [Fact]
  public void GlassesHoldStillForARightPressAndTiltForTheDirection()
  {
    var glasses = new PointF(0.5f, 0.5f);
    var hold = new TiltHoldGesture();
    hold.SetMode(TiltHoldGesture.GestureMode.Hold);
    hold.SetHoldSeconds(0.1f);
    hold.ProcessState(null, State(glasses));
    Assert.False(hold.IsPressed());

    // The second LED comes 0.1 from the first and stays: waiting, then after the hold time a
    // right press, the pointer held where the wait began.
    hold.ProcessState(null, State(glasses, new PointF(0.6f, 0.5f)));
    hold.ProcessState(null, State(glasses, new PointF(0.6f, 0.5f)));
    Assert.False(hold.IsPressed());
    Thread.Sleep(150);
    hold.ProcessState(null, State(glasses, new PointF(0.6f, 0.5f)));
    Assert.True(hold.IsPressed());
    Assert.Equal(new PointF(0, -1), hold.GetPressDirection());
    Assert.Equal(glasses, hold.CurrentOutput);
    Assert.Equal(TiltHoldGesture.GestureState.RightDown, hold.GetState());

    hold.ProcessState(null, State(glasses));
    Assert.False(hold.IsPressed());
    Assert.Equal(TiltHoldGesture.GestureState.NothingDown, hold.GetState());

    // Tilt mode: the pair tilted past the angle limit presses right, level presses left.
    var tilt = new TiltHoldGesture();
    tilt.SetMode(TiltHoldGesture.GestureMode.Tilt);
    tilt.ProcessState(null, State(glasses, new PointF(0.587f, 0.55f)));
    Assert.True(tilt.IsPressed());
    Assert.Equal(new PointF(0, -1), tilt.GetPressDirection());
    tilt.ProcessState(null, State(glasses));
    tilt.ProcessState(null, State(glasses, new PointF(0.6f, 0.51f)));
    Assert.Equal(new PointF(1, 0), tilt.GetPressDirection());
  }
}

[CollectionDefinition("stand-in remote", DisableParallelization = true)]
public class StandInRemoteCollection { }

// The stand-in remote plays a report file; its reports reach the trackers as the controllers
// join them, on the remote's report thread.
[Collection("stand-in remote")]
public class TrackerStandInTests : IDisposable
{
  readonly string dir = Path.Combine(Path.GetTempPath(), "tracker-tests-" + Guid.NewGuid().ToString("N"));
  readonly string reports;

  public TrackerStandInTests()
  {
    Directory.CreateDirectory(dir);
    reports = Path.Combine(dir, "reports.txt");
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_REPORTS", reports);
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_STATE", Path.Combine(dir, "remote.state"));
  }

  public void Dispose()
  {
    WiimoteHandle.ReleaseAll();
    try { Directory.Delete(dir, true); } catch (IOException) { }
  }

  // MainForm2's scan (DeviceScanner, taken from past its hidden-Guid field initialisers).
  static WiimoteHandle Scan()
  {
    var inputs = new List<WiimoteHandle>();
    var scanner = (DeviceScanner)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DeviceScanner));
    scanner.Configure(inputs, false, false, -1, (s, t) => { }, (s, t) => { }, s => { }, s => { }, s => { }, null);
    return Assert.Single(inputs);
  }

  static void WaitFor(Func<bool> condition)
  {
    for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(10);
  }

  // A dot at 0..1 of the camera's view, in the camera's pixels.
  static string Dot(PointF p) => $"{Math.Round(p.X * 1023)} {Math.Round(p.Y * 767)} 2";

  [Fact]
  public void PointerFollowsTheSensorBarDotsAndReportsButtonChangesInOrder()
  {
    WiimoteHandle remote = Scan();
    // As the named-pipe controller joins them: each report to its tracker, then to the data.
    var tracker = new PointerState();
    tracker.SetOffScreenMode(OffScreenModeType.NaN);
    var changes = new List<string>();
    tracker.AddButtonChangedHandler((changed, current) =>
      changes.Add((changed.A ? "A" + (current.A ? "+" : "-") : "") + (changed.B ? "B" + (current.B ? "+" : "-") : "")));
    var data = new WiimoteInterop.WiimoteData();
    var info = new WiimoteInterop.WiimoteDeviceInfo();
    remote.AddStateHandler((s, e) =>
    {
      lock (changes)
      {
        tracker.ProcessState(remote, e.state);
        WiimoteStateMapper.MapState(remote, ref data, ref info, ExtensionType.None, false);
        tracker.UpdateReport(e.state.ExtensionType, ref data, ref info, ExtensionType.None);
      }
    });

    // Dots 0.2 apart spread the position by 1/(1-0.2)*1.2 = 1.5 about the centre; the remote
    // pointing right sees the dots move left.
    File.WriteAllLines(reports, new[] { "pace 10", "buttons none; accel 0 0 1; ir 307 384 2, 512 384 2", "wait 300" });
    WaitFor(() => { lock (changes) return Math.Abs(data.WiimotePointerX - 0.65f) < 0.01f; });
    lock (changes)
    {
      Assert.InRange(data.WiimotePointerX, 0.64f, 0.66f);
      Assert.InRange(data.WiimotePointerY, 0.49f, 0.51f);
      Assert.True(data.WiimoteIRSensor2.Found);
      Assert.InRange(data.WiimoteIRSensor2.Location.X, 0.49f, 0.51f);
      changes.Clear(); // whatever the remote held before this file
    }

    File.WriteAllLines(reports, new[] { "buttons A; ir 512 307 2, 716 307 2", "buttons A B", "buttons B", "wait 100" });
    // Smoothing moves the pointer a sixth of the way each report, until within 0.01 of the dots'.
    WaitFor(() => { lock (changes) return changes.Count == 3 && Math.Abs(data.WiimotePointerX - 0.35f) < 0.015f && Math.Abs(data.WiimotePointerY - 0.35f) < 0.015f; });
    lock (changes)
    {
      Assert.Equal(new[] { "A+", "B+", "A-" }, changes);
      Assert.InRange(data.WiimotePointerX, 0.335f, 0.365f);
      Assert.InRange(data.WiimotePointerY, 0.335f, 0.365f);
    }

    // No dots: the pointer is off screen, reported as NaN in this mode.
    File.WriteAllLines(reports, new[] { "ir none" });
    WaitFor(() => { lock (changes) return float.IsNaN(data.WiimotePointerX); });
    lock (changes) Assert.True(float.IsNaN(data.WiimotePointerX));
  }

  [Fact]
  public void PenDotMapsToTheScreenPointAfterFourCornerCalibration()
  {
    WiimoteHandle remote = Scan();
    // As the sketch pen controller sets it up: one mapping per real screen, not calibrated yet;
    // each report to the tracker, each state on to the calibration.
    var pen = new IrPointerTracker();
    var map = new ScreenCalibrationMap();
    map.Add(0, default(QuadrilateralMapper));
    pen.SetScreenMappings(map);
    pen.SetDropoutTimeout(100);
    bool dotSeen = true;
    remote.WiimoteChanged += (s, e) =>
    {
      pen.ProcessState(remote, e.state);
      dotSeen = e.state.IRState.IRSensors[0].Found;
    };
    Assert.False(pen.GetScreenMappingsValid());
    // The remote keeps what it last played: start from no dot.
    File.WriteAllLines(reports, new[] { "buttons none; accel 0 0 1; ir none" });
    WaitFor(() => !dotSeen);

    // The camera sees the screen mirrored and squeezed: screen (x, y) is camera
    // (0.8 - 0.6x, 0.2 + 0.5y). The pen is held on each target, 10% in from the corners, and lifted.
    Func<float, float, PointF> camera = (x, y) => new PointF(0.8f - 0.6f * x, 0.2f + 0.5f * y);
    var lines = new List<string> { "pace 10" };
    foreach (var target in new[] { new PointF(0.1f, 0.1f), new PointF(0.9f, 0.1f), new PointF(0.9f, 0.9f), new PointF(0.1f, 0.9f) })
    {
      lines.AddRange(new[] { "ir " + Dot(camera(target.X, target.Y)), "wait 100", "ir none", "wait 100" });
    }
    lines.Add("ir " + Dot(camera(0.25f, 0.75f)) + ", " + Dot(camera(0.3f, 0.75f)));
    Assert.True(pen.StartCalibration(false));
    try
    {
      File.WriteAllLines(reports, lines);
      for (int i = 0; i < 600 && pen.IsCalibrating(); i++)
      {
        pen.AdvanceCalibrationPoint();
        Thread.Sleep(5);
      }
    }
    finally
    {
      pen.CancelActiveCalibration();
    }
    Assert.True(pen.GetScreenMappingsValid());
    Assert.False(pen.StartCalibration(false));

    WaitFor(() => pen.IsPointerTracked());
    Assert.Equal(0, pen.GetSelectedIndex());
    Assert.InRange(pen.GetSmoothedPoint().X, 0.24f, 0.26f);
    Assert.InRange(pen.GetSmoothedPoint().Y, 0.74f, 0.76f);
    Rectangle bounds = ScreenGeometry.GetScreenBounds(0);
    Point absolute = ScreenGeometry.ToAbsolutePoint(pen.GetSelectedIndex(), pen.GetSmoothedPoint().X, pen.GetSmoothedPoint().Y);
    Assert.InRange(absolute.X - bounds.Left, bounds.Width * 0.24f, bounds.Width * 0.26f);
    Assert.InRange(absolute.Y - bounds.Top, bounds.Height * 0.74f, bounds.Height * 0.76f);
    // The pen's second LED next to the first counts only with clustering on.
    Assert.False(pen.IsAnchored());
    pen.SetClusterEnabled(true);
    WaitFor(() => pen.IsAnchored());
    Assert.True(pen.IsAnchored());

    // Lost for longer than the drop-out time: no longer tracked.
    File.WriteAllLines(reports, new[] { "ir none" });
    WaitFor(() => !pen.IsPointerTracked());
    Assert.False(pen.IsPointerTracked());
  }
}
