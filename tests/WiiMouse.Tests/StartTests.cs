using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WiiMouseUtils;
using Xunit;

// The start as Program.Main joins it: MainForm2 with its ControllerManager, and its first scan, run
// as the form's first show runs it, finding the stand-in remote.
[Collection("stand-in remote")]
public class StartTests : StandInRemoteTests
{
  readonly MainForm2 form;
  readonly ControllerManager manager;
  readonly string joystickDir = Environment.GetEnvironmentVariable("WIIMOUSE_JOYSTICK_DIR");

  public StartTests() : base("start")
  {
    // As ScriptTests: the joystick type's script folder sits under the folder named by the hidden
    // environment variable Decode(-1375310191); its stand-in joystick writes to WIIMOUSE_JOYSTICK_DIR.
    Environment.SetEnvironmentVariable(StringDecoder.Decode(-1375310191), Path.GetTempPath());
    Environment.SetEnvironmentVariable("WIIMOUSE_JOYSTICK_DIR", dir);
    WiiMouse.Properties.Settings.Default.ControllerSettings = string.Empty;
    form = new MainForm2();
    manager = Field<ControllerManager>(form, "controllerManager");
    // The first show scans only while auto-hide is pending; off, so the window stays up, and the
    // scan runs as the first show runs it.
    Set(form, "pendingAutoHide", false);
    form.Show();
    Call(form, "PrepareScan", false, true);
    Assert.True(Pump(() => Field<DeviceScanner>(form, "scanTask") == null));
  }

  public override void Dispose()
  {
    if (!form.IsDisposed)
    {
      manager.DisposeControllers();
      Set(form, "exitRequested", true);
      Set(form, "disconnected", true);
      form.Dispose();
    }
    foreach (Form left in Application.OpenForms.Cast<Form>().ToList()) left.Close();
    // Lets the closed windows' activation and focus changes settle before the next test.
    Pump(() => false, 300);
    Environment.SetEnvironmentVariable("WIIMOUSE_JOYSTICK_DIR", joystickDir);
    base.Dispose();
  }

  static void Set(object o, string name, object value) =>
    o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

  static object Call(object o, string name, params object[] args)
  {
    try
    {
      return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
    }
    catch (TargetInvocationException x)
    {
      System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(x.InnerException).Throw();
      throw;
    }
  }

  // Runs show (which opens a modal form) and acts on the first new visible form matching it.
  static T WhileOpen<T>(Func<Form, bool> match, Action<Form> act, Func<T> show)
  {
    var before = Application.OpenForms.Cast<Form>().ToList();
    Form seen = null;
    var timer = new System.Windows.Forms.Timer { Interval = 50 };
    timer.Tick += (s, e) =>
    {
      Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(o => !before.Contains(o) && o.Visible && match(o));
      if (f == null) return;
      timer.Stop();
      seen = f;
      act(f);
    };
    timer.Start();
    T result = show();
    timer.Dispose();
    Assert.NotNull(seen);
    return result;
  }

  // Mono's message box buttons carry its own texts.
  static void Press(Form f, string text) => All(f).OfType<Button>().First(b => b.Text == text).PerformClick();

  static System.Collections.Generic.IEnumerable<Control> All(Control c) =>
    c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

  static int[] Sliders(Form f) => All(f).OfType<TrackBar>().Select(t => t.Value).ToArray();

  [Fact]
  public void EachRemoteGetsATabWithItsLiveStatus()
  {
    var tabs = Field<TabControl>(form, "tabControlControllers");
    Assert.Equal(StringDecoder.Decode(-1375330308) + "1" + StringDecoder.Decode(-1375330332), Assert.Single(tabs.TabPages.Cast<TabPage>()).Text);
    Assert.IsType<WiiMouseUtils.WiiMousePointer.WiiMousePointerController>(Assert.Single(manager.GetControllers()));
    Assert.Equal(StringDecoder.Decode(-1375330419), Field<Label>(form, "labelStatus").Text);
    // The remote's reports reach the status control through OnControllerEvent: battery and picture.
    var status = Field<WiimoteStatusControl>(form, "statusControl");
    Assert.True(Pump(() => Field<ProgressBar>(status, "ExtensionProgressBar").Value == 255 && Field<PictureBox>(status, "VisualFilter").Image != null));
  }

