/*
 * Keeps a registry of device entries (WiimoteEntry) fed by typed messages from a MessageChannel,
 * and sends command structs back over the same channel. Start attaches three channel callbacks and
 * connects. Incoming structures pass through HandleChannelMessage into the nested
 * DeviceDictionary, which creates, updates or removes entries and calls back into the manager to
 * raise added, updated and removed events. Each event is raised directly, or through
 * Control.Invoke when a Control was given. ResetState detaches the callbacks, forgets uploaded
 * resource keys and removes each entry; it runs after a failed Start, after a channel close and
 * during finalization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Owns one DeviceDictionary, one MessageChannel and the table that maps string resource keys to
/// the integer IDs used by upload and playback commands.
/// </summary>
[DefaultMember("Item")]
internal sealed class DeviceManager
{
	/// <summary>
	/// Maps device IDs to entries and keeps a parallel list in insertion order. It turns incoming
	/// messages into creation, update and removal, and reports each change back to the owning
	/// manager.
	/// </summary>
	internal sealed class DeviceDictionary : Dictionary<int, WiimoteEntry>
	{
		protected DeviceManager owner;

		/// <summary>
		/// Holds the same entries as the dictionary in the order they were added. CreateDevice and
		/// RemoveDevice change both collections under one lock so that they stay in step.
		/// </summary>
		protected List<WiimoteEntry> deviceList = new List<WiimoteEntry>();

		internal DeviceDictionary(DeviceManager _owner)
		{
			owner = _owner;
		}

		internal WiimoteEntry CreateDevice(int ID)
		{
			WiimoteEntry entry = new WiimoteEntry(owner, ID);
			object obj;
			// Locks on the dictionary itself, the same object that RemoveDevice and RemoveById
			// lock on.
			Monitor.Enter(obj = this);
			try
			{
				deviceList.Add(entry);
				// Dictionary.Add throws if the ID is already present, so callers are expected to
				// check first, as GetOrCreateDevice does.
				Add(ID, entry);
			}
			finally
			{
				Monitor.Exit(obj);
			}
			return entry;
		}

		internal void RemoveDevice(int ID)
		{
			object obj;
			Monitor.Enter(obj = this);
			try
			{
				// The indexer throws KeyNotFoundException for an unknown ID, so this must only be
				// called for an ID that is present; RemoveById checks this first.
				deviceList.Remove(base[ID]);
				Remove(ID);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		internal void UpdateVersion(WiimoteInterop.VersionInfo msgData)
		{
		}

		/// <summary>
		/// Flags are applied before the new info is stored, because ApplyDeviceFlags detects a
		/// change by comparing against the entry's previous DeviceInfo. If the assignment came
		/// first, no change would ever be seen. For a new entry, the updated event can fire before
		/// the added event, which is raised last.
		/// </summary>
		internal void UpdateDeviceInfo(WiimoteInterop.WiimoteDeviceInfo msgData)
		{
			bool exists;
			WiimoteEntry entry = GetOrCreateDevice(msgData.ID, out exists);
			ApplyDeviceFlags(entry, msgData.HasWiimote, msgData.MotionPlusActive, msgData.HasNunchuk, msgData.HasClassicController, msgData.HasBalanceBoard);
			entry.DeviceInfo = msgData;
			entry.RaiseDeviceInfoReceived();
			if (!exists)
			{
				owner.OnDeviceAdded(entry);
			}
		}

		internal void HandleDisconnect(WiimoteInterop.DisconnectNotice msgData)
		{
			RemoveById(msgData.DeviceId);
		}

		/// <summary>
		/// Follows the same order as UpdateDeviceInfo, but stores the message in entry.Data and
		/// raises the data event instead.
		/// </summary>
		internal void UpdateDeviceData(WiimoteInterop.WiimoteData msgData)
		{
			bool exists;
			WiimoteEntry entry = GetOrCreateDevice(msgData.ID, out exists);
			ApplyDeviceFlags(entry, msgData.HasWiimote, msgData.MotionPlusActive, msgData.HasNunchuk, msgData.HasClassicController, msgData.HasBalanceBoard);
			entry.Data = msgData;
			entry.RaiseDataReceived();
			if (!exists)
			{
				owner.OnDeviceAdded(entry);
			}
		}

		/// <summary>
		/// Returns the existing entry and sets exists to true, or creates and registers a new entry
		/// and sets exists to false. Callers use the flag to raise the added event exactly once per
		/// new ID.
		/// </summary>
		protected WiimoteEntry GetOrCreateDevice(int ID, out bool exists)
		{
			WiimoteEntry value;
			exists = TryGetValue(ID, out value);
			if (!exists)
			{
				value = CreateDevice(ID);
				return value;
			}
			return value;
		}

		/// <summary>
		/// An unknown ID is ignored. For a known ID, the removed event is raised while the entry is
		/// still registered, and only then is the entry dropped. The nested lock taken in
		/// RemoveDevice succeeds because Monitor locks are reentrant on the same thread.
		/// </summary>
		protected void RemoveById(int ID)
		{
			object obj;
			Monitor.Enter(obj = this);
			try
			{
				if (ContainsKey(ID))
				{
					owner.OnDeviceRemoved(base[ID]);
					RemoveDevice(ID);
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// If any of the five flags differs from the stored DeviceInfo, all five are written into
		/// both DeviceInfo and Data so that the two copies agree. The entry's attachment event and
		/// the manager's updated event are then raised. If nothing differs, nothing is written and
		/// no event is raised.
		/// </summary>
		protected void ApplyDeviceFlags(WiimoteEntry data, bool hasWiimote, bool motionPlusActive, bool hasNunchuk, bool hasClassicController, bool hasBalanceBoard)
		{
			if (data.DeviceInfo.HasWiimote != hasWiimote || data.DeviceInfo.MotionPlusActive != motionPlusActive || data.DeviceInfo.HasNunchuk != hasNunchuk || data.DeviceInfo.HasClassicController != hasClassicController || data.DeviceInfo.HasBalanceBoard != hasBalanceBoard)
			{
				data.DeviceInfo.HasWiimote = hasWiimote;
				data.DeviceInfo.MotionPlusActive = motionPlusActive;
				data.DeviceInfo.HasNunchuk = hasNunchuk;
				data.DeviceInfo.HasClassicController = hasClassicController;
				data.DeviceInfo.HasBalanceBoard = hasBalanceBoard;
				data.Data.HasWiimote = hasWiimote;
				data.Data.MotionPlusActive = motionPlusActive;
				data.Data.HasNunchuk = hasNunchuk;
				data.Data.HasClassicController = hasClassicController;
				data.Data.HasBalanceBoard = hasBalanceBoard;
				data.RaiseAttachmentsChanged();
				owner.OnDeviceUpdated(data);
			}
		}

		/// <summary>
		/// Returns the live list rather than a copy, so it changes as devices are added or removed.
		/// </summary>
		internal List<WiimoteEntry> GetEntries()
		{
			return deviceList;
		}
	}

	internal delegate void DisconnectHandler(DeviceManager manager);

	internal delegate void ErrorHandler(DeviceManager manager);

	internal delegate void ConnectHandler(DeviceManager manager);

	internal delegate void DeviceDataHandler(DeviceManager manager, WiimoteEntry entry);

	private ConnectHandler connected;

	private DisconnectHandler disconnected;

	private ConnectHandler errorOccurred;

	private DeviceDataHandler deviceAdded;

	private DeviceDataHandler deviceRemoved;

	private DeviceDataHandler deviceUpdated;

	protected Version firmwareVersion;

	/// <summary>
	/// When null, handlers run on the thread that delivered the message. Otherwise Control.Invoke
	/// runs them on the control's thread and blocks until they finish.
	/// </summary>
	protected Control syncControl;

	protected DeviceDictionary devices;

	protected MessageChannel channel;

	/// <summary>
	/// Set from each VersionInfo message and reset to 0 by ResetState. A nonzero value makes
	/// TryUploadStream use shared memory instead of 512-byte chunks.
	/// </summary>
	protected uint protocolRevision;

	/// <summary>
	/// Next integer ID to hand out to a new resource key. It starts at 1 and returns to 1 on
	/// ResetState.
	/// </summary>
	protected int nextResourceId = 1;

	/// <summary>
	/// Maps each uploaded resource key to its integer ID. Later update and close commands look the
	/// key up here and send the ID.
	/// </summary>
	protected Dictionary<string, int> resourceIds = new Dictionary<string, int>();

	/// <summary>
	/// IDs of devices reported as added and not yet removed. It is changed only under a lock on the
	/// list itself.
	/// </summary>
	protected List<int> activeDeviceIds = new List<int>();

	internal DeviceManager(Control callerControl)
	{
		devices = new DeviceDictionary(this);
		syncControl = callerControl;
		channel = new MessageChannel(StringDecoder.Decode(-1375326386), 1024, null);
		WiimoteInterop.RegisterCodec(channel.GetSerializer());
	}

	/// <summary>
	/// MethodImplOptions.Synchronized locks on the instance. Delegate.Combine and Delegate.Remove
	/// return new delegates, so the field is simply replaced.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddConnectHandler(ConnectHandler value)
	{
		connected = (ConnectHandler)Delegate.Combine(connected, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveConnectHandler(ConnectHandler value)
	{
		connected = (ConnectHandler)Delegate.Remove(connected, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddDisconnectHandler(DisconnectHandler value)
	{
		disconnected = (DisconnectHandler)Delegate.Combine(disconnected, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveDisconnectHandler(DisconnectHandler value)
	{
		disconnected = (DisconnectHandler)Delegate.Remove(disconnected, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddErrorHandler(ConnectHandler value)
	{
		errorOccurred = (ConnectHandler)Delegate.Combine(errorOccurred, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveErrorHandler(ConnectHandler value)
	{
		errorOccurred = (ConnectHandler)Delegate.Remove(errorOccurred, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddDeviceAddedHandler(DeviceDataHandler value)
	{
		deviceAdded = (DeviceDataHandler)Delegate.Combine(deviceAdded, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveDeviceAddedHandler(DeviceDataHandler value)
	{
		deviceAdded = (DeviceDataHandler)Delegate.Remove(deviceAdded, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddDeviceRemovedHandler(DeviceDataHandler value)
	{
		deviceRemoved = (DeviceDataHandler)Delegate.Combine(deviceRemoved, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveDeviceRemovedHandler(DeviceDataHandler value)
	{
		deviceRemoved = (DeviceDataHandler)Delegate.Remove(deviceRemoved, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddDeviceUpdatedHandler(DeviceDataHandler value)
	{
		deviceUpdated = (DeviceDataHandler)Delegate.Combine(deviceUpdated, value);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveDeviceUpdatedHandler(DeviceDataHandler value)
	{
		deviceUpdated = (DeviceDataHandler)Delegate.Remove(deviceUpdated, value);
	}

	/// <summary>
	/// Runs ResetState when the object is collected, which detaches the channel callbacks and
	/// removes every remaining entry.
	/// </summary>
	~DeviceManager()
	{
		ResetState();
	}

	internal bool Start()
	{
		return Start(false);
	}

	/// <summary>
	/// The callbacks are attached before Connect, so events raised while connecting reach this
	/// manager. If Connect fails, ResetState detaches them again, so a later Start begins without
	/// leftover subscriptions.
	/// </summary>
	internal bool Start(bool forceWiimoteDriver)
	{
		channel.AddObjectListener(new MessageChannel.ObjectReceivedHandler(HandleChannelMessage));
		channel.AddConnected(new PipeClient.ConnectedHandler(HandleChannelData));
		channel.AddDisconnected(new PipeClient.DisconnectedHandler(HandleChannelClosed));
		if (!channel.Connect(forceWiimoteDriver))
		{
			ResetState();
			return false;
		}
		return true;
	}

	internal void Stop()
	{
		channel.Stop();
	}

	/// <summary>
	/// This raise pattern is shared by every event: nothing happens without subscribers, handlers
	/// are called inline without a control, and otherwise they are marshalled through
	/// Control.Invoke with the manager as the only argument.
	/// </summary>
	protected void RaiseConnect()
	{
		if (connected != null)
		{
			if (syncControl == null)
			{
				connected(this);
				return;
			}
			object[] args = new object[] { this };
			syncControl.Invoke(new ConnectHandler(connected.Invoke), args);
		}
	}

	protected void RaiseDisconnect()
	{
		if (disconnected != null)
		{
			if (syncControl == null)
			{
				disconnected(this);
				return;
			}
			object[] args = new object[] { this };
			syncControl.Invoke(new DisconnectHandler(disconnected.Invoke), args);
		}
	}

	protected void RaiseError()
	{
		if (errorOccurred != null)
		{
			if (syncControl == null)
			{
				errorOccurred(this);
				return;
			}
			object[] args = new object[] { this };
			syncControl.Invoke(new ErrorHandler(errorOccurred.Invoke), args);
		}
	}

	/// <summary>
	/// The ID is recorded before subscribers are notified, so handlers already see it in
	/// GetActiveDeviceIds.
	/// </summary>
	protected void OnDeviceAdded(WiimoteEntry newWiimote)
	{
		lock (activeDeviceIds)
		{
			activeDeviceIds.Add(newWiimote.ID);
		}
		if (deviceAdded != null)
		{
			if (syncControl == null)
			{
				deviceAdded(this, newWiimote);
				return;
			}
			object[] args = new object[] { this, newWiimote };
			syncControl.Invoke(new DeviceDataHandler(deviceAdded.Invoke), args);
		}
	}

	/// <summary>
	/// List.Remove drops only the first matching ID and does nothing if the ID is absent.
	/// </summary>
	protected void OnDeviceRemoved(WiimoteEntry removedWiimote)
	{
		lock (activeDeviceIds)
		{
			activeDeviceIds.Remove(removedWiimote.ID);
		}
		if (deviceRemoved != null)
		{
			if (syncControl == null)
			{
				deviceRemoved(this, removedWiimote);
				return;
			}
			object[] args = new object[] { this, removedWiimote };
			syncControl.Invoke(new DeviceDataHandler(deviceRemoved.Invoke), args);
		}
	}

	protected void OnDeviceUpdated(WiimoteEntry wiimoteChanged)
	{
		if (deviceUpdated != null)
		{
			if (syncControl == null)
			{
				deviceUpdated(this, wiimoteChanged);
				return;
			}
			object[] args = new object[] { this, wiimoteChanged };
			syncControl.Invoke(new DeviceDataHandler(deviceUpdated.Invoke), args);
		}
	}

	/// <summary>
	/// Dispatches on the runtime type of the structure. The four types are distinct, so at most one
	/// branch runs per message.
	/// </summary>
	protected void HandleChannelMessage(MessageChannel client, Type messageType, object structure)
	{
		if (messageType == typeof(WiimoteInterop.VersionInfo))
		{
			WiimoteInterop.VersionInfo versionInfo = (WiimoteInterop.VersionInfo)structure;
			// The revision is read from the ProcessId field, and the four version parts come from
			// the same message.
			protocolRevision = versionInfo.ProcessId;
			firmwareVersion = new Version(versionInfo.Major, versionInfo.Minor, versionInfo.Build, versionInfo.Revision);
			GetDevices().UpdateVersion((WiimoteInterop.VersionInfo)structure);
			RaiseDisconnect();
		}
		if (messageType == typeof(WiimoteInterop.WiimoteDeviceInfo))
		{
			GetDevices().UpdateDeviceInfo((WiimoteInterop.WiimoteDeviceInfo)structure);
		}
		if (messageType == typeof(WiimoteInterop.DisconnectNotice))
		{
			GetDevices().HandleDisconnect((WiimoteInterop.DisconnectNotice)structure);
		}
		if (messageType == typeof(WiimoteInterop.WiimoteData))
		{
			GetDevices().UpdateDeviceData((WiimoteInterop.WiimoteData)structure);
		}
	}

	/// <summary>
	/// All entries are removed, each raising the removed event, before the error event is raised.
	/// </summary>
	protected void HandleChannelClosed(PipeClient client)
	{
		ResetState();
		RaiseError();
	}

	protected void HandleChannelData(PipeClient client)
	{
		RaiseConnect();
	}

	/// <summary>
	/// Removing freshly created delegates works because delegate equality compares the target and
	/// the method. Resource keys are forgotten without sending close requests. firmwareVersion is
	/// left as it was.
	/// </summary>
	protected void ResetState()
	{
		protocolRevision = 0u;
		nextResourceId = 1;
		resourceIds.Clear();
		channel.RemoveObjectListener(new MessageChannel.ObjectReceivedHandler(HandleChannelMessage));
		channel.RemoveConnected(new PipeClient.ConnectedHandler(HandleChannelData));
		channel.RemoveDisconnected(new PipeClient.DisconnectedHandler(HandleChannelClosed));
		// Copies the values first, because HandleDisconnect removes entries from the dictionary.
		// Enumerating the dictionary while it changes would throw InvalidOperationException.
		List<WiimoteEntry> entries = new List<WiimoteEntry>(devices.Values);
		foreach (WiimoteEntry item in entries)
		{
			WiimoteInterop.DisconnectNotice msgData = default(WiimoteInterop.DisconnectNotice);
			msgData.DeviceId = item.ID;
			devices.HandleDisconnect(msgData);
		}
	}

	internal void SendRumble(int wiimoteID, bool enabled)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.RumbleCommand msgData = default(WiimoteInterop.RumbleCommand);
		msgData.DeviceId = wiimoteID;
		msgData.Enabled = enabled;
		messageChannel.Send(msgData);
	}

	internal void SendDeviceIdRequest(int wiimoteID)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.DeviceIdRequest msgData = default(WiimoteInterop.DeviceIdRequest);
		msgData.DeviceId = wiimoteID;
		messageChannel.Send(msgData);
	}

	/// <summary>
	/// Asks for one data report; SendReportMode asks to start or stop continuous reports instead.
	/// </summary>
	internal void SendDataRequest(int wiimoteID)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.ReportModeRequest msgData = default(WiimoteInterop.ReportModeRequest);
		msgData.DeviceId = wiimoteID;
		msgData.Mode = WiimoteInterop.ReportMode.DeviceDataSingle;
		messageChannel.Send(msgData);
	}

	internal void SendReportMode(int wiimoteID, bool reportIR)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.ReportModeRequest msgData = default(WiimoteInterop.ReportModeRequest);
		msgData.DeviceId = wiimoteID;
		msgData.Mode = (reportIR ? WiimoteInterop.ReportMode.DeviceDataContinuousStart : WiimoteInterop.ReportMode.DeviceDataContinuousStop);
		messageChannel.Send(msgData);
	}

	/// <summary>
	/// The parameters go into fields with other names: rate to SampleRate, sampleRate to
	/// RepeatCount, sampleLength to Duration and resourceKey to FilePath.
	/// </summary>
	internal void SendControllerReport(int wiimoteID, WiimoteInterop.ChannelType channelType, float rate, float volume, string resourceKey, WiimoteInterop.DataFormat dataFormat, int sampleRate, uint sampleLength)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.ControllerStateReport msgData = default(WiimoteInterop.ControllerStateReport);
		msgData.DeviceId = wiimoteID;
		msgData.Format = channelType;
		msgData.SampleRate = rate;
		msgData.Volume = volume;
		msgData.FilePath = resourceKey;
		msgData.Mode = dataFormat;
		msgData.RepeatCount = sampleRate;
		msgData.Duration = sampleLength;
		messageChannel.Send(msgData);
	}

	/// <summary>
	/// Sends a command only if resourceKey was uploaded earlier. The command carries the key's
	/// integer ID, not the key. For an unknown key it sends nothing and returns false.
	/// </summary>
	internal bool TryUpdateResource(int wiimoteID, float rate, float volume, string resourceKey, WiimoteInterop.DataFormat dataFormat, int sampleRate, uint sampleLength)
	{
		int value;
		if (resourceIds.TryGetValue(resourceKey, out value))
		{
			MessageChannel messageChannel = GetChannel();
			WiimoteInterop.CalibrationData msgData = default(WiimoteInterop.CalibrationData);
			msgData.DeviceId = wiimoteID;
			msgData.SampleRate = rate;
			msgData.Volume = volume;
			msgData.BufferId = value;
			msgData.Mode = dataFormat;
			msgData.RepeatCount = sampleRate;
			msgData.Duration = sampleLength;
			messageChannel.Send(msgData);
			return true;
		}
		return false;
	}

	internal void SendFloatSetting(int wiimoteID, float time)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.FloatSetting msgData = default(WiimoteInterop.FloatSetting);
		msgData.DeviceId = wiimoteID;
		msgData.Value = time;
		messageChannel.Send(msgData);
	}

	internal void SendCloseRequest(int resourceId)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.CloseRequest msgData = default(WiimoteInterop.CloseRequest);
		msgData.BufferId = resourceId;
		messageChannel.Send(msgData);
	}

	internal void SendChunkHeader(int resourceId, WiimoteInterop.ChannelType channelType, float time, int length, IntPtr bufferPointer)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.ChunkHeader msgData = default(WiimoteInterop.ChunkHeader);
		msgData.BufferId = resourceId;
		msgData.Format = channelType;
		msgData.SampleRate = time;
		msgData.TotalSize = length;
		msgData.SharedMemory = bufferPointer;
		messageChannel.Send(msgData);
	}

	/// <summary>
	/// Copies the whole buffer into the struct's inline Data storage through a pointer, and always
	/// reports a ChunkSize of 512. TryUploadStream passes a 512-byte array and the index of the
	/// chunk in bufferOffset.
	/// </summary>
	internal unsafe void SendMemoryWrite(int resourceId, WiimoteInterop.ChannelType channelType, float time, int bufferOffset, int bufferLength, byte[] buffer)
	{
		WiimoteInterop.MemoryWriteRequest msgData = default(WiimoteInterop.MemoryWriteRequest);
		msgData.BufferId = resourceId;
		msgData.Format = channelType;
		msgData.SampleRate = time;
		msgData.ChunkIndex = bufferOffset;
		msgData.ChunkSize = 512;
		msgData.TotalSize = bufferLength;
		Marshal.Copy(buffer, 0, (IntPtr)msgData.Data, buffer.Length);
		GetChannel().Send(msgData);
	}

	internal void SendConnectionRequest(int wiimoteID)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.ConnectionRequest msgData = default(WiimoteInterop.ConnectionRequest);
		msgData.DeviceId = wiimoteID;
		messageChannel.Send(msgData);
	}

	internal void SendAccelerometerReport(int wiimoteID, float clampMinZ, float clampMaxZ, byte dataRange, int clampFlags, WiimoteInterop.DataFormat dataFormat, int flags)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.AccelerometerReport msgData = default(WiimoteInterop.AccelerometerReport);
		msgData.DeviceId = wiimoteID;
		msgData.SampleRate = clampMinZ;
		msgData.Volume = clampMaxZ;
		msgData.BitDepth = dataRange;
		msgData.BufferSize = clampFlags;
		msgData.Mode = dataFormat;
		msgData.RepeatCount = flags;
		messageChannel.Send(msgData);
	}

	internal void SendFeatureFlags(int wiimoteID, bool accelReporting, bool setButtonReporting, bool buttonReporting, bool setAppendData)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.FeatureFlags msgData = default(WiimoteInterop.FeatureFlags);
		msgData.DeviceId = wiimoteID;
		msgData.Feature1 = accelReporting;
		msgData.Feature2 = setButtonReporting;
		msgData.Feature3 = buttonReporting;
		msgData.Feature4 = setAppendData;
		messageChannel.Send(msgData);
	}

	internal void SendDataToggle(int wiimoteID, bool continuousConnect)
	{
		MessageChannel messageChannel = GetChannel();
		WiimoteInterop.DataToggle msgData = default(WiimoteInterop.DataToggle);
		msgData.DeviceId = wiimoteID;
		msgData.Enabled = continuousConnect;
		messageChannel.Send(msgData);
	}

	internal bool ContainsDevice(int wiimoteID)
	{
		return GetDevices().ContainsKey(wiimoteID);
	}

	internal bool ContainsResource(string resourceKey)
	{
		return resourceIds.ContainsKey(resourceKey);
	}

	/// <summary>
	/// Sends a close request for the key's ID and then forgets the key. For an unknown key it sends
	/// nothing and returns false.
	/// </summary>
	internal bool TryRemoveResource(string resourceKey)
	{
		int index;
		if (resourceIds.TryGetValue(resourceKey, out index))
		{
			SendCloseRequest(index);
			resourceIds.Remove(resourceKey);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false when shared memory is forced but no revision has been received, or when the
	/// key is already registered; existing keys are never uploaded again. A new key gets the next
	/// ID before any data is sent.
	/// </summary>
	internal bool TryUploadStream(string resourceKey, Stream dataStream, WiimoteInterop.ChannelType channelType, float time, bool forceLargeBuffer)
	{
		if (forceLargeBuffer && protocolRevision == 0u)
		{
			return false;
		}
		int resourceId;
		if (!resourceIds.TryGetValue(resourceKey, out resourceId))
		{
			resourceId = nextResourceId;
			nextResourceId++;
			resourceIds.Add(resourceKey, resourceId);
			dataStream.Position = 0L;
			// Shared memory is used when it is forced or when the revision is nonzero. Otherwise
			// the data is sent in 512-byte chunks.
			if (forceLargeBuffer || protocolRevision != 0u)
			{
				// Given the early return above, this branch runs exactly when protocolRevision is
				// nonzero. The whole stream is copied into allocated memory, and a single header
				// carrying the address and total length is sent.
				using (NativeMemory2 sharedMemory = new NativeMemory2(protocolRevision))
				{
					byte[] data = new byte[dataStream.Length];
					dataStream.Read(data, 0, (int)dataStream.Length);
					IntPtr address = sharedMemory.Allocate((uint)dataStream.Length);
					if (address == IntPtr.Zero)
					{
						return false;
					}
					sharedMemory.Write(address, data);
					sharedMemory.Release(address);
					SendChunkHeader(resourceId, channelType, time, (int)dataStream.Length, address);
					return true;
				}
			}
			dataStream.Position = 0L;
			byte[] chunk = new byte[512];
			int chunkIndex = 0;
			int read = 512;
			// A 1300-byte stream reads 512, 512 and then 276 bytes, giving three writes with
			// indexes 0, 1 and 2 before the short read ends the loop. A 1024-byte stream gives a
			// third write at index 2 after reading 0 bytes. An empty stream gives one write at
			// index 0.
			while (read == 512)
			{
				read = dataStream.Read(chunk, 0, 512);
				// chunkIndex counts chunks, not bytes. The total stream length is sent with
				// every chunk.
				SendMemoryWrite(resourceId, channelType, time, chunkIndex, (int)dataStream.Length, chunk);
				chunkIndex++;
			}
			return true;
		}
		return false;
	}

	protected DeviceDictionary GetDevices()
	{
		return devices;
	}

	protected MessageChannel GetChannel()
	{
		return channel;
	}

	internal int GetDeviceCount()
	{
		return devices.Count;
	}

	internal List<WiimoteEntry> GetDeviceList()
	{
		return GetDevices().GetEntries();
	}

	/// <summary>
	/// Looks the entry up by device ID, not by position, and throws KeyNotFoundException for an
	/// unknown ID.
	/// </summary>
	internal WiimoteEntry GetDevice(int index)
	{
		return GetDevices()[index];
	}

	internal bool IsRunning()
	{
		return channel.IsConnected();
	}

	/// <summary>
	/// Returns the live list that OnDeviceAdded and OnDeviceRemoved change under a lock on the list
	/// itself.
	/// </summary>
	internal List<int> GetActiveDeviceIds()
	{
		return activeDeviceIds;
	}

	/// <summary>
	/// Returns version 0.0 until a VersionInfo message arrives. After that it keeps the last
	/// reported version, even once the channel has closed.
	/// </summary>
	internal Version GetFirmwareVersion()
	{
		if (firmwareVersion == null)
		{
			return new Version();
		}
		return firmwareVersion;
	}
}
