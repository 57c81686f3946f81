/*
 * A borderless form at 0.8 opacity whose extended styles are added in CreateParams. It hosts a
 * scene control that fills its client width. PositionNearSelection shrinks it to fit the caret's
 * screen and clamps it inside that screen's working area. Hiding or closing the form asks the
 * scene to refresh. Subclasses can supply a different scene control through CreateOverlayControl,
 * which the constructor reaches after InitializeComponent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal class OverlayForm : Form {
  private System.ComponentModel.IContainer components;
  protected SceneControl overlayControl;
  internal OverlayForm() {
    InitializeComponent();
    InitializeOverlayControl();
  }
  protected override void Dispose(bool disposing) {
    if (disposing && components != null) {
      components.Dispose();
    }
    base.Dispose(disposing);
  }
  /// <summary>
  /// Pixels of color (1,1,1) become see-through through TransparencyKey; the form's name and text
  /// come from a decoded string.
  /// </summary>
  private void InitializeComponent() {
    this.SuspendLayout();
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.BackColor = SystemColors.Window;
    ClientSize = new Size(900, 320);
    FormBorderStyle = FormBorderStyle.None;
    this.Name = StringDecoder.Decode(-1375307521);
    Opacity = 0.8;
    ShowInTaskbar = false;
    StartPosition = FormStartPosition.Manual;
    this.Text = StringDecoder.Decode(-1375307521);
    TransparencyKey = Color.FromArgb(1, 1, 1);
    this.ResumeLayout(false);
  }
  protected override CreateParams CreateParams {
    get {
      CreateParams createParams = base.CreateParams;
      // The extra styles are OR-ed into whatever the base form requests, so the base styles stay
      // in place.
      createParams.ExStyle |= WindowNative.ExStyleNoActivate | WindowNative.ExStyleTopmost | WindowNative.ExStyleToolWindow;
      return createParams;
    }
  }
  protected override void OnFormClosing(FormClosingEventArgs e) {
    if (overlayControl != null) {
      overlayControl.RefreshScene();
    }
    base.OnFormClosing(e);
  }
  protected override void OnVisibleChanged(EventArgs e) {
    base.OnVisibleChanged(e);
    if (!this.Visible && overlayControl != null) {
      overlayControl.RefreshScene();
    }
  }
  /// <summary>
  /// Both paint overrides are empty, so the form draws no background or content of its own and only
  /// the hosted control paints.
  /// </summary>
  protected override void OnPaintBackground(PaintEventArgs e) {
  }
  protected override void OnPaint(PaintEventArgs e) {
  }
  internal bool TryMapPoint(Point point, out Point result) {
    return overlayControl.TryGetObjectAt(point, out result);
  }
  internal bool PositionNearSelection() {
    Rectangle caretBounds;
    // caretBounds is used whether or not the lookup succeeded; it picks the screen and anchors the
    // fallback placement.
    bool hasCaret = WindowNative.TryGetCaretBounds(out caretBounds);
    Rectangle workingArea = Screen.FromRectangle(caretBounds).WorkingArea;
    // A form wider than the working area shrinks to 80% of it, and the height follows from
    // ToUnscaled: on an 800-pixel area the 900-wide default becomes 640 wide.
    if (this.Width > workingArea.Width) {
      this.Width = (int)(workingArea.Width * 0.8f);
      this.Height = (int)overlayControl.ToUnscaled(this.Width);
    }
    Point location;
    if (hasCaret) {
      location = caretBounds.Location;
      // With a caret, the form goes 10 pixels above it when there is room above the caret within
      // the working area, otherwise 10 pixels below it, left-aligned with the caret.
      if (location.Y - workingArea.Top > this.Height) {
        location = new Point(caretBounds.Left, location.Y - this.Height - 10);
      } else {
        location = new Point(caretBounds.Left, caretBounds.Bottom + 10);
      }
    } else {
      // Without a caret, the form is centered horizontally on the rectangle. It goes below if the
      // height plus 10 fits, otherwise above. If above would cross the top, it sits flush with the
      // bottom of the working area.
      location = new Point(caretBounds.Left, caretBounds.Bottom);
      if (workingArea.Bottom - location.Y < this.Height + 10) {
        location = new Point(caretBounds.Left + caretBounds.Width / 2 - this.Width / 2, caretBounds.Top - this.Height - 10);
        if (location.Y < workingArea.Top) {
          location = new Point(caretBounds.Left + caretBounds.Width / 2 - this.Width / 2, workingArea.Bottom - this.Height);
        }
      } else {
        location = new Point(caretBounds.Left + caretBounds.Width / 2 - this.Width / 2, caretBounds.Bottom + 10);
      }
    }
    // The right and bottom checks run last, so a form larger than the working area ends up aligned
    // to its right and bottom edges.
    if (location.X < workingArea.Left) {
      location.X = workingArea.Left;
    }
    if (location.Y < workingArea.Top) {
      location.Y = workingArea.Top;
    }
    if (location.X + this.Width > workingArea.Right) {
      location.X = workingArea.Right - this.Width;
    }
    if (location.Y + this.Height > workingArea.Bottom) {
      location.Y = workingArea.Bottom - this.Height;
    }
    Location = location;
    return hasCaret;
  }
  protected virtual SceneControl CreateOverlayControl() {
    return new SceneControl();
  }
  protected virtual void InitializeOverlayControl() {
    overlayControl = CreateOverlayControl();
    overlayControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    overlayControl.BackColor = SystemColors.Window;
    overlayControl.Location = new Point(0, 0);
    overlayControl.Name = StringDecoder.Decode(-1375307495);
    // Height comes from ToUnscaled of the client width, the same rule PositionNearSelection uses
    // when it shrinks the form.
    overlayControl.Size = new Size(ClientSize.Width, (int)overlayControl.ToUnscaled(ClientSize.Width));
    overlayControl.TabIndex = 0;
    this.Controls.Add(overlayControl);
  }
}
