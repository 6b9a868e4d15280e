/*
 * Turns Word content into PDF drawing calls on the shared PDF graphics surface returned by
 * get_PDFGraphics. Text watermarks are rasterised: the text is drawn into a bitmap, encoded as
 * PNG, loaded as a PDF image and placed, rotated when the layout is diagonal. The triple-line
 * border methods each draw three parallel strokes, and the join flags move stroke ends so that
 * they meet neighbouring borders. Mixed-script text is split into runs, and DrawBidiTextRuns hands
 * each run to DrawTextRun, which does the actual PDF string drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;

using ComponentPro.Pdf.Graphics;
using ComponentPro.Word;
using Borders = ComponentPro.Word.BorderCollection;

internal partial class WordPdfRenderer : RendererBase {
    /// <summary>
    /// Sizes the watermark font, centres the watermark rectangle inside bounds and draws the
    /// watermark text as a raster image. Only the diagonal branches save and restore the PDF
    /// graphics state, because only they change its transform.
    /// </summary>
    private  void DrawTextWatermark(TextWatermark watermark, RectangleF bounds) {
	    // A Size of exactly 1f makes the font size come from GetWatermarkFontSize; any other Size
	    // is used directly as the font size.
	    Font font = new Font(watermark.FontName, watermark.Size != 1f ? watermark.Size : this.GetWatermarkFontSize(watermark));

	    // For bold Arial Narrow, non-breaking spaces are changed to ordinary spaces. The change is
	    // written back to watermark.Text, so it stays on the watermark object after this call.
	    if (font.Name == "Arial Narrow" && font.Style == FontStyle.Bold)
	    {
		    watermark.Text = watermark.Text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
	    }
	    // isTall records whether the shorter side is the width, and diagonalLength is the diagonal
	    // of a square on that shorter side. For example, bounds of 600 by 800 give isTall true and
	    // a diagonalLength of 600 times 1.414, about 848.5.
	    bool isTall = false;
	    float diagonalLength;
	    if (bounds.Width <= bounds.Height)
	    {
		    isTall = true;
		    diagonalLength = (float)Math.Sqrt(2f * (bounds.Width*bounds.Width));
	    }
	    else
	    {
		    diagonalLength = (float)Math.Sqrt(2f * (bounds.Height*bounds.Height));
	    }
	    // Centres a box of the watermark's own size inside bounds. For example, bounds X 0 and
	    // Width 600 with a watermark 400 wide give X = 0 + 300 - 200 = 100 and Width 400. When
	    // Size is 1f the box comes from Width and Height; otherwise it comes from ShapeSize.
	    if (watermark.Size == 1f)
	    {
		    bounds.X += bounds.Width/2f - watermark.Width/2f;
		    bounds.Y += bounds.Height/2f - watermark.Height/2f;
		    bounds.Height = watermark.Height;
		    bounds.Width = watermark.Width;
	    }
	    else
	    {
		    bounds.X += bounds.Width/2f - watermark.ShapeSize.Width/2f;
		    bounds.Y += bounds.Height/2f - watermark.ShapeSize.Height/2f;
		    bounds.Height = watermark.ShapeSize.Height;
		    bounds.Width = watermark.ShapeSize.Width;
	    }
	    // Diagonal layout draws the bitmap under a 45 degree rotation. Both branches inside it end
	    // with a return, so the horizontal code below runs only for other layouts.
	    if (watermark.Layout == WatermarkLayout.Diagonal)
	    {
		    if (watermark.Semitransparent)
		    {
			    // A 1x1 bitmap is created only to obtain a Graphics object for MeasureString. The
			    // measured width and height are truncated to int pixels.
			    Bitmap semiDiagonalBitmap = new Bitmap(1, 1);
			    Graphics semiDiagonalGraphics = Graphics.FromImage(semiDiagonalBitmap);
			    int semiDiagonalWidth = (int) semiDiagonalGraphics.MeasureString(watermark.Text, font).Width;
			    int semiDiagonalHeight = (int) semiDiagonalGraphics.MeasureString(watermark.Text, font).Height;
			    // Makes a new bitmap of the measured size from the 1x1 one. A new Graphics is then
			    // taken from it, because the earlier one still points at the old bitmap.
			    semiDiagonalBitmap = new Bitmap(semiDiagonalBitmap, new Size(semiDiagonalWidth, semiDiagonalHeight));
			    semiDiagonalGraphics = Graphics.FromImage(semiDiagonalBitmap);
			    semiDiagonalGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
			    semiDiagonalGraphics.SmoothingMode = SmoothingMode.HighQuality;
			    semiDiagonalGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			    Color semiDiagonalColor = watermark.Color;
			    // The watermark colour goes through ShadeColor with a factor of 0.5 before the
			    // text is drawn at the bitmap's origin.
			    semiDiagonalColor = this.ShadeColor(semiDiagonalColor, 0.5f);
			    semiDiagonalGraphics.DrawString(watermark.Text, font, new SolidBrush(semiDiagonalColor), 0f, 0f);
			    // The state is saved so that the rotation and translation below can be undone by
			    // Restore once the image is drawn.
			    ComponentPro.Pdf.Graphics.PdfGraphicsState semiDiagonalState = this.get_PDFGraphics().Save();
			    float semiDiagonalCenterX = bounds.X + bounds.Width/2f;
			    // Prepend applies the -45 degree rotation before any transform already on the PDF
			    // graphics.
			    this.get_PDFGraphics().RotateTransform(-45f, MatrixOrder.Prepend);
			    if (isTall)
			    {
				    // For a tall area, the translation uses the centre X of the recentred box, and
				    // the drawn width is cut to 83 percent of it.
				    this.get_PDFGraphics().TranslateTransform(-semiDiagonalCenterX, -50f);
				    bounds.Width = (float) (bounds.Width*0.83);
			    }
			    else
			    {
				    // For a wide area, the shift is half of three quarters of diagonalLength. For
				    // example, a 800 by 600 area gives diagonalLength about 848.5 and a shift of
				    // -(636.4)/2, about -318.2, along X. The drawn width is cut to three quarters.
				    this.get_PDFGraphics().TranslateTransform(-(3f*diagonalLength/4f)/2f, 50f);
				    bounds.Width = 3f*bounds.Width/4f;
			    }
			    // The bitmap is encoded as PNG in memory and loaded as a PdfImage. The stream and
			    // bitmap are disposed only after LoadPdfImage returns.
			    MemoryStream semiDiagonalStream = new MemoryStream();
			    semiDiagonalBitmap.Save(semiDiagonalStream, ImageFormat.Png);
			    PdfImage semiDiagonalImage = this.LoadPdfImage(semiDiagonalStream);
			    semiDiagonalStream.Dispose();
			    semiDiagonalBitmap.Dispose();
			    // The float bounds are truncated to an integer Rectangle, so fractional positions
			    // and sizes are dropped.
			    this.get_PDFGraphics().DrawImage(semiDiagonalImage, new Rectangle((int) bounds.X, (int) bounds.Y, (int) bounds.Width, (int) bounds.Height));
			    // Restores the state saved above, so later drawing on the page is not rotated or
			    // shifted.
			    this.get_PDFGraphics().Restore(semiDiagonalState);
			    return;
		    }
		    // This non-semitransparent diagonal path repeats the same steps: measure, render,
		    // shade, rotate, translate, encode, draw and restore.
		    Bitmap diagonalBitmap = new Bitmap(1, 1);
		    Graphics diagonalGraphics = Graphics.FromImage(diagonalBitmap);
		    int diagonalWidth = (int) diagonalGraphics.MeasureString(watermark.Text, font).Width;
		    int diagonalHeight = (int) diagonalGraphics.MeasureString(watermark.Text, font).Height;
		    diagonalBitmap = new Bitmap(diagonalBitmap, new Size(diagonalWidth, diagonalHeight));
		    diagonalGraphics = Graphics.FromImage(diagonalBitmap);
		    diagonalGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
		    diagonalGraphics.SmoothingMode = SmoothingMode.HighQuality;
		    diagonalGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
		    Color diagonalColor = watermark.Color;
		    diagonalColor = this.ShadeColor(diagonalColor, 0.5f);
		    diagonalGraphics.DrawString(watermark.Text, font, new SolidBrush(diagonalColor), 0f, 0f);
		    ComponentPro.Pdf.Graphics.PdfGraphicsState diagonalState = this.get_PDFGraphics().Save();
		    float diagonalCenterX = bounds.X + bounds.Width/2f;
		    this.get_PDFGraphics().RotateTransform(-45f, MatrixOrder.Prepend);
		    if (isTall)
		    {
			    this.get_PDFGraphics().TranslateTransform(-diagonalCenterX, -50f);
			    bounds.Width = (float) (bounds.Width*0.83);
		    }
		    else
		    {
			    this.get_PDFGraphics().TranslateTransform(-(3f*diagonalLength/4f)/2f, 50f);
			    bounds.Width = 3f*bounds.Width/4f;
		    }
		    MemoryStream diagonalStream = new MemoryStream();
		    diagonalBitmap.Save(diagonalStream, ImageFormat.Png);
		    PdfImage diagonalImage = this.LoadPdfImage(diagonalStream);
		    diagonalStream.Dispose();
		    diagonalBitmap.Dispose();
		    this.get_PDFGraphics().DrawImage(diagonalImage, new Rectangle((int) bounds.X, (int) bounds.Y, (int) bounds.Width, (int) bounds.Height));
		    this.get_PDFGraphics().Restore(diagonalState);
		    return;
	    }
	    // The horizontal layouts draw the image at the centred bounds with no rotation, so no
	    // graphics state is saved.
	    if (watermark.Semitransparent)
	    {
		    Bitmap semiBitmap = new Bitmap(1, 1);
		    Graphics semiGraphics = Graphics.FromImage(semiBitmap);
		    int semiWidth = (int) semiGraphics.MeasureString(watermark.Text, font).Width;
		    int semiHeight = (int) semiGraphics.MeasureString(watermark.Text, font).Height;
		    semiBitmap = new Bitmap(semiBitmap, new Size(semiWidth, semiHeight));
		    semiGraphics = Graphics.FromImage(semiBitmap);
		    semiGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
		    semiGraphics.SmoothingMode = SmoothingMode.HighQuality;
		    semiGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
		    Color semiColor = watermark.Color;
		    semiColor = this.ShadeColor(semiColor, 0.5f);
		    semiGraphics.DrawString(watermark.Text, font, new SolidBrush(semiColor), 0f, 0f);
		    MemoryStream semiStream = new MemoryStream();
		    semiBitmap.Save(semiStream, ImageFormat.Png);
		    PdfImage semiImage = this.LoadPdfImage(semiStream);
		    semiStream.Dispose();
		    semiBitmap.Dispose();
		    this.get_PDFGraphics().DrawImage(semiImage, new Rectangle((int) bounds.X, (int) bounds.Y, (int) bounds.Width, (int) bounds.Height));
		    return;
	    }
	    // This final path covers a non-diagonal, non-semitransparent watermark and uses the same
	    // rasterise-and-place steps.
	    Bitmap bitmap = new Bitmap(1, 1);
	    Graphics bitmapGraphics = Graphics.FromImage(bitmap);
	    int width = (int) bitmapGraphics.MeasureString(watermark.Text, font).Width;
	    int height = (int) bitmapGraphics.MeasureString(watermark.Text, font).Height;
	    bitmap = new Bitmap(bitmap, new Size(width, height));
	    bitmapGraphics = Graphics.FromImage(bitmap);
	    bitmapGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
	    bitmapGraphics.SmoothingMode = SmoothingMode.HighQuality;
	    bitmapGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
	    Color color = watermark.Color;
	    color = this.ShadeColor(color, 0.5f);
	    bitmapGraphics.DrawString(watermark.Text, font, new SolidBrush(color), 0f, 0f);
	    MemoryStream stream = new MemoryStream();
	    bitmap.Save(stream, ImageFormat.Png);
	    PdfImage image = this.LoadPdfImage(stream);
	    stream.Dispose();
	    bitmap.Dispose();
	    this.get_PDFGraphics().DrawImage(image, new Rectangle((int) bounds.X, (int) bounds.Y, (int) bounds.Width, (int) bounds.Height));
    }

    /// <summary>
    /// Draws the top edge of a box. It joins to the left or right border only if that border is
    /// already in drawnBorders.
    /// </summary>
    private  void DrawTopBorder(List<Border> drawnBorders, RectangleF bounds, Borders borders, Border border, bool drawFullLine, float topOffset, float leftOffset, float rightOffset) {
	    bool joinLeft = false;
	    bool joinRight = false;
	    // A corner counts as joined only if the side border was already drawn, has the same line
	    // style and uses an offset equal to topOffset. Any difference leaves that end unjoined.
	    if (drawnBorders.Contains(borders.Left))
	    {
		    joinLeft = (border.BorderLineStyle == borders.Left.BorderLineStyle &&
		               topOffset == leftOffset);
	    }
	    if (drawnBorders.Contains(borders.Right))
	    {
		    joinRight = (border.BorderLineStyle == borders.Right.BorderLineStyle &&
		               topOffset == rightOffset);
	    }
	    // drawFullLine draws at bounds.Top through DrawBorderLine, passing the join flags.
	    // Otherwise DrawBorderSegment draws at Top + topOffset and gets no join information. Both
	    // stretch past the sides by leftOffset and rightOffset.
	    if (drawFullLine)
	    {
		    this.DrawBorderLine(border, new PointF(bounds.Left - leftOffset, bounds.Top), new PointF(
		                                                                 bounds.Right + rightOffset, bounds.Top), joinLeft, joinRight);
		    return;
	    }
	    this.DrawBorderSegment(border, new PointF(bounds.Left - leftOffset, bounds.Top + topOffset), new PointF(
	                                                                  bounds.Right + rightOffset, bounds.Top + topOffset));
    }

    /// <summary>
    /// Draws a horizontal triple line as three strokes going down from start.Y. Each end is
    /// shortened for a join or for a neighbouring border, and vertical caps can be added at either
    /// end.
    /// </summary>
    private  void DrawTripleLineBorderWithJoins(Border border, PointF start, PointF end, bool joinStart, bool joinEnd, Border startBorder, Border endBorder, bool capStart, bool capEnd) {
	    // The code reads widths[0], widths[2] and widths[4] as the three stroke thicknesses, and
	    // widths[1] and widths[3] as the gaps between them. It needs at least five entries.
	    float[] widths = this.CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth);
	    // A neighbour's pattern is built only when that end is not joined. A joined end uses fixed
	    // sums of this border's own widths instead.
	    float[] startWidths = (startBorder != null && !joinStart)
	                     ? this.CreateBorderDashPattern(startBorder.BorderLineStyle, startBorder.LineWidth)
	                     : null;
	    float[] endWidths = (endBorder != null && !joinEnd)
	                     ? this.CreateBorderDashPattern(endBorder.BorderLineStyle, endBorder.LineWidth)
	                     : null;
	    PdfPen outerPen = this.CreateBorderPen(border.BorderLineStyle, widths[0], border.Color);
	    // Each stroke is placed at its centre line. With all widths equal to 1, the outer stroke
	    // sits at start.Y + 0.5, the middle at +2.5 and the inner at +4.5.
	    PointF outerStart = new PointF(start.X, start.Y + widths[0]/2f);
	    PointF outerEnd = new PointF(end.X, end.Y + widths[0]/2f);
	    if (joinStart)
	    {
		    // A joined start moves the outer stroke right by widths[0] through widths[3]. With all
		    // widths 1, that is 4 units.
		    outerStart = new PointF(outerStart.X + widths[0] + widths[1] + widths[2] + widths[3], outerStart.Y);
	    }
	    else if (startWidths != null)
	    {
		    // Without a join, an adjacent start border moves the stroke right by SumBorderSpacing
		    // of that border's pattern. The true flag marks it as the start side.
		    outerStart = new PointF(outerStart.X + this.SumBorderSpacing(startWidths, true), outerStart.Y);
	    }
	    if (joinEnd)
	    {
		    // A joined end pulls the outer stroke back by widths[1] through widths[4], which is 4
		    // units when all widths are 1.
		    outerEnd = new PointF(outerEnd.X - (widths[1] + widths[2] + widths[3] + widths[4]), outerEnd
		                                                                .Y);
	    }
	    else if (endWidths != null)
	    {
		    outerEnd = new PointF(outerEnd.X - this.SumBorderSpacing(endWidths, false), outerEnd.Y);
	    }
	    this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
	    PdfPen middlePen = this.CreateBorderPen(border.BorderLineStyle, widths[2], border.Color);
	    // The middle stroke sits below the outer stroke and the first gap, at widths[0] +
	    // widths[1] + widths[2]/2.
	    PointF middleStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2]/2f);
	    PointF middleEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2]/2f);
	    if (joinStart)
	    {
		    // When capStart is set, a joined middle stroke moves in only by widths[0] + widths[1],
		    // so it reaches the second cap line. Without the cap it also moves past widths[2] and
		    // widths[3].
		    middleStart = new PointF(middleStart.X + widths[0] + widths[1] + (capStart ? 0f : widths[2] + widths[3]), middleStart.Y);
	    }
	    else if (startWidths != null)
	    {
		    middleStart = new PointF(middleStart.X + this.SumBorderSpacing(startWidths, true), middleStart.Y);
	    }
	    if (joinEnd)
	    {
		    // The end mirrors the start: with capEnd, only widths[3] + widths[4] are removed, and
		    // without it widths[1] + widths[2] are removed as well.
		    middleEnd = new PointF(middleEnd.X - ((capEnd ? 0f : widths[1] + widths[2]) + widths[3] +
		                                  widths[4]), middleEnd.Y);
	    }
	    else if (endWidths != null)
	    {
		    middleEnd = new PointF(middleEnd.X - this.SumBorderSpacing(endWidths, false), middleEnd.Y);
	    }
	    this.get_PDFGraphics().DrawLine(middlePen, middleStart, middleEnd);
	    PdfPen innerPen = this.CreateBorderPen(border.BorderLineStyle, widths[4], border.Color);
	    // The inner stroke lies deepest, below both gaps. Its join shifts are the same as the
	    // outer stroke's.
	    PointF innerStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2] +
	                                   widths[3] + widths[4]/2f);
	    PointF innerEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2] + widths[3] +
	                                 widths[4]/2f);
	    if (joinStart)
	    {
		    innerStart = new PointF(innerStart.X + widths[0] + widths[1] + widths[2] + widths[3], innerStart.Y);
	    }
	    else if (startWidths != null)
	    {
		    innerStart = new PointF(innerStart.X + this.SumBorderSpacing(startWidths, true), innerStart.Y);
	    }
	    if (joinEnd)
	    {
		    innerEnd = new PointF(innerEnd.X - (widths[1] + widths[2] + widths[3] + widths[4]), innerEnd
		                                                                .Y);
	    }
	    else if (endWidths != null)
	    {
		    innerEnd = new PointF(innerEnd.X - this.SumBorderSpacing(endWidths, false), innerEnd.Y);
	    }
	    this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
	    // Caps are two vertical lines at each capped end, running the full depth of all five
	    // widths. They sit at the outer stroke's centre and at the middle stroke's centre, and
	    // both use outerPen.
	    if (capEnd || capStart)
	    {
		    if (capStart)
		    {
			    PointF startCapTop = new PointF(start.X + widths[0]/2f, start.Y);
			    PointF startCapBottom = new PointF(startCapTop.X, start.Y + widths[0] + widths[1] + widths[2] +
			                                   widths[3] + widths[4]);
			    this.get_PDFGraphics().DrawLine(outerPen, startCapTop, startCapBottom);
			    // The second start cap line is moved inward to the middle stroke's centre,
			    // widths[0] + widths[1] + widths[2]/2 from start.X. It keeps the same bottom.
			    startCapTop = new PointF(start.X + widths[0] + widths[1] + widths[2]/2f, start.Y);
			    startCapBottom = new PointF(startCapTop.X, startCapBottom.Y);
			    this.get_PDFGraphics().DrawLine(outerPen, startCapTop, startCapBottom);
		    }
		    if (capEnd)
		    {
			    PointF endCapTop = new PointF(end.X - widths[0]/2f, end.Y);
			    PointF endCapBottom = new PointF(endCapTop.X, end.Y + widths[0] + widths[1] + widths[2] +
			                                 widths[3] + widths[4]);
			    this.get_PDFGraphics().DrawLine(outerPen, endCapTop, endCapBottom);
			    endCapTop = new PointF(end.X - (widths[0] + widths[1] + widths[2]/2f), end.Y);
			    endCapBottom = new PointF(endCapTop.X, endCapBottom.Y);
			    this.get_PDFGraphics().DrawLine(outerPen, endCapTop, endCapBottom);
		    }
	    }
    }

    /// <summary>
    /// A horizontal triple line with joins but no neighbouring borders and no caps. Only the outer
    /// and middle strokes are shortened for joins.
    /// </summary>
    private  void DrawTripleLineBorderPlain(Border border, PointF start, PointF end, bool joinStart, bool joinEnd) {
	    float[] widths = this.CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth);
	    PdfPen outerPen = this.CreateBorderPen(border.BorderLineStyle, widths[0], border.Color);
	    PointF outerStart = new PointF(start.X, start.Y + widths[0]/2f);
	    PointF outerEnd = new PointF(end.X, end.Y + widths[0]/2f);
	    if (joinStart)
	    {
		    outerStart = new PointF(outerStart.X + widths[0] + widths[1] + widths[2] + widths[3], outerStart.Y);
	    }
	    if (joinEnd)
	    {
		    outerEnd = new PointF(outerEnd.X - (widths[1] + widths[2] + widths[3] + widths[4]), outerEnd
		                                                                .Y);
	    }
	    this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
	    PdfPen middlePen = this.CreateBorderPen(border.BorderLineStyle, widths[2], border.Color);
	    PointF middleStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2]/2f);
	    PointF middleEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2]/2f);
	    if (joinStart)
	    {
		    // A joined middle stroke moves in by widths[0] + widths[1] at the start and by
		    // widths[1] + widths[2] at the end.
		    middleStart = new PointF(middleStart.X + widths[0] + widths[1], middleStart.Y);
	    }
	    if (joinEnd)
	    {
		    middleEnd = new PointF(middleEnd.X - (widths[1] + widths[2]), middleEnd.Y);
	    }
	    this.get_PDFGraphics().DrawLine(middlePen, middleStart, middleEnd);
	    PdfPen innerPen = this.CreateBorderPen(border.BorderLineStyle, widths[4], border.Color);
	    // The inner stroke always runs the full start-to-end length, whatever the join flags are.
	    PointF innerStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2] + widths[3
	                                                                    ] + widths[4]/2f);
	    PointF innerEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2] + widths[3] +
	                                 widths[4]/2f);
	    this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    /// <summary>
    /// Draws a vertical triple line going right from start.X. The outer, middle and inner strokes
    /// are offset by the same cumulative widths as the horizontal versions.
    /// </summary>
    private  void DrawLeftTripleBorder(Border border, PointF start, PointF end, bool joinTop, bool joinTopInner, bool joinBottom) {
	    float[] widths = this.CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth);
	    PdfPen outerPen = this.CreateBorderPen(border.BorderLineStyle, widths[0], border.Color);
	    PointF outerStart = new PointF(start.X + widths[0]/2f, start.Y);
	    PointF outerEnd = new PointF(end.X + widths[0]/2f, end.Y);
	    if (joinBottom)
	    {
		    // A bottom join lengthens the outer stroke downward by the whole depth, widths[0]
		    // through widths[4].
		    outerEnd = new PointF(outerEnd.X, outerEnd.Y + widths[0] + widths[1] + widths[2] + widths[3] +
		                            widths[4]);
	    }
	    this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
	    PdfPen middlePen = this.CreateBorderPen(border.BorderLineStyle, widths[2], border.Color);
	    PointF middleStart = new PointF(start.X + (widths[0] + widths[1] + widths[2]/2f), start.Y);
	    PointF middleEnd = new PointF(end.X + (widths[0] + widths[1] + widths[2]/2f), end.Y);
	    if (joinTop)
	    {
		    // A top join moves the middle stroke's top down by widths[0] + widths[1]. A bottom
		    // join extends its bottom by widths[0] + widths[1] + widths[2].
		    middleStart = new PointF(middleStart.X, middleStart.Y + widths[0] + widths[1]);
	    }
	    if (joinBottom)
	    {
		    middleEnd = new PointF(middleEnd.X, middleEnd.Y + widths[0] + widths[1] + widths[2]);
	    }
	    this.get_PDFGraphics().DrawLine(middlePen, middleStart, middleEnd);
	    PdfPen innerPen = this.CreateBorderPen(border.BorderLineStyle, widths[4], border.Color);
	    PointF innerStart = new PointF(start.X + widths[0] + widths[1] + widths[2] + widths[3] + widths[4]/
	                                    2f, start.Y);
	    PointF innerEnd = new PointF(end.X + widths[0] + widths[1] + widths[2] + widths[3] + widths[4]/
	                                 2f, end.Y);
	    // Either top flag drops the inner stroke's top by widths[0] through widths[3]. Its bottom
	    // is never adjusted.
	    if (joinTop || joinTopInner)
	    {
		    innerStart = new PointF(innerStart.X, innerStart.Y + widths[0] + widths[1] + widths[2] + widths[3]);
	    }
	    this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    /// <summary>
    /// The right-hand vertical triple line. It mirrors DrawLeftTripleBorder: the outer stroke is
    /// trimmed at the top, and the inner stroke is extended at the bottom.
    /// </summary>
    private  void DrawRightTripleBorder(Border border, PointF start, PointF end, bool joinTop, bool joinTopOuter, bool joinBottom) {
	    float[] widths = this.CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth);
	    PdfPen outerPen = this.CreateBorderPen(border.BorderLineStyle, widths[0], border.Color);
	    PointF outerStart = new PointF(start.X + widths[0]/2f, start.Y);
	    PointF outerEnd = new PointF(end.X + widths[0]/2f, end.Y);
	    // joinTop or joinTopOuter moves the outer stroke's top down by widths[0] through
	    // widths[3]. The outer stroke's bottom is not changed.
	    if (joinTop || joinTopOuter)
	    {
		    outerStart = new PointF(outerStart.X, outerStart.Y + widths[0] + widths[1] + widths[2] + widths[3]);
	    }
	    this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
	    PdfPen middlePen = this.CreateBorderPen(border.BorderLineStyle, widths[2], border.Color);
	    PointF middleStart = new PointF(start.X + widths[0] + widths[1] + widths[2]/2f, start.Y);
	    PointF middleEnd = new PointF(end.X + widths[0] + widths[1] + widths[2]/2f, end.Y);
	    if (joinTop)
	    {
		    middleStart = new PointF(middleStart.X, middleStart.Y + widths[0] + widths[1]);
	    }
	    if (joinBottom)
	    {
		    middleEnd = new PointF(middleEnd.X, middleEnd.Y + widths[0] + widths[1] + widths[2]);
	    }
	    this.get_PDFGraphics().DrawLine(middlePen, middleStart, middleEnd);
	    PdfPen innerPen = this.CreateBorderPen(border.BorderLineStyle, widths[4], border.Color);
	    // The grouping here gives the same X as in innerEnd: widths[0] through widths[3] plus half
	    // of widths[4].
	    PointF innerStart = new PointF(start.X + widths[0] + widths[1] + (widths[2] + widths[3] + widths[4]
	                                                    /2f), start.Y);
	    PointF innerEnd = new PointF(end.X + widths[0] + widths[1] + widths[2] + widths[3] + widths[4]/
	                                 2f, end.Y);
	    // A bottom join lengthens only the inner stroke by the full depth. The middle stroke gets
	    // its own shorter extension above.
	    if (joinBottom)
	    {
		    innerEnd = new PointF(innerEnd.X, innerEnd.Y + widths[0] + widths[1] + widths[2] + widths[3] +
		                            widths[4]);
	    }
	    this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    /// <summary>
    /// Draws a horizontal triple line whose joins shorten only the middle and inner strokes.
    /// </summary>
    private  void DrawBottomBorder2(Border border, PointF start, PointF end, bool joinStart, bool joinEnd) {
	    float[] widths = this.CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth);
	    PdfPen outerPen = this.CreateBorderPen(border.BorderLineStyle, widths[0], border.Color);
	    PointF outerStart = new PointF(start.X, start.Y + widths[0]/2f);
	    PointF outerEnd = new PointF(end.X, end.Y + widths[0]/2f);
	    // The outer stroke is always drawn over the full start-to-end length.
	    this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
	    PdfPen middlePen = this.CreateBorderPen(border.BorderLineStyle, widths[2], border.Color);
	    PointF middleStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2]/2f);
	    PointF middleEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2]/2f);
	    if (joinStart)
	    {
		    middleStart = new PointF(middleStart.X + widths[0] + widths[1], middleStart.Y);
	    }
	    if (joinEnd)
	    {
		    // A joined end trims the middle stroke by widths[3] + widths[4]. The inner stroke's
		    // end below is trimmed by widths[1] through widths[4].
		    middleEnd = new PointF(middleEnd.X - (widths[3] + widths[4]), middleEnd.Y);
	    }
	    this.get_PDFGraphics().DrawLine(middlePen, middleStart, middleEnd);
	    PdfPen innerPen = this.CreateBorderPen(border.BorderLineStyle, widths[4], border.Color);
	    PointF innerStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2] + widths[3
	                                                                    ] + widths[4]/2f);
	    PointF innerEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2] + widths[3] +
	                                 widths[4]/2f);
	    if (joinStart)
	    {
		    innerStart = new PointF(innerStart.X + widths[0] + widths[1] + widths[2] + widths[3], innerStart.Y);
	    }
	    if (joinEnd)
	    {
		    innerEnd = new PointF(innerEnd.X - (widths[1] + widths[2] + widths[3] + widths[4]), innerEnd
		                                                                .Y);
	    }
	    this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    /// <summary>
    /// Splits text into runs of characters below 255 and runs of all other characters, and draws
    /// the runs one after another from bounds.X.
    /// </summary>
    private  void DrawBidiTextRuns(string text, CharacterFormat format, Font font, Brush brush, RectangleF bounds, StringFormat stringFormat) {
	    var chars = text.ToCharArray();
	    string latinRun = null;
	    string otherRun = null;
	    // Scanning from the last character means that runs come out in reverse logical order,
	    // while each run is reversed back to its own order. For example, "ab" followed by two
	    // other characters XY draws "XY" first, then "ab" to its right.
	    for (int i = chars.Length - 1; i >= 0; i--)
	    {
		    // The test is strict, so a character with code 255 goes into the other-script run.
		    if (chars[i] < 255)
		    {
			    latinRun += chars[i];
			    if (otherRun != null)
			    {
				    // When the script changes, the run being built is completed: it is reversed to
				    // logical order, measured, and drawn in a box exactly that wide.
				    var otherChars = otherRun.ToCharArray();
				    Array.Reverse(otherChars);
				    otherRun = new string(otherChars);
				    float otherWidth = this.MeasureText(otherRun, font, stringFormat, format, false, true).Width;
				    this.DrawTextRun(otherRun, format, font, brush, new RectangleF(bounds.X, bounds.Y, otherWidth, bounds.Height), stringFormat);
				    // Advancing bounds.X by the measured width puts the next run directly after
				    // this one.
				    bounds.X += otherWidth;
				    otherRun = null;
			    }
		    }
		    else
		    {
			    otherRun += chars[i];
			    if (latinRun != null)
			    {
				    var latinChars = latinRun.ToCharArray();
				    Array.Reverse(latinChars);
				    latinRun = new string(latinChars);
				    float latinWidth = this.MeasureText(latinRun, font, stringFormat, format, false, true).Width;
				    this.DrawTextRun(latinRun, format, font, brush, new RectangleF(bounds.X, bounds.Y, latinWidth, bounds.Height), stringFormat);
				    bounds.X += latinWidth;
				    latinRun = null;
			    }
		    }
	    }
	    // Every switch empties the other run, so at most one run can still be pending here. Empty
	    // text draws nothing.
	    if (otherRun != null)
	    {
		    var lastOtherChars = otherRun.ToCharArray();
		    Array.Reverse(lastOtherChars);
		    otherRun = new string(lastOtherChars);
		    float lastOtherWidth = this.MeasureText(otherRun, font, stringFormat, format, false, true).Width;
		    this.DrawTextRun(otherRun, format, font, brush, new RectangleF(bounds.X, bounds.Y, lastOtherWidth, bounds.Height), stringFormat);
		    return;
	    }
	    if (latinRun != null)
	    {
		    var lastLatinChars = latinRun.ToCharArray();
		    Array.Reverse(lastLatinChars);
		    latinRun = new string(lastLatinChars);
		    float lastLatinWidth = this.MeasureText(latinRun, font, stringFormat, format, false, true).Width;
		    this.DrawTextRun(latinRun, format, font, brush, new RectangleF(bounds.X, bounds.Y, lastLatinWidth, bounds.Height), stringFormat);
	    }
    }

    /// <summary>
    /// Draws a single run with PDF font, colour and direction settings.
    /// </summary>
    internal  void DrawTextRun(string text, CharacterFormat format, Font font, Brush brush, RectangleF bounds, StringFormat stringFormat) {
	    // Small caps are drawn by DrawSmallCapsText, and the rest of this method is skipped.
	    if (format != null && format.SmallCaps)
	    {
		    this.DrawSmallCapsText(text, format, bounds, font, stringFormat, brush, false);
		    return;
	    }
	    // For subscript or superscript, the font is rebuilt with the size from GetFontScale,
	    // keeping its name and style. Otherwise the given font is used as it is.
	    Font runFont = format != null && format.SubSuperScript != SubSuperScript.None
	                  ? new Font(font.Name, this.GetFontScale(font), font.Style)
	                  : font;
	    if (runFont.Name == "Arial Narrow" && runFont.Style == FontStyle.Bold)
	    {
		    text = text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
	    }
	    // The TrueType font is created with the renderer's EmbedFonts setting.
	    PdfFont pdfFont = new PdfTrueTypeFont(runFont, this.get_EmbedFonts());
	    // The fill colour comes from GetAutomaticTextColor(format) rather than from the brush
	    // argument.
	    PdfBrush pdfBrush = new PdfSolidBrush((PdfColor)this.GetAutomaticTextColor(format));
	    PdfStringFormat pdfFormat = this.get_PDFGraphics().ConvertStringFormat(stringFormat);
	    // For Bidi formats, the converted string format is set to right-to-left before the text is
	    // drawn in bounds.
	    if (format.Bidi)
	    {
		    pdfFormat.RightToLeft = true;
	    }
	    this.get_PDFGraphics().DrawString(text, pdfFont, pdfBrush, bounds, pdfFormat);
    }
}
