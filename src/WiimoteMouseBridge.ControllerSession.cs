/*
 * Tracks what one client channel has been sent about each known device, and gathers that client's
 * chunked or shared-memory report buffers. RefreshStates brings the per-device SendState table in
 * line with the host's device map: devices missing from the map are marked disconnected, and
 * active ones have their sent flags cleared. SendPendingReports then works through that table
 * under the client-map lock. It sends version info once, then per device a disconnect notice,
 * device info or data, and drops disconnected entries. The device map itself is the lock object
 * for every access to it here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using WiiMouseUtils.WiiMouseNamedPipe;

internal sealed partial class WiimoteMouseBridge : IDisposable
{
    protected sealed class ControllerSession
    {
        /// <summary>
        /// Stays false until the version info message has gone to the client; until then,
        /// SendPendingReports sends nothing else.
        /// </summary>
        protected bool                      InfoSent;
        protected int                       DeviceId;

        protected WiimoteMouseBridge        Host;
        protected ReportBufferMap           ReportBuffers   = new ReportBufferMap();
        protected Dictionary<int, SendState>   SendStates   = new Dictionary<int, SendState>();


        /// <summary>
        /// Seeds one SendState per device present at construction, with every flag false, so the
        /// first send passes deliver each device's info.
        /// </summary>
        internal ControllerSession(WiimoteMouseBridge host, int deviceId)
        {
            Host       = host;
            DeviceId   = deviceId;
            InfoSent   = false;
            lock (Host.GetDevices()) {
                foreach (DeviceEntry entry in Host.GetDevices().Values) {
                    SendStates.Add(entry.GetId(), new SendState());
                }
            }
        }


        /// <summary>
        /// Sets ForceSend for the device that owns controller, creating its SendState if needed.
        /// Returns false and changes nothing when the controller has no entry in the device map.
        /// </summary>
        internal bool TryAttachController(bool forceSend, WiiMouseNamedPipeController controller)
        {
            lock (Host.GetDevices()) {
                int   id   = Host.GetDevices().FindId(controller);
                if ( id != -1 ) {
                    SendState   state;
                    if ( !SendStates.TryGetValue(id, out state) ) {
                        state   = new SendState();
                        SendStates.Add(id, state);
                    }
                    state.ForceSend = forceSend;
                    return true;
                }
                else {
                    return false;
                }
            }
        }

        /// <summary>
        /// States for newly seen devices are added before the second loop, so a device that
        /// appeared gets its info on the next send. If device 3 has left the host map, its state is
        /// flagged Disconnected and a notice goes out on the next send.
        /// </summary>
        internal void RefreshStates()
        {
            DeviceEntry    entry;
            lock (Host.GetDevices()) {
                foreach (var device in Host.GetDevices()) {
                    SendState   existing;
                    if ( !SendStates.TryGetValue(device.Key, out existing) ) {
                        SendStates.Add(device.Key, new SendState());
                    }
                }
                // Only flags change inside this loop; SendStates itself is not modified while it
                // is enumerated.
                foreach (var state in SendStates) {
                    if ( !Host.GetDevices().TryGetValue(state.Key, out entry) ) {
                        state.Value.Disconnected   = true;
                    }
                    else if ( entry.IsActive() ) {
                        // Clearing both flags makes the next send pass resend device info. The
                        // pass after that sends data, because info and data are handled as
                        // if/else.
                        state.Value.StateSent    = false;
                        state.Value.ReportSent   = false;
                    }
                }
            }
        }

        internal unsafe void HandleReportChunk(WiimoteInterop.MemoryWriteRequest chunk)
        {
            ReportBuffers.WriteChunk(chunk.BufferId, chunk.TotalSize, chunk.Format, chunk.SampleRate, chunk.ChunkSize, chunk.ChunkIndex, chunk.Data);
        }

        internal void HandleReportData(WiimoteInterop.ChunkHeader header)
        {
            ReportBuffers.Allocate(header.BufferId, header.TotalSize, header.Format, header.SampleRate, header.SharedMemory);
        }

        internal void HandleReportCancel(WiimoteInterop.CloseRequest request)
        {
            ReportBuffers.Release(request.BufferId);
        }

        /// <summary>
        /// Does nothing when DeviceId is not among the connection's clients. The first call that
        /// finds the client sends only version info; later calls handle the per-device states.
        /// </summary>
        internal unsafe void SendPendingReports()
        {
            WiimoteInterop.VersionInfo   info;
            System.Version   version;
            int     index;
            List<int>   removed;
            WiimoteInterop.DisconnectNotice   notice;
            lock (Host.GetConnection().GetClients()) {
                if ( Host.GetConnection().GetClients().ContainsKey(DeviceId) ) {
                    if ( !InfoSent ) {
                        info   = new WiimoteInterop.VersionInfo();
                        lock (Host.GetDevices()) {
                            version   = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                            // Count is cast to byte. DeviceIds is filled in the map's key order,
                            // one slot per device starting at 0.
                            info.DeviceCount   = (byte)Host.GetDevices().Count;
                            info.Major      = version.Major;
                            info.Minor      = version.Minor;
                            info.Revision   = version.Revision;
                            info.Build      = version.Build;
                            info.ProcessId  = (uint)Process.GetCurrentProcess().Id;
                            index   = 0;
                            foreach ( var id in Host.GetDevices().Keys ) {
                                info.DeviceIds[index]   = id;
                                index++;
                            }
                            Host.GetConnection().SendObjectTo(Host.GetConnection().GetClients()[DeviceId], info);
                            InfoSent   = true;
                        }
                    }
                    else {
                        // Ids of disconnected devices are collected here and removed after the
                        // loop, since removing from SendStates while enumerating it would throw.
                        removed   = new List<int>();
                        foreach ( var state in SendStates ) {
                            if ( state.Value.Disconnected ) {
                                MessageChannel2   connection = Host.GetConnection();
                                FileChannel       client     = Host.GetConnection().GetClients()[DeviceId];
                                notice   = new WiimoteInterop.DisconnectNotice();
                                notice.DeviceId = state.Key;
                                connection.SendObjectTo(client, notice);
                                removed.Add(state.Key);
                            }
                            else {
                                // A state whose device has left the map but is not yet flagged
                                // Disconnected is skipped and sends nothing.
                                lock (Host.GetDevices()) {
                                    if ( Host.GetDevices().ContainsKey(state.Key) ) {
                                        // At most one message goes out per device per pass: info
                                        // if it is not yet sent, otherwise data when forced or not
                                        // sent since the last refresh or acknowledgement.
                                        // ForceSend is not cleared here, so a forced device gets
                                        // its data on every pass.
                                        if ( !state.Value.StateSent ) {
                                            Host.GetConnection().SendObjectTo(Host.GetConnection().GetClients()[DeviceId], Host.GetDevices()[state.Key].DeviceInfo);
                                            state.Value.StateSent   = true;
                                        }
                                        else if ( state.Value.ForceSend || !state.Value.ReportSent ) {
                                            Host.GetConnection().SendObjectTo(Host.GetConnection().GetClients()[DeviceId], Host.GetDevices()[state.Key].Data);
                                            state.Value.ReportSent   = true;
                                        }
                                    }
                                }
                            }
                        }
                        if ( removed.Count > 0 ) {
                            lock (Host.GetDevices()) {
                                foreach ( int id in removed ) {
                                    SendStates.Remove(id);
                                }
                            }
                            removed.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing ReportSent queues the device's current data for the next SendPendingReports
        /// pass; unknown device ids are ignored.
        /// </summary>
        internal void AcknowledgeReport(DeviceEntry device)
        {
            SendState   state;
            if ( SendStates.TryGetValue(device.GetId(), out state) ) {
                state.ReportSent   = false;
            }
        }

        internal ReportBufferMap GetReportBuffers()
        {
            return ReportBuffers;
        }
    }
}
