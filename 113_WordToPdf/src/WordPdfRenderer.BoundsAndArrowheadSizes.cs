/*
 * Helpers that turn Word layout results into rectangles, pens, fonts and sizes for PDF drawing.
 * The largest computes the rectangle used for a paragraph's background and border. It starts from
 * the paragraph's layout widget, adjusts it using its siblings' borders, margins and colours, and
 * then refits it to the enclosing section column or table cell. Other helpers size arrowheads by
 * width and length, set dash and compound patterns on a pen, and build run fonts and line heights
 * from character formats. Several helpers read the renderer's current paragraph and text range, so
 * the caller must set those before calling them.
 */
#region ================== Namespace Importing ====================

using System;
using System.Drawing.Imaging;
using ComponentPro.Word;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Graphics;
using System.Drawing.Drawing2D;

using ComponentPro.DocCommon;
using Font = System.Drawing.Font;
using RectangleF = System.Drawing.RectangleF;
using SolidBrush = System.Drawing.SolidBrush;
using TextBody = ComponentPro.Word.Body;

#endregion // Namespace importing

#region ================== Classes ====================

/// <summary>
/// Implements the custom methods and properties.
/// </summary>
internal partial class WordPdfRenderer : RendererBase
{
    #region ================== Private Methods ====================

    /// <summary>
    /// Get the BoundsOfContent for a paragraph, which is equal to the paragraph bounds in IE bounds to draw background and border. This method is used to localize the three special bounds styles.
    /// </summary>
    /// <param name="p_paragraph">the paragraph.</param>
    /// <param name="p_boundsOfParagraph">The layout widget of current paragraph.</param>
    /// <param name="p_getRelativeBounds">Whether to extend the bounds over the following hidden paragraphs.</param>
    /// <param name="p_useRuleForBorder">Whether the widget is one part of its owner widget.</param>
    /// <returns>The bounds of content.</returns>
    private System.Drawing.RectangleF ComputeParagraphBounds(Paragraph p_paragraph, LayoutWidget p_boundsOfParagraph, bool p_getRelativeBounds, bool p_useRuleForBorder)
    {
        #region Get the boundary of the paragraph widget.

        // Start from the widget's own rectangle. Later steps either shift its Y and Height or
        // replace it entirely in the section and table-cell branches.
        System.Drawing.RectangleF boundsOfContent = p_boundsOfParagraph.Bounds;

        // Save the outer bounds info of split row widget.
        bool isTopMostBorder = false;
        // With p_useRuleForBorder, the widget is one fragment of its owner. Its place among the
        // owner's children decides which outer edges it draws. For example, with three children,
        // child 0 is top-most only, child 2 is bottom-most only, and child 1 is neither.
        bool isBottomMostBorder = false;
        if (p_useRuleForBorder && p_boundsOfParagraph.Owner.ChildWidgets.Count > 0)
        {
            LayoutWidget parentWidget = p_boundsOfParagraph.Owner;
            // A lone child is both the first and the last fragment, so it gets both outer edges.
            if (parentWidget.ChildWidgets.Count == 1)
            {
                isTopMostBorder = true;
                isBottomMostBorder = true;
            }
            else if ((object)parentWidget.ChildWidgets[0] == (object)p_boundsOfParagraph)
            {
                isTopMostBorder = true;
            }
            else if ((object)parentWidget.ChildWidgets[parentWidget.ChildWidgets.Count - 1] == (object)p_boundsOfParagraph)
            {
                isBottomMostBorder = true;
            }
            // From here on p_boundsOfParagraph means the owner widget, while boundsOfContent still
            // holds the fragment's own rectangle.
            p_boundsOfParagraph = parentWidget;
        }

        if (p_boundsOfParagraph.Owner != null)
        {
            if (p_getRelativeBounds)
            {
                // Only the last fragment, or an unsplit widget, is stretched over following hidden
                // paragraphs, so a split box grows downward only once.
                if (!p_useRuleForBorder || isBottomMostBorder)
                    ExtendBoundsOverHiddenParagraphs(p_boundsOfParagraph, ref boundsOfContent);
            }
        }

        // Later steps read this without a null check, so the paragraph must carry a
        // ParagraphLayoutInfo.
        ParagraphLayoutInfo paragraphLayoutInfo = ((WidgetBase)p_paragraph).m_layoutInfo as ParagraphLayoutInfo;

        #endregion

        #region Special Case 1: if the first item in the page is with left top border, use the left top border as the boundary.

        if (p_boundsOfParagraph.ChildWidgets.Count > 0)
        {
            System.Drawing.RectangleF widgetBounds = p_boundsOfParagraph.Bounds;
            // Rounding to two decimals ignores differences under about 0.005. A real gap between
            // the widget top and its first child means there is space above the content to absorb.
            if (Math.Round(widgetBounds.Y, 2) != Math.Round(p_boundsOfParagraph.ChildWidgets[0].Bounds.Y, 2))
            {
                if (!p_useRuleForBorder || isTopMostBorder)
                {
                    RectangleF firChildBounds = p_boundsOfParagraph.ChildWidgets[0].Bounds;
                    // The top moves up from the first child by the border space. When the top
                    // border is skipped, the horizontal border's space is used instead, or 0 if
                    // that is skipped too. Example: child Y 100 with top space 4 gives Y 96.
                    boundsOfContent.Y = firChildBounds.Y - (paragraphLayoutInfo.SkipTopBorder ? paragraphLayoutInfo.SkipHorizonatalBorder ? 0 : p_paragraph.ParagraphFormat.Borders.Horizontal.Space : p_paragraph.ParagraphFormat.Borders.Top.Space);
                    RectangleF parentBounds = p_boundsOfParagraph.Bounds;
                    // Recomputing Height keeps the bottom at the widget's bottom. Continuing the
                    // example, a bottom of 150 gives a height of 54.
                    boundsOfContent.Height = parentBounds.Bottom - boundsOfContent.Y;
                }
            }
        }
        #endregion


        #region Special Case 2: If item is in the middle of a page, use the standard boundary.

        // needBorder records that the box was extended into the next paragraph. The background
        // extension further down then does not also apply.
        bool needBorder = false;
        Paragraph borderPara = p_paragraph.NextSibling as Paragraph;
        if (borderPara != null && !p_paragraph.ParagraphFormat.Borders.NoBorder)
        {
            // The left offset passed on is the left margin plus the first-line indent, but only
            // when that indent is negative (hanging). The last item on a page is never extended.
            if (p_paragraph.SharesBorderBox(borderPara, paragraphLayoutInfo.Margins.Left + (paragraphLayoutInfo.FirstLineIndent > 0 ? 0 : paragraphLayoutInfo.FirstLineIndent)) && !p_boundsOfParagraph.IsLastItemInPage)
            {
                if (!p_useRuleForBorder || isBottomMostBorder)
                {
                    // Adding the bottom margin closes the gap between two paragraphs that share
                    // one border box.
                    boundsOfContent.Height += paragraphLayoutInfo.Margins.Bottom;
                    needBorder = true;
                }
            }
        }

        #endregion

        #region Special Case 3: If the first item is with a empty pargraph with the same border and background between two paragraph whose bounds are different.

        // Walk up to the nearest Section, TableCell, TextBox or Footnote. The result picks the
        // final branch, and if none is found, neither final branch runs.
        Node node = p_paragraph.Owner;
        if (!(node is Section))
        {
            while (node != null && !(node is Section) && !(node is TableCell) && !(node is TextBox) && !(node is Footnote))
            {
                node = node.Owner;
            }
        }

        // Only a hanging (negative) first-line indent moves the left edge, so positive indents are
        // clamped to 0.
        float paraIndent = paragraphLayoutInfo.FirstLineIndent;

        if (paraIndent > 0)
            paraIndent = 0;

        // This variable first holds the previous sibling and is reused below for the real next
        // sibling.
        INode nextSibling = p_paragraph.PreviousSibling;
        Paragraph prevousPara = null;
        if (nextSibling is Paragraph)
            prevousPara = nextSibling as Paragraph;

        if (prevousPara != null && !prevousPara.ParagraphFormat.Borders.NoBorder && !prevousPara.SectionEndMark)
        {
            if (!p_useRuleForBorder || isTopMostBorder)
            {
                float n = 0;
                // If this paragraph has no top border but the previous one has a bottom border,
                // the top drops by half that line's width so the background does not cover it. A
                // 1.5 line gives n = 0.75.
                if (p_paragraph.ParagraphFormat.Borders.Top.BorderLineStyle == BorderStyle.None && prevousPara.ParagraphFormat.Borders.Bottom.BorderLineStyle != BorderStyle.None)
                {
                    n = prevousPara.ParagraphFormat.Borders.Bottom.LineWidth / 2f;
                }
                boundsOfContent.Y = boundsOfContent.Y + n;
                // Shrinking the height by the same amount keeps the bottom edge where it was.
                boundsOfContent.Height = boundsOfContent.Height - n;
            }
        }

        // Margins and paddings from the widget's layout info narrow both sides. Without such info,
        // only the hanging indent applies.
        LayoutInfoWithMargins cellLayoutInfo = p_boundsOfParagraph.Widget.LayoutInfo as LayoutInfoWithMargins;
        float addLeftIndent = paraIndent;
        float addRightIndent = 0;
        if (cellLayoutInfo != null)
        {
            addLeftIndent += cellLayoutInfo.Margins.Left + cellLayoutInfo.Paddings.Left;
            addRightIndent = cellLayoutInfo.Margins.Right + cellLayoutInfo.Paddings.Right;
        }

        // This height is used only by the section branch below, where it sets the final
        // rectangle's height.
        float height = boundsOfContent.Height;
        nextSibling = p_paragraph.NextSibling;
        if (nextSibling != null && nextSibling is Paragraph)
        {
            // When the next paragraph has its own background colour, the bottom margin is added so
            // the two backgrounds meet. This is skipped on the last item of a page and when
            // needBorder already extended the box.
            if (!(nextSibling as Paragraph).ParagraphFormat.BackColor.IsEmpty && !p_boundsOfParagraph.IsLastItemInPage && !needBorder)
            {
                if (!p_useRuleForBorder || isBottomMostBorder)
                {
                    height += cellLayoutInfo != null ? cellLayoutInfo.Margins.Bottom : 0;
                }
            }
        }

        #endregion

        #region special case, this will occur in some pages with columns, need to draw background at the left of the left column, should consider margin, padding too

        // Inside a section, the rectangle spans the client width from the background's left edge,
        // minus indents, rather than the widget's own width.
        if (node is Section)
        {
            Section section = node as Section;
            float pageWidth = section.PageSetup.ClientWidth;
            float sectionBgAreaLeft = PageHelper.GetBackgroundLeft(section);

            if (section.Columns.Count > 1)
            {
                // With several columns, the column is found from the owner's X. The width becomes
                // that column's width, and the left edge moves past every earlier column and its
                // spacing. Example: columns of width 200 with spacing 20, index 1, adds 220.
                int IndexOfColumn = FindColumnIndex(section, p_boundsOfParagraph.Owner.Bounds);
                if (IndexOfColumn > -1 && IndexOfColumn < section.Columns.Count)
                {
                    // When there are multi columns, border width should be col bounds width.
                    pageWidth = section.Columns[IndexOfColumn].Width;
                    for (; IndexOfColumn > 0; IndexOfColumn--)
                    {
                        sectionBgAreaLeft += section.Columns[IndexOfColumn - 1].Width + section.Columns[IndexOfColumn - 1].Space;
                    }
                }
            }


            // A framed paragraph uses its frame width, or the widget width when that is 0. The top
            // comes from the first child's content, and the height loses the bottom border width,
            // which is 0 with no border.
            if (p_paragraph.ParagraphFormat.HasFrame)
            {

                System.Drawing.RectangleF firChildrenBounds = GetContentBounds(p_boundsOfParagraph.ChildWidgets[0]);
                float frameWidth = p_paragraph.ParagraphFormat.FrameWidth != 0 ? p_paragraph.ParagraphFormat.FrameWidth : p_boundsOfParagraph.Bounds.Width;

                float space = p_paragraph.ParagraphFormat.HasNoBorder() ? 0 : p_paragraph.ParagraphFormat.Borders.Bottom.GetLineWidth();

                float y = firChildrenBounds.Y;
                boundsOfContent = new System.Drawing.RectangleF(p_boundsOfParagraph.Bounds.X, y, frameWidth, p_boundsOfParagraph.Bounds.Height - space);

            }
            else
            {
                // Y is kept from the earlier steps, while X, Width and Height are rebuilt from the
                // column and indents.
                boundsOfContent = new System.Drawing.RectangleF(sectionBgAreaLeft + addLeftIndent, boundsOfContent.Y, pageWidth - addLeftIndent - addRightIndent, height);
            }
        }

        #endregion

        #region special case, in table cell, need to reset positions to the cell top, because it can be moved to next page, then background will be drawn not correct

        else if (node is TableCell && p_paragraph.IsInCell)
        {
            // In a table cell, the rectangle is clamped to the cell widget found above the
            // paragraph. If none is found, the rectangle stays unchanged.
            TableCell cell = node as TableCell;
            CellLayoutInfo cellRuleInfo = ((WidgetBase)cell).m_layoutInfo as CellLayoutInfo;

            LayoutWidget pageWidget = FindEnclosingTableCellWidget(p_boundsOfParagraph);
            if (pageWidget != null)
            {

                float X = boundsOfContent.X;
                // A left edge at or before the owner's left is moved inside the owner by the
                // cell's left padding.
                if (X <= pageWidget.Owner.Bounds.X)
                {
                    X = pageWidget.Owner.Bounds.X + cellRuleInfo.Paddings.Left;
                }

                float W;
                // The right edge stops at the owner's right if it runs past it. It keeps its own
                // right if that lies past the cell widget. Otherwise it stretches to the cell's
                // right. Example: X 10, content right 80, cell right 100, owner right 120 gives W
                // 90.
                if (boundsOfContent.Right > pageWidget.Owner.Bounds.Right)
                {
                    W = pageWidget.Owner.Bounds.Right - X;
                }
                else if (boundsOfContent.Right > pageWidget.Bounds.Right)
                {
                    W = boundsOfContent.Right - X;
                }
                else
                {
                    W = pageWidget.Bounds.Right - X;
                }

                float Y = boundsOfContent.Y;
                // A rectangle carried over from an earlier page would start above the cell, so its
                // top is clamped to the cell top.
                if (Y < pageWidget.Bounds.Top)
                {
                    Y = pageWidget.Bounds.Top;
                }
                // The original bottom is kept unless it lies below the cell's bottom.
                float H = boundsOfContent.Bottom - Y;
                if (boundsOfContent.Bottom > pageWidget.Bounds.Bottom)
                {
                    H = pageWidget.Bounds.Bottom - Y;
                }

                boundsOfContent = new System.Drawing.RectangleF(X, Y, W, H);
            }
        }

        #endregion

        return boundsOfContent;
    }
    /// <summary>
    /// Each call returns a new disposable System.Drawing brush, which the caller must dispose.
    /// </summary>
    private SolidBrush CreateBrush(System.Drawing.Color p_color)
    {
        return new SolidBrush(p_color);
    }

