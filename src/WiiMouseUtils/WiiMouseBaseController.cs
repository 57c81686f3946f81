using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using static WiimoteInterop;
using System.Globalization;
using System.Text;

namespace WiiMouseUtils
{
    /// <summary>
    /// Base class for wrapping interactions with human interface devices.
    /// </summary>
    /// <remarks>The base class to inherit from when implementing a new type of "Mode" for WiiMouse.</remarks>
    internal abstract class WiiMouseBaseController : IDisposable
    {
        /// <summary>
        /// Delegate that WiiMouseControllers call when they have changed their state.
        /// </summary>
        internal delegate void StateChangedHandler(WiiMouseBaseController controller, WiimoteReportArgs args);

        /// <summary>
        /// Delegate that WiiMouseControllers call when their device is no longer active.
        /// </summary>
        internal delegate void ControllerChangedHandler(WiiMouseBaseController controller);

        /// <summary>
        /// A dumb container to facilitate storing options in a ContextMenuStrip on a
        /// WiiMouseBaseController.
        /// </summary>
        protected sealed class MenuCommand
        {
            protected WiiMouseBaseController.MenuAction action;
            protected string path;

            internal MenuCommand(WiiMouseBaseController.MenuAction action, string path)
            {
                this.action = action;
                this.path = path;
            }

            internal MenuCommand(WiiMouseBaseController.MenuAction action)
            {
                this.action = action;
            }

            internal void Execute(WiiMouseBaseController controller)
            {
                switch (action)
                {
                    case MenuAction.ImportFile:
                        // Only ImportFile uses path; the other actions are built without one.
                        controller.ReadSettingsFile(path);
                        break;
                    case MenuAction.ShowSettings:
                        controller.ShowSettings2(string.Empty);
                        break;
                    case MenuAction.ExportSettings:
                        controller.ExportSettingsFile();
                        break;
                    case MenuAction.ImportSettings:
                        controller.ImportSettingsFile();
                        break;
                    default:
                        break;
                }
            }

            public override string ToString()
            {
                switch (action)
                {
                    case MenuAction.ImportFile:
                        return Path.GetFileNameWithoutExtension(path);
                    case MenuAction.ExportSettings:
                        return StringDecoder.Decode(-1375335269);
                    case MenuAction.ShowSettings:
                        return StringDecoder.Decode(-1375335260);
                    case MenuAction.ImportSettings:
                        return StringDecoder.Decode(-1375335221);
                    default:
                        return base.ToString();
                }
            }
        }

        /// <summary>
        /// The device, if any, that this controller is operating on.
        /// </summary>
        protected WiimoteHandle wiimote;

        /// <summary>
        /// The state display for this controller's settings dialog.
        /// </summary>
        protected WiimoteForm controllerForm;

        /// <summary>
        /// Cached data about the current state of this controller's device.
        /// </summary>
        protected WiimoteData wiimoteData;
        /// <summary>
        /// Cached data about the device this controller works on.
        /// </summary>
        protected WiimoteDeviceInfo deviceInfo;
        /// <summary>
        /// The unique identification number of this controller.
        /// </summary>
        protected int controllerId;

        /// <summary>
        /// Rules to determine when to disable this controller.
        /// </summary>
        protected WiimoteFilter filter;

        /// <summary>
        /// The WindowForms Control this controller synchronizes with.
        /// </summary>
        protected System.Windows.Forms.Control syncControl;

        private StateChangedHandler stateChanged;
        private ControllerChangedHandler controllerChanged;

        internal abstract string GetDisplayName();

        internal abstract string GetFileExtension();

        internal abstract ControllerRenderBase GetExtensionController();

        protected abstract bool IsSensorEnabled();

        /// <summary>
        /// Unique identification number for the output screen to emulate computer input on.
        /// This is normally -2.
        /// </summary>
        protected int screen = -2;

        /// <summary>
        /// Whether this controller wants to be enabled.
        /// </summary>
        /// <remarks>
        /// Power save settings are managed independently between this instance variable
        /// and the power saving filter.
        /// </remarks>
        protected bool enabled = true;

