using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

/// <summary>
/// Code editor box: after each edit it has the syntax reprocessed, for the whole text or only for
/// the lines the edit touched, and it records an undo step only where one is allowed to break.
/// </summary>
public class CodeTextBoxBase : UndoTextBox
{
	/// <summary>
	/// Set while the box itself changes the text or its formatting, so those changes are not taken
	/// for edits.
	/// </summary>
	protected bool m_updating;

	/// <summary>
	/// Ranges (start, end) the highlighter coloured as one unit across lines, such as block
	/// comments; an edit inside one reprocesses the whole text.
	/// </summary>
	private readonly List<int[]> formattedRanges = new List<int[]>();

	public CodeTextBoxBase()
	{
	}

	protected virtual bool HasHighlighter()
	{
		return false;
	}

	protected virtual bool NeedsFullUpdate()
	{
		return false;
	}

	protected virtual bool NeedsLineUpdate()
	{
		return false;
	}

	protected virtual bool IsFullUpdateRequired(string fullstring, string stringtoinsert, int startchar, int charoffset, string curline)
	{
		return false;
	}

	protected virtual void ProcessFullSyntax(int startcharofaffectedarea, int lengthofaffectedarea)
	{
	}

	/// <summary>
	/// Reprocesses one line: the index of its first character, the index past its last one and the
	/// line number.
	/// </summary>
	protected virtual void ProcessLineSyntax(int currentcharindex, int currentlinelength, int charindexofcurrentline)
	{
	}

	protected virtual void ApplyDefaultFormatting()
	{
	}

	/// <summary>
	/// Whether the last edit ends an undo step; restoring a step never records one.
	/// </summary>
	protected virtual bool ShouldAddUndoBreak()
	{
		return !this.undoing;
	}

	/// <summary>
	/// The whole text, the selected text, the caret's line, character and column, the caret line's
	/// text and the index its first character has in the text.
	/// </summary>
	protected void GetTextParameters(out string fullstring, out string selectedtext, out int lineindex, out int charindex, out int columnindex, out string currentline, out int lineoffset)
	{
		fullstring = this.Text;
		selectedtext = this.SelectedText;
		this.GetInsertionPoint(out lineindex, out columnindex, out charindex);
		currentline = this.GetLineText(lineindex);
		lineoffset = this.GetActualLineStart(lineindex);
	}

	/// <summary>
	/// Reprocesses the whole text, first giving it the default format when asked.
	/// </summary>
	public void RTB_ProcessAll(bool applyDefaultFormatting)
	{
		bool wasUpdating = this.m_updating;
		this.m_updating = true;
		this.formattedRanges.Clear();
		this.BeginFormattingUpdate();
		try
		{
			if (applyDefaultFormatting)
			{
				this.ApplyDefaultFormatting();
			}
			if (this.HasHighlighter())
			{
				this.ProcessFullSyntax(0, this.TextLength);
			}
		}
		finally
		{
			this.EndFormattingUpdate();
			this.m_updating = wasUpdating;
		}
	}

	/// <summary>
	/// Told by the highlighter that start..end was formatted as one unit across lines (or, with
	/// false, no longer is).
	/// </summary>
	public void CharsFormatted(bool formatted, int start, int end)
	{
		this.formattedRanges.RemoveAll(range => range[0] < end && start < range[1]);
		if (formatted)
		{
			this.formattedRanges.Add(new int[] { start, end });
		}
	}

	/// <summary>
	/// An edit reprocesses the whole text when the highlighter always needs that, when it says so
	/// for this edit, or when the edit falls in a range formatted across lines; otherwise it
	/// reprocesses the lines from the edit's start to the caret.
	/// </summary>
	protected override bool TryCommitEdit(bool innerCall)
	{
		if (this.m_updating)
		{
			return false;
		}
		bool formatted = false;
		this.m_updating = true;
		try
		{
			if (this.HasHighlighter())
			{
				if (innerCall)
				{
					this.RTB_ProcessAll(true);
				}
				else
				{
					string removed, inserted, lineBefore;
					int selStart, selEnd, lengthBefore, addedLines;
					this.GetChangeDetails(out removed, out inserted, out selStart, out selEnd, out lengthBefore, out lineBefore, out addedLines);
					int offset = this.TextLength - lengthBefore;
					bool inRange = this.formattedRanges.Exists(range => range[0] <= selEnd && selStart <= range[1]);
					if (this.NeedsFullUpdate() || inRange || this.IsFullUpdateRequired(this.Text, removed + inserted, selStart, offset, lineBefore))
					{
						this.RTB_ProcessAll(true);
					}
					else if (this.NeedsLineUpdate())
					{
						foreach (int[] range in this.formattedRanges)
						{
							if (range[0] > selStart)
							{
								range[0] += offset;
								range[1] += offset;
							}
						}
						int firstLine = this.GetLineFromCharIndex(Math.Min(selStart, this.TextLength));
						int lastLine = this.GetLineFromCharIndex(Math.Min(Math.Max(selStart, this.SelectionStart + this.SelectionLength), this.TextLength));
						this.BeginFormattingUpdate();
						try
						{
							for (int line = firstLine; line <= lastLine; line++)
							{
								int lineStart = this.GetFirstCharIndexFromLine(line);
								this.ProcessLineSyntax(lineStart, lineStart + this.GetLineLength(line), line);
							}
						}
						finally
						{
							this.EndFormattingUpdate();
						}
					}
				}
				formatted = true;
			}
			if (innerCall || this.ShouldAddUndoBreak())
			{
				base.TryCommitEdit(innerCall);
			}
		}
		finally
		{
			this.m_updating = false;
		}
		return formatted;
	}

	/// <summary>
	/// A font or colour change re-formats the whole text; a text change made without typing (such
	/// as setting SelectedText) is committed as an edit of the whole text.
	/// </summary>
	protected override void OnEditStateChanged(bool rtfOnly)
	{
		if (this.m_updating)
		{
			return;
		}
		if (!rtfOnly)
		{
			base.TryCommitEdit(false);
		}
		this.RTB_ProcessAll(true);
	}

	[Localizable(true)]
	[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
	public override string Text
	{
		get
		{
			return base.Text;
		}
		set
		{
			bool wasUpdating = this.m_updating;
			this.m_updating = true;
			try
			{
				base.Text = value;
			}
			finally
			{
				this.m_updating = wasUpdating;
			}
			this.RTB_ProcessAll(true);
		}
	}
}
