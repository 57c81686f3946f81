/*
 * A user control that hosts an ElementList of key elements and paints them into the client area,
 * inset by 7% of its height. Mouse input is forwarded to the scene as InputEvents with normalized
 * points. After each dispatch, and on each tick of an always-enabled timer that calls RefreshAll,
 * the control repaints only when the scene reports NeedsRepaint. Subclasses lay out keys by
 * overriding InitializeItems, which the constructor calls once the scene exists. The right button
 * never reaches the scene; it flashes the BACK key instead.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Drawing.Drawing2D;
class SceneControl : UserControl
{
	public SceneControl()
	{
		InitializeComponent();
		scene = new ElementList();
		// This must follow the scene's creation, because AddItemsRow adds elements to scene.
		InitializeItems();
	}

	protected virtual void InitializeItems()
	{
	}

	protected void AddItemsRow(float rowWidth, float left, float top, float height, float[] widths, float[] gaps, InputSimulator.VirtualKey2[] keys, string[] labels)
	{
		// The arrays must be parallel, with gaps one shorter than the others.
		if ((widths.Length != keys.Length || widths.Length != labels.Length || widths.Length - 1 != gaps.Length))
		{
			throw new Exception(StringDecoder.Decode(-1375308545));
		}
		float total = 0f;
		int index = 0;
		while (index < widths.Length)
		{
			total += widths[index];
			if (index < gaps.Length)
			{
				total += gaps[index];
			}
			index++;
		}
		// The widths are scaled so that keys and gaps fill rowWidth; widths {1,1}, gaps {0.5} and
		// rowWidth 10 give a total of 2.5 and a factor of 4, so each key is 4 wide and the second
		// key starts 6 to the right.
		float factor = rowWidth / total;
		for (int i = 0; i < widths.Length; i++)
		{
			CanvasElement obj = null;
			// The toggle check comes first, so a key listed as both a toggle and a modifier
			// becomes an ActiveHighlightElement.
			if (InputSimulator.ToggleKeys.Contains(keys[i]))
			{
				obj = new ActiveHighlightElement(scene, keys[i], labels[i], new RectangleF(left, top, widths[i] * factor, height));
			}
			else if (InputSimulator.ModifierKeys.Contains(keys[i]))
			{
				obj = new LatchingEventTrigger(scene, keys[i], labels[i], new RectangleF(left, top, widths[i] * factor, height), true);
			}
			else
			{
				obj = new KeyButton(scene, keys[i], labels[i], new RectangleF(left, top, widths[i] * factor, height));
			}
			scene.Add(obj);
			// The last key has no following gap, so left is not advanced after it.
			if (i < gaps.Length)
			{
				left += (widths[i] + gaps[i]) * factor;
			}
		}
	}

	internal void RefreshScene()
	{
		scene.ResetItems();
	}
	internal bool TryGetObjectAt(Point location, out Point result)
	{
		return scene.HitTest(location, out result);
	}

	internal float ToUnscaled(int value)
	{
		// This divides by scale, which stays 1 unless a subclass changes it.
		return value / scale;
	}
	protected override void OnPaint(PaintEventArgs e)
	{
		e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		Rectangle contentBounds = this.ClientRectangle;
		// A negative inflate shrinks the rectangle; a height of 364 gives 25 pixels of inset on
		// each side.
		contentBounds.Inflate((int)(-0.07f * contentBounds.Height), (int)(-0.07f * contentBounds.Height));
		Rectangle border = this.ClientRectangle;
		// DrawRectangle covers width + 1 pixels, so shrinking by one keeps the right and bottom
		// edges inside the control.
		border.Width -= 1;
		border.Height -= 1;
		e.Graphics.DrawRectangle(new Pen(SystemColors.InactiveBorder), border);
		scene.Paint(e.Graphics, contentBounds);
		base.OnPaint(e);
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		scene.Dispatch(new ElementList.InputEvent(scene.ToNormalizedPoint(e.Location), e.Button, false));
		if (scene.NeedsRepaint())
		{
			this.Invalidate();
		}
		base.OnMouseUp(e);
	}
	protected override void OnMouseDown(MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Right)
		{
			// A right click only flashes BACK: Refresh paints synchronously while the key is
			// active, then the key is cleared and invalidated for the next paint, without any
			// dispatch to the scene.
			CanvasElement element = scene.FindByKey(InputSimulator.VirtualKey2.BACK);
			if (element != null && element is KeyButton)
			{
				((KeyButton)element).SetActive(true);
				this.Refresh();
				((KeyButton)element).SetActive(false);
				this.Invalidate();
			}
		}
		else
		{
			scene.Dispatch(new ElementList.InputEvent(scene.ToNormalizedPoint(e.Location), e.Button, true));
			if (scene.NeedsRepaint())
			{
				this.Invalidate();
			}
		}
		base.OnMouseDown(e);
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		scene.Dispatch(new ElementList.InputEvent(scene.ToNormalizedPoint(e.Location), MouseButtons.None, false));
		if (scene.NeedsRepaint())
		{
			this.Invalidate();
		}
		base.OnMouseMove(e);
	}

	protected override void OnMouseLeave(EventArgs e)
	{
		scene.Dispatch(new ElementList.InputEvent(true, false));
		if (scene.NeedsRepaint())
		{
			this.Invalidate();
		}
		base.OnMouseLeave(e);
	}

	protected override void OnMouseEnter(EventArgs e)
	{
		scene.Dispatch(new ElementList.InputEvent(false, true));
		if (scene.NeedsRepaint())
		{
			this.Invalidate();
		}
		base.OnMouseEnter(e);
	}

	protected override void OnResize(EventArgs e)
	{
		// The layout depends on client size, so the whole control repaints.
		this.Invalidate();
		base.OnResize(e);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}
	/// <summary>
	/// The timer uses the WinForms default interval of 100 ms.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();
		refreshTimer = new Timer(components);
		this.SuspendLayout();
		refreshTimer.Enabled = true;
		refreshTimer.Tick += (object sender, EventArgs e) =>
		{
			scene.RefreshAll();
			if (scene.NeedsRepaint())
			{
				this.Invalidate();
			}
			return;
		};
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.BackColor = SystemColors.Window;
		this.DoubleBuffered = true;
		this.Name = StringDecoder.Decode(-1375308516);
		this.Size = new Size(831, 364);
		this.ResumeLayout(false);
	}

	protected ElementList scene;
	private IContainer components;
	private Timer refreshTimer;
	protected float scale = 1f;
}
