using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using ComponentPro.Pdf.Graphics;
using System.Runtime.InteropServices;

/// <summary>
/// Draws text through a hidden rich edit control into a bitmap or an EMF metafile. All state shared
/// between calls is static and guarded by syncRoot.
/// </summary>
internal class RichTextRenderer
{
	private RichTextRenderer()
	{
	}

	/// <summary>
	/// Renders the specified plain or rich text to an image.
	/// </summary>
	/// <param name="text"></param>
	/// <param name="width"></param>
	/// <param name="height"></param>
	/// <param name="imageType"></param>
	/// <returns>an image when successful.</returns>
	public static Image RenderToImage(string text, float width, float height, PdfImageType imageType)
	{
		if (text == null) {
			throw new ArgumentNullException("text");
		}
		// contentsRectangle is static and written by the resize handler, so concurrent renders
		// would read each other's size without this lock.
		lock (syncRoot) {
			// Rounded up so the later int casts lose no partial pixel, e.g. 100.2 becomes 101.
			width = (float)System.Math.Ceiling(width);
			height = (float)System.Math.Ceiling(height);
			// Reset so a size left by an earlier call is never taken for this text.
			contentsRectangle = Rectangle.Empty;
			RichTextBox richTextBox = new RichTextBox();
			richTextBox.AutoSize = true;
			richTextBox.AcceptsTab = true;
			richTextBox.DetectUrls = false;
			richTextBox.BorderStyle = BorderStyle.FixedSingle;
			richTextBox.BackColor = Color.FromArgb(255, Color.White);
			richTextBox.Rtf = string.Empty;
			richTextBox.ContentsResized += OnContentsResized;
			// One pixel high with AutoSize on, so ContentsResized reports the full height the text
			// needs at this width.
			richTextBox.Bounds = new Rectangle(0, 0, (int)width, 1);

			// first populate the rich text box
			SetContent(richTextBox, text);

			// if empty then re populate it
			if (contentsRectangle.IsEmpty) {
				// Going through empty text forces a content change, giving ContentsResized another
				// chance to fire.
				SetContent(richTextBox, string.Empty);
				SetContent(richTextBox, text);
			}

			// adjust the dimensions
			width = width == 0 ? 1 : width;
			// A height of zero or less means fit to the measured content height.
			height = height <= 0 ? contentsRectangle.Height : height;

			// set the edit style
			c_HCQ.SendMessage(richTextBox.Handle, EmSetEditStyle, (IntPtr)4, (IntPtr)4);

			// lets draw the image
			Image image = RenderImage(richTextBox, width, height, imageType);
		    // Disposed only after drawing; the returned image is a separate GDI+ object.
		    richTextBox.Dispose();

			// and return
			return image;
		}
	}

	private static Image RenderImage(RichTextBox richTextBox, float width, float height, PdfImageType imageType)
	{
		if (richTextBox == null) {
			throw new ArgumentNullException("richTextBox");
		}
		Image image = null;
		if (imageType == PdfImageType.Metafile) {
			image = RenderMetafile(richTextBox, width, height);
		} else {
			image = RenderBitmap(richTextBox, width, height);
		}
		return image;
	}