  // Each settings form is first opened in this process here (its screen combo box must not be
  // told of a screen change before it has a handle); Apply and a new open leave its sliders as
  // they were.
  [Fact]
  public void EachOfTheNineTypesInTheComboCreatesThatControllerAndTheTrayOpensItsSettings()
  {
    var combo = Field<ComboBox>(form, "comboControllerType");
    var tray = Field<ContextMenuStrip>(form, "contextMenuTray");
    string[] names = combo.Items.Cast<string>().ToArray();
    // A settings form may ask on closing (the sketch pen, while out of range, offers calibration): No.
    var answer = new System.Windows.Forms.Timer { Interval = 50 };
    answer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList()) Press(f, "No"); };
    answer.Start();
    Assert.Equal(9, names.Length);
    foreach (string name in names)
    {
      combo.SelectedIndex = combo.Items.IndexOf(name);
      WiiMouseBaseController made = Assert.Single(manager.GetControllers());
      Assert.Equal(ControllerTypeHelper.ControllerTypeByName(name), ControllerManager.GetControllerType(made));
      Assert.Equal(name, combo.SelectedItem);
      // The tray menu (rebuilt on Opening) lists the controller; its settings entry opens a form.
      Call(form, "RebuildTrayMenu");
      var item = tray.Items.OfType<ToolStripMenuItem>().Single(i => i.Tag == made);
      var settings = item.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == StringDecoder.Decode(-1375335260));
      int[] sliders = null, reopened = null;
      WhileOpen(f => f != form, f => { sliders = Sliders(f); Field<Button>(f, "applyButton").PerformClick(); }, () => { settings.PerformClick(); return 0; });
      WhileOpen(f => f != form, f => { reopened = Sliders(f); f.Close(); }, () => { settings.PerformClick(); return 0; });
      Assert.Equal(sliders, reopened);
    }
    answer.Dispose();
  }

  [Fact]
  public void ExportAndImportStopAtTheHiddenFileFilter()
  {
    var tray = Field<ContextMenuStrip>(form, "contextMenuTray");
    Call(form, "RebuildTrayMenu");
    var item = tray.Items.OfType<ToolStripMenuItem>().First(i => i.Tag is WiiMouseBaseController);
    // The file dialogs' filter is Decode(-1375335120), which holds no '|' under the stand-in.
    foreach (int entry in new[] { -1375335269, -1375335221 })
    {
      Assert.Throws<ArgumentException>(() => item.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == StringDecoder.Decode(entry)).PerformClick());
    }
  }

  [Fact]
  public void ResetShowsTheAboutBoxReconnectAndScanDisconnectAndFindTheRemoteAgain()
  {
    WhileOpen(f => f is AboutForm, f => f.Close(), () => { Field<Button>(form, "buttonReset").PerformClick(); return 0; });
    var tabs = Field<TabControl>(form, "tabControlControllers");
    foreach (string button in new[] { "buttonReconnect", "buttonScan" })
    {
      WiiMouseBaseController before = Assert.Single(manager.GetControllers());
      Field<Button>(form, button).PerformClick();
      Assert.True(Pump(() => Field<DeviceScanner>(form, "scanTask") == null));
      Assert.Single(manager.GetInputs());
      Assert.NotSame(before, Assert.Single(manager.GetControllers()));
      Assert.Single(tabs.TabPages);
      Assert.True(Field<Button>(form, "buttonReconnect").Enabled);
    }
  }

  [Fact]
  public void CloseSavesTheSettingsAndANewStartReadsThemAsFarAsTheHiddenSeparatorLets()
  {
    WiiMouseBaseController pointer = manager.GetControllers()[0];
    string key = pointer.ToString() + StringDecoder.Decode(-1375321424) + "0", value = pointer.SerializeSettings();
    // Close asks whether to restart (with controllers in use); No saves, disconnects and closes.
    WhileOpen(f => f.GetType().Name == "MessageBoxForm", f => Press(f, "No"), () => { Field<Button>(form, "buttonClose").PerformClick(); return 0; });
    Assert.True(form.IsDisposed);
    Assert.Empty(manager.GetControllers());
    // Entries are joined by Decode(-1375306222), whose last character is dropped as if it were one.
    string saved = WiiMouse.Properties.Settings.Default.ControllerSettings;
    Assert.Equal(key + ":" + value + "0000000000000000000000291966107", saved);
    WiiMouse.Properties.Settings.Default.Reload();
    Assert.Equal(saved, WiiMouse.Properties.Settings.Default.ControllerSettings);
    // A new start splits on '|': the one entry comes back whole, the token's rest on its value.
    using (var next = new MainForm2())
    {
      var read = Field<System.Collections.Generic.Dictionary<string, string>>(Field<ControllerManager>(next, "controllerManager"), "controllerSettings");
      Assert.Equal(value + "0000000000000000000000291966107", read[key]);
    }
    WiiMouse.Properties.Settings.Default.ControllerSettings = string.Empty;
    WiiMouse.Properties.Settings.Default.Save();
  }

  [Fact]
  public void AnEmptySlotLetsTheTrayMenuOpenAndCloseReleaseTheRemote()
  {
    // A type with no controller leaves its slot empty, as CreateController says.
    Assert.Null(manager.CreateController(form, manager.GetInputs()[0], WiiMouse.ControllerType.Unknown, 0, null, null));
    Call(form, "RebuildTrayMenu");
    WhileOpen(f => f.GetType().Name == "MessageBoxForm", f => Press(f, "No"), () => { Field<Button>(form, "buttonClose").PerformClick(); return 0; });
    Assert.True(form.IsDisposed);
    Assert.Empty(manager.GetControllers());
    Assert.Empty(manager.GetInputs());
  }

  [Fact]
  public void ASecondStartHandsItsCommandLineToTheFirst()
  {
    // This process holds the program's instance lock, as the first start does.
    SingleInstanceGuard.TryAcquire(StringDecoder.Decode(-1375326187));
    CommandHandler.BroadcastPayload? got = null;
    Field<CommandHandler>(manager, "updater").AddHandler((s, e) => got = e.Payload());
    manager.SetControllerTypeName("POINTER");
    string exe = typeof(MainForm2).Assembly.Location;
    using (Process second = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" SCAN POINTER") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) }))
    {
      Assert.True(Pump(() => got != null, 20000));
      Assert.True(second.WaitForExit(20000));
      Assert.Equal(0, second.ExitCode);
    }
    // The payload is formatted by Decode(-1375307478), which has no placeholders under the
    // stand-in: the command word arrives as that token, so no command matches, and the type name
    // the command would carry is cleared.
    Assert.Equal(StringDecoder.Decode(-1375307478), got.Value.Message());
    Assert.Equal(string.Empty, got.Value.Sender());
    Assert.Equal(string.Empty, manager.GetControllerTypeName());
    Assert.False(form.IsDisposed);
  }
}
