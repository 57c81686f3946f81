using System;

/// <summary>
/// One remote as a DeviceManager client sees it: the latest device info and data received for it,
/// and notifications when they arrive.
/// </summary>
internal sealed class WiimoteEntry
{
	internal int ID;

	internal WiimoteInterop.WiimoteDeviceInfo DeviceInfo;

	internal WiimoteInterop.WiimoteData Data;

	private DeviceManager owner;

	/// <summary>
	/// Raised when the attachments (remote, Motion Plus, Nunchuk, Classic Controller, Balance Board) change.
	/// </summary>
	internal event DeviceManager.DeviceDataHandler AttachmentsChanged;

	internal event DeviceManager.DeviceDataHandler DeviceInfoReceived;

	internal event DeviceManager.DeviceDataHandler DataReceived;

	internal WiimoteEntry(DeviceManager owner, int ID)
	{
		this.owner = owner;
		this.ID = ID;
		DeviceInfo.ID = ID;
		Data.ID = ID;
	}

	internal void RaiseAttachmentsChanged()
	{
		Raise(AttachmentsChanged);
	}

	internal void RaiseDeviceInfoReceived()
	{
		Raise(DeviceInfoReceived);
	}

	internal void RaiseDataReceived()
	{
		Raise(DataReceived);
	}

	private void Raise(DeviceManager.DeviceDataHandler handler)
	{
		if (handler != null)
		{
			handler(owner, this);
		}
	}
}
