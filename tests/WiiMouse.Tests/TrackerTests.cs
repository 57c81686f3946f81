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

// The trackers each controller hands its remote's states to. The Motion Plus state is built here
// as the remote's parser fills it, so that only the tracker's integration is timed.
public class TrackerTests
{
  static void Near(float expected, float actual, float tolerance = 0.001f)
  {
    Assert.InRange(actual, expected - tolerance, expected + tolerance);
  }

  [Fact]
  public void MotionPlusRatesTurnThePointerVector()
  {
    // As the named-pipe controller joins its tracker: each state, then the data sent to clients.
    var tracker = new PointerState();
    var data = new WiimoteInterop.WiimoteData();
    var info = new WiimoteInterop.WiimoteDeviceInfo();
    var s = new WiimoteState();
    s.ExtensionType = ExtensionType.MotionPlus;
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
  public void ACopiedCalibrationGivenANewCornerLeavesTheOriginalsMapping()
  {
    var original = new QuadrilateralMapper(new PointF(0.2f, 0.2f), new PointF(0.8f, 0.2f), new PointF(0.8f, 0.8f), new PointF(0.2f, 0.8f), new SizeF(0f, 0f));
    var unit = new RectangleF(0f, 0f, 1f, 1f);
    PointF before = original.MapToRectangle(unit, new PointF(0.3f, 0.3f), MappingBehavior.Ignore).Value;
    var copy = original;
    copy.TopLeft = new PointF(0f, 0f);
    copy.MapToRectangle(unit, new PointF(0.3f, 0.3f), MappingBehavior.Ignore);
    Assert.Equal(before, original.MapToRectangle(unit, new PointF(0.3f, 0.3f), MappingBehavior.Ignore).Value);
  }

  [Fact]
  public void PipeMessagesFitTheChannelAndDecodeOnTheOtherEnd()
  {
    // Both ends register the message types through RegisterCodec; every message fits the
    // channels' 1024-byte buffer.
    var codec = new TypeIdRegistry();
    WiimoteInterop.RegisterCodec(codec);
    var data = new WiimoteInterop.WiimoteData { ID = 3, WiimoteButtonA = true, WiimotePointerX = 0.25f };
    data.WiimoteIRSensor4.Found = true;
    data.WiimoteIRSensor4.Location.Y = 0.75f;
    var report = new WiimoteInterop.ControllerStateReport { DeviceId = 3, FilePath = "/tmp/click.wav", Duration = 500 };
    var version = new WiimoteInterop.VersionInfo { DeviceCount = 1, Major = 2 };
    unsafe { version.DeviceIds[0] = 3; }
    foreach (object message in new object[] { data, report, version, new WiimoteInterop.MemoryWriteRequest(), new WiimoteInterop.WiimoteDeviceInfo() })
    {
      Assert.True(codec.TryGetId(message, out uint id));
      byte[] bytes = StructMarshaler.StructToBytes(message);
      Assert.InRange(bytes.Length, 1, 1024);
      byte[] frame = new byte[bytes.Length + 4];
      BitConverter.GetBytes(id).CopyTo(frame, 0);
      bytes.CopyTo(frame, 4);
      Assert.True(codec.TryDeserialize(frame, frame.Length, out object decoded, out Type type, out uint decodedId));
      Assert.Equal(message.GetType(), type);
      if (message is WiimoteInterop.WiimoteData)
      {
        var d = (WiimoteInterop.WiimoteData)decoded;
        Assert.True(d.WiimoteButtonA && d.WiimoteIRSensor4.Found);
        Assert.Equal(0.75f, d.WiimoteIRSensor4.Location.Y);
        Assert.Equal(0.25f, d.WiimotePointerX);
      }
      if (message is WiimoteInterop.ControllerStateReport)
        Assert.Equal("/tmp/click.wav", ((WiimoteInterop.ControllerStateReport)decoded).FilePath);
      if (message is WiimoteInterop.VersionInfo)
      {
        var v = (WiimoteInterop.VersionInfo)decoded;
        unsafe { Assert.Equal(3, v.DeviceIds[0]); }
      }
    }
  }
}

[CollectionDefinition("stand-in remote", DisableParallelization = true)]
public class StandInRemoteCollection { }

// The stand-in remote plays a report file; its reports reach the trackers as the controllers
// join them, on the remote's report thread.
[Collection("stand-in remote")]
public class TrackerStandInTests : StandInRemoteTests
{
  public TrackerStandInTests() : base("tracker")
  {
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
    remote.AddStateChanged((s, e) =>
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
    // The status control draws the pointer where it is, green while on screen.
    using (var bitmap = new Bitmap(200, 100))
    {
      using (var g = Graphics.FromImage(bitmap))
        lock (changes) tracker.DrawStatusText(g, 200, 100, remote.GetState(), remote, false);
      Color dot = bitmap.GetPixel(70, 35);
      Assert.True(dot.G > 100 && dot.R < 50, dot.ToString());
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
    bool dotSeen = true, penPlaced = false;
    remote.WiimoteChanged += (s, e) =>
    {
      pen.ProcessState(remote, e.state);
      dotSeen = e.state.IRState.IRSensors[0].Found;
      penPlaced = e.state.IRState.IRSensors[1].Found;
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

    // The last corner's dot may still be playing when the calibration ends: wait for the pen's.
    WaitFor(() => penPlaced && pen.IsPointerTracked());
    Thread.Sleep(100);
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

  [Fact]
  public void FingersPinchPressesAtTheirCentre()
  {
    WiimoteHandle remote = Scan();
    var fingers = new PointerTracker2();
    fingers.SetScale(1f);
    remote.AddStateChanged((s, e) => fingers.ProcessState(remote, e.state));
    File.WriteAllLines(reports, new[] { "pace 10", "buttons none; accel 0 0 1; ir 307 307 2, 512 307 2" });
    WaitFor(() => Math.Abs(fingers.CurrentOutput.X - 0.4f) < 0.005f);
    Assert.False(fingers.IsPressed());
    Assert.InRange(fingers.CurrentOutput.Y, 0.395f, 0.405f);

    // The fingers close in to 0.04 apart: a press, to the left.
    File.WriteAllLines(reports, new[] { "ir 389 307 2, 430 307 2" });
    WaitFor(() => fingers.IsPressed());
    Assert.True(fingers.IsPressed());
    Assert.Equal(new PointF(1, 0), fingers.GetPressDirection());
  }

  [Fact]
  public void GlassesTiltPressesAtOnceAndHoldPressesAfterItsTime()
  {
    WiimoteHandle remote = Scan();
    var tilt = new TiltHoldGesture();
    tilt.SetMode(TiltHoldGesture.GestureMode.Tilt);
    var hold = new TiltHoldGesture();
    hold.SetMode(TiltHoldGesture.GestureMode.Hold);
    hold.SetHoldSeconds(0.5f);
    remote.AddStateChanged((s, e) => { tilt.ProcessState(remote, e.state); hold.ProcessState(remote, e.state); });
    File.WriteAllLines(reports, new[] { "pace 10", "buttons none; accel 0 0 1; ir 512 384 2" });
    WaitFor(() => Math.Abs(tilt.CurrentOutput.X - 0.5f) < 0.01f);

    // The second LED comes 0.1 from the glasses' one, tilted 30 degrees: past the tilt's 10 degree
    // limit that is a right press at once; the hold waits, then presses right with the pointer
    // held where the wait began.
    File.WriteAllLines(reports, new[] { "ir 512 384 2, 601 422 2" });
    WaitFor(() => tilt.IsPressed());
    Assert.Equal(new PointF(0, -1), tilt.GetPressDirection());
    Assert.False(hold.IsPressed());
    WaitFor(() => hold.IsPressed());
    Assert.Equal(new PointF(0, -1), hold.GetPressDirection());
    Assert.InRange(hold.CurrentOutput.X, 0.49f, 0.51f);
    Assert.Equal(TiltHoldGesture.GestureState.RightDown, hold.GetState());

    File.WriteAllLines(reports, new[] { "ir 512 384 2" });
    WaitFor(() => !hold.IsPressed() && !tilt.IsPressed());
    Assert.Equal(TiltHoldGesture.GestureState.NothingDown, hold.GetState());

    // Level: a left press.
    File.WriteAllLines(reports, new[] { "ir 512 384 2, 614 390 2" });
    WaitFor(() => tilt.IsPressed());
    Assert.Equal(new PointF(1, 0), tilt.GetPressDirection());
  }
}
