using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.CodeDom;
using ScriptDebug;
using System.Runtime.InteropServices;

internal static class RoundedRectangleExtensions
{
	private static GraphicsPath GraphicsPath(float x, float y, float width, float height, float arcSize)
	{
		// Clamps the corner radius so opposite arcs never overlap: a 10x40 rectangle with arcSize
		// 8 gets arcSize 5, giving full half-circle ends.
		if (arcSize * 2 > width) arcSize = width / 2;
		if (arcSize * 2 > height) arcSize = height / 2;
		GraphicsPath path = new GraphicsPath();

		// The four edges and corners run clockwise from the top-left, each arc starting where the
		// previous line ended, so the path closes as one figure with no stray joins.
		path.AddLine(x + arcSize, y, x + width - arcSize * 2, y); // Line
		// Arc bounds are arcSize * 2 square because AddArc takes the ellipse's bounding box, not
		// its radius; the angles 270, 0, 90 and 180 sweep one quarter each.
		path.AddArc(x + width - arcSize * 2, y, arcSize * 2, arcSize * 2, 270, 90); // Corner

		path.AddLine(x + width, y + arcSize, x + width, y + height - arcSize * 2); // Line
		path.AddArc(x + width - arcSize * 2, y + height - arcSize * 2, arcSize * 2, arcSize * 2, 0, 90); // Corner

		path.AddLine(x + width - arcSize * 2, y + height, x + arcSize, y + height); // Line
		path.AddArc(x, y + height - arcSize * 2, arcSize * 2, arcSize * 2, 90, 90); // Corner

		path.AddLine(x, y + height - arcSize * 2, x, y + arcSize); // Line
		path.AddArc(x, y, arcSize * 2, arcSize * 2, 180, 90); // Corner

		path.CloseFigure();
		return path;
	}

	internal static void DrawRoundedRectangle(this Graphics g, Pen pen, float x, float y, float width, float height, float radius)
	{
		using (GraphicsPath path = GraphicsPath(x, y, width, height, radius))
			g.DrawPath(pen, path);
	}

	internal static void DrawRoundedRectangle(this Graphics g, Pen pen, RectangleF rect, float radius)
	{
		DrawRoundedRectangle(g, pen, rect.Left, rect.Top, rect.Width, rect.Height, radius);
	}

	internal static void DrawRoundedRectangle(this Graphics g, Pen pen, Rectangle rect, float radius)
	{
		DrawRoundedRectangle(g, pen, rect.Left, rect.Top, rect.Width, rect.Height, radius);
	}

	internal static void FillRoundedRectangle(this Graphics g, Brush b, float x, float y, float width, float height, float radius)
	{
		// Disposed by hand after the fill; an exception from FillPath would leave this path
		// undisposed, unlike the using blocks in the other overloads.
		GraphicsPath path = GraphicsPath(x, y, width, height, radius);
		g.FillPath(b, path);
		path.Dispose();
	}

	internal static void FillRoundedRectangle(this Graphics g, Brush b, RectangleF rect, float radius)
	{
		FillRoundedRectangle(g, b, rect.Left, rect.Top, rect.Width, rect.Height, radius);
	}

	internal static void FillRoundedRectangle(this Graphics g, Brush b, Rectangle rect, float radius)
	{
		FillRoundedRectangle(g, b, rect.Left, rect.Top, rect.Width, rect.Height, radius);
	}

	internal static void FillAndDrawRoundedRectangle(this Graphics g, Pen pen, Brush b, RectangleF rect, float radius)
	{
		// One path serves both calls so the outline traces exactly the filled shape; filling first
		// keeps the pen stroke on top of the brush.
		using (GraphicsPath path = GraphicsPath(rect.Left, rect.Top, rect.Width, rect.Height, radius))
		{
			g.FillPath(b, path);
			g.DrawPath(pen, path);
		}
	}
}

/// <summary>
/// A tokenizer for C#.
/// </summary>
internal sealed class SyntaxHighlighter : AutoIndentHandler
{
	#region Instance variables.

	/// <summary>
	/// The CodeDom provider for determining if an identifier is valid.
	/// </summary>
	protected static CodeDomProvider codeProvider = CodeDomProvider.CreateProvider("CSharp");
	protected static readonly string[] keywords = new string[]
	{
			"abstract", "as", "async", "await", "base", "bool", "break", "byte", "case", "catch", "char",
			"checked", "class", "const", "continue", "decimal", "default", "delegate", "do", "double", "dynamic", "else", "enum", "event",
			"explicit", "extern", "false", "finally", "fixed", "float", "for", "foreach", "goto", "get", "if", "implicit", "in", "int",
			"interface", "internal", "is", "lock", "long", "namespace", "new", "null", "object", "operator", "out", "override",
			"params", "partial", "private", "protected", "public", "readonly", "ref", "return", "sbyte", "sealed", "set",
			"short", "sizeof", "stackalloc", "static", "string", "struct", "switch", "this", "throw", "true", "try",
			"typeof", "uint", "ulong", "unchecked", "unsafe", "ushort", "using", "value", "var", "virtual", "void", "volatile", "where",
			"while", "from", "select", "join", "let", "on", "equals", "orderby", "group", "yield"
	};
	protected static readonly string[] typeKeywords = new string[9]
	{
			"null", "value", "this", "base", "string", "true", "false", "int", "float"
	};
	protected static HashSet<string> keywordSet = new HashSet<string>(keywords);
	protected static HashSet<string> typeKeywordSet = new HashSet<string>(typeKeywords);
	protected bool dotNetMode;

