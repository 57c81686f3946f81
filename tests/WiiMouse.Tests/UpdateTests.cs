using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The update check as the updates link starts it, against the update-server stand-in: what the
// message box that comes up says (the type only names the assembly whose version is installed).
public class UpdateTests
{
  // The caption and text of the message box that the manual check shows.
  static string[] ManualCheckShows(string publishedVersion)
  {
    using (UpdateServer server = new UpdateServer(0))
    using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
    {
      if (publishedVersion != null)
        server.Publish("00000000000000000000002919636051", publishedVersion);
      WiiMouse.Properties.Settings.Default["UpdateServerAddress"] = server.Url;
      string[] shown = null;
      timer.Interval = 20;
      timer.Tick += delegate
      {
        foreach (Form form in Application.OpenForms)
          if (form.GetType().Name == "MessageBoxForm" && shown == null)
          {
            shown = new[] { form.Text, (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form) };
            form.BeginInvoke((MethodInvoker)form.Close);
          }
      };
      timer.Start();
      UpdateDialog.ShowUpdateDialogForApp(typeof(UpdateDialog), UpdateDialog.UpdateDisplayMode.Manual, "00000000000000000000002919636051", false, true);
      for (DateTime limit = DateTime.Now.AddSeconds(20); shown == null && DateTime.Now < limit; Thread.Sleep(10))
        Application.DoEvents();
      return shown;
    }
  }

  [Fact]
  public void ANewerVersionOnTheServerIsReported()
  {
    string[] shown = ManualCheckShows("2.1.0.0");
    Assert.Equal("Update available", shown[0]);
    Assert.StartsWith("Version 2.1.0.0 is available (installed: 1.0.0.0).", shown[1]);
  }

  [Fact]
  public void TheSameVersionOnTheServerIsNoUpdate()
  {
    Assert.Equal(new[] { "No update", "Version 1.0.0.0 is the newest." }, ManualCheckShows("1.0.0.0"));
  }

  [Fact]
  public void TheServerAddressOutlivesASaveOfTheSettings()
  {
    // As Close saves the user's settings before an exit and a new start reads them again.
    WiiMouse.Properties.Settings.Default.Save();
    WiiMouse.Properties.Settings.Default.Reload();
    Assert.Equal("http://127.0.0.1:8731/", WiiMouse.Properties.Settings.Default.UpdateServerAddress);
  }

  [Fact]
  public void AProxyAddressKeepsItsOwnSchemeAndPort()
  {
    var proxy = new HttpClientHelper.ProxySettings(true, "http://127.0.0.1:3128", false, "", "", "");
    Assert.Equal(new Uri("http://127.0.0.1:3128/"), proxy.CreateProxy().Address);
  }

  [Fact]
  public void AFailedRequestIsReported()
  {
    // The server does not know the product and answers 404.
    string[] shown = ManualCheckShows(null);
    Assert.Equal("Update check failed", shown[0]);
    Assert.Contains("404", shown[1]);
  }
}
