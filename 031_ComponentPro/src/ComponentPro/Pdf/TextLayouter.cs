/*
 * Lays out a text element page by page. Each pass fits as much of the remaining text as it can
 * into the bounds on one page, draws it, and carries the rest to the next page until the text is
 * finished, the layout is cancelled or the settings end it. LayoutInternal drives the loop and
 * raises the element's before- and after-page events, which can cancel, change the bounds or
 * supply the next page. LayoutOnPage measures through PdfStringLayouter and draws through the page
 * graphics. A cloned string format is shared across pages so that the first-line indent can change
 * between them.
 */
using System;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Graphics;
using System.Drawing;
using System.Drawing.Printing;

namespace ComponentPro.Pdf
{
    internal class TextLayouter : ElementLayouter
    {
        /// <summary>
        /// A per-run copy of the element's format, so that UpdateFirstLineIndent can change the
        /// indent without touching the element's own format; null when the element has none.
        /// </summary>
        private PdfStringFormat m_format = null;

        public TextLayouter(PdfTextElement element)
            : base(element)
        {
        }

        public new PdfTextElement Element
        {
            get { return base.Element as PdfTextElement; }
        }

        #region overriden abstract methods

        /// <summary>
        /// Layout <see cref="ComponentPro.Pdf.Graphics.PdfTextElement"/> on the specified page.
        /// </summary>
        /// <param name="param">Layout parameter <see cref="ComponentPro.Pdf.Graphics.PdfLayoutInfo"/>.</param>
        /// <returns><see cref="ComponentPro.Pdf.Graphics.PdfLayoutResult"/> that contains the layout information.</returns>
        protected override PdfLayoutResult LayoutInternal(PdfLayoutInfo param)
        {
            if (param == null)
                throw new ArgumentNullException("param");
            // Cloned at the start of every run, so an indent change from an earlier run does not
            // carry over.
            m_format = Element.StringFormat != null ? (PdfStringFormat)Element.StringFormat.Clone() : null;
            PdfPage layoutPage = param.Page;
            RectangleF bounds = param.Bounds;
            string remainder = Element.Text;
            PdfTextLayoutResult result = null;
            // Seeded with the starting page and the full text, so a result exists even when the
            // first page is cancelled before any layout.
            TextPageLayoutResult layoutResult = new TextPageLayoutResult();
            layoutResult.Page = layoutPage;
            layoutResult.Remainder = remainder;
            while (true)
            {
                // The before-event may rewrite the bounds; a cancel skips layout on this page and
                // ends the loop.
                bool cancel = RaiseBeforePageLayout(layoutPage, ref bounds);
                AfterTextPageLayoutEventArgs e = null;
                if (!cancel)
                {
                    layoutResult = LayoutOnPage(remainder, layoutPage, bounds, param);
                    e = RaisePageLayouted(layoutResult);
                    cancel = e != null && e.Cancel;
                }
                // End comes from LayoutOnPage; a cancel from either event also stops here and
                // keeps the last page's result.
                if (layoutResult.End || cancel) break;
                // Later pages take their bounds from GetPaginateBounds instead of the starting
                // bounds.
                bounds = GetPaginateBounds(param);
                remainder = layoutResult.Remainder;
                // A page supplied by the after-event takes precedence. Otherwise the next page
                // follows layoutResult.Page, which may already be past layoutPage if LayoutOnPage
                // moved forward.
                layoutPage = e == null || e.NextPage == null ?
                    GetNextPage(layoutResult.Page) : e.NextPage;
            }
            result = GetLayoutResult(layoutResult);
            return result;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Used both for the returned value and for the after-page event argument.
        /// </summary>
        private static PdfTextLayoutResult GetLayoutResult(TextPageLayoutResult pageResult)
        {
            PdfTextLayoutResult result = new PdfTextLayoutResult(pageResult.Page,
                pageResult.Bounds, pageResult.Remainder, pageResult.LastLineBounds);
            return result;
        }

        /// <summary>
        /// Layout current string
        /// </summary>
        /// <param name="currentPage">Current <see cref="ComponentPro.Pdf.PdfPage"/> to layout.</param>
        /// <param name="bounds">Bounds where string element should be layouted.</param>
        /// <param name="text">Text string element to be layouted.</param>
        /// <param name="param">Layout parameters.</param>
        private TextPageLayoutResult LayoutOnPage(string text, PdfPage currentPage,
            RectangleF bounds, PdfLayoutInfo param)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (currentPage == null)
                throw new ArgumentNullException("currentPage");
            if (param == null)
                throw new ArgumentNullException("param");

            TextPageLayoutResult layoutResult = new TextPageLayoutResult();
            layoutResult.Remainder = text;
            layoutResult.Page = currentPage;

            // A height of zero or less becomes the space down to the bottom of the client area.
            bounds = CheckCorrectBounds(currentPage, bounds);

            // A negative height here means Y lies below the client area; example: client height
            // 800, Y 850 and height 0 give -50. The text then moves to the next page at Y 0, and
            // layoutResult records that page.
            if (bounds.Height < 0)
            {
                currentPage = GetNextPage(currentPage);
                PdfMargins margins = currentPage.Section.PageSettings.Margins;
                layoutResult.Page = currentPage;
                bounds = new RectangleF(bounds.X, 0, bounds.Width, bounds.Height);
            }

            PdfStringLayouter stringLayouter = new PdfStringLayouter();

            PdfStringLayoutResult stringResult =
                stringLayouter.Layout(text, Element.Font, m_format, bounds.Size);

            bool finished = String.IsNullOrEmpty(stringResult.Remainder);

            // FitElement allows no partial block on the starting page: if the text does not fit
            // there, nothing is drawn and the remainder stays the whole text, so the loop retries
            // on the next page.
            bool notFitting = param.Format.Break ==
                PdfLayoutBreakType.FitElement && currentPage == param.Page
                && !finished;

            bool drawText = !notFitting && !stringResult.IsEmpty;

            if (drawText)
            {
                PdfGraphics graphics = currentPage.Graphics;
                graphics.DrawStringLayoutResult(stringResult, Element.Font, Element.Pen,
                    Element.ObtainBrush(), bounds, m_format);
                // The last line's type decides the first-line indent used on the next page.
                LineInfo lastLine = stringResult.Lines[stringResult.LineCount - 1];
                layoutResult.LastLineBounds = graphics.GetLineBounds(stringResult.LineCount - 1, stringResult,
                    Element.Font, bounds, m_format);
                layoutResult.Bounds = GetTextPageBounds(currentPage, bounds, stringResult);
                layoutResult.Remainder = stringResult.Remainder;
                UpdateFirstLineIndent(lastLine);
            }
            // An empty result means not even one line fit. That ends the layout, except under
            // FitElement on the starting page, where the loop moves on to the next page instead.
            bool clipRemainder = stringResult.IsEmpty && (param.Format.Break != PdfLayoutBreakType.FitElement ||
                (param.Format.Break == PdfLayoutBreakType.FitElement && currentPage != param.Page));
            // OnePage layout ends after the first page whatever remains.
            layoutResult.End = finished || clipRemainder ||
                param.Format.Layout == PdfLayoutType.OnePage;
            return layoutResult;
        }

