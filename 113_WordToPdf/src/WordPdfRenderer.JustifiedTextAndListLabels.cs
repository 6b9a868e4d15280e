internal partial class WordPdfRenderer : RendererBase
{
 /// <summary>
 /// Draws one run of a laid-out line word by word, so that justified lines can spread extra width
 /// over their spaces. It first normalises the text and chooses the fonts. It then paints the
 /// background and highlight and returns early when no width is left. Emboss and engrave shadows
 /// come next. The justification slack is stored in widget.SubWidth and widget.WordSpace, and
 /// finally each word is clipped, drawn and followed by its gap, advancing bounds.X.
 /// </summary>
 internal void DrawTextRun(string text, global::ComponentPro.Word.CharacterFormat charFormat, global::ComponentPro.Word.ParagraphFormat paragraphFormat, global::System.Drawing.RectangleF bounds, LayoutWidget widget)
 {
  if (text == null)
      return;
  // Trailing spaces the layout flagged are dropped so they are neither measured nor drawn, which
  // would otherwise eat into the justified width.
  if (widget.IsContainsSpaceCharAtEnd)
   text = text.TrimEnd(global::ComponentPro.Word.ControlChar.SpaceChar);
  char unitSeparator;
  // Every character with code 30 in the run is drawn as a hyphen.
  unitSeparator = (char)30;
  if (text.Contains(unitSeparator.ToString()))
  {
   text = text.Replace(unitSeparator.ToString(), "-");
  }
  float leadingOffset = 0;
  // Splitting on single spaces keeps empty entries for consecutive spaces; these measure as zero
  // width but still get a gap after them, so each space in the source keeps its place.
  string[] words = text.Split(' ');
  // The font recorded in the current text range's layout info is preferred so drawing matches what
  // layout measured; only without it is a font built from charFormat.
  global::System.Drawing.Font font = (CurrentTextRange != null && ((LayoutElement)CurrentTextRange).LayoutInfo != null && ((LayoutElement)CurrentTextRange).LayoutInfo.Font != null) ? ((LayoutElement)CurrentTextRange).LayoutInfo.Font.ToFont() : CreateRunFont(charFormat, text);
  // The StringFormat copy constructor is used so the direction flag set below does not alter the
  // shared format returned by get_StringFormt.
  global::System.Drawing.StringFormat stringFormat = new global::System.Drawing.StringFormat(get_StringFormt());
  if (charFormat.Bidi)
  {
   stringFormat.FormatFlags |= global::System.Drawing.StringFormatFlags.DirectionRightToLeft;
  }
  else
  {
   stringFormat.FormatFlags &= ~global::System.Drawing.StringFormatFlags.DirectionRightToLeft;
  }
  global::System.Drawing.Color textColor = GetAutomaticTextColor(charFormat);
  global::System.Drawing.Brush textBrush = CreateBrush(textColor);
  global::System.Drawing.Font drawFont = CreateNonFarEastFont(font, charFormat);
  // The non-far-east font is kept only when the text actually holds East Asian characters;
  // otherwise the run font is used for drawing too.
  if (font.Name != drawFont.Name && !ContainsEastAsianChars(text))
  {
   drawFont = font;
  }
  // A visible separator replaces the whole run with a single hyphen, and zero-width bounds take
  // the widget's width so the hyphen is not clipped to nothing.
  if (IsUnitSeparatorVisible(widget))
  {
   text = "-";
   words[0] = text;
   if (bounds.Width == 0)
    bounds.Width = widget.Bounds.Width;
  }
  // When true, every measurement below uses the overload that takes both fonts, because the text
  // mixes East Asian characters with others drawn in a different face.
  bool useMixedFonts = ((font.Name != drawFont.Name) && ContainsEastAsianChars(text));
  if (!charFormat.TextBackgroundColor.IsEmpty)
  {
   get_PDFGraphics().DrawRectangle(new global::ComponentPro.Pdf.Graphics.PdfSolidBrush(charFormat.TextBackgroundColor), bounds);
  }
  // Only the first widget of its line has its leading whitespace turned into a position shift: if
  // the full text measures 20 and the trimmed text 14, leadingOffset is 6 and drawing starts 6
  // further right.
  if ((widget.Owner.ChildWidgets[0] == widget))
  {
   string trimmedText = text.TrimStart(new char[0]);
   words = trimmedText.Split(' ');
   global::System.Drawing.SizeF fullSize = MeasureText(text, font, drawFont, stringFormat, charFormat);
   global::System.Drawing.SizeF trimmedSize = MeasureText(text.TrimStart(new char[0]), font, drawFont, stringFormat, charFormat);
   if (fullSize != trimmedSize)
   {
    leadingOffset = fullSize.Width - trimmedSize.Width;
    bounds.X += leadingOffset;
    text = text.TrimStart(new char[0]);
   }
  }
  if (!charFormat.HighlightColor.IsEmpty)
  {
   global::System.Drawing.SizeF highlightSize;
   highlightSize = new global::System.Drawing.SizeF();
   if (useMixedFonts)
   {
    highlightSize = MeasureText(text, font, drawFont, stringFormat, charFormat);
   }
   else
   {
    highlightSize = MeasureText(text, drawFont, stringFormat, charFormat, false, true);
   }
   // The highlight spans the full bounds width but only the measured text height, not the line
   // height.
   get_PDFGraphics().DrawRectangle(new global::ComponentPro.Pdf.Graphics.PdfSolidBrush(charFormat.HighlightColor), bounds.X, bounds.Y, bounds.Width, highlightSize.Height);

  }
  float availableWidth = widget.Bounds.Width;
  float verticalOffset = GetVerticalOffset(bounds, false);
  float scaling = charFormat.Scaling;
  bool isScaled = (scaling != 100f && (scaling >= 1f || scaling <= 600f));
  global::System.Drawing.PointF rotationOrigin = global::System.Drawing.PointF.Empty;
  float rotationAngle = 0f;
  // The column check is given the position before the leading-whitespace shift, so it judges the
  // widget where layout placed it.
  global::System.Drawing.RectangleF checkBounds = (leadingOffset != 0) ? new global::System.Drawing.RectangleF(bounds.X - leadingOffset, bounds.Y, bounds.Width, bounds.Height) : bounds;
  // With no available width, or when TryClampToColumn reports the run cannot be placed, nothing is
  // drawn; the graphics state is restored before returning, as on the drawing path below.
  if ((availableWidth == 0f) || TryClampToColumn(widget, ref availableWidth, checkBounds))
  {
   RestoreGraphicsState();
   return;
  }
  // clipBounds is computed here for the scaled transform and is recomputed per word in the loop.
  global::System.Drawing.RectangleF clipBounds = SnapToGrid(bounds, availableWidth, verticalOffset);
  if (bounds.Width > 0)
  {
   if (isScaled)
   {
    ApplyRotatedTransform(ref bounds, ref clipBounds, scaling, rotationOrigin, rotationAngle);
    availableWidth = clipBounds.Width;
   }
  }
  // Any non-zero SubSuperScript value shrinks the fonts used below (engrave and word fonts use
  // size divided by 1.5).
  bool isNormalScript = charFormat.SubSuperScript == 0;
  // Emboss draws a gray copy 0.2 right and down before the real text, so the real text covers all
  // but a thin edge; text with non-ASCII characters goes through DrawPdfString instead of the
  // rectangle form.
  if (charFormat.Emboss)
  {
   global::System.Drawing.Font embossFont = isNormalScript ? charFormat.Font : new global::System.Drawing.Font(charFormat.FontName, (GetFontScale(charFormat.Font)), charFormat.Font.Style);
   global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont embossPdfFont = new global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont(embossFont, get_EmbedFonts());
   global::ComponentPro.Pdf.Graphics.PdfSolidBrush embossBrush = new global::ComponentPro.Pdf.Graphics.PdfSolidBrush(global::System.Drawing.Color.Gray);
   global::ComponentPro.Pdf.Graphics.PdfStringFormat embossFormat = get_PDFGraphics().ConvertStringFormat(stringFormat);
   if (HasNonAsciiChars(text))
   {
    DrawPdfString(text, embossPdfFont, embossBrush, bounds.X + 0.2f, bounds.Y + 0.2f, embossFormat);
   }
   else
   {
    get_PDFGraphics().DrawString(text, embossPdfFont, embossBrush, new global::System.Drawing.RectangleF(bounds.X + 0.2f, bounds.Y + 0.2f, bounds.Width, bounds.Height), embossFormat);
   }
  }
  // Engrave mirrors emboss with the gray copy offset 0.2 left and up.
  if (charFormat.Engrave)
  {
   global::System.Drawing.Font engraveFont = isNormalScript ? charFormat.Font : new global::System.Drawing.Font(charFormat.FontName, ((float)charFormat.FontSize / 1.5f), charFormat.Font.Style);
   global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont engravePdfFont = new global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont(engraveFont, get_EmbedFonts());
   global::ComponentPro.Pdf.Graphics.PdfSolidBrush engraveBrush = new global::ComponentPro.Pdf.Graphics.PdfSolidBrush(global::System.Drawing.Color.Gray);
   global::ComponentPro.Pdf.Graphics.PdfStringFormat engraveFormat = get_PDFGraphics().ConvertStringFormat(stringFormat);
   if (HasNonAsciiChars(text))
   {
    DrawPdfString(text, engravePdfFont, engraveBrush, bounds.X - 0.2f, bounds.Y - 0.2f, engraveFormat);
   }
   else
   {
    get_PDFGraphics().DrawString(text, engravePdfFont, engraveBrush, new global::System.Drawing.RectangleF(bounds.X - 0.2f, bounds.Y - 0.2f, bounds.Width, bounds.Height), engraveFormat);
   }
  }
  // Upper-casing happens after the shadows, so emboss and engrave copies keep the original case.
  if (charFormat.AllCaps)
  {
   text = text.ToUpper();
  }
  global::System.Drawing.SizeF textSize;
  textSize = new global::System.Drawing.SizeF();
  if (useMixedFonts)
  {
   textSize = MeasureText(text, font, drawFont, stringFormat, charFormat);
  }
  else
  {
   textSize = MeasureText(text, drawFont, stringFormat, charFormat, false, false);
  }
  // Justification: any difference between the widget width and the measured text plus current
  // slack is added to SubWidth and shared over the spaces. Example: width 200, text 170, SubWidth
  // 10, leadingOffset 0, Spaces 4 gives a difference of 20, SubWidth 30 and WordSpace 7.5. Empty
  // text leaves both unchanged.
  if ((widget.Bounds.Width != global::System.Convert.ToSingle(textSize.Width + widget.SubWidth)) && (text != string.Empty))
  {
   float widthDiff = widget.Bounds.Width - leadingOffset - global::System.Convert.ToSingle(textSize.Width + widget.SubWidth);
   widget.SubWidth += widthDiff;
   widget.WordSpace = ((widget.Spaces != 0)) ? global::System.Convert.ToSingle(widget.SubWidth / widget.Spaces) : 0f;
  }
  // Words are drawn with a typographic format that counts trailing spaces and does not clip, so
  // each word sits exactly at the measured position.
  global::System.Drawing.StringFormat typographicFormat = new global::System.Drawing.StringFormat(global::System.Drawing.StringFormat.GenericTypographic);
  stringFormat.FormatFlags &= ~global::System.Drawing.StringFormatFlags.LineLimit;
  typographicFormat.FormatFlags |= global::System.Drawing.StringFormatFlags.MeasureTrailingSpaces;
  typographicFormat.FormatFlags |= global::System.Drawing.StringFormatFlags.NoClip;
  // The natural width of one space is the width the spaces add, shared out: a text width of 120
  // against 108 without spaces and 4 spaces gives 3. With no spaces it stays 0.
  string textWithoutSpaces = text.Replace(" ", string.Empty);
  float textWidth;
  if (useMixedFonts)
  {
   textWidth = MeasureText(text, font, drawFont, stringFormat, charFormat).Width;
  }
  else
  {
   textWidth = MeasureText(text, drawFont, stringFormat, charFormat, false, true).Width;
  }
  float textWidthNoSpaces;
  if (useMixedFonts)
  {
   textWidthNoSpaces = MeasureText(textWithoutSpaces, font, drawFont, stringFormat, charFormat).Width;
  }
  else
  {
   textWidthNoSpaces = MeasureText(textWithoutSpaces, drawFont, stringFormat, charFormat, false, true).Width;
  }
  float spaceWidth = 0f;
  if (widget.Spaces > 0)
  {
   spaceWidth = (textWidth - textWidthNoSpaces) / widget.Spaces;
  }
  // Scaling is a percentage: 150 gives 1.5, and only X and width are stretched, while Y and height
  // stay as they are.
  float scale = scaling / 100f;
  if (scale != 1f)
  {
   clipBounds = new global::System.Drawing.RectangleF((clipBounds.X) * (scale), (clipBounds.Y), clipBounds.Width * scale, clipBounds.Height);
   bounds = new global::System.Drawing.RectangleF((bounds.X) * (scale), (bounds.Y), bounds.Width * scale, bounds.Height);
  }
  // The state is reset before the vertical text transform may set a rotation origin and angle; the
  // scaled transform is then reapplied with those values.
  RestoreGraphicsState();
  ApplyVerticalTextTransform(widget, isScaled, ref rotationOrigin, ref rotationAngle);
  if (bounds.Width > 0)
  {
   if (isScaled)
   {
    ApplyRotatedTransform(ref bounds, ref clipBounds, scaling, rotationOrigin, rotationAngle);
    availableWidth = clipBounds.Width;
   }
  }
  // Each pass draws one word, then its gap, then moves bounds.X to where the next word starts.
  for (int i = 0; i < words.Length; i++)
  {
   bool drawnAsCharacters = false;
   float wordWidth;
   if (charFormat.AllCaps)
    words[i] = words[i].ToUpper();
   if (((font.Name != drawFont.Name) && ContainsEastAsianChars(words[i])))
   {
    wordWidth = MeasureText(words[i], font, drawFont, stringFormat, charFormat).Width;
   }
   else
   {
    wordWidth = MeasureText(words[i], drawFont, stringFormat, charFormat, false, true).Width;
   }
   // Words containing non-ASCII characters are drawn character by character with the run font; the
   // flag makes the gap below use that font too.
   if (HasNonAsciiChars(words[i]))
   {
    DrawCharacterText(words[i], charFormat, font, textBrush, new global::System.Drawing.RectangleF(bounds.X, bounds.Y, wordWidth, bounds.Height), typographicFormat);
    drawnAsCharacters = true;
   }
   else
   {
    // The clip width is the available width, minus how far X has moved from the widget's left
    // edge, plus the justification slack clamped at 0. Example: available 200, moved 50, slack 30
    // gives 180; negative results clamp to 0.
    float subWidth = widget.SubWidth / scale;
    if (subWidth < 0f)
     subWidth = 0f;
    float clipWidth = (availableWidth - ((bounds.X - widget.Bounds.X / scale)) + subWidth);
    if (clipWidth < 0)
     clipWidth = 0;
    clipBounds = new global::System.Drawing.RectangleF(bounds.X, bounds.Y, clipWidth, bounds.Height);
    // A clip falling outside the current clip rectangle is replaced by the bounds on top of
    // BoundsStack.
    if (IsOutsideClipRect(clipBounds))
    {
     clipBounds = BoundsStack.Peek();
    }
    ClipToRectangle(clipBounds);
    // A zero-width clip skips the word entirely, including the X advance, after resetting the
    // graphics state.
    if (get_PDFGraphics().ClipBounds.Width == 0)
    {
     get_PDFGraphics().RestoreGraphicsState();
     SaveGraphicsState();
     continue;
    }
    if (charFormat.SmallCaps)
    {
     DrawSmallCapsText(words[i], charFormat, new global::System.Drawing.RectangleF(bounds.X, bounds.Y, wordWidth, bounds.Height), drawFont, typographicFormat, textBrush, false);
    }
    else
    {
     global::System.Drawing.Font wordFont = isNormalScript ? drawFont : new global::System.Drawing.Font(drawFont.Name, (drawFont.Size) / 1.5f, drawFont.Style);
     if (charFormat.CharacterSpacing != 0f)
     {
      // A non-zero character spacing goes through DrawSpacedText; the plain path below draws the
      // word as one string.
      DrawSpacedText(wordFont, textBrush, new global::System.Drawing.RectangleF(bounds.X, bounds.Y, wordWidth, bounds.Height), words[i], stringFormat, charFormat);
     }
     else
     {
      global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont wordPdfFont = new global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont(wordFont, get_EmbedFonts());
      global::ComponentPro.Pdf.Graphics.PdfSolidBrush wordBrush = new global::ComponentPro.Pdf.Graphics.PdfSolidBrush(textColor);
      global::ComponentPro.Pdf.Graphics.PdfStringFormat wordFormat = get_PDFGraphics().ConvertStringFormat(typographicFormat);
      get_PDFGraphics().DrawString(words[i], wordPdfFont, wordBrush, new global::System.Drawing.RectangleF(bounds.X, bounds.Y, wordWidth, bounds.Height), wordFormat);
     }
    }
   }
   // For underlined text the justified gap is filled with spaces so the underline runs on between
   // words, except after the last word. With a gap of 7 and a space width of 3, three spaces are
   // added (7, then 4, then 1, then -2).
   global::System.Drawing.Font gapFont = drawnAsCharacters ? font : drawFont;
   float gapWidth = spaceWidth + widget.WordSpace / scale;
   if (gapFont.Underline && i != words.Length - 1)
   {
    string gapText = "";
    int spaceCount;
    for (spaceCount = 0; gapWidth > 0; spaceCount++)
    {
     gapText += " ";
     gapWidth -= MeasureText(" ", drawFont, stringFormat).Width ;
    }
    float gapTextWidth = MeasureText(gapText, gapFont, stringFormat).Width;
    global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont gapPdfFont = new global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont(font, get_EmbedFonts());
    global::ComponentPro.Pdf.Graphics.PdfSolidBrush gapBrush = new global::ComponentPro.Pdf.Graphics.PdfSolidBrush(GetAutomaticTextColor(charFormat));
    global::ComponentPro.Pdf.Graphics.PdfStringFormat gapFormat = get_PDFGraphics().ConvertStringFormat(stringFormat);
    get_PDFGraphics().DrawString(gapText, gapPdfFont, gapBrush, new global::System.Drawing.RectangleF(bounds.X + wordWidth, bounds.Y, gapTextWidth, bounds.Height), gapFormat);
   }
   // Between words, except on the last line, a space is drawn over the natural width plus
   // WordSpace, and X advances by the word plus both. On the last line or after the last word,
   // only the natural space width is added, so no stretch applies.
   if (!((widget.IsLastLine) || (i == words.Length - 1)))
   {
    global::System.Drawing.RectangleF spaceBounds = new global::System.Drawing.RectangleF(bounds.X + wordWidth, bounds.Y, spaceWidth + widget.WordSpace, bounds.Height);
    global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont spacePdfFont = new global::ComponentPro.Pdf.Graphics.PdfTrueTypeFont(font, get_EmbedFonts());
    global::ComponentPro.Pdf.Graphics.PdfSolidBrush spaceBrush = new global::ComponentPro.Pdf.Graphics.PdfSolidBrush(GetAutomaticTextColor(charFormat));
    get_PDFGraphics().DrawString(" ", spacePdfFont, spaceBrush, spaceBounds);
    float advance = wordWidth + ((widget.WordSpace / scale) + spaceWidth);
    bounds.X += advance;
   }
   else
   {
    bounds.X = bounds.X + wordWidth + spaceWidth;
   }
   // The graphics state is saved after each word, matching the restore that follows the next
   // word's clip.
   SaveGraphicsState();
  }
 }
 /// <summary>
 /// Draws a cell's left border, shortening its ends where the top or bottom border does not join
 /// it. A top border in the first row with a different style or width starts the line twice its
 /// width lower, so a width of 1.5 moves the start 3 down. A horizontal join needs a previous cell,
 /// the same style and width, and either the same color or the horizontal border placed later in
 /// the list. Multi-line borders are offset left by borderWidth, and their bottom is always pulled
 /// up by twice bottomWidth.
 /// </summary>
 private void DrawLeftBorderEdge(global::System.Collections.Generic.List<global::ComponentPro.Word.Border> borders, global::System.Drawing.RectangleF bounds, global::ComponentPro.Word.BorderCollection cellBorders, global::ComponentPro.Word.Border border, global::ComponentPro.Word.BorderCollection tableBorders, bool isFirstRow, bool isLastRow, bool isMultiLine, bool hasPrevious, float borderWidth, float topWidth, float horizontalWidth, float bottomWidth)
 {
  float topOffset = 0f;
  float bottomOffset = 0f;
  bool joinsTop = false;
  bool joinsBottom = false;
  bool joinsHorizontal = false;
  // The top check only applies in the first row; in other rows the table's inside horizontal
  // border is considered instead.
  if (borders.Contains(cellBorders.Top) && isFirstRow != false)
  {
   joinsTop = ((border.BorderLineStyle == cellBorders.Top.BorderLineStyle) && (borderWidth == topWidth));
   topOffset = (joinsTop) ? 0f : (topWidth * 2);
  }
  else if ((tableBorders != null) && borders.Contains(tableBorders.Horizontal))
  {
   if (hasPrevious)
   {
    joinsHorizontal = ((border.BorderLineStyle == tableBorders.Horizontal.BorderLineStyle) && ((borderWidth == horizontalWidth) && (((tableBorders.Horizontal.Color == border.Color) || (borders.IndexOf(tableBorders.Horizontal) > borders.IndexOf(border))))));
   }
  }
  if (borders.Contains(cellBorders.Bottom))
  {
   // The bottom end is shortened only in the last row, and only when style or width differ from
   // the bottom border.
   if (isLastRow)
   {
    joinsBottom = ((border.BorderLineStyle == cellBorders.Bottom.BorderLineStyle) && (borderWidth == bottomWidth));
    bottomOffset = (joinsBottom) ? 0f : bottomWidth * 2;
   }
  }
  if (isMultiLine)
  {
   DrawVerticalBorder(border, new global::System.Drawing.PointF(bounds.Left - borderWidth, bounds.Top + topOffset), new global::System.Drawing.PointF(bounds.Left - borderWidth, bounds.Bottom - (bottomWidth) * 2), joinsTop, joinsHorizontal, joinsBottom);
  }
  else
  {
   DrawBorderSegment(border, new global::System.Drawing.PointF(bounds.Left, bounds.Top + topOffset), new global::System.Drawing.PointF(bounds.Left, bounds.Bottom - bottomOffset));
  }
 }
 /// <summary>
 /// Fills a paragraph line's background with its texture or solid back color, split into areas
 /// around anything intersecting it. Empty or negative bounds draw nothing, and the texture takes
 /// precedence over the plain color.
 /// </summary>
 private void DrawParagraphShading(global::ComponentPro.Word.Paragraph paragraph, LayoutWidget widget)
 {
  global::System.Drawing.RectangleF bounds = ComputeParagraphBounds(paragraph, widget, paragraph.BreakCharacterFormat.Hidden, true);
  if (bounds.Width <= 0f || bounds.Height <= 0f)
   return;
  global::ComponentPro.Word.INode nextNode = paragraph.NextSibling;
  global::ComponentPro.Word.ParagraphFormat format = paragraph.ParagraphFormat;
  // For the last line-widget of a paragraph in a cell whose row height is not exact, the
  // after-spacing is left unshaded. It is kept only when the next paragraph has no back color and
  // this widget is the last item on the page.
  if (widget.Owner.ChildWidgets[((global::System.Collections.Generic.List<LayoutWidget>)widget.Owner.ChildWidgets).Count - 1] == widget && paragraph.IsInCell)
  {
   if (!(((LayoutElement)(paragraph.OwnerBase as global::ComponentPro.Word.TableCell).OwnerRow).LayoutInfo as RowLayoutInfo).IsExactlyRowHeight)
   {
    bool keepAfterSpacing = false;
    if (nextNode != null && nextNode is global::ComponentPro.Word.Paragraph)
    {
     global::System.Drawing.Color nextBackColor = (nextNode as global::ComponentPro.Word.Paragraph).ParagraphFormat.BackColor;
     keepAfterSpacing = nextBackColor.IsEmpty && widget.IsLastItemInPage;
    }
    if (!keepAfterSpacing)
     bounds.Height -= format.AfterSpacing;
   }
  }
  global::System.Collections.Generic.List<global::System.Drawing.RectangleF> areas = SplitBoundsAroundIntersections(widget, bounds);
  if (format.TextureStyle != global::ComponentPro.Word.TextureStyle.TextureNone)
  {
   for (int i = 0; i < areas.Count; i++)
   {
    FillTexture(format.TextureStyle, format.ForeColor, format.BackColor, areas[i]);
   }
  }
  else if (!format.BackColor.IsEmpty)
  {
   for (int i = 0; i < areas.Count; i++)
   {
    get_PDFGraphics().DrawRectangle(new global::ComponentPro.Pdf.Graphics.PdfSolidBrush(format.BackColor), areas[i]);
   }
  }
  areas.Clear();
 }
 private void DrawOffsetShapeOutline(global::ComponentPro.Word.Shape shape, global::System.Drawing.RectangleF bounds, global::ComponentPro.Pdf.Graphics.PdfPen pen)
 {
  pen.Width /= 3;
  global::ComponentPro.Pdf.Graphics.PdfPath firstPath = new global::ComponentPro.Pdf.Graphics.PdfPath();
  global::System.Drawing.PointF[] points = GetShapeLinePoints(shape, bounds);
  firstPath.AddLines(points);
  get_PDFGraphics().DrawPath(pen, firstPath);
  global::System.Drawing.PointF start = points[0];
  global::System.Drawing.PointF end = points[1];
  start.X += pen.Width * 2;
  end.X += pen.Width * 2;
  points[0] = start;
  points[1] = end;
  global::ComponentPro.Pdf.Graphics.PdfPath secondPath = new global::ComponentPro.Pdf.Graphics.PdfPath();
  secondPath.AddLines(points);
  get_PDFGraphics().DrawPath(pen, secondPath);
 }
 /// <summary>
 /// Draws a list paragraph's number or bullet to the left of the first line, or to the right for
 /// right-to-left paragraphs. A tab leader is added when the list tab stop asks for one. Nothing is
 /// drawn when the widget has no lines or the list value is empty.
 /// </summary>
 internal void DrawListLabel(global::ComponentPro.Word.Paragraph paragraph, LayoutWidget widget, global::ComponentPro.Word.ListFormat listFormat)
 {
  ParagraphLayoutInfo layoutInfo = widget.Widget.LayoutInfo as ParagraphLayoutInfo;
  if (((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets).Count == 0 || layoutInfo.ListValue == string.Empty)
   return;
  // The label starts one list-tab width before the text. Center alignment pulls it back by half
  // the label width and right alignment by the full width. ListTab 18 with a 10-wide right-aligned
  // label gives -28.
  float listOffset = -(global::System.Math.Abs(layoutInfo.ListTab));
  global::System.Drawing.SizeF labelSize = new global::System.Drawing.SizeF();
  bool isPictureBullet = false;
  global::System.Drawing.Font listFont = layoutInfo.ListFont.ToFont();
  global::ComponentPro.Word.ListLevel listLevel = listFormat.CurrentListLevel;
  if (layoutInfo.CurrentListType == global::ComponentPro.Word.ListType.Bulleted && listLevel.PicBullet != null)
  { 
   isPictureBullet = true;
   labelSize = GetPictureSizeForFont(listLevel.PicBullet, listFont);
  }
  else
  {
   labelSize = MeasureText(layoutInfo.ListValue, listFont, null, layoutInfo.CharacterFormat, true);
  }
  if (layoutInfo.ListAlignment == global::ComponentPro.Word.ListNumberAlignment.Center)
  {
   listOffset -= labelSize.Width / 2;
  }
  else if (layoutInfo.ListAlignment == global::ComponentPro.Word.ListNumberAlignment.Right)
  {
   listOffset -= labelSize.Width;
  }
  // For right-to-left paragraphs the sign flips so the label lies beyond the right edge.
  if ((paragraph.ParagraphFormat.Bidi))
  {
   listOffset = -listOffset;
  }
  // maxRight is the rightmost edge among the first line's children, or the line's own right edge
  // when it has no children; right-to-left placement measures from it.
  float maxRight = 0f;
  int i;
  if (((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets).Count > 0)
  {
   for (i = 0; i < ((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets).Count; i++)
   {
    if (maxRight < ((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets)[i].Bounds.Right)
    {
     global::System.Drawing.RectangleF childBounds = ((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets)[i].Bounds;
     maxRight = childBounds.Right;
    }
   }
  }
  else
  {
   global::System.Drawing.RectangleF lineBounds = ((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].Bounds;
   maxRight = lineBounds.Right;
  }
  float defaultX;
  if (!(paragraph.ParagraphFormat.Bidi))
  {
   global::System.Drawing.RectangleF firstLineBounds = ((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].Bounds;
   defaultX = (firstLineBounds.X + listOffset);
  }
  else
  {
   defaultX = (maxRight) + ((listOffset) - (labelSize.Width));
  }
  float labelX = defaultX;
  string listValue = layoutInfo.ListValue;
  // In right-to-left paragraphs everything from the last number suffix onward is removed and the
  // suffix is put in front, so a value of "3)" with suffix ")" becomes ")3".
  if (paragraph.ParagraphFormat.Bidi && !string.IsNullOrEmpty(listLevel.NumberSuffix))
  {
   int suffixIndex = listValue.LastIndexOf(listLevel.NumberSuffix);
   listValue = listValue.Remove(suffixIndex);
   listValue = listValue.Insert(0, listLevel.NumberSuffix);
  }
  if (((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets).Count > 0)
  {
   int index = 0;
   // A floating item at the start of the paragraph is skipped when looking for the element the
   // label aligns to.
   if (paragraph.StartsWithFloatingItem())
   {
    index = 1;
   }
   LayoutElement firstElement = ((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets)[index].Widget;
   // If the first element is not text or an inline picture, shape, text box or chart, the label
   // aligns to the first later element that is; if none is found, the default position from the
   // line's bounds stays.
   if (!((firstElement is global::ComponentPro.Word.TextRange) || (firstElement is SplitTextWidget) || ((((firstElement is global::ComponentPro.Word.Picture) || (firstElement is global::ComponentPro.Word.Shape) || (firstElement is global::ComponentPro.Word.TextBox) || (firstElement is global::ComponentPro.Word.Chart)) && ((firstElement as global::ComponentPro.Word.ParagraphItem).GetTextWrappingStyle() == global::ComponentPro.Word.TextWrappingStyle.Inline)))))
   {
    for (index = 1; index < ((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets).Count; index++)
    {
     LayoutElement element = ((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets)[index].Widget;
     if ((element is global::ComponentPro.Word.TextRange) || (element is SplitTextWidget) || ((((element is global::ComponentPro.Word.Picture) || (element is global::ComponentPro.Word.Shape) || (element is global::ComponentPro.Word.TextBox) || (element is global::ComponentPro.Word.Chart)) && ((element as global::ComponentPro.Word.ParagraphItem).GetTextWrappingStyle() == global::ComponentPro.Word.TextWrappingStyle.Inline))))
     {
      float elementX;
      if (!(paragraph.ParagraphFormat.Bidi))
      {
       global::System.Drawing.RectangleF elementBounds = ((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets)[index].Bounds;
       elementX = (elementBounds.X + listOffset);
      }
      else
      {
       elementX = ((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets)[index].Bounds.Right + (listOffset - labelSize.Width);
      }
      labelX = elementX;
      break;
     }
    }
   }
   else
   {
    float firstX;
    if (!(paragraph.ParagraphFormat.Bidi))
    {
     global::System.Drawing.RectangleF firstBounds = ((global::System.Collections.Generic.List<LayoutWidget>)((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].ChildWidgets)[index].Bounds;
     firstX = (firstBounds.X + listOffset);
    }
    else
    {
     firstX = maxRight + (listOffset - labelSize.Width);
    }
    labelX = firstX;
   }
  }
  // If the label is taller than the first line it is raised by half the excess: a 20-high label on
  // a 14-high line moves up 3.
  float labelY = GetContentBottom(widget, labelSize.Height, layoutInfo.CurrentListType);
  if (labelSize.Height > ((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].Bounds.Height)
   labelY -= (labelSize.Height - ((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].Bounds.Height) / 2;
  set_IsListCharacter(true);
  // A picture bullet is drawn as an image only when its image exists; otherwise the list value is
  // drawn as text in a box as wide as the list offset.
  if ((isPictureBullet && listLevel.PicBullet.Image != null))
  {
   global::ComponentPro.Pdf.Graphics.PdfImage bulletImage = LoadPdfImage(listLevel.PicBullet.Image);
   get_PDFGraphics().DrawImage(bulletImage, new global::System.Drawing.RectangleF(labelX, labelY, labelSize.Width, labelSize.Height));
  }
  else
  {
   DrawTextRun(listValue, layoutInfo.CharacterFormat, paragraph.ParagraphFormat, new global::System.Drawing.RectangleF(labelX, labelY, global::System.Math.Abs(listOffset), labelSize.Height), global::System.Math.Abs(listOffset), widget);
  }
  // A leader is drawn only for a list tab stop whose leader is something other than spaces.
  if (layoutInfo.ListTabStop != null && layoutInfo.ListTabStop.TabLeader != TabLeaderKind.Spaces)
   DrawTabLeaderFill(paragraph, layoutInfo, (layoutInfo.ListTab + labelSize.Width + listOffset), ((global::System.Collections.Generic.List<LayoutWidget>)widget.ChildWidgets)[0].Bounds.X , labelY );
 }
 /// <summary>
 /// Fills the gap before the text with repeated leader characters. The used width is rounded up to
 /// whole leader widths, and only whole copies fitting in the rest of the list tab are drawn,
 /// ending at startX. Example: ListTab 36, used 20, leader width 3 gives 7 copies used (21), a fill
 /// of 15 and 5 copies. An empty leader text or a negative fill draws nothing visible.
 /// </summary>
 private void DrawTabLeaderFill(global::ComponentPro.Word.Paragraph paragraph, ParagraphLayoutInfo layoutInfo, float usedWidth, float startX, float y)
 {
  string leaderText = GetTabLeaderText(layoutInfo);
  if (leaderText != string.Empty)
  {
   float leaderWidth = MeasureText(leaderText, layoutInfo.ListFont.ToFont(), null, layoutInfo.CharacterFormat, true, false).Width;
   float fillWidth = layoutInfo.ListTab - ((float)global::System.Math.Ceiling(usedWidth / leaderWidth)) * (leaderWidth);
   string leader = string.Empty;
   for (int count = (int)global::System.Math.Floor(fillWidth / leaderWidth), i = 0; i < count; ++i)
    leader += leaderText;
   global::System.Drawing.SizeF leaderSize = MeasureText(leader, layoutInfo.ListFont.ToFont(), null, layoutInfo.CharacterFormat, true, false);
   DrawTextRun(leader, layoutInfo.CharacterFormat, paragraph.ParagraphFormat, new global::System.Drawing.RectangleF(startX - fillWidth, y, leaderSize.Width, leaderSize.Height), leaderSize.Width, null);
  }
 }
 /// <summary>
 /// Dispatches a border segment with its join flags and neighbouring borders to the multi-line or
 /// the triple-line drawing routine.
 /// </summary>
 private void DrawBorderSegment(global::ComponentPro.Word.Border border, global::System.Drawing.PointF start, global::System.Drawing.PointF end, bool joinsStart, bool joinsEnd, global::ComponentPro.Word.Border startBorder, global::ComponentPro.Word.Border endBorder, bool isFirst, bool isLast)
 {
  if (IsMultiLineBorder(border))
  {
   DrawHorizontalDoubleBorder(border, start, end, joinsStart, joinsEnd, startBorder, endBorder, isFirst, isLast);
  }
  else
  {
   DrawTripleLineBorderWithJoins(border, start, end, joinsStart, joinsEnd, startBorder, endBorder, isFirst, isLast);
  }
 }
 /// <summary>
 /// Only the double and thin/thick gap styles draw a cell bottom border here; any other style draws
 /// nothing.
 /// </summary>
 private void DrawBottomBorderLine(CellLayoutInfo cellInfo, global::System.Drawing.PointF start, global::System.Drawing.PointF end, bool isLast)
 {
  switch (cellInfo.BottomBorder.BorderLineStyle)
  {
   case global::ComponentPro.Word.BorderStyle.Double:
   case global::ComponentPro.Word.BorderStyle.ThinThickSmallGap:
   case global::ComponentPro.Word.BorderStyle.ThickThinSmallGap:
   case global::ComponentPro.Word.BorderStyle.ThinThickMediumGap:
   case global::ComponentPro.Word.BorderStyle.ThickThinMediumGap:
   case global::ComponentPro.Word.BorderStyle.ThinThickLargeGap:
   case global::ComponentPro.Word.BorderStyle.ThickThinLargeGap:
    DrawBottomBorder(cellInfo, start, end, isLast);
    break;
   default:
    break;
  }
 }
 /// <summary>
 /// Same dispatch as DrawBorderSegment, for borders drawn without neighbour information.
 /// </summary>
 private void DrawBorderLineStyled(global::ComponentPro.Word.Border border, global::System.Drawing.PointF start, global::System.Drawing.PointF end, bool joinsStart, bool joinsEnd)
 {
  if (IsMultiLineBorder(border))
  {
   DrawBottomBorder(border, start, end, joinsStart, joinsEnd);
  }
  else
  {
   DrawTripleLineBorderPlain(border, start, end, joinsStart, joinsEnd);
  }
 }

 /// <summary>
 /// Dispatches the left vertical border, passing its top, horizontal and bottom join flags on
 /// unchanged.
 /// </summary>
 private void DrawVerticalBorder(global::ComponentPro.Word.Border border, global::System.Drawing.PointF start, global::System.Drawing.PointF end, bool joinsTop, bool joinsHorizontal, bool joinsBottom)
 {
  if (IsMultiLineBorder(border))
  {
   DrawLeftVerticalBorder(border, start, end, joinsTop, joinsHorizontal, joinsBottom);
  }
  else
  {
   DrawLeftTripleBorder(border, start, end, joinsTop, joinsHorizontal, joinsBottom);
  }
 }
 /// <summary>
 /// Only the double and thin/thick gap styles are drawn as a left vertical cell border; other
 /// styles fall through without drawing.
 /// </summary>
 private void DrawVerticalBorderSide(CellLayoutInfo cellInfo, CellLayoutInfo.BorderDescriptor border, global::System.Drawing.PointF start, global::System.Drawing.PointF end, bool joinsTop, bool joinsHorizontal, bool joinsBottom, bool isLast)
 {
  switch (border.BorderLineStyle)
  {
   case global::ComponentPro.Word.BorderStyle.Double:
   case global::ComponentPro.Word.BorderStyle.ThinThickSmallGap:
   case global::ComponentPro.Word.BorderStyle.ThickThinSmallGap:
   case global::ComponentPro.Word.BorderStyle.ThinThickMediumGap:
   case global::ComponentPro.Word.BorderStyle.ThickThinMediumGap:
   case global::ComponentPro.Word.BorderStyle.ThinThickLargeGap:
   case global::ComponentPro.Word.BorderStyle.ThickThinLargeGap:
    DrawLeftVerticalBorder(cellInfo, border, start, end, joinsTop, joinsHorizontal, joinsBottom, isLast);
    break;
   default:
    break;
  }
 }
 /// <summary>
 /// Dispatches to the right vertical border routines, passing the join flags on unchanged.
 /// </summary>
 private void DrawHorizontalBorder(global::ComponentPro.Word.Border border, global::System.Drawing.PointF start, global::System.Drawing.PointF end, bool joinsTop, bool joinsHorizontal, bool joinsBottom)
 {
  if (IsMultiLineBorder(border))
  {
   DrawRightVerticalBorder(border, start, end, joinsTop, joinsHorizontal, joinsBottom);
  }
  else
  {
   DrawRightTripleBorder(border, start, end, joinsTop, joinsHorizontal, joinsBottom);
  }
 }
 /// <summary>
 /// Only the double and thin/thick gap styles are drawn here, through the right vertical border
 /// routine; other styles are ignored.
 /// </summary>
 private void DrawHorizontalBorderSide(CellLayoutInfo cellInfo, CellLayoutInfo.BorderDescriptor border, global::System.Drawing.PointF start, global::System.Drawing.PointF end, bool joinsTop, bool joinsHorizontal, bool joinsBottom, bool isLast)
 {
  switch (border.BorderLineStyle)
  {
   case global::ComponentPro.Word.BorderStyle.Double:
   case global::ComponentPro.Word.BorderStyle.ThinThickSmallGap:
   case global::ComponentPro.Word.BorderStyle.ThickThinSmallGap:
   case global::ComponentPro.Word.BorderStyle.ThinThickMediumGap:
   case global::ComponentPro.Word.BorderStyle.ThickThinMediumGap:
   case global::ComponentPro.Word.BorderStyle.ThinThickLargeGap:
   case global::ComponentPro.Word.BorderStyle.ThickThinLargeGap:
    DrawRightVerticalBorder(cellInfo, border, start, end, joinsTop, joinsHorizontal, joinsBottom, isLast);
    break;
   default:
    break;
  }
 }
}
