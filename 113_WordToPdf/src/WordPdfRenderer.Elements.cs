/*
 * Renders the laid-out widgets of a Word document onto PDF graphics. The recursive
 * Draw(LayoutWidget, bool) draws a widget's own element first, then walks its children. While
 * doing so it defers wrapped shapes that overlap text, drops children already rendered, and wraps
 * table cells and framed paragraphs in a clip rectangle pushed on BoundsStack while that child
 * draws. The text box and shape overloads push their clip without popping it; the recursive method
 * pops it after the children are drawn, so the two must stay paired. The remaining helpers draw
 * equation parts, arrowheads, bar tabs and borders, and draw overlapping widgets in z-order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ComponentPro.Pdf;
using ComponentPro.Word;

using ComponentPro.Pdf.Graphics;
using Borders = ComponentPro.Word.BorderCollection;
using CheckBox = ComponentPro.Word.CheckBoxFormField;
using DropDown = ComponentPro.Word.DropDownFormField;
using Field = ComponentPro.Word.WordField;
using WordOleObject = ComponentPro.Word.OleObject;

internal partial class WordPdfRenderer : RendererBase
{
	#region implementation of draw methods

	/// <summary>
	/// Draws a widget, then its children depth-first; resetDrawState is passed down the recursion
	/// and is used to reset children that have already been rendered.
	/// </summary>
	internal void Draw(LayoutWidget widget, bool resetDrawState)
	{
		#region Common Code

		
		// The widget's own element is drawn before any child, so children paint over it.
		Draw(widget.Widget, widget);

		// Bookmark and hyperlink work applies only to paragraph items, or to split text resolved
		// back to the string widget it came from; any other widget yields null and is skipped.
		Node node = widget.Widget is ParagraphItem ? widget.Widget as Node : widget.Widget is SplitTextWidget ? (widget.Widget as SplitTextWidget).RealStringWidget as Node : null;
		if (node != null)
		{
			ResolveBookmarkHyperlinks(node, widget);
			FinishBookmarkNode(node, widget);
		}

		// count is cached and is decremented together with i whenever a child is removed, so the
		// loop stays in step with the shrinking list; e.g. removing index 2 of 5 sets i to 1 and
		// count to 4, and the next pass looks at the child that moved into index 2.
		for (int i = 0, count = widget.ChildWidgets.Count; i < count; i++)
		{

			LayoutWidget child = widget.ChildWidgets[i];
			Node ownerNode = GetOwnerNode(child);
			Paragraph paragraph = FindDirectParagraph(child);
			TableCell cell = GetTableCell(child);

			#region overlap shape

			// Deferred shapes are keyed by z-order; only the first widget seen for a z-order is
			// stored, but every skipped widget is removed from this list either way.
			if (ShouldSkipBehindTextWidget(child))
			{
				// If this is a warp (square, tight or through) shape which is overlapped with other body text, will draw it when draw body text.
				int zOrder = GetZOrderIndex(child.Widget);
				if (!get_OverLappedShapeWidgets().ContainsKey(zOrder))
				{
					get_OverLappedShapeWidgets().Add(zOrder, child);
				}

				widget.ChildWidgets.RemoveAt(i);

				i--;
				count--;
			}
			else if (child.IsAlreadyRendered(child.Widget))
			{
				// Already rendered children are removed so they are not drawn twice; their draw
				// state is reset only when the caller asked for it.
				widget.ChildWidgets.RemoveAt(i);
				if (resetDrawState)
				{
					child.ResetDrawState();
				}

				i--;
				count--;
			}
				#endregion
			else if (ownerNode is TableRow)
			{
				// The row child is drawn first; the clip then comes from the top of BoundsStack
				// when one is pushed, otherwise from the child's frame bounds, and cell borders
				// are drawn after clipping.
				Draw(child, resetDrawState);

				RectangleF clip = RectangleF.Empty;
				if (BoundsStack != null && BoundsStack.Count > 0)
				{
					clip = BoundsStack.Peek();
				}
				else
				{
					clip = GetFrameBounds(child);
				}

				ClipToRectangle(clip);

				if (cell != null)
				{
					DrawCellBorders(cell, child);
				}

				// Graphics state is saved only when a non-empty clip was found.
				if (clip != RectangleF.Empty)
					SaveGraphicsState();
			}
			else if (cell != null && ownerNode is TableCell)
			{
				System.Drawing.RectangleF cellClip;
				// Vertical-text cells widen the clip using the top and bottom margins on the
				// horizontal axis; e.g. X 100, width 50, top 5, bottom 3 gives X 97, width 58.
				// Horizontal cells use left and right margins instead: left 4, right 6 gives X 96,
				// width 60.
				if (cell.m_layoutInfo.IsVerticalText)
				{
                    PaddingMargins margins = (child.Widget.LayoutInfo as CellLayoutInfo).Margins;
					RectangleF cellBounds = child.Bounds;
					cellClip = new RectangleF(cellBounds.X - margins.Bottom, child.Bounds.Y, child.Bounds.Width + margins.Top + margins.Bottom, child.Bounds.Height);
				}
				else
				{
					System.Drawing.RectangleF cellBounds = child.Bounds;
					cellClip = new RectangleF(cellBounds.X - (child.Widget.LayoutInfo as CellLayoutInfo).Margins.Left, child.Bounds.Y, child.Bounds.Width + (child.Widget.LayoutInfo as CellLayoutInfo).Margins.Left + (child.Widget.LayoutInfo as CellLayoutInfo).Margins.Right, child.Bounds.Height);
				}

				bool isVerticalText = (ownerNode as LayoutElement).LayoutInfo.IsVerticalText;

				// The clip is intersected with the enclosing bounds; a zero width or height means
				// nothing would show, so the child is not drawn at all.
				cellClip = ClipRectangleByStack(cellClip, isVerticalText);
                if (cellClip.Width != 0 && cellClip.Height != 0)
                {
                    // The cell clip stays on the stack only while this child and its descendants
                    // draw.
                    BoundsStack.Push(cellClip);
                    Draw(child, resetDrawState);
                   	BoundsStack.Pop();
                }
			}
			else if (child != null && paragraph != null && !paragraph.IsInCell && paragraph.ParagraphFormat.IsFrame && !(ownerNode is Paragraph))
			{
				// Only framed paragraphs outside table cells reach here, and only when the child's
				// owner is not itself a paragraph.
				RectangleF frameBounds = child.Bounds;

				ParagraphFormat format = paragraph.ParagraphFormat;
				ParagraphLayoutInfo layoutInfo = child.Widget.LayoutInfo as ParagraphLayoutInfo;



				if (!frameBounds.IsEmpty)
				{
					// The frame clip is used only when a frame size is set and paragraph layout
					// info exists; otherwise control falls through to the unclipped draw below.
					if (format.FrameHeight != 0f || format.FrameWidth != 0f)
					{
						if (layoutInfo != null)
						{
							RectangleF frame = widget.CalculateFrameBounds(frameBounds, format, layoutInfo);
							RectangleF clip = ClipRectangleByStack(frame, false);
							// After clipping and snapping, a zero width skips the child entirely
							// rather than drawing it unclipped.
							clip = SnapToGrid(clip, clip.Width, 0);

						    if (clip.Width == 0)
						    {
                                continue;
						    }
							BoundsStack.Push(clip);
							Draw(child, resetDrawState);
							BoundsStack.Pop();
							continue;
						}
					}
				}
				Draw(child, resetDrawState);
			}
				#region PAGE NUMBER

			else if (child != null)
			{
				// A text range that needs underlining, and whose c_WMW() differs from the
				// paragraph's last item index, is joined with the following runs so the underline
				// is drawn as one continuous string.
				if (child.Widget is TextRange && (child.Widget as TextRange).OwnerParagraph != null && (child.Widget as TextRange).c_WMW() != (child.Widget as TextRange).OwnerParagraph.Items.Count - 1 && ShouldUnderlineWidget(child))
				{
					int next = i;
					float extraWidth = 0f;

					// next and extraWidth are updated by reference: next ends at the last child
					// consumed by the join, and extraWidth is the width those runs add.
					string text = JoinFollowingTextRuns(widget, child.Widget as TextRange, ref next, ref extraWidth);

					TextRange range = child.Widget as TextRange;
					// The range's text and the child's bounds are swapped in only for this draw
					// and restored afterwards, so the document model and layout keep their values.
					if (text != range.Text)
					{
						// Redraws the layouted string.
						string oldText = range.Text;
						(child.Widget as TextRange).Text = text;

						System.Drawing.RectangleF oldBounds = child.Bounds;
						child.Bounds = new RectangleF(child.Bounds.X, child.Bounds.Y, child.Bounds.Width + extraWidth, child.Bounds.Height);

						Draw(child, resetDrawState);

						child.Bounds = oldBounds;

						(child.Widget as TextRange).Text = oldText;
						// Jumps past the runs already drawn as part of the joined string; the
						// loop's increment then moves to the first child not consumed.
						i = next;
					}
					else
						Draw(child, resetDrawState);
				}
				else
					Draw(child, resetDrawState);
			}
			#endregion
		}

		// Pops the clip that the text box and shape overloads pushed, only after all of their
		// children have been drawn inside it.
		if (widget.Widget is TextBox || widget.Widget is Shape)
			BoundsStack.Pop();

		#endregion
	}

	/// <summary>
	/// Renders the paragraph widget, then either draws the whole paragraph or only its shading.
	/// </summary>
	private void Draw(Paragraph paragraph, LayoutWidget widget)
	{
    	Render(widget);
		
		// The whole paragraph is drawn when its first child widget is the paragraph itself.
		bool drawWhole = widget.ChildWidgets.Count > 0 && widget.ChildWidgets[0].Widget == paragraph;
		if (widget.Widget is ContainerWidget && (widget.Widget as ContainerWidget).RealWidgetContainer is Paragraph)
		{
			Paragraph container = (widget.Widget as ContainerWidget).RealWidgetContainer as Paragraph;
			int count = container.ChildEntities.Count;
            
			// Looks at the item just before the split container's remaining items; e.g. 10
			// entities with 3 remaining gives index 6. If that item is a page or column break
			// outside a cell, the whole paragraph is drawn once, guarded by
			// SplitWidgetContainerDrawn.
			int index = count - 1 - (widget.Widget as ContainerWidget).Count;   
			if (!paragraph.IsInCell && count > (widget.Widget as ContainerWidget).Count && index >= 0 && index < count && container.ChildEntities[index] is Break)
			{
				Node node = container.ChildEntities[index];
				Break breakItem = node as Break;
				if (breakItem.BreakType == BreakType.PageBreak || breakItem.BreakType == BreakType.ColumnBreak)
				{
					if (!paragraph.SplitWidgetContainerDrawn)
					{
						drawWhole = true;
						paragraph.SplitWidgetContainerDrawn = true;
					}
				}
			}

		}

		if (drawWhole)
		{
			RenderParagraph(paragraph, widget);
			return;
		}

		// Otherwise only shading is drawn, and only when the bounds intersect and a texture or
		// back color is set.
		if (HasIntersectingBounds(widget, false))
		{
			ParagraphFormat format = paragraph.ParagraphFormat;
			bool noBackColor = format.BackColor.IsEmpty;

			if (format.TextureStyle != TextureStyle.None || !noBackColor)
				DrawParagraphShading(paragraph, widget);
		}
	}
	
	private void Draw(BlockContentControl control, LayoutWidget widget)
	{
	}
	
	private void Draw(InlineContentControl control, LayoutWidget widget)
	{
	}
	
	private void Draw(FormattedTextWidget text, LayoutWidget widget)
	{
		DrawFormattedText(text, widget);
	}
	
	internal void Draw(Chart chart, LayoutWidget widget)
	{
        // Charts are drawn only when the document has an image converter; without one, nothing is
        // drawn.
        if (chart.Document.ChartToImageConverter != null)
        {
			chart.PrepareImageSource();
			
            DrawChart(chart, widget);
        }
	}
	
	internal void Draw(CheckBox checkBox, LayoutWidget widget)
	{
		DrawCheckBox(checkBox, widget);
	}
	
	internal void Draw(DropDown dropDown, LayoutWidget widget)
	{
		// A drop-down draws its current value in the widget bounds, with no paragraph format
		// passed.
		DrawTextRun(dropDown.DropDownValue, dropDown.CharacterFormat, null, widget.Bounds, widget.Bounds.Width, widget);
	}
	
	/// <summary>
	/// Some field types draw text directly; ref, page-ref and hyperlink fields only record state
	/// (current ref field, bookmark name, hyperlink) for the items that follow, and draw nothing
	/// here.
	/// </summary>
	private void Draw(Field field, LayoutWidget widget)
	{
		switch (field.FieldType)
		{
			case FieldType.FieldNumPages:
				
				CurrentTextRange = field.GetFirstResultRange();
				DrawTextRun(field.FieldResult, CurrentTextRange.CharacterFormat, field.OwnerParagraph.ParagraphFormat, widget.Bounds, widget.Bounds.Width, widget);
				return;
			case FieldType.FieldPage:
				
				CurrentTextRange = field.GetFirstResultRange();
				// The page field draws the text held on the widget's TextTag, whereas the
				// page-count field draws the field result.
				DrawTextRun(widget.TextTag, CurrentTextRange.CharacterFormat, field.OwnerParagraph.ParagraphFormat, widget.Bounds, widget.Bounds.Width, widget);
				return;
			case FieldType.FieldRef:
			case FieldType.FieldPageRef:
				string bookmarkName = null;
				if (field.TryGetBookmarkName(ref bookmarkName))
				{
					set_CurrentRefField(field);
					set_CurrentBookmarkName(bookmarkName);
				}
				return;
			case FieldType.FieldEquation:
				// Linear search for the laid-out equation that belongs to this field; its baseline
				// is moved to the widget position before drawing. When no entry matches, nothing
				// is drawn.
				for (int i = 0; i < EquationFields.Count; i++)
				{
					if (EquationFields[i].EQFieldEntity == field)
					{
						AdjustLineBaseline(EquationFields[i].LayouttedEQField, widget.Bounds.X, widget.Bounds.Y);

						CurrentTextRange = field.GetFirstResultRange();
						DrawEquationFields(EquationFields[i].LayouttedEQField, CurrentTextRange.CharacterFormat);
						return;
					}
				}
				return;
			case FieldType.FieldDocVariable:
				
				// The variable's value is stored on the widget's TextTag and then drawn.
				widget.TextTag = field.Document.Variables[field.FieldValue];
				
				DrawTextRun(widget.TextTag, field.CharacterFormat, field.OwnerParagraph.ParagraphFormat, widget.Bounds, widget.Bounds.Width, widget);
				return;
			case FieldType.FieldHyperlink:
				CurrentHyperlink = new Hyperlink(field);
				return;
			
			case FieldType.FieldFieldEmpty:
				// An empty field draws its pattern only when it has no field end.
				if (field.FieldEnd == null)
				{
					CurrentTextRange = field;
					DrawTextRun(field.FieldPattern, field.GetFieldCharacterFormat(), field.OwnerParagraph.ParagraphFormat, widget.Bounds, widget.Bounds.Width, widget);
				}
				return;
		}

		// Any other field draws its pattern only when its result range is empty.
		if (field != null && field.FieldType != FieldType.FieldHyperlink && field.Range.Count == 0)
		{
			CurrentTextRange = field;
			DrawTextRun(field.FieldPattern, field.GetFieldCharacterFormat(), field.OwnerParagraph.ParagraphFormat, widget.Bounds, widget.Bounds.Width, widget);
		}
	}
	
	internal void Draw(WordOleObject oleObject, LayoutWidget widget)
    {
        if (oleObject != null && oleObject.OlePicture != null)
        {
			DrawPicture(oleObject.OlePicture, widget);
        }
	}
	
	internal void Draw(ComponentPro.Word.Picture picture, LayoutWidget widget)
	{
		DrawPicture(picture, widget);
	}
	
	internal void Draw(Symbol symbol, LayoutWidget widget)
	{
		DrawSymbol(symbol, widget);
	}
	
	private void Draw(Table table, LayoutWidget widget)
	{
		DrawTable(table, widget);
	}
	
	private void Draw(TableCell cell, LayoutWidget widget)
	{
		DrawTableCell(cell, widget);
	}
	
	private void Draw(TableRow row, LayoutWidget widget)
	{
		DrawTableRow(row, widget);
	}
	
	internal void Draw(TextBox textBox, LayoutWidget widget)
	{

	    // The clip is inset by the top and bottom internal margins; e.g. Y 10, height 100, margins
	    // 4 and 6 give Y 14, height 90.
	    RectangleF clip = widget.Bounds;

		clip.Y += textBox.TextBoxFormat.InternalMargin.Top;
        clip.Height -= textBox.TextBoxFormat.InternalMargin.Top + textBox.TextBoxFormat.InternalMargin.Bottom;

		if (textBox.TextBoxFormat.TextDirection != TextDirection.Horizontal)
		{
            // Swaps width and height without a temporary: width 20, height 50 becomes width 70,
            // then height 20, then width 50.
            RectangleF rotated = clip;
			rotated.Width += rotated.Height;
			rotated.Height = rotated.Width - rotated.Height;
			rotated.Width -= rotated.Height;
			clip = rotated;
		}
		
		clip = ClipRectangleByStack(clip, false);

		// Left on the stack on purpose; the recursive Draw pops it after the text box's children.
		BoundsStack.Push(clip);
			
		DrawTextBox(textBox, widget);
	}

	internal void Draw(ComponentPro.Word.TextFormField formField, LayoutWidget widget)
	{

	}

    internal void Draw(FloatingWidget floating, LayoutWidget widget)
    {
     
    }
	internal void Draw(Shape shape, LayoutWidget widget)
	{
		// The shape's clip is pushed here and popped by the recursive Draw after the shape's
		// children; vertical text swaps its width and height first.
		RectangleF clip = ClipRectangleByStack(widget.Bounds, false);

		if ((shape as LayoutElement).LayoutInfo.IsVerticalText)
		{
            RectangleF rotated = clip;
			rotated.Width += rotated.Height;
			rotated.Height = rotated.Width - rotated.Height;
			rotated.Width -= rotated.Height;
			clip = rotated;
		}
			
		BoundsStack.Push(clip);
			
		DrawShape(shape, widget);
	}

    internal void Draw(SplitTextWidget split, LayoutWidget widget)
    {
        // Draws only the split portion of the text, using the original string widget's formatting.
        Draw(split.RealStringWidget, widget, split.SplittedText);
        Render(widget);
    }

    internal void Draw(TextRange range, LayoutWidget widget)
    {
        // Text stored on the widget takes precedence over the range's own text.
        string text = widget.TextTag != null ? widget.TextTag : range.Text;
       
        Draw(range as TextSegmentWidget, widget, text);
    }
    
    public void Draw(TextSegmentWidget segment, LayoutWidget widget, string text)
    {
        DrawTextRange(segment as TextRange, widget, text);
        Render(widget);
    }

    internal void DrawFormattedText(FormattedTextWidget text, LayoutWidget widget)
    {
        float left = widget.Bounds.Left;
        float top = widget.Bounds.Top;
        float height = widget.Bounds.Height;

        // Copies the shared string format so the direction flag changed below does not leak into
        // other draws.
        StringFormat format = new StringFormat(get_StringFormt());

        if (text.CharacterFormat.Bidi)
        {
            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        }
        else
        {
            format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
        }

        string leaderText = string.Empty;

        ParagraphLayoutInfo2 layoutInfo = text.m_layoutInfo as ParagraphLayoutInfo2;
        // Leader text is built only for layout info of this type and non-left alignment; otherwise
        // the leader text is empty and the bounds width is just SubWidth.
        if (layoutInfo != null && text.Alignment != TextAlignment.Left)
        {
            DrawWidgetTabLeader(text, widget, ref leaderText);
        }
        RectangleF bounds = new RectangleF(left, top, MeasureText(leaderText, text.CharacterFormat.Font, format).Width + widget.SubWidth, height);
        DrawTextRun(leaderText, text.CharacterFormat, text.GetOwnerParagraph().ParagraphFormat, bounds, widget.Bounds.Width, widget);
    }
	
	/// <summary>
	/// Walks an equation tree recursively: boxes draw their text, lines draw as 0.5-wide black
	/// strokes, and any other non-null element is recursed into. Right-to-left direction is always
	/// cleared.
	/// </summary>
	private void DrawEquationNodes(LayoutElement2 element, CharacterFormat format, StringAlignment alignment)
	{
		Color color = GetAutomaticTextColor(format);
		CreateBrush(color);
		
		StringFormat stringFormat = new StringFormat(get_StringFormt());
		stringFormat.Alignment = alignment;
		
		stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
		
		for (int i = 0; i < element.ChildEQFileds.Count; i++)
		{
			if (element.ChildEQFileds[i] is BoxElement)
			{
				BoxElement box = element.ChildEQFileds[i] as BoxElement;
				
				Font font = box.Font != null ? box.Font : format.Font;
				// Each box may carry its own font, falling back to the character format's font.
				PdfFont pdfFont = new PdfTrueTypeFont(font, get_EmbedFonts());


				PdfStringFormat pdfFormat = get_PDFGraphics().ConvertStringFormat(stringFormat);
				
				PdfBrush brush = new PdfSolidBrush(color);
				get_PDFGraphics().DrawString(box.Text, pdfFont, brush, box.Bounds, pdfFormat);
			}
			else if (element.ChildEQFileds[i] is EquationLine)
			{
				EquationLine line = element.ChildEQFileds[i] as EquationLine;

				PdfPen pen = new PdfPen(new PdfColor(Color.Black), 0.5f);
				get_PDFGraphics().DrawLine(pen, line.Point1, line.Point2);
			}
			else if (element.ChildEQFileds[i] != null)
			{
				DrawEquationNodes(element.ChildEQFileds[i], format, alignment);
			}
		}
	}


	/// <summary>
	/// drawn is reset first, and lastPoint is shared by both switches, with the end style handled
	/// before the begin style; only Closed and Diamond styles draw anything.
	/// </summary>
	private void DrawArrowheads(Shape shape, PdfPen pen, RectangleF bounds, ref bool drawn, ref PdfPath path, PointF[] points)
	{
		drawn = false;
		PointF lastPoint = new PointF(0, 0);
		switch (shape.LineFormat.EndArrowheadStyle)
		{
			case ArrowheadStyle.Closed:
				DrawPolylineStart(shape, pen, bounds, points, ref lastPoint, ref drawn, ref path);
				break;
			case ArrowheadStyle.Diamond:
				drawLineForShape(shape, pen, bounds, points, ref lastPoint, ref drawn, ref path);
				break;
		}

		switch (shape.LineFormat.BeginArrowheadStyle)
		{
			case ArrowheadStyle.Closed:
				DrawPolylineEnd(shape, pen, bounds, points, ref lastPoint, ref drawn, ref path);
				break;
			case ArrowheadStyle.Diamond:
				DrawOpenShapeStartSegment(shape, pen, bounds, points, ref lastPoint, ref drawn, ref path);
				break;
		}
	}
	
	internal void FillRectangle(Color color, int width, int height)
	{
		// Fills a rectangle anchored at the page origin with the given size.
		System.Drawing.Rectangle rect = new Rectangle(0, 0, width, height);
		PdfSolidBrush brush = CreateSolidBrush(color);
	    get_PDFGraphics().DrawRectangle(brush, rect);
	}

    internal void DrawPageImage(System.Drawing.Image image, PageSetup pageSetup)
    {
        // The image is stretched to the full page size.
        PdfImage pdfImage = LoadPdfImage(image);
        get_PDFGraphics().DrawImage(pdfImage, 0, 0, pageSetup.PageSize.Width, pageSetup.PageSize.Height);
    }

    /// <summary>
    /// Only bar tabs are drawn: a black vertical line at the tab position, from the widget top down
    /// to its bottom plus the paragraph's after-spacing.
    /// </summary>
    private void DrawTabLeaders(Paragraph paragraph, LayoutWidget widget)
    {
        TabCollection tabs = paragraph.ParagraphFormat.Tabs;
        for (int i = 0; i < tabs.Count; i++)
        {
            if (tabs[i].Justification == TabJustification.Bar)
            {
                PointF start = new PointF(tabs[i].Position + widget.Bounds.X, widget.Bounds.Y);
                PointF end = new PointF(tabs[i].Position + widget.Bounds.X, widget.Bounds.Bottom + paragraph.ParagraphFormat.AfterSpacing);
                PdfColor color = new PdfColor(Color.Black);
                PdfPen pen = new PdfPen(color);
                get_PDFGraphics().DrawLine(pen, start, end);
            }
        }
    }


    /// <summary>
    /// Draws the first count widgets in ascending z-order so higher orders paint on top. Only the
    /// first widget for each z-order is kept; later duplicates are neither drawn nor removed. Drawn
    /// widgets are removed from the list, and NestingDepth is reset to 1 at the end.
    /// </summary>
    internal void ResolveOverlaps(WidgetList widgets, LayoutElement element, int count, bool resetDrawState)
    {
        Dictionary<int, LayoutWidget> byZOrder=new Dictionary<int, LayoutWidget>();
        int i;
        for (i = 0; i < count; i++)
        {
        	int zOrder = GetZOrderIndex(widgets[i].Widget);
        
            if (!byZOrder.ContainsKey(zOrder))
            {
                byZOrder.Add(zOrder, widgets[i]);
            }
        }

        List<int> orders = new List<int>(byZOrder.Keys);

        orders.Sort();

        foreach (int order in orders)
        {
            // assigns the character format of shape to parent
            CurrentParagraph = FindWidgetParagraph(byZOrder[order]);
            Draw(byZOrder[order], resetDrawState);
            widgets.Remove(byZOrder[order]);
        }

        byZOrder.Clear();
        orders.Clear();
        NestingDepth = 1;
    }
	
#region Draw Border
	
	private void DrawBorderLine(Border border, PointF start, PointF end)
	{
	    if (border.BorderLineStyle == (BorderStyle)255)
    		return;
    
    		// Draws when the style is not None, or when it is None but HasNoneStyle is false.
    		if (border.BorderLineStyle == BorderStyle.None && !border.HasNoneStyle || border.BorderLineStyle != BorderStyle.None)
    		{
    			PdfPen pen = CreateBorderPen(border, false);
    			get_PDFGraphics().DrawLine(pen, start, end);
			}
	}
	
	private void DrawCellBorderLine(CellLayoutInfo.BorderDescriptor border, PointF start, PointF end)
	{
		// Cell borders use the width computed for rendering, not the declared width.
		PdfPen pen = CreateBorderPen(border.BorderLineStyle, border.RenderingLineWidth, border.BorderColor);
		get_PDFGraphics().DrawLine(pen, start, end);
	}

	/// <summary>
	/// A join is flagged on a side only when that side's border was already drawn, has the same
	/// style, and has an offset equal to the bottom offset. With a bottom border the line is drawn
	/// styled at twice the offset; e.g. bottom 100 and offset 2 gives y 96, while without one a
	/// plain segment is drawn at y 98.
	/// </summary>
	private void DrawBorderJoin(List<Border> drawnBorders, RectangleF bounds, Borders borders, Border border, bool hasBottomBorder, float leftOffset, float bottomOffset, float rightOffset)
	{
		bool joinsLeft = false;
		bool joinsRight = false;
		if (drawnBorders.Contains(borders.Left))
			joinsLeft = border.BorderLineStyle == borders.Left.BorderLineStyle && leftOffset == bottomOffset;
		if (drawnBorders.Contains(borders.Right))
			joinsRight = border.BorderLineStyle == borders.Right.BorderLineStyle && rightOffset == bottomOffset;
		if (hasBottomBorder)
			DrawBorderLineStyled(border, new PointF(bounds.Left - leftOffset, bounds.Bottom - bottomOffset * 2), new PointF(bounds.Right + rightOffset, bounds.Bottom - bottomOffset * 2), joinsLeft, joinsRight);
		else
			DrawBorderSegment(border, new PointF(bounds.Left - leftOffset, bounds.Bottom - bottomOffset), new PointF(bounds.Right + rightOffset, bounds.Bottom - bottomOffset));
	}
#endregion

	#endregion
}