    /// <summary>
    /// The entry must be a ParagraphItem whose paragraph sits directly in a TableCell. The width is
    /// the cell width minus both sides' padding plus margin, with each side reduced by twice any
    /// positive cell spacing. Example: width 100, paddings 5, margins 0, spacing 2 gives 100 - 1 -
    /// 1 = 98.
    /// </summary>
    private float GetCellContentWidth(Node currentEntry)
    {
        TableCell cell = (currentEntry as ParagraphItem).OwnerParagraph.OwnerTextBody as TableCell;
        float cellSpacing = 0;
        if (cell.OwnerRow.OwnerTable.TableFormat.CellSpacing > 0)
            cellSpacing = cell.OwnerRow.OwnerTable.TableFormat.CellSpacing * 2;

        float cellWidth = cell.Width;
        float leftMarginRightPadding = (((LayoutElement)cell).LayoutInfo as CellLayoutInfo).Paddings.Left + (((LayoutElement)cell).LayoutInfo as CellLayoutInfo).Margins.Left - cellSpacing;
        float rightMarginLeftPadding = (((LayoutElement)cell).LayoutInfo as CellLayoutInfo).Paddings.Right + (((LayoutElement)cell).LayoutInfo as CellLayoutInfo).Margins.Right - cellSpacing;

        return cellWidth - leftMarginRightPadding - rightMarginLeftPadding;
    }

