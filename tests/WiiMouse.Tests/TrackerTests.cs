using System;
using System.Collections.Generic;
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
  public void PointerFollowsTheSensorBarDotsAndReportsButtonChangesInOrder()
  {
    // As the named-pipe controller joins it: off-screen mode, button handler, each state, report.
    var tracker = new PointerState();
    tracker.SetOffScreenMode(OffScreenModeType.NaN);
    var changes = new List<string>();
    tracker.AddButtonChangedHandler((changed, current) =>
      changes.Add((changed.A ? "A" + (current.A ? "+" : "-") : "") + (changed.B ? "B" + (current.B ? "+" : "-") : "")));
    var data = new WiimoteInterop.WiimoteData();
    var info = new WiimoteInterop.WiimoteDeviceInfo();

    // Dots 0.2 apart spread the position by 1/(1-0.2)*1.2 = 1.5 about the centre; the remote
    // pointing right sees the dots move left.
    var s = State(new PointF(0.3f, 0.5f), new PointF(0.5f, 0.5f));
    s.ButtonState.A = true;
    tracker.ProcessState(null, s);
    tracker.UpdateReport(s.ExtensionType, ref data, ref info, ExtensionType.None);
    Near(0.65f, data.WiimotePointerX);
    Near(0.5f, data.WiimotePointerY);

    for (int i = 0; i < 60; i++)
    {
      s = State(new PointF(0.5f, 0.4f), new PointF(0.7f, 0.4f));
      s.ButtonState.A = i < 30;
      s.ButtonState.B = i >= 10;
      tracker.ProcessState(null, s);
    }
    tracker.UpdateReport(s.ExtensionType, ref data, ref info, ExtensionType.None);
    Near(0.35f, data.WiimotePointerX, 0.02f);
    Near(0.35f, data.WiimotePointerY, 0.02f);
    Assert.Equal(new[] { "A+", "B+", "A-" }, changes);

    // No dots: the pointer is off screen, reported as NaN in this mode.
    tracker.ProcessState(null, State());
    tracker.UpdateReport(s.ExtensionType, ref data, ref info, ExtensionType.None);
    Assert.True(tracker.IsOffScreen());
    Assert.True(float.IsNaN(data.WiimotePointerX));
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

  [Fact]
  public void PenDotMapsToTheScreenPointAfterFourCornerCalibration()
  {
    // As the sketch pen controller sets it up: one mapping per real screen, not calibrated yet.
    var pen = new IrPointerTracker();
    var map = new ScreenCalibrationMap();
    map.Add(0, default(QuadrilateralMapper));
    pen.SetScreenMappings(map);
    pen.SetDropoutTimeout(100);
    Assert.False(pen.GetScreenMappingsValid());

    // The camera sees the screen mirrored and squeezed: screen (x, y) is camera
    // (0.8 - 0.6x, 0.2 + 0.5y). The targets stand 10% in from each corner.
    Func<float, float, PointF> camera = (x, y) => new PointF(0.8f - 0.6f * x, 0.2f + 0.5f * y);
    Assert.True(pen.StartCalibration(false));
    try
    {
      foreach (var target in new[] { new PointF(0.1f, 0.1f), new PointF(0.9f, 0.1f), new PointF(0.9f, 0.9f), new PointF(0.1f, 0.9f) })
      {
        Assert.True(pen.IsCalibrating());
        for (int i = 0; i < 3; i++)
        {
          pen.ProcessState(null, State(camera(target.X, target.Y)));
          pen.AdvanceCalibrationPoint();
        }
        pen.ProcessState(null, State());
        pen.AdvanceCalibrationPoint();
      }
    }
    finally
    {
      pen.CancelActiveCalibration();
    }
    Assert.True(pen.GetScreenMappingsValid());
    Assert.False(pen.StartCalibration(false));

    pen.ProcessState(null, State(camera(0.25f, 0.75f)));
    Assert.True(pen.IsPointerTracked());
    Assert.Equal(0, pen.GetSelectedIndex());
    Near(0.25f, pen.GetSmoothedPoint().X);
    Near(0.75f, pen.GetSmoothedPoint().Y);
    Rectangle bounds = ScreenGeometry.GetScreenBounds(0);
    Point absolute = ScreenGeometry.ToAbsolutePoint(pen.GetSelectedIndex(), pen.GetSmoothedPoint().X, pen.GetSmoothedPoint().Y);
    Assert.InRange(absolute.X - (bounds.Left + bounds.Width / 4), -1, 1);
    Assert.InRange(absolute.Y - (bounds.Top + bounds.Height * 3 / 4), -1, 1);
    Assert.False(pen.IsAnchored());

    // The pen's second LED next to the first, with clustering on.
    pen.SetClusterEnabled(true);
    pen.ProcessState(null, State(camera(0.25f, 0.75f), camera(0.3f, 0.75f)));
    Assert.True(pen.IsAnchored());

    // Lost for longer than the drop-out time: no longer tracked.
    pen.ProcessState(null, State());
    Assert.True(pen.IsPointerTracked());
    Thread.Sleep(150);
    Assert.False(pen.IsPointerTracked());
  }
}
