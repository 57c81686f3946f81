using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PPJoyInterface;
using WiiMouseUtils.WiiMousePPJoy;
using Xunit;

// Remote inputs mapped to joystick buttons and axes, keys and mouse buttons: the mapping table
// (MapperSettings / ProfileIndex / ControlBinding), its saved hex text, Detect, and the Setup and
// Select dialogs.
public class MappingTests
{
  internal enum Inputs
  {
    [ProfileEntry(2, "A", "The A Button")]
    A,
    [ProfileEntry(3, "B", "The B Button")]
    B,
    [AxisMappingAttribute(13, "Tip Forward or Backward", -1F, 1F, "Tip the remote forward or backward")]
    Tip,
    [SensorMappingAttribute(16, "Pointer X Coordinate", -1F, 1F, "Pointer horizontal position")]
    PointerX,
  }

  static MapperSettings NewSettings()
  {
    var settings = new MapperSettings();
    EnumRegistry<Inputs>.RegisterAll(settings.GetEncoder());
    return settings;
  }

  [Fact]
  public void SavedMappingsReadBack()
  {
    var settings = NewSettings();
    var index = settings.GetEncoder();
    index["A"].GetSamples().Add(new ControlBinding(0, MappingDestinationTypeEnum.Digital, 0, false));
    var tilt = new ControlBinding(1, MappingDestinationTypeEnum.Analog, 2, true);
    tilt.SetNegativeDeadZone(0.1f);
    tilt.SetSensitivity(2f);
    tilt.SetCenter(-0.25f);
    tilt.SetModifierKeys(new[] { Keys.ShiftKey });
    index["Tip Forward or Backward"].GetSamples().Add(tilt);
    index["B"].GetSamples().Add(new ControlBinding(Keys.K, false));
    index["B"].GetSamples().Add(new ControlBinding(Keys.LButton, false));
    string text = settings.ToEncodedString();

    var read = NewSettings();
    read.AddText(text);
    Assert.Equal(text, read.ToEncodedString());
    ControlBinding readTilt = read.GetEncoder()["Tip Forward or Backward"].GetSamples()[0];
    Assert.Equal(new object[] { 1, MappingDestinationTypeEnum.Analog, 2, true, 0.1f, 2f, -0.25f, Keys.ShiftKey },
      new object[] { readTilt.GetIndex(), readTilt.GetDestinationType(), readTilt.GetSubIndex(), readTilt.GetInverted(), readTilt.GetNegativeDeadZone(), readTilt.GetSensitivity(), readTilt.GetCenter(), readTilt.GetModifierKeys()[0] });
    Assert.Equal(new[] { Keys.K, Keys.LButton }, read.GetEncoder()["B"].GetSamples().ConvertAll(b => b.GetVirtualKey()).ToArray());
    Assert.Equal(1, read.GetEncoder().GetHighestLevel());
  }

  [Fact]
  public void DetectPicksThePressedButtonAndPassesOverSensors()
  {
    var index = NewSettings().GetEncoder();
    index["Pointer X Coordinate"].SetLevel(1f);
    index["Tip Forward or Backward"].SetLevel(0.6f);
    var pair = default(KeyValuePair<string, ControlBase>);
    Assert.True(index.TryGetBest(ref pair));
    Assert.Equal("Tip Forward or Backward", pair.Key);

    index["B"].SetPressed(true);
    Assert.True(index.TryGetBest(ref pair));
    Assert.Equal("B", pair.Key);
  }