    /// <summary>
    /// Gets the cell widget by child widget.
    /// </summary>
    /// <param name="p_widget">The child widget.</param>
    /// <returns>The cell widget.</returns>
    private TableCell GetTableCell(LayoutWidget p_widget)
    {
        // A container widget counts only when its real container is a TableCell. Any other widget
        // yields null.
        if (p_widget.Widget is TableCell)
        {
            return p_widget.Widget as TableCell;
        }

        if (p_widget.Widget is ContainerWidget)
        {
            ContainerWidget frameWidget = p_widget.Widget as ContainerWidget;
            return frameWidget.RealWidgetContainer as TableCell;
        }

        return null;
    }

    /// <summary>
    /// Returns the width left for content inside the enclosing table cell, clamped at zero; zero
    /// when the item is in no table cell.
    /// </summary>
    internal float GetAvailableWidth(ParagraphItem item)
    {
        // The owning paragraph comes from the direct owner, else from an inline content control's
        // paragraph, else from a text range's base character format owner.
        Paragraph para = (item as ParagraphItem).Owner as Paragraph;
        if (para == null)
        {
            if ((item as ParagraphItem).Owner is InlineContentControl)
            {
                para = item.OwnerParagraph as Paragraph;
            }
            else if (item is TextRange && ((TextRange)item).CharacterFormat.BaseFormat.Owner is Paragraph)
            {
                para = ((((TextRange)item).CharacterFormat.BaseFormat).Owner as Paragraph);
            }
        }
        TextBody textBody = para.OwnerTextBody;
        // Block content controls are climbed through. Any other body that is not a cell returns 0
        // at once.
        while (!(textBody is TableCell) && textBody != null)
        {
            if (textBody.Owner is BlockContentControl)
            {
                textBody = (((textBody.Owner as BlockContentControl)).Owner as TextBody);
            }
            else
            {
                return 0;
            }
        }

        float cellWidth = (((LayoutElement)textBody).LayoutInfo as CellLayoutInfo).CellContentLayoutingBounds.Width;
        ParagraphLayoutInfo layoutInfo = ((LayoutElement)para).LayoutInfo as ParagraphLayoutInfo;
        // The first-line indent and list tab are subtracted only on a first line. Example: 200 -
        // 10 - 10 - (20 + 15) = 145, and a negative result becomes 0.
        cellWidth = cellWidth - layoutInfo.Margins.Left - layoutInfo.Margins.Right - (layoutInfo.IsFirstLine ? layoutInfo.FirstLineIndent + layoutInfo.ListTab : 0);
        if (cellWidth < 0)
        {
            cellWidth = 0;
        }
        return cellWidth;
    }