        private const uint MouseEventWheel = 0x0800;
        private const uint MouseEventHWheel = 0x1000;
        private const uint MouseEventVirtualDesk = 0x4000;
        private const int WM_HSCROLL = 0x0114;
        private const int WM_VSCROLL = 0x0115;

        /// <summary>
        /// Registers the four form-state notifications that are routed to the virtual OnResumed,
        /// OnSuspended, OnLocked and OnUnlocked hooks. Dispose removes them again.
        /// </summary>
        internal WiiMouseBaseController(int id)
        {
            controllerId = id;
            FormSingleton.AddClosedHandler(new FormSingleton.StateChangedHandler(OnSuspend));
            FormSingleton.AddShownHandler(new FormSingleton.StateChangedHandler(OnResume));
            FormSingleton.AddOpeningHandler(new FormSingleton.StateChangedHandler(OnLock));
            FormSingleton.AddOpenedHandler(new FormSingleton.StateChangedHandler(OnDisplayChanged));
        }

        /// <summary>
        /// Protects access to add to the state changed handlers.
        /// For thread-safety, the MethodImplAttribute must be present on both +=/-= operations.
        /// </summary>
        /// <param name="value"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void AddStateChanged(StateChangedHandler value)
        {
            stateChanged += value;
        }

        /// <summary>
        /// Protects access to remove from the state changed handlers.
        /// For thread-safety, the MethodImplAttribute must be present on both +=/-= operations.
        /// </summary>
        /// <param name="value"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void RemoveStateChanged(StateChangedHandler value)
        {
            stateChanged -= value;
        }

        /// <summary>
        /// Protects access to add to the controller changed handlers.
        /// For thread-safety, the MethodImplAttribute must be present on both +=/-= operations.
        /// </summary>
        /// <param name="value"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void AddControllerChanged(ControllerChangedHandler value)
        {
            controllerChanged += value;
        }

        /// <summary>
        /// Protects access to remove from the controller changed handlers.
        /// For thread-safety, the MethodImplAttribute must be present on both +=/-= operations.
        /// </summary>
        /// <param name="value"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void RemoveControllerChanged(ControllerChangedHandler value)
        {
            controllerChanged -= value;
        }

        /// <summary>
        /// Disposes of the settings dialog associated with this controller.
        /// </summary>
        internal void CloseForm()
        {
            if (controllerForm != null)
            {
                // The field is cleared before Close so that OnFormClosed, raised during Close,
                // finds nothing to unhook and the dialog is not released twice.
                WiimoteForm temp = controllerForm;
                SetControllerForm(null);
                temp.Close();
                temp.Dispose();
            }
        }

        /// <summary>
        /// Creates and displays this controller's settings dialog, if one does not already exists.
        /// If one already existed, it will be brought to the foreground on the screen.
        /// </summary>
        internal void ShowForm()
        {
            if (controllerForm == null)
            {
                // SetControllerForm is used rather than a plain assignment so the FormClosed hook
                // is attached; that hook clears the field when the user closes the dialog.
                SetControllerForm(new WiimoteForm());
                controllerForm.Show();
            }
            else
            {
                controllerForm.BringToFront();
            }
        }

        /// <summary>
        /// Whether the input of this controller is disabled. False by default.
        /// </summary>
        /// <returns></returns>
        virtual internal bool IsDisabledInput()
        {
            return false;
        }

        /// <summary>
        /// Whether the power saving filter may be enabled for this controller.
        /// </summary>
        /// <returns></returns>
        virtual protected bool CanEnable()
        {
            return false;
        }

        /// <summary>
        /// Read whether this controller is allowed or disallowed to be enabled.
        /// </summary>
        /// <returns>True if enabled, false if not.</returns>
        internal bool IsFilterActive()
        {
            // This is true when no filter exists yet, meaning no device is set, or when power
            // saving is off. It is the opposite of IsPowerSaving.
            return filter == null || !filter.PowerSave;
        }

        /// <summary>
        /// Event handler to update this controller's settings dialog when it is closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            if (sender == controllerForm)
            {
                SetControllerForm(null);
            }
        }

