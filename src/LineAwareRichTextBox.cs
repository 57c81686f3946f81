using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WiiMouseUtils;
using System.Text;
using System.Reflection;

/// <summary>
/// RichTextBox with line helpers, scroll position handling, nested repaint suppression
/// and an event raised after each paint.
/// </summary>
public class LineAwareRichTextBox : RichTextBox
{
	#region Fields

	private const uint EM_GETCHARFORMAT = 1082;
	private const uint EM_SETCHARFORMAT = 1092;
	private const uint SCF_SELECTION = 1;

	private IContainer components;
	protected int lockDepth;
	protected bool suppressRepaint;
	private bool _caretOutsideSelection;
	private int _savedSelStart;
	private int _savedSelLength;
	private double _lastZoomMultiplier = 1d;
	private int _formattingDepth;
	private Point _scrollPosCache = default(Point);

	#endregion

	#region Constructor

	public LineAwareRichTextBox()
	{
		InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new Container();
	}

	#endregion

	#region Events

	/// <summary>
	/// Raised after the control has painted itself.
	/// </summary>
	public event PaintEventHandler PaintOver;

	protected virtual void OnPaintOver(PaintEventArgs e)
	{
		if (PaintOver != null)
		{
			PaintOver(this, e);
		}
	}

	#endregion

	#region Protected Helpers

	/// <summary>
	/// Compares the mouse position, not the caret, with the selection: it returns false only when
	/// there is a selection and the point one pixel right and below the mouse falls at or before
	/// its start.
	/// </summary>
	protected bool IsCaretOutsideSelection()
	{
		NativeMethods2.PointStruct cursor;
		NativeMethods2.GetCursorPos(out cursor);
		cursor.horz = cursor.horz + 1;
		cursor.vert = cursor.vert + 1;
		int index = GetCharIndexFromPosition(PointToClient(new Point(cursor.horz, cursor.vert)));
		int start, length;
		GetSel(out start, out length);
		if (length > 0 && index <= start)
		{
			return false;
		}
		return true;
	}

	protected uint SwapColorBytes(uint color)
	{
		// Swaps the red and blue bytes of a 0x00BBGGRR / 0x00RRGGBB value and keeps green and the
		// top byte; for example 0x00112233 becomes 0x00332211.
		return color & 0xFF00FF00u | color << 16 & 0x00FF0000u | color >> 16 & 0x000000FFu;
	}

	/// <summary>
	/// Returns the index one before the line's first character, which is the preceding line break
	/// for every line but the first; line 0 and a missing line both give 0.
	/// </summary>
	protected int GetLineStartIndex(int line)
	{
		int index = GetFirstCharIndexFromLine(line) - 1;
		if (index < 0)
		{
			index = 0;
		}
		return index;
	}

	protected int GetLineLength(int line)
	{
		return NativeMethods2.SendMessage(this.Handle, NativeMethods2.WindowMessage.EM_LINELENGTH, GetFirstCharIndexFromLine(line), 0);
	}

	protected int GetLineEndIndex(int line)
	{
		// GetFirstCharIndexFromLine gives -1 past the last line, so the last line ends at the text
		// length.
		int next = GetFirstCharIndexFromLine(line + 1);
		if (next == -1)
		{
			return TextLength;
		}
		return next - 1;
	}

	protected int GetFirstVisibleLine()
	{
		return NativeMethods2.SendMessage(this.Handle, NativeMethods2.WindowMessage.EM_GETFIRSTVISIBLELINE, 0, 0);
	}

	protected Rectangle GetFormattingRect()
	{
		NativeMethods2.NativeRect rect = default(NativeMethods2.NativeRect);
		NativeMethods2.SendMessage(this.Handle, NativeMethods2.WindowMessage.EM_GETRECT, 0, ref rect);
		return (Rectangle)rect;
	}

