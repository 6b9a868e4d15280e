/*
 * Answers layout and drawing questions for the PDF renderer. It picks the automatic text colour
 * from cell, texture, text-box, paragraph and highlight shading, and measures tab widths, vertical
 * offsets and word breaks. It builds rotation and flip matrices, and classifies characters,
 * borders, watermarks and floating objects. Most methods are pure checks on their arguments, but
 * the colour, clip and underline tests also read renderer state (CurrentParagraph,
 * CurrentTextRange, BoundsStack, the list-character flag), so they only make sense while a
 * paragraph or widget is being drawn. CalculateTabWidth and ShiftWidgetBounds address a line's
 * ChildWidgets list by index, and ShiftWidgetBounds rewrites those bounds in place.
 */
using Field = ComponentPro.Word.WordField;
internal partial class WordPdfRenderer : RendererBase
{
	/// <summary>
	/// Resolves an explicit colour in a fixed order: a table-of-contents entry takes its paragraph
	/// style colour, then the run's own colour, then a text box theme colour, then a shape's font
	/// reference colour. Only when none applies, or a TOC style colour is empty, is the colour
	/// "automatic" and chosen by contrast with the shading behind the text.
	/// </summary>
	private System.Drawing.Color GetAutomaticTextColor(ComponentPro.Word.CharacterFormat characterFormat)
	{
		System.Drawing.Color textColor = System.Drawing.Color.Black;
		bool isAutomatic = false;
		// A text range being drawn overrides the current paragraph; if the range's owner is not a
		// Paragraph, the cast yields null and the automatic shading checks below are skipped.
		ComponentPro.Word.Paragraph paragraph = CurrentParagraph;
		if (CurrentTextRange != null)
		{
			paragraph = CurrentTextRange.Owner as ComponentPro.Word.Paragraph;
		}
		ComponentPro.Word.Node owner = null;
		if (paragraph != null)
		{
			owner = paragraph.OwnerBase;
		}
		if (IsTableOfContentsEntry(CurrentTextRange))
		{
			textColor = ((paragraph.ParaStyle != null) ? paragraph.ParaStyle.CharacterFormat.TextColor : System.Drawing.Color.Black);
			// An empty style colour marks the entry automatic, so the shading rules below still
			// pick black or white.
			isAutomatic = (textColor == System.Drawing.Color.Empty);
		}
		else if (!characterFormat.TextColor.IsEmpty)
		{
			textColor = characterFormat.TextColor;
		}
		else if (owner is ComponentPro.Word.TextBox && !(owner as ComponentPro.Word.TextBox).TextBoxFormat.TextThemeColor.IsEmpty)
		{
			textColor = (owner as ComponentPro.Word.TextBox).TextBoxFormat.TextThemeColor;
		}
		else if (!(owner is ComponentPro.Word.Shape))
		{
			isAutomatic = true;
		}
		else
		{
			ComponentPro.Word.Shape shape = owner as ComponentPro.Word.Shape;
			System.Drawing.Color fontRefColor = shape.FontRefColor;
			if (fontRefColor != System.Drawing.Color.Empty)
			{
				textColor = fontRefColor;
			}
			else
			{
				isAutomatic = true;
			}
		}
		// Each later block overwrites the earlier result, so priority rises in this order: cell
		// shading, text box fill, paragraph shading, and finally the run's own background, which
		// always decides when present.
		if (isAutomatic && paragraph != null)
		{
			textColor = System.Drawing.Color.Black;
			if (paragraph.IsInCell)
			{
				ComponentPro.Word.CellFormat cellFormat = (paragraph.OwnerBase as ComponentPro.Word.TableCell).CellFormat;
				if (!cellFormat.BackColor.IsEmpty && !ComponentPro.Word.WordColor.IsLightColor(cellFormat.BackColor))
				{
					textColor = System.Drawing.Color.White;
				}
				ComponentPro.Word.TextureStyle textureStyle = cellFormat.TextureStyle;
				if (textureStyle != ComponentPro.Word.TextureStyle.TextureNone)
				{
					System.Drawing.Color color = cellFormat.ForeColor;
					System.Drawing.Color backColor = cellFormat.BackColor;
					// The percentage is read from the texture's enum name. For example, a name
					// like Texture12Pt5Percent becomes "12Pt5", then "12.5", and parses to 12.5
					// under the invariant culture regardless of the current locale.
					if (textureStyle.ToString().Contains("Percent"))
					{
						// An empty cell background is blended as white, so a percent pattern over
						// no fill is judged against white paper.
						if (backColor.IsEmpty)
						{
							backColor = System.Drawing.Color.White;
						}
						string s = textureStyle.ToString().Replace("Texture", "").Replace("Percent", "").Replace("Pt", ".");
						float amount = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
						color = BlendColors(color, backColor, amount);
					}
					// White text is chosen only when the resulting shading (a blended percent
					// texture, or the solid pattern colour) is not judged light by IsLightColor; any
					// other texture falls back to black.
					if (((!color.IsEmpty && textureStyle.ToString().Contains("Percent")) || textureStyle == ComponentPro.Word.TextureStyle.TextureSolid) && !ComponentPro.Word.WordColor.IsLightColor(color))
					{
						textColor = System.Drawing.Color.White;
					}
					else
					{
						textColor = System.Drawing.Color.Black;
					}
				}
			}
			if (owner is ComponentPro.Word.TextBox && (owner as ComponentPro.Word.TextBox).TextBoxFormat != null && !(owner as ComponentPro.Word.TextBox).TextBoxFormat.FillColor.IsEmpty && !ComponentPro.Word.WordColor.IsLightColor((owner as ComponentPro.Word.TextBox).TextBoxFormat.FillColor))
			{
				textColor = System.Drawing.Color.White;
			}
			if (!paragraph.ParagraphFormat.BackColor.IsEmpty && !ComponentPro.Word.WordColor.IsLightColor(paragraph.ParagraphFormat.BackColor))
			{
				textColor = System.Drawing.Color.White;
			}
			if (!characterFormat.TextBackgroundColor.IsEmpty)
			{
				if (ComponentPro.Word.WordColor.IsLightColor(characterFormat.TextBackgroundColor))
				{
					textColor = System.Drawing.Color.Black;
				}
				else
				{
					textColor = System.Drawing.Color.White;
				}
			}
		}
		return textColor;
	}

