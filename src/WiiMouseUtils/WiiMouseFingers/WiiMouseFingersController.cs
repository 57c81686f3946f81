using System;
using System.Drawing;
using System.Windows.Forms;

using WiimoteLib;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;

namespace WiiMouseUtils.WiiMouseFingers
{
    /// <summary>
    /// The remote lies still and its camera sees reflective finger dots: their centre moves the
    /// pointer and a pinch presses, left or right by the tracker's press direction.
    /// </summary>
    class WiiMouseFingersController : WiiMousePointerBaseController
    {
        /// <summary>
        /// Called when a centre calibration ends; calibrating is false when center holds the
        /// calibrated centre.
        /// </summary>
        internal delegate void CalibrationCompletedHandler(WiiMouseFingersController controller, bool calibrating, PointF center);

        #region Constructors
        protected CalibrationCompletedHandler calibrationDone;

        protected bool isCalibrating;

        /// <summary>
        /// Alignment mode: only the overlay dot follows the fingers; the pointer stays and does not
        /// click.
        /// </summary>
        protected bool autoCenter;

        protected bool isPinched;

        protected int pinchButton;

        internal WiiMouseFingersController(WiimoteHandle source, Control owner, Bitmap icon, Bitmap cursor, Bitmap overlay, Bitmap background, int index) :
                base(source, owner, overlay, new Point(overlay.Width / 2, overlay.Height / 2), 2.5f, index)
        {
        }
        #endregion

        #region Calibration Methods
        /// <summary>
        /// The next report that shows dots makes their middle the centre of the camera's view and
        /// hands it to the handler.
        /// </summary>
        internal void BeginCalibration(PointF center, CalibrationCompletedHandler handler)
        {
            this.calibrationDone += handler;
            this.isCalibrating = true;
        }

        internal void UnregisterCalibrationDone(CalibrationCompletedHandler handler)
        {
            this.calibrationDone -= handler;
        }

        protected void CompleteCalibration(WiimoteState state)
        {
            PointF sum = new PointF(0f, 0f);
            int count = 0;
            foreach (IRSensor sensor in state.IRState.IRSensors)
            {
                if (sensor.Found)
                {
                    sum.X += sensor.Position.X;
                    sum.Y += sensor.Position.Y;
                    count++;
                }
            }
            if (count > 0)
            {
                this.isCalibrating = false;
                if (this.calibrationDone != null)
                {
                    this.calibrationDone(this, false, new PointF(sum.X / count, sum.Y / count));
                }
            }
        }
        #endregion

        #region Get Set Properties
        internal float GetDotSize()
        {
            return this.overlay.GetScale();
        }

        internal void SetDotSize(float value)
        {
            this.overlay.SetScale(value);
        }

        internal byte GetDotOpacity()
        {
            return this.GetOverlayOpacity();
        }

        internal void SetDotOpacity(byte value)
        {
            this.SetOverlayOpacity(value);
        }

        internal bool GetEasyDoubleClick()
        {
            return this.IsScrollEnabled();
        }

        internal void SetEasyDoubleClick(bool value)
        {
            this.SetScrollEnabled(value);
        }

        internal float GetSmoothing()
        {
            return this.GetTrackerScale();
        }

        internal void SetSmoothing(float value)
        {
            this.SetTrackerScale(value);
        }

        internal float GetJitterStop()
        {
            return this.GetAverageScale();
        }

        internal void SetJitterStop(float value)
        {
            this.SetUniformScale(value);
        }

        internal float GetDeadZone()
        {
            return ((PointerTracker2)this.tracker).GetScale();
        }

        internal void SetDeadZone(float value)
        {
            ((PointerTracker2)this.tracker).SetScale(value);
        }

        internal float GetPinchBias()
        {
            return ((PointerTracker2)this.tracker).GetScaleMultiplier();
        }

        internal void SetPinchBias(float value)
        {
            ((PointerTracker2)this.tracker).SetScaleMultiplier(value);
        }

        internal PointF GetCenterCalibration()
        {
            return ((PointerTracker2)this.tracker).GetCenter();
        }

        internal void SetCenterCalibration(PointF value)
        {
            ((PointerTracker2)this.tracker).SetCenter(value);
        }

        internal bool GetAutoCenter()
        {
            return this.autoCenter;
        }

        internal void SetAutoCenter(bool value)
        {
            this.autoCenter = value;
        }
        #endregion

        #region Inherited Core Methods
        /// <summary>
        /// The remote watches the fingers, so it takes the system pointer to itself.
        /// </summary>
        internal override bool IsDisabledInput()
        {
            return true;
        }