    /// <summary>
    /// Snaps the left and top of the bounds down to the 0.75 point grid.
    /// </summary>
    internal System.Drawing.RectangleF SnapToGrid(System.Drawing.RectangleF rect, float width, float height)
    {
        // Y starts at rect.Y plus the height argument. The rounded remainder is tested on each
        // axis, and values within 0.02 of the grid are left alone. Because C# remainders keep the
        // sign, negative coordinates are also left unchanged.
        float X = rect.X;
        float Y = rect.Y + height;
        float d;
        if (X % 0.75 != 0 && Math.Round(X % 0.75, 2) > 0.02)
        {
            d = (float)(X - Math.Round(X % 0.75, 2));
            // After removing the rounded remainder, a leftover of 0.03 or more means that rounding
            // missed the grid, so one further step of 0.75 is taken. Example: X 10.0 has remainder
            // 0.25, giving 9.75, which is on the grid.
            if (d % 0.75 < 0.03)
            {
                X = (float)Math.Round(X - Math.Round(X % 0.75, 2), 2);
            }
            else
            {
                X = (float)Math.Round(X - Math.Round(X % 0.75, 2) - 0.75, 2);
            }
        }
        float d1;
        if (Y % 0.75 != 0 && Math.Round(Y % 0.75, 2) > 0.02)
        {
            d1 = (float)(Y - Math.Round(Y % 0.75, 2));
            if (d1 % 0.75 < 0.03)
            {
                Y = (float)Math.Round(Y - Math.Round(Y % 0.75, 2), 2);
            }
            else
            {
                Y = (float)Math.Round(Y - Math.Round(Y % 0.75, 2) - 0.75, 2);
            }
        }
        // The right edge ends at rect.X + width, and the bottom stays at rect.Bottom, however far
        // X and Y moved.
        width += rect.X - X;
        float h = rect.Height + rect.Y - Y;
        return new System.Drawing.RectangleF(X, Y, width, h);
    }

