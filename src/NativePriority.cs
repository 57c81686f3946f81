/// <summary>
/// Wraps kernel32 priority calls. SetCurrentThreadPriorityLevel first moves the whole process to
/// the Realtime class, then sets the calling thread's level, and returns false if either call
/// fails. Each enum value is passed unchanged to Windows as its numeric constant.
/// </summary>
internal static class NativePriority {
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "SetPriorityClass", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
    public static extern bool SetPriorityClass(System.IntPtr processHandle, NativePriority.ProcessPriorityClass priorityClass);

    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", SetLastError = true)]
    private static extern System.IntPtr GetCurrentProcess();

    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetCurrentThread", SetLastError = true)]
    private static extern System.IntPtr GetCurrentThread();

    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "SetThreadPriority", SetLastError = true)]
    private static extern bool SetThreadPriority(System.IntPtr threadHandle, NativePriority.ThreadPriorityLevel priority);

    /// <summary>
    /// GetCurrentProcess and GetCurrentThread return pseudo-handles, which need no closing.
    /// </summary>
    public static bool SetCurrentThreadPriorityLevel(NativePriority.ThreadPriorityLevel level) {
        System.IntPtr process = GetCurrentProcess();
        // When the class change fails the thread level is left untouched; because SetLastError is
        // true, Marshal.GetLastWin32Error reports the cause.
        if (!SetPriorityClass(process, NativePriority.ProcessPriorityClass.Realtime)) {
            return false;
        }
        System.IntPtr thread = GetCurrentThread();
        return SetThreadPriority(thread, level);
    }

    public enum ThreadPriorityLevel : int {
        AboveNormal = 1,
        BelowNormal = -1,
        Highest = 2,
        Idle = -15,
        Lowest = -2,
        Normal = 0,
        TimeCritical = 15,
    }

    public enum ProcessPriorityClass : int {
        AboveNormal = 32768,
        BelowNormal = 16384,
        Idle = 64,
        Normal = 32,
        Realtime = 256,
    }
}
