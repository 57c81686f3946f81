using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

/// <summary>
/// Class to check against the internet for updates of the program.
/// </summary>
internal sealed class UpdateChecker
{
    #region "Fields"

    /// <summary>
    /// The proxy settings used for the download.
    /// </summary>
    protected HttpClientHelper.ProxySettings source;

    /// <summary>
    /// Whether the website was returned and parsed successfully.
    /// </summary>
    protected bool isChecked;

    /// <summary>
    /// Version returned from website response.
    /// </summary>
    protected string latestVersionText;

    /// <summary>
    /// Version text of the installed program.
    /// </summary>
    protected string installedVersionText;

    /// <summary>
    /// Website to go to if updated version is available.
    /// </summary>
    protected string downloadUrl;

    /// <summary>
    /// The website location of the homepage.
    /// </summary>
    protected string homepageUrl;

    /// <summary>
    /// The release notes given by the website.
    /// </summary>
    protected string releaseNotes;

    /// <summary>
    /// Name of the product to check.
    /// </summary>
    protected string productName;

    /// <summary>
    /// The event to fire when we are done.
    /// </summary>
    private UpdateCompletedHandler OnCheckComplete;

    /// <summary>
    /// Version number of newest version available for download on website.
    /// </summary>
    protected Version latestVersion = new Version();

    /// <summary>
    /// Version number that we are trying to check against.
    /// </summary>
    protected Version installedVersion = new Version();
    #endregion

    #region "Initializers"

    /// <summary>
    /// Initializes a new instance of the UpdateChecker class.
    /// </summary>
    /// <param name="productName">Name of the product to check.</param>
    /// <param name="installedVersionText">Version of the installed program.</param>
    /// <param name="proxy">Proxy settings for the download.</param>
    internal UpdateChecker(string productName, string installedVersionText, HttpClientHelper.ProxySettings proxy)
    {
        // This is the only constructor that sets source. The two-argument constructor leaves it
        // null, and that null is what gets passed to SetProxy.
        source = proxy;
        this.productName = productName;
        this.installedVersionText = installedVersionText;
        // new Version throws on null, empty or malformed text, so a bad installed version fails at
        // construction.
        installedVersion = new Version(this.installedVersionText);
    }

    /// <summary>
    /// Initializes a new instance of the UpdateChecker class.
    /// </summary>
    /// <param name="productName">Name of the product to check.</param>
    /// <param name="installedVersionText">Version of the installed program.</param>
    internal UpdateChecker(string productName, string installedVersionText)
    {
        this.productName = productName;
        this.installedVersionText = installedVersionText;
        installedVersion = new Version(this.installedVersionText);
    }

    /// <summary>
    /// Add event to event handler for check complete.
    /// </summary>
    /// <param name="OnCheckCompleteEvent">Event to add to event handler.</param>
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void AddCompletedHandler(UpdateCompletedHandler OnCheckCompleteEvent)
    {
        // Synchronized locks on this instance, so adds and removes from different threads do not
        // lose each other.
        this.OnCheckComplete += OnCheckCompleteEvent;
    }

    /// <summary>
    /// Remove event from event handler for check complete.
    /// </summary>
    /// <param name="OnCheckCompleteEvent">Event to remove from event handler.</param>
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal void RemoveCompletedHandler(UpdateCompletedHandler OnCheckCompleteEvent)
    {
        this.OnCheckComplete -= OnCheckCompleteEvent;
    }
    #endregion

