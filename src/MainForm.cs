/*
 * Derives from FingersSettingsForm and keeps its trackbars, buttons and panel, only moving the
 * buttons, sizing the panel and form, and setting the caption; the trackbars are wrapped in
 * BeginInit and EndInit.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing;

internal class MainForm : FingersSettingsForm
{
    private System.ComponentModel.IContainer components = null;

    /// Constructor
    internal MainForm()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Disposes of resources used by this form.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Initialises the components of this form.
    /// </summary>
    private void InitializeComponent()
    {
        ((System.ComponentModel.ISupportInitialize)(this.SpeedTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.SmoothingTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ScaleTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ThresholdTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.RangeTrackBar)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.GripTrackBar)).BeginInit();
        this.pnlControls.SuspendLayout();
        this.SuspendLayout();
        // 
        // GripTrackBar
        // 
        this.GripTrackBar.Location = new System.Drawing.Point(94, 38);
        // 
        // cancelButton
        // 
        this.cancelButton.Location = new System.Drawing.Point(184, 402);
        // 
        // applyButton
        // 
        this.applyButton.Location = new System.Drawing.Point(12, 402);
        // 
        // testButton
        // 
        this.testButton.Location = new System.Drawing.Point(93, 402);
        // 
        // pnlControls
        // 
        this.pnlControls.Size = new System.Drawing.Size(411, 369);
        // 
        // okButton
        // 
        this.okButton.Location = new System.Drawing.Point(346, 402);
        // 
        // resetDefaultsButton
        // 
        this.resetDefaultsButton.Location = new System.Drawing.Point(265, 402);
        // 
        // MainForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(433, 437);
        this.Name = "ControllerMoveForm";
        this.Text = "Controller mouse handler";
        ((System.ComponentModel.ISupportInitialize)(this.SpeedTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.SmoothingTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ScaleTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ThresholdTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.RangeTrackBar)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.GripTrackBar)).EndInit();
        this.pnlControls.ResumeLayout(false);
        this.pnlControls.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

}
