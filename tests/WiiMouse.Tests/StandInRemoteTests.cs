using System;
using System.IO;

// Each test class's stand-in remote plays a reports file and writes its state file in a folder of
// the class's own; Dispose closes the remotes and removes the folder.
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

  public virtual void Dispose()
  {
    WiimoteHandle.ReleaseAll();
    try { Directory.Delete(dir, true); } catch (IOException) { } // the remote may still be writing its state
  }
}
