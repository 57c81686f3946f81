// Stand-in for the Windows API's window messages under Mono: the native stand-in (stubs/native/user32.c)
// passes each SendMessage here. A message that a part of the stand-in handles itself (see the Try…
// calls below) is answered there; any other goes to the Mono Windows Forms window that owns the handle.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class ModuleInitializerAttribute : Attribute
  {
  }
}

internal static partial class WindowMessages
{
  internal delegate IntPtr MessageHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

  [DllImport("user32.dll")]
  private static extern void WinApiSetMessageHandler(MessageHandler handler);

  private static MessageHandler registered;

  [System.Runtime.CompilerServices.ModuleInitializer]
  internal static void Register()
  {
    try
    {
      registered = Dispatch;
      WinApiSetMessageHandler(registered);
    }
    catch (Exception)
    {
      // Without the native stand-in (as on Windows) the real user32 answers.
    }
  }

  internal static IntPtr Dispatch(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
  {
    Control control = ControlOf(hwnd);
    IntPtr result;
    if (TryRichEdit(control, msg, wParam, lParam, out result)) return result;
    if (TryWindowCalls(control, msg, wParam, lParam, out result)) return result;
    return ToWindow(hwnd, msg, wParam, lParam);
  }

  private static IntPtr ToWindow(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
  {
    Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
    Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
    MethodInfo send = xplat.GetMethod("SendMessage", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null,
      new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
    return (IntPtr)send.Invoke(null, new object[] { hwnd, Enum.ToObject(msgType, msg), wParam, lParam });
  }
}
