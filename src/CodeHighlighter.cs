using System;
using System.Collections.Generic;

sealed class CodeHighlighter : SyntaxHighlighterBase {
    protected static readonly char[] openingBrackets;
    protected static readonly char[] closingBrackets;
    protected static readonly string[] singleLineCommentTokens;
    protected static readonly string[] multiLineCommentTokens;
    protected static readonly string[] keywords;
    protected static readonly string[] typeKeywords;
    protected static readonly string[] literalKeywords;
    protected static HashSet<string> keywordSet;
    protected static HashSet<string> typeKeywordSet;
    protected static HashSet<string> literalKeywordSet;

    static CodeHighlighter() {
        openingBrackets = new char[] { '[', '(' };
        closingBrackets = new char[] { ']', ')' };
        singleLineCommentTokens = new string[] { StringDecoder.Decode(-1375321353) };
        multiLineCommentTokens = new string[] { StringDecoder.Decode(-1375321344) };
        keywords = new string[] {
            StringDecoder.Decode(-1375306467),
            StringDecoder.Decode(-1375321319),
            StringDecoder.Decode(-1375321383),
            StringDecoder.Decode(-1375321324),
            StringDecoder.Decode(-1375321297),
            StringDecoder.Decode(-1375321284),
            StringDecoder.Decode(-1375321386),
            StringDecoder.Decode(-1375321271),
            StringDecoder.Decode(-1375321275),
            StringDecoder.Decode(-1375321263),
            StringDecoder.Decode(-1375321237),
            StringDecoder.Decode(-1375321242),
            StringDecoder.Decode(-1375321230),
            StringDecoder.Decode(-1375321202),
            StringDecoder.Decode(-1375321189),
            StringDecoder.Decode(-1375321195),
            StringDecoder.Decode(-1375321183),
            StringDecoder.Decode(-1375306607),
            StringDecoder.Decode(-1375305792),
            StringDecoder.Decode(-1375321156),
            StringDecoder.Decode(-1375321163),
            StringDecoder.Decode(-1375321151),
            StringDecoder.Decode(-1375321123)
        };
        typeKeywords = new string[] {
            StringDecoder.Decode(-1375321110),
            StringDecoder.Decode(-1375321115),
            StringDecoder.Decode(-1375321089),
            StringDecoder.Decode(-1375322103),
            StringDecoder.Decode(-1375322109)
        };
        literalKeywords = new string[] {
            StringDecoder.Decode(-1375322095),
            StringDecoder.Decode(-1375322065),
            StringDecoder.Decode(-1375322054),
            StringDecoder.Decode(-1375322060),
            StringDecoder.Decode(-1375322034),
            StringDecoder.Decode(-1375322021),
            StringDecoder.Decode(-1375322008),
            StringDecoder.Decode(-1375322009),
            StringDecoder.Decode(-1375321995),
            StringDecoder.Decode(-1375321983),
            StringDecoder.Decode(-1375321955),
            StringDecoder.Decode(-1375321943),
            StringDecoder.Decode(-1375321947),
            StringDecoder.Decode(-1375321935),
            StringDecoder.Decode(-1375321905),
            StringDecoder.Decode(-1375321890),
            StringDecoder.Decode(-1375321879),
            StringDecoder.Decode(-1375312841),
            StringDecoder.Decode(-1375321859),
            StringDecoder.Decode(-1375321842),
            StringDecoder.Decode(-1375312015),
            StringDecoder.Decode(-1375321825),
            StringDecoder.Decode(-1375312813),
            StringDecoder.Decode(-1375321809),
            StringDecoder.Decode(-1375321802),
            StringDecoder.Decode(-1375321786),
            StringDecoder.Decode(-1375313890)
        };
        keywordSet = new HashSet<string>(keywords);
        typeKeywordSet = new HashSet<string>(typeKeywords);
        literalKeywordSet = new HashSet<string>(literalKeywords);
    }

    public CodeHighlighter() {
    }

    protected override char[] OpeningBrackets {
        get { return openingBrackets; }
    }

    protected override char[] ClosingBrackets {
        get { return closingBrackets; }
    }

    protected override int StateCount {
        get { return 4; }
    }

    protected override string SeparatorCharacters {
        get { return StringDecoder.Decode(-1375321776); }
    }

    protected override bool IsCaseInsensitive {
        get { return true; }
    }

    protected override string[] BlockCommentStarts {
        get { return singleLineCommentTokens; }
    }

    protected override string[] BlockCommentEnds {
        get { return multiLineCommentTokens; }
    }

    protected override SyntaxHighlighter2.HighlighterState CreateState(HighlightingTextBox textBox) {
        return new HighlighterState(textBox);
    }

    static bool IsWordCharacter(byte c) {
        return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_';
    }