	/// <summary>
	/// Nested begin/end pairs: only the outermost begin saves selection, scroll position and caret
	/// side and locks drawing, and only the matching outermost end restores them. The count drops
	/// before the check on end and rises after it on begin, so both see zero at the outer level.
	/// </summary>
	protected void ToggleFormattingLock(bool enable)
	{
		if (!enable)
		{
			_formattingDepth--;
		}
		if (_formattingDepth == 0)
		{
			if (enable)
			{
				GetSel(out _savedSelStart, out _savedSelLength);
				_scrollPosCache = ScrollPos;
				_caretOutsideSelection = IsCaretOutsideSelection();
				LockWindow();
			}
			else
			{
				if (_caretOutsideSelection)
				{
					Select(_savedSelStart, _savedSelLength);
				}
				else
				{
					// A negative length puts the caret back at the start of the selection, the
					// side it was on before.
					Select(_savedSelStart + _savedSelLength, -_savedSelLength);
				}
				// With no selection, the insertion format is reset to the control's own colors and
				// plain style so new typing does not inherit a highlight color.
				if (_savedSelLength == 0)
				{
					SetSelFormat(uint.MaxValue, false, false, uint.MaxValue);
				}
				ScrollPos = _scrollPosCache;
				UnlockWindow();
			}
		}
		if (enable)
		{
			_formattingDepth++;
		}
	}

	protected int GetLastVisibleLine()
	{
		Rectangle rect = GetFormattingRect();
		rect.X += 1;
		rect.Width -= 1;
		rect.Height -= 2;
		// Shrinking the rectangle keeps the probe point inside the formatting area, so the
		// bottom-left corner maps to a character on the last visible line.
		int index = GetCharIndexFromPosition(new Point(rect.Left, rect.Bottom));
		return GetLineFromCharIndex(index);
	}

	protected int GetFirstVisibleCharIndex()
	{
		return GetFirstCharIndexFromLine(GetFirstVisibleLine());
	}

	protected int GetLastLineNumber()
	{
		// With empty text this asks for index -1.
		return GetLineFromCharIndex(TextLength - 1);
	}

	/// <summary>
	/// While drawing is locked, background, frame and client painting are all dropped; otherwise
	/// PaintOver is raised after the base paint so handlers draw on top.
	/// </summary>
	protected override void WndProc(ref Message m)
	{
		NativeMethods2.WindowMessage msg = (NativeMethods2.WindowMessage)m.Msg;
		bool callBase = true;
		switch (msg)
		{
			case NativeMethods2.WindowMessage.WM_ERASEBKGND:
				if (suppressRepaint)
				{
					callBase = false;
				}
				break;
			case NativeMethods2.WindowMessage.WM_NCPAINT:
				if (suppressRepaint)
				{
					callBase = false;
				}
				break;
			case NativeMethods2.WindowMessage.WM_PAINT:
				if (suppressRepaint)
				{
					callBase = false;
				}
				break;
		}
		if (callBase)
		{
			base.WndProc(ref m);
			if (msg == NativeMethods2.WindowMessage.WM_PAINT)
			{
				using (Graphics graphics = CreateGraphics())
				{
					OnPaintOver(new PaintEventArgs(graphics, ClientRectangle));
				}
			}
		}
	}

	#endregion

	#region Properties

	/// <summary>
	/// Current line text (not unicode)
	/// </summary>
	public string CurrentLineText
	{
		get
		{
			return GetLineText(GetLineFromCharIndex(SelectionStart));
		}
	}

	public new int SelectionLength
	{
		get
		{
			return base.SelectionLength;
		}
		set
		{
			// Out-of-range values are ignored instead of thrown.
			try
			{
				base.SelectionLength = value;
			}
			catch
			{
			}
		}
	}

