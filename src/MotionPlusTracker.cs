/*
 * Tracks a controller's orientation from its gyro extension, keeping both a rotation matrix and
 * running pitch, roll and yaw totals in degrees. ProcessState runs once per report. It advances
 * the hold-still calibration state machine, integrates the gyro rates over the time since the
 * previous report and, when the device is still, rebuilds the matrix from gravity while keeping
 * the current heading. UpdateReport copies the angles, matrix and pointer vector into outgoing
 * data, and AddStateEntries/RestoreState save and reload them under the same keys. DrawStatusText
 * draws the orientation and the calibration status.
 */
using static WiimoteInterop;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using Math3D;
using WiimoteLib;
using Matrix4F = Math3D.Matrix4F;
using Vector4F = Math3D.Vector4F;
using PointF = System.Drawing.PointF;

internal class MotionPlusTracker : ControllerRenderBase {
    /// <summary>
    /// One degree in radians; the Rotate methods take degrees and multiply by this for the matrix.
    /// </summary>
    protected static float AngleScale = MathUtil.DegreesToRadians(1f);
    protected float yawAngle, rollAngle, pitchAngle;
    /// <summary>
    /// Gyro rates from the previous report, used for integration and to judge whether the device is
    /// still.
    /// </summary>
    protected float previousYawRate, previousRollRate, previousPitchRate;

    protected Matrix4F orientation = Matrix4F.Identity;

    /// <summary>
    /// frameTimer measures seconds between reports; sampleThrottle spaces successful heading
    /// realignments at least 250 ms apart.
    /// </summary>
    protected Stopwatch frameTimer = new Stopwatch(),
        sampleThrottle = new Stopwatch();

    /// <summary>
    /// Odd Calibrating stages require the controller to lie flat for a hold time, even stages wait
    /// on a deadline or a tick, and WaitingForUse means calibration is done.
    /// </summary>
    internal enum CalibrationStage {
        WaitingForUser,
        Calibrating1,
        Calibrating2,
        Calibrating3,
        Calibrating4,
        Calibrating5,
        Calibrating6,
        Calibrating7,
        WaitingForUse,
    }

    protected CalibrationStage calibrationStage;
    protected DateTime stageDeadline;


    /// <summary>
    /// Registered when an odd stage completes; if the stage is still an even one, it expires the
    /// deadline and moves to the next odd stage. It removes itself in every case, so one
    /// registration advances at most one stage.
    /// </summary>
    protected void OnCalibrationTick(object sender, EventArgs e) {
        if (calibrationStage == CalibrationStage.Calibrating2 ||
            calibrationStage == CalibrationStage.Calibrating4 ||
            calibrationStage == CalibrationStage.Calibrating6) {
            stageDeadline = DateTime.MinValue;
            calibrationStage++;
        }

        ((WiimoteHandle)sender).RemoveTickHandler(OnCalibrationTick);
    }

    /// <summary>
    /// Divides X and Y by Z / 1.5 + 1; for example, Z = 1.5 halves both, and Z = 0 leaves them
    /// unchanged.
    /// </summary>
    protected void Dampen(ref Vector4F accelVector) {
        if (accelVector.Z != 0) {
            accelVector.X = accelVector.X / (accelVector.Z / 1.5f + 1);
            accelVector.Y = accelVector.Y / (accelVector.Z / 1.5f + 1);
        }
    }

