using System;
using System.Drawing;

namespace ComponentPro.Pdf.Graphics
{
	#region Internal Classes

	#region c_QAA

    /// <summary>
    /// Represents PDF text element painter.
    /// </summary>
    internal class c_QAA : c_LAA
    {
		#region Private fields

		private PdfStringFormat stringFormat;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="c_QAA"/> class.
		/// </summary>
		/// <param name="element">The <see cref="PdfTextElement"/>.</param>
		public c_QAA(PdfTextElement element)
			: base(element)
		{
		}
		#endregion

		#region Internal properties
		/// <summary>
		/// Gets the source <see cref="PdfTextElement"/>.
		/// </summary>
		/// <value>The <see cref="PdfTextElement"/>.</value>
		public PdfTextElement c_DZ
		{
			get
			{
				return base.c_DZ as PdfTextElement;
			}
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Represents layout of text element.
		/// </summary>
		/// <param name="layoutInfo">Instance of <see cref="PdfLayoutInfo"/> class.</param>
		/// <returns>Layout result.</returns>
		protected override PdfLayoutResult c_Q0N(PdfLayoutInfo layoutInfo)
		{
			if (layoutInfo == null)
			{
                throw new ArgumentNullException("param");
			}
			// The string format is cloned because SetTextDecoration changes it between pages, and
			// the element's own format must stay as set.
			stringFormat = c_DZ.StringFormat != null ? (PdfStringFormat)c_DZ.StringFormat.Clone() : null;
			PdfPage page = layoutInfo.Page;
			RectangleF bounds = layoutInfo.Bounds;
			string data = c_DZ.Text;
			PdfTextLayoutResult result = null;
            RecursionHelper helper = default(RecursionHelper);
            helper.Page = page;
            helper.Remainder = data;
			while (true)
			{
				// A cancel from the before-layout event skips this page's layout and ends the loop
				// with the state from the last page laid out.
				bool cancel = RaiseBeforePageLayout(page, ref bounds);
                AfterTextPageLayoutEventArgs args = null;
				if (!cancel)
				{
					helper = LayoutOnPage(data, page, bounds, layoutInfo);
					args = RaiseAfterPageLayout(helper);
					cancel = (args != null) && args.Cancel;
				}
				if (helper.Finished || cancel)
				{
					break;
				}
				// Later pages use the bounds from c_T0N instead of the bounds first passed in.
				bounds = c_T0N(layoutInfo);
				data = helper.Remainder;
				// A page chosen by the after-layout handler takes the place of the default next
				// page.
				page = (args == null || args.NextPage == null) ? c_R0N(helper.Page) : args.NextPage;
			}
			result = ToLayoutResult(helper);
            return result;
		}

        /// <summary>
        /// Converts the recursion helper to layout result.
        /// </summary>
        /// <param name="helper">The recursion helper.</param>
        /// <returns>Layout result.</returns>
        private static PdfTextLayoutResult ToLayoutResult(RecursionHelper helper)
		{
            PdfTextLayoutResult result = new PdfTextLayoutResult(helper.Page, helper.Bounds, helper.Remainder, helper.LastLineBounds);
			return result;
		}

        /// <summary>
        /// Layouts text element.
        /// </summary>
        /// <param name="text">String to draw.</param>
        /// <param name="currentPage">Current page.</param>
        /// <param name="bounds">Client size.</param>
        /// <param name="layoutInfo">Renderring parameters.</param>
        /// <returns>The layout state after drawing on the page.</returns>
        private RecursionHelper LayoutOnPage(string text, PdfPage currentPage, RectangleF bounds, PdfLayoutInfo layoutInfo)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			if (currentPage == null)
			{
				throw new ArgumentNullException("currentPage");
			}
            if (layoutInfo == null)
            {
                throw new ArgumentNullException("param");
            }
			RecursionHelper result = default(RecursionHelper);
			result.Remainder = text;
			result.Page = currentPage;
			bounds = CheckCorrectBounds(currentPage, bounds);
			// A negative height means the start point is below the page's client area, so the text
			// moves to the next page at its top margin.
			if (bounds.Height < 0)
			{
				currentPage = c_R0N(currentPage);
				PdfMargins margins = currentPage.Section.PageSettings.Margins;
				result.Page = currentPage;
				bounds = new RectangleF(bounds.X, 0, bounds.Width, bounds.Height);
			}
			PdfStringLayouter layouter = new PdfStringLayouter();
			PdfStringLayoutResult stringResult = layouter.Layout(text, c_DZ.Font, stringFormat, bounds.Size);
			bool textEnded = string.IsNullOrEmpty(stringResult.Remainder);
			// With FitElement, text that does not fit on the first page is not drawn there and
			// layout goes on to the next page.
			bool finished = (layoutInfo.Format.Break == PdfLayoutBreakType.FitElement) && ((object)currentPage == (object)layoutInfo.Page) && !textEnded;
			if (!finished && !stringResult.c_WOE)
			{
				PdfGraphics graphics = currentPage.Graphics;
				graphics.c_L3N(stringResult, c_DZ.Font, c_DZ.Pen, c_DZ.c_GZN(), bounds, stringFormat);
				// c_O3N is used as the line count, so the last drawn line is at c_O3N - 1.
				LineInfo line = stringResult.Lines[stringResult.c_O3N - 1];
				result.LastLineBounds = graphics.c_P3N(stringResult.c_O3N - 1, stringResult, c_DZ.Font, bounds, stringFormat);
				result.Bounds = GetTextBounds(currentPage, bounds, stringResult);
				result.Remainder = stringResult.Remainder;
				SetTextDecoration(line);
			}
			// Layout also ends when c_WOE is set on the string result, except on the first page
			// under FitElement.
			bool lastPage = (stringResult.c_WOE && ((layoutInfo.Format.Break != PdfLayoutBreakType.FitElement)
				|| ((layoutInfo.Format.Break == PdfLayoutBreakType.FitElement) && !((object)currentPage == (object)layoutInfo.Page))));
			// OnePage layout always ends after one page, and any text left is returned as the
			// remainder.
			result.Finished = textEnded || lastPage || layoutInfo.Format.Layout == PdfLayoutType.OnePage;
			return result;
		}