        /// <summary>
        /// Event handler that filters the state reported by this controller's device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnWiimoteStateChanged(object sender, WiimoteReportArgs e)
        {
            // Runs on the device's reporting thread. The filter is consulted first; only when it
            // declines the state is the state swapped for the filtered copy through syncControl,
            // so the filtering itself runs on the UI thread.
            if (!filter.ProcessWiimoteState(e.state))
            {
                try
                {
                    // Be sure to only filter the state on the UI thread.
                    e.state = (WiimoteLib.WiimoteState)syncControl.Invoke(new Func<WiimoteLib.WiimoteState, WiimoteLib.WiimoteState>(filter.FilterState), e.state);
                }
                catch { }
            }
        }

        /// <summary>
        /// Event handler to notify the UI-thread when this controller's device is no longer active.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnExtensionChanged(object sender, StateChangedEventArgs e)
        {
            // Device info is only refreshed when the device goes inactive, so the settings dialog
            // shows the dropped state before listeners are told.
            if (!e.IsActive)
            {
                UpdateDeviceInfo();
            }
            if (!e.IsActive && controllerChanged != null)
            {
                // Listeners are raised on the UI thread when a sync control exists; without one
                // they run on the calling thread, which may be the device thread.
                if (syncControl != null) syncControl.Invoke(controllerChanged, this);
                else controllerChanged(this);
            }
        }

        protected void OnResume()
        {
            OnResumed();
        }

        protected void OnSuspend()
        {
            OnSuspended();
        }

        protected void OnDisplayChanged()
        {
            OnUnlocked();
        }

        protected void OnLock()
        {
            OnLocked();
        }

        virtual protected void OnResumed()
        {
        }

        virtual protected void OnSuspended()
        {
        }

        virtual protected void OnLocked()
        {
        }

        virtual protected void OnUnlocked()
        {
        }

        #region Protected Interface Methods

        virtual protected PointF MapToPointF(int screenx, int screeny)
        {
            return ScreenGeometry.ToNormalizedPoint(
                screen,
                screenx,
                screeny);
        }

        virtual protected PointF MapPointToPointF(Point screenPoint)
        {
            return MapToPointF(screenPoint.X, screenPoint.Y);
        }

        virtual protected Point MapToPoint(float clientx, float clienty)
        {
            return ScreenGeometry.ToAbsolutePoint(
                screen,
                clientx,
                clienty);
        }

        virtual protected Point MapPointFToPoint(PointF client)
        {
            return MapToPoint(client.X, client.Y);
        }

        /// <summary>
        /// Injects mouse input. Wheel events may instead be sent as scroll messages
        /// to the window under the given point.
        /// </summary>
        virtual protected void OnMouseEvent(UInt32 EventTypes, Point screen, int SignedWheelDelta, bool is16bit)
        {
            // Horizontal wheel events, and vertical wheel events not flagged 16-bit, are the ones
            // that may fall back to scroll messages when wheel input is unsupported.
            if (EventTypes == MouseEventHWheel || (EventTypes == MouseEventWheel && !is16bit))
            {
                if (!LayeredWindowNative.SupportsWheelInput())
                {
                    // The scroll message goes to the window under the given point, not to the
                    // focused window. With no window there, the event is dropped.
                    IntPtr winAtCursor = LayeredWindowNative.WindowFromPoint(new LayeredWindowNative.NativePoint(screen.X, screen.Y));
                    if (winAtCursor == IntPtr.Zero)
                    {
                        return;
                    }
                    // wParam picks the scroll direction: for the vertical wheel a positive delta
                    // sends 0 and anything else sends 1; for the horizontal wheel a negative delta
                    // sends 0. For example, a delta of +120 on the vertical wheel sends 0, and a
                    // delta of 0 sends 1. One message is sent per event, whatever the size of the
                    // delta.
                    LayeredWindowNative.SendMessage(winAtCursor, EventTypes == MouseEventWheel ? WM_VSCROLL : WM_HSCROLL, (IntPtr)(EventTypes == MouseEventWheel ? (SignedWheelDelta > 0 ? 0 : 1) : (SignedWheelDelta < 0 ? 0 : 1)), IntPtr.Zero);
                    return;
                }
            }

            // The virtual-desk flag is always added, so X and Y are read against the whole virtual
            // desktop rather than only the primary screen.
            InputSimulator.SendMouseEvent(screen.X, screen.Y, SignedWheelDelta, EventTypes | MouseEventVirtualDesk);
        }

