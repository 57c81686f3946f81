/*
 * Keeps a two-way map between nonzero message IDs and structure types, and turns packets made of a
 * four-byte ID followed by a structure's bytes back into objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal sealed class TypeIdRegistry
{
	protected Dictionary<uint, Type> idToType = new Dictionary<uint, Type>();
	protected Dictionary<Type, uint> typeToId = new Dictionary<Type, uint>();

	internal TypeIdRegistry()
	{

	}

	internal static byte[] StripHeader(byte[] packet, int len)
	{
		// Drops the four-byte ID and keeps bytes 4 through len-1.
		byte[] data = new byte[len - 4];
		Array.Copy(packet, 4, data, 0, len - 4);
		return data;
	}

	internal void Register(uint id, Type t)
	{
		// Zero is rejected as an ID.
		if (id == 0)
		{
			throw new Exception("Invalid message ID.");
		}

		idToType[id] = t;
		typeToId[t] = id;
	}

	internal bool UnregisterId(uint id)
	{
		if (idToType.ContainsKey(id))
		{
			typeToId.Remove(idToType[id]);
			idToType.Remove(id);
			return true;
		}
		else
		{
			return false;
		}
	}

	internal bool UnregisterType(System.Type t)
	{
		if (typeToId.ContainsKey(t))
		{
			idToType.Remove(typeToId[t]);
			typeToId.Remove(t);
			return true;
		}
		else
		{
			return false;
		}
	}

	internal bool UnregisterPair(uint id, Type t)
	{
		// Removes the pair only when the type currently maps to exactly this ID.
		if (typeToId.ContainsKey(t) && typeToId[t] == id)
		{
			idToType.Remove(typeToId[t]);
			typeToId.Remove(t);
			return true;
		}
		else
		{
			return false;
		}
	}

	internal bool TryDeserialize(byte[] data, int len, out object msg, out Type type, out uint msgID)
	{
		// The ID is read from the first four bytes in machine byte order.
		msgID = BitConverter.ToUInt32(data, 0);
		msg = null;
		if (idToType.TryGetValue(msgID, out type))
		{
			// Copies at most the struct size from the payload after the header, and a shorter
			// payload is zero-filled: a 16-byte struct from a 12-byte packet gets 8 data bytes and
			// 8 zero bytes.
			int toCopy = Marshal.SizeOf(type) > len - 4 ? len - 4 : Marshal.SizeOf(type);
			int structSize = Marshal.SizeOf(type);

			IntPtr dataPtr = Marshal.AllocHGlobal(structSize);
			if (toCopy < structSize)
			{
				NativeMemory.ZeroMemory(dataPtr, structSize);
			}

			Marshal.Copy(data, 4, dataPtr, toCopy);

			msg = StructMarshaler.PointerToStruct(dataPtr, type);
			Marshal.FreeHGlobal(dataPtr);
			return true;
		}
		else
		{
			return false;
		}
	}

	internal bool TryGetId(object obj, out uint ID)
	{
		Type type = obj.GetType();
		return typeToId.TryGetValue(type, out ID);
	}
}