	/// <summary>
	/// Returns the left and right ends of the top page border line. Each end is pushed outward by
	/// its border's space, and the line is raised by the top space. The line starts from the page
	/// top when borders surround the header, otherwise from the body top. Example: pageBounds.X 72,
	/// left space 24, top space 10, body top 100 gives a left point at (48, 90).
	/// </summary>
	private System.Drawing.PointF[] GetBorderPoints(ComponentPro.Word.PageSetup pageSetup, System.Drawing.RectangleF pageBounds, System.Drawing.RectangleF headerBounds, System.Drawing.RectangleF bodyBounds)
	{
		float leftSpace = pageSetup.Borders.Left.Space;
		float rightSpace = pageSetup.Borders.Right.Space;
		float topSpace = pageSetup.Borders.Top.Space;
		float top = pageSetup.Document.BordersSurroundHeader ? pageBounds.Y : bodyBounds.Y;
		return new System.Drawing.PointF[]
		{
			new System.Drawing.PointF(pageBounds.X - leftSpace, top - topSpace),
			new System.Drawing.PointF(pageSetup.ClientWidth + pageBounds.X + rightSpace, top - topSpace)
		};
	}
	/// <summary>
	/// Recursively finds the smallest Y among an element and its nested equation fields, carrying
	/// the running minimum down each call. Box elements and equation lines are leaves; an equation
	/// line uses its first point instead of its bounds. A null element returns minTop unchanged.
	/// </summary>
	internal float GetMinTop(LayoutElement2 element, float minTop)
	{
		float result;
		if (element is BoxElement)
		{
			if (element.Bounds.Y < minTop)
			{
				minTop = element.Bounds.Y;
			}
		}
		else if (element is EquationLine)
		{
			if ((element as EquationLine).Point1.Y < minTop)
			{
				minTop = (element as EquationLine).Point1.Y;
			}
		}
		else if (element != null)
		{
			if (element.Bounds.Y < minTop)
			{
				minTop = element.Bounds.Y;
			}
			foreach (LayoutElement2 current in element.ChildEQFileds)
			{
				float childTop = this.GetMinTop(current, minTop);
				if (childTop < minTop)
				{
					minTop = childTop;
				}
			}
		}
		result = minTop;
		return result;
	}
	/// <summary>
	/// Rotates by the whole-degree angle about the centre of the bounds. Example: bounds (0, 0,
	/// 100, 50) rotate about (50, 25), so the shape turns in place rather than around the page
	/// origin.
	/// </summary>
	internal System.Drawing.Drawing2D.Matrix CreateRotationMatrix(System.Drawing.RectangleF bounds, int angle)
	{
		System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
		System.Drawing.PointF point = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
		matrix.RotateAt((float)angle, point, System.Drawing.Drawing2D.MatrixOrder.Append);
		return matrix;
	}
	/// <summary>
	/// Each flip mirrors about the centre of the bounds: scale by -1, then translate by twice the
	/// centre coordinate. Example: bounds Y 10, height 20 give centre 20, so a vertical flip maps y
	/// 10 to -10 + 40 = 30. Every step is appended, so the vertical flip runs first, then the
	/// horizontal flip, then the rotation about the same centre.
	/// </summary>
	private System.Drawing.Drawing2D.Matrix CreateFlippedRotationMatrix(System.Drawing.RectangleF bounds, float angle, bool flipHorizontal, bool flipVertical)
	{
		System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
		System.Drawing.Drawing2D.Matrix matrix2 = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, -1f, 0f, 0f);
		System.Drawing.Drawing2D.Matrix matrix3 = new System.Drawing.Drawing2D.Matrix(-1f, 0f, 0f, 1f, 0f, 0f);
		System.Drawing.PointF rotateAtPoint = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
		if (flipVertical)
		{
			matrix.Multiply(matrix2, System.Drawing.Drawing2D.MatrixOrder.Append);
			matrix.Translate(0f, rotateAtPoint.Y * 2f, System.Drawing.Drawing2D.MatrixOrder.Append);
		}
		if (flipHorizontal)
		{
			matrix.Multiply(matrix3, System.Drawing.Drawing2D.MatrixOrder.Append);
			matrix.Translate(rotateAtPoint.X * 2f, 0f, System.Drawing.Drawing2D.MatrixOrder.Append);
		}
		matrix.RotateAt(angle, rotateAtPoint, System.Drawing.Drawing2D.MatrixOrder.Append);
		return matrix;
	}
	/// <summary>
	/// Computes the width a tab widget should take. It sums the widths of widgets startIndex
	/// through lastIndex inclusive, measures the text leading up to the tab, and finds the tab
	/// stop. When the leading text already reaches the stop the width is 0. When the rest fits
	/// after the stop, the width is the gap to the stop; otherwise it fills what is left of the
	/// available width. Example: stop 100, leading 30, total 80, available 400: 50 &lt; 300, so the
	/// width is 70.
	/// </summary>
	private float CalculateTabWidth(LayoutWidget line, int startIndex, bool useBounds, System.Drawing.RectangleF bounds)
	{
		float tabWidth = 0f;
		float totalWidth = 0f;
		int lastIndex = this.FindIndexBeforeLayout(line, startIndex);
		ComponentPro.Word.Paragraph paragraph = this.FindWidgetParagraph(line);
		float leadingWidth = this.MeasureLeadingTextWidth(line, startIndex, lastIndex);
		ComponentPro.Word.ParagraphFormat paragraphFormat = this.GetEffectiveTabFormat(paragraph);
		float tabPosition = 0f;
		if (paragraphFormat != null && paragraphFormat.Tabs.Count > 0)
		{
			// The first tab stop is only a starting value; outside useBounds mode it is replaced
			// by the layout's current tab.
			tabPosition = paragraphFormat.Tabs[0].Position;
		}
		for (int i = startIndex; i <= lastIndex; i++)
		{
			totalWidth += ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[i].Bounds.Width;
		}
		float availableWidth;
		float left;
		if (useBounds)
		{
			availableWidth = bounds.Width;
			left = bounds.X;
		}
		else
		{
			// 1584 is used as the available width when the paragraph's right limit does not lie
			// beyond the tab stop.
			availableWidth = ((this.GetRightContentLimit(paragraph) > tabPosition) ? this.GetRightContentLimit(paragraph) : 1584f);
			// The previous widget's layout info supplies the margins, so this path needs
			// startIndex of at least 1 and that widget to carry ParagraphLayoutInfo2.
			ParagraphLayoutInfo2 paragraphInfo = ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex - 1].Widget.LayoutInfo as ParagraphLayoutInfo2;
			left = (float)paragraphInfo.PageMarginLeft;
			// Under COMPAT97SP6, a tab stop that would pass the right margin is clamped to that
			// margin. The stop is then made relative to the tab widget's own X.
			tabPosition = ((paragraph != null && paragraph.Document.Settings.CompatibilityMode == ComponentPro.Word.CompatibilityMode.COMPAT97SP6 && paragraphInfo.m_currTab.Position + (float)paragraphInfo.PageMarginLeft > (float)paragraphInfo.PageMarginRight) ? ((float)paragraphInfo.PageMarginRight) : (paragraphInfo.m_currTab.Position + left)) - ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.X;
		}
		if (leadingWidth < tabPosition)
		{
			if (totalWidth - leadingWidth < availableWidth - tabPosition)
			{
				tabWidth = tabPosition - leadingWidth;
				float offset = ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.X - left;
				// Trims the tab when the line would run past the available width. Example:
				// available 400, offset 50, stop 300, total 100, leading 20: 50 + 300 + 80 = 430,
				// so 30 is taken from 280, leaving 250.
				if (!useBounds && availableWidth < offset + tabPosition + totalWidth - leadingWidth)
				{
					float overflow = offset + tabPosition + totalWidth - leadingWidth - availableWidth;
					tabWidth -= overflow;
				}
			}
			else
			{
				tabWidth = availableWidth - totalWidth;
			}
		}
		return tabWidth;
	}
	/// <summary>
	/// Top and any other alignment give 0, Middle gives half the spare height, and Bottom gives all
	/// of it. Example: 100 available with 40 content at Middle gives 30. A negative result is
	/// clamped to 0, so content taller than the space stays top-aligned.
	/// </summary>
	private float GetVerticalOffset(ComponentPro.Word.VerticalAlignment alignment, float contentHeight, float availableHeight)
	{
		float result = 0f;
		ComponentPro.Word.VerticalAlignment verticalAlignment = alignment;
		if (verticalAlignment != ComponentPro.Word.VerticalAlignment.Middle)
		{
			if (verticalAlignment == ComponentPro.Word.VerticalAlignment.Bottom)
			{
				result = availableHeight - contentHeight;
			}
		}
		else
		{
			result = (availableHeight - contentHeight) / 2f;
		}
		if (result < 0f)
		{
			result = 0f;
		}
		return result;
	}
	/// <summary>
	/// Returns the count of characters from startIndex up to and including the first space that is
	/// followed by a non-space. Example: "ab cd" from 0 stops at index 2 and returns 3. It returns
	/// -1 when startIndex is at or past the end. Reaching the last character returns 1 instead,
	/// because the last-character test runs before the space test, including for a trailing space.
	/// </summary>
	private int FindWordBreakIndex(string text, int startIndex)
	{
		int result = -1;
		int remaining = text.Length - startIndex;
		if (remaining > 0)
		{
			int i = startIndex;
			int length = text.Length;
			while (i < length)
			{
				if (i == length - 1)
				{
					result = 1;
					break;
				}
				if (text[i] == ' ' && text[i + 1] != ' ')
				{
					result = i - startIndex + 1;
					break;
				}
				i++;
			}
		}
		return result;
	}
	/// <summary>
	/// Finds the bottom of a widget's content. The first child that is text, split text or an
	/// inline picture, shape or text box decides the result. The first paragraph-like child is
	/// searched recursively and its answer returned, even if it finds nothing deeper. Only when no
	/// child matches is the widget's own bottom used. listType is passed along unchanged.
	/// </summary>
	private float GetContentBottom(LayoutWidget widget, float offset, ComponentPro.Word.ListType listType)
	{
		for (int i = 0; i < ((System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets).Count; i++)
		{
			LayoutWidget child = ((System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[i];
			if (child.Widget is ComponentPro.Word.TextRange || child.Widget is SplitTextWidget || ((child.Widget is ComponentPro.Word.Picture || child.Widget is ComponentPro.Word.Shape || child.Widget is ComponentPro.Word.TextBox) && (child.Widget as ComponentPro.Word.ParagraphItem).GetTextWrappingStyle() == ComponentPro.Word.TextWrappingStyle.Inline))
			{
				// A zero-height child yields its top Y, with no offset subtracted.
				return (child.Bounds.Height != 0f) ? (child.Bounds.Bottom - offset) : child.Bounds.Y;
			}
			if (child.Widget is ComponentPro.Word.Paragraph || (child.Widget is ContainerWidget && (child.Widget as ContainerWidget).RealWidgetContainer is ComponentPro.Word.Paragraph))
			{
				return this.GetContentBottom(child, offset, listType);
			}
		}
		// A widget with no height likewise reports its top.
		if (widget.Bounds.Height == 0f)
		{
			return widget.Bounds.Y;
		}
		bool hasAfterSpacing = false;
		ComponentPro.Word.Paragraph paragraph = widget.Widget as ComponentPro.Word.Paragraph;
		// In cells whose row height is not exact, the paragraph's after spacing is excluded from
		// the bottom when HasAfterSpacing reports it applies to this widget.
		if (paragraph != null && paragraph.IsInCell && !(((paragraph.OwnerTextBody as ComponentPro.Word.TableCell).Owner as ComponentPro.Word.TableRow).m_layoutInfo as RowLayoutInfo).IsExactlyRowHeight)
		{
			hasAfterSpacing = (widget.Widget as ComponentPro.Word.Paragraph).HasAfterSpacing(widget);
		}
		// Example: bottom 120, after spacing 6, offset 2 gives 112; without after spacing it would
		// be 118.
		if (hasAfterSpacing)
		{
			return widget.Bounds.Bottom - (widget.Widget as ComponentPro.Word.Paragraph).ParagraphFormat.AfterSpacing - offset;
		}
		return widget.Bounds.Bottom - offset;
	}
	/// <summary>
	/// Only triangle and open arrowheads count, at either end of the line; every other arrowhead
	/// style returns false.
	/// </summary>
	private bool HasArrowhead(ComponentPro.Word.Shape shape)
	{
		ComponentPro.Word.ArrowheadStyle endArrowheadStyle = shape.LineFormat.EndArrowheadStyle;
		if (endArrowheadStyle == ComponentPro.Word.ArrowheadStyle.ArrowheadTriangle || endArrowheadStyle == ComponentPro.Word.ArrowheadStyle.ArrowheadOpen)
		{
			return true;
		}
		ComponentPro.Word.ArrowheadStyle beginArrowheadStyle = shape.LineFormat.BeginArrowheadStyle;
		return beginArrowheadStyle == ComponentPro.Word.ArrowheadStyle.ArrowheadTriangle || beginArrowheadStyle == ComponentPro.Word.ArrowheadStyle.ArrowheadOpen;
	}
	/// <summary>
	/// Returns true for the listed characters (ASCII closing punctuation and a fixed set of wide
	/// characters) and false for anything else.
	/// </summary>
	internal bool IsLineStartForbidden(char character)
	{
		switch (character)
		{
		case '!':
		case '%':
		case ')':
		case ',':
		case '.':
		case '?':
		case ']':
		case '}':
		case '\u3001':
		case '\u3009':
		case '\u300B':
		case '\u300D':
		case '\u3015':
		case '\u301F':
		case '\u302A':
		case '\u3046':
		case '\u3048':
		case '\u3064':
		case '\u306D':
		case '\u306F':
		case '\u3084':
		case '\u3086':
		case '\u30A2':
		case '\u30A4':
		case '\u30A8':
		case '\u30AF':
		case '\u30FC':
		case '\uFF09':
		case '\uFF0E':
		case '\uFF3D':
		case '\uFF3F':
		case '\uFF5D':
			return true;
		default:
			return false;
		}
	}
	/// <summary>
	/// Finds the first character that is not a digit and is printable ASCII (codes 32 to 126) or
	/// one of the two listed quote codes. Unless anySymbol is set, it must also match the first
	/// character of the current culture's currency decimal separator or follow a digit. It must
	/// never be the first character of the currency group separator. Example: "12.50" with a ","
	/// group separator sets separator to '.' and returns true.
	/// </summary>
	private bool TryFindDecimalSeparator(char[] characters, ref int separator, bool anySymbol)
	{
		int rightQuote = 8217;
		int rightDoubleQuote = 8221;
		for (int i = 0; i < characters.Length; i++)
		{
			int code = (int)characters[i];
			if (!char.IsNumber(characters[i]) && ((code > 31 && code < 127) || code == rightQuote || code == rightDoubleQuote) && ((!anySymbol && (code == (int)System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0] || (i > 0 && char.IsNumber(characters[i - 1])))) || anySymbol) && code != (int)System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator[0])
			{
				separator = code;
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Moves widget X positions by delta for indexes startIndex through endIndex inclusive.
	/// shiftAll moves every widget. Otherwise only widgets that follow a right-justified tab and
	/// lack paragraph layout info move, and only when shiftRightTabbed is set. Y and size are kept,
	/// and the result is always true.
	/// </summary>
	private bool ShiftWidgetBounds(LayoutWidget line, int startIndex, bool shiftRightTabbed, int endIndex, float delta, bool shiftAll)
	{
		// A new rectangle is assigned because RectangleF is a value type and cannot be changed
		// through the Bounds member.
		while (startIndex <= endIndex)
		{
			if (shiftAll)
			{
				((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds = new System.Drawing.RectangleF(((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.X + delta, ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.Y, ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.Width, ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.Height);
			}
			else if (((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].PrevTabJustification == ComponentPro.Word.TabJustification.Right && !(((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Widget.LayoutInfo is ParagraphLayoutInfo2) && shiftRightTabbed)
			{
				((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds = new System.Drawing.RectangleF(((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.X + delta, ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.Y, ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.Width, ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[startIndex].Bounds.Height);
			}
			startIndex++;
		}
		return true;
	}
	/// <summary>
	/// True for the double and the thin/thick paired styles, the set that IsCompoundBorderStyle
	/// also accepts, but read from a Border.
	/// </summary>
	private bool IsMultiLineBorder(ComponentPro.Word.Border border)
	{
		switch (border.BorderLineStyle)
		{
		case ComponentPro.Word.BorderStyle.Double:
		case ComponentPro.Word.BorderStyle.ThinThickSmallGap:
		case ComponentPro.Word.BorderStyle.ThickThinSmallGap:
		case ComponentPro.Word.BorderStyle.ThinThickMediumGap:
		case ComponentPro.Word.BorderStyle.ThickThinMediumGap:
		case ComponentPro.Word.BorderStyle.ThinThickLargeGap:
		case ComponentPro.Word.BorderStyle.ThickThinLargeGap:
			return true;
		default:
			return false;
		}
	}
	/// <summary>
	/// A paragraph counts as empty only when its text is "" and it has no items at all; null gives
	/// false.
	/// </summary>
	internal bool IsEmptyParagraph(ComponentPro.Word.Paragraph paragraph)
	{
		bool result = false;
		if (paragraph != null && paragraph.Text == "" && paragraph.Items.Count == 0)
		{
			result = true;
		}
		return result;
	}
	/// <summary>
	/// A text watermark made only of ControlChar.SpaceChar characters, or with no text, is blank.
	/// Other whitespace is not trimmed, so a tab keeps it non-blank. A picture watermark is blank
	/// when it has no picture; any other watermark is not.
	/// </summary>
	private bool IsBlankWatermark(ComponentPro.Word.Watermark watermark)
	{
		if (watermark is ComponentPro.Word.TextWatermark && (watermark as ComponentPro.Word.TextWatermark).Text.Trim(new char[]
		{
			ComponentPro.Word.ControlChar.SpaceChar
		}) == string.Empty)
		{
			return true;
		}
		if (watermark is ComponentPro.Word.PictureWatermark)
		{
			return (watermark as ComponentPro.Word.PictureWatermark).Picture == null;
		}
		return false;
	}
	/// <summary>
	/// True when every character is ★; an empty string also returns true because the loop never
	/// runs.
	/// </summary>
	private bool IsAllStarText(string text)
	{
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] != '★')
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Returns true for the listed characters and false for all others.
	/// </summary>
	internal bool IsOpeningPunctuation(char character)
	{
		switch (character)
		{
		case '"':
		case '$':
		case '\'':
		case '(':
		case '[':
		case '{':
		case '\u009D':
		case '\u3008':
		case '\u300A':
		case '\u300C':
		case '\u300E':
		case '\u3010':
		case '\u3014':
		case '\uFF04':
		case '\uFF09':
		case '\uFF4B':
		case '\uFF5A':
		case '\uFFE1':
		case '\uFFE5':
			return true;
		default:
			return false;
		}
	}
	/// <summary>
	/// Uses the first equation field in the line. It measures a space in that field's font, treats
	/// the height beyond the font height as extra leading, and returns the widget's height minus
	/// the field offset and that extra. Example: height 30, offset 8, extra 2 gives 20. With no
	/// equation field, it returns float.MinValue.
	/// </summary>
	internal float GetEquationBaselineOffset(LayoutWidget line)
	{
		for (int i = 0; i < ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets).Count; i++)
		{
			LayoutWidget child = ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[i];
			if (child.Widget is ComponentPro.Word.WordField)
			{
				ComponentPro.Word.WordField field = child.Widget as ComponentPro.Word.WordField;
				if (field.FieldType == ComponentPro.Word.FieldType.FieldEquation)
				{
					ComponentPro.Word.CharacterFormat characterFormat = field.GetFieldCharacterFormat();
					System.Drawing.SizeF sizeF = this.MeasureText(" ", characterFormat.Font, null, characterFormat, false);
					float extraHeight = sizeF.Height - this.GetFontHeight(characterFormat.Font);
					return ((System.Collections.Generic.List<LayoutWidget>)line.ChildWidgets)[i].Bounds.Height - (this.GetEquationFieldOffset(field) + extraHeight);
				}
			}
		}
		return -3.40282347E+38f;
	}
	/// <summary>
	/// For a non-line widget, the check moves up to its owner first, so it always scans a line's
	/// children. It is true as soon as any child has at least one intersecting bound.
	/// </summary>
	private bool HasIntersectingBounds(LayoutWidget widget, bool isLine)
	{
		if (!isLine)
		{
			widget = widget.Owner;
		}
		int i = 0;
		while (i < ((System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets).Count)
		{
			if (((System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[i].IntersectingBounds.Count <= 0)
			{
				i++;
			}
			else
			{
				bool result = true;
				return result;
			}
		}
		return false;
	}
	/// <summary>
	/// Accepts the double and the thin/thick paired styles; triple and thin-thick-thin styles
	/// return false.
	/// </summary>
	private bool IsCompoundBorderStyle(ComponentPro.Word.BorderStyle style)
	{
		switch (style)
		{
		case ComponentPro.Word.BorderStyle.Double:
		case ComponentPro.Word.BorderStyle.ThinThickSmallGap:
		case ComponentPro.Word.BorderStyle.ThickThinSmallGap:
		case ComponentPro.Word.BorderStyle.ThinThickMediumGap:
		case ComponentPro.Word.BorderStyle.ThickThinMediumGap:
		case ComponentPro.Word.BorderStyle.ThinThickLargeGap:
		case ComponentPro.Word.BorderStyle.ThickThinLargeGap:
			return true;
		default:
			return false;
		}
	}
	/// <summary>
	/// Adds Triple and the three thin-thick-thin styles to the compound set; all other styles
	/// return false.
	/// </summary>
	private bool IsSupportedBorderStyle(ComponentPro.Word.BorderStyle style)
	{
		switch (style)
		{
		case ComponentPro.Word.BorderStyle.Double:
		case ComponentPro.Word.BorderStyle.Triple:
		case ComponentPro.Word.BorderStyle.ThinThickSmallGap:
		case ComponentPro.Word.BorderStyle.ThickThinSmallGap:
		case ComponentPro.Word.BorderStyle.ThinThickThinSmallGap:
		case ComponentPro.Word.BorderStyle.ThinThickMediumGap:
		case ComponentPro.Word.BorderStyle.ThickThinMediumGap:
		case ComponentPro.Word.BorderStyle.ThinThickThinMediumGap:
		case ComponentPro.Word.BorderStyle.ThinThickLargeGap:
		case ComponentPro.Word.BorderStyle.ThickThinLargeGap:
		case ComponentPro.Word.BorderStyle.ThinThickThinLargeGap:
			return true;
		default:
			return false;
		}
	}
	/// <summary>
	/// Compares against the clip rectangle on top of BoundsStack; with no stack or an empty one
	/// nothing is outside. The left edge is compared at two-decimal rounding, top and right
	/// exactly, and the bottom at whole-unit rounding with &gt;=. Example: bottom 99.6 against clip
	/// 100.2 rounds to 100 on both sides and counts as outside.
	/// </summary>
	private bool IsOutsideClipRect(System.Drawing.RectangleF bounds)
	{
		if (this.BoundsStack == null || this.BoundsStack.Count == 0)
		{
			return false;
		}
		System.Drawing.RectangleF rectangleF = this.BoundsStack.Peek();
		return System.Math.Round((double)bounds.X, 2) < System.Math.Round((double)rectangleF.X, 2) || bounds.Y < rectangleF.Y || bounds.Right > rectangleF.Right || System.Math.Round((double)bounds.Bottom) >= System.Math.Round((double)rectangleF.Bottom);
	}
	/// <summary>
	/// Underlines only when every test holds: not drawing a list character, a field node with
	/// nonzero width and height, no paragraph layout info, text that is neither of the two
	/// control-character strings, only ASCII and not bidi, and a single underline style. Justified
	/// or distributed alignment is allowed only on the last line.
	/// </summary>
	private bool ShouldUnderlineWidget(LayoutWidget widget)
	{
		ComponentPro.Word.Node node = widget.Widget as ComponentPro.Word.Node;
		ComponentPro.Word.TextRange textRange = widget.Widget as ComponentPro.Word.TextRange;
		return !this.get_IsListCharacter() && node != null && node.NodeType == ComponentPro.Word.NodeType.Field && widget.Bounds.Height != 0f && widget.Bounds.Width != 0f && !((node as LayoutElement).LayoutInfo is ParagraphLayoutInfo2) && !(textRange.Text == "\u0003") && !(textRange.Text == "\u0004") && !this.HasNonAsciiChars(textRange.Text) && !textRange.CharacterFormat.Bidi && ((widget.HorizontalAlign != HorizontalAlignment2.Distribute && widget.HorizontalAlign != HorizontalAlignment2.Justify) || widget.IsLastLine) && textRange.CharacterFormat.UnderlineStyle == ComponentPro.Word.UnderlineStyle.Single;
	}
	/// <summary>
	/// True for the comma, the period, the backtick and the two listed wide characters.
	/// </summary>
	internal bool IsCommaOrPeriod(char character)
	{
		switch (character)
		{
		case ',':
		case '.':
		case '`':
		case '\uFF0E':
		case '\uFF61':
			return true;
		default:
			return false;
		}
	}
	/// <summary>
	/// Applies the same test to pictures, charts, shapes and text boxes; any other widget returns
	/// false. Inline and Behind wrapping never match. Other wrap styles match, except Tight or
	/// Through objects that lie below or behind the text outside COMPAT97SP6 mode, which return
	/// false.
	/// </summary>
	private bool ShouldSkipBehindTextWidget(LayoutWidget widget)
	{
		if (widget.Widget is ComponentPro.Word.Picture)
		{
			ComponentPro.Word.Picture picture = widget.Widget as ComponentPro.Word.Picture;
			if (picture.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Inline && picture.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Behind && ((picture.Document.Settings.CompatibilityMode == ComponentPro.Word.CompatibilityMode.COMPAT97SP6 || !picture.IsBelowText) || (picture.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Tight && picture.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Through)))
			{
				return true;
			}
		}
		if (widget.Widget is ComponentPro.Word.Chart)
		{
			ComponentPro.Word.Chart chart = widget.Widget as ComponentPro.Word.Chart;
			if (chart.WrapFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Inline && chart.WrapFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Behind && ((chart.Document.Settings.CompatibilityMode == ComponentPro.Word.CompatibilityMode.COMPAT97SP6 || !chart.IsBelowText) || (chart.WrapFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Tight && chart.WrapFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Through)))
			{
				return true;
			}
		}
		if (widget.Widget is ComponentPro.Word.Shape)
		{
			ComponentPro.Word.Shape shape = widget.Widget as ComponentPro.Word.Shape;
			if (shape.WrapFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Inline && shape.WrapFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Behind && ((shape.Document.Settings.CompatibilityMode == ComponentPro.Word.CompatibilityMode.COMPAT97SP6 || !shape.IsBelowText) || (shape.WrapFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Tight && shape.WrapFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Through)))
			{
				return true;
			}
		}
		return widget.Widget is ComponentPro.Word.TextBox && ((widget.Widget as ComponentPro.Word.TextBox).TextBoxFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Inline && (widget.Widget as ComponentPro.Word.TextBox).TextBoxFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Behind && (((widget.Widget as ComponentPro.Word.TextBox).Document.Settings.CompatibilityMode == ComponentPro.Word.CompatibilityMode.COMPAT97SP6 || !(widget.Widget as ComponentPro.Word.TextBox).TextBoxFormat.IsBehindText) || ((widget.Widget as ComponentPro.Word.TextBox).TextBoxFormat.TextWrappingStyle != ComponentPro.Word.TextWrappingStyle.Tight && !((widget.Widget as ComponentPro.Word.TextBox).TextBoxFormat.TextWrappingStyle == ComponentPro.Word.TextWrappingStyle.Through))));
	}
}
