using System.Windows.Forms;

/// <summary>
/// A tokenizer that sets the text box's tab stops to its tab size and starts each new line with
/// the indentation of the line the Enter key was pressed on.
/// </summary>
internal abstract class AutoIndentHandler : TokenizerBase
{
	protected AutoIndentHandler()
	{
	}

	protected class Context : TokenizerBase.TokenState
	{
		public Context(HighlightingTextBox textBox) : base(textBox)
		{
		}
	}

	/// <summary>
	/// The tab width in spaces.
	/// </summary>
	protected virtual int GetTabSize()
	{
		return 4;
	}

	/// <summary>
	/// The characters that separate the tokenizer's words.
	/// </summary>
	protected abstract string GetWhitespaceCharacters();

	public override void RegisterWithTextBox(HighlightingTextBox textBox)
	{
		base.RegisterWithTextBox(textBox);
		textBox.SetTabSpacing(GetTabSize());
	}

	/// <summary>
	/// Enter is replaced by a line break followed by the leading spaces and tabs of the current
	/// line, as far as they lie before the caret.
	/// </summary>
	public override void BeforeKeyPress(HighlightingTextBox textBox, KeyPressEventArgs e)
	{
		if (e.KeyChar != '\r' || e.Handled || textBox.ReadOnly)
		{
			return;
		}
		string line = textBox.GetSelectionStartLineText();
		int column = textBox.SelectionStart - textBox.GetFirstCharIndexOfCurrentLine();
		int indent = 0;
		while (indent < line.Length && indent < column && (line[indent] == ' ' || line[indent] == '\t'))
		{
			indent++;
		}
		textBox.SelectedText = "\n" + line.Substring(0, indent);
		e.Handled = true;
	}
}