    protected override void ProcessChar(TokenizerBase.TokenState tokenState, int value) {
        byte c = (byte)value;
        HighlighterState state = (HighlighterState)tokenState;
        try {
            if (state.InString) {
                if (c == state.InStringChar || c == 10 || c == 13 || c == 0) {
                    ScanTokenBasic(state, 2105504u);
                    state.InString = false;
                }
                return;
            }

            if (c == '/' && state.Comment < 2) {
                if (state.Comment == 0) {
                    ResetTokenStart(state);
                }
                state.Comment++;
                return;
            }

            if (state.Comment == 1) {
                state.Comment = 0;
            } else if (state.Comment > 1) {
                if (c == 0 || c == 13 || c == 10) {
                    ScanTokenRange(state, 2137888u, false, false, 0, 0);
                    state.Comment = 0;
                }
            }

            if (state.Comment < 2) {
                if (state.InWord) {
                    if (Conversions.IsNumeric(state.CurrentWord.Substring(0, 1)) && c == '.') {
                        state.CurrentWord = state.CurrentWord + (char)c;
                        return;
                    }
                    if (IsWordCharacter(c)) {
                        state.CurrentWord = state.CurrentWord + (char)c;
                        return;
                    }

                    if (Conversions.IsNumeric(state.CurrentWord)) {
                        ScanTokenRange(state, 6254640u, false, false, -1, 0);
                    } else if (keywordSet.Contains(state.CurrentWord.ToUpper())) {
                        ScanTokenRange(state, 12582912u, false, false, -1, 0);
                    } else if (literalKeywordSet.Contains(state.CurrentWord.ToUpper())) {
                        ScanTokenRange(state, 6316192u, true, false, -1, 0);
                    } else if (typeKeywordSet.Contains(state.CurrentWord.ToUpper())) {
                        ScanTokenRange(state, 6291664u, true, false, -1, 0);
                    } else {
                        ResetTokenStart(state);
                    }
                    state.CurrentWord = string.Empty;
                    state.InWord = false;
                }

                if (c == '\'' || c == '"') {
                    ResetTokenStart(state);
                    state.InString = true;
                    state.InStringChar = c;
                } else if (IsWordCharacter(c)) {
                    ResetTokenStart(state);
                    state.InWord = true;
                    state.CurrentWord = ((char)c).ToString();
                } else if (c == ':' || c == '=' || c == '+' || c == '-' || c == '(' || c == ')' || c == '[' || c == ']' || c == ',') {
                    ResetTokenStart(state);
                    ScanTokenBasic(state, 8421504u);
                }
            }
        } catch {
        }
    }

    protected override bool IsBalanced(string text, int position, int length, bool inComment) {
        int slashes = 0;
        int singleQuotes = 0;
        int doubleQuotes = 0;
        for (int i = 0; i < position; i++) {
            switch (text[i]) {
            case '"':
                if (singleQuotes % 2 == 0) {
                    doubleQuotes++;
                }
                continue;
            case '\'':
                if (doubleQuotes % 2 == 0) {
                    singleQuotes++;
                }
                continue;
            case '/':
                if (singleQuotes % 2 == 0) {
                    slashes++;
                }
                if (slashes == 2) {
                    return false;
                }
                continue;
            }
            slashes = 0;
        }
        return singleQuotes % 2 == 0;
    }

    protected override void HighlightRange(HighlightingTextBox textBox, SyntaxHighlighterBase.HighlightSpan span) {
        textBox.Select(span.Start, span.Length);
        textBox.SetSelFormat(2137888u, false, false, uint.MaxValue);
        textBox.CharsFormatted(true, span.Start, span.Start + span.Length);
    }

    public sealed class ScriptLanguageProfile : SyntaxDescriptor {
        public ScriptLanguageProfile() {
        }

        public double Score(string text) {
            text = text.Trim().ToUpper();
            return text.StartsWith(StringDecoder.Decode(-1375306467))
                || text.StartsWith(StringDecoder.Decode(-1375321383))
                || text.StartsWith(StringDecoder.Decode(-1375321386))
                || text.StartsWith(StringDecoder.Decode(-1375321374)) ? text.Length : 0;
        }

        public string Name {
            get { return StringDecoder.Decode(-1375321347); }
        }

        public Type SHType {
            get { return typeof(CodeHighlighter); }
        }
    }

    protected sealed class HighlighterState : SyntaxHighlighterBase.HighlightStateBase {
        public int Comment;
        public bool InString;
        public byte InStringChar;
        public bool InWord;
        public string CurrentWord;

        public HighlighterState(HighlightingTextBox textBox) : base(textBox) {
        }

        public override void Reset() {
            base.Reset();
            Comment = 0;
            InStringChar = 0;
            InString = false;
            InWord = false;
            CurrentWord = string.Empty;
        }
    }
}
