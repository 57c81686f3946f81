/*
 * Shows a borderless, double-buffered form over a screenshot of the screen area and lets the user
 * draw on it with the mouse. The constructor captures the screen into screenBitmap, copies it into
 * canvasBitmap, and fills the context menu with option entries. Those entries' clicks call the
 * Set* methods, which update drawPen or drawMode and the menu checks. Left-button press, move and
 * release run BeginStroke, ExtendStroke and EndStroke, which draw onto canvasBitmap through
 * drawGraphics. OnPaint then copies the invalidated part of canvasBitmap to the screen. Shapes and
 * semi-transparent strokes are drawn over a start-of-stroke snapshot, which is restored before
 * each redraw so only the latest outline remains.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

internal sealed partial class ScreenAnnotator : Form
{
    /// <summary>
    /// These are the colors offered as menu entries, in this order. The entry equal to the pen's
    /// starting color, red, starts checked.
    /// </summary>
    protected readonly Color[] palette = new Color[] { Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Orange, Color.Black, Color.Gray };
    /// <summary>
    /// These are the pen widths in pixels offered by the width entries. The value 5 matches
    /// drawPen's starting width, so that entry starts checked.
    /// </summary>
    protected readonly float[] penWidths = new float[] { 1, 2, 5, 10, 20 };
    /// <summary>
    /// These are the alpha values, 0 to 255, offered by the opacity entries, which show them as
    /// percentages. The value 255 is the pen's starting alpha.
    /// </summary>
    protected readonly byte[] penOpacities = new byte[] { 32, 64, 128, 192, 224, 240, 255 };

    // behavior
    protected Pen drawPen = new Pen(Color.Red, 5) { EndCap = LineCap.Round, StartCap = LineCap.Round, LineJoin = LineJoin.Round };
    /// <summary>
    /// This is the area, in virtual-screen coordinates, that is captured and that the form covers
    /// once shown. With several monitors, X or Y can be negative.
    /// </summary>
    protected Rectangle screenBounds = SystemInformation.VirtualScreen;
    protected Bitmap screenBitmap; // the screenshot with the monitor labels
    protected Bitmap canvasBitmap; // the screenshot plus everything drawn on it
    /// <summary>
    /// This holds the previous mouse position for freehand strokes. For shape strokes it stays at
    /// the press point and serves as the shape's anchor.
    /// </summary>
    protected Point lastPoint;
    /// <summary>
    /// This is true between BeginStroke and EndStroke or CancelStroke, and drawGraphics is open on
    /// canvasBitmap for that whole time.
    /// </summary>
    protected bool isDrawing = false;
    protected Graphics drawGraphics;
    protected DrawModeType drawMode = DrawModeType.Freehand;
    /// <summary>
    /// This is the canvas region covered by the latest drawing of the current stroke. DrawPreview
    /// restores exactly this region from previewBitmap.
    /// </summary>
    protected Rectangle dirtyRect = new Rectangle();
    /// <summary>
    /// This is a copy of canvasBitmap taken when a previewed stroke starts. It is null for opaque
    /// freehand strokes.
    /// </summary>
    protected Bitmap previewBitmap = null;
    /// <summary>
    /// This holds the whole semi-transparent freehand stroke so far. It is redrawn with one
    /// DrawPath call on each move, so overlapping segments are not painted over each other
    /// repeatedly.
    /// </summary>
    protected GraphicsPath freehandPath = null;
    /// <summary>
    /// This is true when the current stroke restores from previewBitmap before each redraw.
    /// </summary>
    protected bool hasPreview = false;
    /// <summary>
    /// ctor
    /// </summary>
    internal ScreenAnnotator()
    {
        // InitializeComponent must run first because it creates contextMenu, which BuildToolMenu
        // fills. CaptureScreen uses screenBounds, which its field initializer has already set.
        this.InitializeComponent();
        this.CaptureScreen();
        this.BuildToolMenu();
    }

    /// <summary>
    /// dispose
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// part of the form designer generated code
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.contextMenu.SuspendLayout();
        this.SuspendLayout();
        // 
        // contextMenu
        // 
        this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem,
            this.clearToolStripMenuItem,
            this.toolStripSeparator1});
        this.contextMenu.Name = "contextMenu";
        this.contextMenu.Size = new System.Drawing.Size(144, 54);
        // 
        // closeToolStripMenuItem
        // 
        this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
        this.closeToolStripMenuItem.ShortcutKeyDisplayString = "Esc";
        this.closeToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
        this.closeToolStripMenuItem.Text = "Close";
        this.closeToolStripMenuItem.Click += new System.EventHandler((s,e) => { this.Close(); });
        // 
        // clearToolStripMenuItem
        // 
        this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
        this.clearToolStripMenuItem.ShortcutKeyDisplayString = "Ret";
        this.clearToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
        this.clearToolStripMenuItem.Text = "Retake screen";
        this.clearToolStripMenuItem.Click += new System.EventHandler(this.OnSaveClick);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new System.Drawing.Size(140, 6);
        // 
        // DrawForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.SystemColors.Window;
        this.ClientSize = new System.Drawing.Size(264, 224);
        this.DoubleBuffered = true;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "DrawForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.contextMenu.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    /// <summary>
    /// clears the drawing
    /// </summary>
    internal void ResetCanvas()
    {
        // This discards every drawing by dropping the canvas. UpdateCanvas then finds the canvas
        // null and rebuilds it as a copy of the stored screenBitmap, without taking a new
        // screenshot.
        this.canvasBitmap.Dispose();
        this.canvasBitmap = null;
        this.UpdateCanvas();
        this.Invalidate();
    }

    /// <summary>
    /// returns the output bounds (the overlay's size and position)
    /// </summary>
    /// <returns></returns>
    internal Rectangle GetScreenBounds()
    {
        return this.screenBounds;
    }
    /// <summary>
    /// sets the output/overlay bounds
    /// </summary>
    /// <param name="outputBounds"></param>
    internal void SetScreenBounds(Rectangle outputBounds)
    {
        this.screenBounds = outputBounds;
        this.CaptureScreen();
    }
    
    /// <summary>
    /// returns the output color
    /// </summary>
    /// <returns></returns>
    internal Color GetPenColor()
    {
        // drawPen stores color and alpha together. This returns the color with full alpha, which
        // is the form ColorMenuItem entries hold.
        return Color.FromArgb(255, this.drawPen.Color);
    }
    /// <summary>
    /// sets the output/overlay color
    /// </summary>
    /// <param name="color"></param>
    internal void SetPenColor(Color color)
    {
        // The current alpha is kept, so changing color does not reset the chosen opacity. For
        // example, alpha 128 combined with Blue gives a half-transparent blue.
        this.drawPen.Color = Color.FromArgb(this.drawPen.Color.A, color);
        foreach (ToolStripItem tsi in this.contextMenu.Items)
        {
            ColorMenuItem csmi = tsi as ColorMenuItem;
            if (csmi != null)
            {
                // This checks the entry whose color equals the new one and unchecks the rest. If
                // none match, every color entry ends up unchecked.
                csmi.SetChecked(csmi.GetColor() == color);
            }
        }
    }
    /// <summary>
    /// get the output line mode
    /// </summary>
    /// <returns></returns>
    internal DrawModeType GetDrawMode()
    {
        return this.drawMode;
    }
    /// <summary>
    /// sets the output/overlay mode
    /// </summary>
    /// <param name="color"></param>
    internal void SetDrawMode(DrawModeType color)
    {
        // The value takes effect through GetDrawMode, which PrepareStroke and ExtendStroke read.
        this.drawMode = color;
        foreach (ToolStripItem tsi in this.contextMenu.Items)
        {
            DrawModeMenuItem csmi = tsi as DrawModeMenuItem;
            if (csmi != null)
            {
                csmi.SetChecked(csmi.GetDrawMode() == color);
            }
        }
    }
    /// <summary>
    /// get the output line width
    /// </summary>
    /// <returns></returns>
    internal float GetPenWidth()
    {
        return this.drawPen.Width;
    }
    /// <summary>
    /// sets the output/overlay width
    /// </summary>
    /// <param name="color"></param>
    internal void SetPenWidth(float color)
    {
        // The width in pixels affects new drawing. Through GetShapeBounds and GetBounds, it also
        // sets the size of the region each move restores and repaints.
        this.drawPen.Width = color;
        foreach (ToolStripItem tsi in this.contextMenu.Items)
        {
            WidthMenuItem csmi = tsi as WidthMenuItem;
            if (csmi != null)
            {
                // Float equality is exact, so only a value from penWidths checks an entry. For
                // example, 5 checks "5 pt", but 5.5 checks none.
                csmi.SetChecked(csmi.GetWidth() == color);
            }
        }
    }
    /// <summary>
    /// get the output alpha
    /// </summary>
    /// <returns></returns>
    internal byte GetPenOpacity()
    {
        return this.drawPen.Color.A;
    }
    /// <summary>
    /// sets the output/overlay alpha
    /// </summary>
    /// <param name="color"></param>
    internal void SetPenOpacity(byte color)
    {
        // Only the alpha is replaced and the color is kept. Any value below 255 makes
        // PrepareStroke use a preview snapshot even for freehand strokes.
        this.drawPen.Color = Color.FromArgb(color, this.drawPen.Color);
        foreach (ToolStripItem tsi in this.contextMenu.Items)
        {
            OpacityMenuItem csmi = tsi as OpacityMenuItem;
            if (csmi != null)
            {
                csmi.SetChecked(csmi.GetOpacity() == color);
            }
        }
    }

    /// <summary>
    /// resets the background to the current screen
    /// </summary>
    protected void CaptureScreen()
    {
        // A capture clears the stroke flag, so mouse moves stop extending a stroke on the old
        // canvas.
        if (this.isDrawing)
        {
            this.isDrawing = false;
        }
        // The capture covers screenBounds, so pixel (0,0) of the bitmap matches the form's
        // top-left corner once OnShown places the form there.
        this.screenBitmap = ScreenCapture.Capture(this.screenBounds, true);
        // The text is drawn into the screenshot itself, so every canvas copied from this
        // screenshot carries it.
        this.DrawMonitorLabels(this.screenBitmap);

        // UpdateCanvas keeps an existing canvas of the same size, so drawings survive a recapture
        // of equal-sized bounds. Only a null canvas or a change in size copies the new screenshot.
        this.UpdateCanvas();
        this.Invalidate();

    }
    /// <summary>
    /// appends the tool entries to the context menu
    /// </summary>
    protected void BuildToolMenu()
    {
        // append draw mode entries
        foreach (DrawModeType dt in Enum.GetValues(typeof(DrawModeType)))
        {
            // Each kind of entry gets its own group id (colors 0, widths 1, modes 2, opacities 3),
            // so SetChecked never unchecks entries of another kind. The entry for the current mode
            // starts checked.
            DrawModeMenuItem tsmi = new DrawModeMenuItem(this.drawMode == dt, 2, dt);
            tsmi.Click += new EventHandler(this.OnDrawModeClick);
            this.contextMenu.Items.Add(tsmi);
        }
        this.contextMenu.Items.Add(new ToolStripSeparator());
        // append color entries
        for (int i = 0; i < this.palette.Length; i++)
        {
            // The entry equal to the pen's current color starts checked.
            ColorMenuItem tsmi = new ColorMenuItem(this.palette[i] == this.drawPen.Color, 0, this.palette[i]);
            tsmi.Click += new EventHandler(this.OnColorClick);
            this.contextMenu.Items.Add(tsmi);
        }
        this.contextMenu.Items.Add(new ToolStripSeparator());
        // append widths
        for (int i = 0; i < this.penWidths.Length; i++)
        {
            WidthMenuItem wsmi = new WidthMenuItem(this.penWidths[i] == this.drawPen.Width, 1, this.penWidths[i]);
            // The handler calls the setter, which updates drawPen and the group's checks, and then
            // checks the clicked entry itself.
            wsmi.Click += (s, e) =>
            {
                this.SetPenWidth(((WidthMenuItem)s).GetWidth());
                ((WidthMenuItem)s).SetChecked(true);
            };
            this.contextMenu.Items.Add(wsmi);
        }
        // append alphas
        this.contextMenu.Items.Add(new ToolStripSeparator());
        for (int i = 0; i < this.penOpacities.Length; i++)
        {
            // The value 255 starts checked because drawPen begins fully opaque.
            OpacityMenuItem asmi = new OpacityMenuItem(this.penOpacities[i] == this.drawPen.Color.A, 3, this.penOpacities[i]);
            asmi.Click += (s, e) =>
            {
                this.SetPenOpacity(((OpacityMenuItem)s).GetOpacity());
                ((OpacityMenuItem)s).SetChecked(true);
            };
            this.contextMenu.Items.Add(asmi);
        }
    }

    /// <summary>
    /// For each screen flagged Real, this finds the part of it inside screenBounds. It then draws
    /// text centered there with a black brush at alpha 64, in a font sized from that part.
    /// </summary>
    protected void DrawMonitorLabels(Bitmap bitmap)
    {
        // overlay changes
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            using (Font f = new Font("Arial", 10, FontStyle.Regular))
            {
                using (Brush b = new SolidBrush(Color.FromArgb(64, Color.Black)))
                {
                    // Screen bounds are in virtual-screen coordinates, while the bitmap starts at
                    // screenBounds' corner, so sections are shifted by its negation. For example,
                    // with screenBounds at (-1920,0), a screen at (-1920,0) maps to (0,0).
                    Point offset = new Point(-this.screenBounds.X, -this.screenBounds.Y);
                    StringFormat sf = new StringFormat();
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Center;
                    foreach (ScreenInfo screen in ScreenManager.AllScreens)
                    {
                        if (screen.Real)
                        {
                            // A screen partly outside the captured area contributes only its
                            // visible part. A screen entirely outside gives an empty intersection
                            // and is skipped.
                            Rectangle realScreenSection = Rectangle.Intersect(screen.Bounds, this.screenBounds);
                            if (!realScreenSection.IsEmpty)
                            {
                                realScreenSection.Offset(offset);
                                // The pixel size is half the section's shorter side, so a
                                // 1920×1080 section gets a 540 px font. The 10-point font f only
                                // supplies the family.
                                float fontSize = (float)(Math.Min(realScreenSection.Height, realScreenSection.Width) * 0.5);
                                using (Font monitorFont = new Font(f.FontFamily, fontSize, GraphicsUnit.Pixel))
                                {
                                    string screenNumber = "";
                                    g.DrawString(screenNumber, monitorFont, b, realScreenSection, sf);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// makes sure the canvas exists and has the right size for the current screenshot
    /// </summary>
    protected void UpdateCanvas()
    {
        // A canvas is created only when it is missing or when its size differs from the
        // screenshot, and it starts as a copy of the screenshot.
        if (this.screenBitmap != null)
        {
            if (this.canvasBitmap == null || this.canvasBitmap.Size != this.screenBitmap.Size)
            {
                this.canvasBitmap = new Bitmap(this.screenBitmap);
            }
        }
        else
        {
            this.canvasBitmap.Dispose();
            this.canvasBitmap = null;
        }
    }
    /// <summary>
    /// This does nothing while a stroke is already running. Otherwise it opens drawGraphics on the
    /// canvas and anchors lastPoint at the press position. drawGraphics stays open until EndStroke
    /// or CancelStroke disposes it.
    /// </summary>
    protected void BeginStroke(Point position)
    {
        if (!this.isDrawing)
        {
            this.drawGraphics = Graphics.FromImage(this.canvasBitmap);
            this.drawGraphics.SmoothingMode = SmoothingMode.AntiAlias;
            this.isDrawing = true;
            this.lastPoint = position;
            PrepareStroke();
        }
    }

    /// <summary>
    /// This picks one of three stroke styles. Shapes get a snapshot and no path. Semi-transparent
    /// freehand gets a snapshot plus a growing GraphicsPath. Opaque freehand gets neither and draws
    /// segments directly.
    /// </summary>
    protected void PrepareStroke()
    {
        var useGraphicsPath = IsPreviewShape(this.GetDrawMode());
        if (this.drawPen.Color.A != 255 || useGraphicsPath)
        {
            this.hasPreview = true;
            // The snapshot is taken before anything of this stroke is drawn, so restoring from it
            // erases only this stroke's own marks.
            this.previewBitmap = new Bitmap(this.canvasBitmap);
            if (useGraphicsPath)
            {
                // A null path tells ExtendStroke to redraw the whole shape from the anchor to the
                // cursor, instead of extending a path.
                this.freehandPath = null;
                return;
            }
            this.freehandPath = new GraphicsPath();
            return;
        }

        this.previewBitmap = null;
        this.freehandPath = null;
        this.hasPreview = false;
        // Opaque freehand segments go straight onto the canvas and are never restored.
        this.dirtyRect = Rectangle.Empty;
    }

    /// <summary>
    /// This runs at the end of every previewed or cancelled stroke, after which the drawing left on
    /// canvasBitmap is final. Each member is null-checked, so it also works after an opaque
    /// freehand stroke that allocated nothing.
    /// </summary>
    protected void ClearPreview()
    {
        if (!this.dirtyRect.IsEmpty)
        {
            this.dirtyRect = Rectangle.Empty;
        }
        if (this.freehandPath != null)
        {
            this.freehandPath.Dispose();
            this.freehandPath = null;
        }
        if (this.previewBitmap != null)
        {
            this.previewBitmap.Dispose();
            this.previewBitmap = null;
        }
        this.hasPreview = false;
    }
    /// <summary>
    /// This undoes the previous move's drawing by copying the same rectangle back from the
    /// start-of-stroke snapshot. It does nothing before the first move, while dirtyRect is still
    /// empty, and for opaque freehand, which has no snapshot.
    /// </summary>
    protected void DrawPreview()
    {
        if (!this.dirtyRect.IsEmpty && this.previewBitmap != null && this.hasPreview)
        {
            // restores the area covered by the previous preview
            this.drawGraphics.InterpolationMode = InterpolationMode.Low;
            // The source and destination rectangles are equal, so pixels are copied one to one.
            this.drawGraphics.DrawImage(this.previewBitmap, this.dirtyRect, this.dirtyRect, GraphicsUnit.Pixel);
        }
    }
    protected void ExtendStroke(Point position)
    {
        // Moves that do not change position are skipped. For shapes, lastPoint is the anchor, so a
        // move back onto the press point leaves the previous outline unchanged.
        if (this.isDrawing && this.lastPoint != position)
        {
            // restores the line mark area
            DrawPreview();
            if (this.freehandPath != null)
            {
                // draws the changed line to the cached graphics path, creates the bounds for the changed area and then overlays
                // the new changed area after removing the old changed area :)
                this.freehandPath.AddLine(this.lastPoint, position);
                // The bounds are measured with the pen, so they include the stroke width. The
                // whole path's bounds are used because the whole path is redrawn.
                var bounds = this.freehandPath.GetBounds(new System.Drawing.Drawing2D.Matrix(), this.drawPen);
                this.dirtyRect = new Rectangle((int)Math.Floor(bounds.Left), (int)Math.Floor(bounds.Top), (int)Math.Ceiling(bounds.Width), (int)Math.Ceiling(bounds.Height));
            }
            else
            {
                // For shapes and opaque freehand, the region is the box from start to cursor,
                // widened by the pen (see GetShapeBounds).
                this.dirtyRect = GetShapeBounds(this.drawGraphics, this.drawPen, this.lastPoint, position, this.GetDrawMode());
            }
            if (this.freehandPath != null)
            {
                this.drawGraphics.DrawPath(this.drawPen, this.freehandPath);
            }
            else
            {
                // drawingUnfinished is false, so Freehand draws a straight segment from lastPoint
                // to position rather than the Bezier used by menu icons.
                DrawShape(this.drawGraphics, this.drawPen, this.lastPoint, position, this.GetDrawMode(), false);
            }

            if (this.hasPreview)
            {
                // Previewed strokes repaint immediately, so the restored area and the new outline
                // appear together. Opaque segments only invalidate their own box.
                this.Refresh();
            }
            else
            {
                this.Invalidate(this.dirtyRect);
            }
            // Only path-based and opaque freehand strokes advance lastPoint. Shapes keep it at the
            // press point, so each redraw spans from there to the cursor.
            if (!this.hasPreview || this.freehandPath != null)
            {
                this.lastPoint = position;
            }
        }
    }
    protected void CancelStroke()
    {
        // Only previewed strokes can be undone, because only they have a snapshot. For an opaque
        // freehand stroke, this method does nothing.
        if (this.isDrawing && this.hasPreview)
        {
            DrawPreview(); // restores the area under the preview
            ClearPreview();  // drops the preview
            this.isDrawing = false;
            this.drawGraphics.Dispose();
            this.drawGraphics = null;
            // This repaints the whole form from the restored canvas.
            this.Refresh();
        }
    }
    protected void EndStroke(Point position)
    {
        if (this.isDrawing)
        {
            // The release point is applied as a final move, so the outline reaches the release
            // position before the preview is dropped, and that outline stays on the canvas.
            this.ExtendStroke(position);
            this.ClearPreview();
            this.isDrawing = false;
            this.drawGraphics.Dispose();
            this.drawGraphics = null;
        }
    }


    /// <summary>
    /// This builds a closed rounded rectangle clockwise, starting at the top edge, with four
    /// quarter arcs of diameter 2×radius.
    /// </summary>
    internal static GraphicsPath CreateRoundedRectPath(float x, float y, float width, float height, float radius)
    {
        GraphicsPath path = new GraphicsPath();
        if (radius <= 0)
        {
            // A non-positive radius becomes a tiny positive one, so every arc still has a nonzero
            // size and the corners look square.
            radius = 0.000001f;
        }
        path.AddLine(x + radius, y, x + width - (radius * 2), y); // Line
        path.AddArc(x + width - (radius * 2), y, radius * 2, radius * 2, 270, 90); // Corner
        path.AddLine(x + width, y + radius, x + width, y + height - (radius * 2)); // Line
        path.AddArc(x + width - (radius * 2), y + height - (radius * 2), radius * 2, radius * 2, 0, 90); // Corner
        path.AddLine(x + width - (radius * 2), y + height, x + radius, y + height); // Line
        path.AddArc(x, y + height - (radius * 2), radius * 2, radius * 2, 90, 90); // Corner
        path.AddLine(x, y + height - (radius * 2), x, y + radius); // Line
        path.AddArc(x, y, radius * 2, radius * 2, 180, 90); // Corner
        path.CloseFigure();
        return path;
    }

    internal static void DrawRoundedRectangle(Graphics g, Pen p, float x, float y, float width, float height, float radius)
    {
        GraphicsPath gp = CreateRoundedRectPath(x, y, width, height, radius);
        g.DrawPath(p, gp);
        gp.Dispose();
    }
    internal static Rectangle GetShapeBounds(Graphics graphics, Pen pen, Point start, Point end, DrawModeType drawMode)
    {
        // The margin beyond the start–end box is the pen width rounded up plus 5 px, so a width of
        // 5 gives a margin of 10.
        int extraSpace = (int)Math.Ceiling(pen.Width) + 5;
        if (drawMode == DrawModeType.Arrow)
        {
            // Arrow barbs can stick out past the start–end box, so arrow bounds come from the
            // actual path measured with the pen.
            GraphicsPath gp = CreateArrowPath(start, end);
            var bounds = gp.GetBounds(new System.Drawing.Drawing2D.Matrix(), pen);
            return new Rectangle((int)Math.Floor(bounds.Left), (int)Math.Floor(bounds.Top), (int)Math.Ceiling(bounds.Width), (int)Math.Ceiling(bounds.Height));
        }
        // Example: start (10,20), end (30,5) and pen width 5 give extraSpace 10 and the rectangle
        // (0,-5) sized 41×36. The +1 includes the end pixel.
        return new Rectangle(Math.Min(start.X, end.X) - extraSpace, Math.Min(start.Y, end.Y) - extraSpace,
                Math.Abs(end.X - start.X) + 1 + extraSpace * 2, Math.Abs(end.Y - start.Y) + 1 + extraSpace * 2);

    }

    /// <summary>
    /// Returns true if this mode is previewed on a copy of the canvas while the mouse is dragged
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    internal static bool IsPreviewShape(DrawModeType mode)
    {
        // Every mode except Freehand is previewed. PrepareStroke takes a snapshot for these modes
        // regardless of alpha.
        switch (mode)
        {
            case DrawModeType.Line:
            case DrawModeType.Ellipse:
            case DrawModeType.Rectangle:
            case DrawModeType.Rounded_Rectangle:
            case DrawModeType.Triangle:
            case DrawModeType.Arrow:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// These three modes are drawn from a top-left corner and a size, so DrawShape swaps
    /// coordinates to keep the width and height positive.
    /// </summary>
    internal static bool IsBoundedShape(DrawModeType drawMode)
    {
        switch (drawMode)
        {
            case DrawModeType.Ellipse:
            case DrawModeType.Rectangle:
            case DrawModeType.Rounded_Rectangle:
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// The two barbs leave the end point at ±36° from the direction back toward start, each 20% of
    /// the shaft's length. For example, start (0,0) and end (100,0) give angle π and length 20,
    /// with barbs near (83.8, 11.8) and (83.8, -11.8).
    /// </summary>
    internal static void ComputeArrowHead(Point start, Point end, out PointF start2, out PointF end2, out PointF arrow1, out PointF arrow2)
    {
        start2 = start;
        end2 = end;
        var angle = Math.Atan2(start2.Y - end2.Y, start2.X - end2.X);
        var range = Math.Sqrt(Math.Pow(end2.X - start2.X, 2) + Math.Pow(end2.Y - start2.Y, 2)) * 0.2;
        arrow1 = new PointF(end.X + (float)(Math.Cos(angle - 36 * Math.PI / 180) * range), end.Y + (float)(Math.Sin(angle - 36 * Math.PI / 180) * range));
        arrow2 = new PointF(end.X + (float)(Math.Cos(angle + 36 * Math.PI / 180) * range), end.Y + (float)(Math.Sin(angle + 36 * Math.PI / 180) * range));

    }
    internal static GraphicsPath CreateArrowPath(Point start, Point end)
    {
        GraphicsPath path = new GraphicsPath();
        PointF start2, end2, arrow1, arrow2;
        ComputeArrowHead(start, end, out start2, out end2, out arrow1, out arrow2);
        // The head is traced from barb to tip to barb as one open figure.
        path.AddLine(arrow1, end2);
        path.AddLine(end2, arrow2);
        path.StartFigure(); // keeps the shaft separate from the arrow head
        path.AddLine(end2, start2);
        return path;
    }

    internal static void DrawArrow(Graphics graphics, Pen pen, Point start, Point end)
    {
        GraphicsPath gp = CreateArrowPath(start, end);
        graphics.DrawPath(pen, gp);
        gp.Dispose();
    }

    /// <summary>
    /// This draws one shape between two corner points. start and end are copies, so the swaps below
    /// do not change the caller's points.
    /// </summary>
    internal static void DrawShape(Graphics graphics, Pen pen, Point start, Point end, DrawModeType drawMode, bool drawingUnfinished)
    {
        int x, y;
        if (IsBoundedShape(drawMode))
        {
            // This normalizes drags that go up or left. For example, start (50,40) and end (10,10)
            // become (10,10) to (50,40).
            if (start.X > end.X)
            {
                x = start.X;
                start.X = end.X;
                end.X = x;
            }
            if (start.Y > end.Y)
            {
                y = start.Y;
                start.Y = end.Y;
                end.Y = y;
            }
        }
        switch (drawMode)
        {
            case DrawModeType.Line:
                graphics.DrawLine(pen, start, end);
                break;
            case DrawModeType.Arrow:
                DrawArrow(graphics, pen, start, end);
                break;
            case DrawModeType.Rounded_Rectangle:
                // The radius is a quarter of the shorter side, so a 100×40 drag gives 10. A
                // zero-size drag gives 0, which CreateRoundedRectPath replaces.
                DrawRoundedRectangle(graphics, pen, start.X, start.Y, end.X - start.X + 1, end.Y - start.Y + 1, Math.Min((end.X - start.X) * 0.25f, (end.Y - start.Y) * 0.25f));
                break;
            case DrawModeType.Rectangle:
                // The +1 makes the size include the end pixel, matching GetShapeBounds.
                graphics.DrawRectangle(pen, start.X, start.Y, end.X - start.X + 1, end.Y - start.Y + 1);
                break;
            case DrawModeType.Ellipse:
                graphics.DrawEllipse(pen, start.X, start.Y, end.X - start.X + 1, end.Y - start.Y + 1);
                break;
            case DrawModeType.Triangle:
                // The apex is at the horizontal middle of start.Y and the base lies along end.Y.
                // Triangle is not normalized, so dragging upward puts the apex below the base.
                graphics.DrawLines(pen, new Point[] { new Point((start.X + end.X) / 2, start.Y), end, new Point(start.X, end.Y), new Point((start.X + end.X) / 2, start.Y) });
                break;
            case DrawModeType.Freehand:
                // Live strokes pass false and get straight segments. The Bezier branch is used
                // when drawingUnfinished is true, which the menu icons pass.
                if (!drawingUnfinished)
                {
                    graphics.DrawLine(pen, start, end);
                }
                else
                {
                    graphics.DrawBezier(pen, new Point(start.X, start.Y), new Point((start.X + end.X) / 2, end.Y), new Point(end.X, (start.Y + end.Y) / 2), new Point(end.X, end.Y));
                }
                break;
        }
    }

    /// <summary>
    /// setup the form size
    /// </summary>
    /// <param name="e"></param>
    protected override void OnShown(EventArgs e)
    {
        // This places the form exactly over the captured area, so client coordinates equal canvas
        // pixel coordinates.
        this.Bounds = screenBounds = this.GetScreenBounds();
        base.OnShown(e);
    }

    /// <summary>
    /// on mouse down, begin drawing if it's the left button
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            BeginStroke(e.Location);
        }
        // During a stroke, a right click tries to cancel the stroke instead of opening the menu,
        // so the menu never opens mid-stroke.
        if (e.Button == MouseButtons.Right)
        {
            if (this.isDrawing)
            {
                CancelStroke();
            }
            else
            {
                this.contextMenu.Show(this, e.Location);
            }
        }
        base.OnMouseDown(e);
    }
    /// <summary>
    /// on mouse up, end drawing if it's the left button
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            EndStroke(e.Location);
        }
        base.OnMouseUp(e);
    }
    /// <summary>
    /// on mouse move, redraw between last and current position if drawing is in progress
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        // Moves count only while the left button is held, and ExtendStroke also ignores them when
        // no stroke has begun.
        if (e.Button == MouseButtons.Left)
        {
            ExtendStroke(e.Location);
        }
        base.OnMouseMove(e);
    }
    /// <summary>
    /// disable background paing (optimization)
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // disabled for performance, we do our own paining in OnPaint
    }
    /// <summary>
    /// draw the background and overlay
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPaint(PaintEventArgs e)
    {
        // This captures the screen on the first paint if no screenshot exists yet.
        if (this.screenBitmap == null)
        {
            this.CaptureScreen();
        }
        if (this.screenBitmap != null && this.canvasBitmap != null)
        {
            // Only the clip region is copied from the canvas, one to one, which keeps the small
            // Invalidate(dirtyRect) repaints cheap.
            e.Graphics.DrawImage(this.canvasBitmap, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
        }
        else
        {
            base.OnPaint(e);
        }
    }
    /// <summary>
    /// esc closes the form, enter clears the drawing
    /// </summary>
    /// <param name="e"></param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            this.Close();
        }
        else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
        {
            // Keys.Enter and Keys.Return have the same value. Either one discards all drawing
            // through ResetCanvas.
            this.ResetCanvas();
        }
        base.OnKeyDown(e);
    }

    /// <summary>
    /// This handles the "Retake screen" entry. ResetCanvas rebuilds the canvas from the stored
    /// screenshot.
    /// </summary>
    protected void OnSaveClick(object sender, EventArgs e)
    {
        ResetCanvas();
    }
    protected void OnDrawModeClick(object sender, EventArgs e)
    {
        // SetDrawMode updates the field and the checks, and the explicit SetChecked(true) then
        // checks the clicked entry within its group.
        SetDrawMode(((DrawModeMenuItem)sender).GetDrawMode());
        ((DrawModeMenuItem)sender).SetChecked(true);
    }
    protected void OnColorClick(object sender, EventArgs e)
    {
        // The entry's color is fully opaque, and SetPenColor keeps the pen's current alpha.
        SetPenColor(((ColorMenuItem)sender).GetColor());
        ((ColorMenuItem)sender).SetChecked(true);
    }

}
