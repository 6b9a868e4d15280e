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

	internal void Draw(LayoutWidget g, bool @as)
	{
		#region Common Code

		
		Draw(g.Widget, g);

		Node by = g.Widget is ParagraphItem ? g.Widget as Node : g.Widget is SplitTextWidget ? (g.Widget as SplitTextWidget).RealStringWidget as Node : null;
		if (by != null)
		{
			ResolveBookmarkHyperlinks(by, g);
			FinishBookmarkNode(by, g);
		}

		for (int ca = 0, cb = g.ChildWidgets.Count; ca < cb; ca++)
		{

			LayoutWidget cc = g.ChildWidgets[ca];
			Node cd = GetOwnerNode(cc);
			Paragraph ce = FindDirectParagraph(cc);
			TableCell cf = GetTableCell(cc);

			#region overlap shape

			// These shapes are taken out of the normal child pass and collected by z-order so they
			// can be drawn together with the body text they overlap.
			if (ShouldSkipBehindTextWidget(cc))
			{
				// If this is a warp (square, tight or through) shape which is overlapped with other body text, will draw it when draw body text.
				int ch = GetZOrderIndex(cc.Widget);
				// Only the first widget per z-order index is kept; later widgets with the same
				// index are still removed from this list but are not queued.
				if (!get_OverLappedShapeWidgets().ContainsKey(ch))
				{
					get_OverLappedShapeWidgets().Add(ch, cc);
				}

				// Removing the current child shifts later children down, so the index and the
				// cached count are both decremented to keep the next child from being skipped.
				g.ChildWidgets.RemoveAt(ca);

				ca--;
				cb--;
			}
			else if (cc.IsAlreadyRendered(cc.Widget))
			{
				// Widgets already drawn are dropped so they are not drawn twice; their draw state
				// is reset only when the caller passes the flag.
				g.ChildWidgets.RemoveAt(ca);
				if (@as)
				{
					cc.ResetDrawState();
				}

				ca--;
				cb--;
			}
				#endregion
			else if (cd is TableRow)
			{
				Draw(cc, @as);

				RectangleF ci = RectangleF.Empty;
				if (BoundsStack != null && BoundsStack.Count > 0)
				{
					ci = BoundsStack.Peek();
				}
				else
				{
					ci = GetFrameBounds(cc);
				}

				ClipToRectangle(ci);

				if (cf != null)
				{
					DrawCellBorders(cf, cc);
				}

				// The graphics state is saved only when a clip rectangle was found, either from
				// the bounds stack or from the frame.
				if (ci != RectangleF.Empty)
					SaveGraphicsState();
			}
			else if (cf != null && cd is TableCell)
			{
				System.Drawing.RectangleF cj;
				if (cf.m_layoutInfo.IsVerticalText)
				{
                    PaddingMargins ck = (cc.Widget.LayoutInfo as CellLayoutInfo).Margins;
					RectangleF cl = cc.Bounds;
					// Vertical cells grow by their top and bottom margins and shift left by the
					// bottom margin. With X=100, width 50, top 2 and bottom 3, the clip becomes
					// X=97 and width 55.
					cj = new RectangleF(cl.X - ck.Bottom, cc.Bounds.Y, cc.Bounds.Width + ck.Top + ck.Bottom, cc.Bounds.Height);
				}
				else
				{
					System.Drawing.RectangleF cl1 = cc.Bounds;
					// Horizontal cells grow by their left and right margins. With X=100, width 50,
					// left 5 and right 5, the clip becomes X=95 and width 60.
					cj = new RectangleF(cl1.X - (cc.Widget.LayoutInfo as CellLayoutInfo).Margins.Left, cc.Bounds.Y, cc.Bounds.Width + (cc.Widget.LayoutInfo as CellLayoutInfo).Margins.Left + (cc.Widget.LayoutInfo as CellLayoutInfo).Margins.Right, cc.Bounds.Height);
				}

				bool cm = (cd as LayoutElement).LayoutInfo.IsVerticalText;

				cj = ClipRectangleByStack(cj, cm);
                // A zero-size rectangle after clipping means the cell lies outside the current
                // clip, so it is not drawn. Push and pop stay paired around the draw.
                if (cj.Width != 0 && cj.Height != 0)
                {
                    BoundsStack.Push(cj);
                    Draw(cc, @as);
                   	BoundsStack.Pop();
                }
			}
			else if (cc != null && ce != null && !ce.IsInCell && ce.ParagraphFormat.IsFrame && !(cd is Paragraph))
			{
				RectangleF cn = cc.Bounds;

				ParagraphFormat co = ce.ParagraphFormat;
				ParagraphLayoutInfo cr = cc.Widget.LayoutInfo as ParagraphLayoutInfo;



				if (!cn.IsEmpty)
				{
					if (co.FrameHeight != 0f || co.FrameWidth != 0f)
					{
						if (cr != null)
						{
							RectangleF cq = g.CalculateFrameBounds(cn, co, cr);
							RectangleF cp = ClipRectangleByStack(cq, false);
							cp = SnapToGrid(cp, cp.Width, 0);

						    // A frame clipped to zero width is skipped entirely and not drawn
						    // unclipped.
						    if (cp.Width == 0)
						    {
                                continue;
						    }
							BoundsStack.Push(cp);
							Draw(cc, @as);
							BoundsStack.Pop();
							continue;
						}
					}
				}
				// Frames without a size or layout info, or with empty bounds, are drawn without a
				// clip of their own.
				Draw(cc, @as);
			}
				#region PAGE NUMBER

			else if (cc != null)
			{
				// An underlined text range that is not the last item of its paragraph is merged
				// with the following runs, so the whole span is drawn in a single pass.
				if (cc.Widget is TextRange && ((ParagraphItem)(object)(cc.Widget as TextRange)).OwnerParagraph != null && (cc.Widget as TextRange).c_WMW() != ((ParagraphItem)(object)(cc.Widget as TextRange)).OwnerParagraph.Items.Count - 1 && ShouldUnderlineWidget(cc))
				{
					int ci = ca;
					float cj = 0f;

					string cl = JoinFollowingTextRuns(g, cc.Widget as TextRange, ref ci, ref cj);

					TextRange cm = cc.Widget as TextRange;
					if (cl != cm.Text)
					{
						// Redraws the layouted string.
						string cn = cm.Text;
						(cc.Widget as TextRange).Text = cl;

						System.Drawing.RectangleF cp = cc.Bounds;
						cc.Bounds = new RectangleF(cc.Bounds.X, cc.Bounds.Y, cc.Bounds.Width + cj, cc.Bounds.Height);

						Draw(cc, @as);

						cc.Bounds = cp;

						(cc.Widget as TextRange).Text = cn;
						// Moves the loop past the runs that were already drawn as part of the
						// joined text.
						ca = ci;
					}
					else
						Draw(cc, @as);
				}
				else
					Draw(cc, @as);
			}
			#endregion
		}

		// Pops the clip pushed by the TextBox or Shape overload, which is called at the top of
		// this method. This keeps the children of that box inside its bounds.
		if (g.Widget is TextBox || g.Widget is Shape)
			BoundsStack.Pop();

		#endregion
	}

	private void Draw(Paragraph g, LayoutWidget @as)
	{
    	Render(@as);
		
		// The paragraph is fully rendered when its first child is the paragraph itself.
		bool by = @as.ChildWidgets.Count > 0 && @as.ChildWidgets[0].Widget == g;
		if (@as.Widget is ContainerWidget && (@as.Widget as ContainerWidget).RealWidgetContainer is Paragraph)
		{
			Paragraph ca = (@as.Widget as ContainerWidget).RealWidgetContainer as Paragraph;
			int cb = ca.ChildEntities.Count;
            
			// Index of the entity just before the items held by this split container. With 5
			// entities and 2 items, it checks index 2 for a page or column break.
			int cd1 = cb - 1 - (@as.Widget as ContainerWidget).Count;   
			if (!g.IsInCell && cb > (@as.Widget as ContainerWidget).Count && cd1 >= 0 && cd1 < cb && ca.ChildEntities[cd1] is Break)
			{
				Node ce = ca.ChildEntities[cd1];
				Break cf = ce as Break;
				if (cf.BreakType == BreakType.PageBreak || cf.BreakType == BreakType.ColumnBreak)
				{
					// The flag makes a paragraph split by a break render its full content only
					// once.
					if (!g.SplitWidgetContainerDrawn)
					{
						by = true;
						g.SplitWidgetContainerDrawn = true;
					}
				}
			}

		}

		if (by)
		{
			RenderParagraph(g, @as);
			return;
		}

		// Shading is drawn only when there is a texture or a non-empty back color.
		if (HasIntersectingBounds(@as, false))
		{
			ParagraphFormat cg = g.ParagraphFormat;
			bool ch = cg.BackColor.IsEmpty;

			if (cg.TextureStyle != TextureStyle.None || !ch)
				DrawParagraphShading(g, @as);
		}
	}
	
	private void Draw(BlockContentControl g, LayoutWidget @as)
	{
	}
	
	private void Draw(InlineContentControl g, LayoutWidget @as)
	{
	}
	
	private void Draw(FormattedTextWidget g, LayoutWidget @as)
	{
		DrawFormattedText(g, @as);
	}
	
	internal void Draw(Chart g, LayoutWidget @as)
	{
        if (g.Document.ChartToImageConverter != null)
        {
			g.PrepareImageSource();
			
            DrawChart(g, @as);
        }
	}
	
	internal void Draw(CheckBox g, LayoutWidget @as)
	{
		DrawCheckBox(g, @as);
	}
	
	internal void Draw(DropDown g, LayoutWidget @as)
	{
		DrawTextRun(g.DropDownValue, g.CharacterFormat, null, @as.Bounds, @as.Bounds.Width, @as);
	}
	
	private void Draw(Field g, LayoutWidget @as)
	{
		switch (g.FieldType)
		{
			case FieldType.FieldNumPages:
				
				CurrentTextRange = g.GetFirstResultRange();
				DrawTextRun(g.FieldResult, CurrentTextRange.CharacterFormat, g.OwnerParagraph.ParagraphFormat, @as.Bounds, @as.Bounds.Width, @as);
				return;
			case FieldType.FieldPage:
				
				CurrentTextRange = g.GetFirstResultRange();
				DrawTextRun(@as.TextTag, CurrentTextRange.CharacterFormat, g.OwnerParagraph.ParagraphFormat, @as.Bounds, @as.Bounds.Width, @as);
				return;
			case FieldType.FieldRef:
			case FieldType.FieldPageRef:
				string ca = null;
				if (g.TryGetBookmarkName(ref ca))
				{
					set_CurrentRefField(g);
					set_CurrentBookmarkName(ca);
				}
				return;
			case FieldType.FieldEquation:
				// Only the equation whose entity matches is drawn. If nothing matches, nothing is
				// drawn.
				for (int cb = 0; cb < EquationFields.Count; cb++)
				{
					if (EquationFields[cb].EQFieldEntity == g)
					{
						AdjustLineBaseline(EquationFields[cb].LayouttedEQField, @as.Bounds.X, @as.Bounds.Y);

						CurrentTextRange = g.GetFirstResultRange();
						DrawEquationFields(EquationFields[cb].LayouttedEQField, CurrentTextRange.CharacterFormat);
						return;
					}
				}
				return;
			case FieldType.FieldDocVariable:
				
				// The variable value is stored in the widget's text tag, so later reads see the
				// resolved text.
				@as.TextTag = g.Document.Variables[g.FieldValue];
				
				DrawTextRun(@as.TextTag, g.CharacterFormat, g.OwnerParagraph.ParagraphFormat, @as.Bounds, @as.Bounds.Width, @as);
				return;
			case FieldType.FieldHyperlink:
				CurrentHyperlink = new Hyperlink(g);
				return;
			
			case FieldType.FieldFieldEmpty:
				if (g.FieldEnd == null)
				{
					CurrentTextRange = g;
					DrawTextRun(g.FieldPattern, g.c_YZ2(), g.OwnerParagraph.ParagraphFormat, @as.Bounds, @as.Bounds.Width, @as);
				}
				return;
		}

		// Fields not handled above, and with an empty range, show their field code instead.
		if (g != null && g.FieldType != FieldType.FieldHyperlink && g.Range.Count == 0)
		{
			CurrentTextRange = g;
			DrawTextRun(g.FieldPattern, g.c_YZ2(), g.OwnerParagraph.ParagraphFormat, @as.Bounds, @as.Bounds.Width, @as);
		}
	}
	
	internal void Draw(WordOleObject g, LayoutWidget @as)
    {
        if (g != null && g.OlePicture != null)
        {
			DrawPicture(g.OlePicture, @as);
        }
	}
	
	internal void Draw(ComponentPro.Word.Picture g, LayoutWidget @as)
	{
		DrawPicture(g, @as);
	}
	
	internal void Draw(Symbol g, LayoutWidget @as)
	{
		DrawSymbol(g, @as);
	}
	
	private void Draw(Table g, LayoutWidget @as)
	{
		DrawTable(g, @as);
	}
	
	private void Draw(TableCell g, LayoutWidget @as)
	{
		DrawTableCell(g, @as);
	}
	
	private void Draw(TableRow g, LayoutWidget @as)
	{
		DrawTableRow(g, @as);
	}
	
	internal void Draw(TextBox g, LayoutWidget @as)
	{

	    // The internal top and bottom margins are removed before clipping.
	    RectangleF by = @as.Bounds;

		by.Y += g.TextBoxFormat.InternalMargin.Top;
        by.Height -= g.TextBoxFormat.InternalMargin.Top + g.TextBoxFormat.InternalMargin.Bottom;

		if (g.TextBoxFormat.TextDirection != TextDirection.Horizontal)
		{
            // Width and height are swapped without a temporary for rotated text. With W=10 and
            // H=4, the steps give 14, then H=10, then W=4.
            RectangleF ca = by;
			ca.Width += ca.Height;
			ca.Height = ca.Width - ca.Height;
			ca.Width -= ca.Height;
			by = ca;
		}
		
		by = ClipRectangleByStack(by, false);

		// This push is popped by the caller once the children have been drawn.
		BoundsStack.Push(by);
			
		DrawTextBox(g, @as);
	}

	internal void Draw(ComponentPro.Word.TextFormField g, LayoutWidget @as)
	{

	}

    internal void Draw(FloatingWidget g, LayoutWidget @as)
    {
     
    }
	internal void Draw(Shape g, LayoutWidget @as)
	{
		RectangleF by = ClipRectangleByStack(@as.Bounds, false);

		if ((g as LayoutElement).LayoutInfo.IsVerticalText)
		{
            RectangleF ca = by;
			ca.Width += ca.Height;
			ca.Height = ca.Width - ca.Height;
			ca.Width -= ca.Height;
			by = ca;
		}
			
		// As for text boxes, the caller pops this clip after the shape's children.
		BoundsStack.Push(by);
			
		DrawShape(g, @as);
	}

    internal void Draw(SplitTextWidget g, LayoutWidget @as)
    {
        Draw(g.RealStringWidget, @as, g.SplittedText);
        Render(@as);
    }

    internal void Draw(TextRange g, LayoutWidget @as)
    {
        // A text tag set on the widget, such as a page number, takes precedence over the stored
        // text.
        string by = @as.TextTag != null ? @as.TextTag : g.Text;
       
        Draw(g as TextSegmentWidget, @as, by);
    }
    
    public void Draw(TextSegmentWidget g, LayoutWidget @as, string by)
    {
        DrawTextRange(g as TextRange, @as, by);
        Render(@as);
    }

    internal void DrawFormattedText(FormattedTextWidget g, LayoutWidget @as)
    {
        RectangleF cg = @as.Bounds;
        float by = cg.Left;
        RectangleF ch = @as.Bounds;
        float ca = ch.Top;
        RectangleF ci = @as.Bounds;
        float cb = ci.Height;

        StringFormat cc = new StringFormat(get_StringFormt());

        if (g.CharacterFormat.Bidi)
        {
            cc.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        }
        else
        {
            cc.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
        }

        string cd = string.Empty;

        ParagraphLayoutInfo2 ce = g.m_layoutInfo as ParagraphLayoutInfo2;
        if (ce != null && g.Alignment != TextAlignment.Left)
        {
            DrawWidgetTabLeader(g, @as, ref cd);
        }
        // The run width is the measured leader text plus the widget's extra width.
        RectangleF cf = new RectangleF(by, ca, MeasureText(cd, g.CharacterFormat.Font, cc).Width + @as.SubWidth, cb);
        DrawTextRun(cd, g.CharacterFormat, g.GetOwnerParagraph().ParagraphFormat, cf, @as.Bounds.Width, @as);
    }
	
	private void DrawEquationNodes(LayoutElement2 g, CharacterFormat @as, StringAlignment by)
	{
		Color ca = GetAutomaticTextColor(@as);
		CreateBrush(ca);
		
		StringFormat cb = new StringFormat(get_StringFormt());
		cb.Alignment = by;
		
		cb.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
		
		for (int cc = 0; cc < g.ChildEQFileds.Count; cc++)
		{
			if (g.ChildEQFileds[cc] is BoxElement)
			{
				BoxElement cd = g.ChildEQFileds[cc] as BoxElement;
				
				Font ce = cd.Font != null ? cd.Font : @as.Font;
				PdfFont cf = new PdfTrueTypeFont(ce, get_EmbedFonts());


				PdfStringFormat cg = get_PDFGraphics().ConvertStringFormat(cb);
				
				PdfBrush ch = new PdfSolidBrush(ca);
				get_PDFGraphics().DrawString(cd.Text, cf, ch, cd.Bounds, cg);
			}
			else if (g.ChildEQFileds[cc] is EquationLine)
			{
				EquationLine ci = g.ChildEQFileds[cc] as EquationLine;

				PdfPen cj = new PdfPen(new PdfColor(Color.Black), 0.5f);
				get_PDFGraphics().DrawLine(cj, ci.Point1, ci.Point2);
			}
			else if (g.ChildEQFileds[cc] != null)
			{
				// Nested elements are drawn recursively with the same format and alignment.
				DrawEquationNodes(g.ChildEQFileds[cc], @as, by);
			}
		}
	}


	private void DrawArrowheads(Shape g, PdfPen @as, RectangleF by, ref bool ca, ref PdfPath cb, PointF[] cc)
	{
		// The flag is cleared first, and the helpers may set it. End arrowheads are handled before
		// begin arrowheads, and both share the same path and point.
		ca = false;
		PointF cd = new PointF(0, 0);
		switch (g.LineFormat.EndArrowheadStyle)
		{
			case ArrowheadStyle.Closed:
				DrawPolylineStart(g, @as, by, cc, ref cd, ref ca, ref cb);
				break;
			case ArrowheadStyle.Diamond:
				drawLineForShape(g, @as, by, cc, ref cd, ref ca, ref cb);
				break;
		}

		switch (g.LineFormat.BeginArrowheadStyle)
		{
			case ArrowheadStyle.Closed:
				DrawPolylineEnd(g, @as, by, cc, ref cd, ref ca, ref cb);
				break;
			case ArrowheadStyle.Diamond:
				DrawOpenShapeStartSegment(g, @as, by, cc, ref cd, ref ca, ref cb);
				break;
		}
	}
	
	internal void FillRectangle(Color g, int @as, int by)
	{
		System.Drawing.Rectangle rect = new Rectangle(0, 0, @as, by);
		PdfSolidBrush brush = CreateSolidBrush(g);
	    get_PDFGraphics().DrawRectangle(brush, rect);
	}

    internal void DrawPageImage(System.Drawing.Image g, PageSetup @as)
    {
        PdfImage by = LoadPdfImage(g);
        get_PDFGraphics().DrawImage(by, 0, 0, @as.PageSize.Width, @as.PageSize.Height);
    }

    private void DrawTabLeaders(Paragraph g, LayoutWidget @as)
    {
        TabCollection by = g.ParagraphFormat.Tabs;
        for (int ca = 0; ca < by.Count; ca++)
        {
            if (by[ca].Justification == TabJustification.Bar)
            {
                PointF cb = new PointF(by[ca].Position + @as.Bounds.X, @as.Bounds.Y);
                // The bar line extends down through the paragraph's after-spacing.
                PointF cc = new PointF(by[ca].Position + @as.Bounds.X, @as.Bounds.Bottom + g.ParagraphFormat.AfterSpacing);
                PdfColor cd = new PdfColor(Color.Black);
                PdfPen ce = new PdfPen(cd);
                get_PDFGraphics().DrawLine(ce, cb, cc);
            }
        }
    }


    internal void ResolveOverlaps(WidgetList g, LayoutElement @as, int by, bool ca)
    {
        Dictionary<int, LayoutWidget> cb=new Dictionary<int, LayoutWidget>();
        int cc;
        // Only the first given number of widgets are considered. On a duplicate z-order index, the
        // first widget is kept.
        for (cc = 0; cc < by; cc++)
        {
        	int cd = GetZOrderIndex(g[cc].Widget);
        
            if (!cb.ContainsKey(cd))
            {
                cb.Add(cd, g[cc]);
            }
        }

        List<int> ce = new List<int>(cb.Keys);

        // Ascending order draws the lowest z-order first, so higher objects end up on top.
        ce.Sort();

        foreach (int cf in ce)
        {
            // assigns the character format of shape to parent
            CurrentParagraph = FindWidgetParagraph(cb[cf]);
            Draw(cb[cf], ca);
            // Each widget is removed after drawing so the normal pass does not draw it again.
            g.Remove(cb[cf]);
        }

        cb.Clear();
        ce.Clear();
        NestingDepth = 1;
    }
	
