/*
 * Keeps its own undo and redo history as snapshots of text, selection and scroll position, and
 * serves the undo and redo window messages and Ctrl+Z and Ctrl+Y from it. currentSnapshot holds
 * the last captured state. Each committed edit moves it to the front of undoSnapshots, capped at
 * maxUndoSteps, and clears the redo stack. Undo and Redo shuttle snapshots between the two
 * collections and restore one with the undoing flag set, so that the restore's own Text assignment
 * neither records an edit nor clears the history.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public class UndoTextBox : RichTextBoxBase2
{
	private System.ComponentModel.IContainer components;

	public UndoTextBox() {
		InitializeComponent();
	}

	
	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
	}

	protected bool undoing;
	protected bool setTextClearsUndo = true;
	protected System.Collections.Generic.List<Snapshot> undoSnapshots = new System.Collections.Generic.List<Snapshot>();
	protected System.Collections.Generic.Stack<Snapshot> redoSnapshots = new System.Collections.Generic.Stack<Snapshot>();
	/// <summary>
	/// It starts invalid, so the first committed edit pushes nothing and only captures the present
	/// state.
	/// </summary>
	protected Snapshot currentSnapshot = new Snapshot();
	protected int maxUndoSteps = 100;

	protected sealed class Snapshot {
		public readonly Point ScrollPoint;
		public readonly int SelectionStart;
		public readonly int SelectionLength;
		public readonly string Text;
		public readonly bool Valid;
		/// <summary>
		/// An invalid snapshot marks that no state is held, so PushSnapshot skips it.
		/// </summary>
		public Snapshot() {
			Valid = false;
		}
		public Snapshot(Point scrollPoint, int selectionStart,
			int selectionLength, string text) {
			ScrollPoint = scrollPoint;
			SelectionStart = selectionStart;
			SelectionLength = selectionLength;
			Text = text;
			Valid = true;
		}
	}

	protected void PushSnapshot(bool clearRedo, bool clearOld)
	{
		// If we're undoing, don't clear our redo buffer.
		if (clearOld) {
			this.redoSnapshots.Clear();
		}

		// TakeSnapshot leaves an invalid snapshot behind. Without a later capture, the next call
		// pushes nothing.
		if (HasCurrentSnapshot()) {
			this.undoSnapshots.Insert(0, TakeSnapshot());
			this.TrimUndoSnapshots();
		}
		if (clearRedo) {
			CaptureCurrent();
		}
	}

	protected Snapshot TakeSnapshot() {
		var ret = this.currentSnapshot;
		ResetSnapshot();
		return ret;
	}

	/// <summary>
	/// It throws on an empty list, so callers check CanUndo first.
	/// </summary>
	protected Snapshot PopUndoSnapshot() {
		ResetSnapshot();
		var ret = this.undoSnapshots[0];
		this.undoSnapshots.RemoveAt(0);
		return ret;
	}

	protected Snapshot PopRedoSnapshot() {
		return this.redoSnapshots.Pop();
	}

	protected void PushRedoSnapshot() {
		this.redoSnapshots.Push(this.currentSnapshot);
		ResetSnapshot();
	}

	protected void ResetSnapshot() {
		this.currentSnapshot = new Snapshot();
	}

	protected void CaptureCurrent() {
		this.currentSnapshot = CreateSnapshot();
	}

	protected void TrimUndoSnapshots() {
		// The newest snapshot is at index 0, so the oldest ones are cut from the end. With 103
		// entries and a cap of 100, entries 100 to 102 are removed, and a cap of 0 empties the
		// list.
		var difference = this.undoSnapshots.Count - this.maxUndoSteps;
		if (difference > 0)
			this.undoSnapshots.RemoveRange(this.undoSnapshots.Count - difference, difference);
	}

	protected Snapshot CreateSnapshot() {
		int start, length; GetSel(out start, out length);
		return new Snapshot(ScrollPos, start, length, this.Text);
	}

	protected virtual bool CanRecordChanges() {
		return true;
	}

	/// <summary>
	/// This is skipped during a restore. CanRecordChanges lets a subclass stop the new state from
	/// being captured.
	/// </summary>
	protected override bool TryCommitEdit(bool isProtected) {
		if (!this.undoing)
			PushSnapshot(CanRecordChanges(), true);
		return base.TryCommitEdit(isProtected);
	}

	protected override void WndProc(ref Message m) {
		switch ((NativeMethods2.WindowMessage)m.Msg) {
			case NativeMethods2.WindowMessage.EM_UNDO:
			case NativeMethods2.WindowMessage.WM_UNDO:
				// The result is 1 when a step was taken and 0 otherwise. These messages never
				// reach the base control.
				m.Result = (IntPtr)(Undo() ? 1 : 0);
				break;
			case NativeMethods2.WindowMessage.EM_CANUNDO:
				m.Result = (IntPtr)(CanUndo ? 1 : 0);
				break;
			case NativeMethods2.WindowMessage.EM_REDO:
				m.Result = (IntPtr)(Redo() ? 1 : 0);
				break;
			case NativeMethods2.WindowMessage.EM_CANREDO:
				m.Result = (IntPtr)(CanRedo ? 1 : 0);
				break;
			case NativeMethods2.WindowMessage.WM_KEYFIRST:
				var key = (Keys)(int)m.WParam;
				// Ctrl+Z and Ctrl+Y are handled here and are not passed on. Any other key goes to
				// the base control.
				if (key == Keys.Z && (Control.ModifierKeys & Keys.Control) != 0)
				{
					Undo();
				}
				else if (key == Keys.Y && (Control.ModifierKeys & Keys.Control) != 0)
				{
					Redo();
				}
				else
				{
					base.WndProc(ref m);
				}
				break;
			default:
				base.WndProc(ref m);
				break;
		}
	}

	protected bool HasCurrentSnapshot() {
		return this.currentSnapshot.Valid;
	}

	// Summary:
	//     Clears all of the undo and redo steps. Can be useful if
	//     the undo isn\'t intended to go past a certain step.
	public void ClearUndo() {
		this.undoSnapshots.Clear();
		this.redoSnapshots.Clear();
		// Capturing again gives the next edit a valid state to push.
		CaptureCurrent();
	}

	public bool Redo()
	{
		if (this.CanRedo)
		{
			// Suppose undo is [A], redo is [C] and B is shown. B is captured and pushed, and then
			// C is restored, leaving undo as [B, A], redo empty and C current.
			CaptureCurrent();
			PushSnapshot(false, false);
			this.RestoreSnapshot(this.PopRedoSnapshot());
			return true;
		}
		return false;
	}

	public bool Undo()
	{
		if (this.CanUndo)
		{
			// Suppose undo is [A] and B is shown. B goes onto the redo stack and A is restored,
			// leaving redo as [B], undo empty and A current.
			CaptureCurrent();
			PushRedoSnapshot();
			this.RestoreSnapshot(this.PopUndoSnapshot());
			return true;
		}
		return false;
	}

	protected virtual void RestoreSnapshot(Snapshot snapshot) {
		// The flag is reset in finally even if the restore throws, or later Text assignments would
		// no longer clear history or record edits.
		this.undoing = true;
		try {
			LockWindow();
			try {
				Text = snapshot.Text;
				this.Select(snapshot.SelectionStart, snapshot.SelectionLength);
				ScrollPos = snapshot.ScrollPoint;
				// The captured state must match the restored one, so that the next push or undo
				// stores it.
				CaptureCurrent();
			} finally {
				UnlockWindow();
			}
		} finally {
			this.undoing = false;
		}
	}

	// Summary:
	//     Gets whether you can perform an undo step.
	public bool CanUndo { get { return this.undoSnapshots.Count > 0; } }
	// Summary:
	//     Gets whether you can perform a redo step.
	public bool CanRedo { get { return this.redoSnapshots.Count > 0; } }
	// Summary:
	//     Gets or sets whether changing the value of Text
	//     should clear the undo history.
	public bool SetTextClearsUndo {
		get { return this.setTextClearsUndo; }
		set { this.setTextClearsUndo = value; }
	}

	// Summary:
	//     Gets or sets the maximum amount of undo steps that can
	//     be performed.
	public int MaxUndoSteps {
		get { return this.maxUndoSteps; }
		set {
			this.maxUndoSteps = value;
			// Lowering the cap discards the surplus oldest steps at once.
			TrimUndoSnapshots();
		}
	}

	[Localizable(true)]
	[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
	public override string Text {
		get { return base.Text; }
		set {
			base.Text = value;
			// Assigning text from outside a restore wipes both histories while SetTextClearsUndo
			// is true.
			if (!this.undoing && this.setTextClearsUndo) {
				ClearUndo();
			}
		}
	}

	[Localizable(true)]
	[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
	public override string Rtf {
		get { return base.Rtf; }
		set {
			base.Rtf = value;
			if (!this.undoing && this.setTextClearsUndo) {
				ClearUndo();
			}
		}
	}
}
