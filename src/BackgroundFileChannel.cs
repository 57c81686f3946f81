/*
 * Sends and receives length-prefixed messages over a file handle, finds and opens Bluetooth
 * remotes by name, and lets subclasses tokenize text for highlighting. BackgroundFileChannel
 * frames each message as a 4-byte length followed by the payload. TrySend builds a frame and
 * queues it for a background thread to write, while TryReceive reads the same stream on the
 * caller's thread and splits it back into frames. DeviceScanner pairs, unpairs and opens matching
 * devices through native calls, and reports through callbacks that it queues onto a Control's
 * thread when one is given. TokenizerBase feeds each character of a text box to an abstract
 * ProcessChar.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using WiimoteLib;

/// <summary>
/// The background thread only writes queued frames, and reads happen synchronously in TryReceive,
/// so both directions share DataStream.
/// </summary>
internal sealed class BackgroundFileChannel : IDisposable
{
	/// <summary>
	/// Reader and Frames are created before the thread starts because ReadLoop uses Frames and
	/// DataStream as soon as it runs.
	/// </summary>
	internal BackgroundFileChannel(SafeFileHandle handle, int bufferSize, bool isAsync)
	{
		this.Reader = new BackgroundFileChannel.FrameReader(bufferSize);
		this.Frames = new BackgroundFileChannel.PendingFrameMap();
		this.DataStream = new FileStream(handle, FileAccess.ReadWrite, bufferSize, isAsync);
		this.ReaderThread = new Thread(new ThreadStart(this.ReadLoop));
		this.ReaderThread.Priority = ThreadPriority.AboveNormal;
		this.ReaderThread.Start();
	}

	/// <summary>
	/// StopRequested is set before the abort so the loop also exits if it is between iterations.
	/// DataStream is nulled so a second call, such as the finalizer after an explicit Dispose,
	/// skips the stream.
	/// </summary>
	public void Dispose()
	{
		if (this.ReaderThread != null)
		{
			this.StopRequested = true;
			this.ReaderThread.Abort();
		}
		if (this.DataStream != null)
		{
			this.DataStream.Dispose();
			this.DataStream = null;
		}
	}

	/// <summary>
	/// The finalizer runs Dispose, which stops the background thread and disposes the stream.
	/// </summary>
	~BackgroundFileChannel()
	{
		this.Dispose();
	}

	/// <summary>
	/// This is the body of the background thread. Each pass blocks in DrainWrites until a write is
	/// signalled, then writes every queued frame. Any exception ends the thread silently, including
	/// the abort from Dispose or Stop and any write failure.
	/// </summary>
	protected void ReadLoop()
	{
		try
		{
			while (!this.StopRequested)
			{
				this.Frames.DrainWrites(this.DataStream);
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Unlike Dispose, this closes the stream without nulling it, so a later Dispose still disposes
	/// it.
	/// </summary>
	internal void Stop()
	{
		this.ReaderThread.Abort();
		this.StopRequested = true;
		this.DataStream.Close();
	}

	/// <summary>
	/// Returns false when building or queuing the frame throws. True means the frame is queued, not
	/// that it has been written yet.
	/// </summary>
	internal bool TrySend(byte[][] parts)
	{
		return this.Frames.SendAll(parts);
	}

	/// <summary>
	/// Blocks until one whole frame has arrived. False means the stream reported end of data before
	/// a frame completed.
	/// </summary>
	internal bool TryReceive(out byte[] data)
	{
		return this.Reader.TryRead(this.DataStream, out data);
	}

	protected FileStream DataStream;

	protected BackgroundFileChannel.FrameReader Reader;

	protected BackgroundFileChannel.PendingFrameMap Frames;

	protected bool StopRequested;

	protected Thread ReaderThread;

	/// <summary>
	/// Holds one message in one of two forms. An outgoing frame has a buffer that starts with a
	/// 4-byte length header. An incoming frame has a buffer that holds only the payload and grows
	/// as bytes arrive.
	/// </summary>
	protected sealed class MessageFrame
	{
		/// <summary>
		/// Outgoing form: the buffer is sized for header plus payload up front, so Append never
		/// resizes it. The header is the BitConverter bytes of the length, which FrameReader reads
		/// back with BitConverter.ToInt32. Example: a length of 10 gives a 14-byte buffer whose
		/// first four bytes encode 10.
		/// </summary>
		internal MessageFrame(uint id, int length)
		{
			this.HeaderSize = 4;
			this.Id = id;
			this.Length = length;
			this.Filled = 0;
			this.Data = new byte[this.Length + this.HeaderSize];
			byte[] bytes = BitConverter.GetBytes(this.Length);
			Array.Copy(bytes, this.Data, bytes.Length);
		}

		/// <summary>
		/// Incoming form: a negative length read from the header throws InvalidDataException, and
		/// that exception propagates out of TryRead. The buffer starts empty, and a frame of length
		/// zero is full at once.
		/// </summary>
		internal MessageFrame(int length)
		{
			if (length < 0)
			{
				throw new InvalidDataException();
			}
			this.Id = 0U;
			this.HeaderSize = 0;
			this.Length = length;
			this.Filled = 0;
			this.Data = new byte[0];
		}

		/// <summary>
		/// Bytes are placed after the header and after any bytes already filled. When the buffer is
		/// too short, it grows to at least the size needed, doubling where that stays within header
		/// plus Length. Example, incoming frame of Length 10: appending 3 bytes to the empty buffer
		/// gives capacity 3. Appending 4 more needs 7 while doubling gives 6, so the capacity
		/// becomes 7. Appending 3 more needs 10 while doubling gives 14, which is capped at 10.
		/// </summary>
		internal void Append(byte[] source, int offset, int count)
		{
			int required = this.Filled + this.HeaderSize + count;
			if (required > this.Data.Length)
			{
				int capacity = (int)Math.Max((long)required, Math.Min((long)this.Length + this.HeaderSize, (long)this.Data.Length * 2L));
				Array.Resize<byte>(ref this.Data, capacity);
			}
			Array.Copy(source, offset, this.Data, this.Filled + this.HeaderSize, count);
			this.Filled += count;
		}

		internal int GetLength()
		{
			return this.Length;
		}

		internal int GetFilled()
		{
			return this.Filled;
		}

		internal int GetRemaining()
		{
			// Counts the payload bytes still expected; the header is not included.
			return this.Length - this.Filled;
		}

		internal bool IsFull()
		{
			// Compares payload bytes only, so an outgoing frame is full once Length payload bytes
			// have been appended, regardless of its header.
			return this.Filled == this.Length;
		}

		internal uint GetId()
		{
			return this.Id;
		}

		internal int GetBufferLength()
		{
			return this.Data.Length;
		}

		/// <summary>
		/// Returns the buffer itself rather than a copy; for an outgoing frame this includes the
		/// header. Throws while payload bytes are still missing.
		/// </summary>
		internal byte[] GetData()
		{
			if (this.IsFull())
			{
				return this.Data;
			}
			throw new Exception(StringDecoder.Decode(-1375321706));
		}

		protected uint Id;

		protected int Length;

		protected int HeaderSize;

		protected int Filled;

		protected byte[] Data;
	}

	/// <summary>
	/// Shared between senders and the background thread; callers lock on the queue instance itself.
	/// </summary>
	protected sealed class WriteQueue : Queue<BackgroundFileChannel.PendingWrite>
	{
		public WriteQueue()
		{
		}
	}

	protected struct PendingWrite
	{
		internal PendingWrite(byte[] buffer, int offset, int count, bool flush)
		{
			this.Flush = flush;
			this.Buffer = buffer;
			this.Offset = offset;
			this.Count = count;
		}

		/// <summary>
		/// Writes Count bytes starting at Offset. Commit queues every frame with flush set, so each
		/// frame is flushed right after its write.
		/// </summary>
		internal void WriteTo(Stream stream)
		{
			stream.Write(this.Buffer, this.Offset, this.Count);
			if (this.Flush)
			{
				stream.Flush();
			}
		}

		internal bool Flush;

		internal byte[] Buffer;

		internal int Offset;

		internal int Count;
	}

	/// <summary>
	/// Splits a byte stream into frames by collecting a 4-byte length header and then that many
	/// payload bytes. Partial headers and partial payloads persist between reads, so one frame may
	/// span any number of Read calls.
	/// </summary>
	protected sealed class FrameReader
	{
		internal FrameReader(int bufferSize)
		{
			this.readBuffer = new byte[bufferSize];
		}

		/// <summary>
		/// Consumes count bytes from the start of source; each pass either fills the header or
		/// feeds the current frame. Example: 6 bytes holding a header for length 2 followed by 2
		/// payload bytes. The first pass copies the 4 header bytes and creates the frame. The
		/// second pass appends 2 bytes, which makes the frame full, so it is queued and
		/// HeaderFilled resets for the next header.
		/// </summary>
		protected void Feed(byte[] source, int count)
		{
			int i = 0;
			int left = count;
			while (left > 0)
			{
				if (this.Current == null)
				{
					if (this.HeaderFilled < 4)
					{
						int needed = 4 - this.HeaderFilled;
						if (left < needed)
						{
							Array.Copy(source, i, this.HeaderBytes, this.HeaderFilled, left);
							this.HeaderFilled += left;
							i += left;
							left = 0;
						}
						else
						{
							Array.Copy(source, i, this.HeaderBytes, this.HeaderFilled, needed);
							this.HeaderFilled += needed;
							i += needed;
							left -= needed;
						}
					}
					// This is also reached in the same pass that completed the header, so a
					// zero-length header yields a frame that is queued in that same pass.
					if (this.HeaderFilled == 4)
					{
						this.Current = new BackgroundFileChannel.MessageFrame(BitConverter.ToInt32(this.HeaderBytes, 0));
					}
				}
				else
				{
					// Only the bytes this frame still needs are taken, so any bytes of the next
					// header in the same chunk are left for later passes.
					int needed = this.Current.GetRemaining();
					if (left < needed)
					{
						this.Current.Append(source, i, left);
						i += left;
						left = 0;
					}
					else
					{
						this.Current.Append(source, i, needed);
						i += needed;
						left -= needed;
					}
				}
				// Clearing Current and HeaderFilled is what makes the next pass begin a new
				// header.
				if (this.Current != null && this.Current.IsFull())
				{
					this.Completed.Enqueue(this.Current);
					this.Current = null;
					this.HeaderFilled = 0;
				}
			}
		}

		protected BackgroundFileChannel.MessageFrame Take()
		{
			if (!this.IsEmpty())
			{
				return this.Completed.Dequeue();
			}
			return null;
		}

		protected bool IsEmpty()
		{
			return this.Completed.Count == 0;
		}

		/// <summary>
		/// Reads only while no completed frame is waiting. Frames decoded from one Read are
		/// therefore returned by later calls without touching the stream. Example: a Read that
		/// brings two whole frames returns the first now and the second on the next call.
		/// </summary>
		internal bool TryRead(Stream stream, out byte[] data)
		{
			data = null;
			while (this.IsEmpty())
			{
				int read = stream.Read(this.readBuffer, 0, this.readBuffer.Length);
				// A zero-byte read is taken as end of stream. Any partial header or payload bytes
				// stay in the reader.
				if (read == 0)
				{
					return false;
				}
				this.Feed(this.readBuffer, read);
			}
			data = this.Take().GetData();
			return true;
		}

		protected BackgroundFileChannel.MessageFrame Current;

		protected int HeaderFilled;

		protected byte[] readBuffer;

		protected Queue<BackgroundFileChannel.MessageFrame> Completed = new Queue<BackgroundFileChannel.MessageFrame>();

		protected byte[] HeaderBytes = new byte[4];
	}

	/// <summary>
	/// Tracks frames being assembled, keyed by id. The dictionary itself is the lock for id
	/// allocation and lookups, the write queue is locked separately, and Signal wakes the
	/// background thread.
	/// </summary>
	protected sealed class PendingFrameMap : Dictionary<uint, BackgroundFileChannel.MessageFrame>
	{
		internal PendingFrameMap()
		{
		}

		protected void WaitSignal()
		{
			this.Signal.WaitOne();
		}

		/// <summary>
		/// Setting the event after the enqueue ensures a waiting drain sees the new write. Several
		/// sets before one wait wake it only once, and that one drain empties the whole queue.
		/// </summary>
		protected void EnqueueWrite(byte[] buffer, int offset, int count, bool flush)
		{
			this.WriteQueue.Enqueue(new BackgroundFileChannel.PendingWrite(buffer, offset, count, flush));
			this.Signal.Set();
		}

		/// <summary>
		/// Ids wrap from uint.MaxValue back to 0. The counter and the new entry are guarded by the lock.
		/// </summary>
		protected uint Allocate(int length)
		{
			uint id;
			Monitor.Enter(this);
			try
			{
				id = this.NextId;
				if (this.NextId == uint.MaxValue)
				{
					this.NextId = 0U;
				}
				else
				{
					this.NextId += 1U;
				}
				this.Add(id, new BackgroundFileChannel.MessageFrame(id, length));
			}
			finally
			{
				Monitor.Exit(this);
			}
			return id;
		}

		protected void Discard(uint id)
		{
			Monitor.Enter(this);
			try
			{
				this.Remove(id);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Queues the whole buffer, header included, then removes the id. The lookup takes the map
		/// lock, while the enqueue takes the queue lock, matching the lock DrainWrites holds around
		/// each dequeue. Throws when the id is unknown, and GetData throws when the frame is not
		/// full.
		/// </summary>
		protected void Commit(uint id)
		{
			BackgroundFileChannel.MessageFrame frame;
			bool found;
			lock (this)
			{
				found = this.TryGetValue(id, out frame);
			}
			if (found)
			{
				BackgroundFileChannel.WriteQueue queue = this.WriteQueue;
				lock (queue)
				{
					this.EnqueueWrite(frame.GetData(), 0, frame.GetBufferLength(), true);
				}
				Monitor.Enter(this);
				try
				{
					base.Remove(id);
				}
				finally
				{
					Monitor.Exit(this);
				}
				return;
			}
			throw new Exception(StringDecoder.Decode(-1375321678));
		}

		/// <summary>
		/// Only the lookup holds the map lock; Append runs outside it. In this class, each id is
		/// appended to only by the SendAll call that allocated it.
		/// </summary>
		protected void AppendTo(uint id, byte[] source, int offset, int count)
		{
			BackgroundFileChannel.MessageFrame frame;
			bool found;
			lock (this)
			{
				found = this.TryGetValue(id, out frame);
			}
			if (found)
			{
				frame.Append(source, offset, count);
				return;
			}
			throw new Exception(StringDecoder.Decode(-1375321678));
		}

		/// <summary>
		/// Blocks until signalled, then writes queued entries until the queue is empty. The queue
		/// lock is held only around each dequeue, so stream writes run without it.
		/// </summary>
		internal void DrainWrites(Stream stream)
		{
			this.WaitSignal();
			while (this.WriteQueue.Count > 0)
			{
				BackgroundFileChannel.WriteQueue queue = this.WriteQueue;
				BackgroundFileChannel.PendingWrite write;
				lock (queue)
				{
					write = this.WriteQueue.Dequeue();
				}
				write.WriteTo(stream);
			}
		}

		/// <summary>
		/// The payload length is the sum of all parts, and the parts are copied in order into one
		/// frame, so the receiver gets them as a single message. Example: parts of 3 and 5 bytes
		/// give a header saying 8, followed by those 8 bytes. An empty parts array sends a
		/// zero-length frame. An exception after allocation removes the id and returns false.
		/// </summary>
		internal bool SendAll(byte[][] parts)
		{
			int length = 0;
			for (int i = 0; i < parts.Length; i++)
			{
				length += parts[i].Length;
			}
			uint id = this.Allocate(length);
			try
			{
				for (int i = 0; i < parts.Length; i++)
				{
					this.AppendTo(id, parts[i], 0, parts[i].Length);
				}
				this.Commit(id);
				return true;
			}
			catch
			{
				this.Discard(id);
			}
			return false;
		}

		/// <summary>
		/// Holds the next id to hand out, starting at 0.
		/// </summary>
		protected uint NextId;

		protected BackgroundFileChannel.WriteQueue WriteQueue = new BackgroundFileChannel.WriteQueue();

		protected AutoResetEvent Signal = new AutoResetEvent(false);
	}
}

internal static class AsciiText
{
	/// <summary>
	/// Count is clamped to the array's length, so a count past the end decodes the whole array.
	/// </summary>
	internal static string DecodeAscii(byte[] data, int count)
	{
		if (data.Length < count)
		{
			count = data.Length;
		}
		ASCIIEncoding asciiencoding = new ASCIIEncoding();
		return asciiencoding.GetString(data, 0, count);
	}
}

/// <summary>
/// Finds devices whose Bluetooth name is in DeviceNames, opens them, and reports through the
/// callback fields. The settings are fields set before StartScan or StartScanOn, and the scan reads
/// them as it runs. Cancelled is polled during waits and during device setup.
/// </summary>
internal class DeviceScanner
{
	/// <summary>
	/// Null or empty names fall back to DefaultNames. The names are copied into the list, so later
	/// changes to the array do not affect matching.
	/// </summary>
	internal DeviceScanner(params string[] names)
	{
		if (names == null || names.Length == 0)
		{
			names = this.DefaultNames;
		}
		foreach (string item in names)
		{
			this.DeviceNames.Add(item);
		}
	}

	/// <summary>
	/// Each Add and Remove method locks the instance through Synchronized, so concurrent
	/// subscriptions do not lose handlers.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddStatusMessage(DeviceScanner.MessageCallback callback)
	{
		this.statusMessage += callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveStatusMessage(DeviceScanner.MessageCallback callback)
	{
		this.statusMessage -= callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddFinished(DeviceScanner.ScanCallback callback)
	{
		this.finished += callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveFinished(DeviceScanner.ScanCallback callback)
	{
		this.finished -= callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddDetailMessage(DeviceScanner.MessageCallback callback)
	{
		this.detailMessage += callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveDetailMessage(DeviceScanner.MessageCallback callback)
	{
		this.detailMessage -= callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddDeviceFound(DeviceScanner.DeviceFoundCallback callback)
	{
		this.deviceFound += callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveDeviceFound(DeviceScanner.DeviceFoundCallback callback)
	{
		this.deviceFound -= callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddCleared(DeviceScanner.ScanCallback callback)
	{
		this.cleared += callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveCleared(DeviceScanner.ScanCallback callback)
	{
		this.cleared -= callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddScanStarting(DeviceScanner.ScanCallback callback)
	{
		this.scanStarting += callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveScanStarting(DeviceScanner.ScanCallback callback)
	{
		this.scanStarting -= callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddScanEnded(DeviceScanner.ScanCallback callback)
	{
		this.scanEnded += callback;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveScanEnded(DeviceScanner.ScanCallback callback)
	{
		this.scanEnded -= callback;
	}

	internal void StartScan()
	{
		this.StartScanOn(null);
	}

	/// <summary>
	/// The scan runs on a new thread only when a control is given and a finished handler is
	/// attached. Otherwise RunScan runs to completion before this method returns.
	/// </summary>
	internal void StartScanOn(Control control)
	{
		this.SyncControl = control;
		if (control != null && this.finished != null)
		{
			Thread thread = new Thread(new ThreadStart(this.RunScan));
			thread.Start();
			return;
		}
		this.RunScan();
	}

	/// <summary>
	/// Sets up the scan MainForm2 runs and starts it: the remotes already in inputs are kept, each
	/// remote found is added to inputs, and the callbacks are raised through control.
	/// </summary>
	internal void Configure(List<WiimoteHandle> inputs, bool fullScan, bool rescanWhenEmpty, int phase, DeviceScanner.MessageCallback status, DeviceScanner.MessageCallback detail, DeviceScanner.ScanCallback finished, DeviceScanner.ScanCallback starting, DeviceScanner.ScanCallback ended, Control control)
	{
		// The existing inputs seed Devices, so EnumerateDevices skips names already held and opens
		// only new devices.
		this.Devices = new NamedItemCollection();
		foreach (WiimoteHandle input in inputs)
		{
			this.Devices.Add(input);
		}
		this.AddDeviceFound(delegate (DeviceScanner scanner, WiimoteHandle device)
		{
			if (!inputs.Contains(device))
			{
				inputs.Add(device);
			}
		});
		this.AddStatusMessage(status);
		this.AddDetailMessage(detail);
		this.AddScanStarting(starting);
		this.AddScanEnded(ended);
		// The finished handler must be attached before StartScanOn, which starts a background
		// thread only when a finished handler exists.
		this.AddFinished(finished);
		this.SetScanPhase(phase);
		this.SetFullScanRequested(fullScan);
		this.SetRescanWhenEmpty(rescanWhenEmpty);
		this.StartScanOn(control);
	}

	internal List<string> GetDeviceNames()
	{
		return this.DeviceNames;
	}

	internal bool IsCancelled()
	{
		return this.Cancelled;
	}

	internal void SetCancelled(bool value)
	{
		this.Cancelled = value;
	}

	internal int GetScanPhase()
	{
		return this.ScanPhase;
	}

	internal void SetScanPhase(int value)
	{
		this.ScanPhase = value;
	}

	internal bool IsFullScanRequested()
	{
		return this.FullScanRequested;
	}

	internal void SetFullScanRequested(bool value)
	{
		this.FullScanRequested = value;
	}

	internal bool IsRescanWhenEmpty()
	{
		return this.RescanWhenEmpty;
	}

	internal void SetRescanWhenEmpty(bool value)
	{
		this.RescanWhenEmpty = value;
	}

	/// <summary>
	/// Applies the format string to a single byte value taken from the address.
	/// </summary>
	protected string FormatHexPart(ulong value)
	{
		return string.Format(StringDecoder.Decode(-1375326047), value);
	}

	/// <summary>
	/// Splits the low 48 bits into six bytes, most significant first. Each byte is masked, shifted
	/// down to the range 0 to 255 and formatted, and the results are joined by the separator.
	/// Example: 0x112233445566 yields the parts 0x11, 0x22, 0x33, 0x44, 0x55 and 0x66 in that
	/// order.
	/// </summary>
	protected string FormatAddress(ulong address)
	{
		string separator = StringDecoder.Decode(-1375326018);
		return this.FormatHexPart((address & 280375465082880UL) >> 40) + separator
			+ this.FormatHexPart((address & 1095216660480UL) >> 32) + separator
			+ this.FormatHexPart((address & 4278190080UL) >> 24) + separator
			+ this.FormatHexPart((address & 16711680UL) >> 16) + separator
			+ this.FormatHexPart((address & 65280UL) >> 8) + separator
			+ this.FormatHexPart(address & 255UL);
	}

	/// <summary>
	/// The other Raise methods follow the same pattern. With SyncControl set, BeginInvoke queues
	/// the handler on the control's thread and returns without waiting; otherwise handlers run on
	/// the scanning thread. Nothing is raised when no handler is attached.
	/// </summary>
	protected void RaiseScanStarting()
	{
		if (this.scanStarting != null)
		{
			if (this.SyncControl != null)
			{
				this.SyncControl.BeginInvoke(this.scanStarting, new object[] { this });
				return;
			}
			this.scanStarting(this);
		}
	}

	protected void RaiseScanEnded()
	{
		if (this.scanEnded != null)
		{
			if (this.SyncControl != null)
			{
				this.SyncControl.BeginInvoke(this.scanEnded, new object[] { this });
				return;
			}
			this.scanEnded(this);
		}
	}

	/// <summary>
	/// Opens the first radio and closes the search handle straight away. The radio handle is
	/// returned and stays IntPtr.Zero when none was reported.
	/// </summary>
	protected IntPtr OpenRadioHandle()
	{
		NativeBluetooth.NativeFindState findParams = default(NativeBluetooth.NativeFindState);
		findParams.Initialize();
		IntPtr radio = IntPtr.Zero;
		IntPtr find = NativeBluetooth.BluetoothFindFirstRadio(ref findParams, out radio);
		NativeBluetooth.BluetoothFindRadioClose(find);
		return radio;
	}

	protected void ForEachRadio(NativeBluetooth.NativeRadioInfo radio)
	{
		this.UpdatingRadio = true;
		NativeBluetooth.BluetoothGetDeviceInfo(IntPtr.Zero, ref radio);
		this.UpdatingRadio = false;
	}

	/// <summary>
	/// The Guid is copied to a local because a readonly field cannot be passed by ref outside a
	/// constructor. A zero return from the native call counts as success.
	/// </summary>
	protected bool EnableRadioService(IntPtr radio, NativeBluetooth.NativeRadioInfo device)
	{
		Guid service = this.ServiceGuid;
		return NativeBluetooth.BluetoothSetServiceState(radio, ref device, ref service, NativeBluetooth.NativeServiceAction.BLUETOOTH_SERVICE_ENABLE) == 0U;
	}

	protected bool DisableRadioService(IntPtr radio, NativeBluetooth.NativeRadioInfo device)
	{
		Guid service = this.ServiceGuid;
		return NativeBluetooth.BluetoothSetServiceState(radio, ref device, ref service, NativeBluetooth.NativeServiceAction.BLUETOOTH_SERVICE_DISABLE) == 0U;
	}

	/// <summary>
	/// Makes one pass over the Bluetooth device list in one of three modes. With removeDevices,
	/// matching addresses are collected and unpaired after the search ends. With enableService, the
	/// service is enabled on each match and newly opened devices are counted. With neither, matches
	/// are only counted. Detail text accumulates in log, and the whole text is sent each time.
	/// Removal mode always returns 0, as do a cancel and a missing radio.
	/// </summary>
	protected int SearchDevices(bool removeDevices, bool enableService, bool issueInquiry, byte timeoutMultiplier, ref NamedItemCollection devices, bool includeUnnamed)
	{
		int found = 0;
		IntPtr radio = this.OpenRadioHandle();
		if (radio != IntPtr.Zero)
		{
			radio = IntPtr.Zero;
			NativeBluetooth.BluetoothEnableDiscovery(radio, !removeDevices);
			NativeBluetooth.BluetoothEnableIncomingConnections(radio, !removeDevices);
			NativeBluetooth.NativeSearchOptions search = default(NativeBluetooth.NativeSearchOptions);
			search.Initialize();
			// Removal mode lists only remembered, authenticated and connected devices, without a
			// new inquiry.
			search.ReturnUnknown = removeDevices ? false : issueInquiry;
			search.IssueInquiry = removeDevices ? false : issueInquiry;
			search.ReturnAuthenticated = true;
			search.ReturnRemembered = true;
			search.ReturnConnected = true;
			search.TimeoutMultiplier = timeoutMultiplier;
			search.Radio = IntPtr.Zero;
			List<ulong> toRemove = new List<ulong>();
			NativeBluetooth.NativeRadioInfo device = default(NativeBluetooth.NativeRadioInfo);
			device.Initialize();
			string log = string.Empty;
			// Devices that are already reachable are opened first, so devices.Count in the final
			// summary includes them.
			if (!removeDevices)
			{
				log = StringDecoder.Decode(-1375326026);
				this.RaiseDetailMessage(log);
				this.EnumerateDevices(ref devices);
				log = log + devices.Count.ToString() + StringDecoder.Decode(-1375325969);
				this.RaiseDetailMessage(log);
			}
			if (!enableService && !removeDevices)
			{
				log += StringDecoder.Decode(-1375325860);
			}
			else if (removeDevices)
			{
				log += StringDecoder.Decode(-1375325895);
			}
			else
			{
				log += StringDecoder.Decode(-1375325948);
			}
			this.RaiseDetailMessage(log);
			IntPtr find = NativeBluetooth.BluetoothFindFirstDevice(ref search, ref device);
			bool more = find != IntPtr.Zero;
			while (more)
			{
				// Entries with an empty name and this class of device are updated before the name
				// test, so they can be matched by name.
				if (device.Name.Length == 0 && device.ClassOfDevice == 9476U)
				{
					NativeBluetooth.BluetoothUpdateDeviceRecord(ref device);
				}
				// Unnamed devices match only when includeUnnamed is set. Removal calls pass false,
				// so a nameless record is never unpaired.
				if (this.DeviceNames.Contains(device.Name) || (includeUnnamed && device.Name == string.Empty))
				{
					log = log + StringDecoder.Decode(-1375325825) + device.Name + StringDecoder.Decode(-1375325816) + this.FormatAddress(device.Address) + StringDecoder.Decode(-1375325822);
					this.RaiseDetailMessage(log);
					if (!removeDevices && !enableService)
					{
						found++;
					}
					else if (removeDevices)
					{
						toRemove.Add(device.Address);
					}
					else if (this.EnableRadioService(radio, device))
					{
						log += StringDecoder.Decode(-1375325795);
						this.RaiseDetailMessage(log);
						// A cancel during the two-second wait closes the search handle and returns
						// 0, even if devices were counted earlier in the loop.
						if (!this.WaitUnlessCancelled(2000))
						{
							NativeBluetooth.BluetoothFindDeviceClose(find);
							return 0;
						}
						log += StringDecoder.Decode(-1375325763);
						this.RaiseDetailMessage(log);
						int added = this.EnumerateDevices(ref devices);
						if (added > 0)
						{
							log += StringDecoder.Decode(-1375325757);
						}
						else
						{
							log += StringDecoder.Decode(-1375325718);
						}
						this.RaiseDetailMessage(log);
						found += added;
					}
					else
					{
						log += StringDecoder.Decode(-1375325699);
						this.RaiseDetailMessage(log);
					}
				}
				else
				{
					log = log + StringDecoder.Decode(-1375324649) + device.Name + StringDecoder.Decode(-1375325816) + this.FormatAddress(device.Address) + StringDecoder.Decode(-1375325822);
					this.RaiseDetailMessage(log);
				}
				more = NativeBluetooth.BluetoothFindNextDevice(find, ref device);
			}
			if (find != IntPtr.Zero)
			{
				NativeBluetooth.BluetoothFindDeviceClose(find);
			}
			// Removal works from the collected addresses after the search handle is closed. Each
			// result is logged, with zero meaning success.
			if (removeDevices && !enableService)
			{
				log += StringDecoder.Decode(-1375324640);
				this.RaiseDetailMessage(log);
				foreach (ulong address in toRemove)
				{
					NativeBluetooth.NativeDeviceAddress target = default(NativeBluetooth.NativeDeviceAddress);
					target.Value = address;
					uint result = NativeBluetooth.BluetoothRemoveDevice(ref target);
					log = log + StringDecoder.Decode(-1375325825) + this.FormatAddress(address);
					if (result == 0U)
					{
						log += StringDecoder.Decode(-1375324618);
					}
					else
					{
						log += StringDecoder.Decode(-1375324601);
					}
					log += StringDecoder.Decode(-1375324586);
					this.RaiseDetailMessage(log);
				}
			}
			if (!removeDevices && !enableService)
			{
				log = log + StringDecoder.Decode(-1375324586) + devices.Count.ToString() + StringDecoder.Decode(-1375324561) + found.ToString() + StringDecoder.Decode(-1375324553);
				this.RaiseDetailMessage(log);
			}
		}
		return found;
	}

	protected void RaiseDeviceFound(WiimoteHandle device)
	{
		if (this.deviceFound != null)
		{
			if (this.SyncControl != null)
			{
				this.SyncControl.BeginInvoke(this.deviceFound, new object[] { this, device });
				return;
			}
			this.deviceFound(this, device);
		}
	}

	protected void RaiseCleared()
	{
		if (this.cleared != null)
		{
			if (this.SyncControl != null)
			{
				this.SyncControl.BeginInvoke(this.cleared, new object[] { this });
				return;
			}
			this.cleared(this);
		}
	}

	protected void RaiseStatusMessage(string message)
	{
		if (this.statusMessage != null)
		{
			if (this.SyncControl != null)
			{
				this.SyncControl.BeginInvoke(this.statusMessage, new object[] { this, message });
				return;
			}
			this.statusMessage(this, message);
		}
	}

	protected void RaiseDetailMessage(string message)
	{
		if (this.detailMessage != null)
		{
			if (this.SyncControl != null)
			{
				this.SyncControl.BeginInvoke(this.detailMessage, new object[] { this, message });
				return;
			}
			this.detailMessage(this, message);
		}
	}

	protected void RaiseFinished()
	{
		if (this.finished != null)
		{
			if (this.SyncControl != null)
			{
				this.SyncControl.BeginInvoke(this.finished, new object[] { this });
				return;
			}
			this.finished(this);
		}
	}

	/// <summary>
	/// Polls Cancelled every 100 ms, so the wait is rounded up to a multiple of 100. Example: 250
	/// sleeps three times, for about 300 ms, while 0 does not sleep. Returns false when cancelled,
	/// whether before or during the wait.
	/// </summary>
	protected bool WaitUnlessCancelled(int milliseconds)
	{
		for (int waited = 0; waited < milliseconds; waited += 100)
		{
			if (this.IsCancelled())
			{
				break;
			}
			Thread.Sleep(100);
		}
		return !this.IsCancelled();
	}

	/// <summary>
	/// Together with BeginScanIfIdle, this keeps scanStarting and scanEnded paired. Ended is raised
	/// only for a scan that started, and the flag stops the outer finally from raising it a second
	/// time.
	/// </summary>
	protected void EndScanIfActive(ref bool scanning)
	{
		if (scanning)
		{
			this.RaiseScanEnded();
			scanning = false;
		}
	}

	/// <summary>
	/// When already scanning, returns true at once without raising or waiting. Otherwise raises
	/// scanStarting, then waits delay ms and returns false if cancelled.
	/// </summary>
	protected bool BeginScanIfIdle(ref bool scanning, int delay)
	{
		if (scanning)
		{
			return true;
		}
		this.RaiseScanStarting();
		scanning = true;
		if (delay > 0)
		{
			return this.WaitUnlessCancelled(delay);
		}
		return true;
	}

	/// <summary>
	/// ScanPhase chooses the sequence. Phase -2 only opens reachable devices. Phase -1 first counts
	/// paired matches and opens them; pairing then runs when more matches were found than opened,
	/// or when none opened and RescanWhenEmpty is set. Other phases reach pairing only through
	/// RescanWhenEmpty, because found and known stay 0. Example: phase -1 with two paired records
	/// and one opened device gives found 2 and known 1, so pairing runs.
	/// </summary>
	protected void RunScan()
	{
		bool scanning = false;
		try
		{
			int found = 0;
			int known = 0;
			this.Cancelled = false;
			if (this.ScanPhase == -2)
			{
				this.RaiseStatusMessage(StringDecoder.Decode(-1375324527));
				this.EnumerateDevices(ref this.Devices);
				return;
			}
			if (this.ScanPhase == -1)
			{
				this.RaiseStatusMessage(StringDecoder.Decode(-1375324449));
				found = this.SearchDevices(false, false, true, 1, ref this.Devices, true);
				if (this.Devices != null)
				{
					known = this.Devices.Count;
				}
				if (this.IsCancelled())
				{
					return;
				}
			}
			if (found > known || (known == 0 && this.RescanWhenEmpty))
			{
				// Pass 0 searches remembered devices without an inquiry. Pass 1 issues an inquiry
				// and, when FullScanRequested or RescanWhenEmpty is set, first releases and clears
				// the collection and unpairs matches. FullScanRequested skips pass 0.
				for (int pass = this.FullScanRequested ? 1 : 0; pass <= 1; pass++)
				{
					if (pass == 1 && (this.FullScanRequested || this.RescanWhenEmpty))
					{
						if (this.Devices != null)
						{
							this.Devices.ReleaseEntries();
							this.Devices.Clear();
						}
						this.RaiseCleared();
						WiimoteHandle.ReleaseAll();
						if (this.IsCancelled())
						{
							return;
						}
						this.RaiseStatusMessage(StringDecoder.Decode(-1375324403));
						this.SearchDevices(true, false, true, 1, ref this.Devices, false);
						if (this.IsCancelled())
						{
							return;
						}
					}
					if (!this.BeginScanIfIdle(ref scanning, 1000))
					{
						return;
					}
					int added = 0;
					try
					{
						// Each pass makes up to two searches, stopping at the first one that opens
						// a device.
						int attempt = 1;
						do
						{
							this.RaiseStatusMessage(StringDecoder.Decode(-1375324383));
							added = this.SearchDevices(false, true, pass == 1, 2, ref this.Devices, true);
							attempt++;
						}
						while (added == 0 && attempt <= 2);
					}
					finally
					{
						this.EndScanIfActive(ref scanning);
					}
					if (this.IsCancelled())
					{
						return;
					}
					// A pass that opened devices ends the loop, so pass 1 runs only after pass 0
					// found nothing.
					if (added > 0)
					{
						break;
					}
				}
			}
		}
		finally
		{
			// Runs on every exit, including cancels and the phase -2 return. deviceFound is raised
			// for each device held, old and new alike. Status and detail are then sent as empty
			// strings, and finished is raised last.
			this.EndScanIfActive(ref scanning);
			if (this.Devices != null)
			{
				foreach (WiimoteHandle device in this.Devices)
				{
					this.RaiseDeviceFound(device);
				}
			}
			this.RaiseStatusMessage(string.Empty);
			this.RaiseDetailMessage(string.Empty);
			this.RaiseFinished();
		}
	}

	/// <summary>
	/// Opens the device and polls until it is ready or the scan is cancelled. Returns true when
	/// cancelled, which tells EnumerateDevices to stop. A device cancelled while waiting is
	/// disposed.
	/// </summary>
	private bool InitializeDevice(WiimoteHandle device)
	{
		device.Open();
		while (!device.WaitUntilReady(100, 100) && !this.IsCancelled())
		{
		}
		if (this.IsCancelled())
		{
			device.Dispose();
			return true;
		}
		device.SetReportType(InputReport.IRExtensionAccel, ReportPriority.Maximum, true);
		device.SetLEDs(true, true, true, true);
		return this.IsCancelled();
	}

	/// <summary>
	/// Opens reachable devices whose names are not yet in devices and adds them. When devices is
	/// null, a new collection is created and the caller's reference receives it. A ScanFailure from
	/// Populate returns 0, and a failure on one device disposes that device and moves on. A cancel
	/// stops the loop and returns the number added so far.
	/// </summary>
	protected int EnumerateDevices(ref NamedItemCollection devices)
	{
		int added = 0;
		if (devices == null)
		{
			devices = new NamedItemCollection();
		}
		NamedItemCollection present = new NamedItemCollection();
		try
		{
			present.Populate();
		}
		catch (ScanFailure)
		{
			return 0;
		}
		for (int i = 0; i < present.Count; i++)
		{
			WiimoteHandle device = present[i];
			try
			{
				if (!devices.ContainsName(device.GetName()))
				{
					if (this.InitializeDevice(device))
					{
						break;
					}
					devices.Add(device);
					added++;
				}
			}
			catch
			{
				device.Dispose();
			}
		}
		return added;
	}

	/// <summary>
	/// Removal mode never enumerates or reads the collection, so a null collection is enough.
	/// </summary>
	internal void SearchOnce()
	{
		NamedItemCollection devices = null;
		this.SearchDevices(true, false, true, 1, ref devices, false);
	}

	protected readonly Guid ServiceGuid = new Guid(StringDecoder.Decode(-1375326144));

	internal readonly string[] DefaultNames = new string[]
	{
		StringDecoder.Decode(-1375326083),
		StringDecoder.Decode(-1375326073)
	};

	protected List<string> DeviceNames = new List<string>();

	protected NamedItemCollection Devices;

	/// <summary>
	/// Polled by WaitUnlessCancelled, InitializeDevice and RunScan; RunScan resets it to false when
	/// it starts.
	/// </summary>
	protected bool Cancelled;

	/// <summary>
	/// The default phase of 1 skips both the enumeration-only branch and the counting branch of
	/// RunScan.
	/// </summary>
	protected int ScanPhase = 1;

	protected bool UpdatingRadio;

	/// <summary>
	/// When this is non-null, every callback is queued through its BeginInvoke.
	/// </summary>
	protected Control SyncControl;

	protected bool FullScanRequested;

	protected bool RescanWhenEmpty;

	private DeviceScanner.MessageCallback statusMessage;

	private DeviceScanner.ScanCallback finished;

	private DeviceScanner.MessageCallback detailMessage;

	private DeviceScanner.DeviceFoundCallback deviceFound;

	private DeviceScanner.ScanCallback cleared;

	private DeviceScanner.ScanCallback scanStarting;

	private DeviceScanner.ScanCallback scanEnded;

	internal delegate void ScanCallback(DeviceScanner scanner);

	internal delegate void DeviceFoundCallback(DeviceScanner scanner, WiimoteHandle device);

	protected delegate void RadioCallback(NativeBluetooth.NativeRadioInfo radio);

	internal delegate void MessageCallback(DeviceScanner scanner, string message);
}

/// <summary>
/// ProcessText feeds each character to the subclass, then a 0 as an end marker. The ScanToken
/// helpers pass the current absolute position and TokenStart on to ApplyFormatCore.
/// </summary>
public abstract class TokenizerBase : SyntaxHighlighter2
{
	protected TokenizerBase()
	{
	}

	protected abstract void ProcessChar(TokenizerBase.TokenState state, int ch);

	protected override SyntaxHighlighter2.HighlighterState CreateState(HighlightingTextBox textBox)
	{
		return new TokenizerBase.TokenState(textBox);
	}

	/// <summary>
	/// The ScanToken helpers differ only in their defaults: flags false, offsets 0 and mask
	/// uint.MaxValue where not given. TokenStart is passed by ref, so ApplyFormatCore can move it.
	/// </summary>
	protected void ScanTokenRange(TokenizerBase.TokenState state, uint format, bool first, bool second, int startOffset, int endOffset)
	{
		this.ApplyFormatCore(state, state.Current + state.CurrentBase, ref state.TokenStart, format, first, second, startOffset, endOffset, uint.MaxValue);
	}

	protected void ScanTokenFlags(TokenizerBase.TokenState state, uint format, bool first, bool second)
	{
		this.ApplyFormatCore(state, state.Current + state.CurrentBase, ref state.TokenStart, format, first, second, 0, 0, uint.MaxValue);
	}

	protected void ScanTokenBasic(TokenizerBase.TokenState state, uint format)
	{
		this.ApplyFormatCore(state, state.Current + state.CurrentBase, ref state.TokenStart, format, false, false, 0, 0, uint.MaxValue);
	}

	protected void ScanTokenWithMask(TokenizerBase.TokenState state, uint format, bool first, bool second, int startOffset, int endOffset, uint mask)
	{
		base.ApplyFormatCore(state, state.Current + state.CurrentBase, ref state.TokenStart, format, first, second, startOffset, endOffset, mask);
	}

	protected void ResetTokenStart(TokenizerBase.TokenState state)
	{
		this.SetTokenStart(state, 0);
	}

	/// <summary>
	/// Positions are absolute in the text box: CurrentBase is where processing started, and Current
	/// is the index within the fetched text. Example: processing from 50, with Current at 7 and an
	/// offset of 1, sets TokenStart to 58.
	/// </summary>
	protected void SetTokenStart(TokenizerBase.TokenState state, int offset)
	{
		state.TokenStart = state.CurrentBase + state.Current + offset;
	}

	/// <summary>
	/// An end of 0 means the end of the text. End then becomes a length relative to start, and the
	/// loop stops at whichever is shorter, that length or the fetched text. Example: start 10 and
	/// end 30 feed at most 20 characters. The final call with 0 happens even when the text is
	/// empty.
	/// </summary>
	protected void ProcessText(TokenizerBase.TokenState state, int start, int end, int mode)
	{
		if (end == 0)
		{
			end = state.TextBox.TextLength;
		}
		string text = this.GetTargetText(state.TextBox, start, end, mode);
		state.TokenStart = start;
		state.CurrentBase = start;
		state.Current = 0;
		end -= start;
		while (state.Current < text.Length && state.Current < end)
		{
			this.ProcessChar(state, (int)text[state.Current]);
			state.Current++;
		}
		this.ProcessChar(state, 0);
	}

	public override bool RequiresFullUpdate
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Ignores start and end and always reprocesses the whole text, matching RequiresFullUpdate.
	/// EndRunning runs even when a subclass throws.
	/// </summary>
	public override void ProcessFullSyntax(HighlightingTextBox textBox, int start, int end)
	{
		TokenizerBase.TokenState state = (TokenizerBase.TokenState)this.FormatRange(textBox, 0, -1);
		try
		{
			this.ProcessText(state, 0, 0, -1);
		}
		finally
		{
			this.EndRunning(state);
		}
	}

	protected class TokenState : SyntaxHighlighter2.HighlighterState
	{
		public TokenState(HighlightingTextBox textBox) : base(textBox)
		{
		}

		/// <summary>
		/// Clears the three positions along with the base state, so a reused state starts at offset
		/// 0.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.TokenStart = 0;
			this.CurrentBase = 0;
			this.Current = 0;
		}

		public int TokenStart;

		public int CurrentBase;

		public int Current;
	}
}
