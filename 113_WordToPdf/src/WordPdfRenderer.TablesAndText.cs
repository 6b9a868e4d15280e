/*
 * Paints laid-out Word content onto a PDF graphics surface: text runs, symbols, tables, table
 * cells, text boxes and text ranges. DrawTextRange is the entry point for a piece of text. It
 * handles special marker strings, measures the run and passes a rectangle to DrawTextRun.
 * DrawTextRun picks the font, direction, clipping and scaling, then paints backgrounds, emboss or
 * engrave shadows and finally the glyphs. The methods share renderer state: DrawTextRange sets
 * CurrentTextRange and CurrentHyperlink for later use, DrawTextRun clears the list-character flag
 * when it runs to the end, and clipping uses BoundsStack with paired RestoreGraphicsState and
 * SaveGraphicsState calls. Table and cell backgrounds go through FillTexture, which blends colors
 * for percentage textures and then calls DrawTextureFill.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf;
using ComponentPro.Word;
using Borders = ComponentPro.Word.BorderCollection;

/// <summary>
/// Represents class to export to word document to pdf document.
/// </summary>
internal partial class WordPdfRenderer : RendererBase
{
    internal void DrawTextRun(string text, CharacterFormat charFormat, ParagraphFormat paraFormat, RectangleF bounds, float length, LayoutWidget widget)
    {
        // A null text, zero height or zero length draws nothing and leaves the list-character flag
        // as it was.
        if (text == null || bounds.Height == 0 || length == 0)
            return;
        // Both U+001E and the soft hyphen U+00AD are painted as a visible '-' in the PDF.
        text = text.Replace('\u001E'.ToString(), "-");
        text = text.Replace('\u00AD'.ToString(), "-");
        Font objFont;

        // List characters, and calls made before any text range is current, build the font from
        // the character format alone; other runs resolve it through the current text range.
        if (!get_IsListCharacter() && CurrentTextRange != null)
        {
            objFont = GetRunFont(CurrentTextRange, charFormat, text);
        }
        else
        {
            objFont = CreateRunFont(charFormat, text);
        }

        Color strColor = Color.Black;
        // Working on a copy lets the right-to-left flag change without altering the format that
        // get_StringFormt returns to other callers.
        StringFormat format = new StringFormat(get_StringFormt());

        if (charFormat.Bidi)
        {
            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        }
        else
        {
            format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
        }

        // For bold Arial Narrow, non-breaking spaces are drawn as ordinary spaces.
        if (objFont.Name == "Arial Narrow" && objFont.Style == FontStyle.Bold)
        {
            text = text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
        }

        // When the unit separator is shown, the whole run is replaced by a single "-". A
        // zero-width rectangle takes the widget's width so the dash still has room to draw.
        if (IsUnitSeparatorVisible(widget))
        {
            text = "-";
            if (bounds.Width == 0)
            {
                RectangleF widgetBounds = widget.Bounds;
                bounds.Width = widgetBounds.Width;
            }
        }

        // Table-of-contents entries rebuild the format and take their direction from the paragraph
        // style, not from the run. This overrides the Bidi choice made above.
        if (IsTableOfContentsEntry(CurrentTextRange) && CurrentParagraph != null && CurrentParagraph.ParaStyle != null)
        {
            format = new StringFormat(get_StringFormt());

            if (((Style)CurrentParagraph.ParaStyle).CharacterFormat.Bidi)
            {
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            else
            {
                format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            }
        }

        strColor = GetAutomaticTextColor(charFormat);
        Brush bkBrush = CreateBrush(strColor);

        float height = bounds.Height, y = bounds.Y;

        if (paraFormat != null)
        {
            // Paragraph borders shrink the painted band. For example, Y 100, height 20, top border
            // 1 and bottom border 2 give y 101 and height 17.
            height = bounds.Height - paraFormat.Borders.Bottom.LineWidth - paraFormat.Borders.Top.LineWidth;
            y = bounds.Y + paraFormat.Borders.Top.LineWidth;

            // Text inside a Shape whose layout top equals this y is pushed down, and its band
            // shortened, by the shape's outline weight.
            if (CurrentParagraph != null && CurrentParagraph.OwnerTextBody.Owner is Shape)
            {
                if ((CurrentParagraph.OwnerTextBody.Owner as Shape).TextLayoutingBounds.Y == y)
                {
                    y += (CurrentParagraph.OwnerTextBody.Owner as Shape).LineFormat.Weight;
                    height -= (CurrentParagraph.OwnerTextBody.Owner as Shape).LineFormat.Weight;
                }
            }
        }
        RestoreGraphicsState();
        float scale = charFormat.Scaling;
        bool IsScaling = scale != 100 && (scale >= 1 || scale <= 600);
        PointF offset = PointF.Empty;
        float angle = 0;
        // Fills offset and angle for vertical text; ApplyRotatedTransform uses them below when
        // scaling applies.
        ApplyVerticalTextTransform(widget, IsScaling, ref offset, ref angle);

        // A positive value here forces a clip to the snapped rectangle further down, even when the
        // run lies inside the current clip.
        float newWidth = GetVerticalOffset(bounds, false);

        // Runs below their cell or shape, or clamped by the column check, end here with the
        // graphics state restored and nothing drawn.
        if (length == 0 || IsBelowCellOrShape(widget) || TryClampToColumn(widget, ref length, bounds))
        {
            RestoreGraphicsState();
            return;
        }

        RectangleF reverseBounds = SnapToGrid(bounds, length, newWidth);

        bool clipingNeeded = IsOutsideClipRect(reverseBounds);

        // Inside a text box the general clip test is replaced. Clipping happens only outside table
        // cells, and only when the run's bottom passes the top stacked bounds or it starts left of
        // them.
        if (BoundsStack != null && BoundsStack.Count > 0)
        {
            RectangleF rtlClip = BoundsStack.Peek();
            if (CurrentParagraph != null && CurrentParagraph.OwnerBase is TextBox)
            {
                if (!CurrentParagraph.IsInCell && (reverseBounds.Bottom > rtlClip.Bottom || reverseBounds.X < rtlClip.X))
                    clipingNeeded = true;
                else
                    clipingNeeded = false;
            }
        }

        if (clipingNeeded)
        {
            // Without a vertical offset, the whole top stacked rectangle is the clip region. An
            // empty result means nothing would be visible, so the run is skipped.
            if (newWidth > 0)
                reverseBounds = ClipRectangleByStack(reverseBounds, false);
            else
                reverseBounds = BoundsStack.Peek();

            if (reverseBounds.Width == 0)
            {
                RestoreGraphicsState();
                return;
            }
        }

        // Character scaling is applied only to runs with width. The drawn length then follows the
        // transformed rectangle width.
        if (bounds.Width > 0)
        {
            if (IsScaling)
            {
                ApplyRotatedTransform(ref bounds, ref reverseBounds, scale, offset, angle);
                length = reverseBounds.Width;
            }
        }

        if (clipingNeeded || newWidth > 0)
        {
            ClipToRectangle(reverseBounds);
        }

        // Background and highlight use the border-adjusted y and height, so they sit between
        // paragraph borders instead of covering them.
        if (!charFormat.TextBackgroundColor.IsEmpty)
            get_PDFGraphics().DrawRectangle(new PdfSolidBrush(charFormat.TextBackgroundColor), bounds.X, y, bounds.Width, height);

        if (!charFormat.HighlightColor.IsEmpty)
        {
            Color highlightColor = charFormat.HighlightColor;
            // Three highlight colours are remapped to explicit RGB values before filling: Green to
            // (0,255,0), Gold to (128,128,0), and the colour named "808080" to (128,128,128).
            if (highlightColor == Color.Green)
                highlightColor = Color.FromArgb(255, 0, 255, 0);
            if (highlightColor == Color.Gold)
                highlightColor = Color.FromArgb(255, 128, 128, 0);
            if (highlightColor.Name == "808080")
                highlightColor = Color.FromArgb(255, 128, 128, 128);
            get_PDFGraphics().DrawRectangle(CreateSolidBrush(highlightColor), bounds.X, y, bounds.Width, height);
        }

        if (get_IsListCharacter())    //Actual character should be rendered with its own bounds
            bounds.Width = MeasureText(text, objFont, null, charFormat, true).Width;

        // isBaseline is false for superscript and subscript. Emboss and engrave then build a
        // smaller font, emboss through GetFontScale and engrave by dividing the size by
        // BorderInset.
        bool isBaseline = charFormat.SubSuperScript == SubSuperScript.None;
        if (charFormat.Emboss)
        {
            Font embossFont = !isBaseline ? new Font(charFormat.FontName, GetFontScale(charFormat.Font), charFormat.Font.Style) : charFormat.Font;
            PdfFont embossPdfFont = new PdfTrueTypeFont(embossFont, get_EmbedFonts());
            PdfStringFormat embossStringFormat = get_PDFGraphics().ConvertStringFormat(format);

            PdfBrush embossBrush = new PdfSolidBrush(new PdfColor(Color.Gray));
            // The emboss shadow is a gray copy drawn 0.2 points up and left, before the main text
            // so the text paints over it. Text flagged by HasNonAsciiChars is drawn at a point
            // through DrawPdfString; other text goes into a rectangle.
            if (HasNonAsciiChars(text))
            {
                DrawPdfString(text, embossPdfFont, embossBrush, bounds.X - 0.2f, bounds.Y - 0.2f, embossStringFormat);
            }
            else
                get_PDFGraphics().DrawString(text, embossPdfFont, embossBrush, new RectangleF(bounds.X - 0.2f, bounds.Y - 0.2f, bounds.Width, bounds.Height), embossStringFormat);
        }

        if (charFormat.Engrave)
        {
            // Engrave draws the same gray offset copy. Its non-ASCII path always embeds the font,
            // and the other path follows get_EmbedFonts.
            Font engravefont = !isBaseline ? new Font(charFormat.FontName, charFormat.FontSize / BorderInset, charFormat.Font.Style) : charFormat.Font;
            PdfStringFormat engraveStringFormat = get_PDFGraphics().ConvertStringFormat(format);
            PdfBrush engraveBrush = new PdfSolidBrush(new PdfColor(Color.Gray));
            if (HasNonAsciiChars(text))
            {
                DrawPdfString(text, new PdfTrueTypeFont(engravefont, true), engraveBrush, bounds.X - 0.2f, bounds.Y - 0.2f, engraveStringFormat);
            }
            else
                get_PDFGraphics().DrawString(text, new PdfTrueTypeFont(engravefont, get_EmbedFonts()), engraveBrush, new RectangleF(bounds.X - 0.2f, bounds.Y - 0.2f, bounds.Width, bounds.Height), engraveStringFormat);
        }

        if (charFormat.AllCaps)
            text = text.ToUpper();

        // Blank-space text gets its background and highlight but no glyphs.
        if (!IsBlankSpaceParagraph(text))
        {
            // The right-to-left override reversal below only happens in the non-ASCII-free branch;
            // text flagged as non-ASCII goes to DrawCharacterText unchanged.
            if (HasNonAsciiChars(text))
            {
                DrawCharacterText(text, charFormat, objFont, bkBrush, bounds, format);
            }
            else
            {
                if (charFormat.BiDirectionalOverride == BiDiOverride.RightToLeftOverride && text.Length > 0)
                {
                    ReverseString(ref text);
                }

                if (charFormat.SmallCaps)
                {
                    // The last argument tells the small-caps drawer whether character spacing is
                    // set.
                    DrawSmallCapsText(text, charFormat, bounds, objFont, format, bkBrush, !(charFormat.CharacterSpacing == 0));
                }
                else
                {
                    // Sub- and superscript text is drawn with the run font's size divided by
                    // BorderInset.
                    Font font1 = !isBaseline ? new Font((objFont).Name, (objFont).Size / BorderInset, (objFont).Style) : objFont;
                    if (charFormat.CharacterSpacing != 0)
                    {
                        // With character spacing, glyphs are spread one by one across bounds.Width
                        // by DrawSpacedText.
                        DrawSpacedText(font1, bkBrush, bounds, text, format, charFormat);
                    }
                    else
                    {
                        PdfFont pdffont1 = new PdfTrueTypeFont(font1, get_EmbedFonts());
                        PdfStringFormat format1 = get_PDFGraphics().ConvertStringFormat(format);
                        PdfBrush brush = new PdfSolidBrush(strColor);
                        get_PDFGraphics().DrawString(text, pdffont1, brush, new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height), format1);
                    }
                }
            }
        }
        // After painting, the state is restored. If a clip was applied above, the state is saved
        // again, so the clip setup stays paired for the next caller.
        RestoreGraphicsState();

        if (clipingNeeded || newWidth > 0)
        {
            SaveGraphicsState();
        }
        // The flag is cleared after every run that reaches this point, so only the run drawn right
        // after it is set is treated as a list character.
        set_IsListCharacter(false);
    }

    /// <summary>
    /// Method to Draw String with Char Spacing.
    /// </summary>
    public void DrawSpacedText(Font ff, Brush bkBrush, RectangleF bounds, string text, StringFormat format, CharacterFormat charFormat)
    {
        // First pass: sum the width of each character measured on its own.
        float curX = 0f;
        for (int index = 0; index < text.Length; ++index)
        {
            curX += MeasureText(text[index].ToString(), ff, format).Width;
        }
        // The leftover width is shared evenly between characters. For example, bounds width 60 and
        // three 10-point characters give 30 used, extraSpace 10, and glyphs at X+0, X+20 and X+40.
        // Empty text draws nothing, because the second loop never runs and the float division does
        // not throw.
        float extraSpace = ((bounds.Width - curX) / text.Length);
        float beforeLen = 0f;
        for (int index = 0; index < text.Length; ++index)
        {
            char ch = text[index];
            float len = MeasureText(ch.ToString(), ff, format).Width;
            PdfFont pdffont1 = new PdfTrueTypeFont(ff, get_EmbedFonts());
            PdfBrush brush = new PdfSolidBrush(GetAutomaticTextColor(charFormat));
            PdfStringFormat format1 = get_PDFGraphics().ConvertStringFormat(format);
            // Each glyph sits in a rectangle of its own measured width. When extraSpace is
            // positive, a space string fills the gap after it.
            if (bounds.X <= bounds.X + beforeLen)
            {
                get_PDFGraphics().DrawString(ch.ToString(), pdffont1, brush, new RectangleF(bounds.X + beforeLen, bounds.Y, len, bounds.Height), format1);

                if (extraSpace > 0)
                    get_PDFGraphics().DrawString(" ", pdffont1, brush, new RectangleF(bounds.X + beforeLen + len, bounds.Y, extraSpace, bounds.Height), format1);
            }
            else
            {
                // If the running offset became negative, which can happen when bounds are narrower
                // than the measured text, the glyph is pinned at bounds.X.
                get_PDFGraphics().DrawString(ch.ToString(), pdffont1, brush, new RectangleF(bounds.X, bounds.Y, len, bounds.Height), format1);
            }
            // Negative extraSpace makes the offset grow by less than the glyph width, so glyphs
            // overlap to fit the bounds.
            beforeLen += len + extraSpace;
        }
    }

    internal void DrawSymbol(Symbol symbol, LayoutWidget widget)
    {
        // The symbol's character code becomes a string through ConvertFromUtf32, which throws for
        // surrogate or out-of-range code points.
        string text = Char.ConvertFromUtf32((int)symbol.CharacterCode);
        CharacterFormat charFormat = symbol.CharacterFormat;
        RectangleF bounds = widget.Bounds;

        float length = widget.Bounds.Width;
        RectangleF reverseBounds = new RectangleF(widget.Bounds.X, widget.Bounds.Y, length, widget.Bounds.Height);

        float scale = charFormat.Scaling;
        bool IsScaling = scale != 100 && (scale >= 1 || scale <= 600);

        // Same early exit as DrawTextRun: zero width, or a column clamp, restores the graphics
        // state and draws nothing.
        if (length == 0 || TryClampToColumn(widget, ref length, bounds))
        {
            RestoreGraphicsState();
            return;
        }
        bool clipingNeeded = IsOutsideClipRect(reverseBounds);

        if (clipingNeeded)
        {
            // When the symbol falls outside the clip, the whole top stacked rectangle becomes the
            // clip.
            reverseBounds = BoundsStack.Peek();
            if (reverseBounds.Width == 0)
            {
                RestoreGraphicsState();
                return;
            }
        }

        if (widget.Bounds.Width > 0)
        {
            if (IsScaling)
            {
                ApplyRotatedTransform(ref bounds, ref reverseBounds, scale, PointF.Empty, 0);
            }
        }

        // Unlike text runs, symbols replace the clip directly and reset it at the end instead of
        // using saved graphics states.
        if (clipingNeeded)
            get_PDFGraphics().SetClip(reverseBounds, CombineMode.Replace);

        StringFormat format = new StringFormat(get_StringFormt());

        if (charFormat.Bidi)
        {
            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        }
        else
        {
            format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
        }
        // The font comes from the symbol's layout info. Sub- and superscript sizes go through
        // GetFontScale.
        Font objFont = symbol.m_layoutInfo.Font.ToFont();
        Font font1 = (charFormat != null && charFormat.SubSuperScript != SubSuperScript.None) ? new Font((objFont).Name, GetFontScale(objFont), (objFont).Style) : objFont;

        if (charFormat.CharacterSpacing != 0)
        {
            DrawSpacedText(font1, CreateBrush(GetAutomaticTextColor(symbol.CharacterFormat)), bounds, text, format, charFormat);
        }
        else
        {
            PdfFont pdffont1 = new PdfTrueTypeFont(font1, get_EmbedFonts());
            PdfStringFormat format1 = get_PDFGraphics().ConvertStringFormat(format);
            PdfBrush brush = new PdfSolidBrush(GetAutomaticTextColor(symbol.CharacterFormat));
            get_PDFGraphics().DrawString(text, pdffont1, brush, bounds, format1);
        }

        if (clipingNeeded)
            get_PDFGraphics().ResetClip();
    }

    #region Methods

    /// <summary>
    /// Table-level background and outer borders are painted only when cell spacing is positive.
    /// Without spacing, the cells paint their own backgrounds.
    /// </summary>
    internal virtual void DrawTable(Table table, LayoutWidget widget)
    {
        if (table.TableFormat.CellSpacing > 0)
        {
            RectangleF bounds = widget.Bounds;
            Borders borders = table.TableFormat.Borders;

            CellLayoutInfo.BorderDescriptor leftBorderStyle = new CellLayoutInfo.BorderDescriptor(borders.Left.BorderLineStyle, borders.Left.Color, borders.Left.GetBorderThemeColor(), borders.Left.LineWidth);
            CellLayoutInfo.BorderDescriptor rightBorderStyle = new CellLayoutInfo.BorderDescriptor(borders.Right.BorderLineStyle, borders.Right.Color, borders.Right.GetBorderThemeColor(), borders.Right.LineWidth);
            CellLayoutInfo.BorderDescriptor topBorderStyle = new CellLayoutInfo.BorderDescriptor(borders.Top.BorderLineStyle, borders.Top.Color, borders.Top.GetBorderThemeColor(), borders.Top.LineWidth);
            CellLayoutInfo.BorderDescriptor bottomBorderStyle = new CellLayoutInfo.BorderDescriptor(borders.Bottom.BorderLineStyle, borders.Bottom.Color, borders.Bottom.GetBorderThemeColor(), borders.Bottom.LineWidth);

            if (borders.Left.IsBorderDefined && leftBorderStyle.RenderingLineWidth != 0)
            {
                bounds.X += (leftBorderStyle.RenderingLineWidth) / 2;
                bounds.Width -= leftBorderStyle.RenderingLineWidth / 2;
            }

            if (borders.Right.IsBorderDefined && rightBorderStyle.RenderingLineWidth != 0)
            {
                bounds.Width -= rightBorderStyle.RenderingLineWidth / 2;
            }

            if (borders.Top.IsBorderDefined && topBorderStyle.RenderingLineWidth != 0)
            {
                bounds.Y += (topBorderStyle.RenderingLineWidth) / 2;
                bounds.Height -= topBorderStyle.RenderingLineWidth / 2;
            }

            // A texture style takes precedence over a plain back colour, and both fill the
            // widget's full bounds.
            if (table.TableFormat.TextureStyle != TextureStyle.TextureNone)
                FillTexture(table.TableFormat.TextureStyle, table.TableFormat.ForeColor, table.TableFormat.BackColor, widget.Bounds);
            else if (!table.TableFormat.BackColor.IsEmpty)
                get_PDFGraphics().DrawRectangle(new PdfSolidBrush(table.TableFormat.BackColor), widget.Bounds);

            bounds = widget.Bounds;

            // A side is drawn only if it is defined and its style is neither the raw value 255 nor
            // None. These lines read the first row's layout info, so the table needs at least one
            // row.
            if (borders.Left.IsBorderDefined && (int)leftBorderStyle.BorderLineStyle != 255 && leftBorderStyle.BorderLineStyle != BorderStyle.None)
            {
                // The left line is moved right by the first row's left padding.
                float leftOffset = bounds.Left + ((((LayoutElement)table.Rows[0]).LayoutInfo as RowLayoutInfo).Paddings.Left);
                DrawCellBorderLine(leftBorderStyle, new PointF(leftOffset, bounds.Top), new PointF(leftOffset, bounds.Bottom));
            }

            if (borders.Right.IsBorderDefined && (int)rightBorderStyle.BorderLineStyle != 255 && rightBorderStyle.BorderLineStyle != BorderStyle.None)
            {
                DrawCellBorderLine(rightBorderStyle, new PointF(bounds.Right, bounds.Top), new PointF(bounds.Right, bounds.Bottom));
            }

            if (borders.Top.IsBorderDefined && (int)topBorderStyle.BorderLineStyle != 255 && topBorderStyle.BorderLineStyle != BorderStyle.None)
            {
                // Top and bottom lines run from the padded left edge, less half the left width, to
                // half the right width past the right edge. They are inset by half their own
                // width. For example, left 0, padding 5, left width 2, right 200, right width 2
                // and top 50 with width 1 give a line from (4, 50.5) to (201, 50.5).
                float leftOffset = bounds.Left + ((((LayoutElement)table.Rows[0]).LayoutInfo as RowLayoutInfo).Paddings.Left - leftBorderStyle.RenderingLineWidth / 2);
                float rightOffset = bounds.Right + (rightBorderStyle.RenderingLineWidth / 2);
                float topOffset = bounds.Top + topBorderStyle.RenderingLineWidth / 2;
                DrawCellBorderLine(topBorderStyle, new PointF(leftOffset, topOffset), new PointF(rightOffset, topOffset));
            }

            if (borders.Bottom.IsBorderDefined && (int)bottomBorderStyle.BorderLineStyle != 255 && bottomBorderStyle.BorderLineStyle != BorderStyle.None)
            {
                float leftOffset = bounds.Left + ((((LayoutElement)table.Rows[0]).LayoutInfo as RowLayoutInfo).Paddings.Left - leftBorderStyle.RenderingLineWidth / 2);
                float rightOffset = bounds.Right + (rightBorderStyle.RenderingLineWidth / 2);
                float bottomOffset = bounds.Bottom - bottomBorderStyle.RenderingLineWidth / 2;
                DrawCellBorderLine(bottomBorderStyle, new PointF(leftOffset, bottomOffset), new PointF(rightOffset, bottomOffset));
            }
        }

        //Set the first item page item settings for header and footer repeat
        if (widget.ChildWidgets.Count > 0)
        {
            LayoutWidget tableRow = widget.ChildWidgets[0];
            tableRow.Widget.LayoutInfo.IsFirstItemInPage = true;
            // The last row widget and each of its child widgets are also marked as the last item
            // on the page.
            LayoutWidget tableLastRow = widget.ChildWidgets[widget.ChildWidgets.Count - 1];
            tableLastRow.IsLastItemInPage = true;
            for (int i = 0; i < tableLastRow.ChildWidgets.Count; i++)
            {
                tableLastRow.ChildWidgets[i].IsLastItemInPage = true;
            }
        }
    }

    internal virtual void DrawTableCell(TableCell cell, LayoutWidget widget)
    {
        // The widget must carry CellLayoutInfo; the result is used without a null check.
        CellLayoutInfo cellInfo = widget.Widget.LayoutInfo as CellLayoutInfo;
        // Only cells that start a vertical merge, or are not merged, get a background, and only
        // when their owner widget is a table row.
        if (!cellInfo.IsRowMergeContinue && widget.Owner.Widget is TableRow)
        {
            RectangleF bounds = widget.Bounds;
            // Padding shrinks the fill area. For example, left 5 and right 3 on a 100-wide cell
            // give X+5 and width 92.
            if (cellInfo.Paddings.Left > 0)
            {
                bounds.X += cellInfo.Paddings.Left;
                bounds.Width -= cellInfo.Paddings.Left;
            }

            if (cellInfo.Paddings.Right > 0)
                bounds.Width -= cellInfo.Paddings.Right;

            if (cellInfo.Paddings.Top > 0)
            {
                // Cells in the first row of their table widget use TopPadding; later rows use
                // UpdatedTopPadding.
                bool isFirstCell = widget.Owner != null && widget.Owner.Owner != null && widget.Owner.Owner.ChildWidgets.IndexOf(widget.Owner) == 0;
                bounds.Y += isFirstCell ? cellInfo.TopPadding : cellInfo.UpdatedTopPadding;
                bounds.Height -= isFirstCell ? cellInfo.TopPadding : cellInfo.UpdatedTopPadding;
            }

            bool IsClip = false;
            if (cell.CellFormat.TextureStyle != TextureStyle.TextureNone || !cell.CellFormat.BackColor.IsEmpty)
            {
                // A filled cell outside the clip region is clipped to the top stacked bounds. The
                // state is saved after the fill to keep the pairing used by DrawTextRun.
                if (IsOutsideClipRect(bounds))
                {
                    IsClip = true;
                    ClipToRectangle(BoundsStack.Peek());
                }
            }
            if (cell.CellFormat.TextureStyle != TextureStyle.TextureNone)
                FillTexture(cell.CellFormat.TextureStyle, cell.CellFormat.ForeColor, cell.CellFormat.BackColor, bounds);
            else if (!cell.CellFormat.BackColor.IsEmpty)
                get_PDFGraphics().DrawRectangle(CreateSolidBrush(cell.CellFormat.BackColor), bounds);

            if (IsClip)
                SaveGraphicsState();
        }
    }

    /// <summary>
    /// Rows paint nothing here; cell and table drawing cover them, and the method is virtual so a
    /// subclass can add row painting.
    /// </summary>
    internal virtual void DrawTableRow(TableRow row, LayoutWidget widget)
    {
    }

    #endregion

    #region Shape
    /// <summary>
    /// Renders the Shape.
    /// </summary>
    internal void DrawTextBox(TextBox shape, LayoutWidget widget)
    {
        Color color = new Color();
        color = default(Color);
        TextBoxFormat textboxFormat = shape.TextBoxFormat;
        color = textboxFormat.FillColor;
        Borders borders = new Borders();

        // With no fill effect, the fill colour is used only for text boxes in front of text; other
        // wrapping styles paint transparent.
        if (textboxFormat.FillEfects.Type == BackgroundType.None)
        {
            if (textboxFormat.TextWrappingStyle == TextWrappingStyle.InFrontOfText)
            {
                color = textboxFormat.FillColor;
            }
            else
                color = Color.Transparent;
        }
        // A gradient fill is drawn as a 20 percent texture blending the text theme colour with the
        // gradient's second colour.
        if (textboxFormat.FillEfects.Type == BackgroundType.Gradient)
        {
            color = textboxFormat.FillEfects.Gradient.Color2;
            FillTexture(TextureStyle.Texture20Percent, textboxFormat.TextThemeColor, color, widget.Bounds);
        }
        else
        {
            get_PDFGraphics().DrawRectangle(new PdfSolidBrush(color), widget.Bounds);
        }
        // A picture fill is drawn over the colour fill, across the whole widget bounds.
        if (HasPictureFill(shape))
        {
            PdfImage picture = LoadPdfImage(new System.IO.MemoryStream(textboxFormat.FillEfects.Picture));
            get_PDFGraphics().DrawImage(picture, widget.Bounds);
        }
        borders.Color = textboxFormat.LineColor;
        borders.BorderLineStyle = shape.GetBorderStyle(textboxFormat.LineStyle);

        if (!textboxFormat.NoLine)
        {
            // Double and triple outlines are drawn as one stroke with a reduced width: the width
            // is divided by 3 or 5. For example, a 6-point double line becomes a 2-point stroke.
            float linewidth = textboxFormat.LineWidth;
            if (textboxFormat.LineStyle == TextBoxLineStyle.Double)
                linewidth = linewidth / 3;
            else if (textboxFormat.LineStyle == TextBoxLineStyle.Triple)
                linewidth = linewidth / 5;
            borders.LineWidth = linewidth;
            borders.Color = textboxFormat.LineColor;
            // The pen is created from the Left entry of the borders object filled in above.
            PdfPen pen = CreateBorderPen(borders.Left, false);
            get_PDFGraphics().DrawRectangle(pen, widget.Bounds.X, widget.Bounds.Y, widget.Bounds.Width, widget.Bounds.Height);
        }
    }

    internal void DrawTextRange(TextRange breakTextRange, LayoutWidget widget, string rangeText)
    {
        // These two marker strings are drawn as images, not text.
        if (rangeText == '\u0003'.ToString() || rangeText == '\u0004'.ToString())
        {
            DrawImage(breakTextRange, widget);
            return;
        }
        // Set before drawing, because DrawTextRun reads it for font lookup and the
        // table-of-contents check.
        CurrentTextRange = breakTextRange;

        float x = widget.Bounds.Left;
        float y = widget.Bounds.Top;
        float height = widget.Bounds.Height;

        StringFormat format = new StringFormat(get_StringFormt());

        if (breakTextRange.CharacterFormat.Bidi)
        {
            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        }
        else
        {
            format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
        }

        ParagraphLayoutInfo2 info = breakTextRange.m_layoutInfo as ParagraphLayoutInfo2;

        // When tab layout info exists, the leader is drawn unless the tab width was already set
        // from the indent. The range's text is then overwritten with a tab character.
        if (info != null)
        {
            if (!info.IsTabWidthUpdatedBasedOnIndent)
            {
                DrawRangeTabLeader(breakTextRange, widget, ref rangeText);
            }
            breakTextRange.Text = ControlChar.Tab;
        }

        SizeF size = new SizeF(widget.Widget.LayoutInfo.Size);

        // The U+0002 marker inside a footnote body is replaced by that footnote's ID.
        if (rangeText == '\u0002'.ToString() && breakTextRange.OwnerParagraph.OwnerTextBody.Owner is Footnote)
        {
            rangeText = ((breakTextRange.OwnerParagraph.OwnerTextBody.Owner as Footnote).m_layoutInfo as FootnoteLayoutInfo).FootnoteID;
        }
        // The paragraph's last item, when non-blank and unchanged, keeps its layout size and only
        // loses trailing whitespace. Any other range is measured again.
        if (breakTextRange.Owner is Paragraph && breakTextRange.Text == rangeText && breakTextRange.c_WMW() == (breakTextRange.OwnerParagraph.Items.Count - 1) && breakTextRange.Text.Trim() != string.Empty)
        {
            rangeText = rangeText.TrimEnd();
        }
        else
        {
            size = MeasureTextRange(breakTextRange, rangeText);
        }

        // SubWidth widens the measured rectangle.
        RectangleF rect = new RectangleF(x, y, size.Width + widget.SubWidth, height);

        ParagraphFormat paraFormat = null;

        if (breakTextRange.Owner is Paragraph)
            paraFormat = breakTextRange.OwnerParagraph.ParagraphFormat;

        CharacterFormat charFormat = breakTextRange.CharacterFormat;

        // Despite its name, isRtlQuotes is true for justified and distributed lines.
        bool isRtlQuotes = (widget.HorizontalAlign == HorizontalAlignment2.Distribute || widget.HorizontalAlign == HorizontalAlignment2.Justify);

        // Unjustified lines, and the last line of a justified paragraph, draw non-blank text with
        // the widget width as length. Distributed lines, and blank or non-final justified lines,
        // take the second branch.
        if ((!isRtlQuotes || widget.IsLastLine) && widget.HorizontalAlign != HorizontalAlignment2.Distribute && !IsBlankSpaceParagraph(rangeText))
        {
            DrawTextRun(rangeText, charFormat, paraFormat, rect, widget.Bounds.Width, widget);
        }
        else if (isRtlQuotes)
        {
            if (HasFollowingFloatingLayout(widget))
            {
                DrawTextRun(rangeText, charFormat, paraFormat, rect, widget.Bounds.Width, widget);
            }
            else
            {
                // The overload without a length argument is used when no floating layout follows.
                DrawTextRun(rangeText, charFormat, paraFormat, rect, widget);
            }
        }
        // Every range inside a hyperlink registers its bounds. The link stays current until a
        // range whose next sibling is a field-end mark.
        if (CurrentHyperlink != null)
        {
            RegisterHyperlink(CurrentHyperlink, widget.Bounds);
            if (breakTextRange.NextSibling is FieldMark && (breakTextRange.NextSibling as FieldMark).Type == FieldMarkType.FieldEnd)
                CurrentHyperlink = null;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Sets the texture style and color.
    /// </summary>
    /// <param name="textureStyle">The texture style.</param>
    /// <param name="foreColor">The texture foreground color.</param>
    /// <param name="backColor">The texture background color.</param>
    /// <param name="bounds">The paint bounds.</param>
    internal void FillTexture(TextureStyle textureStyle, Color foreColor, Color backColor, RectangleF bounds)
    {
        // An empty back colour is treated as white.
        if (backColor.IsEmpty)
            backColor = Color.White;  //Default background color

        // Percentage styles are parsed from the enum name. Texture20Percent becomes "20", and a
        // name containing "Pt" turns that into a decimal point. The invariant culture keeps '.' as
        // the decimal separator whatever the current culture.
        if (textureStyle.ToString().Contains("Percent"))
        {
            string s = textureStyle.ToString().Replace("Texture", "").Replace("Percent", "").Replace("Pt", ".");
            float perValue = float.Parse(s, CultureInfo.InvariantCulture);
            Color resColor = BlendColors(foreColor, backColor, perValue);
            get_PDFGraphics().DrawRectangle(CreateSolidBrush(resColor), bounds);
        }
        // DrawTextureFill runs for every style, including percentage styles after their blended
        // rectangle has been filled.
        DrawTextureFill(textureStyle, foreColor, backColor, bounds);
    }
    #endregion
}
