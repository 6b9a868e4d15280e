/*
 * Measures text runs for the Word-to-PDF renderer and answers layout questions about the current
 * paragraph, cell, shape, header and watermark. MeasureTextRange picks a run's font and format and
 * then calls one of the MeasureText overloads. When the run's font differs from its Latin font and
 * the text holds East Asian characters, the call goes through MeasureMixedScriptWidth, which
 * measures alternating script segments one at a time. Small caps, character spacing and scaling
 * are then applied to the size. Several checks read the shared CurrentTextRange and
 * CurrentParagraph state, so they rely on the caller having set these first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using ComponentPro.Word;
using ComponentPro.Pdf.Graphics;
using Field = ComponentPro.Word.WordField;

internal partial class WordPdfRenderer : RendererBase
{
    /// <summary>
    /// Scans only the siblings after the current run in its owner paragraph, so a BookmarkEnd
    /// placed before the run is not found; returns on the first name match.
    /// </summary>
    private bool HasFollowingBookmarkEnd(string bookmarkName)
    {
        Paragraph paragraph = this.CurrentTextRange.OwnerParagraph;
        int start = paragraph.ChildEntities.IndexOf(this.CurrentTextRange) + 1;
        for (int i = start; i < paragraph.ChildEntities.Count; i++)
        {
            if (paragraph.ChildEntities[i] is BookmarkEnd && (paragraph.ChildEntities[i] as BookmarkEnd).Name == bookmarkName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the text is exactly one space and the current paragraph has empty text and no
    /// items; a null current paragraph gives false.
    /// </summary>
    internal bool IsBlankSpaceParagraph(string text)
    {
        bool result = false;
        if (text == " " && this.CurrentParagraph != null && this.CurrentParagraph.Text == "" && this.CurrentParagraph.Items.Count == 0)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Looks only at the first line of the widget and skips bookmark start and end markers. The
    /// first other child decides the answer: it returns true only when that child is a Break that
    /// is not a line break and the paragraph is not in a cell. Any other content, a line break, or
    /// an in-cell paragraph ends the scan with false.
    /// </summary>
    internal bool HasLeadingContent(LayoutWidget widget)
    {
        if (widget != null && widget.ChildWidgets.Count > 0)
        {
            LayoutWidget firstLine = widget.ChildWidgets[0];
            for (int i = 0; i < firstLine.ChildWidgets.Count; i++)
            {
                LayoutWidget child = firstLine.ChildWidgets[i];
                if (!(child.Widget is BookmarkStart) && !(child.Widget is BookmarkEnd))
                {
                    if (!(child.Widget is Break) || (child.Widget as Break).BreakType == BreakType.LineBreak || this.FindWidgetParagraph(widget).IsInCell)
                    {
                        break;
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Can and both hexagon shapes return false; every other shape type returns true.
    /// </summary>
    private bool ShouldSkipShapeType(AutoShapeType shapeType)
    {
        switch (shapeType)
        {
            case AutoShapeType.Can:
            case AutoShapeType.HexagonHorizontal:
            case AutoShapeType.HexagonVertical:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Accepts either a plain TextRange or a SplitTextWidget whose real widget is a TextRange. It
    /// is true only for a run made of exactly one U+001F character that was laid out with a
    /// positive width.
    /// </summary>
    private bool IsUnitSeparatorVisible(LayoutWidget widget)
    {
        bool visible = false;
        if (widget != null)
        {
            TextRange textRange = (widget.Widget is TextRange) ? (widget.Widget as TextRange) : ((widget.Widget is SplitTextWidget) ? ((widget.Widget as SplitTextWidget).RealStringWidget as TextRange) : null);
            if (textRange != null && textRange.Text == '\u001F'.ToString() && widget.Bounds.Width > 0f)
            {
                visible = true;
            }
        }
        return visible;
    }

    /// <summary>
    /// Climbs out of nested tables: from a cell it goes to the owner of that cell's table, and
    /// repeats while the result is still a cell. It then tests whether the first non-cell container
    /// is owned by a TextBox. A node that is not a cell at the start gives false at once.
    /// </summary>
    private bool IsNestedInTextBox(Node node)
    {
        if (!(node is TableCell))
        {
            return false;
        }
        while (node is TableCell)
        {
            node = (node as TableCell).OwnerRow.OwnerTable.Owner;
        }
        return node.Owner is TextBox;
    }

    internal bool HasPictureFill(TextBox textBox)
    {
        return textBox.TextBoxFormat.FillEfects.Picture != null;
    }

    /// <summary>
    /// Applies only to horizontal text in a paragraph inside a cell. It walks up until it reaches
    /// the nearest TableRow or Shape, keeping the last TableCell seen, which is the cell directly
    /// under that row.
    /// </summary>
    private bool IsBelowCellOrShape(LayoutWidget widget)
    {
        if (widget == null || widget.Widget.LayoutInfo.IsVerticalText || this.CurrentParagraph == null || !this.CurrentParagraph.IsInCell)
        {
            return false;
        }
        LayoutWidget owner = widget.Owner;
        LayoutWidget cell = widget.Owner;
        while (owner != null && !(owner.Widget is TableRow) && !(owner.Widget is Shape))
        {
            if (owner.Widget is TableCell)
            {
                cell = owner;
            }
            owner = owner.Owner;
        }
        // Cells that start a vertical merge are left out. Both edges are rounded to two decimals
        // before comparing, so a top of 100.004 against a row bottom of 99.996 rounds to 100.0 on
        // each side and counts as below.
        if (cell != null && cell.Widget is TableCell && !((CellLayoutInfo)cell.Widget.LayoutInfo).IsRowMergeStart && owner != null && owner.Widget is TableRow)
        {
            RectangleF bounds = widget.Bounds;
            float top = bounds.Y;
            return Math.Round((double)top, 2) >= Math.Round((double)owner.Bounds.Bottom, 2);
        }
        if (owner != null && owner.Widget is Shape)
        {
            RectangleF bounds = widget.Bounds;
            float top = bounds.Y;
            return Math.Round((double)top, 2) >= Math.Round((double)((Shape)owner.Widget).TextLayoutingBounds.Bottom, 2);
        }
        return false;
    }

    /// <summary>
    /// The scan starts at the widget's own index, so the widget itself counts. It returns true if
    /// it or any later sibling has a ParagraphLayoutInfo2 as layout info. A widget that is missing
    /// from its owner's children gives false.
    /// </summary>
    private bool HasFollowingFloatingLayout(LayoutWidget widget)
    {
        int index = widget.Owner.ChildWidgets.IndexOf(widget);
        if (index >= 0)
        {
            for (int i = index; i < widget.Owner.ChildWidgets.Count; i++)
            {
                if (widget.Owner.ChildWidgets[i].Widget.LayoutInfo is ParagraphLayoutInfo2)
                {
                    return true;
                }
            }
        }
        return false;
    }

    internal bool IsTableOfContentsEntry(TextRange textRange)
    {
        // A run counts as a contents entry when the first child of its paragraph is a
        // TableOfContent, or a hyperlink field whose bookmark name starts with "_Toc".
        return textRange != null && textRange.Owner is Paragraph && textRange.OwnerParagraph.ChildEntities.FirstItem != null && (textRange.OwnerParagraph.ChildEntities.FirstItem is TableOfContent || (textRange.OwnerParagraph.ChildEntities.FirstItem is Field && (textRange.OwnerParagraph.ChildEntities.FirstItem as Field).FieldType == FieldType.FieldHyperlink && new Hyperlink(textRange.OwnerParagraph.ChildEntities.FirstItem as Field).BookmarkName != null && new Hyperlink(textRange.OwnerParagraph.ChildEntities.FirstItem as Field).BookmarkName.StartsWith("_Toc")));
    }

    internal bool HasNonAsciiChars(string text)
    {
        // Each ASCII character encodes to one UTF-8 byte and every other character to two or more,
        // so the counts differ once any non-ASCII character is present. For example, "é" is 1
        // character but 2 bytes.
        return text != null && Encoding.UTF8.GetByteCount(text) != text.Length;
    }

    internal bool ContainsEastAsianChars(string text)
    {
        bool found = false;
        if (text != null)
        {
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // The code points tested are U+3000–U+30FF, U+FF00–U+FFEF, U+4E00–U+9FEF,
                // U+3400–U+4DBF, U+AC00–U+FFEF and U+0D80–U+0DFF. The first match stops the scan.
                if ((c >= '\u3000' && c <= '\u30FF') || (c >= '\uFF00' && c <= '\uFFEF') || (c >= '\u4E00' && c <= '\u9FEF') || (c >= '\u3400' && c <= '\u4DBF') || (c >= '\uAC00' && c <= '\uFFEF') || (c >= '\u0D80' && c <= '\u0DFF'))
                {
                    found = true;
                    break;
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Only pictures and shapes that do not wrap inline are checked, and each one is judged by its
    /// z-order against the watermark. The method returns on the first hit.
    /// </summary>
    private bool ParagraphHasWrappingObjectAbove(Paragraph paragraph, LayoutContext context)
    {
        bool found = false;
        for (int i = 0; i < paragraph.ChildEntities.Count; i++)
        {
            if (paragraph.ChildEntities[i] is Picture)
            {
                if ((paragraph.ChildEntities[i] as Picture).TextWrappingStyle != TextWrappingStyle.Inline)
                {
                    Picture picture = paragraph.ChildEntities[i] as Picture;
                    found = this.IsBeforeWatermark(picture.ZOrder, picture.IsBelowText, context);
                }
            }
            else if (paragraph.ChildEntities[i] is Shape && (paragraph.ChildEntities[i] as Shape).WrapFormat.TextWrappingStyle != TextWrappingStyle.Inline)
            {
                Shape shape = paragraph.ChildEntities[i] as Shape;
                found = this.IsBeforeWatermark(shape.ZOrderPosition, shape.IsBelowText, context);
            }
            if (found)
            {
                return true;
            }
        }
        return found;
    }

    /// <summary>
    /// Recurses through every cell of every row, checking paragraphs and nested tables. It returns
    /// true on the first hit.
    /// </summary>
    private bool TableHasWrappingObjectAbove(Table table, LayoutContext context)
    {
        bool found = false;
        for (int row = 0; row < table.Rows.Count; row++)
        {
            for (int column = 0; column < table.Rows[row].Cells.Count; column++)
            {
                TableCell cell = table.Rows[row].Cells[column];
                for (int i = 0; i < cell.ChildEntities.Count; i++)
                {
                    if (cell.ChildEntities[i] is Paragraph)
                    {
                        found = this.ParagraphHasWrappingObjectAbove(cell.ChildEntities[i] as Paragraph, context);
                    }
                    else if (cell.ChildEntities[i] is Table)
                    {
                        found = this.TableHasWrappingObjectAbove(cell.ChildEntities[i] as Table, context);
                    }
                    if (found)
                    {
                        return true;
                    }
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Expects the first page widget to wrap a HeaderFooter and scans its top-level paragraphs and
    /// tables with the same rules as the body checks.
    /// </summary>
    private bool HeaderHasWrappingObject(LayoutContext context)
    {
        bool found = false;
        HeaderFooter header = context.PageWidgets[0].Widget as HeaderFooter;
        for (int i = 0; i < header.ChildEntities.Count; i++)
        {
            if (header.ChildEntities[i] is Paragraph)
            {
                Paragraph paragraph = header.ChildEntities[i] as Paragraph;
                found = this.ParagraphHasWrappingObjectAbove(paragraph, context);
            }
            else if (header.ChildEntities[i] is Table)
            {
                Table table = header.ChildEntities[i] as Table;
                found = this.TableHasWrappingObjectAbove(table, context);
            }
            if (found)
            {
                return true;
            }
        }
        return found;
    }

    /// <summary>
    /// The compatibility mode is compared as a string. In Word2013 mode only a z-order below the
    /// watermark's OrderIndex counts; in every other mode an object placed behind text counts as
    /// well.
    /// </summary>
    private bool IsBeforeWatermark(int orderIndex, bool isBelowText, LayoutContext context)
    {
        if (context.DocSection.Document.Settings.CompatibilityMode.ToString() == "Word2013")
        {
            if (orderIndex < context.DocSection.Document.Watermark.OrderIndex)
            {
                return true;
            }
        }
        else if (orderIndex < context.DocSection.Document.Watermark.OrderIndex || isBelowText)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A limit of -1 means no right edge was found, and then neither the return value nor the width
    /// changes. The TextBox lookup reads widget.Owner before the cell and section walks below reuse
    /// the owner variable.
    /// </summary>
    private bool TryClampToColumn(LayoutWidget widget, ref float width, RectangleF bounds)
    {
        float limit = -1f;
        if (widget != null && !widget.Widget.LayoutInfo.IsVerticalText && this.CurrentParagraph != null)
        {
            LayoutWidget owner = widget.Owner;
            TextBox textBox = (owner.Widget is Node) ? (this.FindContainerNode(owner.Widget as Node) as TextBox) : null;
            if (this.CurrentParagraph.IsInCell)
            {
                // Climbs to the nearest TableRow and keeps the last cell seen, whose right edge
                // becomes the limit.
                LayoutWidget cell = widget.Owner;
                while (owner != null && !(owner.Widget is TableRow))
                {
                    if (owner.Widget is TableCell)
                    {
                        cell = owner;
                    }
                    owner = owner.Owner;
                }
                if (cell != null && cell.Widget is TableCell)
                {
                    limit = cell.Bounds.Right;
                }
            }
            else if (this.CurrentParagraph.OwnerTextBody.Owner is Shape)
            {
                limit = ((Shape)this.CurrentParagraph.OwnerTextBody.Owner).TextLayoutingBounds.Right;
            }
            else if (textBox != null)
            {
                limit = textBox.TextLayoutingBounds.Right;
                // The right internal margin is added only when the text box has an explicit
                // positive width.
                if (textBox.TextBoxFormat.Width > 0f)
                {
                    limit += textBox.TextBoxFormat.InternalMargin.Right;
                }
            }
            else if (this.CurrentParagraph.ParagraphFormat.HasFrame)
            {
                // A framed paragraph uses its own right edge as the limit, so its width is never
                // shortened here.
                limit = bounds.Right;
            }
            else
            {
                Node container = this.FindContainerNode(this.CurrentParagraph);
                while (owner != null && (!(owner.Widget is Section) && (!(owner.Widget is ContainerWidget) || !(((ContainerWidget)owner.Widget).RealWidgetContainer is Section))))
                {
                    owner = owner.Owner;
                }
                if (owner != null && container is Section && (container as Section).Columns.Count > 1)
                {
                    // The last column gets no limit. For any other column the limit is the section
                    // widget's X plus that column's width plus half its spacing; for example, 72 +
                    // 200 + 36/2 = 290.
                    int columnIndex = this.FindColumnIndex(container as Section, owner.Bounds);
                    if (columnIndex != (container as Section).Columns.Count - 1)
                    {
                        limit = owner.Bounds.X + (container as Section).Columns[columnIndex].Width + (container as Section).Columns[columnIndex].Space / 2f;
                    }
                }
            }
        }
        // Bounds that start past the limit return true so the caller can treat the widget as
        // outside the column. Bounds that only overhang it are shortened instead: X 250 with width
        // 60 reaches 310 > 290, so the width becomes 40 and the result is false.
        if (limit > 0f && bounds.X > limit)
        {
            return true;
        }
        if (limit > 0f && bounds.Right > limit)
        {
            width = limit - bounds.X;
        }
        return false;
    }

    internal SizeF GetScaledPictureSize(Picture picture)
    {
        float width;
        float height;
        // WidthScale and HeightScale are percentages; for example, a 200×100 image at 50% and 150%
        // gives 100×150.
        SizeF size = picture.ImageSize;
        width = size.Width * picture.WidthScale / 100f;
        height = picture.ImageSize.Height * picture.HeightScale / 100f;
        return new SizeF(width, height);
    }

    /// <summary>
    /// Builds a size from the picture's rounded aspect ratio times (font size − 2); the 12-point
    /// branch gives the same 10 the formula would. The font size is raised to at least 4. Ratios
    /// are rounded away from zero, and a ratio that rounds to 0 becomes 1. For example, a 100×50
    /// picture at 14 points gives ratios 2 and 1 (0.5 rounds up), so the size is 24×12.
    /// </summary>
    internal SizeF GetPictureSizeForFont(Picture picture, Font font)
    {
        SizeF size = this.GetScaledPictureSize(picture);
        float fontSize = (font.Size <= 4f) ? 4f : font.Size;
        float widthRatio = (float)Math.Round((double)(size.Width / size.Height), MidpointRounding.AwayFromZero);
        float heightRatio = (float)Math.Round((double)(size.Height / size.Width), MidpointRounding.AwayFromZero);
        widthRatio = ((widthRatio <= 0f) ? 1f : widthRatio);
        heightRatio = ((heightRatio <= 0f) ? 1f : heightRatio);
        size.Width = ((fontSize == 12f) ? (widthRatio * 10f) : (widthRatio * (fontSize - 12f + 10f)));
        size.Height = ((fontSize == 12f) ? (heightRatio * 10f) : (heightRatio * (fontSize - 12f + 10f)));
        return size;
    }

    /// <summary>
    /// Uppercase letters and non-letter characters other than a space are measured with the full
    /// font. Lowercase letters and spaces are uppercased and measured with a font at 80% of the
    /// size, falling back to 2 points when 80% is not above 3. A 10-point font therefore uses 8,
    /// and a 3-point font uses 2. Only the width is replaced, so the caller's height stays.
    /// </summary>
    private void MeasureSmallCaps(string text, ref SizeF size, Font font, StringFormat format, CharacterFormat characterFormat)
    {
        Font smallFont = new Font(font.Name, (float)((font.Size * 0.8 > 3.0) ? (font.Size * 0.8) : 2.0), font.Style);
        string upperText = string.Empty;
        string lowerText = string.Empty;
        int i;
        char c;
        for (i = 0; i < text.Length; i++)
        {
            c = text[i];
            if (char.IsUpper(c) || (!char.IsLetter(c) && !c.Equals(ControlChar.SpaceChar)))
            {
                upperText += c.ToString();
            }
            else
            {
                lowerText += c.ToString();
            }
        }
        float width;
        // Kerned fonts are measured on the graphics from get_Graphics and others on
        // get_GraphicsBmp, the same split the other measuring methods use.
        if (characterFormat.IsKernFont)
        {
            width = this.get_Graphics().MeasureString(upperText, font, new PointF(0f, 0f), format).Width;
            width += this.get_Graphics().MeasureString(lowerText.ToUpper(), smallFont, new PointF(0f, 0f), format).Width;
        }
        else
        {
            width = this.get_GraphicsBmp().MeasureString(upperText, font, new PointF(0f, 0f), format).Width;
            width += this.get_GraphicsBmp().MeasureString(lowerText.ToUpper(), smallFont, new PointF(0f, 0f), format).Width;
        }
        size.Width = width;
    }

    internal SizeF MeasureText(string text, Font font, StringFormat format)
    {
        return this.MeasureText(text, font, format, null, false);
    }

    internal SizeF MeasureText(string text, Font font, StringFormat format, CharacterFormat characterFormat, bool keepHeight)
    {
        return this.MeasureText(text, font, format, characterFormat, keepHeight, false);
    }

    /// <summary>
    /// This overload takes the width from MeasureMixedScriptWidth. Unlike the six-argument
    /// overload, it applies no character scaling, no AllCaps and no 4000-character cap;
    /// MeasureTextRange uppercases the text before calling it.
    /// </summary>
    internal SizeF MeasureText(string text, Font font, Font latinFont, StringFormat format, CharacterFormat characterFormat)
    {
        float spacing = 0f;
        if (characterFormat != null)
        {
            spacing = characterFormat.CharacterSpacing;
        }
        if (text == null || text.Length == 0)
        {
            return SizeF.Empty;
        }
        // U+001E and the soft hyphen U+00AD are measured as a plain hyphen.
        text = text.Replace('\u001E'.ToString(), "-");
        text = text.Replace('\u00AD'.ToString(), "-");
        if (format == null)
        {
            format = this.get_StringFormt();
        }
        string fontName = font.Name;
        // For Arial Unicode MS the bold style is removed before measuring.
        if (fontName == "Arial Unicode MS")
        {
            FontStyle style = font.Style;
            style &= ~FontStyle.Bold;
            font = new Font(fontName, font.Size, style);
        }
        SizeF size = this.MeasureMixedScriptWidth(text, font, latinFont, format, characterFormat);
        Font scaledFont = (characterFormat != null && characterFormat.SubSuperScript != SubSuperScript.None) ? new Font(fontName, this.GetFontScale(font), font.Style) : font;
        if (characterFormat != null && characterFormat.SmallCaps)
        {
            // Small caps replaces the width just computed by the mixed-script pass.
            this.MeasureSmallCaps(text, ref size, scaledFont, format, characterFormat);
        }
        if (spacing != 0f)
        {
            // Spacing is added once per character; for example, 5 characters at 1.5 add 7.5.
            size.Width += text.Length * spacing;
        }
        if (characterFormat == null || (!characterFormat.ComplexScript && text.Trim(new char[]
        {
            ' '
        }) != ""))
        {
            // The height is replaced by the Arial Unicode MS line height unless the format is
            // complex script or the text is only spaces.
            if (fontName == "Arial Unicode MS")
            {
                size.Height = this.GetLineHeight(font, false);
            }
        }
        return size;
    }

    internal SizeF MeasureText(string text, Font font, StringFormat format, CharacterFormat characterFormat, bool keepHeight, bool ignoreScaling)
    {
        float spacing = 0f;
        float scaling = 0f;
        if (characterFormat != null)
        {
            spacing = characterFormat.CharacterSpacing;
            scaling = characterFormat.Scaling;
        }
        if (text == null || text.Length == 0)
        {
            return SizeF.Empty;
        }
        text = text.Replace('\u001E'.ToString(), "-");
        text = text.Replace('\u00AD'.ToString(), "-");
        if (format == null)
        {
            format = new StringFormat(this.get_StringFormt());
        }
        string fontName = font.Name;
        if (fontName == "Arial Unicode MS")
        {
            FontStyle style = font.Style;
            style &= ~FontStyle.Bold;
            font = new Font(fontName, font.Size, style);
        }
        SizeF size = SizeF.Empty;
        int maxLength;
        // Only the first 4000 characters are measured.
        if (text.Length > 4000)
        {
            maxLength = 4000;
            text = text.Substring(0, maxLength);
        }
        if (characterFormat != null && characterFormat.AllCaps)
        {
            text = text.ToUpper();
        }
        StringBuilder builder = new StringBuilder(text);
        builder = builder.Replace('\u001E'.ToString(), "-");
        if (fontName == "Arial Narrow" && font.Style == FontStyle.Bold)
        {
            builder = builder.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
        }
        builder = builder.Replace('\u00AD'.ToString(), "-");
        text = builder.ToString();
        // A subscript or superscript run is measured with the size returned by GetFontScale. The
        // kerned branch below still uses the unscaled font.
        Font scaledFont = (characterFormat != null && characterFormat.SubSuperScript != SubSuperScript.None) ? new Font(fontName, this.GetFontScale(font), font.Style) : font;
        if (characterFormat != null && characterFormat.IsKernFont)
        {
            size = this.get_Graphics().MeasureString(text.ToString(), font, new PointF(0f, 0f), format);
        }
        else
        {
            size.Width = this.get_GraphicsBmp().MeasureString(text, scaledFont, new PointF(0f, 0f), format).Width;
            // The height comes from measuring just the first character with the unscaled font, so
            // it does not depend on the text's length or on the sub/superscript size.
            size.Height = this.get_Graphics().MeasureString(text[0].ToString(), font, new PointF(0f, 0f), format).Height;
        }
        if (characterFormat != null && characterFormat.SmallCaps)
        {
            this.MeasureSmallCaps(text, ref size, scaledFont, format, characterFormat);
        }
        // Scaling is a percentage applied to the width only; for example, 80 turns a width of 50
        // into 40. Callers that have already applied it pass ignoreScaling.
        if (characterFormat != null && scaling != 100f && !ignoreScaling)
        {
            size = new SizeF(size.Width * (scaling / 100f), size.Height);
        }
        if (spacing != 0f)
        {
            size.Width += text.Length * spacing;
        }
        // With keepHeight set, the measured height is kept even for Arial Unicode MS.
        if (!keepHeight && (characterFormat == null || (!characterFormat.ComplexScript && text != "")))
        {
            if (fontName == "Arial Unicode MS")
            {
                size.Height = this.GetLineHeight(font, false);
            }
        }
        return size;
    }

    internal SizeF MeasureTextRange(TextRange textRange, string text)
    {
        Paragraph paragraph = textRange.OwnerParagraph;
        CharacterFormat characterFormat = textRange.CharacterFormat;
        string trimmed = textRange.Text.Trim(new char[]
        {
            ' '
        });
        // A run that is empty or only spaces and makes up the whole paragraph text is measured
        // with the paragraph mark's character format.
        if (trimmed == string.Empty && paragraph != null && paragraph.Text == textRange.Text)
        {
            characterFormat = paragraph.BreakCharacterFormat;
        }
        // A font already stored in the run's layout info is reused; otherwise GetRunFont builds
        // one from the chosen character format.
        Font font = (textRange.m_layoutInfo != null && textRange.m_layoutInfo.Font != null) ? textRange.m_layoutInfo.Font.ToFont() : this.GetRunFont(textRange, characterFormat, text);
        StringFormat format = new StringFormat(this.get_StringFormt());
        if (characterFormat.Bidi)
        {
            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        }
        else
        {
            format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
        }
        // For contents entries, the right-to-left flag is taken from the paragraph style instead
        // of the run.
        if (this.IsTableOfContentsEntry(textRange) && textRange.OwnerParagraph.ParaStyle != null)
        {
            format = new StringFormat(this.get_StringFormt());
            if ((textRange.OwnerParagraph.ParaStyle as Style).CharacterFormat.Bidi)
            {
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            else
            {
                format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            }
        }
        if (text != null && characterFormat.AllCaps)
        {
            text = text.ToUpper();
        }
        Font latinFont = this.CreateNonFarEastFont(font, characterFormat);
        SizeF size;
        // The mixed-script path is taken only when the Latin font has a different name and the
        // text holds at least one East Asian character; all other text takes the single-font
        // overload.
        if (font.Name != latinFont.Name && this.ContainsEastAsianChars(text))
        {
            size = this.MeasureText(text, font, latinFont, format, characterFormat);
        }
        else
        {
            size = this.MeasureText(text, font, format, characterFormat, false);
        }
        return size;
    }

    /// <summary>
    /// The width is the sum of alternating segments: each run of East Asian characters is measured
    /// with the main font and each run of other characters with latinFont. For "ab漢字c", "ab" is
    /// measured when 漢 arrives, "漢字" when c arrives, and "c" after the loop.
    /// </summary>
    private SizeF MeasureMixedScriptWidth(string text, Font font, Font latinFont, StringFormat format, CharacterFormat characterFormat)
    {
        char[] chars = text.ToCharArray();
        string latinText = null;
        string eastAsianText = null;
        // Arial and Times New Roman are replaced by Arial Unicode MS for the East Asian segments
        // and for the height.
        if (font.Name == "Arial" || font.Name == "Times New Roman")
        {
            font = new Font("Arial Unicode MS", font.Size, font.Style);
        }
        if (font.Name == "Arial Narrow" && font.Style == FontStyle.Bold)
        {
            text = text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
        }
        float width = 0f;
        for (int i = 0; i < chars.Length; i++)
        {
            if (!this.ContainsEastAsianChars(chars[i].ToString()))
            {
                // Appending a char to a null string gives a one-character string, so the null
                // buffer needs no setup.
                latinText += chars[i];
                if (eastAsianText != null)
                {
                    Font eastAsianFont = (characterFormat != null && characterFormat.SubSuperScript != SubSuperScript.None) ? new Font(font.Name, this.GetFontScale(font), font.Style) : font;
                    if (characterFormat.IsKernFont)
                    {
                        width += this.get_Graphics().MeasureString(eastAsianText, eastAsianFont, new PointF(0f, 0f), format).Width;
                    }
                    else
                    {
                        width += this.get_GraphicsBmp().MeasureString(eastAsianText, eastAsianFont, new PointF(0f, 0f), format).Width;
                    }
                    eastAsianText = null;
                }
            }
            else
            {
                eastAsianText += chars[i];
                if (latinText != null)
                {
                    Font runFont = (characterFormat != null && characterFormat.SubSuperScript != SubSuperScript.None) ? new Font(latinFont.Name, this.GetFontScale(latinFont), latinFont.Style) : latinFont;
                    if (characterFormat.IsKernFont)
                    {
                        width += this.get_Graphics().MeasureString(latinText, runFont, new PointF(0f, 0f), format).Width;
                    }
                    else
                    {
                        width += this.get_GraphicsBmp().MeasureString(latinText, runFont, new PointF(0f, 0f), format).Width;
                    }
                    latinText = null;
                }
            }
        }
        // When the loop ends, at most one buffer still holds text, because a switch of script
        // always flushes the other buffer.
        if (eastAsianText != null)
        {
            Font eastAsianFont = (characterFormat != null && characterFormat.SubSuperScript != SubSuperScript.None) ? new Font(font.Name, this.GetFontScale(font), font.Style) : font;
            if (characterFormat.IsKernFont)
            {
                width += this.get_Graphics().MeasureString(eastAsianText, eastAsianFont, new PointF(0f, 0f), format).Width;
            }
            else
            {
                width += this.get_GraphicsBmp().MeasureString(eastAsianText, eastAsianFont, new PointF(0f, 0f), format).Width;
            }
        }
        else if (latinText != null)
        {
            Font runFont = (characterFormat != null && characterFormat.SubSuperScript != SubSuperScript.None) ? new Font(latinFont.Name, this.GetFontScale(latinFont), latinFont.Style) : latinFont;
            if (characterFormat.IsKernFont)
            {
                width += this.get_Graphics().MeasureString(latinText, runFont, new PointF(0f, 0f), format).Width;
            }
            else
            {
                width += this.get_GraphicsBmp().MeasureString(latinText, runFont, new PointF(0f, 0f), format).Width;
            }
        }
        // The height comes from the first character in the main font; only the width is replaced
        // by the summed segments.
        SizeF size = this.get_Graphics().MeasureString(text[0].ToString(), font, new PointF(0f, 0f), format);
        size.Width = width;
        return size;
    }

    /// <summary>
    /// Merges the run with the TextRange widgets that follow it on the same line while they share
    /// its underline format and paragraph and still need an underline. Each merged widget's width
    /// is added to width. On return, index points at the last widget merged.
    /// </summary>
    private string JoinFollowingTextRuns(LayoutWidget line, TextRange textRange, ref int index, ref float width)
    {
        string text = textRange.Text;
        for (int i = index + 1; i < line.ChildWidgets.Count; i++)
        {
            index = i;
            TextRange next = line.ChildWidgets[index].Widget as TextRange;
            if (next == null || (!next.CharacterFormat.HasSameUnderline(textRange.CharacterFormat) || next.OwnerParagraph != textRange.OwnerParagraph || !this.ShouldUnderlineWidget(line.ChildWidgets[index])))
            {
                // Steps index back so it points at the last widget that was merged, not the one
                // that stopped the loop.
                index = index - 1;
                break;
            }
            string nextText = next.Text;
            // A footnote marker character U+0002 in a footnote paragraph is replaced by the ID
            // stored in that footnote's layout info.
            if (nextText == '\u0002'.ToString() && next.OwnerParagraph.OwnerTextBody.Owner is Footnote)
            {
                nextText = ((FootnoteLayoutInfo)((Footnote)next.OwnerParagraph.OwnerTextBody.Owner).m_layoutInfo).FootnoteID;
            }
            // Trailing whitespace is trimmed when c_WMW() equals the paragraph's last item index
            // and the text is not blank; an empty char array makes TrimEnd remove whitespace.
            if (next.Owner is Paragraph && next.Text == nextText && next.c_WMW() == next.OwnerParagraph.Items.Count - 1 && next.Text.Trim() != string.Empty)
            {
                nextText = nextText.TrimEnd(new char[0]);
            }
            width += line.ChildWidgets[index].Bounds.Width;
            text += nextText;
        }
        return text;
    }

    private void DrawPdfString(string text, PdfFont font, PdfBrush brush, float x, float y, PdfStringFormat format)
    {
        // A zero-size rectangle places the string at x, y without a layout box.
        this.get_PDFGraphics().DrawString(text, font, brush, new RectangleF(x, y, 0f, 0f), format);
    }

    /// <summary>
    /// Scales by (scale, −scale), multiplies by the given matrix and then flips the Y axis with (1,
    /// −1). The order of the three steps matters because matrix products do not commute.
    /// </summary>
    private MatrixBuilder CreateRotationMatrix(Matrix matrix, float scale)
    {
        MatrixBuilder result = new MatrixBuilder();
        MatrixBuilder source = new MatrixBuilder();
        source.Matrix = matrix;
        result.Scale(scale, -scale);
        result.Multiply(source);
        result.Scale(1f, -1f);
        return result;
    }

    private double RadiansToDegrees(double radians)
    {
        // Multiplies by 180/π, so π radians gives 180 degrees.
        return radians * 57.29577951308232;
    }
}
