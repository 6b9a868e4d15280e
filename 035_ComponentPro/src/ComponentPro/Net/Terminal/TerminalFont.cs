/*
 * Draws single terminal character cells, either from a 256-glyph DOS bitmap font or from a system
 * font family in four style variants. The DOS constructor turns the raw font bytes into one
 * pattern brush per glyph, or into one 16-by-16 glyph atlas bitmap, depending on c_SZX.c_K0X. The
 * family constructors build the style fonts and then their handles or one-character strings, and
 * measure the cell size and the grid used for box-drawing characters. DrawChar renders one cell
 * through a Graphics object, or through c_SZX calls on a device context when hdc is nonzero. On
 * that context path it fills block, shade, quadrant and box-drawing characters itself as
 * rectangles, caching colors and the selected font until ResetState clears them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using ComponentPro;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Owns fonts, font handles, glyph brushes, a glyph bitmap and unmanaged palette memory;
    /// Dispose releases them, except on the shared default instance, which ignores Dispose.
    /// </summary>
    public sealed class TerminalFont : IDisposable
    {
        /// <summary>
        /// Option flags passed to ExtTextOut: EtoOpaque also fills the rectangle with the
        /// background color, and EtoClipped clips the glyph to that rectangle.
        /// </summary>
        private const int EtoOpaque = 2;
        private const int EtoClipped = 4;

        /// <summary>
        /// Size of one character cell with its origin at 0,0; Width and Height report it, and every
        /// drawing offset below is relative to it.
        /// </summary>
        private Rectangle cellBounds;
        /// <summary>
        /// Set only by the byte-array constructor; it selects the glyph-code lookup and the brush
        /// or atlas paths in DrawChar.
        /// </summary>
        private bool isDosFont;
        /// <summary>
        /// When set, Dispose does nothing, so callers of the shared Default instance cannot release
        /// it for everyone else.
        /// </summary>
        private bool isShared;

        /// <summary>
        /// Four variants indexed by FontStyle &amp; 3 (regular, bold, italic, bold italic);
        /// unavailable styles alias an earlier slot.
        /// </summary>
        private Font[] fonts;
        /// <summary>
        /// Filled by TerminalFontInfo.c_OGY; added to the text position on the device-context path.
        /// </summary>
        private Point textOffset;

        /// <summary>
        /// One handle per fonts slot, created only when c_SZX.c_K0X is set; each is selected by
        /// style index and deleted in Dispose.
        /// </summary>
        private IntPtr[] fontHandles;
        /// <summary>
        /// Cached one-character strings for codes 0 to 255, so the Graphics path does not allocate
        /// a string per cell for those codes.
        /// </summary>
        private string[] charStrings;
        /// <summary>
        /// One brush per DOS glyph code, built only when c_SZX.c_K0X is set.
        /// </summary>
        private c_H[] glyphBrushes;

        /// <summary>
        /// Glyph atlas used when c_SZX.c_K0X is not set: 16 glyphs per row and 16 rows, one bit per
        /// pixel, with a two-entry palette for background and foreground.
        /// </summary>
        private Bitmap glyphBitmap;
        /// <summary>
        /// Horizontal distance in pixels between glyphs in the atlas: 16 with 9-pixel spacing, 8
        /// otherwise.
        /// </summary>
        private int glyphPitch;
        /// <summary>
        /// Pointer read from glyphBitmap through reflection; when nonzero, palette changes go
        /// straight through GdipSetImagePalette instead of the Palette property.
        /// </summary>
        private IntPtr nativeImage;
        /// <summary>
        /// Unmanaged 16-byte palette block: a flags word, an entry count of 2, then the background
        /// and foreground ARGB values written by DrawChar.
        /// </summary>
        private IntPtr palettePtr;
        /// <summary>
        /// Last colors written into the atlas palette; -1 forces the first DrawChar to write them.
        /// </summary>
        private int lastForeColor;
        private int lastBackColor;
        /// <summary>
        /// Static, yet reassigned by every DOS atlas constructor; it holds the non-public Image
        /// field found by name.
        /// </summary>
        private static FieldInfo nativeImageField;

        /// <summary>
        /// Encoding used to map characters outside printable ASCII to a DOS code; the one-element
        /// buffers are reused on every call to avoid allocation.
        /// </summary>
        private Encoding encoding;
        private char[] charBuffer;
        private byte[] byteBuffer;

        /// <summary>
        /// Four edges each, dividing the cell into a 3-by-3 grid whose middle band is the line
        /// thickness; box-drawing characters fill these nine parts.
        /// </summary>
        private int[] columnEdges;
        private int[] rowEdges;

        /// <summary>
        /// Indexed by character - 0x2596; bit 1, 2, 4 and 8 mark the top-left, top-right,
        /// bottom-left and bottom-right quadrants drawn in the foreground.
        /// </summary>
        private static byte[] quadrantMasks = new byte[] {0x04, 0x08, 0x01, 0x0D, 0x09, 0x07, 0x0B, 0x02, 0x06, 0x0E};

        /// <summary>
        /// 128 entries indexed by character - 0x2500; each entry is matched bit by bit against
        /// boxCellMasks to choose which of the nine grid parts get the foreground.
        /// </summary>
        private static byte[] boxMasks = new byte[]
                                          {
                                              0x05, 0x05, 0x0A, 0x0A, 0x05, 0x05, 0x0A, 0x0A,
                                              0x05, 0x05, 0x0A, 0x0A, 0x09, 0x09, 0x09, 0x09,
                                              0x0C, 0x0C, 0x0C, 0x0C, 0x03, 0x03, 0x03, 0x03,
                                              0x06, 0x06, 0x06, 0x06, 0x0B, 0x0B, 0x0B, 0x0B,
                                              0x0B, 0x0B, 0x0B, 0x0B, 0x0E, 0x0E, 0x0E, 0x0E,
                                              0x0E, 0x0E, 0x0E, 0x0E, 0x0D, 0x0D, 0x0D, 0x0D,
                                              0x0D, 0x0D, 0x0D, 0x0D, 0x07, 0x07, 0x07, 0x07,
                                              0x07, 0x07, 0x07, 0x07, 0x0F, 0x0F, 0x0F, 0x0F,
                                              0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F,
                                              0x0F, 0x0F, 0x0F, 0x0F, 0x05, 0x05, 0x0A, 0x0A,
                                              0x55, 0xAA, 0x19, 0x89, 0x99, 0x4C, 0x8C, 0xCC,
                                              0x13, 0x23, 0x33, 0x46, 0x26, 0x56, 0x1B, 0xAB,
                                              0xBB, 0x4E, 0xAE, 0xEE, 0x5D, 0x8D, 0xDD, 0x57,
                                              0x27, 0x77, 0x5F, 0xAF, 0xFF, 0x00, 0x00, 0x00,
                                              0x00, 0x00, 0x00, 0x00, 0x04, 0x02, 0x01, 0x08,
                                              0x04, 0x02, 0x01, 0x08, 0x05, 0x0A, 0x05, 0x0A
                                          };

        /// <summary>
        /// One entry per grid part, in the order DrawChar visits them: column by column, top to
        /// bottom within each column.
        /// </summary>
        private static byte[] boxCellMasks = new byte[]
                                          {
                                              0x00, 0x04, 0x00, 0x02, 0x0F,
                                              0x08, 0x00, 0x01, 0x00
                                          };


        /// <summary>
        /// Device-context state caches for SetColors and font selection; -1 means unknown. They
        /// start at 0, so ResetState must run before the first draw or a first value of 0 would be
        /// skipped.
        /// </summary>
        private int selectedStyle;
        private int currentTextColor;
        private int currentBackColor;

        /// <summary>
        ///     Gets the shared default font.
        /// </summary>
        internal static TerminalFont Default
        {
            get { return defaultFont; }
        }


        /// <summary>
        /// Built with the generic monospace family at size 10 and marked shared, so Dispose on it
        /// has no effect.
        /// </summary>
        private static readonly TerminalFont defaultFont = new TerminalFont(true);

        internal Font RegularFont
        {
            get
            {
                // Null before any fonts are built, which is the case for DOS fonts, since only
                // Initialize fills this array.
                if (fonts == null) return null;
                if (fonts.Length > 0) return fonts[0];
                return null;
            }
        }

        /// <summary>
        ///     Gets the width of the client area in pixels for a single character.
        /// </summary>
        /// <value>An <see cref="int" /> representing the client area width.</value>
        public int Width
        {
            get { return cellBounds.Width; }
        }

        /// <summary>
        ///     Gets the height of the client area of in pixels for a single character.
        /// </summary>
        /// <value>An <see cref="int" /> representing the client area height.</value>
        public int Height
        {
            get { return cellBounds.Height; }
        }

        /// <summary>
        /// Builds an 8-by-8 two-row repeating pattern brush: even rows get evenRow and odd rows get
        /// oddRow, for example Block(0x55, 0xAA) gives a checkerboard.
        /// </summary>
        private static c_H Block(byte evenRow, byte oddRow)
        {
            // Two bytes per row for 8 rows; only the first byte of each pair is set and the second
            // stays 0.
            byte[] mask = new byte[16];
            for (int i = 0; i < 8; ++i)
            {
                if ((i & 1) == 0)
                {
                    mask[2*i] = evenRow;
                }
                else
                {
                    mask[2*i] = oddRow;
                }
            }
            return new c_UZX(8, 8, mask);
        }

        /// <summary>
        ///     Creates a new instance with a specified DOS font.
        /// </summary>
        /// <param name="font">The font to be used. Must have a length of 4096 or 2048.</param>
        /// <returns>An initialized <see cref="TerminalFont" /> instance.</returns>
        public static TerminalFont FromDosFont(byte[] font)
        {
            return new TerminalFont(font, true);
        }

        /// <summary>
        ///     Creates a new instance with a specified DOS font and line spacing.
        /// </summary>
        /// <param name="font">The font to be used. Must have a length of 4096 or 2048.</param>
        /// <param name="spacing">Indicates whether 9-pixel line spacing should be used.</param>
        /// <returns>An initialized <see cref="TerminalFont" /> instance.</returns>
        public static TerminalFont FromDosFont(byte[] font, bool spacing)
        {
            return new TerminalFont(font, spacing);
        }

        /// <summary>
        /// Cell height comes from the byte count, 256 glyphs of one byte per row: 4096 bytes give
        /// 16 rows and 2048 give 8. Width is 9 with spacing, else 8.
        /// </summary>
        [SecuritySafeCritical] private TerminalFont(byte[] font, bool spacing)

        {
            if (font == null)
                throw new ArgumentNullException("font");
            // Any other length is rejected here, so the height is always 8 or 16, which the atlas
            // row arithmetic below relies on.
            if (font.Length != 4096 && font.Length != 2048)
                throw new ArgumentException("Unrecognized font format.", "font");
            isDosFont = true;

            cellBounds = new Rectangle(0, 0, spacing ? 9 : 8, font.Length/256);
            // Two build modes: per-glyph brushes when c_SZX.c_K0X is set, otherwise one bitmap
            // atlas drawn through a palette.
            if (c_SZX.c_K0X)
            {
                glyphBrushes = new c_H[256];
                // 32 bytes is two bytes per row for up to 16 rows; the buffer is reused for every
                // glyph and overwritten row by row.
                byte[] mask = new byte[32];
                for (int i = 0; i < 256; ++i)
                {
                    for (int j = 0; j < cellBounds.Height; ++j)
                    {
                        byte b = font[i*cellBounds.Height + j];
                        // Font bits are stored inverted in the brush mask, so an empty font bit
                        // becomes a set mask bit.
                        mask[j*2] = (byte) ~b;
                        if (cellBounds.Width == 9)
                        {
                            // Only for codes 0xC0 to 0xDF, the ninth column repeats the glyph's
                            // rightmost pixel (bit 0 shifted to bit 7 before inverting), so lines
                            // in those glyphs join across cells.
                            if ((i & 0xE0) == 0xC0)
                            {
                                mask[j*2 + 1] = (byte) ~(b << 7);
                            }
                            else
                            {
                                // Every other code gets 0xFF in the ninth column, the same value
                                // an empty font bit has after inversion.
                                mask[j*2 + 1] = 0xFF;
                            }
                        }
                    }
                    glyphBrushes[i] = new c_UZX(cellBounds.Width, cellBounds.Height, mask);
                }
            }
            else
            {
                // One bit per pixel, so each atlas byte holds 8 pixels and a glyph row fits in one
                // byte.
                PixelFormat fmt = PixelFormat.Format1bppIndexed;

                // With spacing, each glyph gets 16 pixels (two bytes) of width, so 16 glyphs need
                // 256 pixels; without spacing, 8 pixels each, 128 in total.
                Rectangle bounds = new Rectangle(0, 0, spacing ? 256 : 128, cellBounds.Height*16);
                glyphBitmap = new Bitmap(bounds.Width, bounds.Height, fmt);
                BitmapData dim = glyphBitmap.LockBits(bounds, ImageLockMode.WriteOnly, fmt);

                IntPtr ptr = dim.Scan0;
                int k = 0;
                // Advance in bytes per glyph: with spacing only the first of each glyph's two
                // bytes is written.
                int inc = spacing ? 2 : 1;
                // Padding bytes at the end of each locked row; adding it after a row moves k to
                // the next scanline.
                int stride = dim.Stride - dim.Width/8;

                int height = cellBounds.Height;
                int tmp0 = height - 1;
                // Shift that turns a pixel row into an atlas glyph row: log2 of the height, 4 for
                // 16 and 3 for 8, which works only because the height is a power of two.
                int tmp1 = height == 16 ? 4 : 3;

                glyphPitch = spacing ? 16 : 8;

                for (int y = 0; y < bounds.Height; ++y)
                {
                    int i = (y >> tmp1)*16;
                    i *= height;
                    i += y & tmp0;

                    for (int x = 0; x < bounds.Width; x += glyphPitch)
                    {
                        // Each step right moves to the next glyph in the same atlas row, which
                        // lies height bytes later in the font data.
                        Marshal.WriteByte(ptr, k, font[i]);
                        k += inc;
                        i += height;
                    }
                    // Skips the row padding; k already ended on the last written byte position of
                    // the row.
                    k += stride;
                }
                glyphBitmap.UnlockBits(dim);

                // Looks up a non-public instance field of Image under either of two names; when
                // neither exists, DrawChar falls back to the Palette property.
                nativeImageField = typeof (Image).GetField("nativeObject", BindingFlags.Instance | BindingFlags.NonPublic);
                if (nativeImageField == null)
                    nativeImageField = typeof (Image).GetField("nativeImage", BindingFlags.Instance | BindingFlags.NonPublic);
                
                if (nativeImageField != null)
                {
                    object temp = nativeImageField.GetValue(glyphBitmap);
                    if (temp is IntPtr)
                        nativeImage = (IntPtr) temp;

                    // Only allocated when the field was found; offsets 8 and 12 are left for
                    // DrawChar to fill with colors.
                    palettePtr = Marshal.AllocHGlobal(16);
                    Marshal.WriteInt32(palettePtr, 0, 0);
                    Marshal.WriteInt32(palettePtr, 4, 2);
                }
                // -1 never equals a real ARGB value from the check in DrawChar, so the first draw
                // always writes the palette.
                lastBackColor = -1;
                lastForeColor = -1;
            }
            // The encoding object returned by c_MW.c_VW for IBM437, used for characters outside
            // 0x20 to 0x7E.
            encoding = c_MW.c_VW("IBM437");
            charBuffer = new char[1];
            byteBuffer = new byte[1];
        }

        /// <summary>
        /// Delegates to the family constructor with the generic monospace family and size 10; the
        /// flag only controls whether Dispose is ignored.
        /// </summary>
        private TerminalFont(bool shared)
            : this(FontFamily.GenericMonospace, 10.0f)
        {
            isShared = shared;
        }

        /// <summary>
        /// Case-insensitive, culture-invariant match against installed families; returns the first
        /// match, or null when none matches.
        /// </summary>
        internal static FontFamily FindFamily(string familyName)
        {
            if (familyName == null) throw new ArgumentNullException("familyName");
            foreach (FontFamily family in FontFamily.Families)
                if (String.Compare(familyName, family.Name, true, CultureInfo.InvariantCulture) == 0)
                    return family;
            return null;
        }

        /// <summary>
        ///     Determines whether a specified font family is supported for terminal
        ///     emulation.
        /// </summary>
        /// <param name="familyName">The name of the font family to be tested.</param>
        /// <returns>
        ///     <see langword="True"/> if the specified family is supported;
        ///     otherwise, <see langword="false"/>.
        /// </returns>
        public static bool IsSupportedFamily(string familyName)
        {
            FontFamily family = FindFamily(familyName);
            if (family == null) return false;
            return IsSupportedFamily(family);
        }

        /// <summary>
        ///     Determines whether a specified font family is supported for terminal
        ///     emulation.
        /// </summary>
        /// <param name="family">The font family to be tested.</param>
        /// <returns>
        ///     <see langword="True"/> if the specified family is supported;
        ///     otherwise, <see langword="false"/>.
        /// </returns>
        public static bool IsSupportedFamily(FontFamily family)
        {
            if (family == null) throw new ArgumentNullException("family");
            // A family counts as supported only if it has a regular style, because fonts[0] is
            // always built as regular.
            return family.IsStyleAvailable(FontStyle.Regular);
        }

        /// <summary>
        /// Only the family and size of the given font are used; its style is not copied.
        /// </summary>
        internal TerminalFont(Font font)
        {
            Initialize(new TerminalFontInfo(font.FontFamily, font.Size));
        }

        /// <summary>
        ///     Initializes a new instance from a specified font family name and size.
        /// </summary>
        /// <param name="familyName">The name of the font family.</param>
        /// <param name="emSize">The size of the font, in pixels.</param>
        public TerminalFont(string familyName, float emSize)
        {
            FontFamily family = FindFamily(familyName);
            if (family == null)
                throw new ArgumentException("Font family not found.", "familyName");
            if (!IsSupportedFamily(family)) throw new ArgumentException("Unsupported font family.", "familyName");
            Initialize(new TerminalFontInfo(family, emSize));
        }

        /// <summary>
        ///     Initializes a new instance from a specified font family and size.
        /// </summary>
        /// <param name="family">The font family.</param>
        /// <param name="emSize">The size of the font, in pixels.</param>
        public TerminalFont(FontFamily family, float emSize)
        {
            if (!IsSupportedFamily(family)) throw new ArgumentException("Unsupported font family.", "family");
            Initialize(new TerminalFontInfo(family, emSize));
        }

        /// <summary>
        ///     Initializes a new instance from a specified font information object.
        /// </summary>
        /// <param name="info">
        ///     A <see cref="TerminalFontInfo" /> structure,
        ///     or <see langword="null" /> for defaults.
        /// </param>
        public TerminalFont(TerminalFontInfo info)
        {
            // Null falls back to a default TerminalFontInfo instead of throwing.
            if (info == null)
                info = new TerminalFontInfo();
            Initialize(info);
        }

        private static c_H[] shadeBrushes;

        /// <summary>
        /// Shared by all family-based constructors: builds the four style fonts, then handles or
        /// cached strings, then measures the cell and the box-drawing grid.
        /// </summary>
        private void Initialize(TerminalFontInfo info)
        {
            FontFamily ff = info.Family;
            float size = info.FontSize;

            SizeF adj;
            SizeF dpi;
            // Supplies size and DPI adjustments for the cell measurement and the text offset used
            // on the device-context path.
            info.c_OGY(out adj, out dpi, out textOffset);

            bool bold = ((info.Styles & TerminalFontStyles.Bold) != 0);
            bool italic = ((info.Styles & TerminalFontStyles.Italic) != 0);
            // Slot order follows FontStyle bits (Bold = 1, Italic = 2), so style & 3 picks the
            // slot. Without bold, slot 1 reuses slot 0; slot 3 falls back to the bold or italic
            // slot.
            fonts = new Font[4];
            fonts[0] = new Font(ff, size, FontStyle.Regular);
            if (bold)
                fonts[1] = new Font(ff, size, FontStyle.Bold);
            else
                fonts[1] = fonts[0];
            if (italic)
                fonts[2] = new Font(ff, size, FontStyle.Italic);
            else
                fonts[2] = fonts[0];
            if (bold && italic)
                fonts[3] = new Font(ff, size, FontStyle.Bold | FontStyle.Italic);
            else if (bold)
                fonts[3] = fonts[1];
            else
                fonts[3] = fonts[2];

            int i, j;
            // Handles are created only when c_SZX.c_K0X is set; otherwise string caching is
            // prepared for Graphics drawing.
            if (c_SZX.c_K0X)
            {
                fontHandles = new IntPtr[4];
                for (i = 0; i < 4; ++i)
                    fontHandles[i] = fonts[i].ToHfont();
            }
            else
            {
                // Strings are cached for codes 0 to 255; DrawChar builds strings for higher codes
                // on demand.
                charStrings = new string[256];
                for (j = 0; j < charStrings.Length; ++j)
                    charStrings[j] = ((char) j).ToString();
            }

            // Static and built on the first Initialize only, so every instance shares the three
            // shade brushes indexed 0 to 2 for U+2591 to U+2593.
            if (shadeBrushes == null)
            {
                shadeBrushes = new c_H[3];
                shadeBrushes[0] = Block(0xEE, 0xBB);
                shadeBrushes[1] = Block(0x55, 0xAA);
                shadeBrushes[2] = Block(0x11, 0x44);
            }

            int w, h;
            using (Bitmap bmp = new Bitmap(32, 32))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                const string sample = "WMH";

                SizeF sizeF;
                // Measured with fonts[3], the bold and italic variant when enabled, and averaged
                // over three wide letters. For a width of 30 with no adjustment and scale 1, w =
                // 10; both sizes are then clamped to at least 4 pixels.
                sizeF = g.MeasureString(sample, fonts[3]);
                w = (int) ((sizeF.Width/sample.Length + adj.Width)*dpi.Width);
                h = (int) ((sizeF.Height + adj.Height)*dpi.Height);
                w = Math.Max(w, 4);
                h = Math.Max(h, 4);
                cellBounds = new Rectangle(0, 0, w, h);
            }

            // Line thickness is one seventh of the cell width, at least 1. For w = 10 and h = 16,
            // columns are 0, 4, 5, 10 and rows are 0, 7, 8, 16, so the middle band is 2*thickness
            // - 1 pixels.
            int thickness = w/7;
            if (thickness <= 0) thickness = 1;
            columnEdges = new int[4];
            columnEdges[0] = 0;
            columnEdges[1] = w/2 - thickness;
            columnEdges[2] = w/2 + thickness - 1;
            columnEdges[3] = w;

            rowEdges = new int[4];
            rowEdges[0] = 0;
            rowEdges[1] = h/2 - thickness;
            rowEdges[2] = h/2 + thickness - 1;
            rowEdges[3] = h;
        }

        /// <summary>
        /// Marks all cached device-context state as unknown, so the next SetColors and font
        /// selection calls always reach the context.
        /// </summary>
        internal void ResetState()
        {
            selectedStyle = -1;
            currentTextColor = -1;
            currentBackColor = -1;
        }

        /// <summary>
        /// Only calls into c_SZX when a color differs from the cached value, which saves calls when
        /// neighboring cells share colors.
        /// </summary>
        [SecuritySafeCritical] private void SetColors(IntPtr hdc, int textColor, int backColor)
        {
            if (currentTextColor != textColor)
            {
                c_SZX.SetTextColor(hdc, textColor);
                currentTextColor = textColor;
            }
            if (currentBackColor != backColor)
            {
                c_SZX.SetBkColor(hdc, backColor);
                currentBackColor = backColor;
            }
        }

        /// <include file='Terminal.xdoc' path='Terminal/Render/class[@name="TerminalFont"]/method[@name="FillCell"]/*' />
        [SecuritySafeCritical] internal void FillCells(Graphics graphics, IntPtr hdc, int left, int top, int count,
                                                   c_VZX background)
        {
            // Clears count adjacent cells at once; a nonzero hdc uses c_SZX.FillRect, otherwise
            // the Graphics object is used.
            if (hdc != IntPtr.Zero)
            {
                c_SZX.c_TZX bufRect = new c_SZX.c_TZX(left, top, cellBounds.Width*count, cellBounds.Height);
                c_SZX.FillRect(hdc, ref bufRect, background.c_YGA);
            }
            else
            {
                Rectangle imgRect = new Rectangle(left, top, cellBounds.Width*count, cellBounds.Height);

                graphics.FillRectangle(background.c_P0X, imgRect);
            }
        }


        /// <summary>
        /// Draws one cell at left, top with the given style and brushes. The character is first
        /// mapped to a DOS code if needed, then drawn through Graphics when hdc is zero, or through
        /// the device context otherwise.
        /// </summary>
        [SecuritySafeCritical]
        internal void DrawChar(Graphics graphics, IntPtr hdc, char character, int left, int top, FontStyle style,
                            c_VZX foreground, c_VZX background)
        {
            if (foreground == null)
                throw new InvalidOperationException("Foreground brush cannot be null.");
            if (background == null)
                throw new InvalidOperationException("Background brush cannot be null.");


            byte code = 0;
            if (isDosFont)
            {
                // Printable ASCII maps directly; anything else goes through the encoding, so for
                // example U+2588 is turned into its DOS code.
                if (character >= 0x20 && character < 0x7F)
                {
                    code = (byte) character;
                }
                else
                {
                    // The byte is cleared first so a stale code from the previous call is not
                    // reused if nothing is written.
                    byteBuffer[0] = 0;
                    charBuffer[0] = character;
                    encoding.GetBytes(charBuffer, 0, 1, byteBuffer, 0);
                    code = byteBuffer[0];
                }
            }

            if (hdc == IntPtr.Zero)
            {
                // Atlas path: the palette is recolored to this cell's colors, then the glyph is
                // copied from the atlas.
                if (isDosFont)
                {
                    int color0, color1;
                    color0 = background.c_T0X.ToArgb();
                    color1 = foreground.c_T0X.ToArgb();

                    // The palette only changes when either color differs from the last draw, so
                    // runs of equally colored cells skip the palette update.
                    if (lastBackColor != color0 || lastForeColor != color1)
                    {
                        lastBackColor = color0;
                        lastForeColor = color1;
                        if (nativeImage != IntPtr.Zero)
                        {
                            // Writes background and foreground ARGB into entries 0 and 1 of the
                            // unmanaged palette block and applies it straight to the native image.
                            Marshal.WriteInt32(palettePtr, 8, color0);
                            Marshal.WriteInt32(palettePtr, 12, color1);
                            c_SZX.GdipSetImagePalette(nativeImage, palettePtr);
                        }
                        else
                        {
                            // The entries are changed on the palette object obtained from the
                            // property, so it must be assigned back to take effect.
                            ColorPalette palette = glyphBitmap.Palette;
                            palette.Entries[0] = background.c_T0X;
                            palette.Entries[1] = foreground.c_T0X;
                            glyphBitmap.Palette = palette;
                        }
                    }

                    int height = cellBounds.Height;
                    // Source cell in the atlas: code & 15 is the column and code >> 4 is the row.
                    // For code 0x41 with spacing and height 16, the copy starts at 16, 64, using
                    // cellBounds.Width pixels.
                    Rectangle srcRect = new Rectangle((code & 15)*glyphPitch, (code >> 4)*height, cellBounds.Width, height);
                    graphics.DrawImage(glyphBitmap, left, top, srcRect, GraphicsUnit.Pixel);
                    return;
                }
                else
                {
                    // Style bits 1 and 2 pick the font slot; other style bits have no effect on
                    // this path.
                    int fontIndex = (int) style & 0x03;
                    Font font = fonts[fontIndex];
                    RectangleF rectF = new RectangleF(left, top, cellBounds.Width, cellBounds.Height);
                    // Clipping to the cell limits Clear to the background of this one cell; the
                    // clip is reset before the text is drawn.
                    graphics.SetClip(rectF);
                    graphics.Clear(background.c_T0X);
                    graphics.ResetClip();
                    if (character != ' ')
                    {
                        string s1;
                        // Codes up to 255 use the cached strings; higher codes get a new string
                        // for each call.
                        if (character <= 255)
                            s1 = charStrings[(int) character];
                        else
                            s1 = character.ToString();
                        graphics.DrawString(s1, font, foreground.c_P0X, rectF, StringFormat.GenericTypographic);
                    }
                    return;
                }
            }

            // Cell rectangle in absolute coordinates, used by the brush fill and as the clip
            // rectangle for ExtTextOut.
            c_SZX.c_TZX rect;
            rect = new c_SZX.c_TZX(left, top, cellBounds.Width, cellBounds.Height);
            // DOS glyphs draw as a pattern brush fill colored by SetColors. Space and the full
            // block skip this step and use the cheaper solid fills in the switch.
            if (isDosFont && character != ' ' && character != 0x2588)
            {
                SetColors(hdc, foreground.c_S0X, background.c_S0X);
                c_SZX.FillRect(hdc, ref rect, glyphBrushes[code].c_YGA);
                if ((style & FontStyle.Underline) != 0)
                {
                    // Underline row sits at 14/16 of the cell height: row 14 for height 16, row 7
                    // for height 8.
                    rect = new c_SZX.c_TZX(left, top + cellBounds.Height*14/16, cellBounds.Width, 1);
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                }
                return;
            }

            switch (character)
            {
                // A space only needs the background, unless underline or strikeout is set; then
                // default runs, skips the text because the character is a space, and may add the
                // underline.
                case ' ':
                    c_SZX.FillRect(hdc, ref rect, background.c_YGA);

                    // Strikeout alone reaches default, where only the underline bit 4 adds
                    // drawing.
                    if ((style & (FontStyle.Underline | FontStyle.Strikeout)) == 0)
                        return;
                    goto default;

                // Cells shorter than 16 pixels draw the underscore as a 1-pixel line on the bottom
                // row, width - 1 wide; taller cells render it as text.
                case '_':
                    if (cellBounds.Height >= 16) goto default;
                    c_SZX.FillRect(hdc, ref rect, background.c_YGA);
                    rect = new c_SZX.c_TZX(0, cellBounds.Height - 1, cellBounds.Width - 1, 1);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                    break;

                // Upper half: the top half is foreground and the bottom half, including any odd
                // row, is background.
                case '\u2580':
                    rect = new c_SZX.c_TZX(0, 0, cellBounds.Width, cellBounds.Height/2);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);

                    rect = new c_SZX.c_TZX(0, cellBounds.Height/2, cellBounds.Width, cellBounds.Height - cellBounds.Height/2);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, background.c_YGA);
                    break;

                // Lower eighths: the background height is (0x2588 - character) * height / 8. For
                // U+2584 in a 16-pixel cell, y = 4*16/8 = 8, so the bottom 8 rows are foreground.
                case '\u2581':
                case '\u2582':
                case '\u2583':
                case '\u2584':
                case '\u2585':
                case '\u2586':
                case '\u2587':
                    int y = 0x2588 - character;
                    y = y*cellBounds.Height/8;

                    rect = new c_SZX.c_TZX(0, 0, cellBounds.Width, y);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, background.c_YGA);
                    rect = new c_SZX.c_TZX(0, y, cellBounds.Width, cellBounds.Height - y);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                    break;

                case '\u2588':
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                    break;

                // Left eighths: the foreground width is (0x2590 - character) * width / 8. For
                // U+258C in a 10-pixel cell, x = 4*10/8 = 5.
                case '\u2589':
                case '\u258A':
                case '\u258B':
                case '\u258C':
                case '\u258D':
                case '\u258E':
                case '\u258F':
                    int x = 0x2590 - character;
                    x = x*cellBounds.Width/8;

                    rect = new c_SZX.c_TZX(0, 0, x, cellBounds.Height);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                    rect = new c_SZX.c_TZX(x, 0, cellBounds.Width - x, cellBounds.Height);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, background.c_YGA);
                    break;

                // Right half: the right part gets any odd column, since its width is width minus
                // width/2.
                case '\u2590':
                    rect = new c_SZX.c_TZX(0, 0, cellBounds.Width/2, cellBounds.Height);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, background.c_YGA);
                    rect = new c_SZX.c_TZX(cellBounds.Width/2, 0, cellBounds.Width - cellBounds.Width/2, cellBounds.Height);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                    break;

                // Light, medium and dense shade map to shadeBrushes 0 to 2 by subtracting 0x2591;
                // SetColors provides the two pattern colors.
                case '\u2591':
                case '\u2592':
                case '\u2593':
                    SetColors(hdc, foreground.c_S0X, background.c_S0X);
                    c_SZX.FillRect(hdc, ref rect, shadeBrushes[character - 0x2591].c_YGA);
                    break;

                // Upper eighth: the top height/8 rows are foreground, 2 rows in a 16-pixel cell.
                case '\u2594':
                    y = 1;
                    y = y*cellBounds.Height/8;

                    rect = new c_SZX.c_TZX(0, 0, cellBounds.Width, y);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                    rect = new c_SZX.c_TZX(0, y, cellBounds.Width, cellBounds.Height - y);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, background.c_YGA);
                    break;

                // Right eighth: the left 7*width/8 pixels are background and the rest foreground,
                // so rounding leaves the remainder to the foreground.
                case '\u2595':
                    x = 7;
                    x = x*cellBounds.Width/8;

                    rect = new c_SZX.c_TZX(0, 0, x, cellBounds.Height);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, background.c_YGA);
                    rect = new c_SZX.c_TZX(x, 0, cellBounds.Width - x, cellBounds.Height);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                    break;

                // Quadrant characters: the mask bits are checked as 1, 2, 4, 8, and each quadrant
                // is filled with the foreground or background brush. Right and bottom quadrants
                // take the odd pixel of an odd-sized cell.
                case '\u2596':
                case '\u2597':
                case '\u2598':
                case '\u2599':
                case '\u259A':
                case '\u259B':
                case '\u259C':
                case '\u259D':
                case '\u259E':
                case '\u259F':
                    x = quadrantMasks[character - 0x2596];

                    IntPtr temp;
                    int hw = cellBounds.Width/2;
                    int hh = cellBounds.Height/2;
                    for (int i = 1; i <= 8; i <<= 1)
                    {
                        if ((x & i) != 0)
                        {
                            temp = foreground.c_YGA;
                        }
                        else
                        {
                            temp = background.c_YGA;
                        }
                        switch (i)
                        {
                            case 0x01:
                                rect = new c_SZX.c_TZX(0, 0, hw, hh);
                                rect.c_S3Q(left, top);
                                c_SZX.FillRect(hdc, ref rect, temp);
                                break;

                            case 0x02:
                                rect = new c_SZX.c_TZX(hw, 0, cellBounds.Width - hw, hh);
                                rect.c_S3Q(left, top);
                                c_SZX.FillRect(hdc, ref rect, temp);
                                break;

                            case 0x04:
                                rect = new c_SZX.c_TZX(0, hh, hw, cellBounds.Height - hh);
                                rect.c_S3Q(left, top);
                                c_SZX.FillRect(hdc, ref rect, temp);
                                break;

                            case 0x08:
                                rect = new c_SZX.c_TZX(hw, hh, cellBounds.Width - hw, cellBounds.Height - hh);
                                rect.c_S3Q(left, top);
                                c_SZX.FillRect(hdc, ref rect, temp);
                                break;
                        }
                    }
                    break;

                // Black square: a foreground square half the cell size, centered over a background
                // fill.
                case '\u25A0':
                    c_SZX.FillRect(hdc, ref rect, background.c_YGA);
                    rect = new c_SZX.c_TZX(cellBounds.Width/4, cellBounds.Height/4, cellBounds.Width/2, cellBounds.Height/2);
                    rect.c_S3Q(left, top);
                    c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                    break;

                // Reached for every box-drawing character U+2500 to U+257F through the goto in
                // default; the character's mask picks which of the nine grid parts are foreground.
                case '\u2500':
                    x = boxMasks[character - 0x2500];

                    int k = 0;
                    int i1, i2;
                    // The outer loop walks columns and the inner loop rows, so k follows the
                    // column-by-column order of boxCellMasks.
                    for (i1 = 0; i1 < 3; ++i1)
                        for (i2 = 0; i2 < 3; ++i2)
                        {
                            if ((boxCellMasks[k] & x) != 0)
                            {
                                temp = foreground.c_YGA;
                            }
                            else
                            {
                                temp = background.c_YGA;
                            }
                            rect = new c_SZX.c_TZX(columnEdges[i1], rowEdges[i2], columnEdges[i1 + 1] - columnEdges[i1],
                                                   rowEdges[i2 + 1] - rowEdges[i2]);
                            rect.c_S3Q(left, top);
                            c_SZX.FillRect(hdc, ref rect, temp);
                            ++k;
                        }
                    break;

                // All other characters are drawn as text with the font handle for their style.
                default:
                    // Box-drawing characters other than U+2500 have no case label of their own and
                    // are redirected here.
                    if (character >= 0x2500 && character <= 0x257F) goto case '\u2500';
                    SetColors(hdc, foreground.c_S0X, background.c_S0X);
                    // Horizontal position is the cell middle plus the text offset, not the left
                    // edge.
                    x = left + textOffset.X + cellBounds.Width/2;
                    y = top + textOffset.Y;
                    int s2 = (int) style;
                    int fontIndex = s2 & 0x03;
                    if (character != ' ')
                    {
                        // Selection is skipped when the full style value matches the last one,
                        // though only style & 3 picks the handle.
                        if (selectedStyle != s2)
                        {
                            selectedStyle = s2;
                            c_SZX.SelectObject(hdc, fontHandles[fontIndex]);
                        }
                        c_SZX.ExtTextOut(hdc, x, y, EtoOpaque | EtoClipped, ref rect, ref character, 1, IntPtr.Zero);
                    }
                    // Bit 4 is FontStyle.Underline.
                    if ((s2 & 0x04) != 0)
                    {
                        // Tall cells with font handles get the underline as two underscore glyphs
                        // shifted left and right by width/5, so the line spans the cell.
                        if (cellBounds.Height >= 16 && fontHandles != null)
                        {
                            selectedStyle = s2;
                            if (selectedStyle != 0)
                            {
                                c_SZX.SelectObject(hdc, fontHandles[0]);
                            }
                            // Mode 1 is set for the underscores and mode 2 restored afterwards;
                            // these calls pass EtoClipped without EtoOpaque, so the glyph already
                            // drawn is not painted over.
                            c_SZX.SetBkMode(hdc, 1);
                            character = '_';
                            int y2 = cellBounds.Width/5;
                            x -= y2;
                            c_SZX.ExtTextOut(hdc, x, y, EtoClipped, ref rect, ref character, 1, IntPtr.Zero);
                            x += y2*2;
                            c_SZX.ExtTextOut(hdc, x, y, EtoClipped, ref rect, ref character, 1, IntPtr.Zero);
                            c_SZX.SetBkMode(hdc, 2);
                            if (selectedStyle != 0)
                            {
                                c_SZX.SelectObject(hdc, fontHandles[fontIndex]);
                            }
                        }
                        else
                        {
                            // Otherwise the underline is a 1-pixel foreground line on the bottom
                            // row.
                            rect = new c_SZX.c_TZX(0, cellBounds.Height - 1, cellBounds.Width, 1);
                            rect.c_S3Q(left, top);
                            c_SZX.FillRect(hdc, ref rect, foreground.c_YGA);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles, glyph brushes and palette memory are released on both paths; Font and Bitmap
        /// objects are disposed only when disposing is true, that is from Dispose and not from the
        /// finalizer.
        /// </summary>
        [SecuritySafeCritical] private void Dispose(bool disposing)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (disposing && fonts != null && fonts[i] != null)
                {
                    fonts[i].Dispose();
                    fonts[i] = null;
                }
                if (fontHandles != null && fontHandles[i] != IntPtr.Zero)
                {
                    c_SZX.DeleteObject(fontHandles[i]);
                    fontHandles[i] = IntPtr.Zero;
                }
            }

            if (glyphBrushes != null)
            {
                for (int i = 0; i < glyphBrushes.Length; ++i)
                    glyphBrushes[i].Dispose();
                glyphBrushes = null;
            }

            // The native pointer is cleared with the bitmap it came from.
            if (disposing && glyphBitmap != null)
            {
                glyphBitmap.Dispose();
                glyphBitmap = null;
                nativeImage = IntPtr.Zero;
            }
            // Freed on both paths, and set to zero so a second call does not free it again.
            if (palettePtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(palettePtr);
                palettePtr = IntPtr.Zero;
            }
        }


        /// <summary>
        /// The shared default font returns early, so its resources stay alive and its finalizer is
        /// not suppressed.
        /// </summary>
        public void Dispose()
        {
            if (isShared) return;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizer path: only the handles, brushes and palette memory held here are released;
        /// managed objects are left to their own finalizers.
        /// </summary>
        ~TerminalFont()
        {
            Dispose(false);
        }
    }
}
