// Stand-in support for the Windows API under Mono: Mono's FileStream reads and writes only
// descriptors that Mono opened itself, so the native stand-in (stubs/native/pipe.c,
// stub_mono_handle) asks here for such a descriptor and moves its own one onto that number.
using System;
using System.IO;
using System.Runtime.InteropServices;

internal static class NativeHandles
{
  internal delegate int HandleMaker();

  [DllImport("kernel32.dll")]
  private static extern void WinApiSetHandleMaker(HandleMaker maker);

  private static HandleMaker registered;

  [System.Runtime.CompilerServices.ModuleInitializer]
  internal static void Register()
  {
    try
    {
      registered = Make;
      WinApiSetHandleMaker(registered);
    }
    catch (Exception)
    {
      // Without the native stand-in (as on Windows) the real kernel32 answers.
    }
  }

  // A descriptor Mono has opened; it is left open for the stand-in to take over.
  private static int Make()
  {
    FileStream stream = new FileStream("/dev/null", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
    int handle = (int)stream.SafeFileHandle.DangerousGetHandle();
    stream.SafeFileHandle.SetHandleAsInvalid();
    GC.SuppressFinalize(stream);
    return handle;
  }
}
