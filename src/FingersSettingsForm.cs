/*
 * Settings move between a WiiMouseFingersController and the form's controls in both directions:
 * RefreshState reads the controller into the controls, and ApplyChanges writes them back before
 * calling the base dialog. Trackbars hold scaled integers, and CenterPoint carries the center
 * calibration between refresh, calibration callbacks, the reset button and apply. Every edit
 * routes through OnSettingChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

using WiiMouseUtils;

using WiiMouseUtils.WiiMouseFingers;

internal partial class FingersSettingsForm : ControllerDialog
{
    /// <summary>
    /// Goes to the controller only in ApplyChanges, so a calibration result or reset stays pending
    /// until applied.
    /// </summary>
    protected PointF CenterPoint = new PointF();

    internal FingersSettingsForm()
    {
        this.InitializeComponent();
    }

    protected override void ApplyChanges()
    {
        WiiMouseFingersController controller = (WiiMouseFingersController)this.currentController;

        this.currentController.SetScreen(this.cmbScreens.Screen);
        // Trackbars store hundredths, so 250 sends 2.5; RefreshState multiplies by 100 and rounds
        // back.
        controller.SetDotSize(this.SpeedTrackBar.Value / 100f);
        // The trackbar range 1..255 always fits the byte cast.
        controller.SetDotOpacity((byte)this.GripTrackBar.Value);
        controller.SetEasyDoubleClick(this.InvertedCheckBox.Checked);
        controller.SetSmoothing(this.SmoothingTrackBar.Value / 100f);
        // This one is thousandths: a value of 10 sends 0.01.
        controller.SetJitterStop(this.ThresholdTrackBar.Value / 1000f);
        controller.SetDeadZone(this.ScaleTrackBar.Value / 100f);
        controller.SetPinchBias(this.RangeTrackBar.Value / 100f);
        controller.SetCenterCalibration(CenterPoint);
        controller.SetAutoCenter(CenteredCheckBox.Checked);

        base.ApplyChanges();
    }

    protected override void RefreshState()
    {
        WiiMouseFingersController controller = (WiiMouseFingersController)this.currentController;

        this.cmbScreens.Screen = this.currentController.GetScreen();
        this.SpeedTrackBar.Value = (Int32)Math.Round(controller.GetDotSize() * 100d);
        this.GripTrackBar.Value = (Int32)controller.GetDotOpacity();
        this.InvertedCheckBox.Checked = controller.GetEasyDoubleClick();
        this.SmoothingTrackBar.Value = (Int32)Math.Round(controller.GetSmoothing() * 100d);
        // Scaled controller values must land inside each trackbar's Minimum..Maximum, or the
        // WinForms Value setter throws ArgumentOutOfRangeException.
        this.ThresholdTrackBar.Value = (Int32)Math.Round(controller.GetJitterStop() * 1000d);
        this.ScaleTrackBar.Value = (Int32)Math.Round(controller.GetDeadZone() * 100d);
        this.RangeTrackBar.Value = (Int32)Math.Round(controller.GetPinchBias() * 100d);
        CenterPoint = controller.GetCenterCalibration();
        this.CenteredCheckBox.Checked = controller.GetAutoCenter();

        base.RefreshState();
    }

    internal void HandleFingerEvent(WiiMouseFingersController controller, bool calibrating, PointF centerPoint)
    {
        // The handler removes itself before checking the result, so each calibration registration
        // is dropped after one callback.
        controller.UnregisterCalibrationDone(new WiiMouseFingersController.CalibrationCompletedHandler(HandleFingerEvent));
        // Only a finished calibration stores the new center and flags a change.
        if (calibrating == false)
        {
            CenterPoint = centerPoint;
            OnSettingChanged(this.okButton, new EventArgs());
        }
    }

    protected void OnSettingChanged(Object sender, EventArgs e)
    {
        // Shared by every control event, calibration completion and the reset button.
        this.UpdateButtons(true);
    }
}
