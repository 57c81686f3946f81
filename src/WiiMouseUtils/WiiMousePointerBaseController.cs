using System;
using System.Drawing;
using System.Windows.Forms;

using WiimoteLib;
using ButtonState = WiimoteLib.ButtonState;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;

namespace WiiMouseUtils
{
    /// <summary>
    /// Moves the system pointer to where the tracker finds the remote pointing, shows the overlay
    /// cursor there, clicks with A and B, and scrolls or presses the arrow keys with the D-pad.
    /// </summary>
    internal abstract class WiiMousePointerBaseController : WiiMouseBaseController
    {
        #region Constructors
        private const uint MouseLeftDown = 0x0002;
        private const uint MouseLeftUp = 0x0004;
        private const uint MouseRightDown = 0x0008;
        private const uint MouseRightUp = 0x0010;
        private const uint MouseMiddleDown = 0x0020;
        private const uint MouseMiddleUp = 0x0040;
        private const uint MouseEventWheel = 0x0800;
        private const uint MouseEventHWheel = 0x1000;
        private const int WheelDelta = 120;

        protected OverlayForm2 overlay;

        protected OffScreenPointerController tracker;

        protected bool spareFlag;

        protected bool isLeftDown;

        protected bool isRightDown;

        protected bool isLatchEnabled;

        protected bool isScrollEnabled;

        protected bool isPaused;

        protected bool isLocked;

        protected bool isOverlaySuppressed;

        protected bool isHorizontalScroll;

        protected bool isVerticalScroll;

        /// <summary>
        /// The screen point the remote last pointed at.
        /// </summary>
        protected Point hoverPoint;

        /// <summary>
        /// The point of the cursor image that is put on the pointer position.
        /// </summary>
        protected Point hotSpot;

        protected DateTime pauseEnd = DateTime.MinValue;

        /// <summary>
        /// The settings as the constructor leaves them, which reset defaults restores.
        /// </summary>
        protected string layoutName;

        internal WiiMousePointerBaseController(WiimoteHandle source, Control owner, Image cursorImage, Point hotSpot, float scale, int index) :
                base(index)
        {
            this.syncControl = owner;
            this.hotSpot = hotSpot;
            this.tracker = this.CreateTracker();
            this.tracker.AddButtonChangedHandler(new WiimoteButtonWatcher.ButtonChangedHandler(this.OnTrackerButtonsChanged));
            this.overlay = new OverlayForm2(this);
            this.overlay.SetImage(cursorImage);
            this.overlay.SetScale(scale);
            this.SetWiimote(source);
            this.layoutName = this.SerializeSettings();
        }
        #endregion

        #region Notify Icon Methods
        /// <summary>
        /// The name ControllerType.cs gives this type.
        /// </summary>
        internal override string GetDisplayName()
        {
            return ControllerTypeHelper.ControllerTypeFromControllerObject(this).Info().Name;
        }

        internal override string GetFileExtension()
        {
            return ControllerTypeHelper.ControllerTypeFromControllerObject(this).SimpleName().ToLowerInvariant();
        }

        internal override bool SupportsSettings()
        {
            return true;
        }

        internal override string GetSettingsText()
        {
            return this.layoutName;
        }
        #endregion

        #region Core Properties
        internal override ControllerRenderBase GetExtensionController()
        {
            return this.tracker;
        }

        internal override void SetWiimote(WiimoteHandle value)
        {
            if (this.wiimote != null)
            {
                this.wiimote.RemoveStateChanged(new EventHandler<WiimoteReportArgs>(this.OnWiimoteReport));
                WaitCursorManager.Unregister(this);
            }
            base.SetWiimote(value);
            if (this.wiimote != null)
            {
                WaitCursorManager.Register(this);
                this.wiimote.AddStateChanged(new EventHandler<WiimoteReportArgs>(this.OnWiimoteReport));
            }
        }

        internal OverlayForm2 GetOverlay()
        {
            return this.overlay;
        }

        internal byte GetOverlayOpacity()
        {
            return this.overlay.GetOpacity();
        }

        internal void SetOverlayOpacity(byte value)
        {
            this.overlay.SetOpacity(value);
        }

        /// <summary>
        /// Easy double click: after a click the pointer holds still for the double-click time.
        /// </summary>
        internal bool IsScrollEnabled()
        {
            return this.isScrollEnabled;
        }

        internal void SetScrollEnabled(bool value)
        {
            this.isScrollEnabled = value;
        }

        /// <summary>
        /// Smoothing: the tracker's smoothing divisor.
        /// </summary>
        internal float GetTrackerScale()
        {
            return this.tracker.GetSmoothingDivisor();
        }

        internal void SetTrackerScale(float value)
        {
            this.tracker.SetSmoothingDivisor(value);
        }

        /// <summary>
        /// Jitter stop: the tracker's smoothing threshold, the same on both axes.
        /// </summary>
        internal float GetAverageScale()
        {
            return (this.tracker.GetSmoothingThreshold().X + this.tracker.GetSmoothingThreshold().Y) / 2f;
        }

