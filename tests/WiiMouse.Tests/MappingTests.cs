using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PPJoyInterface;
using Xunit;

// Remote inputs mapped to joystick buttons and axes, keys and mouse buttons: the mapping table
// (MapperSettings / ProfileIndex / ControlBinding), its saved hex text, Detect, and the mapping pump
// that sends the joystick state to the virtual joystick stand-in (stubs/native/joystick.c).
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

  static readonly string JoystickDir = Path.Combine(Path.GetTempPath(), "mapping-tests-joystick");

  static MappingTests()
  {
    Environment.SetEnvironmentVariable("WIIMOUSE_JOYSTICK_DIR", JoystickDir);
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
  public void ReportsDriveButtonAndAxisOfTheJoystick()
  {
    var settings = NewSettings();
    var index = settings.GetEncoder();
    settings.AddRange(MappingRegistry.CreateDefaultMappings());
    index["A"].GetSamples().Add(new ControlBinding(0, MappingDestinationTypeEnum.Digital, 0, false));
    index["Tip Forward or Backward"].GetSamples().Add(new ControlBinding(0, MappingDestinationTypeEnum.Analog, 0, false));
    settings.AddDefaultSlot();
    Assert.Equal(16, settings.Count);
    Assert.Equal(1u, settings[0].GetIndex());
    string joystick1 = Path.Combine(JoystickDir, "joystick1");

    MappingRegistry.RegisterMappings(settings);
    try
    {
      Report(settings, true, 0.5f);
      // 0.5 on the axis is 0x4000 + 0.5 * 0x3fff.
      Assert.StartsWith("axes 16 24575 16384 ", WaitForState(joystick1, "buttons 32 1 "));
      Report(settings, false, -1f);
      Assert.StartsWith("axes 16 1 16384 ", WaitForState(joystick1, "buttons 32 0 "));
    }
    finally
    {
      MappingRegistry.UnregisterMappings(settings);
    }
  }

  // What the controller does with each report: set the input values while it holds the table.
  static void Report(MapperSettings settings, bool a, float tilt)
  {
    while (!MappingRegistry.TryLockMappings(settings))
      Thread.Sleep(1);
    try
    {
      settings.GetEncoder()["A"].SetPressed(a);
      settings.GetEncoder()["Tip Forward or Backward"].SetLevel(tilt);
    }
    finally
    {
      MappingRegistry.UnlockMappings(settings);
    }
  }

  static string WaitForState(string file, string expected)
  {
    string state = null;
    for (int i = 0; i < 200; i++)
    {
      state = File.Exists(file) ? File.ReadAllText(file) : null;
      if (state != null && state.Contains(expected))
        return state;
      Thread.Sleep(10);
    }
    Assert.Fail("joystick state: " + state);
    return null;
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
