/*
 * Bridges one Wiimote into a named-pipe hub that all instances of this controller share. Each
 * report goes through the pointer state, is handed synchronously to the UI thread, is mapped into
 * CurrentData and DeviceInfo, and is then forwarded to the static WiimoteMouseBridge.
 * ActiveControllerCount reference-counts the hub: the first constructor creates it, and the last
 * Dispose sends a final state with the flag false and then disposes it. Settings are stored under
 * the keys of a private enum and applied through the pointer state's accessors.
 */
using WiiMouseUtils;
using WiiMouseUtils.WiiMouseNamedPipe;
using WiiMouseUtils.WiiMousePointer;
using System;
using System.IO.Pipes;
using WiiMouseUtils.Processing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;
using WiimoteLib;
using ButtonState = WiimoteLib.ButtonState;
using PointF = System.Drawing.PointF;

namespace WiiMouseUtils.WiiMouseNamedPipe
{
    sealed class WiiMouseNamedPipeController : WiiMouseBaseController
    {
        #region Constructors
        /// <summary>
        /// Shared by all instances and non-null only while ActiveControllerCount is above zero. The
        /// report handler reaches it without a null check, so it has to exist before a Wiimote is
        /// attached.
        /// </summary>
        protected static WiimoteMouseBridge SharedPipeHub;

        /// <summary>
        /// Set on the first Dispose, so the finalizer and an explicit Dispose release the shared
        /// hub only once between them.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Filled once by SerializeSettings at construction and returned unchanged by
        /// GetSettingsText; later setting changes do not update it.
        /// </summary>
        protected string PipePath;

        protected WiimoteInterop.WiimoteData CurrentData = new WiimoteInterop.WiimoteData();

        protected WiimoteInterop.WiimoteDeviceInfo DeviceInfo = new WiimoteInterop.WiimoteDeviceInfo();

        protected PointerState PointerState = new PointerState();

        protected ExtensionType ActiveExtension = ExtensionType.None;

        /// <summary>
        /// Every report and extension event overwrites this with whether the device has Motion
        /// Plus, so a value loaded from settings lasts only until the next report.
        /// </summary>
        protected bool MotionPlusEnabled = true;

        protected bool Initialized = true;

        internal WiiMouseNamedPipeController(WiimoteHandle source, Control owner, int index) : 
                base(index)
        {
            this.PointerState.SetOffScreenMode(OffScreenModeType.NaN);
            // The hub is acquired before SetWiimote subscribes the report handlers, because
            // OnWiimoteReport forwards to SharedPipeHub.
            this.AcquireSharedPipe();
            this.SetWiimote(source);
            this.DeviceInfo.HIDDevicePath = this.GetWiimote().GetDevicePath();
            this.DeviceInfo.Available = true;
            // Button changes are mapped as they happen, with the extension passed as
            // UnknownExtension rather than the tracked ActiveExtension.
            this.PointerState.AddButtonChangedHandler(delegate (ButtonState changed, ButtonState current)
            {
                WiimoteStateMapper.MapButtons(this.GetWiimote(), current, ref this.CurrentData, ref this.DeviceInfo, ExtensionType.UnknownExtension);
            });
            this.syncControl = owner;
            this.PipePath = this.SerializeSettings();
        }
        #endregion

        #region Deconstructor
        /// <summary>
        /// Counts the instances holding the hub; zero means no hub exists.
        /// </summary>
        protected static int ActiveControllerCount = 0;

        ~WiiMouseNamedPipeController()
        {
            // Makes sure the hub count drops even when the controller is never disposed
            // explicitly.
            this.Dispose();
        }
        #endregion

        #region Named Pipe Methods
        protected void AcquireSharedPipe()
        {
            if(ActiveControllerCount == 0)
            {
                SharedPipeHub = new WiimoteMouseBridge();
            }
            ActiveControllerCount++;
        }

        protected void ReleaseSharedPipe()
        {
            // Before the count drops, this controller's current state is pushed with the flag
            // false, the same call OnExtensionChanged makes when an extension goes inactive.
            SharedPipeHub.ProcessWiimoteState(this.GetWiimote().GetState(), this, false);
            ActiveControllerCount--;
            // When the last instance releases, the hub is disposed and nulled, so the next
            // constructor builds a fresh one.
            if(ActiveControllerCount == 0)
            {
                SharedPipeHub.Dispose();
                SharedPipeHub = null;
            }
        }
        #endregion

        #region Core Properties
        internal override WiimoteHandle GetWiimote()
        {
            return base.GetWiimote();
        }

