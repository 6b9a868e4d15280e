/*
 * Draws terminal cells through GDI on a window, bitmap or given Graphics: the constructor takes
 * the Graphics' device context on Windows, and fills, characters, clipping and scrolling all go to
 * that context until Dispose releases it with its regions. Scrolling works only for the Control
 * constructor, the only one that sets the window handle.
 */
using System.Drawing.Drawing2D;
using System.Security;
using System.Drawing;
using System;
using System.Windows.Forms;
using ComponentPro.Net.Terminal;

internal class GdiScreenRenderer : c_g
{
	private readonly Control control;

	private IntPtr clipRegion;

	private bool disposed;

	private readonly Graphics graphics;

	private IntPtr hdc;

	private IntPtr updateRegion;

	private readonly IntPtr windowHandle;

	private readonly Matrix matrix;

	private readonly bool ownsGraphics;

	/// <summary>
	/// The chained constructor runs first, so control and windowHandle are still unset while it
	/// executes.
	/// </summary>
	public GdiScreenRenderer(Control control)
		: this(control.CreateGraphics(), true)
	{
		this.control = control;
		windowHandle = this.control.Handle;
	}

	public GdiScreenRenderer(Bitmap bitmap)
		: this(Graphics.FromImage(bitmap), true)
	{
	}

	[SecuritySafeCritical]
	public GdiScreenRenderer(Graphics graphics, bool ownsGraphics)
	{
		base.IsDummy = false;
		this.graphics = graphics;
		this.ownsGraphics = ownsGraphics;
		// Off Windows, hdc stays zero and no update region is made.
		hdc = (NativeMethods.IsWindows ? this.graphics.GetHdc() : IntPtr.Zero);
		if (NativeMethods.IsWindows)
		{
			updateRegion = NativeMethods.CreateRectRgn(0, 0, 0, 0);
		}
		matrix = new Matrix();
		NativeMethods.SetTextAlign(hdc, 6);
		NativeMethods.SetBkMode(hdc, 2);
	}

	public override void OutTextOut(ColorBrush brush, int x, int y, int width, int height)
	{
		if (!disposed)
		{
			FillNative(brush, x, y, width, height);
		}
	}

	/// <summary>
	/// Returns the areas the scroll left uncovered, for the caller to repaint; with no control or
	/// after disposal it returns an empty array.
	/// </summary>
	public override Rectangle[] ScrollRegionAdaptive(int x, int y, int width, int height, int targetX, int targetY)
	{
		if (!disposed && control != null)
		{
			return ScrollNative(x, y, width, height, targetX, targetY);
		}
		return new Rectangle[0];
	}

	[SecuritySafeCritical]
	public void SetClip(Rectangle bounds)
	{
		// The old region is deleted before a new one is made, so at most one clip handle is held;
		// an empty rectangle selects a zero region, which clears clipping.
		if (clipRegion != IntPtr.Zero)
		{
			NativeMethods.DeleteObject(clipRegion);
			clipRegion = IntPtr.Zero;
		}
		if (!bounds.IsEmpty)
		{
			clipRegion = NativeMethods.CreateRectRgn(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
		}
		else
		{
			clipRegion = IntPtr.Zero;
		}
		NativeMethods.SelectClipRgn(hdc, clipRegion);
	}

	protected override void Dispose(bool disposing)
	{
		// The flag makes a second call a no-op and stops drawing methods from using the released
		// context.
		if (disposed)
		{
			return;
		}
		disposed = true;
		if (disposing)
		{
			graphics.ReleaseHdc(hdc);
			hdc = IntPtr.Zero;
			if (ownsGraphics)
			{
				graphics.Dispose();
			}
		}
		// Regions are freed on both the Dispose and finalizer paths.
		ReleaseRegions();
	}

	[SecuritySafeCritical]
	private void ReleaseRegions()
	{
		if (updateRegion != IntPtr.Zero)
		{
			NativeMethods.DeleteObject(updateRegion);
			updateRegion = IntPtr.Zero;
		}
		if (clipRegion != IntPtr.Zero)
		{
			NativeMethods.DeleteObject(clipRegion);
			clipRegion = IntPtr.Zero;
		}
	}

	public override void DrawChar(char character, int x, int y, TerminalFont font, FontStyle fontStyle, ColorBrush foreground, ColorBrush background)
	{
		if (!disposed)
		{
			font.c_fc9aa2eb(null, hdc, character, x, y, fontStyle, foreground, background);
		}
	}

	public override void Flush()
	{
		FlushGdi();
	}

	[SecuritySafeCritical]
	private void FlushGdi()
	{
		NativeMethods.GdiFlush();
	}

	[SecuritySafeCritical]
	private void FillNative(ColorBrush brush, int x, int y, int width, int height)
	{
		NativeMethods.NativeRect rect = new NativeMethods.NativeRect(x, y, width, height);
		NativeMethods.FillRect(hdc, ref rect, brush.Handle);
	}

	[SecuritySafeCritical]
	private Rectangle[] ScrollNative(int x, int y, int width, int height, int targetX, int targetY)
	{
		Rectangle source = new Rectangle(x, y, width, height);
		Rectangle target = new Rectangle(targetX, targetY, width, height);
		// A move along one axis that overlaps clips to the union of source and target, otherwise
		// to the target alone; scrolling a 640×384 area up from y 16 to y 0 gives dx 0, dy -16 and
		// a clip of (0, 0, 640, 400).
		NativeMethods.NativeRect clip = (((x == targetX || y == targetY) && source.IntersectsWith(target)) ? new NativeMethods.NativeRect(Rectangle.Union(target, source)) : new NativeMethods.NativeRect(target));
		NativeMethods.ScrollWindowEx(windowHandle, targetX - x, targetY - y, IntPtr.Zero, ref clip, updateRegion, IntPtr.Zero, 0u);
		using Region region = Region.FromHrgn(updateRegion);
		RectangleF[] regionScans = region.GetRegionScans(matrix);
		Rectangle[] array = new Rectangle[regionScans.Length];
		for (int i = 0; i < array.Length; i++)
		{
			RectangleF rectangleF = regionScans[i];
			// Float scan rectangles are truncated to whole pixels.
			array[i] = new Rectangle((int)rectangleF.X, (int)rectangleF.Y, (int)rectangleF.Width, (int)rectangleF.Height);
		}
		return array;
	}
}
