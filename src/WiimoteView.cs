using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

/// <summary>Draw text onto a control. Specifically, mini-wiimote info.</summary>
public sealed class WiimoteView : UserControl
{
    #region "Fields"

    /// <summary>
    /// Needed for designer support - do NOT modify this field directly (instead use the following Create/Dispose methods)
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// The current Wii.Remote data being fed from the button check.
    /// </summary>
    protected WiimoteInterop.WiimoteData wiimoteData = default(WiimoteInterop.WiimoteData);

    /// <summary>
    /// The device info to get the Wii.Remote button values from.
    /// </summary>
    protected WiimoteInterop.WiimoteDeviceInfo deviceInfo = default(WiimoteInterop.WiimoteDeviceInfo);

    /// <summary>
    /// The timer used to limit redraws to 20 fps.
    /// </summary>
    protected Stopwatch frameTimer = new Stopwatch();
    #endregion

    #region "Initializers"

    /// <summary>
    /// Create the device info class used for drawing/setting up child components.
    /// </summary>
    public WiimoteView()
    {
        InitializeComponent();
        frameTimer.Start();
    }

    /// <summary>
    /// The state is always stored, but a repaint is requested at most every 50 ms, which is about
    /// 20 fps. Frequent updates would otherwise flood the UI with repaints.
    /// </summary>
    internal void UpdateState(WiimoteInterop.WiimoteData wiimoteData, WiimoteInterop.WiimoteDeviceInfo deviceInfo)
    {
        this.wiimoteData = wiimoteData;
        this.deviceInfo = deviceInfo;
        if (frameTimer.ElapsedMilliseconds > 50 || !frameTimer.IsRunning)
        {
            frameTimer.Stop();
            frameTimer.Reset();
            frameTimer.Start();
            // Invalidate only queues a repaint. The paint handler then reads whatever state is
            // latest at that moment.
            this.Invalidate();
        }
    }
    #endregion

    private void calibrationInfoControl_Paint(object sender, PaintEventArgs e)
    {
        // The designer has no controller data, so it gets a plain fill instead.
        if (!DesignMode)
        {
            WiimoteRenderer.DrawDeviceStatus(e.Graphics, ClientRectangle, wiimoteData, deviceInfo);
        }
        else
        {
            e.Graphics.FillRectangle(Brushes.Black, ClientRectangle);
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Setup the initial component and settings.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        //
        // WiimoteView
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.Black;
        this.DoubleBuffered = true;
        this.Name = StringDecoder.Decode(-1375307358);
        this.Size = new System.Drawing.Size(475, 407);
        this.Paint += new System.Windows.Forms.PaintEventHandler(this.calibrationInfoControl_Paint);
        this.ResumeLayout(false);
    }
    #endregion
}
