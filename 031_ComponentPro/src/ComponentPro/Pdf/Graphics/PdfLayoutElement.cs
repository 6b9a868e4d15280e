using System;
using System.Drawing;
using ComponentPro.Pdf.HtmlToPdf;

namespace ComponentPro.Pdf.Graphics
{
    /// <summary>
    /// Represents an element that can be drawn and layered to PDF pages.
    /// </summary>
    public abstract class PdfLayoutElement : PdfGraphicsElement
    {
        /// <summary>
        /// Let the layout code skip building event arguments when nobody is subscribed.
        /// </summary>
        internal bool HasAfterPageLayoutEventHandler {
            get {
                return AfterPageLayout != null;
            }
        }
        internal bool HasBeforePageLayoutEventHandler {
            get {
                return BeforePageLayout != null;
            }
        }
        /// <summary>
        /// Only DrawInternalEx assigns this flag, so once set it carries over to later Draw calls
        /// on the same element.
        /// </summary>
        internal bool RelativeChildPosition {
            get {
                return relativeToParent;
            }
        }

        /// <summary>
        /// Occurs after a page has been laid out.
        /// </summary>
        public event AfterPageLayoutEventHandler AfterPageLayout;


        /// <summary>
        /// Occurs before a page is laid out.
        /// </summary>
        public event BeforePageLayoutEventHandler BeforePageLayout;


        /// <summary>
        /// When overridden, lays out an element on a PDF page.
        /// </summary>
        /// <param name="info">The <see cref="ComponentPro.Pdf.Graphics.PdfLayoutInfo"/>
        /// instance containing parameters for layout.</param>
        /// <returns>A <see cref="ComponentPro.Pdf.Graphics.PdfLayoutResult"/> instance
        /// containing the problem-specific parameters of the layout result, and the page the element was
        /// drawn on.</returns>
        protected abstract PdfLayoutResult Layout(PdfLayoutInfo info);

        /// <summary>
        /// Draws the element on a PDF page, starting at the specified location.
        /// </summary>
        /// <param name="page">The <see cref="ComponentPro.Pdf.PdfPage"/>
        /// the element should be drawn on.</param>
        /// <param name="location">The point where the upper-left corner of the element is placed.</param>
        /// <returns>A <see cref="ComponentPro.Pdf.Graphics.PdfLayoutResult"/>
        /// that represents an outcome of the layout operation.</returns>
        /// <exception cref="ArgumentNullException">The page argument is null.</exception> 
        public PdfLayoutResult Draw(PdfPage page, PointF location) {
            // All point and coordinate overloads end in the rectangle overload.
            return Draw(page, location.X, location.Y);
        }


        /// <summary>
        /// Draws the element on a PDF page, starting at the specified coordinates.
        /// </summary>
        /// <param name="page">The <see cref="ComponentPro.Pdf.PdfPage"/>
        /// the element should be drawn on.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the element.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the element.</param>
        /// <returns>A <see cref="ComponentPro.Pdf.Graphics.PdfLayoutResult"/>
        /// that represents an outcome of the layout operation.</returns>
        /// <exception cref="ArgumentNullException">The page argument is null.</exception> 
        public PdfLayoutResult Draw(PdfPage page, float x, float y) {
            return Draw(page, x, y, null);
        }


        /// <summary>
        /// Draws the element on a PDF page.
        /// </summary>
        /// <param name="page">The <see cref="ComponentPro.Pdf.PdfPage"/>
        /// the element should be drawn on.</param>
        /// <param name="layoutRectangle">A <see cref="RectangleF"/>
        /// that represents layout bounds.</param>
        /// <returns>A <see cref="ComponentPro.Pdf.Graphics.PdfLayoutResult"/>
        /// that represents an outcome of the layout operation.</returns>
        /// <exception cref="ArgumentNullException">The page argument is null.</exception> 
        public PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle) {
            return Draw(page, layoutRectangle, null);
        }

        internal PdfLayoutResult DrawInternalEx(PdfPage page, RectangleF layoutRectangle, bool relativeChildPos) {
            // Set before layout so Layout can read RelativeChildPosition during this call.
            relativeToParent = relativeChildPos;
            return Draw(page, layoutRectangle, null);
        }


        /// <summary>
        /// Draws the element on a PDF page, starting at the specified location.
        /// </summary>
        /// <param name="page">The <see cref="ComponentPro.Pdf.PdfPage"/>
        /// the element should be drawn on.</param>
        /// <param name="location">The point where the upper-left corner of the element is placed.</param>
        /// <param name="format">The <see cref="ComponentPro.Pdf.Graphics.PdfLayoutSettings"/>
        /// that specifies layout settings.</param>
        /// <returns>A <see cref="ComponentPro.Pdf.Graphics.PdfLayoutResult"/>
        /// that represents an outcome of the layout operation.</returns>
        /// <exception cref="ArgumentNullException">The page argument is null.</exception> 
        public PdfLayoutResult Draw(PdfPage page, PointF location, PdfLayoutSettings format) {
            return Draw(page, location.X, location.Y, format);
        }


