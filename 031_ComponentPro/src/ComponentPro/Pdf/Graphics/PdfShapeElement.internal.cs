/*
 * Lays out shape elements over one or more PDF pages, drawing each page's share through a clip.
 * ElementLayouter checks its inputs, picks the next page and works out the bounds used on
 * continuation pages. ShapeLayouter repeats the same steps on each page: raise the before-page
 * event, draw the part of the shape that fits, raise the after-page event, then move the shape's
 * offset down by the height drawn. The HtmlLayoutInfo overload splits the shape at a list of
 * vertical offsets. It keeps its offset index and carried height in static fields that persist
 * from one call to the next.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ComponentPro;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Internal;
using ComponentPro.Pdf.Graphics.Internal;
using ComponentPro.Pdf.Internal.Cmaps;
using ComponentPro.Pdf.Internal.Parser;
using ComponentPro.Pdf.Internal.Forms;
using ComponentPro.Pdf.HtmlToPdf;

namespace ComponentPro.Pdf.Graphics {
	internal abstract class ElementLayouter {
		private readonly PdfLayoutElement _element;

		public ElementLayouter(PdfLayoutElement element) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}

			_element = element;
		}

		public PdfLayoutElement Element {
			get {
				return _element;
			}
		}

		public PdfLayoutResult Layout(PdfLayoutInfo param) {
			if (param == null) {
				throw new ArgumentNullException("param");
			}

			return LayoutInternal(param);
		}

		public PdfLayoutResult Layout(HtmlLayoutInfo param) {
			if (param == null) {
				throw new ArgumentNullException("param");
			}

			return LayoutInternal(param);
		}

		/// <summary>
		/// Returns the following page in the same section, appending a new page when the current
		/// page is last. For example, on the third page of a three-page section, section.Add() is
		/// called.
		/// </summary>
		public PdfPage GetNextPage(PdfPage currentPage) {
			if (currentPage == null) {
				throw new ArgumentNullException("currentPage");
			}

			PdfSection section = currentPage.Section;
			int pageIndex = section.IndexOf(currentPage);

			PdfPage nextPage = (pageIndex == section.Count - 1) ? section.Add() : section[pageIndex + 1];
			return nextPage;
		}

		protected virtual PdfLayoutResult LayoutInternal(HtmlLayoutInfo param) {
			return null;
		}

		protected abstract PdfLayoutResult LayoutInternal(PdfLayoutInfo param);

		/// <summary>
		/// Gives the area used on continuation pages. Without pagination it keeps X, Width and
		/// Height but moves Y to 0, so the next slice starts at the top of the page. With
		/// pagination it uses PaginateBounds.
		/// </summary>
		protected RectangleF GetBounds(PdfLayoutInfo param) {
			if (param == null) {
				throw new ArgumentNullException("param");
			}
			RectangleF bounds;
			if (!param.Format.Paginate) {
				RectangleF paramBounds = param.Bounds;
				bounds = new RectangleF(paramBounds.X, 0, param.Bounds.Width, param.Bounds.Height);
			} else {
				bounds = param.Format.PaginateBounds;
			}
			return bounds;
		}

	}

	internal class ShapeLayouter : ElementLayouter {
		#region Static Fields

		/// <summary>
		/// These static fields are shared by every ShapeLayouter and carry from one HTML layout
		/// call to the next. They are reset only when the page's section holds a single page.
		/// </summary>
		static int _offsetIndex;
		static float _carryHeight;
		static bool _offsetsExhausted;
		#endregion
		#region Constructor

		public ShapeLayouter(PdfShapeElement element)
			: base(element) {


		}
		#endregion

		#region Public Properties

		public PdfShapeElement PdfShapeElement {
			get {
				return Element as PdfShapeElement;
			}
		}

		#endregion

		#region Protected Overridden Methods

		/// <summary>
		/// elementBounds.Y tracks how much of the shape has already been drawn. For example, a
		/// 300-high shape in 200-high bounds draws 200 on the first page and becomes Y 200, Height
		/// 100. The next page can then hold the remaining 100, which completes the layout.
		/// </summary>
		protected override PdfLayoutResult LayoutInternal(PdfLayoutInfo param) {
			if (param == null) {
				throw new ArgumentNullException("param");
			}

			PdfPage page = param.Page;
			RectangleF bounds = param.Bounds;
			RectangleF elementBounds = PdfShapeElement.GetBounds();
			elementBounds.Location = PointF.Empty;

			PdfLayoutResult result = null;
			LayoutState state = new LayoutState(page);
			while (true) {
				bool cancel = RaiseBeforePageLayout(page, ref bounds);
				AfterPageLayoutEventArgs afterPageLayoutEventArgs = null;
				if (!cancel) {
					state = LayoutPage(page, bounds, elementBounds, param);
					afterPageLayoutEventArgs = RaiseAfterPageLayout(state);
					cancel = afterPageLayoutEventArgs != null && afterPageLayoutEventArgs.Cancel;
				}

				if (state.IsComplete || cancel) {
					break;
				}

				bounds = GetBounds(param);
				elementBounds = PrepareNextLayoutBounds(elementBounds, state);

				// A NextPage set by an after-page handler takes precedence over the page chosen by
				// GetNextPage.
				page = (afterPageLayoutEventArgs == null || afterPageLayoutEventArgs.NextPage == null) ? GetNextPage(page) : afterPageLayoutEventArgs.NextPage;

			}
			result = GetResult(state);

			return result;
		}
		/// <summary>
		/// Splits the shape into bands that end at each entry of VerticalOffsets. Height that a
		/// band cannot use is carried into the next band or onto the following pages through
		/// _carryHeight.
		/// </summary>
		protected override PdfLayoutResult LayoutInternal(HtmlLayoutInfo param) {
			if (param == null) {
				throw new ArgumentNullException("param");
			}
			PdfLayoutInfo p = new PdfLayoutInfo();

			p.Bounds = param.Bounds;
			p.Format = param.Format;
			p.Page = param.Page;

			// With only one offset there is nothing to split, so the ordinary page-by-page layout
			// is used.
			if (param.VerticalOffsets.Length == 1) { return LayoutInternal(p); }

			PdfPage page = param.Page;
			RectangleF bounds = param.Bounds;
			RectangleF elementBounds = PdfShapeElement.GetBounds();
			elementBounds.Location = PointF.Empty;


			PdfLayoutResult result = null;
			LayoutState state = new LayoutState(page);

			if (param.Page.Section.Count == 1) {
				_offsetsExhausted = false;
				_offsetIndex = 0;
				_carryHeight = 0;
			}
			int elementCount = 0;

			float remaingHeight;
			float onPageHeight = 0;
			float remaingBreakOffset = 0;

			int size = param.VerticalOffsets.Length;
			float barcodeheight;
			bool cancel;
			AfterPageLayoutEventArgs afterPageLayoutEventArgs;

			foreach (float vOffset in param.VerticalOffsets) {
				barcodeheight = vOffset;
				// Handles the consecutive entries at _offsetIndex that equal this offset, one pass
				// for each entry. Once the list is used up, the index stays on the last slot.
				while (param.VerticalOffsets[_offsetIndex] == barcodeheight) {
					if (elementCount == 0) {
						// The first band runs from the start Y down to the offset. For example,
						// with Y 50 and an offset of 300, the band is 250 high and _carryHeight
						// drops by 250.
						bounds = new RectangleF(0, param.Bounds.Y, 0, barcodeheight - param.Bounds.Y);
						_carryHeight -= barcodeheight - param.Bounds.Y;
					}
					else if (_offsetsExhausted) {
						bounds = RectangleF.Empty;
					} else {
						bounds = new RectangleF(0, 0, 0, barcodeheight);
					}

					if (_carryHeight > 0) { bounds.Height += _carryHeight; }

					
					// Clamps the band to the page's client height and keeps the excess. For
					// example, a 900-high band on an 800-high page becomes 800, with 100
					// remaining.
					if (bounds.Height > page.GetClientSize().Height) {

						remaingHeight = bounds.Height - page.GetClientSize().Height;
						bounds.Height = page.GetClientSize().Height;
					}
					else {
						remaingHeight = 0;
					}

					float oldHeight = bounds.Height;
					cancel = RaiseBeforePageLayout(page, ref bounds);
					afterPageLayoutEventArgs = null;

					if (  barcodeheight < page.GetClientSize().Height) {
						if (oldHeight + remaingHeight > page.GetClientSize().Height) {
							remaingBreakOffset = GetBreakOffset(bounds, elementBounds, page);
							// This sets the height to remaingBreakOffset. The base GetBreakOffset
							// returns bounds.Height, so the height is unchanged unless a subclass
							// overrides it.
							bounds.Height -= bounds.Height - remaingBreakOffset;

						}
					}

					if (!cancel) {
						state = LayoutPage(page, bounds, elementBounds, p);
						afterPageLayoutEventArgs = RaiseAfterPageLayout(state);
						cancel = afterPageLayoutEventArgs != null && afterPageLayoutEventArgs.Cancel;
					}



					// The carry is the band height left unused by this layout, plus any excess
					// that was clipped off above.
					_carryHeight = bounds.Height - state.BoundsLayouted.Height;
					_carryHeight += remaingHeight;

					if (state.IsComplete || cancel) {

						result = GetResult(state);

						break;
					}
					else {

						bounds = GetBounds(p);
						elementBounds = PrepareNextLayoutBounds(elementBounds, state);

						page = (afterPageLayoutEventArgs == null || afterPageLayoutEventArgs.NextPage == null) ? GetNextPage(page) : afterPageLayoutEventArgs.NextPage;
						// When the carried height plus the band exceed the new page, the leftover
						// part of the shape is drawn in slices no taller than the page. This
						// continues page by page until the carry reaches zero.
						if (  barcodeheight < page.GetClientSize().Height) {
							if (oldHeight + _carryHeight > page.GetClientSize().Height) {

								_carryHeight += oldHeight - remaingBreakOffset;
								while (_carryHeight > 0) {
									if (_carryHeight > page.GetClientSize().Height) {
										bounds = new RectangleF(0, 0, 0, page.GetClientSize().Height);
									}
									else {
										bounds = new RectangleF(0, 0, 0, _carryHeight);
									}
									state = LayoutPage(page, bounds, elementBounds, p);
									// Stops when a page takes no height, so the slicing loop
									// cannot run forever.
									if (state.BoundsLayouted.Height <= 0) { break; }
									elementBounds.Y += state.BoundsLayouted.Height;
									elementBounds.Height -= state.BoundsLayouted.Height;

									_carryHeight -= state.BoundsLayouted.Height;
									page = (afterPageLayoutEventArgs == null || afterPageLayoutEventArgs.NextPage == null) ? GetNextPage(page) : afterPageLayoutEventArgs.NextPage;
								}
								_carryHeight = 0;
								remaingHeight = 0;
							}
						}
					}
					_offsetIndex++;
					elementCount++;
					// After the last offset, the index is held at the final entry and later bands
					// receive Empty bounds. GetLayoutBounds then expands those bounds to the rest
					// of the page.
					if (_offsetIndex == size) {
						_offsetIndex--;
						_offsetsExhausted = true;
						_carryHeight = 0;
					}

				}
				if (state.IsComplete) { break; }
			}
			return result;
		}
		/// <summary>
		/// A zero or negative width or height is replaced by the client area beyond X or Y. For
		/// example, a client width of 600 with X 50 and Width 0 gives Width 550.
		/// </summary>
		protected virtual RectangleF GetLayoutBounds(PdfPage currentPage, RectangleF bounds, RectangleF elementBounds,
			PdfLayoutInfo param) {
			if (currentPage == null) {
				throw new ArgumentNullException("currentPage");
			}

			SizeF clientSize = currentPage.Graphics.ClientSize;

			bounds.Width = (bounds.Width > 0) ? bounds.Width : clientSize.Width - bounds.X;
			bounds.Height = (bounds.Height > 0) ? bounds.Height : clientSize.Height - bounds.Y;


			return bounds;
		}

		#endregion

		#region Private Methods

		PdfLayoutResult GetResult(LayoutState state) {
			PdfLayoutResult result = new PdfLayoutResult(state.Page, state.BoundsLayouted);
			return result;
		}

		/// <summary>
		/// Draws one page's slice and reports what was laid out. The layout is complete once the
		/// remaining shape fits in the bounds, or after a single page when the layout type is
		/// OnePage.
		/// </summary>
		LayoutState LayoutPage(PdfPage currentPage, RectangleF bounds, RectangleF elementBounds, PdfLayoutInfo param) {
			if (currentPage == null) {
				throw new ArgumentNullException("currentPage");
			}

			if (param == null) {
				throw new ArgumentNullException("param");
			}
			LayoutState state = new LayoutState();

			bounds = GetLayoutBounds(currentPage, bounds, elementBounds, param);

			bool fits = FitsToPage(bounds, elementBounds);
			// With FitElement, a shape that does not fit on the first page is not drawn there, so
			// it moves on whole.
			bool sgtm = (param.Format.Break == PdfLayoutBreakType.FitElement) && !fits && currentPage == param.Page;
			bool breakRequired = false;
			if (!sgtm) {
				RectangleF clipBounds = GetClipBounds(bounds, elementBounds);

				PerformLayout(currentPage.Graphics, bounds, clipBounds);

				state.BoundsLayouted = GetLayoutedBounds(bounds, elementBounds);

				breakRequired = bounds.Height >= elementBounds.Height;
			}
			state.IsComplete = breakRequired || param.Format.Layout == PdfLayoutType.OnePage;
			state.Page = currentPage;
			return state;
		}

		/// <summary>
		/// Moves the shape's offset past the height just drawn and shrinks the remaining height by
		/// the same amount.
		/// </summary>
		static RectangleF PrepareNextLayoutBounds(RectangleF bounds, LayoutState state) {
			RectangleF layouted = state.BoundsLayouted;
			bounds.Y += layouted.Height;
			bounds.Height -= layouted.Height;
			return bounds;
		}

		static bool FitsToPage(RectangleF pageBounds, RectangleF elementBounds) {
			bool fits = elementBounds.Height <= pageBounds.Height;
			return fits;
		}

		/// <summary>
		/// Shifts the drawing origin up by the part already drawn. For example, with page bounds at
		/// Y 0 and elementBounds at Y 200, the shape is drawn at Y -200, so its rows from 200
		/// onward appear at the top of the page.
		/// </summary>
		static RectangleF GetClipBounds(RectangleF pageBounds, RectangleF elementBounds) {
			RectangleF clipBounds = pageBounds;
			clipBounds.Y -= elementBounds.Y;
			clipBounds.Height += elementBounds.Y;
			return clipBounds;
		}

		static RectangleF GetLayoutedBounds(RectangleF pageBounds, RectangleF elementBounds) {
			RectangleF layouted = pageBounds;
			// The height laid out is never more than the shape height that remains.
			layouted.Height = Math.Min(layouted.Height, elementBounds.Height);
			return layouted;
		}

		/// <summary>
		/// The clip is set between Save and Restore, so it does not stay on the page's graphics
		/// after the shape is drawn, even if Draw throws.
		/// </summary>
		void PerformLayout(PdfGraphics g, RectangleF pageBounds, RectangleF clipBounds) {
			if (g == null) {
				throw new ArgumentNullException("g");
			}

			PdfGraphicsState state = g.Save();
			try {
				g.SetClip(pageBounds);
				PdfShapeElement.Draw(g, clipBounds.Location);
			} finally {
				g.Restore(state);
			}
		}

		/// <summary>
		/// Event arguments are created only when handlers are attached. Otherwise the method
		/// returns null, which callers treat as no cancel and no chosen next page.
		/// </summary>
		AfterPageLayoutEventArgs RaiseAfterPageLayout(LayoutState state) {
			AfterPageLayoutEventArgs eventArgs = null;
			if (PdfShapeElement.HasAfterPageLayouts) {
				PdfLayoutResult result = GetResult(state);
				eventArgs = new AfterPageLayoutEventArgs(result);
				PdfShapeElement.RaiseAfterPageLayout(eventArgs);
			}
			return eventArgs;
		}

		/// <summary>
		/// A handler may change the bounds, and the changed bounds are copied back to the caller.
		/// It may also cancel the layout of this page.
		/// </summary>
		bool RaiseBeforePageLayout(PdfPage currentPage, ref RectangleF bounds) {
			bool cancel = false;
			if (PdfShapeElement.HasBeforePageLayouts) {
				BeforePageLayoutEventArgs eventArgs = new BeforePageLayoutEventArgs(bounds, currentPage);
				PdfShapeElement.RaiseBeforePageLayout(eventArgs);
				cancel = eventArgs.Cancel;
				bounds = eventArgs.Bounds;
			}
			return cancel;
		}




		/// <summary>
		/// This is a hook for choosing where a band breaks. By default it returns the full band
		/// height.
		/// </summary>
		protected virtual float GetBreakOffset(RectangleF bounds,
			RectangleF elementBounds, PdfPage currentPage) {

			float breakOffset = bounds.Height;

			return breakOffset;
		}
		#endregion

		/// <summary>
		/// Records the page used, the area drawn on it, and whether layout of the shape is
		/// finished.
		/// </summary>
		private struct LayoutState {
			public PdfPage Page;
			public RectangleF BoundsLayouted;
			public bool IsComplete;

			public LayoutState(PdfPage page) {
				Page = page;
				BoundsLayouted = RectangleF.Empty;
				IsComplete = false;
			}
		}
	}
}