	#endregion Instance variables.

	#region Constructors.

	/// <summary>
	/// Creates a new instance of the <see cref="SyntaxHighlighter"/> class.
	/// </summary>
	public SyntaxHighlighter()
		: base()
	{
	}

	#endregion Constructors.

	#region Protected methods.

	/// <summary>
	/// Gets the tab size for the syntax highlighter.
	/// </summary>
	/// <returns>Returns <b>4</b>.</returns>
	protected override int GetTabSize() { return 4; }

	/// <summary>
	/// Gets the delimiters for the tokenizer.
	/// </summary>
	/// <returns>Returns the delimiter characters.</returns>
	protected override string GetWhitespaceCharacters() { return "~!@#$%^&*()-+=|{}[];:'\"/?<>"; }

	/// <summary>
	/// Creates a new instance of the highlighter's state machine.
	/// </summary>
	/// <param name="source">The source for the state.</param>
	/// <returns>Returns a new instance of the highlighter's state machine.</returns>
	protected override SyntaxHighlighter2.HighlighterState CreateState(HighlightingTextBox source)
	{
		return new HighlighterState(source);
	}

	/// <summary>
	/// Processes the character and determines the next state.
	/// </summary>
	/// <param name="state">The state machine for this tokenizer.</param>
	/// <param name="c">The character being processed.</param>
	/// <remarks>
	/// The highlight characters are saved into <paramref name="state"/> as they are parsed which allows the
	/// syntax highlighter to parse out tokens as the characters are determined.
	/// </remarks>
	protected override void ProcessChar(TokenizerBase.TokenState state, int c)
	{
		// Only the low byte of the character is examined, so characters above 255 are matched by
		// their low byte alone.
		byte character = (byte)c;
		HighlighterState s = (HighlighterState)state;
		// CharLineCount counts only punctuation-like characters since the last line break;
		// letters, digits, underscore, space and tab leave it unchanged.
		if (character == '\r' || character == '\n')
		{
			s.CharLineCount = 0;
		}
		else if ((character >= 'A' && character <= 'Z') || (character >= 'a' && character <= 'z') ||
			(character >= '0' && character <= '9') || character == '_' || character == ' ' || character == '\t')
		{
			// nothing to do
		}
		else
			s.CharLineCount++;

		// While in a string, every character is swallowed until a closing quote, a line break or a
		// zero character ends it and colours the span.
		if (s.InString) // in a quote
		{
			// control and move to normal
			if (character == '"' || character == '\n' || character == '\r' || character == 0)
			{
				ScanTokenBasic(s, 0x705f30);
				s.InString = false;
			}
			return;
		}
		if (s.InWord) // in a word
		{
			// A word that starts with a digit keeps a '.' as part of the word, so "1.5" stays one
			// numeric token instead of being split.
			if(Conversions.IsNumeric(s.CurrentWord.Substring(0,1)) && character == '.')
			{
				s.CurrentWord += (char)character;
				return;
			}
			// Only a character from the delimiter set ends the current word; anything else is
			// appended below.
			if (GetWhitespaceCharacters().IndexOf((char)c) != -1)
			{
				// A ':' ending a word while exactly one counted character sits on the line colours
				// the word as a label.
				if (character == ':' && s.CharLineCount == 1)
					ScanTokenBasic(state, 0xff50ff);
				else if (s.CurrentWord.ToUpper().StartsWith("0X")) // hex
					ScanTokenBasic(state, 0x5f7030);
				else if (s.CurrentWord.ToUpper().EndsWith("F") && Conversions.IsWholeNumeric(s.CurrentWord.Substring(0,s.CurrentWord.Length-1))) // float
					ScanTokenBasic(state, 0x5f7030);
				else if (Conversions.IsNumeric(s.CurrentWord)) // only numbers and periods
				{
					// A numeric word followed by &, #, !, %, or @ takes the basic scan; any other
					// terminator uses the range scan, both with the same number colour.
					if (character == '&')
						ScanTokenBasic(state, 0x5f7030);
					else if (character == '#')
						ScanTokenBasic(state, 0x5f7030);
					else if (character == '!')
						ScanTokenBasic(state, 0x5f7030);
					else if (character == '%')
						ScanTokenBasic(state, 0x5f7030);
					else if (character == '@')
						ScanTokenBasic(state, 0x5f7030);
					else
						ScanTokenRange(state, 0x5f7030, false, false, -1, 0); // numbers
				}
				else if (keywordSet.Contains(s.CurrentWord))
					ScanTokenWithMask(state, 0xc00000, false, false, -1, 0, uint.MaxValue);
				else if (typeKeywordSet.Contains(s.CurrentWord.ToUpper()))
					ScanTokenWithMask(state, 0x6060a0, false, false, -1, 0, uint.MaxValue);
				else if(dotNetMode && !s.CurrentWord.Contains(".") && !codeProvider.IsValidIdentifier(s.CurrentWord))
					ScanTokenRange(s, 0xc00000, false, false, -1, 0); // A keyword
				else
					ResetTokenStart(s);
				// The word is cleared and the state leaves word mode before the terminating
				// character falls through to the comment and start checks below.
				s.CurrentWord = string.Empty;
				s.InWord = false;
			}
			else
			{
				// Appends and returns so nothing else inspects this character until a delimiter
				// closes the word.
				s.CurrentWord += (char)character;
				return;
			}
		}
		if (s.InComment) // in a comment
		{
			// A comment runs to the next '\n' or zero character; '\r' alone does not end it.
			if (character == '\n' || character == 0)
			{
				ScanTokenBasic(state, 0x50af50);
				s.InComment = false;
			}
			return;
		}
		else
		{
			// An apostrophe starts a comment that lasts to end of line.
			if (character == '\'') // if the character is an apostrophe
			{
				ResetTokenStart(s);
				s.InComment = true;
				return;
			}
			else if (character == '"') // start of a string
			{
				ResetTokenStart(state);
				s.InString = true;
				return;
			}
			else if (GetWhitespaceCharacters().IndexOf((char)c) == -1)
			{
				// A character outside the delimiter set opens a new word seeded with that character,
				// so the word that just ended is replaced, not extended.
				ResetTokenStart(state);
				s.InWord = true;
				s.CurrentWord = ((char)character).ToString();
			}
			else if ("()[]{}:".IndexOf((char)c) != -1)
			{
				// Bracket and colon characters not caught by the word branch are coloured at
				// once as single tokens.
				ResetTokenStart(state);
				ScanTokenBasic(state, 0x808080);
			}
		}
	}