    protected void UpdateCalibration(WiimoteHandle window, WiimoteState ws) {
        float norm = MathUtil.Length3(ws.AccelState.Values.X, ws.AccelState.Values.Y, ws.AccelState.Values.Z);
        switch (calibrationStage) {
            case CalibrationStage.WaitingForUser:
                // Entry needs about 1 g along negative Z with X and Y under 0.1; the later stages
                // accept 0.8 to 1.2 g and 0.2.
                if (norm <= 1.1f &&
                    norm >= 0.9f &&
                    ws.AccelState.Values.Z < -0.9f &&
                    Math.Abs(ws.AccelState.Values.X) < 0.1 &&
                        Math.Abs(ws.AccelState.Values.Y) < 0.1) {
                        calibrationStage = CalibrationStage.Calibrating1;
                        // The flat position must hold for one second before the first stage
                        // completes.
                        stageDeadline = DateTime.Now.Add(new TimeSpan(0, 0, 1));
                    }
                break;
            case CalibrationStage.Calibrating1:
            case CalibrationStage.Calibrating3:
            case CalibrationStage.Calibrating5:
                if (norm <= 1.2f &&
                        norm >= 0.8f &&
                        ws.AccelState.Values.Z < -0.8f &&
                        Math.Abs(ws.AccelState.Values.X) < 0.2 &&
                        Math.Abs(ws.AccelState.Values.Y) < 0.2) {
                        // After the hold time, a five-second deadline and the tick handler are
                        // armed, the stage moves to the following even stage and a click plays.
                        if (DateTime.Now >= stageDeadline) {
                            stageDeadline = DateTime.Now.Add(new TimeSpan(0, 0, 5));

                            window.AddTickHandler(OnCalibrationTick);
                            calibrationStage++;
                            window.PlayClick();
                        }
                    } else {
                        // Any tilt during a hold restarts calibration from the beginning.
                        calibrationStage = CalibrationStage.WaitingForUser;
                    }
                break;
            case CalibrationStage.Calibrating2:
            case CalibrationStage.Calibrating4:
            case CalibrationStage.Calibrating6:
                // If the deadline passes before a tick advances the stage, calibration finishes
                // straight away as WaitingForUse.
                if (DateTime.Now >= stageDeadline) {
                    window.RemoveTickHandler(OnCalibrationTick);

                    calibrationStage = CalibrationStage.WaitingForUse;

                }

                // The orientation is reset on every report while an even stage waits.
                ResetOrientation();
                break;
            // Reached only when a tick advances Calibrating6; a flat reading resets the
            // orientation and moves to WaitingForUse.
            case CalibrationStage.Calibrating7:
                if (norm <= 1.2f &&
                        norm >= 0.8f &&
                        ws.AccelState.Values.Z < -0.8f &&
                        Math.Abs(ws.AccelState.Values.X) < 0.2 &&
                        Math.Abs(ws.AccelState.Values.Y) < 0.2) {
                        ResetOrientation();
                        calibrationStage++;
                    } else {
                        calibrationStage = CalibrationStage.WaitingForUser;
                    }
                break;
            case CalibrationStage.WaitingForUse:
                // Only the magnitude and Z are checked here, so sideways tilt alone does not
                // restart calibration.
                if (norm > 1.2f ||
                    norm < 0.8f ||
                    ws.AccelState.Values.Z > -0.8f)
                    calibrationStage = CalibrationStage.WaitingForUser;
                break;
            default:
                calibrationStage = CalibrationStage.WaitingForUser;
                break;

        }
    }

    protected static CalibratingType ToCalibratingType(CalibrationStage status) {
        switch (status) {
            case CalibrationStage.WaitingForUser:
                return CalibratingType.NotCalibrating;
            case CalibrationStage.WaitingForUse:
                return CalibratingType.CalibrationDone;
            default:
                return CalibratingType.Calibrating;
        }
    }

    protected override void AddStateEntries(Dictionary<string, object> list) {
        // The same decoded keys are read back in RestoreState.
        list[StringDecoder.Decode(-1375332821)] = pitchAngle;
        list[StringDecoder.Decode(-1375332814)] = rollAngle;
        list[StringDecoder.Decode(-1375332776)] = yawAngle;
        list[StringDecoder.Decode(-1375332755)] = orientation;
    }

    /// <summary>
    /// Hook consulted by ProcessState before each heading realignment.
    /// </summary>
    protected virtual bool IsSamplingAllowed() {
        return true;
    }

    internal void RotateRoll(float roll) {
        // Roll is applied negated about the Y axis, while rollAngle keeps the unnegated sum.
        orientation = Matrix4F.Multiply(orientation, Matrix4F.RotationY(-roll * AngleScale));
        this.rollAngle += roll;
    }

    internal void RotatePitch(float pitch) {
        orientation = Matrix4F.Multiply(orientation, Matrix4F.RotationX(pitch * AngleScale));
        this.pitchAngle += pitch;
    }

    internal void RotateYaw(float yaw) {
        orientation = Matrix4F.Multiply(orientation, Matrix4F.RotationZ(yaw * AngleScale));
        this.yawAngle += yaw;
    }

