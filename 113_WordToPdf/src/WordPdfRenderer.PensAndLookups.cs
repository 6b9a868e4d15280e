using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.IO;

using ComponentPro.Word;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Graphics;

internal partial class WordPdfRenderer : RendererBase  {
	#region Methods
    #region Private Methodes

    /// <summary>
    /// Gets start&end point of border offset line.
    /// </summary>
    /// <param name="sec">Section's page setup</param>
    /// <param name="headerRect">Layouted header rectangle</param>
    /// <param name="pageRect">Page number row rectangle</param>
    /// <param name="footerRect">Layouted header rectangle</param>
    /// <returns>Start&end point of border offset line</returns>
    private PointF[] ComputeLeftBorderPoints(PageSetup sec, RectangleF headerRect, RectangleF pageRect, RectangleF footerRect) {
        float leftSpace = sec.Borders.Left.Space;
        float rightSpace = sec.Borders.Right.Space;
        float topSpace = sec.Borders.Top.Space;
        float bottomSpace = sec.Borders.Bottom.Space;
        float DocumentFooterTop = sec.PageSize.Height - sec.Margins.Bottom;
        PointF[] point = new PointF[2];
        // The vertical extent depends on which areas the page border surrounds. Surrounding the
        // header starts the line above the header. Otherwise it starts at footerRect.Y.
        // Surrounding the footer ends it below pageRect. Otherwise it ends at the bottom margin
        // line. The border's Space values push the line outward.
        if (sec.Document.BordersSurroundHeader && sec.Document.BordersSurroundFooter) {
            point[0] = new PointF(headerRect.X - leftSpace, headerRect.Y - topSpace);
            point[1] = new PointF(headerRect.X - leftSpace, pageRect.Bottom + bottomSpace);
        } else if (sec.Document.BordersSurroundHeader) {
            point[0] = new PointF(headerRect.X - leftSpace, headerRect.Y - topSpace);
            point[1] = new PointF(headerRect.X - leftSpace, DocumentFooterTop + bottomSpace);
        } else if (sec.Document.BordersSurroundFooter) {
            point[0] = new PointF(headerRect.X - leftSpace, footerRect.Y - topSpace);
            point[1] = new PointF(headerRect.X - leftSpace, pageRect.Bottom + bottomSpace);
        } else {
            point[0] = new PointF(headerRect.X - leftSpace, footerRect.Y - topSpace);
            point[1] = new PointF(headerRect.X - leftSpace, DocumentFooterTop + bottomSpace);
        }
        return point;
    }


    /// <summary>
    /// Counts width of bordering box.
    /// If space==3: X=space+width+space+space+width+space, if(space==1) X= width.
    /// </summary>
    /// <param name="widths">Pdf widths</param>
    /// <param name="left">True if get left border width, false - for right</param>
    /// <returns>Width count</returns>
    private float SumBorderSpacing(float[] widths, bool left) {
        float Actual = 0;
        // Five or more widths are read as line, gap, line, gap, line. The sum takes the outer line
        // on the requested side plus the three inner parts. Three or four widths are read as line,
        // gap, line. Fewer than three widths give 0.
        if (widths.Length > 4) {
            Actual += widths[1] + widths[2] + widths[3];
            return Actual += left ? widths[0] : widths[4];
        } else if (widths.Length > 2) {
            Actual += widths[1];
            return Actual += left ? widths[0] : widths[2];
        }
        return Actual;
    }

    /// <summary>
    /// Set index of tab.
    /// </summary>
    /// <param name="para">Paragraph where index is counting.</param>
    /// <param name="itemIndex">Item index.</param>
    /// <param name="tabIndex">Tab index.</param>
    /// <returns>Tab index width</returns>
    internal float MeasureLeadingTextWidth(Paragraph para, int itemIndex, int tabIndex) {
        float width = 0;
        if (para.ChildEntities.Count != 0) {
            int itemIndex1 = 0;
            bool skipedWidth = false;
            // FindDecimalBreakIndex accumulates the width of the items it passes into width and
            // reports, through itemIndex1 and skipedWidth, a split character and whether part of
            // the found range still has to be measured.
            int tabIndex1 = FindDecimalBreakIndex(para, itemIndex, tabIndex, ref width, ref itemIndex1, ref skipedWidth);
            if (para.ChildEntities[tabIndex1] is TextRange) {
                if (skipedWidth) {
                    // Only the text before the first occurrence of the split character is measured
                    // and added to the accumulated width.
                    string[] tabText = ((TextRange)para.ChildEntities[tabIndex1]).Text.Split((char)itemIndex1);
                    SizeF size = MeasureTextRange(((TextRange)para.ChildEntities[tabIndex1]), tabText[0]);
                    width += size.Width;
                }
            }
        }
        return width;
    }