  [Fact]
  public void MappingAndKeyDialogsOpenAndApply()
  {
    // Setup: dead zone and sensitivity set on the sliders, then OK. The screen list is read once
    // first, as the main window does before any dialog (its first change notice would reach the
    // dialog's screen box before that has a window).
    ScreenManager.Count = ScreenManager.Count;
    var binding = new ControlBinding(0, MappingDestinationTypeEnum.Analog, 0, false);
    using (var dialog = new MappingDialog())
    {
      dialog.Mapping = binding;
      dialog.Input = new AnalogInput(-1f, 1f, "Tip");
      dialog.ShowAnalogSettings = true;
      dialog.Load += (s, e) =>
      {
        StandInRemoteTests.Field<TrackBar>(dialog, "negativeDeadZoneTrackBar").Value = 200;
        StandInRemoteTests.Field<TrackBar>(dialog, "sensitivityTrackBar").Value = 2000;
        StandInRemoteTests.Field<Button>(dialog, "okButton").PerformClick();
      };
      Assert.Equal(DialogResult.OK, dialog.ShowMappingDialog());
    }
    Assert.Equal(0.2f, binding.GetNegativeDeadZone());
    Assert.Equal(2f, binding.GetSensitivity());
    Assert.Equal(MappingDestinationTypeEnum.Analog, binding.GetDestinationType());
    // A monitor asked for once the dialog is gone reaches none of its screen boxes.
    ScreenManager.Count = ScreenManager.AllScreens.Length + 1;

    // Select: a key chosen in the key dialog makes the binding a key binding.
    var keyBinding = new ControlBinding(0, MappingDestinationTypeEnum.Digital, 0, false);
    using (var dialog = new KeyBindingDialog("B", keyBinding))
    {
      dialog.Load += (s, e) =>
      {
        dialog.Key = Keys.J;
        dialog.DialogResult = DialogResult.OK;
      };
      Assert.Equal(DialogResult.OK, dialog.ShowDialog(null));
    }
    Assert.Equal(Keys.J, keyBinding.GetVirtualKey());
    Assert.True(keyBinding.IsKeyClass());
  }

  [Fact]
  public void HexEncodingReadsBack()
  {
    var w = new BinaryEncoder();
    w.Write(-2);
    w.Write(0xFFFFFFF0u);
    w.Write(true);
    w.Write(-1.5f);
    w.Write("a b");
    w.Write((Keys[])null);
    w.Write(new[] { Keys.A, Keys.Control | Keys.B });
    w.Write(new PointF(0.25f, -3f));
    w.Write(new SizeF(0.1f, 0.2f));
    w.WriteEnum(MappingDestinationTypeEnum.MouseWheelUp);

    var r = new HexStreamReader(w.ToString());
    Assert.Equal(-2, r.ReadInt());
    Assert.Equal(0xFFFFFFF0u, r.ReadUint());
    Assert.True(r.ReadBool());
    Assert.Equal(-1.5f, r.ReadFloat());
    Assert.Equal("a b", r.ReadString());
    Assert.Null(r.ReadKeysArray());
    Assert.Equal(new[] { Keys.A, Keys.Control | Keys.B }, r.ReadKeysArray());
    Assert.Equal(new PointF(0.25f, -3f), r.ReadPointF());
    Assert.Equal(new SizeF(0.1f, 0.2f), r.ReadSizeF());
    Assert.Equal(MappingDestinationTypeEnum.MouseWheelUp, r.ReadEnum<MappingDestinationTypeEnum>());
    Assert.Equal(0, r.BytesLeft);
  }
}

// The PP Joystick controller with the stand-in remote: mappings made in its grid are saved and read
// back, and the remote's reports drive the joystick, a key and a mouse click.
[Collection("stand-in remote")]
public class MappingControllerTests : StandInRemoteTests
{
  public MappingControllerTests() : base("mapping")
  {
    Environment.SetEnvironmentVariable("WIIMOUSE_JOYSTICK_DIR", dir);
    // The script mapper clears its debug folder under the temporary folder the environment names
    // (TEMP on Windows; a hidden name here, the StringDecoder stand-in's token).
    Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
    Environment.SetEnvironmentVariable(StringDecoder.Decode(-1375310191), Path.GetTempPath());
  }

  readonly List<WiiMousePPJoyController> controllers = new List<WiiMousePPJoyController>();

  public override void Dispose()
  {
    foreach (var controller in controllers)
      MappingRegistry.UnregisterMappings(controller.GetMappings());
    base.Dispose();
  }

  // The controller as ControllerManager makes it.
  WiiMousePPJoyController NewController(WiimoteHandle remote, Control sink)
  {
    var controller = new WiiMousePPJoyController(remote, sink, 0, 0);
    controllers.Add(controller);
    return controller;
  }

  // A row typed into the grid as a user does: input, then output, then joystick.
  static void AddRow(DataGridView grid, string input, string output, string joystick)
  {
    int row = grid.Rows.Add();
    grid.Rows[row].Cells[2].Value = input;
    grid.Rows[row].Cells[4].Value = output;
    if (joystick != null)
      grid.Rows[row].Cells[5].Value = joystick;
  }

