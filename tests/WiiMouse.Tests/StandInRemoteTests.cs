using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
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

  public virtual void Dispose()
  {
    WiimoteHandle.ReleaseAll();
    try { Directory.Delete(dir, true); } catch (IOException) { } // the remote may still be writing its state
  }
}