        internal override void SetWiimote(WiimoteHandle source)
        {
            // Handlers are detached from the old handle before the base replaces it, so a
            // reassigned controller stops receiving reports from its previous Wiimote.
            if(this.wiimote != null)
            {
                this.wiimote.RemoveStateChanged(new EventHandler<WiimoteReportArgs>(this.OnWiimoteReport));
                this.wiimote.RemoveExtensionHandler(new EventHandler<ExtensionEventArgs>(this.OnAccelReport));
            }
            base.SetWiimote(source);
            if(this.wiimote != null)
            {
                this.wiimote.AddStateChanged(new EventHandler<WiimoteReportArgs>(this.OnWiimoteReport));
                this.wiimote.AddExtensionHandler(new EventHandler<ExtensionEventArgs>(this.OnAccelReport));
            }
        }

        internal void SetCursorSensitivity(float degrees)
        {
            this.PointerState.TryAlignOrientation(this.wiimote.GetState(), MathUtil.DegreesToRadians(degrees));
        }

        internal override ControllerRenderBase GetExtensionController()
        {
            return this.PointerState;
        }
        #endregion

        #region Core Event Handlers
        protected override void OnExtensionChanged(Object sender, StateChangedEventArgs e)
        {
            // The state is forwarded with the flag false only when the extension goes inactive and
            // the hub still exists; the base handler runs in either case.
            if(!e.IsActive && SharedPipeHub != null)
            {
                SharedPipeHub.ProcessWiimoteState(wiimote.GetState(), this, false);
            }
            base.OnExtensionChanged(sender, e);
        }

        protected void OnWiimoteReport(Object sender, WiimoteReportArgs e)
        {
            // Any exception raised while a report is handled, including one from the UI invoke, is
            // caught and discarded. The remaining steps are skipped for that report only.
            try
            {
                this.SetMotionPlusEnabled(this.GetWiimote().HasMotionPlus());
                this.PointerState.ProcessState(this.wiimote, e.state);
                // Control.Invoke runs OnWiimoteState on the owner control's UI thread and blocks
                // this thread until it returns, so UI handlers see each report before the mapping
                // below runs.
                this.syncControl.Invoke(new WiiMouseBaseController.StateChangedHandler(this.OnWiimoteState), new Object[] 
                {
                this,
                e
            });
                // The mapping uses ActiveExtension as it stood after the previous report.
                // ActiveExtension is updated only after UpdateReport, so a newly attached
                // extension appears in the mapped data one report later.
                WiimoteStateMapper.MapState(this.GetWiimote(), ref this.CurrentData, ref this.DeviceInfo, this.ActiveExtension, false);
                this.PointerState.UpdateReport(e.state.ExtensionType, ref this.CurrentData, ref this.deviceInfo, this.ActiveExtension);
                if(e.state.Extension)
                {
                    this.ActiveExtension = e.state.ExtensionType;
                } else
                {
                    this.ActiveExtension = ExtensionType.None;
                }
                // Forwarding is the last step and happens only while the device is connected, so
                // the hub is called after CurrentData and DeviceInfo reflect this report.
                if(this.GetWiimote() != null && this.GetWiimote().IsConnected())
                {
                    SharedPipeHub.ProcessWiimoteState(e.state, this, true);
                }
            } catch
            {
            }
        }

        protected void OnAccelReport(Object sender, ExtensionEventArgs e)
        {
            this.SetMotionPlusEnabled(this.GetWiimote().HasMotionPlus());
            // A connected extension switches the device to the IR, extension and accelerometer
            // report; a disconnect falls back to IR plus accelerometer.
            if(e.isConnected)
            {
                this.GetWiimote().SetReportType(InputReport.IRExtensionAccel, true);
            } else
            {
                this.GetWiimote().SetReportType(InputReport.IRAccel, true);
            }
        }
        #endregion

        #region Get Set Properties
        protected override Boolean IsSensorEnabled()
        {
            return this.IsMotionPlusEnabled();
        }

        internal Boolean IsMotionPlusEnabled()
        {
            return this.MotionPlusEnabled;
        }

        internal void SetMotionPlusEnabled(Boolean enabled)
        {
            this.MotionPlusEnabled = enabled;
            // The flag is always stored, but it reaches the device only when a handle is attached
            // and connected.
            if(this.GetWiimote() != null && this.GetWiimote().IsConnected())
            {
                this.GetWiimote().EnableMotionPlus(this.MotionPlusEnabled);
            }
        }

        internal override string GetDisplayName()
        {
            return StringDecoder.Decode(-1375333462);
        }

        internal override string GetFileExtension()
        {
            return StringDecoder.Decode(-1375333445);
        }

