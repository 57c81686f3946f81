using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using WiimoteLib;
using Xunit;

// The scan MainForm2 runs (DeviceScanner through WiimoteHandle) against the stand-in remote.
public class DeviceTests : StandInRemoteTests
{
  public DeviceTests() : base("device")
  {
  }

  public override void Dispose()
  {
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_MOTIONPLUS", null);
    base.Dispose();
  }

  string RemoteState()
  {
    for (int i = 0; i < 100 && !File.Exists(stateFile); i++) Thread.Sleep(20);
    return File.ReadAllText(stateFile);
  }

  static void WaitFor(Func<bool> condition)
  {
    for (int i = 0; i < 250 && !condition(); i++) Thread.Sleep(20);
  }

  [Fact]
  public void ScanFindsAndConnectsTheRemote()
  {
    WiimoteHandle remote = Scan();
    Assert.True(remote.IsConnected());
    Assert.True(remote.IsAvailable());
    Assert.Equal(ExtensionType.None, remote.GetState().ExtensionType);
    Assert.Equal(100.0f, remote.GetState().Battery);
    // InitializeDevice asked for IR + extension + accelerometer reports and lit every LED.
    WaitFor(() => RemoteState().Contains("leds 1 1 1 1"));
    Assert.Contains("leds 1 1 1 1", RemoteState());
    Assert.Contains("mode 0x37 continuous", RemoteState());
    Assert.Contains("ir 1 mode 1", RemoteState());
  }

  [Fact]
  public void ReportFileArrivesParsedInOrder()
  {
    WiimoteHandle remote = Scan();
    var states = new List<WiimoteState>();
    remote.AddStateChanged((s, e) => { lock (states) states.Add(e.state); });
    File.WriteAllLines(reports, new[] {
      "pace 5",
      "buttons A; accel 0 0 1; ir 100 200 2, 300 200 2",
      "buttons none",
      "ir 140 210 3, 340 210 3",
      "accel 1 0 0",
    });
    WaitFor(() => { lock (states) return states.Any(s => s.AccelState.Values.X > 0.5f); });
    // The remote reports continuously, so each state may come more than once: keep the changes.
    List<WiimoteState> seen;
    lock (states) seen = states.SkipWhile(s => !s.ButtonState.A).ToList();
    var changes = seen.Where((s, i) => i == 0 || Key(s) != Key(seen[i - 1])).ToList();
    Assert.Equal(4, changes.Count);

    Assert.True(changes[0].ButtonState.A);
    Assert.False(changes[1].ButtonState.A);
    IRSensor[] first = changes[0].IRState.IRSensors, moved = changes[2].IRState.IRSensors;
    Assert.True(first[0].Found && first[1].Found && !first[2].Found);
    Assert.Equal(100, first[0].RawPosition.X);
    Assert.Equal(300, first[1].RawPosition.X);
    Assert.Equal(140, moved[0].RawPosition.X);
    Assert.Equal(210, moved[1].RawPosition.Y);
    Assert.Equal(200 / 767.0f, first[1].Position.Y, 4);
    Assert.Equal(1.0f, changes[0].AccelState.Values.Z, 2);
    Assert.Equal(0.0f, changes[0].AccelState.Values.X, 2);
    Assert.Equal(1.0f, changes[3].AccelState.Values.X, 2);
    Assert.Equal(0.0f, changes[3].AccelState.Values.Z, 2);
  }

  static string Key(WiimoteState s) =>
    $"{s.ButtonState.A} {s.IRState.IRSensors[0].RawPosition.X} {s.AccelState.RawValues.X}";

  [Fact]
  public void PluggedExtensionIsIdentified()
  {
    WiimoteHandle remote = Scan();
    var plugged = new List<ExtensionType>();
    remote.AddExtensionHandler((s, e) => { lock (plugged) plugged.Add(e.extensionType); });
    File.WriteAllLines(reports, new[] { "extension nunchuk", "wait 300", "extension none" });
    WaitFor(() => { lock (plugged) return plugged.Count >= 2; });
    Assert.Equal(new[] { ExtensionType.Nunchuk, ExtensionType.None }, plugged.ToArray());
    Assert.False(remote.GetState().Extension);
  }

  [Fact]
  public void MotionPlusTurnsOnAndItsRatesArriveInDegreesPerSecond()
  {
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_MOTIONPLUS", "1");
    WiimoteHandle remote = Scan();
    Assert.True(remote.HasMotionPlus());
    remote.EnableMotionPlus(true);
    WaitFor(() => remote.GetState().ExtensionType == ExtensionType.MotionPlus);
    Assert.Equal(ExtensionType.MotionPlus, remote.GetState().ExtensionType);

    // Yaw and pitch in slow mode, roll past it in fast mode.
    File.WriteAllLines(reports, new[] { "motionplus 30 -60 1000" });
    // The remote may read the file while it is written: wait for the line's last value.
    WaitFor(() => remote.GetState().MotionPlusState.GyroState.Values.Roll > 999);
    GyroState gyro = remote.GetState().MotionPlusState.GyroState;
    Assert.Equal(30f, gyro.Values.Yaw, 1);
    Assert.Equal(-60f, gyro.Values.Pitch, 1);
    Assert.InRange(gyro.Values.Roll, 999.5f, 1000.5f);
    Assert.True(gyro.RollFast && !gyro.YawFast && !gyro.PitchFast);

    // The next report's rates become the zero point.
    remote.CalculateMotionPlusBias();
    WaitFor(() => !remote.IsMotionPlusCalibrating());
    Thread.Sleep(100);
    Assert.Equal(0f, remote.GetState().MotionPlusState.GyroState.Values.Yaw);
    Assert.Equal(0f, remote.GetState().MotionPlusState.GyroState.Values.Roll);

    remote.EnableMotionPlus(false);
    WaitFor(() => remote.GetState().ExtensionType == ExtensionType.None);
    Assert.False(remote.GetState().Extension);
  }

  [Fact]
  public void RumbleAndLedsReachTheRemote()
  {
    WiimoteHandle remote = Scan();
    remote.SetLEDs(false, true, false, true);
    remote.SetRumble(true);
    WaitFor(() => RemoteState().Contains("rumble 1"));
    Assert.Contains("leds 0 1 0 1", RemoteState());
    Assert.Contains("rumble 1", RemoteState());
    remote.SetRumble(false);
    WaitFor(() => RemoteState().Contains("rumble 0"));
    Assert.Contains("leds 0 1 0 1\nrumble 0", RemoteState());
  }
}
