using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

/// <summary>
/// The one screen-drawing form (ScreenAnnotator): a caller shows it and only that caller hides it.
/// Listeners hear when it is about to open (Opening), has been opened (Opened), is on screen (Shown)
/// and has closed (Closed).
/// </summary>
internal static class FormSingleton
{
    internal delegate void StateChangedHandler();

    private static StateChangedHandler opening;
    private static StateChangedHandler opened;
    private static StateChangedHandler shown;
    private static StateChangedHandler closed;
    private static ScreenAnnotator form;
    private static object owner;

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void AddOpeningHandler(StateChangedHandler handler) { opening += handler; }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void RemoveOpeningHandler(StateChangedHandler handler) { opening -= handler; }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void AddOpenedHandler(StateChangedHandler handler) { opened += handler; }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void RemoveOpenedHandler(StateChangedHandler handler) { opened -= handler; }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void AddShownHandler(StateChangedHandler handler) { shown += handler; }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void RemoveShownHandler(StateChangedHandler handler) { shown -= handler; }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void AddClosedHandler(StateChangedHandler handler) { closed += handler; }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void RemoveClosedHandler(StateChangedHandler handler) { closed -= handler; }

    /// <summary>
    /// Shows the form for the caller; false when it is already shown.
    /// </summary>
    internal static bool TryShow(object caller)
    {
        Control ui = UiThread();
        if (ui != null && ui.InvokeRequired)
        {
            return (bool)ui.Invoke(new Func<object, bool>(TryShow), caller);
        }
        if (form != null)
        {
            return false;
        }
        owner = caller;
        opening?.Invoke();
        form = new ScreenAnnotator();
        form.Shown += (object sender, EventArgs e) => shown?.Invoke();
        form.FormClosed += (object sender, FormClosedEventArgs e) =>
        {
            form = null;
            owner = null;
            closed?.Invoke();
        };
        form.Show();
        opened?.Invoke();
        return true;
    }

    /// <summary>
    /// Closes the form if the caller is the one that showed it.
    /// </summary>
    internal static void TryHide(object caller)
    {
        Control ui = UiThread();
        if (ui != null && ui.InvokeRequired)
        {
            ui.Invoke(new Action<object>(TryHide), caller);
            return;
        }
        if (form != null && owner == caller)
        {
            form.Close();
        }
    }

    private static Control UiThread()
    {
        return form ?? (Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null);
    }
}
