/*
 * Tracks which embedded object lies under the mouse in a rich text box and draws an optional
 * outline path over the text. OnMouseMove asks ControlHost for the object area at the pointer and
 * passes it to SetCurrentObject. SetCurrentObject stores the current char index and rectangle and
 * raises the off, on and move events as the pointer crosses objects. Setting Text or Rtf resets
 * the current object, and vertical scrolling clears the highlight. Highlight and HighlightPen
 * invalidate the old and new outline bounds so only the affected area repaints.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Drawing.Drawing2D;
public sealed class HighlightableTextBox : RichTextBoxBase
{
	public HighlightableTextBox()
	{
	}
	public event EventHandler ObjectMouseOff;
	public event EventHandler ObjectMouseOn;
	public event MouseEventHandler ObjectMouseMove;

	protected void RaiseObjectMouseMove(MouseEventArgs e)
	{
		if (this.ObjectMouseMove != null)
		{
			this.ObjectMouseMove(this, e);
		}
	}

	protected void RaiseObjectMouseOff(EventArgs e)
	{
		if (this.ObjectMouseOff != null)
		{
			this.ObjectMouseOff(this, e);
		}
	}

	protected void RaiseObjectMouseOn(EventArgs e)
	{
		if (this.ObjectMouseOn != null)
		{
			this.ObjectMouseOn(this, e);
		}
	}

	protected override void OnPaintOver(PaintEventArgs e)
	{
		base.OnPaintOver(e);
		// The outline is drawn only when both a path and a pen are set; if either is null, nothing
		// is drawn over the text.
		if (highlightPath != null && outlinePen != null)
		{
			e.Graphics.DrawPath(outlinePen, highlightPath);
		}
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		int charIndex = default(int);
		// A char index is returned even when no object is found, so the Contains test is what
		// decides whether the pointer is on an object.
		Rectangle objectArea = GetObjectAreaAt(this.ClientRectangle, e.Location, out charIndex);
		if (objectArea.Contains(e.Location))
		{
			SetCurrentObject(objectArea, charIndex, e.Location);
		}
		else
		{
			// -1 means no object, which SetCurrentObject treats as leaving any current object.
			SetCurrentObject(objectArea, -1, default(Point));
		}
		base.OnMouseMove(e);
	}

	protected override void OnVScroll(EventArgs e)
	{
		// The control only clears and repaints when a highlight was showing.
		if (Highlight != null)
		{
			Highlight = null;
			this.Invalidate();
		}
		base.OnVScroll(e);
	}

	Rectangle GetObjectAreaAt(Rectangle bounds, Point location, out int charIndex)
	{
		charIndex = this.GetCharIndexFromPosition(location);
		Rectangle? area = ControlHost.GetObjectAreaAt(this, charIndex);
		// If no object is at the character under the point, it retries one character earlier, so a
		// point that resolves to the character just after an object still finds that object.
		if (!area.HasValue)
		{
			--charIndex;
			area = ControlHost.GetObjectAreaAt(this, charIndex);
		}
		if (area.HasValue)
		{
			return area.Value;
		}
		// An empty rectangle contains no point, so the caller takes the no-object branch.
		return Rectangle.Empty;
	}

	void InvalidateHighlight()
	{
		if (highlightPath != null && outlinePen != null)
		{
			Rectangle bounds = Rectangle.Truncate(highlightPath.GetBounds());
			// The margin is half the pen width rounded up, plus 5 pixels; for a pen of width 3
			// that is ceil(1.5) + 5 = 7 pixels on each side.
			bounds.Inflate(5 + (int)Math.Ceiling((double)(outlinePen.Width / 2f)), 5 + (int)Math.Ceiling((double)(outlinePen.Width / 2f)));
			this.Invalidate(bounds);
		}
	}

	protected void SetCurrentObject(Rectangle rectangle, int charIndex, Point location)
	{
		// Off is raised before the fields change, so its handlers still see the old object through
		// ObjectCharIndex and ObjectRectangle; moving from index 4 to 9 raises Off at 4, then On
		// and Move at 9.
		bool changed = (charIndex != currentCharIndex);
		if (currentCharIndex != -1)
		{
			if (changed)
			{
				RaiseObjectMouseOff(new EventArgs());
			}
		}
		currentCharIndex = charIndex;
		currentRectangle = rectangle;
		if (currentCharIndex != -1)
		{
			if (changed)
			{
				RaiseObjectMouseOn(new EventArgs());
			}
			// Move is raised on every call that has an object, even when the object is unchanged,
			// and carries the current mouse buttons.
			RaiseObjectMouseMove(new MouseEventArgs(Control.MouseButtons, 0, location.X, location.Y, 0));
		}
	}
	public Rectangle ObjectRectangle
	{
		get
		{
			return currentRectangle;
		}
	}
	public int ObjectCharIndex
	{
		get
		{
			return currentCharIndex;
		}
	}

	public new string Rtf
	{
		get
		{
			return base.Rtf;
		}
		set
		{
			base.Rtf = value;
			// New content invalidates the old char index, so the current object is reset, which
			// raises Off if one was set.
			SetCurrentObject(Rectangle.Empty, -1, Point.Empty);
		}
	}

	public new string Text
	{
		get
		{
			return base.Text;
		}
		set
		{
			base.Text = value;
			SetCurrentObject(Rectangle.Empty, -1, Point.Empty);
		}
	}
	public GraphicsPath Highlight
	{
		get
		{
			return highlightPath;
		}
		set
		{
			if (highlightPath != value)
			{
				// If both paths cover exactly the same area, their XOR is empty and the setter
				// returns without storing the new path, so Highlight keeps returning the old
				// instance.
				if (highlightPath != null && value != null)
				{
					Region difference = new Region(highlightPath);
					difference.Xor(value);
					using (Graphics graphics = this.CreateGraphics())
					{
						if (difference.IsEmpty(graphics))
						{
							return;
						}
					}
				}
				// The old bounds are invalidated before the swap and the new bounds after it, so
				// the erased area and the drawn area both repaint.
				InvalidateHighlight();
				highlightPath = value;
				InvalidateHighlight();
			}
		}
	}
	public Pen HighlightPen
	{
		get
		{
			return outlinePen;
		}
		set
		{
			if (outlinePen != value)
			{
				// A pen change can alter the inflated bounds, so both the old and new extents are
				// invalidated.
				InvalidateHighlight();
				outlinePen = value;
				InvalidateHighlight();
			}
		}
	}

	protected Pen outlinePen;
	protected GraphicsPath highlightPath;
	/// <summary>
	/// -1 means no object is under the mouse.
	/// </summary>
	protected int currentCharIndex = -1;
	protected Rectangle currentRectangle = Rectangle.Empty;
}