    /// <summary>
    /// Set index of tab.
    /// </summary>
    /// <param name="para">Paragraph where index is counting.</param>
    /// <param name="itemIndex">Item index.</param>
    /// <param name="tabIndex">Tab index.</param>
    /// <returns>Tab index width</returns>
    internal float MeasureLeadingTextWidth(LayoutWidget para, int itemIndex, int tabIndex) {
        float width = 0;
        if (para.ChildWidgets.Count != 0) {
            int itemIndex1 = 0;
            bool skipedWidth = false;
            int tabIndex1 = FindDecimalBreakIndex(para, itemIndex, tabIndex, ref width, ref itemIndex1, ref skipedWidth);
            // A SplitTextWidget is measured with the font of its underlying TextRange, but only
            // its split-off text is measured.
            if (para.ChildWidgets[tabIndex1].Widget is TextRange && skipedWidth != false) {
                string[] tabText = ((TextRange)para.ChildWidgets[tabIndex1].Widget).Text.Split((char)itemIndex1);
                SizeF size = MeasureTextRange(((TextRange)para.ChildWidgets[tabIndex1].Widget), tabText[0]);
                width += size.Width;
            } else if (para.ChildWidgets[tabIndex1].Widget is SplitTextWidget) {
                if (skipedWidth) {
                    string[] tabText = ((SplitTextWidget)para.ChildWidgets[tabIndex1].Widget).SplittedText.Split((char)itemIndex1);
                    SizeF size = MeasureTextRange((((SplitTextWidget)para.ChildWidgets[tabIndex1].Widget).RealStringWidget as TextRange), tabText[0]);
                    width += size.Width;
                }
            }
        }
        return width;
    }

    /// <summary>
    /// Normalizes a line cap to a supported one.
    /// </summary>
    /// <param name="lineCap">Line cap to normalize.</param>
    /// <returns>Normalized PdfLineCap.</returns>
    private PdfLineCap NormalizeLineCap(PdfLineCap lineCap) {
        switch (lineCap) {
            case PdfLineCap.Round:
                return PdfLineCap.Round;
            case PdfLineCap.Square:
                return PdfLineCap.Square;
            // Any cap other than Round or Square becomes Flat.
            default:
                return PdfLineCap.Flat;
        }
    }

    /// <summary>
    /// Normalizes a line join to a supported one.
    /// </summary>
    /// <param name="lineJoin">Line join to normalize.</param>
    /// <returns>Normalized PdfLineJoin.</returns>
    private PdfLineJoin NormalizeLineJoin(PdfLineJoin lineJoin) {
        switch (lineJoin) {
            case PdfLineJoin.Miter:
                return PdfLineJoin.Miter;

            case PdfLineJoin.Bevel:
                return PdfLineJoin.Bevel;

            // Any join other than Miter or Bevel becomes Round.
            default:
                return PdfLineJoin.Round;
        }
    }

    /// <summary>
    /// Gets points for line to swaping width.
    /// </summary>
    /// <param name="shape">Shape.</param>
    /// <param name="shapeRect">Shape rectangle.</param>
    /// <returns>Array of 2 points for line.</returns>
    private PointF[] GetShapeLinePoints(Shape shape, RectangleF shapeRect) {
        PointF[] points = new PointF[2];
        // Flips swap the ends of the diagonal, so the line runs between the opposite corners that
        // match the flip.
        if (shape.FlipHorizantal && shape.FlipVertical) {
            points[0] = new PointF(shapeRect.Right, shapeRect.Bottom);
            points[1] = new PointF(shapeRect.X, shapeRect.Y);
        } else if (shape.FlipVertical) {
            points[0] = new PointF(shapeRect.X, shapeRect.Bottom);
            points[1] = new PointF(shapeRect.Right, shapeRect.Y);
        } else if (shape.FlipHorizantal) {
            points[0] = new PointF(shapeRect.Right, shapeRect.Y);
            points[1] = new PointF(shapeRect.X, shapeRect.Bottom);
        } else {
            points[0] = new PointF(shapeRect.X, shapeRect.Y);
            points[1] = new PointF(shapeRect.Right, shapeRect.Bottom);
        }
        return points;
    }

