using System.CodeDom.Compiler;

/// <summary>
/// Shows a compiler error in the editor's error list: its line and column, kind, number and text.
/// </summary>
internal sealed class CompilerErrorFormatter
{
	private readonly CompilerError error;

	public CompilerErrorFormatter(CompilerError error)
	{
		this.error = error;
	}

	public CompilerError Error
	{
		get { return error; }
	}

	public override string ToString()
	{
		return ToString(error, 0);
	}

	/// <summary>
	/// The line is counted from the user's own text: lineOffset lines of generated code put in
	/// front of it are taken off.
	/// </summary>
	public static string ToString(CompilerError error, int lineOffset)
	{
		return string.Format("({0},{1}): {2} {3}: {4}", error.Line - lineOffset, error.Column, error.IsWarning ? "warning" : "error", error.ErrorNumber, error.ErrorText);
	}
}
