using System;
using System.Collections.Generic;

/// <summary>
/// A line-by-line highlighter that also colours block comments, which may span lines: after
/// each pass the block comments it touched are coloured over the tokens with HighlightRange.
/// </summary>
internal abstract class SyntaxHighlighterBase : SyntaxLineProcessor
{
	protected SyntaxHighlighterBase()
	{
	}

	/// <summary>
	/// A range of text: its first character and its length.
	/// </summary>
	protected sealed class HighlightSpan
	{
		public readonly int Start;
		public readonly int Length;

		public HighlightSpan(int start, int length)
		{
			Start = start;
			Length = length;
		}
	}

	protected class HighlightStateBase : SyntaxLineProcessor.SyntaxLineState
	{
		public HighlightStateBase(HighlightingTextBox textBox) : base(textBox)
		{
		}
	}

	/// <summary>
	/// How many characters around an edit are searched for a block comment token.
	/// </summary>
	protected abstract int StateCount { get; }

	/// <summary>
	/// Characters that end an undo step when typed.
	/// </summary>
	protected abstract string SeparatorCharacters { get; }

	protected abstract char[] OpeningBrackets { get; }

	protected abstract char[] ClosingBrackets { get; }

	/// <summary>
	/// Tokens opening a block comment; BlockCommentEnds holds the closing token at the same index.
	/// </summary>
	protected abstract string[] BlockCommentStarts { get; }

	protected abstract string[] BlockCommentEnds { get; }

	protected virtual bool IsCaseInsensitive
	{
		get { return false; }
	}

	/// <summary>
	/// True when the first length characters of text leave the position after them in plain code,
	/// outside strings and line comments, so a block comment token there counts.
	/// </summary>
	protected abstract bool IsBalanced(string text, int length, int offset, bool forceCurrentContextAllow);

	protected abstract void HighlightRange(HighlightingTextBox textBox, HighlightSpan span);

	public override void ProcessFullSyntax(HighlightingTextBox textBox, int start, int end)
	{
		base.ProcessFullSyntax(textBox, start, end);
		HighlightBlockComments(textBox, 0, textBox.TextLength);
	}

	public override void ProcessLineSyntax(HighlightingTextBox textBox, int start, int end, int line)
	{
		base.ProcessLineSyntax(textBox, start, end, line);
		HighlightBlockComments(textBox, start, end);
	}

	/// <summary>
	/// A block comment token typed or deleted near the edit, or a separator in the inserted text,
	/// can open or close a comment over other lines, so the whole text is reprocessed.
	/// </summary>
	public override bool FullUpdateRequired(HighlightingTextBox textBox, string fullText, string insertedText, int start, int offset, string currentLine)
	{
		if (insertedText.IndexOfAny(SeparatorCharacters.ToCharArray()) != -1)
		{
			return true;
		}
		int from = Math.Max(0, Math.Min(start, fullText.Length) - StateCount);
		int to = Math.Min(fullText.Length, Math.Max(start, start + offset) + StateCount);
		string around = fullText.Substring(from, to - from);
		return FindToken(around, BlockCommentStarts, 0) != -1 || FindToken(around, BlockCommentEnds, 0) != -1
			|| FindToken(insertedText, BlockCommentStarts, 0) != -1 || FindToken(insertedText, BlockCommentEnds, 0) != -1;
	}

	/// <summary>
	/// Vetoes an undo step inside a word, so a word typed is undone at once: a step starts only
	/// where the typed character follows whitespace, a separator or a bracket.
	/// </summary>
	public override bool ShouldAddUndoBreak(HighlightingTextBox textBox, string fullText, string selectedText)
	{
		int caret = textBox.SelectionStart;
		if (caret < 2 || caret > fullText.Length || selectedText.Length > 0)
		{
			return true;
		}
		char previous = fullText[caret - 2];
		return char.IsWhiteSpace(previous) || SeparatorCharacters.IndexOf(previous) != -1
			|| Array.IndexOf(OpeningBrackets, previous) != -1 || Array.IndexOf(ClosingBrackets, previous) != -1;
	}

	private int FindToken(string text, string[] tokens, int from)
	{
		StringComparison comparison = IsCaseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
		int best = -1;
		foreach (string token in tokens)
		{
			if (token.Length == 0)
			{
				continue;
			}
			int index = text.IndexOf(token, from, comparison);
			if (index != -1 && (best == -1 || index < best))
			{
				best = index;
			}
		}
		return best;
	}

	/// <summary>
	/// Finds every block comment from the start of the text on and colours the part of each that
	/// falls in rangeStart..rangeEnd. An unclosed comment runs to the end of the text.
	/// </summary>
	private void HighlightBlockComments(HighlightingTextBox textBox, int rangeStart, int rangeEnd)
	{
		string text = textBox.Text;
		StringComparison comparison = IsCaseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
		int position = 0;
		while (position < text.Length && position <= rangeEnd)
		{
			int best = -1;
			int kind = -1;
			for (int i = 0; i < BlockCommentStarts.Length; i++)
			{
				if (BlockCommentStarts[i].Length == 0)
				{
					continue;
				}
				int index = text.IndexOf(BlockCommentStarts[i], position, comparison);
				while (index != -1)
				{
					int lineStart = index == 0 ? 0 : text.LastIndexOf('\n', index - 1) + 1;
					if (IsBalanced(text.Substring(lineStart, index - lineStart), index - lineStart, lineStart, false))
					{
						break;
					}
					index = text.IndexOf(BlockCommentStarts[i], index + 1, comparison);
				}
				if (index != -1 && (best == -1 || index < best))
				{
					best = index;
					kind = i;
				}
			}
			if (best == -1)
			{
				return;
			}
			int bodyStart = best + BlockCommentStarts[kind].Length;
			int close = kind < BlockCommentEnds.Length ? text.IndexOf(BlockCommentEnds[kind], bodyStart, comparison) : -1;
			int end = close == -1 ? text.Length : close + BlockCommentEnds[kind].Length;
			int from = Math.Max(best, rangeStart);
			int to = Math.Min(end, rangeEnd);
			if (to > from)
			{
				textBox.BeginFormattingUpdate();
				try
				{
					HighlightRange(textBox, new HighlightSpan(from, to - from));
				}
				finally
				{
					textBox.EndFormattingUpdate();
				}
			}
			position = Math.Max(end, best + 1);
		}
	}
}
