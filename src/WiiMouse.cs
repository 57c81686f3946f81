/*
 * Holds three separate types: a rich text box base that decides when a text change counts as a
 * committed edit, a status-drawing overlay layer, and a field label attribute. RichTextBoxBase2
 * watches raw window messages in WndProc. Key-downs snapshot the caret and selection through
 * CaptureSelectionState and count text-changing keys held down, while replace, stream-in, paste
 * and cut set a force flag. OnTextChanged then either calls the overridable TryCommitEdit and
 * retakes the snapshot, or reports OnEditStateChanged. Subclasses call GetChangeDetails to compare
 * that snapshot with the current selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WiimoteLib;

public class RichTextBoxBase2 : LineAwareRichTextBox
{
	/// <summary>
	/// Holds the value of GetLastLineNumber at the last snapshot; GetChangeDetails returns the
	/// difference from the current value as lenBonus.
	/// </summary>
	protected int SavedUndoCount;

	protected int PreviousSelectionStart;

	protected int PreviousSelectionLength;

	protected int PreviousTextLength;

	/// <summary>
	/// Reentrancy guard set while WM_PAINT runs CheckVisibleLines; text changes during that time
	/// skip the commit path.
	/// </summary>
	private bool handlingTextChangedEvent;

	private bool ignoreSelectionChange;

	/// <summary>
	/// Count of text-changing keys currently down; while it is above zero, text changes are
	/// committed. WM_KEYUP clamps it at zero, so unmatched key-ups cannot push it negative.
	/// </summary>
	private int unpauseRtfTextChangedEventNumber;

	/// <summary>
	/// Set while Shift+Insert is held; that chord adds one extra count, which is released when
	/// either key comes up.
	/// </summary>
	private bool isUndoingRedoing;

	/// <summary>
	/// Makes the next text change commit even with no key held; OnTextChanged clears it after the
	/// commit.
	/// </summary>
	private bool forceRtfTextChangedEvent;

	private IContainer components;

	/// <summary>
	/// Navigation, lock and modifier keys; pressing these does not count as a text edit.
	/// </summary>
	private readonly Keys[] nonTextChangingKeys = new Keys[]{Keys.Down, Keys.Up, Keys.Left, Keys.Right, Keys.Next, Keys.Prior, Keys.Home, Keys.End, Keys.Insert, Keys.Scroll, Keys.Capital, Keys.NumLock, Keys.ControlKey, Keys.Alt, Keys.ShiftKey, Keys.RMenu, Keys.LMenu, Keys.RWin, Keys.LWin, Keys.Apps};

	protected string PreviousSelectedText = string.Empty;

	protected string PreviousLineText = string.Empty;

	/// <summary>
	/// Holds one character on each side of a collapsed caret; these serve as the deleted text for
	/// Delete and Backspace.
	/// </summary>
	protected string CharBeforeCaret = string.Empty;

	protected string CharAfterCaret = string.Empty;

	public RichTextBoxBase2()
	{
		this.InitializeComponent();
	}

	protected override void OnForeColorChanged(EventArgs e)
	{
		this.OnEditStateChanged(true);
		base.OnForeColorChanged(e);
	}

	protected override void OnFontChanged(EventArgs e)
	{
		this.OnEditStateChanged(true);
		base.OnFontChanged(e);
	}

	protected override void OnTextChanged(EventArgs e)
	{
		// Commits when a key is held or a forced change is pending, except during paint handling.
		// Afterwards the snapshot is retaken, so the next edit is measured from this point.
		if ((this.unpauseRtfTextChangedEventNumber > 0 || this.forceRtfTextChangedEvent) && !this.handlingTextChangedEvent)
		{
			if (this.TryCommitEdit(false))
			{
				this.Invalidate();
			}
			this.forceRtfTextChangedEvent = false;
			this.CaptureSelectionState();
		}
		else
		{
			this.OnEditStateChanged(false);
		}
		base.OnTextChanged(e);
	}

	protected static void TraceMessage(string message)
	{
	}

	protected void TraceWindowMessage(string eventId)
	{
		RichTextBoxBase2.TraceMessage(eventId);
	}

	protected void CaptureSelectionState()
	{
		// Any exception is swallowed, so fields set before it keep their new values and the rest
		// keep their old ones.
		try
		{
			this.PreviousSelectedText = this.SelectedText;
			this.PreviousTextLength = this.TextLength;
			this.GetSel(out this.PreviousSelectionStart, out this.PreviousSelectionLength);
			// Neighbour characters and line text matter only for a collapsed caret; with a
			// selection they are cleared.
			if (this.PreviousSelectionLength == 0)
			{
				this.CharBeforeCaret = this.GetTextRange(this.PreviousSelectionStart - 1, this.PreviousSelectionStart);
				this.CharAfterCaret = this.GetTextRange(this.PreviousSelectionStart, this.PreviousSelectionStart + 1);
				this.PreviousLineText = this.GetEntireLine(base.GetLineFromCharIndex(this.PreviousSelectionStart));
			}
			else
			{
				this.CharBeforeCaret = string.Empty;
				this.CharAfterCaret = string.Empty;
				this.PreviousLineText = string.Empty;
			}
			this.SavedUndoCount = this.GetLastLineNumber();
		}
		catch
		{
		}
	}

	protected void GetChangeDetails(out string txt, out string txtAfter, out int selStart, out int selEnd, out int lenBef, out string curLineRichText, out int lenBonus)
	{
		txt = string.Empty;
		txtAfter = string.Empty;
		int curSelStart;
		int curSelLength;
		this.GetSel(out curSelStart, out curSelLength);
		// Typing "ab" at caret 5 moves the caret to 7: old start 5 is less than 7, so txt is the
		// empty old selection and txtAfter is the text from 5 to 7, "ab". Delete at 5 leaves the
		// caret at 5, so txt is CharAfterCaret. Backspace moves it to 4, so txt is
		// CharBeforeCaret.
		if (this.PreviousSelectionLength > 0 || this.PreviousSelectionStart < curSelStart)
		{
			txt = this.PreviousSelectedText;
			int startPos = this.PreviousSelectionStart;
			int endPos = curSelStart + curSelLength;
			if (startPos > endPos)
			{
				int savePos = startPos;
				startPos = endPos;
				endPos = savePos;
			}
			// Keeps the end of the range within the current text.
			if (endPos >= this.TextLength)
			{
				endPos = this.TextLength;
			}
			txtAfter = this.GetTextRange(startPos, endPos);
		}
		else if (this.PreviousSelectionStart == curSelStart)
		{
			txt = this.CharAfterCaret;
		}
		else if (this.PreviousSelectionStart > curSelStart)
		{
			txt = this.CharBeforeCaret;
		}
		lenBef = this.PreviousTextLength;
		// The range spans both the old and new selections; for example, old 5..8 with the caret
		// now at 6 gives 5..8.
		selStart = Math.Min(this.PreviousSelectionStart, curSelStart);
		selEnd = Math.Max(this.PreviousSelectionStart + this.PreviousSelectionLength, curSelStart + curSelLength);
		lenBonus = this.GetLastLineNumber() - this.SavedUndoCount;
		curLineRichText = this.PreviousLineText;
	}

	protected bool CheckVisibleLines()
	{
		NativeMethods2.NativeRect clientRect;
		NativeMethods2.GetClientRect(this.Handle, out clientRect, false);
		Rectangle bounds = (Rectangle)clientRect;
		// Maps the client rectangle's top-left and bottom-right corners to character indices, then
		// to line indices, so the subclass sees only the visible line range.
		int firstVisibleCharIndex = this.GetCharIndexFromPosition(bounds.Location);
		int lastVisibleCharIndex = this.GetCharIndexFromPosition(new System.Drawing.Point(bounds.Right, bounds.Bottom));
		int firstVisibleLineIndex = base.GetLineFromCharIndex(firstVisibleCharIndex);
		int lastVisibleLineIndex = base.GetLineFromCharIndex(lastVisibleCharIndex);
		return this.IsLineRangeRepaintable(firstVisibleLineIndex, lastVisibleLineIndex);
	}

	protected override void WndProc(ref Message m)
	{
		NativeMethods2.WindowMessage wm = (NativeMethods2.WindowMessage)m.Msg;
		bool allowBaseProcess = true;
		if (!this.forceRtfTextChangedEvent)
		{
			// Replace-selection, and stream-in with this WParam bit set, force the next text
			// change to commit. The check sits before the switch, so it applies even though the
			// switch has no EM_REPLACESEL case.
			if (wm == NativeMethods2.WindowMessage.EM_REPLACESEL || (wm == NativeMethods2.WindowMessage.EM_STREAMIN && ((int)m.WParam & 32768) != 0))
			{
				this.TraceWindowMessage(wm.ToString());
				this.forceRtfTextChangedEvent = true;
			}
		}
		switch (wm)
		{
		case NativeMethods2.WindowMessage.WM_SETTEXT:
			// The commit runs before the base control applies the new text.
			if (this.TryCommitEdit(true))
			{
				this.Invalidate();
			}
			break;
		case NativeMethods2.WindowMessage.WM_PAINT:
			if (!this.handlingTextChangedEvent)
			{
				this.handlingTextChangedEvent = true;
				this.CheckVisibleLines();
				this.handlingTextChangedEvent = false;
			}
			break;
		case NativeMethods2.WindowMessage.WM_KEYFIRST:
			// The snapshot is taken before the base control handles the key, so it reflects the
			// text as it was before the keystroke.
			this.CaptureSelectionState();
			if (((int)m.LParam & 1073741824) == 0)
			{
				Keys key = (Keys)(int)m.WParam;
				if (Array.IndexOf<Keys>(this.nonTextChangingKeys, key) == -1)
				{
					this.unpauseRtfTextChangedEventNumber++;
				}
				// Shift is tracked so that Insert pressed while Shift is down is seen as the
				// Shift+Insert chord.
				if (key == Keys.ShiftKey)
				{
					this.ignoreSelectionChange = true;
				}
				if (this.ignoreSelectionChange && key == Keys.Insert)
				{
					this.isUndoingRedoing = true;
					this.unpauseRtfTextChangedEventNumber++;
				}
			}
			break;
		case NativeMethods2.WindowMessage.WM_KEYUP:
		{
			Keys key2 = (Keys)(int)m.WParam;
			if (Array.IndexOf<Keys>(this.nonTextChangingKeys, key2) == -1)
			{
				this.unpauseRtfTextChangedEventNumber--;
			}
			if (this.isUndoingRedoing && (key2 == Keys.ShiftKey || key2 == Keys.Insert))
			{
				this.isUndoingRedoing = false;
				this.unpauseRtfTextChangedEventNumber--;
			}
			if (key2 == Keys.ShiftKey)
			{
				this.ignoreSelectionChange = false;
			}
			if (this.unpauseRtfTextChangedEventNumber < 0)
			{
				this.unpauseRtfTextChangedEventNumber = 0;
			}
			break;
		}
		case NativeMethods2.WindowMessage.EM_STREAMIN:
			// Without this bit, the base handles the stream first and the commit runs after it;
			// allowBaseProcess prevents a second base call.
			if (((int)m.WParam & 32768) == 0)
			{
				base.WndProc(ref m);
				allowBaseProcess = false;
				this.TryCommitEdit(true);
			}
			break;
		}
		if (allowBaseProcess)
		{
			base.WndProc(ref m);
		}
	}

	protected virtual bool TryCommitEdit(bool innerCall)
	{
		return false;
	}

	protected virtual void OnEditStateChanged(bool rtfOnly)
	{
	}

	protected virtual bool IsLineRangeRepaintable(int firstLineIndex, int lastLineIndex)
	{
		return true;
	}

	public virtual void Paste(DataFormats.Format clipFormat)
	{
		try
		{
			// The flag is set before the base call so the TextChanged that follows commits; on
			// failure it is reset and the exception rethrown.
			this.forceRtfTextChangedEvent = true;
			base.Paste(clipFormat);
		}
		catch
		{
			this.forceRtfTextChangedEvent = false;
			throw;
		}
	}

	public virtual void Paste()
	{
		try
		{
			this.forceRtfTextChangedEvent = true;
			base.Paste();
		}
		catch
		{
			this.forceRtfTextChangedEvent = false;
			throw;
		}
	}

	public virtual void Cut()
	{
		try
		{
			this.forceRtfTextChangedEvent = true;
			base.Cut();
		}
		catch
		{
			this.forceRtfTextChangedEvent = false;
			throw;
		}
	}

	[Localizable(true)]
	[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
	public override string Text
	{
		get
		{
			return base.Text;
		}
		set
		{
			base.Text = value;
			// Assigning text leaves a collapsed caret.
			base.SelectionLength = 0;
		}
	}

	[Localizable(true)]
	[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
	public virtual string Rtf
	{
		get
		{
			return base.Rtf;
		}
		set
		{
			base.Rtf = value;
			base.SelectionLength = 0;
			// Loading RTF clears the undo history and commits immediately rather than waiting for
			// a key.
			base.ClearUndo();
			this.TryCommitEdit(true);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.components = new Container();
	}
}

internal sealed class PreviewOverlayLayer : PointerTracker
{
	public PreviewOverlayLayer()
	{
	}

	internal override void DrawStatusText(Graphics gg, int w, int h, WiimoteState state, WiimoteHandle wiimote, bool serverConnected)
	{
		// Draws a gray status line at (10,10) when connected, then lets the base draw with
		// serverConnected set to false.
		if (serverConnected)
		{
			gg.DrawString("Connected to Haptic Joystick Terminal...", this.BodyFont, Brushes.Gray, 10f, 10f);
		}
		base.DrawStatusText(gg, w, h, state, wiimote, false);
	}
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public sealed class FieldLabelAttribute : Attribute
{
	/// <summary>
	/// Holds one label per field, since AllowMultiple is false; ToString returns it unchanged.
	/// </summary>
	private readonly string scanValue;

	public FieldLabelAttribute(string scanValue)
	{
		this.scanValue = scanValue;
	}

	public override string ToString()
	{
		return this.scanValue;
	}
}
