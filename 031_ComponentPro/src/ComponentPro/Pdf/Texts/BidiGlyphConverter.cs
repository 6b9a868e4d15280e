/*
 * Turns a line of text into hex-encoded glyph strings for a TrueType font, either as one string
 * for the whole line or one string per whitespace-separated word. ConvertLine picks the route.
 * When the font is Unicode and has a System.Drawing font, ShapeText runs Uniscribe (ScriptItemize,
 * ScriptLayout, ScriptShape) to get glyphs in visual order. Otherwise, or when shaping yields
 * nothing, ReorderRightToLeft or ReorderLeftToRight rearranges the characters by their Windows
 * CT_CTYPE2 bidi types, and the GlyphMapper turns them into glyph ids. Both routes end in
 * EncodeGlyphs or EncodeText, and shaping holds a monitor lock on one shared bitmap while it uses
 * a device context.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Text;
using System.Security;
using System.Collections;

using ComponentPro.Pdf;
using ComponentPro.Pdf.Graphics;

#endregion Using directives

namespace ComponentPro.Pdf.Texts
{
	#region BidiGlyphConverter

    /// <summary>
    /// Converts string into glyphs.
    /// </summary>
    internal class BidiGlyphConverter
    {
        #region ** constants
        /// <summary>
        /// These are the only characters mirrored when right-to-left text is reordered.
        /// </summary>
        private const char OpeningParenthesis = '(';
        private const char ClosingParenthesis = ')';

        /// <summary>
        /// Windows locale id LOCALE_SYSTEM_DEFAULT, passed to GetStringTypeExW.
        /// </summary>
        private const uint LocaleSystemDefault = 0x800;
        /// <summary>
        /// E_OUTOFMEMORY. Uniscribe returns it when the item or glyph buffer is too small, so the
        /// retry loops treat it as a signal to grow the buffer and call again, not as a failure.
        /// </summary>
        private const uint OutOfMemoryError = 0x8007000E;
        /// <summary>
        /// USP_E_SCRIPT_NOT_IN_FONT from ScriptShape. ShapeItems reacts by clearing the item's
        /// script and shaping the run again.
        /// </summary>
        private const uint ScriptNotInFontError = 0x80040200;

        /// <summary>
        /// Bidi categories as returned by GetStringTypeExW with CT_CTYPE2 (C2_LEFTTORIGHT through
        /// C2_WHITESPACE). Characters of any category not named here fall to the neutral handling
        /// in the reorder methods.
        /// </summary>
        private const ushort LeftToRight = 1;
        private const ushort RightToLeft = 2;
        private const ushort EuropeanNumber = 3;
        private const ushort EuropeanSeparator = 4;
        private const ushort EuropeanTerminator = 5;
        private const ushort ArabicNumber = 6;
        private const ushort WhiteSpace = 10;
        #endregion
        #region ** constructor
        // suppresses default constructor
        private BidiGlyphConverter()
        {
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Returns one hex-encoded string when wordByWord is false, or one per whitespace-separated
        /// word when it is true. Non-Unicode fonts skip all bidi work and get the line back
        /// unchanged and unencoded in a one-element array. Throws ArgumentNullException for a null
        /// line or font.
        /// </summary>
        public static string[] ConvertLine(string line, PdfTrueTypeFont font,
            bool rightToLeft, bool wordByWord)
        {
            if (line == null)
                throw new ArgumentNullException("line");
            if (font == null)
                throw new ArgumentNullException("font");

            string[] result = null;
            //  ...shape the text when a system font is available...
            if (font.Unicode)
            {
                // Uniscribe shapes against a GDI font handle, so a System.Drawing font is
                // required. Without one, characters are only reordered and mapped through the
                // GlyphMapper, with no Uniscribe shaping.
                if (font.SystemFont != null)
                    result = ConvertWithShaping(line, font, rightToLeft, wordByWord);
                else
                    result = ConvertWithoutShaping(line, font, rightToLeft, wordByWord);
            }
            else
            {
                result = new string[1];
                result[0] = line;
            }
            return result;
        }
        /// <summary>
        /// Splits a line into words in visual order without encoding them. The shaping route is
        /// tried first. A null result from SplitShapedWords (shaping failed or produced no glyphs)
        /// drops to plain reordering, whose Split never returns null, so the caller always gets an
        /// array.
        /// </summary>
        internal static string[] SplitIntoWords(string line, PdfTrueTypeFont font,
            bool rightToLeft, bool wordByWord)
        {
            if (line == null)
                throw new ArgumentNullException("line");
            if (font == null)
                throw new ArgumentNullException("font");

            // Same condition ConvertLine uses to choose the shaping route.
            bool canShape = font.Unicode && font.SystemFont != null;
            string[] words = null;
            if (canShape)
            {
                words = SplitShapedWords(line, font, rightToLeft, wordByWord);
            }
            if (!canShape || words == null)
            {
                words = SplitReorderedWords(line, font, rightToLeft, wordByWord);
            }
            return words;
        }
        /// <summary>
        /// Treats a word as Latin when its first char is below 255. An empty word reads as '\0' and
        /// so counts as Latin; the lower bound is always true for a char.
        /// </summary>
        private static bool StartsWithLatinChar(string word)
        {
            char first = word.Length > 0 ? word[0] : '\0';
            return (first >= '\0' && first < 255);
        }
        /// <summary>
        /// Copies count words starting at startIndex so that the last one lands at lastIndex,
        /// keeping their order. For count 3 and lastIndex 9 the words go to slots 7, 8 and 9.
        /// </summary>
        private static void CopyWords(string[] words, int startIndex, int count,
            string[] result, int lastIndex)
        {
            for (int i = 0, target = lastIndex - count + 1, n = count; i < n; ++i, ++target)
            {
                result[target] = words[i + startIndex];
            }
        }
        /// <summary>
        ///  First tries to convert using shaping, if this fails it uses word by word conversion.
        /// </summary>
        ///
        /// <exception cref="System.ArgumentNullException">
        /// line or font is null.
        /// </exception>
        private static string[] ConvertWithShaping(string line, PdfTrueTypeFont font,
            bool rightToLeft, bool wordByWord)
        {
            // With wordByWord, the words come from SplitIntoWords and are encoded one at a time
            // through the GlyphMapper. Glyphs recovered from shaping are therefore mapped back to
            // characters and then mapped to glyphs again. Otherwise ShapeLine shapes and encodes
            // the whole line in one go.
            if (line == null)
                throw new ArgumentNullException("line");
            if (font == null)
                throw new ArgumentNullException("font");

            string[] result = null;
            if (wordByWord)
            {
                string[] words = SplitIntoWords(line, font, rightToLeft, wordByWord);
                string[] encoded = new string[words.Length];
                for (int i = 0, n = words.Length; i < n; i++)
                {
                    encoded[i] = EncodeText(font, words[i]);
                }
                result = encoded;
            }
            else
            {
                result = new string[1];
                result[0] = ShapeLine(line, font, rightToLeft);
            }
            return result;
        }
        /// <summary>
        ///  First tries to convert using shaping, if this fails it uses word by word conversion.
        /// </summary>
        ///
        /// <exception cref="System.ArgumentNullException">
        /// line or font is null.
        /// </exception>
        private static string ShapeLine(string line, PdfTrueTypeFont font, bool rightToLeft)
        {
            // Falls back to reordering plus character-to-glyph mapping when shaping fails or
            // returns no glyphs, so a line always yields an encoded string. An empty line takes
            // the fallback because Itemize rejects empty text.
            if (line == null)
                throw new ArgumentNullException("line");
            if (font == null)
                throw new ArgumentNullException("font");

            ushort[] glyphs = null;
            bool shaped = ShapeText(line, font, rightToLeft, out glyphs);
            string result = null;
            if (shaped && glyphs != null && glyphs.Length > 0)
            {
                result = EncodeGlyphs(font, glyphs);
            }
            else
            {
                result = ReorderText(line, rightToLeft);
                result = EncodeText(font, result);
            }
            return result;
        }
        /// <summary>
        /// Route for fonts without a System.Drawing font: the whole line is bidi-reordered first,
        /// then split and encoded. Splitting after reordering returns words in visual order. Split
        /// with a null separator breaks on any whitespace, so adjacent whitespace produces an empty
        /// word, which is still passed to EncodeText.
        /// </summary>
        private static string[] ConvertWithoutShaping(string line, PdfTrueTypeFont font,
            bool rightToLeft, bool wordByWord)
        {
            if (line == null)
                throw new ArgumentNullException("line");
            if (font == null)
                throw new ArgumentNullException("font");

            string reordered = ReorderText(line, rightToLeft);
            string[] result = null;
            if (wordByWord)
            {
                string[] words = reordered.Split((char[])null);
                for (int count = words.Length, i = 0; i < count; i++)
                {
                    words[i] = EncodeText(font, words[i]);
                }
                result = words;
            }
            else
            {
                result = new string[1];
                result[0] = EncodeText(font, reordered);
            }
            return result;
        }
        /// <summary>
        /// The rightToLeft flag sets the paragraph direction, which decides which end of the output
        /// buffer the reordering fills from.
        /// </summary>
        private static string ReorderText(string line, bool rightToLeft)
        {
            if (line == null)
                throw new ArgumentNullException("line");

            string result = null;
            if (rightToLeft)
            {
                result = ReorderRightToLeft(line);
            }
            else
            {
                result = ReorderLeftToRight(line);
            }
            return result;
        }
        /// <summary>
        /// Reverses word order while keeping each run of consecutive Latin words (see
        /// StartsWithLatinChar) in its original order. State 0 either places a non-Latin word at
        /// the next free slot from the end or starts a run. State 1 counts the run and, at the
        /// first non-Latin word or the end of the array, copies it as a block with CopyWords.
        /// Example: [A, b, c, D] with A and D non-Latin gives [D, b, c, A].
        /// </summary>
        private static string[] ReverseWordOrder(string[] words)
        {
            if (words == null)
                throw new ArgumentNullException("words");

            int count = words.Length;
            string[] result = new string[count];
            string word = null;
            int state = 0, runLength = 0;
            //  ...reverse the word order, keeping runs of latin words in their order...
            for (int index = 0, target = count - 1; index < count; )
            {
                switch (state)
                {
                    case 0:
                        word = words[index];
                        if (StartsWithLatinChar(word))
                        {
                            runLength = 0;
                            state = 1;
                        }
                        else
                        {
                            result[target] = word;
                            ++index;
                            target--;
                        }
                        break;

                    case 1:
                        ++runLength;
                        ++index;
                        if (index < count)
                        {
                            word = words[index];
                        }
                        //  ...copy the run if last word or word is not latin...
                        if (index >= count || !StartsWithLatinChar(word))
                        {
                            // The run occupies words[index - runLength .. index - 1]. It is placed
                            // so it ends at target, then target moves left past it.
                            CopyWords(words, index - runLength, runLength, result, target);
                            target -= runLength;
                            state = 0;
                        }
                        break;

                    default:
                        throw new PdfException("Internal error.");
                }
            }
            return result;
        }
        /// <summary>
        /// Converts string into glyphs.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// line or font is null.
        /// </exception>
        internal static bool ShapeText(string line, PdfTrueTypeFont font,
            bool rightToLeft, out ushort[] glyphs)
        {
            // Runs the Uniscribe pipeline in order. Itemize splits the text into script and
            // direction runs, GetEmbeddingLevels reads each run's bidi level, LayoutItems turns
            // the levels into a visual order, and ShapeItems shapes the runs in that order into
            // one glyph array. Each step runs only if the previous one succeeded. On any failure
            // the method returns false with glyphs null.
            if (line == null)
                throw new ArgumentNullException("line");
            if (font == null)
                throw new ArgumentNullException("font");

            glyphs = null;
            UniscribeNativeMethods.ScriptItem[] items = null;
            int itemCount = 0;
            bool success = Itemize(line, rightToLeft, out items, out itemCount);
            if (success)
            {
                int[] visualToLogical = null;
                int[] logicalToVisual = null;
                byte[] levels = GetEmbeddingLevels(items, itemCount);
                success = LayoutItems(levels, itemCount, out visualToLogical, out logicalToVisual);
                if (success)
                {
                    success = ShapeItems(line, items, font.SystemFont, itemCount, visualToLogical, out glyphs);
                }
            }
            return success;
        }
        /// <summary>
        /// Calls ScriptItemize, growing the item buffer until the items fit. Returns false for null
        /// or empty text and for any error other than E_OUTOFMEMORY. On success, count holds the
        /// number of items. ScriptItemize also writes one terminating item after them, whose
        /// CharPos marks the end of the last run, and ShapeItems relies on it.
        /// </summary>
        private static bool Itemize(string text, bool rightToLeft,
            out UniscribeNativeMethods.ScriptItem[] items, out int count)
        {
            if (text == null || text.Length == 0)
            {
                items = null;
                count = 0;
                return false;
            }

            // The buffer starts at text.Length + 1 items, never less than 16, and doubles after
            // each E_OUTOFMEMORY. A 10-char text tries 16, 32, 64 and so on, and gives up when the
            // error persists after ten retries.
            int maxAttempts = 10;
            uint result = 0;
            int attempt = 0;
            int capacity = text.Length + 1;
			count = 0;
            do
            {
                // Control and state structures are created fresh on each attempt, so nothing from
                // a failed call carries over.
                UniscribeNativeMethods.ScriptControl control = new UniscribeNativeMethods.ScriptControl();
                UniscribeNativeMethods.ScriptState state = new UniscribeNativeMethods.ScriptState();
                capacity = Math.Max(16, capacity);
                items = new UniscribeNativeMethods.ScriptItem[capacity];
                if (rightToLeft)
                {
                    // The low five bits of the state flags hold the base bidi level (uBidiLevel).
                    // Setting it to 1 makes the paragraph right-to-left.
                    state.Flags |= 1;
                }
                // The two overloads differ in how the first item is passed; the choice follows
                // process bitness, since IntPtr.Size is 8 in a 64-bit process.
                result = IntPtr.Size == 8 ?
					UniscribeNativeMethods.ScriptItemize(text, text.Length, capacity, ref control, ref state, items[0], ref count) :
					UniscribeNativeMethods.ScriptItemize(text, text.Length, capacity, ref control, ref state, ref items[0], ref count);
				// Fails at once on any error other than E_OUTOFMEMORY, and on E_OUTOFMEMORY once
				// the retry limit is reached.
				if (result != 0 && result != OutOfMemoryError ||
                    result != 0 && attempt >= maxAttempts)
                {
                    items = null;
                    count = 0;
                    return false;
                }
                attempt++;
                //  ...not enough space in the buffer -will try again...
                capacity *= 2;
            }
            while (result != 0);
            return true;
        }
        /// <summary>
        /// Shapes each item into glyph ids in visual order and concatenates them. Items must hold
        /// count + 1 entries, because each run's end is read from the next item's CharPos. The
        /// visual-to-logical map must have exactly count entries. If either check fails, or the
        /// text is empty or the font is null, the method returns false without touching GDI.
        /// </summary>
        private static bool ShapeItems(string text, UniscribeNativeMethods.ScriptItem[] items,
            System.Drawing.Font font, int count, int[] visualToLogical, out ushort[] glyphs)
        {
            if (text == null || text.Length == 0 ||
                items == null || items.Length < count + 1 ||
                font == null || visualToLogical == null || visualToLogical.Length != count)
            {
                glyphs = null;
                return false;
            }

            #region Creates HDC and HFONT
            // Uniscribe needs a device context with the font selected. ToHfont gives the GDI font
            // handle, which is deleted in the finally block.
            IntPtr fontHandle = IntPtr.Zero;
            try
            {
                fontHandle = font.ToHfont();
            }
            catch
            {
                // fall back to Arial.
                font = new System.Drawing.Font("Arial", font.Size, font.Style);
                // If the font cannot produce a handle, Arial of the same size and style is used
                // instead. A failure here propagates before any lock is taken.
                fontHandle = font.ToHfont();
            }
            //
            System.Drawing.Graphics graphics;
			// synchronize access to static image shared object
			System.Threading.Monitor.Enter(MeasureImage);
			// The device context comes from the shared 1x1 MeasureImage bitmap, so the monitor on
			// it stays held until the finally block and concurrent shaping calls run one at a
			// time.
			graphics = System.Drawing.Graphics.FromImage(MeasureImage);
			//
			IntPtr hdc = graphics.GetHdc();
            IntPtr oldFont = GdiNativeMethods.SelectObject(hdc, fontHandle);
            // Uniscribe's script cache for this font and device context. It starts empty and is
            // passed by ref to every ScriptShape call in the loop.
            IntPtr scriptCache = IntPtr.Zero;
            #endregion
            //
            int maxAttempts = 10;
            // Collects glyph ids from all runs, in the order the runs appear visually.
            System.Collections.ArrayList allGlyphs = new System.Collections.ArrayList();
            try
            {
                for (int visualIndex = 0; visualIndex < count; visualIndex++)
                {
                    // visualIndex walks in display order, but items are read through
                    // visualToLogical, so the glyph output follows display order rather than
                    // logical order.
                    int itemIndex = visualToLogical[visualIndex];
                    // The next item's start is this run's end. For the last logical item, that is
                    // the terminating entry written by ScriptItemize.
                    int end = items[itemIndex + 1].CharPos;
                    string run = text.Substring(items[itemIndex].CharPos, end - items[itemIndex].CharPos);
                    #region Shape text
                    int attempt = 0;
                    uint result = 0;
                    int capacity = 0;
                    ushort[] runGlyphs = null;
                    int glyphCount;
                    ushort[] clusters;
                    UniscribeNativeMethods.ScriptVisAttr[] visualAttributes;

                    do
                    {
                        // The glyph buffer grows by one and a half times the run length on each
                        // try, using integer division. A 4-char run gets 6, then 12, then 18
                        // slots.
                        capacity += run.Length * 3 / 2;
                        runGlyphs = new ushort[capacity];
                        clusters = new ushort[capacity];
                        visualAttributes = new UniscribeNativeMethods.ScriptVisAttr[capacity];
                        glyphCount = 0;
                        // On USP_E_SCRIPT_NOT_IN_FONT, masking Analysis.Flags with 0xfc00 clears
                        // its low ten bits, which hold the script id. The next ScriptShape then
                        // treats the run as undefined script instead of failing.
                        result = UniscribeNativeMethods.ScriptShape(hdc, ref scriptCache, run, run.Length, capacity, ref items[itemIndex].Analysis, ref runGlyphs[0], ref clusters[0], ref visualAttributes[0], ref glyphCount);
                        //
                        if (result == ScriptNotInFontError)
                        {
                            //  ...script is not supported by the font, retry with undefined script...
                            items[itemIndex].Analysis.Flags &= 0xfc00;
                        }
                        else if (result != 0 && result != OutOfMemoryError ||
                            result != 0 && attempt >= maxAttempts)
                        {
                            // Returning from inside try still runs the finally block, so the font,
                            // device context and lock are released on this path too.
                            glyphs = null;
                            return false;
                        }
                        attempt++;
                    }
                    while (result != 0);
                    //
                    if (result == 0)
                    {
                        // Only the first glyphCount entries are real glyphs; the rest of the
                        // buffer is spare capacity.
                        AddGlyphs(allGlyphs, runGlyphs, glyphCount);
                    }
                    #endregion
                }
            }
            finally
            {
                // Cleanup order matters. The original font goes back into the device context
                // before the context is released. The lock is released only after the Graphics
                // built on the shared bitmap is disposed. The font handle is deleted last, once no
                // context holds it.
                GdiNativeMethods.SelectObject(hdc, oldFont);
                graphics.ReleaseHdc(hdc);
				graphics.Dispose();
				graphics = null;
				System.Threading.Monitor.Exit(MeasureImage);
				GdiNativeMethods.DeleteObject(fontHandle);
            }
            // ArrayList stores boxed ushort values, so ToArray with typeof(ushort) rebuilds a
            // typed array.
            glyphs = (ushort[])allGlyphs.ToArray(typeof(ushort));
            return true;
        }
        /// <summary>
        /// Calls ScriptLayout to turn one embedding level per item into maps between visual and
        /// logical item order. The method fails and leaves both maps null unless the level array
        /// has exactly count entries and count is positive; it also fails when ScriptLayout returns
        /// an error. For levels [0, 1, 1] the last two items swap, giving visualToLogical [0, 2,
        /// 1].
        /// </summary>
        private static bool LayoutItems(byte[] embeddingLevels, int count,
            out int[] visualToLogical, out int[] logicalToVisual)
        {
            visualToLogical = null;
            logicalToVisual = null;
            bool success = false;
            if (embeddingLevels != null && embeddingLevels.Length == count && count > 0)
            {
                //
                visualToLogical = new int[count];
                logicalToVisual = new int[count];
                success = true;
                //
                uint result = UniscribeNativeMethods.ScriptLayout(count, ref embeddingLevels[0], ref visualToLogical[0], ref logicalToVisual[0]);
                if (result != 0)
                {
                    success = false;
                    visualToLogical = null;
                    logicalToVisual = null;
                }
            }
            return success;
        }
        /// <summary>
        /// Appends the first count glyph ids, boxed, to the list. A null list or buffer, or a
        /// buffer shorter than count, adds nothing and raises no error.
        /// </summary>
        private static void AddGlyphs(ArrayList glyphs, ushort[] glyphBuffer, int count)
        {
            if (glyphs == null || glyphBuffer == null || glyphBuffer.Length < count)
                return;

            for (int i = 0; i < count; i++)
            {
                ushort glyph = glyphBuffer[i];
                glyphs.Add(glyph);
            }
        }
        /// <summary>
        /// Reads the five-bit uBidiLevel field from each item's script state. Returns null when
        /// items is null or shorter than count, which LayoutItems then rejects.
        /// </summary>
        private static byte[] GetEmbeddingLevels(UniscribeNativeMethods.ScriptItem[] items, int count)
        {
            byte[] levels = null;
            if (items != null && items.Length >= count)
            {
                levels = new byte[count];
                for (int i = 0; i < count; i++)
                {
                    UniscribeNativeMethods.ScriptState state = items[i].Analysis.State;
                    int level = UniscribeNativeMethods.GetBits(state.Flags, 0, 5);
                    levels[i] = (byte)(level);
                }
            }
            return levels;
        }
        /// <summary>
        /// Encodes glyph ids that are already final, such as those from shaping, after registering
        /// them as used with the font.
        /// </summary>
        private static string EncodeGlyphs(PdfTrueTypeFont font, ushort[] glyphs)
        {
            if (font == null)
                throw new ArgumentNullException("font");
            if (glyphs == null)
                throw new ArgumentNullException("glyphs");

            string result = null;
            font.AddUsedGlyphs(glyphs);
            //
            char[] chars = new char[glyphs.Length];
            int i;
            for (i = 0; i < glyphs.Length; i++)
            {
                // Each glyph id is stored as a char so that PdfStringEncoder can turn the string
                // into bytes.
                chars[i] = (char)(glyphs[i]);
            }
            result = new string(chars);
            //  ...encode glyph ids...
            byte[] bytes = PdfStringEncoder.ToBytes(result, false);
            // The bytes are written out as a hex string.
            result = PdfStringEncoder.ToHexString(bytes);
            return result;
        }
        /// <summary>
        /// Encodes characters rather than glyph ids. The characters are registered as used, mapped
        /// to glyph ids by the font's GlyphMapper, then turned into bytes and hex exactly as in
        /// EncodeGlyphs. Expects FontData to be a TrueTypeFontData.
        /// </summary>
        private static string EncodeText(PdfTrueTypeFont font, string line)
        {
            if (font == null)
                throw new ArgumentNullException("font");
            if (line == null)
                throw new ArgumentNullException("line");

            string result = line;
            TrueTypeFontData fontData = (font.FontData as TrueTypeFontData);
            GlyphMapper mapper = fontData.GlyphMapper;
            font.AddUsedGlyphs(result);
            result = mapper.MapToGlyphs(result);
            //  ...encode glyph ids...
            byte[] bytes = PdfStringEncoder.ToBytes(result, false);
            result = PdfStringEncoder.ToHexString(bytes);
            return result;
        }
        /// <summary>
        /// Shapes the line, then maps each glyph id back to its character so the result can be
        /// split at whitespace into visually ordered words. Returns null when shaping fails or
        /// gives no glyphs, which tells SplitIntoWords to fall back.
        /// </summary>
        private static string[] SplitShapedWords(string line, PdfTrueTypeFont font,
            bool rightToLeft, bool wordByWord)
        {
            if (line == null)
                throw new ArgumentNullException("line");
            if (font == null)
                throw new ArgumentNullException("font");

            string[] words = null;
            ushort[] glyphs = null;
            bool shaped = ShapeText(line, font, rightToLeft, out glyphs);
            if (shaped)
            {
                if (glyphs != null && glyphs.Length > 0)
                {
                    GlyphMapper mapper = (font.FontData as TrueTypeFontData).GlyphMapper;
                    //
                    char[] chars = new char[glyphs.Length];
                    // ...map glyphs back to characters...
                    for (int i = 0; i < glyphs.Length; ++i)
                    {
                        ushort glyphId = (ushort)(glyphs[i]);
                        // A glyph without GlyphInfo leaves its slot at the array default '\0'.
                        // That character is not whitespace, so it stays inside a word.
                        GlyphInfo info = mapper.GetGlyphInfo(glyphId);
                        char character = '\0';
                        if (!info.IsEmpty)
                        {
                            character = (char)(info.CharCode);
                            chars[i] = character;
                        }
                    }
                    string text = new string(chars);
                    // A null separator splits on every whitespace char, and adjacent whitespace
                    // produces empty words.
                    words = text.Split((char[])null);
                }
            }
            return words;
        }
        /// <summary>
        /// Reorders a right-to-left paragraph into visual order; text with no right-to-left letter
        /// or Arabic number comes back unchanged. Otherwise converted is filled from its last slot
        /// toward the first. Right-to-left characters are written one slot further left each time,
        /// which reverses them. Left-to-right characters, European numbers and their separators
        /// collect in a run that InsertIntoRun keeps in logical order. Example: right-to-left
        /// letters x, y followed by digits 1, 2 gives "12yx".
        /// </summary>
        private static string ReorderRightToLeft(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            string source = text;
            char[] converted = source.ToCharArray();
            // Both flags start true, so neutrals before the first strong character are placed
            // right-to-left. nextIsRightToLeft keeps its last value when the look-ahead finds
            // nothing.
            bool lastIsRightToLeft = true;
            bool nextIsRightToLeft = true;
            ushort[] types = new ushort[text.Length];
            // GetStringTypeExW with CT_CTYPE2 fills one bidi category per UTF-16 unit, matching
            // the constants declared at the top.
            SafeNativeMethods.GetStringTypeExW(LocaleSystemDefault, NativeConstants.CType2,
                text, text.Length, types);
            // position is the rightmost slot of the open left-to-right run, or the next free slot
            // when no run is open. runLength counts the characters in that run.
            int position = types.Length - 1;
            int runLength = 0;
            if (ContainsRightToLeft(types))
            {
                for (int i = 0, n = types.Length; i < n; i++)
                {
                    char character = source[i];
                    ushort type = types[i];
                    if (IsLeftToRight(type))
                    {
                        InsertIntoRun(converted, character, true, ref position, ref runLength);
                        lastIsRightToLeft = false;
                        //
                        continue;
                    }
                    if (IsRightToLeft(type))
                    {
                        AppendChar(converted, character, true, ref position, ref runLength);
                        lastIsRightToLeft = true;
                        //
                        continue;
                    }
                    // European numbers and separators always join the run. A terminator, such as a
                    // percent sign, joins only right after a European number while the last strong
                    // character was right-to-left.
                    if (IsEuropeanNumberOrSeparator(type) ||
                        (IsEuropeanTerminator(type) && (IsPrecededByEuropeanNumber(types, i) && (lastIsRightToLeft != false))))
                    {
                        InsertIntoRun(converted, character, true, ref position, ref runLength);
                        continue;
                    }
                    // Parentheses outside a run are mirrored, so a logical "(" shows as ")" once
                    // the text is reversed.
                    if (IsParenthesis(character))
                    {
                        AppendMirroredParenthesis(converted, character, ref position, ref runLength);
                        continue;
                    }
                    // Looks ahead from the current neutral for the first character that decides
                    // direction. A European number counts as the same direction as the last strong
                    // character.
                    for (int j = i, m = types.Length; j < m; j++)
                    {
                        if (IsLeftToRight(types[j]) || (!lastIsRightToLeft && IsEuropeanNumber(types[j])))
                        {
                            nextIsRightToLeft = false;
                            j = m;
                            continue;
                        }
                        if (IsRightToLeft(types[j]) || (lastIsRightToLeft && IsEuropeanNumber(types[j])))
                        {
                            nextIsRightToLeft = true;
                            j = m;
                            continue;
                        }
                    }
                    // A neutral between two left-to-right stretches joins the run and keeps
                    // logical order; anywhere else it is placed right-to-left.
                    if (!lastIsRightToLeft && !nextIsRightToLeft)
                    {
                        InsertIntoRun(converted, character, true, ref position, ref runLength);
                    }
                    else
                    {
                        AppendChar(converted, character, true, ref position, ref runLength);
                    }
                }
            }
            string result = new string(converted);
            return result;
        }
        /// <summary>
        /// Mirror image of ReorderRightToLeft for a left-to-right paragraph. converted is filled
        /// from slot 0 forward, left-to-right characters are appended in order, and each
        /// right-to-left character is inserted at the front of the open run, which reverses the
        /// run. Example: right-to-left x, y followed by "ab" gives "yxab".
        /// </summary>
        private static string ReorderLeftToRight(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            string source = text;
            char[] converted = source.ToCharArray();
            bool lastIsLeftToRight = true;
            bool nextIsLeftToRight = true;
            ushort[] types = new ushort[text.Length];
            SafeNativeMethods.GetStringTypeExW(LocaleSystemDefault, NativeConstants.CType2, text, text.Length, types);
            // position is the first slot of the open right-to-left run, or the next free slot when
            // no run is open.
            int position = 0;
            int runLength = 0;
            if (ContainsRightToLeft(types))
            {
                for (int i = 0, n = types.Length; i < n; i++)
                {
                    char character = source[i];
                    ushort type = types[i];
                    if (IsRightToLeft(type))
                    {
                        InsertIntoRun(converted, character, false, ref position, ref runLength);
                        lastIsLeftToRight = false;
                        continue;
                    }
                    if (IsLeftToRight(type))
                    {
                        AppendChar(converted, character, false, ref position, ref runLength);
                        lastIsLeftToRight = true;
                        continue;
                    }
                    if (IsEuropeanNumberOrSeparator(type) ||
                        (IsEuropeanTerminator(type) && IsFollowedByEuropeanNumber(types, i)))
                    {
                        // After left-to-right text, numbers simply continue it. After
                        // right-to-left text, each digit is inserted at the run front, then
                        // position++ and runLength-- move the run start past it. Digits thus keep
                        // their own order to the left of the reversed letters: x, y followed by 1,
                        // 2 gives "12yx".
                        if (lastIsLeftToRight)
                        {
                            AppendChar(converted, character, false, ref position, ref runLength);
                            lastIsLeftToRight = true;
                        }
                        else
                        {
                            InsertIntoRun(converted, character, false, ref position, ref runLength);
                            position++;
                            runLength--;
                            lastIsLeftToRight = false;
                        }
                        continue;
                    }
                    // Handles a space after digits inside right-to-left text. The loop widens the
                    // run leftward for each slot k - 1 whose types entry is a European number, so
                    // the space is inserted before those slots and joins the right-to-left run.
                    if (IsWhiteSpace(type) && IsPrecededByEuropeanNumber(types, i) && !lastIsLeftToRight)
                    {
                        for (int k = runLength + position; IsEuropeanNumber(types[k - 1]); k--)
                        {
                            runLength++;
                            position--;
                        }
                        InsertIntoRun(converted, character, false, ref position, ref runLength);
                        lastIsLeftToRight = false;
                        continue;
                    }
                    // Same look-ahead as in ReorderRightToLeft, except that an Arabic number does
                    // not count as right-to-left here.
                    for (int j = i, m = types.Length; j < m; j++)
                    {
                        if (IsStrictRightToLeft(types[j]) || (!lastIsLeftToRight && IsEuropeanNumber(types[j])))
                        {
                            nextIsLeftToRight = false;
                            j = m;
                            continue;
                        }
                        if (IsLeftToRight(types[j]) || (lastIsLeftToRight && IsEuropeanNumber(types[j])))
                        {
                            nextIsLeftToRight = true;
                            j = m;
                            continue;
                        }
                    }
                    // A neutral between two right-to-left stretches is inserted into the run;
                    // otherwise it is appended left-to-right.
                    if (!lastIsLeftToRight && !nextIsLeftToRight)
                    {
                        InsertIntoRun(converted, character, false, ref position, ref runLength);
                    }
                    else
                    {
                        AppendChar(converted, character, false, ref position, ref runLength);
                    }
                }
            }
            string result = new string(converted);
            return result;
        }
        /// <summary>
        /// True only when the next entry exists and is a European number. The last index, a
        /// negative index and any index past the end give false.
        /// </summary>
        private static bool IsFollowedByEuropeanNumber(ushort[] characterCodes, int index)
        {
            if (characterCodes == null)
                throw new ArgumentNullException("characterCodes");
            if ((index + 1) > characterCodes.Length)
                return false;

            bool result = false;
            if (index < characterCodes.Length - 1 && index >= 0)
            {
                result = characterCodes[index + 1] == EuropeanNumber;
            }
            return result;
        }
        /// <summary>
        /// True only when the previous entry is a European number. Index 0 gives false, and so does
        /// the last index, because the bounds check requires index &lt; Length - 1.
        /// </summary>
        private static bool IsPrecededByEuropeanNumber(ushort[] characterCodes, int index)
        {
            if (characterCodes == null)
                throw new ArgumentNullException("characterCodes");
            if (index - 1 < 0)
                return false;

            bool result = false;
            if (index < characterCodes.Length - 1 && index >= 0)
            {
                result = characterCodes[index - 1] == EuropeanNumber;
            }
            return result;
        }
        /// <summary>
        /// Closes the open run. position jumps past the run in fill direction (left when
        /// rightToLeft, right otherwise), the character is written there, and position steps one
        /// slot further so the next write lands beside it. Example, right-to-left with position 5
        /// and runLength 2: writes at 3 and leaves position at 2.
        /// </summary>
        private static void AppendChar(char[] convertedData, char character, bool rightToLeft, ref int position, ref int runLength)
        {
            if (convertedData == null)
                throw new ArgumentNullException("convertedData");

            position = rightToLeft ? (position - runLength) : (position + runLength);
            runLength = 0;
            convertedData[position] = character;
            position = rightToLeft ? (--position) : (++position);
        }
        /// <summary>
        /// Only characters of right-to-left type and Arabic numbers switch reordering on; without
        /// them, both reorder methods return the text unchanged.
        /// </summary>
        private static bool ContainsRightToLeft(ushort[] characterCodes)
        {
            if (characterCodes == null)
                throw new ArgumentNullException("characterCodes");

            bool result = false;
            for (int i = 0, n = characterCodes.Length; i < n; i++)
            {
                if (characterCodes[i] == RightToLeft ||
                    characterCodes[i] == ArabicNumber)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Adds a character to the open run without moving position. In right-to-left fill, the run
        /// at position - runLength + 1 .. position shifts one slot left and the new char goes at
        /// position, so the run stays in logical order. In left-to-right fill, the run at position
        /// .. position + runLength - 1 shifts one slot right and the new char goes at position,
        /// which reverses the run.
        /// </summary>
        private static void InsertIntoRun(char[] convertedData, char character, bool rightToLeft,
            ref int position, ref int runLength)
        {
            if (convertedData == null)
                throw new ArgumentNullException("convertedData");

            if (rightToLeft)
            {
                for (int i = runLength; i > 0; --i)
                {
                    convertedData[position - i] = convertedData[position - i + 1];
                }
                convertedData[position] = character;
                ++runLength;

                return;
            }
            for (int i = runLength; i > 0; --i)
            {
                convertedData[i + position] = convertedData[i + position - 1];
            }
            convertedData[position] = character;
            ++runLength;
        }
        /// <summary>
        /// Used only in right-to-left fill. Closes the run like AppendChar but writes the opposite
        /// parenthesis; any character other than "(" becomes "(".
        /// </summary>
        private static void AppendMirroredParenthesis(char[] convertedData, char character, ref int position, ref int runLength)
        {
            if (convertedData == null)
                throw new ArgumentNullException("convertedData");

            position -= runLength;
            runLength = 0;
            convertedData[position] = (character == OpeningParenthesis) ? ClosingParenthesis : OpeningParenthesis;
            --position;
        }
        #endregion Methods

        #region ** Char Functions.
        private static bool IsLeftToRight(ushort characterType)
        {
            return (characterType == LeftToRight);
        }
        private static bool IsRightToLeft(ushort characterType)
        {
            // Arabic numbers count as right-to-left here, unlike in IsStrictRightToLeft.
            return (characterType == RightToLeft || characterType == ArabicNumber);
        }
        private static bool IsStrictRightToLeft(ushort characterType)
        {
            return (characterType == RightToLeft);
        }
        private static bool IsEuropeanNumberOrSeparator(ushort characterType)
        {
            return (characterType == EuropeanNumber || characterType == EuropeanSeparator);
        }
        private static bool IsEuropeanNumber(ushort characterType)
        {
            return (characterType == EuropeanNumber);
        }
        private static bool IsEuropeanTerminator(ushort characterType)
        {
            return (characterType == EuropeanTerminator);
        }
        private static bool IsWhiteSpace(ushort characterType)
        {
            return (characterType == WhiteSpace);
        }
        private static bool IsParenthesis(char character)
        {
            return ((character == OpeningParenthesis) || (character == ClosingParenthesis));
        }
        #endregion

        /// <summary>
        /// Fallback for SplitIntoWords: reorders the whole line and splits it on whitespace.
        /// wordByWord has no effect and the font is only null-checked. Words come back in visual
        /// order and unencoded.
        /// </summary>
        private static string[] SplitReorderedWords(string line, PdfTrueTypeFont font,
            bool rightToLeft, bool wordByWord)
        {
            if (line == null)
                throw new ArgumentNullException("line");
            if (font == null)
                throw new ArgumentNullException("font");

            string reordered = ReorderText(line, rightToLeft);
            string[] words = reordered.Split((char[])null);
            return words;
        }

		// shared static image instance to optimize performance.
		private static Bitmap MeasureImage = new Bitmap(1, 1);
	}
	#endregion BidiGlyphConverter

}
