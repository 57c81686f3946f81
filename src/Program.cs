/*
 * Runs the main form only when the single-instance guard is acquired, after making sure a config
 * file exists. Otherwise it calls ControllerManager.ReportCommandLine and returns.
 */
using System;
using System.Windows.Forms;

internal static class Program {
  internal static Form MainForm;
  [STAThread]
  private static void Main() {
    if (SingleInstanceGuard.TryAcquire(StringDecoder.Decode(-1375326187))) {
      ConfigFileWriter.EnsureConfigFile();
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      MainForm = new MainForm2();
      Application.Run(MainForm);
      return;
    }
    ControllerManager.ReportCommandLine();
  }
}
