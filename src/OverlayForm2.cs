/*
 * Shows an image in a borderless, click-through, always-on-top layered window that is centered on
 * a screen point. UpdateImage rescales the source image and pushes it to the window through
 * UpdateLayeredBitmap, while MoveTo only repositions the window. The NeedsRedraw flag links the
 * two: any change of image or opacity sends the next move through a rescale. ImageScale holds the
 * zoom of the bitmap currently on screen. IsShown is kept by SetVisibleCore rather than by the
 * base Visible logic.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WiiMouseUtils;

internal sealed class OverlayForm2 : Form
{
	protected WiiMouseBaseController Controller;

	protected Image OverlayImage;

	/// <summary>
	/// Last requested center point, which RefreshImage reuses to redraw in place.
	/// </summary>
	protected Point LastPosition;

	/// <summary>
	/// Set whenever the image or opacity changes, and cleared only after UpdateImage has pushed a
	/// freshly scaled bitmap.
	/// </summary>
	protected bool NeedsRedraw;

	protected bool IsShown;

	private IContainer components;

	protected float ImageScale = 1f;

	/// <summary>
	/// Constant alpha applied to the whole window, from 0 to 255; 192 is about three quarters
	/// opaque.
	/// </summary>
	protected byte OverlayOpacity = 192;

	internal OverlayForm2(WiiMouseBaseController controller)
	{
		this.Controller = controller;
		this.InitializeComponent();
	}

	internal void BringToTopmost()
	{
		// Does nothing while hidden. Calls from other threads are marshalled onto the UI thread
		// with Invoke, and any failure is swallowed.
		if (!this.IsShowing())
		{
			return;
		}
		try
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new OverlayForm2.TopmostRefreshDelegate(this.BringToTopmost));
			}
			else
			{
				// Reasserts the topmost z-order without moving, resizing or activating the window.
				LayeredWindowNative.SetWindowPos(this.Handle, LayeredWindowNative.WindowZOrder.HWND_TOPMOST, 0, 0, 0, 0, LayeredWindowNative.SetWindowPosFlags.SWP_NOSIZE | LayeredWindowNative.SetWindowPosFlags.SWP_NOMOVE | LayeredWindowNative.SetWindowPosFlags.SWP_NOACTIVATE | LayeredWindowNative.SetWindowPosFlags.SWP_NOCOPYBITS | LayeredWindowNative.SetWindowPosFlags.SWP_NOOWNERZORDER);
			}
		}
		catch
		{
		}
	}

	internal void UpdateImage(Point newPosition, float zoom)
	{
		if (this.OverlayImage == null)
		{
			this.SetVisible(false);
			return;
		}
		this.BringToTopmost();
		// A zoom change of 0.1 or less reuses the current bitmap; for example, ImageScale 1.0 and
		// zoom 1.05 only move the window.
		if (this.NeedsRedraw || Math.Abs(zoom - this.ImageScale) > 0.1)
		{
			Image bitmap = this.ScaleImage(this.OverlayImage, zoom);
			this.ApplyBitmap(bitmap, this.OverlayOpacity);
			this.ImageScale = zoom;
			this.NeedsRedraw = false;
		}
		this.MoveTo(newPosition);
	}

	internal void MoveTo(Point newPosition)
	{
		if (this.NeedsRedraw)
		{
			this.UpdateImage(newPosition, this.ImageScale);
			return;
		}
		if (this.OverlayImage == null)
		{
			this.SetVisible(false);
			return;
		}
		this.BringToTopmost();
		this.LastPosition = newPosition;
		// Centers the scaled image on the point. A 64x63 image at scale 1.5 has origin (32,31) by
		// integer division, which becomes (48,46.5) and an offset of (-48,-46), so point (100,100)
		// gives Location (52,54).
		PointF origin = new PointF((float)(this.OverlayImage.Width / 2), (float)(this.OverlayImage.Height / 2));
		origin = new PointF(origin.X * this.ImageScale, origin.Y * this.ImageScale);
		newPosition.Offset(new Point((int)(-origin.X), (int)(-origin.Y)));
		this.Location = newPosition;
		// MoveTo is what first shows the window; hiding is left to SetVisible.
		if (!this.IsShowing())
		{
			base.Show();
		}
	}

	internal void RefreshImage()
	{
		this.NeedsRedraw = true;
		if (this.IsShowing())
		{
			float oldPointerZoom = this.ImageScale;
			// Forcing ImageScale to float.MaxValue makes the zoom difference in UpdateImage exceed
			// 0.1, so it always rescales. If UpdateImage returned early for a null image, the old
			// zoom is restored. While hidden, nothing is drawn and NeedsRedraw stays set, so the
			// next MoveTo goes through UpdateImage.
			this.ImageScale = float.MaxValue;
			this.UpdateImage(this.LastPosition, oldPointerZoom);
			if (this.ImageScale == float.MaxValue)
			{
				this.ImageScale = oldPointerZoom;
			}
		}
	}

	internal byte GetOpacity()
	{
		return this.OverlayOpacity;
	}

	internal void SetOpacity(byte value)
	{
		// Equal values are ignored, so setting the same opacity causes no redraw.
		if (this.OverlayOpacity != value)
		{
			this.OverlayOpacity = value;
			this.NeedsRedraw = true;
			this.RefreshImage();
		}
	}

	internal bool IsShowing()
	{
		return this.IsShown;
	}

	internal void SetVisible(bool visible)
	{
		this.Visible = visible;
	}

	internal Image GetImage()
	{
		return this.OverlayImage;
	}

	internal void SetImage(Image value)
	{
		// Compares by reference, so passing the same Image object again does not redraw.
		if (this.OverlayImage != value)
		{
			this.OverlayImage = value;
			this.NeedsRedraw = true;
			this.RefreshImage();
		}
	}

	internal float GetScale()
	{
		return this.ImageScale;
	}

	internal void SetScale(float value)
	{
		// RefreshImage sets NeedsRedraw itself, so the new scale is drawn without setting the flag
		// here.
		if (this.ImageScale != value)
		{
			this.ImageScale = value;
			this.RefreshImage();
		}
	}

	protected Image ScaleImage(Image image, float zoom)
	{
		// Output size is truncated: zoom 1.5 on 64x63 gives 96x94. A zoom small enough to give
		// zero width or height makes the Bitmap constructor throw.
		Bitmap bitmap = new Bitmap((int)(zoom * (float)image.Width), (int)(zoom * (float)image.Height));
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			g.DrawImage(image, new Rectangle(0, 0, bitmap.Width, bitmap.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
		}
		return bitmap;
	}

	protected void ApplyBitmap(Image image, byte opacity)
	{
		if (image is Bitmap)
		{
			this.UpdateLayeredBitmap((Bitmap)image, opacity);
			return;
		}
		Bitmap bitmap = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		this.UpdateLayeredBitmap(bitmap, opacity);
	}

	protected void UpdateLayeredBitmap(Bitmap sourceBitmap, byte opacity)
	{
		// Blending uses per-pixel alpha, so other pixel formats are rejected before any handle is
		// acquired.
		if (sourceBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
		{
			throw new ApplicationException("Picture must have 32bpp with alpha-channel.");
		}
		IntPtr screenDC = LayeredWindowNative.GetDC(IntPtr.Zero);
		IntPtr memoryDC = LayeredWindowNative.CreateCompatibleDC(screenDC);
		IntPtr translucentBitmap = IntPtr.Zero;
		IntPtr originalBitmap = IntPtr.Zero;
		try
		{
			// The finally block runs even if a call here fails. It restores the memory DC's
			// original bitmap before deleting this HBITMAP, and frees both DCs.
			translucentBitmap = sourceBitmap.GetHbitmap(Color.FromArgb(0));
			originalBitmap = LayeredWindowNative.SelectObject(memoryDC, translucentBitmap);
			LayeredWindowNative.NativeSize size = new LayeredWindowNative.NativeSize(sourceBitmap.Width, sourceBitmap.Height);
			LayeredWindowNative.NativePoint pointSource = new LayeredWindowNative.NativePoint(0, 0);
			LayeredWindowNative.NativePoint topPos = new LayeredWindowNative.NativePoint(this.Left, this.Top);
			LayeredWindowNative.BlendFunction blend;
			blend = default(LayeredWindowNative.BlendFunction);
			blend.BlendOp = 0;
			blend.BlendFlags = 0;
			// Opacity scales every pixel's own alpha, so the whole image fades evenly.
			blend.SourceConstantAlpha = opacity;
			blend.AlphaFormat = 1;
			// Passes the current Left and Top, so the contents are replaced without moving the
			// window.
			LayeredWindowNative.UpdateLayeredWindow(this.Handle, screenDC, ref topPos, ref size, memoryDC, ref pointSource, 0, ref blend, 2);
			LayeredWindowNative.SetWindowLong(this.Handle, LayeredWindowNative.GWL_EXSTYLE, LayeredWindowNative.GetWindowLong(this.Handle, LayeredWindowNative.GWL_EXSTYLE) | LayeredWindowNative.WS_EX_LAYERED | LayeredWindowNative.WS_EX_TRANSPARENT | LayeredWindowNative.WS_EX_TOOLWINDOW);
		}
		finally
		{
			LayeredWindowNative.ReleaseDC(IntPtr.Zero, screenDC);
			if (translucentBitmap != IntPtr.Zero)
			{
				LayeredWindowNative.SelectObject(memoryDC, originalBitmap);
				LayeredWindowNative.DeleteObject(translucentBitmap);
			}
			LayeredWindowNative.DeleteDC(memoryDC);
		}
	}

	protected void OnShown()
	{
	}

	protected void OnHidden()
	{
	}

	protected override CreateParams CreateParams
	{
		get
		{
			CreateParams createParams = base.CreateParams;
			// The window is created layered, click-through, non-activating and as a tool window,
			// so it does not take focus or mouse input and stays out of the taskbar.
			createParams.ExStyle |= LayeredWindowNative.WS_EX_NOACTIVATE | LayeredWindowNative.WS_EX_LAYERED | LayeredWindowNative.WS_EX_TRANSPARENT | LayeredWindowNative.WS_EX_TOOLWINDOW;
			return createParams;
		}
	}

	protected override void SetVisibleCore(bool value)
	{
		// Replaces the base show and hide with SetWindowPos, so the window appears topmost without
		// being activated. IsShown is set before showing and cleared after hiding.
		if (value)
		{
			this.IsShown = true;
			LayeredWindowNative.SetWindowPos(this.Handle, LayeredWindowNative.WindowZOrder.HWND_TOPMOST, 0, 0, 0, 0, LayeredWindowNative.SetWindowPosFlags.SWP_NOSIZE | LayeredWindowNative.SetWindowPosFlags.SWP_NOMOVE | LayeredWindowNative.SetWindowPosFlags.SWP_NOACTIVATE | LayeredWindowNative.SetWindowPosFlags.SWP_SHOWWINDOW | LayeredWindowNative.SetWindowPosFlags.SWP_NOCOPYBITS | LayeredWindowNative.SetWindowPosFlags.SWP_NOOWNERZORDER);
		}
		else
		{
			LayeredWindowNative.SetWindowPos(this.Handle, LayeredWindowNative.WindowZOrder.HWND_TOP, 0, 0, 0, 0, LayeredWindowNative.SetWindowPosFlags.SWP_NOSIZE | LayeredWindowNative.SetWindowPosFlags.SWP_NOMOVE | LayeredWindowNative.SetWindowPosFlags.SWP_NOZORDER | LayeredWindowNative.SetWindowPosFlags.SWP_NOACTIVATE | LayeredWindowNative.SetWindowPosFlags.SWP_HIDEWINDOW | LayeredWindowNative.SetWindowPosFlags.SWP_NOCOPYBITS | LayeredWindowNative.SetWindowPosFlags.SWP_NOOWNERZORDER);
			this.IsShown = false;
		}
		if (value)
		{
			this.OnShown();
			return;
		}
		this.OnHidden();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.SuspendLayout();
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.BackgroundImageLayout = ImageLayout.Center;
		base.ClientSize = new Size(64, 63);
		base.ControlBox = false;
		this.DoubleBuffered = true;
		base.FormBorderStyle = FormBorderStyle.None;
		this.Name = "PointerForm";
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		base.TopMost = true;
		this.ResumeLayout(false);
	}

	/// <summary>
	/// Matches BringToTopmost so it can be passed to Invoke.
	/// </summary>
	protected delegate void TopmostRefreshDelegate();
}