        /// <summary>
        /// Gets suitable bounds for layouting text.
        /// </summary>
        /// <param name="currentPage">Current page.</param>
        /// <param name="bounds">Current page bounds.</param>
        /// <returns>Updated bounds.</returns>
        private static RectangleF CheckCorrectBounds(PdfPage currentPage, RectangleF bounds)
        {
            if (currentPage == null)
            {
                throw new ArgumentNullException("currentPage");
            }
			SizeF pageSize = currentPage.Graphics.ClientSize;
			// A zero or negative height means the text reaches down to the bottom of the page
			// client area.
			bounds.Height = (bounds.Height > 0) ? bounds.Height : pageSize.Height - bounds.Y;
            return bounds;
		}
		
        /// <summary>
        /// Gets text bounds after drawing it on page.
        /// </summary>
        /// <param name="currentPage">The page to draw string on.</param>
        /// <param name="bounds">Bounds where string should be drawn.</param>
        /// <param name="stringResult">Result of string layouting.</param>
        /// <returns>Updated bounds.</returns>
        private RectangleF GetTextBounds(PdfPage currentPage, RectangleF bounds, PdfStringLayoutResult stringResult)
		{	
			if (currentPage == null)
			{
				throw new ArgumentNullException("currentPage");
			}
            if (stringResult == null)
			{
				throw new ArgumentNullException("stringResult");
			}
			SizeF size = stringResult.ActualSize;
			float x = bounds.X;
			float y = bounds.Y;
			// With no width set, the measured text width is used and the X position comes from the
			// graphics alignment.
			float width = (bounds.Width > 0) ? bounds.Width : size.Width;
			float height = size.Height;
			RectangleF stringBounds = currentPage.Graphics.c_U3N(size, bounds.X, bounds.Y, stringFormat);
			if (bounds.Width <= 0)
			{
				x = stringBounds.X;
			}
			if (bounds.Height <= 0)
			{
				y = stringBounds.Y;
			}
			// Adds the vertical shift for the format's line alignment within the given height.
			float dy = currentPage.Graphics.c_W3N(size.Height, bounds.Height, stringFormat);
			y += dy;
			RectangleF result = new RectangleF(x, y, width, height);
			return result;
		}

        /// <summary>
        /// Raises the text element's after-page-layout event.
        /// </summary>
        /// <param name="helper">The recursion helper.</param>
        /// <returns>An instance of <see cref="AfterTextPageLayoutEventArgs"/>.</returns>	
        private AfterTextPageLayoutEventArgs RaiseAfterPageLayout(RecursionHelper helper)
		{
            AfterTextPageLayoutEventArgs args = null;
			// The result and event arguments are built only when c_C1N is set; otherwise null
			// comes back and the loop moves to the default next page.
			if (c_DZ.c_C1N)
			{
                PdfTextLayoutResult result = ToLayoutResult(helper);
                args = new AfterTextPageLayoutEventArgs(result);
				c_DZ.c_K1N(args);
			}
            return args;
		}

        /// <summary>
        /// Raises the text element's before-page-layout event.
        /// </summary>
        /// <param name="currentPage">Current page.</param>
        /// <param name="bounds">Current page bounds.</param>
        /// <returns>If it is true - page layout was canceled.</returns>
        private bool RaiseBeforePageLayout(PdfPage currentPage, ref RectangleF bounds)
        {
			bool result = false;
			if (c_DZ.c_D1N)
			{
				BeforePageLayoutEventArgs args = new BeforePageLayoutEventArgs(bounds, currentPage);
				c_DZ.c_M1N(args);
				result = args.Cancel;
				// Bounds changed by a handler are used for this page's layout.
				bounds = args.Bounds;
			}
            return result;
		}

        /// <summary>
        /// Sets text decoration.
        /// </summary>
        /// <param name="line">Current line.</param>
        private void SetTextDecoration(LineInfo line)
        {
            if (stringFormat != null)
            {
                // The underline value from the element's format is kept only when the last drawn
                // line is underlined, and it is set to 0 otherwise, so the next page starts from
                // the right state.
                stringFormat.c_X3N = ((line.LineType & TextLineType.Underline) > 0) ? c_DZ.StringFormat.c_X3N : 0;
            }
        }
		#endregion	

		#region Nested Classes

        /// <summary>
        /// Layout state handed from one page to the next: the page, the drawn bounds, the text left
        /// over, and whether layout is finished.
        /// </summary>
        private struct RecursionHelper
        {
            public PdfPage Page;
            public RectangleF Bounds;
            public bool Finished;
            public string Remainder;
            public RectangleF LastLineBounds;
        }

		#endregion
    }
	#endregion

	#endregion
}
