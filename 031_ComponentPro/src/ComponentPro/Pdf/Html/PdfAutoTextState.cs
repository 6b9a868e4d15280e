/*
 * Converts the current font's thousandth-of-em metrics into point values. EmSizeInPoint gives the
 * effective em size, reduced for subscript or superscript by the string format, and every metric
 * method scales by it. Clone copies the fields and deep-copies the width table.
 */
using System;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Html
{
    internal class PdfAutoTextState : ICloneable
    {
        public float Ascent;
        public float Descent;
        public string FontType;
        public string FontName;
        public float SizeInPoint;
        public float Size;

        public int FontWeight;
        public int FontStretch;
        public int LineSpace;
        public float SubScriptSizeFactor;
        public float SuperScriptSizeFactor;

        public float AscentInPoint(PdfStringFormat format)
        {
            // Metrics are in thousandths of the em, so Ascent 800 at a 12 pt em gives 800 * 0.001
            // * 12 = 9.6 pt.
            return Ascent * 0.001f * EmSizeInPoint(format);
        }

        public float DescentInPoint(PdfStringFormat format)
        {
            return Descent * 0.001f * EmSizeInPoint(format);
        }

        public float LineSpaceInPoint(PdfStringFormat format)
        {
            return LineSpace * 0.001f * EmSizeInPoint(format);
        }

        public float HeightInPoint(PdfStringFormat format)
        {
            // Descent is subtracted, so a descent stored as a negative value below the baseline
            // adds to the height.
            return AscentInPoint(format) - DescentInPoint(format) +
                   LineSpaceInPoint(format);
        }


        public float EmSizeInPoint(PdfStringFormat format)
        {
            float size = SizeInPoint;
            // A null format keeps the full size; a factor of 1.5 turns 12 pt into 8 pt.
            if (format != null)
                switch (format.SubSuperScript)
                {
                    case PdfSubSuperScript.SubScript:
                        size /= SubScriptSizeFactor;
                        break;
                    case PdfSubSuperScript.SuperScript:
                        size /= SuperScriptSizeFactor;
                        break;
                }

            return size;
        }


        public object Clone()
        {
            var state = (PdfAutoTextState) MemberwiseClone();
            // Widths must be set before cloning, and the table is cloned so that changing the
            // copy's widths leaves this state unchanged.
            state.Widths = Widths.Clone();
            return state;
        }

        #region Widths

        private PdfFontWidths m_widths;

        public PdfFontWidths Widths
        {
            get { return m_widths; }
            set { m_widths = value; }
        }

        #endregion
    }
}