    /// <summary>
    /// Returns line width after converting from eighths of a point.
    /// </summary>
    /// <param name="cell">Cell.</param>
    /// <returns>Recalculated line width.</returns>
    internal float GetBorderLineWidth(BorderFormat cell) {
        float width = 0;
        if ((BorderStyle)(int)cell.BorderLineStyle != BorderStyle.None) {
            // LineWidth is in eighths of a point. For example, 6 gives 0.75 pt. Integer-sized
            // values below 8 can truncate to 0, which is then replaced by 0.75 pt so a visible
            // border never becomes invisible.
            width = cell.LineWidth / 8;
            if (width == 0)
                width = 0.75F;
        }
        return width;
    }

    /// <summary>
    /// Returns ballon border line width.
    /// </summary>
    /// <param name="picture">Picture to take ballon.</param>
    /// <returns>Ballon border line width.</returns>
    internal float GetPictureLineWidth(Picture picture) {
        float width = 0;
        if (picture.ShapeFormat != null && picture.ShapeFormat.HasLine) {
            if (picture.ShapeFormat.c_J0W.Options.c_SMG.ContainsKey(459)) {
                string lineWidth = picture.ShapeFormat.c_J0W.GetPropertyValue(459).ToString();
                if (float.TryParse(lineWidth, NumberStyles.Number, CultureInfo.InvariantCulture, out width))
                    width = (float)(width / 12700.0);
                else
                    width = 0.75F;
            } else
                width = 0.75F;
        }
        return width;
    }

    /// <summary>
    /// Returns list tab.
    /// </summary>
    /// <param name="para">paragraph.</param>
    /// <param name="format">list format.</param>
    /// <param name="format2">List format.</param>
    /// <returns>List tab.</returns>
    internal float GetListIndent(Paragraph para, ParagraphLayoutInfo format, ListFormat format2) {
        // The list tab starts negative, so the list value is placed to the left of the text start.
        // For example, ListTab 18 gives -18; a right-aligned value 6 wide then gives -24.
        float tab = -Math.Abs(format.ListTab);
        SizeF size = new SizeF();
        Font font = format.ListFont.ToFont();
        ListLevel level = format2.CurrentListLevel;
        if (format.CurrentListType == ListType.Bulleted && null != level.PicBullet) {
            // Picture bullets return the picture width as a positive value and skip the alignment
            // and right-to-left adjustments applied to text list values below.
            SizeF sz = GetPictureSizeForFont(level.PicBullet, font);
            return sz.Width;
        } else {
            size = MeasureText(format.ListValue, font, null, format.CharacterFormat, true);
            if (format.ListAlignment == ListNumberAlignment.Centered)
                tab -= size.Width / 2.0F;
            else if (format.ListAlignment == ListNumberAlignment.Right)
                tab -= size.Width;
            // For right-to-left paragraphs the sign is flipped, so the same offset mirrors to the
            // other side.
            if (para.ParagraphFormat.Bidi)
                tab = -tab;
        }
        return tab;
    }

    /// <summary>
    /// Gets real BeginArrowhead/EndArrowhead length, width and cookie in points on pdf page.
    /// </summary>
    /// <param name="shape">Shape.</param>
    /// <param name="thickness">Line Thickness.</param>
    /// <param name="length">Arrow length.</param>
    /// <param name="width">Arrow width.</param>
    /// <param name="cookie">Arrow cookie.</param>
    /// <param name="isBegin">Begin of End arrow.</param>
    private void ApplyLineArrowhead(Shape shape, float thickness, ref float length, ref float width, ref float cookie, bool isBegin) {
        ArrowheadWidth arrowWidth = shape.LineFormat.EndArrowheadWidth;
        if (isBegin)
            arrowWidth = shape.LineFormat.BeginArrowheadWidth;
        switch (arrowWidth) {
            case ArrowheadWidth.Narrow:
                // Narrow, Medium and Wide widths each pick their own table. Any other width value
                // leaves length, width and cookie unchanged.
                SetArrowBodyDimensions(this.GetArrowheadLength(shape, isBegin), thickness, ref length, ref width, ref cookie);
                break;
            case ArrowheadWidth.Medium:
                SetArrowTipDimensions(this.GetArrowheadLength(shape, isBegin), thickness, ref length, ref width, ref cookie);
                break;
            case ArrowheadWidth.Wide:
                SetArrowWingDimensions(this.GetArrowheadLength(shape, isBegin), thickness, ref length, ref width, ref cookie);
                break;
        }
    }