        #endregion

        virtual protected void OnWiimoteState(WiiMouseBaseController controller, WiimoteReportArgs args)
        {
            if (stateChanged != null) stateChanged(this, args);
            UpdateDeviceInfo();
        }

        #region -= Display Updating Code =-

        /// <summary>
        /// Repaints the current state of this controller displayed, if this controller
        /// has a settings dialog open.
        /// </summary>
        protected void UpdateDeviceInfo()
        {
            // Nothing is done while no settings dialog is open. With no device, the cached data is
            // reset to empty so the dialog shows a blank state.
            if (controllerForm != null)
            {
                if (GetWiimote() != null)
                {
                    WiimoteStateMapper.ResetPointerState(ref wiimoteData, ref deviceInfo);
                    ApplyDeviceState();
                }
                else
                {
                    wiimoteData = new WiimoteData();
                    deviceInfo = new WiimoteDeviceInfo();
                }
                // Invoke blocks the caller until the UI thread has repainted, so this method may
                // be called from the device thread.
                controllerForm.Invoke(new WiimoteForm.WiimoteUpdateHandler(controllerForm.UpdateDisplay), wiimoteData, deviceInfo);
            }
        }

        virtual internal void ApplyDeviceState()
        {
            wiimoteData.ID = GetId();
            deviceInfo.ID = GetId();
            deviceInfo.Available = GetWiimote() != null && GetWiimote().IsAvailable();
            // The extension report is filled in before the base mapping, and the base mapping is
            // always run, even with no device.
            if (GetWiimote() != null && GetExtensionController() != null)
            {
                GetExtensionController().UpdateReport(GetWiimote().GetExtension().ExtensionType, ref wiimoteData, ref deviceInfo, WiimoteLib.ExtensionType.UnknownExtension);
            }
            WiimoteStateMapper.MapStateWithoutExtension(GetWiimote(), ref wiimoteData, ref deviceInfo, true);
        }

        #endregion

        #region -= Settings value fetch/store code =-

        /// <summary>
        /// Gets the currently assigned settings dialog, or null.
        /// </summary>
        /// <returns></returns>
        internal WiimoteForm GetControllerForm()
        {
            return controllerForm;
        }

        /// <summary>
        /// Hooks up a settings dialog with this controller, so that it is
        /// released when the dialog is closed.
        /// </summary>
        /// <param name="value"></param>
        internal void SetControllerForm(WiimoteForm value)
        {
            // Setting the same form again does nothing, which keeps the FormClosed handler from
            // being attached twice.
            if (controllerForm != value)
            {
                if (controllerForm != null)
                {
                    controllerForm.FormClosed -= OnFormClosed;
                }
                controllerForm = value;
                if (controllerForm != null)
                {
                    controllerForm.FormClosed += OnFormClosed;
                }
            }
        }

        /// <summary>
        /// Gets the currently selected output screen identifier.
        /// Default value is -2.
        /// </summary>
        /// <returns></returns>
        virtual internal int GetScreen()
        {
            return screen;
        }

        /// <summary>
        /// Sets the currently selected output screen identifier.
        /// </summary>
        virtual internal void SetScreen(int value)
        {
            screen = value;
        }

        /// <summary>
        /// Determines whether this controller is forced to a disabled state.
        /// </summary>
        /// <returns></returns>
        internal bool IsPowerSaving()
        {
            return filter != null && filter.PowerSave;
        }

        /// <summary>
        /// Determines whether this controller is
        /// attempting to be enabled by the user.
        /// </summary>
        /// <returns>True if this specific controller wants to be enabled.</returns>
        internal bool IsEnabled()
        {
            return enabled;
        }

        /// <summary>
        /// Determines whether this controller shall be
        /// allowed to be selected for use.
        /// </summary>
        /// <param name="value">True if this specific controller wants to be enabled, otherwise false.</param>
        internal void SetEnabled(bool value)
        {
            // The filter is only touched when the flag actually changes. With no device there is
            // no filter yet; SetWiimote applies the flag later.
            if (enabled != value)
            {
                enabled = value;
                if (filter != null)
                {
                    filter.Enabled = CanEnable() && enabled;
                }
            }
        }

