using System;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms;
using System.Web;

namespace PPJoyInterface
{
    /// <summary>
    /// Helper/manager class for easily mapping Wiimote input to the PPJoy virtual joystick driver.
    /// </summary>
    public class PPJoyMapper : Dictionary<string, PPJoyMapper.InputMapping>
    {
        /// <summary> Constant for placing the mouse in an absolute screen position relative to all attached displays</summary>
        public const int ScreenEntireDesktop = -2;

        /// <summary> Constant for placing the mouse in an absolute screen position relative to the primary screen</summary>
        public const int ScreenPrimaryScreen = -1;

        /// <summary> Internal list of mapped output devices per player index </summary>
        private MapperSettings mmMappings;

        /// <summary>Dictionary of public references objects for mapping functions, is initialized as an empty dictionary, so no null checks are necessary</summary>
        private Dictionary<String, InputMapping> miInputs = new Dictionary<string,InputMapping>();

        /// <summary>
        /// Constructor for the PPJoyMapper, should not be instanced outside WiiMouse library as it could cause conflicts.
        /// </summary>
        internal PPJoyMapper(MapperSettings mappings)
        {
            // The settings are kept by reference. The joystick axis and button accessors below
            // read through them on every call.
            this.mmMappings = mappings;

            // Populate the references, not for real-time update....
            foreach(KeyValuePair<string, ControlBase> lfMapping in mmMappings.GetEncoder())
            {
                // Keys are taken once, here, so later changes to the settings' key set do not
                // appear in this dictionary. Dictionary.Add throws ArgumentException on a repeated
                // key. Each InputMapping keeps the ControlBase itself, so its values are read
                // live.
                this.Add(lfMapping.Key, new InputMapping(lfMapping.Key, lfMapping.Value));
            }
        }

        /// <summary>
        /// Sends a keystroke as though it were a real keyboard event
        /// </summary>
        /// <param name="key">The key to send</param>
        /// <param name="down">True for key down events, false for key up events</param>
        /// <returns>True if sending the key worked, false if not.</returns>
        internal bool SendKey(object obj, Keys key,  bool down)
        {
            // Null is passed for the modifiers. obj and the final false go to SetKeyOwnership
            // exactly as in the overload below.
            return KeyBindingRegistry.SetKeyOwnership(obj, key, down, null, false);
        }

        /// <summary>
        /// Sends a keystroke as though it were a real keyboard event, with modifiers
        /// </summary>
        /// <param name="key">The key to send</param>
        /// <param name="down">True for key down events, false for key up events</param>
        /// <param name="modifiers">The modifier keys to use, must be one or a combination of: Alt, Control, Shift, or a valid Keys Enum value</param>
        /// <returns>True if sending the key worked, false if not.</returns>
        internal bool SendKey(object obj, Keys key, bool down, Keys[] modifiers)
        {
            return KeyBindingRegistry.SetKeyOwnership(obj, key, down, modifiers, false);
        }


        /// <summary>Gets the PPJoy axis value a given index</summary>
        /// <param name="joystickIndex">Index of the joystick</param>
        /// <param name="axis">The axis index</param>
        public float GetPPJoyAxisValue(int joystickIndex, int axis)
        {
            // && short-circuits, so mmMappings[joystickIndex] is read only after the index is
            // checked against Count. An out-of-range slot or axis returns 0, which looks the same
            // as a real 0 reading.
            if ((mmMappings.Count > joystickIndex) && (mmMappings[joystickIndex].GetAxisCount() > axis))
            {
                return mmMappings[joystickIndex].GetAxes()[axis];
            }
            return 0;
        }

        /// <summary>Sets the axis value at the given index for the prescibed PPJoy slot</summary>
        /// <param name="joystickIndex">Index of the joystick</param>
        /// <param name="axis">The axis index</param>
        /// <param name="value">The value to set</param>
        public void SetPPJoyAxisValue(int joystickIndex, int axis, float value)
        {
            // Out-of-range slots or axes are ignored without any error.
            if ((mmMappings.Count > joystickIndex) && (mmMappings[joystickIndex].GetAxisCount() > axis))
            {
                mmMappings[joystickIndex].GetAxes()[axis] = value;
            }
        }

        /// <summary>Sets the PPJoy button at the given index for the prescibed PPJoy slot</summary>
        /// <param name="joystickIndex">Index of the joystick</param>
        /// <param name="button">The button index</param>
        /// <param name="value">The value to set</param>
        public void SetPPJoyButtonValue(int joystickIndex, int button, bool value)
        {
            // Out-of-range slots or buttons are ignored without any error.
            if ((mmMappings.Count > joystickIndex) && (mmMappings[joystickIndex].GetButtonCount() > button))
            {
                mmMappings[joystickIndex].GetButtons()[button] = value;
            }
        }

        /// <summary>Returns whether or not the PPJoy button at the given index for the prescibed PPJoy slot is actuated</summary>
        /// <param name="joystickIndex">Index of the joystick</param>
        /// <param name="button">The button index</param>
        public bool GetPPJoyButtonValue(int joystickIndex, int button)
        {
            if ((mmMappings.Count > joystickIndex) && (mmMappings[joystickIndex].GetButtonCount() > button))
            {
                return mmMappings[joystickIndex].GetButtons()[button];
            }
            // An out-of-range slot or button reads as not pressed.
            return false;
        }

        /// <summary>Gets the X mouse position for the given screen.</summary>
        /// <param name="screen">The screen (monitor) number to get the mouse position for.</param>
        public float GetMouseX(int screen)
        {
            return PointerController.GetNormalizedAxis(screen, true);
        }