    /// <summary>
    /// Counts arrow length, width and cookie for medium-width arrowheads.
    /// </summary>
    /// <param name="arrowLength">Arrowhead recieved from Word object.</param>
    /// <param name="thickness">Line thickness of arrow.</param>
    /// <param name="length">Arrow length.</param>
    /// <param name="width">Arrow width.</param>
    /// <param name="cookie">Arrow cookie.</param>
    private void SetArrowTipDimensions(ArrowheadLength arrowLength, float thickness, ref float length, ref float width, ref float cookie) {
        switch (arrowLength) {
            case ArrowheadLength.Narrow:
                // Lines up to 1 pt thick use fixed lengths. Thicker lines scale with thickness.
                // For example, a Medium length at 2 pt gives Math.Round(7.6) = 8.
                if (thickness <= 1) {
                    length = 5.5F;
                } else
                    length = thickness * 3;
                width = 41;
                cookie = thickness * 0.75F;
                break;
            case ArrowheadLength.Medium:
                if (thickness <= 1)
                    length = 7;
                else
                    length = (float)Math.Round(thickness * 3.8);
                width = 30;
                cookie = thickness;
                break;
            case ArrowheadLength.Long:
                if (thickness <= 1)
                    length = 10;
                else
                    length = (float)Math.Round(thickness * 5);
                width = 21;
                cookie = thickness * 1.35F;
                break;
        }
    }

    /// <summary>
    /// Counts arrow length, width and cookie for narrow arrowheads.
    /// </summary>
    /// <param name="arrowLength">Arrowhead recieved from Word object.</param>
    /// <param name="thickness">Line thickness of arrow.</param>
    /// <param name="length">Arrow length.</param>
    /// <param name="width">Arrow width.</param>
    /// <param name="cookie">Arrow cookie.</param>
    private void SetArrowBodyDimensions(ArrowheadLength arrowLength, float thickness, ref float length, ref float width, ref float cookie) {
        switch (arrowLength) {
            case ArrowheadLength.Narrow:
                if (thickness <= 1)
                    length = 5;
                else
                    length = thickness * 2.8F;
                width = 32;
                cookie = thickness * 0.9F;
                break;
            case ArrowheadLength.Medium:
                if (thickness <= 1)
                    length = 7;
                else
                    length = (float)Math.Round(thickness * 3.5);
                width = 22;
                cookie = thickness * 1.3F;
                break;
            case ArrowheadLength.Long:
                if (thickness <= 1)
                    length = 9.5F;
                else
                    length = (float)Math.Round(thickness * 5);
                width = 15.5F;
                cookie = thickness * 1.83F;
                break;
        }
    }

    /// <summary>
    /// Counts arrow length, width and cookie for wide arrowheads.
    /// </summary>
    /// <param name="arrowLength">Arrowhead recieved from Word object.</param>
    /// <param name="thickness">Line thickness of arrow.</param>
    /// <param name="length">Arrow length.</param>
    /// <param name="width">Arrow width.</param>
    /// <param name="cookie">Arrow cookie.</param>
    private void SetArrowWingDimensions(ArrowheadLength arrowLength, float thickness, ref float length, ref float width, ref float cookie) {
        switch (arrowLength) {
            case ArrowheadLength.Narrow:
                if (thickness <= 1)
                    length = 6.5F;
                else
                    length = thickness * 3.7F;
                width = 52;
                cookie = thickness * 0.65F;
                break;
            case ArrowheadLength.Medium:
                if (thickness <= 1) {
                    length = 8;
                }
                else
                    length = (float)Math.Round(thickness * 4.2);
                width = 40;
                cookie = thickness;
                break;
            case ArrowheadLength.Long:
                if (thickness <= 1)
                    length = 10.5F;
                else
                    length = (float)Math.Round(thickness * 5.7F);
                width = 29;
                cookie = thickness;
                break;
        }
    }

    /// <summary>
    /// Gets the float image index.
    /// </summary>
    /// <param name="obj">The obj.</param>
    /// <returns>The float image index.</returns>
    internal int GetZOrderIndex(LayoutElement obj) {
        int index = 0;
        if (obj is Picture)
            index = ((Picture)obj).ZOrder;
        else if (obj is Shape)
            index = ((Shape)obj).ZOrderPosition;
        else if (obj is TextBox)
            index = ((TextBox)obj).TextBoxFormat._zOrder;
        // Zero and Int32.MaxValue both count as "no order set". Each such element takes the
        // current NestingDepth and advances it, so unordered floating objects keep the order in
        // which they are first asked for.
        if (index == Int32.MaxValue || index == 0) {
            index = NestingDepth;
            NestingDepth++;
        }
        return index;
    }

