/*
 * Event data that passes a simple table layout result to the base event args and adds the start
 * and end row indexes supplied by the caller.
 */
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Tables
{
    public class SimpleTableAfterPageLayoutEventArgs : AfterPageLayoutEventArgs
    {
        private int startRowIndex;
        private int endRowIndex;

        public int StartRowIndex {
            get {
                return startRowIndex;
            }
        }

        public int EndRowIndex {
            get {
                return endRowIndex;
            }
        }

        /// <summary>
        /// Internal, so only library code can construct it.
        /// </summary>
        internal SimpleTableAfterPageLayoutEventArgs(PdfSimpleTableLayoutResult result, int startRow, int endRow)
            : base(result) {
            startRowIndex = startRow;
            endRowIndex = endRow;
        }
    }
}
