using System;
using System.Windows.Forms;

/// <summary>
/// Asks the update server whether an application has a newer version and tells the user the
/// answer.
/// </summary>
internal static class UpdateDialog {
    internal enum UpdateDisplayMode {
        Startup,
        Manual,
    }

    /// <summary>
    /// The installed version is that of the assembly holding appType; productName is the
    /// product's key on the server. A check at startup speaks only of a newer version; a manual
    /// one also says that there is none, or that the request failed.
    /// </summary>
    internal static void ShowUpdateDialogForApp(Type appType, UpdateDisplayMode mode, string productName, bool showReleaseNotes, bool offerDownload) {
        // The answer is shown on this thread, through a control created here.
        Control owner = new Control();
        owner.CreateControl();
        UpdateChecker checker = new UpdateChecker(productName, appType.Assembly.GetName().Version.ToString());
        checker.AddCompletedHandler(delegate(UpdateChecker sender, Exception error) {
            owner.Dispose();
            if (error != null) {
                if (mode == UpdateDisplayMode.Manual)
                    MessageBox.Show(error.Message, "Update check failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            } else if (sender.IsUpdateAvailable()) {
                string text = string.Format("Version {0} is available (installed: {1}).", sender.GetLatestVersion(), sender.GetInstalledVersion());
                if (showReleaseNotes)
                    text += Environment.NewLine + sender.GetReleaseNotes();
                if (!offerDownload) {
                    MessageBox.Show(text, "Update available", MessageBoxButtons.OK, MessageBoxIcon.Information);
                } else if (MessageBox.Show(text + Environment.NewLine + "Open the download page?", "Update available", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes) {
                    sender.OpenDownloadPage();
                }
            } else if (mode == UpdateDisplayMode.Manual) {
                MessageBox.Show(string.Format("Version {0} is the newest.", sender.GetInstalledVersion()), "No update", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        });
        checker.CheckForUpdates(owner);
    }
}
