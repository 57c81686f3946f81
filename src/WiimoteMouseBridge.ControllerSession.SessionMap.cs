/*
 * Keeps one ControllerSession per channel id and passes refresh and send calls on to each of them.
 * Both broadcast methods loop over a snapshot array of the values, so a session added or removed
 * during the loop does not break the enumeration.
 */
using System;
using System.Collections.Generic;

internal sealed partial class WiimoteMouseBridge : IDisposable
{
    protected sealed class SessionMap : Dictionary<int, ControllerSession>
    {
        protected WiimoteMouseBridge   Host;


        internal SessionMap(WiimoteMouseBridge host)
        {
            Host   = host;
        }


        internal void RefreshAllSessions()
        {
            // Copying Values into an array first gives RefreshStates calls a fixed set to run
            // over, even if the map changes meanwhile.
            ControllerSession[]   sessions   = new ControllerSession[Values.Count];
            Values.CopyTo(sessions, 0);
            foreach ( var session in sessions ) {
                session.RefreshStates();
            }
        }

        internal void SendAllPending()
        {
            ControllerSession[]   sessions   = new ControllerSession[Values.Count];
            Values.CopyTo(sessions, 0);
            foreach ( var session in sessions ) {
                session.SendPendingReports();
            }
        }

        internal void RemoveSession(int channelId)
        {
            Remove(channelId);
        }

        internal void AddSession(int channelId)
        {
            // Dictionary.Add throws if the channel already has a session, so each channel id holds
            // at most one.
            Add(channelId, new ControllerSession(Host, channelId));
        }
    }
}