        internal void SetUniformScale(float value)
        {
            this.tracker.SetSmoothingThreshold(new PointF(value, value));
        }

        /// <summary>
        /// Use the standard cursor: no overlay cursor is shown.
        /// </summary>
        internal bool IsOverlaySuppressed()
        {
            return this.isOverlaySuppressed;
        }

        internal void SetOverlaySuppressed(bool value)
        {
            this.isOverlaySuppressed = value;
            if (value && this.IsOverlayVisible())
            {
                this.overlay.SetVisible(false);
            }
        }

        /// <summary>
        /// The D-pad's Left and Right scroll sideways; otherwise they press the arrow keys.
        /// </summary>
        internal bool IsHorizontalScroll()
        {
            return this.isHorizontalScroll;
        }

        internal void SetHorizontalScroll(bool value)
        {
            this.isHorizontalScroll = value;
        }

        /// <summary>
        /// The D-pad's Up and Down turn the wheel; otherwise they press the arrow keys.
        /// </summary>
        internal bool IsVerticalScroll()
        {
            return this.isVerticalScroll;
        }

        internal void SetVerticalScroll(bool value)
        {
            this.isVerticalScroll = value;
        }

        /// <summary>
        /// Two shows and hides the on-screen keyboard.
        /// </summary>
        internal bool IsLatchEnabled()
        {
            return this.isLatchEnabled;
        }

        internal void SetLatchEnabled(bool value)
        {
            this.isLatchEnabled = value;
        }

        /// <summary>
        /// Off-screen movements: the tracker also takes positions outside the screen.
        /// </summary>
        internal bool IsTrackingEnabled()
        {
            return this.tracker.IsSmoothingEnabled();
        }

        internal void SetTrackingEnabled(bool value)
        {
            this.tracker.SetSmoothingEnabled(value);
        }
        #endregion

        #region Wiimote Methods
        /// <summary>
        /// Runs on the remote's report thread; the pointer is moved on the UI thread.
        /// </summary>
        protected void OnWiimoteReport(object sender, WiimoteReportArgs e)
        {
            this.tracker.ProcessState(this.wiimote, e.state);
            this.syncControl.BeginInvoke(new WiiMouseBaseController.StateChangedHandler(this.OnWiimoteState), this, e);
        }

        protected override void OnWiimoteState(WiiMouseBaseController sender, WiimoteReportArgs e)
        {
            PointF position;
            if (this.TryGetPointerPosition(e.state, out position))
            {
                this.hoverPoint = this.MapPointFToPoint(position);
                this.UpdatePointerPosition(this.hoverPoint);
            }
            else if (this.IsOverlayVisible())
            {
                this.overlay.SetVisible(false);
            }
            base.OnWiimoteState(sender, e);
        }

        /// <summary>
        /// The position, 0 to 1 on the screen, the remote points at; false while it points nowhere.
        /// </summary>
        protected virtual bool TryGetPointerPosition(WiimoteState state, out PointF position)
        {
            position = this.tracker.GetOffScreenPosition();
            return !this.tracker.IsOffScreen();
        }

        /// <summary>
        /// Raised by the tracker on the report thread; handled on the UI thread after the report's
        /// position.
        /// </summary>
        protected void OnTrackerButtonsChanged(ButtonState changed, ButtonState current)
        {
            this.syncControl.BeginInvoke(new WiimoteButtonWatcher.ButtonChangedHandler(this.DispatchButtons), changed, current);
        }

        protected void DispatchButtons(ButtonState changed, ButtonState current)
        {
            this.OnButtonsChanged(changed, current);
            if (changed.Home)
            {
                this.HandleHomeButton(changed, current);
            }
            if (changed.Up || changed.Down)
            {
                this.SendDirection(this.isVerticalScroll, MouseEventWheel, current.Up ? WheelDelta : -WheelDelta, changed.Up ? InputSimulator.VirtualKey2.UP : InputSimulator.VirtualKey2.DOWN, changed.Up ? current.Up : current.Down);
            }
            if (changed.Left || changed.Right)
            {
                this.SendDirection(this.isHorizontalScroll, MouseEventHWheel, current.Right ? WheelDelta : -WheelDelta, changed.Left ? InputSimulator.VirtualKey2.LEFT : InputSimulator.VirtualKey2.RIGHT, changed.Left ? current.Left : current.Right);
            }
            if (changed.Two && current.Two && this.isLatchEnabled)
            {
                if (OverlayController.IsOverlayVisible())
                {
                    OverlayController.HideOverlay();
                }
                else
                {
                    OverlayController.ShowOverlay();
                }
            }
            this.OnButtonStatesDispatched(changed, current);
        }

