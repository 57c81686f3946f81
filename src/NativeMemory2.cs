using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Memory of one process that another can fill: the client allocates a block in the server's process
/// (by its id) and writes to it, then hands the address over the pipe; the server copies the block
/// out and frees it when disposed.
/// </summary>
internal sealed class NativeMemory2 : IDisposable
{
    private const uint ProcessAccess   = 0x0008 | 0x0010 | 0x0020;   // PROCESS_VM_OPERATION | PROCESS_VM_READ | PROCESS_VM_WRITE

    private IntPtr        process;
    private bool          ownsProcess;
    private List<IntPtr>  blocks   = new List<IntPtr>();

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern IntPtr OpenProcess(uint access, bool inherit, uint processId);

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetCurrentProcess();

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CloseHandle(IntPtr handle);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern IntPtr VirtualAllocEx(IntPtr process, IntPtr address, UIntPtr size, uint allocationType, uint protect);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool VirtualFreeEx(IntPtr process, IntPtr address, UIntPtr size, uint freeType);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool WriteProcessMemory(IntPtr process, IntPtr address, byte[] buffer, UIntPtr count, out UIntPtr written);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool ReadProcessMemory(IntPtr process, IntPtr address, byte[] buffer, UIntPtr count, out UIntPtr read);

    /// <summary>
    /// Works on this process's own memory.
    /// </summary>
    internal NativeMemory2()
    {
        process   = GetCurrentProcess();
    }

    /// <summary>
    /// Works on the memory of the process with the given id.
    /// </summary>
    internal NativeMemory2(uint processId)
    {
        process       = OpenProcess(ProcessAccess, false, processId);
        ownsProcess   = true;
    }

    /// <summary>
    /// Takes charge of a block received from another process; it is freed on dispose.
    /// </summary>
    internal void Open(IntPtr address, uint size)
    {
        blocks.Add(address);
    }

    internal void CopyTo(IntPtr address, byte[] buffer)
    {
        UIntPtr read;
        ReadProcessMemory(process, address, buffer, (UIntPtr)(uint)buffer.Length, out read);
    }

    /// <summary>
    /// Allocates a block in the process; returns zero when that fails.
    /// </summary>
    internal IntPtr Allocate(uint size)
    {
        if ( process == IntPtr.Zero ) {
            return IntPtr.Zero;
        }
        IntPtr   address   = VirtualAllocEx(process, IntPtr.Zero, (UIntPtr)size, 0x1000 | 0x2000 /* MEM_COMMIT | MEM_RESERVE */, 0x04 /* PAGE_READWRITE */);
        if ( address != IntPtr.Zero ) {
            blocks.Add(address);
        }
        return address;
    }

    internal void Write(IntPtr address, byte[] data)
    {
        UIntPtr written;
        WriteProcessMemory(process, address, data, (UIntPtr)(uint)data.Length, out written);
    }

    /// <summary>
    /// Gives up a block, which the receiving process frees.
    /// </summary>
    internal void Release(IntPtr address)
    {
        blocks.Remove(address);
    }

    public void Dispose()
    {
        foreach ( IntPtr address in blocks ) {
            VirtualFreeEx(process, address, UIntPtr.Zero, 0x8000 /* MEM_RELEASE */);
        }
        blocks.Clear();
        if ( ownsProcess && process != IntPtr.Zero ) {
            CloseHandle(process);
        }
        process   = IntPtr.Zero;
    }
}