        internal WiimoteInterop.WiimoteData GetWiimoteData()
        {
            return this.CurrentData;
        }

        internal WiimoteInterop.WiimoteDeviceInfo GetDeviceInfo()
        {
            return this.DeviceInfo;
        }

        internal Boolean IsOffScreenAllowed()
        {
            // Reads the pointer state's smoothing flag, which SetOffScreenAllowed also writes.
            return this.PointerState.IsSmoothingEnabled();
        }

        internal void SetOffScreenAllowed(Boolean allowed)
        {
            this.PointerState.SetSmoothingEnabled(allowed);
        }

        internal float GetDeadZone()
        {
            return this.PointerState.GetScale();
        }

        internal void SetDeadZone(float value)
        {
            this.PointerState.SetScale(value);
        }

        internal float GetJitterStop()
        {
            PointF threshold = this.PointerState.GetSmoothingThreshold();
            // The mean of the X and Y smoothing thresholds; for example, 2 and 4 give 3.
            // SetJitterStop writes one value to both axes, so a set followed by a get returns the
            // same number.
            return (threshold.X + this.PointerState.GetSmoothingThreshold().Y) / 2f;
        }

        internal void SetJitterStop(float value)
        {
            this.PointerState.SetSmoothingThreshold(new PointF(value, value));
        }

        internal float GetSmoothing()
        {
            return this.PointerState.GetSmoothingDivisor();
        }

        internal void SetSmoothing(float value)
        {
            this.PointerState.SetSmoothingDivisor(value);
        }
        #endregion

        #region Settings Methods
        internal override void ShowSettings2(String title)
        {
            using(ControllerSettingsForm dialog = new ControllerSettingsForm())
            {
                dialog.SetController(this);
                // A decoded string and the title are appended only for a non-empty title; an empty
                // title leaves the caption as the form set it.
                if(title.Length > 0)
                {
                    dialog.Text = dialog.Text + StringDecoder.Decode(-1375337940) + title;
                }
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Integer keys for this controller's settings. ReadSettings and WriteSettings must use the
        /// same member for each value so that written values can be read back.
        /// </summary>
        private enum SettingNames : int
        {
            MotionPlusEnable = 0,
            Smoothing = 1,
            JitterStop = 2,
            DeadZone = 3,
            AllowOffScreenMovements = 4
        }

        protected override void ReadSettings(SettingsReader reader)
        {
            base.ReadSettings(reader);
            this.SetMotionPlusEnabled(reader.Read(SettingNames.MotionPlusEnable, this.IsMotionPlusEnabled()));
            this.SetSmoothing(reader.Read(SettingNames.Smoothing, this.GetSmoothing()));
            this.SetJitterStop(reader.Read(SettingNames.JitterStop, this.GetJitterStop()));
            this.SetDeadZone(reader.Read(SettingNames.DeadZone, this.GetDeadZone()));
            this.SetOffScreenAllowed(reader.Read(SettingNames.AllowOffScreenMovements, this.IsOffScreenAllowed()));
        }

        protected override void WriteSettings(KeyValueWriter writer)
        {
            base.WriteSettings(writer);
            writer.Write(SettingNames.MotionPlusEnable, this.IsMotionPlusEnabled());
            writer.Write(SettingNames.Smoothing, this.GetSmoothing());
            writer.Write(SettingNames.JitterStop, this.GetJitterStop());
            writer.Write(SettingNames.DeadZone, this.GetDeadZone());
            writer.Write(SettingNames.AllowOffScreenMovements, this.IsOffScreenAllowed());
        }
        #endregion

        #region Notify Icon Methods
        #region Menu Methods
        internal override Boolean SupportsSettings()
        {
            return true;
        }

        internal override string GetSettingsText()
        {
            return this.PipePath;
        }
        #endregion
        #endregion
        internal static int GetConnectionCount()
        {
            // Zero when there is no hub or its connection is not listening; otherwise the client
            // count on the shared connection, which is the same for every instance.
            if(WiiMouseNamedPipeController.SharedPipeHub != null && WiiMouseNamedPipeController.SharedPipeHub.GetConnection().IsListening())
            {
                return WiiMouseNamedPipeController.SharedPipeHub.GetConnection().GetClients().Count;
            }
            return 0;
        }

        public override void Dispose(Boolean disposing)
        {
            // The flag is set before the release, so a second call skips the release but still
            // reaches the base Dispose.
            if(!this.disposed)
            {
                this.disposed = true;
                ReleaseSharedPipe();
            }
            base.Dispose(disposing);
        }
    }
}
