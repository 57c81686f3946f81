/*
 * Declares kernel32 entry points for opening files or devices, zero-filling unmanaged memory, and
 * creating and waiting on named pipes. The imports that return handles wrap them in
 * SafeFileHandle, which closes the handle when that object is disposed or finalized. SetLastError
 * lets callers read the Win32 error after a failure.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

internal static class NativeMemory
{
    [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
    internal static extern SafeFileHandle CreateFile(string fileName, UInt32 desiredAccess, UInt32 shareMode, IntPtr securityAttributes, UInt32 creationDisposition, UInt32 flagsAndAttributes, IntPtr templateFile);

    /// <summary>
    /// EntryPoint binds the exported RtlZeroMemory to the name ZeroMemory, and length counts bytes.
    /// </summary>
    [DllImport("Kernel32.dll", EntryPoint = "RtlZeroMemory")]
    internal static extern void ZeroMemory(IntPtr destination, Int32 length);

    [DllImport("kernel32.dll", EntryPoint = "CreateNamedPipe", SetLastError = true)]
    internal static extern SafeFileHandle CreateNamedPipe(string name, UInt32 openMode, UInt32 pipeMode, UInt32 maxInstances, UInt32 outBufferSize, UInt32 inBufferSize, UInt32 defaultTimeout, IntPtr securityAttributes);

    /// <summary>
    /// ConnectNamedPipe returns nonzero on success; its result is an Int32 rather than a bool, so
    /// callers compare it with zero.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "ConnectNamedPipe", SetLastError = true)]
    internal static extern Int32 ConnectNamedPipe(SafeFileHandle pipe, IntPtr overlapped);
}
