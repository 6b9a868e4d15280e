/*
 * Builds the drawing inputs needed to render a Word document to PDF: run fonts, watermark font
 * sizes, outline paths for auto shapes, decimal-tab break positions and content extents.
 * GetRunFont combines the style flags from GetFontStyle with run-specific adjustments, then
 * creates the font through CreateFontSafe, ApplySubstitutedFont or GetBidiFont. CreateShapePath
 * turns an AutoShapeType into a PdfPath fitted to the given bounds, mostly through AutoShapePaths.
 * A few shape types draw straight onto the shared PDF graphics, or change its transform, instead
 * of only returning geometry. Both FindDecimalBreakIndex overloads scan runs for the first decimal
 * separator and add up the width of the runs before it.
 */
using System;
internal partial class WordPdfRenderer : RendererBase {
    /// <summary>
    /// Returns the System.Drawing.Font for a text run. A missing range, or one not inside a
    /// paragraph, is handed to CreateRunFont. Otherwise the family name comes from the range's own
    /// CharacterFormat, while the size and most style flags come from the charFormat argument. The
    /// style is then trimmed for table-of-contents hyperlinks and for blank runs, and the font may
    /// be replaced by substitution or by a bidi font.
    /// </summary>
    internal System.Drawing.Font GetRunFont(ComponentPro.Word.TextRange textRange, ComponentPro.Word.CharacterFormat charFormat, string text) {
        System.Drawing.Font font = null;
        System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
        // Null or detached ranges skip every run-specific adjustment below, including the
        // whitespace and table-of-contents handling.
        if (textRange == null) {
            return CreateRunFont(charFormat, text);
        }
        if (textRange.OwnerParagraph == null) {
            return CreateRunFont(charFormat, text);
        }
        // The name and the size are read from different formats: the name from the run, the size
        // from the passed charFormat.
        System.String fontName = textRange.CharacterFormat.FontName;
        System.Single fontSize = charFormat.FontSize;
        System.String charStyleName;
        System.Drawing.FontStyle formatStyle;
        if (textRange != null && textRange.CharacterFormat != null) {
            charStyleName = textRange.CharacterFormat.CharStyleName;
            formatStyle = GetFontStyle(charFormat);
            // The comparison with "Hyperlink" is case-sensitive here. The block that follows
            // overwrites style for every table-of-contents entry anyway.
            if (charStyleName != "Hyperlink" || !IsTableOfContentsEntry(textRange)) {
                style = formatStyle;
            }
            // For table-of-contents entries whose character style is named hyperlink (in any case)
            // or has StyleId 85, the flags contributed by that character style are masked out.
            // Example: a formatStyle of Bold|Underline with a style format giving Underline leaves
            // Bold. Any other entry keeps formatStyle.
            if (IsTableOfContentsEntry(textRange)) {
                style = textRange.CharacterFormat.CharStyle != null && (charStyleName != null && charStyleName.ToLower() == "hyperlink" ||
                ((ComponentPro.Word.Style)textRange.CharacterFormat.CharStyle).StyleId == 85) ? formatStyle & ~GetFontStyle(((ComponentPro.Word.Style)textRange.CharacterFormat.CharStyle).CharacterFormat) : formatStyle;
            }
        }
        System.String runText = textRange.Text;
        ComponentPro.Word.Node sibling;
        // A run made only of spaces, or an empty run, whose layout info is not
        // ParagraphLayoutInfo2 loses underline and strikeout when nothing visible follows it.
        // Trim(' ') removes only the space character, so a run holding a tab is not treated as
        // blank. Example: the runs "Total", "   " and then the paragraph end draw the second run
        // without decoration, while "   " followed by "x" keeps it.
        if (runText.Trim(' ') == System.String.Empty && !(((LayoutElement) textRange).LayoutInfo is ParagraphLayoutInfo2)) {
            if (charFormat.UnderlineStyle != ComponentPro.Word.UnderlineStyle.None || charFormat.Font.Strikeout) {
                // With no next sibling, the blank run is last in its parent, so both decoration
                // flags are cleared at once.
                if (textRange.NextSibling == null) {
                    style &= ~System.Drawing.FontStyle.Strikeout;
                    style &= ~System.Drawing.FontStyle.Underline;
                } else if (textRange.NextSibling != null) {
                    sibling = textRange.NextSibling as ComponentPro.Word.Node;
                    // Skips consecutive blank TextRange siblings. The loop stops at a non-blank
                    // run, a run with ParagraphLayoutInfo2, a node that is not a TextRange, or
                    // null.
                    while (sibling is ComponentPro.Word.TextRange && ((ComponentPro.Word.TextRange) sibling).Text.Trim(' ') == System.String.Empty &&
                    !(((ComponentPro.Word.WidgetBase) ((ComponentPro.Word.TextRange) sibling)).m_layoutInfo is ParagraphLayoutInfo2)) {
                        sibling = sibling.NextSibling as ComponentPro.Word.Node;
                    }
                    // Decoration is kept only when the scan stopped at a TextRange that has
                    // visible text or ParagraphLayoutInfo2. Stopping at null or at another node
                    // type clears both flags.
                    if (!(sibling is ComponentPro.Word.TextRange && (((ComponentPro.Word.TextRange) sibling).Text.Trim(' ') != System.String.Empty ||
                    ((ComponentPro.Word.WidgetBase) ((ComponentPro.Word.TextRange) sibling)).m_layoutInfo is ParagraphLayoutInfo2))) {
                        style &= ~System.Drawing.FontStyle.Strikeout;
                        style &= ~System.Drawing.FontStyle.Underline;
                    }
                }
            }
        }
        // When charFormat has property 72 set and the text contains East Asian characters, the
        // name from charFormat replaces the run's own name.
        if (charFormat.IsSet(72) && ContainsEastAsianChars(text)) {
            fontName = charFormat.FontName;
        }
        // The bold family name is mapped to its base family, because boldness is carried by the
        // style flags instead.
        if (fontName == "Times New Roman Bold") {
            fontName = "Times New Roman";
        }
        // System.Drawing.Font throws for an em size of zero, so a zero size becomes 0.5 points
        // rather than failing.
        if (fontSize == 0.0f) {
            fontSize = 0.5f;
        }
        // ArialUnicodeMS is resolved through the document's FontSubstitutionTable by calling the
        // Font constructor directly, and falls back to Arial through CreateFontSafe. All other
        // names go through CreateFontSafe, then ApplySubstitutedFont, which may replace the font
        // through the ref argument.
        if (fontName == "ArialUnicodeMS") {
            if (charFormat.Document.FontSubstitutionTable.ContainsKey(fontName)) {
                font = new System.Drawing.Font(charFormat.Document.FontSubstitutionTable[fontName], fontSize, style);
            } else {
                font = CreateFontSafe("Arial", fontSize, style);
            }
        } else {
            font = CreateFontSafe(fontName, fontSize, style);
            ApplySubstitutedFont(charFormat, fontName, ref font);
        }
        // GetBidiFont receives flags recomputed from the run's own format, not the adjusted style,
        // so the table-of-contents and blank-run adjustments above do not reach it.
        if (textRange.CharacterFormat.Bidi) {
            font = GetBidiFont(textRange.CharacterFormat, font, fontSize, GetFontStyle(textRange.CharacterFormat));
        }
        return font;
    }
    /// <summary>
    /// Finds the largest whole-number font size, starting at 8, at which the watermark text
    /// measures no wider than watermark.Width. Text is measured on a Graphics created from a 1x1
    /// bitmap. Example: with a width of 100, if sizes 8 to 12 measure 60 to 98 and size 13 measures
    /// 106, the result is 12. If size 8 is already too wide, 8 is still returned.
    /// </summary>
    private System.Single GetWatermarkFontSize(ComponentPro.Word.TextWatermark watermark) {
        System.Single fontSize = 8;
        System.Single maxWidth = watermark.Width;
        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1);
        System.Int32 textWidth = 0;
        System.Single candidateSize = 8;
        System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
        // The loop ends only when a measurement exceeds maxWidth. Each fitting size raises
        // candidateSize by one, and each width is truncated to an int before it is compared.
        while (textWidth <= maxWidth) {
            System.Drawing.Font font = new System.Drawing.Font(watermark.FontName, candidateSize);
            // This branch rewrites watermark.Text itself, turning non-breaking spaces into
            // ordinary spaces, so the change persists beyond this method.
            if (font.Name == "Arial Narrow" && font.Style == System.Drawing.FontStyle.Bold) {
                watermark.Text = watermark.Text.Replace(ComponentPro.Word.ControlChar.NonBreakingSpaceChar, ComponentPro.Word.ControlChar.SpaceChar);
            }
            textWidth = (int) graphics.MeasureString(watermark.Text, font).Width;
            if (textWidth <= maxWidth) {
                fontSize = candidateSize;
                candidateSize++;
            }
        }
        return fontSize;
    }
    /// <summary>
    /// Turns a CharacterFormat into FontStyle flags, combining each set property with OR. Every
    /// UnderlineStyle other than None maps to the single Underline flag, because FontStyle has no
    /// separate double or dotted underline. Example: Bold plus Italic plus a double underline gives
    /// Bold|Italic|Underline.
    /// </summary>
    private System.Drawing.FontStyle GetFontStyle(ComponentPro.Word.CharacterFormat format) {
        System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
        if (format.Bold) {
            style |= System.Drawing.FontStyle.Bold;
        }
        if (format.Italic) {
            style |= System.Drawing.FontStyle.Italic;
        }
        if (format.UnderlineStyle != ComponentPro.Word.UnderlineStyle.None) {
            style |= System.Drawing.FontStyle.Underline;
        }
        if (format.Strikeout) {
            style |= System.Drawing.FontStyle.Strikeout;
        }
        return style;
    }
    /// <summary>
    /// Computes each RGB channel separately with ComputeTintedChannel, passing the factor and
    /// whether each input is Color.Empty. The three-argument FromArgb makes the result fully
    /// opaque, so the alpha of both inputs is dropped.
    /// </summary>
    private System.Drawing.Color BlendColors(System.Drawing.Color color, System.Drawing.Color tint, System.Single factor) {
        System.Int32 red = ComputeTintedChannel(color.R, tint.R, factor, color.IsEmpty, tint.IsEmpty);
        System.Int32 green = ComputeTintedChannel(color.G, tint.G, factor, color.IsEmpty, tint.IsEmpty);
        System.Int32 blue = ComputeTintedChannel(color.B, tint.B, factor, color.IsEmpty, tint.IsEmpty);
        color = System.Drawing.Color.FromArgb(red, green, blue);
        return color;
    }
    /// <summary>
    /// Returns the outline path for the shape's AutoShapeType, fitted to bounds. AutoShapePaths
    /// receives the bounds and the ShapeGuide for the types it builds. Types without a case return
    /// an empty path. The pen can be changed here: Line and StraightConnector raise its width to at
    /// least 1.
    /// </summary>
    private ComponentPro.Pdf.Graphics.PdfPath CreateShapePath(ComponentPro.Word.Shape shape, System.Drawing.RectangleF bounds, ref ComponentPro.Pdf.Graphics.PdfPen pen) {
        AutoShapePaths shapePaths = new AutoShapePaths(bounds, shape.ShapeGuide);
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        switch (shape.AutoShapeType) {
            // Rectangles and process boxes need no guide values, so the bounds become the path
            // directly.
            case ComponentPro.Word.AutoShapeType.Rectangle:
            case ComponentPro.Word.AutoShapeType.FlowChartProcess:
                path.AddRectangle(bounds);
                return path;

            case ComponentPro.Word.AutoShapeType.Parallelogram:
            case ComponentPro.Word.AutoShapeType.FlowChartData:
                return shapePaths.GetParallelogramPath();

            case ComponentPro.Word.AutoShapeType.Trapezoid:
                // Is2007Shape selects SlantedTrapezoidPath, the same builder used for
                // FlowChartManualOperation. Older trapezoids use CreateTrapezoidPath.
                if (shape.Is2007Shape) {
                    return shapePaths.SlantedTrapezoidPath();
                }
                return shapePaths.CreateTrapezoidPath();

            case ComponentPro.Word.AutoShapeType.Diamond:
            case ComponentPro.Word.AutoShapeType.FlowChartDecision: {
                // The points run left-middle, top-centre, right-middle, bottom-centre, and
                // CloseFigure joins the last point back to the first. Example: bounds (0,0,100,60)
                // give (0,30), (50,0), (100,30) and (50,60). The case breaks out and the path is
                // returned after the switch.
                System.Drawing.PointF[] diamondPoints = {
                    new System.Drawing.PointF(bounds.X, bounds.Y + bounds.Height / 2), new System.Drawing.PointF(bounds.X + bounds.Width / 2, bounds.Y), new System.Drawing.PointF(bounds.Right, bounds.Y + bounds.Height / 2), new System.Drawing.PointF(bounds.X + bounds.Width / 2, bounds.Bottom)
                };
                path.AddLines(diamondPoints);
                path.CloseFigure();
                break;
            }

            case ComponentPro.Word.AutoShapeType.RoundedRectangle:
                return shapePaths.CreateRoundRectPath();

            case ComponentPro.Word.AutoShapeType.Octagon:
                return shapePaths.GetOctagonPath();

            case ComponentPro.Word.AutoShapeType.IsoscelesTriangle:
                return shapePaths.CreateTrianglePath();

            case ComponentPro.Word.AutoShapeType.RightTriangle: {
                // The points run bottom-left, top-left, bottom-right, so the right angle sits at
                // the bottom-left corner and the closed edge runs along the bottom.
                System.Drawing.PointF[] trianglePoints = {
                    new System.Drawing.PointF(bounds.X, bounds.Bottom), new System.Drawing.PointF(bounds.X, bounds.Y), new System.Drawing.PointF(bounds.Right, bounds.Bottom)
                };
                path.AddLines(trianglePoints);
                path.CloseFigure();
                return path;
            }

            case ComponentPro.Word.AutoShapeType.Oval:
                path.AddEllipse(bounds);
                return path;

            case ComponentPro.Word.AutoShapeType.Hexagon:
                return shapePaths.AutoShape_Hexagon();

            case ComponentPro.Word.AutoShapeType.Cross:
                return shapePaths.CreateCrossPath();

            case ComponentPro.Word.AutoShapeType.RegularPentagon:
                return shapePaths.CreatePentagonPath();

            case ComponentPro.Word.AutoShapeType.Can:
                return shapePaths.GetCanPath();

            case ComponentPro.Word.AutoShapeType.Cube:
                return shapePaths.GetCubePath();

            case ComponentPro.Word.AutoShapeType.Bevel:
                return shapePaths.GetBevelPath();

            case ComponentPro.Word.AutoShapeType.FoldedCorner:
                return shapePaths.AutoShape_FoldedCorner();

            // Draws each path from BuildSmileyFace straight onto the PDF graphics, filling first
            // when a colour exists and then stroking with the pen. The case then breaks, so the
            // caller receives the empty path. The fill uses FillFormat.Color, then ForeColor, then
            // none. A gradient with stops overrides this with the last stop's colour, so a
            // red-to-blue gradient fills solid blue.
            case ComponentPro.Word.AutoShapeType.SmileyFace: {
                ComponentPro.Pdf.Graphics.PdfPath[] facePaths = shapePaths.BuildSmileyFace();
                System.Drawing.Color faceColor;
                if (shape.FillFormat.Color.IsEmpty) {
                    faceColor = !shape.FillFormat.ForeColor.IsEmpty ? shape.FillFormat.ForeColor : System.Drawing.Color.Empty;
                } else {
                    faceColor = shape.FillFormat.Color;
                }
                if (shape.FillFormat.FillType == ComponentPro.Word.FillType.Gradient && shape.FillFormat.GradientFill != null &&
                shape.FillFormat.GradientFill.GradientStops.Count > 0) {
                    ComponentPro.Word.GradientStopEntry faceStop = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
                    faceColor = faceStop.Color;
                }
                foreach (ComponentPro.Pdf.Graphics.PdfPath facePath in facePaths) {
                    if (faceColor != System.Drawing.Color.Empty) {
                        ComponentPro.Pdf.Graphics.PdfBrush faceBrush = new ComponentPro.Pdf.Graphics.PdfSolidBrush((ComponentPro.Pdf.Graphics.PdfColor) faceColor);
                        get_PDFGraphics().DrawPath(faceBrush, facePath);
                    }
                    get_PDFGraphics().DrawPath(pen, facePath);
                }
                break;
            }

            case ComponentPro.Word.AutoShapeType.Donut:
                return shapePaths.CreateDonutPath();

            case ComponentPro.Word.AutoShapeType.NoSymbol:
                return shapePaths.GetNoSymbolPath();

            case ComponentPro.Word.AutoShapeType.BlockArc:
                return shapePaths.GetBlockArcPath();

            case ComponentPro.Word.AutoShapeType.Heart:
                return shapePaths.CreateHeartPath();

            case ComponentPro.Word.AutoShapeType.LightningBolt:
                return shapePaths.AutoShape_LightningBolt();

            case ComponentPro.Word.AutoShapeType.Sun:
                return shapePaths.CreateOrnamentedPath();

            case ComponentPro.Word.AutoShapeType.Moon:
                return shapePaths.GetMoonPath();

            // Like the smiley face, the arc is drawn here and the caller receives the empty path.
            // CreateArcAndPiePaths must return at least two paths: index 1 is filled and index 0
            // is stroked, so the stroked arc is drawn over the fill.
            case ComponentPro.Word.AutoShapeType.Arc: {
                ComponentPro.Pdf.Graphics.PdfPath[] arcPaths = shapePaths.CreateArcAndPiePaths();
                System.Drawing.Color arcColor;
                if (shape.FillFormat.Color.IsEmpty) {
                    arcColor = !shape.FillFormat.ForeColor.IsEmpty ? shape.FillFormat.ForeColor : System.Drawing.Color.Empty;
                } else {
                    arcColor = shape.FillFormat.Color;
                }
                if (shape.FillFormat.FillType == ComponentPro.Word.FillType.Gradient && shape.FillFormat.GradientFill != null &&
                shape.FillFormat.GradientFill.GradientStops.Count > 0) {
                    ComponentPro.Word.GradientStopEntry arcStop = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
                    arcColor = arcStop.Color;
                }
                if (arcColor != System.Drawing.Color.Empty) {
                    ComponentPro.Pdf.Graphics.PdfBrush arcBrush = new ComponentPro.Pdf.Graphics.PdfSolidBrush((ComponentPro.Pdf.Graphics.PdfColor) arcColor);
                    get_PDFGraphics().DrawPath(arcBrush, arcPaths[1]);
                }
                get_PDFGraphics().DrawPath(pen, arcPaths[0]);
                break;
            }

            case ComponentPro.Word.AutoShapeType.DoubleBracket:
                return shapePaths.GetDoubleBracketPath();

            case ComponentPro.Word.AutoShapeType.DoubleBrace:
                return shapePaths.GetDoubleBracePath();

            case ComponentPro.Word.AutoShapeType.Plaque:
                return shapePaths.GetPlaquePath();

            case ComponentPro.Word.AutoShapeType.LeftBracket:
                return shapePaths.CreateSquareBracketPath();

            case ComponentPro.Word.AutoShapeType.RightBracket:
                return shapePaths.CreateScrollHorizontalPath();

            case ComponentPro.Word.AutoShapeType.LeftBrace:
                return shapePaths.CreateLeftBracePath();

            case ComponentPro.Word.AutoShapeType.RightBrace:
                return shapePaths.CreateScrollVerticalPath();

            case ComponentPro.Word.AutoShapeType.RightArrow:
                return shapePaths.CreateArrowHeadPath();

            case ComponentPro.Word.AutoShapeType.LeftArrow:
                return shapePaths.BuildLeftArrowPath();

            case ComponentPro.Word.AutoShapeType.UpArrow:
                return shapePaths.CreateSevenPointPath();

            case ComponentPro.Word.AutoShapeType.DownArrow:
                return shapePaths.GetDownArrowPath();

            case ComponentPro.Word.AutoShapeType.LeftRightArrow:
                return shapePaths.AutoShape_LeftRightArrow();

            case ComponentPro.Word.AutoShapeType.UpDownArrow:
                return shapePaths.CreateTenPointPath();

            case ComponentPro.Word.AutoShapeType.QuadArrow:
                return shapePaths.CreateCornerCrossPath();

            case ComponentPro.Word.AutoShapeType.LeftRightUpArrow:
                return shapePaths.AutoShape_LeftRightUpArrow();

            case ComponentPro.Word.AutoShapeType.BentArrow:
                return shapePaths.GetBentArrowPath();

            case ComponentPro.Word.AutoShapeType.UTurnArrow:
                return shapePaths.CreateBorderedFramePath();

            case ComponentPro.Word.AutoShapeType.LeftUpArrow:
                return shapePaths.AutoShape_LeftUpArrow();

            case ComponentPro.Word.AutoShapeType.BentUpArrow:
                return shapePaths.GetBentUpArrowPath();

            case ComponentPro.Word.AutoShapeType.CurvedRightArrow:
                return shapePaths.GetCurvedRightArrowPath();

            case ComponentPro.Word.AutoShapeType.CurvedLeftArrow:
                return shapePaths.GetCurvedLeftArrowPath();

            case ComponentPro.Word.AutoShapeType.CurvedUpArrow:
                return shapePaths.GetCurvedUpArrowPath();

            case ComponentPro.Word.AutoShapeType.CurvedDownArrow:
                return shapePaths.CreateWavyEdgePath();

            case ComponentPro.Word.AutoShapeType.StripedRightArrow:
                return shapePaths.CreateBarredArrowPath();

            case ComponentPro.Word.AutoShapeType.NotchedRightArrow:
                return shapePaths.GetNotchedRightArrowPath();

            case ComponentPro.Word.AutoShapeType.Pentagon:
                return shapePaths.GetPentagonPath();

            case ComponentPro.Word.AutoShapeType.Chevron:
                return shapePaths.CreateChevronPath();

            case ComponentPro.Word.AutoShapeType.RightArrowCallout:
                return shapePaths.CreateArrowPath();

            case ComponentPro.Word.AutoShapeType.LeftArrowCallout:
                return shapePaths.AutoShape_LeftArrowCallout();

            case ComponentPro.Word.AutoShapeType.UpArrowCallout:
                return shapePaths.CreateElevenPointPath();

            case ComponentPro.Word.AutoShapeType.DownArrowCallout:
                return shapePaths.GetDownArrowCalloutPath();

            case ComponentPro.Word.AutoShapeType.LeftRightArrowCallout:
                return shapePaths.CreateLeftRightArrowCalloutPath();

            case ComponentPro.Word.AutoShapeType.QuadArrowCallout:
                return shapePaths.CreateCrossPath2();

            case ComponentPro.Word.AutoShapeType.CircularArrow:
                return shapePaths.CreateCurvedRibbonPath();

            case ComponentPro.Word.AutoShapeType.FlowChartAlternateProcess:
                return shapePaths.GetFlowChartAlternateProcessPath();

            case ComponentPro.Word.AutoShapeType.FlowChartPredefinedProcess:
                return shapePaths.CreatePredefinedProcessPath();

            case ComponentPro.Word.AutoShapeType.FlowChartInternalStorage:
                return shapePaths.GridRectanglePath();

            case ComponentPro.Word.AutoShapeType.FlowChartDocument:
                return shapePaths.CurledCornerPath();

            case ComponentPro.Word.AutoShapeType.FlowChartMultiDocument:
                return shapePaths.FoldedDocumentPath();

            case ComponentPro.Word.AutoShapeType.FlowChartTerminator:
                return shapePaths.CreateTerminatorPath();

            case ComponentPro.Word.AutoShapeType.FlowChartPreparation:
                return shapePaths.HexagonPath();

            case ComponentPro.Word.AutoShapeType.FlowChartManualInput:
                return shapePaths.OpenTrianglePath();

            case ComponentPro.Word.AutoShapeType.FlowChartManualOperation:
                return shapePaths.SlantedTrapezoidPath();

            case ComponentPro.Word.AutoShapeType.FlowChartConnector:
                return shapePaths.RoundedFrameArcsPath();

            case ComponentPro.Word.AutoShapeType.FlowChartOffPageConnector:
                return shapePaths.PentagonHousePath();

            case ComponentPro.Word.AutoShapeType.FlowChartCard:
                return shapePaths.SquareOutlinePath();

            case ComponentPro.Word.AutoShapeType.FlowChartPunchedTape:
                return shapePaths.ScalloppedRingPath();

            case ComponentPro.Word.AutoShapeType.FlowChartSummingJunction:
                return shapePaths.GetFlowChartSummingJunctionPath();

            case ComponentPro.Word.AutoShapeType.FlowChartOr:
                return shapePaths.GetFlowChartOrPath();

            case ComponentPro.Word.AutoShapeType.FlowChartCollate:
                return shapePaths.ZigzagBowtiePath();

            case ComponentPro.Word.AutoShapeType.FlowChartSort:
                return shapePaths.StarDiamondPath();

            case ComponentPro.Word.AutoShapeType.FlowChartExtract:
                return shapePaths.TriangleOutlinePath();

            case ComponentPro.Word.AutoShapeType.FlowChartMerge:
                return shapePaths.ThinTrianglePath();

            case ComponentPro.Word.AutoShapeType.FlowChartStoredData:
                return shapePaths.OpenCapsulePath();

            case ComponentPro.Word.AutoShapeType.FlowChartDelay:
                return shapePaths.ArchedDoorPath();

            case ComponentPro.Word.AutoShapeType.FlowChartSequentialAccessStorage:
                return shapePaths.QuarterRoundedCornerPath();

            case ComponentPro.Word.AutoShapeType.FlowChartMagneticDisk:
                return shapePaths.WavyBannerPath();

            case ComponentPro.Word.AutoShapeType.FlowChartDirectAccessStorage:
                return shapePaths.DoubleArcBracePath();

            case ComponentPro.Word.AutoShapeType.FlowChartDisplay:
                return shapePaths.FlatTabPath();

            case ComponentPro.Word.AutoShapeType.Explosion1:
                return shapePaths.TwentyFourPointStarPath();

            case ComponentPro.Word.AutoShapeType.Explosion2:
                return shapePaths.TwentyEightPointStarPath();

            case ComponentPro.Word.AutoShapeType.Star4Point:
                return shapePaths.BuildDiamondShape();

            case ComponentPro.Word.AutoShapeType.Star5Point:
                return shapePaths.GetStar5PointPath();

            case ComponentPro.Word.AutoShapeType.Star8Point:
                return shapePaths.CreateSixteenPointPath();

            case ComponentPro.Word.AutoShapeType.Star16Point:
                return shapePaths.GetStar16PointPath();

            case ComponentPro.Word.AutoShapeType.Star24Point:
                return shapePaths.GetStar24PointPath();

            case ComponentPro.Word.AutoShapeType.Star32Point:
                return shapePaths.GetStar32PointPath();

            case ComponentPro.Word.AutoShapeType.UpRibbon:
                return shapePaths.CreateScrollPath();

            case ComponentPro.Word.AutoShapeType.DownRibbon:
                return shapePaths.CreateDownRibbonPath();

            case ComponentPro.Word.AutoShapeType.CurvedUpRibbon:
                return shapePaths.GetCurvedUpRibbonPath();

            case ComponentPro.Word.AutoShapeType.CurvedDownRibbon:
                return shapePaths.GetCurvedDownRibbonPath();

            case ComponentPro.Word.AutoShapeType.VerticalScroll:
                return shapePaths.BuildVerticalScrollPath();

            // Uses the same colour choice as the smiley face, written as a nested conditional: a
            // gradient's last stop wins, then Color, then ForeColor. Each piece is filled, then
            // stroked, and the empty path is returned.
            case ComponentPro.Word.AutoShapeType.HorizontalScroll: {
                ComponentPro.Pdf.Graphics.PdfPath[] scrollPaths = shapePaths.BuildHorizontalScrollPaths();
                System.Drawing.Color scrollColor = !shape.FillFormat.Color.IsEmpty ? shape.FillFormat.Color : !shape.FillFormat.ForeColor.IsEmpty ? shape.FillFormat.ForeColor : System.Drawing.Color.Empty;
                if (shape.FillFormat.FillType == ComponentPro.Word.FillType.Gradient && shape.FillFormat.GradientFill != null &&
                shape.FillFormat.GradientFill.GradientStops.Count > 0) {
                    ComponentPro.Word.GradientStopEntry scrollStop = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
                    scrollColor = scrollStop.Color;
                }
                foreach (ComponentPro.Pdf.Graphics.PdfPath scrollPath in scrollPaths) {
                    if (scrollColor != System.Drawing.Color.Empty) {
                        ComponentPro.Pdf.Graphics.PdfBrush scrollBrush = new ComponentPro.Pdf.Graphics.PdfSolidBrush((ComponentPro.Pdf.Graphics.PdfColor) scrollColor);
                        get_PDFGraphics().DrawPath(scrollBrush, scrollPath);
                    }
                    get_PDFGraphics().DrawPath(pen, scrollPath);
                }
                break;
            }

            case ComponentPro.Word.AutoShapeType.Wave:
                return shapePaths.CreateSingleWavePath();

            case ComponentPro.Word.AutoShapeType.DoubleWave:
                return shapePaths.CreateBezierWavePath();

            case ComponentPro.Word.AutoShapeType.RectangularCallout:
                return shapePaths.CreateFoldedCornerPath();

            case ComponentPro.Word.AutoShapeType.RoundedRectangularCallout:
                return shapePaths.CreateWavePath();

            case ComponentPro.Word.AutoShapeType.OvalCallout:
                return shapePaths.GetOvalCalloutPath();

            case ComponentPro.Word.AutoShapeType.CloudCallout:
                return shapePaths.CreateCloudPath();

            // Each callout variant is paired with its accent-bar or no-border variant, and both
            // use the same builder. The difference between them is not applied in this switch.
            case ComponentPro.Word.AutoShapeType.LineCallout1:
            case ComponentPro.Word.AutoShapeType.LineCallout1AccentBar:
                return shapePaths.GetLineCallout1Path();

            case ComponentPro.Word.AutoShapeType.LineCallout3:
            case ComponentPro.Word.AutoShapeType.LineCallout3NoBorder:
                return shapePaths.GetLineCallout3Path();

            case ComponentPro.Word.AutoShapeType.LineCallout4:
            case ComponentPro.Word.AutoShapeType.LineCallout4NoBorder:
                return shapePaths.GetLineCallout4Path();

            case ComponentPro.Word.AutoShapeType.LineCallout2AccentBar:
            case ComponentPro.Word.AutoShapeType.LineCallout2BorderAndAccentBar:
                return shapePaths.CreateAccentCallout2Path();

            case ComponentPro.Word.AutoShapeType.LineCallout3AccentBar:
            case ComponentPro.Word.AutoShapeType.LineCallout3BorderAndAccentBar:
                return shapePaths.GetLineCallout3AccentBarPath();

            case ComponentPro.Word.AutoShapeType.LineCallout4AccentBar:
            case ComponentPro.Word.AutoShapeType.LineCallout4BorderAndAccentBar:
                return shapePaths.GetLineCallout4AccentBarPath();

            case ComponentPro.Word.AutoShapeType.DiagonalStripe:
                return shapePaths.GetDiagonalStripePath();

            case ComponentPro.Word.AutoShapeType.Pie:
                return shapePaths.GetPiePath();

            case ComponentPro.Word.AutoShapeType.Decagon:
                return shapePaths.BuildDecagonPath();

            case ComponentPro.Word.AutoShapeType.Heptagon:
                return shapePaths.AutoShape_Heptagon();

            case ComponentPro.Word.AutoShapeType.Dodecagon:
                return shapePaths.CreateTwelveSidedPath();

            case ComponentPro.Word.AutoShapeType.Star6Point:
                return shapePaths.CreateTwelvePointPath();

            case ComponentPro.Word.AutoShapeType.Star7Point:
                return shapePaths.CreateFourteenPointPath();

            case ComponentPro.Word.AutoShapeType.Star10Point:
                return shapePaths.GetStar10PointPath();

            case ComponentPro.Word.AutoShapeType.Star12Point:
                return shapePaths.GetStar12PointPath();

            case ComponentPro.Word.AutoShapeType.RoundSingleCornerRectangle:
                return shapePaths.CreateSnipTopRectPath();

            case ComponentPro.Word.AutoShapeType.RoundSameSideCornerRectangle:
                return shapePaths.CreateRoundedTopRectPath();

            case ComponentPro.Word.AutoShapeType.RoundDiagonalCornerRectangle:
                return shapePaths.CreateRoundedSidePath();

            case ComponentPro.Word.AutoShapeType.SnipAndRoundSingleCornerRectangle:
                return shapePaths.GetSnipRoundRectanglePath();

            case ComponentPro.Word.AutoShapeType.SnipSingleCornerRectangle:
                return shapePaths.GetSnipSingleCornerRectanglePath();

            case ComponentPro.Word.AutoShapeType.SnipSameSideCornerRectangle:
                return shapePaths.GetSnipSameSideCornerRectanglePath();

            case ComponentPro.Word.AutoShapeType.SnipDiagonalCornerRectangle:
                return shapePaths.GetSnipDiagonalCornerRectanglePath();

            case ComponentPro.Word.AutoShapeType.Frame:
                return shapePaths.AutoShape_Frame();

            case ComponentPro.Word.AutoShapeType.HalfFrame:
                return shapePaths.CreateHalfFramePath();

            case ComponentPro.Word.AutoShapeType.Teardrop:
                return shapePaths.CreateCurvedCornerPath();

            case ComponentPro.Word.AutoShapeType.Chord:
                return shapePaths.GetChordPath();

            case ComponentPro.Word.AutoShapeType.Corner:
                return shapePaths.GetCornerPath();

            case ComponentPro.Word.AutoShapeType.MathPlus:
                return shapePaths.GetMathPlusPath();

            case ComponentPro.Word.AutoShapeType.MathMinus:
                return shapePaths.GetMathMinusPath();

            case ComponentPro.Word.AutoShapeType.MathMultiply:
                return shapePaths.GetMathMultiplyPath();

            case ComponentPro.Word.AutoShapeType.MathDivision:
                return shapePaths.GetMathDividePath();

            case ComponentPro.Word.AutoShapeType.MathEqual:
                return shapePaths.GetMathEqualPath();

            case ComponentPro.Word.AutoShapeType.MathNotEqual:
                return shapePaths.GetMathNotEqualPath();

            case ComponentPro.Word.AutoShapeType.Cloud:
                return shapePaths.CreateCloudOutlinePath();

            case ComponentPro.Word.AutoShapeType.Line:
            // A pen thinner than 1 is widened to 1, which changes the pen object the caller passed
            // in. DrawArrowheads may build the path itself and set arrowsDrawn. When it does not,
            // the plain polyline from GetShapeLinePoints is added instead.
            case ComponentPro.Word.AutoShapeType.StraightConnector: {
                if (pen.Width < 1) {
                    pen.Width = 1;
                }
                System.Boolean arrowsDrawn = false;
                System.Drawing.PointF[] linePoints = GetShapeLinePoints(shape, bounds);
                DrawArrowheads(shape, pen, bounds, ref arrowsDrawn, ref path, linePoints);
                if (!arrowsDrawn) {
                    path.AddLines(linePoints);
                }
                return path;
            }

            case ComponentPro.Word.AutoShapeType.ElbowConnector:
                // Flips are applied by replacing the shared PDF graphics Transform with a flip
                // matrix using rotation 0, not by transforming the path. That transform is still
                // set on the graphics when this method returns.
                path = shapePaths.CreateStepLinesPath();
                if (shape.FlipVertical || shape.FlipHorizantal) {
                    get_PDFGraphics().Transform = CreateFlippedRotationMatrix(bounds, 0, shape.FlipHorizantal, shape.FlipVertical);
                }
                return path;

            case ComponentPro.Word.AutoShapeType.CurvedConnector:
                return shapePaths.CreateCurvedStepPath();
        }
        // Reached by the diamond, smiley face, arc and horizontal scroll cases, and by every type
        // without a case. The last three return the empty path created above.
        return path;
    }
    /// <summary>
    /// Scans the paragraph's children from startIndex to endIndex inclusive, looking for the first
    /// TextRange that holds a decimal separator. Non-TextRange children are skipped and add no
    /// width. The width of every TextRange passed over is added to the caller's width, which is not
    /// reset here. On a match, the method returns that index and sets found. Otherwise it returns 0
    /// and leaves found unchanged.
    /// </summary>
    private System.Int32 FindDecimalBreakIndex(ComponentPro.Word.Paragraph paragraph, System.Int32 startIndex, System.Int32 endIndex, ref System.Single width, ref System.Int32 separatorPosition, ref System.Boolean found) {
        // Only the first character of the current culture's separator is used, for example "."
        // under en-US or "," under de-DE.
        System.Char decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
        System.Boolean hasSeparator = false;
        System.Boolean hasNumber = false;
        System.Int32 breakIndex = 0;
        System.Boolean previousHasNumber = false;
        // endIndex is inclusive, so it must be less than ChildEntities.Count.
        for (System.Int32 i = startIndex; i <= endIndex; i++) {
            if (paragraph.ChildEntities[i] is ComponentPro.Word.TextRange) {
                separatorPosition = 0;
                System.Char[] chars = ((ComponentPro.Word.TextRange) paragraph.ChildEntities[i]).Text.ToCharArray();
                System.Int32 j;
                // hasNumber is not reset between runs. Once any scanned run has held a digit,
                // every later run goes through TryFindDecimalSeparator, even a run without digits.
                for (j = 0; j < chars.Length; j++) {
                    if (System.Char.IsNumber(chars[j])) {
                        hasNumber = true;
                        break;
                    }
                }
                if (hasNumber) {
                    // previousHasNumber tells TryFindDecimalSeparator whether a digit had already
                    // appeared in an earlier run.
                    hasSeparator = TryFindDecimalSeparator(chars, ref separatorPosition, previousHasNumber);
                }
                // Reached only while no run scanned so far has held a digit. Here a plain Contains
                // test for the separator decides the match. Example: runs "Item " and "x.y" under
                // "." add the first run's width and return index 1.
                if (!hasNumber && !hasSeparator) {
                    if (((ComponentPro.Word.TextRange) paragraph.ChildEntities[i]).Text.Contains(decimalSeparator.ToString())) {
                        hasSeparator = true;
                    }
                    separatorPosition = decimalSeparator;
                }
                // The matching run's own width is never added, so width ends at the left edge of
                // the run that holds the separator.
                if (hasSeparator) {
                    breakIndex = i;
                    found = true;
                    break;
                }
                System.Drawing.SizeF size = ((LayoutElement) paragraph.ChildEntities[i]).LayoutInfo.Size;
                width += size.Width;
                previousHasNumber = hasNumber;
            }
        }
        return breakIndex;
    }
    /// <summary>
    /// Performs the same scan over the layout children of a widget, accepting both TextRange and
    /// SplitTextWidget. A split piece is read through SplittedText and measured with
    /// MeasureTextRange against its RealStringWidget. Unlike the paragraph overload, this one
    /// returns startIndex, not 0, when nothing matches.
    /// </summary>
    private System.Int32 FindDecimalBreakIndex(LayoutWidget widget, System.Int32 startIndex, System.Int32 endIndex, ref System.Single width, ref System.Int32 separatorPosition, ref System.Boolean found) {
        System.Char decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
        System.Boolean hasSeparator = false;
        System.Boolean hasNumber = false;
        System.Int32 breakIndex = startIndex;
        System.Boolean previousHasNumber = false;
        for (System.Int32 i = startIndex; i <= endIndex; i++) {
            // Children of any other widget type are skipped, add no width and do not change
            // previousHasNumber.
            if (widget.ChildWidgets[i].Widget is ComponentPro.Word.TextRange || widget.ChildWidgets[i].Widget is SplitTextWidget) {
                System.Boolean isTextRange = widget.ChildWidgets[i].Widget is ComponentPro.Word.TextRange;
                separatorPosition = 0;
                System.Char[] chars = isTextRange ? ((ComponentPro.Word.TextRange) widget.ChildWidgets[i].Widget).Text.ToCharArray() : ((SplitTextWidget) widget.ChildWidgets[i].Widget).SplittedText.ToCharArray();
                System.Int32 j;
                for (j = 0; j < chars.Length; j++) {
                    if (System.Char.IsNumber(chars[j])) {
                        hasNumber = true;
                        break;
                    }
                }
                if (hasNumber) {
                    hasSeparator = TryFindDecimalSeparator(chars, ref separatorPosition, previousHasNumber);
                }
                if (!hasNumber && !hasSeparator) {
                    if (isTextRange) {
                        hasSeparator = ((ComponentPro.Word.TextRange) widget.ChildWidgets[i].Widget).Text.Contains(decimalSeparator.ToString());
                    } else {
                        hasSeparator = ((SplitTextWidget) widget.ChildWidgets[i].Widget).SplittedText.Contains(decimalSeparator.ToString());
                    }
                    separatorPosition = decimalSeparator;
                }
                if (hasSeparator) {
                    breakIndex = i;
                    found = true;
                    break;
                }
                // A TextRange uses the size already stored in its LayoutInfo. A split piece is
                // measured from its own text.
                System.Drawing.SizeF size = isTextRange ? ((LayoutElement) widget.ChildWidgets[i].Widget).LayoutInfo.Size : MeasureTextRange(((SplitTextWidget) widget.ChildWidgets[i].Widget).RealStringWidget as ComponentPro.Word.TextRange, ((SplitTextWidget) widget.ChildWidgets[i].Widget).SplittedText);
                width += size.Width;
                previousHasNumber = hasNumber;
            }
        }
        return breakIndex;
    }
    /// <summary>
    /// Returns the widget's bounds with the width replaced by the horizontal span of its
    /// non-floating ParagraphItem children, measured from the leftmost X to the rightmost Right. X
    /// stays the widget's own X, not the leftmost child's. Example: children spanning 72 to 130 and
    /// 140 to 200 give a width of 128. With no qualifying child, the width is 0.
    /// </summary>
    internal System.Drawing.RectangleF GetContentBounds(LayoutWidget widget) {
        System.Drawing.RectangleF bounds = widget.Bounds;
        System.Single left = System.Single.MaxValue;
        System.Single right = 0;
        for (System.Int32 i = 0; i < widget.ChildWidgets.Count; i++) {
            ComponentPro.Word.ParagraphItem item = widget.ChildWidgets[i].Widget as ComponentPro.Word.ParagraphItem;
            // Floating items and children that are not ParagraphItems are left out, so they do not
            // widen the span.
            if (item != null && !item.IsFloating(false)) {
                if (left > widget.ChildWidgets[i].Bounds.X) {
                    System.Drawing.RectangleF childBounds = widget.ChildWidgets[i].Bounds;
                    left = childBounds.X;
                }
                if (right < widget.ChildWidgets[i].Bounds.Right) {
                    right = widget.ChildWidgets[i].Bounds.Right;
                }
            }
        }
        return new System.Drawing.RectangleF(bounds.X, bounds.Y, left == System.Single.MaxValue ? 0 : right - left, bounds.Height);
    }
    /// <summary>
    /// Walks up the Owner chain to the nearest widget wrapping a Body. If that Body widget is owned
    /// directly by a TextBox widget, the result is the body height plus the top and bottom internal
    /// margins, minus half the line width. Example: a height of 50, margins of 3.6 each and a line
    /// width of 1 give 56.7. Every other case returns 0, including when no Body is found.
    /// </summary>
    private System.Single GetTextBoxContentHeight(LayoutWidget widget) {
        for (; widget != null && !(widget.Widget is ComponentPro.Word.Body); widget = widget.Owner) {
        }
        if (widget != null && widget.Owner != null && widget.Owner.Widget is ComponentPro.Word.TextBox) {
            ComponentPro.Word.TextBox textBox = widget.Owner.Widget as ComponentPro.Word.TextBox;
            return widget.Bounds.Height + textBox.TextBoxFormat.InternalMargin.Top + textBox.TextBoxFormat.InternalMargin.Bottom - textBox.TextBoxFormat.LineWidth / 2;
        }
        return 0;
    }
}
