using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WiimoteLib;
using WiiMouseUtils;
using PointF = System.Drawing.PointF;

partial class WiimoteStatusControl
{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
        if(disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    private PictureBox VisualFilter;
    private Label VisualLabel;
    private ProgressBar ExtensionProgressBar;
    private WiiMouseBaseController wmbx;
    private Button ExtensionUpdateButton;
    private Button ExtensionReinitButton;
    private HelpTopicProvider helpProvider1;
    private WiimoteHandle ext; 

    void DrawVector(WiimoteLib.Point3F v, Graphics g, int x, int y, string letter, Color color) {
        try {
            PointF p = new PointF(x / 2f + v.X / 3f * x / 2f, y / 2f + v.Y / 3f * y / 2f);
            StringFormat strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;
            float size = 2f + (v.Z + 3f) * 3f;
            using(Font font = new Font(this.Font.FontFamily, size, this.Font.Style, GraphicsUnit.Pixel))
                g.DrawString(letter, font, new SolidBrush(Color.FromArgb(128, color)), p, strFormat);
        } catch {}
    }
	
    internal void UpdateDisplay(WiimoteState ws, ControllerRenderBase filter, WiiMouseUtils.WiiMouseBaseController wmbx, int li, WiimoteHandle ext) {
        try{
            this.wmbx=wmbx;
            selectedSlot=li;
            ExtensionUpdateButton.Enabled=wmbx.SupportsSettings();
            Color[] colors = new Color[]{Color.Red, Color.Orange, Color.LightBlue, Color.White};

            DateTime now=DateTime.Now;
            bool hasChanged=!object.ReferenceEquals(this.ext,ext);
            this.ext=ext;
            TimeSpan timeout = now.Subtract(lastBatteryTime);
            if (timeout.TotalMilliseconds > refreshIntervalMs || hasChanged) {
                ext.RequestStatus();
                ExtensionProgressBar.Value = ext.GetState().Battery > 100f ? 255 : (int)(ext.GetState().Battery * 255f / 100f);
                lastBatteryTime = now;
            }
            if(now.Subtract(lastDrawTime).TotalMilliseconds>50) {
                lastDrawTime=now;
                if(VisualFilter.Image==null || VisualFilter.Width!=VisualFilter.Image.Width || VisualFilter.Height!=VisualFilter.Image.Height) { VisualFilter.Image=new Bitmap(VisualFilter.Width,VisualFilter.Height); }
                Graphics graph = Graphics.FromImage(VisualFilter.Image);
                try {
                    graph.Clear(wmbx.IsPowerSaving()?Color.FromArgb(0,64,128):Color.Black);
                    graph.SmoothingMode=SmoothingMode.AntiAlias;
                    if (wmbx.IsPowerSaving())
                    {
                        StringFormat sf = new StringFormat();
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Alignment = StringAlignment.Center;
                        graph.DrawString("--- PENDING DOWNLOAD ---", this.Font, Brushes.White, new PointF(VisualFilter.Image.Width / 2, VisualFilter.Image.Height - this.Font.GetHeight() * 2), sf);
                    }
                    filter.DrawStatusText(graph, VisualFilter.Image.Width, VisualFilter.Image.Height, ws, ext, true);
                    if (ws.Extension && WiimoteHandle.IsNunchuk(ws.ExtensionType)) {
                        DrawVector(ws.NunchukState.AccelState.Values, graph, VisualFilter.Image.Width, VisualFilter.Image.Height, "w", Color.White);
                        Point3F l = new Point3F();
                         l.X = ws.NunchukState.Joystick.X * 6f;
                         l.Y = ws.NunchukState.Joystick.Y * 6f;
                        l.Z = 0; 
                        DrawVector(l, graph, VisualFilter.Image.Width, VisualFilter.Image.Height, "J", Color.Brown);
                    }
                    if (WiimoteHandle.HasAccelerometer(ws.ExtensionType))
                    {
                        DrawVector(ws.AccelState.Values, graph, VisualFilter.Image.Width, VisualFilter.Image.Height, "W", Color.Aqua);
                        for (int i=0;i<4;i++){
                        if (ws.IRState.IRSensors[i].Found)
                            graph.DrawEllipse(new Pen(colors[i]), new Rectangle(
                                (int)(ws.IRState.IRSensors[i].Position.X * VisualFilter.Image.Width),
                                (int)(ws.IRState.IRSensors[i].Position.Y * VisualFilter.Image.Height),
                                (ws.IRState.IRSensors[i].Size + 1) * 5,
                                (ws.IRState.IRSensors[i].Size + 1) * 5));
                        }
                     }
                } finally {
                    if(graph!=null) { ((IDisposable)graph).Dispose(); }
                }
                VisualFilter.Invalidate();
            }
        }catch{}
    }

    protected void OnCancelClick(object sender, EventArgs e){
        if(wmbx!=null) wmbx.ShowForm();
    }
    #endregion
}
