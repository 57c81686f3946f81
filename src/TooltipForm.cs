/*
 * Shows a borderless, rounded, always-on-top notice window with a title, a message and four
 * blinking square bullets. ShowRelativeTo places it near an owner form before showing it. The Load
 * handler shapes the window region and stores a slightly smaller path that Paint uses to draw the
 * border. A timer flips the bullets' colour on each tick.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#endregion


internal sealed class TooltipForm : Form
{
    #region Fields

    /// <summary>
    /// Built one pixel smaller than the client area in the Load handler, so the border stroke stays
    /// inside the clipped window region. Paint relies on it being set first.
    /// </summary>
    protected GraphicsPath ClipPath;

    private IContainer components;
    private Label titleLabel;
    private Panel bullet1;
    private Panel bullet2;
    private Panel bullet3;
    private Panel bullet4;
    private Timer blinker;
    private Label messageLabel;

    #endregion

    #region Constructors

    internal TooltipForm()
    {
        InitializeComponent();
    }

    #endregion

    #region Internal methods

    internal void ShowRelativeTo(Form OwnerForm)
    {
        // A hidden or minimized owner gives no useful position, so the form is centred on the
        // primary screen's working area instead.
        if (!OwnerForm.Visible || OwnerForm.WindowState == FormWindowState.Minimized)
        {
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Left + Screen.PrimaryScreen.WorkingArea.Width/2 - Width/2,
                Screen.PrimaryScreen.WorkingArea.Top + Screen.PrimaryScreen.WorkingArea.Height/2 - Height/2);
        }
        else
        {
            Screen OwnerScreen = Screen.FromControl(OwnerForm);
            // Placement prefers above the owner, then below, then centred over it, each with a
            // 10-pixel gap. With Height 123 and the owner 300 pixels below the working-area top,
            // 300 ≥ 133 places it at Top − 133.
            if (OwnerForm.Top - OwnerScreen.WorkingArea.Top >= Height + 10)
            {
                Location = new Point(OwnerForm.Left + (OwnerForm.Width - Width)/2, OwnerForm.Top - Height - 10);
            }
            else if (OwnerScreen.WorkingArea.Bottom - OwnerForm.Bottom >= Height + 10)
            {
                Location = new Point(OwnerForm.Left + (OwnerForm.Width - Width)/2, OwnerForm.Bottom + 10);
            }
            else
            {
                Location = new Point(OwnerForm.Left + (OwnerForm.Width - Width)/2, OwnerForm.Top + (OwnerForm.Height - Height)/2);
            }
        }
        base.Show();
    }

    #endregion

    #region Private methods

    private void TooltipForm_Load(object sender, EventArgs e)
    {
        // Starts the bullet blinking.
        blinker.Enabled = true;

        using (Graphics g = Graphics.FromHwnd(Handle))
        {
            GraphicsPath roundedRectPath = GraphicsExtensions.CreateRoundedPath(g, new Rectangle(0, 0, ClientSize.Width, ClientSize.Height), 16);
            Region currentRegion = new Region(roundedRectPath);
            // Clips the window itself to the rounded shape, with a corner radius of 16.
            Region = currentRegion;
            ClipPath = GraphicsExtensions.CreateRoundedPath(g, new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1), 16);
        }
    }

    private void TooltipForm_Paint(object sender, PaintEventArgs e)
    {
        using (Pen borderPen = new Pen(Color.Gray, 2.5f))
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.DrawPath(borderPen, ClipPath);
        }
    }

    #endregion

    #region Overrides

    protected override bool ShowWithoutActivation
    {
        get { return true; }
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams cp = base.CreateParams;
            // Keeps the window above others and stops it from taking focus when clicked, in line
            // with ShowWithoutActivation.
            cp.ExStyle |= LayeredWindowNative.WS_EX_TOPMOST | LayeredWindowNative.WS_EX_NOACTIVATE;
            return cp;
        }
    }

    #endregion

    #region Event handlers

    private void blinker_Tick(object sender, EventArgs e)
    {
        Color Invert;

        // All four bullets share one colour, so bullet1 alone decides the toggle between cyan and
        // black.
        if (bullet1.BackColor.Equals(Color.Cyan))
        {
            Invert = Color.Black;
        }
        else
        {
            Invert = Color.Cyan;
        }
        bullet1.BackColor = Invert;
        bullet2.BackColor = Invert;
        bullet3.BackColor = Invert;
        bullet4.BackColor = Invert;
    }

    #endregion

    #region Dispose method

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Designer layout

    private void InitializeComponent()
    {
        components = new Container();
        titleLabel = new Label();
        bullet1 = new Panel();
        bullet2 = new Panel();
        bullet3 = new Panel();
        bullet4 = new Panel();
        blinker = new Timer(components);
        messageLabel = new Label();
        SuspendLayout();
        // 
        // titleLabel
        // 
        titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        titleLabel.Font = new Font(StringDecoder.Decode(-1375322665), 14F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
        titleLabel.ForeColor = SystemColors.InfoText;
        titleLabel.Location = new Point(12, 17);
        titleLabel.Name = StringDecoder.Decode(-1375337016);
        titleLabel.Size = new Size(350, 27);
        titleLabel.TabIndex = 0;
        titleLabel.Text = StringDecoder.Decode(-1375336999);
        titleLabel.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // bullet1
        // 
        bullet1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        bullet1.BackColor = Color.Cyan;
        bullet1.BorderStyle = BorderStyle.FixedSingle;
        bullet1.Location = new Point(123, 89);
        bullet1.Name = StringDecoder.Decode(-1375336970);
        bullet1.Size = new Size(17, 16);
        bullet1.TabIndex = 1;
        // 
        // bullet2
        // 
        bullet2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        bullet2.BackColor = Color.Cyan;
        bullet2.BorderStyle = BorderStyle.FixedSingle;
        bullet2.Location = new Point(160, 89);
        bullet2.Name = StringDecoder.Decode(-1375335932);
        bullet2.Size = new Size(17, 16);
        bullet2.TabIndex = 1;
        // 
        // bullet3
        // 
        bullet3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        bullet3.BackColor = Color.Cyan;
        bullet3.BorderStyle = BorderStyle.FixedSingle;
        bullet3.Location = new Point(197, 89);
        bullet3.Name = StringDecoder.Decode(-1375335918);
        bullet3.Size = new Size(17, 16);
        bullet3.TabIndex = 1;
        // 
        // bullet4
        // 
        bullet4.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        bullet4.BackColor = Color.Cyan;
        bullet4.BorderStyle = BorderStyle.FixedSingle;
        bullet4.Location = new Point(234, 89);
        bullet4.Name = StringDecoder.Decode(-1375335904);
        bullet4.Size = new Size(17, 16);
        bullet4.TabIndex = 1;
        // 
        // blinker
        // 
        blinker.Tick += new EventHandler(blinker_Tick);
        // 
        // messageLabel
        // 
        messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        messageLabel.Font = new Font(StringDecoder.Decode(-1375322665), 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
        messageLabel.ForeColor = SystemColors.InfoText;
        messageLabel.Location = new Point(12, 44);
        messageLabel.Name = StringDecoder.Decode(-1375335874);
        messageLabel.Size = new Size(350, 33);
        messageLabel.TabIndex = 2;
        messageLabel.Text = StringDecoder.Decode(-1375335860);
        messageLabel.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // TooltipForm
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = SystemColors.Info;
        ClientSize = new Size(374, 123);
        ControlBox = false;
        Controls.Add(messageLabel);
        Controls.Add(bullet4);
        Controls.Add(bullet3);
        Controls.Add(bullet2);
        Controls.Add(bullet1);
        Controls.Add(titleLabel);
        FormBorderStyle = FormBorderStyle.None;
        Name = StringDecoder.Decode(-1375335822);
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        Text = StringDecoder.Decode(-1375335822);
        Load += new EventHandler(TooltipForm_Load);
        Paint += new PaintEventHandler(TooltipForm_Paint);
        ResumeLayout(false);
    }

    #endregion
}
