/*
 * Base for laying out a PdfLayoutElement. The public Layout overloads check their argument for
 * null and pass it to LayoutInternal. Subclasses must implement the PdfLayoutInfo version and may
 * override the HtmlLayoutInfo one. GetNextPage and GetPaginateBounds help a subclass continue its
 * output on later pages. The element is fixed when the object is built and cannot be null.
 */
using System;
using System.Drawing;

using ComponentPro.Cd;
using ComponentPro.Pdf.IO;
using ComponentPro.Pdf.Drawing;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Interactive;
using ComponentPro.Pdf.Navigation;
using ComponentPro.Pdf.Structure;
using ComponentPro.Pdf.HtmlToPdf;
using ComponentPro.Pdf.Security;

namespace ComponentPro.Pdf.Graphics
{
    internal abstract class ElementLayouter
    {
        //constructor
        /// <summary>
        /// Initializes a new instance of the ElementLayouter class.
        /// </summary>
        /// <param name="element">Element to lay out.</param>
        public ElementLayouter( PdfLayoutElement element )
        {
            if ( element == null )
            {
                throw new ArgumentNullException( "element" );
            }
            m_element = element;
        }

        //private fields
        private readonly PdfLayoutElement m_element;

        //public property
        public PdfLayoutElement Element
        {
            get
            {
                return m_element;
            }
        }

        //public method
        /// <summary>
        /// Drawing the element.
        /// </summary>
        /// <param name="param">Layout param.</param>
        /// <returns>Returns layout result.</returns>
        public PdfLayoutResult Layout(PdfLayoutInfo param)
        {
            if (param == null)
            {
                throw new ArgumentNullException("param");
            }

            return LayoutInternal(param);
        }

        public PdfLayoutResult Layout(HtmlLayoutInfo param)
        {
            if (param == null)
            {
                throw new ArgumentNullException("param");
            }

            return LayoutInternal(param);
        }

        public PdfPage GetNextPage( PdfPage currentPage )
        {
            if (currentPage == null)
            {
                throw new ArgumentNullException("currentPage");
            }
            PdfSection section = currentPage.Section;
            int index = section.IndexOf(currentPage);
            // If the current page is the last one in its section, a new page is added to that
            // section; otherwise the next existing page is reused. For example, in a 3-page
            // section, index 2 calls section.Add() and index 0 returns section[1].
            PdfPage page = (index == section.Count - 1) ? section.Add() : section[index + 1];
            return page;
        }

        protected abstract PdfLayoutResult LayoutInternal(PdfLayoutInfo param);

        protected virtual PdfLayoutResult LayoutInternal(HtmlLayoutInfo param)
        {
            // With this default, HTML layout returns null unless a subclass overrides it.
            return null;
        }

        //protected helper method
        protected RectangleF GetPaginateBounds(PdfLayoutInfo param)
        {
            if (param == null)
            {
                throw new ArgumentNullException("param");
            }

            RectangleF bounds;

            // Without paginate bounds, a later page keeps the X, width and height of param.Bounds
            // but starts at Y 0. For example, (20, 300, 400, 200) becomes (20, 0, 400, 200).
            if (!param.Format.UsePaginateBounds)
            {
                RectangleF r = param.Bounds;
                bounds = new RectangleF(r.X, 0, param.Bounds.Width, param.Bounds.Height); 
            }
            else
                bounds = param.Format.PaginateBounds;

            return bounds;
        }
    }
}