#region Draw Border
	
	private void DrawBorderLine(Border g, PointF @as, PointF by)
	{
	    // Borders with style value 255 are never drawn.
	    if (g.BorderLineStyle == (BorderStyle)255)
    		return;
    
    		// A None style is drawn only when the border is not flagged as having a None style.
    		if (g.BorderLineStyle == BorderStyle.None && !g.HasNoneStyle || g.BorderLineStyle != BorderStyle.None)
    		{
    			PdfPen ca = CreateBorderPen(g, false);
    			get_PDFGraphics().DrawLine(ca, @as, by);
			}
	}
	
	private void DrawCellBorderLine(CellLayoutInfo.BorderDescriptor g, PointF @as, PointF by)
	{
		PdfPen ca = CreateBorderPen(g.BorderLineStyle, g.RenderingLineWidth, g.BorderColor);
		get_PDFGraphics().DrawLine(ca, @as, by);
	}

	private void DrawBorderJoin(List<Border> g, RectangleF @as, Borders by, Border ca, bool cb, float cc, float cd, float ce)
	{
		bool cf = false;
		bool cg = false;
		// Joins are applied only where the adjacent border has the same style and the same width.
		if (g.Contains(by.Left))
			cf = ca.BorderLineStyle == by.Left.BorderLineStyle && cc == cd;
		if (g.Contains(by.Right))
			cg = ca.BorderLineStyle == by.Right.BorderLineStyle && ce == cd;
		// When the flag is set, the line sits two widths above the bottom instead of one.
		if (cb)
			DrawBorderLineStyled(ca, new PointF(@as.Left - cc, @as.Bottom - cd * 2), new PointF(@as.Right + ce, @as.Bottom - cd * 2), cf, cg);
		else
			DrawBorderSegment(ca, new PointF(@as.Left - cc, @as.Bottom - cd), new PointF(@as.Right + ce, @as.Bottom - cd));
	}
#endregion

	#endregion
}
