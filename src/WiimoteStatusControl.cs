/*
 * Lays out a battery bar, a picture box that UpdateDisplay redraws, and Update and Reset buttons
 * that act on the stored controller.
 */
using System;
using System.Windows.Forms;

public sealed partial class WiimoteStatusControl : UserControl {
    protected int selectedSlot;
    /// <summary>
    /// Battery is re-polled after this many milliseconds, or sooner when the handle changes.
    /// </summary>
    protected int refreshIntervalMs=60000;
    protected DateTime lastDrawTime=DateTime.MinValue;
    protected DateTime lastBatteryTime = DateTime.MinValue;

    public WiimoteStatusControl() {
        InitializeComponent();
    }

    private void InitializeComponent() {
        this.components = new System.ComponentModel.Container();
        this.VisualFilter = new System.Windows.Forms.PictureBox();
        this.VisualLabel = new System.Windows.Forms.Label();
        this.ExtensionProgressBar = new System.Windows.Forms.ProgressBar();
        this.ExtensionUpdateButton = new System.Windows.Forms.Button();
        this.ExtensionReinitButton = new System.Windows.Forms.Button();
        this.helpProvider1 = new HelpTopicProvider(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.VisualFilter)).BeginInit();
        this.SuspendLayout();
        // 
        // VisualFilter
        // 
        this.VisualFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.VisualFilter.BackColor = System.Drawing.Color.Black;
        this.VisualFilter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.VisualFilter.Location = new System.Drawing.Point(7, 39);
        this.VisualFilter.Margin = new System.Windows.Forms.Padding(4);
        this.VisualFilter.Name = "VisualFilter";
        this.VisualFilter.Size = new System.Drawing.Size(441, 251);
        this.VisualFilter.TabIndex = 4;
        this.VisualFilter.TabStop = false;
        this.helpProvider1.SetTopicName(this.VisualFilter, "http://docs.example/WiiMouse/FilterHelp.html");
        // 
        // VisualLabel
        // 
        this.VisualLabel.AutoSize = true;
        this.VisualLabel.Location = new System.Drawing.Point(8, 11);
        this.VisualLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.VisualLabel.Name = "VisualLabel";
        this.VisualLabel.Size = new System.Drawing.Size(40, 13);
        this.VisualLabel.TabIndex = 10;
        this.VisualLabel.Text = "Battery";
        this.helpProvider1.SetTopicName(this.VisualLabel, "http://docs.example/WiiMouse/FilterHelp.html");
        // 
        // ExtensionProgressBar
        // 
        this.ExtensionProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.ExtensionProgressBar.Location = new System.Drawing.Point(69, 9);
        this.ExtensionProgressBar.Margin = new System.Windows.Forms.Padding(4);
        this.ExtensionProgressBar.Maximum = 255;
        this.ExtensionProgressBar.Name = "ExtensionProgressBar";
        this.ExtensionProgressBar.Size = new System.Drawing.Size(239, 22);
        this.ExtensionProgressBar.Step = 1;
        this.ExtensionProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
        this.ExtensionProgressBar.TabIndex = 9;
        this.helpProvider1.SetTopicName(this.ExtensionProgressBar, "http://docs.example/WiiMouse/FilterHelp.html");
        // 
        // ExtensionUpdateButton
        // 
        this.ExtensionUpdateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.ExtensionUpdateButton.Location = new System.Drawing.Point(368, 5);
        this.ExtensionUpdateButton.Margin = new System.Windows.Forms.Padding(4);
        this.ExtensionUpdateButton.Name = "ExtensionUpdateButton";
        this.ExtensionUpdateButton.Size = new System.Drawing.Size(81, 28);
        this.ExtensionUpdateButton.TabIndex = 11;
        this.ExtensionUpdateButton.Text = "Update";
        this.helpProvider1.SetTopicName(this.ExtensionUpdateButton, "http://docs.example/WiiMouse/FilterHelp.html");
        this.ExtensionUpdateButton.UseVisualStyleBackColor = true;
        this.ExtensionUpdateButton.Click += new System.EventHandler(delegate(object sender, EventArgs e) { if (wmbx!=null && wmbx.SupportsSettings()) { wmbx.ShowSettings2(selectedSlot==-1 ? string.Empty : (selectedSlot+1).ToString()); } });
        // 
        // ExtensionReinitButton
        // 
        this.ExtensionReinitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.ExtensionReinitButton.Location = new System.Drawing.Point(316, 5);
        this.ExtensionReinitButton.Margin = new System.Windows.Forms.Padding(4);
        this.ExtensionReinitButton.Name = "ExtensionReinitButton";
        this.ExtensionReinitButton.Size = new System.Drawing.Size(44, 28);
        this.ExtensionReinitButton.TabIndex = 11;
        this.ExtensionReinitButton.Text = "Reset";
        this.helpProvider1.SetTopicName(this.ExtensionReinitButton, "http://docs.example/WiiMouse/FilterHelp.html");
        this.ExtensionReinitButton.UseVisualStyleBackColor = true;
        this.ExtensionReinitButton.Click += new System.EventHandler(this.OnCancelClick);
        // 
        // WiimoteStatusControl
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.Controls.Add(this.ExtensionReinitButton);
        this.Controls.Add(this.ExtensionUpdateButton);
        this.Controls.Add(this.VisualLabel);
        this.Controls.Add(this.ExtensionProgressBar);
        this.Controls.Add(this.VisualFilter);
        this.Margin = new System.Windows.Forms.Padding(4);
        this.Name = "Filter";
        this.Size = new System.Drawing.Size(456, 298);
        this.helpProvider1.SetTopicName(this, null);
        ((System.ComponentModel.ISupportInitialize)(this.VisualFilter)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
