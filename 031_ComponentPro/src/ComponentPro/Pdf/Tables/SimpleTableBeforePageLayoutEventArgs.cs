using System.Drawing;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Tables
{
    /// <summary>
    /// This class is used for the parameter when PdfSimpleTable object call BeforePageLayout event.
    /// </summary>
    public class SimpleTableBeforePageLayoutEventArgs : BeforePageLayoutEventArgs
    {
        private int m_startRowIndex;

        #region Properties

        /// <summary>
        /// Gets the zero-based row index for drawing of the table.
        /// </summary>
        public int StartRowIndex
        {
            get { return m_startRowIndex; }
        }

        #endregion

        #region Construction

        internal SimpleTableBeforePageLayoutEventArgs(RectangleF bounds, PdfPage page, int startRowIndex)
            : base(bounds, page)
        {
            m_startRowIndex = startRowIndex;
        }

        #endregion
    }
}
