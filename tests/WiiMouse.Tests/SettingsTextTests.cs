using System.Drawing;
using System.Windows.Forms;
using Xunit;

// The settings text each controller writes (KeyValueWriter) and reads back (SettingsReader), and the
// hex text its calibration and mappings are stored in (HexStreamReader).
public class SettingsTextTests
{
  enum Mode { Off, Left, Right }

  [Fact]
  public void WrittenSettingsReadBackWithTheirTypes()
  {
    var w = new KeyValueWriter();
    w.Write("Smoothing", 6);
    w.Write("JitterStop", 0.015f);
    w.Write("Enabled", true);
    w.Write("Mode", Mode.Right);
    w.Write("Center", new PointF(0.25f, -1.5f));
    Assert.Equal("Smoothing=6;JitterStop=0.015;Enabled=True;Mode=Right;CenterX=0.25;CenterY=-1.5", w.Text);

    var r = new SettingsReader(w.Text);
    Assert.Equal(6, r.Read("Smoothing", 0));
    Assert.Equal(0.015f, r.Read("JitterStop", 0f));
    Assert.True(r.Read("Enabled", false));
    Assert.Equal(Mode.Right, r.Read("Mode", Mode.Off));
    Assert.Equal(new PointF(0.25f, -1.5f), r.Read("Center", PointF.Empty));
  }

  [Fact]
  public void MissingOrUnreadableValuesGiveTheDefault()
  {
    var r = new SettingsReader("Smoothing=abc;Mode=Sideways;Broken;A=b=c");
    Assert.Equal(7, r.Read("Smoothing", 7));
    Assert.Equal(Mode.Left, r.Read("Mode", Mode.Left));
    Assert.Equal(3, r.Read("Absent", 3));
    Assert.Null(r.Read("A"));
  }

  [Fact]
  public void HexTextReadsValuesInOrder()
  {
    // int 10, uint, bool, a string of 3 chars, a float 1.0 in host byte order, a key array.
    var r = new HexStreamReader("0000000A" + "FFFFFFFF" + "1" + "00000003abc" + "0000803F" + "00000002" + "00000041" + "00000042");
    Assert.Equal(10, r.ReadInt());
    Assert.Equal(-1, r.ReadInt());
    Assert.True(r.ReadBool());
    Assert.Equal("abc", r.ReadString());
    Assert.Equal(1.0f, r.ReadFloat());
    Assert.Equal(new[] { Keys.A, Keys.B }, r.ReadKeysArray());
    Assert.Equal(0, r.BytesLeft);
    Assert.Null(new HexStreamReader("00000000").ReadKeysArray());
    Assert.ThrowsAny<System.ArgumentOutOfRangeException>(() => r.ReadInt());
  }
}
