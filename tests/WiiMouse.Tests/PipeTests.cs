using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WiiMouseUtils.WiiMouseNamedPipe;
using Xunit;

// The Named Pipe controller on the stand-in remote serves it over the stand-in pipe to a
// DeviceManager client; its live data view draws the remote; its settings dialog applies.
[Collection("stand-in remote")]
public class PipeTests : StandInRemoteTests
{
  readonly Form owner = new Form();
  readonly WiimoteHandle remote;
  readonly WiiMouseNamedPipeController controller;

  public PipeTests() : base("pipe")
  {
    // The pipe names are this test's own, apart from other programs on the machine.
    Environment.SetEnvironmentVariable("WINAPI_PIPE_ROOT", dir);
    IntPtr handle = owner.Handle;
    remote = Scan();
    controller = new WiiMouseNamedPipeController(remote, owner, 1);
  }

  public override void Dispose()
  {
    controller.Dispose();
    owner.Dispose();
    base.Dispose();
  }

  string RemoteState() => File.Exists(stateFile) ? File.ReadAllText(stateFile) : "";

  [Fact]
  public void ClientFollowsTheRemoteAndDrivesItsRumbleAndLeds()
  {
    var manager = new DeviceManager(null);
    WiimoteEntry entry = null;
    bool started = false;
    manager.AddDeviceAddedHandler((m, e) => entry = e);
    try
    {
      Assert.True(Pump(() => started = started || manager.Start()));
      Assert.True(Pump(() => entry != null));
      Assert.Equal(typeof(WiimoteHandle).Assembly.GetName().Version, manager.GetFirmwareVersion());
      Assert.True(entry.DeviceInfo.Available);

      // Continuous reports follow the remote's IR dot (files of different sizes, so the stand-in
      // remote sees the change).
      manager.SendReportMode(entry.ID, true);
      File.WriteAllLines(reports, new[] { "ir 256 192 2" });
      Assert.True(Pump(() => entry.Data.WiimoteIRSensor1.Found && Math.Abs(entry.Data.WiimoteIRSensor1.Location.X - 0.25f) < 0.01f));
      File.WriteAllLines(reports, new[] { "ir 768 576 2; accel 0 0 1" });
      Assert.True(Pump(() => Math.Abs(entry.Data.WiimoteIRSensor1.Location.X - 0.75f) < 0.01f));

      manager.SendRumble(entry.ID, true);
      manager.SendFeatureFlags(entry.ID, false, true, false, true);
      Assert.True(Pump(() => RemoteState().Contains("leds 0 1 0 1") && RemoteState().Contains("rumble 1")));
    }
    finally
    {
      manager.Stop();
    }
  }

  [Fact]
  public void AfterASwitchAwayAndBackOnlyTheNewInstanceListensAndAClientGetsTheRemote()
  {
    // The type switch disposes the controller, which stops the pipe server, and creates a new one.
    Func<string[]> instances = () => Directory.GetDirectories(dir, "winapi-pipe-*").SelectMany(Directory.GetFiles).ToArray();
    Assert.True(Pump(() => instances().Length == 1));
    string first = instances()[0];
    object hub = typeof(WiiMouseNamedPipeController).GetField("SharedPipeHub", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
    controller.Dispose();
    // The last controller's release stops the hub's poll timer with it.
    Assert.False(Field<System.Timers.Timer>(hub, "PollTimer").Enabled);
    controller.SetWiimote(null);
    var again = new WiiMouseNamedPipeController(remote, owner, 1);
    var manager = new DeviceManager(null);
    WiimoteEntry entry = null;
    bool started = false;
    manager.AddDeviceAddedHandler((m, e) => entry = e);
    try
    {
      Assert.True(Pump(() => instances().Length == 1 && instances()[0] != first));
      Assert.True(Pump(() => started = started || manager.Start()));
      Assert.True(Pump(() => entry != null));
    }
    finally
    {
      manager.Stop();
      again.Dispose();
    }
  }

  [Fact]
  public void LiveDataViewDrawsTheButtonsAndIrDots()
  {
    controller.ShowForm();
    Control view = controller.GetControllerForm().Controls[0];
    var picture = new Bitmap(view.Width, view.Height);
    Func<Color, int> drawn = color =>
    {
      view.DrawToBitmap(picture, new Rectangle(Point.Empty, view.Size));
      return Count(picture, color);
    };
    // The IR dot is drawn blue; a pressed button turns its label red (beside the lit LEDs).
    File.WriteAllLines(reports, new[] { "buttons none; ir 512 384 2" });
    Assert.True(Pump(() => drawn(Color.FromArgb(128, Color.Blue)) > 0));
    int red = drawn(Color.Red);
    File.WriteAllLines(reports, new[] { "buttons A; ir 512 384 2" });
    Assert.True(Pump(() => drawn(Color.Red) > red));
    controller.CloseForm();
  }

  [Fact]
  public void SettingsDialogApplies()
  {
    bool applied = false;
    bool offScreen = controller.IsOffScreenAllowed();
    ApplyInDialog<ControllerSettingsForm>(controller, form =>
    {
      Field<TrackBar>(form, "SmoothingTrackBar").Value = 1500;
      Field<TrackBar>(form, "JitterStopTrackBar").Value = 40;
      Field<CheckBox>(form, "OffScreenCheckBox").Checked = !controller.IsOffScreenAllowed();
      applied = true;
    });
    Assert.True(applied);
    Assert.Equal(15f, controller.GetSmoothing());
    Assert.Equal(0.04f, controller.GetJitterStop(), 4);
    Assert.NotEqual(offScreen, controller.IsOffScreenAllowed());
  }

  static int Count(Bitmap picture, Color color)
  {
    int n = 0;
    for (int x = 0; x < picture.Width; x++)
      for (int y = 0; y < picture.Height; y++)
        if (Near(picture.GetPixel(x, y), color)) n++;
    return n;
  }

  // A half-transparent colour is compared as drawn over the black background.
  static bool Near(Color a, Color b) => Math.Abs(a.R - b.R * b.A / 255) < 12 && Math.Abs(a.G - b.G * b.A / 255) < 12 && Math.Abs(a.B - b.B * b.A / 255) < 12;
}
