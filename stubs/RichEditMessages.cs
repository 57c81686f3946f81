// Stand-in for the RichEdit control's EM_* messages under Mono, whose RichTextBox is a managed
// TextBoxBase that does not process them: each message the rich-text boxes send is answered here
// from the managed RichTextBox (its text, lines, selection formatting and scroll bars).
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal static partial class WindowMessages
{
  private const int EM_GETRECT = 0x00B2;
  private const int EM_LINELENGTH = 0x00C1;
  private const int EM_GETLINE = 0x00C4;
  private const int EM_GETFIRSTVISIBLELINE = 0x00CE;
  private const int EM_GETCHARFORMAT = 0x043A;
  private const int EM_SETCHARFORMAT = 0x0444;
  private const int EM_GETTEXTRANGE = 0x044B;
  private const int EM_GETSCROLLPOS = 0x04DD;
  private const int EM_SETSCROLLPOS = 0x04DE;

  private const uint CFM_BOLD = 0x1;
  private const uint CFM_ITALIC = 0x2;
  private const uint CFM_COLOR = 0x40000000;
  private const uint CFM_BACKCOLOR = 0x04000000;
  private const uint CFE_AUTOCOLOR = 0x40000000;

  // CHARFORMAT2W field offsets.
  private const int CfMask = 4, CfEffects = 8, CfTextColor = 20, CfBackColor = 96;

  internal static bool TryRichEdit(Control c, int msg, IntPtr wParam, IntPtr lParam, out IntPtr result)
  {
    result = IntPtr.Zero;
    RichTextBox box = c as RichTextBox;
    if (box == null)
      return false;
    switch (msg)
    {
      case EM_LINELENGTH:
      {
        int line = box.GetLineFromCharIndex(Math.Min(Math.Max((int)wParam, 0), box.TextLength));
        int start, end;
        LineBounds(box, line, out start, out end);
        result = (IntPtr)(end - start);
        return true;
      }
      case EM_GETLINE:
      {
        // The first word of the buffer holds its size in characters; no terminator is written.
        int start, end;
        if ((int)wParam < 0 || !LineBounds(box, (int)wParam, out start, out end))
          return true;
        int size = Marshal.ReadInt16(lParam) & 0xFFFF;
        string text = box.Text.Substring(start, Math.Min(end - start, size));
        Marshal.Copy(text.ToCharArray(), 0, lParam, text.Length);
        result = (IntPtr)text.Length;
        return true;
      }
      case EM_GETFIRSTVISIBLELINE:
        result = (IntPtr)box.GetLineFromCharIndex(box.GetCharIndexFromPosition(new Point(1, 1)));
        return true;
      case EM_GETRECT:
      {
        Rectangle area = box.ClientRectangle;
        WriteInts(lParam, area.Left, area.Top, area.Right, area.Bottom);
        return true;
      }
      case EM_GETSCROLLPOS:
        WriteInts(lParam, ScrollBarOf(box, "hscroll").Value, ScrollBarOf(box, "vscroll").Value);
        return true;
      case EM_SETSCROLLPOS:
        SetScroll(ScrollBarOf(box, "hscroll"), Marshal.ReadInt32(lParam));
        SetScroll(ScrollBarOf(box, "vscroll"), Marshal.ReadInt32(lParam, 4));
        result = (IntPtr)1;
        return true;
      case EM_GETTEXTRANGE:
      {
        // TEXTRANGE: cpMin, cpMax (-1 is the end of the text), then the buffer, which gets a
        // terminator after the characters.
        string all = box.Text;
        int min = Math.Min(Math.Max(Marshal.ReadInt32(lParam), 0), all.Length);
        int max = Marshal.ReadInt32(lParam, 4);
        max = max < 0 ? all.Length : Math.Min(max, all.Length);
        IntPtr buffer = Marshal.ReadIntPtr(lParam, 8);
        string text = max > min ? all.Substring(min, max - min) : string.Empty;
        Marshal.Copy((text + "\0").ToCharArray(), 0, buffer, text.Length + 1);
        result = (IntPtr)text.Length;
        return true;
      }
      case EM_SETCHARFORMAT:
      {
        // Colour, background colour, bold and italic apply to the selection (or the whole text
        // when wParam is SCF_ALL, 4). Mono has no hidden or link text, so those bits change nothing.
        uint mask = (uint)Marshal.ReadInt32(lParam, CfMask);
        uint effects = (uint)Marshal.ReadInt32(lParam, CfEffects);
        int start = box.SelectionStart, length = box.SelectionLength;
        if (((int)wParam & 4) != 0)
          box.SelectAll();
        if ((mask & CFM_COLOR) != 0)
          box.SelectionColor = (effects & CFE_AUTOCOLOR) != 0 ? box.ForeColor : ColorTranslator.FromWin32(Marshal.ReadInt32(lParam, CfTextColor));
        if ((mask & CFM_BACKCOLOR) != 0)
          box.SelectionBackColor = ColorTranslator.FromWin32(Marshal.ReadInt32(lParam, CfBackColor));
        if ((mask & (CFM_BOLD | CFM_ITALIC)) != 0)
        {
          Font font = box.SelectionFont ?? box.Font;
          FontStyle style = font.Style;
          if ((mask & CFM_BOLD) != 0)
            style = (effects & CFM_BOLD) != 0 ? style | FontStyle.Bold : style & ~FontStyle.Bold;
          if ((mask & CFM_ITALIC) != 0)
            style = (effects & CFM_ITALIC) != 0 ? style | FontStyle.Italic : style & ~FontStyle.Italic;
          box.SelectionFont = new Font(font, style);
        }
        box.Select(start, length);
        result = (IntPtr)1;
        return true;
      }
      case EM_GETCHARFORMAT:
      {
        // Answers the colour, background colour, bold and italic of the selection; the mask keeps
        // only those bits, so hidden and link (which Mono lacks) read as not set.
        Font font = box.SelectionFont ?? box.Font;
        uint mask = (uint)Marshal.ReadInt32(lParam, CfMask) & (CFM_COLOR | CFM_BACKCOLOR | CFM_BOLD | CFM_ITALIC);
        uint effects = (font.Bold ? CFM_BOLD : 0) | (font.Italic ? CFM_ITALIC : 0);
        Marshal.WriteInt32(lParam, CfMask, (int)mask);
        Marshal.WriteInt32(lParam, CfEffects, (int)effects);
        Marshal.WriteInt32(lParam, CfTextColor, ColorTranslator.ToWin32(box.SelectionColor));
        if (Marshal.ReadInt32(lParam) >= CfBackColor + 4)
          Marshal.WriteInt32(lParam, CfBackColor, ColorTranslator.ToWin32(box.SelectionBackColor));
        result = (IntPtr)mask;
        return true;
      }
    }
    return false;
  }

  // The line's first character and the index past its last one, without the line break.
  private static bool LineBounds(RichTextBox box, int line, out int start, out int end)
  {
    start = box.GetFirstCharIndexFromLine(line);
    end = start;
    if (start < 0)
      return false;
    int next = box.GetFirstCharIndexFromLine(line + 1);
    end = next < 0 ? box.TextLength : next;
    string text = box.Text;
    if (end > start && text[end - 1] == '\n')
      end--;
    return true;
  }

  private static void WriteInts(IntPtr target, params int[] values)
  {
    Marshal.Copy(values, 0, target, values.Length);
  }

  private static ScrollBar ScrollBarOf(RichTextBox box, string name)
  {
    return (ScrollBar)typeof(TextBoxBase).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
  }

  private static void SetScroll(ScrollBar bar, int value)
  {
    int max = Math.Max(bar.Minimum, bar.Maximum - bar.LargeChange + 1);
    bar.Value = Math.Min(Math.Max(value, bar.Minimum), max);
  }
}
