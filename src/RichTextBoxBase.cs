using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

/// <summary>
/// Rich text box of the help viewer: turns the matches of a pattern into links and hidden text,
/// cuts marked sections out of the text and scrolls a line or character to the top.
/// </summary>
public class RichTextBoxBase : HighlightableRichTextBox {

    public RichTextBoxBase() {
    }

    /// <summary>
    /// Finds every match of the pattern in the whole text; the listed groups of each match are
    /// hidden and the listed groups are made links (a group that did not take part is skipped).
    /// </summary>
    public IEnumerable<Match> MakeLinks(Regex regex, int[] hiddenGroups, int[] linkGroups) {
        List<Match> matches = new List<Match>();
        foreach (Match match in regex.Matches(Text)) {
            foreach (int group in linkGroups)
                if (match.Groups[group].Success) {
                    Select(match.Groups[group].Index, match.Groups[group].Length);
                    SelectionLinked = true;
                }
            foreach (int group in hiddenGroups)
                if (match.Groups[group].Success) {
                    Select(match.Groups[group].Index, match.Groups[group].Length);
                    SelectionHidden = true;
                }
            matches.Add(match);
        }
        return matches;
    }

    /// <summary>
    /// The RTF of the section from the first start marker to the next end marker, with or without
    /// the markers; empty when either marker is missing.
    /// </summary>
    public string GetRTF(string startMarker, string endMarker, bool includeMarkers) {
        return SelectSection(startMarker, endMarker, includeMarkers) ? SelectedRtf : string.Empty;
    }

    /// <summary>
    /// The plain text of the same section as GetRTF.
    /// </summary>
    public string GetText(string startMarker, string endMarker, bool includeMarkers) {
        return SelectSection(startMarker, endMarker, includeMarkers) ? SelectedText : string.Empty;
    }

    private bool SelectSection(string startMarker, string endMarker, bool includeMarkers) {
        string text = Text;
        int start = text.IndexOf(startMarker);
        if (start == -1)
            return false;
        int end = text.IndexOf(endMarker, start + startMarker.Length);
        if (end == -1)
            return false;
        if (includeMarkers)
            end += endMarker.Length;
        else
            start += startMarker.Length;
        Select(start, end - start);
        return true;
    }

    public bool SelectionHidden {
        get { return (GetSelectionFlags() & LinkVisibility.Hidden) != 0; }
        set { SetSelectionFlags(TopicVisibility.Hidden, value ? LinkVisibility.Hidden : LinkVisibility.None); }
    }

    public bool SelectionLinked {
        get { return (GetSelectionFlags() & LinkVisibility.Link) != 0; }
        set { SetSelectionFlags(TopicVisibility.Link, value ? LinkVisibility.Link : LinkVisibility.None); }
    }

    public new int GetFirstVisibleCharIndex() {
        return base.GetFirstVisibleCharIndex();
    }

    /// <summary>
    /// Scrolls the given line to the top of the box; a negative value is the negated index of a
    /// character whose line goes to the top. Without keepSelection the caret moves to that line.
    /// </summary>
    public void SetFirstVisible(int lineOrCharIndex, bool keepSelection) {
        int line = lineOrCharIndex < 0 ? GetLineFromCharIndex(-lineOrCharIndex) : lineOrCharIndex;
        int first = GetFirstCharIndexFromLine(line);
        if (first == -1)
            return;
        Point scroll = ScrollPos;
        ScrollPos = new Point(scroll.X, scroll.Y + GetPositionFromCharIndex(first).Y - GetPositionFromCharIndex(GetFirstVisibleCharIndex()).Y);
        if (!keepSelection)
            Select(first, 0);
    }
}
