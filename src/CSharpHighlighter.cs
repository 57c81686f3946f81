/*
 * Highlights C# source in a rich text box one character at a time. ProcessChar runs each character
 * through ProcessCharacter, which updates parity counters and flags kept in a per-line
 * HighlightState. Comparing that state before and after the character shows where a string, char
 * literal or line comment opens or closes, and the finished range is colored. Outside those, word
 * characters are gathered into a word; when a non-word character ends it, the word is classified
 * by the keyword sets and the CodeDom C# provider and colored. IsBalanced reuses the scanner over
 * a snippet, and the nested detector scores text by counting semicolons and opening braces.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;

/// <summary>
/// Default control for displaying code snippets with syntax highlighting
/// </summary>
sealed class CSharpHighlighter : SyntaxHighlighterBase
{
    #region Fields

    /// <summary>
    /// Shared by all instances. Only its IsValidIdentifier check is used, so that words missing
    /// from the sets below but rejected as identifiers get the control-word color.
    /// </summary>
    static CodeDomProvider _provider =
        CodeDomProvider.CreateProvider("C#"); // Language to check

    protected static readonly char[] openingBrackets = new char[] { '{', '[', '(' };
    protected static readonly char[] closingBrackets = new char[] { '}', ']', ')' };

    protected static readonly string[] blockCommentStarts = new string[] { "/*" };
    protected static readonly string[] blockCommentEnds = new string[] { "*/" };

    /// <summary>
    /// bool and byte are also in typeWords, but ProcessChar tests this set first, so they always
    /// get the control-word color.
    /// </summary>
    static protected readonly string[] controlWords =
        new string[]
           { "abstract", "as", "base", "bool", "break", "byte", "case", "catch",
             "char"
           };

    static protected readonly string[] modifierWords =
        new string[]
           { "true", "false", "default", "null"
           };

    static protected readonly string[] typeWords =
        new string[]
           { "bool", "bit", "byte", "ubyte", "sbyte", "short", "ushort", "int",
             "uint", "long", "ulong", "decimal", "float", "double", "biguint",
             "bigtime", "bigcounter", "bigsize", "bigcount", "biginteger", "bigrange", 
             "bigcountsymboloffset", "bigpointerallocation", "biginterval"
           };

    /// <summary>
    /// Built once by the static constructor, so ProcessChar can test each finished word with a hash
    /// lookup instead of scanning an array.
    /// </summary>
    static protected HashSet<string> controlWordSet;
    static protected HashSet<string> modifierWordSet;
    static protected HashSet<string> typeWordSet;

    #endregion

    #region Static Methods

    static CSharpHighlighter()
    {
        controlWordSet = new HashSet<string>(controlWords);
        modifierWordSet = new HashSet<string>(modifierWords);
        typeWordSet = new HashSet<string>(typeWords);
    }

    public CSharpHighlighter()
    {
    }

    /// <summary>
    /// Tracks string, char and line comment state for the next character.
    /// Line breaks and the null character reset all state.
    /// </summary>
    protected static void ProcessCharacter(char c, ref int slashCount, ref int stringCount, ref int charCount,
        ref bool atSign, ref bool escapeNext, ref bool lineCommentFound)
    {
        // Only the per-line path resets here. IsBalanced calls ScanCharacter directly, so a string
        // left open there carries across line breaks.
        if (c == '\r' || c == '\n' || c == '\0')
        {
            slashCount = 0;
            stringCount = 0;
            charCount = 0;
            atSign = false;
            escapeNext = false;
            lineCommentFound = false;
            return;
        }

        ScanCharacter(c, ref slashCount, ref stringCount, ref charCount,
            ref atSign, ref escapeNext, ref lineCommentFound);
    }

    protected static void ScanCharacter(char c, ref int slashCount, ref int stringCount, ref int charCount,
        ref bool atSign, ref bool escapeNext, ref bool lineCommentFound)
    {
        // Nothing changes once a line comment has started
        if (lineCommentFound) { return; }

        // The counts work as parities: an odd stringCount or charCount means the scan is inside a
        // string or char literal, and each opening or closing quote adds one. Characters other
        // than the five handled below fall through to the resets at the end.
        switch (c)
        {
            case '"':    // Double quotation
                if (charCount % 2 == 0)
                {
                    // A quote inside a char literal is ignored, and inside a string it closes the
                    // string unless escaped. Example "a\"b": the backslash sets escapeNext, so the
                    // middle quote leaves stringCount at 1 and only the last quote brings it to 2.
                    // In @"a""b" the doubled quote closes and reopens, so the parity stays odd.
                    if (stringCount % 2 == 0 || (stringCount % 2 == 1 && !escapeNext))
                    {
                        stringCount++;
                    }
                }
                escapeNext = false;
                return;
            case '\'':   // Single quotation
                // In the char literal '\'' the backslash sets escapeNext, so the middle apostrophe
                // is not counted and the two outer ones bring charCount to 2. Apostrophes inside a
                // string are ignored.
                if (stringCount % 2 == 0 && !escapeNext)
                {
                    charCount++;
                    atSign = false;
                }
                escapeNext = false;
                return;
            case '/':    // Forward Slash
                if (stringCount % 2 == 0 && charCount % 2 == 0)
                {
                    // Only slashes outside literals are counted. An ordinary character between two
                    // slashes resets the count through the end of the method, so "/ /" never
                    // reaches 2.
                    slashCount++;
                }
                if (slashCount == 2)
                {
                    lineCommentFound = true;
                    return;
                }
                if (stringCount % 2 == 0)
                {
                    atSign = false;
                }
                escapeNext = false;
                return;
            case '@':    // AT symbol
                if (stringCount % 2 == 0)
                {
                    atSign = true;
                }
                escapeNext = false;
                return;
            case '\\':   // Escape character
                if (stringCount % 2 == 0)
                {
                    atSign = false;
                }
                // Verbatim strings do not escape
                if ((stringCount % 2 == 1 && !atSign) || charCount % 2 == 1)
                {
                    // Toggling rather than setting makes a doubled backslash cancel out: in "\\"
                    // the second backslash clears escapeNext, so the closing quote still ends the
                    // string.
                    escapeNext = !escapeNext;
                }
                return;
        }

        // Outside literals any ordinary character cancels a pending @, so the flag survives only
        // when a quote follows the @ directly.
        if (charCount % 2 == 0 && stringCount % 2 == 0)
        {
            atSign = false;
        }
        escapeNext = false;
        slashCount = 0;
    }

    #endregion

    #region Overrides of SyntaxHighlighterBase

    protected override int StateCount
    {
        get { return 4; }
    }

    protected override string SeparatorCharacters
    {
        get { return " \t"; }
    }

    protected override char[] OpeningBrackets
    {
        get { return openingBrackets; }
    }

    protected override char[] ClosingBrackets
    {
        get { return closingBrackets; }
    }

    protected override string[] BlockCommentStarts
    {
        get { return blockCommentStarts; }
    }

    protected override string[] BlockCommentEnds
    {
        get { return blockCommentEnds; }
    }

    protected override SyntaxHighlighter2.HighlighterState CreateState(HighlightingTextBox textBox)
    {
        return new HighlightState(textBox);
    }

    /// <summary>
    /// Scans the first length characters with no line-break resets and returns false as soon as a
    /// // comment begins outside literals. Otherwise the text counts as balanced when both parities
    /// are even: 'a' gives charCount 2 and returns true, while "x leaves stringCount at 1 and
    /// returns false.
    /// </summary>
    protected override bool IsBalanced(string source, int length, int offset, bool forceCurrentContextAllow)
    {
        int slashCount = 0;
        int stringCount = 0;
        int charCount = 0;
        bool atSign = false;
        bool escapeNext = false;
        bool lineCommentFound = false;

        for (int i = 0; i < length; i++)
        {
            ScanCharacter(source[i], ref slashCount, ref stringCount, ref charCount,
            ref atSign, ref escapeNext, ref lineCommentFound);

            if (lineCommentFound)
            {
                return false;
            }
        }

        return stringCount % 2 == 0 && charCount % 2 == 0;
    }

    /// <summary>
    /// Colors the given span in the comment color.
    /// </summary>
    protected override void HighlightRange(HighlightingTextBox textBox, SyntaxHighlighterBase.HighlightSpan span)
    {
        // Passing uint.MaxValue as the background makes SetSelFormat use the text box's own back
        // color. The foreground is the same value ProcessChar passes when a line comment ends.
        textBox.Select(span.Start, span.Length);
        textBox.SetSelFormat(0x00209F20, false, false, uint.MaxValue);
        textBox.CharsFormatted(true, span.Start, span.Start + span.Length);
    }

    private static bool IsWordChar(char c)
    {
        // '#' counts as a word character, so a directive such as #region is gathered whole and
        // recognised by its first character.
        return char.IsLetterOrDigit(c) || c == '_' || c == '#';
    }

    /// <summary>
    /// Analyses one character and colors the text before it as needed.
    /// </summary>
    protected override void ProcessChar(TokenizerBase.TokenState stateBase, int start)
    {
        byte b = (byte)start;
        HighlightState analysis = (HighlightState)stateBase;
        try
        {
            // These snapshots are taken before the character is scanned. Each difference from the
            // values after the scan marks the start or end of a string, char literal or line
            // comment.
            bool prevComment = analysis.LineCommentFound;
            bool prevString = (analysis.StringCount % 2) == 1;
            bool prevChar = (analysis.CharCount % 2) == 1;
            bool prevAt = analysis.CurrentAtSign;

            // LineComment is passed as slashCount, so it holds the number of adjacent slashes, not
            // a comment flag.
            ProcessCharacter((char)start, 
                ref analysis.LineComment, 
                ref analysis.StringCount, 
                ref analysis.CharCount, 
                ref analysis.CurrentAtSign,
                ref analysis.Escape, 
                ref analysis.LineCommentFound);

            bool isString = (analysis.StringCount % 2) == 1;
            bool isChar = (analysis.CharCount % 2) == 1;

            if (!prevComment)
            {
                // LineCommentFound turns true only on the second slash, and the token start is
                // given an offset of -1 at that point.
                if (analysis.LineCommentFound)
                {
                    SetTokenStart(analysis, -1);
                }
            }
            if (prevComment)
            {
                // ProcessCharacter clears LineCommentFound only on \r, \n or \0, so a line comment
                // is colored when its line ends.
                if (!analysis.LineCommentFound)
                {
                    ScanTokenRange(analysis, 0x00209F20, false, false, 0, 0);
                }
            }

            // Entering a string or char resets the token start, leaving one colors it

            if (!prevString && isString)
            {
                ResetTokenStart(analysis);
            }
            if (prevString && !isString)
            {
                // prevAt is still true when a verbatim string closes, because neither the quotes
                // nor the characters inside the string clear the @ flag. In that case -1 is passed
                // instead of 0.
                ScanTokenRange(analysis, 0x002020A0, false, false, 0, prevAt ? -1 : 0);
            }

            if (!prevChar && isChar)
            {
                ResetTokenStart(analysis);
            }
            if (prevChar && !isChar)
            {
                ScanTokenRange(analysis, 0x004040FF, false, false, 0, 0);
            }

            if (!analysis.LineCommentFound && !isChar && !isString)
            {
                // First see if were in a word
                if (analysis.InWord)
                {
                    // Numbers may continue with a decimal point, like 10.12f
                    if (Conversions.IsNumeric(analysis.CurrentWord.Substring(0, 1)) && b == (byte)'.')
                    {
                        // Keep appending until the end is found...
                        analysis.CurrentWord += (char)b;
                        // Returning skips classification, so 10.12 stays one word. A '.' after a
                        // word that starts with a letter ends the word instead.
                        return;
                    }
                    else if (!IsWordChar((char)start))
                    {
                        // Highlight the characters before EXCLUDING the current character
                        if (analysis.CurrentWord.StartsWith("#"))
                        {
                            // Preprocessor directive, like #region
                            ScanTokenRange(analysis, 0x005F7030, false, false, -1, 0);
                        }
                        else if (Conversions.IsNumeric(analysis.CurrentWord))
                        {
                            ScanTokenRange(analysis, 0x005F7030, false, false, -1, 0);
                        }
                        else if (controlWordSet.Contains(analysis.CurrentWord))
                        {
                            ScanTokenRange(analysis, 0x00C00000, false, false, -1, 0);
                        }
                        else if (typeWordSet.Contains(analysis.CurrentWord))
                        {
                            ScanTokenRange(analysis, 0x006060A0, false, false, -1, 0);
                        }
                        else if (modifierWordSet.Contains(analysis.CurrentWord))
                        {
                            ScanTokenRange(analysis, 0x006000D0, false, false, -1, 0);
                        }
                        else if (!analysis.CurrentWord.Contains("[") && !_provider.IsValidIdentifier(analysis.CurrentWord))
                        {
                            // Reached by words outside all three sets that the C# provider rejects
                            // as identifiers, such as for or class; these get the control-word
                            // value. Ordinary identifiers reach the else branch and stay
                            // uncolored.
                            ScanTokenRange(analysis, 0x00C00000, false, false, -1, 0);
                        }
                        else
                        {
                            ResetTokenStart(analysis);
                        }
                        
                        // Reset word and flag 
                        // in case 2 identifiers appear side-by-side with nothing in between but punctuation
                        analysis.CurrentWord = string.Empty;
                        // Execution then continues to the bracket test, so a '}' that ends a word
                        // is still handled as a bracket.
                        analysis.InWord = false;
                    }
                    else
                    {
                        // Still in a word, so add this char to buffer and go through again...
                        analysis.CurrentWord += (char)b;
                        return;
                    }
                }
                else
                {
                    if (IsWordChar((char)start)) // If first delim matches
                    {
                        ResetTokenStart(analysis);
                        analysis.InWord = true;
                        // A new word starts with this character. The returns in the word branches
                        // keep word characters away from the bracket test.
                        analysis.CurrentWord = ((char)b).ToString();
                        return;
                    }
                }
                // Only closingBrackets[0], '}', is tested, because the string searched holds that
                // one character.
                if (closingBrackets[0].ToString().IndexOf((char)start) != -1)
                {
                    ResetTokenStart(analysis);
                    ScanTokenBasic(analysis, 0x00808080);
                    return;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    #endregion

    #region Analysis Class

    /// <summary>
    /// Per-line state of the analysis.
    /// </summary>
    sealed protected class HighlightState : SyntaxLineProcessor.SyntaxLineState
    {
        #region Fields

        /// <summary>
        /// The first six fields are the ref arguments of ProcessCharacter, in order, and persist
        /// between ProcessChar calls.
        /// </summary>
        public int LineComment;
        public int StringCount;
        public int CharCount;
        public bool CurrentAtSign;
        public bool Escape;
        public bool LineCommentFound;
        public int StringCharStart;
        public bool InWord;
        public string CurrentWord;

        #endregion

        #region Constructors

        public HighlightState(HighlightingTextBox control)
            : base(control)
        {
        }

        #endregion

        #region Overrides

        public override void Reset()
        {
            base.Reset();

            this.LineComment = 0;
            this.StringCount = 0;
            this.CharCount = 0;
            this.CurrentAtSign = false;
            this.Escape = false;
            this.LineCommentFound = false;
            this.StringCharStart = 0;
            this.InWord = false;
            this.CurrentWord = string.Empty;
        }

        #endregion
    }

    #endregion

    #region Language Detector

    public sealed class CSharpLanguageDetector : SyntaxDescriptor
    {
        #region Constructor

        public CSharpLanguageDetector()
        { }

        #endregion

        #region SyntaxDescriptor Members

        /// <summary>
        /// Example: text with 6 semicolons and 4 opening braces scores (6 + 4) / 2 = 5. Dividing by
        /// 2d keeps the half when the total is odd.
        /// </summary>
        public double Score(string source)
        {
            return (SyntaxHighlighter2.CountOccurrances(source, ";", true) + 
                SyntaxHighlighter2.CountOccurrances(source, "{", true)) / 2d;
        }

        public string Name
        {
            get { return "C#"; }
        }

        public Type SHType
        {
            get { return typeof(CSharpHighlighter); }
        }

        #endregion
    }

    #endregion
}
