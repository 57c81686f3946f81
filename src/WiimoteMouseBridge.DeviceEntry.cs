/*
 * Holds one controller's assigned id, its active flag, and the latest device info and data records
 * forwarded to clients. The constructor writes the id into both records and starts the entry
 * active and marked available.
 */
using System;

using WiiMouseUtils.WiiMouseNamedPipe;

internal sealed partial class WiimoteMouseBridge : IDisposable
{
    internal sealed class DeviceEntry
    {
        protected int                             Id;
        protected WiiMouseNamedPipeController     Controller;

        protected bool                            Active;

        /// <summary>
        /// These are fields rather than accessors, so DeviceMap can replace both records wholesale
        /// with the controller's current ones.
        /// </summary>
        internal WiimoteInterop.WiimoteDeviceInfo DeviceInfo;
        internal WiimoteInterop.WiimoteData       Data;


        internal DeviceEntry(int id, WiiMouseNamedPipeController controller)
        {
            Id           = id;
            Controller   = controller;

            Active       = true;
            DeviceInfo   = new WiimoteInterop.WiimoteDeviceInfo();
            DeviceInfo.ID          = id;
            DeviceInfo.Available   = true;
            Data         = new WiimoteInterop.WiimoteData();
            Data.ID      = id;
        }


        internal int GetId()
        {
            return Id;
        }

        internal WiiMouseNamedPipeController GetController()
        {
            return Controller;
        }

        internal bool IsActive()
        {
            return Active;
        }

        internal void SetActive(bool active)
        {
            Active   = active;
        }
    }
}
