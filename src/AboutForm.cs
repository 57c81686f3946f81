using System.Diagnostics;
using System.Windows.Forms;

/// <summary>
/// The about box: the program's name and version, and its donation and e-mail links.
/// </summary>
internal sealed class AboutForm : Form {
    // The real addresses are not known here: the links open blank targets.
    internal const string DonateLink = "about:blank";
    internal const string EmailLink = "mailto:";

    private Label nameLabel;
    private LinkLabel donateLinkLabel;
    private LinkLabel emailLinkLabel;
    private Button okButton;

    internal AboutForm() {
        InitializeComponent();
    }

    private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
        try {
            Process.Start(((LinkLabel)sender).Text);
        } catch (System.Exception) {
        }
    }

    private void InitializeComponent() {
        nameLabel = new Label();
        donateLinkLabel = new LinkLabel();
        emailLinkLabel = new LinkLabel();
        okButton = new Button();
        SuspendLayout();
        nameLabel.AutoSize = true;
        nameLabel.Location = new System.Drawing.Point(12, 12);
        nameLabel.Text = Application.ProductName + " " + Application.ProductVersion;
        donateLinkLabel.AutoSize = true;
        donateLinkLabel.Location = new System.Drawing.Point(12, 40);
        donateLinkLabel.Text = DonateLink;
        donateLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkClicked);
        emailLinkLabel.AutoSize = true;
        emailLinkLabel.Location = new System.Drawing.Point(12, 62);
        emailLinkLabel.Text = EmailLink;
        emailLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkClicked);
        okButton.DialogResult = DialogResult.OK;
        okButton.Location = new System.Drawing.Point(217, 90);
        okButton.Size = new System.Drawing.Size(75, 23);
        okButton.Text = "OK";
        AcceptButton = okButton;
        CancelButton = okButton;
        ClientSize = new System.Drawing.Size(304, 125);
        Controls.Add(nameLabel);
        Controls.Add(donateLinkLabel);
        Controls.Add(emailLinkLabel);
        Controls.Add(okButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Application.ProductName;
        ResumeLayout(false);
        PerformLayout();
    }
}