    /// <summary>
    /// Gets container.
    /// </summary>
    /// <param name="widget">Widget where need get container.</param>
    /// <returns>Container widget.</returns>
    private LayoutWidget FindEnclosingTableCellWidget(LayoutWidget widget) {
        LayoutWidget result = null;
        while (null != widget) {
            widget = widget.Owner;
            // The search starts with the owner, so the widget itself is never returned even if it
            // is a cell.
            if (null != widget && (widget.Widget is ContainerWidget
                && ((ContainerWidget)widget.Widget).RealWidgetContainer is TableCell || widget.Widget is TableCell))
                break;

        }

        if (null != widget) {
            if (widget.Widget is ContainerWidget && ((ContainerWidget)widget.Widget).RealWidgetContainer is TableCell || widget.Widget is TableCell) {
                result = widget;
            }
        }
        return result;
    }

    /// <summary>
    /// Gets cell from widget.
    /// </summary>
    /// <param name="widget">Widget where need get cell.</param>
    /// <returns>Cell.</returns>
    private Node GetOwnerNode(LayoutWidget widget) {
        if (null == widget.Owner) {
            return null;
        }
        // When the owner is a container widget, its real container is returned if it is a Node.
        // Any other kind of owner gives null.
        if (!(widget.Owner.Widget is Node)) {
            if (!(widget.Owner.Widget is ContainerWidget))
                return null;
            return ((ContainerWidget)widget.Owner.Widget).RealWidgetContainer as Node;
        }
        return widget.Owner.Widget as Node;
    }

    /// <summary>
    /// Gets paragraph.
    /// </summary>
    /// <param name="widget">Widget where need get paragraph.</param>
    /// <returns>Paragraph.</returns>
    private Paragraph FindWidgetParagraph(LayoutWidget widget) {
        Paragraph result = null;
        if (null != widget.Widget) {
            if (widget.Widget is Paragraph)
                result = widget.Widget as Paragraph;
            else if (widget.Widget is ContainerWidget && ((ContainerWidget)widget.Widget).RealWidgetContainer is Paragraph) {
                result = ((ContainerWidget)widget.Widget).RealWidgetContainer as Paragraph;
            }
        }
        return result;
    }

    /// <summary>
    /// Gets compare paragraph.
    /// </summary>
    /// <param name="widget">Widget where need get paragraph.</param>
    /// <returns>Paragraph.</returns>
    private Paragraph FindDirectParagraph(LayoutWidget widget) {
        if (widget.Widget is Paragraph)
            return widget.Widget as Paragraph;
        if (!(widget.Widget is ContainerWidget))
            return null;
        return ((ContainerWidget)widget.Widget).RealWidgetContainer as Paragraph;
    }

    /// <summary>
    /// Converts System.Drawing.Color to PdfBrush.
    /// </summary>
    /// <param name="fontColor">Color to convert.</param>
    /// <returns>Converted Color.</returns>
    private PdfSolidBrush CreateSolidBrush(Color fontColor) {
        return new PdfSolidBrush(fontColor);
    }

    /// <summary>
    /// Creates a new <see cref="PdfImage" /> from the given <paramref name="image" /> with the renderer's image quality.
    /// </summary>
    /// <param name="image">The image to create a <see cref="PdfImage" /> for.</param>
    /// <returns>The new <see cref="PdfImage" />.</returns>
    private PdfImage LoadPdfImage(Image image) {
        PdfImage newImage = PdfImage.FromImage(image);
        // Quality applies only to bitmap images. Other image kinds are returned unchanged.
        if (newImage is PdfBitmap)
            ((PdfBitmap)newImage).Quality = (long)get_ImageQuality();
        return newImage;
    }

    /// <summary>
    /// Creates a new <see cref="PdfImage" /> from the given <paramref name="stream" /> with the renderer's image quality.
    /// </summary>
    /// <param name="stream">The stream containing the image.</param>
    /// <returns>The new <see cref="PdfImage" />.</returns>
    private PdfImage LoadPdfImage(MemoryStream stream) {
        PdfImage newImage = PdfImage.FromStream(stream);
        if (newImage is PdfBitmap)
            ((PdfBitmap)newImage).Quality = (long)get_ImageQuality();
        return newImage;
    }

