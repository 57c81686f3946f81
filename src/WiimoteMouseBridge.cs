/*
 * Bridges pipe clients to Wiimote controllers: requests arriving on a message channel are matched
 * to a device entry by DeviceId or to a per-client session by channel id, then forwarded to the
 * controller or its Wiimote handle. Client connect and disconnect callbacks keep the session map
 * in step with open channels. A 20 ms timer refreshes sessions, flushes pending sends and
 * deactivates devices while holding a lock on the device map. ProcessWiimoteState takes that same
 * lock when it pushes controller state in. The constructor starts the channel and then the timer;
 * Dispose detaches the handlers and stops the channel.
 */
using System;

using WiiMouseUtils.WiiMouseNamedPipe;

internal sealed partial class WiimoteMouseBridge : IDisposable
{
    /// <summary>
    /// Ticks every 20 ms, so about 50 times per second, once enabled at the end of the constructor;
    /// each tick runs UpdateSessions.
    /// </summary>
    protected System.Timers.Timer     PollTimer;
    /// <summary>
    /// Holds the device entries and also serves as the lock object shared by OnTimerElapsed and
    /// ProcessWiimoteState, so timer work and incoming state updates never run at the same time.
    /// </summary>
    protected DeviceMap               Devices;
    /// <summary>
    /// Sessions keyed by the client's channel id, added on connect and removed on disconnect; the
    /// map is given this bridge when it is built.
    /// </summary>
    protected SessionMap              Sessions;
    /// <summary>
    /// Channel on which clients connect and send typed request objects.
    /// </summary>
    protected MessageChannel2         Connection;