	public new int SelectionStart
	{
		get
		{
			return base.SelectionStart;
		}
		set
		{
			try
			{
				base.SelectionStart = value;
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Gets or sets the position of the scroll within the text.
	/// </summary>
    public Point ScrollPos
    {
        get
        {
            NativeMethods2.PointStruct point = default(NativeMethods2.PointStruct);
            NativeMethods2.SendMessage(this.Handle, NativeMethods2.WindowMessage.EM_GETSCROLLPOS, 0, ref point);
            return new Point(point.horz, point.vert);
        }
        set
        {
            NativeMethods2.PointStruct point = (NativeMethods2.PointStruct)value;
            if (point.vert < 0)
            {
                point.vert = 0;
            }
            if (point.horz < 0)
            {
                point.horz = 0;
            }
            NativeMethods2.PointStruct point2 = (NativeMethods2.PointStruct)value;
            // Starts from the offset scaled by the last ratio found, so a zoomed control usually
            // lands in one try.
            point2.vert = (int) (point.vert * _lastZoomMultiplier);
            NativeMethods2.PointStruct lParam = (NativeMethods2.PointStruct)value;
            NativeMethods2.SendMessage(this.Handle, NativeMethods2.WindowMessage.EM_SETSCROLLPOS, 0, ref point2);
            NativeMethods2.SendMessage(this.Handle, NativeMethods2.WindowMessage.EM_GETSCROLLPOS, 0, ref lParam);
            int num = 0;
            int num2 = 100;
            // The first set can miss the target, so this halves the remaining gap each round and
            // gives up after 100 tries; the extra 1 makes sure a gap of 1 still moves.
            while (lParam.vert != point.vert)
            {
                if (lParam.vert > point.vert)
                {
					// Subtract the difference
                    point2.vert = point2.vert - ((lParam.vert - point.vert) / 2 + 1);
                }
                else if (lParam.vert < point.vert)
                {
					// Add more because I've seen it rarely go over the max easily in one iteration
                    point2.vert = point2.vert + ((point.vert - lParam.vert) / 2 + 1);
                }
                NativeMethods2.SendMessage(this.Handle, NativeMethods2.WindowMessage.EM_SETSCROLLPOS, 0, ref point2);
                NativeMethods2.SendMessage(this.Handle, NativeMethods2.WindowMessage.EM_GETSCROLLPOS, 0, ref lParam);
                num++;
                if (((num >= num2) || (lParam.vert == point.vert)))
                {
                    // Remembers how far the requested offset had to be scaled to land on the
                    // wanted position, so the next set starts from that ratio; for example asking
                    // for 200 and needing 220 stores 1.1.
                    _lastZoomMultiplier = (((double) point2.vert )  / ((double)point.vert));
                    break;
                }
            }
        }
    }

	#endregion
	#region Methods

    public void SetSelectionFlags(TopicVisibility mask, LinkVisibility effects)
    {
		NativeMethods2.CHARFORMAT2 cf2 = NativeMethods2.CreateCharFormat((NativeMethods2.CharFormatMask)mask, (NativeMethods2.CharFormatEffects)effects);
        NativeMethods2.SendMessage(this.Handle, EM_SETCHARFORMAT, SCF_SELECTION, ref cf2);
    }

    public LinkVisibility GetSelectionFlags()
    {
        NativeMethods2.CHARFORMAT2 cf = NativeMethods2.CreateCharFormat(NativeMethods2.CharFormatMask.CFM_LINK | NativeMethods2.CharFormatMask.CFM_HIDDEN, 0);
		NativeMethods2.SendMessage(this.Handle, EM_GETCHARFORMAT, SCF_SELECTION, ref cf);

        return (LinkVisibility)cf.dwEffects;
    }

    /// <summary>
    /// For reflection control
    /// </summary>
    public void RecreateHandle()
    {
        base.RecreateHandle();
    }

    /// <summary>
    /// For reflection control
    /// </summary>
    /// <param name="stream"></param>
    public void SetRtfStream(System.IO.Stream stream)
    {
        // Calls the private RichTextBox.StreamIn through reflection; the 2 is passed as its format
        // flag. Where there is no StreamIn (Mono), the public LoadFile reads the RTF stream.
        MethodInfo m = typeof(RichTextBox).GetMethod("StreamIn", 
            BindingFlags.NonPublic | BindingFlags.Instance, 
            null, new Type[] { typeof(System.IO.Stream), typeof(int) }, null);

        if (m == null)
            LoadFile(stream, RichTextBoxStreamType.RichText);
        else
            m.Invoke(this, new object[] { stream, 2 });
    }

    /// <summary>
    /// Returns the current line and column
    /// </summary>
    public void GetInsertionPoint(out int outLine, out int outCol, out int outChar)
    {
        int curStart, curSelLength;
        GetSel(out curStart, out curSelLength);

        int cursorPos;

        if (!IsCaretOutsideSelection())
            // Selection is from right side
            cursorPos = curStart;
        else
            // Selection is from left side
            cursorPos = curStart + curSelLength;

        outLine = GetLineFromCharIndex(cursorPos);
        outChar = cursorPos - GetActualLineStart(outLine);
        outCol = CharToCol(outLine, outChar);
    }

    /// <summary>
    /// Gets the start index of the nth line, inclusive of the actual new line character.
    /// </summary>
    public int GetActualLineStart(int nLine)
    {
        // Get the offset of the new line char to include
        int prevLine = GetLineStartIndex(nLine);
        // Moves past the line break so the index is the line's first character; line 0 already
        // starts at 0.
        if (nLine != 0)
        {
            prevLine++; // Include it
        }
        return prevLine;
    }

    /// <summary>
    /// Easier to use Get Sel
    /// </summary>
    public void GetSel(out int start, out int end)
    {
        start = SelectionStart;
        end = SelectionLength;
    }

    public void ScrollToEnd(bool bPreSelection)
    {
        this.ScrollToLine(GetLastLineNumber(), bPreSelection);
    }

    public void ScrollToLine(int line, bool bPreSelection)
    {
        BeginFormattingUpdate();

        // Do bounding
        int iLastLine = GetLastLineNumber();
        if (line > iLastLine)
        {
            line = iLastLine;
        }

        if (line < 0)
        {
            line = 0;
        }

        // Get the character index targeted
        int pos = GetFirstCharIndexFromLine(line);

        // Save previous selection
        int preStart = 0, presel = 0;

        if (bPreSelection)
        {
            // Check preselect arg
            GetSel(out preStart, out presel);
        }

        // Put the cursor at that position without the selection
        Select(pos, 0);

        _scrollPosCache = ScrollPos;

        EndFormattingUpdate();
    }

    #region GOTO

    public void Goto(int iLine, int nColOffset)
    {
        int iLastLine = GetLastLineNumber();
        if (iLine < 0)
        {
            iLine = 0;
        }
        if (iLine > iLastLine)
        {
            iLine = iLastLine;
        }

        int linestart = GetLineStartIndex(iLine);
        if (linestart != -1)
        {
            if (nColOffset > GetLineLength(iLine))
            {
                nColOffset = GetLineLength(iLine);
            }

            // The +1 skips the line break that GetLineStartIndex points at; line 0 has none.
            Select(linestart + nColOffset + (iLine != 0 ? 1 : 0), 0);
            ScrollToCaret(); // Ensure
        }
    }

    #endregion

    /// <summary>
    /// Easier to use overload
    /// </summary>
    public new void Select(int start, int end)
	{
		base.Select(start, end);
	}

	/// <summary>
	/// Suspends updates to the control using a multi-recursion lock.
	/// Make sure to call UnlockWindow to end it!
	/// </summary>
	public void LockWindow()
	{
        // Only the outermost lock stops drawing and only the matching unlock restarts it; extra
        // unlocks are clamped at 0 so a later lock still works.
        if (lockDepth == 0)
        {
            suppressRepaint = true;
            if (Visible)
            {
                NativeMethods2.SendMessage(Handle, NativeMethods2.WindowMessage.WM_SETREDRAW, 0, 0);
            }
        }
        lockDepth++;
	}

	/// <summary>
	/// Resumes updates to the control using a recursion lock (begin/end)
	/// </summary>
	public void UnlockWindow()
	{
        lockDepth--;
        if (lockDepth == 0)
        {
            suppressRepaint = false;
            if (Visible)
            {
                NativeMethods2.SendMessage(Handle, NativeMethods2.WindowMessage.WM_SETREDRAW, 1, 0);
                Invalidate();
            }
        }
        if (lockDepth < 0)
        {
            lockDepth = 0;
        }
	}

	/// <summary>
	/// Saves selection and scroll position and suspends drawing until EndFormattingUpdate
	/// </summary>
	public void BeginFormattingUpdate()
	{
		ToggleFormattingLock(true);
	}

	/// <summary>
	/// Restores selection and scroll position and resumes drawing
	/// </summary>
	public void EndFormattingUpdate()
	{
		ToggleFormattingLock(false);
	}

	/// <summary>
	/// Selects the whole lines for the background selection, mainly used for syntax highlighting
	/// </summary>
	public void ExpandSelectionToWholeLines()
	{
		int start, end;
		GetLinesSelected(out start, out end);
		start = GetLineStartIndex(start);

		// Include the new line character...
		if (start > 0)
		{
			start++;
		}

		// There's no EOF character property, so you have to find out where the end of the last line is
		// and if it's selected, then get the very last character in the text...
		end = GetLineEndIndex(end);

		Select(start, end - start);
	}

	/// <summary>
	/// Determines if you have selected over more than one line
	/// </summary>
	/// <returns>true if the selection spans more than one line</returns>
	public bool GetLinesSelected(out int sLine, out int eLine)
	{
		int s, l;
		GetSel(out s, out l);
		sLine = GetLineFromCharIndex(s);
		// Uses the last selected character, so a selection ending right after a line break does
		// not count the next line; with an empty selection the end line can come before the start
		// line.
		eLine = GetLineFromCharIndex(s + l - 1);
		return eLine - sLine > 0;
    }

    public void SetTabSpacing(int width)
    {
        AcceptsTab = true;
        int ew = GetTabWidthForSpaces(width);
        // Sets 32 evenly spaced stops; for width 4 and 7-pixel spaces the stops are at 28, 56, 84
        // and so on.
        int[] tabs = new int[32];
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i] = ew * (i + 1); // 1st tab have width of n spaces; 2nd have additional n 
            // 3rd have additional n, etc...
        }

        BeginFormattingUpdate();
        try
        {
            // Tabs apply only to the selection, so everything is selected inside a formatting
            // update that puts the old selection back.
            SelectAll();
            SelectionTabs = tabs;
        }
        finally
        {
            EndFormattingUpdate();
        }
    }

    public int CharToCol(int nLine, int nChar)
    {
        int[] tabs = SelectionTabs;
        string sText = GetLineText(nLine);
        if (nChar > sText.Length)
        {
            nChar = sText.Length;
        }
        int nCol = 0;
        int nTabWidth = GetTabWidthForSpaces(1);
        int nTabIndex = 0;
        int nLast = 0;

        // Each tab adds the gap to the next stop measured in spaces; tabs past the last stop count
        // as one column.
        for (int i = 0; i < nChar; i++)
        {
            if (sText[i] == '\t')
            {
                if (nTabIndex < tabs.Length)
                {
                    nCol += (tabs[nTabIndex] - nLast) / nTabWidth;
                    nLast = tabs[nTabIndex];
                    nTabIndex++;
                }
                else
                {
                    nCol++;
                }
            }
            else
            {
                nCol++;
            }
        }

        return nCol;
    }

    public int GetTabWidthForSpaces(int spaces)
    {
        // Using the specified font, determine the width of the specified number of spaces.
        // We use this number to compute the tab stop locations.

        // Create a graphics object so we can call MeasureCharacterRanges
        int width;
        using (Graphics graphics = Graphics.FromHwnd(this.Handle))
        {
            RectangleF rect;
            StringFormat format = new StringFormat();
            format.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, spaces) });

