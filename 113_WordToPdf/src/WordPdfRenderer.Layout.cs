/*
 * Renders Word layout results into PDF graphics: page borders, paragraph backgrounds, the last
 * line of justified paragraphs, paragraph border boxes and overlapped shapes.
 * DrawPageBordersForSection decides per layout page whether borders apply by comparing each page's
 * Setup.Owner with the previous page's, then DrawPageBorderLines places each side either from
 * helper-computed points or from each border's Space. RenderParagraph sets the renderer's current
 * paragraph state, fills the background, re-packs a justified last line and then calls
 * DrawParagraphBorders. DrawParagraphBorders trims the paragraph rectangle, chooses sides
 * depending on whether neighbours share a border box, and hands the list to DrawBorderGroup.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro;
using ComponentPro.Word;
using Borders = ComponentPro.Word.BorderCollection;
using PageBorderOffsetFrom = ComponentPro.Word.PageBorderDistanceFrom;
using PageBordersApplyType = ComponentPro.Word.PageBorderAppliesTo;

#pragma warning disable 1591

internal partial class WordPdfRenderer : RendererBase
{
	/// <summary>
	/// Multi-line border styles are routed to DrawTopBorder and every other style to
	/// DrawBottomBorder2, with the same endpoints and 3D flags passed through.
	/// </summary>
	private void DrawBorderLine(Border border, PointF start, PointF end, bool draw3DVerticalBorder, bool draw3DHorizontalBorder)
	{
		if (this.IsMultiLineBorder(border))
		{
			this.DrawTopBorder(border, start, end, draw3DVerticalBorder, draw3DHorizontalBorder);
			return;
		}

		this.DrawBottomBorder2(border, start, end, draw3DVerticalBorder, draw3DHorizontalBorder);
	}

	/// <summary>
	/// Only Double and the six thin/thick gap styles are drawn here; any other style in the
	/// descriptor falls through the switch and nothing is drawn.
	/// </summary>
	private void DrawStyledBorderLine(CellLayoutInfo cellLayout, CellLayoutInfo.BorderDescriptor border, PointF start, PointF end, bool draw3DVerticalBorder, bool draw3DHorizontalBorder)
	{
		BorderStyle borderStyle = border.BorderLineStyle;
		switch (borderStyle)
		{
			case BorderStyle.Double:
			case BorderStyle.ThinThickSmallGap:
			case BorderStyle.ThickThinSmallGap:
			case BorderStyle.ThinThickMediumGap:
			case BorderStyle.ThickThinMediumGap:
			case BorderStyle.ThinThickLargeGap:
			case BorderStyle.ThickThinLargeGap:
				{
					this.DrawTopBorder(cellLayout, border, start, end, draw3DVerticalBorder, draw3DHorizontalBorder);
				}

				break;
		}
	}

	#region Private draw functions

	#region text shape

	/// <summary>
	/// Builds arrowhead points for the start of an open shape and adds a closed figure from the
	/// start point to the first arrowhead point. A begin of exactly (0,0) means no start was
	/// recorded, so the line starts at points[1] instead. The arrowhead outline is appended
	/// afterwards and isStartPointNeeded is set so the caller starts a fresh figure.
	/// </summary>
	private void DrawOpenShapeStartSegment(Shape shape, ComponentPro.Pdf.Graphics.PdfPen pdfPen, RectangleF bounds,
		PointF[] points, ref PointF begin, ref bool isStartPointNeeded, ref ComponentPro.Pdf.Graphics.PdfPath path)
	{
		var shapePoints = this.BuildArrowheadPoints(shape, pdfPen, bounds, points, true, true);
		path.StartFigure();
		if (begin.X == 0.0f && begin.Y == 0.0f)
		{
			path.AddLine(points[1].X, points[1].Y, shapePoints[0].X, shapePoints[0].Y);
		}
		else
		{
			path.AddLine(begin.X, begin.Y, shapePoints[0].X, shapePoints[0].Y);
		}

		path.CloseFigure();

		this.AddBottomBorderLines(shapePoints, ref path);
		isStartPointNeeded = true;
	}

	/// <summary>
	/// Oval and curved oval begin arrowheads add no connecting line; their first arrowhead point is
	/// stored in begin so a later segment can start from it. Other styles get a line from points[0]
	/// to the arrowhead, closed as its own figure.
	/// </summary>
	private void drawLineForShape(Shape shape, ComponentPro.Pdf.Graphics.PdfPen pdfPen, RectangleF bounds,
		PointF[] points, ref PointF begin, ref bool isStartPointNeeded, ref ComponentPro.Pdf.Graphics.PdfPath path)
	{
		var shapePoints = this.BuildArrowheadPoints(shape, pdfPen, bounds, points, true, false);
		if (shape.LineFormat.BeginArrowheadStyle == ArrowheadStyle.Oval || shape.LineFormat.BeginArrowheadStyle == ArrowheadStyle.CurvedOval)
		{
			begin = shapePoints[0];
		}
		else
		{
			path.AddLine(points[0].X, points[0].Y, shapePoints[0].X, shapePoints[0].Y);
			path.CloseFigure();
		}

		this.AddBottomBorderLines(shapePoints, ref path);
		isStartPointNeeded = true;
	}

	#endregion

	/// <summary>
	/// Draws each pending overlapped shape widget in ascending key order, so lower keys are painted
	/// first and lie underneath later ones. CurrentParagraph is set to the widget's paragraph
	/// before Draw so paragraph-dependent drawing sees the right owner. With insterBeforeShape true
	/// each widget's children are removed after drawing; afterwards the whole collection is cleared
	/// and NestingDepth reset to 1.
	/// </summary>
	internal void FlushOverlappedShapes(bool insterBeforeShape)
	{
		// Keys are copied into a list so they can be sorted, since dictionary keys have no
		// guaranteed order.
		List<int> orderedIndex = new List<int>(this.get_OverLappedShapeWidgets().Keys);
		orderedIndex.Sort();

		foreach (var index in orderedIndex)
		{
			this.CurrentParagraph = this.FindWidgetParagraph(this.get_OverLappedShapeWidgets()[index]);
			this.Draw(this.get_OverLappedShapeWidgets()[index], insterBeforeShape);
			this.FindContainerNode(this.get_OverLappedShapeWidgets()[index].Widget as Node);
			if (insterBeforeShape)
			{
				this.get_OverLappedShapeWidgets()[index].RemoveAll();
			}
		}

		this.get_OverLappedShapeWidgets().Clear();
		this.NestingDepth = 1;
	}

	/// <summary>
	/// A page counts as a first page when it is index 0 or its Setup.Owner differs from the
	/// previous page's; OtherPages draws only when the owner matches. Example with owners A, A, B:
	/// FirstPage draws on pages 0 and 2, OtherPages only on page 1, AllPages on all three.
	/// </summary>
	internal void DrawPageBordersForSection(int sectionIndex, SectionList pages)
	{
		bool needsToDraw = false;
		LayoutContext curPage = pages[sectionIndex];

		switch (curPage.Setup.PageBordersApplyType)
		{
			case PageBordersApplyType.AllPages:
				needsToDraw = true;
				break;
			case PageBordersApplyType.FirstPage:
				if (sectionIndex == 0 || sectionIndex > 0 && curPage.Setup.Owner != pages[sectionIndex - 1].Setup.Owner)
				{
					needsToDraw = true;
				}

				break;
			case PageBordersApplyType.OtherPages:
				if (sectionIndex > 0 && curPage.Setup.Owner == pages[sectionIndex - 1].Setup.Owner)
				{
					needsToDraw = true;
				}

				break;
		}

		// Page widgets 0, 1 and 2 are passed as the page, body and header rectangles, and nothing
		// is drawn for a page without widgets.
		if (needsToDraw && curPage.PageWidgets.Count != 0)
		{
			this.DrawPageBorderLines(curPage.Setup, curPage.PageWidgets[0].Bounds, curPage.PageWidgets[1].Bounds,
				curPage.PageWidgets[2].Bounds);
		}
	}

	/// <summary>
	/// With Page offsets the endpoints come from helpers that use the page, body and header
	/// rectangles. With Text offsets each border's Space is used directly as its distance from the
	/// page edge, so the four lines form one inset rectangle. Example: a 612x792 page with every
	/// Space 24 draws the top from (24,24) to (588,24) and the bottom from (24,768) to (588,768).
	/// </summary>
	internal void DrawPageBorderLines(PageSetup pageSetup, RectangleF page, RectangleF body, RectangleF header)
	{
		switch (pageSetup.PageBorderOffsetFrom)
		{
			case PageBorderOffsetFrom.Page:
				// The initial array is replaced by each helper's result before use.
				PointF[] points = new PointF[2];
				if (pageSetup.Borders.Left.BorderLineStyle != BorderStyle.None)
				{
					points = this.ComputeLeftBorderPoints(pageSetup, page, body, header);
					this.DrawBorderLine(pageSetup.Borders.Left, points[0], points[1]);
				}

				if (pageSetup.Borders.Right.BorderLineStyle != BorderStyle.None)
				{
					points = this.ComputeRightBorderPoints(pageSetup, page, body, header);
					this.DrawBorderLine(pageSetup.Borders.Right, points[0], points[1]);
				}

				if (pageSetup.Borders.Top.BorderLineStyle != BorderStyle.None)
				{
					points = this.GetBorderPoints(pageSetup, page, body, header);
					this.DrawBorderLine(pageSetup.Borders.Top, points[0], points[1]);
				}

				if (pageSetup.Borders.Bottom.BorderLineStyle != BorderStyle.None)
				{
					points = this.GetBorderPathPoints(pageSetup, page, body, header);
					this.DrawBorderLine(pageSetup.Borders.Bottom, points[0], points[1]);
				}

				break;

			case PageBorderOffsetFrom.Text:
				float left = pageSetup.Borders.Left.Space;
				float right = pageSetup.Borders.Right.Space;
				float top = pageSetup.Borders.Top.Space;
				float bottom = pageSetup.Borders.Bottom.Space;

				if (pageSetup.Borders.Left.BorderLineStyle != BorderStyle.None)
				{
					this.DrawBorderLine(pageSetup.Borders.Left, new PointF(left, top), new PointF(left, pageSetup.PageSize.Height - bottom));
				}

				if (pageSetup.Borders.Right.BorderLineStyle != BorderStyle.None)
				{
					this.DrawBorderLine(pageSetup.Borders.Right, new PointF(pageSetup.PageSize.Width - right, top), new PointF(pageSetup.PageSize.Width - right, pageSetup.PageSize.Height - bottom));
				}

				if (pageSetup.Borders.Top.BorderLineStyle != BorderStyle.None)
				{
					this.DrawBorderLine(pageSetup.Borders.Top, new PointF(left, top), new PointF(pageSetup.PageSize.Width - right, top));
				}

				if (pageSetup.Borders.Bottom.BorderLineStyle != BorderStyle.None)
				{
					this.DrawBorderLine(pageSetup.Borders.Bottom, new PointF(left, pageSetup.PageSize.Height - bottom), new PointF(pageSetup.PageSize.Width - right, pageSetup.PageSize.Height - bottom));
				}

				break;
		}

		return;
	}

	/// <summary>
	/// Records the paragraph, clears the current text range and stores the parent bounds as
	/// TocSourceBounds before anything else, so the early return for a section end mark still
	/// leaves this state set. Drawing order is background, last-line repacking and tab leaders,
	/// borders, then shading.
	/// </summary>
	internal void RenderParagraph(Paragraph paragraph, LayoutWidget parentWidget)
	{
		paragraph.GetStyle();
		ListFormat listFormat = paragraph.ListFormat;
		this.CurrentParagraph = paragraph;
		this.CurrentTextRange = null;
		this.TocSourceBounds = parentWidget.Bounds;
		if ((paragraph.m_layoutInfo as ParagraphLayoutInfo).IsSectionEndMark)
		{
			return;
		}

		bool isHiddenMark = false;
		// A hidden paragraph mark is passed on to the bounds and border code, which then extends
		// the area over following hidden paragraphs.
		if (paragraph.BreakCharacterFormat.Hidden)
		{
			isHiddenMark = true;
		}

		ParagraphFormat paragraphFormat = paragraph.ParagraphFormat;
		if (paragraphFormat.TextureStyle != TextureStyle.TextureNone || !paragraphFormat.BackColor.IsEmpty)
		{
			// The background is filled only when HasIntersectingBounds returns false; a texture
			// takes precedence over a plain back color.
			if (!this.HasIntersectingBounds(parentWidget, true))
			{
				RectangleF backRec = this.ComputeParagraphBounds(paragraph, parentWidget, isHiddenMark, false);
				Node nextNode = paragraph.NextSibling as Node;
				// In a table row without exact height, the after spacing is taken off the
				// background unless the next sibling is a paragraph without its own back color and
				// this widget is last on the page.
				if (paragraph.IsInCell && !(((LayoutElement)(paragraph.OwnerBase as TableCell).OwnerRow).LayoutInfo as RowLayoutInfo).IsExactlyRowHeight)
				{
					if (nextNode == null || !(nextNode is Paragraph)
						|| !(nextNode as Paragraph).ParagraphFormat.BackColor.IsEmpty
						|| !parentWidget.IsLastItemInPage)
					{
						backRec.Height -= paragraphFormat.AfterSpacing;
					}
				}

				if (paragraphFormat.TextureStyle != TextureStyle.TextureNone)
				{
					this.FillTexture(paragraphFormat.TextureStyle, paragraphFormat.ForeColor, paragraphFormat.BackColor,
						backRec);
				}
				else if (!paragraphFormat.BackColor.IsEmpty)
				{
					this.get_PDFGraphics().DrawRectangle(new ComponentPro.Pdf.Graphics.PdfSolidBrush(paragraphFormat.BackColor),
						backRec);
				}
			}
		}

		// fix line alignment problem
		if (parentWidget.TextTag != "Splitted" && parentWidget.ChildWidgets.Count > 0)
		{
			// Runs only for paragraphs not split across pages. When the last line is justified,
			// every item on it is marked IsLastLine and the stretch from word spacing is removed:
			// the first item shrinks by Spaces * WordSpace and each following text item is moved
			// to start where the previous one ends. Example: a first item at X=72, width 200, with
			// 4 spaces and WordSpace 3 becomes width 188, so the next item starts at 260.
			LayoutWidget lastLineWidget = parentWidget.ChildWidgets[parentWidget.ChildWidgets.Count - 1];
			if (lastLineWidget.ChildWidgets.Count > 0 && lastLineWidget.ChildWidgets[0].HorizontalAlign == HorizontalAlignment2.Justified)
			{
				for (int index = 0; index < lastLineWidget.ChildWidgets.Count; index++)
				{
					lastLineWidget.ChildWidgets[index].IsLastLine = true;
				}

				if (lastLineWidget.ChildWidgets.Count > 0)
				{
					lastLineWidget.ChildWidgets[0].Bounds =
						new RectangleF(lastLineWidget.ChildWidgets[0].Bounds.X, lastLineWidget.ChildWidgets[0].Bounds.Y,
							lastLineWidget.ChildWidgets[0].Bounds.Width - Convert.ToSingle(lastLineWidget.ChildWidgets[0].Spaces * lastLineWidget.ChildWidgets[0].WordSpace),
							lastLineWidget.ChildWidgets[0].Bounds.Height);
					for (int index = 1; index < lastLineWidget.ChildWidgets.Count; index++)
					{
						LayoutWidget prewWidget = lastLineWidget.ChildWidgets[index - 1];
						LayoutWidget curWidget = lastLineWidget.ChildWidgets[index];
						// Items with SubWidth 0 keep their full width and are only moved.
						float curWidgetWidth = curWidget.Bounds.Width -
						                       (curWidget.SubWidth == 0 ? 0
							                       : Convert.ToSingle(curWidget.Spaces * curWidget.WordSpace));
						// Pictures, shapes and items placed after centered or right tabs keep
						// their own X.
						if (!(curWidget.Widget is Picture) && !(curWidget.Widget is Shape)
						                                      && curWidget.PrevTabJustification !=
						                                      TabJustification.Centered &&
						                                      curWidget.PrevTabJustification !=
						                                      TabJustification.Right)
						{
							curWidget.Bounds = new RectangleF((prewWidget.Bounds.X + prewWidget.Bounds.Width),
								curWidget.Bounds.Y, curWidgetWidth,
								curWidget.Bounds.Height);
						}
					}
				}
			}

			// Tab leaders are drawn only for unsplit paragraphs that have at least one line, after
			// the repacking above.
			this.DrawTabLeaders(paragraph, parentWidget);
		}

		if (!paragraphFormat.Borders.NoBorder && listFormat != null && listFormat.ListType == ListType.Picture)
		{
			this.DrawParagraphBorders(paragraph, paragraphFormat, parentWidget, isHiddenMark);
		}
		else
		{
			this.DrawParagraphBorders(paragraph, paragraphFormat, parentWidget, isHiddenMark);
		}

		// Shading is drawn only when HasLeadingContent returns false.
		if (!this.HasLeadingContent(parentWidget))
		{
			this.DrawParagraphShading(paragraph, parentWidget);
		}
	}

	/// <summary>
	/// Cleared draws nothing. A None style still draws when HasNoneStyle is false, and every other
	/// style draws with the pen from CreateBorderPen.
	/// </summary>
	private void DrawBorderSegment(Border borderLine, PointF start, PointF end)
	{
		if (borderLine.BorderLineStyle == BorderStyle.Cleared)
		{
			return;
		}

		if (borderLine.BorderLineStyle == BorderStyle.None && !borderLine.HasNoneStyle ||
		    borderLine.BorderLineStyle != BorderStyle.None)
		{
			ComponentPro.Pdf.Graphics.PdfPen pen = this.CreateBorderPen(borderLine, true);
			this.get_PDFGraphics().DrawLine(pen, start, end);
		}
	}

	/// <summary>
	/// Returns at once when all five skip flags are set. Otherwise the widget rectangle is trimmed
	/// for cell after-spacing and extended over hidden paragraphs, shared boxes with the previous
	/// and next paragraphs are found through SharesBorderBox, and the chosen sides are drawn by
	/// DrawBorderGroup clipped to the top of BoundsStack.
	/// </summary>
	private void DrawParagraphBorders(Paragraph paragraph, ParagraphFormat paragraphFormat, LayoutWidget parentWidget, bool isHiddenMark)
	{
		RectangleF widgetBoundsRec = parentWidget.Bounds;
		ParagraphLayoutInfo paragraphLayoutInfo = paragraph.m_layoutInfo as ParagraphLayoutInfo;
		if (paragraphLayoutInfo != null &&
			paragraphLayoutInfo.SkipBottomBorder && paragraphLayoutInfo.SkipLeftBorder &&
			paragraphLayoutInfo.SkipRightBorder && paragraphLayoutInfo.SkipTopBorder && paragraphLayoutInfo.SkipHorizonatalBorder)
		{
			return;
		}

		// A line holding only bookmarks and a closing page break gets no border.
		if (parentWidget.ChildWidgets.Count == 1 && parentWidget.ChildWidgets[0].Bounds.Width == 0f)
		{
			// A single zero-width line gets no border when its items are bookmarks followed by a
			// page break as the very last item. Example: [BookmarkStart, PageBreak] returns early,
			// while [PageBreak, BookmarkEnd] breaks out at index 0 because the break is not last.
			LayoutWidget lineWidget = parentWidget.ChildWidgets[0];
			bool onlyPageBreak = false;
			for (int index = 0; index < lineWidget.ChildWidgets.Count; index++)
			{
				object node = lineWidget.ChildWidgets[index].Widget;
				if (node is BookmarkStart || node is BookmarkEnd)
				{
					continue;
				}

				if (!(node is Break) || (node as Break).BreakType != BreakType.PageBreak || index != lineWidget.ChildWidgets.Count - 1)
				{
					break;
				}

				onlyPageBreak = true;
			}

			if (onlyPageBreak)
			{
				return;
			}
		}

		// Fix paragraph's height issue.
		TableCell ownerCell = paragraph.OwnerBase as TableCell;
		if (ownerCell != null)
		{
			TableRow ownerRow = ownerCell.Owner as TableRow;
			if (ownerRow != null)
			{
				RowLayoutInfo rowLayoutInfo = ownerRow.m_layoutInfo as RowLayoutInfo;
				if (rowLayoutInfo != null && paragraph.IsInCell && !rowLayoutInfo.IsExactlyRowHeight)
				{
					widgetBoundsRec.Height -= paragraph.ParagraphFormat.AfterSpacing;
				}
			}
		}

		// Fix paragraph background height issue.
		if (parentWidget.Owner != null)
		{
			if (isHiddenMark)
			{
				this.ExtendBoundsOverHiddenParagraphs(parentWidget, ref widgetBoundsRec);
			}
		}

		RectangleF paragraphRecBounds = widgetBoundsRec;

		bool needTopBorder = false;
		bool needBottomBorder = false;
		WidgetLayoutInfo lLayoutInfo = parentWidget.Widget.LayoutInfo;
		ParagraphLayoutInfo lLayoutParagraph = lLayoutInfo as ParagraphLayoutInfo;

		if (lLayoutParagraph != null)
		{
			// Only a negative (hanging) first-line indent widens the box to the left; a positive
			// one is clamped to 0. Example: Paddings.Left 5 and FirstLineIndent -18 give left =
			// -13.
			float leftIndent = lLayoutParagraph.FirstLineIndent;

			if (leftIndent > 0)
			{
				leftIndent = 0f;
			}

			float left = lLayoutParagraph.Paddings.Left + leftIndent;
			float right = lLayoutParagraph.Paddings.Right;
			Node nextNode = paragraph.NextSibling as Node;
			// A split paragraph ending the page sets needBottomBorder, which keeps Bottom out of
			// the list below, and removes the bottom border's Space from the height.
			if (parentWidget.IsLastItemInPage && parentWidget.TextTag == "Splitted")
			{
				needBottomBorder = true;
				paragraphRecBounds.Height -= paragraph.ParagraphFormat.Borders.Bottom.Space;
			}

			// An unsplit paragraph ending the page skips its bottom border only when that border's
			// style is None.
			if (parentWidget.IsLastItemInPage && parentWidget.TextTag != "Splitted")
			{
				paragraphLayoutInfo.SkipBottomBorder = paragraph.ParagraphFormat.Borders.Bottom.BorderLineStyle == BorderStyle.None;
			}

			// When the next paragraph has borders and shares this box, needBottomBorder keeps this
			// paragraph's own Bottom out of the list so both read as one box.
			if (nextNode is Paragraph && !parentWidget.IsLastItemInPage)
			{
				ParagraphFormat nextParagraphFormat = (nextNode as Paragraph).ParagraphFormat;
				Borders nextBorders = nextParagraphFormat.Borders;
				if (!nextBorders.NoBorder)
				{
					needBottomBorder = paragraph.SharesBorderBox(nextNode as Paragraph, lLayoutParagraph.Margins.Left + leftIndent);
				}
			}

			Node preNode = paragraph.PreviousSibling as Node;
			Borders preBorders = null;
			// A bordered previous paragraph on the same page that shares the box sets
			// needTopBorder and keeps preBorders for the Horizontal line between them. Otherwise
			// the top is skipped only if its style is None, and the horizontal border is always
			// skipped.
			if (preNode is Paragraph && !lLayoutInfo.IsFirstItemInPage)
			{
				ParagraphFormat preParagraphFormat = (preNode as Paragraph).ParagraphFormat;
				preBorders = preParagraphFormat.Borders;
				if (!preBorders.NoBorder)
				{
					needTopBorder = paragraph.SharesBorderBox(preNode as Paragraph,
						lLayoutParagraph.Margins.Left + leftIndent);
				}
			}
			else
			{
				if (paragraphLayoutInfo != null)
				{
					paragraphLayoutInfo.SkipTopBorder = paragraph.ParagraphFormat.Borders.Top.BorderLineStyle == BorderStyle.None;
					paragraphLayoutInfo.SkipHorizonatalBorder = true;
				}
			}

			bool sumAllHeight = false;

			// to fix first child is empty widget issue
			if (parentWidget.ChildWidgets.Count > 0)
			{
				RectangleF parentBounds = parentWidget.Bounds;
				// When the first line does not start at the widget top, compared to two decimals,
				// the box top moves to that line's Y minus a gap: zero when top and horizontal are
				// both skipped, the previous Horizontal width plus Space when only top is skipped,
				// else this Top width plus Space. Height then runs to the widget bottom and
				// sumAllHeight prevents recomputation.
				if (Math.Round(parentBounds.Y, 2) != Math.Round(parentWidget.ChildWidgets[0].Bounds.Y, 2))
				{
					float topSpacing = 0f;
					if (preBorders != null)
					{
						topSpacing = preBorders.Horizontal.GetLineWidth() + preBorders.Horizontal.Space;
					}

					RectangleF childWidgetBounds = parentWidget.ChildWidgets[0].Bounds;
					paragraphRecBounds.Y = childWidgetBounds.Y - (paragraphLayoutInfo.SkipTopBorder ? paragraphLayoutInfo.SkipHorizonatalBorder ? 0 : topSpacing : paragraphFormat.Borders.Top.GetLineWidth() +
						paragraphFormat.Borders.Top.Space);
					RectangleF parentWidgetBounds = parentWidget.Bounds;
					paragraphRecBounds.Height = parentWidgetBounds.Bottom - paragraphRecBounds.Y;
					sumAllHeight = true;
				}
			}

			// When the bottom is skipped the bottom margin is added, then taken off again for
			// shaded paragraphs without a shared next box, leaving their height unchanged.
			if (paragraphLayoutInfo.SkipBottomBorder)
			{
				paragraphRecBounds.Height += paragraphLayoutInfo.BottomMargin;
				if (!paragraphFormat.BackColor.IsEmpty && !needBottomBorder)
				{
					paragraphRecBounds.Height -= paragraphLayoutInfo.BottomMargin;
				}
			}

			// Width loses the left margin and right indent; a single-line unsplit frame with zero
			// FrameWidth, a border and no back color instead takes the width of its one line.
			paragraphRecBounds.Width = paragraphRecBounds.Width - (lLayoutInfo as LayoutInfoWithMargins).Margins.Left - paragraphFormat.RightIndent;
			if (parentWidget.ChildWidgets.Count == 1 && parentWidget.TextTag != "Splitted" && !paragraph.IsInCell
			                                           && paragraph.ParagraphFormat.IsFrame &&
			                                           paragraph.ParagraphFormat.FrameWidth == 0 && !paragraph.ParagraphFormat.HasNoBorder()
			                                           && !paragraph.ParagraphFormat.HasBackColor())
			{
				paragraphRecBounds.Width = parentWidget.ChildWidgets[0].Bounds.Width;
			}

			// The box moves by left, which can be negative, and widens by the absolute value of
			// left plus right.
			paragraphRecBounds.X += left;
			paragraphRecBounds.Width += Math.Abs(left + right);
			if (!sumAllHeight)
			{
				paragraphRecBounds.Height = (paragraphRecBounds.Bottom - paragraphRecBounds.Y);
			}

			Borders border = paragraphFormat.Borders;
			var borders = new List<Border>();
			// For a shared top, the previous Horizontal border is drawn with whichever side
			// borders are present. When colors differ, equal widths on all three sort by
			// BorderColorComparer; otherwise AddMiddleBorder is called with the side whose width
			// matches.
			if (!paragraphLayoutInfo.SkipHorizonatalBorder)
			{
				if (needTopBorder)
				{
					if (!paragraphLayoutInfo.SkipLeftBorder && !paragraphLayoutInfo.SkipRightBorder)
					{
						borders.Add(preBorders.Horizontal);
						borders.Add(border.Left);
						borders.Add(border.Right);
						if (!(preBorders.Horizontal.Color == border.Left.Color &&
						      preBorders.Horizontal.Color == border.Right.Color))
						{
							if (preBorders.Horizontal.LineWidth == border.Left.LineWidth &&
							    preBorders.Horizontal.LineWidth == border.Right.LineWidth)
							{
								borders.Sort(new BorderColorComparer());
							}
							else if (preBorders.Horizontal.LineWidth == border.Left.LineWidth)
							{
								this.AddMiddleBorder(borders, preBorders.Horizontal, border.Left, border, true);
							}
							else if (preBorders.Horizontal.LineWidth == border.Right.LineWidth)
							{
								this.AddMiddleBorder(borders, preBorders.Horizontal, border.Right, border, false);
							}
						}
					}
					else if (!paragraphLayoutInfo.SkipLeftBorder)
					{
						borders.Add(preBorders.Horizontal);
						borders.Add(border.Left);
						this.AddMiddleBorder(borders, preBorders.Horizontal, border.Left, null, false);
					}
					else if (!paragraphLayoutInfo.SkipRightBorder)
					{
						borders.Add(preBorders.Horizontal);
						borders.Add(border.Right);
						this.AddMiddleBorder(borders, preBorders.Horizontal, border.Right, null, false);
					}
					else
					{
						borders.Add(preBorders.Horizontal);
					}
				}
			}

			// A non-empty shared-top list only gains Bottom; otherwise each unskipped side is
			// added, with Top and Bottom left out when shared with a neighbour.
			if (borders.Count > 0)
			{
				if (!paragraphLayoutInfo.SkipBottomBorder && !needBottomBorder)
				{
					borders.Add(border.Bottom);
				}
			}
			else
			{
				if (!paragraphLayoutInfo.SkipLeftBorder)
				{
					borders.Add(border.Left);
				}

				if (!paragraphLayoutInfo.SkipRightBorder)
				{
					borders.Add(border.Right);
				}

				if (!paragraphLayoutInfo.SkipTopBorder && !needTopBorder)
				{
					borders.Add(border.Top);
				}

				if (!paragraphLayoutInfo.SkipBottomBorder && !needBottomBorder)
				{
					borders.Add(border.Bottom);
				}
			}

			if (borders.Count > 0)
			{
				RectangleF textBounds = RectangleF.Empty;
				// Clipping uses the top of BoundsStack unless the paragraph sits in a TextBox;
				// otherwise an empty rectangle is passed.
				if (this.BoundsStack != null && this.BoundsStack.Count > 0 && !(paragraph.OwnerBase is TextBox))
				{
					textBounds = this.BoundsStack.Peek();
				}

				this.ClipToRectangle(textBounds);
				this.DrawBorderGroup(borders, paragraphRecBounds, border, preBorders);
				if (textBounds != RectangleF.Empty)
				{
					this.SaveGraphicsState();
				}
			}
		}
	}

	/// <summary>
	/// The first pass records for each side whether its style is supported and half its line width;
	/// if a side appears twice, the later entry wins. The second pass draws each side using the
	/// other sides' flags and half widths, so corners can meet. The rectangle moves left by
	/// BorderInset and is widened by 3 before drawing.
	/// </summary>
	private void DrawBorderGroup(List<Border> listBorder, RectangleF widgetBoundsRec, Borders border, Borders preBorders)
	{
		widgetBoundsRec.X -= BorderInset;
		widgetBoundsRec.Width += 3;
		float horizontalOffset = 0f, bottomOffset = 0f, topOffset = 0f, leftOffset = 0f, rightOffset = 0f;
		bool existTopBorder = false, existRightBorder = false, existLeftBorder = false, existBottomBorder = false, existHorizontalBorder = false;
		foreach (Border borderItem in listBorder)
		{
			switch (borderItem.BorderPosition)
			{
				case Border.Side.Left:
					existLeftBorder = this.IsSupportedBorderStyle(borderItem.BorderLineStyle);
					leftOffset = borderItem.GetLineWidth() / 2f;
					break;
				case Border.Side.Top:
					existTopBorder = this.IsSupportedBorderStyle(borderItem.BorderLineStyle);
					topOffset = borderItem.GetLineWidth() / 2f;
					break;
				case Border.Side.Right:
					existRightBorder = this.IsSupportedBorderStyle(borderItem.BorderLineStyle);
					rightOffset = borderItem.GetLineWidth() / 2f;
					break;
				case Border.Side.Bottom:
					existBottomBorder = this.IsSupportedBorderStyle(borderItem.BorderLineStyle);
					bottomOffset = borderItem.GetLineWidth() / 2f;
					break;
				case Border.Side.Horizontal:
					existHorizontalBorder = this.IsSupportedBorderStyle(borderItem.BorderLineStyle);
					horizontalOffset = borderItem.GetLineWidth() / 2f;
					break;
			}
		}

		foreach (Border boderItem in listBorder)
		{
			switch (boderItem.BorderPosition)
			{
				case Border.Side.Left:
					this.DrawLeftBorderEdge(listBorder, widgetBoundsRec, border, boderItem, preBorders, existTopBorder, existBottomBorder, existLeftBorder, existHorizontalBorder, leftOffset, topOffset, horizontalOffset, bottomOffset);
					break;
				case Border.Side.Top:
					this.DrawTopBorder(listBorder, widgetBoundsRec, border, boderItem, existTopBorder, topOffset, leftOffset, rightOffset);
					break;
				case Border.Side.Right:
					this.DrawRightBorder(listBorder, widgetBoundsRec, border, boderItem, preBorders, existTopBorder, existHorizontalBorder, existRightBorder, existBottomBorder, rightOffset, topOffset, horizontalOffset, bottomOffset);
					break;
				case Border.Side.Bottom:
					this.DrawBorderJoin(listBorder, widgetBoundsRec, border, boderItem, existBottomBorder, leftOffset, bottomOffset, rightOffset);
					break;
				case Border.Side.Horizontal:
					this.DrawHorizontalBorderSegment(listBorder, widgetBoundsRec, border, boderItem, existLeftBorder, existRightBorder, existHorizontalBorder, horizontalOffset, leftOffset, rightOffset);
					break;
			}
		}
	}
	#endregion
}
