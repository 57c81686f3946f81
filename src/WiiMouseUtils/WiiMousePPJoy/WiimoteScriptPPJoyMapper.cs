/*
 * Runs a user-written C# script against a Wiimote-driven virtual joystick, and gives that script
 * the API it calls. SetSourceCode compiles the text into a cached assembly. RunScriptHook then
 * calls the script's static BeforeMapping or AfterMapping method with this mapper as the only
 * argument, records the outcome per hook and raises the runtime error event on failure. The public
 * template-tagged members are what the script calls; they pass through to the controller, its
 * Wiimote handle or the base mapper. Static helpers open the code editor, register this type and
 * the mapped inputs as templates, and send compile and evaluate requests to ScriptEvaluator.
 * Global variables live in one static dictionary shared by every mapper instance.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using PPJoyInterface;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace WiiMouseUtils.WiiMousePPJoy {
    /// <summary>
    /// The class that investigates current input state, then accordingly calls that desired
    /// state on the virtual device.  This class mostly just serves as a script runner to
    /// calculate the state to be set.
    /// </summary>
    public class WiimoteScriptPPJoyMapper : PPJoyMapper {
        /// <summary>
        /// Folder under the TEMP environment variable that compiled scripts are written to. If TEMP
        /// is unset, the null concatenates as empty and the path becomes the root-relative
        /// \Scripts\.
        /// </summary>
        private static string scriptDebugString = Environment.GetEnvironmentVariable("TEMP") + @"\Scripts\";
        /// <summary>
        /// Created once, when the type is first used, for the same folder that CompileScript passes
        /// to CompileAssembly.
        /// </summary>
        private static TempFolderCleaner _debug = new TempFolderCleaner(scriptDebugString);
        /// <summary>
        /// Static, so a value stored by one mapper's script is visible to every other mapper's
        /// script. All access locks on the dictionary itself.
        /// </summary>
        private static Dictionary<string, object> globals = new Dictionary<string, object>();

        private WiiMousePPJoyController ppJoyController;
        private string scriptText = string.Empty;
        /// <summary>
        /// Filled by CompileAssembly; any entry makes IsScriptReady false, so the hooks are not
        /// run.
        /// </summary>
        private List<CompilerError> scriptErrors = new List<CompilerError>();
        /// <summary>
        /// Keyed by hook: true for BeforeMapping, false for AfterMapping. A value is the base
        /// exception from that hook's last run, or null after a successful run. A missing key means
        /// the hook has not run since the last Clear.
        /// </summary>
        private Dictionary<bool, Exception> scriptRunTimeExceptions = new Dictionary<bool, Exception>();
        /// <summary>
        /// Compiled script assembly that RunScriptHook invokes. It is passed by ref with parameters
        /// to DeleteTempFiles whenever the script is replaced or the mapper is finalized.
        /// </summary>
        private Assembly assemblyCache = null;
        /// <summary>
        /// Comes out of CompileAssembly and is handed back to DeleteTempFiles together with the
        /// assembly it produced.
        /// </summary>
        private CompilerParameters parameters = null;

        /// <summary>
        /// Multicast handler list. It is changed only inside the Synchronized add and remove
        /// methods and is read by OnRuntimeError.
        /// </summary>
        private RuntimeErrorHandler onError;

        internal WiimoteScriptPPJoyMapper(WiiMousePPJoyController ppJoyController, MapperSettings settings) : base(settings) {
            this.ppJoyController = ppJoyController;
        }

        /// <summary>
        /// Synchronized locks on this instance, so two threads adding or removing at once cannot
        /// lose a handler through the non-atomic delegate combine.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void AddRuntimeErrorHandler(RuntimeErrorHandler handler) {
            onError += handler;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void RemoveRuntimeErrorHandler(RuntimeErrorHandler handler) {
            onError -= handler;
        }

        [MethodTemplate("Miscellaneous", "Sets the object for a global variable", new string[] { "name", "value" }, new string[] { "The name of the global variable to set", "The new value for the global variable or null to remove global variable" })]
        public void SetGlobalVar(string name, object value) {
            // A null value deletes the entry, so null can never be stored. GetGlobalVar therefore
            // returns null both for a removed name and for one never set. Setting an existing name
            // overwrites it, and a null name throws from the dictionary.
            lock (globals) {
                if (value == null) globals.Remove(name);
                else globals[name] = value;
            }
        }

        [MethodTemplate("Miscellaneous", "Gets the object for a global variable", new string[] { "name" }, new string[] { "The name of the global variable to get" }, "The object in the global variable or null if not found")]
        public object GetGlobalVar(string name) {
            object ret = null;
            // On a miss TryGetValue sets ret to null, which is what the caller gets back.
            lock (globals) globals.TryGetValue (name, out ret);
            return ret;
        }

        /// <summary>
        /// Releases the compiled assembly's temporary files when the mapper is collected without
        /// the script having been cleared first.
        /// </summary>
        ~WiimoteScriptPPJoyMapper() {
            ScriptEvaluator.DeleteTempFiles(ref assemblyCache, ref parameters);
        }

        /// <summary>
        /// The delegate is null when no handler has been added. Handlers run synchronously on the
        /// thread that called RunScriptHook.
        /// </summary>
        protected virtual void OnRuntimeError(RuntimeErrorEventArgs e) {
            if (onError != null) onError(this, e);
        }

        [MethodTemplate("WiiMote Writing", "Calibrates the Motion Plus")]
        public void CalibrateMotionPlus() {
            ppJoyController.GetWiimote().CalculateMotionPlusBias();
        }

        [MethodTemplate("WiiMote Writing", "Adds roll to the motion plus", new string[] { "degrees" }, new string[] { "The angular degrees to add to the Motion Plus." })]
        public void AddMotionPlusRoll(float degrees) {
            ppJoyController.SetPitchOffset(degrees);
        }

        [MethodTemplate("WiiMote Writing", "Adds pitch to the motion plus", new string[] { "degrees" }, new string[] { "The angular degrees to add to the Motion Plus." })]
        public void AddMotionPlusPitch(float degrees) {
            ppJoyController.SetRollOffset(degrees);
        }

        [MethodTemplate("WiiMote Writing", "Adds yaw to the motion plus", new string[] { "degrees" }, new string[] { "The angular degrees to add to the Motion Plus." })]
        public void AddMotionPlusYaw(float degrees) {
            ppJoyController.SetYawOffset(degrees);
        }

        [MethodTemplate("WiiMote Writing", "Resets the motion plus to pointing towards screen face up")]
        public void ResetMotionPlusFaceUpTowardsScreen() {
            ppJoyController.ResetOrientation();
        }

        [MethodTemplate("WiiMote Writing", "Resets the motion plus to facing player pointing up")]
        public void ResetMotionPlusFaceTowardsPlayerPointingUp() {
            ppJoyController.ResetPointer();
        }

        [MethodTemplate("WiiMote Writing", "Resets the motion plus to pointing towards screen face down")]
        public void ResetMotionPlusFaceDownTowardsScreen() {
            ppJoyController.ResetSmoothing();
        }

        [MethodTemplate("WiiMote Writing", "Stops all sound playback on the WiiMote")]
        public void PlayStop() {
            ppJoyController.GetWiimote().PlayStop();
        }

        [MethodTemplate("WiiMote Writing", "Plays a tone out of the WiiMote speaker", new string[] { "freq", "vol", "shape", "length", "ifPlaying", "dontPlayWaitMS" }, new string[] { "The frequency in hz to play", "The volume of the tone (0.0f - 1.0f)", "The shape of the sound first 4 bits (sample1), second 4 bits (sample2)", "The length of the tone in milliseconds", "The override mode if already playing, 'Q' to Queue, 'S' to Stop and play, 'X' for DontPlay mode", "The amount of milliseconds to wait in DontPlay mode before not playing" })]
        public void PlayTone(float freq, float vol, byte shape, int length, char ifPlaying, int dontPlayWaitMS) {
                WiimoteHandle.PlaybackMode playbackResult;
                // Only the uppercase letters are recognised. Any other character, including 'q' or
                // 'x', falls to the default and behaves like 'S'. dontPlayWaitMS is passed on
                // whichever mode is chosen.
                switch (ifPlaying) {
                    case 'Q':
                        playbackResult = WiimoteHandle.PlaybackMode.Queue;
                        break;
                    case 'S':
                        playbackResult = WiimoteHandle.PlaybackMode.StopAllAndPlay;
                        break;
                    case 'X':
                        playbackResult = WiimoteHandle.PlaybackMode.DontPlay;
                        break;
                    default:
                        playbackResult = WiimoteHandle.PlaybackMode.StopAllAndPlay;
                        break;
                }
                ppJoyController.GetWiimote().PlayTone(freq, vol, shape, length, playbackResult, dontPlayWaitMS);
        }

        [MethodTemplate("WiiMote Writing", "Calibrates the balance board to the current weights")]
        public void CalibrateBalanceBoard() {
            ppJoyController.GetWiimote().CalculateMotionPlusBias();
        }

        [MethodTemplate("Joystick Reading", "Gets a Joystick axis value", new string[] { "joystickIndex", "axis" }, new string[] { "The 0 based joystick index", "The 0 based axis index" }, "The value of the axis (-1.0 to 1.0)")]
        public float GetJoyAxisValue(int joystickIndex, int axis) {
            // Forwards unchanged to the base mapper, as do the other joystick, mouse and key
            // members that follow.
            return GetPPJoyAxisValue(joystickIndex, axis);
        }
        [MethodTemplate("Joystick Writing", "Sets a Joystick axis value", new string[] { "joystickIndex", "axis", "value" }, new string[] { "The 0 based joystick index", "The 0 based axis index", "The value of the joystick axis (-1.0 to 1.0)" })]
        public void SetJoyAxisValue(int joystickIndex, int axis, float value) {
            SetPPJoyAxisValue(joystickIndex, axis, value);
        }
        [MethodTemplate("Joystick Writing", "Sets a Joystick button value", new string[] { "joystickIndex", "button", "value" }, new string[] { "The 0 based joystick index", "The 0 based button index", "The value of the button (true = down, false = up)" })]
        public void SetJoyButtonValue(int joystickIndex, int button, bool value) {
            SetPPJoyButtonValue(joystickIndex, button, value);
        }
        [MethodTemplate("Joystick Reading", "Gets a Joystick button value", new string[] { "joystickIndex", "value" }, new string[] { "The 0 based joystick index", "The 0 based button index" }, "The value of the button (true = down, false = up)")]
        public bool GetJoyButtonValue(int joystickIndex, int button) {
            return GetPPJoyButtonValue(joystickIndex, button);
        }

        [MethodTemplate("Mouse Reading", "Gets the Mouse X Coordinate for a screen", new string[] { "screen" }, new string[] { "The 0 based screen index (-2 = entire desktop, -1 = primary screen)" }, "The mouse X position relative to the screen (-1.0 to 1.0)")]
        public new float GetMouseX(int screen) {
            return base.GetMouseX(screen);
        }
        [MethodTemplate("Mouse Reading", "Gets the Mouse Y Coordinate for a screen", new string[] { "screen" }, new string[] { "The 0 based screen index (-2 = entire desktop, -1 = primary screen)" }, "The mouse Y position relative to the screen (-1.0 to 1.0)")]
        public new float GetMouseY(int screen) {
            return base.GetMouseY(screen);
        }
        [MethodTemplate("Mouse Writing", "Sets the Mouse X Coordinate for a screen", new string[] { "screen", "position" }, new string[] { "The 0 based screen index (-2 = entire desktop, -1 = primary screen)", "The mouse X position relative to the screen (-1.0 to 1.0)" })]
        public new void SetMouseX(int screen, float position) {
            base.SetMouseX(screen, position);
        }
        [MethodTemplate("Mouse Writing", "Sets the Mouse Y Coordinate for a screen", new string[] { "screen", "position" }, new string[] { "The 0 based screen index (-2 = entire desktop, -1 = primary screen)", "The mouse Y position relative to the screen (-1.0 to 1.0)" })]
        public new void SetMouseY(int screen, float position) {
            base.SetMouseY(screen, position);
        }
        [MethodTemplate("Mouse Writing", "Sets the Mouse X and Y position for the desktop using DirectInput method", new string[] { "xPosition", "yPosition" }, new string[] { "The mouse X position relative to the desktop", "The mouse Y position relative to the desktop" })]
        public new void SetDirectInputMousePosition(int xPosition, int yPosition) {
            base.SetDirectInputMousePosition(xPosition, yPosition);
        }
        [MethodTemplate("Mouse Writing", "Sets the Mouse X and Y position for a screen using DirectInput method", new string[] { "screen", "xPosition", "yPosition" }, new string[] { "The 0 based screen index (-2 = entire desktop, -1 = primary screen)", "The mouse X position relative to the screen (-1.0 to 1.0)", "The mouse Y position relative to the screen (-1.0 to 1.0)" })]
        public new void SetDirectInputMousePosition(int screen, float xPosition, float yPosition) {
            base.SetDirectInputMousePosition(screen, xPosition, yPosition);
        }
        [MethodTemplate("Mouse Writing", "Sets the Mouse X Coordinate for a screen using DirectInput method", new string[] { "screen", "position" }, new string[] { "The 0 based screen index (-2 = entire desktop, -1 = primary screen)", "The mouse X position relative to the screen (-1.0 to 1.0)" })]
        public new void SetDirectInputMouseX(int screen, float position) {
            base.SetDirectInputMouseX(screen, position);
        }
        [MethodTemplate("Mouse Writing", "Sets the Mouse Y Coordinate for a screen using DirectInput method", new string[] { "screen", "position" }, new string[] { "The 0 based screen index (-2 = entire desktop, -1 = primary screen)", "The mouse Y position relative to the screen (-1.0 to 1.0)" })]
        public new void SetDirectInputMouseY(int screen, float position) {
            base.SetDirectInputMouseY(screen, position);
        }
        [MethodTemplate("Mouse Writing", "Moves the screen position of the mouse cursor using DirectInput method", new string[] { "screen", "xPosition", "yPosition" }, new string[] { "The 0 based screen index (-2 = entire desktop, -1 = primary screen)", "The X delta of the cursor on the screen (-1.0 - 1.0)", "The Y delta of the cursor on the screen (-1.0 - 1.0)" })]
        public new void MoveDirectInputMouseBy(int screen, float xPosition, float yPosition) {
            base.MoveDirectInputMouseBy(screen, xPosition, yPosition);
        }
        [MethodTemplate("Mouse Writing", "Moves the position of the mouse cursor using DirectInput method", new string[] { "screen", "xPosition", "yPosition" }, new string[] { "The 0 based screen index (-2 = entire desktop, -1 = primary screen)", "The X delta in pixels of the cursor on the screen", "The Y delta in pixels of the cursor on the screen" })]
        public new void MoveDirectInputMouseBy(int xPosition, int yPosition) {
            base.MoveDirectInputMouseBy(xPosition, yPosition);
        }
        [MethodTemplate("Keyboard Writing", "Sends a key up or key down message (key is owned by this mapper while its down)", new string[] { "key", "down" }, new string[] { "The key to press or lift", "True to press, false to lift" }, "True if the key was altered, false if it was owned by another object")]
        public new bool SendKey(Keys key, bool down) {
            // Passes this mapper as the owner and null modifiers; the true or false result comes
            // straight from the base call.
            return base.SendKey(this, key, down, null);
        }
        [MethodTemplate("Keyboard Writing", "Sends a key up or key down message with modifiers (key is owned by this mapper while its down)", new string[] { "key", "down", "modifiers" }, new string[] { "The key to press or lift", "True to press, false to lift", "The key modifiers to be held" }, "True if the key was altered, false if it was owned by another object")]
        public new bool SendKey(Keys key, bool down, Keys[] modifiers) {
            return base.SendKey(this, key, down, modifiers);
        }
        [MethodTemplate("WiiMote Writing", "Sets a LED on the WiiMote or other controller with LEDs", new string[] { "led", "value" }, new string[] { "The 1 based index of the LED (LED 1 for Balance Board LED)", "True to turn on the LED, false to turn off" })]
        public void SetLED(int led, bool value) {
            // SetLEDs writes all four LEDs at once, so the current states are read first and only
            // the requested one is changed.
            bool led1, led2, led3, led4;
            GetLEDs(out led1, out led2, out led3, out led4);
            // The method returns without writing when the LED already has the value or the index
            // is outside 1 to 4. Example: with LEDs on, off, off, off, SetLED(3, true) ends in
            // SetLEDs(true, false, true, false), while SetLED(1, true) writes nothing.
            switch (led) {
                case 1:
                    if (led1 != value) led1 = value; else return;
                    break;
                case 2:
                    if (led2 != value) led2 = value; else return;
                    break;
                case 3:
                    if (led3 != value) led3 = value; else return;
                    break;
                case 4:
                    if (led4 != value) led4 = value; else return;
                    break;
                default:
                    return;
            }

            SetLEDs(led1, led2, led3, led4);
        }

        [MethodTemplate("WiiMote Reading", "Gets the state of an LED on the WiiMote or other controller with LEDs", new string[] { "led", "value" }, new string[] { "The 1 based index of the LED (LED 1 for Balance Board LED)" }, "True if the LED is on, false if it is off or not available")]
        public bool GetLED(int led) {
            // Each case reads a fresh state from the Wiimote. Indexes outside 1 to 4 report false
            // and read nothing.
            switch (led) {
                case 1:
                    return ppJoyController.GetWiimote().GetState().LEDState.LED1;
                case 2:
                    return ppJoyController.GetWiimote().GetState().LEDState.LED2;
                case 3:
                    return ppJoyController.GetWiimote().GetState().LEDState.LED3;
                case 4:
                    return ppJoyController.GetWiimote().GetState().LEDState.LED4;
                default:
                    return false;
            }
        }

        [MethodTemplate("WiiMote Reading", "Gets the state of all LEDs on the WiiMote or other controller with LEDs", new string[] { "led1", "led2", "led3", "led4" }, new string[] { "The first LEDs state (true = on)", "The second LEDs state (true = on)", "The third LEDs state (true = on)", "The fourth LEDs state (true = on)" })]
        public void GetLEDs(out bool led1, out bool led2, out bool led3, out bool led4) {
            // GetState is called once per LED, so the four values come from four separate reads
            // rather than one snapshot.
            led1 = ppJoyController.GetWiimote().GetState().LEDState.LED1;
            led2 = ppJoyController.GetWiimote().GetState().LEDState.LED2;
            led3 = ppJoyController.GetWiimote().GetState().LEDState.LED3;
            led4 = ppJoyController.GetWiimote().GetState().LEDState.LED4;
        }

        [MethodTemplate("WiiMote Writing", "Sets all the LEDs on the WiiMote or other controller with LEDs", new string[] { "led1", "led2", "led3", "led4" }, new string[] { "True to turn on the first LED, false to turn off", "True to turn on the second LED, false to turn off", "True to turn on the third LED, false to turn off", "True to turn on the fourth LED, false to turn off" })]
        public void SetLEDs(bool led1, bool led2, bool led3, bool led4) {
            ppJoyController.GetWiimote().SetLEDs(led1, led2, led3, led4);
        }

        [PropertyTemplate("Controller Information", "Gets whether this controller is an actual WiiMote or not")]
        public bool HasWiimote {
            // This and the following Has properties all test the extension type the controller
            // reports at the time of the call.
            get { return WiimoteHandle.IsWiimote(ppJoyController.GetExtensionType()); }
        }

        [PropertyTemplate("Controller Information", "Gets whether this controller is an actual Balance Board or not")]
        public bool HasBalanceBoard {
            get { return WiimoteHandle.IsBalanceBoard(ppJoyController.GetExtensionType()); }
        }

        [PropertyTemplate("Controller Information", "Gets whether this controller has an actual Nunchuk connected or not")]
        public bool HasNunchuk {
            get { return WiimoteHandle.IsNunchuk(ppJoyController.GetExtensionType()); }
        }

        [PropertyTemplate("Controller Information", "Gets whether this controller has an actual Classic Controller connected or not")]
        public bool HasClassicController {
            get { return WiimoteHandle.IsClassicController(ppJoyController.GetExtensionType()); }
        }

        [PropertyTemplate("Controller Information", "Gets whether this controller has the Motion Plus built in")]
        public bool HasMotionPlusBuiltIn {
            // The && short-circuits, so the Motion Plus state is read only when the controller is
            // a Wiimote.
            get { return this.HasWiimote && ppJoyController.GetWiimote().GetState().MotionPlusState.BuiltIntoWiimote; }
        }

        [PropertyTemplate("Controller Information", "Gets or sets whether this controller has the Motion Plus enabled (and working)")]
        public bool MotionPlusEnabled {
            // The getter reports what the extension type shows, not the value last given to the
            // setter.
            get { return WiimoteHandle.IsMotionPlus(ppJoyController.GetExtensionType()); }
            set { ppJoyController.SetMotionPlusEnabled(value); }
        }

        [PropertyTemplate("WiiMote Read/Write", "Gets or sets the status of the Rumble on the WiiMote")]
        public bool Rumble {
            get { return ppJoyController.GetWiimote().GetState().Rumble; }
            set { ppJoyController.GetWiimote().SetRumble(value); }
        }

        [PropertyTemplate("WiiMote Read/Write", "Gets or sets the screen position of the cursor in pixels for this WiiMote")]
        public new Point MousePos {
            get { return base.MousePos; }
            set { base.MousePos = value; }
        }

        [PropertyTemplate("Miscellaneous", "Gets the joystick index for this mapper")]
        public int JoystickIndex {
            // The controller's device id, the same value scripts would use as joystickIndex for
            // this mapper's own device.
            get { return ppJoyController.GetDeviceId(); }
        }
        
        /// <summary>
        /// Signature of the handlers that AddRuntimeErrorHandler accepts and OnRuntimeError calls
        /// with this mapper as sender.
        /// </summary>
        public delegate void RuntimeErrorHandler(object sender, RuntimeErrorEventArgs e);
        /// <summary>
        /// The ErrorDetails is built in the constructor, so its time and stack trace are taken when
        /// the event args are made. Every property reads through to it, and Error exposes the whole
        /// record for later display in the editor.
        /// </summary>
        public sealed class RuntimeErrorEventArgs : EventArgs {
            protected ErrorDetails errorDetails;

            public RuntimeErrorEventArgs(Exception runtimeError, bool beforeMapping) {
                errorDetails = new ErrorDetails(runtimeError, beforeMapping);
            }

            public DateTime OccurredAt { get { return errorDetails.OccurredAt; } }
            public bool BeforeMapping { get { return errorDetails.BeforeMapping; } }
            public StackTrace Trace { get { return errorDetails.Trace; } }
            public ErrorDetails Error { get { return errorDetails; } }
            public Exception Exception { get { return errorDetails.Exception; } }
        }

        /// <summary>
        /// Fixed snapshot of one script failure: the exception, which hook it came from, when it
        /// was recorded and its stack trace.
        /// </summary>
        public sealed class ErrorDetails : EventArgs {
            protected Exception capturedException;
            protected bool wasBeforeMapping;
            protected DateTime occurredTime;
            protected StackTrace stackTrace;

            public ErrorDetails(Exception runtimeError, bool beforeMapping) {
                // Local time at construction, which is when RunScriptHook caught the error rather
                // than when it was thrown.
                this.occurredTime = DateTime.Now;
                this.capturedException = runtimeError;
                // Builds the frames from the exception itself, with file and line information
                // where it is available. A null exception would make this constructor throw, but
                // RunScriptHook always passes a non-null base exception.
                this.stackTrace = new StackTrace(capturedException, true);
                this.wasBeforeMapping = beforeMapping;
            }

            public DateTime OccurredAt { get { return occurredTime; } }
            public bool BeforeMapping { get { return wasBeforeMapping; } }
            public StackTrace Trace { get { return stackTrace; } }
            public Exception Exception { get { return capturedException; } }
        }

        /// <summary>
        /// Returns the count that CountErrors gives for the code compiled as C#. No script method
        /// is invoked here.
        /// </summary>
        internal static int RunScriptFunctionInt(string code) {
            return ScriptEvaluator.CountErrors("CSharp", code);
        }

        /// <summary>
        /// Opens the script editor as a modal dialog and returns the code to keep. Null code throws
        /// on the Length check.
        /// </summary>
        internal static string ShowCodeEditor(IWin32Window wnd, string code, ICollection<ErrorDetails> errors, PPJoyMapper currentMapping) {
            CodeEditorForm mgr = new CodeEditorForm();
            // Empty code opens the editor on the default template instead of a blank page.
            mgr.Code = code.Length == 0 ? GetDefaultCode() : code;
            mgr.SyntaxHighlighter = new CSharpHighlighter();
            // Both handlers are static; they find the mapping through the form's Tag rather than
            // through a mapper instance.
            mgr.Compile += HandleCompileRequest;
            mgr.Immediate += HandleImmediateRequest;
            // HandleImmediateRequest reads this Tag back and passes it as the single argument to
            // the evaluated code.
            mgr.Tag = currentMapping;

            CodeTemplateProvider aform = new CodeTemplateProvider();
            // The "Mapper" name matches the parameter name in the default script, so completions
            // line up with the code the user writes.
            mgr.RegisterMembers(typeof(WiimoteScriptPPJoyMapper), "Mapper", true, true, false, aform, aform);

            mgr.RegisterMembers(typeof(ScriptDebug.Debug), "d", true, true, false, aform, aform);

            // Each entry pairs the variable name with its InputMapping; every entry is offered as
            // a template under "Mapped Input Variables".
            foreach (KeyValuePair<string, PPJoyMapper.InputMapping> map in currentMapping) {
                ControlBase source = map.Value.Input;
                string range = string.Empty;
                // Only analog sources get a range suffix. Example: a source with minimum 0 and
                // maximum 255 adds ". Range: 0 to 255" to the help text, while a digital source
                // adds nothing.
                if (source is AnalogInput) {
                    range = string.Format(". Range: {0} to {1}", ((AnalogInput)source).GetMinimum(), ((AnalogInput)source).GetMaximum());
                }

                mgr.AddTemplate("Mapped Input Variables", new ScriptEditorControl.CodeSnippet(string.Format("{0}", map.Key, map.Value.Type == PPJoyMapper.InputType.Analog ? "Analog (-1.0 to 1.0)" : "Digital (true/false)"), string.Format("The {0} input for this mapper", map.Value.Description), string.Format("{0} input variable{1}", map.Value.Type == PPJoyMapper.InputType.Analog ? "Analog" : "Digital", range)));
            }

            // Callers may pass null when there are no recorded failures to show.
            if (errors != null) {
                foreach (ErrorDetails err in errors) {
                    // Each recorded failure is labelled by the hook it came from and keeps its
                    // time, trace and exception.
                    mgr.AddRuleSet(new ScriptEditorControl.ErrorRecord(err.BeforeMapping ? "Error Loading Mapper!" : "Error Running Mapper!", err.OccurredAt, err.Trace, err.Exception));
                }
            }

            // On OK the edited text is returned. On any other result the original argument comes
            // back unchanged, so an empty script that is cancelled stays empty instead of becoming
            // the default template.
            if (mgr.ShowDialog(wnd) == DialogResult.OK) {
                return mgr.Code;
            } else {
                return code;
            }
        }

        /// <summary>
        /// Evaluates the typed expression against the code currently in the editor, using the
        /// WiimoteScriptClass names. The form's Tag is the only argument. The sender must be a
        /// CodeEditorForm or the cast throws.
        /// </summary>
        internal static void HandleImmediateRequest(object sender, EvaluationArgs e) {
            e.Result = ScriptEvaluator.EvaluateExpression(e.Code, GetScriptTemplatePath(), GetHostAssemblyName(), "WiimoteScriptClass", "WiimoteScriptClass", e.CurrentEditingCode, new object[] { ((CodeEditorForm)sender).Tag });
        }

        /// <summary>
        /// Compiles only to report problems: the results reach the editor through e.Errors, and no
        /// assembly is kept.
        /// </summary>
        internal static void HandleCompileRequest(object sender, CompileResultEventArgs e) {
            ScriptEvaluator.CompileSource("CSharp", e.Code, e.Errors);
        }

        /// <summary>
        /// Instance shortcut that shows the editor with this mapper as the mapping that supplies
        /// the input templates.
        /// </summary>
        internal string ShowEditor(IWin32Window wnd, string code, List<ErrorDetails> errors) {
            return ShowCodeEditor(wnd, code, errors, this);
        }

        /// <summary>
        /// IsScriptReady alone is true for an empty script, so the assembly check is also needed to
        /// avoid invoking nothing.
        /// </summary>
        internal void RunScriptHook(bool forBeforeMapping) {
            if (IsScriptReady() && assemblyCache != null) {
                object dummy;
                try {
                    // Chooses the static method to call: the BeforeMapping or AfterMapping name
                    // used in the default template.
                    string classMapping = forBeforeMapping ? "BeforeMapping" : "AfterMapping";
                    string divClassName = GetScriptTemplatePath();
                    // A false return, meaning the class or method was not found, is turned into an
                    // exception so it is recorded and reported the same way as a failure inside
                    // the script.
                    if (!ScriptEvaluator.InvokeStatic(assemblyCache, divClassName, classMapping, out dummy, new object[] { this }))
                        throw new Exception(string.Format("Can't find class {0} on script method {1}", divClassName, classMapping));

                    // A successful run clears the hook's last error, so GetBeforeMappingError or
                    // GetAfterMappingError returns null afterwards.
                    scriptRunTimeExceptions[forBeforeMapping] = null;
                } catch (Exception err) {
                    // GetBaseException walks to the innermost inner exception, so reflection
                    // wrappers are removed and the script's own error is recorded.
                    Exception beErr = err.GetBaseException();
                    scriptRunTimeExceptions[forBeforeMapping] = beErr;
                    // Handlers run inside the catch; an exception thrown by a handler leaves
                    // RunScriptHook.
                    OnRuntimeError(new RuntimeErrorEventArgs(beErr, forBeforeMapping));
                }
            }
        }

        internal void CompileScript() {
            // Errors from the previous compile are always dropped first, so IsScriptReady reflects
            // only the current text.
            scriptErrors.Clear();
            // An empty script forgets all recorded runtime errors and releases the old assembly
            // without compiling anything. A non-empty recompile keeps earlier runtime errors until
            // the hooks run again.
            if (scriptText.Length == 0) {
                scriptRunTimeExceptions.Clear();
                ScriptEvaluator.DeleteTempFiles(ref assemblyCache, ref parameters);
                return;
            }
            // The previous assembly's files are released before the new build writes to the same
            // debug folder.
            ScriptEvaluator.DeleteTempFiles(ref assemblyCache, ref parameters);
            // Any compile errors go into scriptErrors; the parameters used come back through out
            // for the next DeleteTempFiles call.
            assemblyCache = ScriptEvaluator.CompileAssembly("CSharp", scriptText, scriptErrors, scriptDebugString, true, out parameters);
        }

        internal bool IsScriptReady() {
            // Ready means either no script at all or a clean compile with an assembly. Example:
            // non-empty text with one compile error gives false.
            return this.scriptText.Length == 0 || (this.scriptErrors.Count == 0 && this.assemblyCache != null);
        }

        internal string GetSourceCode() {
            return scriptText;
        }

        internal void SetSourceCode(string value) {
            // Every assignment recompiles, even when the text has not changed.
            scriptText = value;
            CompileScript();
        }

        /// <summary>
        /// The returned text is also used as the template path stem, so changing it changes the
        /// class name that the hooks are looked up in.
        /// </summary>
        internal static string GetBaseDirectory() { return @"WiimoteScript"; }
        /// <summary>
        /// Produces "WiimoteScriptClass", the class RunScriptHook and the immediate evaluator look
        /// for and the class the default template declares.
        /// </summary>
        internal static string GetScriptTemplatePath() { return GetBaseDirectory() + "Class"; }
        /// <summary>
        /// Passed to the immediate evaluator as the host assembly name; it is the same text as
        /// GetBaseDirectory.
        /// </summary>
        internal static string GetHostAssemblyName() { return @"WiimoteScript"; }
        internal static string GetDefaultCode() {
            // The template's method names match the "BeforeMapping" and "AfterMapping" names that
            // RunScriptHook invokes. It invokes them as static methods, and the script has no
            // using line, so the mapper's type is named in full.
            return @"
	public class WiimoteScriptClass
	{
		// Params contains:
		// Params[0] = The WiimotePPJoyController or WiiMousePPJoyController that calls this script
		public static void BeforeMapping(WiiMouseUtils.WiiMousePPJoy.WiimoteScriptPPJoyMapper Mapper)
		{
			// ENTER INITIALIZATION CODE HERE
		}

		public static void AfterMapping(WiiMouseUtils.WiiMousePPJoy.WiimoteScriptPPJoyMapper Mapper)
		{
			// ENTER MAPPING CODE HERE
		}
	}
";
        }
        /// <summary>
        /// The true key holds BeforeMapping's result and the false key AfterMapping's. ContainsKey
        /// avoids KeyNotFoundException before the first run or after an empty script clears the
        /// table.
        /// </summary>
        internal Exception GetBeforeMappingError() { return scriptRunTimeExceptions.ContainsKey(true) ? scriptRunTimeExceptions[true] : null; }
        internal Exception GetAfterMappingError() { return scriptRunTimeExceptions.ContainsKey(false) ? scriptRunTimeExceptions[false] : null; }
    }
}