    /// <summary>
    /// Gets the frame bounds of a table whose first cell starts with a framed paragraph.
    /// </summary>
    /// <param name="cellWidget">The cell widget.</param>
    /// <returns>The frame bounds, or an empty rectangle.</returns>
    private System.Drawing.RectangleF GetFrameBounds(LayoutWidget cellWidget)
    {
        // Only the first cell of a row qualifies, and only when its first child is a framed
        // paragraph with a positive frame width or height.
        if (cellWidget.Widget is TableCell && ((TableCell)cellWidget.Widget).GetCellIndex() == 0)
        {
            Paragraph paragraph = ((TableCell)cellWidget.Widget).ChildEntities.Count > 0 ? ((TableCell)cellWidget.Widget).ChildEntities[0] as Paragraph : null;
            if (paragraph != null && paragraph.ParagraphFormat.IsFrame)
            {
                if (paragraph.ParagraphFormat.FrameWidth > 0 || paragraph.ParagraphFormat.FrameHeight > 0)
                {
                    // The frame height is scaled by 20 into a 16-bit value. Its top bit selects
                    // the exact case, which sets the height to 0 and falls back to the cell
                    // height. The low 15 bits are divided by 20 in integer arithmetic, so 50.5
                    // becomes 1010 / 20 = 50.
                    ushort high = (ushort)(paragraph.ParagraphFormat.FrameHeight * 20);
                    bool exact = (high & 0x8000) != 0;
                    float frgw = paragraph.ParagraphFormat.FrameWidth;
                    float frgh = exact ? 0 : (high & 0x7FFF) / 20;

                    if (frgw <= 0)
                        frgw = cellWidget.Bounds.Width;
                    if (frgh <= 0)
                        frgh = cellWidget.Bounds.Height;

                    // The position comes from the widget two owner levels up, not from the cell
                    // itself.
                    float x = cellWidget.Owner.Owner.Bounds.X;
                    float y = cellWidget.Owner.Owner.Bounds.Y;

                    return new System.Drawing.RectangleF(FloorToFloat(x), FloorToFloat(y), FloorToFloat(frgw), FloorToFloat(frgh));
                }
            }
        }
        return System.Drawing.RectangleF.Empty;
    }
    /// <summary>
    /// Returns a downward offset that centres content in the rectangle. It is 0 when there is no
    /// current paragraph or the conditions fail.
    /// </summary>
    private float GetVerticalOffset(System.Drawing.RectangleF rectangle, bool isPattern)
    {
        float d = 0;
        float w = 0;
        LineSpacingRule mode = LineSpacingRule.Multiple;
        if (CurrentParagraph != null)
        {
            w = Math.Abs(CurrentParagraph.ParagraphFormat.LineSpacing);
            mode = CurrentParagraph.ParagraphFormat.LineSpacingRule;
        }

        if (CurrentParagraph != null)
        {
            // Because && binds tighter than ||, Exactly spacing always qualifies and ignores
            // isPattern. Multiple qualifies only when height * (w / 12) is under 12 and isPattern
            // is false.
            if (mode == LineSpacingRule.Exactly || (rectangle.Height * (w / 12f) < 12) && mode == LineSpacingRule.Multiple && !isPattern)
            {
                if (w < rectangle.Height)
                {
                    float y = (((LayoutElement)CurrentParagraph).LayoutInfo as ParagraphLayoutInfo).Margins.Top;
                    if (rectangle.Height * (w / 12f) < 12 && mode == LineSpacingRule.Multiple)
                    {
                        w = rectangle.Height * (w / 12f);
                    }
                    if (y + w < rectangle.Height)
                    {
                        // Example with Exactly: height 20, w 12, top margin 2 gives d = (20 - 12 -
                        // 2) / 2 = 3. No offset is applied when w plus the margin fills the
                        // height.
                        d = (rectangle.Height - w - y) / 2;
                    }
                }
            }
        }

        return d;
    }

    /// <summary>
    /// The sizing helpers set the length, the angle (a fixed value, for example 37) and the offset
    /// (scaled by the factor).
    /// </summary>
    private void GetArrowheadDimensions(Shape shape, float factor, ref float length, ref float angle, ref float offset, bool isBegin)
    {

        
        // The width is read from the end, unless isBegin is set. GetArrowheadLength receives the
        // same flag, so both values describe one end.
        ArrowheadWidth endArrow = shape.LineFormat.EndArrowheadWidth;
        if (isBegin)
        {
            endArrow = shape.LineFormat.BeginArrowheadWidth;
        }
        // Any width other than Narrow, Medium or Wide leaves the length, angle and offset as the caller
        // passed them.
        switch (endArrow)
        {
            case ArrowheadWidth.Narrow:
                ArrowheadLength narrowLength = GetArrowheadLength(shape, isBegin);
                GetSmallArrowheadSizes(narrowLength, factor, ref length, ref angle, ref offset);
                break;
            case ArrowheadWidth.Medium:
                ArrowheadLength mediumLength = GetArrowheadLength(shape, isBegin);
                GetMediumArrowheadSizes(mediumLength, factor, ref length, ref angle, ref offset);
                break;
            case ArrowheadWidth.Wide:
                ArrowheadLength wideLength = GetArrowheadLength(shape, isBegin);
                GetLargeArrowheadSizes(wideLength, factor, ref length, ref angle, ref offset);
                break;
        }
    }

    /// <summary>
    /// For factors up to 1, the length is a fixed minimum; above 1 it scales with the factor. Only the
    /// long variant rounds the length to a whole number.
    /// </summary>
    private void GetMediumArrowheadSizes(ArrowheadLength arrowLength, float factor, ref float length, ref float angle, ref float offset)
    {
        // The offset always scales with the factor, even when the length is fixed. Example: factor
        // 0.5 with Short gives length 3.5 and offset 0.415. Factor 2 with Long gives length
        // Math.Round(5.74) = 6, angle 16.65 and offset 3.5. An unlisted length leaves all three
        // refs as passed.
        switch (arrowLength)
        {
            case ArrowheadLength.Short:
                if (factor <= 1)
                {
                    length = 3.5f;
                }
                else
                    length = factor * 0.845f;
                angle = 37;
                offset = factor * 0.83f;
                break;
            case ArrowheadLength.Medium:
                if (factor <= 1)
                {
                    length = 5;
                }
                else
                    length = factor * 1.50f;
                angle = 26.50f;
                offset = factor * 1.15f;
                break;
            case ArrowheadLength.Long:
                if (factor <= 1)
                {
                    length = 8;
                }
                else
                    length = (float)Math.Round(factor * 2.87f);
                angle = 16.65f;
                offset = factor * 1.75f;
                break;
        }

    }