    /// <summary>
    /// Initializes a new instance of the <see cref="WiimoteMouseBridge"/> class.
    /// </summary>
    internal WiimoteMouseBridge()
    {
        PollTimer   = new System.Timers.Timer();
        // Interval is in milliseconds.
        PollTimer.Interval  = 20;
        PollTimer.Elapsed  += this.OnTimerElapsed;

        Sessions     = new SessionMap(this);
        Devices      = new DeviceMap();
        // The channel name is produced at run time by StringDecoder.Decode.
        Connection   = new MessageChannel2(StringDecoder.Decode(-1375326386), 1024, null);
        // The channel's codec is registered with WiimoteInterop before any handler is attached or
        // the channel is started.
        WiimoteInterop.RegisterCodec(Connection.GetCodec());
        // All three handlers are attached before Start2, so connects and messages that come after
        // the start are not missed.
        Connection.AddClientConnected(this.OnDeviceAdded);
        Connection.AddClientDisconnected(this.OnDeviceRemoved);
        Connection.AddObjectReceived(this.DispatchReport);
        Connection.Start2();

        // Enabled last, so the first tick only runs after the sessions, devices and channel all
        // exist.
        PollTimer.Enabled   = true;
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="WiimoteMouseBridge"/> class.
    /// </summary>
    ~WiimoteMouseBridge()
    {
        // The finalizer stops the timer, empties both maps and then runs the same teardown as
        // Dispose.
        PollTimer.Enabled   = false;
        Devices.Clear();
        Sessions.Clear();
        this.Dispose();
    }

    /// <summary>
    /// Stops the poll timer, detaches the pipe handlers and stops the pipe.
    /// </summary>
    public void Dispose()
    {
        // Disposing the timer first keeps it from scheduling new ticks while the channel is being
        // torn down.
        PollTimer.Dispose();
        Connection.RemoveClientConnected(this.OnDeviceAdded);
        Connection.RemoveClientDisconnected(this.OnDeviceRemoved);
        Connection.RemoveObjectReceived(this.DispatchReport);
        Connection.Stop();
    }

    #region Handlers
    /// <summary>
    /// Handles an object received over the pipe.
    /// </summary>
    /// <param name="channel">The channel that received the object.</param>
    /// <param name="client">The client that sent the object.</param>
    /// <param name="type">The type of the received object.</param>
    /// <param name="message">The received object.</param>
    protected void DispatchReport(MessageChannel2 channel, FileChannel client, System.Type type, object message)
    {
        // Each block tests the runtime type on its own, and the types are distinct, so at most one
        // block runs per message; a DeviceId with no entry, or a client with no session, is
        // ignored without any reply.
        if ( type == typeof(WiimoteInterop.ReportModeRequest) ) {
            WiimoteInterop.ReportModeRequest   request   = (WiimoteInterop.ReportModeRequest)message;
            DeviceEntry   device;
            if ( Devices.TryGetValue(request.DeviceId, out device) ) {
                // A single-report request only acknowledges the device. Any other mode activates
                // the session, and continuous is true only for DeviceDataContinuousStart, so every
                // other mode passes false.
                if ( request.Mode == WiimoteInterop.ReportMode.DeviceDataSingle ) {
                    Sessions[client.GetChannelId()].AcknowledgeReport(device);
                }
                else {
                    this.ActivateSession(client.GetChannelId(), device, (request.Mode == WiimoteInterop.ReportMode.DeviceDataContinuousStart));
                }
            }
        }

        if ( type == typeof(WiimoteInterop.MemoryWriteRequest) ) {
            WiimoteInterop.MemoryWriteRequest    chunk   = (WiimoteInterop.MemoryWriteRequest)message;
            ControllerSession   session;
            if ( Sessions.TryGetValue(client.GetChannelId(), out session) ) {
                // Chunks are passed to the sender's session only; a client with no session has its
                // chunks dropped.
                session.HandleReportChunk(chunk);
            }
        }

        if (type == typeof(WiimoteInterop.CalibrationData)) {
            WiimoteInterop.CalibrationData    request       = (WiimoteInterop.CalibrationData)message;
            ControllerSession   session;
            DeviceEntry   device;
            // Both the client's session and the named device must exist before the session's
            // buffers are searched.
            if ( Sessions.TryGetValue(client.GetChannelId(), out session) && Devices.TryGetValue(request.DeviceId, out device) ) {
                float   rate;
                WiimoteInterop.ChannelType  format;
                // Looks up the buffer by BufferId and also returns the format and rate stored with
                // it; the result is null when nothing is found.
                System.IO.Stream   stream   = session.GetReportBuffers().TryGetStream(request.BufferId, out format, out rate);
                if ( stream != null ) {
                    // A SampleRate of 0 means use the buffer's stored rate: for example, a request
                    // rate of 0 with a stored rate of 8000 plays at 8000, while a request rate of
                    // 11025 overrides it.
                    this.SendStreamData(device, format, (request.SampleRate == 0) ? rate : request.SampleRate, request.Volume, stream, request.Mode, request.RepeatCount, request.Duration);
                }
            }
        }

        if ( type == typeof(WiimoteInterop.CloseRequest) ) {
            WiimoteInterop.CloseRequest    request   = (WiimoteInterop.CloseRequest)message;
            ControllerSession   session;
            if ( Sessions.TryGetValue(client.GetChannelId(), out session) ) {
                session.HandleReportCancel(request);
            }
        }

        if ( type == typeof(WiimoteInterop.ChunkHeader) ) {
            WiimoteInterop.ChunkHeader    header   = (WiimoteInterop.ChunkHeader)message;
            ControllerSession   session;
            if ( Sessions.TryGetValue(client.GetChannelId(), out session) ) {
                session.HandleReportData(header);
            }
        }

        if ( type == typeof(WiimoteInterop.ControllerStateReport) ) {
            WiimoteInterop.ControllerStateReport    request   = (WiimoteInterop.ControllerStateReport)message;
            DeviceEntry   device;
            if ( Devices.TryGetValue(request.DeviceId, out device) ) {
                // Unlike the buffer path, this one reads from a file path sent by the client.
                this.SendFileData(device, request.Format, request.SampleRate, request.Volume, request.FilePath, request.Mode, request.RepeatCount, request.Duration);
            }
        }

        if ( type == typeof(WiimoteInterop.ConnectionRequest) ) {
            WiimoteInterop.ConnectionRequest  request   = (WiimoteInterop.ConnectionRequest)message;
            DeviceEntry   device;
            if ( Devices.TryGetValue(request.DeviceId, out device) ) {
                this.StopReporting(device);
            }
        }
        if ( type == typeof(WiimoteInterop.AccelerometerReport) ) {
            WiimoteInterop.AccelerometerReport  request   = (WiimoteInterop.AccelerometerReport)message;
            DeviceEntry   device;
            if ( Devices.TryGetValue(request.DeviceId, out device) ) {
                this.ConfigureStream(device, request.SampleRate, request.Volume, request.BitDepth, request.BufferSize, request.Mode, request.RepeatCount);
            }
        }
        if ( type == typeof(WiimoteInterop.FloatSetting) ) {
            WiimoteInterop.FloatSetting  setting   = (WiimoteInterop.FloatSetting)message;
            DeviceEntry   device;
            if ( Devices.TryGetValue(setting.DeviceId, out device) ) {
                this.SetVolume(device, setting.Value);
            }
        }
        if ( type == typeof(WiimoteInterop.DeviceIdRequest) ) {
            WiimoteInterop.DeviceIdRequest  request   = (WiimoteInterop.DeviceIdRequest)message;
            DeviceEntry   device;
            if ( Devices.TryGetValue(request.DeviceId, out device) ) {
                this.StopPlayback(device);
            }
        }
        if ( type == typeof(WiimoteInterop.RumbleCommand) ) {
            WiimoteInterop.RumbleCommand  command   = (WiimoteInterop.RumbleCommand)message;
            DeviceEntry   device;
            if ( Devices.TryGetValue(command.DeviceId, out device) ) {
                this.SetRumble(device, command.Enabled);
            }
        }
        if ( type == typeof(WiimoteInterop.FeatureFlags) ) {
            WiimoteInterop.FeatureFlags  flags   = (WiimoteInterop.FeatureFlags)message;
            DeviceEntry   device;
            if ( Devices.TryGetValue(flags.DeviceId, out device) ) {
                this.SetEnabledFeatures(device, flags.Feature1, flags.Feature2, flags.Feature3, flags.Feature4);
            }
        }
        if ( type == typeof(WiimoteInterop.DataToggle) ) {
            WiimoteInterop.DataToggle  toggle   = (WiimoteInterop.DataToggle)message;
            DeviceEntry   device;
            if ( Devices.TryGetValue(toggle.DeviceId, out device) ) {
                this.SetSpeaker(device, toggle.Enabled);
            }
        }
    }

    /// <summary>
    /// Removes the session of a disconnected client.
    /// </summary>
    /// <param name="server">The pipe server.</param>
    /// <param name="client">The disconnected client.</param>
    protected void OnDeviceRemoved(PipeServer server, FileChannel client)
    {
        // Uses the same channel id key that OnDeviceAdded used to create the session.
        Sessions.RemoveSession(client.GetChannelId());
    }

    /// <summary>
    /// Adds a session for a connected client.
    /// </summary>
    /// <param name="server">The pipe server.</param>
    /// <param name="client">The connected client.</param>
    protected void OnDeviceAdded(PipeServer server, FileChannel client)
    {
        Sessions.AddSession(client.GetChannelId());
    }

    /// <summary>
    /// Handles the Elapsed event of the poll timer.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="args">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
    protected void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
    {
        // Shares its lock with ProcessWiimoteState, so device state cannot change partway through
        // UpdateSessions.
        lock (Devices) {
            this.UpdateSessions();
        }
    }
    #endregion

    #region Helpers
    internal void ConfigureStream(DeviceEntry device, float sampleRate, float volume, byte bitDepth, int bufferSize, WiimoteInterop.DataFormat mode, int repeatCount)
    {
        // Interop enums are cast to WiimoteHandle enums by their underlying numeric value, so the
        // member order of the two enums must match.
        device.GetController().GetWiimote().ConfigureStream(sampleRate, volume, bitDepth, bufferSize, (WiimoteHandle.PlaybackMode)mode, repeatCount);
    }

    internal void StopReporting(DeviceEntry device)
    {
        device.GetController().GetWiimote().StopStream();
    }

    internal void SendFileData(DeviceEntry device, WiimoteInterop.ChannelType format, float sampleRate, float volume, string path, WiimoteInterop.DataFormat mode, int repeatCount, uint duration)
    {
        // Opening happens outside the try, so a missing or unreadable file throws to the caller.
        // FileShare.Read lets other readers open the file while it is in use.
        System.IO.FileStream   stream   = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
        try {
            device.GetController().GetWiimote().PlayStream((WiimoteHandle.SoundFormat)format, sampleRate, volume, stream, null, null, (WiimoteHandle.PlaybackMode)mode, repeatCount, duration);
        }
        catch {
            // On failure the stream is disposed and the exception is swallowed. On success the
            // stream is passed to PlayStream and is not disposed here.
            stream.Dispose();
        }
    }

    internal void SendStreamData(DeviceEntry device, WiimoteInterop.ChannelType format, float sampleRate, float volume, System.IO.Stream stream, WiimoteInterop.DataFormat mode, int repeatCount, uint duration)
    {
        try {
            device.GetController().GetWiimote().PlayStream((WiimoteHandle.SoundFormat)format, sampleRate, volume, stream, null, null, (WiimoteHandle.PlaybackMode)mode, repeatCount, duration);
        }
        catch {
            // Same failure handling as SendFileData, but here the stream comes from a session
            // buffer.
            stream.Dispose();
        }
    }

    protected void SetVolume(DeviceEntry device, float value)
    {
        // The value goes to the controller's SetCursorSensitivity, not to the Wiimote handle.
        device.GetController().SetCursorSensitivity(value);
    }

    protected void StopPlayback(DeviceEntry device)
    {
        device.GetController().GetWiimote().StopPlayback();
    }

    protected void SetRumble(DeviceEntry device, bool enabled)
    {
        device.GetController().GetWiimote().SetRumble(enabled);
    }

    protected void SetEnabledFeatures(DeviceEntry device, bool feature1, bool feature2, bool feature3, bool feature4)
    {
        // The four flags are passed to SetLEDs in the same order they arrive.
        device.GetController().GetWiimote().SetLEDs(feature1, feature2, feature3, feature4);
    }

    protected void SetSpeaker(DeviceEntry device, bool enabled)
    {
        device.GetController().GetWiimote().SetSpeaker(enabled);
    }

    protected void ActivateSession(int channelId, DeviceEntry device, bool continuous)
    {
        // Every session is refreshed before this client's session tries to attach the controller.
        // The indexer assumes a session exists for channelId.
        Sessions.RefreshAllSessions();
        Sessions[channelId].TryAttachController(continuous, device.GetController());
    }

    protected void UpdateSessions()
    {
        // Order per tick: refresh sessions, send anything pending, then deactivate all devices, so
        // deactivation never comes before that tick's sends.
        Sessions.RefreshAllSessions();
        Sessions.SendAllPending();
        Devices.DeactivateAll();
    }
    #endregion

    #region Access
    internal void ProcessWiimoteState(WiimoteLib.WiimoteState state, WiiMouseNamedPipeController controller, bool connected)
    {
        // Takes the same lock as the timer tick, so an update waits until any running
        // UpdateSessions has finished.
        lock (Devices) {
            Devices.UpdateController(state, controller, connected);
        }
    }

    protected DeviceMap GetDevices()
    {
        // Returns the shared map itself; callers that change it must lock it as the tick does.
        return Devices;
    }

    internal MessageChannel2 GetConnection()
    {
        // Returns the live channel, whose handlers stay attached until Dispose.
        return Connection;
    }
    #endregion

}
