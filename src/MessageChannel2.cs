/*
 * A pipe server that frames every outgoing message as a 4-byte type id from BitConverter, followed
 * by the payload. Received frames are turned back into objects through a TypeIdRegistry. Incoming
 * data goes from OnDataReceived to ProcessReceived, which raises the object event when the codec
 * decodes the frame and the raw event when it does not. Both events can be marshalled onto
 * SyncControl's thread. Handler registration is synchronized on the instance, while sends lock
 * Clients.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Text;
sealed class MessageChannel2 : PipeServer
{
	/// <summary>
	/// The extra 4 bytes make room for the uint type header, so a payload of bufferSize bytes still
	/// fits.
	/// </summary>
	internal MessageChannel2(string name, int bufferSize, Control syncControl) : base(name, bufferSize + 4, syncControl)
	{
	}

	/// <summary>
	/// Synchronized locks this instance, so concurrent adds and removes cannot lose a handler from
	/// the combined delegate.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddObjectReceived(ObjectReceivedHandler handler)
	{
		objectReceived += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveObjectReceived(ObjectReceivedHandler handler)
	{
		objectReceived -= handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void AddRawReceived(RawReceivedHandler handler)
	{
		rawReceived += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	internal void RemoveRawReceived(RawReceivedHandler handler)
	{
		rawReceived -= handler;
	}

	protected void RaiseObjectReceived(FileChannel channel, Type type, object value)
	{
		if (objectReceived != null)
		{
			if (SyncControl == null)
			{
				objectReceived(this, channel, type, value);
			}
			else
			{
				Control control = SyncControl;
				// The current delegate's Invoke is wrapped so every subscriber runs on the
				// control's thread; Control.Invoke blocks until they finish.
				ObjectReceivedHandler handler = new ObjectReceivedHandler(objectReceived.Invoke);
				object[] args = new object[4];
				args[0] = this;
				args[1] = channel;
				args[2] = type;
				args[3] = value;
				control.Invoke(handler, args);
			}
		}
	}

	protected void RaiseRawReceived(FileChannel channel, uint typeId, byte[] data)
	{
		if (rawReceived != null)
		{
			if (SyncControl == null)
			{
				rawReceived(this, channel, typeId, data);
			}
			else
			{
				Control control = SyncControl;
				RawReceivedHandler handler = new RawReceivedHandler(rawReceived.Invoke);
				object[] args = new object[4];
				args[0] = this;
				args[1] = channel;
				args[2] = typeId;
				args[3] = data;
				control.Invoke(handler, args);
			}
		}
	}

	protected override void OnDataReceived(FileChannel channel, byte[] data, int count)
	{
		// Received data is decoded and dispatched before the base handler runs.
		ProcessReceived(channel, data, count);
		base.OnDataReceived(channel, data, count);
	}

	protected void ProcessReceived(FileChannel channel, byte[] data, int count)
	{
		// Deserialization is skipped entirely when nobody has subscribed to either event.
		if (objectReceived != null || rawReceived != null)
		{
			object value = default(object);
			Type type = default(Type);
			uint typeId = default(uint);
			// On failure, typeId still holds the frame's id, and that id is what raw handlers
			// receive.
			if (codec.TryDeserialize(data, count, out value, out type, out typeId))
			{
				Log(StringDecoder.Decode(-1375306187) + type.ToString());
				RaiseObjectReceived(channel, type, value);
				return;
			}
			Log(StringDecoder.Decode(-1375306187) + typeId.ToString());
			RaiseRawReceived(channel, typeId, TypeIdRegistry.StripHeader(data, count));
		}
	}

	protected void Log(string message)
	{
	}

	internal void SendObject(object value)
	{
		uint typeId = default(uint);
		// A value whose type has no registered id throws before anything is sent.
		if (codec.TryGetId(value, out typeId))
		{
			byte[] data = StructMarshaler.StructToBytes(value);
			// Holding Clients keeps the client set stable while iterating; SendPacket takes the
			// same lock again, which Monitor allows because it is re-entrant.
			lock (Clients)
			{
				Log(StringDecoder.Decode(-1375294854) + value.GetType().ToString());
				foreach (FileChannel client in Clients.Values)
				{
					SendPacket(client, typeId, data, data.Length);
				}
			}
		}
		else
		{
			throw new Exception(StringDecoder.Decode(-1375306126));
		}
	}

	internal void SendObjectTo(FileChannel channel, object value)
	{
		Log(StringDecoder.Decode(-1375306139) + value.GetType().ToString());
		uint typeId = default(uint);
		if (codec.TryGetId(value, out typeId))
		{
			byte[] data = StructMarshaler.StructToBytes(value);
			SendPacket(channel, typeId, data, data.Length);
		}
		else
		{
			throw new Exception(StringDecoder.Decode(-1375306126));
		}
	}

	internal override void SendBytes(FileChannel channel, byte[] data, int count)
	{
		// Untyped bytes and text both go out with type id 0.
		SendPacket(channel, 0u, data, count);
	}

	internal void BroadcastPacket(uint typeId, byte[] data, int count)
	{
		lock (Clients)
		{
			foreach (FileChannel client in Clients.Values)
			{
				SendPacket(client, typeId, data, count);
			}
		}
	}

	internal override void BroadcastText(string text)
	{
		// ASCIIEncoding replaces characters outside 7-bit ASCII with '?'.
		ASCIIEncoding encoding = new ASCIIEncoding();
		byte[] data = encoding.GetBytes(text);
		BroadcastPacket(0u, data, data.Length);
	}

	internal void SendPacket(FileChannel channel, uint typeId, byte[] data, int count)
	{
		lock (Clients)
		{
			byte[] header = BitConverter.GetBytes(typeId);
			// Only the first count bytes follow the header; a 64-byte buffer with count 10 sends 4
			// + 10 bytes. Array.Resize allocates a new array, so the caller's buffer is left as it
			// is.
			if (count < data.Length)
			{
				Array.Resize(ref data, count);
			}
			// The header and payload are handed over together as two segments of one send.
			channel.GetRequest().TrySend(new byte[][]
			{
				header,
				data
			});
		}
	}

	internal override void SendText(FileChannel channel, string text)
	{
		ASCIIEncoding encoding = new ASCIIEncoding();
		byte[] data = encoding.GetBytes(text);
		// Text longer than the buffer size throws MessageTooLongException before anything is sent.
		if (data.Length > GetBufferSize())
		{
			throw new MessageTooLongException();
		}
		SendPacket(channel, 0u, data, data.Length);
	}

	internal TypeIdRegistry GetCodec()
	{
		return codec;
	}
	private ObjectReceivedHandler objectReceived;
	private RawReceivedHandler rawReceived;
	/// <summary>
	/// The same registry assigns ids when sending and decodes frames when receiving.
	/// </summary>
	protected TypeIdRegistry codec = new TypeIdRegistry();
	internal delegate void RawReceivedHandler(MessageChannel2 sender, FileChannel channel, uint typeId, byte[] data);
	internal delegate void ObjectReceivedHandler(MessageChannel2 sender, FileChannel channel, Type type, object value);
}
