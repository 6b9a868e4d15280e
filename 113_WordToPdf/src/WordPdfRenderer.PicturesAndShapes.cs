/*
 * Draws pictures, auto shapes, equation pieces, a cell's right border, a middle strike line and
 * small-caps text onto the PDF page for the Word-to-PDF renderer. Each drawing method reads the
 * layout bounds of a widget or element and issues calls on the shared PDF graphics object.
 * DrawPicture and DrawShape call RestoreGraphicsState around their work, so transforms and clips
 * they set do not leak into later drawing. DrawPicture also carries hyperlink state between calls
 * through CurrentHyperlink, which stays set until the field's end mark follows a picture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Word;
using Borders = ComponentPro.Word.BorderCollection;

internal partial class WordPdfRenderer : RendererBase
{
	/// <summary>
	/// Places one picture in its layout bounds. It can grow the bounds for a tight or through
	/// border, rotate for vertical text, clip to the column or grid, and crop or shift the image by
	/// the fill offsets. It then applies the picture's rotation and draws either the shape borders
	/// or the image with an optional frame. The early returns for a missing image, a zero or
	/// clamped width, or an empty clip leave before the SaveGraphicsState call at the end.
	/// </summary>
	internal void DrawPicture(Picture picture, LayoutWidget layoutWidget)
	{
		if (picture != null)
		{
			System.Drawing.Image image = picture.Image;
			if (image == null)
			{
				return;
			}
			SizeF size = GetScaledPictureSize(picture);
			RectangleF bounds = layoutWidget.Bounds;
			if (float.IsNaN(bounds.X))
			{
				bounds.X = 0f;
			}
			RestoreGraphicsState();
			// Tight and through pictures that are not shapes grow by the border width on every
			// side. For example, a width of 2 turns bounds (10,10,100,50) into (8,8,104,54).
			if (!picture.IsShape && (picture.TextWrappingStyle == TextWrappingStyle.Tight || picture.TextWrappingStyle == TextWrappingStyle.Through))
			{
				float lineWidth = GetPictureLineWidth(picture);
				if (lineWidth > 0f)
				{
					RectangleF rectangleF = bounds;
					bounds = new RectangleF(rectangleF.X - lineWidth, rectangleF.Y - lineWidth, rectangleF.Width + lineWidth * 2f, rectangleF.Height + lineWidth * 2f);
				}
			}
			// In vertical text the drawing space is translated and rotated to match the container,
			// which is a table cell, text box or shape. Only a top-to-bottom direction gets a 90
			// degree turn; other directions get 270 degrees in a cell and a plain translation in a
			// text box or shape.
			if (layoutWidget.Widget.LayoutInfo.IsVerticalText)
			{
				Paragraph paragraph = ((ParagraphItem)(layoutWidget.Widget as Picture)).OwnerParagraph;
				Node node = paragraph.OwnerBase;
				if (paragraph.IsInCell)
				{
					TableCell tableCell = paragraph.OwnerBase as TableCell;
					// No rotation is applied if no enclosing cell widget is found.
					LayoutWidget cellWidget = FindEnclosingTableCellWidget(layoutWidget);
					if (cellWidget != null)
					{
						RectangleF cellBounds = cellWidget.Owner.Bounds;
						if (tableCell.CellFormat.TextDirection == TextDirection.VerticalTopToBottom)
						{
							get_PDFGraphics().TranslateTransform(cellBounds.X + cellBounds.Y + cellBounds.Width, cellBounds.Y - cellBounds.X);
							get_PDFGraphics().RotateTransform(90f);
						}
						else
						{
							get_PDFGraphics().TranslateTransform(cellBounds.X - cellBounds.Y, cellBounds.X + cellBounds.Y + cellBounds.Height);
							get_PDFGraphics().RotateTransform(270f);
						}
					}
				}
				else if (node is TextBox)
				{
					TextBox textBox = node as TextBox;
					float left = textBox.TextLayoutingBounds.Left;
					float top = textBox.TextLayoutingBounds.Top;
					float leftMargin = textBox.TextBoxFormat.InternalMargin.Left;
					float offset = top - bounds.Y + (bounds.X - left) + leftMargin;
					if (textBox.TextBoxFormat.TextDirection == TextDirection.VerticalTopToBottom)
					{
						// The top-to-bottom text box case moves the origin back by the vertical
						// alignment offset, so the rotated content follows the box's top, middle
						// or bottom alignment.
						float contentHeight = GetTextBoxContentHeight(layoutWidget);
						float verticalOffset = GetVerticalOffset(textBox.TextBoxFormat.TextVerticalAlignment, contentHeight, textBox.TextLayoutingBounds.Height);
						get_PDFGraphics().TranslateTransform(textBox.TextLayoutingBounds.X + textBox.TextLayoutingBounds.Y + textBox.TextLayoutingBounds.Height - verticalOffset, textBox.TextLayoutingBounds.Y - textBox.TextLayoutingBounds.X);
						get_PDFGraphics().RotateTransform(90f);
					}
					else
					{
						get_PDFGraphics().TranslateTransform(bounds.Y - top, offset);
					}
				}
				else if (node is Shape)
				{
					Shape shape = node as Shape;
					float shapeLeft = shape.TextLayoutingBounds.Left;
					float shapeTop = shape.TextLayoutingBounds.Top;
					float shapeMargin = shape.TextFrame.InternalMargin.Left;
					float shapeOffset = shapeTop - bounds.Y + (bounds.X - shapeLeft) + shapeMargin;
					if (shape.TextFrame.TextDirection == TextDirection.VerticalTopToBottom)
					{
						float translateX = GetCellContentWidth(picture) + shapeLeft - bounds.Y - bounds.Width - shapeMargin;
						get_PDFGraphics().TranslateTransform(translateX, shapeOffset);
					}
					else
					{
						get_PDFGraphics().TranslateTransform(bounds.Y - shapeTop, shapeOffset);
					}
				}
			}
			float spacing = 0f;
			Paragraph ownerParagraph = ((ParagraphItem)picture).OwnerParagraph;
			// Only inline pictures in paragraphs outside tables get extra room. That room is twice
			// the vertical offset, plus one line height of the paragraph break font when the
			// offset is positive. It widens the clip so tall inline images are not cut at the line
			// box.
			if (picture.TextWrappingStyle == TextWrappingStyle.Inline && ownerParagraph != null && !ownerParagraph.IsInCell)
			{
				spacing = GetVerticalOffset(bounds, true) * 2f;
				if (spacing > 0f)
				{
					spacing += (float)get_FontMetric().GetCellHeight(((ParagraphItem)picture).OwnerParagraph.BreakCharacterFormat.Font);
				}
			}
			float width = bounds.Width;
			// A zero width, or a picture that TryClampToColumn reports as handled, is not drawn at
			// all.
			if (width == 0f || TryClampToColumn(layoutWidget, ref width, bounds))
			{
				RestoreGraphicsState();
				return;
			}
			if (((!picture.LayoutInTableCell || ((OwnerHolder)picture).Document.Settings.CompatibilityMode != CompatibilityMode.Word2013) && picture.TextWrappingStyle != TextWrappingStyle.Inline) || !ownerParagraph.IsInCell || !IsNestedInTextBox(ownerParagraph.OwnerBase))
			{
				// When the snapped rectangle is outside the current clip, the clip falls back to
				// the top of BoundsStack if there is no extra spacing. Otherwise it uses that
				// rectangle narrowed against the stack. A rectangle inside the clip is applied
				// only when spacing was added.
				RectangleF clipRect = SnapToGrid(bounds, width, spacing);
				if (IsOutsideClipRect(clipRect))
				{
					clipRect = ((spacing <= 0f) ? BoundsStack.Peek() : ClipRectangleByStack(clipRect, false));
					ClipToRectangle(clipRect);
				}
				else if (spacing > 0f)
				{
					ClipToRectangle(clipRect);
				}
				// An empty clip width means nothing would be visible, so the state is restored and
				// drawing stops.
				if (get_PDFGraphics().ClipBounds.Width == 0f)
				{
					get_PDFGraphics().RestoreGraphicsState();
					return;
				}
			}
			// Fill offsets are percentages of the image that are hidden (positive) or padded
			// (negative) on each side.
			if (picture.FillRectangle.LeftOffset != 0.0 || picture.FillRectangle.RightOffset != 0.0 || picture.FillRectangle.TopOffset != 0.0 || picture.FillRectangle.BottomOffset != 0.0)
			{
				if (image is System.Drawing.Bitmap)
				{
					RectangleF rect = ComputeFillBounds(picture);
					// The bitmap is cropped to the computed fill rectangle and re-encoded in the
					// source format. GDI+ images loaded from a stream need that stream for their
					// whole lifetime. The image is therefore rebuilt from a fresh MemoryStream
					// over the byte array, not from the one the using block disposes.
					using (System.Drawing.Image croppedImage = (image as System.Drawing.Bitmap).Clone(rect, image.PixelFormat))
					{
						using (MemoryStream memoryStream = new MemoryStream())
						{
							croppedImage.Save(memoryStream, image.RawFormat);
							memoryStream.Position = 0L;
							image = System.Drawing.Image.FromStream(new MemoryStream(memoryStream.ToArray()));
						}
					}
					if (picture.FillRectangle.LeftOffset < 0f || picture.FillRectangle.RightOffset < 0f || picture.FillRectangle.TopOffset < 0f || picture.FillRectangle.BottomOffset < 0f)
					{
						ApplyFillRectangleOffsets(picture, ref bounds, ref size);
					}
				}
				else
				{
					// Non-bitmap images are enlarged and shifted so that only the visible part
					// fills the bounds, and the clip hides the rest. Example: with width 100, left
					// 10 and right 10, the visible width is 80. The scale is 100*100/80 = 125%, so
					// the scaled width is 125, and x moves by 0.5*(100-125) = -12.5, hiding 12.5
					// on each side.
					get_PDFGraphics().SetClip(bounds, CombineMode.Replace);
					FillOffsets fillRectangle = picture.FillRectangle;
					float visibleHeight = size.Height - size.Height * (fillRectangle.TopOffset + fillRectangle.BottomOffset) / 100f;
					float visibleWidth = size.Width - size.Width * (fillRectangle.LeftOffset + fillRectangle.RightOffset) / 100f;
					float heightPercent = size.Height * 100f / visibleHeight;
					float widthPercent = size.Width * 100f / visibleWidth;
					float scaledWidth = widthPercent * size.Width / 100f;
					float scaledHeight = heightPercent * size.Height / 100f;
					float x = bounds.X;
					float y = bounds.Y;
					if (fillRectangle.LeftOffset != 0f && fillRectangle.RightOffset != 0f)
					{
						float leftRatio = fillRectangle.LeftOffset / (fillRectangle.LeftOffset + fillRectangle.RightOffset);
						x += ((float.IsNaN(leftRatio) || float.IsInfinity(leftRatio)) ? 0f : leftRatio) * (size.Width - scaledWidth);
					}
					else if (fillRectangle.LeftOffset != 0f)
					{
						// With only a left offset, the shift is that percentage of the scaled
						// width. For example, left 20 on width 100 gives a scaled width of 125,
						// and x moves left by 20*125/100 = 25.
						x -= fillRectangle.LeftOffset * scaledWidth / 100f;
					}
					if (fillRectangle.TopOffset != 0f && fillRectangle.BottomOffset != 0f)
					{
						float topRatio = fillRectangle.TopOffset / (fillRectangle.TopOffset + fillRectangle.BottomOffset);
						y += ((float.IsNaN(topRatio) || float.IsInfinity(topRatio)) ? 0f : topRatio) * (size.Height - scaledHeight);
					}
					else if (fillRectangle.TopOffset != 0f)
					{
						y -= fillRectangle.TopOffset * scaledHeight / 100f;
					}
					// Offsets that add up to 100% divide by zero and give infinity or NaN. In that
					// case the original position or size is kept for that value.
					if (!float.IsNaN(x) && !float.IsInfinity(x))
					{
						bounds.X = x;
					}
					if (!float.IsNaN(y) && !float.IsInfinity(y))
					{
						bounds.Y = y;
					}
					if (!float.IsNaN(scaledWidth) && !float.IsInfinity(scaledWidth))
					{
						size.Width = scaledWidth;
					}
					if (!float.IsNaN(scaledHeight) && !float.IsInfinity(scaledHeight))
					{
						size.Height = scaledHeight;
					}
				}
			}
			int rotation = picture.Rotation;
			if (rotation != 0 && (picture.TextWrappingStyle != TextWrappingStyle.Tight || picture.TextWrappingStyle != TextWrappingStyle.Through) && !layoutWidget.Widget.LayoutInfo.IsVerticalText)
			{
				// The bounds are moved by the origin of the picture's rotated box and reset to the
				// picture's unrotated size. The rotation matrix then turns that rectangle into
				// place.
				RectangleF rotatedBounds = GetRotatedBounds(new RectangleF(0f, 0f, picture.Width, picture.Height), rotation);
				bounds = new RectangleF(bounds.X - rotatedBounds.X, bounds.Y - rotatedBounds.Y, picture.Width, picture.Height);
				get_PDFGraphics().Transform = CreateRotationMatrix(bounds, rotation);
			}
			if (picture.IsShape)
			{
				DrawPictureBorders(picture, bounds, size, image);
			}
			else
			{
				float borderWidth = GetPictureLineWidth(picture);
				ComponentPro.Pdf.Graphics.PdfImage pdfImage = LoadPdfImage(image);
				// The image sits inside the border by its full width, and the frame stroke is
				// inset by half the width. With a border of 2 on (0,0,100,50), the rectangle is
				// (1,1,98,48), so the stroke covers exactly the outer 2 points.
				get_PDFGraphics().DrawImage(pdfImage, new RectangleF(bounds.X + borderWidth, bounds.Y + borderWidth, size.Width, size.Height));
				if (borderWidth > 0f)
				{
					ComponentPro.Pdf.Graphics.PdfPen pdfPen = CreateShapePen(picture.ShapeFormat);
					pdfPen.Width = borderWidth;
					get_PDFGraphics().DrawRectangle(pdfPen, bounds.X + borderWidth / 2f, bounds.Y + borderWidth / 2f, bounds.Width - borderWidth, bounds.Height - borderWidth);
				}
			}
			if (CurrentHyperlink != null)
			{
				// The link area uses the widget's original layout bounds, not the adjusted drawing
				// bounds. The link stays active across pictures until the next sibling is the
				// field's end mark.
				RegisterHyperlink(CurrentHyperlink, layoutWidget.Bounds);
				if (((Node)picture).NextSibling is FieldMark && (((Node)picture).NextSibling as FieldMark).Type == FieldMarkType.FieldEnd)
				{
					CurrentHyperlink = null;
				}
			}
			RestoreGraphicsState();
		}
		SaveGraphicsState();
	}

	/// <summary>
	/// Draws an equation element's children in order. Runs of consecutive EquationLine children are
	/// collected into one path and stroked with a thin black round-joined pen on the plain graphics
	/// object. A BoxElement is drawn as text in the automatic text color, using its own font or the
	/// run's font. Any other child is passed to DrawEquationFields.
	/// </summary>
	private void DrawEquationChildren(LayoutElement2 element, CharacterFormat format)
	{
		Color color = GetAutomaticTextColor(format);
		CreateBrush(color);
		StringFormat stringFormat = new StringFormat(get_StringFormt());
		// The right-to-left flag is cleared, so equation text is laid out left to right even in
		// RTL paragraphs.
		stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
		Pen pen = new Pen(Color.Black, 0.7f);
		pen.LineJoin = LineJoin.Round;
		GraphicsPath graphicsPath = new GraphicsPath();
		for (int index = 0; index < element.ChildEQFileds.Count; index++)
		{
			// The inner loop leaves index on the first non-line child, or at Count. The for loop's
			// increment then moves past the child handled below.
			while (index < element.ChildEQFileds.Count && element.ChildEQFileds[index] is EquationLine)
			{
				EquationLine equationLine = element.ChildEQFileds[index] as EquationLine;
				graphicsPath.AddLine(equationLine.Point1, equationLine.Point2);
				index++;
			}
			if (graphicsPath.PointCount > 0)
			{
				get_Graphics().DrawPath(pen, graphicsPath);
				// The path is reset after each run of lines, so the next run starts empty.
				graphicsPath.Reset();
			}
			if (index < element.ChildEQFileds.Count && element.ChildEQFileds[index] is BoxElement)
			{
				BoxElement boxElement = element.ChildEQFileds[index] as BoxElement;
				Font font = ((boxElement.Font != null) ? boxElement.Font : format.Font);
				ComponentPro.Pdf.Graphics.PdfFont pdfFont = new PdfTrueTypeFont(font, get_EmbedFonts());
				ComponentPro.Pdf.Graphics.PdfStringFormat pdfFormat = get_PDFGraphics().ConvertStringFormat(stringFormat);
				ComponentPro.Pdf.Graphics.PdfSolidBrush brush = new ComponentPro.Pdf.Graphics.PdfSolidBrush(color);
				get_PDFGraphics().DrawString(boxElement.Text, pdfFont, brush, ((LayoutElement2)boxElement).Bounds, pdfFormat);
			}
			else if (index < element.ChildEQFileds.Count)
			{
				DrawEquationFields(element.ChildEQFileds[index], format);
			}
		}
	}

	/// <summary>
	/// Draws a cell's right border and adjusts its ends where a top, inner horizontal or bottom
	/// border has already been rendered. A matching top or bottom (same style and width) joins
	/// without a gap. A different one pulls the line end in by twice that border's width.
	/// </summary>
	private void DrawRightBorder(List<Border> renderedBorders, RectangleF bounds, Borders borders, Border border, Borders tableBorders, bool checkTop, bool checkHorizontal, bool useJoinedBorder, bool checkBottom, float lineWidth, float topWidth, float horizontalWidth, float bottomWidth)
	{
		float topOffset = 0f;
		float bottomOffset = 0f;
		bool sameTop = false;
		bool sameBottom = false;
		bool sameHorizontal = false;
		if (renderedBorders.Contains(borders.Top) && checkTop)
		{
			sameTop = border.BorderLineStyle == borders.Top.BorderLineStyle && lineWidth == topWidth;
			topOffset = (sameTop ? 0f : (topWidth * 2f));
		}
		else if (tableBorders != null && renderedBorders.Contains(tableBorders.Horizontal) && checkHorizontal)
		{
			// The inner horizontal border counts as matching if style and width agree, and its
			// color also matches or it was rendered later than this border. Its flag only affects
			// the joined drawing path.
			sameHorizontal = border.BorderLineStyle == tableBorders.Horizontal.BorderLineStyle && lineWidth == horizontalWidth && (tableBorders.Horizontal.Color == border.Color || renderedBorders.IndexOf(tableBorders.Horizontal) > renderedBorders.IndexOf(border));
		}
		if (renderedBorders.Contains(borders.Bottom) && checkBottom)
		{
			sameBottom = border.BorderLineStyle == borders.Bottom.BorderLineStyle && lineWidth == bottomWidth;
			bottomOffset = (sameBottom ? 0f : (bottomWidth * 2f));
		}
		if (useJoinedBorder)
		{
			// Joined drawing moves the line inside the cell by its own width and always stops
			// twice the bottom width above the bottom. It passes the three match flags so the
			// corners can be joined.
			DrawHorizontalBorder(border, new PointF(bounds.Right - lineWidth, bounds.Top + topOffset), new PointF(bounds.Right - lineWidth, bounds.Bottom - bottomWidth * 2f), sameTop, sameHorizontal, sameBottom);
		}
		else
		{
			DrawBorderSegment(border, new PointF(bounds.Right, bounds.Top + topOffset), new PointF(bounds.Right, bounds.Bottom - bottomOffset));
		}
	}

	/// <summary>
	/// Strikes a 0.5 point black line across the widget at half its height, from its left edge to
	/// its right edge.
	/// </summary>
	internal void DrawMiddleLine(TextRange textRange, LayoutWidget layoutWidget)
	{
		PdfPen pen = new PdfPen(new ComponentPro.Pdf.Graphics.PdfColor(Color.Black), 0.5f);
		get_PDFGraphics().DrawLine(pen, new PointF(layoutWidget.Bounds.X, layoutWidget.Bounds.Y + layoutWidget.Bounds.Height / 2f), new PointF(layoutWidget.Bounds.Right, layoutWidget.Bounds.Y + layoutWidget.Bounds.Height / 2f));
	}

	/// <summary>
	/// Draws an auto shape from the path that CreateShapePath builds for its bounds. It fills the
	/// path when the fill is on and ShouldSkipShapeType allows it. It then strokes the outline when
	/// the line is on.
	/// </summary>
	internal void DrawShape(Shape shape, LayoutWidget layoutWidget)
	{
		RectangleF bounds = layoutWidget.Bounds;
		RestoreGraphicsState();
		Color color = shape.LineFormat.Color;
		// The line color is taken from Color, then ForeColor, then black, so an outline always has
		// a visible color.
		Color lineColor = (color.IsEmpty ? (shape.LineFormat.ForeColor.IsEmpty ? Color.Black : shape.LineFormat.ForeColor) : shape.LineFormat.Color);
		ComponentPro.Pdf.Graphics.PdfPen pen = new ComponentPro.Pdf.Graphics.PdfPen(new ComponentPro.Pdf.Graphics.PdfColor(lineColor));
		pen.Width = shape.LineFormat.Weight;
		PdfPath pdfPath = CreateShapePath(shape, bounds, ref pen);
		// A line-like shape with no path and exactly one dimension that is zero or negative gets a
		// 0.1 point rectangle. That keeps it visible. If both dimensions are non-positive, nothing
		// is drawn.
		if (!shape.IsHorizontalRule && pdfPath.PointCount == 0 && (bounds.Width <= 0f ^ bounds.Height <= 0f))
		{
			if (bounds.Width <= 0f)
			{
				bounds.Width = 0.1f;
			}
			else if (bounds.Height <= 0f)
			{
				bounds.Height = 0.1f;
			}
			pdfPath.AddRectangle(bounds);
		}
		if (pdfPath.PointCount > 0)
		{
			if (shape.FillFormat.Fill && ShouldSkipShapeType(shape.AutoShapeType))
			{
				Color shapeFillColor = shape.FillFormat.Color;
				Color fillColor = (shapeFillColor.IsEmpty ? (shape.FillFormat.ForeColor.IsEmpty ? Color.Empty : shape.FillFormat.ForeColor) : shape.FillFormat.Color);
				// A gradient fill is drawn as a solid fill in the color of its last stop.
				if (shape.FillFormat.FillType == FillType.Gradient && shape.FillFormat.GradientFill != null && shape.FillFormat.GradientFill.GradientStops.Count > 0)
				{
					GradientStopEntry gradientStop = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
					fillColor = gradientStop.Color;
				}
				if (fillColor != Color.Empty)
				{
					PdfSolidBrush brush = new PdfSolidBrush(fillColor);
					get_PDFGraphics().DrawPath(brush, pdfPath);
				}
			}
			if (shape.LineFormat.Line)
			{
				// A double line without flips or arrowheads is drawn by DrawOffsetShapeOutline.
				// Every other outline strokes the path once.
				if (shape.LineFormat.Style == LineStyle.Double && !shape.FlipHorizantal && !shape.FlipVertical && !HasArrowhead(shape))
				{
					DrawOffsetShapeOutline(shape, bounds, pen);
				}
				else
				{
					get_PDFGraphics().DrawPath(pen, pdfPath);
				}
			}
		}
		RestoreGraphicsState();
	}

	/// <summary>
	/// Renders text in small caps by splitting it into runs. Uppercase letters and non-letter
	/// characters other than space are drawn in the full-size font. Lowercase letters and spaces
	/// are uppercased and drawn in a font at 80% of the size, lowered by the difference in font
	/// heights. For example, "Hello World" becomes "H" (capital), "ELLO " (small), "W" (capital)
	/// and "ORLD" (small).
	/// </summary>
	private void DrawSmallCapsText(string text, CharacterFormat format, RectangleF bounds, Font font, StringFormat stringFormat, Brush brush, bool drawSpaced)
	{
		// The small font is 80% of the size when that exceeds 3 points; otherwise it is 2 points.
		// For example, 10 becomes 8, but 3 becomes 2.
		Font smallFont = new Font(font.Name, (float)((font.Size * 0.8 > 3.0) ? (font.Size * 0.8) : 2.0), font.Style);
		float offsetX = 0f;
		SizeF sizeF = SizeF.Empty;
		float fontHeight = GetFontHeight(font);
		// Both heights are capped at the bounds height, so the downward shift of small runs never
		// exceeds the line box.
		fontHeight = ((fontHeight > bounds.Height) ? bounds.Height : fontHeight);
		float smallFontHeight = GetFontHeight(smallFont);
		smallFontHeight = ((smallFontHeight > bounds.Height) ? bounds.Height : smallFontHeight);
		string upperPart = string.Empty;
		string lowerPart = string.Empty;
		List<char> kinds = new List<char>();
		List<string> parts = new List<string>();
		for (int i = 0; i < text.Length; i++)
		{
			char character = text[i];
			if (char.IsUpper(character) || (!char.IsLetter(character) && !character.Equals(ControlChar.SpaceChar)))
			{
				if (lowerPart.Length != 0)
				{
					kinds.Add('s');
					parts.Add(lowerPart.ToUpper());
					lowerPart = string.Empty;
				}
				upperPart += character;
				continue;
			}
			if (upperPart.Length != 0)
			{
				kinds.Add('c');
				parts.Add(upperPart);
				upperPart = string.Empty;
			}
			lowerPart += character;
		}
		// Each branch of the loop flushes the other buffer, so at most one buffer still holds text
		// at the end.
		if (lowerPart.Length != 0)
		{
			kinds.Add('s');
			parts.Add(lowerPart.ToUpper());
			lowerPart = string.Empty;
		}
		else if (upperPart.Length != 0)
		{
			kinds.Add('c');
			parts.Add(upperPart);
			upperPart = string.Empty;
		}
		for (int j = 0; j < kinds.Count; j++)
		{
			if (kinds[j] == 'c')
			{
				sizeF = MeasureText(parts[j], font, stringFormat, format, false, true);
				// With superscript or subscript, the font is rebuilt at the size given by
				// GetFontScale.
				Font capitalFont = ((format != null && format.SubSuperScript != SubSuperScript.None) ? new Font(font.Name, GetFontScale(font), font.Style) : font);
				if (drawSpaced)
				{
					DrawSpacedText(capitalFont, brush, new RectangleF(bounds.X + offsetX, bounds.Y, sizeF.Width, bounds.Height), parts[j], stringFormat, format);
				}
				else
				{
					ComponentPro.Pdf.Graphics.PdfFont capitalPdfFont = new PdfTrueTypeFont(capitalFont, true);
					ComponentPro.Pdf.Graphics.PdfStringFormat pdfFormat = get_PDFGraphics().ConvertStringFormat(stringFormat);
					ComponentPro.Pdf.Graphics.PdfBrush pdfBrush = CreateSolidBrush(GetAutomaticTextColor(format));
					get_PDFGraphics().DrawString(parts[j], capitalPdfFont, pdfBrush, new RectangleF(bounds.X + offsetX, bounds.Y, bounds.Width, bounds.Height), pdfFormat);
				}
				// The x offset advances by the measured width of each run, so the runs sit next to
				// each other.
				offsetX += sizeF.Width;
				continue;
			}
			sizeF = MeasureText(parts[j].ToUpper(), smallFont, stringFormat, format, false, true);
			Font smallCapsFont = ((format != null && format.SubSuperScript != SubSuperScript.None) ? new Font(smallFont.Name, GetFontScale(smallFont), smallFont.Style) : smallFont);
			if (drawSpaced)
			{
				// Small runs start lower by fontHeight minus smallFontHeight, which lines their
				// bottoms up with the full-size capitals.
				DrawSpacedText(smallCapsFont, brush, new RectangleF(bounds.X + offsetX, bounds.Y + (fontHeight - smallFontHeight), sizeF.Width, bounds.Height), parts[j], stringFormat, format);
			}
			else
			{
				ComponentPro.Pdf.Graphics.PdfFont smallPdfFont = new PdfTrueTypeFont(smallCapsFont, true);
				ComponentPro.Pdf.Graphics.PdfStringFormat smallPdfFormat = get_PDFGraphics().ConvertStringFormat(stringFormat);
				ComponentPro.Pdf.Graphics.PdfSolidBrush solidBrush = new ComponentPro.Pdf.Graphics.PdfSolidBrush(GetAutomaticTextColor(format));
				get_PDFGraphics().DrawString(parts[j], smallPdfFont, solidBrush, new RectangleF(bounds.X + offsetX, bounds.Y + (fontHeight - smallFontHeight), bounds.Width, bounds.Height), smallPdfFormat);
			}
			offsetX += sizeF.Width;
		}
	}
}