    /// <summary>
    /// Converts Word border to PdfPen.
    /// </summary>
    /// <param name="border">Border to convert.</param>
    /// <param name="isShape">Is this border is border of shape or not.</param>
    /// <returns>Converted Border.</returns>
    private PdfPen CreateBorderPen(Border border, bool isShape) {
        float actualWidth = border.LineWidth;
        Color actualColor = Color.Black;
        // An empty color, or one whose ARGB value is 0, falls back to black.
        if (!border.Color.IsEmpty) {
            if (border.Color.ToArgb() != 0)
                actualColor = border.Color;
        }

        // The pen is built with the original width. The Double and Triple styles widen it
        // afterwards so the compound lines and gaps each keep the border width.
        PdfPen style = new PdfPen(new PdfColor(actualColor), border.LineWidth);
        style.DashStyle = PdfDashStyle.Custom;

        switch (border.BorderLineStyle) {
            case BorderStyle.Double:
                // Shape borders keep a single line for the Double style.
                if (isShape)
                    break;
                // The width is three times the border width, split into thirds: line, gap, line.
                style.Width = actualWidth * 3;
                style.CompoundArray = new float[] { 0.0F, 1.0F / 3.0F, 2.0F / 3.0F, 1.0F };
                break;
            case BorderStyle.Dot:
                style.DashPattern = new float[] { 1, 2 };
                break;
            case BorderStyle.DashLargeGap:
                style.DashPattern = new float[] { 3, 5 };
                break;
            case BorderStyle.DotDash:
                style.DashPattern = new float[] { 4, 3, 1, 3 };
                break;
            case BorderStyle.DotDotDash:
                style.DashPattern = new float[] { 8, 3, 1, 3, 1, 3 };
                break;
            case BorderStyle.Triple:
                // The width is five times the border width, split by the compound array into three
                // lines separated by two gaps.
                style.Width = actualWidth * 5;
                style.CompoundArray = new float[] { 0.0F, 1.0F / 6.0F, 2.0F / 6.0F, 4.0F / 6.0F, 5.0F / 6.0F, 1.0F };
                break;
            case BorderStyle.DashSmallGap:
                style.DashPattern = new float[] { 3, 3 };
                break;
        }
        //borders of shapes and text boxes get no line caps
        if (!isShape) {
            // Square caps extend each segment end by half the width, so adjoining border lines
            // meet at the corners.
            style.StartCap = PdfLineCap.Square;
            style.EndCap = PdfLineCap.Square;
        }
        return style;
    }

    /// <summary>
    /// Converts Word border to PdfPen.
    /// </summary>
    /// <param name="borderLineStyle">BorderStyle.</param>
    /// <param name="borderWidth">Border width.</param>
    /// <param name="color">Color.</param>
    /// <returns>Builded Border.</returns>
    private PdfPen CreateBorderPen(BorderStyle borderLineStyle, float borderWidth, Color color) {
        Color clr = Color.Black;
        if (!color.IsEmpty && color.ToArgb() != 0)
            clr = color;
        PdfPen style = new PdfPen(new PdfColor(clr), borderWidth);
        style.DashStyle = PdfDashStyle.Custom;

        switch (borderLineStyle) {
            case BorderStyle.Dot:
                style.DashPattern = new float[] { 1, 2 };
                break;
            case BorderStyle.DashLargeGap:
                style.DashPattern = new float[] { 3, 5 };
                break;
            case BorderStyle.DotDash:
                style.DashPattern = new float[] { 4, 3, 1, 3 };
                break;
            case BorderStyle.DotDotDash:
                style.DashPattern = new float[] { 8, 3, 1, 3, 1, 3 };
                break;
            case BorderStyle.DashSmallGap:
                style.DashPattern = new float[] { 3, 3 };
                break;
        }
        return style;
    }

    /// <summary>
    /// Converts specified border style to PdfBorder to render this object.
    /// </summary>
    /// <param name="obj">Inline shape object.</param>
    /// <param name="borderStyle">Border to change.</param>
    /// <param name="pdfBorder">Old border.</param>
    /// <returns>PdfBorder.</returns>
    private PdfPen CreateTextBoxPen(InlineShapeObject obj, BorderFormat borderStyle, PdfPen pdfBorder) {
        TextBoxLineStyle lineStyle = TextBoxLineStyle.Simple;
        // The call maps the border style to a dash pattern, and that pattern is applied to the
        // given pen.
        LineDashing lineDash = obj.GetLineDashing((BorderStyle)(int)borderStyle.BorderLineStyle, ref lineStyle);
        return ApplyDashStyle(lineDash, pdfBorder);
    }

