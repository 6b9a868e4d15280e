using System;
using System.Drawing;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Fields
{
    /// <summary>
    /// A text whose value is known only when a page is written: drawn on a page or a stamp, it
    /// shows the value for each page it lands on.
    /// </summary>
    public abstract class PdfPageValueField
    {
        private PdfFont m_font;
        private PdfBrush m_brush;

        protected PdfPageValueField(PdfFont font, PdfBrush brush)
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }
            m_font = font;
            m_brush = brush ?? PdfBrushes.Black;
        }

        public PdfFont Font
        {
            get { return m_font; }
            set { m_font = value; }
        }

        public PdfBrush Brush
        {
            get { return m_brush; }
            set { m_brush = value; }
        }

        public PdfNumberStyle NumberStyle { get; set; }

        internal abstract int GetNumber(PdfRenderContext context);

        public void Draw(PdfGraphics graphics, PointF location)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }
            graphics.Add(c =>
            {
                string value = Format(GetNumber(c), NumberStyle);
                c.Graphics.DrawString(value, m_font.ToXFont(), m_brush.ToXBrush(c.Alpha), location.X, location.Y,
                    PdfSharp.Drawing.XStringFormats.TopLeft);
            });
        }

        public void Draw(PdfGraphics graphics, float x, float y)
        {
            Draw(graphics, new PointF(x, y));
        }

        internal static string Format(int number, PdfNumberStyle style)
        {
            switch (style)
            {
                case PdfNumberStyle.LowerRoman:
                    return Roman(number).ToLowerInvariant();
                case PdfNumberStyle.UpperRoman:
                    return Roman(number);
                case PdfNumberStyle.LowerLatin:
                    return Latin(number).ToLowerInvariant();
                case PdfNumberStyle.UpperLatin:
                    return Latin(number);
                default:
                    return number.ToString();
            }
        }

        private static string Roman(int number)
        {
            int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] digits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                while (number >= values[i])
                {
                    text.Append(digits[i]);
                    number -= values[i];
                }
            }
            return text.ToString();
        }

        private static string Latin(int number)
        {
            // As in page labels: A..Z, then AA..ZZ, and so on.
            char letter = (char)('A' + (number - 1) % 26);
            return new string(letter, (number - 1) / 26 + 1);
        }
    }

    /// <summary>
    /// The number of the page the field is drawn on.
    /// </summary>
    public class PdfPageNumberField : PdfPageValueField
    {
        public PdfPageNumberField(PdfFont font)
            : base(font, null)
        {
        }

        public PdfPageNumberField(PdfFont font, PdfBrush brush)
            : base(font, brush)
        {
        }

        internal override int GetNumber(PdfRenderContext context)
        {
            return context.PageNumber;
        }
    }

    /// <summary>
    /// The number of pages of the document the field is drawn in.
    /// </summary>
    public class PdfPageCountField : PdfPageValueField
    {
        public PdfPageCountField(PdfFont font)
            : base(font, null)
        {
        }

        public PdfPageCountField(PdfFont font, PdfBrush brush)
            : base(font, brush)
        {
        }

        internal override int GetNumber(PdfRenderContext context)
        {
            return context.PageCount;
        }
    }
}
