using System;
using System.Drawing;
using ComponentPro.IO;
using ComponentPro.Globalization;
using ComponentPro.Pdf.Texts;
using ComponentPro.Pdf.Forms;
using ComponentPro.Pdf.Exceptions;
using ComponentPro.Pdf.HtmlToPdf;

namespace ComponentPro.Pdf.Graphics
{
    /// <summary>
    /// Represents a controller that draws a PDF layout element. 
    /// </summary>
    internal abstract class PdfLayoutProcessor
    {
        #region Fields

        private readonly PdfLayoutElement _element;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfLayoutProcessor"/> class with the element to be processed.
        /// </summary>
        /// <param name="element">The element to be processed.</param>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is null.</exception>
        public PdfLayoutProcessor(PdfLayoutElement element)
        {
            // The element is fixed for the life of the processor, and Element never returns null.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            _element = element;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the processed PDF layout element.
        /// </summary>
        public PdfLayoutElement Element
        {
            get
            {
                return _element;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Layouts the line by drawing text and graphics on the current page. Pages will be added automatically.
        /// </summary>
        /// <param name="param">Aggregate layout parameters.</param>
        /// <returns>The result of layout.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="param"/> is null.</exception>
        public PdfLayoutResult Layout(PdfLayoutInfo param)
        {
            if (param == null)
            {
                throw new ArgumentNullException("param");
            }

            return DoLayout(param);
        }

        public PdfLayoutResult Layout(HtmlLayoutInfo param)
        {
            // This overload checks for null the same way as the PdfLayoutInfo one, so subclass
            // overrides never receive null.
            if (param == null)
            {
                throw new ArgumentNullException("param");
            }

            return DoLayout(param);
        }

        /// <summary>
        /// Gets page following the specified page. Creating a new page when there are no more existing pages.
        /// </summary>
        /// <param name="currentPage">The current page.</param>
        /// <returns>A new page</returns>
        /// <exception cref="ArgumentNullException"><paramref name="currentPage"/> is null.</exception>
        public PdfPage GetNextPage(PdfPage currentPage)
        {
            if (currentPage == null)
            {
                throw new ArgumentNullException("currentPage");
            }
            PdfSection section = currentPage.Section;
            int index = section.IndexOf(currentPage);
            // Only the last page of the section gets a new page appended, so later calls on the
            // returned page keep going through the same section. Pages in other sections are never
            // looked at.
            PdfPage nextPage = (index == section.Count - 1 ? section.Append() : section[index + 1]);
            return nextPage;
        }

        /// <summary>
        /// Layouts the line by drawing text and graphics on the current page. Pages will be added automatically.
        /// </summary>
        /// <param name="param">Aggregate layout parameters.</param>
        /// <returns>The result of layout.</returns>
        protected abstract PdfLayoutResult DoLayout(PdfLayoutInfo param);

        /// <summary>
        /// HTML layout is optional for subclasses. This default returns null instead of throwing,
        /// so callers of Layout(HtmlLayoutInfo) must handle a null result.
        /// </summary>
        protected virtual PdfLayoutResult DoLayout(HtmlLayoutInfo param)
        {
            return null;
        }

        protected RectangleF PaginateBounds(PdfLayoutInfo param)
        {
            if (param == null)
                throw new ArgumentNullException("param");

            // Explicit paginate bounds from the format win over the element's own bounds, even
            // when these differ in X or width.
            if (param.Format.Paginate)
            {
                return param.Format.PaginateBounds;
            }
            else
            {
                RectangleF bounds = param.Bounds;
                // When the format does not paginate, the original X, width and height are kept but
                // Y is reset to 0, so content that spills onto the next page starts at its top.
                // For example, bounds (50, 300, 400, 200) become (50, 0, 400, 200).
                return new RectangleF(bounds.X, 0, param.Bounds.Width, param.Bounds.Height);
            }
        }

        #endregion
    }
}