        /// <summary>
        /// Adjust the layout area for the current page.
        /// </summary>
        /// <param name="currentPage">Current <see cref="ComponentPro.Pdf.PdfPage"/>.</param>
        /// <param name="bounds">Current layout bounds.</param>
        /// <returns>Adjusted layout area</returns>
        private static RectangleF CheckCorrectBounds(PdfPage currentPage, RectangleF bounds)
        {
            if (currentPage == null)
                throw new ArgumentNullException("currentPage");

            // Example: Y 100, height 0 and client height 800 give height 700.
            SizeF clientSize = currentPage.Graphics.ClientSize;
            bounds.Height = bounds.Height > 0 ? bounds.Height :
                clientSize.Height - bounds.Y;
            return bounds;
        }

        /// <summary>
        /// Update bounds in layout result.
        /// </summary>
        /// <param name="currentPage">Current <see cref="ComponentPro.Pdf.PdfPage"/>.</param>
        /// <param name="bounds">Layout result bounds.</param>
        /// <param name="stringResult">String layout result.</param>
        /// <returns>Updated layout result bounds.</returns>
        private RectangleF GetTextPageBounds(PdfPage currentPage, RectangleF bounds,
            PdfStringLayoutResult stringResult)
        {
            if (currentPage == null)
                throw new ArgumentNullException("currentPage");
            if (stringResult == null)
                throw new ArgumentNullException("stringResult");

            SizeF size = stringResult.ActualSize;
            float x = bounds.X;
            float y = bounds.Y;
            // Width falls back to the measured width and height is always the measured height; Y
            // is then shifted by the vertical-alignment offset within the layout height.
            float width = bounds.Width > 0 ? bounds.Width : size.Width;
            float height = size.Height;
            // When the width or height is not positive, X or Y comes from the rectangle the
            // graphics computes for the measured size.
            RectangleF startLayoutBounds =
                currentPage.Graphics.CheckCorrectLayoutRectangle(size, bounds.X, bounds.Y, m_format);
            if (bounds.Width <= 0)
                x = startLayoutBounds.X;
            if (bounds.Height <= 0)
                y = startLayoutBounds.Y;
            float verticalOffset = currentPage.Graphics.GetTextVerticalAlignShift(size.Height, bounds.Height,
                m_format);
            y += verticalOffset;
            RectangleF resultBounds = new RectangleF(x, y, width, height);

            return resultBounds;
        }

