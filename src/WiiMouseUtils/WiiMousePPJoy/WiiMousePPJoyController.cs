/*
 * Connects one Wiimote to joystick destinations typed by
 * PPJoyInterface.MappingDestinationTypeEnum. Each device report becomes named levels and pressed
 * states in the encoder of a MapperSettings object, and ControlBinding entries plus a user script
 * route those values onward. OnWiimoteState drives the flow in a fixed order. It first syncs the
 * Motion Plus flag and feeds the report to a PreviewOverlayLayer. Then, while MappingRegistry
 * grants the mapping lock, it runs the Apply methods and records the extension type that the next
 * report is compared against. Core Wiimote buttons arrive separately, through a change-only
 * handler registered in the constructor, and the settings accessors map onto the overlay layer,
 * the encoder and the script mapper.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using WiimoteLib;
using WiiMouseUtils.WiiMousePPJoy;
using WiiMouseUtils.Processing;
using System.Runtime.CompilerServices;
using Math3D;
using PointF = System.Drawing.PointF;
using ButtonState = WiimoteLib.ButtonState;

namespace WiiMouseUtils.WiiMousePPJoy
{
    /// <summary>
    /// Holds the state for one device: joystick id, mappings, script mapper and input processor. It
    /// registers with MappingRegistry twice, its mappings in the constructor and itself in
    /// CreateScriptMapper, and the finalizer undoes both.
    /// </summary>
    internal sealed class WiiMousePPJoyController : WiiMouseBaseController, IWiiMouseDevice
    {
        /// <summary>
        /// Lists every input this controller can feed into the encoder. ProfileEntry marks on/off
        /// buttons, and AxisMappingAttribute and SensorMappingAttribute mark continuous values
        /// whose two floats give a span with the low value first, such as -0.5 to 0.5 for sticks or
        /// 0 to 160 for weights. The leading attribute number is a separate sequence: across all
        /// sixty members it takes each value from 0 to 59 exactly once, in an order unrelated to
        /// the enum values, so a new member needs a number not already used.
        /// </summary>
        internal enum MappingInputs
        {
            /// <summary>
            /// Members without an explicit value count up from A = 0, so Right is 10 and
            /// BalanceBoardBottomRightWeight is 46. MappingInputExtensions.GetMappingLabel turns a
            /// member into the key used to index the encoder.
            /// </summary>
            [ProfileEntry(2, "A", "The A Button")]
            A,
            [ProfileEntry(3, "B", "The B Button")]
            B,
            [ProfileEntry(4, "1", "The 1 Button")]
            One,
            [ProfileEntry(5, "2", "The 2 Button")]
            Two,
            [ProfileEntry(6, "Minus", "The - Button")]
            Minus,
            [ProfileEntry(7, "Plus", "The + Button")]
            Plus,
            [ProfileEntry(8, "Home", "The Home Button")]
            Home,
            [ProfileEntry(9, "Up", "The + Pad Up Button (Left when held sideways)")]
            Up,
            [ProfileEntry(10, "Down", "The + Pad Down Button (Right when held sideways)")]
            Down,
            [ProfileEntry(11, "Left", "The + Pad Left Button (Down when held sideways)")]
            Left,
            [ProfileEntry(12, "Right", "The + Pad Right Button (Up when held sideways)")]
            Right,
            [AxisMappingAttribute(13, "Tip Forward or Backward", 
                -1F, 1F, "Tip Wiimote forward or backward (back or forward when held sideways)")]
            TipForwardorBackward,
            [AxisMappingAttribute(14, "Tip Left or Right", 
                -1F, 1F, "Tip Wiimote left or right (left or right when held sideways)")]
            TipLeftorRight,
            [ProfileEntry(19, "C", "The Nunchuck C Button")]
            NunchuckC,
            [ProfileEntry(20, "Z", "The Nunchuck Z Button")]
            NunchuckZ,
            [AxisMappingAttribute(21, "Nunchuck Joystick Y", 
                -0.5F, 0.5F, "Nunchuck joystick up and down")]
            NunchuckJoystickY,
            [AxisMappingAttribute(22, "Nunchuck Joystick X", 
                -0.5F, 0.5F, "Nunchuck joystick left and right")]
            NunchuckJoystickX,
            [AxisMappingAttribute(23, "Tip Nunchuck Forward or Backward",
                -1F, 1F, "Tip Nunchuck forward or backward")]
            TipNunchuckForwardorBackward,
            [AxisMappingAttribute(24, "Tip Nunchuck Left or Right", 
                -1F, 1F, "Tip Nunchuck left or right")]
            TipNunchuckLeftorRight,
            [ProfileEntry(26, "Classic A Button", "The Classic Controller A Button")]
            ClassicA,
            [ProfileEntry(27, "Classic B Button", "The Classic Controller B Button")]
            ClassicB,
            [ProfileEntry(28, "Classic X Button", "The Classic Controller X Button")]
            ClassicX,
            [ProfileEntry(29, "Classic Y Button", "The Classic Controller Y Button")]
            ClassicY,
            [ProfileEntry(33, "Classic Up", "The Classic Controller Up Button")]
            ClassicUp,
            [ProfileEntry(34, "Classic Down", "The Classic Controller Down Button")]
            ClassicDown,
            [ProfileEntry(35, "Classic Left", "The Classic Controller Left Button")]
            ClassicLeft,
            [ProfileEntry(36, "Classic Right", "The Classic Controller Right Button")]
            ClassicRight,
            [ProfileEntry(30, "Classic Minus", "The Classic Controller Minus Button")]
            ClassicMinus,
            [ProfileEntry(31, "Classic Plus", "The Classic Controller Plus Button")]
            ClassicPlus,
            [ProfileEntry(32, "Classic Home", "The Classic Controller Home Button")]
            ClassicHome,
            [ProfileEntry(39, "Classic ZL", "The Classic Controller ZL Button")]
            ClassicZL,
            [ProfileEntry(40, "Classic ZR", "The Classic Controller ZR Button")]
            ClassicZR,
            [ProfileEntry(37, "Classic L Trigger", "The Classic Controller L Trigger")]
            ClassicLTrigger,
            [ProfileEntry(38, "Classic R Trigger", "The Classic Controller R Trigger")]
            ClassicRTrigger,
            [AxisMappingAttribute(45, "Classic L Trigger Axis",
                0F, 1F, "Classic Controller Left Trigger")]
            ClassicLTriggerAxis,
            [AxisMappingAttribute(46, "Classic R Trigger Axis",
                0F, 1F, "Classic Controller Right Trigger")]
            ClassicRTriggerAxis,
            [AxisMappingAttribute(42, "Classic Left Stick Y", 
                -0.5F, 0.5F, "Classic Controller Left Joystick up and down")]
            ClassicLeftStickY,
            [AxisMappingAttribute(41, "Classic Left Stick X", 
                -0.5F, 0.5F, "Classic Controller Left Joystick left and right")]
            ClassicLeftStickX,
            [AxisMappingAttribute(44, "Classic Right Stick Y", 
                -0.5F, 0.5F, "Classic Controller Right Joystick up and down")]
            ClassicRightStickY,
            [AxisMappingAttribute(43, "Classic Right Stick X", 
                -0.5F, 0.5F, "Classic Controller Right Joystick left and right")]
            ClassicRightStickX,
            [AxisMappingAttribute(48, "Balance Left and Right", 
                -21.5F, 21.5F, "Balance Board Left Right lean")]
            BalanceBoardLeftRight,
            [AxisMappingAttribute(47, "Balance Forward or Backward", 
                -12F, 12F, "Balance Board Forward Backward lean")]
            BalanceBoardForwardBack,
            [AxisMappingAttribute(49, "Balance Board Weight", 
                0F, 160F, "Balance Board overall weight (kgs)")]
            BalanceBoardWeight,
            [AxisMappingAttribute(50, "Balance Board Top Lt", 
                0F, 160F, "Balance Board Top Left weight (kgs)")]
            BalanceBoardTopLeftWeight,
            [AxisMappingAttribute(51, "Balance Board Top Rt", 
                0F, 160F, "Balance Board Top Right weight (kgs)")]
            BalanceBoardTopRightWeight,
            [AxisMappingAttribute(52, "Balance Board Btm Lt", 
                0F, 160F, "Balance Board Bottom Left weight (kgs)")]
            BalanceBoardBottomLeftWeight,
            [AxisMappingAttribute(53, "Balance Board Btm Rt", 
                0F, 160F, "Balance Board Bottom Right weight (kgs)")]
            BalanceBoardBottomRightWeight,
            /// <summary>
            /// The explicit 47 equals the value that implicit counting gives after
            /// BalanceBoardBottomRightWeight (46), so the enum values stay contiguous from 0 to 59.
            /// Inserting a member above this line would collide with or shift the values that
            /// follow it.
            /// </summary>
            [SensorMappingAttribute(16, "Pointer X Coordinate", -1F, 1F, "Wiimote pointer horizontal position")]
            PointerX = 47,
            [SensorMappingAttribute(17, "Pointer Y Coordinate", -1F, 1F, "Wiimote pointer vertical position")]
            PointerY,
            [SensorMappingAttribute(18, "Pointer Rotation", -1F, 1F, "WiiMote pointer rotation from center")]
            PointerRotation,
            [SensorMappingAttribute(0, "Mouse Absolute X", -1F, 1F, "Mouse pointer horizontal position")]
            MouseAbsoluteX,
            [SensorMappingAttribute(1, "Mouse Absolute Y", -1F, 1F, "Mouse pointer vertical position")]
            MouseAbsoluteY,
            [SensorMappingAttribute(54, "Motion Plus Roll angle", 
                -180F, 180F, "Motion Plus Roll angle")]
            MotionPlusRoll,
            [SensorMappingAttribute(55, "Motion Plus Pitch angle", 
                -180F, 180F, "Motion Plus Pitch angle")]
            MotionPlusPitch,
            [SensorMappingAttribute(56, "Motion Plus Yaw angle", 
                -180F, 180F, "Motion Plus Yaw angle")]
            MotionPlusYaw,
            [SensorMappingAttribute(57, "Motion Plus Pointer X", 
                -1F, 1F, "Motion Plus Pointer X")]
            MotionPlusPointerX,
            [SensorMappingAttribute(58, "Motion Plus Pointer Y", 
                -1F, 1F, "Motion Plus Pointer Y")]
            MotionPlusPointerY,
            [SensorMappingAttribute(59, "Motion Plus Pointer Z", 
                -1F, 1F, "Motion Plus Pointer Z")]
            MotionPlusPointerZ,
            /// <summary>
            /// These two accelerometer Z inputs sit at the end of the enum, but their attribute
            /// numbers are 15 and 25, which places them among the Wiimote and Nunchuk entries in
            /// that separate sequence.
            /// </summary>
            [SensorMappingAttribute(15, "Up and Down Motion", 
                -5.4F, 5.4F, "Wiimote Up and Down motion (gravity)")]
            UpDownMotion,
            [SensorMappingAttribute(25, "Nunchuk Up and Down Motion", 
                -5.4F, 5.4F, "Nunchuk Up and Down motion (gravity)")]
            NunchuckUpDownMotion
        }

        #region Settings

        /// <summary>
        /// Keys for the values that ReadSettings and WriteSettings exchange. Both methods use the
        /// same getter and setter pair for each key, so adding a setting means editing both.
        /// </summary>
        enum SettingNames
        {
            DisableMouseWithScrollLock,
            MotionPlusEnable,
            MouseInputScreen,
            Mappings,
            Smoothing,
            JitterStop,
            DeadZone,
            AllowOffScreenMovements,
            OffScreenMode,
            Script
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Snapshot of SerializeSettings taken at the end of the constructor. GetSettingsText
        /// returns this snapshot, not the live settings.
        /// </summary>
        protected string defaultName;
        /// <summary>
        /// The joystick id passed to the constructor; every default ControlBinding targets it.
        /// </summary>
        protected int deviceId;
        /// <summary>
        /// Does the pointer, orientation and smoothing work on each report. ApplyPointer and
        /// ApplyMotionPlus read its results, and several settings accessors store their values in
        /// it rather than in this class.
        /// </summary>
        protected PreviewOverlayLayer inputProcessor = new PreviewOverlayLayer();
        /// <summary>
        /// When true, each report that obtains the mapping lock resyncs pointer emulation with the
        /// Scroll Lock toggle.
        /// </summary>
        protected bool scrollLockDisabled;
        /// <summary>
        /// Extension type seen in the last report that got the mapping lock, or None when no
        /// extension was attached. The Apply methods compare it with the current report so they can
        /// zero an extension's inputs once after it disappears.
        /// </summary>
        protected ExtensionType extensionType = ExtensionType.None;
        /// <summary>
        /// Starts at -2 and is only stored, returned and persisted by this class.
        /// </summary>
        protected int mouseInputScreen = -2;

        /// <summary>
        /// OnWiimoteState and OnAccelReport overwrite this from the Wiimote's Motion Plus type, so
        /// between settings changes it follows the device.
        /// </summary>
        protected bool motionPlusEnabled = true;
        /// <summary>
        /// Created in CreateScriptMapper around this controller and the shared mappings. It runs
        /// the user script through the before and after hooks at the end of the class.
        /// </summary>
        protected WiimoteScriptPPJoyMapper scriptMapper;
        /// <summary>
        /// Script runtime errors collected by OnScriptError, trimmed so the list holds at most 129
        /// entries, and cleared by SetScript when a new source is set.
        /// </summary>
        protected List<WiimoteScriptPPJoyMapper.ErrorDetails> scriptErrors =
            new List<WiimoteScriptPPJoyMapper.ErrorDetails>();
        /// <summary>
        /// Owns the encoder that every Apply method writes to, and the bindings that route encoder
        /// entries to joystick destinations.
        /// </summary>
        protected MapperSettings mappings = new MapperSettings();

        #endregion

        #region Events

        /// <summary>
        /// Backing delegate for the state-changed notification. Subscribing and unsubscribing go
        /// through methods that lock on this instance.
        /// </summary>
        private EventHandler<EventArgs> stateChanged;

        #endregion

        /// <summary>
        /// Construction order matters. Input labels are registered in the encoder before default
        /// destinations are attached to them. The Wiimote is wired only after the mappings are
        /// ready, and the settings snapshot is taken last so it reflects the fully set-up
        /// controller. The sink control is what base report handling is marshalled through with
        /// BeginInvoke.
        /// </summary>
        internal WiiMousePPJoyController(WiimoteHandle source, Control sink, int joystickId, int prefix)
            : base(prefix)
        {
            // Registered first, before SetWiimote starts report handling that calls
            // TryLockMappings with this same object.
            MappingRegistry.RegisterMappings(mappings);
            controllerId = prefix;
            deviceId = joystickId;
            // Handles only the eleven core Wiimote buttons, and only those whose changed flag is
            // set, so a button still held in later reports is not rewritten. Nunchuk and Classic
            // buttons are instead written in full by the Apply methods on every report.
            inputProcessor.AddButtonChangedHandler(new WiimoteButtonWatcher.ButtonChangedHandler(
                (ButtonState changed, ButtonState state) =>
                {
                    // Each block copies the new state of one button to the encoder entry for the
                    // matching MappingInputs member. For example, pressing A gives changed.A and
                    // state.A both true, so the A entry is set pressed; releasing it gives
                    // changed.A true and state.A false.
                    if (changed.A)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.A)].SetPressed(state.A);
                    }
                    if (changed.B)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.B)].SetPressed(state.B);
                    }
                    if (changed.One)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.One)].SetPressed(state.One);
                    }
                    if (changed.Two)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Two)].SetPressed(state.Two);
                    }
                    if (changed.Minus)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Minus)].SetPressed(state.Minus);
                    }
                    if (changed.Plus)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Plus)].SetPressed(state.Plus);
                    }
                    if (changed.Home)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Home)].SetPressed(state.Home);
                    }
                    if (changed.Up)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Up)].SetPressed(state.Up);
                    }
                    if (changed.Down)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Down)].SetPressed(state.Down);
                    }
                    if (changed.Left)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Left)].SetPressed(state.Left);
                    }
                    if (changed.Right)
                    {
                        mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Right)].SetPressed(state.Right);
                    }
                }));

            // Stored before SetWiimote so that report handling started by that call can marshal
            // through it.
            syncControl = sink;

            // BindMappingInputs must come before MapDefaultDestinations, which looks up entries by
            // the labels it registers. LoadMappings resets the mapping list to the registry
            // defaults in between. RefreshMappings adds the default slot once the destinations
            // exist.
            BindMappingInputs();
            LoadMappings();
            MapDefaultDestinations();
            RefreshMappings();
            // Subscribes to the device's report and extension events; from here on OnWiimoteState
            // and OnAccelReport can start running.
            SetWiimote(source);
            // The script mapper is built around the same MapperSettings instance, so it is created
            // only after the mappings are complete.
            CreateScriptMapper();

            // Taken after all setup so the snapshot includes the default destinations and the
            // script state.
            defaultName = SerializeSettings();
        }

        /// <summary>
        /// Synchronized locks on this instance, the same monitor that OnScriptError takes, so
        /// subscription changes never interleave with error recording.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void AddStateChanged(EventHandler<EventArgs> handler)
        {
            stateChanged += handler;
        }

        /// <summary>
        /// Uses the same instance lock as AddStateChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void RemoveStateChanged(EventHandler<EventArgs> handler)
        {
            stateChanged -= handler;
        }

        /// <summary>
        /// Runs on the finalizer thread when the controller is collected, and removes both
        /// MappingRegistry registrations made during construction. Nothing else in this class
        /// unregisters them.
        /// </summary>
        ~WiiMousePPJoyController()
        {
            MappingRegistry.UnregisterController(this);
            MappingRegistry.UnregisterMappings(mappings);
        }

        /// <summary>
        /// Pointer emulation is enabled exactly when InputSimulator reports Scroll Lock toggled on;
        /// with Scroll Lock lit, emulation is on, and with it off, emulation is off.
        /// </summary>
        protected void SendScrollLockToggle()
        {
            PointerController.SetEmulationEnabled(InputSimulator.IsKeyToggled(InputSimulator.VirtualKey2.SCROLL));
        }

        /// <summary>
        /// Besides building the mapper, registers this controller with MappingRegistry, which the
        /// finalizer reverses.
        /// </summary>
        protected void CreateScriptMapper()
        {
            scriptMapper = new WiimoteScriptPPJoyMapper(this, mappings);
            // Runtime errors raised by the script are routed to OnScriptError, which stores them
            // and notifies subscribers.
            scriptMapper.AddRuntimeErrorHandler(new WiimoteScriptPPJoyMapper.RuntimeErrorHandler(OnScriptError));
            MappingRegistry.RegisterController(this);
        }

        /// <summary>
        /// Attaches one ControlBinding per input to joystick deviceId, digital destinations for
        /// buttons and analog ones for axes. Several inputs share an index. Wiimote A through Home
        /// and Classic A, B, X, Y, Minus, Plus and Home all use digital 0 to 6. Nunchuk C and Z
        /// share digital 7 and 8 with the Classic L and R triggers.
        /// </summary>
        protected void MapDefaultDestinations()
        {
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.A)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 0, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.B)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 1, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.One)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 2, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Two)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 3, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Minus)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 4, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Plus)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 5, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Home)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 6, false));
            // The Wiimote pad goes to digital 18, 19, 17 and 16 for Up, Down, Left and Right. The
            // Classic pad below uses 16, 17, 18 and 19 in that same order, so one index carries a
            // different direction for each controller.
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Up)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 18, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Down)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 19, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Left)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 17, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.Right)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 16, false));
            // Analog 0 takes the Wiimote left-right tilt and analog 1 the forward-back tilt. The
            // fourth constructor argument is true for these tilt axes, the Nunchuk tilt, the
            // Classic right stick and the two trigger axes, and false for every other default.
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipForwardorBackward)].GetSamples().Add(new ControlBinding(deviceId, 
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 1, true));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipLeftorRight)].GetSamples().Add(new ControlBinding(deviceId, 
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 0, true));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckC)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 7, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckZ)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 8, false));
            // Nunchuk joystick X and Y use analog 2 and 3, the same indices as the Classic left
            // stick below.
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckJoystickY)].GetSamples().Add(new ControlBinding(deviceId, 
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 3, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckJoystickX)].GetSamples().Add(new ControlBinding(deviceId, 
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 2, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipNunchuckForwardorBackward)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 5, true));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipNunchuckLeftorRight)].GetSamples().Add(new ControlBinding(deviceId, 
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 4, true));

            // Classic buttons reuse the digital indices of the Wiimote and Nunchuk buttons. ZL and
            // ZR, on 9 and 10, are the only digital indices here that nothing else uses.
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicA)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 0, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicB)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 1, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicX)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 2, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicY)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 3, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicMinus)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 4, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicPlus)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 5, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicHome)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 6, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLTrigger)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 7, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRTrigger)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 8, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicZL)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 9, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicZR)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 10, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicUp)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 16, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicDown)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 17, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLeft)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 18, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRight)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Digital, 19, false));
            // The Classic left stick shares analog 2 and 3 with the Nunchuk joystick. The right
            // stick shares 4 and 5 with the Nunchuk tilt.
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLeftStickY)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 3, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLeftStickX)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 2, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRightStickY)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 5, true));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRightStickX)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 4, true));
            // The trigger axes take analog 6 and 7; analog 6 is also the Balance Board's total
            // weight below.
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLTriggerAxis)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 6, true));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRTriggerAxis)].GetSamples().Add(new ControlBinding(deviceId,
                PPJoyInterface.MappingDestinationTypeEnum.Analog, 7, true));

            // Balance Board lean reuses analog 0 and 1 from the Wiimote tilt, and the four corner
            // weights fill analog 2 to 5.
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardForwardBack)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 1, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardLeftRight)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 0, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardWeight)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 6, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardTopLeftWeight)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 2, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardTopRightWeight)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 3, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardBottomLeftWeight)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 4, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardBottomRightWeight)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 5, false));

            // Motion Plus roll, pitch, yaw and pointer X, Y and Z take analog 8 to 13, which no
            // other default uses.
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusRoll)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 8, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPitch)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 9, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusYaw)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 10, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPointerX)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 11, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPointerY)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 12, false));
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPointerZ)].GetSamples().Add(new ControlBinding(
                deviceId, PPJoyInterface.MappingDestinationTypeEnum.Analog, 13, false));
        }

        /// <summary>
        /// Replaces the whole list with MappingRegistry's defaults, so anything already in mappings
        /// is discarded.
        /// </summary>
        protected void LoadMappings()
        {
            mappings.Clear();
            mappings.AddRange(MappingRegistry.CreateDefaultMappings());
        }

        /// <summary>
        /// Called after the default destinations are attached, and again after every
        /// SetMappingsText load.
        /// </summary>
        protected void RefreshMappings()
        {
            mappings.AddDefaultSlot();
        }

        /// <summary>
        /// Registers every MappingInputs member with the encoder, so later lookups through
        /// GetMappingLabel find an entry.
        /// </summary>
        protected void BindMappingInputs()
        {
            EnumRegistry<MappingInputs>.RegisterAll(mappings.GetEncoder());
        }

        /// <summary>
        /// Passes the current error list so the editor can show the runtime errors collected so
        /// far, and returns whatever the editor returns.
        /// </summary>
        internal string OpenScriptDialog(IWin32Window owner, string script)
        {
            return scriptMapper.ShowEditor(owner, script, GetScriptErrors());
        }

        /// <summary>
        /// Each of the three offset setters passes its value straight to one rotation call on the
        /// input processor, with no clamping or conversion in this class.
        /// </summary>
        internal void SetPitchOffset(float value)
        {
            inputProcessor.RotateRoll(value);
        }

        internal void SetRollOffset(float value)
        {
            inputProcessor.RotatePitch(value);
        }

        internal void SetYawOffset(float value)
        {
            inputProcessor.RotateYaw(value);
        }

        /// <summary>
        /// The three reset methods only delegate to the input processor and change no state in this
        /// class.
        /// </summary>
        internal void ResetOrientation()
        {
            inputProcessor.ResetAndFlip();
        }

        internal void ResetPointer()
        {
            inputProcessor.ResetAndFlipSideways();
        }

        internal void ResetSmoothing()
        {
            inputProcessor.ResetOrientation();
        }

        internal ExtensionType GetExtensionType()
        {
            return extensionType;
        }

        internal override WiimoteHandle GetWiimote()
        {
            return base.GetWiimote();
        }

        /// <summary>
        /// Moves the event subscriptions from the old handle to the new one. Handlers are removed
        /// from the previous Wiimote before base.SetWiimote replaces the field, then added to the
        /// new one. Removal works through delegate equality: a new delegate for the same method on
        /// this instance compares equal to the one added earlier. Passing null just detaches.
        /// </summary>
        internal override void SetWiimote(WiimoteHandle value)
        {
            if (wiimote != null)
            {
                wiimote.RemoveStateChanged(new EventHandler<WiimoteReportArgs>(OnWiimoteState));
                wiimote.RemoveExtensionHandler(new EventHandler<ExtensionEventArgs>(OnAccelReport));
                WaitCursorManager.Unregister(this);
            }

            // Replaces the wiimote field that the checks before and after this line read.
            base.SetWiimote(value);

            if (wiimote != null)
            {
                // Registered with WaitCursorManager before the handlers are attached, mirroring
                // the unregister step above.
                WaitCursorManager.Register(this);
                wiimote.AddStateChanged(new EventHandler<WiimoteReportArgs>(OnWiimoteState));
                wiimote.AddExtensionHandler(new EventHandler<ExtensionEventArgs>(OnAccelReport));
            }
        }

        /// <summary>
        /// The input processor also serves as the render object returned to callers that ask for
        /// the extension view.
        /// </summary>
        internal override ControllerRenderBase GetExtensionController()
        {
            return inputProcessor;
        }

        internal int GetDeviceId()
        {
            return deviceId;
        }

        /// <summary>
        /// Calls every subscriber synchronously on the caller's thread with a new EventArgs, and
        /// does nothing when none are attached.
        /// </summary>
        protected void RaiseStateChanged()
        {
            if (stateChanged != null)
            {
                stateChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Records a script runtime error under the instance lock, and notifies subscribers while
        /// still holding it.
        /// </summary>
        protected void OnScriptError(object sender, WiimoteScriptPPJoyMapper.RuntimeErrorEventArgs args)
        {
            lock (this)
            {
                // Trims from the oldest end before adding. The loop stops at 128 and one entry is
                // then added, so the list tops out at 129. With 129 stored, one is dropped and the
                // new error brings it back to 129.
                while (scriptErrors.Count > 128)
                {
                    scriptErrors.RemoveAt(0);
                }

                scriptErrors.Add(args.Error);
                RaiseStateChanged();
            }
        }

        /// <summary>
        /// Three cases. If this report has a Nunchuk-capable extension, its buttons, stick and tilt
        /// are written. Otherwise, if the previous report's extension was Nunchuk-capable, every
        /// Nunchuk input is reset once. Otherwise nothing is written, so inputs from a removed
        /// extension are not rewritten on every report.
        /// </summary>
        protected void ApplyNunchuk(WiimoteState wiimoteState)
        {
            if (wiimoteState.Extension && WiimoteHandle.SupportsWiimotePlusNunchuk(wiimoteState.ExtensionType))
            {
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckC)].SetPressed(wiimoteState.NunchukState.C);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckZ)].SetPressed(wiimoteState.NunchukState.Z);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckJoystickX)].SetLevel(wiimoteState.NunchukState.Joystick.X);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckJoystickY)].SetLevel(wiimoteState.NunchukState.Joystick.Y);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipNunchuckForwardorBackward)].SetLevel(
                    wiimoteState.NunchukState.AccelState.Values.Y);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipNunchuckLeftorRight)].SetLevel(
                    wiimoteState.NunchukState.AccelState.Values.X);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckUpDownMotion)].SetLevel(
                    wiimoteState.NunchukState.AccelState.Values.Z);
            }
            else if (WiimoteHandle.SupportsWiimotePlusNunchuk(extensionType))
            {
                // All seven Nunchuk inputs return to rest: the axes go to 0 and C and Z are
                // released.
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckJoystickY)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckJoystickX)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipNunchuckForwardorBackward)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipNunchuckLeftorRight)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckUpDownMotion)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckC)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.NunchuckZ)].SetPressed(false);
            }
        }

        /// <summary>
        /// Chooses on the extension type alone. Roll, pitch and yaw come from the input processor
        /// through MathUtil.NormalizeAngle, and the pointer vector components are passed on
        /// unchanged.
        /// </summary>
        protected void ApplyMotionPlus(WiimoteState wiimoteState)
        {
            if (WiimoteHandle.SupportsMotionPlus(wiimoteState.ExtensionType))
            {
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusRoll)].SetLevel(
                    MathUtil.NormalizeAngle(inputProcessor.GetRoll()));
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPitch)].SetLevel(
                    MathUtil.NormalizeAngle(inputProcessor.GetPitch()));
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusYaw)].SetLevel(
                    MathUtil.NormalizeAngle(inputProcessor.GetYaw()));
                // The vector is read once, so X, Y and Z all come from a single read of the
                // processor's pointer.
                Vector4F pointerVector = inputProcessor.GetPointerVector();
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPointerX)].SetLevel(pointerVector.GetX());
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPointerY)].SetLevel(pointerVector.GetY());
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPointerZ)].SetLevel(pointerVector.GetZ());
            }
            else if (WiimoteHandle.SupportsMotionPlus(extensionType))
            {
                // Runs for one report after Motion Plus support disappears, because extensionType
                // still holds the previous type. The next report sees the updated type and writes
                // nothing.
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusRoll)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPitch)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusYaw)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPointerX)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPointerY)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MotionPlusPointerZ)].SetLevel(0F);
            }
        }

        /// <summary>
        /// Only a report whose extension is the Balance Board writes real values. The reset branch
        /// uses the previous extensionType the same way as the other Apply methods, with the
        /// Nunchuk support test as its condition.
        /// </summary>
        protected void ApplyBalanceBoard(WiimoteState wiimoteState)
        {
            if (wiimoteState.Extension && wiimoteState.ExtensionType == ExtensionType.BalanceBoard)
            {
                // At 10 kg or less, the lean axes are forced to zero while the weights still pass
                // through. For example, 8 kg on the board gives 0 lean, while 70 kg gives the
                // center-of-gravity X and Y.
                if (wiimoteState.BalanceBoardState.WeightKg > 10F)
                {
                    mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardLeftRight)].SetLevel(
                        wiimoteState.BalanceBoardState.CenterOfGravity.X);
                    mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardForwardBack)].SetLevel(
                        wiimoteState.BalanceBoardState.CenterOfGravity.Y);
                }
                else
                {
                    // if its too small then don't activate the center of gravity
                    mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardLeftRight)].SetLevel(0F);
                    mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardForwardBack)].SetLevel(0F);
                }

                // Total and corner weights are written whatever the 10 kg check decided.
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardWeight)].SetLevel(
                    wiimoteState.BalanceBoardState.WeightKg);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardTopLeftWeight)].SetLevel(
                    wiimoteState.BalanceBoardState.SensorValuesKg.TopLeft);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardTopRightWeight)].SetLevel(
                    wiimoteState.BalanceBoardState.SensorValuesKg.TopRight);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardBottomLeftWeight)].SetLevel(
                    wiimoteState.BalanceBoardState.SensorValuesKg.BottomLeft);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardBottomRightWeight)].SetLevel(
                    wiimoteState.BalanceBoardState.SensorValuesKg.BottomRight);
            }
            else if (WiimoteHandle.SupportsWiimotePlusNunchuk(extensionType))
            {
                // Every Balance Board axis and weight goes to 0 in this branch.
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardForwardBack)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardLeftRight)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardWeight)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardTopLeftWeight)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardTopRightWeight)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardBottomLeftWeight)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.BalanceBoardBottomRightWeight)].SetLevel(0F);
            }
        }

        /// <summary>
        /// Written on every report with no extension check: Y to the forward-back tilt, X to the
        /// left-right tilt and Z to the up-down motion input.
        /// </summary>
        protected void ApplyAccelerometer(WiimoteState wiimoteState)
        {
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipForwardorBackward)].SetLevel(
                wiimoteState.AccelState.Values.Y);
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.TipLeftorRight)].SetLevel(
                wiimoteState.AccelState.Values.X);
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.UpDownMotion)].SetLevel(
                wiimoteState.AccelState.Values.Z);
        }

        /// <summary>
        /// Normalizes the system pointer against the base class's screen. When
        /// IsOutsideBounds(screen, 0.05F) is true, both axes read 0 instead of a position.
        /// </summary>
        protected void ApplyMouseAbsolute()
        {
            PointF samplePosition = PointerController.GetNormalizedPosition(screen);
            if (PointerController.IsOutsideBounds(screen, 0.05F))
            {
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MouseAbsoluteX)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MouseAbsoluteY)].SetLevel(0F);
            }
            else
            {
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MouseAbsoluteX)].SetLevel(samplePosition.X);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.MouseAbsoluteY)].SetLevel(samplePosition.Y);
            }
        }

        /// <summary>
        /// Maps the processor's off-screen position with x * 2 - 1, so 0.75 becomes 0.5 and 0
        /// becomes -1. The rotation offset is divided by π, so an offset of π/2 reads 0.5.
        /// </summary>
        protected void ApplyPointer(WiimoteState wiimoteState)
        {
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.PointerX)].SetLevel(inputProcessor.GetOffScreenPosition().X * 2.0F - 1.0F);
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.PointerY)].SetLevel(inputProcessor.GetOffScreenPosition().Y * 2.0F - 1.0F);
            mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.PointerRotation)].SetLevel(inputProcessor.GetOffScreenRotationOffset() / 3.1415927F);
        }

        /// <summary>
        /// Same three-case pattern as ApplyNunchuk, keyed on SupportsClassicWithMotionPlus. Buttons
        /// become pressed states, and the trigger and stick readings go straight to levels.
        /// </summary>
        protected void ApplyClassicController(WiimoteState wiimoteState)
        {
            if (wiimoteState.Extension && WiimoteHandle.SupportsClassicWithMotionPlus(wiimoteState.ExtensionType))
            {
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicA)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.A);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicB)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.B);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicX)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.X);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicY)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.Y);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicUp)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.Up);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicDown)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.Down);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLeft)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.Left);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRight)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.Right);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicMinus)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.Minus);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicPlus)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.Plus);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicHome)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.Home);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicZL)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.ZL);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicZR)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.ZR);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLTrigger)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.TriggerL);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRTrigger)].SetPressed(
                    wiimoteState.ClassicControllerState.ButtonState.TriggerR);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLTriggerAxis)].SetLevel(
                    wiimoteState.ClassicControllerState.TriggerL);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRTriggerAxis)].SetLevel(
                    wiimoteState.ClassicControllerState.TriggerR);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLeftStickY)].SetLevel(
                    wiimoteState.ClassicControllerState.JoystickL.Y);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLeftStickX)].SetLevel(
                    wiimoteState.ClassicControllerState.JoystickL.X);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRightStickY)].SetLevel(
                    wiimoteState.ClassicControllerState.JoystickR.Y);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRightStickX)].SetLevel(
                    wiimoteState.ClassicControllerState.JoystickR.X);
            }
            else if (WiimoteHandle.SupportsClassicWithMotionPlus(extensionType))
            {
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicA)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicB)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicX)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicY)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicUp)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicDown)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLeft)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRight)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicMinus)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicPlus)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicHome)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicZL)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicZR)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLTrigger)].SetPressed(false);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRTrigger)].SetPressed(false);
                // On reset the trigger axes go to 0.5, the middle of their declared 0 to 1 span,
                // while the sticks go to 0.
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLTriggerAxis)].SetLevel(0.5F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRTriggerAxis)].SetLevel(0.5F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLeftStickY)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicLeftStickX)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRightStickY)].SetLevel(0F);
                mappings.GetEncoder()[MappingInputExtensions.GetMappingLabel(MappingInputs.ClassicRightStickX)].SetLevel(0F);
            }
        }

        /// <summary>
        /// Handles every device report. The catch below swallows any exception from this method, so
        /// one bad report neither stops later reports nor reaches the caller. The processor is
        /// updated even when the mapping lock is not obtained. Encoder values, the scroll-lock sync
        /// and extensionType change only under the lock.
        /// </summary>
        protected void OnWiimoteState(object sender, WiimoteReportArgs args)
        {
            try
            {
                // Reads the device's Motion Plus state first, so the rest of this report's
                // processing uses the current flag.
                SetMotionPlusEnabled(GetWiimote().GetMotionPlusType());

                // Must run before the Apply methods, because ApplyPointer and ApplyMotionPlus read
                // what the processor computed from this report.
                inputProcessor.ProcessState(wiimote, args.state);

                // If the lock is not obtained, this report's mapping work is skipped rather than
                // waited for, and the next report tries again.
                if (MappingRegistry.TryLockMappings(mappings))
                {
                    try
                    {
                        // Queues base report handling on the sink control's thread without
                        // waiting, so it may run after this method has returned.
                        syncControl.BeginInvoke(new WiiMouseBaseController.StateChangedHandler(base.OnWiimoteState), this, args);

                        if (scrollLockDisabled)
                        {
                            SendScrollLockToggle();
                        }

                        // process mouse input
                        ApplyMouseAbsolute();
                        // Each Apply method writes its own set of encoder entries, so their order
                        // does not change which entry ends up with which value.
                        ApplyPointer(args.state);
                        ApplyAccelerometer(args.state);
                        ApplyNunchuk(args.state);
                        ApplyClassicController(args.state);
                        ApplyBalanceBoard(args.state);
                        ApplyMotionPlus(args.state);

                        // Updated only after every Apply method has compared against the previous
                        // value. Moving this earlier would stop the reset branches from ever
                        // running.
                        if (args.state.Extension)
                        {
                            extensionType = args.state.ExtensionType;
                        }
                        else
                        {
                            extensionType = ExtensionType.None;
                        }
                    }
                    finally
                    {
                        // Released in finally so an exception in any Apply method does not leave
                        // the mappings locked.
                        MappingRegistry.UnlockMappings(mappings);
                    }
                }
            }
            catch
            {
                // eat all exceptions when processing events to allow the application to proceed despite
                // many errors.  this is done in cases where tons of events are coming in extremely quickly.
                // the most common situation is a failure occurring and then tons of spam in regards to that failure
            }
        }

        /// <summary>
        /// Subscribed as the extension handler. On each connect or disconnect it refreshes the
        /// Motion Plus flag. It requests the IR, extension and accelerometer report while an
        /// extension is attached, and IR with accelerometer otherwise.
        /// </summary>
        protected void OnAccelReport(object sender, ExtensionEventArgs args)
        {
            SetMotionPlusEnabled(GetWiimote().GetMotionPlusType());
            if (args.isConnected)
            {
                GetWiimote().SetReportType(InputReport.IRExtensionAccel, true);
            }
            else
            {
                GetWiimote().SetReportType(InputReport.IRAccel, true);
            }
        }

        /// <summary>
        /// Ties the base class's sensor check to the Motion Plus flag.
        /// </summary>
        protected override bool IsSensorEnabled()
        {
            return IsMotionPlusEnabled();
        }

        internal bool GetScrollLockDisabled()
        {
            return scrollLockDisabled;
        }

        /// <summary>
        /// Acts only on a real change. Turning it on syncs emulation to Scroll Lock at once, and
        /// OnWiimoteState keeps resyncing on each report. Turning it off re-enables emulation
        /// whatever the Scroll Lock state.
        /// </summary>
        internal void SetScrollLockDisabled(bool value)
        {
            if (value != scrollLockDisabled)
            {
                scrollLockDisabled = value;

                if (scrollLockDisabled)
                {
                    SendScrollLockToggle();
                }
                else
                {
                    PointerController.SetEmulationEnabled(true);
                }
            }
        }

        internal bool IsMotionPlusEnabled()
        {
            return motionPlusEnabled;
        }

        /// <summary>
        /// The flag is always stored, but it is pushed to the device only when a handle exists and
        /// reports itself connected.
        /// </summary>
        internal void SetMotionPlusEnabled(bool value)
        {
            motionPlusEnabled = value;

            if (GetWiimote() != null && GetWiimote().IsConnected())
            {
                GetWiimote().SetMotionPlusType(motionPlusEnabled);
            }
        }

        /// <summary>
        /// The display name and file extension below come from StringDecoder at run time, each from
        /// its own fixed integer key.
        /// </summary>
        internal override string GetDisplayName()
        {
            return StringDecoder.Decode(-1375297076);
        }

        internal override string GetFileExtension()
        {
            return StringDecoder.Decode(-1375297058);
        }

        internal MapperSettings GetMappings()
        {
            return mappings;
        }

        /// <summary>
        /// Allow-off-screen is stored as the processor's smoothing-enabled flag, and reading it
        /// returns that flag.
        /// </summary>
        internal bool GetAllowOffScreen()
        {
            return inputProcessor.IsSmoothingEnabled();
        }

        internal void SetAllowOffScreen(bool value)
        {
            inputProcessor.SetSmoothingEnabled(value);
        }

        internal int GetMouseInputScreen()
        {
            return mouseInputScreen;
        }

        internal void SetMouseInputScreen(int value)
        {
            mouseInputScreen = value;
        }

        /// <summary>
        /// Dead zone, jitter stop and smoothing are not kept in this class. The processor holds
        /// them as its scale, smoothing threshold and smoothing divisor.
        /// </summary>
        internal float GetDeadZone()
        {
            return inputProcessor.GetScale();
        }

        internal void SetDeadZone(float value)
        {
            inputProcessor.SetScale(value);
        }

        /// <summary>
        /// Returns the mean of the threshold's X and Y, so a threshold of (2, 4) reads as 3.
        /// SetJitterStop writes the same value to both, so setting 3 reads back as 3.
        /// </summary>
        internal float GetJitterStop()
        {
            System.Drawing.PointF value = inputProcessor.GetSmoothingThreshold();
            return (value.X + inputProcessor.GetSmoothingThreshold().Y) / 2F;
        }

        internal void SetJitterStop(float value)
        {
            inputProcessor.SetSmoothingThreshold(new PointF(value, value));
        }

        internal OffScreenModeType GetOffScreenMode()
        {
            return inputProcessor.GetOffScreenMode();
        }

        /// <summary>
        /// Passed straight through to the processor with no validation here.
        /// </summary>
        internal void SetOffScreenMode(OffScreenModeType value)
        {
            inputProcessor.SetOffScreenMode(value);
        }

        internal float GetSmoothing()
        {
            return inputProcessor.GetSmoothingDivisor();
        }

        internal void SetSmoothing(float value)
        {
            inputProcessor.SetSmoothingDivisor(value);
        }

        internal string GetScript()
        {
            return scriptMapper.GetSourceCode();
        }

        /// <summary>
        /// Errors from an earlier script are cleared whenever new source is set. Subscribers are
        /// notified only when the list was not already empty.
        /// </summary>
        internal void SetScript(string value)
        {
            scriptMapper.SetSourceCode(value);
            if (scriptErrors.Count > 0)
            {
                scriptErrors.Clear();
                RaiseStateChanged();
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later additions and trims.
        /// </summary>
        internal List<WiimoteScriptPPJoyMapper.ErrorDetails> GetScriptErrors()
        {
            return scriptErrors;
        }

        /// <summary>
        /// The script is stored through the base class's encode helper. SetEncodedScript decodes
        /// with the matching helper and, unlike SetScript, leaves the error list alone.
        /// </summary>
        internal string GetEncodedScript()
        {
            return EncodeTo64ForSettings(scriptMapper.GetSourceCode());
        }

        internal void SetEncodedScript(string value)
        {
            scriptMapper.SetSourceCode(DecodeFrom64ForSettings(value));
        }

        /// <summary>
        /// Writes the encoder's contents into a BinaryEncoder and returns its string form.
        /// SetMappingsText parses that text with HexStreamReader, so the two formats must stay
        /// matched.
        /// </summary>
        internal string GetMappingsText()
        {
            BinaryEncoder memEncodeData = new BinaryEncoder();
            mappings.GetEncoder().WriteToEncoder(memEncodeData);

            return memEncodeData.ToString();
        }

        internal void SetMappingsText(string value)
        {
            mappings.GetEncoder().Load(new HexStreamReader(value));

            // Reapplies the default slot after every load, as the constructor does after attaching
            // the default destinations.
            RefreshMappings();
        }

        /// <summary>
        /// Each Read passes the current value as the fallback, so a missing key leaves that setting
        /// as it is. The base settings load first, and the mappings load before the script.
        /// </summary>
        protected override void ReadSettings(SettingsReader binding)
        {
            base.ReadSettings(binding);
            // Loading goes through the setters rather than the fields, so their side effects run
            // too: the Scroll Lock sync, and pushing the Motion Plus flag to a connected device.
            SetScrollLockDisabled(binding.Read(SettingNames.DisableMouseWithScrollLock, GetScrollLockDisabled()));
            SetMotionPlusEnabled(binding.Read(SettingNames.MotionPlusEnable, IsMotionPlusEnabled()));

            SetMouseInputScreen(binding.Read(SettingNames.MouseInputScreen, GetMouseInputScreen()));
            SetMappingsText(binding.Read(SettingNames.Mappings, GetMappingsText()));
            SetSmoothing(binding.Read(SettingNames.Smoothing, GetSmoothing()));
            SetJitterStop(binding.Read(SettingNames.JitterStop, GetJitterStop()));
            SetDeadZone(binding.Read(SettingNames.DeadZone, GetDeadZone()));
            SetAllowOffScreen(binding.Read(SettingNames.AllowOffScreenMovements, GetAllowOffScreen()));
            SetOffScreenMode(binding.Read(SettingNames.OffScreenMode, GetOffScreenMode()));
            SetEncodedScript(binding.Read(SettingNames.Script, GetEncodedScript()));
        }

        /// <summary>
        /// Writes the same keys in the same order that ReadSettings reads them. Each value comes
        /// through its getter, so the values held by the processor and the script mapper are
        /// included.
        /// </summary>
        protected override void WriteSettings(KeyValueWriter connection)
        {
            base.WriteSettings(connection);
            connection.Write(SettingNames.DisableMouseWithScrollLock, GetScrollLockDisabled());
            connection.Write(SettingNames.MotionPlusEnable, IsMotionPlusEnabled());

            connection.Write(SettingNames.MouseInputScreen, GetMouseInputScreen());
            connection.Write(SettingNames.Mappings, GetMappingsText());
            connection.Write(SettingNames.Smoothing, GetSmoothing());
            connection.Write(SettingNames.JitterStop, GetJitterStop());
            connection.Write(SettingNames.DeadZone, GetDeadZone());
            connection.Write(SettingNames.AllowOffScreenMovements, GetAllowOffScreen());
            connection.Write(SettingNames.OffScreenMode, GetOffScreenMode());
            connection.Write(SettingNames.Script, GetEncodedScript());
        }

        /// <summary>
        /// Opens the settings form modally for this controller and disposes it when it closes. A
        /// non-empty args string is added to the form title after three spaces.
        /// </summary>
        internal override void ShowSettings2(string args)
        {
            using (PpJoySettingsForm formEdit = new PpJoySettingsForm())
            {
                formEdit.SetController(this);
                if (args.Length > 0)
                {
                    formEdit.Text = formEdit.Text + "   " + args;
                }

                formEdit.ShowDialog();
            }
        }

        internal override bool SupportsSettings()
        {
            return true;
        }

        /// <summary>
        /// Returns the snapshot taken during construction, so later setting changes do not show
        /// here.
        /// </summary>
        internal override string GetSettingsText()
        {
            return defaultName;
        }

        /// <summary>
        /// Passes true to the script mapper's hook; ExecuteAfterMappings below passes false.
        /// </summary>
        public void ExecuteBeforeMappings()
        {
            scriptMapper.RunScriptHook(true);
        }

        public void ExecuteAfterMappings()
        {
            scriptMapper.RunScriptHook(false);
        }
    }
}
