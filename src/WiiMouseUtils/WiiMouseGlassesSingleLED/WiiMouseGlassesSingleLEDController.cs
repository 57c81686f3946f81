using System;
using System.Drawing;
using System.Windows.Forms;

using WiiMouseUtils.WiiMouseGlasses;

namespace WiiMouseUtils.WiiMouseGlassesSingleLED
{
    /// <summary>
    /// One head-worn LED moves the pointer; a right click is made by tilting or by holding still,
    /// as the TiltHoldGesture settings say.
    /// </summary>
    sealed class WiiMouseGlassesSingleLEDController : WiiMouseGlassesController
    {
        internal WiiMouseGlassesSingleLEDController(WiimoteHandle source, Control owner, Bitmap icon, Bitmap cursor, Bitmap overlay, Bitmap background, int index) :
                base(source, owner, icon, cursor, overlay, background, index)
        {
        }

        #region Get Set Properties
        internal TiltHoldGesture.GestureMode GetRightClickMode()
        {
            return ((TiltHoldGesture)this.tracker).GetMode();
        }

        internal void SetRightClickMode(TiltHoldGesture.GestureMode value)
        {
            ((TiltHoldGesture)this.tracker).SetMode(value);
        }

        internal TiltHoldGesture.DirectionMode GetRightClickTiltMode()
        {
            return ((TiltHoldGesture)this.tracker).GetDirection();
        }

        internal void SetRightClickTiltMode(TiltHoldGesture.DirectionMode value)
        {
            ((TiltHoldGesture)this.tracker).SetDirection(value);
        }

        internal float GetTiltAngleDegrees()
        {
            return ((TiltHoldGesture)this.tracker).GetAngleLimit();
        }

        internal void SetTiltAngleDegrees(float value)
        {
            ((TiltHoldGesture)this.tracker).SetAngleLimit(value);
        }

        internal float GetHoldSeconds()
        {
            return ((TiltHoldGesture)this.tracker).GetHoldSeconds();
        }

        internal void SetHoldSeconds(float value)
        {
            ((TiltHoldGesture)this.tracker).SetHoldSeconds(value);
        }

        internal float GetCancelDistance()
        {
            return ((TiltHoldGesture)this.tracker).GetMoveThreshold();
        }

        internal void SetCancelDistance(float value)
        {
            ((TiltHoldGesture)this.tracker).SetMoveThreshold(value);
        }

        internal float GetMinDistClick()
        {
            return ((TiltHoldGesture)this.tracker).GetMinDistance();
        }

        internal void SetMinDistClick(float value)
        {
            ((TiltHoldGesture)this.tracker).SetMinDistance(value);
        }

        internal float GetMaxDistClick()
        {
            return ((TiltHoldGesture)this.tracker).GetMaxDistance();
        }

        internal void SetMaxDistClick(float value)
        {
            ((TiltHoldGesture)this.tracker).SetMaxDistance(value);
        }
        #endregion

        #region Inherited Core Methods
        protected override OffScreenPointerController CreateTracker()
        {
            return new TiltHoldGesture();
        }

        protected override FingersSettingsForm CreateSettingsForm()
        {
            return new SingleLedSettingsPanel();
        }
        #endregion

        #region Settings Methods
        private enum SettingNames : int
        {
            RightClickMode = 0,
            RightClickTiltMode = 1,
            TiltAngleDegrees = 2,
            HoldSeconds = 3,
            CancelDistance = 4,
            MinDistClick = 5,
            MaxDistClick = 6
        }

        protected override void ReadSettings(SettingsReader reader)
        {
            base.ReadSettings(reader);
            this.SetRightClickMode(reader.Read<TiltHoldGesture.GestureMode>(SettingNames.RightClickMode, this.GetRightClickMode()));
            this.SetRightClickTiltMode(reader.Read<TiltHoldGesture.DirectionMode>(SettingNames.RightClickTiltMode, this.GetRightClickTiltMode()));
            this.SetTiltAngleDegrees(reader.Read(SettingNames.TiltAngleDegrees, this.GetTiltAngleDegrees()));
            this.SetHoldSeconds(reader.Read(SettingNames.HoldSeconds, this.GetHoldSeconds()));
            this.SetCancelDistance(reader.Read(SettingNames.CancelDistance, this.GetCancelDistance()));
            this.SetMinDistClick(reader.Read(SettingNames.MinDistClick, this.GetMinDistClick()));
            this.SetMaxDistClick(reader.Read(SettingNames.MaxDistClick, this.GetMaxDistClick()));
        }

        protected override void WriteSettings(KeyValueWriter writer)
        {
            base.WriteSettings(writer);
            writer.Write<TiltHoldGesture.GestureMode>(SettingNames.RightClickMode, this.GetRightClickMode());
            writer.Write<TiltHoldGesture.DirectionMode>(SettingNames.RightClickTiltMode, this.GetRightClickTiltMode());
            writer.Write(SettingNames.TiltAngleDegrees, this.GetTiltAngleDegrees());
            writer.Write(SettingNames.HoldSeconds, this.GetHoldSeconds());
            writer.Write(SettingNames.CancelDistance, this.GetCancelDistance());
            writer.Write(SettingNames.MinDistClick, this.GetMinDistClick());
            writer.Write(SettingNames.MaxDistClick, this.GetMaxDistClick());
        }
        #endregion
    }
}