    /// <summary>
    /// Gets previous node.
    /// </summary>
    /// <param name="range">Text range.</param>
    /// <returns>Previous node.</returns>
    internal Node FindPreviousVisibleNode(TextRange range) {
        Node node = range.PreviousSibling as Node;
        while (null != node) {
            // This walks back past bookmarks, field marks and skipped layout elements. It stops at
            // the first visible TextRange or at any other node, and returns null when it reaches
            // the start.
            if (node is TextRange && !((node as LayoutElement).LayoutInfo.IsSkip))
                break;
            if (node is BookmarkStart || node is BookmarkEnd || node is FieldMark)
                node = node.PreviousSibling as Node;
            else if ((node is LayoutElement && null != (node as LayoutElement).LayoutInfo && (node as LayoutElement).LayoutInfo.IsSkip))
                node = node.PreviousSibling as Node;
            else
                break;
        }
        return node;
    }

    /// <summary>
    /// Gets start&end point of border offset line.
    /// </summary>
    /// <param name="sec">Section's page setup</param>
    /// <param name="headerRect">Layouted header rectangle</param>
    /// <param name="pageRect">Page number row rectangle</param>
    /// <param name="footerRect">Layouted header rectangle</param>
    /// <returns>Start&end point of border offset line</returns>
    private PointF[] ComputeRightBorderPoints(PageSetup sec, RectangleF headerRect, RectangleF pageRect, RectangleF footerRect) {
        float leftSpace = sec.Borders.Left.Space;
        float rightSpace = sec.Borders.Right.Space;
        float topSpace = sec.Borders.Top.Space;
        float bottomSpace = sec.Borders.Bottom.Space;
        float DocumentFooterTop = sec.PageSize.Height - sec.Margins.Bottom;
        PointF[] point = new PointF[2];
        if (sec.Document.BordersSurroundHeader && sec.Document.BordersSurroundFooter) {
            // The right line sits at ClientWidth beyond the header's X position, pushed outward by
            // the right border space. The vertical extent follows the same rules as the left
            // border.
            point[0] = new PointF(sec.ClientWidth + headerRect.X + rightSpace, headerRect.Y - topSpace);
            point[1] = new PointF(sec.ClientWidth + headerRect.X + rightSpace, pageRect.Bottom + bottomSpace);
        } else if (sec.Document.BordersSurroundHeader) {
            point[0] = new PointF(sec.ClientWidth + headerRect.X + rightSpace, headerRect.Y - topSpace);
            point[1] = new PointF(sec.ClientWidth + headerRect.X + rightSpace, DocumentFooterTop + bottomSpace);
        } else if (sec.Document.BordersSurroundFooter) {
            point[0] = new PointF(sec.ClientWidth + headerRect.X + rightSpace, footerRect.Y - topSpace);
            point[1] = new PointF(sec.ClientWidth + headerRect.X + rightSpace, pageRect.Bottom + bottomSpace);
        } else {
            point[0] = new PointF(sec.ClientWidth + headerRect.X + rightSpace, footerRect.Y - topSpace);
            point[1] = new PointF(sec.ClientWidth + headerRect.X + rightSpace, DocumentFooterTop + bottomSpace);
        }
        return point;
    }

    /// <summary>
    /// Gets break index of word.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="strWidget">Text widget.</param>
    /// <param name="offset">Offset</param>
    /// <param name="ignoreSpace">Ignore space.</param>
    /// <param name="emptyOneWord">Characters more 1 but empty text.</param>
    /// <param name="width">Actual width of one char.</param>
    /// <param name="tabWidth">Tab width.</param>
    /// <param name="carriageReturn">True if new line char is carriage rerturn.</param>
    /// <returns>Returns index of word remainder.</returns>
    internal int FindTextBreakIndex(string text, StringWidget strWidget, double offset, bool ignoreSpace, bool emptyOneWord, float width, float tabWidth, bool carriageReturn) {
        if (text == null) {
            throw new ArgumentNullException("text");
        }

        if (strWidget == null) {
            throw new ArgumentNullException("strWidget");
        }

        if (offset < 0) {
            throw new ArgumentOutOfRangeException("offset", offset, "Value can not be less 0");
        }

        int index = -1;
        // A zero per-character width falls back to the whole available offset.
        if (width == 0)
            width = (float)offset;

        // Breaking is attempted only for non-empty text with room left, or when width was given as
        // negative. Otherwise -1 is returned.
        if (text.Length != 0 && (offset > 0 || width < 0)) {
            int startIndex = 0;
            double totalWidth = 0;

            int currentIndex = 0;
            while ((currentIndex = FindWordBreakIndex(text, startIndex)) > -1) {
                SizeF currWidth = strWidget.MeasureText(text.Substring(startIndex, currentIndex));
                // When the next word would overflow the offset, startIndex is reset to 0. The
                // index passed on then becomes -1, and FindLineBreakIndex decides the break from
                // the start of the text.
                if ((currWidth.Width + totalWidth) > offset) {
                    startIndex = 0;
                    break;
                }

                totalWidth += currWidth.Width;
                startIndex += currentIndex;
            }

            // startIndex is one past the last fitting word, so subtracting 1 gives the index of
            // its last character.
            index = startIndex - 1;

            index = FindLineBreakIndex(text, strWidget, index, ignoreSpace, emptyOneWord, offset, width, tabWidth, carriageReturn);
        }

        return index;
    }