        /// <summary>
        /// Determines if page layout event could be called and call it.
        /// </summary>
        /// <param name="pageResult">Layout result.</param>
        /// <returns>Event information.</returns>
        private AfterTextPageLayoutEventArgs RaisePageLayouted(TextPageLayoutResult pageResult)
        {
            AfterTextPageLayoutEventArgs e = null;
            // The result object is built only when the element asks for the event; otherwise null
            // is returned and the caller treats it as not cancelled.
            if (Element.RaiseEndPageLayout)
            {
                PdfTextLayoutResult textResult = GetLayoutResult(pageResult);
                e = new AfterTextPageLayoutEventArgs(textResult);
                Element.OnEndPageLayout(e);
            }
            return e;
        }

        /// <summary>
        /// Determines if page layout event could be called and call it.
        /// </summary>
        /// <param name="currentPage">Current layout <see cref="ComponentPro.Pdf.PdfPage"/>.</param>
        /// <param name="bounds">Initial element bounds, updated by the event.</param>
        /// <returns>True if the layout was cancelled.</returns>
        private bool RaiseBeforePageLayout(PdfPage currentPage, ref RectangleF bounds)
        {
            bool cancel = false;
            // Without the flag the bounds stay as given and layout is never cancelled.
            if (Element.RaiseBeginPageLayout)
            {
                BeforePageLayoutEventArgs e = new BeforePageLayoutEventArgs(bounds, currentPage);
                Element.OnBeginPageLayout(e);
                cancel = e.Cancel;
                bounds = e.Bounds;
            }
            return cancel;
        }

        /// <summary>
        /// Restores the element's own first-line indent when the lowest bit of the last line's type
        /// is set and clears it otherwise, so the next page's first line is indented only in that
        /// case.
        /// </summary>
        private void UpdateFirstLineIndent(LineInfo lineInfo)
        {
            if (m_format != null)
                m_format.FirstLineIndent = (((int)lineInfo.LineType & 1) > 0) ?
                    Element.StringFormat.FirstLineIndent : 0f;
        }

        #endregion

        #region internal structures

        /// <summary>
        /// Per-page state passed from LayoutOnPage to LayoutInternal; Remainder holds the whole
        /// input text when nothing was drawn, and End stops the page loop.
        /// </summary>
        private struct TextPageLayoutResult
        {
            public PdfPage Page;
            public RectangleF Bounds;
            public bool End;
            public string Remainder;
            public RectangleF LastLineBounds;

        }

        #endregion
    }
}
