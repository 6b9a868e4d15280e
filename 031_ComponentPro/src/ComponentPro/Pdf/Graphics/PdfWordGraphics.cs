// Written from its callers (113's Word-to-PDF renderer): what the renderer draws with besides the graphics'
// own members: pen dashes, caps, joins and compound lines, clipping, a transformation set as a whole, string
// formats converted from System.Drawing's, TrueType fonts from System.Drawing fonts, images from System.Drawing
// images, lines between points and images and rectangles in a rectangle.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using PdfSharp.Drawing;

namespace ComponentPro.Pdf.Graphics
{
    /// <summary>How a pen's line is dashed.</summary>
    public enum PdfDashStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
        Custom
    }

    public partial class PdfPen
    {
        private PdfDashStyle m_dashStyle = PdfDashStyle.Solid;
        private float[] m_dashPattern;

        public PdfPen(PdfColor color, float width)
            : this(color)
        {
            m_width = width;
        }

        public PdfDashStyle DashStyle
        {
            get { return m_dashStyle; }
            set { m_dashStyle = value; }
        }

        /// <summary>Dash and gap lengths in line widths; setting one makes the style Custom.</summary>
        public float[] DashPattern
        {
            get { return m_dashPattern; }
            set
            {
                m_dashPattern = value;
                if (value != null)
                    m_dashStyle = PdfDashStyle.Custom;
            }
        }

        /// <summary>The bands of a compound line across the pen's width (start and end pairs, 0 to 1): a line is drawn
        /// as its bands; a rectangle or path is drawn whole.</summary>
        public float[] CompoundArray { get; set; }

        public PdfLineCap LineCap { get; set; }

        /// <summary>The cap of a line's start (the writer draws both ends with one cap: the start's, or LineCap's).</summary>
        public PdfLineCap StartCap
        {
            get { return LineCap; }
            set { LineCap = value; }
        }

        public PdfLineCap EndCap { get; set; }

        public PdfLineJoin LineJoin { get; set; }

        private XPen ApplyStyle(XPen pen)
        {
            switch (m_dashStyle)
            {
                case PdfDashStyle.Dash:
                    pen.DashStyle = XDashStyle.Dash;
                    break;
                case PdfDashStyle.Dot:
                    pen.DashStyle = XDashStyle.Dot;
                    break;
                case PdfDashStyle.DashDot:
                    pen.DashStyle = XDashStyle.DashDot;
                    break;
                case PdfDashStyle.DashDotDot:
                    pen.DashStyle = XDashStyle.DashDotDot;
                    break;
                case PdfDashStyle.Custom:
                    if (m_dashPattern != null && m_dashPattern.Length > 0)
                    {
                        double[] pattern = new double[m_dashPattern.Length];
                        for (int i = 0; i < pattern.Length; i++)
                            pattern[i] = m_dashPattern[i];
                        pen.DashPattern = pattern;
                    }
                    break;
            }
            pen.LineCap = LineCap == PdfLineCap.Round ? XLineCap.Round : LineCap == PdfLineCap.Square ? XLineCap.Square : XLineCap.Flat;
            pen.LineJoin = LineJoin == PdfLineJoin.Round ? XLineJoin.Round : LineJoin == PdfLineJoin.Bevel ? XLineJoin.Bevel : XLineJoin.Miter;
            return pen;
        }
    }

    /// <summary>The hatch of a pattern brush: lines across, down or diagonal, or crossed, light (thin) or dark (thick).</summary>
    public enum PatternKind
    {
        Horizontal,
        LightHorizontal,
        DarkHorizontal,
        Vertical,
        LightVertical,
        DarkVertical,
        DownwardDiagonal,
        LightDownwardDiagonal,
        DarkDownwardDiagonal,
        UpwardDiagonal,
        LightUpwardDiagonal,
        DarkUpwardDiagonal,
        Cross,
        DiagonalCross
    }

    /// <summary>
    /// A hatched fill. The writer has no tiling patterns: the area is filled with the background colour mixed
    /// with the hatch colour in the share of the area its lines cover (a quarter for light hatches and single
    /// lines, a half for dark ones and crossed).
    /// </summary>
    public class PatternBrush : PdfBrush
    {
        private readonly PatternKind m_kind;
        private readonly PdfColor m_foreColor;
        private readonly PdfColor m_backColor;

        public PatternBrush(PatternKind kind, PdfColor foreColor, PdfColor backColor)
        {
            m_kind = kind;
            m_foreColor = foreColor;
            m_backColor = backColor;
        }

        public PatternKind Kind
        {
            get { return m_kind; }
        }

        internal override XBrush ToXBrush(float alpha)
        {
            float share;
            switch (m_kind)
            {
                case PatternKind.DarkHorizontal:
                case PatternKind.DarkVertical:
                case PatternKind.DarkDownwardDiagonal:
                case PatternKind.DarkUpwardDiagonal:
                case PatternKind.Cross:
                case PatternKind.DiagonalCross:
                    share = 0.5f;
                    break;
                default:
                    share = 0.25f;
                    break;
            }
            PdfColor back = m_backColor.IsEmpty ? new PdfColor(Color.White) : m_backColor;
            PdfColor mixed = new PdfColor(Mix(m_foreColor.R, back.R, share), Mix(m_foreColor.G, back.G, share),
                Mix(m_foreColor.B, back.B, share));
            return new XSolidBrush(mixed.ToXColor(alpha));
        }

        private static byte Mix(byte fore, byte back, float share)
        {
            return (byte)Math.Round(fore * share + back * (1 - share));
        }
    }

    public partial class PdfStringFormat
    {
        /// <summary>The text runs right to left.</summary>
        public bool RightToLeft { get; set; }
    }

    /// <summary>A TrueType font given as a System.Drawing font (family, size in points, style).</summary>
    public class PdfTrueTypeFont : PdfFont
    {
        private readonly string m_family;
        private readonly bool m_embed;

        public PdfTrueTypeFont(Font font, bool embed)
            : base(font.SizeInPoints, ToStyle(font.Style))
        {
            m_family = font.FontFamily.Name;
            m_embed = embed;
        }

        /// <summary>Whether the font's file goes into the document (the writer always embeds the glyphs used).</summary>
        public bool Embed
        {
            get { return m_embed; }
        }

        internal override string FamilyName
        {
            get { return m_family; }
        }

        private static PdfFontStyle ToStyle(FontStyle style)
        {
            PdfFontStyle result = PdfFontStyle.Regular;
            if ((style & FontStyle.Bold) != 0) result |= PdfFontStyle.Bold;
            if ((style & FontStyle.Italic) != 0) result |= PdfFontStyle.Italic;
            if ((style & FontStyle.Underline) != 0) result |= PdfFontStyle.Underline;
            if ((style & FontStyle.Strikeout) != 0) result |= PdfFontStyle.Strikeout;
            return result;
        }
    }

    public abstract partial class PdfImage
    {
        /// <summary>The image as a PNG (a metafile as the bitmap it draws).</summary>
        public static PdfImage FromImage(Image image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            MemoryStream stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            stream.Position = 0;
            return new PdfBitmap(stream);
        }

        public static PdfImage FromStream(Stream stream)
        {
            return new PdfBitmap(stream);
        }
    }

    public partial class PdfBitmap
    {
        /// <summary>The JPEG quality asked for (kept; the writer stores the image as it was read).</summary>
        public long Quality { get; set; }
    }

    public partial class PdfGraphics
    {
        private RectangleF? m_clip;
        private readonly System.Collections.Generic.Stack<RectangleF?> m_clips = new System.Collections.Generic.Stack<RectangleF?>();

        /// <summary>The unit the caller measures in (the writer draws in points).</summary>
        public GraphicsUnit PageUnit { get; set; }

        /// <summary>The Word page's bounds the drawing is made for.</summary>
        public RectangleF WordPageBounds { get; set; }

        /// <summary>The clip in force: the page's area when none was set.</summary>
        public RectangleF ClipBounds
        {
            get
            {
                if (m_clip.HasValue)
                    return m_clip.Value;
                SizeF size = ClientSize;
                return new RectangleF(0, 0, size.Width, size.Height);
            }
        }

        /// <summary>Saves the drawing state (with the clip), to be restored by <see cref="RestoreGraphicsState"/>.</summary>
        public void SaveGraphicsState()
        {
            m_clips.Push(m_clip);
            Save();
        }

        /// <summary>Restores the state the last <see cref="SaveGraphicsState"/> saved.</summary>
        public void RestoreGraphicsState()
        {
            if (m_clips.Count > 0)
                m_clip = m_clips.Pop();
            Restore();
        }

        /// <summary>Clips what is drawn next to the rectangle: Replace and Intersect narrow the clip in force to it
        /// (a PDF clip only narrows: a caller widens it by restoring a saved state first).</summary>
        public void SetClip(RectangleF rectangle, CombineMode mode)
        {
            RectangleF clip = rectangle;
            if (mode != CombineMode.Replace && m_clip.HasValue)
                clip = RectangleF.Intersect(m_clip.Value, rectangle);
            m_clip = clip;
            Add(c => c.Graphics.IntersectClip(new XRect(clip.X, clip.Y, clip.Width, clip.Height)));
        }

        /// <summary>Forgets the clip set since the last saved state (the drawing keeps it until that state is restored).</summary>
        public void ResetClip()
        {
            m_clip = null;
        }

        /// <summary>The transformation of what is drawn next, set as a whole (not multiplied with the one in force).</summary>
        public Matrix Transform
        {
            set
            {
                float[] e = value.Elements;
                XMatrix matrix = new XMatrix(e[0], e[1], e[2], e[3], e[4], e[5]);
                Add(c =>
                {
                    XMatrix current = c.Graphics.Transform;
                    current.Invert();
                    c.Graphics.MultiplyTransform(XMatrix.Multiply(matrix, current), XMatrixOrder.Prepend);
                });
            }
        }

        /// <summary>A System.Drawing string format as the writer's: alignments and direction.</summary>
        public PdfStringFormat ConvertStringFormat(StringFormat format)
        {
            PdfStringFormat result = new PdfStringFormat();
            if (format == null)
                return result;
            result.Alignment = format.Alignment == StringAlignment.Center ? PdfTextAlignment.Center
                : format.Alignment == StringAlignment.Far ? PdfTextAlignment.Right : PdfTextAlignment.Left;
            result.LineAlignment = format.LineAlignment == StringAlignment.Center ? PdfVerticalAlignment.Middle
                : format.LineAlignment == StringAlignment.Far ? PdfVerticalAlignment.Bottom : PdfVerticalAlignment.Top;
            result.RightToLeft = (format.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0;
            return result;
        }

        /// <summary>Rotates what is drawn next, before (Prepend) or after (Append) the transformation in force.</summary>
        public void RotateTransform(float angle, MatrixOrder order)
        {
            XMatrixOrder xorder = order == MatrixOrder.Append ? XMatrixOrder.Append : XMatrixOrder.Prepend;
            Add(c => c.Graphics.RotateTransform(angle, xorder));
        }

        public void DrawString(string s, PdfFont font, PdfBrush brush, RectangleF layoutRectangle)
        {
            DrawString(s, font, brush, layoutRectangle, null);
        }

        /// <summary>A line of a compound pen: each band of its compound array (start and end pairs across the
        /// pen's width, from its left side) drawn as a line of that band's width beside the centre line.</summary>
        private void DrawCompoundLine(PdfPen pen, float x1, float y1, float x2, float y2)
        {
            float[] parts = pen.CompoundArray;
            float width = pen.Width;
            double length = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            if (length == 0)
                return;
            // The unit normal, to the left of the line's direction.
            float nx = (float)(-(y2 - y1) / length);
            float ny = (float)((x2 - x1) / length);
            for (int i = 0; i + 1 < parts.Length; i += 2)
            {
                float bandWidth = (parts[i + 1] - parts[i]) * width;
                if (bandWidth <= 0)
                    continue;
                float offset = ((parts[i] + parts[i + 1]) / 2f - 0.5f) * width;
                float bx1 = x1 + nx * offset, by1 = y1 + ny * offset, bx2 = x2 + nx * offset, by2 = y2 + ny * offset;
                Add(c =>
                {
                    XPen band = pen.ToXPen(c.Alpha);
                    band.Width = bandWidth;
                    c.Graphics.DrawLine(band, bx1, by1, bx2, by2);
                });
            }
        }

        public void DrawLine(PdfPen pen, PointF point1, PointF point2)
        {
            DrawLine(pen, point1.X, point1.Y, point2.X, point2.Y);
        }

        public void DrawRectangle(PdfPen pen, float x, float y, float width, float height)
        {
            DrawRectangle(pen, null, new RectangleF(x, y, width, height));
        }

        public void DrawRectangle(PdfBrush brush, float x, float y, float width, float height)
        {
            DrawRectangle(null, brush, new RectangleF(x, y, width, height));
        }

        public void DrawImage(PdfImage image, RectangleF rectangle)
        {
            DrawImage(image, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public void DrawImage(PdfImage image, PointF point, SizeF size)
        {
            DrawImage(image, point.X, point.Y, size.Width, size.Height);
        }
    }
}