        protected override Boolean IsSensorEnabled()
        {
            return false;
        }

        protected override OffScreenPointerController CreateTracker()
        {
            return new PointerTracker2();
        }

        /// <summary>
        /// CurrentOutput is read on every report, as reading it settles a gesture's pending press.
        /// </summary>
        protected override bool TryGetPointerPosition(WiimoteState state, out PointF position)
        {
            position = ((PointerTracker2)this.tracker).CurrentOutput;
            return !this.tracker.IsOffScreen();
        }

        protected override void OnWiimoteState(WiiMouseBaseController sender, WiimoteReportArgs e)
        {
            if (this.isCalibrating)
            {
                this.CompleteCalibration(e.state);
            }
            base.OnWiimoteState(sender, e);
            this.UpdatePinch();
        }

        /// <summary>
        /// A pinch presses the button its direction names, (0, -1) the right one, and the end of
        /// the pinch, or the dots being lost, releases it; with easy double click the pointer then
        /// holds still.
        /// </summary>
        protected void UpdatePinch()
        {
            PointerTracker2 fingers = (PointerTracker2)this.tracker;
            bool pinched = fingers.IsPressed() && !fingers.IsOffScreen() && !this.autoCenter;
            if (pinched == this.isPinched)
            {
                return;
            }
            this.isPinched = pinched;
            if (pinched)
            {
                this.pinchButton = fingers.GetPressDirection().Y < 0f ? 2 : 1;
            }
            this.SetClickState(this.pinchButton, pinched);
            if (!pinched && this.isScrollEnabled)
            {
                this.StartPause(SystemInformation.DoubleClickTime);
            }
        }

        protected override void UpdatePointerPosition(Point position)
        {
            if (this.autoCenter)
            {
                this.overlay.MoveTo(this.GetOverlayPosition(position));
                return;
            }
            base.UpdatePointerPosition(position);
        }
        #endregion

        #region Settings Methods
        protected virtual FingersSettingsForm CreateSettingsForm()
        {
            return new FingersSettingsForm();
        }

        internal override void ShowSettings2(String title)
        {
            using (FingersSettingsForm dialog = this.CreateSettingsForm())
            {
                dialog.SetController(this);
                if (title.Length > 0)
                {
                    dialog.Text = dialog.Text + StringDecoder.Decode(-1375337940) + title;
                }
                dialog.ShowDialog();
            }
        }

        private enum SettingNames : int
        {
            Screen = 0,
            DotSize = 1,
            DotOpacity = 2,
            EasyDoubleClick = 3,
            Smoothing = 4,
            JitterStop = 5,
            DeadZone = 6,
            PinchBias = 7,
            CenterCalibration = 8
        }

        /// <summary>
        /// Alignment mode is not saved.
        /// </summary>
        protected override void ReadSettings(SettingsReader reader)
        {
            base.ReadSettings(reader);
            this.SetScreen(reader.Read(SettingNames.Screen, this.GetScreen()));
            this.SetDotSize(reader.Read(SettingNames.DotSize, this.GetDotSize()));
            this.SetDotOpacity(reader.Read(SettingNames.DotOpacity, this.GetDotOpacity()));
            this.SetEasyDoubleClick(reader.Read(SettingNames.EasyDoubleClick, this.GetEasyDoubleClick()));
            this.SetSmoothing(reader.Read(SettingNames.Smoothing, this.GetSmoothing()));
            this.SetJitterStop(reader.Read(SettingNames.JitterStop, this.GetJitterStop()));
            this.SetDeadZone(reader.Read(SettingNames.DeadZone, this.GetDeadZone()));
            this.SetPinchBias(reader.Read(SettingNames.PinchBias, this.GetPinchBias()));
            this.SetCenterCalibration(reader.Read(SettingNames.CenterCalibration, this.GetCenterCalibration()));
        }

        protected override void WriteSettings(KeyValueWriter writer)
        {
            base.WriteSettings(writer);
            writer.Write(SettingNames.Screen, this.GetScreen());
            writer.Write(SettingNames.DotSize, this.GetDotSize());
            writer.Write(SettingNames.DotOpacity, this.GetDotOpacity());
            writer.Write(SettingNames.EasyDoubleClick, this.GetEasyDoubleClick());
            writer.Write(SettingNames.Smoothing, this.GetSmoothing());
            writer.Write(SettingNames.JitterStop, this.GetJitterStop());
            writer.Write(SettingNames.DeadZone, this.GetDeadZone());
            writer.Write(SettingNames.PinchBias, this.GetPinchBias());
            writer.Write(SettingNames.CenterCalibration, this.GetCenterCalibration());
        }
        #endregion
    }
}