        /// <summary>
        /// Gets whatever device this WiiMouseBaseController
        /// is operating on, if any.
        /// </summary>
        /// <returns></returns>
        virtual internal WiimoteHandle GetWiimote()
        {
            return wiimote;
        }

        /// <summary>
        /// Operates this WiiMouseBaseController instance on a device.
        /// </summary>
        /// <param name="value"></param>
        virtual internal void SetWiimote(WiimoteHandle value)
        {
            // start break-down of last operating wiimote
            if (wiimote != null)
            {
                // Tear down the filter built for the previous device before the new device gets
                // its own; each device owns exactly one filter. This block assumes filter is
                // non-null whenever wiimote is non-null, which the setup below keeps.
                filter.Dispose();
                wiimote.RemoveExtensionChanged(this.OnExtensionChanged);
                wiimote.RemoveStateChanged(this.OnWiimoteStateChanged);
            }
            // set and start up on this Wiimote, if any
            wiimote = value;
            if (wiimote != null)
            {
                // A fresh filter per device, created before the handlers are attached, so the
                // state handler never sees a null filter. Its Enabled flag mixes the subclass's
                // CanEnable with the user's enabled flag; SetEnabled keeps the same rule.
                filter = new WiimoteFilter(wiimote);
                filter.Enabled = CanEnable() && enabled;
                wiimote.AddExtensionChanged(this.OnExtensionChanged);
                wiimote.AddStateChanged(this.OnWiimoteStateChanged);
                // The sensor choice is made by the subclass, once per SetWiimote, so a mode that
                // changes IsSensorEnabled later has to call SetWiimote again for it to take
                // effect.
                wiimote.SetSensorEnabled(this.IsSensorEnabled());
            }
        }

        /// <summary>
        /// Gets the UID for this WiiMouse controller instance.
        /// </summary>
        /// <returns></returns>
        internal int GetId()
        {
            return controllerId;
        }

        #endregion

        virtual internal void AttachToForm(Form form)
        {
        }

        /// <summary>
        /// Encodes a string for storing in user settings.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string EncodeTo64ForSettings(string input)
        {
            // ASCII encoding turns any non-ASCII character into '?', so such text does not
            // round-trip. '=' padding is swapped for '\xFE' and swapped back on decode; an input
            // with no padding, such as "abc" becoming "YWJj", is unchanged by the swap.
            byte[] storedBytes = System.Text.Encoding.ASCII.GetBytes(input);
            string ret = System.Convert.ToBase64String(storedBytes).Replace('=', '\xFE');
            return ret;
        }

        /// <summary>
        /// Decodes a string stored in user settings.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string DecodeFrom64ForSettings(string input)
        {
            // FromBase64String throws on malformed input; this method does not catch it.
            byte[] storedBytes = System.Convert.FromBase64String(input.Replace('\xFE', '='));
            string ret = System.Text.Encoding.ASCII.GetString(storedBytes);
            return ret;
        }

        /// <summary>
        /// Reads this controller's stored settings.
        /// </summary>
        virtual protected void ReadSettings(SettingsReader storage)
        {
            // Data with no version is treated as version 1. Version 1 data is parsed with the
            // current culture, while version 2, which WriteSettings always writes, keeps the
            // reader's default format provider.
            int controllerVersion = storage.Read(SettingNames.BaseVersion, 1);
            if (controllerVersion == 1)
            {
                storage.FormatProvider = CultureInfo.CurrentCulture;
            }
        }

        virtual protected void WriteSettings(KeyValueWriter storage)
        {
            storage.Write(SettingNames.BaseVersion, 2);
        }

        private enum SettingNames
        {
            BaseVersion
        }

        #region -= Protected Menu Strip Helpers =-

        protected void AddMenuItem(ToolStripMenuItem file, MenuCommand command, EventHandler del)
        {
            ToolStripMenuItem thisOption = new ToolStripMenuItem(command.ToString());
            thisOption.Tag = command;
            if (del != null)
            {
                thisOption.Click += del;
            }
            file.DropDownItems.Add(thisOption);
        }