    internal void ResetAndFlip() {
        // ResetOrientation sets rollAngle to 180 and RotateRoll adds 180, so rollAngle ends at 360
        // while the matrix holds a 180-degree turn about Y.
        ResetOrientation();
        RotateRoll(180);
    }

    internal void ResetAndFlipSideways() {
        ResetOrientation();
        RotateRoll(180);
        RotatePitch(-90);
    }

    internal void ResetOrientation() {
        // Reset also stops the timer, so the next ProcessState reads zero elapsed time and skips
        // integration for that report.
        frameTimer.Reset();
        orientation = Matrix4F.Identity;
        pitchAngle = 0;
        yawAngle = 0;
        rollAngle = 180;
    }

    /// <summary>
    /// Realigns only when |Y| is under 0.9, every previous rate is under 5 and the magnitude is
    /// between 0.95 and 1.05 g. The heading is taken as atan2 of the pointer's X and Z, and the
    /// matrix is rebuilt around it; the same Y check inside TryAlignOrientation then holds.
    /// </summary>
    internal bool TryCalibrateHeading(WiimoteState ws) {
        if (WiimoteHandle.IsMotionPlus(ws.ExtensionType)) {
            float accelY = Math.Abs(ws.AccelState.Values.Y);
            if (accelY < 0.9f) {
                if (Math.Abs(previousPitchRate) < 5 &&
                    Math.Abs(previousYawRate) < 5 &&
                    Math.Abs(previousRollRate) < 5) {
                    float norm = MathUtil.Length3(ws.AccelState.Values.X, ws.AccelState.Values.Y, ws.AccelState.Values.Z);
                    if (norm > 0.95f && norm < 1.05f) {
                        Vector4F vector = GetPointerVector();
                        TryAlignOrientation(ws, (float)Math.Atan2(vector.X, vector.Z));
                        return true;
                    }
                }
            }
        }
        return false;
    }

    internal bool TryAlignOrientation(WiimoteState ws, float yaw) {
        if (WiimoteHandle.IsMotionPlus(ws.ExtensionType)) {
            float accelY = Math.Abs(ws.AccelState.Values.Y);
            if (accelY < 0.9f) {
                float roll = -MathUtil.ArcTanRatio(ws.AccelState.Values.Y,
                    MathUtil.Magnitude2(ws.AccelState.Values.Z, ws.AccelState.Values.X));
                // Lying flat (X = 0, Z = -1) gives atan2(0, -1) + π = 2π, a full turn, so no pitch
                // rotation.
                float pitch = (float)Math.Atan2(ws.AccelState.Values.X, ws.AccelState.Values.Z) + (float)Math.PI;

                // Yaw about Z, then roll about X, then pitch about Y; only the matrix changes, and
                // the angle totals keep their values.
                orientation = Matrix4F.Identity;
                orientation = Matrix4F.Multiply(orientation, Matrix4F.RotationZ(yaw));
                orientation = Matrix4F.Multiply(orientation, Matrix4F.RotationX(roll));
                orientation = Matrix4F.Multiply(orientation, Matrix4F.RotationY(pitch));


                return true;
            }
        }
        return false;
    }

    internal override void UpdateReport(ExtensionType et, ref WiimoteData data, ref WiimoteDeviceInfo info, ExtensionType loginfo) {
        // With the gyro absent now but present in loginfo, the fields are left as they were; the
        // zeroing branch does not touch the rotation matrix.
        if (WiimoteHandle.IsMotionPlus(et)) {
            data.MotionPlusCalibrating = ToCalibratingType(GetCalibrationStage());
            data.MotionPlusRoll = GetRoll();
            data.MotionPlusPitch = GetPitch();
            data.MotionPlusYaw = GetYaw();
            data.MotionPlusRotationMatrix = WiimoteInterop.Matrix4F.FromObject(GetOrientation());
            Vector4F vec = GetPointerVector();
            data.MotionPlusPointerX = vec.X;
            data.MotionPlusPointerY = vec.Y;
            data.MotionPlusPointerZ = vec.Z;
        } else if (!WiimoteHandle.IsMotionPlus(loginfo)) {
            data.MotionPlusCalibrating = CalibratingType.NotCalibrating;
            data.MotionPlusRoll = 0;
            data.MotionPlusPitch = 0;
            data.MotionPlusYaw = 0;
            data.MotionPlusPointerX = 0;
            data.MotionPlusPointerY = 0;
            data.MotionPlusPointerZ = 0;
        }
        base.UpdateReport(et, ref data, ref info, loginfo);
    }