        /// <summary>
        /// A D-pad press turns the wheel one notch, or presses and releases the arrow key.
        /// </summary>
        protected void SendDirection(bool scroll, uint wheel, int delta, InputSimulator.VirtualKey2 key, bool down)
        {
            if (!scroll)
            {
                InputSimulator.SendKey(key, down, true);
            }
            else if (down)
            {
                this.OnMouseEvent(wheel, CursorHelper2.GetCursorPosition(), delta, false);
            }
        }

        /// <summary>
        /// A is the left button and B the right.
        /// </summary>
        protected virtual void OnButtonsChanged(ButtonState changed, ButtonState current)
        {
            if (changed.A)
            {
                this.SetClickState(1, current.A);
            }
            if (changed.B)
            {
                this.SetClickState(2, current.B);
            }
        }

        /// <summary>
        /// Home is the middle button.
        /// </summary>
        protected virtual void HandleHomeButton(ButtonState changed, ButtonState current)
        {
            this.SetClickState(3, current.Home);
        }

        protected virtual void OnButtonStatesDispatched(ButtonState changed, ButtonState current)
        {
        }
        #endregion

        #region Pointer Methods
        protected abstract OffScreenPointerController CreateTracker();

        /// <summary>
        /// Moves the cursor, unless a pause after a click holds it, and the overlay cursor with it.
        /// </summary>
        protected virtual void UpdatePointerPosition(Point position)
        {
            if (this.isPaused)
            {
                if (DateTime.Now < this.pauseEnd)
                {
                    return;
                }
                this.EndPause();
            }
            WaitCursorManager.Claim(this, (uint)SystemInformation.DoubleClickTime, 0);
            if (WaitCursorManager.TryHandleMouse(this, position, false) && !this.isOverlaySuppressed)
            {
                this.overlay.MoveTo(this.GetOverlayPosition(position));
            }
        }

        /// <summary>
        /// The overlay centres its image on the point it is given, so the point is shifted by the
        /// distance from the image centre to the hot spot at the overlay's scale.
        /// </summary>
        protected Point GetOverlayPosition(Point position)
        {
            Image image = this.overlay.GetImage();
            if (image == null)
            {
                return position;
            }
            float scale = this.overlay.GetScale();
            return new Point(position.X + (int)((image.Width / 2 - this.hotSpot.X) * scale), position.Y + (int)((image.Height / 2 - this.hotSpot.Y) * scale));
        }

        protected bool IsOverlayVisible()
        {
            return this.overlay.IsShowing();
        }

        /// <summary>
        /// Zero inside the dead zone; outside it the rest of the range is stretched back to 0..1,
        /// keeping the sign.
        /// </summary>
        protected float ApplyDeadZone(float value, float deadZone)
        {
            if (Math.Abs(value) <= deadZone)
            {
                return 0f;
            }
            return Math.Sign(value) * (Math.Abs(value) - deadZone) / (1f - deadZone);
        }

        /// <summary>
        /// A move the controller makes itself ends the pause a click started.
        /// </summary>
        protected void FlushClick()
        {
            this.EndPause();
        }

        protected bool IsLocked()
        {
            return this.isLocked;
        }

        protected void SetLocked(bool value)
        {
            this.isLocked = value;
        }

        /// <summary>
        /// Presses or releases a button (1 left, 2 right, 3 middle) at the cursor. While a drag is
        /// locked a release is ignored, and a press ends the lock by releasing the held button.
        /// </summary>
        protected void SetClickState(int button, bool down)
        {
            if (this.isLocked)
            {
                if (down)
                {
                    this.ReleaseLeftOrRight();
                }
                return;
            }
            uint code;
            switch (button)
            {
                case 1:
                    code = down ? MouseLeftDown : MouseLeftUp;
                    this.isLeftDown = down;
                    break;
                case 2:
                    code = down ? MouseRightDown : MouseRightUp;
                    this.isRightDown = down;
                    break;
                case 3:
                    code = down ? MouseMiddleDown : MouseMiddleUp;
                    break;
                default:
                    return;
            }
            this.OnMouseEvent(code, CursorHelper2.GetCursorPosition(), 0, false);
        }

        protected void ReleaseLeftOrRight()
        {
            this.isLocked = false;
            if (this.isLeftDown)
            {
                this.SetClickState(1, false);
            }
            if (this.isRightDown)
            {
                this.SetClickState(2, false);
            }
        }

        /// <summary>
        /// Holds the cursor still for the given time.
        /// </summary>
        protected void StartPause(int milliseconds)
        {
            this.isPaused = true;
            this.pauseEnd = DateTime.Now.AddMilliseconds(milliseconds);
        }

        protected void EndPause()
        {
            this.isPaused = false;
        }

        /// <summary>
        /// Whether the cursor already stands where the remote points.
        /// </summary>
        protected bool IsOverHoverPoint()
        {
            return CursorHelper2.GetCursorPosition() == this.hoverPoint;
        }
        #endregion

        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseLeftOrRight();
                this.overlay.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
