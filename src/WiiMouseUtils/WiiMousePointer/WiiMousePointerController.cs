/*
 * A pointer controller that adds tilt-driven cursor movement while button Two is held, a
 * double-button drag lock, and a pause after button releases when isScrollEnabled is set. Each
 * report first goes through ApplyAccelerometerMove and then the base OnWiimoteState. Button
 * changes go through OnButtonsChanged, which sets click states, manages the lock and the pause,
 * and updates IsDragging; UpdatePointerPosition checks IsDragging to freeze or end a drag.
 * Fourteen settings are read and written under the private SettingNames keys.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WiimoteLib;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using WiiMouseUtils.Processing;
using System.Runtime.CompilerServices;
using ButtonState = WiimoteLib.ButtonState;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;

namespace WiiMouseUtils.WiiMousePointer
{
    class WiiMousePointerController : WiiMousePointerBaseController
    {
        #region Constructors
        internal WiiMousePointerController(WiimoteHandle source, Control owner, Image cursorImage, Point hotSpot, float scale, int index) : 
                base(source, owner, cursorImage, hotSpot, scale, index)
        {
        }

        internal float GetDeadZone()
        {
            // The dead zone is the tracker's scale, and the tracker must be a PointerTracker for
            // this cast to succeed.
            return ((PointerTracker)this.GetExtensionController()).GetScale();
        }

        internal void SetDeadZone(float value)
        {
            ((PointerTracker)this.GetExtensionController()).SetScale(value);
        }

        internal Boolean IsDoubleButtonDragEnabled()
        {
            return this.DoubleButtonDrag2;
        }

        internal void SetDoubleButtonDrag(Boolean enabled)
        {
            this.DoubleButtonDrag2 = enabled;
        }
        #endregion

        #region Notify Icon Methods
        #region Menu Methods
        internal override string GetDisplayName()
        {
            return StringDecoder.Decode(-1375322197);
        }

        internal override string GetFileExtension()
        {
            return StringDecoder.Decode(-1375306985);
        }
        #endregion
        #endregion

        #region Inherited Core Properties
        protected override Boolean IsSensorEnabled()
        {
            return false;
        }
        #endregion

        #region Inherited Core Methods
        /// <summary>
        /// While resumed, double-button drag is off and its previous value is parked in spareFlag.
        /// OnSuspended restores it, so the two calls must alternate in that order for the user's
        /// setting to survive.
        /// </summary>
        protected override void OnResumed()
        {
            this.spareFlag = this.DoubleButtonDrag2;
            this.DoubleButtonDrag2 = false;
            base.OnResumed();
        }

        protected override void OnSuspended()
        {
            this.DoubleButtonDrag2 = this.spareFlag;
            base.OnSuspended();
        }
        #endregion

        #region Calc Methods
        protected void UpdateDragState()
        {
            // Returns early when IsDragging already matches whether A or B is down. On the change
            // to a press, the current hoverPoint becomes DragAnchor, which UpdatePointerPosition
            // measures against.
            if(this.IsDragging == (this.isLeftDown || this.isRightDown))
            {
                return;
            }
            if(this.isLeftDown || this.isRightDown)
            {
                this.IsDragging = true;
                this.DragAnchor = this.hoverPoint;
            } else
            {
                this.IsDragging = false;
            }
        }
        #endregion

        #region Wiimote Methods
        protected void ApplyAccelerometerMove(WiimoteState state)
        {
            // Tilt movement needs an overlay that is present but hidden, latching off and button
            // Two held; whenever this fails, the sub-pixel remainder is cleared.
            if(this.overlay != null && !this.IsOverlayVisible() && !this.isLatchEnabled && state.ButtonState.Two)
            {
                DateTime now = DateTime.Now;
                // The axes are swapped and negated: the X step comes from accelerometer Y and the
                // Y step from accelerometer X. Each is then clamped to -1..1 by dividing by its
                // own magnitude, so 1.4 becomes 1.
                float tiltX = -state.AccelState.Values.Y;
                float tiltY = -state.AccelState.Values.X;
                if(Math.Abs(tiltX) > 1.0)
                {
                    tiltX /= (float)Math.Abs(tiltX);
                }
                if(Math.Abs(tiltY) > 1.0)
                {
                    tiltY /= (float)Math.Abs(tiltY);
                }
                tiltX = this.ApplyDeadZone(tiltX, this.TiltSensitivity);
                tiltY = this.ApplyDeadZone(tiltY, this.TiltSensitivity);
                if(WaitCursorManager.CanOwnCursor(this))
                {
                    if(tiltX != 0f || tiltY != 0f)
                    {
                        // A non-zero MoveIntervalMs throttles moves to one per interval (20 ms by
                        // default). A report arriving sooner returns and leaves the remainder
                        // untouched.
                        if(this.MoveIntervalMs != 0)
                        {
                            if(!(now.Subtract(this.LastMoveTime).TotalMilliseconds >= (double)this.MoveIntervalMs))
                            {
                                return;
                            }
                        }
                        this.LastMoveTime = now;
                        float stepX;
                        float stepY;
                        // Both curves map tilt to a step of up to MaxMoveStep pixels. With the
                        // default 30 and a tilt of 0.5, the linear curve gives 15 and the sine
                        // curve gives sin(π/4)×30 ≈ 21.2.
                        if(this.UseSineCurve)
                        {
                            stepX = (float)Math.Sin((double)(tiltX * 3.1415927f / 2f)) * (float)this.MaxMoveStep;
                            stepY = (float)Math.Sin((double)(tiltY * 3.1415927f / 2f)) * (float)this.MaxMoveStep;
                        } else
                        {
                            stepX = tiltX * (float)this.MaxMoveStep;
                            stepY = tiltY * (float)this.MaxMoveStep;
                        }
                        // Steps build up in SubPixelRemainder, and whole pixels leave it only once
                        // the magnitude exceeds 1. For example, 0.4 plus a step of 0.9 gives 1.3:
                        // the offset is 1 and about 0.3 remains. A total of exactly 1.0 stays in
                        // the remainder.
                        this.SubPixelRemainder.X += stepX;
                        this.SubPixelRemainder.Y += stepY;
                        stepX = this.SubPixelRemainder.X;
                        stepY = this.SubPixelRemainder.Y;
                        Point offset = new Point(0, 0);
                        if(Math.Abs(stepX) > 1f)
                        {
                            this.SubPixelRemainder.X -= (float)Math.Truncate((double)stepX);
                            offset.X += (int)Math.Truncate((double)stepX);
                        }
                        if(Math.Abs(stepY) > 1f)
                        {
                            this.SubPixelRemainder.Y -= (float)Math.Truncate((double)stepY);
                            offset.Y += (int)Math.Truncate((double)stepY);
                        }
                        Point cursor = CursorHelper2.GetCursorPosition();
                        // Nothing is sent when both whole-pixel offsets are zero; the fraction
                        // carries over to the next report.
                        if(offset.X == 0 && offset.Y == 0)
                        {
                            return;
                        }
                        cursor.Offset(offset);
                        // FlushClick runs before the cursor is sent to the offset position through
                        // WaitCursorManager.
                        this.FlushClick();
                        WaitCursorManager.TryHandleMouse(this, cursor, true);
                        return;
                    }
                }
                // Reached when the cursor cannot be owned or there is no tilt; clearing the
                // remainder keeps stale fractions out of the next movement.
                this.SubPixelRemainder = new PointF(0f, 0f);
                return;
            } else
            {
                this.SubPixelRemainder = new PointF(0f, 0f);
            }
        }

        protected override void OnButtonsChanged(ButtonState changed, ButtonState current)
        {
            bool wasLocked = this.IsLocked();
            bool lockedNow = false;
            // With double-button drag on and no lock yet, pressing A while the right button is
            // down, or B while the left is down, locks instead of changing click states for this
            // event.
            if(this.DoubleButtonDrag2 && !this.IsLocked())
            {
                if((changed.A && current.A && this.isRightDown) || (changed.B && current.B && this.isLeftDown))
                {
                    this.SetLocked(true);
                    lockedNow = true;
                }
            }
            if(!lockedNow)
            {
                // A click state changes only when the new button state differs from the tracked
                // one; A drives button 1 and B drives button 2.
                if(changed.A && current.A != this.isLeftDown)
                {
                    this.SetClickState(1, current.A);
                }
                if(changed.B && current.B != this.isRightDown)
                {
                    this.SetClickState(2, current.B);
                }
            }
            bool pauseHandled = false;
            // With scrolling enabled, a change to A or B that leaves both buttons released, when
            // no lock existed before this event, toggles the pause. An active pause ends;
            // otherwise a pause starts, lasting 25 when over the hover point or the system
            // double-click time otherwise.
            if(this.isScrollEnabled)
            {
                if(changed.A || changed.B)
                {
                    if(!this.isLeftDown && !this.isRightDown && !wasLocked)
                    {
                        if(this.isPaused)
                        {
                            this.EndPause();
                        } else
                        {
                            this.StartPause(this.IsOverHoverPoint() ? 25 : SystemInformation.DoubleClickTime);
                        }
                        pauseHandled = true;
                    }
                }
            }
            // Any other button event ends a pause.
            if(!pauseHandled)
            {
                this.EndPause();
            }
            // Drag tracking follows the buttons only when double-button drag is on; otherwise
            // IsDragging is forced to false.
            if(this.DoubleButtonDrag2)
            {
                this.UpdateDragState();
                return;
            }
            this.IsDragging = false;
        }

        protected override void OnWiimoteState(WiiMouseBaseController sender, WiimoteReportArgs e)
        {
            this.ApplyAccelerometerMove(e.state);
            base.OnWiimoteState(sender, e);
        }
        #endregion

        #region Other Core Methods
        protected override void UpdatePointerPosition(Point position)
        {
            // During an unlocked drag the pointer does not follow the new position. Once
            // hoverPoint is more than 10 from DragAnchor by MathUtil.Distance, ReleaseLeftOrRight
            // is called instead.
            if(this.IsDragging && !this.IsLocked())
            {
                if(MathUtil.Distance((PointF)this.hoverPoint, (PointF)this.DragAnchor) > 10.0)
                {
                    this.ReleaseLeftOrRight();
                    return;
                }
            } else
            {
                base.UpdatePointerPosition(position);
            }
        }
        #endregion

        #region Factory Methods
        protected override OffScreenPointerController CreateTracker()
        {
            return new PointerTracker();
        }
        #endregion

        #region Settings Methods
        internal override void ShowSettings2(String title)
        {
            using(SettingsForm dialog = new SettingsForm())
            {
                dialog.SetController(this);
                if(title.Length > 0)
                {
                    dialog.Text = dialog.Text + StringDecoder.Decode(-1375337940) + title;
                }
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Several keys feed setters with other names: Smoothing goes to SetTrackerScale,
        /// JitterStop to SetUniformScale and UseKeyboard2Button to SetLatchEnabled. ReadSettings
        /// and WriteSettings must pair them the same way.
        /// </summary>
        private enum SettingNames : int
        {
            Screen = 0,
            CursorSize = 1,
            Opacity = 2,
            EasyDoubleClick = 3,
            DoubleButtonDrag = 4,
            Smoothing = 5,
            JitterStop = 6,
            DeadZone = 7,
            UseStandardCursor = 8,
            LeftRightKeys = 9,
            UpDownKeys = 10,
            AllowOffScreenMovements = 11,
            UseKeyboard2Button = 12,
            PowerSaving = 13
        }

        protected override void ReadSettings(SettingsReader reader)
        {
            // Base settings are applied first; CursorSize and Opacity go straight to the overlay,
            // so the overlay must already exist.
            base.ReadSettings(reader);
            this.SetScreen(reader.Read(SettingNames.Screen, this.GetScreen()));
            this.overlay.SetScale(reader.Read(SettingNames.CursorSize, this.overlay.GetScale()));
            this.overlay.SetOpacity(reader.Read(SettingNames.Opacity, this.overlay.GetOpacity()));
            this.SetScrollEnabled(reader.Read(SettingNames.EasyDoubleClick, this.IsScrollEnabled()));
            this.SetDoubleButtonDrag(reader.Read(SettingNames.DoubleButtonDrag, this.IsDoubleButtonDragEnabled()));
            this.SetTrackerScale(reader.Read(SettingNames.Smoothing, this.GetTrackerScale()));
            this.SetUniformScale(reader.Read(SettingNames.JitterStop, this.GetAverageScale()));
            this.SetDeadZone(reader.Read(SettingNames.DeadZone, this.GetDeadZone()));
            this.SetOverlaySuppressed(reader.Read(SettingNames.UseStandardCursor, this.IsOverlaySuppressed()));
            this.SetHorizontalScroll(reader.Read(SettingNames.LeftRightKeys, this.IsHorizontalScroll()));
            this.SetVerticalScroll(reader.Read(SettingNames.UpDownKeys, this.IsVerticalScroll()));
            this.SetLatchEnabled(reader.Read(SettingNames.UseKeyboard2Button, this.IsLatchEnabled()));
            this.SetTrackingEnabled(reader.Read(SettingNames.AllowOffScreenMovements, this.IsTrackingEnabled()));
            this.SetEnabled(reader.Read(SettingNames.PowerSaving, this.IsEnabled()));
        }

        protected override void WriteSettings(KeyValueWriter writer)
        {
            base.WriteSettings(writer);
            writer.Write(SettingNames.Screen, this.GetScreen());
            writer.Write(SettingNames.CursorSize, this.overlay.GetScale());
            writer.Write(SettingNames.Opacity, this.overlay.GetOpacity());
            writer.Write(SettingNames.EasyDoubleClick, this.IsScrollEnabled());
            writer.Write(SettingNames.DoubleButtonDrag, this.IsDoubleButtonDragEnabled());
            writer.Write(SettingNames.Smoothing, this.GetTrackerScale());
            writer.Write(SettingNames.JitterStop, this.GetAverageScale());
            writer.Write(SettingNames.DeadZone, this.GetDeadZone());
            writer.Write(SettingNames.UseStandardCursor, this.IsOverlaySuppressed());
            writer.Write(SettingNames.LeftRightKeys, this.IsHorizontalScroll());
            writer.Write(SettingNames.UpDownKeys, this.IsVerticalScroll());
            writer.Write(SettingNames.UseKeyboard2Button, this.IsLatchEnabled());
            writer.Write(SettingNames.AllowOffScreenMovements, this.IsTrackingEnabled());
            writer.Write(SettingNames.PowerSaving, this.IsEnabled());
        }
        #endregion

        #region Notify Icon Methods
        #region Menu Methods
        internal override Boolean SupportsSettings()
        {
            return true;
        }

        internal override string GetSettingsText()
        {
            return this.layoutName;
        }
        #endregion
        #endregion
        /// <summary>
        /// Selects the sine response curve in ApplyAccelerometerMove; false selects the linear one.
        /// </summary>
        protected Boolean UseSineCurve;

        protected bool IsDragging;

        /// <summary>
        /// On by default; OnResumed and OnSuspended swap it with spareFlag.
        /// </summary>
        protected Boolean DoubleButtonDrag2 = true;

        /// <summary>
        /// Passed to ApplyDeadZone for both tilt axes.
        /// </summary>
        protected float TiltSensitivity = 0.1f;

        protected DateTime LastMoveTime = DateTime.MinValue;

        protected int MoveIntervalMs = 20;

        /// <summary>
        /// The largest per-report step in pixels before sub-pixel accumulation.
        /// </summary>
        protected int MaxMoveStep = 30;

        /// <summary>
        /// Fractional movement carried between reports; it is cleared whenever tilt movement stops.
        /// </summary>
        protected PointF SubPixelRemainder = new PointF(0f, 0f);

        protected Point DragAnchor = new Point(0, 0);
    }
}
