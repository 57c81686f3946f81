using System;
using System.Windows.Forms;

/// <summary>
/// Extension methods for suspending and resuming the painting of controls.
/// </summary>
public static class ControlDrawingExtensions
{
	/// <summary>
	/// Suspend the painting of an item.
	/// </summary>
	/// <param name="control">Item to suspend painting of.</param>
	public static void SuspendDrawing(this Control control)
	{
		// Message 0x000B is sent with wParam 0 straight to the default window procedure, so the
		// control's own WndProc overrides never see it.
		Message msg = Message.Create(control.Handle, 0x000B, IntPtr.Zero, IntPtr.Zero);
		// Reading Handle forces the window to be created if it does not exist yet.
		NativeWindow w = NativeWindow.FromHandle(control.Handle);
		w.DefWndProc(ref msg);
	}

	/// <summary>
	/// Resumes the painting of an item.
	/// </summary>
	/// <param name="control">Item to resume painting of.</param>
	public static void ResumeDrawing(this Control control)
	{
		// The same message with wParam 1 turns painting back on; Refresh then repaints whatever
		// changed while it was off.
		IntPtr wparam = new IntPtr(1);
		Message msg = Message.Create(control.Handle, 0x000B, wparam, IntPtr.Zero);
		NativeWindow w = NativeWindow.FromHandle(control.Handle);
		w.DefWndProc(ref msg);
		control.Refresh();
	}
}
