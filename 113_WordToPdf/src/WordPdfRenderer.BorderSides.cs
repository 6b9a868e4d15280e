using System;
using System.Collections.Generic;
using System.Drawing;

using CP_PDF = ComponentPro.Pdf;
using Borders = ComponentPro.Word.BorderCollection;

internal partial class WordPdfRenderer : RendererBase
{
#if WORD_DUPLICATE // the same field stands in WordPdfRenderer.cs, which is kept
    internal float Scale;	
#endif

    private void DrawHorizontalDoubleBorder(ComponentPro.Word.Border border, PointF start, PointF end, bool joinLeft, bool joinRight, ComponentPro.Word.Border leftBorder, ComponentPro.Word.Border rightBorder, bool closeLeft, bool closeRight)
    {
        // The compound widths are read as [outer line, gap, inner line]; every offset below
        // depends on that order. For example, widths {1, 2, 1} put the outer centre at Y+0.5 and
        // the inner centre at Y+3.5, for a total height of 4.
        float[] widths = CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth); 
        // Neighbour widths are needed only when a side is not joined; a joined side is shortened
        // by this border's own widths instead.
        float[] leftWidths = leftBorder != null && !joinLeft ? CreateBorderDashPattern(leftBorder.BorderLineStyle, leftBorder.LineWidth) : null;
        float[] rightWidths = rightBorder != null && !joinRight ? CreateBorderDashPattern(rightBorder.BorderLineStyle, rightBorder.LineWidth) : null;

        CP_PDF::Graphics.PdfPen outerPen = CreateBorderPen(border.BorderLineStyle, widths[0], border.Color);  
        PointF outerStart = new PointF(start.X, start.Y + widths[0] / 2); 
        PointF outerEnd = new PointF(end.X, end.Y + widths[0] / 2); 
        if (joinLeft) {
            // When joined, the line starts past the neighbour's outer line and gap, so the two
            // double borders meet in a mitred corner and do not cross each other.
            outerStart = new PointF(outerStart.X + widths[0] + widths[1], outerStart.Y); 
        } else if (leftWidths != null) {
            outerStart = new PointF(outerStart.X + SumBorderSpacing(leftWidths, true), outerStart.Y); 
        }
        if (joinRight) {
            // On the right the line is pulled back by gap plus inner width, so the outer line ends
            // where the neighbour's outer vertical line begins.
            outerEnd = new PointF(outerEnd.X - (widths[1] + widths[2]), outerEnd.Y); 
        } else if (rightWidths != null) {
            outerEnd = new PointF(outerEnd.X - SumBorderSpacing(rightWidths, false), outerEnd.Y); 
        }
        this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
        