        /// <summary>Gets the Y mouse position for the given screen.</summary>
        /// <param name="screen">The screen (monitor) number to get the mouse position for.</param>
        public float GetMouseY(int screen)
        {
            return PointerController.GetNormalizedAxis(screen, false);
        }

        /// <summary>Sets the X position of the mouse to the given position.</summary>
        /// <param name="screen">The screen (monitor) number to set the mouse for.</param>
        public void SetMouseX(int screen, float position)
        {
            PointerController.SetAbsoluteAxis(screen, true, position);
        }

        /// <summary>Sets the Y position of the mouse to the given position.</summary>
        /// <param name="screen">The screen (monitor) number to set the mouse for.</param>
        public void SetMouseY(int screen, float position)
        {
            PointerController.SetAbsoluteAxis(screen, false, position);
        }

        /// <summary>Sets the X position using direct input.</summary>
        /// <param name="screen">The screen (monitor) number to set the mouse for.</param>
        public void SetDirectInputMouseX(int screen, float position)
        {
            PointerController.MoveToScreenEdge(screen, true, position);
        }

        /// <summary>Sets the position using direct input.</summary>
        /// <param name="screen">The screen (monitor) number to set the mouse for.</param>
        public void SetDirectInputMousePosition(int screen, float xPosition, float yPosition)
        {
            PointerController.MoveToFraction(screen, xPosition, yPosition );
        }

        /// <summary>Sets the position using direct input.</summary>
        public void SetDirectInputMousePosition(int xPosition, int yPosition)
        {
            // This overload takes whole numbers and no screen; the three-argument form takes a
            // screen and float positions. The argument count alone picks between them.
            PointerController.MoveCursorTo(xPosition, yPosition);
        }

        /// <summary>Moves the position using direct input in a relative fashion.</summary>
        public void MoveDirectInputMouseBy(int xPosition, int yPosition)
        {
            // Same split as SetDirectInputMousePosition: whole numbers and no screen here, a
            // screen and floats in the three-argument overload.
            PointerController.MoveRelative(xPosition, yPosition); 
        }

        /// <summary>Sets the Y position using direct input.</summary>
        /// <param name="screen">The screen (monitor) number to set the mouse for.</param>
        public void SetDirectInputMouseY(int screen, float position)
        {
            PointerController.MoveToScreenEdge(screen, false, position);
        }

        /// <summary>Moves the position using direct input in a relative fashion.</summary>
        /// <param name="screen">The screen (monitor) number to set the mouse for.</param>
        public void MoveDirectInputMouseBy(int screen, float xPosition, float yPosition)
        {
            PointerController.MoveRelativeFraction(screen, xPosition, yPosition);
        }

        /// <summary>The mouse position as a point structure</summary>
        public System.Drawing.Point MousePos
        {
            get 
            {
                // Each get and set goes straight to PointerController with nothing cached, so two
                // reads may differ.
                return PointerController.GetCurrentPosition();
            }
            set
            {
                PointerController.SetCurrentPosition(value);
            }
        }

        /// <summary>
        /// Defines a class for mapping a Wiimote input to a PPJoy output device.
        /// </summary>
        public class InputMapping
        {
            /// <summary>Internal reference to the mapped input class representation</summary>
            private ControlBase miInput;

            /// <summary>Name of the mapping</summary>
            private String msName;

            /// <summary>Standard internal constructor for the player input mapping class</summary>
            /// <param name="name">The name of the mapping</param>
            /// <param name="input">The mapped input object to generate a mapping for</param>
            internal InputMapping(String name, ControlBase input)
            {
                this.miInput = input;
                this.msName = name;
            }

            /// <summary>
            /// Name of the input mapping (it's key in the input mapping collection)
            /// </summary>
            public String Name
            {
                get
                {
                    return msName;
                }
            }

            /// <summary>Description of the input mapping.</summary>
            public String Description
            {
                get
                {
                    return miInput.GetName();
                }
            }

            /// <summary>Analog value of the input.  The value depends on the device type, of course.</summary>
            public float AnalogValue
            {
                get
                {
                    // Read from the control on every access; nothing is stored in this object.
                    return miInput.GetLevel();
                }
            }

            /// <summary>Analog value of the input activity</summary>
            public float Activity
            {
                get
                {
                    return miInput.GetAnalogValue();
                }
            }

            /// <summary>Digital value of the input (2-state, active or non-active, specific to the input).</summary>
            public bool DigitalValue
            {
                get
                {
                    return miInput.IsPressed();
                }
            }

            /// <summary>Type of the input device being actuated</summary>
            public InputType Type
            {
                get
                {
                    // Any ControlKind other than Analog or Digital maps to Unknown. The position
                    // of default in the switch does not affect matching.
                    switch (miInput.GetKind())
                    {
                        default:
                            return InputType.Unknown;
                        case ControlBase.ControlKind.Analog:
                            return InputType.Analog;
                        case ControlBase.ControlKind.Digital:
                            return InputType.Digital;
                    }
                }
            }

            /// <summary>Internal reference to the input mapping provide by this object</summary>
            internal ControlBase Input
            {
                get
                {
                    return miInput;
                }
            }
        }

        /// <summary>
        /// Defines the types of inputs for an input mapping.
        /// </summary>
        public enum InputType
        {
            /// <summary>Indicates that the input mapping is not a valid one or hasn't yet been defined.</summary>
            Unknown = 0,

            /// <summary>The input is an analog one (i.e. an axis), which means it has two directionality states (-/+), where 0 means no input.</summary>
            Analog = 1,

            /// <summary>The input is an digital one (i.e. a button), which means it has two states on and off. (actuated/not-actuated).</summary>
            Digital = 2
        }
    }
}
