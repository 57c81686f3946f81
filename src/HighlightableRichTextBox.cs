/*
 * Finds every occurrence of a string in a rich text box and paints the matches light blue.
 * HighlightSearch clears earlier highlights, gets ascending offsets from SearchFor and colours
 * each one. It stores the offsets and length in MatchPositions and MatchLength so
 * UnhighlightSearch can later repaint those spans transparent. Assigning Text or Rtf forgets the
 * stored matches without repainting. Each pass is wrapped in
 * BeginFormattingUpdate/EndFormattingUpdate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

public class HighlightableRichTextBox : LineAwareRichTextBox {
    protected List<int> MatchPositions;
    protected int MatchLength;

    public HighlightableRichTextBox() {
    }

    /// <summary>
    /// Returns the start offset of every match, in ascending order. The search resumes one
    /// character past each hit, so overlapping matches are all reported. An empty string finds
    /// nothing, as the framework's Find answers it (Mono's Find throws on it).
    /// </summary>
    public List<int> SearchFor(string str, RichTextBoxFinds options) {
        BeginFormattingUpdate();

        try {
            List<int> matches = new List<int>();
            int pos = 0;

            while (str.Length > 0 && (pos = this.Find(str, pos, RichTextBoxFinds.NoHighlight | options)) != -1) {
                this.Select(pos, str.Length);
                // A hit is recorded only when the selected span has exactly the searched length.
                if (this.SelectedText.Length == str.Length)
                    matches.Add(pos);
                // Resuming at pos + 1 rather than pos + str.Length: searching "aa" in "aaa" finds
                // 0, resumes at 1 and finds 1, then finds nothing from 2.
                pos++;
            }

            return matches;
        } finally {
            EndFormattingUpdate();
        }
    }

    public List<int> HighlightSearch(string str, RichTextBoxFinds options, out int first, out int length) {
        int first_match = -1;
        BeginFormattingUpdate();
        try {
            // Runs first so spans from an earlier search are repainted before MatchPositions is
            // overwritten.
            UnhighlightSearch();


            this.MatchPositions = SearchFor(str, options);
            this.MatchLength = str.Length;

            foreach (int match in MatchPositions) {
                if (first_match == -1)
                    first_match = match;

                this.Select(match, MatchLength);
                SelectionBackColor = Color.LightBlue;
            }

            return MatchPositions;
        } finally {
            EndFormattingUpdate();
            // The out values are set in finally, so they are assigned even when an exception
            // propagates; first is the lowest offset because SearchFor returns them in ascending
            // order, and no match gives first = -1 and length 0.
            if (first_match != -1) {
                first = first_match;
                length = str.Length;
            } else {
                first = -1;
                length = 0;
            }
        }
    }

    public void UnhighlightSearch() {
        if (MatchPositions != null) {
            BeginFormattingUpdate();
            try {
                foreach (int match in MatchPositions) {
                    this.Select(match, MatchLength);
                    SelectionBackColor = Color.Transparent;
                }

                ClearHighlightSearch();
            } finally {
                EndFormattingUpdate();
            }
        }
    }

    public void ClearHighlightSearch() {
        this.MatchPositions = null;
        this.MatchLength = 0;
    }

    new public string Rtf {
        get {
            return base.Rtf;
        }
        set {
            // Offsets stored for the old content would not fit the new one, so they are dropped
            // before the base property is set.
            ClearHighlightSearch();
            base.Rtf = value;
        }
    }

    new public string Text {
        get {
            return base.Text;
        }
        set {
            ClearHighlightSearch();
            base.Text = value;
        }
    }
}
