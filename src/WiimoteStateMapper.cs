/*
 * Copies a Wiimote handle's state into a WiimoteData record and a WiimoteDeviceInfo record passed
 * by reference, one device area per method. Each mapper fills its fields when the handle's
 * reported extension type matches its device. Otherwise most mappers clear those fields only when
 * the extensionType argument does not match that device; when the argument does match, the earlier
 * values stay. MapState runs every mapper in a fixed order for a non-null handle.
 */
using static WiimoteInterop;

internal static class WiimoteStateMapper {
  /// <summary>
  /// Device path, battery level and the sounds flag are copied on every call; only the block below
  /// depends on the type checks.
  /// </summary>
  internal static void MapDeviceStatus(WiimoteHandle handle, ref WiimoteData data, ref WiimoteDeviceInfo info, WiimoteLib.ExtensionType extensionType) {
    info.HIDDevicePath = handle.GetHidDevicePath();
    data.BatteryLevel = handle.GetState().Battery;
    data.WiimoteSoundsRunning = handle.AreSoundsRunning();
    info.BatteryLevel = handle.GetState().Battery;
    // Fills the core Wiimote fields when IsWiimote accepts the handle's reported type, and returns
    // before the clearing test.
    if (WiimoteHandle.IsWiimote(handle.GetState().ExtensionType)) {
      data.HasWiimote = true;
      info.HasWiimote = true;
      info.HasWiimote = true;
      // These Motion Plus capability flags come from the Wiimote's own state, while MapMotionPlus
      // sets MotionPlusActive from the extension type.
      data.MotionPlusEnableIfAvailable = handle.GetState().MotionPlusState.EnableIfAvailable;
      data.MotionPlusBuiltIn = handle.GetState().MotionPlusState.BuiltIntoWiimote;
      data.MotionPlusAvailable = handle.GetState().MotionPlusState.Available;
      data.WiimoteLed1 = handle.GetState().LEDState.LED1;
      data.WiimoteLed2 = handle.GetState().LEDState.LED2;
      data.WiimoteLed3 = handle.GetState().LEDState.LED3;
      data.WiimoteLed4 = handle.GetState().LEDState.LED4;
      data.WiimoteRumble = handle.GetState().Rumble;
      return;
    }
    // Reached only when the handle does not report a Wiimote type: the fields are zeroed unless
    // extensionType is itself a Wiimote type, in which case the values from the previous call
    // stay.
    if (!WiimoteHandle.IsWiimote(extensionType)) {
      data.HasWiimote = false;
      info.HasWiimote = false;
      data.MotionPlusEnableIfAvailable = false;
      data.MotionPlusBuiltIn = false;
      data.MotionPlusAvailable = false;
      data.WiimoteLed1 = false;
      data.WiimoteLed2 = false;
      data.WiimoteLed3 = false;
      data.WiimoteLed4 = false;
      data.WiimoteRumble = false;
    }
  }
  /// <summary>
  /// Takes the button state as an argument, but still checks the handle's own type. On the clear
  /// path it resets only the Has flags and leaves the button fields as they were.
  /// </summary>
  internal static void MapButtons(WiimoteHandle handle, WiimoteLib.ButtonState buttons, ref WiimoteData data, ref WiimoteDeviceInfo info, WiimoteLib.ExtensionType extensionType) {
    if (WiimoteHandle.IsWiimote(handle.GetState().ExtensionType)) {
      data.HasWiimote = true;
      info.HasWiimote = true;
      info.HasWiimote = true;
      data.WiimoteButton1 = buttons.One;
      data.WiimoteButton2 = buttons.Two;
      data.WiimoteButtonA = buttons.A;
      data.WiimoteButtonB = buttons.B;
      data.WiimoteButtonHome = buttons.Home;
      data.WiimoteButtonMinus = buttons.Minus;
      data.WiimoteButtonPlus = buttons.Plus;
      data.WiimoteDPadDown = buttons.Down;
      data.WiimoteDPadUp = buttons.Up;
      data.WiimoteDPadLeft = buttons.Left;
      data.WiimoteDPadRight = buttons.Right;
      return;
    }
    if (!WiimoteHandle.IsWiimote(extensionType)) {
      data.HasWiimote = false;
      info.HasWiimote = false;
    }
  }
  internal static void MapNunchuk(WiimoteHandle handle, ref WiimoteData data, ref WiimoteDeviceInfo info, WiimoteLib.ExtensionType extensionType) {
    // Requires both the Extension flag and a Nunchuk type, so a Nunchuk type reported while
    // Extension is false falls through to the clearing test.
    if (handle.GetState().Extension && WiimoteHandle.IsNunchuk(handle.GetState().ExtensionType)) {
      data.HasNunchuk = true;
      info.HasNunchuk = true;
      data.NunchukButtonC = handle.GetState().NunchukState.C;
      data.NunchukButtonZ = handle.GetState().NunchukState.Z;
      data.NunchukAccelX = handle.GetState().NunchukState.AccelState.Values.X;
      data.NunchukAccelY = handle.GetState().NunchukState.AccelState.Values.Y;
      data.NunchukAccelZ = handle.GetState().NunchukState.AccelState.Values.Z;
      // Stick axes are doubled, so a joystick X of -0.3 is stored as -0.6.
      data.NunchukStickX = handle.GetState().NunchukState.Joystick.X * 2f;
      data.NunchukStickY = handle.GetState().NunchukState.Joystick.Y * 2f;
      return;
    }
    if (!WiimoteHandle.IsNunchuk(extensionType)) {
      data.HasNunchuk = false;
      info.HasNunchuk = false;
      data.NunchukButtonC = false;
      data.NunchukButtonZ = false;
      data.NunchukAccelX = 0f;
      data.NunchukAccelY = 0f;
      data.NunchukAccelZ = 0f;
      data.NunchukStickX = 0f;
      data.NunchukStickY = 0f;
    }
  }
  internal static void MapMotionPlus(WiimoteHandle handle, ref WiimoteData data, ref WiimoteDeviceInfo info, WiimoteLib.ExtensionType extensionType) {
    if (WiimoteHandle.IsMotionPlus(handle.GetState().ExtensionType)) {
      data.MotionPlusActive = true;
      info.MotionPlusActive = true;
      data.MotionPlusIsCalibrating = handle.IsMotionPlusCalibrating();
      return;
    }
    // Unlike the other mappers, this test repeats the handle check instead of using extensionType.
    // It is therefore always true when reached, and these flags are cleared whenever the handle
    // reports another type.
    if (!WiimoteHandle.IsMotionPlus(handle.GetState().ExtensionType)) {
      data.MotionPlusActive = false;
      info.MotionPlusActive = false;
      data.MotionPlusIsCalibrating = false;
    }
  }
  internal static void MapBalanceBoard(WiimoteHandle handle, ref WiimoteData data, ref WiimoteDeviceInfo info, WiimoteLib.ExtensionType extensionType) {
    if (handle.GetState().Extension && WiimoteHandle.IsBalanceBoard(handle.GetState().ExtensionType)) {
      data.HasBalanceBoard = true;
      info.HasBalanceBoard = true;
      // Center of gravity is reported only above 10 kg: at exactly 10 kg or less both axes are 0,
      // while BalanceBoardKg still holds the measured weight.
      if (handle.GetState().BalanceBoardState.WeightKg > 10f) {
        data.BalanceBoardCenterOfGravityX = handle.GetState().BalanceBoardState.CenterOfGravity.X;
        data.BalanceBoardCenterOfGravityY = handle.GetState().BalanceBoardState.CenterOfGravity.Y;
      } else {
        data.BalanceBoardCenterOfGravityX = 0f;
        data.BalanceBoardCenterOfGravityY = 0f;
      }
      data.BalanceBoardCalibrating = handle.IsBalanceBoardCalibrating();
      data.BalanceBoardKg = handle.GetState().BalanceBoardState.WeightKg;
      data.BalanceBoardKgTopLeftKg = handle.GetState().BalanceBoardState.SensorValuesKg.TopLeft;
      data.BalanceBoardKgTopRightKg = handle.GetState().BalanceBoardState.SensorValuesKg.TopRight;
      data.BalanceBoardKgBottomLeftKg = handle.GetState().BalanceBoardState.SensorValuesKg.BottomLeft;
      data.BalanceBoardKgBottomRightKg = handle.GetState().BalanceBoardState.SensorValuesKg.BottomRight;
      // The board's A button and first LED go into both the board fields and the shared Wiimote
      // fields. MapState runs MapButtons after this, so WiimoteButtonA is overwritten there when
      // includeButtons is set and the Wiimote check passes.
      data.BalanceBoardButton = handle.GetState().ButtonState.A;
      data.WiimoteButtonA = handle.GetState().ButtonState.A;
      data.BalanceBoardLed = handle.GetState().LEDState.LED1;
      data.WiimoteLed1 = handle.GetState().LEDState.LED1;
      return;
    }
    // The clearing path resets the board fields but leaves WiimoteButtonA and WiimoteLed1 as they
    // were last written.
    if (!WiimoteHandle.IsBalanceBoard(extensionType)) {
      data.HasBalanceBoard = false;
      info.HasBalanceBoard = false;
      data.BalanceBoardCalibrating = false;
      data.BalanceBoardCenterOfGravityX = 0f;
      data.BalanceBoardCenterOfGravityY = 0f;
      data.BalanceBoardKg = 0f;
      data.BalanceBoardKgTopLeftKg = 0f;
      data.BalanceBoardKgTopRightKg = 0f;
      data.BalanceBoardKgBottomLeftKg = 0f;
      data.BalanceBoardKgBottomRightKg = 0f;
      data.BalanceBoardButton = false;
      data.BalanceBoardLed = false;
    }
  }
  internal static void MapAccelerometer(WiimoteHandle handle, ref WiimoteData data, ref WiimoteDeviceInfo info, WiimoteLib.ExtensionType extensionType) {
    // The accelerometer has no Has flag of its own, so after a clear readers see only zeros.
    if (WiimoteHandle.IsWiimote(handle.GetState().ExtensionType)) {
      data.WiimoteAccelX = handle.GetState().AccelState.Values.X;
      data.WiimoteAccelY = handle.GetState().AccelState.Values.Y;
      data.WiimoteAccelZ = handle.GetState().AccelState.Values.Z;
      return;
    }
    if (!WiimoteHandle.IsWiimote(extensionType)) {
      data.WiimoteAccelX = 0f;
      data.WiimoteAccelY = 0f;
      data.WiimoteAccelZ = 0f;
    }
  }
  internal static void MapInfraredSensors(WiimoteHandle handle, ref WiimoteData data, ref WiimoteDeviceInfo info, WiimoteLib.ExtensionType extensionType) {
    if (WiimoteHandle.IsWiimote(handle.GetState().ExtensionType)) {
      // Sensors come from IRSensors indexes 0 to 3 into four fixed fields, so the array must hold
      // at least four entries.
      CopyIRSensor(ref data.WiimoteIRSensor1, handle.GetState().IRState.IRSensors[0]);
      CopyIRSensor(ref data.WiimoteIRSensor2, handle.GetState().IRState.IRSensors[1]);
      CopyIRSensor(ref data.WiimoteIRSensor3, handle.GetState().IRState.IRSensors[2]);
      CopyIRSensor(ref data.WiimoteIRSensor4, handle.GetState().IRState.IRSensors[3]);
      return;
    }
    if (!WiimoteHandle.IsWiimote(extensionType)) {
      ResetIRSensor(ref data.WiimoteIRSensor1);
      ResetIRSensor(ref data.WiimoteIRSensor2);
      ResetIRSensor(ref data.WiimoteIRSensor3);
      ResetIRSensor(ref data.WiimoteIRSensor4);
    }
  }
  /// <summary>
  /// Marks a sensor as not found and zeroes its location and size.
  /// </summary>
  internal static void ResetIRSensor(ref IRSensor sensor) {
    sensor.Found = false;
    sensor.Location.X = 0f;
    sensor.Location.Y = 0f;
    sensor.Size = 0;
  }
  internal static void CopyIRSensor(ref IRSensor target, WiimoteLib.IRSensor source) {
    target.Found = source.Found;
    // The byte cast keeps only the low 8 bits in an unchecked context, so a size of 300 becomes
    // 44.
    target.Size = (byte)source.Size;
    target.Location.X = source.Position.X;
    target.Location.Y = source.Position.Y;
  }
  internal static void MapClassicController(WiimoteHandle handle, ref WiimoteData data, ref WiimoteDeviceInfo info, WiimoteLib.ExtensionType extensionType) {
    // Copies both the digital trigger buttons and the analog trigger values; the sticks are
    // doubled as for the Nunchuk.
    if (handle.GetState().Extension && WiimoteHandle.IsClassicController(handle.GetState().ExtensionType)) {
      data.HasClassicController = true;
      info.HasClassicController = true;
      data.ClassicControllerButtonA = handle.GetState().ClassicControllerState.ButtonState.A;
      data.ClassicControllerButtonB = handle.GetState().ClassicControllerState.ButtonState.B;
      data.ClassicControllerButtonX = handle.GetState().ClassicControllerState.ButtonState.X;
      data.ClassicControllerButtonY = handle.GetState().ClassicControllerState.ButtonState.Y;
      data.ClassicControllerDPadUp = handle.GetState().ClassicControllerState.ButtonState.Up;
      data.ClassicControllerDPadDown = handle.GetState().ClassicControllerState.ButtonState.Down;
      data.ClassicControllerDPadLeft = handle.GetState().ClassicControllerState.ButtonState.Left;
      data.ClassicControllerDPadRight = handle.GetState().ClassicControllerState.ButtonState.Right;
      data.ClassicControllerButtonMinus = handle.GetState().ClassicControllerState.ButtonState.Minus;
      data.ClassicControllerButtonPlus = handle.GetState().ClassicControllerState.ButtonState.Plus;
      data.ClassicControllerButtonHome = handle.GetState().ClassicControllerState.ButtonState.Home;
      data.ClassicControllerButtonZl = handle.GetState().ClassicControllerState.ButtonState.ZL;
      data.ClassicControllerButtonZr = handle.GetState().ClassicControllerState.ButtonState.ZR;
      data.ClassicControllerButtonL = handle.GetState().ClassicControllerState.ButtonState.TriggerL;
      data.ClassicControllerButtonR = handle.GetState().ClassicControllerState.ButtonState.TriggerR;
      data.ClassicControllerL = handle.GetState().ClassicControllerState.TriggerL;
      data.ClassicControllerR = handle.GetState().ClassicControllerState.TriggerR;
      data.ClassicControllerLeftStickY = handle.GetState().ClassicControllerState.JoystickL.Y * 2f;
      data.ClassicControllerLeftStickX = handle.GetState().ClassicControllerState.JoystickL.X * 2f;
      data.ClassicControllerRightStickY = handle.GetState().ClassicControllerState.JoystickR.Y * 2f;
      data.ClassicControllerRightStickX = handle.GetState().ClassicControllerState.JoystickR.X * 2f;
      return;
    }
    // Same rule as the other mappers: the fields are zeroed only when extensionType is not a
    // Classic Controller type.
    if (!WiimoteHandle.IsClassicController(extensionType)) {
      data.HasClassicController = false;
      info.HasClassicController = false;
      data.ClassicControllerButtonA = false;
      data.ClassicControllerButtonB = false;
      data.ClassicControllerButtonX = false;
      data.ClassicControllerButtonY = false;
      data.ClassicControllerDPadUp = false;
      data.ClassicControllerDPadDown = false;
      data.ClassicControllerDPadLeft = false;
      data.ClassicControllerDPadRight = false;
      data.ClassicControllerButtonMinus = false;
      data.ClassicControllerButtonPlus = false;
      data.ClassicControllerButtonHome = false;
      data.ClassicControllerButtonZl = false;
      data.ClassicControllerButtonZr = false;
      data.ClassicControllerButtonL = false;
      data.ClassicControllerButtonR = false;
      data.ClassicControllerL = 0f;
      data.ClassicControllerR = 0f;
      data.ClassicControllerLeftStickY = 0f;
      data.ClassicControllerLeftStickX = 0f;
      data.ClassicControllerRightStickY = 0f;
      data.ClassicControllerRightStickX = 0f;
    }
  }
  /// <summary>
  /// A null handle leaves both records untouched. Order matters for shared fields: MapDeviceStatus
  /// may clear WiimoteLed1 before MapBalanceBoard sets it from the board, and MapButtons runs last.
  /// </summary>
  internal static void MapState(WiimoteHandle handle, ref WiimoteData data, ref WiimoteDeviceInfo info, WiimoteLib.ExtensionType extensionType, bool includeButtons) {
    if (handle != null) {
      MapDeviceStatus(handle, ref data, ref info, extensionType);
      MapAccelerometer(handle, ref data, ref info, extensionType);
      MapInfraredSensors(handle, ref data, ref info, extensionType);
      MapNunchuk(handle, ref data, ref info, extensionType);
      MapClassicController(handle, ref data, ref info, extensionType);
      MapBalanceBoard(handle, ref data, ref info, extensionType);
      MapMotionPlus(handle, ref data, ref info, extensionType);
      // With includeButtons false, the Wiimote button fields keep their earlier values, apart from
      // what MapBalanceBoard writes.
      if (includeButtons) {
        MapButtons(handle, handle.GetState().ButtonState, ref data, ref info, extensionType);
      }
    }
  }
  /// <summary>
  /// Passes UnknownExtension as the expected type, so each clearing test depends on what the
  /// WiimoteHandle checks return for that value.
  /// </summary>
  internal static void MapStateWithoutExtension(WiimoteHandle handle, ref WiimoteData data, ref WiimoteDeviceInfo info, bool includeButtons) {
    MapState(handle, ref data, ref info, WiimoteLib.ExtensionType.UnknownExtension, includeButtons);
  }
  /// <summary>
  /// Marks the pointer position and rotation as absent with NaN. NaN compares unequal to every
  /// value, itself included, so readers must test with float.IsNaN. The Motion Plus angles and
  /// pointer are zeroed, and info is not changed.
  /// </summary>
  internal static void ResetPointerState(ref WiimoteData data, ref WiimoteDeviceInfo info) {
    data.WiimotePointerX = float.NaN;
    data.WiimotePointerY = float.NaN;
    data.WiimotePointerRotation = float.NaN;
    data.MotionPlusCalibrating = CalibratingType.NotCalibrating;
    data.MotionPlusRoll = 0f;
    data.MotionPlusPitch = 0f;
    data.MotionPlusYaw = 0f;
    data.MotionPlusPointerX = 0f;
    data.MotionPlusPointerY = 0f;
    data.MotionPlusPointerZ = 0f;
  }
}