            // Underscores are measured because a run of spaces can measure as zero width.
            Region[] regions = graphics.MeasureCharacterRanges(new String('_', spaces),
                this.Font, new RectangleF(0, 0, float.MaxValue, float.MaxValue), format);
            rect = regions[0].GetBounds(graphics);
            // Rounds up any width of at least one pixel so tab stops do not fall short.
            if (Math.Truncate(rect.Width) > 0) // round up if necessary...
                width = (int)rect.Width + 1;
            else
                width = (int)rect.Width;
        }

        return width;
    }

    /// <summary>
    /// Sets the foreground and background color and font flags for the current selection.
    /// uint.MaxValue selects the control's own color.
    /// </summary>
    public void SetSelFormat(uint fg_color, bool bold, bool italic, uint bg_color)
    {
        if(bg_color == uint.MaxValue)
            bg_color = (uint)ColorTranslator.ToWin32(this.BackColor);
        if (fg_color == uint.MaxValue)
            fg_color = (uint)ColorTranslator.ToWin32(this.ForeColor);

        FontStyle flags = FontStyle.Regular;
        if (bold)
        {
            flags |= FontStyle.Bold;
        }
        if (italic)
        {
            flags |= FontStyle.Italic;
        }
		
        base.SelectionColor = System.Drawing.ColorTranslator.FromWin32((int)fg_color);
        base.SelectionFont = new Font(Font, flags);
        base.SelectionBackColor = ColorTranslator.FromWin32((int)bg_color);
    }

	/// <summary>
	/// Gets the specified range of characters.
	/// </summary>
	/// <param name="start">The starting index.</param>
	/// <param name="end">The ending index.</param>
	/// <returns>The characters between index start and end.</returns>
	public String GetTextRange(int start, int end)
	{
		NativeMethods2.TEXTRANGE tr = new NativeMethods2.TEXTRANGE();
		// Room for the range plus the terminator in UTF-16, two bytes per character.
		int size = (end - start + 2) * 2;

		tr.chrg.cpMin = start;
		tr.chrg.cpMax = end;
		tr.lpstrText = Marshal.AllocHGlobal(size);

		int number = NativeMethods2.SendMessage(this.Handle,
            NativeMethods2.WindowMessage.EM_GETTEXTRANGE, 0, ref tr);

        string str;

		if (number > 0)
		{
			byte[] buffer = new byte[number * 2];
			Marshal.Copy(tr.lpstrText, buffer, 0, number * 2);
            str = Encoding.Unicode.GetString(buffer);
		}
        else
            str = String.Empty;

        // Freed after the copy on both paths, since the buffer comes from unmanaged memory.
        Marshal.FreeHGlobal(tr.lpstrText);
        return str;
	}

    public string GetEntireLine(int iLine)
    {
        string strLine = GetLineText(iLine); // Can't use char index from line for comparison against new line char...
        if (iLine == 0)
            return strLine;
        else
            return '\n' + strLine;
    }

    public void SetLineText(int nLine, string newLine)
    {
        int iStart = this.GetLineStartIndex(nLine);
        int iEnd = this.GetLineEndIndex(nLine);
        
        // The selection starts at the previous line break, so the break is put back in front of
        // every line but the first.
        if(nLine != 0)
            newLine = '\n' + newLine;
        
        this.Select(iStart, iEnd - iStart);
        SelectedText = newLine;
    }

    public int GetSelectionStartLineNumber()
    {
        return GetLineFromCharIndex(SelectionStart);
    }

    public string GetSelectionStartLineText()
    {
        return GetLineText(GetSelectionStartLineNumber());
    }

    public int GetLineEndCharIndex(int line)
    {
        return GetFirstCharIndexFromLine(line) + GetLineLength(line);
    }

    public int GetSelectionStartLineEndCharIndex()
    {
        return GetLineEndCharIndex(GetSelectionStartLineNumber());
    }

    /// <summary>
    /// Gets the requested line from the control.
    /// </summary>
    /// <param name="line">The line to select (zero based)</param>
    /// <returns>The requested line, excluding the break (\n).</returns>
    public string GetLineText(int line)
    {
         // Get the length for this line
        int lineLen = GetLineLength(line);

        // Double as unicode length
        int lineLen2 = lineLen * 2;
        IntPtr lpStr1 = Marshal.AllocHGlobal(Math.Max(lineLen2, 2));
        // EM_GETLINE reads the buffer size from its first word, so the length is written there
        // before the call; the buffer is at least two bytes so that word fits even for an empty
        // line.
        byte[] numArray1 = BitConverter.GetBytes((short)lineLen);

        // Store the size in the first two bytes as required by MSDN
		Marshal.Copy(numArray1, 0, lpStr1, 2);

        // Copy the line into the buffer
        NativeMethods2.SendMessage(this.Handle, NativeMethods2.WindowMessage.EM_GETLINE, line, lpStr1);

        byte[] data = new byte[lineLen2];
		Marshal.Copy(lpStr1, data, 0, lineLen2);

		string retstr = Encoding.Unicode.GetString(data);

		Marshal.FreeHGlobal(lpStr1);

		return retstr;
    }

    #endregion
}
