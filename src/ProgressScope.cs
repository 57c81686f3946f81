using System.Windows.Forms;

/// <summary>
/// Shows the wait cursor while a long job (loading the help) runs on the interface thread;
/// Close puts the earlier cursor back.
/// </summary>
internal sealed class ProgressScope {
    private readonly Cursor previousCursor;

    internal ProgressScope(int progressId) {
        previousCursor = Cursor.Current;
        Cursor.Current = Cursors.WaitCursor;
    }

    internal void Close() {
        Cursor.Current = previousCursor;
    }
}
