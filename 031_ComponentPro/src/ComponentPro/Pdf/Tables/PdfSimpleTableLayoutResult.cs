/*
 * Records the outcome of laying out a simple table: the page and bounds go to the base layout
 * result, and this type adds the last row index and the string layout results.
 */
namespace ComponentPro.Pdf.Tables
{
    public class PdfSimpleTableLayoutResult : ComponentPro.Pdf.Graphics.PdfLayoutResult
    {
        private ComponentPro.Pdf.Graphics.PdfStringLayoutResult[] stringResults;
        private int lastRowIndex;

        internal ComponentPro.Pdf.Graphics.PdfStringLayoutResult[] StringResults {
            get {
                return this.stringResults;
            }
        }

        public int LastRowIndex {
            get {
                return this.lastRowIndex;
            }
        }

        /// <summary>
        /// Internal, so only library code builds it; the results array is stored as given, not
        /// copied.
        /// </summary>
        internal PdfSimpleTableLayoutResult(ComponentPro.Pdf.PdfPage page, System.Drawing.RectangleF bounds, int lastRow, ComponentPro.Pdf.Graphics.PdfStringLayoutResult[] results) : base(page, bounds)
        {
            this.lastRowIndex = lastRow;
            this.stringResults = results;
        }
    }
}