    /// <summary>
    /// Open the homepage given from the website check. If no location has been downloaded this will return false.
    /// </summary>
    /// <returns>Returns whether the homepage was opened.</returns>
    internal bool OpenHomepage()
    {
        // Only absolute http or https addresses are passed to Process.Start. Anything else in the
        // response would otherwise be run by the shell.
        if (HasHomepage() && IsWebAddress(homepageUrl))
        {
            Process.Start(homepageUrl);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Open the download page given from the website check. If no location has been downloaded this will return false.
    /// </summary>
    /// <returns>Returns whether the download page was opened.</returns>
    internal bool OpenDownloadPage()
    {
        if (HasDownloadUrl() && IsWebAddress(downloadUrl))
        {
            Process.Start(downloadUrl);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Start an asynchronous update check. Once the download is complete and we have a result, 
    /// fire off the completed event.
    /// </summary>
    /// <param name="control">The control to fire completed events from once downloading is complete.</param>
    internal void CheckForUpdates(Control control)
    {
        StartUpdateCheck(control);
    }

    protected void StartUpdateCheck(Control control)
    {
        // The completion callback comes from the dialog. It may arrive on the thread of the given
        // control.
        UpdateDialog2 dialog = new UpdateDialog2(control);
        dialog.SetProxy(source);
        dialog.AddCompletedHandler(new UpdateDialog2.UpdateDialogHandler(OnUpdateCheckFinished));
        dialog.SetProductName(productName);
        dialog.Start();
    }

    /// <summary>
    /// Notify the subscribers that the check has finished.
    /// </summary>
    /// <param name="e">The exception that occurred, or null.</param>
    protected void RaiseCompleted(Exception e)
    {
        if (OnCheckComplete != null)
        {
            OnCheckComplete(this, e);
        }
    }

    /// <summary>
    /// Read the downloaded response as a name/value collection and take the update data from it.
    /// </summary>
    /// <param name="response">The downloaded response.</param>
    /// <param name="exception">Any exception that occurred. Might be null.</param>
    protected void ParseUpdateResponse(HttpClientHelper.ResponseBuffer response, Exception exception)
    {
        if (exception != null)
        {
            RaiseCompleted(exception);
            return;
        }
        try
        {
            // The flag is cleared first so that a failed parse leaves every query method reporting
            // no result.
            isChecked = false;
            string responseText = HttpClientHelper.ReadResponseText(response);
            string[] strArray1 = responseText.Split(new string[] { StringDecoder.Decode(-1375337979) }, StringSplitOptions.RemoveEmptyEntries);
            NameValueCollection nameValColl = new NameValueCollection();
            //for each split, check for equals sign, and split each of the splits into name/val 
            //collection obj (first half = name, second half = val)
            foreach (string strTemp in strArray1)
            {
                // The split is on the first '=' only, so values may contain '='. Entries without
                // '=' are ignored.
                int rLoc = strTemp.IndexOf('=');
                if (rLoc >= 0)
                {
                    // NameValueCollection.Add keeps duplicate keys, and the indexer then returns
                    // them joined with commas.
                    nameValColl.Add(strTemp.Substring(0, rLoc), strTemp.Substring(rLoc + 1));
                }
            }

            // The latest version and download URL are required, and a missing one is reported as
            // an error. The homepage and release notes are optional and default to empty.
            if (nameValColl[StringDecoder.Decode(-1375316545)] != null)
            {
                //Key for latest version.
                latestVersionText = nameValColl[StringDecoder.Decode(-1375316545)];
            }
            else
            {
                throw new Exception(StringDecoder.Decode(-1375316531));
            }

            if (nameValColl[StringDecoder.Decode(-1375316482)] != null)
            {
                //Key for url of the download.
                downloadUrl = nameValColl[StringDecoder.Decode(-1375316482)];
            }
            else
            {
                throw new Exception(StringDecoder.Decode(-1375315455));
            }

            if (nameValColl[StringDecoder.Decode(-1375315384)] != null)
            {
                //Key for url of the homepage.
                homepageUrl = nameValColl[StringDecoder.Decode(-1375315384)];
            }
            else
            {
                homepageUrl = String.Empty;
            }

            if (nameValColl[StringDecoder.Decode(-1375315366)] != null)
            {
                //Key for release notes.
                releaseNotes = nameValColl[StringDecoder.Decode(-1375315366)].Replace(StringDecoder.Decode(-1375315352), StringDecoder.Decode(-1375324586));
            }
            else
            {
                releaseNotes = String.Empty;
            }

            //Set the version string, convert it to a version.
            try
            {
                // Parse failures here are wrapped so the message names the text that was received.
                latestVersion = new Version(latestVersionText);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(StringDecoder.Decode(-1375315359), latestVersionText), e);
            }
            // Success is set only after every field has parsed, and before subscribers are
            // notified so they see the final state.
            isChecked = true;
            RaiseCompleted(null);
        }
        catch (Exception Ex)
        {
            RaiseCompleted(Ex);
        }
    }

    protected void OnUpdateCheckFinished(UpdateDialog2 dialog, HttpClientHelper.ResponseBuffer response, Exception ex)
    {
        ParseUpdateResponse(response, ex);
    }

    /// <summary>
    /// Give whether we have acquired a valid version from the website.
    /// </summary>
    /// <returns>Returns true if the website response was parsed successfully.</returns>
    internal bool IsCheckSucceeded()
    {
        return isChecked;
    }

    /// <summary>
    /// Test if the latest version available is newer than the installed version.
    /// </summary>
    /// <returns>Returns true if the latest version available from the website is newer.</returns>
    internal bool IsUpdateAvailable()
    {
        // All three comparisons give false until a check succeeds. Version ordering is by Major,
        // Minor, Build and then Revision, so 1.2.10 is greater than 1.2.9.
        return isChecked && latestVersion != null && latestVersion > installedVersion;
    }

    /// <summary>
    /// Test whether the installed version is newer than the version given by the website.
    /// </summary>
    /// <returns>Returns true if only the installed version is newer.</returns>
    internal bool IsLocalVersionNewer()
    {
        return isChecked && latestVersion != null && latestVersion < installedVersion;
    }

    /// <summary>
    /// Test whether the website version equals the installed version.
    /// </summary>
    /// <returns>Returns true if only the two versions are equal.</returns>
    internal bool IsUpToDate()
    {
        return isChecked && latestVersion != null && latestVersion == installedVersion;
    }

    /// <summary>
    /// Test whether the website gave a homepage.
    /// </summary>
    /// <returns>Returns whether there is a homepage.</returns>
    internal bool HasHomepage()
    {
        return isChecked && !string.IsNullOrEmpty(homepageUrl);
    }

    /// <summary>
    /// Test whether the website gave a download location.
    /// </summary>
    /// <returns>Returns whether there is a download location.</returns>
    internal bool HasDownloadUrl()
    {
        return isChecked && !string.IsNullOrEmpty(downloadUrl);
    }

    internal Version GetInstalledVersion()
    {
        return installedVersion;
    }

    /// <summary>
    /// Give the latest version of the program found on the website.
    /// </summary>
    /// <returns>The latest version of the program found on the website.</returns>
    internal Version GetLatestVersion()
    {
        return latestVersion;
    }

    internal string GetReleaseNotes()
    {
        return releaseNotes;
    }

    /// <summary>
    /// This accepts only absolute URIs with an http or https scheme. Relative, file and other
    /// schemes are rejected.
    /// </summary>
    private static bool IsWebAddress(string address)
    {
        Uri uri;
        return Uri.TryCreate(address, UriKind.Absolute, out uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    /// <summary>
    /// The error argument is null when the check succeeded.
    /// </summary>
    internal delegate void UpdateCompletedHandler(UpdateChecker sender, Exception error);
}
