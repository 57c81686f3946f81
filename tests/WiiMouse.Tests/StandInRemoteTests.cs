using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WiiMouseUtils;
using Xunit;

// Each test class's stand-in remote plays a reports file and writes its state file in a folder of
// the class's own; Scan finds it; Dispose closes the remotes and removes the folder.
public abstract class StandInRemoteTests : IDisposable
{
  protected readonly string dir, reports, stateFile;

  protected StandInRemoteTests(string name)
  {
    dir = Path.Combine(Path.GetTempPath(), name + "-tests-" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(dir);
    reports = Path.Combine(dir, "reports.txt");
    stateFile = Path.Combine(dir, "remote.state");
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_REPORTS", reports);
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_STATE", stateFile);
  }

  // As MainForm2.RunScan: phase -1 (not silent), finished callback, no control (runs here).
  internal static WiimoteHandle Scan()
  {
    var inputs = new List<WiimoteHandle>();
    bool finished = false;
    var scanner = new DeviceScanner(new string[0]);
    scanner.Configure(inputs, false, false, -1, (s, t) => { }, (s, t) => { },
      s => finished = true, s => { }, s => { }, null);
    Assert.True(finished);
    return Assert.Single(inputs);
  }

  // The controllers hand each report to the UI thread, so a wait pumps its messages.
  internal static bool Pump(Func<bool> condition, int ms = 10000)
  {
    DateTime end = DateTime.Now.AddMilliseconds(ms);
    while (!condition() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(5); }
    return condition();
  }

  // Opens the controller's settings dialog as the tray menu does, lets change act on it, and Applies.
  internal static void ApplyInDialog<TForm>(WiiMouseBaseController c, Action<TForm> change) where TForm : ControllerDialog
  {
    Exception failure = null;
    var timer = new System.Windows.Forms.Timer { Interval = 50 };
    timer.Tick += (s, e) =>
    {
      TForm form = Application.OpenForms.OfType<TForm>().FirstOrDefault();
      if (form == null || !form.Visible) return;
      timer.Stop();
      try
      {
        change(form);
        Field<Button>(form, "applyButton").PerformClick();
      }
      catch (Exception x)
      {
        failure = x;
        form.Close();
      }
    };
    timer.Start();
    c.ShowSettings2(string.Empty);
    timer.Dispose();
    if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
  }

  // A field of the object's class or of a class it derives from.
  internal static T Field<T>(object o, string name)
  {
    for (Type t = o.GetType(); t != null; t = t.BaseType)
    {
      FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
      if (f != null) return (T)f.GetValue(o);
    }
    throw new MissingFieldException(name);
  }

  public virtual void Dispose()
  {
    WiimoteHandle.ReleaseAll();
    try { Directory.Delete(dir, true); } catch (IOException) { } // the remote may still be writing its state
  }
}