	private static Image RenderMetafile(RichTextBox richTextBox, float width, float height)
	{
		if (richTextBox == null) {
			throw new ArgumentNullException("richTextBox");
		}
		MemoryStream stream = new MemoryStream();
		IntPtr dc1 = c_HCQ.CreateDC("DISPLAY", null, null, IntPtr.Zero);
		RectangleF rectF = new RectangleF(0, 0, width, height);
		// The display DC only supplies the reference resolution. rectF is in pixels, matching
		// MetafileFrameUnit.Pixel.
		Metafile metafile = new Metafile(stream, dc1, rectF, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
		Graphics graphics1 = Graphics.FromImage(metafile);
        graphics1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
		// While the HDC is held, graphics1 cannot be used, so it is released before disposal.
		IntPtr hdc = graphics1.GetHdc();
		RenderToDevice(richTextBox, hdc, rectF);
		graphics1.ReleaseHdc(hdc);
		// Recording into the metafile ends when graphics1 is disposed, which must happen before
		// the image is returned.
		graphics1.Dispose();
		c_HCQ.DeleteDC(dc1);
		stream.Close();
		return metafile;
	}

    internal static System.Drawing.Image RenderMetafile(c_TWP richTextBox, float width, float height)
    {
        if (richTextBox == null)
        {
            throw new ArgumentNullException("richTextBox");
        }
        MemoryStream stream = new MemoryStream();
        IntPtr dc1 = c_HCQ.CreateDC("DISPLAY", null, null, IntPtr.Zero);
        // Lines wrap five pixels short of the frame, e.g. a width of 200 wraps at 195.
        richTextBox.RightMargin = (int)width - 5;
        RectangleF rectF = new RectangleF(0, 0, width, height);
        Metafile metafile = new Metafile(stream, dc1, rectF, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
        Graphics graphics1 = Graphics.FromImage(metafile);
        graphics1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
        IntPtr hdc = graphics1.GetHdc();
        RenderToDevice(richTextBox, hdc, rectF);
        graphics1.ReleaseHdc(hdc);
        graphics1.Dispose();
        c_HCQ.DeleteDC(dc1);
        stream.Close();
        return metafile;
    }

	private static Image RenderBitmap(RichTextBox richTextBox, float width, float height)
	{
		if (richTextBox == null) {
			throw new ArgumentNullException("richTextBox");
		}
		RectangleF rect = new RectangleF(0, 0, width, height);
		// The casts are exact here, as RenderToImage already rounded the sizes up.
		Bitmap bitmap = new Bitmap((int)width, (int)height);
		Graphics graphics1 = Graphics.FromImage(bitmap);
        graphics1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
		IntPtr hdc = graphics1.GetHdc();
		RenderToDevice(richTextBox, hdc, rect);
		graphics1.ReleaseHdc(hdc);
		graphics1.Dispose();
		return bitmap;
	}

	/// <summary>
	/// Renders the content of the <see cref="RichTextBox"/> to the device context.
	/// </summary>
	/// <param name="richTextBox"></param>
	/// <param name="hdc"></param>
	/// <param name="bounds"></param>
	private static void RenderToDevice(RichTextBox richTextBox, IntPtr hdc, RectangleF bounds)
	{
		if (richTextBox == null) {
			throw new ArgumentNullException("richTextBox");
		}
		// prepare for rendering
		c_B3R charRange;
		charRange.c_Q3R = 0;
		charRange.c_R3R = richTextBox.TextLength;

		float dpiX = c_HCQ.GetDeviceCaps(hdc, LogPixelsX);
		float dpiY = c_HCQ.GetDeviceCaps(hdc, LogPixelsY);

		// EM_FORMATRANGE takes twips, so pixels go to inches by the device DPI and then to twips:
		// 200 px at 96 DPI gives about 2.083 in, or 3000 twips.
		RectangleF inches = ToInches(bounds, dpiX, dpiY);

		c_GWN r;
		r.c_DQF = ToTwips(inches.Left);
		r.c_A2A = ToTwips(inches.Top);
		r.c_EQF = ToTwips(inches.Width);
		r.c_R9N = ToTwips(inches.Height);

		c_E3R formatRange = new c_E3R();
		// The whole text, from 0 to TextLength, is laid out, with the same DC as both target and
		// render device.
		formatRange.c_W3R = charRange;
		formatRange.c_P3R = hdc;
		formatRange.c_X3R = hdc;
		formatRange.c_DXB = r;
		formatRange.c_Y3R = r;

		IntPtr lParam = new IntPtr(0);
		IntPtr wParam = new IntPtr(0);

		// Clear the EM_FORMATRANGE buffer
		c_HCQ.SendMessage(richTextBox.Handle, EmFormatRange, lParam, wParam);

		// Format the text for the device
		wParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(formatRange));
		// Copied to unmanaged memory because the control reads the structure through a pointer. It
		// is freed once SendMessage returns.
		Marshal.StructureToPtr(formatRange, wParam, false);
		// Passed as lParam with a wParam of 0, so the control only measures; EM_DISPLAYBAND then
		// draws.
		c_HCQ.SendMessage(richTextBox.Handle, EmFormatRange, IntPtr.Zero, wParam);
		Marshal.FreeCoTaskMem(wParam);

		// Set the rectangle for printing we'll use the whole section.
		c_GWN rc = new c_GWN(r.c_DQF, r.c_A2A, r.c_EQF, r.c_R9N);

		wParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(rc));
		Marshal.StructureToPtr(rc, wParam, false);
		// Display the formatted text in the rectangle
        c_HCQ.SendMessage(richTextBox.Handle, EmDisplayBand, new IntPtr(0), wParam);

		// Free the block
		Marshal.FreeCoTaskMem(wParam);

		// Clear the EM_FORMATRANGE buffer
		lParam = new IntPtr(0);
		wParam = new IntPtr(0);
		// A null structure pointer releases the formatting information the control cached.
		c_HCQ.SendMessage(richTextBox.Handle, EmFormatRange, lParam, wParam);
	}