    /// <summary>
    /// Gets string alignment for paragraph.
    /// </summary>
    /// <param name="paragraphFormat">ParagraphFormat.</param>
    /// <returns>Alignment</returns>
    private StringAlignment GetStringAlignment(ParagraphFormat paragraphFormat) {
        StringAlignment alignment = StringAlignment.Near;
        // Alignments other than Right and Center map to Near.
        HorizontalAlignment hAlig = paragraphFormat.HorizontalAlignment;
        if (hAlig == HorizontalAlignment.Right)
            alignment = StringAlignment.Far;
        else if (hAlig == HorizontalAlignment.Center)
            alignment = StringAlignment.Center;
        return alignment;
    }

    /// <summary>
    /// Gets StringFormat for paragraph.
    /// </summary>
    /// <param name="characterFormat">CharacterFormat.</param>
    /// <returns>String format.</returns>
    private StringFormat CreateStringFormat(CharacterFormat characterFormat) {
        StringFormat format = new StringFormat(StringFormat.GenericTypographic);
        // Removing LineLimit and adding MeasureTrailingSpaces and NoClip lets measurement include
        // trailing spaces and partial last lines, so widths match the text that is drawn.
        format.FormatFlags &= ~StringFormatFlags.LineLimit;
        format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
        format.FormatFlags |= StringFormatFlags.NoClip;
        format.Trimming = StringTrimming.Word;
        // Right-to-left character formatting measures and draws the text in the right-to-left
        // direction.
        if (characterFormat.Bidi)
            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        return format;
    }

    /// <summary>
    /// Gets normaliezd font size.
    /// </summary>
    /// <param name="font">Font.</param>
    /// <returns>Font size.</returns>
    internal float GetFontScale(Font font) {
        // Arial Narrow at exactly 10 pt uses its own divisor. All other fonts are scaled by
        // BorderInset.
        if (font.Name == "Arial Narrow" && 10f == font.Size)
            return font.Size / 1.54F;
        return font.Size / BorderInset;
    }

    /// <summary>
    /// Gets last number index.
    /// </summary>
    /// <param name="childWidgets">Composite widget.</param>
    /// <param name="pickUpIndex">Pickup index.</param>
    /// <returns>last number index.</returns>
    private int FindIndexBeforeLayout(LayoutWidget childWidgets, int pickUpIndex) {
        for (int i = pickUpIndex; i < childWidgets.ChildWidgets.Count; i++) {
            ParagraphLayoutInfo2 objRefInfo = childWidgets.ChildWidgets[i].Widget.LayoutInfo as ParagraphLayoutInfo2;
            if (objRefInfo != null) {
                // This returns the index just before the first child that has
                // ParagraphLayoutInfo2. If no such child exists from pickUpIndex onward, it
                // returns the last index.
                return i - 1;
            }
        }
        return childWidgets.ChildWidgets.Count - 1;
    }

    /// <summary>
    /// Gets list tab leader.
    /// </summary>
    /// <param name="format">List format.</param>
    /// <returns>List Tab leader.</returns>
    private string GetTabLeaderText(ParagraphLayoutInfo format) {
        string leader = string.Empty;
        // Leader kinds other than Dotted, Hyphenated and Underlined give an empty string.
        switch (format.ListTabStop.TabLeader) {
            case TabLeaderKind.Dotted:
                leader = ".";
                break;
            case TabLeaderKind.Hyphenated:
                leader = "-";
                break;
            case TabLeaderKind.Underlined:
                leader = "_";
                break;
        }
        return leader;
    }
    #endregion
    #endregion
}