        /// <summary>
        /// Draws the element on a PDF page, starting at the specified coordinates.
        /// </summary>
        /// <param name="page">The <see cref="ComponentPro.Pdf.PdfPage"/>
        /// the element should be drawn on.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the element.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the element.</param>
        /// <param name="format">The <see cref="ComponentPro.Pdf.Graphics.PdfLayoutSettings"/>
        /// that specifies layout settings.</param>
        /// <returns>A <see cref="ComponentPro.Pdf.Graphics.PdfLayoutResult"/>
        /// that represents an outcome of the layout operation.</returns>
        /// <exception cref="ArgumentNullException">The page argument is null.</exception> 
        public PdfLayoutResult Draw(PdfPage page, float x, float y, PdfLayoutSettings format) {
            // A zero width and height carry only the start point into the layout bounds; Layout
            // decides how far the element extends.
            RectangleF layoutRectangle = new RectangleF(x, y, 0, 0);
            return Draw(page, layoutRectangle, format);
        }


        /// <summary>
        /// Draws the element on a PDF page.
        /// </summary>
        /// <param name="page">The <see cref="ComponentPro.Pdf.PdfPage"/>
        /// the element should be drawn on.</param>
        /// <param name="layoutRectangle">A <see cref="RectangleF"/>
        /// that represents layout bounds.</param>
        /// <param name="format">The <see cref="ComponentPro.Pdf.Graphics.PdfLayoutSettings"/>
        /// that specifies layout settings.</param>
        /// <returns>A <see cref="ComponentPro.Pdf.Graphics.PdfLayoutResult"/>
        /// that represents an outcome of the layout operation.</returns>
        /// <exception cref="ArgumentNullException">The page argument is null.</exception>
        public PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle, PdfLayoutSettings format) {
            // Only page is validated; a null format is accepted and replaced below.
            if (page == null) {
                throw new ArgumentNullException("page");
            }
            PdfLayoutInfo layoutInfo = new PdfLayoutInfo();
            layoutInfo.Page = page;
            layoutInfo.Bounds = layoutRectangle;
            // A fresh default settings object is built per call, so Layout never sees a null
            // Format.
            layoutInfo.Format = format == null ? new PdfLayoutSettings() : format;
            PdfLayoutResult result = Layout(layoutInfo);
            return result;
        }

        /// <summary>
        /// HTML path: same setup as Draw, plus the vertical offsets carried by HtmlLayoutInfo.
        /// </summary>
        internal PdfLayoutResult DrawInternal(PdfPage page, RectangleF layoutRectangle, float[] vertOffset, PdfLayoutSettings format) {
            if (page == null) {
                throw new ArgumentNullException("page");
            }
            HtmlLayoutInfo layoutInfo = new HtmlLayoutInfo();
            // vertOffset is passed through unchanged, including null.
            layoutInfo.VerticalOffsets = vertOffset;
            layoutInfo.Page = page;
            layoutInfo.Bounds = layoutRectangle;
            layoutInfo.Format = format == null ? new PdfLayoutSettings() : format;
            // layoutInfo is declared as HtmlLayoutInfo, so overload resolution picks
            // Layout(HtmlLayoutInfo); a subclass that does not override it returns null here.
            PdfLayoutResult result = Layout(layoutInfo);
            return result;
        }

        /// <summary>
        /// When overridden, lays out an element using HTML layout information.
        /// </summary>
        /// <param name="info">The layout information, including vertical offsets.</param>
        /// <returns>The layout result, or null when not overridden.</returns>
        protected virtual PdfLayoutResult Layout(HtmlLayoutInfo info) {
            // Null is the default result, so DrawInternal callers must handle a null layout
            // result.
            return null;
        }

        internal void RaiseAfterPageLayout(AfterPageLayoutEventArgs ae) {
            // Skipping the call when no handler is subscribed avoids a NullReferenceException;
            // handlers run synchronously in subscription order with this element as sender.
            if (AfterPageLayout != null) {
                AfterPageLayout(this, ae);
            }
        }

        internal void RaiseBeforePageLayout(BeforePageLayoutEventArgs args) {
            if (BeforePageLayout != null) {
                BeforePageLayout(this, args);
            }
        }

        /// <summary>
        /// False until DrawInternalEx sets it.
        /// </summary>
        private bool relativeToParent = false;
    }
}
