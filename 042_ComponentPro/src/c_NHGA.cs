/*
 * Draws terminal cells with GDI+, either on a window control or on a supplied Graphics or Bitmap.
 * In control mode, each character is drawn into an off-screen 32-bit back buffer and the changed
 * area is then copied to the control's Graphics, which lets c_V2B move regions by copying within
 * that buffer. In Graphics mode there is no buffer, so c_V2B reports the whole area as needing a
 * repaint. All drawing, resizing and disposal run under syncRoot, and drawing calls do nothing
 * after disposal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using ComponentPro.Net.Terminal;

internal class c_NHGA : c_HHGA {
	
	private Bitmap backBuffer;
	private Graphics backGraphics;
	private readonly Control control;
	private bool disposed;
	private Graphics graphics;
	private readonly bool ownsGraphics;
	private Object syncRoot;

	public c_NHGA(Control target) {
		graphics = target.CreateGraphics();
		// The buffer is at least 320 by 240 even for a smaller control, so a 0x0 control gets a
		// 320x240 bitmap.
		backBuffer = new Bitmap(Math.Max(target.Width, 320), Math.Max(target.Height, 240), PixelFormat.Format32bppArgb);
		backGraphics = Graphics.FromImage(backBuffer);
		backGraphics.SmoothingMode = SmoothingMode.HighSpeed;
		backGraphics.TextRenderingHint = TextRenderingHint.SystemDefault;
		control = target;
		control.SizeChanged += OnControlSizeChanged;
		syncRoot = new Object();
	}

	/// <summary>
	/// The Graphics created here is marked as owned, so Dispose frees it; the bitmap itself is left
	/// to the caller.
	/// </summary>
	public c_NHGA(Bitmap bitmap)
		: this(Graphics.FromImage(bitmap), true) {
	}

	public c_NHGA(Graphics target, bool ownsTarget) {
		c_SHGA = false;
		graphics = target;
		ownsGraphics = ownsTarget;
		graphics.SmoothingMode = SmoothingMode.HighSpeed;
		graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
		syncRoot = new Object();
	}

	public override void c_CF(c_JHGA brush, int x, int y, int width, int height) {
		lock (syncRoot) {
			if (!disposed) {
				graphics.FillRectangle(brush.c_QKGA, x, y, width, height);
				Flush(graphics);
				if (backGraphics != null) {
					backGraphics.FillRectangle(brush.c_QKGA, x, y, width, height);
					Flush(backGraphics);
				}
			}
		}
	}

	/// <summary>
	/// This only replaces the screen Graphics so that it matches the new size; the back buffer is
	/// resized separately by c_CE.
	/// </summary>
	private void OnControlSizeChanged(object sender, EventArgs e) {
		lock (syncRoot) {
			if (backBuffer != null) {
				graphics.Dispose();
				graphics = control.CreateGraphics();
			}
		}
	}

	/// <summary>
	/// Moves a block inside the back buffer and then shows it on screen. It returns an empty array
	/// when done, or the target rectangle when the caller must repaint it (no control or buffer, or
	/// already disposed). Example: with a source at y=16 and a target at y=0, the contents shift up
	/// by 16 pixels.
	/// </summary>
	public override Rectangle[] c_V2B(int sourceX, int sourceY, int width, int height, int x, int y) {
		lock (syncRoot) {
			if (!disposed && control != null && backGraphics != null) {
				Rectangle source = new Rectangle(sourceX, sourceY, width, height);
				Rectangle target = new Rectangle(x, y, width, height);
				backGraphics.DrawImage(backBuffer, x, y, source, GraphicsUnit.Pixel);
				Flush(backGraphics);
				// Copies the just-updated target region from the buffer to the same place on
				// screen.
				graphics.DrawImage(backBuffer, x, y, target, GraphicsUnit.Pixel);
				Flush(graphics);
				return new Rectangle[0];
			} else {
				return new Rectangle[] { new Rectangle(x, y, width, height) };
			}
		}
	}

	private void Flush(Graphics target) {
		target.Flush();
	}

	/// <summary>
	/// Setting disposed first makes a second call return at once. An instance built on a caller's
	/// Graphics with ownsTarget false leaves every object to the caller.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposed)
			return;
		disposed = true;
		// The Graphics is only disposed when this object owns it or created it.
		if (disposing && (ownsGraphics || control != null)) {
			lock (syncRoot) {
				if (control != null)
					control.SizeChanged -= OnControlSizeChanged;
				graphics.Dispose();
				if (backBuffer != null) {
					backGraphics.Dispose();
					backBuffer.Dispose();
				}
			}
		}
	}

	public override void c_RHGA(char ch, int x, int y, TerminalFont font, FontStyle style, c_JHGA foreground, c_JHGA background) {
		lock (syncRoot) {
			if (!disposed) {
				// Draws into the buffer when there is one and directly on screen otherwise;
				// afterwards only the one-cell area, font.Width by font.Height, is copied to the
				// screen.
				font.c_RHGA(backGraphics ?? graphics, IntPtr.Zero, ch, x, y, style, foreground, background);
				if (backGraphics != null) {
					Flush(backGraphics);
					Rectangle area = new Rectangle(x, y, font.Width, font.Height);
					graphics.DrawImage(backBuffer, x, y, area, GraphicsUnit.Pixel);
				}
				Flush(graphics);
			}
		}
	}

	/// <summary>
	/// The old buffer contents are lost and the new bitmap starts blank, sized exactly width by
	/// height without the 320x240 minimum. In Graphics mode this does nothing.
	/// </summary>
	public override void c_CE(int width, int height) {
		lock (syncRoot) {
			if (backBuffer != null) {
				backGraphics.Dispose();
				backBuffer.Dispose();
				Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				Graphics bitmapGraphics = Graphics.FromImage(bitmap);
				backBuffer = bitmap;
				backGraphics = bitmapGraphics;
			}
		}
	}

}
