/*
 * Copies structures between managed objects, unmanaged HGlobal memory and byte arrays, using their
 * marshalled size.
 */
using System;
using System.Runtime.InteropServices;

internal static class StructMarshaler
{
	/// <summary>
	/// The caller owns the returned block and must release it with Marshal.FreeHGlobal.
	/// </summary>
	internal static IntPtr StructToPointer(object structure)
	{
		IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
		Marshal.StructureToPtr(structure, ptr, false);
		return ptr;
	}

	internal static object PointerToStruct(IntPtr ptr, Type type)
	{
		return Marshal.PtrToStructure(ptr, type);
	}

	/// <summary>
	/// Frees its temporary block after copying.
	/// </summary>
	internal static byte[] StructToBytes(object structure)
	{
		IntPtr ptr = StructToPointer(structure);
		byte[] data = new byte[Marshal.SizeOf(structure)];
		Marshal.Copy(ptr, data, 0, data.Length);
		Marshal.FreeHGlobal(ptr);
		return data;
	}
}
