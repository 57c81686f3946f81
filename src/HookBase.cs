using System;

/// <summary>
/// A Windows input hook: Start installs it, and each input it sees is turned into an event by
/// ProcessHook while IsEnabled; an event whose Stop is set is not passed on to the next hook.
/// </summary>
internal abstract class HookBase<T> : IDisposable where T : InputEventBase
{
  private IntPtr hookHandle = IntPtr.Zero;
  private NativeMethods.HookProc hookCallback;

  protected abstract bool IsEnabled();

  protected abstract NativeMethods.HookType GetHookKind();

  protected abstract T ProcessHook(int code, IntPtr wParam, IntPtr lParam);

  /// <summary>
  /// Installs the hook; returns whether it is installed.
  /// </summary>
  public bool Start()
  {
    if (hookHandle == IntPtr.Zero)
    {
      // The delegate is kept in a field so it is not collected while the hook uses it.
      hookCallback = new NativeMethods.HookProc(OnHook);
      hookHandle = NativeMethods.SetWindowsHookEx(GetHookKind(), hookCallback, NativeMethods.GetModuleHandle(null), 0);
    }
    return hookHandle != IntPtr.Zero;
  }

  public void Dispose()
  {
    if (hookHandle != IntPtr.Zero)
    {
      NativeMethods.UnhookWindowsHookEx(hookHandle);
      hookHandle = IntPtr.Zero;
    }
  }

  private IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
  {
    // A negative code must go straight on to the next hook.
    if (code >= 0 && IsEnabled())
    {
      T input = ProcessHook(code, wParam, lParam);
      if (input != null && input.Stop)
      {
        return new IntPtr(1);
      }
    }
    return NativeMethods.CallNextHookEx(hookHandle, code, wParam, lParam);
  }
}
