/*
 * Builds a monospaced terminal cell font from a TerminalFontInfo or DOS font data, and paints one
 * character cell at a time through GDI+, native GDI or a RasterGraphics target. Init creates four
 * style slots of Font objects and, on Windows, one GDI font handle per slot. It then measures a
 * cell size into charBounds and splits each cell into a 3x3 grid, which pseudoGraphicColumns and
 * pseudoGraphicRows hold. The DrawChar overloads paint block elements, shades and quadrants as
 * computed rectangles, and paint U+2500 to U+257F through the mask tables. Other characters are
 * rendered as text, or from a bitmap font indexed by single-byte code when hFontUsed is set.
 * lastForeColor, lastBackColor and hFontStyleLast cache what was last applied to a device context,
 * and InvalidateGlyphCache forces them to be applied again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
// the brushes under the names the font uses: GdiBrush, PatternBrush and ColorBrush (042_ComponentPro/src)
using NativeBrush = GdiBrush;
using PseudoGraphicBrushTemplate = PatternBrush;
using PseudoGraphicBrush = ColorBrush;

// Do not pollute global namespace.
namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Represents font that can be used in <see cref="TerminalView"/> control.
	/// For more information, see documentation for <see cref="TerminalView.Font"/> property.
	/// </summary>
	public sealed partial class TerminalFont : IDisposable
	{
		#region Fields

		/// <summary>
		/// Last COLORREF passed to SetBkColor by SetPixelTextColors; compared before each call so
		/// an unchanged color is not set again.
		/// </summary>
		private int lastBackColor;
		/// <summary>
		/// Bitmap-font atlas with 16 glyphs per row: a byte code's low nibble picks the column
		/// (times sampleCharWidth) and its high nibble picks the row (times cell height).
		/// </summary>
		private Bitmap sampleImage;
		private int sampleCharWidth;
		/// <summary>
		/// Shared by every instance and created by the first Init; DrawChar indexes it by c - '░',
		/// and DoDispose does not release it.
		/// </summary>
		private static NativeBrush[] pseudoGraphicBrushTemplates;
		/// <summary>
		/// One-byte output buffer for the encoding conversion in DrawChar, reused so no array is
		/// allocated per character.
		/// </summary>
		private byte[] chars;
		/// <summary>
		/// Offset of the glyph origin inside the cell, taken from TerminalFontInfo.GetFontData and
		/// added to ExtTextOut coordinates.
		/// </summary>
		private Point charPos;
		/// <summary>
		/// One-character input buffer paired with chars for Encoding.GetBytes.
		/// </summary>
		private char[] singleChars;
		/// <summary>
		/// Pattern brushes indexed by single-byte character code; FillRect with one of them draws a
		/// bitmap-font glyph in the current text and background colors.
		/// </summary>
		private NativeBrush[] backgrounds;
		private Encoding encoding;
		/// <summary>
		/// Four slots indexed by FontStyle &amp; 3 (Bold = 1, Italic = 2); slots whose style is not
		/// enabled point at the same Font as another slot.
		/// </summary>
		private Font[] fonts;
		private int lastForeColor;
		/// <summary>
		/// GDI font handles created with ToHfont, one per slot of fonts, and released with
		/// DeleteObject in DoDispose.
		/// </summary>
		private IntPtr[] hFonts;
		/// <summary>
		/// Style whose font was last selected into the device context; -1 after
		/// InvalidateGlyphCache so the next text draw selects again.
		/// </summary>
		private int hFontStyleLast;
		/// <summary>
		/// Background ARGB last written into the sample image palette; with hFontSampleColorF it
		/// lets the palette be rebuilt only when a color changes.
		/// </summary>
		private int hFontSampleColorD;
		private int hFontSampleColorF;
		/// <summary>
		/// Four x edges of the 3x3 box-drawing grid: 0, two edges around the center line, and the
		/// cell width.
		/// </summary>
		private int[] pseudoGraphicColumns;
		private int[] pseudoGraphicRows;
		/// <summary>
		/// When nonzero, palette updates go through GdipSetImagePalette with this handle instead of
		/// the managed Palette property.
		/// </summary>
		private IntPtr sampleHDC;
		private static FieldInfo paletteField;
		/// <summary>
		/// Unmanaged ColorPalette memory freed with FreeHGlobal in DoDispose; DrawChar writes the
		/// two colors into it at byte offsets 8 and 12.
		/// </summary>
		private IntPtr samplePalettePtr;
		/// <summary>
		/// Selects the bitmap-font path (byte codes, sampleImage, backgrounds) over TrueType text
		/// rendering in DrawChar.
		/// </summary>
		private bool hFontUsed;
		/// <summary>
		/// Cell rectangle at the origin; Width and Height expose its size and every drawing routine
		/// sizes its fills from it.
		/// </summary>
		private Rectangle charBounds;
		/// <summary>
		/// Built only off Windows: 256 one-character strings so GDI+ drawing of low code points
		/// needs no allocation.
		/// </summary>
		private string[] charStrings;
		/// <summary>
		/// Set only for the shared Default instance, which makes Dispose a no-op.
		/// </summary>
		private bool isDefaultInstance;

		#endregion

		#region TerminalFont()

		/// <summary>
		/// Static initializers run in textual order, so the mask tables below are still null while
		/// this instance is built; Init does not read them.
		/// </summary>
		private static readonly TerminalFont defaultFont = new TerminalFont(true);

		/// <summary>
		/// One entry per character from '▖' to '▟', indexed by c - '▖'; bits 1, 2, 4 and 8 select
		/// the top-left, top-right, bottom-left and bottom-right quadrants for the foreground.
		/// </summary>
		private static byte[] hFontQuadrantMasks = new byte[] { 4, 8, 1, 13, 9, 7, 11, 2, 6, 14 };

		/// <summary>
		/// One mask per code point from U+2500 to U+257F, indexed by c - 0x2500, and tested against
		/// boxCellMasks to decide which grid cells get the foreground.
		/// </summary>
		private static byte[] boxDrawingMasks = new byte[] { 5, 5, 10, 10, 5, 5, 10, 10, 5, 5, 10, 10, 9, 9, 9, 9, 12, 12, 12, 12, 3, 3, 3, 3, 6, 6, 6, 6, 11, 11, 11, 11, 11, 11, 11, 11, 14, 14, 14, 14, 14, 14, 14, 14, 13, 13, 13, 13, 13, 13, 13, 13, 7, 7, 7, 7, 7, 7, 7, 7, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 5, 5, 10, 10, 85, 170, 25, 137, 153, 76, 140, 204, 19, 35, 51, 70, 38, 86, 27, 171, 187, 78, 174, 238, 93, 141, 221, 87, 39, 119, 95, 175, 255, 9, 12, 6, 3, 0, 0, 0, 4, 2, 1, 8, 4, 2, 1, 8, 5, 10, 5, 10 };

		/// <summary>
		/// Nine entries, one per 3x3 grid cell in column-major order (index = column * 3 + row); a
		/// cell is foreground when its entry shares a bit with the character's mask.
		/// </summary>
		private static byte[] boxCellMasks = new byte[] { 0, 4, 0, 2, 15, 8, 0, 1, 0 };

		/// <summary>
		/// Must define everything except bitmaps.
		/// </summary>
		private TerminalFont(bool defaultInstance)
			: this(FontFamily.GenericMonospace, 10)
		{
			// The chained constructor has already run Init, so only the dispose-guard flag is left
			// to set.
			this.isDefaultInstance = defaultInstance;
		}

		/// <summary>
		/// Only the family and size of the given Font are used; its style is ignored, and the
		/// TerminalFontInfo defaults enable both bold and italic slots.
		/// </summary>
		internal TerminalFont(Font font)
		{
			Init(new TerminalFontInfo(font.FontFamily, font.Size));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TerminalFont"/> class.
		/// </summary>
		/// <param name="info">The content information.</param>
		public TerminalFont(TerminalFontInfo info)
		{
			// A null info falls back to GenericMonospace at size 10 with the bold and italic
			// styles enabled.
			if (info == null)
				info = new TerminalFontInfo();
			Init(info);
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="TerminalFont"/> class.
		/// </summary>
		/// <param name="familyName">The font family name.</param>
		/// <param name="emSize">The font size.</param>
		/// <exception cref="System.ArgumentException">Either <paramref name="familyName"/> is not
		/// a valid family name or the font family is not
		/// <see cref="TerminalFont.IsSupportedFamily(FontFamily)">supported</see>.</exception>
		public TerminalFont(string familyName, float emSize)
		{
			// Looks the name up case-insensitively among installed families; both failures surface
			// as ArgumentException on familyName.
			FontFamily family = FindFontFamily(familyName);
			if (family == null)
				throw new ArgumentException("Font family not found.", "familyName");
			if (!IsSupportedFamily(family))
				throw new ArgumentException("Unsupported font family.", "familyName");
			Init(new TerminalFontInfo(family, emSize));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TerminalFont"/> class.
		/// </summary>
		/// <param name="family">The font family.</param>
		/// <param name="emSize">The font size.</param>
		/// <exception cref="System.ArgumentException">
		/// <paramref name="family"/> is not <see cref="TerminalFont.IsSupportedFamily(FontFamily)">supported</see>.
		/// </exception>
		public TerminalFont(FontFamily family, float emSize)
		{
			// IsSupportedFamily throws ArgumentNullException for a null family before this check
			// can report unsupported.
			if (!IsSupportedFamily(family))
				throw new ArgumentException("Unsupported font family.", "family");
			Init(new TerminalFontInfo(family, emSize));
		}

		/// <summary>
		/// Creates a <see cref="TerminalFont"/> from DOS font data.
		/// </summary>
		/// <param name="font">The DOS font data.</param>
		/// <returns>The created font.</returns>
		public static TerminalFont FromDosFont(byte[] font)
		{
			// Uses character spacing by default.
			return new TerminalFont(font, true);
		}

		/// <summary>
		/// Creates a <see cref="TerminalFont"/> from DOS font data.
		/// </summary>
		/// <param name="font">The DOS font data.</param>
		/// <param name="spacing">Whether character spacing is used.</param>
		/// <returns>The created font.</returns>
		public static TerminalFont FromDosFont(byte[] font, bool spacing)
		{
			return new TerminalFont(font, spacing);
		}

		private void Init(TerminalFontInfo info)
		{
			FontFamily family = info.Family;
			float emSize = info.FontSize;

			SizeF extraScale;
			SizeF charSize;
			// On Windows GetFontData also subtracts 0.5 from both extra sizes and may adjust
			// charSize and charPos for specific families.
			info.GetFontData(out extraScale, out charSize, out charPos);

			bool italic = (info.Styles & TerminalFontStyles.Italic) != 0;
			bool bold;

			// Without the Bold flag, slot 0 is regular and the other slots get their own Font only
			// when Styles enables them; for example, Styles = Italic alone gives Regular, Regular,
			// Italic, Italic.
			if (!info.Bold)
			{
				bold = (info.Styles & TerminalFontStyles.Bold) != 0;

				fonts = new Font[0x04];
				fonts[0x00] = new Font(family, emSize, FontStyle.Regular);
				if (bold)
					fonts[0x01] = new Font(family, emSize, FontStyle.Bold);
				else
					fonts[0x01] = fonts[0x00];
				if (italic)
					fonts[0x02] = new Font(family, emSize, FontStyle.Italic);
				else
					fonts[0x02] = fonts[0x00];
				if (bold && italic)
					fonts[0x03] = new Font(family, emSize, FontStyle.Bold | FontStyle.Italic);
				else if (bold)
					fonts[0x03] = fonts[0x01];
				else // either italic or regular
					fonts[0x03] = fonts[0x02];
			}
			else
			{
				// With the Bold flag every slot is bold: slot 1 aliases slot 0, and the italic
				// slots use BoldItalic only when Italic is enabled.
				fonts = new Font[0x04];
				fonts[0x00] = new Font(family, emSize, FontStyle.Bold);
				fonts[0x01] = fonts[0x00];
				if (italic)
				{
					fonts[0x02] = new Font(family, emSize, FontStyle.Bold | FontStyle.Italic);
					fonts[0x03] = fonts[0x02];
				}
				else
				{
					fonts[0x02] = fonts[0x00];
					fonts[0x03] = fonts[0x00];
				}
			}

			// Each slot gets its own handle even when Font objects are shared, so DoDispose can
			// delete all four independently.
			if (NativeMethods.IsWindows)
			{
				hFonts = new IntPtr[0x04];
				for (int i = 0x00; i < 0x04; i++)
					hFonts[i] = fonts[i].ToHfont();
			}
			else
			{
				charStrings = new string[0x100];
				for (int i = 0; i < charStrings.Length; i++)
					charStrings[i] = ((char)i).ToString();
			}

			// The three templates are stored in the order DrawChar uses for '░', '▒' and '▓'.
			if (pseudoGraphicBrushTemplates == null)
			{
				pseudoGraphicBrushTemplates = new NativeBrush[0x03];
				pseudoGraphicBrushTemplates[0x00] = NewPseudoGraphicBrushTemplate(0xEE, 0xBB);
				pseudoGraphicBrushTemplates[0x01] = NewPseudoGraphicBrushTemplate(0x55, 0xAA);
				pseudoGraphicBrushTemplates[0x02] = NewPseudoGraphicBrushTemplate(0x11, 0x44);
			}

			int controlWidth;
			int controlHeight;
			// Measures with fonts[3], the slot that combines every enabled style, through a
			// throwaway 32x32 bitmap.
			using (Bitmap measureImage = new Bitmap(0x20, 0x20))
			using (Graphics sampleGraphics = Graphics.FromImage(measureImage))
			{
				string measureString = "WMH";

				SizeF size = sampleGraphics.MeasureString(measureString, fonts[0x03]);

				// Width is the average advance over the three sample letters plus the extra size,
				// times the family scale: a measured width of 30 with extra -0.5 and scale 1 gives
				// (10 - 0.5) * 1 = 9.5, truncated to 9.
				controlWidth = (int)((size.Width / measureString.Length + extraScale.Width) * charSize.Width);
				controlHeight = (int)((size.Height + extraScale.Height) * charSize.Height);

				// Cells are kept at least 4x4 pixels so the grid and the eighth-based fills below
				// have room.
				controlWidth = Math.Max(controlWidth, 0x04);
				controlHeight = Math.Max(controlHeight, 0x04);

				charBounds = new Rectangle(0, 0, controlWidth, controlHeight);
			}

			// Bounds of pseudographics frames.
			int thinLineWidth = Math.Max(0x01, Math.Min(controlWidth, controlHeight) / 0x07);
			// The center band is thinLineWidth wide, with any odd pixel placed before the center:
			// for a 9x14 cell, thin = 1, before = 1, after = 0, columns become 0, 3, 4, 9 and rows
			// 0, 6, 7, 14.
			int doubleLineBefore = thinLineWidth / 0x02 + (thinLineWidth & 0x01);
			int doubleLineAfter = thinLineWidth / 0x02;

			int centerSplitPointX = controlWidth / 0x02;
			pseudoGraphicColumns = new int[0x04];
			pseudoGraphicColumns[0x00] = 0;
			pseudoGraphicColumns[0x01] = centerSplitPointX - doubleLineBefore;
			pseudoGraphicColumns[0x02] = centerSplitPointX + doubleLineAfter;
			pseudoGraphicColumns[0x03] = controlWidth;

			int centerSplitPointY = controlHeight / 0x02;
			pseudoGraphicRows = new int[0x04];
			pseudoGraphicRows[0x00] = 0;
			pseudoGraphicRows[0x01] = centerSplitPointY - doubleLineBefore;
			pseudoGraphicRows[0x02] = centerSplitPointY + doubleLineAfter;
			pseudoGraphicRows[0x03] = controlHeight;
		}

		/// <summary>
		/// Derives the same cell bounds and 3x3 grid as Init, but from the DOS font's character
		/// size without measuring or creating fonts.
		/// </summary>
		private void InitSize(DosFont font)
		{
			SizeF size = font.GetCharacterSize();
			int controlWidth = Math.Max((int)size.Width, 0x04);
			int controlHeight = Math.Max((int)size.Height, 0x04);
			charBounds = new Rectangle(0, 0, controlWidth, controlHeight);

			// Bounds of pseudographics frames.
			int thinLineWidth = Math.Max(0x01, Math.Min(controlWidth, controlHeight) / 0x07);
			int doubleLineBefore = thinLineWidth / 0x02 + (thinLineWidth & 0x01);
			int doubleLineAfter = thinLineWidth / 0x02;

			int centerSplitPointX = controlWidth / 0x02;
			pseudoGraphicColumns = new int[0x04];
			pseudoGraphicColumns[0x00] = 0;
			pseudoGraphicColumns[0x01] = centerSplitPointX - doubleLineBefore;
			pseudoGraphicColumns[0x02] = centerSplitPointX + doubleLineAfter;
			pseudoGraphicColumns[0x03] = controlWidth;

			int centerSplitPointY = controlHeight / 0x02;
			pseudoGraphicRows = new int[0x04];
			pseudoGraphicRows[0x00] = 0;
			pseudoGraphicRows[0x01] = centerSplitPointY - doubleLineBefore;
			pseudoGraphicRows[0x02] = centerSplitPointY + doubleLineAfter;
			pseudoGraphicRows[0x03] = controlHeight;
		}

		/// <summary>
		/// Builds an 8x8 monochrome pattern with two bytes per row, since monochrome bitmap rows
		/// are word-aligned; only the first byte of each row is used, colorA on even rows and
		/// colorB on odd rows.
		/// </summary>
		private static NativeBrush NewPseudoGraphicBrushTemplate(byte colorA, byte colorB)
		{
			byte[] brushImageData = new byte[2 * 8];
			for (int row = 0; row < 8; row++)
			{
				if ((row & 1) == 0)
				{ // Even
					brushImageData[row * 2] = colorA;
				}
				else
				{ // Odd
					brushImageData[row * 2] = colorB;
				}
			}
			return new PseudoGraphicBrushTemplate(8, 8, brushImageData);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Shared instance that ignores Dispose.
		/// </summary>
		internal static TerminalFont Default
		{
			get { return defaultFont; }
		}

		/// <summary>
		/// Returns slot 0, which is the regular font, or the bold one when the info's Bold flag was
		/// set.
		/// </summary>
		internal Font Font
		{
			get
			{
				if (fonts == null)
					return null;
				if (fonts.Length > 0)
					return fonts[0];
				return null;
			}
		}

		/// <summary>
		/// Gets the height of a character cell.
		/// </summary>
		public int Height
		{
			get { return charBounds.Height; }
		}

		/// <summary>
		/// Gets the width of a character cell.
		/// </summary>
		public int Width
		{
			get { return charBounds.Width; }
		}

		#endregion

		#region Font Families

		/// <summary>
		/// Determines whether the font family with the given name exists and is supported.
		/// </summary>
		/// <param name="familyName">The font family name.</param>
		/// <returns><c>true</c> if the family is supported; otherwise <c>false</c>.</returns>
		public static bool IsSupportedFamily(string familyName)
		{
			// A name that matches no installed family yields false rather than an exception.
			FontFamily family = FindFontFamily(familyName);
			return family != null && IsSupportedFamily(family);
		}

		/// <summary>
		/// Determines whether the given font family is supported.
		/// </summary>
		/// <param name="family">The font family.</param>
		/// <returns><c>true</c> if the family is supported; otherwise <c>false</c>.</returns>
		public static bool IsSupportedFamily(FontFamily family)
		{
			if (family == null)
				throw new ArgumentNullException("family");
			// A family counts as supported only when it has a Regular style.
			return family.IsStyleAvailable(FontStyle.Regular);
		}

		internal static FontFamily FindFontFamily(string familyName)
		{
			if (familyName == null)
				throw new ArgumentNullException("familyName");
			foreach (FontFamily family in FontFamily.Families)
			{
				// Case-insensitive, culture-invariant comparison; the first matching family is
				// returned.
				if (string.Compare(familyName, family.Name, true, CultureInfo.InvariantCulture) == 0)
					return family;
			}
			return null;
		}

		#endregion

		#region Dispose()

		/// <summary>
		/// Managed Font and Bitmap objects are released only when disposing is true, while GDI
		/// handles, brushes and HGlobal palette memory are released on both the Dispose and
		/// finalizer paths.
		/// </summary>
		[SecuritySafeCritical]
		private void DoDispose(bool disposing)
		{
			// Four iterations match the fixed size of fonts and hFonts, and each entry is nulled
			// or zeroed so a second call skips it.
			for (int i = 0x00; i < 0x04; i++)
			{
				if (disposing && fonts != null && fonts[i] != null)
				{
					fonts[i].Dispose();
					fonts[i] = null;
				}
				if (hFonts != null && hFonts[i] != IntPtr.Zero)
				{
					NativeMethods.DeleteObject(hFonts[i]);
					hFonts[i] = IntPtr.Zero;
				}
			}

			if (backgrounds != null)
			{
				for (int i = 0; i < backgrounds.Length; i++)
					backgrounds[i].Dispose();
				backgrounds = null;
			}

			if (disposing && sampleImage != null)
			{
				sampleImage.Dispose();
				sampleImage = null;
				// The handle belongs to the sample image, so it is cleared together with it.
				sampleHDC = IntPtr.Zero;
			}

			if (samplePalettePtr != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(samplePalettePtr);
				samplePalettePtr = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Releases all resources used by this <see cref="TerminalFont"/> object.
		/// </summary>
		public void Dispose()
		{
			// The default font is shared, so disposing it would break every other user.
			if (isDefaultInstance)
				return;
			DoDispose(true);
			// All resources are released, so the finalizer is no longer needed.
			GC.SuppressFinalize(this);
		}

		~TerminalFont()
		{
			DoDispose(false);
		}

		#endregion

		#region Using Terminal Font

		/// <summary>
		/// Draws a pseudographic character.
		/// </summary>
		/// <param name="g">Graphics context.</param>
		/// <param name="c">Character.</param>
		/// <param name="x">X coordinate.</param>
		/// <param name="y">Y coordinate.</param>
		/// <param name="drawForeground">Foreground brush.</param>
		/// <param name="drawBackground">Background brush.</param>
		/// <returns><c>true</c> if the character was drawn; otherwise <c>false</c>.</returns>
		internal bool DrawChar(RasterGraphics g, char c, int x, int y, PseudoGraphicBrush drawForeground, PseudoGraphicBrush drawBackground)
		{
			// Draws into a RasterGraphics with ARGB fills and returns false, drawing nothing, for
			// characters that are neither a handled block element nor in U+2500 to U+257F.
			int colorF = drawForeground.ToArgb();
			int colorB = drawBackground.ToArgb();

			switch (c)
			{
				case ' ':
					g.FillRectangle(x, y, charBounds.Width, charBounds.Height, colorB);
					return true;

				case '▀':
					int filledRectHalf = charBounds.Height / 2;
					g.FillRectangle(x, y, charBounds.Width, filledRectHalf, colorF);
					g.FillRectangle(x, y + filledRectHalf, charBounds.Width, charBounds.Height - filledRectHalf, colorB);
					return true;

				case '▁':
				case '▂':
				case '▃':
				case '▄':
				case '▅':
				case '▆':
				case '▇':
					// step counts eighths from the top that stay background: for '▄' step = 4, so
					// a 14-pixel cell has 7 background rows over 7 foreground rows, and '▁' gives
					// step 7 and 12 background rows.
					int step = '█' - c;
					int filledRectTop = step * charBounds.Height / 8;
					g.FillRectangle(x, y, charBounds.Width, filledRectTop, colorB);
					g.FillRectangle(x, y + filledRectTop, charBounds.Width, charBounds.Height - filledRectTop, colorF);
					return true;

				case '█':
					g.FillRectangle(x, y, charBounds.Width, charBounds.Height, colorF);
					return true;

				case '▉':
				case '▊':
				case '▋':
				case '▌':
				case '▍':
				case '▎':
				case '▏':
					// thickness is the number of foreground eighths from the left: '▌' gives 4, so
					// a 9-pixel cell fills 4 * 9 / 8 = 4 columns, and '▏' gives 1.
					int thickness = '▐' - c;
					int filledRectWidth = thickness * charBounds.Width / 8;
					g.FillRectangle(x, y, filledRectWidth, charBounds.Height, colorF);
					g.FillRectangle(x + filledRectWidth, y, charBounds.Width - filledRectWidth, charBounds.Height, colorB);
					return true;

				case '▐':
					int halfWidth = charBounds.Width / 2;
					g.FillRectangle(x, y, halfWidth, charBounds.Height, colorB);
					g.FillRectangle(x + halfWidth, y, charBounds.Width - halfWidth, charBounds.Height, colorF);
					return true;

				case '░':
				case '▒':
				case '▓':
					g.FillRectangle(x, y, charBounds.Width, charBounds.Height, colorB);
					// Index is 1, 2 or 3 for '░', '▒' and '▓'; with a fully opaque foreground the
					// alpha becomes 255 >> 2 = 63, 510 >> 2 = 127 or 765 >> 2 = 191.
					int pseudoGraphicBrushIndex = c - '▐';
					int pseudoGraphicBrushAlpha = pseudoGraphicBrushIndex * drawForeground.Color.A >> 2;
					// Repacks the foreground RGB with the scaled alpha so the second fill blends
					// over the background drawn just before.
					int pseudoGraphicForeColor = ((pseudoGraphicBrushAlpha << 24) | (drawForeground.Color.R << 16) | (drawForeground.Color.G << 8) | drawForeground.Color.B);
					g.FillRectangle(x, y, charBounds.Width, charBounds.Height, pseudoGraphicForeColor);
					return true;

				case '▔':
					// Top line one eighth of the cell high, so cells under 8 pixels tall get a
					// zero-height line.
					int lineThickness = charBounds.Height / 8;
					g.FillRectangle(x, y, charBounds.Width, lineThickness, colorF);
					g.FillRectangle(x, y + lineThickness, charBounds.Width, charBounds.Height - lineThickness, colorB);
					return true;

				case '▕':
					// Foreground covers what is left of the width after seven eighths of
					// background.
					int leftWidth = 7 * charBounds.Width / 8;
					g.FillRectangle(x, y, leftWidth, charBounds.Height, colorB);
					g.FillRectangle(x + leftWidth, y, charBounds.Width - leftWidth, charBounds.Height, colorF);
					return true;

				case '▖':
				case '▗':
				case '▘':
				case '▙':
				case '▚':
				case '▛':
				case '▜':
				case '▝':
				case '▞':
				case '▟':
					byte quadrantMask = hFontQuadrantMasks[c - '▖'];
					int centerX = charBounds.Width / 2;
					int centerY = charBounds.Height / 2;
					// qm takes the values 1, 2, 4 and 8, each mapped to one quadrant by the switch
					// below.
					for (int qm = 0x01; qm <= 0x08; qm <<= 1)
					{
						int quadrantColor;
						if ((quadrantMask & qm) != 0)
							quadrantColor = colorF;
						else
							quadrantColor = colorB;

						switch (qm)
						{
							case 0x01:
								g.FillRectangle(x, y, centerX, centerY, quadrantColor);
								break;
							case 0x02:
								g.FillRectangle(x + centerX, y, charBounds.Width - centerX, centerY, quadrantColor);
								break;
							case 0x04:
								g.FillRectangle(x, y + centerY, centerX, charBounds.Height - centerY, quadrantColor);
								break;
							case 0x08:
								g.FillRectangle(x + centerX, y + centerY, charBounds.Width - centerX, charBounds.Height - centerY, quadrantColor);
								break;
						}
					}
					return true;

				case '■':
					g.FillRectangle(x, y, charBounds.Width, charBounds.Height, colorB);
					// A centered square half the cell wide and high, inset by a quarter on each
					// side.
					g.FillRectangle(x + charBounds.Width / 4, y + charBounds.Height / 4, charBounds.Width / 2, charBounds.Height / 2, colorF);
					return true;

				default:
					// Anything past the handled block characters outside the box-drawing range is
					// rejected here.
					if (c < '\x2500' || c > '\x257F')
						return false;
					break;
			}

			// Box drawing characters are composed of 3x3 cells.
			int boxMask = boxDrawingMasks[c - '\x2500'];
			int boxCell = 0;
			// Columns on the outside and rows on the inside, so boxCell matches the column-major
			// order of boxCellMasks.
			for (int column = 0; column < 3; column++)
			{
				for (int row = 0; row < 3; row++)
				{
					int cellColor;
					if ((boxCellMasks[boxCell] & boxMask) != 0)
						cellColor = colorF;
					else
						cellColor = colorB;
					// Each cell spans adjacent grid edges: with columns 0, 3, 4, 9, column 1
					// starts at x + 3 and is 1 pixel wide.
					g.FillRectangle(x + pseudoGraphicColumns[column], y + pseudoGraphicRows[row],
						pseudoGraphicColumns[column + 1] - pseudoGraphicColumns[column],
						pseudoGraphicRows[row + 1] - pseudoGraphicRows[row], cellColor);
					boxCell++;
				}
			}
			return true;
		}

		/// <summary>
		/// With a zero hdc the cell is drawn through GDI+ on g; otherwise through GDI on hdc, using
		/// the cached color and font selections.
		/// </summary>
		[SecuritySafeCritical]
		internal void DrawChar(Graphics g, IntPtr hdc, char c, int x, int y, FontStyle style, PseudoGraphicBrush foreBrush, PseudoGraphicBrush backBrush)
		{
			if (foreBrush == null)
				throw new InvalidOperationException("Foreground brush cannot be null.");
			if (backBrush == null)
				throw new InvalidOperationException("Background brush cannot be null.");

			// The single-byte code is computed only for the bitmap-font path, where it indexes the
			// atlas and the background brushes.
			byte bCp437 = 0;
			if (hFontUsed)
			{
				// Printable ASCII maps directly; other characters go through the configured
				// encoding.
				if (c >= ' ' && c < '\x007F')
					bCp437 = (byte)c;
				else
				{ // Convert unicode character to one-byte character based on text encoding.
					// Cleared first so a conversion that writes no byte leaves code 0.
					chars[0] = 0;
					singleChars[0] = c;
					encoding.GetBytes(singleChars, 0, 1, chars, 0);
					bCp437 = chars[0];
				}
			}

			if (hdc == IntPtr.Zero)
			{ // Method below is using GDI+, which is slower when rendering on screen.
				if (hFontUsed)
				{
					int backgroundARGB = backBrush.Color.ToArgb(), foregroundARGB = foreBrush.Color.ToArgb();
					// Palette updates are costly, so they happen only when either color differs
					// from the last one used.
					if (hFontSampleColorD != backgroundARGB || hFontSampleColorF != foregroundARGB)
					{
						hFontSampleColorD = backgroundARGB;
						hFontSampleColorF = foregroundARGB;

						if (sampleHDC != IntPtr.Zero)
						{
							// These offsets follow the Flags and Count fields of the native
							// ColorPalette, so they are entries 0 and 1.
							Marshal.WriteInt32(samplePalettePtr, 8, backgroundARGB);
							Marshal.WriteInt32(samplePalettePtr, 12, foregroundARGB);

							NativeMethods.GdipSetImagePalette(sampleHDC, samplePalettePtr);
						}
						else
						{ // Need Indexed pixel format and two colors.
							// Image.Palette returns a copy, so the edited palette must be assigned
							// back to take effect.
							ColorPalette samplePalette = sampleImage.Palette;
							samplePalette.Entries[0] = backBrush.Color;
							samplePalette.Entries[1] = foreBrush.Color;
							sampleImage.Palette = samplePalette;
						}
					}
					int sourceY = charBounds.Height;
					// Source cell in the atlas: byte 0x41 with sampleCharWidth 9 and height 14
					// starts at (9, 56).
					Rectangle sampleSection = new Rectangle((bCp437 & 0x0F) * sampleCharWidth, (bCp437 >> 4) * sourceY, charBounds.Width, sourceY);

					g.DrawImage(sampleImage, x, y, sampleSection, GraphicsUnit.Pixel);
				}
				else
				{ // When using TrueType
					// Only the bold and italic bits pick the font slot; underline and strikeout
					// are not drawn on this path.
					int styleIndex = (byte)style & 0x3;
					Font font = fonts[styleIndex];
					RectangleF outputRect = new RectangleF(x, y, charBounds.Width, charBounds.Height);
					// Clipping to the cell makes Clear paint only this cell's background.
					g.SetClip(outputRect);
					g.Clear(backBrush.Color);
					g.ResetClip();
					if (c != ' ')
					{
						string drawString;
						if (c <= 255)
							drawString = charStrings[(int)c];
						else
							drawString = c.ToString();
						g.DrawString(drawString, font, foreBrush.ManagedBrush, outputRect, StringFormat.GenericTypographic);
					}
				}
				return;
			}

			NativeMethods.NativeRect drawingRect = new NativeMethods.NativeRect(x, y, charBounds.Width, charBounds.Height);

			// Space and the full block skip the glyph brushes and are painted as plain fills in
			// the switch below.
			if (hFontUsed && c != ' ' && c != '\x2588')
			{ // We use font
				SetPixelTextColors(hdc, foreBrush.ColorRef, backBrush.ColorRef);
				// The glyph brush is drawn in the text and background colors just set, which
				// paints glyph and background in one fill.
				NativeMethods.FillRect(hdc, ref drawingRect, backgrounds[bCp437].Handle);

				if ((style & FontStyle.Underline) != 0)
				{
					// One-pixel underline at fourteen sixteenths of the height, row 14 for a
					// 16-pixel cell.
					drawingRect = new NativeMethods.NativeRect(x, y + (charBounds.Height * 14) / 16, charBounds.Width, 1);
					NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
				}
				return;
			}

			switch (c)
			{
				case ' ':
					NativeMethods.FillRect(hdc, ref drawingRect, backBrush.Handle);
					// A styled space falls through to the text path below, which handles the
					// underline.
					if ((style & (FontStyle.Underline | FontStyle.Strikeout)) == 0)
						return; // Full screen background.
					break;

				// Cells under 16 pixels draw the underscore as a one-pixel line on the bottom row,
				// one pixel short of full width; taller cells fall through to text rendering.
				case '_':
					// For console fonts
					if (charBounds.Height < 0x10)
					{
						NativeMethods.FillRect(hdc, ref drawingRect, backBrush.Handle);

						drawingRect = new NativeMethods.NativeRect(0, charBounds.Height - 1, charBounds.Width - 1, 1);
						drawingRect.Offset(x, y);
						NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
						return;
					}
					break;

				case '▀':
					drawingRect = new NativeMethods.NativeRect(0, 0, charBounds.Width, charBounds.Height / 2);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
					drawingRect = new NativeMethods.NativeRect(0, charBounds.Height / 2, charBounds.Width, charBounds.Height - charBounds.Height / 2);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, backBrush.Handle);
					return;

				case '▁':
				case '▂':
				case '▃':
				case '▄':
				case '▅':
				case '▆':
				case '▇':
					int step = '█' - c;
					int filledRectTop = step * charBounds.Height / 8;
					drawingRect = new NativeMethods.NativeRect(0, 0, charBounds.Width, filledRectTop);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, backBrush.Handle);
					drawingRect = new NativeMethods.NativeRect(0, filledRectTop, charBounds.Width, charBounds.Height - filledRectTop);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
					return;

				case '█':
					NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
					return;

				case '▉':
				case '▊':
				case '▋':
				case '▌':
				case '▍':
				case '▎':
				case '▏':
					// 1/8th thickness.
					int thickness = '▐' - c;
					int xWidth = thickness * charBounds.Width / 8;
					drawingRect = new NativeMethods.NativeRect(0, 0, xWidth, charBounds.Height);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
					drawingRect = new NativeMethods.NativeRect(xWidth, 0, charBounds.Width - xWidth, charBounds.Height);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, backBrush.Handle);
					return;

				case '▐':
					drawingRect = new NativeMethods.NativeRect(0, 0, charBounds.Width / 2, charBounds.Height);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, backBrush.Handle);
					drawingRect = new NativeMethods.NativeRect(charBounds.Width / 2, 0, charBounds.Width - charBounds.Width / 2, charBounds.Height);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
					return;

				case '░':
				case '▒':
				case '▓':
					SetPixelTextColors(hdc, foreBrush.ColorRef, backBrush.ColorRef);
					// The monochrome template takes the current text and background colors, giving
					// the shade in the brush colors.
					NativeMethods.FillRect(hdc, ref drawingRect, pseudoGraphicBrushTemplates[c - '░'].Handle);
					return;

				case '▔':
					int lineThickness = charBounds.Height / 8;
					drawingRect = new NativeMethods.NativeRect(0, 0, charBounds.Width, lineThickness);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
					drawingRect = new NativeMethods.NativeRect(0, lineThickness, charBounds.Width, charBounds.Height - lineThickness);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, backBrush.Handle);
					return;

				case '▕':
					int leftWidth = 7 * charBounds.Width / 8;
					drawingRect = new NativeMethods.NativeRect(0, 0, leftWidth, charBounds.Height);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, backBrush.Handle);
					drawingRect = new NativeMethods.NativeRect(leftWidth, 0, charBounds.Width - leftWidth, charBounds.Height);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
					return;

				case '▖':
				case '▗':
				case '▘':
				case '▙':
				case '▚':
				case '▛':
				case '▜':
				case '▝':
				case '▞':
				case '▟':
					byte quadrantMask = hFontQuadrantMasks[c - '▖'];
					int centerX = charBounds.Width / 2;
					int centerY = charBounds.Height / 2;
					for (int qm = 0x01; qm <= 0x08; qm <<= 1)
					{
						IntPtr colorBrush;
						if ((quadrantMask & qm) != 0)
							colorBrush = foreBrush.Handle;
						else
							colorBrush = backBrush.Handle;

						switch (qm)
						{
							case 0x01:
								drawingRect = new NativeMethods.NativeRect(0, 0, centerX, centerY);
								drawingRect.Offset(x, y);
								NativeMethods.FillRect(hdc, ref drawingRect, colorBrush);
								break;
							case 0x02:
								drawingRect = new NativeMethods.NativeRect(centerX, 0, charBounds.Width - centerX, centerY);
								drawingRect.Offset(x, y);
								NativeMethods.FillRect(hdc, ref drawingRect, colorBrush);
								break;
							case 0x04:
								drawingRect = new NativeMethods.NativeRect(0, centerY, centerX, charBounds.Height - centerY);
								drawingRect.Offset(x, y);
								NativeMethods.FillRect(hdc, ref drawingRect, colorBrush);
								break;
							case 0x08:
								drawingRect = new NativeMethods.NativeRect(centerX, centerY, charBounds.Width - centerX, charBounds.Height - centerY);
								drawingRect.Offset(x, y);
								NativeMethods.FillRect(hdc, ref drawingRect, colorBrush);
								break;
						}
					}
					return;

				case '■':
					NativeMethods.FillRect(hdc, ref drawingRect, backBrush.Handle);

					drawingRect = new NativeMethods.NativeRect(charBounds.Width / 4, charBounds.Height / 4, charBounds.Width / 2, charBounds.Height / 2);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
					return;
			}

			// Characters outside the box-drawing range that no case handled are drawn as font
			// text.
			if (c < '\x2500' || c > '\x257F')
			{
				SetPixelTextColors(hdc, foreBrush.ColorRef, backBrush.ColorRef);

				// x is the cell's horizontal center plus charPos.X.
				int preciseX = x + charPos.X + charBounds.Width / 2;
				int preciseY = y + charPos.Y;

				int styleIndex = (byte)style & 0x3;
				if (c != ' ')
				{
					// Compares the whole style, underline and strikeout included, so a change in
					// those bits also triggers SelectObject.
					if (hFontStyleLast != (int)style)
					{ // Cache font style to make it faster.
						hFontStyleLast = (int)style;
						NativeMethods.SelectObject(hdc, hFonts[styleIndex]);
					}
					// 6 = ETO_OPAQUE | ETO_CLIPPED
					NativeMethods.ExtTextOut(hdc, preciseX, preciseY, 6, ref drawingRect, ref c, 1, IntPtr.Zero);
				}

				if ((style & FontStyle.Underline) != 0)
				{
					// Tall cells with GDI fonts underline by drawing two '_' glyphs, shifted left
					// and right by a fifth of the cell width, so a 10-pixel cell places them 2
					// pixels either side of center.
					if (charBounds.Height >= 0x10 && hFonts != null)
					{
						// Records the style as selected, then switches to the regular font for the
						// underscores when the style differs from regular.
						hFontStyleLast = (int)style;
						if (hFontStyleLast != 0)
							NativeMethods.SelectObject(hdc, hFonts[0]);
						// Transparent mode keeps the second underscore from erasing the character
						// and the first underscore; opaque mode is restored afterwards.
						NativeMethods.SetBkMode(hdc, 1); // TRANSPARENT

						c = '_';

						int underlineOffset = charBounds.Width / 5;

						preciseX -= underlineOffset;
						// 4 = ETO_CLIPPED
						NativeMethods.ExtTextOut(hdc, preciseX, preciseY, 4, ref drawingRect, ref c, 1, IntPtr.Zero);
						preciseX += underlineOffset * 2;
						NativeMethods.ExtTextOut(hdc, preciseX, preciseY, 4, ref drawingRect, ref c, 1, IntPtr.Zero);

						NativeMethods.SetBkMode(hdc, 2); // OPAQUE

						if (hFontStyleLast != 0)
						{
							// Puts the styled font back so hFontStyleLast again matches the font
							// selected into the DC.
							NativeMethods.SelectObject(hdc, hFonts[styleIndex]);
							return;
						}
					}
					else
					{
						// Otherwise the underline is a one-pixel fill across the bottom row.
						drawingRect = new NativeMethods.NativeRect(0, charBounds.Height - 1, charBounds.Width, 1);
						drawingRect.Offset(x, y);
						NativeMethods.FillRect(hdc, ref drawingRect, foreBrush.Handle);
					}
				}
				return;
			}

			// Box drawing characters are composed of 3x3 cells.
			int boxMask = boxDrawingMasks[c - '\x2500'];
			int boxCell = 0;
			// Same column-major traversal of the 3x3 grid as the RasterGraphics overload, with
			// brush handles in place of ARGB values.
			for (int column = 0; column < 3; column++)
			{
				for (int row = 0; row < 3; row++)
				{
					IntPtr cellBrush;
					if ((boxCellMasks[boxCell] & boxMask) != 0)
						cellBrush = foreBrush.Handle;
					else
						cellBrush = backBrush.Handle;
					drawingRect = new NativeMethods.NativeRect(pseudoGraphicColumns[column], pseudoGraphicRows[row],
						pseudoGraphicColumns[column + 1] - pseudoGraphicColumns[column],
						pseudoGraphicRows[row + 1] - pseudoGraphicRows[row]);
					drawingRect.Offset(x, y);
					NativeMethods.FillRect(hdc, ref drawingRect, cellBrush);
					boxCell++;
				}
			}
		}

		/// <summary>
		/// -1 matches no style value and no COLORREF (whose high byte is zero), so the next draw
		/// reselects the font and resets both colors.
		/// </summary>
		internal void InvalidateGlyphCache()
		{
			hFontStyleLast = -1;
			lastForeColor = -1;
			lastBackColor = -1;
		}

		#endregion

		#region Private Helper Methods

		/// <summary>
		/// Skips SetTextColor and SetBkColor when a color is unchanged; these colors drive both
		/// ExtTextOut output and monochrome pattern brush fills.
		/// </summary>
		[SecuritySafeCritical]
		private void SetPixelTextColors(IntPtr hdc, int foreColor, int backColor)
		{
			if (lastForeColor != foreColor)
			{
				NativeMethods.SetTextColor(hdc, foreColor);
				lastForeColor = foreColor;
			}
			if (lastBackColor != backColor)
			{
				NativeMethods.SetBkColor(hdc, backColor);
				lastBackColor = backColor;
			}
		}

		#endregion
	}
}
