/// <summary>
/// Shows a borderless, top-most notice centered on screen, with a title, a message loaded from
/// resources and a close button. The close button is also the CancelButton, so Escape dismisses the
/// notice.
/// </summary>
internal sealed class MessageDialog : System.Windows.Forms.Form {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panel;
    private System.Windows.Forms.Label messageLabel;
    private System.Windows.Forms.Button closeButton;
    private System.Windows.Forms.Label titleLabel;

    internal MessageDialog() {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Shrinks the rectangle by one pixel so its right and bottom edges fall inside the panel.
    /// </summary>
    private void OnPanelPaint(object sender, System.Windows.Forms.PaintEventArgs e) {
        System.Drawing.Rectangle border = panel.ClientRectangle;
        border.Size = new System.Drawing.Size(border.Width - 1, border.Height - 1);
        e.Graphics.DrawRectangle(new System.Drawing.Pen(System.Drawing.SystemColors.InactiveCaption, 5f), border);
    }

    private void OnCloseButtonClick(object sender, System.EventArgs e) {
        Close();
    }

    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageDialog));
        panel = new System.Windows.Forms.Panel();
        titleLabel = new System.Windows.Forms.Label();
        closeButton = new System.Windows.Forms.Button();
        messageLabel = new System.Windows.Forms.Label();
        panel.SuspendLayout();
        this.SuspendLayout();
        panel.BackColor = System.Drawing.SystemColors.Info;
        panel.Controls.Add(titleLabel);
        panel.Controls.Add(closeButton);
        panel.Controls.Add(messageLabel);
        panel.Dock = System.Windows.Forms.DockStyle.Fill;
        panel.Location = new System.Drawing.Point(0, 0);
        panel.Name = StringDecoder.Decode(-1375319062);
        panel.Size = new System.Drawing.Size(567, 367);
        panel.TabIndex = 0;
        panel.Paint += new System.Windows.Forms.PaintEventHandler(OnPanelPaint);
        titleLabel.Font = new System.Drawing.Font(StringDecoder.Decode(-1375327109), 18f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
        titleLabel.Location = new System.Drawing.Point(16, 13);
        titleLabel.Name = StringDecoder.Decode(-1375308848);
        titleLabel.Size = new System.Drawing.Size(539, 50);
        titleLabel.TabIndex = 2;
        titleLabel.Text = StringDecoder.Decode(-1375319045);
        titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        closeButton.Location = new System.Drawing.Point(480, 332);
        closeButton.Name = StringDecoder.Decode(-1375330214);
        closeButton.Size = new System.Drawing.Size(75, 23);
        closeButton.TabIndex = 1;
        closeButton.Text = StringDecoder.Decode(-1375325512);
        closeButton.UseVisualStyleBackColor = true;
        closeButton.Click += new System.EventHandler(OnCloseButtonClick);
        messageLabel.Font = new System.Drawing.Font(StringDecoder.Decode(-1375327109), 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
        messageLabel.Location = new System.Drawing.Point(79, 63);
        messageLabel.Name = StringDecoder.Decode(-1375312464);
        messageLabel.Size = new System.Drawing.Size(400, 243);
        messageLabel.TabIndex = 0;
        messageLabel.Text = resources.GetString(StringDecoder.Decode(-1375320046));
        messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = closeButton;
        ClientSize = new System.Drawing.Size(567, 367);
        ControlBox = false;
        this.Controls.Add(panel);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        MaximizeBox = false;
        MinimizeBox = false;
        this.Name = StringDecoder.Decode(-1375320004);
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = StringDecoder.Decode(-1375320004);
        TopMost = true;
        panel.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
