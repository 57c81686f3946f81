/// <summary>
/// Base class for tokenizers that process the syntax one line at a time.
/// </summary>
public abstract class SyntaxLineProcessor : TokenizerBase
{
    #region Constructors

    protected SyntaxLineProcessor()
    {
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Creates a new instance of the <see cref="SyntaxLineState">SyntaxLineState</see> class for this processor.
    /// </summary>
    protected override SyntaxHighlighter2.HighlighterState CreateState(HighlightingTextBox Editor)
    {
        return new SyntaxLineState(Editor);
    }

    /// <summary>
    /// Processes the specified line and marks the processed text.
    /// </summary>
    /// <param name="Editor">The text box being highlighted.</param>
    /// <param name="Index">Contains the index of the line.</param>
    /// <param name="Position">Contains the position where the text on the line starts.</param>
    /// <param name="EndPosition">Contains the position where the text on the line ends.</param>
    public override void ProcessLineSyntax(HighlightingTextBox Editor, int Index, int Position, int EndPosition)
    {
        // The state from FormatRange is always passed to EndRunning, even if ProcessText throws.
        SyntaxLineState state = (SyntaxLineState) FormatRange(Editor, Index, Position);
        try
        {
            ProcessText(state, Index, Position, EndPosition);
        }
        finally
        {
            EndRunning(state);
        }
    }

    /// <summary>
    /// Returns a value indicating whether this processor requires a full update when the document changes.
    /// </summary>
    public override bool RequiresFullUpdate
    {
        // False with RequiresLineUpdate true means editing one line only reprocesses that line.
        get { return false; }
    }

    /// <summary>
    /// Returns a value indicating whether this processor requires an update when a line changes.
    /// </summary>
    public override bool RequiresLineUpdate
    {
        get { return true; }
    }

    #endregion

    #region State class

    protected class SyntaxLineState : TokenizerBase.TokenState
    {
        public SyntaxLineState(HighlightingTextBox editor) : base(editor)
        {
        }
    }

    #endregion
}
