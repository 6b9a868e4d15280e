using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace ComponentPro.Pdf.Graphics
{
    public enum PdfFontFamily
    {
        Helvetica = 0,
        Courier = 1,
        TimesRoman = 2,
        Symbol = 3,
        ZapfDingbats = 4
    }

    [Flags]
    public enum PdfFontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8
    }

    public enum PdfTextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3
    }

    public enum PdfVerticalAlignment
    {
        Top = 0,
        Middle = 1,
        Bottom = 2
    }

    /// <summary>
    /// How text is aligned in its rectangle and how its lines are spaced.
    /// </summary>
    public partial class PdfStringFormat
    {
        public PdfStringFormat()
        {
        }

        public PdfStringFormat(PdfTextAlignment alignment)
        {
            Alignment = alignment;
        }

        public PdfStringFormat(PdfTextAlignment alignment, PdfVerticalAlignment lineAlignment)
        {
            Alignment = alignment;
            LineAlignment = lineAlignment;
        }

        public PdfTextAlignment Alignment { get; set; }

        public PdfVerticalAlignment LineAlignment { get; set; }

        /// <summary>
        /// Extra space between lines, in points.
        /// </summary>
        public float LineSpacing { get; set; }
    }

    public abstract class PdfFont
    {
        private readonly float m_size;
        private readonly PdfFontStyle m_style;
        private XFont m_font;

        protected PdfFont(float size, PdfFontStyle style)
        {
            if (size <= 0)
            {
                throw new ArgumentOutOfRangeException("size", "The font size must be positive.");
            }
            m_size = size;
            m_style = style;
        }

        public float Size
        {
            get { return m_size; }
        }

        public PdfFontStyle Style
        {
            get { return m_style; }
        }

        internal abstract string FamilyName { get; }

        /// <summary>
        /// The height of a line of this font.
        /// </summary>
        public float Height
        {
            get { return (float)ToXFont().GetHeight(); }
        }

        internal XFont ToXFont()
        {
            if (m_font == null)
            {
                PdfFontResolver.Register();
                XFontStyleEx style = XFontStyleEx.Regular;
                if ((m_style & PdfFontStyle.Bold) != 0) style |= XFontStyleEx.Bold;
                if ((m_style & PdfFontStyle.Italic) != 0) style |= XFontStyleEx.Italic;
                if ((m_style & PdfFontStyle.Underline) != 0) style |= XFontStyleEx.Underline;
                if ((m_style & PdfFontStyle.Strikeout) != 0) style |= XFontStyleEx.Strikeout;
                m_font = new XFont(FamilyName, m_size, style);
            }
            return m_font;
        }

        /// <summary>
        /// Measures one line of text (no line breaks; a tab stands for four spaces).
        /// </summary>
        public SizeF MeasureString(string text)
        {
            return new SizeF(MeasureWidth(text), Height);
        }

        internal float MeasureWidth(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            return (float)PdfFontResolver.Measure.MeasureString(text.Replace("\t", "    "), ToXFont()).Width;
        }
    }

    /// <summary>
    /// One of the standard PDF fonts. The writer embeds a metric-compatible free font for it
    /// (Liberation Sans, Serif, Mono).
    /// </summary>
    public class PdfStandardFont : PdfFont
    {
        private readonly PdfFontFamily m_family;

        public PdfStandardFont(PdfFontFamily fontFamily, float size)
            : this(fontFamily, size, PdfFontStyle.Regular)
        {
        }

        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style)
            : base(size, style)
        {
            m_family = fontFamily;
        }

        public PdfStandardFont(PdfStandardFont prototype, float size)
            : this(prototype.FontFamily, size, prototype.Style)
        {
        }

        public PdfFontFamily FontFamily
        {
            get { return m_family; }
        }

        internal override string FamilyName
        {
            get { return m_family.ToString(); }
        }
    }

    /// <summary>
    /// Finds the font files for the writer: the standard families map to the Liberation fonts
    /// (Debian's fonts-liberation), any other family name to a file of that name in the system
    /// font folders.
    /// </summary>
    internal class PdfFontResolver : IFontResolver
    {
        private static readonly object s_lock = new object();
        private static bool s_registered;
        private static XGraphics s_measure;
        private static readonly string[] s_folders =
        {
            "/usr/share/fonts/truetype/liberation", "/usr/share/fonts/truetype/liberation2",
            "/usr/share/fonts/truetype/dejavu", "/usr/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts)
        };

        internal static void Register()
        {
            lock (s_lock)
            {
                if (!s_registered)
                {
                    if (GlobalFontSettings.FontResolver == null)
                    {
                        GlobalFontSettings.FontResolver = new PdfFontResolver();
                    }
                    s_registered = true;
                }
            }
        }

        internal static XGraphics Measure
        {
            get
            {
                lock (s_lock)
                {
                    if (s_measure == null)
                    {
                        Register();
                        s_measure = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
                    }
                    return s_measure;
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string baseName;
            switch (familyName.ToLowerInvariant())
            {
                case "timesroman":
                case "times":
                case "times new roman":
                    baseName = "LiberationSerif";
                    break;
                case "courier":
                case "courier new":
                    baseName = "LiberationMono";
                    break;
                case "helvetica":
                case "arial":
                case "symbol":
                case "zapfdingbats":
                    baseName = "LiberationSans";
                    break;
                default:
                    baseName = familyName.Replace(" ", "");
                    break;
            }
            string face = isBold && isItalic ? "BoldItalic" : isBold ? "Bold" : isItalic ? "Italic" : "Regular";
            return new FontResolverInfo(baseName + "-" + face);
        }

        public byte[] GetFont(string faceName)
        {
            foreach (string folder in s_folders)
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(folder, faceName + ".ttf", SearchOption.AllDirectories))
                {
                    return File.ReadAllBytes(file);
                }
                string regular = faceName.Replace("-Regular", "");
                foreach (string file in Directory.GetFiles(folder, regular + ".ttf", SearchOption.AllDirectories))
                {
                    return File.ReadAllBytes(file);
                }
            }
            throw new FileNotFoundException("The font file " + faceName + ".ttf was not found (install fonts-liberation).");
        }
    }

    /// <summary>
    /// One laid-out line of text.
    /// </summary>
    internal class LineInfo
    {
        public string Text;
        public float Width;
    }

    /// <summary>
    /// The text laid out in a rectangle: its lines, the size they take and the text that did not fit.
    /// </summary>
    internal class PdfStringLayoutResult
    {
        internal List<LineInfo> Lines = new List<LineInfo>();
        internal float LineHeight;

        /// <summary>
        /// The text left over when the rectangle is too low for all lines.
        /// </summary>
        internal string RemainderText;

        /// <summary>
        /// The size the laid-out lines take.
        /// </summary>
        internal SizeF LaidOutSize;

        public string Remainder
        {
            get { return RemainderText; }
        }

        public SizeF ActualSize
        {
            get { return LaidOutSize; }
        }

        /// <summary>
        /// True when no line was laid out.
        /// </summary>
        internal bool IsEmpty
        {
            get { return Lines.Count == 0; }
        }
    }

    /// <summary>
    /// Breaks text into lines that fit a width (at spaces, or inside a word longer than the
    /// line) and stops at the height, keeping the rest as the remainder.
    /// </summary>
    internal class PdfStringLayouter
    {
        public PdfStringLayoutResult Layout(string text, PdfFont font, PdfStringFormat format, SizeF size)
        {
            PdfStringLayoutResult result = new PdfStringLayoutResult();
            result.LineHeight = font.Height + (format != null ? format.LineSpacing : 0);
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }
            string[] paragraphs = text.Replace("\r\n", "\n").Split('\n');
            float width = 0;
            float height = 0;
            for (int p = 0; p < paragraphs.Length; p++)
            {
                string rest = paragraphs[p];
                do
                {
                    if (size.Height > 0 && height + font.Height > size.Height + 0.01f)
                    {
                        // The lines that do not fit make the remainder, with the paragraphs after them.
                        StringBuilder remainder = new StringBuilder(rest);
                        for (int q = p + 1; q < paragraphs.Length; q++)
                        {
                            remainder.Append('\n').Append(paragraphs[q]);
                        }
                        result.RemainderText = remainder.ToString();
                        result.LaidOutSize = new SizeF(width, height);
                        return result;
                    }
                    string line = size.Width > 0 ? FitLine(rest, font, size.Width) : rest;
                    rest = rest.Substring(line.Length).TrimStart(' ');
                    line = line.TrimEnd(' ');
                    LineInfo info = new LineInfo { Text = line, Width = font.MeasureWidth(line) };
                    result.Lines.Add(info);
                    width = Math.Max(width, info.Width);
                    height += result.Lines.Count == 1 ? font.Height : result.LineHeight;
                }
                while (rest.Length > 0);
            }
            result.LaidOutSize = new SizeF(width, height);
            return result;
        }

        private static string FitLine(string text, PdfFont font, float width)
        {
            if (font.MeasureWidth(text.TrimEnd(' ')) <= width)
            {
                return text;
            }
            int lastBreak = -1;
            int fit = 0;
            for (int i = 1; i <= text.Length; i++)
            {
                if (font.MeasureWidth(text.Substring(0, i).TrimEnd(' ')) > width)
                {
                    break;
                }
                fit = i;
                if (text[i - 1] == ' ')
                {
                    lastBreak = i;
                }
            }
            if (lastBreak > 0 && (fit >= text.Length || text[fit] != ' '))
            {
                return text.Substring(0, lastBreak);
            }
            // A word longer than the line is cut; at least one character goes on each line.
            return text.Substring(0, Math.Max(fit, 1));
        }
    }
}