  static string WaitFor(Func<string> read, Func<string, bool> done)
  {
    string value = null;
    for (int i = 0; i < 300; i++)
    {
      value = read();
      if (value != null && done(value))
        break;
      // The controller filters each state on the UI thread (this one), as the program's message
      // loop does.
      Application.DoEvents();
      Thread.Sleep(10);
    }
    return value;
  }

  [Fact]
  public void GridMappingsAreSavedAndReportsDriveJoystickKeyAndClick()
  {
    WiimoteHandle remote = Scan();
    using (var sink = new Control())
    using (var window = new InputTests.XWindow(new Rectangle(300, 300, 100, 100)))
    {
      _ = sink.Handle;
      var controller = NewController(remote, sink);
      var editor = new MappingGridControl();
      editor.SetMappings(controller.GetMappings());
      var grid = Field<DataGridView>(editor, "grid");
      AddRow(grid, "Home", "Button 1", "1");
      AddRow(grid, "Tip Forward or Backward", "Axis 3", "1");
      AddRow(grid, "B", "Key K", null);
      AddRow(grid, "1", "Key LButton", null);
      Assert.True(editor.ValidateMappings());
      editor.SaveMappings();

      string saved = controller.GetMappingsText();
      controller.SetMappingsText("");
      Assert.Empty(controller.GetMappings().GetEncoder()["B"].GetSamples());
      controller.SetMappingsText(saved);
      Assert.Equal(saved, controller.GetMappingsText());
      ControlBinding key = controller.GetMappings().GetEncoder()["B"].GetSamples().Find(b => b.IsKeyClass());
      Assert.Equal(Keys.K, key.GetVirtualKey());
      Assert.Equal(-1, key.GetIndex());

      InputSimulator.MoveMouseToAbsolute(350, 350);
      string joystick1 = Path.Combine(dir, "joystick1");
      File.WriteAllLines(reports, new[] { "pace 10", "buttons Home B 1; accel 0 0.5 1", "wait 300" });
      // Axis 3 follows the forward tilt of about 0.5 g: 0x4000 + 0.5 * 0x3fff is 24575.
      Func<string, int> axis3Of = s => int.Parse(s.Split(' ')[4]);
      string state = WaitFor(() => File.Exists(joystick1) ? File.ReadAllText(joystick1) : null, s => s.Contains("buttons 32 1 ") && axis3Of(s) > 20000);
      Assert.Contains("buttons 32 1 ", state);
      int axis3 = axis3Of(state);
      Assert.InRange(axis3, 24575 - 400, 24575 + 400);
      Assert.Equal(window.Keycode(0x6b), window.Next(2)); // XK_k pressed
      Assert.Equal(1, window.Next(4)); // left button pressed

      File.WriteAllLines(reports, new[] { "buttons none; accel 0 0 1", "wait 300" });
      state = WaitFor(() => File.ReadAllText(joystick1), s => s.Contains("buttons 32 0 "));
      Assert.Contains("buttons 32 0 ", state);
      Assert.Equal("1", WaitFor(() => window.Next(5).ToString(), s => s != "-1")); // left button released
    }
  }

  [Fact]
  public void DetectFindsThePressedButton()
  {
    WiimoteHandle remote = Scan();
    using (var sink = new Control())
    {
      _ = sink.Handle;
      var controller = NewController(remote, sink);
      var editor = new MappingGridControl();
      editor.SetMappings(controller.GetMappings());
      var grid = Field<DataGridView>(editor, "grid");
      File.WriteAllLines(reports, new[] { "pace 10", "buttons 2; accel 0.1 0 1", "wait 300" });
      WaitFor(() => controller.GetMappings().GetEncoder()["2"].IsPressed() ? "" : null, s => true);

      // The Detect button of the grid's new row.
      typeof(MappingGridControl).GetMethod("DetectInput", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(editor, new object[] { grid.Rows.Count - 1 });
      Assert.Equal("2", grid.Rows[grid.Rows.Count - 2].Cells[2].Value);

      // Clicked in the grid, the new row's Detect button goes the same way.
      int rows = grid.Rows.Count;
      typeof(DataGridView).GetMethod("OnCellClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(1, rows - 1) });
      Assert.Equal(rows + 1, grid.Rows.Count);
      Assert.Equal("2", grid.Rows[rows - 1].Cells[2].Value);
    }
  }
}