	#endregion Protected methods.

	#region Properties.

	/// <summary>
	/// Holds the state machine for this tokenizer.
	/// </summary>
	protected sealed class HighlighterState : AutoIndentHandler.Context
	{
		#region Instance variables.

		/// <summary>Keeps track of whether the current character is in a string or not.</summary>
		public bool InString = false;
		/// <summary>Keeps track of whether the current character is processing a comment or not.</summary>
		public bool InComment = false;
		/// <summary>Keeps track of whether the current character is in a word or not.</summary>
		public bool InWord = false;
		/// <summary>Contains the word the the current character is processing.</summary>
		public string CurrentWord;
		/// <summary>How many characters has this line contained so far.</summary>
		public int CharLineCount;

		#endregion Instance variables.

		#region Constructors.

		/// <summary>
		/// Creates a state instance.
		/// </summary>
		/// <param name="source">The editor that will be using this state machine.</param>
		public HighlighterState(HighlightingTextBox source) : base(source)
		{
		}

		#endregion Constructors.

		#region Public methods.

		/// <summary>
		/// Resets the state machine allowing it to start tokenizing from the beginning of the source.
		/// </summary>
		public override void Reset()
		{
			// Base state is reset first, then every field of this tokenizer, so a rescan from the
			// start carries no string, comment or word over from a previous pass.
			base.Reset();
			CharLineCount = 0;
			InString = false;
			InComment = false;
			InWord = false;
			CurrentWord = string.Empty;
		}

		#endregion Public methods.
	}

	/// <summary>
	/// A class to handle scoring the likeliness that a source file will be using the <see cref="SyntaxHighlighter"/> syntax highlighter.
	/// </summary>
	public sealed class LanguageScorer : SyntaxDescriptor
	{
		public LanguageScorer()
			: base()
		{ }

		#region Public methods
		/// <summary>
		/// Scores a source file based on which tokenizer it will be most likely be used against.
		/// </summary>
		/// <param name="file">Source to test.</param>
		/// <returns>Scoring value.</returns>
		/// <remarks>
		/// This method counts the occurances of the source file's file extension.
		/// </remarks>
		public double Score(string file)
		{
			// Averages the counts of ".cs" and ".csproj" in the file text; one of each scores 1.0,
			// none scores 0.
			return (
				SyntaxHighlighter2.CountOccurrances(file, ".cs", false, true) + SyntaxHighlighter2.CountOccurrances(file, @".csproj", false, true)
				) / 2.0D;
		}

		/// <summary>
		/// Gets the name of language this <see cref="SyntaxDescriptor"/> scores.
		/// </summary>
		public string Name { get { return @"C#"; } }

		/// <summary>
		/// Gets the type of the highlighter class for this language.
		/// </summary>
		public Type SHType { get { return typeof(SyntaxHighlighter); } }

		#endregion Public methods
	}

	/// <summary>
	/// Gets or sets a bool indicating whether the tokenizer is operating in DotNet error highlighting mode or not.
	/// </summary>
	public bool DotNet { get { return dotNetMode; } set { dotNetMode = value; } }

	#endregion Properties.
}

/// <summary>
/// Marker attribute.
/// </summary>
internal sealed class MarkerAttribute : Attribute
{

}
