using System;

/// <summary>
/// A click on a help link that names something of the application (about, donate, e-mail)
/// rather than a topic; LinkText is the name the link points at.
/// </summary>
internal sealed class AppLinkEventArgs : EventArgs {
    private readonly string linkText;

    internal AppLinkEventArgs(string linkText, string shownText, string topicName, string topicText) {
        this.linkText = linkText;
    }

    internal string LinkText {
        get { return linkText; }
    }
}
