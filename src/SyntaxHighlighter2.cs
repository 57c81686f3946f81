using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Base of the syntax highlighters a HighlightingTextBox uses. The text box asks it which updates
/// an edit needs, and it colours ranges of the text through the box's selection. One highlighter
/// can serve several text boxes; each has its own state.
/// </summary>
public abstract class SyntaxHighlighter2
{
	private const uint CFM_BOLD = 0x1;
	private const uint CFM_ITALIC = 0x2;
	private const uint CFM_COLOR = 0x40000000;

	private readonly Dictionary<HighlightingTextBox, HighlighterState> states = new Dictionary<HighlightingTextBox, HighlighterState>();

	protected SyntaxHighlighter2()
	{
	}

	/// <summary>
	/// The per-text-box state of a highlighting pass; Reset is called at the start of every pass.
	/// </summary>
	public class HighlighterState
	{
		private readonly HighlightingTextBox textBox;

		public HighlighterState(HighlightingTextBox textBox)
		{
			this.textBox = textBox;
		}

		public HighlightingTextBox TextBox
		{
			get { return textBox; }
		}

		public virtual void Reset()
		{
		}
	}

	protected virtual HighlighterState CreateState(HighlightingTextBox textBox)
	{
		return new HighlighterState(textBox);
	}

	/// <summary>
	/// True when any edit must reprocess the whole text.
	/// </summary>
	public virtual bool RequiresFullUpdate
	{
		get { return false; }
	}

	/// <summary>
	/// True when an edit reprocesses the lines it touched.
	/// </summary>
	public virtual bool RequiresLineUpdate
	{
		get { return false; }
	}

	public virtual void ProcessFullSyntax(HighlightingTextBox textBox, int start, int end)
	{
	}

	public virtual void ProcessLineSyntax(HighlightingTextBox textBox, int start, int end, int line)
	{
	}

	/// <summary>
	/// Asked for an edit that would otherwise only update its lines: true makes it reprocess the
	/// whole text.
	/// </summary>
	public virtual bool FullUpdateRequired(HighlightingTextBox textBox, string fullText, string insertedText, int start, int offset, string currentLine)
	{
		return false;
	}

	/// <summary>
	/// Gives the whole text the box's own colours and a plain style.
	/// </summary>
	public virtual void DefaultFormatting(HighlightingTextBox textBox)
	{
		textBox.BeginFormattingUpdate();
		try
		{
			textBox.SelectAll();
			textBox.SetSelFormat(uint.MaxValue, false, false, uint.MaxValue);
		}
		finally
		{
			textBox.EndFormattingUpdate();
		}
	}

	/// <summary>
	/// May veto the undo step the text box is about to record for the last edit.
	/// </summary>
	public virtual bool ShouldAddUndoBreak(HighlightingTextBox textBox, string fullText, string selectedText)
	{
		return true;
	}

	public virtual void BeforeKeyPress(HighlightingTextBox textBox, KeyPressEventArgs e)
	{
	}

	public virtual void AfterKeyPress(HighlightingTextBox textBox, KeyPressEventArgs e)
	{
	}

	public virtual void BeforeKeyDown(HighlightingTextBox textBox, KeyEventArgs e)
	{
	}

	public virtual void AfterKeyDown(HighlightingTextBox textBox, KeyEventArgs e)
	{
	}

	public virtual void BeforeKeyUp(HighlightingTextBox textBox, KeyEventArgs e)
	{
	}

	public virtual void AfterKeyUp(HighlightingTextBox textBox, KeyEventArgs e)
	{
	}

	public virtual void RegisterWithTextBox(HighlightingTextBox textBox)
	{
		states[textBox] = CreateState(textBox);
	}

	public virtual void UnRegisterWithTextBox(HighlightingTextBox textBox)
	{
		states.Remove(textBox);
	}

	/// <summary>
	/// Starts a pass over start..end (an end below zero is the end of the text): drawing is locked,
	/// the range gets the default format and the text box's state is reset and returned. Every
	/// call is paired with EndRunning.
	/// </summary>
	protected HighlighterState FormatRange(HighlightingTextBox textBox, int start, int end)
	{
		HighlighterState state;
		if (!states.TryGetValue(textBox, out state))
		{
			state = CreateState(textBox);
			states[textBox] = state;
		}
		textBox.BeginFormattingUpdate();
		if (end < 0)
		{
			end = textBox.TextLength;
		}
		if (end > start)
		{
			textBox.Select(start, end - start);
			textBox.SetSelFormat(uint.MaxValue, false, false, uint.MaxValue);
		}
		state.Reset();
		return state;
	}

	protected void EndRunning(HighlighterState state)
	{
		state.TextBox.EndFormattingUpdate();
	}

	/// <summary>
	/// Formats the token from tokenStart (moved by startAdjust) to position (moved by endAdjust),
	/// both included, and moves tokenStart past it. The mask picks what is applied: the colour
	/// (CFM_COLOR) and the bold and italic styles (CFM_BOLD, CFM_ITALIC).
	/// </summary>
	protected void ApplyFormatCore(HighlighterState state, int position, ref int tokenStart, uint color, bool bold, bool italic, int endAdjust, int startAdjust, uint mask)
	{
		HighlightingTextBox textBox = state.TextBox;
		int from = Math.Max(tokenStart + startAdjust, 0);
		int to = Math.Min(position + endAdjust + 1, textBox.TextLength);
		if (to > from)
		{
			textBox.Select(from, to - from);
			if (mask == uint.MaxValue)
			{
				textBox.SetSelFormat(color, bold, italic, uint.MaxValue);
			}
			else
			{
				if ((mask & CFM_COLOR) != 0)
				{
					textBox.SelectionColor = ColorTranslator.FromWin32((int)color);
				}
				if ((mask & (CFM_BOLD | CFM_ITALIC)) != 0)
				{
					textBox.SelectionFont = new Font(textBox.Font, (bold && (mask & CFM_BOLD) != 0 ? FontStyle.Bold : FontStyle.Regular) | (italic && (mask & CFM_ITALIC) != 0 ? FontStyle.Italic : FontStyle.Regular));
				}
			}
		}
		tokenStart = Math.Max(to, tokenStart);
	}

	/// <summary>
	/// The text a pass reads: the line's own text when line is a line number, else the text from
	/// start on.
	/// </summary>
	protected string GetTargetText(HighlightingTextBox textBox, int start, int end, int line)
	{
		if (line >= 0)
		{
			return textBox.GetLineText(line);
		}
		return textBox.GetTextRange(start, end);
	}

	public static int CountOccurrances(string text, string value, bool caseSensitive)
	{
		return CountOccurrances(text, value, caseSensitive, false);
	}

	/// <summary>
	/// Counts where value occurs in text; with wholeWord, only where no letter, digit or
	/// underscore follows it (so ".cs" is not counted inside ".csproj").
	/// </summary>
	public static int CountOccurrances(string text, string value, bool caseSensitive, bool wholeWord)
	{
		StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
		int count = 0;
		int index = text.IndexOf(value, comparison);
		while (index != -1)
		{
			int after = index + value.Length;
			if (!wholeWord || after >= text.Length || !(char.IsLetterOrDigit(text[after]) || text[after] == '_'))
			{
				count++;
			}
			index = text.IndexOf(value, index + 1, comparison);
		}
		return count;
	}
}