        protected void AddMenuHeader(ToolStripMenuItem file, string fixedMenuOption)
        {
            // An empty title adds a separator instead of a header item. A null title throws.
            if (fixedMenuOption.Length == 0)
            {
                ToolStripSeparator simpleSep = new ToolStripSeparator();
                file.DropDownItems.Add(simpleSep);
            }
            else
            {
                ToolStripMenuItem header = new ToolStripMenuItem(fixedMenuOption);
                header.Font = new Font(header.Font, FontStyle.Bold | FontStyle.Italic);
                file.DropDownItems.Add(header);
            }
        }

        protected void OnMenuItemClick(object sender, EventArgs e)
        {
            // Only menu items that carry a MenuCommand tag do anything, so header items added
            // without a handler are ignored.
            if (sender is ToolStripMenuItem && ((ToolStripMenuItem)sender).Tag is MenuCommand)
            {
                ((MenuCommand)((ToolStripMenuItem)sender).Tag).Execute(this);
            }
        }

        #endregion

        #region -= User interface data serialization =-

        virtual internal string GetSettingsKey()
        {
            return this.GetType().Name; // Generic name for serialization
        }

        internal void BuildImportMenu(ToolStripMenuItem file, string ext)
        {
            if (SupportsSettings())
            {
                // Add file list
                string[] fileNames = FindSettingFiles(ext, false);
                // The header and the trailing separator are only added when at least one settings
                // file is found.
                if (fileNames != null && fileNames.Length > 0)
                {
                    AddMenuHeader(file, StringDecoder.Decode(-1375335212));
                    foreach (string fileName in fileNames)
                    {
                        AddMenuItem(file, new MenuCommand(MenuAction.ImportFile, fileName), OnMenuItemClick);
                    }
                    AddMenuHeader(file, string.Empty);
                }
                // Add settings handling
                AddMenuItem(file, new MenuCommand(MenuAction.ShowSettings), OnMenuItemClick);
                // Add export / import
                AddMenuItem(file, new MenuCommand(MenuAction.ExportSettings), OnMenuItemClick);
                AddMenuItem(file, new MenuCommand(MenuAction.ImportSettings), OnMenuItemClick);
            }
        }