    /// <summary>
    /// Same scheme as the medium sizes: a fixed length for factors up to 1, and rounding only for the
    /// medium and long lengths.
    /// </summary>
    private void GetSmallArrowheadSizes(ArrowheadLength arrowLength, float factor, ref float length, ref float angle, ref float offset)
    {
        // Example: factor 3 gives a Medium length of Math.Round(2.91) = 3 with offset 4.77, and a
        // Long length of Math.Round(6.15) = 6 with offset 7.56.
        switch (arrowLength)
        {
            case ArrowheadLength.Short:
                if (factor <= 1)
                {
                    length = 2.7f;
                }
                else
                    length = factor * 0.37f;
                angle = 26;
                offset = factor * 1.15f;
                break;
            case ArrowheadLength.Medium:
                if (factor <= 1)
                {
                    length = 4.2f;
                }
                else
                    length = (float)Math.Round(factor * 0.97f);
                angle = 18.50f;
                offset = factor * 1.59f;
                break;
            case ArrowheadLength.Long:
                if (factor <= 1)
                {
                    length = 9f;
                }
                else
                    length = (float)Math.Round(factor * 2.05f);
                angle = 11.30f;
                offset = factor * 2.52f;
                break;
        }
    }

    /// <summary>
    /// Same scheme for wide arrowheads; only the long variant rounds the length.
    /// </summary>
    private void GetLargeArrowheadSizes(ArrowheadLength arrowLength, float factor, ref float length, ref float angle, ref float offset)
    {
        // Example: factor 2 gives a Short length of 2.72 and offset 1.3, and a Long length of
        // Math.Round(7.56) = 8.
        switch (arrowLength)
        {
            case ArrowheadLength.Short:
                if (factor <= 1)
                {
                    length = 4.5f;
                }
                else
                    length = factor * 1.36f;
                angle = 51.50f;
                offset = factor * 0.65f;
                break;
            case ArrowheadLength.Medium:
                if (factor <= 1)
                {
                    length = 6.2f;
                }
                else
                    length = factor * 2.24f;
                angle = 39.7f;
                offset = factor * 0.78f;
                break;
            case ArrowheadLength.Long:
                if (factor <= 1)
                {
                    length = 9.45f;
                }
                else
                    length = (float)Math.Round(factor * 3.78f);
                angle = 26.55f;
                offset = factor * 1.13f;
                break;
        }
    }

    /// <summary>
    /// The key 0x01c0 equals 448, the same property that is then read. A missing option table or
    /// key gives black.
    /// </summary>
    private System.Drawing.Color GetShapeLineColor(InlineShapeObject shape)
    {
        if (shape.c_J0W.Options != null && shape.c_J0W.Options.c_SMG.ContainsKey(0x01c0))
        {
            var value = shape.c_J0W.Options.c_R6W(448);
            return WordColor.ConvertRGBToColor(value);
        }
        return System.Drawing.Color.Black;
    }

    /// <summary>
    /// Opacity is in percent, and 100 returns origin unchanged. Otherwise there are four formulas.
    /// Both flags give 255 * (1 - o). reverseGreen alone gives destiny * (1 - o). reverseAll alone
    /// gives origin * o. Neither flag gives a blend: destiny + round(origin * o) - round(destiny *
    /// o). Example: origin 200, destiny 100, opacity 40 gives 100 + 80 - 40 = 140.
    /// </summary>
    private int ComputeTintedChannel(int origin, int destiny, float opacity, bool reverseGreen, bool reverseAll)
    {
        int value;
        if (opacity == 100)
            value = origin;
        else
        {
            if (reverseGreen)
            {
                if (reverseAll)
                    value = (int)Math.Round(255 * (1 - opacity / 100));
                else
                    value = (int)Math.Round(destiny * (1 - opacity / 100));
            }
            else
            {
                if (reverseAll)
                    value = (int)Math.Round(origin * (opacity / 100));
                else
                    value = (destiny + (int)Math.Round(origin * (opacity / 100)) - (int)Math.Round(destiny * (opacity / 100)));
            }
        }
        return value;
    }

    /// <summary>
    /// Column ends are added up from the renderer's Scale value. An X in the spacing after a column
    /// counts toward the next column, and an X past every column returns 0. Example with start S,
    /// width 200, spacing 20: X = S + 250 gives index 1.
    /// </summary>
    internal int FindColumnIndex(Section section, System.Drawing.RectangleF boundsOfContainer)
    {
        int previousIndextIndex = 0;
        float leftBound = Scale;
        for (int i = 0; i < section.Columns.Count; i++)
        {
            leftBound += section.Columns[i].Width;
            if (boundsOfContainer.X < leftBound)
            {
                previousIndextIndex = i;
                break;
            }
            else
                leftBound += section.Columns[i].Space;
        }
        return previousIndextIndex;
    }

    /// <summary>
    /// Returns the section's client width minus the paragraph's right margin, or 0 if no Section is
    /// found above it. The paragraph must carry a ParagraphLayoutInfo.
    /// </summary>
    private float GetRightContentLimit(Paragraph paragraph)
    {
        Node node = paragraph;
        float width = 0;
        for (; !(node is Section) && node != null; node = node.Owner)
        {
        }

        if (node is Section)
        {
            width = (node as Section).PageSetup.ClientWidth - (((WidgetBase)paragraph).m_layoutInfo as ParagraphLayoutInfo).Margins.Right;
        }
        return width;
    }

