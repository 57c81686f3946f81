/*
 * Maps ids to DeviceEntry objects, handing out ids from a counter that starts at 1 and only grows,
 * so an id is not reused after its controller disconnects. Controllers are looked up by comparing
 * with ==, and -1 means not found.
 */
using System;
using System.Collections.Generic;

using WiimoteLib;
using WiiMouseUtils.WiiMouseNamedPipe;

internal sealed partial class WiimoteMouseBridge : IDisposable
{
    protected sealed class DeviceMap : Dictionary<int, DeviceEntry>
    {
        protected int   NextId   = 1;


        internal DeviceMap()
        {
        }


        internal void DeactivateAll()
        {
            foreach ( var entry in Values ) {
                entry.SetActive(false);
            }
        }

        /// <summary>
        /// A linear scan returning the id of the first entry whose controller compares equal; -1
        /// when none does.
        /// </summary>
        internal int FindId(WiiMouseNamedPipeController controller)
        {
            foreach ( var entry in Values ) {
                if ( entry.GetController() == controller ) {
                    return entry.GetId();
                }
            }
            return -1;
        }

        /// <summary>
        /// A connected, unknown controller gets the next id (1, then 2, ...) and has its records
        /// copied in. A disconnected, known one is removed; a disconnected, unknown one is ignored.
        /// The state argument is not read.
        /// </summary>
        internal void UpdateController(WiimoteState state, WiiMouseNamedPipeController controller, bool connected)
        {
            int   id   = this.FindId(controller);
            if ( id == -1 ) {
                if ( connected ) {
                    id = NextId;
                    Add(id, new DeviceEntry(NextId, controller));
                    NextId++;
                }
            }
            if ( id != -1 ) {
                if ( !connected ) {
                    Remove(id);
                }
                else {
                    DeviceEntry  entry = base[id];
                    lock (this) {
                        entry.Data           = controller.GetWiimoteData();
                        entry.DeviceInfo     = controller.GetDeviceInfo();
                        // Ids are written back after copying, so clients see the map's id rather
                        // than whatever the controller's records held.
                        entry.Data.ID        = id;
                        entry.DeviceInfo.ID  = id;
                    }
                }
            }
        }
    }
}