	/// <summary>
	/// Twips are the device-independent units.
	/// One twip is equal to 1/20th of a point; 
	/// 56.7 twips are equal to 1 millimeter; 
	/// 1440 twips are equal to an inch.
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	private static int ToTwips(int value)
	{
		return (int)(value * TwipsPerInch);
	}

	/// <summary>
	/// Twips are the device-independent units.
	/// One twip is equal to 1/20th of a point; 
	/// 56.7 twips are equal to 1 millimeter; 
	/// 1440 twips are equal to an inch.
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	private static int ToTwips(float value)
	{
		return (int)(value * TwipsPerInch);
	}

	/// <summary>
	/// Converts a rectangle in pixels to inches.
	/// </summary>
	/// <param name="rectangle"></param>
	/// <param name="dpiX"></param>
	/// <param name="dpiY"></param>
	/// <returns></returns>
	private static RectangleF ToInches(RectangleF rectangle, float dpiX, float dpiY)
	{
		float x = rectangle.X / dpiX;
		float y = rectangle.Y / dpiY;
		float width = rectangle.Width / dpiX;
		float height = rectangle.Height / dpiY;
		return new RectangleF(x, y, width, height);
	}

	public static bool IsRtf(string text)
	{
		text = text.Trim(new char[] { '\0', '\x000D', '\x000A', ' ', '\t' });
		// Only the ends are checked: "  {\rtf1 x}\r\n" counts as rich text after trimming. A null
		// text throws.
		return text.StartsWith("{\\rtf") && text.EndsWith("}");
	}

	private static void SetContent(RichTextBox richTextBox, string text)
	{
		if (richTextBox == null) {
			throw new ArgumentNullException("richTextBox");
		}
		if (text == null) {
			throw new ArgumentNullException("text");
		}
		if (IsRtf(text)) {
			richTextBox.Rtf = text;
		} else {
			// Plain text goes through Text so that backslashes and braces show literally.
			richTextBox.Text = text;
		}
	}

	private static void OnContentsResized(object sender, ContentsResizedEventArgs e)
	{
		// The event fires on the rendering thread while it already holds syncRoot. Monitor locks
		// are reentrant, so this does not block.
		lock (syncRoot) {
			contentsRectangle = e.NewRectangle;
		}
	}

	#region Fields

	private const int EmFormatRange = 0x439;

	private const int EmDisplayBand = 0x433;

	private const int EmSetEditStyle = 0x4cc;

	private const int EditStyleFlag = 4;

	private const int LogPixelsX = 88;

	private const int LogPixelsY = 90;

	private const float TwipsPerInch = 1440f;

	private static Rectangle contentsRectangle;

	private static readonly Type syncRoot = typeof(RichTextRenderer);

	#endregion
}
