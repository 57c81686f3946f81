using System;
using System.Drawing;
using System.Windows.Forms;

using WiimoteLib;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;

namespace WiiMouseUtils.WiiMouseMPPointer
{
    /// <summary>
    /// Moves the pointer by the Motion Plus orientation: the remote's pointing direction is followed
    /// to a screen of the given size at the given distance.
    /// </summary>
    class WiiMouseMPPointerController : WiiMousePointerBaseController
    {
        #region Constructors
        protected float ScreenWidthCMs = 50f;

        protected float ScreenHeightCMs = 27f;

        protected float DistanceCMs = 200f;

        protected float MPSensitivity = 1f;

        internal WiiMouseMPPointerController(WiimoteHandle source, Control owner, Image cursorImage, Point hotSpot, float scale, int index) :
                base(source, owner, cursorImage, hotSpot, scale, index)
        {
        }
        #endregion

        #region Get Set Properties
        internal float GetScreenWidthCMs()
        {
            return this.ScreenWidthCMs;
        }

        internal void SetScreenWidthCMs(float value)
        {
            this.ScreenWidthCMs = value;
        }

        internal float GetScreenHeightCMs()
        {
            return this.ScreenHeightCMs;
        }

        internal void SetScreenHeightCMs(float value)
        {
            this.ScreenHeightCMs = value;
        }

        internal float GetDistanceCMs()
        {
            return this.DistanceCMs;
        }

        internal void SetDistanceCMs(float value)
        {
            this.DistanceCMs = value;
        }

        internal float GetMPSensitivity()
        {
            return this.MPSensitivity;
        }

        internal void SetMPSensitivity(float value)
        {
            this.MPSensitivity = value;
        }
        #endregion

        #region Inherited Core Methods
        protected override Boolean IsSensorEnabled()
        {
            return true;
        }

        /// <summary>
        /// The PointerTracker integrates the Motion Plus and re-zeroes it from the sensor bar.
        /// </summary>
        protected override OffScreenPointerController CreateTracker()
        {
            return new PointerTracker();
        }

        /// <summary>
        /// The pointing direction meets the screen plane at the distance; its offsets from the
        /// screen centre, times the sensitivity, are divided by the screen size and clamped to the
        /// screen. Pointing away from the screen gives no position.
        /// </summary>
        protected override bool TryGetPointerPosition(WiimoteState state, out PointF position)
        {
            Math3D.Vector4F direction = this.tracker.GetPointerVector();
            position = new PointF(0.5f, 0.5f);
            if (!WiimoteHandle.IsMotionPlus(state.ExtensionType) || direction.Z <= 0f)
            {
                return false;
            }
            position.X = Math.Max(0f, Math.Min(1f, 0.5f + direction.X / direction.Z * this.DistanceCMs * this.MPSensitivity / this.ScreenWidthCMs));
            position.Y = Math.Max(0f, Math.Min(1f, 0.5f - direction.Y / direction.Z * this.DistanceCMs * this.MPSensitivity / this.ScreenHeightCMs));
            return true;
        }
        #endregion

        #region Settings Methods
        internal override void ShowSettings2(String title)
        {
            using (SettingsForm dialog = new SettingsForm())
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
            CursorSize = 1,
            Opacity = 2,
            EasyDoubleClick = 3,
            Smoothing = 4,
            JitterStop = 5,
            UseStandardCursor = 6,
            LeftRightKeys = 7,
            UpDownKeys = 8,
            AllowOffScreenMovements = 9,
            UseKeyboard2Button = 10,
            ScreenWidthCMs = 11,
            ScreenHeightCMs = 12,
            DistanceCMs = 13,
            MPSensitivity = 14
        }

        protected override void ReadSettings(SettingsReader reader)
        {
            base.ReadSettings(reader);
            this.SetScreen(reader.Read(SettingNames.Screen, this.GetScreen()));
            this.overlay.SetScale(reader.Read(SettingNames.CursorSize, this.overlay.GetScale()));
            this.overlay.SetOpacity(reader.Read(SettingNames.Opacity, this.overlay.GetOpacity()));
            this.SetScrollEnabled(reader.Read(SettingNames.EasyDoubleClick, this.IsScrollEnabled()));
            this.SetTrackerScale(reader.Read(SettingNames.Smoothing, this.GetTrackerScale()));
            this.SetUniformScale(reader.Read(SettingNames.JitterStop, this.GetAverageScale()));
            this.SetOverlaySuppressed(reader.Read(SettingNames.UseStandardCursor, this.IsOverlaySuppressed()));
            this.SetHorizontalScroll(reader.Read(SettingNames.LeftRightKeys, this.IsHorizontalScroll()));
            this.SetVerticalScroll(reader.Read(SettingNames.UpDownKeys, this.IsVerticalScroll()));
            this.SetTrackingEnabled(reader.Read(SettingNames.AllowOffScreenMovements, this.IsTrackingEnabled()));
            this.SetLatchEnabled(reader.Read(SettingNames.UseKeyboard2Button, this.IsLatchEnabled()));
            this.SetScreenWidthCMs(reader.Read(SettingNames.ScreenWidthCMs, this.GetScreenWidthCMs()));
            this.SetScreenHeightCMs(reader.Read(SettingNames.ScreenHeightCMs, this.GetScreenHeightCMs()));
            this.SetDistanceCMs(reader.Read(SettingNames.DistanceCMs, this.GetDistanceCMs()));
            this.SetMPSensitivity(reader.Read(SettingNames.MPSensitivity, this.GetMPSensitivity()));
        }

        protected override void WriteSettings(KeyValueWriter writer)
        {
            base.WriteSettings(writer);
            writer.Write(SettingNames.Screen, this.GetScreen());
            writer.Write(SettingNames.CursorSize, this.overlay.GetScale());
            writer.Write(SettingNames.Opacity, this.overlay.GetOpacity());
            writer.Write(SettingNames.EasyDoubleClick, this.IsScrollEnabled());
            writer.Write(SettingNames.Smoothing, this.GetTrackerScale());
            writer.Write(SettingNames.JitterStop, this.GetAverageScale());
            writer.Write(SettingNames.UseStandardCursor, this.IsOverlaySuppressed());
            writer.Write(SettingNames.LeftRightKeys, this.IsHorizontalScroll());
            writer.Write(SettingNames.UpDownKeys, this.IsVerticalScroll());
            writer.Write(SettingNames.AllowOffScreenMovements, this.IsTrackingEnabled());
            writer.Write(SettingNames.UseKeyboard2Button, this.IsLatchEnabled());
            writer.Write(SettingNames.ScreenWidthCMs, this.GetScreenWidthCMs());
            writer.Write(SettingNames.ScreenHeightCMs, this.GetScreenHeightCMs());
            writer.Write(SettingNames.DistanceCMs, this.GetDistanceCMs());
            writer.Write(SettingNames.MPSensitivity, this.GetMPSensitivity());
        }
        #endregion
    }
}
