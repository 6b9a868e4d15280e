/*
 * Holds drawing helpers that turn laid-out Word content into PDF output: graphics state and
 * transforms for rotated or vertical text, clip rectangles, shifting equation layout trees,
 * placing floating pictures, finding where a text line breaks, and building tab-leader text. Most
 * methods read or change the shared PDF graphics object from get_PDFGraphics(), so the transform
 * and clip each one sets stays in force for later drawing. ClipRectangleByStack reads the top of
 * BoundsStack and creates the stack if needed. ApplyRotatedTransform replaces the whole transform,
 * while ApplyVerticalTextTransform adds a translate and a rotate to the current one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ComponentPro.Word;
using Borders = ComponentPro.Word.BorderCollection;
using ShapeHorizontalAlignment = ComponentPro.Word.WordHorizontalAlignment;
using ShapeVerticalAlignment = ComponentPro.Word.WordVerticalAlignment;

internal partial class WordPdfRenderer : RendererBase
{
    /// <summary>
    /// Saves the PDF graphics state, so a later RestoreGraphicsState call can return to the
    /// transform and clip in force at this point.
    /// </summary>
    private void SaveGraphicsState()
    {
        get_PDFGraphics().SaveGraphicsState();
    }

    private void RestoreGraphicsState()
    {
        get_PDFGraphics().RestoreGraphicsState();
    }

    /// <summary>
    /// Reverses the string in place through the ref parameter by appending characters from last to
    /// first, so "abc" becomes "cba"; an empty string stays empty.
    /// </summary>
    private void ReverseString(ref string inputString)
    {
        char[] chars = inputString.ToCharArray();
        string outputString = string.Empty;

        for (int i = chars.Length - 1; i > -1; i--)
        {
            outputString += chars[i];
        }
        inputString = outputString;
    }

    private void ApplyRotatedTransform(ref RectangleF rect, ref RectangleF clipRect, float horizontalScale, PointF translatePoint, float rotateAngle)
    {
        // The scale arrives as a percentage, so 100 means no horizontal stretch and 50 means half
        // width.
        horizontalScale /= 100f;
        // A zero scale is treated as 100 percent, which also keeps the divisions below from
        // dividing by zero.
        if (horizontalScale == 0) horizontalScale = 1;

        Matrix matrix = new Matrix();
        // Rotate and Scale use the default prepend order, so points are scaled first and then
        // rotated; the translation is appended and so is applied last.
        matrix.Rotate(rotateAngle);
        matrix.Scale(horizontalScale, 1);
        matrix.Translate(translatePoint.X, translatePoint.Y, MatrixOrder.Append);
        // Assigning Transform replaces whatever transform was in force rather than combining with
        // it.
        get_PDFGraphics().Transform = matrix;

        // X and Width are divided by the scale so the matrix's horizontal scale brings them back
        // to their laid-out place; with a scale of 50, X 100 and Width 40 become 200 and 80, and
        // scaling by 0.5 gives 100 and 40 again.
        rect = new RectangleF(rect.X / horizontalScale, rect.Y, rect.Width / horizontalScale, rect.Height);
        clipRect = new RectangleF(clipRect.X / horizontalScale, clipRect.Y, clipRect.Width / horizontalScale, clipRect.Height);
    }

    private Image RenderScaledImage(Image image, float maxWidth, float maxHeight)
    {
        // An image that already fits inside both limits is returned unchanged and nothing is
        // drawn.
        if (image.Width <= maxWidth && image.Height <= maxHeight)
            return image;
        int x = 0;
        int y = 0;
        // The limits are truncated to whole pixels and raised to at least 1, since a bitmap needs
        // a positive size; a maxWidth of 0.4 gives a width of 1.
        int newWidth = (int)maxWidth;
        int newHeight = (int)maxHeight;
        if (newWidth <= 0)
            newWidth = 1;

        if (newHeight <= 0)
            newHeight = 1;

        Bitmap bitmap = new Bitmap(newWidth, newHeight);
        // The new bitmap takes the source image's DPI before it is converted to a PDF image and
        // drawn at the origin with the new size.
        bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
        ComponentPro.Pdf.Graphics.PdfImage pdfImage = LoadPdfImage(bitmap);
        get_PDFGraphics().DrawImage(pdfImage, new Rectangle(x, y, newWidth, newHeight));
        return bitmap;
    }

    private void ClipToRectangle(RectangleF clipBound)
    {
        // An empty rectangle leaves the current clip alone; any other rectangle replaces the
        // existing clip rather than intersecting with it.
        if (clipBound != RectangleF.Empty)
            get_PDFGraphics().SetClip(SnapToGrid(clipBound, clipBound.Width, 0f), System.Drawing.Drawing2D.CombineMode.Replace);
    }

    /// <summary>
    /// Moves a layout element and its descendants by the same offset, recursing through
    /// ChildEQFileds; a null element is ignored.
    /// </summary>
    internal void OffsetLayout(LayoutElement2 widget, float xvalue, float yvalue)
    {
        // A BoxElement moves only its own bounds; its children are not visited here.
        if (widget is BoxElement)
        {
            RectangleF innerbounds = widget.Bounds;
            widget.Bounds = new RectangleF(innerbounds.X + xvalue, innerbounds.Y + yvalue, innerbounds.Width, innerbounds.Height);
        }
        else if (widget is EquationLine)
        {
            // An EquationLine moves both endpoints as well as its bounds, so the drawn line and
            // its box stay together.
            PointF childfieldPoint1 = (widget as EquationLine).Point1;
            PointF childfieldPoint2 = (widget as EquationLine).Point2;
            (widget as EquationLine).Point1 = new PointF(childfieldPoint1.X + xvalue, childfieldPoint1.Y + yvalue);
            (widget as EquationLine).Point2 = new PointF(childfieldPoint2.X + xvalue, childfieldPoint2.Y + yvalue);

            RectangleF innerBounds = widget.Bounds;
            widget.Bounds = new RectangleF(innerBounds.X + xvalue, innerBounds.Y + yvalue, innerBounds.Width, innerBounds.Height);
        }
        else if (widget != null)
        {
            // Any other element moves its bounds and then passes the same offset to each child.
            widget.Bounds = new RectangleF(widget.Bounds.X + xvalue, widget.Bounds.Y + yvalue, widget.Bounds.Width, widget.Bounds.Height);
            for (int i = 0; i < widget.ChildEQFileds.Count; i++)
            {
                OffsetLayout(widget.ChildEQFileds[i], xvalue, yvalue);
            }
        }
    }

    /// <summary>
    /// Same walk as OffsetLayout but moves Y only, keeping every X coordinate as it was.
    /// </summary>
    internal void OffsetLayoutVertically(LayoutElement2 widget, float yvalue)
    {
        if (widget is BoxElement)
        {
            widget.Bounds = new RectangleF(widget.Bounds.X, widget.Bounds.Y + yvalue, widget.Bounds.Width, widget.Bounds.Height);
        }
        else if (widget is EquationLine)
        {
            EquationLine eqWid = widget as EquationLine;
            eqWid.Point1 = new PointF(eqWid.Point1.X, eqWid.Point1.Y + yvalue);
            eqWid.Point2 = new PointF(eqWid.Point2.X, eqWid.Point2.Y + yvalue);
            widget.Bounds = new RectangleF(widget.Bounds.X, widget.Bounds.Y + yvalue, widget.Bounds.Width, widget.Bounds.Height);
        }
        else if (widget != null)
        {
            widget.Bounds = new RectangleF(widget.Bounds.X, widget.Bounds.Y + yvalue, widget.Bounds.Width, widget.Bounds.Height);
            for (int i = 0; i < widget.ChildEQFileds.Count; i++)
            {
                OffsetLayoutVertically(widget.ChildEQFileds[i], yvalue);
            }
        }
    }

    /// <summary>
    /// Reorders a paragraph's borders by color when the border above and the adjacent border differ
    /// in color but have the same line width; otherwise the list is left as is.
    /// </summary>
    void DrawParagraphBorders(List<Border> paraBorderCollection, Border borderAbv, Border borderadjacent, Borders borderCollection, bool isLeftborders)
    {
        if (borderAbv.Color != borderadjacent.Color && borderAbv.LineWidth == borderadjacent.LineWidth)
        {
            // The border on the opposite side (Right when isLeftborders is true, else Left) is
            // taken out before sorting and added back afterward, so it ends up last whatever its
            // color.
            if (borderCollection != null)
                paraBorderCollection.Remove(isLeftborders ? borderCollection.Right : borderCollection.Left);

            paraBorderCollection.Sort(new BorderColorComparer());

            // If that border was not in the list, Remove changes nothing and Add still appends it.
            if (borderCollection != null)
                paraBorderCollection.Add(isLeftborders ? borderCollection.Right : borderCollection.Left);
        }
    }

    /// <summary>
    /// Sets translatePoint and rotateAngle for vertical text inside a table cell, text box or
    /// shape, and also applies them to the PDF graphics unless isHeaderorFooter is true. When the
    /// current text range is not vertical text, or its container matches none of the branches, both
    /// ref values keep what the caller passed.
    /// </summary>
    private void ApplyVerticalTextTransform(LayoutWidget widget, bool isHeaderorFooter, ref PointF translatePoint, ref float rotateAngle)
    {
        if (CurrentTextRange != null)
        {
            if (CurrentTextRange.m_layoutInfo != null && (CurrentTextRange.m_layoutInfo.IsVerticalText))
            {
                // The owner may be the direct Owner or, failing that, OwnerParagraph; the code
                // after this expects one of them to be non-null.
                Paragraph owner = CurrentTextRange.Owner as Paragraph;

                if (owner == null)
                    owner = CurrentTextRange.OwnerParagraph;

                Node ownerContainer = owner.OwnerBase;
                if (owner.IsInCell)
                {
                    TableCell cell = owner.OwnerBase as TableCell;
                    // If no enclosing cell widget is found, nothing is set and the transform is
                    // left as it was.
                    LayoutWidget cellWidget = FindEnclosingTableCellWidget(widget);
                    if (cellWidget != null)
                    {
                        RectangleF cellBounds = cellWidget.Owner.Bounds;
                        if (cell.CellFormat.TextDirection == TextDirection.VerticalTopToBottom)
                        {
                            // Top-to-bottom text is turned 90 degrees so its layout origin lands
                            // on the cell's top-right corner; with a cell at X 10, Y 20, width
                            // 100, the translation is (130, 10), and the point (10, 20) maps to
                            // (130 - 20, 10 + 10) = (110, 20), which is X + Width and Y.
                            translatePoint = new PointF(cellBounds.X + cellBounds.Y + cellBounds.Width, cellBounds.Y - cellBounds.X);
                            rotateAngle = 90;
                            // For headers and footers only the ref values are filled in and the
                            // graphics are not touched, so any transform there is applied
                            // elsewhere.
                            if (!isHeaderorFooter)
                            {
                                get_PDFGraphics().TranslateTransform(translatePoint.X,
                                    translatePoint.Y);
                                get_PDFGraphics().RotateTransform(rotateAngle);
                            }
                        }
                        else
                        {
                            // Other directions are turned 270 degrees so the origin lands on the
                            // bottom-left corner; with X 10, Y 20, height 50, the translation is
                            // (-10, 80), and (10, 20) maps to (20 - 10, 80 - 10) = (10, 70), which
                            // is X and Y + Height.
                            translatePoint = new PointF(cellBounds.X - cellBounds.Y,
                                cellBounds.X + cellBounds.Y + cellBounds.Height);
                            rotateAngle = 270;
                            if (!isHeaderorFooter)
                            {
                                get_PDFGraphics().TranslateTransform(translatePoint.X,
                                    translatePoint.Y);
                                get_PDFGraphics().RotateTransform(rotateAngle);
                            }
                        }
                    }
                }
                else if (ownerContainer is TextBox)
                {
                    TextBox textBox = ownerContainer as TextBox;
                    float verticalValue = GetTextBoxContentHeight(widget);
                    // The offset from the text box's vertical alignment is applied along the
                    // rotated axis, so the content shifts inside the box after rotation.
                    float verticalAlignmentValue = GetVerticalOffset(textBox.TextBoxFormat.TextVerticalAlignment, verticalValue, textBox.TextLayoutingBounds.Height);

                    if (textBox.TextBoxFormat.TextDirection == TextDirection.VerticalTopToBottom)
                    {
                        // Unlike the cell case, the 90-degree text box case uses the layout
                        // bounds' Height where the cell uses Width; the translation passed to the
                        // graphics repeats the same formula.
                        translatePoint = new PointF(textBox.TextLayoutingBounds.X + textBox.TextLayoutingBounds.Y + textBox.TextLayoutingBounds.Height - verticalAlignmentValue, textBox.TextLayoutingBounds.Y - textBox.TextLayoutingBounds.X);
                        rotateAngle = 90;
                        if (!isHeaderorFooter)
                        {
                            get_PDFGraphics().TranslateTransform(textBox.TextLayoutingBounds.X + textBox.TextLayoutingBounds.Y + textBox.TextLayoutingBounds.Height - verticalAlignmentValue, textBox.TextLayoutingBounds.Y - textBox.TextLayoutingBounds.X);
                            get_PDFGraphics().RotateTransform(90);
                        }
                    }
                    else
                    {
                        translatePoint = new PointF(textBox.TextLayoutingBounds.X - textBox.TextLayoutingBounds.Y + verticalAlignmentValue, textBox.TextLayoutingBounds.X + textBox.TextLayoutingBounds.Y + textBox.TextLayoutingBounds.Width);
                        rotateAngle = 270;
                        if (!isHeaderorFooter)
                        {
                            get_PDFGraphics().TranslateTransform(textBox.TextLayoutingBounds.X - textBox.TextLayoutingBounds.Y + verticalAlignmentValue, textBox.TextLayoutingBounds.X + textBox.TextLayoutingBounds.Y + textBox.TextLayoutingBounds.Width);
                            get_PDFGraphics().RotateTransform(270);
                        }
                    }

                }
                else if (ownerContainer is Shape)
                {
                    // Shapes use the same formulas as text boxes, taken from the shape's text
                    // layout bounds, but with no alignment offset.
                    Shape shape = ownerContainer as Shape;
                    if (shape.TextFrame.TextDirection == TextDirection.VerticalTopToBottom)
                    {
                        translatePoint = new PointF(shape.TextLayoutingBounds.X + shape.TextLayoutingBounds.Y + shape.TextLayoutingBounds.Height, shape.TextLayoutingBounds.Y - shape.TextLayoutingBounds.X);
                        rotateAngle = 90;
                        if (!isHeaderorFooter)
                        {
                            get_PDFGraphics().TranslateTransform(shape.TextLayoutingBounds.X + shape.TextLayoutingBounds.Y + shape.TextLayoutingBounds.Height, shape.TextLayoutingBounds.Y - shape.TextLayoutingBounds.X);
                            get_PDFGraphics().RotateTransform(90);
                        }
                    }
                    else
                    {
                        translatePoint = new PointF(shape.TextLayoutingBounds.X - shape.TextLayoutingBounds.Y, shape.TextLayoutingBounds.Width + shape.TextLayoutingBounds.X + shape.TextLayoutingBounds.Y);
                        rotateAngle = 270;
                        if (!isHeaderorFooter)
                        {
                            get_PDFGraphics().TranslateTransform(shape.TextLayoutingBounds.X - shape.TextLayoutingBounds.Y, shape.TextLayoutingBounds.Width + shape.TextLayoutingBounds.X + shape.TextLayoutingBounds.Y);
                            get_PDFGraphics().RotateTransform(270);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Builds the tab-leader string for a formatted text widget into text, which is cleared first;
    /// the leader kind comes from the range's ParagraphLayoutInfo2, so m_layoutInfo has to be of
    /// that type.
    /// </summary>
    private void DrawWidgetTabLeader(FormattedTextWidget trange, LayoutWidget widget, ref string text)
    {
        ParagraphLayoutInfo2 layoutInfo = trange.m_layoutInfo as ParagraphLayoutInfo2;
        text = string.Empty;
        // A copy of the base string format is used so the right-to-left flag set from Bidi applies
        // only to this leader.
        StringFormat tempFormat = new StringFormat(get_StringFormt());
        CharacterFormat format = (trange).CharacterFormat;
        if (format.Bidi)
            tempFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        else
            tempFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

        TextRange textRange = new TextRange(trange.Document);
        textRange.ApplyCharacterFormat(format);
        // For underlined or struck-out text a space leader is built first; the leader switch below
        // then runs on the same text as well.
        if (format.Font.Underline || format.Font.Strikeout)
            FillSpaceLeader(trange.m_layoutInfo.Font.ToFont(), widget, tempFormat, ref text);
        // Leader kinds other than Dotted, Hyphenated and Single leave text as the earlier steps
        // set it.
        switch (layoutInfo.CurrTabLeader)
        {
            case TabLeaderKind.Dotted:
                FillDotLeader(trange.m_layoutInfo.Font.ToFont(), widget, format, tempFormat, ref text);
                break;
            case TabLeaderKind.Hyphenated:
                FillDashLeader(trange.m_layoutInfo.Font.ToFont(), widget, format, tempFormat, ref text);
                break;
            case TabLeaderKind.Single:
                FillUnderscoreLeader(trange.m_layoutInfo.Font.ToFont(), widget, format, tempFormat, ref text);
                break;
        }
    }

    /// <summary>
    /// Replaces the font with the document's substitute for fontName when the table has an entry
    /// and the font object does not already carry that name, keeping the original size and style.
    /// </summary>
    private void ApplySubstitutedFont(CharacterFormat characterFormat, string fontName, ref System.Drawing.Font font)
    {
        if (characterFormat.Document != null && characterFormat.Document.FontSubstitutionTable.ContainsKey(fontName) && fontName != font.Name)
            font = new System.Drawing.Font(characterFormat.Document.FontSubstitutionTable[fontName], font.Size, font.Style);
    }

    /// <summary>
    /// Chooses the font for right-to-left text: the bidi font name replaces the name when set and
    /// different, then the bidi size replaces the size when it differs. With FontName Arial,
    /// FontNameBidi Tahoma, fontSize 11 and FontSizeBidi 12, the result is Tahoma at 12.
    /// </summary>
    private System.Drawing.Font GetBidiFont(CharacterFormat characterFormat, System.Drawing.Font drawingFont, float fontSize, FontStyle fontStyle)
    {
        if (!string.IsNullOrEmpty(characterFormat.FontNameBidi) && characterFormat.FontName != characterFormat.FontNameBidi)
            drawingFont = CreateFontSafe(characterFormat.FontNameBidi, fontSize, fontStyle);
        // This step keeps the name and style of whichever font the previous step produced.
        if (characterFormat.FontSize != characterFormat.FontSizeBidi)
            drawingFont = CreateFontSafe(drawingFont.Name, characterFormat.FontSizeBidi, drawingFont.Style);

        return drawingFont;
    }

    /// <summary>
    /// Records where a bookmark target is drawn when the node follows a BookmarkStart directly;
    /// only the immediate previous sibling is checked.
    /// </summary>
    internal void ResolveBookmarkHyperlinks(Node currNode, LayoutWidget widget)
    {
        if (currNode.PreviousSibling is BookmarkStart)
        {
            BookmarkStart bkmarkObj = currNode.PreviousSibling as BookmarkStart;
            // Every dictionary in the list is searched, so all entries with the bookmark's name
            // receive the same bounds, page number and TOC level.
            for (int blkIndex = 0; blkIndex < get_BookmarkHyperlinksList().Count; blkIndex++)
            {

                foreach (KeyValuePair<string, RendererBase.BookmarkTarget> keyValue in get_BookmarkHyperlinksList()[blkIndex])
                {
                    if (keyValue.Key == bkmarkObj.Name)
                    {

                        // The target gets the widget's current bounds and the page number being
                        // rendered, and currNode is expected to be a ParagraphItem for the TOC
                        // level lookup.
                        keyValue.Value.TargetBounds = widget.Bounds;
                        keyValue.Value.TargetPageNumber = RendererBase.PageNumber;
                        ResolveTocLevel((currNode as ParagraphItem).OwnerParagraph, keyValue.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Trims rect to a clip whose Width and Height have been swapped for vertical text, so Width is
    /// paired with the Y axis and Height with the X axis. Unlike IntersectClipRectangle, moving X
    /// or Y does not shrink the size; only the far edges cut it.
    /// </summary>
    private RectangleF IntersectRectangle(RectangleF rect, RectangleF clipRect)
    {
        if (clipRect.X > rect.X)
            rect.X = clipRect.X;
        if (clipRect.Y > rect.Y)
            rect.Y = clipRect.Y;
        // Worked case: rect X 5, Y 10, W 80, H 30 against clip X 0, Y 20, W 50, H 100 moves Y to
        // 20, and since 20 + 50 = 70 is below 10 + 80 = 90, Width becomes 70 - 20 = 50, giving (5,
        // 20, 50, 30).
        if ((clipRect.Y + clipRect.Width) < (rect.Y + rect.Width))
            rect.Width = clipRect.Y + clipRect.Width - rect.Y;
        if ((clipRect.X + clipRect.Height) < (rect.X + rect.Height))
            rect.Height = clipRect.X + clipRect.Height - rect.X;
        // Negative sizes from a clip that does not overlap are clamped to zero, giving an empty
        // rectangle.
        rect.Width = rect.Width < 0 ? 0 : rect.Width;
        rect.Height = rect.Height < 0 ? 0 : rect.Height;
        return rect;
    }

    /// <summary>
    /// Trims a rectangle to the clip on top of BoundsStack, creating the stack when it is null;
    /// with an empty stack the rectangle is returned unchanged.
    /// </summary>
    private RectangleF ClipRectangleByStack(RectangleF rect, bool isVerticalText)
    {
        if (BoundsStack == null)
            BoundsStack = new Stack<RectangleF>();
        if (BoundsStack.Count > 0)
        {

            // Peek leaves the clip on the stack, so pushing and popping stay with other code.
            RectangleF clipRect = BoundsStack.Peek();
            if (isVerticalText)
            {
                // For vertical text the clip's width and height are swapped to match the rotated
                // layout before trimming.
                clipRect = new RectangleF(clipRect.X, clipRect.Y, clipRect.Height, clipRect.Width);
                rect = IntersectRectangle(rect, clipRect);
            }
            else
                rect = IntersectClipRectangle(rect, clipRect);
        }
        return rect;
    }

    /// <summary>
    /// Intersects rect with clipRect edge by edge, keeping whichever side lies further inside. For
    /// rect (0, 0, 100, 50) and clip (20, 10, 50, 100), X moves to 20 and Width to 80, then clip
    /// Right 70 cuts Width to 50; Y moves to 10 and Height to 40, giving (20, 10, 50, 40).
    /// </summary>
    internal RectangleF IntersectClipRectangle(RectangleF rect, RectangleF clipRect)
    {
        if (clipRect.X > rect.X)
        {
            // Width is reduced before X moves right, so the right edge stays fixed, as below.
            rect.Width -= (clipRect.X - rect.X);
            rect.X = clipRect.X;
        }
        // The right edge is cut only after X has moved, so Width is measured from the new left
        // edge.
        if (clipRect.Right < rect.Right)
            rect.Width = clipRect.Right - rect.X;
        if (clipRect.Y > rect.Y)
        {
            rect.Height -= (clipRect.Y - rect.Y);
            rect.Y = clipRect.Y;
        }
        if (clipRect.Bottom < rect.Bottom)
            rect.Height = clipRect.Bottom - rect.Y;
        // Without overlap the size is clamped to zero, but X and Y keep the moved values.
        rect.Width = rect.Width < 0 ? 0 : rect.Width;
        rect.Height = rect.Height < 0 ? 0 : rect.Height;
        return rect;
    }

    /// <summary>
    /// Walks a line's children to resize widgets before right-justified tab stops and shift the
    /// widgets that follow. isTab holds the last ShiftWidgetBounds result, and isSet marks that a
    /// width was just computed so that only the next shift uses it.
    /// </summary>
    private void LayoutTabJustifiedWidths(LayoutWidget parentWidget, RectangleF clipBounds)
    {
        bool isTab = false;
        bool isSet = false;
        int index = 0;
        float difference = 0f;
        for (int i = 0; i < parentWidget.ChildWidgets.Count; i++)
        {
            ParagraphLayoutInfo2 layoutInfo = parentWidget.ChildWidgets[i].Widget.LayoutInfo as ParagraphLayoutInfo2;
            // A child after a right tab with no ParagraphLayoutInfo2 is a break point only when an
            // earlier shift reported a tab; since isTab starts false, index is at least 1 and
            // index - 1 is valid.
            if (parentWidget.ChildWidgets[i].PrevTabJustification == TabJustification.Right && layoutInfo == null)
            {
                if (isTab)
                {
                    index = i;
                    isTab = false;
                    isSet = true;
                    difference = CalculateTabWidth(parentWidget, index, false, clipBounds);
                    // The child before the break point takes the computed width, keeping its
                    // position and height.
                    parentWidget.ChildWidgets[index - 1].Bounds = new RectangleF(parentWidget.ChildWidgets[index - 1].Bounds.X, parentWidget.ChildWidgets[index - 1].Bounds.Y, difference, parentWidget.ChildWidgets[index - 1].Bounds.Height);
                }
            }
            else
            {
                // Every other child is shifted with the current index and difference, and isSet is
                // cleared so the fresh width is used for one shift only.
                isTab = ShiftWidgetBounds(parentWidget, index, isSet, i, difference, false);
                isSet = false;
            }
            // The last child is shifted once more, so it can pass through ShiftWidgetBounds twice
            // in one iteration.
            if (i == parentWidget.ChildWidgets.Count - 1)
            {
                isTab = ShiftWidgetBounds(parentWidget, index, isSet, i, difference, false);
                var layout = (parentWidget.ChildWidgets[i].Widget.LayoutInfo as ParagraphLayoutInfo2);
                if (layout != null)
                {
                    if (layout.m_currTab.Justification == TabJustification.Right)
                    {
                        // A final child at a right tab is widened so its right edge reaches the
                        // tab position plus the left page margin; with tab 400, margin 72 and X
                        // 300, the width becomes 172.
                        parentWidget.ChildWidgets[i].Bounds = new RectangleF(parentWidget.ChildWidgets[i].Bounds.X, parentWidget.ChildWidgets[i].Bounds.Y, layout.m_currTab.Position + (float)layout.PageMarginLeft - parentWidget.ChildWidgets[i].Bounds.X, parentWidget.ChildWidgets[i].Bounds.Height);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies right-tab layout to a line inside a table cell; it returns early when no paragraph
    /// is found and does nothing unless the paragraph is in a cell and its first tab stop is
    /// right-justified.
    /// </summary>
    private void LayoutCellTabStops(LayoutWidget widget, RectangleF clipBounds)
    {
        int index = 0;
        float difference = 0f;
        bool isSet = false;
        Paragraph paraObj = FindWidgetParagraph(widget);
        if (paraObj == null)
            return;
        for (int i = 0; i < widget.ChildWidgets.Count; i++)
        {
            // The condition does not depend on i, so it either holds for every child or for none.
            if (paraObj.IsInCell && paraObj.ParagraphFormat.Tabs.Count != 0 && paraObj.ParagraphFormat.Tabs[0].Justification == ComponentPro.Word.TabJustification.Right)
            {
                // index stays 0, so each width computation and shift refers to the first child; a
                // line with a single child computes the width on its first pass.
                if (isSet || widget.ChildWidgets.Count == 1)
                {
                    isSet = false;
                    difference = CalculateTabWidth(widget, index, true, clipBounds);
                }
                else
                {
                    isSet = ShiftWidgetBounds(widget, index, false, i, difference, true);
                }
                // On the first child a shift always runs after the branch above, and its result
                // decides whether the next child recomputes the width.
                if (i == 0)
                {
                    isSet = ShiftWidgetBounds(widget, index, false, i, difference, true);
                }
            }
        }
    }

    /// <summary>
    /// Places a picture's rectangle: inline pictures keep rect's position, and every picture takes
    /// its own width and height. Floating pictures are placed by their vertical and horizontal
    /// origin and alignment, measured from rect for margin or column origins and from the page for
    /// page origins.
    /// </summary>
    private RectangleF ComputePictureBounds(Picture picture, PageSetup pageSetup, RectangleF rect)
    {
        TextWrappingStyle textWrappingStyle = picture.TextWrappingStyle;
        if (textWrappingStyle != TextWrappingStyle.Inline)
        {
            // The default position is the picture's offset from rect's top-left, which stays in
            // force for origins and alignments not handled below.
            float val = rect.Top + picture.VerticalPosition;
            float val1 = rect.Left + picture.HorizontalPosition;
            switch (picture.VerticalOrigin)
            {
                case VerticalOrigin.Margin:
                    {
                        ShapeVerticalAlignment verticalAlignment = picture.VerticalAlignment;
                        switch (verticalAlignment)
                        {
                            case ShapeVerticalAlignment.Top:
                                {
                                    val = rect.Y;
                                    break;
                                }
                            case ShapeVerticalAlignment.Center:
                                {
                                    if (picture.Height <= pageSetup.PageSize.Height)
                                    {
                                        val = rect.Y + (rect.Height - picture.Height) / 2;
                                    }
                                    else
                                    {
                                        // A picture taller than the page is centered on the page
                                        // and then shifted by half the difference between the top
                                        // and bottom margins; page 792, picture 900, margins 72
                                        // and 36 give -54 + 18 = -36.
                                        val = (pageSetup.PageSize.Height - picture.Height) / 2;
                                        val = val + (pageSetup.Margins.Top - pageSetup.Margins.Bottom) / 2;
                                    }
                                    break;
                                }
                            case ShapeVerticalAlignment.Bottom:
                                {
                                    val = rect.Y + rect.Height - picture.Height;
                                    break;
                                }
                        }
                        break;
                    }
                case VerticalOrigin.Page:
                    {
                        // With a page origin the offset is taken as absolute, and a Top, Center or
                        // Bottom alignment replaces it.
                        val = picture.VerticalPosition;
                        ShapeVerticalAlignment verticalAlignment1 = picture.VerticalAlignment;
                        switch (verticalAlignment1)
                        {
                            case ShapeVerticalAlignment.Top:
                                {
                                    val = 0;
                                    break;
                                }
                            case ShapeVerticalAlignment.Center:
                                {
                                    val = (pageSetup.PageSize.Height - picture.Height) / 2;
                                    break;
                                }
                            case ShapeVerticalAlignment.Bottom:
                                {
                                    val = pageSetup.PageSize.Height - picture.Height;
                                    break;
                                }
                        }
                        break;
                    }
            }
            // Margin and Column origins align within rect's width; a Page origin uses the page
            // width in the same way as the vertical case.
            switch (picture.HorizontalOrigin)
            {
                case HorizontalOrigin.Margin:
                case HorizontalOrigin.Column:
                    {
                        ShapeHorizontalAlignment horizontalAlignment = picture.HorizontalAlignment;
                        switch (horizontalAlignment)
                        {
                            case ShapeHorizontalAlignment.Left:
                                {
                                    val1 = rect.Left;
                                    break;
                                }
                            case ShapeHorizontalAlignment.Center:
                                {
                                    val1 = rect.X + (rect.Width - picture.Width) / 2;
                                    break;
                                }
                            case ShapeHorizontalAlignment.Right:
                                {
                                    val1 = rect.Left + rect.Width - picture.Width;
                                    break;
                                }
                        }
                        break;
                    }
                case HorizontalOrigin.Page:
                    {
                        val1 = picture.HorizontalPosition;
                        ShapeHorizontalAlignment horizontalAlignment1 = picture.HorizontalAlignment;
                        switch (horizontalAlignment1)
                        {
                            case ShapeHorizontalAlignment.Left:
                                {
                                    val1 = 0;
                                    break;
                                }
                            case ShapeHorizontalAlignment.Center:
                                {
                                    val1 = (pageSetup.PageSize.Width - picture.Width) / 2;
                                    break;
                                }
                            case ShapeHorizontalAlignment.Right:
                                {
                                    val1 = pageSetup.PageSize.Width - picture.Width;
                                    break;
                                }
                        }
                        break;
                    }
            }
            switch (textWrappingStyle)
            {
                case TextWrappingStyle.TopAndBottom:
                case TextWrappingStyle.Tight:
                case TextWrappingStyle.Behind:
                    {
                        // For these wrap styles the position is clamped to at least zero only when
                        // the vertical origin is Paragraph and the document is not in Word 2013
                        // compatibility mode.
                        if ((picture.VerticalOrigin != VerticalOrigin.Paragraph) || (picture.Document.Settings.CompatibilityMode == CompatibilityMode.Word2013))
                        {
                            break;
                        }
                        if (val1 < 0)
                        {
                            val1 = 0;
                        }
                        if (val < 0)
                        {
                            val = 0;
                        }
                        break;
                    }
            }
            rect.X = val1;
            rect.Y = val;
        }
        rect.Height = picture.Height;
        rect.Width = picture.Width;
        return rect;
    }

    /// <summary>
    /// Returns the index of the last character that fits on the line, or the last index of the
    /// whole line when no break point comes out. Prefixes are measured only when length is negative
    /// or a trimmed or break-on-any-character layout is asked for; otherwise the given length is
    /// adjusted by the checks that follow.
    /// </summary>
    internal int FindLineBreakIndex(string line, StringWidget textFragment, int length, bool isTrimmed, bool breakOnAllChar, double currLineWidth, float spaceWidth, float pageWidth, bool isNextLineTrue)
    {
        SizeF gdiSize;
        if ((length < 0) || isTrimmed || breakOnAllChar)
        {
            for (int i = 0; i < line.Length; i++)
            {
                // Prefixes grow one character at a time; for "abcdef" where "abc" fits but "abcd"
                // does not, i is 3 and length becomes 2.
                gdiSize = textFragment.MeasureText(line.Substring(0, i + 1));
                if (gdiSize.Width > currLineWidth)
                {
                    length = i - 1;
                    if (length == -1)
                    {
                        // When not even the first character fits and breaking on any character is
                        // on, a character wider than the available width still gives 0, so at
                        // least one character is placed.
                        if (breakOnAllChar)
                        {
                            var currTextrange = (textFragment as ComponentPro.Word.TextRange);
                            float height = GetAvailableWidth(currTextrange);
                            if (gdiSize.Width > height)
                            {
                                length = 0;
                            }
                        }
                    }
                    // A negative space width also forces the break to index 0 once a prefix is too
                    // wide.
                    if (spaceWidth < 0)
                    {
                        length = 0;
                    }
                    break;
                }
            }
        }
        string[] strArr = line.Split(' ');
        if (ContainsEastAsianChars(line))
        {
            if (length > -1)
            {
                // For East Asian text the break steps back one when the next character may not
                // start a line; since && binds before ||, the opening-punctuation test applies
                // even without the length bound.
                if ((line.Length > length + 1) && IsLineStartForbidden(line[length + 1]) || IsOpeningPunctuation(line[length]))
                    length--;
                // A comma or period after the break is pulled onto this line instead of starting
                // the next.
                if ((line.Length > length + 1) && IsCommaOrPeriod(line[length + 1]))
                    length++;
            }
        }
        else if (strArr.Length >= 1)
        {
            // For other text, a first word wider than the page makes length -1 unless
            // isNextLineTrue is set; the final step turns that into the whole line.
            gdiSize = textFragment.MeasureText(strArr[0]);
            if (gdiSize.Width > pageWidth)
            {
                if (!isNextLineTrue)
                    length = -1;
            }
        }
        // Any negative result, including no prefix ever exceeding the width, returns the last
        // index of the line.
        if (length < 0)
        {
            length = line.Length - 1;
        }
        return length;
    }

    /// <summary>
    /// Builds tab-leader text for a TextRange as DrawWidgetTabLeader does, except that a
    /// table-of-contents entry whose paragraph has a style takes its text direction from that
    /// style.
    /// </summary>
    private void DrawRangeTabLeader(TextRange textRange, LayoutWidget widget, ref string text)
    {
        ParagraphLayoutInfo2 layoutInfo = textRange.m_layoutInfo as ParagraphLayoutInfo2;
        text = string.Empty;
        StringFormat tempFormat = new StringFormat(get_StringFormt());
        if (textRange.CharacterFormat.Bidi)
            tempFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        else
            tempFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

        if (IsTableOfContentsEntry(textRange) && textRange.OwnerParagraph.ParaStyle != null)
        {
            // Here the object returned by get_StringFormt() is used as is rather than copied, so
            // the direction flag is changed on that object.
            tempFormat = get_StringFormt();
            Style paraStyle = textRange.OwnerParagraph.ParaStyle as Style;
            if (paraStyle.CharacterFormat.Bidi)
                tempFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                tempFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
        }

        // A space leader is built first for underlined or struck-out text, as in
        // DrawWidgetTabLeader.
        if (textRange.CharacterFormat != null)
        {
            if (textRange.CharacterFormat.Font.Underline || textRange.CharacterFormat.Font.Strikeout)
                FillSpaceLeader(textRange.m_layoutInfo.Font.ToFont(), widget, tempFormat, ref text);
        }
        // m_layoutInfo is expected to be a ParagraphLayoutInfo2 here, since the leader kind is
        // read from it without a check.
        switch (layoutInfo.CurrTabLeader)
        {
            case TabLeaderKind.Dotted:
                FillDotLeader(textRange.m_layoutInfo.Font.ToFont(), widget, textRange.CharacterFormat, tempFormat, ref text);
                break;
            case TabLeaderKind.Hyphenated:
                FillDashLeader(textRange.m_layoutInfo.Font.ToFont(), widget, textRange.CharacterFormat, tempFormat, ref text);
                break;
            case TabLeaderKind.Single:
                FillUnderscoreLeader(textRange.m_layoutInfo.Font.ToFont(), widget, textRange.CharacterFormat, tempFormat, ref text);
                break;
        }
    }
}