        CP_PDF::Graphics.PdfPen innerPen = CreateBorderPen(border.BorderLineStyle, widths[2], border.Color); 
        PointF innerStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2] / 2); 
        PointF innerEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2] / 2); 
        if (joinLeft) {
            innerStart = new PointF(innerStart.X + widths[0] + widths[1], innerStart.Y); 
        } else if (leftWidths != null) {
            innerStart = new PointF(innerStart.X + SumBorderSpacing(leftWidths, true), innerStart.Y); 
        }
        if (joinRight) {
            innerEnd = new PointF(innerEnd.X - (widths[1] + widths[2]), innerEnd.Y); 
        } else if (rightWidths != null) {
            innerEnd = new PointF(innerEnd.X - SumBorderSpacing(rightWidths, false), innerEnd.Y); 
        }
        this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
       
        // A cap is drawn only for a side whose vertical border was drawn before this one; it
        // closes the open end of the two parallel lines with a vertical stroke in the outer pen,
        // spanning the whole compound height.
        if (closeRight || closeLeft) {
            if (closeLeft) {
                PointF leftCapStart = new PointF(start.X + widths[0] / 2, start.Y); 
                PointF leftCapEnd = new PointF(start.X + widths[0] / 2, start.Y + widths[0] + widths[1] + widths[2]); 
                this.get_PDFGraphics().DrawLine(outerPen, leftCapStart, leftCapEnd);
            }
            if (closeRight) {
                // The right cap is set in by half the outer width so its stroke lies inside end.X.
                PointF rightCapStart = new PointF(end.X - widths[0] / 2, end.Y); 
                PointF rightCapEnd = new PointF(end.X - widths[0] / 2, end.Y + widths[0] + widths[1] + widths[2]); 
                this.get_PDFGraphics().DrawLine(outerPen, rightCapStart, rightCapEnd);
            }
        }
    }

    private void DrawBottomBorder(CellLayoutInfo cell, PointF start, PointF end, bool isRightToLeft)
    {
        float[] widths = CreateBorderDashPattern(cell.BottomBorder.BorderLineStyle, cell.BottomBorder.BorderLineWidth); 
        CP_PDF::Graphics.PdfPen outerPen = CreateBorderPen(cell.BottomBorder.BorderLineStyle, widths[0], cell.BottomBorder.BorderColor); 
        PointF outerStart = new PointF(start.X, start.Y + widths[0] / 2); 
        PointF outerEnd = new PointF(end.X, end.Y + widths[0] / 2); 
        // A neighbour border counts as joinable only when its line style and rendering width match
        // the bottom border. In right-to-left layout the right neighbour is the one at the start
        // side.
        if (!isRightToLeft && cell.LeftBorder != null && cell.LeftBorder.BorderLineStyle == cell.BottomBorder.BorderLineStyle && cell.LeftBorder.RenderingLineWidth == cell.BottomBorder.RenderingLineWidth) {
            outerStart = new PointF(outerStart.X + widths[0] + widths[1], outerStart.Y); 
        } else if (isRightToLeft && cell.RightBorder != null && cell.RightBorder.BorderLineStyle == cell.BottomBorder.BorderLineStyle && cell.RightBorder.RenderingLineWidth == cell.BottomBorder.RenderingLineWidth) {
            outerStart = new PointF(outerStart.X + widths[0] + widths[1], outerStart.Y); 
        }
        if (isRightToLeft && cell.LeftBorder != null && cell.LeftBorder.BorderLineStyle == cell.BottomBorder.BorderLineStyle && cell.LeftBorder.RenderingLineWidth == cell.BottomBorder.RenderingLineWidth) {
            // Here the outer line is lengthened by the outer width to cover the corner, not
            // shortened as in the join cases elsewhere.
            outerEnd = new PointF(outerEnd.X + widths[0], outerEnd.Y); 
        } else if (!isRightToLeft && cell.RightBorder != null && cell.RightBorder.BorderLineStyle == cell.BottomBorder.BorderLineStyle && cell.RightBorder.RenderingLineWidth == cell.BottomBorder.RenderingLineWidth) {
            outerEnd = new PointF(outerEnd.X + widths[0], outerEnd.Y); 
        }
        this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
        CP_PDF::Graphics.PdfPen innerPen = CreateBorderPen(cell.BottomBorder.BorderLineStyle, widths[2], cell.BottomBorder.BorderColor); 
        PointF innerStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2] / 2); 
        // The inner end takes its Y from start.Y, not end.Y, so the inner line stays level with
        // the outer one only when start and end share a Y.
        PointF innerEnd = new PointF(end.X, start.Y + widths[0] + widths[1] + widths[2] / 2); 
        if (!isRightToLeft && cell.RightBorder != null && cell.RightBorder.BorderLineStyle == cell.BottomBorder.BorderLineStyle && cell.RightBorder.RenderingLineWidth == cell.BottomBorder.RenderingLineWidth) {
            // The inner line, lying lower, reaches past the corner by the full compound width, so
            // it meets the far side of the vertical double border.
            innerEnd = new PointF(innerEnd.X + widths[0] + widths[1] + widths[2], innerEnd.Y); 
        } else if (isRightToLeft && cell.LeftBorder != null && cell.LeftBorder.BorderLineStyle == cell.BottomBorder.BorderLineStyle && cell.LeftBorder.RenderingLineWidth == cell.BottomBorder.RenderingLineWidth) {
            innerEnd = new PointF(innerEnd.X + widths[0] + widths[1] + widths[2], innerEnd.Y); 
        }
        this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    /// <summary>
    /// Overload for borders that are not table cells. Only the outer line is trimmed at joins; the
    /// inner line always runs from start to end.
    /// </summary>
    private void DrawBottomBorder(ComponentPro.Word.Border border, PointF start, PointF end, bool joinLeft, bool joinRight)
    {
        float[] widths = CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth);
        CP_PDF::Graphics.PdfPen outerPen = CreateBorderPen(border.BorderLineStyle, widths[0], border.Color);
        PointF outerStart = new PointF(start.X, start.Y + widths[0] / 2);
        PointF outerEnd = new PointF(end.X, end.Y + widths[0] / 2);
        if (joinLeft) {
            outerStart = new PointF(outerStart.X + widths[0] + widths[1], outerStart.Y);
        }
        if (joinRight) {
            outerEnd = new PointF(outerEnd.X - (widths[1] + widths[2]), outerEnd.Y);
        }
        this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
        CP_PDF::Graphics.PdfPen innerPen = CreateBorderPen(border.BorderLineStyle, widths[2], border.Color);
        PointF innerStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2] / 2);
        PointF innerEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2] / 2);
        this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    private void DrawLeftVerticalBorder(ComponentPro.Word.Border border, PointF start, PointF end, bool joinTop, bool joinPrevious, bool extendBottom)
    {
        float[] widths = CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth); 
        CP_PDF::Graphics.PdfPen outerPen = CreateBorderPen(border.BorderLineStyle, widths[0], border.Color); 
        PointF outerStart = new PointF(start.X + widths[0] / 2, start.Y);
        PointF outerEnd = new PointF(end.X + widths[0] / 2, end.Y);
        // Extending the outer line by the full compound height lets it meet the outer line of a
        // bottom border that is drawn below it.
        if (extendBottom) {
            outerEnd = new PointF(outerEnd.X, outerEnd.Y + widths[0] + widths[1] + widths[2]); 
        }
        this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
        CP_PDF::Graphics.PdfPen innerPen = CreateBorderPen(border.BorderLineStyle, widths[2], border.Color); 
        PointF innerStart = new PointF(start.X + widths[0] + widths[1] + widths[2] / 2, start.Y); 
        PointF innerEnd = new PointF(end.X + widths[0] + widths[1] + widths[2] / 2, end.Y); 
        // The inner line starts below the outer line and the gap of the top border, so it does not
        // cut across the top border's outer line at the corner.
        if (joinTop || joinPrevious) {
            innerStart = new PointF(innerStart.X, innerStart.Y + widths[0] + widths[1]);
        }
        this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    private void DrawLeftVerticalBorder(CellLayoutInfo cell, CellLayoutInfo.BorderDescriptor border, PointF start, PointF end, bool useTopBorder, bool checkAdjacentBottom, bool extendLeftToBottom, bool extendRightToBottom)
    {
        float[] widths = CreateBorderDashPattern(border.BorderLineStyle, border.BorderLineWidth); 
        CP_PDF::Graphics.PdfPen outerPen = CreateBorderPen(border.BorderLineStyle, widths[0], border.BorderColor); 
        PointF outerStart = new PointF(start.X + widths[0] / 2, start.Y); 
        PointF outerEnd = new PointF(end.X + widths[0] / 2, end.Y); 
        // A previous cell whose top border matches shortens the outer line at the top by outer
        // width plus gap, which gives a continuous corner.
        if (cell.PrevCellTopBorder != null && cell.PrevCellTopBorder.BorderLineStyle == border.BorderLineStyle && cell.PrevCellTopBorder.RenderingLineWidth == border.RenderingLineWidth) {
            outerStart = new PointF(outerStart.X, outerStart.Y + widths[0] + widths[1]);
        }
        // && binds tighter than ||, so this reads as (checkAdjacentBottom and the previous cell's
        // bottom differs in both style and width and this cell's bottom matches) or
        // (extendLeftToBottom and this cell's bottom matches); either way the outer line runs down
        // across the full double-line height of the bottom border.
        if (checkAdjacentBottom && cell.PrevCellBottomBorder != null && cell.PrevCellBottomBorder.BorderLineStyle != border.BorderLineStyle && cell.PrevCellBottomBorder.RenderingLineWidth != border.RenderingLineWidth && cell.BottomBorder != null && cell.BottomBorder.BorderLineStyle == border.BorderLineStyle && cell.BottomBorder.RenderingLineWidth == border.RenderingLineWidth || extendLeftToBottom && cell.BottomBorder != null && cell.BottomBorder.BorderLineStyle == border.BorderLineStyle && cell.BottomBorder.RenderingLineWidth == border.RenderingLineWidth) {
            outerEnd = new PointF(outerEnd.X, outerEnd.Y + widths[0] + widths[1] + widths[2]);
        }
        this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);

        PointF innerStart = new PointF(start.X + widths[0] + widths[1] + widths[2] / 2, start.Y); 
        PointF innerEnd = new PointF(end.X + widths[0] + widths[1] + widths[2] / 2, end.Y); 
        CP_PDF::Graphics.PdfPen innerPen = CreateBorderPen(border.BorderLineStyle, widths[2], border.BorderColor); 
        // When useTopBorder is false, the first key of UpdatedTopBorders is used as the top
        // border; the right-side method uses the last key, so each side meets the top segment
        // nearest to it.
        CellLayoutInfo.BorderDescriptor topBorder = useTopBorder ? cell.TopBorder : cell.UpdatedTopBorders.Count > 0 ? new List<CellLayoutInfo.BorderDescriptor>(cell.UpdatedTopBorders.Keys)[0] : null; 
        if (topBorder != null && topBorder.BorderLineStyle == border.BorderLineStyle && topBorder.RenderingLineWidth == border.RenderingLineWidth) {
            innerStart = new PointF(innerStart.X, innerStart.Y + widths[0] + widths[1]);
        }
        this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }                   

    private void DrawRightVerticalBorder(ComponentPro.Word.Border border, PointF start, PointF end, bool joinTop, bool joinPrevious, bool extendBottom)
    {
        float[] widths = CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth); 
        CP_PDF::Graphics.PdfPen outerPen = CreateBorderPen(border.BorderLineStyle, widths[0], border.Color); 
        PointF outerStart = new PointF(start.X + widths[0] / 2, start.Y);
        PointF outerEnd = new PointF(end.X + widths[0] / 2, end.Y);
        // On the right side the outer line is the one that gets shortened at the top and the inner
        // line is the one extended at the bottom, which mirrors the left side.
        if (joinTop || joinPrevious) {
            outerStart = new PointF(outerStart.X, outerStart.Y + widths[0] + widths[1]);
        }
        this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
        CP_PDF::Graphics.PdfPen innerPen = CreateBorderPen(border.BorderLineStyle, widths[2], border.Color); 
        PointF innerStart = new PointF(start.X + widths[0] + widths[1] + widths[2] / 2, start.Y); 
        PointF innerEnd = new PointF(end.X + widths[0] + widths[1] + widths[2] / 2, end.Y); 
        if (extendBottom) {
            innerEnd = new PointF(innerEnd.X, innerEnd.Y + widths[0] + widths[1] + widths[2]); 
        }
        this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    private void DrawRightVerticalBorder(CellLayoutInfo cell, CellLayoutInfo.BorderDescriptor border, PointF start, PointF end, bool useTopBorder, bool checkAdjacentBottom, bool extendLeftToBottom, bool extendRightToBottom)
    {
        float[] widths = CreateBorderDashPattern(border.BorderLineStyle, border.BorderLineWidth); 
        CP_PDF::Graphics.PdfPen outerPen = CreateBorderPen(border.BorderLineStyle, widths[0], border.BorderColor); 
        // Takes the last key of UpdatedTopBorders, the mirror of the left side, which takes the
        // first one.
        CellLayoutInfo.BorderDescriptor topBorder = useTopBorder ? cell.TopBorder : cell.UpdatedTopBorders.Count > 0 ? new List<CellLayoutInfo.BorderDescriptor>(cell.UpdatedTopBorders.Keys)[cell.UpdatedTopBorders.Count - 1] : null; 
        PointF outerStart = new PointF(start.X + widths[0] / 2, start.Y); 
        PointF outerEnd = new PointF(end.X + widths[0] / 2, end.Y); 
        if (topBorder != null && topBorder.BorderLineStyle == border.BorderLineStyle && topBorder.RenderingLineWidth == border.RenderingLineWidth) {
            outerStart = new PointF(outerStart.X, outerStart.Y + widths[0] + widths[1]);
        }
        this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
        PointF innerStart = new PointF(start.X + widths[0] + widths[1] + widths[2] / 2, start.Y); 
        PointF innerEnd = new PointF(end.X + widths[0] + widths[1] + widths[2] / 2, end.Y); 
        CP_PDF::Graphics.PdfPen innerPen = CreateBorderPen(border.BorderLineStyle, widths[2], border.BorderColor); 
        if (cell.NextCellTopBorder != null && cell.NextCellTopBorder.BorderLineStyle == border.BorderLineStyle && cell.NextCellTopBorder.RenderingLineWidth == border.RenderingLineWidth) {
            innerStart = new PointF(innerStart.X, innerStart.Y + widths[0] + widths[1]);
        }
        // Same grouping as on the left side: && before ||, so either the next cell's bottom
        // differs in both style and width while this cell's bottom matches, or extendRightToBottom
        // is set and this cell's bottom matches.
        if (checkAdjacentBottom && cell.NextCellBottomBorder != null && cell.NextCellBottomBorder.BorderLineStyle != border.BorderLineStyle && cell.NextCellBottomBorder.RenderingLineWidth != border.RenderingLineWidth && cell.BottomBorder != null && cell.BottomBorder.BorderLineStyle == border.BorderLineStyle && cell.BottomBorder.RenderingLineWidth == border.RenderingLineWidth || extendRightToBottom && cell.BottomBorder != null && cell.BottomBorder.BorderLineStyle == border.BorderLineStyle && cell.BottomBorder.RenderingLineWidth == border.RenderingLineWidth) {
            innerEnd = new PointF(innerEnd.X, innerEnd.Y + widths[0] + widths[1] + widths[2]);
        }
        this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    private void DrawTopBorder(ComponentPro.Word.Border border, PointF start, PointF end, bool joinLeft, bool joinRight)
    {
        float[] widths = CreateBorderDashPattern(border.BorderLineStyle, border.LineWidth); 
        CP_PDF::Graphics.PdfPen outerPen = CreateBorderPen(border.BorderLineStyle, widths[0], border.Color); 
        PointF outerStart = new PointF(start.X, start.Y + widths[0] / 2);
        PointF outerEnd = new PointF(end.X, end.Y + widths[0] / 2);
        this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
        CP_PDF::Graphics.PdfPen innerPen = CreateBorderPen(border.BorderLineStyle, widths[2], border.Color); 
        PointF innerStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2] / 2); 
        PointF innerEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2] / 2); 
        // Only the inner line is shortened at joins; the outer top line always spans start to end
        // so it can close the corner.
        if (joinLeft) {
            innerStart = new PointF(innerStart.X + widths[0] + widths[1], innerStart.Y);
        }
        if (joinRight) {
            innerEnd = new PointF(innerEnd.X - (widths[1] + widths[2]), innerEnd.Y);
        }
        this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }

    private void DrawTopBorder(CellLayoutInfo cell, CellLayoutInfo.BorderDescriptor border, PointF start, PointF end, bool isFirstColumn, bool isLastColumn)
    {
        float[] widths = CreateBorderDashPattern(border.BorderLineStyle, border.BorderLineWidth); 
        CP_PDF::Graphics.PdfPen outerPen = CreateBorderPen(border.BorderLineStyle, widths[0], border.BorderColor); 
        PointF outerStart = new PointF(start.X, start.Y + widths[0] / 2); 
        PointF outerEnd = new PointF(end.X, end.Y + widths[0] / 2); 
        // The adjacent-cell borders set on the descriptor control the outer line, while the cell's
        // own left and right borders control the inner line, and those only in the first and last
        // columns.
        if (border.AdjCellLeftBorder != null && border.AdjCellLeftBorder.BorderLineStyle == border.BorderLineStyle && border.AdjCellLeftBorder.RenderingLineWidth == border.RenderingLineWidth) {
            outerStart = new PointF(outerStart.X + widths[0] + widths[1], outerStart.Y);
        }
        if (border.AdjCellRightBorder != null && border.AdjCellRightBorder.BorderLineStyle == border.BorderLineStyle && border.AdjCellRightBorder.RenderingLineWidth == border.RenderingLineWidth) {
            outerEnd = new PointF(outerEnd.X - (widths[1] + widths[2]), outerEnd.Y);
        }
        this.get_PDFGraphics().DrawLine(outerPen, outerStart, outerEnd);
        CP_PDF::Graphics.PdfPen innerPen = CreateBorderPen(border.BorderLineStyle, widths[2], border.BorderColor); 
        PointF innerStart = new PointF(start.X, start.Y + widths[0] + widths[1] + widths[2] / 2); 
        PointF innerEnd = new PointF(end.X, end.Y + widths[0] + widths[1] + widths[2] / 2);
        if (isFirstColumn && cell.LeftBorder != null && cell.LeftBorder.BorderLineStyle == border.BorderLineStyle && cell.LeftBorder.RenderingLineWidth == border.RenderingLineWidth) {
            innerStart = new PointF(innerStart.X + widths[0] + widths[1], innerStart.Y);
        }
        if (isLastColumn && cell.RightBorder != null && cell.RightBorder.BorderLineStyle == border.BorderLineStyle && cell.RightBorder.RenderingLineWidth == border.RenderingLineWidth) {
            innerEnd = new PointF(innerEnd.X - (widths[1] + widths[2]), innerEnd.Y);
        }
        this.get_PDFGraphics().DrawLine(innerPen, innerStart, innerEnd);
    }  

    internal void DrawEquationFields(LayoutElement2 field, ComponentPro.Word.CharacterFormat format)
    {
        Color color = GetAutomaticTextColor(format);   
        CreateBrush(color);  
        StringFormat stringFormat = new StringFormat(this.get_StringFormt());
        // The right-to-left flag is cleared so that equation text always lays out left to right,
        // whatever the surrounding paragraph direction.
        stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;    
        for (int i = 0; i < field.ChildEQFileds.Count; i++) {
            if (field.ChildEQFileds[i] is BoxElement) {    
                BoxElement box = field.ChildEQFileds[i] as BoxElement; 
                Font font = box.Font != null ? box.Font : format.Font;
                CP_PDF::Graphics.PdfFont pdfFont = new CP_PDF::Graphics.PdfTrueTypeFont(font, this.get_EmbedFonts());  
                CP_PDF::Graphics.PdfStringFormat pdfFormat = this.get_PDFGraphics().ConvertStringFormat(stringFormat);  
                CP_PDF::Graphics.PdfBrush brush = new CP_PDF::Graphics.PdfSolidBrush(color); 
                this.get_PDFGraphics().DrawString(box.Text, pdfFont, brush, box.Bounds, pdfFormat); 
            } else if (field.ChildEQFileds[i] is EquationLine) {    
                EquationLine line = field.ChildEQFileds[i] as EquationLine; 
                // Equation lines always use a black pen 0.5 wide; they do not follow the text
                // colour worked out above.
                CP_PDF::Graphics.PdfPen pen = new CP_PDF::Graphics.PdfPen(new CP_PDF::Graphics.PdfColor(Color.Black), 0.5f);
                this.get_PDFGraphics().DrawLine(pen, line.Point1, line.Point2);
            } else if (field.ChildEQFileds[i] != null) {
                if (field.ChildEQFileds[i].SwitchType == LayoutElement2.SwitchKind.Radical) { 
                    this.DrawEquationRadical(field.ChildEQFileds[i], format);
                } else if (field.ChildEQFileds[i].SwitchType == LayoutElement2.SwitchKind.Array) {
                    this.DrawEquationNodes(field.ChildEQFileds[i], format, field.ChildEQFileds[i].Alignment);
                } else {
                    this.DrawEquationFields(field.ChildEQFileds[i], format);
                }
            }
        }
    }     

    private void DrawHorizontalBorderSegment(List<ComponentPro.Word.Border> drawnBorders, RectangleF bounds, ComponentPro.Word.BorderCollection borders, ComponentPro.Word.Border border, bool hasLeft, bool hasRight, bool isDouble, float offset, float leftWidth, float rightWidth)
    {
        bool joinLeft = false;
        bool joinRight = false;
        bool closeLeft = false;
        bool closeRight = false;
        ComponentPro.Word.Border leftBorder = null;
        ComponentPro.Word.Border rightBorder = null;
        // Joining and capping apply only when the side border has already been drawn. A cap is
        // needed when this border comes later in drawnBorders than the side border, since the side
        // border was then drawn without knowledge of it.
        if (drawnBorders.Contains(borders.Left)) {
            if (hasLeft) {
                // A join needs the same line style and needs offset to equal the side width.
                // Otherwise the segment is set inward by the side width and does not overlap.
                joinLeft = border.BorderLineStyle == borders.Left.BorderLineStyle && offset == leftWidth;
                closeLeft = drawnBorders.IndexOf(border) > drawnBorders.IndexOf(borders.Left);
            }
            leftBorder = borders.Left;
        }
        if (drawnBorders.Contains(borders.Right)) {
            if (hasRight) {
                joinRight = border.BorderLineStyle == borders.Right.BorderLineStyle && offset == rightWidth;
                closeRight = drawnBorders.IndexOf(border) > drawnBorders.IndexOf(borders.Right);
            }
            rightBorder = borders.Right;
        }
        float left = bounds.Left;   
        float right = bounds.Right;  
        // A joined side is extended outward by the side width to cover the corner, while an
        // unjoined side is pulled inward. For example, Left=10 and leftWidth=2 give 8 when joined
        // and 12 when not.
        left = joinLeft ? left - leftWidth : left + leftWidth; 
        right = joinRight ? right + rightWidth : right - rightWidth;  
        if (isDouble) {
            this.DrawBorderSegment(border, new PointF(left, bounds.Top), new PointF(right, bounds.Top), joinLeft, joinRight, leftBorder, rightBorder, closeLeft, closeRight);
        } else {
            // A single line is placed at Top+offset. The double-line routine instead computes its
            // own offsets from Top.
            this.DrawBorderSegment(border, new PointF(left, bounds.Top + offset), new PointF(right, bounds.Top + offset));
        }
    }    

    private void DrawPictureWatermark(ComponentPro.Word.PictureWatermark watermark, RectangleF bounds, ComponentPro.Word.PageSetup pageSetup)
    {
        // A copy is taken so that washout changes the pixels of the copy and not those of the
        // watermark's own picture.
        Bitmap bitmap = new Bitmap(watermark.Picture.Image);   
        bounds = this.ComputePictureBounds(watermark.WordPicture, pageSetup, bounds);    
        if (watermark.Washout) {
            for (int x = 0; x < bitmap.Width; x++) {
                for (int y = 0; y < bitmap.Height; y++) {
                    Color pixel = bitmap.GetPixel(x, y);
                    // Each pixel is shaded with factor 0.8 one at a time through GetPixel and
                    // SetPixel, so the cost grows with width times height.
                    pixel = ShadeColor(pixel, (float) 0.8);
                    bitmap.SetPixel(x, y, pixel);
                }
            }
            CP_PDF::Graphics.PdfImage washedImage = this.LoadPdfImage(bitmap);
            // Bounds are truncated to int before drawing, which can lose up to one unit of
            // position and size.
            this.get_PDFGraphics().DrawImage(washedImage, new Rectangle((int) bounds.X, (int) bounds.Y, (int) bounds.Width, (int) bounds.Height));
        } else {
            CP_PDF::Graphics.PdfImage image = this.LoadPdfImage(bitmap);
            this.get_PDFGraphics().DrawImage(image, new Rectangle((int) bounds.X, (int) bounds.Y, (int) bounds.Width, (int) bounds.Height));
        }
    }
    
    internal void Render(LayoutWidget widget)
    {
    }

    internal virtual void Render(RenderContainer container, LayoutWidget widget)
    {
    }     

    internal void Render(ComponentPro.Word.Footnote footnote, LayoutWidget widget)
    {
        // The footnote mark is drawn as a text range that carries the footnote ID. The cast
        // assumes the layout info is a FootnoteLayoutInfo; if it is not, the cast gives null and
        // the next line throws.
        FootnoteLayoutInfo layoutInfo = ((LayoutElement) footnote).LayoutInfo as FootnoteLayoutInfo;  
        this.DrawTextRange(layoutInfo.TextRange, widget, layoutInfo.FootnoteID);
    }  
    
    private void DrawPictureBorders(ComponentPro.Word.Picture picture, RectangleF bounds, SizeF imageSize, Image image)
    {
        float leftWidth = GetBorderLineWidth(picture.ShapeFormat.c_R0W.BorderLeft); 
        float topWidth = GetBorderLineWidth(picture.ShapeFormat.c_R0W.BorderTop); 
        float rightWidth = GetBorderLineWidth(picture.ShapeFormat.c_R0W.BorderRight); 
        float bottomWidth = GetBorderLineWidth(picture.ShapeFormat.c_R0W.BorderBottom); 

        CP_PDF::Graphics.PdfImage pdfImage = this.LoadPdfImage(image);
        // The image is placed inside the left and top border widths, with its own size, so the
        // borders are drawn around it and not over it.
        this.get_PDFGraphics().DrawImage(pdfImage, new RectangleF(bounds.X + leftWidth, bounds.Y + topWidth, imageSize.Width, imageSize.Height));
        Color bottomColor = picture.ShapeFormat.c_R0W.BorderBottom.LineColorExt;
        Color leftColor = picture.ShapeFormat.c_R0W.BorderLeft.LineColorExt;
        Color rightColor = picture.ShapeFormat.c_R0W.BorderRight.LineColorExt;
        Color topColor = picture.ShapeFormat.c_R0W.BorderTop.LineColorExt;
        // Colours from the shape's position properties, when present, replace the descriptor
        // colours on each side one at a time.
        if (picture.ShapeFormat.c_J0W != null && picture.ShapeFormat.c_J0W.Anchor != null) {
            if (picture.ShapeFormat.c_J0W.Anchor.Contains(0x39c)) {
                leftColor = ComponentPro.Word.WordColor.ConvertRGBToColor(picture.ShapeFormat.c_J0W.Anchor.GetValue(0x39c));
            }
            if (picture.ShapeFormat.c_J0W.Anchor.Contains(0x39e)) {
                rightColor = ComponentPro.Word.WordColor.ConvertRGBToColor(picture.ShapeFormat.c_J0W.Anchor.GetValue(0x39e));
            }
            if (picture.ShapeFormat.c_J0W.Anchor.Contains(0x39b)) {
                topColor = ComponentPro.Word.WordColor.ConvertRGBToColor(picture.ShapeFormat.c_J0W.Anchor.GetValue(0x39b));
            }
            if (picture.ShapeFormat.c_J0W.Anchor.Contains(0x39d)) {
                bottomColor = ComponentPro.Word.WordColor.ConvertRGBToColor(picture.ShapeFormat.c_J0W.Anchor.GetValue(0x39d));
            }
        }
        // Empty colours, and colours whose ARGB is zero (fully transparent black), fall back to
        // black so that the border stays visible.
        if (leftColor.IsEmpty || leftColor.ToArgb() == 0) {
            leftColor = Color.Black;
        }
        if (rightColor.IsEmpty || rightColor.ToArgb() == 0) {
            rightColor = Color.Black;
        }
        if (bottomColor.IsEmpty || bottomColor.ToArgb() == 0) {
            bottomColor = Color.Black;
        }
        if (topColor.IsEmpty || topColor.ToArgb() == 0) {
            topColor = Color.Black;
        }
        CP_PDF::Graphics.PdfPen pen = new CP_PDF::Graphics.PdfPen(new CP_PDF::Graphics.PdfColor(Color.Black));
        // A side of zero width is skipped. One pen object is reused and gets a new colour and
        // width for each side before CreateTextBoxPen applies that side's style.
        if (leftWidth > 0) { 
            pen.Color = leftColor;
            pen.Width = leftWidth;
            pen = this.CreateTextBoxPen(picture.ShapeFormat, picture.ShapeFormat.c_R0W.BorderLeft, pen);
            // Each line is set in by half its width so the stroke lies fully inside bounds.
            this.get_PDFGraphics().DrawLine(pen, new PointF(bounds.Left + leftWidth / 2, bounds.Top), new PointF(bounds.Left + leftWidth / 2, bounds.Bottom)); 
        }
        if (topWidth > 0) {
            pen.Color = topColor;
            pen.Width = topWidth;
            pen = this.CreateTextBoxPen(picture.ShapeFormat, picture.ShapeFormat.c_R0W.BorderTop, pen);
            this.get_PDFGraphics().DrawLine(pen, new PointF(bounds.Left, bounds.Top + topWidth / 2), new PointF(bounds.Right, bounds.Top + topWidth / 2)); 
        } 
        if (rightWidth > 0) {
            pen.Color = rightColor;
            pen.Width = rightWidth;
            pen = this.CreateTextBoxPen(picture.ShapeFormat, picture.ShapeFormat.c_R0W.BorderRight, pen);       
            this.get_PDFGraphics().DrawLine(pen, new PointF(bounds.Right - rightWidth / 2, bounds.Top), new PointF(bounds.Right - rightWidth / 2, bounds.Bottom));   
        }  
        if (bottomWidth > 0) {
            pen.Color = bottomColor;
            pen.Width = bottomWidth;
            pen = this.CreateTextBoxPen(picture.ShapeFormat, picture.ShapeFormat.c_R0W.BorderBottom, pen);
            this.get_PDFGraphics().DrawLine(pen, new PointF(bounds.Left, bounds.Bottom - bottomWidth / 2), new PointF(bounds.Right, bounds.Bottom - bottomWidth / 2)); 
        }
    }       
}
