/*
 * Maps character codes to glyph widths and writes them out as a PDF width array. A chained table
 * holds a default width and a list of ranges; a lookup checks every range, and ConvertToPdfArray
 * asks each range in turn to append its entry. The one range kind here covers consecutive codes
 * from a start code, with one width per code, and writes the start code followed by an array of
 * its widths. Cloning copies the list and each range, down to its width array.
 */
using System;
using System.Collections.Generic;

namespace ComponentPro.Pdf.Html
{
    internal abstract class PdfFontWidths : ICloneable
    {
        public abstract int this[int charCode] { get; }

        public abstract PdfFontWidths Clone();

        internal abstract PdfPdfArray ConvertToPdfArray();

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }

    internal class PdfChainedFontWidths : PdfFontWidths
    {
        public PdfChainedFontWidths(int defaultWidth)
        {
            m_arrayOfWidths = new List<PdfFontWidthsOfRange>();
            m_defaultWidth = defaultWidth;
        }

        public int DefaultWidth
        {
            get { return m_defaultWidth; }
        }

        public override int this[int charCode]
        {
            get
            {
                // The default is returned when no range covers the code; when ranges overlap, the
                // one added last wins because the loop keeps overwriting width.
                int width = DefaultWidth;
                foreach (PdfFontWidthsOfRange w in m_arrayOfWidths)
                {
// w should have a widths for charCode
                    if (charCode >= w.FirstChar && charCode <= w.LastChar)
                        width = w[charCode];
                }

                return width;
            }
        }

        #region Private Fields

        private List<PdfFontWidthsOfRange> m_arrayOfWidths;
        private int m_defaultWidth;

        #endregion


        public void Add(PdfFontWidthsOfRange widths)
        {
            if (widths == null)
                throw new ArgumentNullException("widths");

            m_arrayOfWidths.Add(widths);
        }

        public override PdfFontWidths Clone()
        {
            var widths = MemberwiseClone() as PdfChainedFontWidths;

            // A fresh list of cloned ranges keeps the copy from sharing ranges with the original.
            widths.m_arrayOfWidths = new List<PdfFontWidthsOfRange>(m_arrayOfWidths.Count);
            foreach (PdfFontWidthsOfRange w in m_arrayOfWidths)
            {
                widths.m_arrayOfWidths.Add(w.Clone());
            }

            return widths;
        }

        internal override PdfPdfArray ConvertToPdfArray()
        {
            // The default width is not written; only the ranges appear, in the order they were
            // added.
            var array = new PdfPdfArray();
            foreach (PdfFontWidthsOfRange w in m_arrayOfWidths)
            {
                w.AppendToPdfArray(array);
            }

            return array;
        }
    }

    internal abstract class PdfFontWidthsOfRange : ICloneable
    {
        internal abstract int FirstChar { get; }
        internal abstract int LastChar { get; }

        internal abstract int this[int charCode] { get; }

        internal abstract void AppendToPdfArray(PdfPdfArray array);


        internal abstract PdfFontWidthsOfRange Clone();

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }

    internal class PdfContinousFontWidths : PdfFontWidthsOfRange
    {
        private int m_widthsIndex;
        private int[] m_array;

        internal override int FirstChar
        {
            get { return m_widthsIndex; }
        }

        internal override int LastChar
        {
            get
            {
                // With first code 32 and three widths, this gives 32 + 3 - 1 = 34; an empty array
                // gives 31, so no code falls in the range.
                int lastChar = FirstChar + m_array.Length - 1;

                return lastChar;
            }
        }

        internal override int this[int charCode]
        {
            get
            {
                if (charCode < FirstChar || charCode > LastChar)
                    throw new ArgumentOutOfRangeException("index", "Index is out of range.");

                // With first code 32, code 33 reads m_array[1].
                int width = m_array[charCode - FirstChar];
                return width;
            }
        }

        public PdfContinousFontWidths(int firstChar, int[] widths)
        {
            if (widths == null)
                throw new ArgumentNullException("widths");

            m_widthsIndex = firstChar;
            // The caller's array is kept, not copied, so later changes to it change these widths.
            m_array = widths;
        }

        internal override void AppendToPdfArray(PdfPdfArray array)
        {
            array.Add(new PdfInteger(FirstChar));

            var subWidthArray = new PdfPdfArray(m_array);
            array.Add(subWidthArray);
        }

        internal override PdfFontWidthsOfRange Clone()
        {
            var widths = MemberwiseClone() as PdfContinousFontWidths;

            widths.m_array = (int[]) m_array.Clone();

            return widths;
        }
    }
}