    internal override void RestoreState(Dictionary<string, object> list) {
        // A null list is ignored and each key is optional; a stored value of the wrong type makes
        // the cast throw.
        if (list != null) {
            if (list.ContainsKey(StringDecoder.Decode(-1375332821)))
                pitchAngle = (float)list[StringDecoder.Decode(-1375332821)];
            if (list.ContainsKey(StringDecoder.Decode(-1375332814)))
                rollAngle = (float)list[StringDecoder.Decode(-1375332814)];
            if (list.ContainsKey(StringDecoder.Decode(-1375332776)))
                yawAngle = (float)list[StringDecoder.Decode(-1375332776)];
            if (list.ContainsKey(StringDecoder.Decode(-1375332755)))
                orientation = (Matrix4F)list[StringDecoder.Decode(-1375332755)];
        }
    }


    /// <summary>
    /// Counts consecutive qualifying frames in ProcessPointerCalibration.
    /// </summary>
    protected int stillFrameCount = 0;
    internal void ProcessPointerCalibration(PointF pos, float yaw, WiimoteState context, int type, float dist, bool forceLow) {
        if (!forceLow) {
            // Needs type 2, dist under 0.6, 0.9 to 1.1 g and pos within 0.35 of (0.5, 0.5); a
            // frame that fails any check resets the count.
            if (WiimoteHandle.IsMotionPlus(context.ExtensionType) && type == 2 && dist < 0.6f) {
                float norm = MathUtil.Length3(context.AccelState.Values.X, context.AccelState.Values.Y, context.AccelState.Values.Z);
                if (norm >= 0.9f && norm <= 1.1f &&
                    MathUtil.Distance(pos, new PointF(0.5f, 0.5f)) < 0.35) {
                    stillFrameCount++;
                    // The sixth consecutive qualifying frame rebuilds the orientation and starts
                    // counting again.
                    if (stillFrameCount > 5) {
                        stillFrameCount = 0;
                        float angle_yaw = MathUtil.NormalizeAngle(MathUtil.RadiansToDegrees(yaw) - 90f);
                        // pos.Y = 0.5 gives 0; pos.Y = 0 gives -RadiansToDegrees(tan 0.2), about
                        // -11.6 degrees.
                        float angle_pitch = -MathUtil.RadiansToDegrees((float)Math.Tan((0.5f - pos.Y) * 0.4f / 1f));
                        float angle_roll = -MathUtil.RadiansToDegrees((float)Math.Tan((0.5f - pos.X) * 0.2f / 1f));
                        // Replaces the matrix rather than composing with it, and leaves the angle
                        // totals unchanged.
                        orientation = Matrix4F.RotationY(MathUtil.DegreesToRadians(angle_yaw));
                        orientation = Matrix4F.Multiply(orientation,
                            Matrix4F.RotationX(MathUtil.DegreesToRadians(angle_pitch)));
                        orientation = Matrix4F.Multiply(orientation,
                            Matrix4F.RotationZ(MathUtil.DegreesToRadians(angle_roll)));
                    }
                } else {
                    this.stillFrameCount = 0;
                }
            } else {
                this.stillFrameCount = 0;
            }
        } else {
            this.stillFrameCount = 0;
        }
    }