    #endregion //Method
    /// <summary>
    /// Follows the base-format chain to the first format that defines at least one tab stop. It
    /// returns null when none does or when a base is not a ParagraphFormat.
    /// </summary>
    internal ParagraphFormat GetEffectiveTabFormat(Paragraph paragraph)
    {
        ParagraphFormat format = paragraph.ParagraphFormat;
        while (format != null && format.Tabs.Count <= 0)
        {
            format = (format.BaseFormat as ParagraphFormat);
        }

        return format;
    }
    /// <summary>
    /// ApplyDashStyle changes and returns the same pen, so the dash is set first and the compound
    /// pattern is added to that same object. The two properties are read by the ids shown and cast
    /// through int. Each array runs from 0 to 1 in ascending steps, and styles not listed keep the
    /// pen's existing array.
    /// </summary>
    private ComponentPro.Pdf.Graphics.PdfPen ApplyCompoundStyle(ComponentPro.Word.InlineShapeObject shape,
        ComponentPro.Pdf.Graphics.PdfPen pen)
    {
        ComponentPro.Pdf.Graphics.PdfPen textPen = pen;
        ComponentPro.Word.LineDashing lstyle = (ComponentPro.Word.LineDashing)(int)shape.c_J0W.GetPropertyValue(462);
        ComponentPro.Word.TextBoxLineStyle tlstyle = (ComponentPro.Word.TextBoxLineStyle)(int)shape.c_J0W.GetPropertyValue(461);
        textPen = ApplyDashStyle(lstyle, pen);

        switch (tlstyle)
        {
            case ComponentPro.Word.TextBoxLineStyle.Double:
                textPen.CompoundArray = new float[] { 0.0f, 1.0f / 3.0f, 2.0f / 3.0f, 1.0f };
                break;
            case ComponentPro.Word.TextBoxLineStyle.ThickThin:
                textPen.CompoundArray = new float[] { 0.0f, 0.60f, 0.73333f, 1.0f };
                break;
            case ComponentPro.Word.TextBoxLineStyle.ThinThick:
                textPen.CompoundArray = new float[] { 0.0f, 0.16666f, 0.3f, 1.0f };
                break;
            case ComponentPro.Word.TextBoxLineStyle.Triple:
                textPen.CompoundArray = new float[] { 0.0f, (float)1 / 6, (float)1 / 3, (float)2 / 3, (float)5 / 6, 1.0f };
                break;
        }

        return textPen;
    }
    /// <summary>
    /// DashStyle is first set to Custom. Cases that only assign a DashPattern stay Custom, while
    /// the others replace it with a built-in style. An unlisted value leaves Custom with whatever
    /// pattern the pen already had.
    /// </summary>
    private ComponentPro.Pdf.Graphics.PdfPen ApplyDashStyle(ComponentPro.Word.LineDashing lstyle,
        ComponentPro.Pdf.Graphics.PdfPen pen)
    {
        pen.DashStyle = ComponentPro.Pdf.Graphics.PdfDashStyle.Custom;
        switch (lstyle)
        {
            case ComponentPro.Word.LineDashing.Solid:
                pen.DashStyle = ComponentPro.Pdf.Graphics.PdfDashStyle.Solid;
                break;
            case ComponentPro.Word.LineDashing.Dash:
                pen.DashPattern = new float[] { 3, 0.5f };
                break;
            case ComponentPro.Word.LineDashing.Dot:
                pen.DashStyle = ComponentPro.Pdf.Graphics.PdfDashStyle.Dot;
                break;
            case ComponentPro.Word.LineDashing.DashGEL:
                pen.DashStyle = ComponentPro.Pdf.Graphics.PdfDashStyle.Dash;
                break;
            case ComponentPro.Word.LineDashing.LongDashGEL:
                pen.DashPattern = new float[] { 8, 2 };
                break;
            case ComponentPro.Word.LineDashing.DashDotGEL:
                pen.DashStyle = ComponentPro.Pdf.Graphics.PdfDashStyle.DashDot;
                break;
            case ComponentPro.Word.LineDashing.LongDashDotGEL:
                pen.DashPattern = new float[] { 8, 2, 1, 2 };
                break;
            case ComponentPro.Word.LineDashing.LongDashDotDotGEL:
                pen.DashPattern = new float[] { 8, 2, 1, 2, 1, 2 };
                break;
        }

        return pen;
    }
    /// <summary>
    /// Returns the same instance unless property 72 is set and the non-Far-East name differs from
    /// FontName. Only then is a new Font built with the same size and style.
    /// </summary>
    internal Font CreateNonFarEastFont(Font font, ComponentPro.Word.CharacterFormat cf)
    {
        if (cf.IsSet(72))
        {
            string s = cf.FontName;
            if (cf.FontNameNonFarEast != s)
            {
                font = new Font(cf.FontNameNonFarEast, font.Size, font.Style);
            }
        }
        return font;
    }
    /// <summary>
    /// Polar to Cartesian around (offsetX, offsetY), with the angle in radians. Example: angle 0
    /// and radius 5 around (10, 10) give (15, 10).
    /// </summary>
    private void ComputeOffsetPoint(double rotationAngle, float burstRadius, float offsetX, float offsetY, ref float curPointX, ref float curPointY)
    {
        curPointX = (float)(offsetX + burstRadius * Math.Cos(rotationAngle));
        curPointY = (float)(offsetY + burstRadius * Math.Sin(rotationAngle));
    }
    /// <summary>
    /// With flag set, the angle is turned by 180 degrees and the point is anchored at
    /// burstRadiusPoints[1]. Otherwise it is anchored at index 0. The distance used is
    /// rotationAngle minus burstRadius.
    /// </summary>
    private void ComputeArrowEndPoint(bool flag, double angle, double rotationAngle,
        float burstRadius, System.Drawing.PointF[] burstRadiusPoints,
        ref float rotatedPointX, ref float rotatedPointY)
    {
        if (flag)
        {
            angle = angle - 180;
            ComputeOffsetPoint(DegreesToRadians(angle),
                (float)rotationAngle - burstRadius,
                burstRadiusPoints[1].X, burstRadiusPoints[1].Y,
                ref rotatedPointX, ref rotatedPointY);
        }
        else
        {
            ComputeOffsetPoint(DegreesToRadians(angle),
                (float)rotationAngle - burstRadius,
                burstRadiusPoints[0].X, burstRadiusPoints[0].Y,
                ref rotatedPointX, ref rotatedPointY);
        }
    }
    /// <summary>
    /// Works in the family's design units. The excess of ascent plus descent over the em height is
    /// split between them, with any odd unit going to descent. A gap of 0.3 * (ascent + descent)
    /// minus that excess, floored at 0, is added. The result is scaled to the font's Size unit.
    /// Example: em 2048, ascent 1854, descent 434, size 12 gives gap 446 and yPos 2974, about
    /// 17.43. With the flag set, descent and gap are dropped, leaving 1974, about 11.57.
    /// </summary>
    internal float GetLineHeight(System.Drawing.Font wordFont, bool WPSGetLassTabStop)
    {
        float emHei = wordFont.FontFamily.GetEmHeight(wordFont.Style);
        float fontSize = wordFont.Size;
        float pixelSize = fontSize / emHei;
        float ascent = wordFont.FontFamily.GetCellAscent(wordFont.Style);
        float descent = wordFont.FontFamily.GetCellDescent(wordFont.Style);
        float yPos = wordFont.FontFamily.GetLineSpacing(wordFont.Style);

        int d = (int)(ascent + descent - emHei);
        int half_d = d / 2;
        int re_half_d = d - half_d;
        int wps_margin = (int)(0.3 * (ascent + descent));
        wps_margin = wps_margin - d;
        d = wps_margin > 0 ? wps_margin : 0;

        ascent = (int)(ascent + half_d);
        descent = (int)(descent + re_half_d);
        yPos = (int)(ascent + descent + d);

        float redundant_t = yPos - (ascent + descent);
        if (WPSGetLassTabStop)
            yPos -= descent + redundant_t;
        return pixelSize * (int)yPos;
    }
    /// <summary>
    /// The style starts from the format. Runs in a character style named hyperlink, compared
    /// case-insensitively, get an underline unless the current text range is a table-of-contents
    /// entry or key 7 is set.
    /// </summary>
    internal Font CreateRunFont(ComponentPro.Word.CharacterFormat cf, string character)
    {
        Font wordFont = null;
        string fontFamilyName = cf.FontName;
        float fontSize = cf.FontSize;
        System.Drawing.FontStyle fontStyle = GetFontStyle(cf);

        if (cf.CharStyleName != null && cf.CharStyleName.ToLower().Equals("hyperlink"))
        {
            if (CurrentTextRange == null || !IsTableOfContentsEntry(CurrentTextRange))
            {
                if (!cf.HasKey(7))
                    fontStyle = fontStyle | System.Drawing.FontStyle.Underline;
            }
        }

        // For numbered-list characters, the list level's underline setting decides the underline,
        // adding or removing it whatever the run format says.
        if (get_IsListCharacter() && (CurrentParagraph != null) &&
            (CurrentParagraph.ListFormat.ListType == ComponentPro.Word.ListType.Numbered)
            && (CurrentParagraph.ListFormat.CurrentListLevel != null))
        {
            if (CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.Font.Underline == true)
            {
                if ((fontStyle & System.Drawing.FontStyle.Underline) == 0)
                {
                    fontStyle = fontStyle | System.Drawing.FontStyle.Underline;
                }
            }
            else
            {
                if ((fontStyle & System.Drawing.FontStyle.Underline) != 0)
                {
                    fontStyle = fontStyle & ~System.Drawing.FontStyle.Underline;
                }
            }
        }
        if (cf.IsSet(72) && ContainsEastAsianChars(character))
        {
            fontFamilyName = cf.FontName;
        }

        // Name checks are exact and case-sensitive, so only this spelling is mapped back to the
        // plain family.
        if (fontFamilyName == "Times New Roman Bold")
        {
            fontFamilyName = "Times New Roman";
        }

        // System.Drawing.Font rejects a zero size, so a size of 0 is raised to 0.5.
        if (fontSize == 0)
        {
            fontSize = 0.5f;
        }

        // This family goes through the document's substitution table, with Arial as the fallback.
        // Every other name is created directly and then passed to ApplySubstitutedFont.
        if (fontFamilyName == "ArialUnicodeMS")
        {
            if (cf.Document.FontSubstitutionTable.ContainsKey(fontFamilyName))
            {
                wordFont = CreateFontSafe(cf.Document.FontSubstitutionTable[fontFamilyName], fontSize, fontStyle);
            }
            else
            {
                wordFont = CreateFontSafe("Arial", fontSize, fontStyle);
            }
        }
        else
        {
            wordFont = CreateFontSafe(fontFamilyName, fontSize, fontStyle);
            ApplySubstitutedFont(cf, fontFamilyName, ref wordFont);
        }

        // Right-to-left runs replace the font built above with the one GetBidiFont returns.
        if (cf.Bidi)
        {
            wordFont = GetBidiFont(cf, wordFont, fontSize, fontStyle);
        }

        return wordFont;
    }
}


#endregion
