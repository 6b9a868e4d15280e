/*
 * Draws mixed-script text runs, watermarks, leader strings, texture fills, arrowheads, page-border
 * lines and rotated or wrapped bounds for the PDF output of the Word renderer. Text and fills go
 * to the PDF graphics from get_PDFGraphics(), and widths come from MeasureText. Arrowheads are
 * built in a fixed order: ComputeArrowheadOffsets gives the size, ComputeArrowTip gives the tip,
 * then FillArrowheadCorners builds the corners from that tip. SplitBoundsAroundIntersections uses
 * ClipRectangleAroundIntersections to cut a line's bounds around the rectangles listed in a
 * widget's IntersectingBounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Word;
using Field = ComponentPro.Word.WordField;

internal partial class WordPdfRenderer : RendererBase
{
    /// <summary>
    /// Splits the text into runs of characters below 255 and runs of all other characters, and
    /// draws each run at bounds.X before moving X right by its measured width. Example "ab中": 'a'
    /// and 'b' collect in latinText; at '中' the pending "ab" is drawn and X moves by its width;
    /// after the loop "中" is drawn at the new X.
    /// </summary>
    private void DrawMixedScriptText(string text, CharacterFormat format, Font font, Brush brush, RectangleF bounds, StringFormat stringFormat)
    {
        // Bidirectional text skips the run split and is drawn entirely by DrawBidiTextRuns.
        if (format.Bidi)
        {
            DrawBidiTextRuns(text, format, font, brush, bounds, stringFormat);
            return;
        }
        char[] chars = text.ToCharArray();
        // Both buffers start as null and grow with +=, which turns null plus a char into a
        // one-character string. Each append flushes the other buffer, so at most one of them holds
        // text at any time.
        string latinText = null, unicodeText = null;
        Font unicodeFont = font;
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i] < 255)
            {
                latinText += chars[i];
                if (unicodeText != null)
                {
                    // Under this name-and-content test the pending run is measured and drawn with
                    // a substitute font in place of unicodeFont.
                    if (unicodeFont.Name == "Arial" && IsAllStarText(unicodeText))
                        unicodeFont = new Font("Arial Unicode MS", unicodeFont.Size, unicodeFont.Style);

                    // The width is measured before drawing so that bounds.X can move past the run
                    // once it is drawn.
                    float unicodeWidth = MeasureText(unicodeText, unicodeFont, stringFormat, format, false, true).Width;
                    if (format.SmallCaps)
                        DrawSmallCapsText(unicodeText, format, bounds, unicodeFont, stringFormat, brush, false);
                    else
                    {
                        Font drawFont;
                        // A subscript or superscript run gets a new font of the same name and
                        // style, sized by GetFontScale.
                        if (format != null && format.SubSuperScript != SubSuperScript.None)
                            drawFont = new Font(unicodeFont.Name, GetFontScale(unicodeFont), unicodeFont.Style);
                        else
                            drawFont = unicodeFont;

                        // For this one font name in bold, non-breaking spaces in the run become
                        // ordinary spaces before drawing.
                        if (drawFont.Name == "Arial Narrow" && drawFont.Style == FontStyle.Bold)
                            unicodeText = unicodeText.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);

                        // These runs go straight to the PDF as a TrueType string, and their colour
                        // comes from GetAutomaticTextColor(format), not from the brush argument.
                        PdfFont pdfFont = new PdfTrueTypeFont(drawFont, true);
                        PdfBrush pdfBrush = new PdfSolidBrush(GetAutomaticTextColor(format));
                        PdfStringFormat pdfFormat = get_PDFGraphics().ConvertStringFormat(stringFormat);
                        DrawPdfString(unicodeText, pdfFont, pdfBrush, bounds.X, bounds.Y, pdfFormat);
                    }

                    bounds.X += unicodeWidth;
                    // Resetting to null makes the next non-Latin character start a new run instead
                    // of adding to the one just drawn.
                    unicodeText = null;
                }
            }
            else
            {
                unicodeText += chars[i];
                if (latinText != null)
                {
                    // The Latin run is drawn in a rectangle exactly as wide as its measured width,
                    // so the next run starts right after it.
                    float latinWidth = MeasureText(latinText, font, stringFormat, format, false, true).Width;
                    DrawTextRun(latinText, format, font, brush, new
                        RectangleF(bounds.X, bounds.Y, latinWidth, bounds.Height), stringFormat);
                    bounds.X += latinWidth;

                    latinText = null;
                }
            }
        }

        // After the loop only one buffer can still hold text, so only the final run of one kind is
        // drawn here. bounds.X is not moved afterwards.
        if (unicodeText == null)
        {
            if (latinText != null)
            {
                float width = MeasureText(latinText, font, stringFormat, format, false, true).Width;
                DrawTextRun(latinText, format, font, brush, new RectangleF(bounds.X, bounds.Y, width,
                    bounds.Height), stringFormat);
            }
        }
        else
        {
            // This tail path measures and draws with the font argument, not with unicodeFont.
            if (format.SmallCaps)
                DrawSmallCapsText(unicodeText, format, bounds, font, stringFormat, brush, false);
            else
            {
                Font drawFont;
                if (format != null && format.SubSuperScript != SubSuperScript.None)
                    drawFont = new Font(font.Name, GetFontScale(font), font.Style);
                else
                    drawFont = font;

                if (drawFont.Name == "Arial Narrow" && drawFont.Style == FontStyle.Bold)
                    unicodeText = unicodeText.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);

                PdfFont pdfFont = new PdfTrueTypeFont(drawFont, true);
                PdfBrush pdfBrush = new PdfSolidBrush(GetAutomaticTextColor(format));
                PdfStringFormat pdfFormat = get_PDFGraphics().ConvertStringFormat(stringFormat);
                DrawPdfString(unicodeText, pdfFont, pdfBrush, bounds.X, bounds.Y, pdfFormat);
            }
        }
    }

    /// <summary>
    /// Sends the watermark to the picture or text drawer according to its Type. None, and any other
    /// value, draws nothing.
    /// </summary>
    internal void DrawWatermark(Watermark watermark, PageSetup pageSetup, RectangleF bounds)
    {
        switch (watermark.Type)
        {
            case WatermarkType.None:
                break;
            case WatermarkType.PictureWatermark:
                DrawPictureWatermark(watermark as PictureWatermark, bounds, pageSetup);
                break;
            case WatermarkType.TextWatermark:
                DrawTextWatermark(watermark as TextWatermark, bounds);
                break;
        }
    }

    /// <summary>
    /// Builds as many dots as fit in the widget width, counting one dot width ahead. Example: a dot
    /// 4 wide and a width of 10 gives the totals 4, then 8 (one dot each), then 12 (stop), so two
    /// dots. A zero-width measurement would never end the loop.
    /// </summary>
    private void FillDotLeader(Font font, LayoutWidget widget, CharacterFormat format, StringFormat stringFormat, ref string leader)
    {
        leader = string.Empty;
        float charWidth = MeasureText(".", font, stringFormat, format, true, false).Width;
        float totalWidth = charWidth;
        while (totalWidth <= widget.Bounds.Width)
        {
            leader += ".";
            totalWidth += charWidth;
        }
    }

    /// <summary>
    /// Fills like FillDotLeader but with hyphens: the string holds the largest count n where n+1
    /// hyphen widths still fit within widget.Bounds.Width.
    /// </summary>
    private void FillDashLeader(Font font, LayoutWidget widget, CharacterFormat format, StringFormat stringFormat, ref string leader)
    {
        leader = string.Empty;
        float charWidth = MeasureText("-", font, stringFormat, format, true, false).Width;
        float totalWidth = charWidth;
        while (totalWidth <= widget.Bounds.Width)
        {
            leader += "-";
            totalWidth += charWidth;
        }
    }

    /// <summary>
    /// Fills like FillDotLeader but with underscores, again counting one character width ahead of
    /// the string.
    /// </summary>
    private void FillUnderscoreLeader(Font font, LayoutWidget widget, CharacterFormat format, StringFormat stringFormat, ref string leader)
    {
        leader = string.Empty;
        float charWidth = MeasureText("_", font, stringFormat, format, true, false).Width;
        float totalWidth = charWidth;
        while (totalWidth <= widget.Bounds.Width)
        {
            leader += "_";
            totalWidth += charWidth;
        }
    }

    /// <summary>
    /// Unlike the other leaders, this measures the whole string each pass and adds a space until it
    /// is wider than the bounds. If each space measures 3 and the width is 10, it stops at four
    /// spaces (12), one space past the width.
    /// </summary>
    private void FillSpaceLeader(Font font, LayoutWidget widget, StringFormat stringFormat, ref string leader)
    {
        leader = string.Empty;
        while (MeasureText(leader, font, stringFormat).Width <= widget.Bounds.Width)
        {
            leader += " ";
        }
    }

    private void DrawTextureFill(TextureStyle style, Color foreColor, Color backColor, RectangleF bounds)
    {
        // A missing fore colour is replaced by black or white picked from a lightness test. Solid
        // fills test foreColor, and pattern fills test backColor so that the pattern contrasts
        // with it.
        if (foreColor.IsEmpty)
        {
            if (style == TextureStyle.TextureSolid)
                foreColor = WordColor.IsLightColor(foreColor) ? Color.White : Color.Black;
            else
                foreColor = WordColor.IsLightColor(backColor) ? Color.Black : Color.White;
        }

        // A solid texture fills bounds with the fore colour alone. All other styles use a
        // two-colour PatternBrush.
        if (style == TextureStyle.TextureSolid)
            get_PDFGraphics().DrawRectangle(
                CreateSolidBrush(foreColor), bounds);

        else
            switch (style)
            {
                case TextureStyle.TextureDarkHorizontal:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.Horizontal, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureDarkVertical:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.DarkVertical, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureDarkDiagonalDown:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.DarkDownwardDiagonal, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureDarkDiagonalUp:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.DarkUpwardDiagonal, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureDarkDiagonalCross:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.DiagonalCross, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureHorizontal:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.LightHorizontal, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureVertical:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.LightVertical, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureDiagonalDown:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.LightDownwardDiagonal, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureDiagonalUp:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.LightUpwardDiagonal, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureCross:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.Cross, foreColor, backColor), bounds);
                    break;
                case TextureStyle.TextureDiagonalCross:
                    get_PDFGraphics().DrawRectangle(
                        new PatternBrush(PatternKind.DiagonalCross, foreColor, backColor), bounds);
                    break;
            }
    }

    /// <summary>
    /// Gives the angle in radians between the segment points[0]→points[1] and a horizontal leg from
    /// points[0] to points[1].X. For (0,0) to (3,4), alongLine true gives atan2(4,3)−atan2(0,3) ≈
    /// 0.927 (53.13°), and false gives the negated value.
    /// </summary>
    private double ComputeLineAngle(PointF[] points, bool alongLine)
    {
        var origin = points[0];
        var target = new PointF(points[1].X, alongLine ? points[1].Y : points[0].Y);
        var baseOrigin = points[0];
        var baseTarget = new PointF(points[1].X, alongLine ? points[0].Y : points[1].Y);
        return Math.Atan2(target.Y - origin.Y, target.X - origin.X) - Math.Atan2(baseTarget.Y - baseOrigin.Y,
            baseTarget.X - baseOrigin.X);
    }
    /// <summary>
    /// Turns the segment angle into a rotation in degrees, with a formula chosen by the shape's
    /// flip flags and zero width. Begin arrowheads on unflipped or fully flipped shapes with
    /// nonzero width are turned a further −180° to point the other way.
    /// </summary>
    private double ComputeShapeRotation(Shape shape, PointF start, PointF end, bool isBegin)
    {
        double rotation;
        if (shape.FlipHorizantal && shape.FlipVertical)
        {
            if (((ShapeBase)shape).Width == 0)
                rotation = 360 - RadiansToDegrees(ComputeAngleFromPoints(start, end, true));
            else
                rotation = 180 - RadiansToDegrees(ComputeAngleFromPoints(start, end, true));
            if (isBegin && ((ShapeBase)shape).Width != 0)
                rotation -= 180;
        }
        else if (shape.FlipVertical || shape.FlipHorizantal)
            rotation = 360 - RadiansToDegrees(ComputeAngleFromPoints(start, end, false));
        else
        {
            rotation = 360 - RadiansToDegrees(ComputeAngleFromPoints(start, end, true));
            if (isBegin && ((ShapeBase)shape).Width != 0)
                rotation -= 180;
        }

        return rotation;
    }

    /// <summary>
    /// Returns, in radians, atan2 of a horizontal step from the corner to end, minus the direction
    /// from end back to start. With start (0,0), end (3,4) and useStartX, this is 0 − atan2(−4,−3)
    /// ≈ 2.214 (126.87°), so an unflipped end rotation is 360 − 126.87 = 233.13.
    /// </summary>
    private double ComputeAngleFromPoints(PointF start, PointF end, bool useStartX)
    {
        var corner = new PointF(useStartX ? start.X : 0, end.Y);
        var first = end;
        var second = end;
        var third = start;
        return Math.Atan2(first.Y - corner.Y, first.X - corner.X) - Math.Atan2(third.Y - second.Y,
            third.X - second.X);
    }

    /// <summary>
    /// Returns four points: [0] is the tip, [2] is the end of the arrowhead segment, and [1] and
    /// [3] are the two side corners. The tip must be set before FillArrowheadCorners runs, because
    /// that method derives the segment from arrow[0].
    /// </summary>
    private PointF[] BuildArrowheadPoints(Shape shape, PdfPen pen, RectangleF bounds, PointF[] linePoints, bool isLine, bool isBegin)
    {
        var arrow = new PointF[4];
        float headLength = 0, headAngle = 0, tipOffset = 0;
        ComputeArrowheadOffsets(shape, pen, ref headLength, ref headAngle, ref tipOffset, isLine, isBegin);
        arrow[0] = ComputeArrowTip(shape, linePoints, tipOffset, isBegin);
        FillArrowheadCorners(shape, linePoints, ref arrow, headAngle, headLength, isBegin);
        return arrow;
    }

    /// <summary>
    /// Passes the shape diagonal sqrt(Width² + Height²) (5 for a 3×4 shape), an angle in degrees
    /// and the offset to ComputeArrowEndPoint, which writes the tip into x and y.
    /// </summary>
    private PointF ComputeArrowTip(Shape shape, PointF[] points, float offset, bool isBegin)
    {
        float x = 0, y = 0;
        // The whole condition holds whenever FlipHorizantal is set, with or without FlipVertical.
        if (shape.FlipHorizantal && shape.FlipVertical ||
shape.FlipHorizantal)
        {
            double angle;
            if (((ShapeBase)shape).Width == 0)
                angle = 360 - RadiansToDegrees(ComputeLineAngle(points, false));
            else
                angle = 180 - RadiansToDegrees(ComputeLineAngle(points, false));
            ComputeArrowEndPoint(isBegin, angle,
                Math.Sqrt(((ShapeBase)shape).Width * ((ShapeBase)shape).Width + ((ShapeBase)shape).Height * ((ShapeBase)shape).Height), offset, points,
                ref x, ref y);
        }
        else if (shape.FlipVertical)
        {
            double angle = 360 - RadiansToDegrees(ComputeLineAngle(points, false));
            ComputeArrowEndPoint(isBegin, angle,
                Math.Sqrt(((ShapeBase)shape).Width * ((ShapeBase)shape).Width + ((ShapeBase)shape).Height * ((ShapeBase)shape).Height), offset, points,
                ref x, ref y);
        }
        else
        {
            var angle = RadiansToDegrees(ComputeLineAngle(points, true));
            ComputeArrowEndPoint(isBegin, angle,
                Math.Sqrt(((ShapeBase)shape).Width * ((ShapeBase)shape).Width + ((ShapeBase)shape).Height * ((ShapeBase)shape).Height), offset, points,
                ref x, ref y);
        }

        return new PointF(x, y);
    }

    /// <summary>
    /// Reads intersections as a non-empty list ordered left to right. It narrows bounds to the free
    /// gap that wholly holds content and clears isInside, or returns bounds unchanged with isInside
    /// still true if content overlaps an intersection.
    /// </summary>
    private RectangleF ClipRectangleAroundIntersections(ref bool isInside, RectangleF content, List<RectangleF>
        intersections, RectangleF bounds)
    {
        // Content that ends before the first intersection keeps the span from bounds.X to that
        // intersection's left edge. Content that starts left of it but reaches into it falls
        // through to the later checks.
        if (content.X < intersections[0].X)
        {
            if (content.Right < intersections[0].X)
            {
                bounds = new RectangleF(bounds.X, bounds.Y, intersections[0].X - bounds.X, bounds.Height);
                isInside = false;
                return bounds;
            }
        }

        // Content that starts past the last intersection keeps the span from that intersection's
        // right edge to bounds.Right.
        if (content.X > intersections[intersections.Count - 1].Right)
        {
            var last = intersections[intersections.Count - 1];
            bounds = new RectangleF(last.Right, bounds.Y, bounds.Right - intersections[
                intersections.Count - 1].Right, bounds.Height);
            isInside = false;
        }
        else
        {
            // Looks for a pair of neighbours with content strictly between them. Example: with
            // [10–20] and [40–50] and content 25–35, bounds becomes X 20, width 20.
            for (int i = 0; i + 1 < intersections.Count; i++)
            {
                var current = intersections[i];
                var next = intersections[i + 1];
                if (content.X > current.Right && content.Right < next.X)
                {
                    bounds = new RectangleF(current.Right, bounds.Y, next.X - current.Right, bounds.Height);
                    isInside = false;
                    break;
                }
            }
        }
        return bounds;
    }

    /// <summary>
    /// Both corners sit at distance length from the segment end, at the rotations rotation−angle
    /// and rotation+angle in degrees. They are converted to radians before ComputeOffsetPoint, so
    /// the pair lies symmetric about the arrow direction.
    /// </summary>
    private void FillArrowheadCorners(Shape shape, PointF[] linePoints, ref PointF[] arrow, float angle, float length, bool isBegin)
    {
        PointF start = default, end = default;
        GetArrowheadSegment(isBegin, arrow[0], linePoints, ref start, ref end);
        double rotation = ComputeShapeRotation(shape, start, end, isBegin);
        float x = 0, y = 0;
        ComputeOffsetPoint(DegreesToRadians(rotation - angle), length, end.X, end.Y, ref x, ref y);
        arrow[1] = new PointF(x, y);
        arrow[2] = new PointF(end.X, end.Y);
        ComputeOffsetPoint(DegreesToRadians(rotation + angle), length, end.X, end.Y, ref x, ref y);
        arrow[3] = new PointF(x, y);
    }

    private float FloorToFloat(float value)
    {
        return (float)Math.Floor(value);
    }

    /// <summary>
    /// Puts a bold "Error!" box at (x, y), sized by measuring that text. The box is raised by one
    /// line height, and the parent's bounds are then replaced by the box's bounds, read after that
    /// shift.
    /// </summary>
    internal void AddErrorField(LayoutElement2 parent, float x, float y, CharacterFormat format)
    {
        BoxElement box = new BoxElement();
        box.Text = "Error!";
        box.Font = new Font("Calibri", 11, FontStyle.Bold);
        ((LayoutElement2)box).Bounds = new RectangleF(new PointF(x, y),
            MeasureText(box.Text, box.Font, null, format, false));
        float height = GetFontHeight(box.Font);
        OffsetLayoutVertically(box, -height);
        parent.ChildEQFileds.Add(box);
        parent.Bounds = ((LayoutElement2)box).Bounds;
    }
 
    /// <summary>
    /// Line shapes get their arrowhead length, angle and tip offset from ApplyLineArrowhead, and
    /// other shapes from GetArrowheadDimensions. Both are scaled by the pen width.
    /// </summary>
    private void ComputeArrowheadOffsets(Shape shape, PdfPen pen, ref float length, ref float angle, ref float offset, bool isLine, bool isBegin)
    {
        if (isLine)
            ApplyLineArrowhead(shape, pen.Width, ref length, ref angle, ref offset, isBegin);
        else
            GetArrowheadDimensions(shape, pen.Width, ref length, ref angle, ref offset, isBegin);
    }

    /// <summary>
    /// Returns the end arrowhead length unless isBegin asks for the begin one.
    /// </summary>
    private ArrowheadLength GetArrowheadLength(Shape shape, bool isBegin)
    {
        var length = shape.LineFormat.EndArrowheadLength;
        if (isBegin)
            length = shape.LineFormat.BeginArrowheadLength;
        return length;
    }

    internal float GetFontHeight(Font font)
    {
        return (float)get_FontMetric().GetLineSpacing(font);
    }

    /// <summary>
    /// Returns the font line height by default. If the field has a laid-out equation entry, it
    /// returns the negated Y of that layout, taken from the first entry whose EQFieldEntity is this
    /// field.
    /// </summary>
    internal float GetEquationFieldOffset(Field field)
    {
        var format = field.GetFieldCharacterFormat();
        var offset = GetFontHeight(format.Font);           
        for (int i = 0; i < EquationFields.Count; i++)
        {
            if (EquationFields[i].EQFieldEntity == field)
            {
                offset = -EquationFields[i].LayouttedEQField.Bounds.Y;
                break;
            }
        }    
        return offset;
    }

    /// <summary>
    /// Returns an empty list when the widget has no intersections. Otherwise it returns the free
    /// pieces of bounds, with the last remaining piece always added at the end.
    /// </summary>
    private List<RectangleF> SplitBoundsAroundIntersections(LayoutWidget widget, RectangleF bounds)
    {
        List<RectangleF> intersections = widget.IntersectingBounds;
        List<RectangleF> parts = new List<RectangleF>();
        if (intersections.Count > 0)
        {
            RectangleF content = GetContentBounds(widget);

            bool isInside = true;
            bounds = ClipRectangleAroundIntersections(ref isInside, content, intersections, bounds);
            if (isInside)
            {
                // When content overlaps an intersection, each intersection to the right of
                // bounds.X cuts off the part before it, and bounds then restarts at its right
                // edge. Example: bounds 0–100 with [10–20] and [40–50] gives 0–10, 20–40 and then
                // 50–100.
                for (int i = 0; i < widget.IntersectingBounds.Count; i++)
                {
                    RectangleF intersection = widget.IntersectingBounds[i];
                    if (bounds.X < intersection.X)
                    {
                        RectangleF part = new RectangleF(bounds.X, bounds.Y,
                            widget.IntersectingBounds[i].X - bounds.X, bounds.Height);
                        parts.Add(part);
                        var current = widget.IntersectingBounds[i];
                        bounds = new RectangleF(current.Right, bounds.Y, bounds.Right -
                            widget.IntersectingBounds[i].Right, bounds.Height);
                    }
                    else if (bounds.X > intersection.Right)
                        bounds = new RectangleF(intersection.Right, bounds.Y, bounds.Right - intersection.Right,
                            bounds.Height);
                }
            }
            parts.Add(bounds);
            // Clears the list read from IntersectingBounds at the start, once the parts are built.
            intersections.Clear();
        }
        return parts;
    }

    /// <summary>
    /// Walks up through Owner links and returns the first ancestor that is a Section, HeaderFooter,
    /// TextBox or Shape. The starting node is never tested. With no such ancestor it returns the
    /// topmost owner, or the node itself when it has no owner.
    /// </summary>
    private Node FindContainerNode(Node node)
    {
        var current = node;
        while (current.Owner != null)
        {
            current = current.Owner;
            if (current is Section || current is HeaderFooter || current is TextBox ||
                current is Shape)
                return current;
        }

        return current;
    }

    /// <summary>
    /// Create border pattern for different line styles.
    /// </summary>
    /// <param name="style">Line style.</param>
    /// <param name="width">Border width.</param>
    /// <returns>The return pattern's value.</returns>
    private float[] CreateBorderDashPattern(BorderStyle style, float width)
    {
        float[] pattern = new[] { width };
        switch (style)
        {

            case BorderStyle.Double:
                pattern = new[] { 1, 1, 1f };
                break;
            case BorderStyle.Triple:
                pattern = new[] { 1, 1, 1f, 1, 1 };
                break;
            case BorderStyle.ThinThickSmallGap:
                pattern = new[] { 1, -0.75f, -0.75f };
                break;
            case BorderStyle.ThickThinSmallGap:
                pattern = new[] { -0.75f, -0.75f, 1 };
                break;
            case BorderStyle.ThinThickThinSmallGap:
                pattern = new[] { -0.75f, -0.75f, 1, -0.75f, -0.75f };
                break;
            case BorderStyle.ThinThickMediumGap:
                pattern = new[] { 1, 0.5f, 0.5f };
                break;
            case BorderStyle.ThickThinMediumGap:
                pattern = new[] { 0.5f, 0.5f, 1 };
                break;
            case BorderStyle.ThinThickThinMediumGap:
                pattern = new[] { 0.5f, 0.5f, 1, 0.5f, 0.5f };
                break;
            case BorderStyle.ThinThickLargeGap:
                pattern = new[] { -1.5f, 1, -0.75f };
                break;
            case BorderStyle.ThickThinLargeGap:
                pattern = new[] { -0.75f, 1, -1.5f };
                break;
            case BorderStyle.ThinThickThinLargeGap:
                pattern = new[] { -0.75f, 1, -1.5f, 1, -0.75f };
                break;

        }

        // Styles with no case keep the one-element pattern and get just { width }.
        if (pattern.Length == 1)
            return new[] { width };
        // Non-negative entries are scaled by the border width, and negative entries become fixed
        // absolute sizes. Example: ThinThickSmallGap with width 2 gives { 2, 0.75, 0.75 }.
        for (int i = 0; i < pattern.Length; i++)
        {
            if (pattern[i] >= 0)
                pattern[i] *= width;
            else
                pattern[i] = Math.Abs(pattern[i]);
        }

        return pattern;
    }
    /// <summary>
    /// Returns the two end points of a horizontal border line. X runs from pageBounds.X − left
    /// space to pageBounds.X + ClientWidth + right space. Y is bottom space below the footer's
    /// bottom when borders surround the footer, and below the page's bottom margin line otherwise.
    /// The header flag does not change the result.
    /// </summary>
    private PointF[] GetBorderPathPoints(PageSetup pageSetup, RectangleF pageBounds, RectangleF footerBounds, RectangleF headerBounds)
    {
        var leftSpace = pageSetup.Borders.Left.Space;
        var rightSpace = pageSetup.Borders.Right.Space;
        _ = pageSetup.Borders.Top.Space;
        var bottomSpace = pageSetup.Borders.Bottom.Space;
        float bottom = pageSetup.PageSize.Height - pageSetup.Margins.Bottom;
        PointF[] points = new PointF[2];
        if (((OwnerHolder)pageSetup).Document.BordersSurroundHeader && ((OwnerHolder)pageSetup).Document.BordersSurroundFooter)
        {
            points[0] = new PointF(pageBounds.X - leftSpace, footerBounds.Bottom + bottomSpace);
            points[1] = new PointF(pageSetup.ClientWidth + pageBounds.X + rightSpace, footerBounds.Bottom + bottomSpace);
        }
        else if (((OwnerHolder)pageSetup).Document.BordersSurroundHeader)
        {
            points[0] = new PointF(pageBounds.X - leftSpace, bottom + bottomSpace);
            points[1] = new PointF(pageSetup.ClientWidth + pageBounds.X + rightSpace, bottom + bottomSpace);
        }
        else if (((OwnerHolder)pageSetup).Document.BordersSurroundFooter)
        {
            points[0] = new PointF(pageBounds.X - leftSpace, footerBounds.Bottom + bottomSpace);
            points[1] = new PointF(pageSetup.ClientWidth + pageBounds.X + rightSpace, footerBounds.Bottom + bottomSpace);
        }
        else
        {
            points[0] = new PointF(pageBounds.X - leftSpace, bottom + bottomSpace);
            points[1] = new PointF(pageSetup.ClientWidth + pageBounds.X + rightSpace, bottom + bottomSpace);
        }

        return points;
    }

    /// <summary>
    /// The bounds are cut to integers by the Rectangle casts (X 1.7 becomes 1), rotated by
    /// CreateRotationMatrix, and reduced to the rectangle around the transformed path points. The
    /// path is disposed after its points are read.
    /// </summary>
    internal RectangleF GetRotatedBounds(RectangleF bounds, int angle)
    {
        System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
        path.AddRectangle(new System.Drawing.Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Size.Width, (int)bounds.Size.Height));
        path.Transform(CreateRotationMatrix(bounds, angle));
        var points = path.PathPoints;
        var result = GetBoundingRectangle(points);
        path.Dispose();
        return result;
    }
}