    internal override void ProcessState(WiimoteHandle window, WiimoteState context) {
        if (WiimoteHandle.IsMotionPlus(context.ExtensionType)) {
            if (window != null)
                UpdateCalibration(window, context);

            // Zero on the first report and after ResetOrientation, because the timer is stopped
            // then.
            float newTime = (float)((double)frameTimer.ElapsedTicks / (double)Stopwatch.Frequency);

            float newYaw = context.MotionPlusState.GyroState.Values.Yaw;
            float newPitch = context.MotionPlusState.GyroState.Values.Pitch;
            float newRoll = context.MotionPlusState.GyroState.Values.Roll;

            frameTimer.Reset();
            frameTimer.Start();

            if (newTime != 0) {
                // Averaging the old and new rates: previous 10 and new 20 deg/s over 0.1 s give
                // 10·0.1 + 0.5·100·0.01 = 1.5 degrees.
                float accelYaw = (newYaw - previousYawRate) / newTime;
                float accelPitch = (newPitch - previousPitchRate) / newTime;
                float accelRoll = (newRoll - previousRollRate) / newTime;
                float yawComponent = previousYawRate * newTime + 0.5f * accelYaw * newTime * newTime;
                float pitchComponent = previousPitchRate * newTime + 0.5f * accelPitch * newTime * newTime;
                float rollComponent = previousRollRate * newTime + 0.5f * accelRoll * newTime * newTime;
                RotatePitch(pitchComponent);
                RotateRoll(rollComponent);
                RotateYaw(yawComponent);

            }

            // Stored even when integration was skipped, so the next interval starts from these
            // rates.
            previousYawRate = newYaw;
            previousPitchRate = newPitch;
            previousRollRate = newRoll;

            // The first realignment runs while the throttle is stopped; a failed attempt leaves
            // the timer alone, so the next report tries again.
            if (IsSamplingAllowed() &&
                (!sampleThrottle.IsRunning || sampleThrottle.ElapsedMilliseconds > 250) &&
                TryCalibrateHeading(context)) {
                sampleThrottle.Reset();
                sampleThrottle.Start();
            }

        } else {
            // Without the gyro extension, calibration restarts from the beginning.
            calibrationStage = CalibrationStage.WaitingForUser;

        }
    }

    internal override void DrawStatusText(Graphics g, int width, int height, WiimoteState ws, WiimoteHandle ef, bool keepRelative) {
        if (keepRelative)
            g.DrawString(StringDecoder.Decode(-1375332726), BodyFont,
                Brushes.Gray, 10, 10);

        if (WiimoteHandle.IsMotionPlus(ws.ExtensionType)) {
            WiimoteRenderer.DrawOrientation(g, width / 2, height / 2,
                (int)Math.Min(0.4 * width, 0.4 * height), orientation);

            // Centred caption with one text once calibration is done and another during the
            // stages.
            if (calibrationStage != CalibrationStage.WaitingForUser)
                using (StringFormat format = new StringFormat()) {
                    format.LineAlignment = StringAlignment.Center;
                    format.Alignment = StringAlignment.Center;

                    g.DrawString((calibrationStage == CalibrationStage.WaitingForUse ?
                        StringDecoder.Decode(-1375332687) :
                        StringDecoder.Decode(-1375332719)),
                        SystemFonts.CaptionFont, Brushes.White, width / 2, height / 2, format);
                }

        }

        base.DrawStatusText(g, width, height, ws, ef, false);
    }

    internal CalibrationStage GetCalibrationStage() {
        return calibrationStage;
    }

    internal override bool IsOffScreen() {
        return false;
    }

    internal float GetRoll() {
        return this.rollAngle;
    }

    internal float GetYaw() {
        return this.yawAngle;
    }

    internal float GetPitch() {
        return this.pitchAngle;
    }

    internal Matrix4F GetOrientation() {
        return orientation;
    }

    /// <summary>
    /// Applies the matrix to unit Z with w = 0, giving a pure direction with no translation.
    /// </summary>
    internal Vector4F GetPointerVector() {
        return Matrix4F.Multiply(orientation, new Vector4F(0, 0, 1, 0));
    }

    internal static void ShowCalibrationPrompt() {
        DialogResult result = MessageBox.Show(StringDecoder.Decode(-1375332648),
            StringDecoder.Decode(-1375332619),
            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        // Yes and No each show a follow-up message; any other result shows nothing.
        switch (result) {
            case DialogResult.Yes:
                MessageBox.Show(
                        StringDecoder.Decode(-1375332591),
                        StringDecoder.Decode(-1375333288),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                break;
            case DialogResult.No:
                MessageBox.Show(
                        StringDecoder.Decode(-1375333260),
                        StringDecoder.Decode(-1375332987),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                break;

        }
    }
}
