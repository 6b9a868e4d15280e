/*
 * Draws parts of a Word document onto a PDF page: table cell borders and diagonals, a chart
 * rendered as an image, a checkbox form field, text runs that mix East Asian and other characters,
 * and the ends of a polyline with arrowheads. Each method takes a layout widget whose Bounds give
 * the area on the page and draws through get_PDFGraphics. DrawCellBorders reads the cell's
 * CellLayoutInfo, together with where its row and cell widgets sit in the table widget, to choose
 * which sides to draw and how far each line stretches to meet its neighbours. DrawCharacterText
 * splits a run into segments and advances bounds.X by each measured width, so the pieces sit end
 * to end. The two polyline methods share a path, a last point and a drawn flag, all passed by
 * reference.
 */
using System;
using System.Collections.Generic;
using ComponentPro.Word;
using System.Drawing;
using ComponentPro.Pdf;
using System.IO;
using CheckBox = ComponentPro.Word.CheckBoxFormField;

// One class with the global WordPdfRenderer of the other files, which call its DrawCellBorders, DrawChart and
// DrawCheckBox: its namespace block (ComponentPro.WordToPdf) is dropped.
    internal partial class WordPdfRenderer : RendererBase
    {
        #region TableCell

        /// <summary>
        /// Draws the left, right, top and bottom borders of one laid-out cell, then its diagonals.
        /// In a bidi table the left border goes on the right edge and the right border on the left
        /// edge. Compound styles go to the styled helpers and plain styles to DrawCellBorderLine.
        /// </summary>
        internal virtual void DrawCellBorders(TableCell cell, LayoutWidget widget)
        {
            // The widget's layout info must be a CellLayoutInfo, because every border step below
            // reads it without a null check.
            CellLayoutInfo layoutInfo = widget.Widget.LayoutInfo as CellLayoutInfo;
            RectangleF widgetBounds1 = widget.Bounds;
            bool cellSpacingDefined = false;
            // When the row or the table has cell spacing, the bounds shrink by half of each side
            // border. Example: Left 10, Width 100, left border 1 and right border 2 give Left 10.5
            // and Width 98.5, so the edge lines stay inside the cell.
            if (cell.OwnerRow.RowFormat.CellSpacing > 0 || cell.OwnerRow.OwnerTable.TableFormat.CellSpacing > 0)
            {
                cellSpacingDefined = true;
                // Both branches subtract the same total width. The only difference is which
                // half-width moves Left: in a bidi table the right border sits on the left edge.
                if (!cell.OwnerRow.OwnerTable.TableFormat.Bidi)
                    widgetBounds1 = new RectangleF(widgetBounds1.Left + ((layoutInfo.LeftBorder != null) ? (layoutInfo.LeftBorder.RenderingLineWidth / 2.0f) : 0), widgetBounds1.Top, widgetBounds1.Width - (((layoutInfo.LeftBorder != null) ? (layoutInfo.LeftBorder.RenderingLineWidth / 2.0f) : 0) + ((layoutInfo.RightBorder != null) ? (layoutInfo.RightBorder.RenderingLineWidth / 2.0f) : 0)), widgetBounds1.Height);
                else if (cell.OwnerRow.OwnerTable.TableFormat.Bidi)
                    widgetBounds1 = new RectangleF(widgetBounds1.Left + ((layoutInfo.RightBorder != null) ? (layoutInfo.RightBorder.RenderingLineWidth / 2.0f) : 0), widgetBounds1.Top, widgetBounds1.Width - (((layoutInfo.RightBorder != null) ? (layoutInfo.RightBorder.RenderingLineWidth / 2.0f) : 0) + ((layoutInfo.LeftBorder != null) ? (layoutInfo.LeftBorder.RenderingLineWidth / 2.0f) : 0)), widgetBounds1.Height);
            }

            // This relies on the nesting cell widget, then row widget (Owner), then table widget
            // (Owner.Owner).
            LayoutWidget tableWidget = widget.Owner.Owner;
            bool bidiTable = false;
            if ((tableWidget.Widget as Table).TableFormat.Bidi)
                bidiTable = true;
            // The row's position counts only the rows laid out in this table widget, so rowFirst
            // and rowLast refer to that widget and not to the whole table.
            int rowIndex = tableWidget.ChildWidgets.IndexOf(widget.Owner);
            bool rowFirst = rowIndex == 0;
            bool rowLast = rowIndex == tableWidget.ChildWidgets.Count - 1;

            // cellFirst is true when this cell widget is the last child of its row, and cellLast
            // when it is the first. These flags are passed to the border helpers and tested below
            // exactly as they are computed here.
            bool cellFirst = widget.Owner.ChildWidgets.IndexOf(widget) == widget.Owner.ChildWidgets.Count - 1;
            bool cellLast = widget.Owner.ChildWidgets.IndexOf(widget) == 0;


            // When the row above is a header row and split top borders exist, the top segments are
            // rebuilt from UpdatedSplittedTopBorders. Clearing first means no segments from the
            // earlier set are kept.
            if (!rowFirst && (tableWidget.ChildWidgets[rowIndex - 1].Widget as TableRow).IsHeader && layoutInfo.UpdatedSplittedTopBorders != null)
            {
                layoutInfo.UpdatedTopBorders.Clear();
                foreach (CellLayoutInfo.BorderDescriptor splitBorder in layoutInfo.UpdatedSplittedTopBorders.Keys)
                {
                    layoutInfo.UpdatedTopBorders.Add(splitBorder, layoutInfo.UpdatedSplittedTopBorders[splitBorder]);
                }
            }

            #region Border Drawing

            // Left border of a non-bidi table. A compound style is drawn with its centre shifted
            // left by half its width. A plain style is drawn on the edge itself.
            if (!(tableWidget.Widget as Table).TableFormat.Bidi && !layoutInfo.SkipLeftBorder && layoutInfo.LeftBorder != null)
            {
                if (IsCompoundBorderStyle(layoutInfo.LeftBorder.BorderLineStyle))
                    DrawVerticalBorderSide(layoutInfo, layoutInfo.LeftBorder, new PointF(widgetBounds1.Left - layoutInfo.LeftBorder.RenderingLineWidth / 2, widgetBounds1.Top), new PointF(widgetBounds1.Left - layoutInfo.LeftBorder.RenderingLineWidth / 2, widgetBounds1.Bottom), rowFirst, rowLast || (cellSpacingDefined && !layoutInfo.IsRowMergeContinue), cellLast, cellFirst);
                else
                {
                    // In rows after the first, the top border that trims the vertical line is the
                    // first segment key of UpdatedTopBorders. For a compound top border this moves
                    // the line's start down by its full width. Example: a compound top of width 3
                    // starts the line at Top + 3. Otherwise the offset is 0.
                    CellLayoutInfo.BorderDescriptor TopBorder = rowFirst ? layoutInfo.TopBorder : (layoutInfo.UpdatedTopBorders.Count > 0 ? new List<CellLayoutInfo.BorderDescriptor>(layoutInfo.UpdatedTopBorders.Keys)[0] : null);
                    float topBorderWidth = TopBorder != null && IsCompoundBorderStyle(TopBorder.BorderLineStyle) && !cellLast ? TopBorder.RenderingLineWidth : 0;
                    DrawCellBorderLine(layoutInfo.LeftBorder, new PointF(widgetBounds1.Left, widgetBounds1.Top + topBorderWidth), new PointF(widgetBounds1.Left, widgetBounds1.Bottom));
                }
            }
            else if (!layoutInfo.SkipLeftBorder && layoutInfo.LeftBorder != null && (tableWidget.Widget as Table).TableFormat.Bidi)
            {
                // In a bidi table the left border is drawn at the right edge and passed to
                // DrawHorizontalBorderSide.
                if (IsCompoundBorderStyle(layoutInfo.LeftBorder.BorderLineStyle))
                    DrawHorizontalBorderSide(layoutInfo, layoutInfo.LeftBorder, new PointF(widgetBounds1.Right - layoutInfo.LeftBorder.RenderingLineWidth / 2, widgetBounds1.Top), new PointF(widgetBounds1.Right - layoutInfo.LeftBorder.RenderingLineWidth / 2, widgetBounds1.Bottom), rowFirst, rowLast || (cellSpacingDefined && !layoutInfo.IsRowMergeContinue), cellLast, cellFirst);
                else
                {
                    CellLayoutInfo.BorderDescriptor TopBorder = rowFirst ? layoutInfo.TopBorder : (layoutInfo.UpdatedTopBorders.Count > 0 ? new List<CellLayoutInfo.BorderDescriptor>(layoutInfo.UpdatedTopBorders.Keys)[0] : null);
                    float topBorderWidth = TopBorder != null && IsCompoundBorderStyle(TopBorder.BorderLineStyle) && !cellLast ? TopBorder.RenderingLineWidth : 0;
                    DrawCellBorderLine(layoutInfo.LeftBorder, new PointF(widgetBounds1.Right, widgetBounds1.Top + topBorderWidth), new PointF(widgetBounds1.Right, widgetBounds1.Bottom));
                }
            }

            // Right border of a non-bidi table, on the right edge. The plain case trims its start
            // by the last top segment and tests cellFirst where the left side tests cellLast.
            if (!(tableWidget.Widget as Table).TableFormat.Bidi && !layoutInfo.SkipRightBorder && layoutInfo.RightBorder != null)
            {
                if (IsCompoundBorderStyle(layoutInfo.RightBorder.BorderLineStyle))
                    DrawHorizontalBorderSide(layoutInfo, layoutInfo.RightBorder, new PointF(widgetBounds1.Right - layoutInfo.RightBorder.RenderingLineWidth / 2, widgetBounds1.Top), new PointF(widgetBounds1.Right - layoutInfo.RightBorder.RenderingLineWidth / 2, widgetBounds1.Bottom), rowFirst, rowLast || (cellSpacingDefined && !layoutInfo.IsRowMergeContinue), cellLast, cellFirst);
                else
                {
                    // Takes the last segment key, the one nearest the right edge, because this
                    // line closes the right end of the top border.
                    CellLayoutInfo.BorderDescriptor TopBorder = rowFirst ? layoutInfo.TopBorder : (layoutInfo.UpdatedTopBorders.Count > 0 ? new List<CellLayoutInfo.BorderDescriptor>(layoutInfo.UpdatedTopBorders.Keys)[(layoutInfo.UpdatedTopBorders.Count - 1)] : null);
                    float topBorderWidth = TopBorder != null && IsCompoundBorderStyle(TopBorder.BorderLineStyle) && !cellFirst ? TopBorder.RenderingLineWidth : 0;
                    DrawCellBorderLine(layoutInfo.RightBorder, new PointF(widgetBounds1.Right, widgetBounds1.Top + topBorderWidth), new PointF(widgetBounds1.Right, widgetBounds1.Bottom));
                }
            }
            else if (!layoutInfo.SkipRightBorder && layoutInfo.RightBorder != null && (tableWidget.Widget as Table).TableFormat.Bidi)
            {
                // In a bidi table the right border sits at the left edge and goes to
                // DrawVerticalBorderSide.
                if (IsCompoundBorderStyle(layoutInfo.RightBorder.BorderLineStyle))
                    DrawVerticalBorderSide(layoutInfo, layoutInfo.RightBorder, new PointF(widgetBounds1.Left - layoutInfo.RightBorder.RenderingLineWidth / 2, widgetBounds1.Top), new PointF(widgetBounds1.Left - layoutInfo.RightBorder.RenderingLineWidth / 2, widgetBounds1.Bottom), rowFirst, rowLast || (cellSpacingDefined && !layoutInfo.IsRowMergeContinue), cellLast, cellFirst);
                else
                {
                    CellLayoutInfo.BorderDescriptor TopBorder = rowFirst ? layoutInfo.TopBorder : (layoutInfo.UpdatedTopBorders.Count > 0 ? new List<CellLayoutInfo.BorderDescriptor>(layoutInfo.UpdatedTopBorders.Keys)[(layoutInfo.UpdatedTopBorders.Count - 1)] : null);
                    float topBorderWidth = TopBorder != null && IsCompoundBorderStyle(TopBorder.BorderLineStyle) && !cellFirst ? TopBorder.RenderingLineWidth : 0;
                    DrawCellBorderLine(layoutInfo.RightBorder, new PointF(widgetBounds1.Left, widgetBounds1.Top + topBorderWidth), new PointF(widgetBounds1.Left, widgetBounds1.Bottom));
                }
            }

            // A cell that continues a vertical or horizontal merge gets no top border, so a line
            // is never drawn through the middle of a merged area.
            if (!layoutInfo.SkipTopBorder && !layoutInfo.IsRowMergeContinue && !layoutInfo.IsColumnMergeContinue)
            {
                // Each key of UpdatedTopBorders is one segment of the top border, and its value is
                // that segment's length. width adds up the lengths, so segment i starts at Left
                // plus the lengths before it. Example: lengths 40 and 60 with Left 10 give 10 to
                // 50 and 50 to 110, before the edge extensions.
                if (layoutInfo.UpdatedTopBorders.Count > 0 && !rowFirst)
                {
                    float width = 0;
                    List<CellLayoutInfo.BorderDescriptor> topBorders = new List<CellLayoutInfo.BorderDescriptor>(layoutInfo.UpdatedTopBorders.Keys);
                    for (int i = 0; i < topBorders.Count; i++)
                    {
                        // Styles None and 255 draw nothing. width still grows at the end of the
                        // loop, so later segments keep their positions.
                        if (topBorders[i] != null && topBorders[i].BorderLineStyle != (BorderStyle)255 && topBorders[i].BorderLineStyle != BorderStyle.None)
                        {
                            if (IsCompoundBorderStyle(topBorders[i].BorderLineStyle))
                            {
                                #region
                                float lEdge = 0;
                                float rEdge = 0;
                                if (!(tableWidget.Widget as Table).TableFormat.Bidi)
                                {
                                    // A compound segment extends left by half of the adjacent
                                    // cell's left border. For the first segment the cell's own
                                    // left border is used if it is wider. Example: adjacent width
                                    // 1 and own width 2 give lEdge 1.
                                    lEdge = topBorders[i].AdjCellLeftBorder != null ? topBorders[i].AdjCellLeftBorder.RenderingLineWidth / 2 : 0;
                                    lEdge = (i == 0 && layoutInfo.LeftBorder != null && layoutInfo.LeftBorder.RenderingLineWidth / 2 > lEdge) ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : lEdge;

                                    rEdge = topBorders[i].AdjCellRightBorder != null ? topBorders[i].AdjCellRightBorder.RenderingLineWidth / 2 : 0;
                                    // rEdge does the same at the right end: the adjacent right
                                    // border, or the cell's own right border on the last segment
                                    // if that is wider.
                                    rEdge = (i == topBorders.Count - 1 && layoutInfo.RightBorder != null && layoutInfo.RightBorder.RenderingLineWidth / 2 > rEdge) ? layoutInfo.RightBorder.RenderingLineWidth / 2 : rEdge;
                                }
                                else if ((tableWidget.Widget as Table).TableFormat.Bidi)
                                {
                                    // In a bidi table the roles swap: the right borders set the
                                    // left extension and the left borders set the right extension.
                                    lEdge = topBorders[i].AdjCellRightBorder != null ? topBorders[i].AdjCellRightBorder.RenderingLineWidth / 2 : 0;
                                    lEdge = (i == 0 && layoutInfo.RightBorder != null && layoutInfo.RightBorder.RenderingLineWidth / 2 > lEdge) ? layoutInfo.RightBorder.RenderingLineWidth / 2 : lEdge;

                                    rEdge = topBorders[i].AdjCellLeftBorder != null ? topBorders[i].AdjCellLeftBorder.RenderingLineWidth / 2 : 0;
                                    rEdge = (i == topBorders.Count - 1 && layoutInfo.LeftBorder != null && layoutInfo.LeftBorder.RenderingLineWidth / 2 > rEdge) ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : rEdge;
                                }
                                #endregion
                                DrawStyledBorderLine(layoutInfo, topBorders[i], new PointF(widgetBounds1.Left - lEdge + width, widgetBounds1.Top), new PointF(widgetBounds1.Left + width + layoutInfo.UpdatedTopBorders[topBorders[i]] + rEdge, widgetBounds1.Top), i == 0, i == topBorders.Count - 1);
                            }
                            else
                            {
                                #region
                                float lEdge = 0;
                                float rEdge = 0;
                                if (!(tableWidget.Widget as Table).TableFormat.Bidi)
                                {
                                    // For a plain segment, a compound neighbouring border gives a
                                    // negative edge that shortens the line. Example: a compound
                                    // adjacent border of width 3 gives lEdge -1.5, so the line
                                    // starts 1.5 to the right of Left. A skipped own border is
                                    // never used.
                                    lEdge = topBorders[i].AdjCellLeftBorder != null ? (IsCompoundBorderStyle(topBorders[i].AdjCellLeftBorder.BorderLineStyle) ? -(topBorders[i].AdjCellLeftBorder.RenderingLineWidth / 2) : topBorders[i].AdjCellLeftBorder.RenderingLineWidth / 2) : 0;
                                    lEdge = (i == 0 && layoutInfo.LeftBorder != null && !layoutInfo.SkipLeftBorder && layoutInfo.LeftBorder.RenderingLineWidth / 2 > lEdge) ? (IsCompoundBorderStyle(layoutInfo.LeftBorder.BorderLineStyle) ? -(layoutInfo.LeftBorder.RenderingLineWidth / 2) : layoutInfo.LeftBorder.RenderingLineWidth / 2) : lEdge;

                                    rEdge = topBorders[i].AdjCellRightBorder != null ? (IsCompoundBorderStyle(topBorders[i].AdjCellRightBorder.BorderLineStyle) ? -(topBorders[i].AdjCellRightBorder.RenderingLineWidth / 2) : topBorders[i].AdjCellRightBorder.RenderingLineWidth / 2) : 0;
                                    rEdge = (i == topBorders.Count - 1 && layoutInfo.RightBorder != null && !layoutInfo.SkipRightBorder && layoutInfo.RightBorder.RenderingLineWidth / 2 > rEdge) ? (IsCompoundBorderStyle(layoutInfo.RightBorder.BorderLineStyle) ? -(layoutInfo.RightBorder.RenderingLineWidth / 2) : layoutInfo.RightBorder.RenderingLineWidth / 2) : rEdge;
                                }
                                else if ((tableWidget.Widget as Table).TableFormat.Bidi)
                                {
                                    lEdge = topBorders[i].AdjCellRightBorder != null ? (IsCompoundBorderStyle(topBorders[i].AdjCellRightBorder.BorderLineStyle) ? -(topBorders[i].AdjCellRightBorder.RenderingLineWidth / 2) : topBorders[i].AdjCellRightBorder.RenderingLineWidth / 2) : 0;
                                    lEdge = (i == 0 && layoutInfo.RightBorder != null && !layoutInfo.SkipRightBorder && layoutInfo.RightBorder.RenderingLineWidth / 2 > lEdge) ? (IsCompoundBorderStyle(layoutInfo.RightBorder.BorderLineStyle) ? -(layoutInfo.RightBorder.RenderingLineWidth / 2) : layoutInfo.RightBorder.RenderingLineWidth / 2) : lEdge;

                                    rEdge = topBorders[i].AdjCellLeftBorder != null ? (IsCompoundBorderStyle(topBorders[i].AdjCellLeftBorder.BorderLineStyle) ? -(topBorders[i].AdjCellLeftBorder.RenderingLineWidth / 2) : topBorders[i].AdjCellLeftBorder.RenderingLineWidth / 2) : 0;
                                    rEdge = (i == topBorders.Count - 1 && layoutInfo.LeftBorder != null && !layoutInfo.SkipLeftBorder && layoutInfo.LeftBorder.RenderingLineWidth / 2 > rEdge) ? (IsCompoundBorderStyle(layoutInfo.LeftBorder.BorderLineStyle) ? -(layoutInfo.LeftBorder.RenderingLineWidth / 2) : layoutInfo.LeftBorder.RenderingLineWidth / 2) : rEdge;
                                }
                                #endregion
                                // Plain lines sit at Top plus half their own width, so the
                                // stroke's upper edge lines up with the cell top. Compound
                                // segments above are passed the bare Top with first and last flags
                                // instead.
                                PointF start = new PointF(widgetBounds1.Left - lEdge + width, widgetBounds1.Top + topBorders[i].RenderingLineWidth / 2);
                                PointF end = new PointF(widgetBounds1.Left + width + layoutInfo.UpdatedTopBorders[topBorders[i]] + rEdge, widgetBounds1.Top + topBorders[i].RenderingLineWidth / 2);
                                DrawCellBorderLine(topBorders[i], start, end);
                            }
                        }
                        // This runs for every segment, drawn or not, because it sets where the
                        // next one starts.
                        width += layoutInfo.UpdatedTopBorders[topBorders[i]];
                    }
                }
                else if (layoutInfo.TopBorder != null && layoutInfo.TopBorder.BorderLineStyle != (BorderStyle)255 && layoutInfo.TopBorder.BorderLineStyle != BorderStyle.None)
                {
                    if (IsCompoundBorderStyle(layoutInfo.TopBorder.BorderLineStyle))
                    {
                        #region
                        if (!(tableWidget.Widget as Table).TableFormat.Bidi)
                        {
                            // A compound top border reaches past both edges by half of each side
                            // border, whether or not that side is skipped.
                            DrawStyledBorderLine(layoutInfo, layoutInfo.TopBorder, new PointF(widgetBounds1.Left - (layoutInfo.LeftBorder != null ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Top), new PointF(widgetBounds1.Right + (layoutInfo.RightBorder != null ? layoutInfo.RightBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Top), true, true);
                        }
                        else if ((tableWidget.Widget as Table).TableFormat.Bidi)
                        {
                            DrawStyledBorderLine(layoutInfo, layoutInfo.TopBorder, new PointF(widgetBounds1.Left - (layoutInfo.RightBorder != null ? layoutInfo.RightBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Top), new PointF(widgetBounds1.Right + (layoutInfo.LeftBorder != null ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Top), true, true);
                        }
                        #endregion
                    }
                    else
                    {
                        #region
                        float lEdge = 0;
                        float rEdge = 0;
                        if (!(tableWidget.Widget as Table).TableFormat.Bidi)
                        {
                            // A plain top border extends only over side borders that are present
                            // and not skipped. Example: a left border of 2 moves the start 1 to
                            // the left.
                            lEdge = layoutInfo.LeftBorder != null && !layoutInfo.SkipLeftBorder ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : 0;
                            rEdge = layoutInfo.RightBorder != null && !layoutInfo.SkipRightBorder ? layoutInfo.RightBorder.RenderingLineWidth / 2 : 0;
                        }
                        else if ((tableWidget.Widget as Table).TableFormat.Bidi)
                        {
                            lEdge = layoutInfo.RightBorder != null && !layoutInfo.SkipRightBorder ? layoutInfo.RightBorder.RenderingLineWidth / 2 : 0;
                            rEdge = layoutInfo.LeftBorder != null && !layoutInfo.SkipLeftBorder ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : 0;
                        }
                        #endregion
                        PointF start = new PointF(widgetBounds1.Left - lEdge, widgetBounds1.Top + layoutInfo.TopBorder.RenderingLineWidth / 2);
                        PointF end = new PointF(widgetBounds1.Right + rEdge, widgetBounds1.Top + layoutInfo.TopBorder.RenderingLineWidth / 2);
                        DrawCellBorderLine(layoutInfo.TopBorder, start, end);
                    }
                }
            }

            // The bottom border is drawn only for the last row, or when there is cell spacing and
            // the cell does not continue a row merge. Otherwise the row below draws the top of the
            // shared edge.
            if (!layoutInfo.SkipBottomBorder)
            {
                if (rowLast || (cellSpacingDefined && !layoutInfo.IsRowMergeContinue))
                {
                    if (layoutInfo.BottomBorder != null)
                    {
                        if (IsCompoundBorderStyle(layoutInfo.BottomBorder.BorderLineStyle))
                        {
                            if (!(tableWidget.Widget as Table).TableFormat.Bidi)
                            {
                                // A compound bottom border starts half the near side border to the
                                // left and ends half the far side border short of Right. bidiTable
                                // is passed on to DrawBottomBorderLine.
                                DrawBottomBorderLine(layoutInfo, new PointF(widgetBounds1.Left - (layoutInfo.LeftBorder != null ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Bottom), new PointF(widgetBounds1.Right - (layoutInfo.RightBorder != null ? layoutInfo.RightBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Bottom), bidiTable);
                            }
                            else if ((tableWidget.Widget as Table).TableFormat.Bidi)
                            {
                                DrawBottomBorderLine(layoutInfo, new PointF(widgetBounds1.Left - (layoutInfo.RightBorder != null ? layoutInfo.RightBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Bottom), new PointF(widgetBounds1.Right - (layoutInfo.LeftBorder != null ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Bottom), bidiTable);
                            }
                        }
                        else if (!(tableWidget.Widget as Table).TableFormat.Bidi)
                        {
                            // A plain bottom border is drawn at Bottom + BottomPadding / 2. It
                            // reaches past Right by half the right border only when cellFirst is
                            // true or there is cell spacing.
                            DrawCellBorderLine(layoutInfo.BottomBorder, new PointF(widgetBounds1.Left - (layoutInfo.LeftBorder != null ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Bottom + layoutInfo.BottomPadding / 2), new PointF(widgetBounds1.Right + ((cellFirst || cellSpacingDefined) && layoutInfo.RightBorder != null ? layoutInfo.RightBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Bottom + layoutInfo.BottomPadding / 2));
                        }
                        else if ((tableWidget.Widget as Table).TableFormat.Bidi)
                        {
                            // The bidi variant swaps which side border sets each end.
                            DrawCellBorderLine(layoutInfo.BottomBorder, new PointF(widgetBounds1.Left - (layoutInfo.RightBorder != null ? layoutInfo.RightBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Bottom + layoutInfo.BottomPadding / 2), new PointF(widgetBounds1.Right + ((cellFirst || cellSpacingDefined) && layoutInfo.LeftBorder != null ? layoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), widgetBounds1.Bottom + layoutInfo.BottomPadding / 2));
                        }
                    }
                }
            }
            #endregion


            // Each diagonal is looked up on the cell, then the row, then the table, and the first
            // one with IsBorderDefined is used. If none is defined, the table-level border is
            // tested.
            Border border = cell.CellFormat.Borders.DiagonalDown;

            if (!border.IsBorderDefined)
                border = cell.OwnerRow.RowFormat.Borders.DiagonalDown;
            if (!border.IsBorderDefined)
                border = cell.OwnerRow.OwnerTable.TableFormat.Borders.DiagonalDown;

            // Draws when the border is defined with a style other than 255, or whenever its style
            // is not None. DiagonalDown runs from top-left to bottom-right.
            if ((border.IsBorderDefined && (int)border.BorderLineStyle != 255) || border.BorderLineStyle != BorderStyle.None)
                DrawBorderLine(border, new PointF(widgetBounds1.Left, widgetBounds1.Top), new PointF(widgetBounds1.Right, widgetBounds1.Bottom));

            // DiagonalUp is resolved the same way and runs from bottom-left to top-right.
            border = cell.CellFormat.Borders.DiagonalUp;

            if (!border.IsBorderDefined)
                border = cell.OwnerRow.RowFormat.Borders.DiagonalUp;
            if (!border.IsBorderDefined)
                border = cell.OwnerRow.OwnerTable.TableFormat.Borders.DiagonalUp;


            if ((border.IsBorderDefined && (int)border.BorderLineStyle != 255) || border.BorderLineStyle != BorderStyle.None)
                DrawBorderLine(border, new PointF(widgetBounds1.Left, widgetBounds1.Bottom), new PointF(widgetBounds1.Right, widgetBounds1.Top));
        }
        #endregion

        #region Chart Shape


        /// <summary>
        /// Renders the chart into an in-memory image at the shape's size and draws it scaled into
        /// the widget bounds. An empty stream draws nothing.
        /// </summary>
        internal void DrawChart(Chart chart, LayoutWidget widget)
        {
            RectangleF bounds = widget.Bounds;
            System.IO.MemoryStream chartImgStream = new System.IO.MemoryStream();

            // The size is set before SaveAsImage so the image is rendered at the shape's width and
            // height, not the chart's previous size.
            chart.MsChart.Width = Convert.ToDouble(chart.Width);
            chart.MsChart.Height = Convert.ToDouble(chart.Height);

            chart.MsChart.SaveAsImage(chartImgStream);
            if (chartImgStream.Length > 0)
            {
                // The stream is read through LoadPdfImage while it is still open, since it is
                // disposed only after drawing.
                ComponentPro.Pdf.Graphics.PdfImage image = LoadPdfImage(chartImgStream);
                get_PDFGraphics().DrawImage(image, bounds);
                get_PDFGraphics().RestoreGraphicsState();
            }
            chartImgStream.Dispose();
        }

        #endregion

        #region CheckBox

        /// <summary>
        /// Draws a checkbox as a square outline, with a cross when it is checked. The pen colour is
        /// the automatic text colour of the field's character format.
        /// </summary>
        internal void DrawCheckBox(CheckBox checkBox, LayoutWidget widget)
        {
            ComponentPro.Pdf.Graphics.PdfPen borderpen = new ComponentPro.Pdf.Graphics.PdfPen(new ComponentPro.Pdf.Graphics.PdfColor(GetAutomaticTextColor(checkBox.CharacterFormat)));
            borderpen.Width = 0.7F;
            RectangleF borderRect;

            RectangleF rect = widget.Bounds;
            // The outline is inset by the pen width on every side. Example: 10 by 10 bounds at the
            // origin give a 8.6 by 8.6 square at (0.7, 0.7).
            borderRect = new RectangleF(rect.X + borderpen.Width, widget.Bounds.Y + borderpen.Width, widget.Bounds.Width - 2 * borderpen.Width, widget.Bounds.Height - 2 * borderpen.Width);
            get_PDFGraphics().DrawRectangle(borderpen, borderRect.X, borderRect.Y, borderRect.Width, borderRect.Height);

            // Both diagonals of the inset square form the check mark, so the cross stays inside
            // the outline.
            if (checkBox.Checked)
            {
                PointF p1 = new PointF(borderRect.X, borderRect.Y);
                PointF p2 = new PointF(borderRect.Right, borderRect.Bottom);
                get_PDFGraphics().DrawLine(borderpen, p1, p2);

                p1 = new PointF(borderRect.Right, borderRect.Top);
                p2 = new PointF(borderRect.Left, borderRect.Bottom);
                get_PDFGraphics().DrawLine(borderpen, p1, p2);

            }
        }

        #endregion

        #region Issue Fixes

        /// <summary>
        /// Draws a text run. With zero character spacing it may split the run between two fonts.
        /// With any spacing it draws the run as a whole through the spaced or small-caps routines.
        /// </summary>
        private void DrawCharacterText(string text, CharacterFormat charFormat, System.Drawing.Font textFont, System.Drawing.Brush textBrush, RectangleF bounds, StringFormat stringFormat)
        {
            if (charFormat.CharacterSpacing == 0)
            {
                // txtBeforeDefault gathers characters for which ContainsEastAsianChars is false,
                // and txtDefault gathers those for which it is true. null means the buffer is
                // empty.
                char[] chARR = text.ToCharArray();
                string txtBeforeDefault = null;
                string txtDefault = null;
                System.Drawing.Font defaultFont = textFont;
                

                // For the three listed font names, East Asian characters use a Unicode font of the
                // same size and style. Any other font name is kept.
                if (defaultFont.Name == "Arial" || defaultFont.Name == "Times New Roman" || defaultFont.Name == "Trebuchet MS")
                    defaultFont = new System.Drawing.Font("Arial Unicode MS", defaultFont.Size, defaultFont.Style);
                

                // Non-East-Asian segments use the font from CreateNonFarEastFont. It is created
                // before the heights are taken, so both offsets compare the fonts that are
                // actually drawn.
                textFont = CreateNonFarEastFont(textFont, charFormat);

                // The two heights align the baselines. Example: text font 12 and Unicode font 14
                // give diffBaseLineY 2, which moves the other-script segments down, and
                // PDFFontDescent 0. Heights 14 and 12 give PDFFontDescent 2, which moves the East
                // Asian segments up.
                float PDFFontAscent = GetFontHeight(textFont);
                float UnicodeFontAsc = GetFontHeight(defaultFont);
                float diffBaseLineY = 0;
                

                float PDFFontDescent = 0;

                // The run is split only when the fonts differ and it has East Asian characters. In
                // every other case the whole run is drawn at once at the end.
                bool fontChanged = (textFont.Name != defaultFont.Name) && ContainsEastAsianChars(text);

                if (fontChanged)
                {
                    #region

                    if (UnicodeFontAsc > PDFFontAscent)
                    {
                        diffBaseLineY = UnicodeFontAsc - PDFFontAscent;
                    }

                    if (PDFFontAscent > UnicodeFontAsc)
                    {
                        PDFFontDescent = PDFFontAscent - UnicodeFontAsc;
                    }
                    

                    // When the character kind changes, the pending buffer of the other kind is
                    // drawn and X moves by its measured width. Example: letters L L E L (E = East
                    // Asian) draw "LL" when E arrives, then "E" when the last L arrives. The final
                    // "L" is drawn after the loop.
                    for (int i = 0; i < chARR.Length; i++)
                    {
                        if (!ContainsEastAsianChars(chARR[i].ToString()))
                        {
                            // Concatenating a char to a null string yields a one-character string,
                            // so the first character starts the buffer.
                            txtBeforeDefault += chARR[i];

                            if (txtDefault != null)
                            {
                                // The width is measured with the Unicode font before drawing, so
                                // the next segment starts where this one ends.
                                SizeF size = MeasureText(txtDefault, defaultFont, stringFormat, charFormat, false, true);

                                float PDFStringWidth = size.Width;

                                

                                if (charFormat != null && charFormat.SmallCaps)
                                {
                                    DrawSmallCapsText(text, charFormat, new RectangleF(new PointF(bounds.X, bounds.Y - PDFFontDescent), bounds.Size), textFont, stringFormat, textBrush, false);
                                }
                                else
                                {
                                    // Sub- and superscript segments use the Unicode font's name
                                    // and style at the size from GetFontScale.
                                    System.Drawing.Font font = ((charFormat != null) && (charFormat.SubSuperScript != SubSuperScript.None)) ? ((new System.Drawing.Font(defaultFont.Name, GetFontScale(defaultFont), defaultFont.Style))) : (defaultFont);
                                    ComponentPro.Pdf.Graphics.PdfFont Font = new ComponentPro.Pdf.Graphics.PdfTrueTypeFont(font, true);
                                    ComponentPro.Pdf.Graphics.PdfBrush brush = new ComponentPro.Pdf.Graphics.PdfSolidBrush((ComponentPro.Pdf.Graphics.PdfColor)GetAutomaticTextColor(charFormat));
                                    ComponentPro.Pdf.Graphics.PdfStringFormat format = get_PDFGraphics().ConvertStringFormat(stringFormat);
                                    // The East Asian segment is drawn raised by PDFFontDescent,
                                    // which is 0 unless the text font is the taller one.
                                    DrawPdfString(txtDefault, Font, brush, bounds.X, bounds.Y - PDFFontDescent, format);
                                }

                                bounds.X += PDFStringWidth;
                                txtDefault = null;
                            }

                        }
                        else
                        {
                            txtDefault += chARR[i];

                            if (txtBeforeDefault != null)
                            {
                                // Other-script segments are measured in the text font and drawn
                                // lowered by diffBaseLineY.
                                float UnicodeStringWidth = MeasureText(txtBeforeDefault, textFont, stringFormat, charFormat, false, true).Width;
                                DrawMixedScriptText(txtBeforeDefault, charFormat, textFont, textBrush, new RectangleF(bounds.X, bounds.Y + diffBaseLineY, bounds.Width, bounds.Height), stringFormat);
                                bounds.X += UnicodeStringWidth;
                                txtBeforeDefault = null;
                            }

                        }
                    }

                    // Each switch flushes the other buffer, so at most one is non-empty after the
                    // loop. It is drawn here and the method returns.
                    if (txtDefault != null)
                    {
                        #region Draw
                        if (charFormat != null && charFormat.SmallCaps)
                        {
                            DrawSmallCapsText(text, charFormat, new RectangleF(new PointF(bounds.X, bounds.Y - PDFFontDescent), bounds.Size), textFont, stringFormat, textBrush, false);
                        }
                        else
                        {
                            System.Drawing.Font font = ((charFormat != null) && (charFormat.SubSuperScript != SubSuperScript.None)) ? ((new System.Drawing.Font(defaultFont.Name, GetFontScale(defaultFont), defaultFont.Style))) : (defaultFont);
                            ComponentPro.Pdf.Graphics.PdfFont Font = new ComponentPro.Pdf.Graphics.PdfTrueTypeFont(font, true);
                            ComponentPro.Pdf.Graphics.PdfBrush brush = new ComponentPro.Pdf.Graphics.PdfSolidBrush((ComponentPro.Pdf.Graphics.PdfColor)GetAutomaticTextColor(charFormat));
                            ComponentPro.Pdf.Graphics.PdfStringFormat format = get_PDFGraphics().ConvertStringFormat(stringFormat);
                            DrawPdfString(txtDefault, Font, brush, bounds.X, bounds.Y - PDFFontDescent, format);
                        }
                        #endregion
                        return;
                    }

                    if (txtBeforeDefault != null)
                    {
                        #region Draw
                        DrawMixedScriptText(txtBeforeDefault, charFormat, textFont, textBrush, new RectangleF(bounds.X, bounds.Y + diffBaseLineY, bounds.Width, bounds.Height), stringFormat);
                        #endregion
                        return;
                    }
                    #endregion
                }
                else
                {
                    #region Draw
                    DrawMixedScriptText(text, charFormat, textFont, textBrush, bounds, stringFormat);
                    #endregion
                }

            }
            else
            {
                #region Character Spacing
                // With non-zero spacing, small caps go to DrawSmallCapsText with true. Any other
                // run goes to DrawSpacedText, using the scaled font for sub- and superscript.
                if (charFormat != null && charFormat.SmallCaps)
                {
                    DrawSmallCapsText(text, charFormat, bounds, textFont, stringFormat, textBrush, true);
                }
                else
                {
                    System.Drawing.Font font = ((charFormat != null) && (charFormat.SubSuperScript != SubSuperScript.None)) ? ((new System.Drawing.Font(textFont.Name, GetFontScale(textFont), textFont.Style))) : (textFont);
                    DrawSpacedText(font, textBrush, bounds, text, stringFormat, charFormat);
                }
                #endregion
            }


        }

        #endregion

        #region Line With Headend

        /// <summary>
        /// Adds the end of a polyline and its arrowhead to the shared path. The line runs from
        /// lastPoint, or from points[1] when lastPoint is at the origin, to the arrowhead's first
        /// point. A lastPoint of exactly (0, 0) counts as unset. drawn is set to true.
        /// </summary>
        private void DrawPolylineEnd(ComponentPro.Word.Shape shape, ComponentPro.Pdf.Graphics.PdfPen pen, System.Drawing.RectangleF bounds, System.Drawing.PointF[] points, ref System.Drawing.PointF lastPoint, ref bool drawn, ref ComponentPro.Pdf.Graphics.PdfPath path)
        {
            // BuildArrowheadPoints is called with its final flag true here and false in
            // DrawPolylineStart. ary[0] is where the line meets the head.
            System.Drawing.PointF[] ary = BuildArrowheadPoints(shape, pen, bounds, points, false, true);
            path.StartFigure();
            if (lastPoint.X == 0 && lastPoint.Y == 0)
                path.AddLine(points[1].X, points[1].Y, ary[0].X, ary[0].Y);
            else
                path.AddLine(lastPoint.X, lastPoint.Y, ary[0].X, ary[0].Y);

            // Closing the figure keeps the line separate from the arrowhead that FillArrowHead
            // adds next.
            path.CloseFigure();
            FillArrowHead(ary, ref path, pen);
            drawn = true;

        }

        /// <summary>
        /// Adds the start arrowhead to the shared path. For styles other than Open and Triangle, a
        /// line from points[0] to the head is added and closed now. For Open and Triangle, the
        /// head's first point is stored in lastPoint instead, which DrawPolylineEnd uses as its
        /// start if it is called afterwards.
        /// </summary>
        private void DrawPolylineStart(ComponentPro.Word.Shape shape, ComponentPro.Pdf.Graphics.PdfPen pen, System.Drawing.RectangleF bounds, System.Drawing.PointF[] points, ref System.Drawing.PointF lastPoint, ref bool drawn, ref ComponentPro.Pdf.Graphics.PdfPath path)
        {
            System.Drawing.PointF[] ary = BuildArrowheadPoints(shape, pen, bounds, points, false, false);

            if (shape.LineFormat.BeginArrowheadStyle != ArrowheadStyle.Open && shape.LineFormat.BeginArrowheadStyle != ArrowheadStyle.Triangle)
            {
                path.AddLine(points[0].X, points[0].Y, ary[0].X, ary[0].Y);
                
                path.CloseFigure();
            }
            else
            {
                lastPoint = ary[0];
            }

            // Both branches fill the head and set drawn, so the caller sees that the start was
            // handled.
            FillArrowHead(ary, ref path, pen);
            drawn = true;

        }
        #endregion
    }