        internal string[] FindSettingFiles(string viaPath, bool recursive)
        {
            try
            {
                return Directory.GetFiles(viaPath, StringDecoder.Decode(-1375335199) + GetFileExtension(), recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            }
            catch
            {
                // Any error, such as a missing folder, gives null rather than an empty array.
                // Callers check for both.
                return null;
            }
        }

        internal bool ExportSettingsFile()
        {
            using (SaveFileDialog saveFile = new SaveFileDialog())
            {
                ConfigureFileDialog(saveFile, StringDecoder.Decode(-1375335170) + GetDisplayName() + StringDecoder.Decode(-1375335156));
                saveFile.OverwritePrompt = true;
                saveFile.CreatePrompt = false;
                bool keepTrying = true;

                while (keepTrying)
                {
                    // The dialog is shown again after a failed write only when the user picked
                    // Cancel in the error box, since WriteSettingsFile already loops on Retry.
                    // Cancelling the file dialog ends with false.
                    if (saveFile.ShowDialog() == DialogResult.OK)
                    {
                        keepTrying = !WriteSettingsFile(saveFile.FileName);
                        if (!keepTrying)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        keepTrying = false;
                    }
                }
            }

            return false;
        }

        internal bool ImportSettingsFile()
        {
            using (OpenFileDialog loadFile = new OpenFileDialog())
            {
                ConfigureFileDialog(loadFile, StringDecoder.Decode(-1375335145) + GetDisplayName() + StringDecoder.Decode(-1375335156));
                loadFile.CheckFileExists = true;
                loadFile.Multiselect = false;
                loadFile.ShowReadOnly = false;
                bool keepTrying = true;

                while (keepTrying)
                {
                    if (loadFile.ShowDialog() == DialogResult.OK)
                    {
                        keepTrying = !ReadSettingsFile(loadFile.FileName);
                        if (!keepTrying)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        keepTrying = false;
                    }
                }
            }

            return false;
        }

        protected void ConfigureFileDialog(FileDialog saveLoad, string title)
        {
            saveLoad.DefaultExt = StringDecoder.Decode(-1375335131) + GetFileExtension();
            saveLoad.Title = title;
            saveLoad.Filter = string.Format(StringDecoder.Decode(-1375335120), GetDisplayName(), GetFileExtension());
            saveLoad.AddExtension = true;
            saveLoad.AutoUpgradeEnabled = true;
            saveLoad.CheckFileExists = saveLoad is OpenFileDialog;
            saveLoad.CheckPathExists = saveLoad is OpenFileDialog;
            saveLoad.FilterIndex = 1;
            saveLoad.SupportMultiDottedExtensions = true;
        }

        internal bool WriteSettingsFile(string fileName)
        {
            bool keepTrying = true;

            while (keepTrying)
            {
                try
                {
                    // The old file is deleted first so that a shorter payload cannot leave
                    // trailing bytes behind. If the write then fails, the old file is already
                    // gone.
                    if (File.Exists(fileName)) File.Delete(fileName);
                    using (StreamWriter file = File.CreateText(fileName))
                    {
                        // File layout: the settings key, one '|', then the serialized settings.
                        // ReadSettingsFile splits on the first '|', so the key must not contain
                        // '|', while the payload may.
                        file.Write(GetSettingsKey());
                        file.Write('|');
                        file.Write(SerializeSettings());
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    keepTrying = System.Windows.Forms.MessageBox.Show(string.Format(StringDecoder.Decode(-1375335053), fileName, ex.ToString()), StringDecoder.Decode(-1375333868), MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry;
                }
            }

            return false;
        }

        internal bool ReadSettingsFile(string fileName)
        {
            bool keepTrying = true;

            while (keepTrying)
            {
                try
                {
                    using (StreamReader reader = File.OpenText(fileName))
                    {
                        string data = reader.ReadToEnd();
                        int bar = data.IndexOf('|');
                        if (bar >= 0)
                        {
                            string it = data.Substring(0, bar);
                            // Only files whose key matches this controller's type name, or
                            // overridden key, are applied. A mismatch or a missing '|' is reported
                            // once and not retried, while I/O errors offer Retry.
                            if (it == GetSettingsKey())
                            {
                                DeserializeSettings(data.Substring(bar + 1));
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show(string.Format(StringDecoder.Decode(-1375333837), fileName), StringDecoder.Decode(-1375333753), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(string.Format(StringDecoder.Decode(-1375333727), fileName), StringDecoder.Decode(-1375333753), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    keepTrying = System.Windows.Forms.MessageBox.Show(string.Format(StringDecoder.Decode(-1375333639), fileName, ex.ToString()), StringDecoder.Decode(-1375333494), MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry;
                }
            }

            return false;
        }

        virtual internal bool SupportsSettings()
        {
            return false;
        }

        internal string SerializeSettings()
        {
            // Controllers that do not support settings write an empty payload and ignore any read
            // payload, though the key is still written.
            if (SupportsSettings())
            {
                KeyValueWriter str = new KeyValueWriter();
                this.WriteSettings(str);
                return str.Text;
            }

            return string.Empty;
        }

        internal void DeserializeSettings(string dataText)
        {
            if (SupportsSettings())
            {
                SettingsReader data = new SettingsReader(dataText);
                this.ReadSettings(data);
            }
        }

        virtual internal void ShowSettings2(string input)
        {

        }

        virtual internal string GetSettingsText()
        {
            return string.Empty;
        }
        #endregion

        protected enum MenuAction
        {
            ImportFile,
            ShowSettings,
            ExportSettings,
            ImportSettings
        }

        #region -= IDispose Support =-

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            // This runs from the finalizer as well, when disposing is false, and then touches a
            // form and shared handlers there too.
            CloseForm();
            // Each removal passes a new delegate over the same method and instance. This matches
            // the one added in the constructor, as delegate equality compares target and method.
            FormSingleton.RemoveClosedHandler(new FormSingleton.StateChangedHandler(OnSuspend));
            FormSingleton.RemoveShownHandler(new FormSingleton.StateChangedHandler(OnResume));
            FormSingleton.RemoveOpeningHandler(new FormSingleton.StateChangedHandler(OnLock));
            FormSingleton.RemoveOpenedHandler(new FormSingleton.StateChangedHandler(OnDisplayChanged));
        }

        ~WiiMouseBaseController()
        {
            Dispose(false);
        }

        #endregion
    }
}
