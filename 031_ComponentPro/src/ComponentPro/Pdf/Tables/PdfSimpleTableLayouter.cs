/*
 * Lays out the string rows of a PdfSimpleTable, over one or more pages or on a single graphics
 * surface. LayoutInternal checks the selected column range, sizes the columns once and then runs
 * one LayoutOnPage pass per page until the rows run out, a handler cancels, or one-page layout
 * ends it. Each pass draws the header and data rows through DrawRow, which measures with
 * MeasureRow and paints with DrawCell. Text that doesn't fit stays in m_remainderCells and
 * continues on the next page. Page, row and cell events let handlers move bounds, skip, restyle,
 * span columns or cancel.
 */
using System;
using System.Drawing;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Tables
{
    #region PdfSimpleTableLayouter

    /// <summary>
    /// The layout state lives in instance fields, and LayoutInternal resets most of them at its
    /// start, so each layout run overwrites the previous one.
    /// </summary>
    internal class PdfSimpleTableLayouter : ElementLayouter
    {
        #region Fields & Properties

        /// <summary>
        /// Leftover text of the row that overflowed, one entry per selected column. While it is
        /// non-null, GetNextRow returns it instead of fetching a fresh row, and MeasureRow skips
        /// font text conversion for it.
        /// </summary>
        private string[] m_remainderCells;
        /// <summary>
        /// Per-cell results of the most recently measured row, passed on in the final
        /// PdfSimpleTableLayoutResult.
        /// </summary>
        private PdfStringLayoutResult[] m_lastLayoutResults;
        /// <summary>
        /// Widths of the selected columns only, so index 0 belongs to table column m_startColumn.
        /// </summary>
        private float[] m_columnWidths;
        /// <summary>
        /// A null page means drawing goes straight to m_graphics, and page-bottom checks are
        /// skipped.
        /// </summary>
        private PdfPage m_currentPage;
        private SizeF m_currentPageSize;
        private PdfGraphics m_graphics;
        private RectangleF m_currentBounds;
        private float m_cellSpacing;
        /// <summary>
        /// Column span map supplied per row by the BeforeRowLayout handler. After ApplySpanMap, a
        /// value above 1 is the number of columns a cell spans and -1 marks a column that is
        /// covered by such a cell.
        /// </summary>
        private int[] m_spanMap;
        /// <summary>
        /// Row that has already been pushed to a new page once under FitElement breaking. It starts
        /// at -2, which never equals a header (-1) or data (0 or more) row index, so the first
        /// overflow always defers the row. A second attempt on that same row is then laid out with
        /// a remainder instead of being deferred again.
        /// </summary>
        private int m_fitElementRowIndex;
        /// <summary>
        /// Inclusive range of table columns to draw.
        /// </summary>
        private int m_startColumn;
        private int m_endColumn;
        private int m_lastLaidOutRow = -1;

        /// <summary>
        /// The element given to the constructor, cast back to the table type.
        /// </summary>
        public PdfSimpleTable Table
        {
            get { return Element as PdfSimpleTable; }
        }

        #endregion

        #region Construction

        internal PdfSimpleTableLayouter(PdfSimpleTable table)
            : base(table) { }

        #endregion

        #region Methods

        /// <summary>
        /// An empty size leaves a width of zero, which LayoutInternal widens to the right page
        /// edge.
        /// </summary>
        public void Layout(PdfGraphics graphics, PointF location)
        {
            var bounds = new RectangleF(location, SizeF.Empty);
            Layout(graphics, bounds);
        }

        public void Layout(PdfGraphics graphics, RectangleF bounds)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            // A negative client height moves the top edge of the bounds by that amount before
            // layout.
            if (graphics.ClientSize.Height < 0)
            {
                bounds.Y = bounds.Y + graphics.ClientSize.Height;
            }

            // No page and no format are set here, so settings stay null and layout ends after the
            // first pass.
            var layoutInfo = new PdfLayoutInfo {Bounds = bounds};
            m_graphics = graphics;
            LayoutInternal(layoutInfo);
        }

        /// <summary>
        /// Drives the page loop and returns the result built from the final page pass.
        /// </summary>
        protected override PdfLayoutResult LayoutInternal(PdfLayoutInfo layoutInfo)
        {
            if (layoutInfo == null)
            {
                throw new ArgumentNullException("param");
            }

            // Settings are null only when no format was given. Any other format is wrapped into
            // simple-table settings.
            var settings = GetLayoutSettings(layoutInfo.Format);
            if (settings != null)
            {
                m_startColumn = settings.StartColumnIndex;
                m_endColumn = settings.EndColumnIndex;
            }

            // An end index of zero is read as "through the last column". For example, with 5
            // columns it becomes 4.
            if (m_endColumn == 0)
            {
                m_endColumn = Table.Columns.Count - 1;
            }

            if (m_endColumn < m_startColumn)
            {
                throw new PdfSimpleTableException("End column index is less than start column index.");
            }

            var columnCount = Table.Columns.Count;
            if (m_startColumn < 0 || m_startColumn >= columnCount || m_endColumn >= columnCount || m_endColumn - m_startColumn > columnCount)
            {
                throw new PdfSimpleTableException("The selected columns are out of the existing range.");
            }

            // Per-layout state is reset here, so an earlier run's leftover text or FitElement
            // marker is not carried over.
            m_fitElementRowIndex = -2;
            m_remainderCells = null;
            m_lastLayoutResults = null;
            m_currentPage = layoutInfo.Page;
            m_currentPageSize = m_currentPage != null ? m_currentPage.GetClientSize() : m_graphics.ClientSize;
            m_currentBounds = layoutInfo.Bounds;

            PdfSimpleTableLayoutResult result = null;
            PageLayoutResult pageResult = null;
            if (settings != null && layoutInfo.Format.UsePaginateBounds)
            {
                m_currentBounds = GetPaginateBounds(layoutInfo);
            }

            // A missing width stretches the table to the right edge of the client area. For
            // example, a page width of 595 and an X of 50 give 545. A start X past that edge
            // throws.
            if (m_currentBounds.Width <= 0)
            {
                var width = m_currentPageSize.Width - m_currentBounds.X;
                if (width < 0)
                {
                    throw new PdfSimpleTableException("Can't draw table outside of the page.");
                }
                m_currentBounds.Width = width;
            }

            layoutInfo.Bounds = m_currentBounds;

            var style = Table.Style;
            m_cellSpacing = style.CellSpacing;

            // When header rows come from the data rows, data drawing starts after them. For
            // example, HeaderRowCount 2 starts data at row 2.
            var startRowIndex = style.HeaderSource == PdfHeaderSource.Rows ? style.HeaderRowCount : 0;
            // Column widths are computed once from the first bounds and are reused unchanged on
            // every later page.
            m_columnWidths = GetColumnWidths(layoutInfo.Bounds);

            var isFirstPage = true;
            while (true)
            {
                // A handler may replace the bounds and the start row, or cancel this page
                // entirely.
                var cancel = RaiseBeforePageLayout(m_currentPage, ref m_currentBounds, ref startRowIndex);
                SimpleTableAfterPageLayoutEventArgs afterArgs = null;

                if (!cancel)
                {
                    pageResult = LayoutOnPage(startRowIndex, layoutInfo, isFirstPage);
                    afterArgs = RaiseAfterPageLayout(pageResult);
                    cancel = afterArgs != null && afterArgs.Cancel;
                }

                // Cancel short-circuits the check, so pageResult is only null when the first page
                // is cancelled. GetLayoutResult accepts null.
                if (cancel || pageResult.Finished)
                {
                    result = GetLayoutResult(pageResult);
                    break;
                }

                // Prepares the next pass: a new page and its size, and no header unless
                // RepeatHeader is set.
                m_currentPage = GetNextPage(m_currentPage);
                m_currentPageSize = m_currentPage != null ? m_currentPage.GetClientSize() : m_graphics.ClientSize;
                isFirstPage = false;
                // LastRowIndex is either the first row not yet drawn or the row whose leftover
                // text continues.
                startRowIndex = pageResult.LastRowIndex;

                m_currentBounds = GetPaginateBounds(layoutInfo);
                // With no paginate height set, later pages start at the top edge.
                if (m_currentBounds.Height == 0)
                {
                    m_currentBounds.Y = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null format. Other format types are wrapped so that column settings
        /// fall back to their defaults.
        /// </summary>
        private PdfSimpleTableLayoutSettings GetLayoutSettings(PdfLayoutSettings format)
        {
            var settings = format as PdfSimpleTableLayoutSettings;
            if (format != null && settings == null)
            {
                settings = new PdfSimpleTableLayoutSettings(format) {};
            }
            return settings;
        }

        /// <summary>
        /// A null page result yields empty bounds, row 0 and the current page.
        /// </summary>
        private PdfSimpleTableLayoutResult GetLayoutResult(PageLayoutResult pageResult)
        {
            var page = pageResult != null ? pageResult.Page : m_currentPage;
            var bounds = pageResult != null ? pageResult.Bounds : RectangleF.Empty;
            var lastRowIndex = pageResult != null ? pageResult.LastRowIndex : 0;
            var result = new PdfSimpleTableLayoutResult(page, bounds, lastRowIndex, m_lastLayoutResults);
            return result;
        }

        /// <summary>
        /// Draws the header (if any) and then consecutive rows into the current bounds. It stops
        /// when rows run out, a row overflows or is cancelled, or nothing fits, and then draws the
        /// outer table border around the used area.
        /// </summary>
        private PageLayoutResult LayoutOnPage(int startRowIndex, PdfLayoutInfo layoutInfo, bool isFirstPage)
        {
            var rowIndex = startRowIndex;
            var bounds = m_currentBounds;
            // A zero height on a real page means "down to the page bottom". Without a page, the
            // height stays zero.
            if (bounds.Height == 0 && m_currentPage != null)
            {
                bounds.Height = m_currentPageSize.Height - bounds.Y;
            }
            var startBounds = bounds;

            var style = Table.Style;
            var borderPen = style.BorderPen;
            if (borderPen != null)
            {
                bounds = ShrinkByBorder(bounds, borderPen, style.BorderOverlapStyle);
            }
            // One spacing is reserved at the right and at the bottom. Each row adds one above
            // itself and each cell adds one on its left, so 3 columns use 4 horizontal gaps,
            // matching GetColumnWidths.
            bounds.Height -= m_cellSpacing;
            bounds.Width -= m_cellSpacing;

            float rowHeight = 0;
            var pageResult = new PageLayoutResult {};
            var noSpace = false;
            var drawHeader = style.ShowHeader && (isFirstPage || style.RepeatHeader);
            var headerFromColumns = style.HeaderSource != PdfHeaderSource.Rows;
            var headerRowCount = style.HeaderRowCount;

            // A row-sourced header is drawn from table rows 0 onward. If there are no header rows,
            // no header is drawn.
            if (drawHeader && !headerFromColumns)
            {
                if (headerRowCount > 0)
                {
                    rowIndex = 0;
                }
                else
                {
                    drawHeader = false;
                }
            }

            // The data row's leftover text is set aside so that the header rows start clean, and
            // it is restored once the header is done.
            var savedRemainder = m_remainderCells;
            if (drawHeader)
            {
                m_remainderCells = null;
            }

            var graphics = m_currentPage != null ? m_currentPage.Graphics : m_graphics;
            while (true)
            {
                string[] row = null;
                // A column header is drawn with row index -1. If the table has no header row, the
                // loop restarts with data rows.
                if (drawHeader && headerFromColumns != false)
                {
                    rowIndex = -1;
                    row = Table.GetHeaderRow();
                    if (row == null)
                    {
                        drawHeader = false;
                        rowIndex = startRowIndex;
                        m_remainderCells = savedRemainder;
                        continue;
                    }

                    row = CropRow(row);
                }
                else
                {
                    // Returns null once the table has no more rows, which marks the page pass as
                    // finished.
                    row = GetNextRow(rowIndex, layoutInfo);
                }

                var stop = row == null;
                if (row != null)
                {
                    // Adds the spacing above each row before drawing it.
                    bounds.Y += m_cellSpacing;
                    bounds.Height -= m_cellSpacing;
                    // DrawRow advances rowIndex only when the row finished completely. It returns
                    // true when text is left over, which ends this page.
                    var hasRemainder = DrawRow(layoutInfo, ref rowIndex, row, bounds, out rowHeight, drawHeader, out stop);
                    bounds.Y += rowHeight;
                    bounds.Height -= rowHeight;
                    stop |= hasRemainder;

                    // A zero-height row that was the first on the page, or that is a header row,
                    // means nothing fits even on a fresh area. The exception after the loop
                    // reports this.
                    noSpace |= rowHeight <= 0f && (startRowIndex == rowIndex || drawHeader);
                    stop |= noSpace;
                }
                else
                {
                    pageResult.Finished = true;
                }

                if (stop)
                {
                    // Adds the spacing below the last drawn row, but only if that row took space.
                    if (rowHeight > 0)
                    {
                        bounds.Y += m_cellSpacing;
                    }

                    if (borderPen != null)
                    {
                        bounds.Y += borderPen.Width;
                    }

                    pageResult.Page = m_currentPage;
                    pageResult.FirstRowIndex = startRowIndex;
                    pageResult.LastRowIndex = rowIndex;

                    pageResult.Bounds = startBounds;
                    // The reported height runs from the start of the bounds to the bottom of the
                    // last row, plus spacing and the border pen.
                    pageResult.Bounds.Height = bounds.Y - startBounds.Y;
                    // The outer border is drawn only when the used area ends above the page
                    // bottom.
                    if (borderPen != null && pageResult.Bounds.Bottom < m_currentPageSize.Height)
                    {
                        var borderBounds = pageResult.Bounds;
                        if (style.BorderOverlapStyle == PdfBorderOverlapStyle.Overlap)
                        {
                            // In Overlap mode, the height is reduced by half a pen, and the later
                            // half-pen inset keeps the stroke inside the used area. For example,
                            // with pen 2 the border ends up 1 in on each side and 2 shorter twice
                            // over at the bottom.
                            borderBounds.Height -= borderPen.Width/2;
                        }
                        borderBounds = ShrinkByBorder(borderBounds, borderPen, PdfBorderOverlapStyle.Overlap);
                        // The pen color's alpha (0 to 255) is turned into a 0 to 1 transparency
                        // for the border stroke.
                        var alpha = borderPen.Color.A/255.0f;
                        graphics.Save();
                        graphics.SetTransparency(alpha);
                        graphics.DrawRectangle(borderPen, borderBounds);
                        graphics.Restore();
                    }
                    break;
                }

                // Row-sourced header rows continue until rowIndex reaches HeaderRowCount. After
                // that, data resumes at startRowIndex with its saved leftover text.
                if (drawHeader)
                {
                    if (!headerFromColumns)
                    {
                        if (rowIndex < headerRowCount)
                        {
                            continue;
                        }
                    }

                    drawHeader = false;
                    rowIndex = startRowIndex;
                    m_remainderCells = savedRemainder;
                }
            }

            // Without a format, or with OnePage layout, the pass counts as finished even when rows
            // remain.
            var onePage = layoutInfo.Format != null ? layoutInfo.Format.Layout == PdfLayoutType.OnePage : true;
            pageResult.Finished |= onePage;

            // A page that could not fit its first row, or a header row that overflowed, throws
            // after its border has been drawn.
            if (noSpace || m_remainderCells != null && drawHeader != false)
            {
                throw new PdfSimpleTableException("Can't draw table, because there is not enough space for it.");
            }

            return pageResult;
        }

        /// <summary>
        /// Copies the selected columns out of a full row. For example, start 1 and end 3 copy
        /// row[1], row[2] and row[3] into a 3-element array. When both indexes are zero, the row is
        /// returned as is.
        /// </summary>
        private string[] CropRow(string[] row)
        {
            var cropped = row;
            if (row != null)
            {
                if (m_endColumn != 0 || m_startColumn != 0)
                {
                    var count = (m_endColumn - m_startColumn) + 1;
                    cropped = new string[count];
                    Array.Copy(row, m_startColumn, cropped, 0, count);
                }
            }
            return cropped;
        }

        /// <summary>
        /// Insets bounds so that a pen of this width fits. Overlap insets by half the pen on each
        /// side and Inside by the full pen. For example, pen 2 gives X+1 and Width-2 in Overlap
        /// mode, and X+2 and Width-4 in Inside mode. Any other style throws, but only when a pen is
        /// given.
        /// </summary>
        private static RectangleF ShrinkByBorder(RectangleF bounds, PdfPen pen, PdfBorderOverlapStyle overlapStyle)
        {
            if (pen != null)
            {
                var width = pen.Width;
                if (overlapStyle == PdfBorderOverlapStyle.Overlap)
                {
                    var half = width/2.0f;
                    bounds.X += half;
                    bounds.Y += half;
                    bounds.Width -= width;
                    bounds.Height -= width;
                }
                else if (overlapStyle == PdfBorderOverlapStyle.Inside)
                {
                    var twice = width*2.0f;
                    bounds.X += width;
                    bounds.Y += width;
                    bounds.Width -= twice;
                    bounds.Height -= twice;
                }
                else
                {
                    throw new ArgumentException("Unsupported overlap style.");
                }
            }

            return bounds;
        }

        /// <summary>
        /// Measures one row, then draws each cell and writes each cell's leftover text back into
        /// row. It returns true when any cell still has text. cancel reports the row handlers'
        /// choice.
        /// </summary>
        private bool DrawRow(
                       PdfLayoutInfo layoutInfo
                       , ref int rowIndex
                       , string[] row
                       , RectangleF rowBounds
                       , out float rowHeight
                       , bool isHeader
                       , out bool cancel
        )
        {
            var columnCount = m_columnWidths.Length;
            var results = (PdfStringLayoutResult[])null;

            bool isHeaderStyle;
            var cellStyle = GetCellStyle(rowIndex, isHeader, out isHeaderStyle);
            var rowArgs = RaiseBeforeRowLayout(rowIndex, cellStyle);

            var skipRow = false;
            m_spanMap = null;
            rowHeight = 0;

            if (rowArgs != null)
            {
                cancel = rowArgs.Cancel;
                skipRow = rowArgs.Skip;
                // A handler can replace the style, skip the row, set a span map or force a minimal
                // height. MinimalHeight becomes the floor for the row height.
                m_spanMap = rowArgs.ColumnSpanMap;
                cellStyle = rowArgs.CellStyle;
                ApplySpanMap();
                rowHeight = Math.Max(rowArgs.MinimalHeight, rowHeight);
            }
            else
            {
                cancel = false;
            }

            if (!cancel)
            {
                // MeasureRow returns 0 when FitElement defers the row or when no vertical space
                // remains.
                rowHeight = Math.Max(
                                 MeasureRow(
                                       layoutInfo, rowIndex, row, rowBounds, out results, cellStyle
                                 ), rowHeight
                );
                m_lastLayoutResults = results;
            }

            // Nothing is drawn here and rowIndex is not advanced. Layout stops if text remains
            // (null results count as remaining) or if the row starts at or below the page bottom.
            if (rowHeight <= 0 || cancel)
            {
                var stop = HasRemainder(results);
                stop |= m_currentPageSize.Height - rowBounds.Y <= 0;
                return stop;
            }

            rowBounds.Height = rowHeight;
            var bottom = rowBounds.Y + rowBounds.Height;
            // If the row would cross the page bottom, it is not drawn. The same row index is
            // retried on the next page.
            if (bottom > m_currentPageSize.Height && m_currentPage != null)
            {
                return true;
            }

            var hasRemainder = false;
            var cellBounds = rowBounds;
            var graphics = m_currentPage != null ? m_currentPage.Graphics : m_graphics;

            var skippedCells = 0;
            if (!skipRow)
            {
                int columnIndex;
                for (columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    // A spanning cell gets the widths of the columns it covers plus the spacing
                    // between them, and those columns get marked -1.
                    cellBounds.Width = GetColumnWidth(columnIndex);

                    // Covered columns get no spacing, no cell events and no X advance, because the
                    // spanning cell's width already includes them.
                    var spanned = m_spanMap != null && m_spanMap[columnIndex] < 0;
                    var text = row[columnIndex];
                    var skipCell = false;

                    if (!spanned)
                    {
                        cellBounds.X += m_cellSpacing;
                        var cellArgs = RaiseBeforeCellLayout(graphics, rowIndex, columnIndex, cellBounds, text);
                        if (cellArgs != null)
                        {
                            skipCell = cellArgs.Skip;
                        }

                        if (skipCell)
                        {
                            skippedCells++;
                        }
                    }

                    // Results come from MeasureRow, so covered columns hold empty results.
                    var result = results[columnIndex];
                    if (!skipRow && !skipCell && !result.IsEmpty)
                    {
                        var ignoreColumnFormat = false;
                        if (rowArgs != null)
                        {
                            ignoreColumnFormat = rowArgs.IgnoreColumnFormat;
                        }

                        // A header drawn with the header style uses the style's string format
                        // instead of the per-column formats.
                        if (isHeader)
                        {
                            if (isHeaderStyle)
                            {
                                ignoreColumnFormat = true;
                            }
                        }
                        result = DrawCell(result, cellBounds, rowIndex, columnIndex, cellStyle, ignoreColumnFormat);
                    }

                    if (!spanned)
                    {
                        RaiseAfterCellLayout(graphics, rowIndex, columnIndex, cellBounds, text);
                    }

                    var remainder = result.Remainder;
                    if (remainder != null && remainder != string.Empty)
                    {
                        hasRemainder = true;
                    }

                    // Writing leftover text back into row, and keeping row as m_remainderCells,
                    // makes the next page continue each cell from where it stopped.
                    row[columnIndex] = remainder;
                    if (!spanned)
                    {
                        cellBounds.X += cellBounds.Width;
                    }
                }
            }
            else
            {
                rowHeight = 0;
            }

            // When every cell was skipped, the row takes no vertical space.
            if (skippedCells == columnCount)
            {
                rowHeight = 0;
            }

            // The row index moves on only once all of the row's text has been drawn.
            if (!hasRemainder)
            {
                m_remainderCells = null;
                rowIndex++;
            }
            else
            {
                m_remainderCells = row;
            }

            // The after-row handler can cancel further rows. Its choice replaces the earlier
            // cancel value.
            cancel = RaiseAfterRowLayout(rowIndex, !hasRemainder, rowBounds);

            return hasRemainder;
        }

        /// <summary>
        /// Expands span counts into covered markers. For example, [2,1,3,1,1] becomes
        /// [2,-1,3,-1,-1]. Entries covered by a span are overwritten whatever they held. Any other
        /// negative entry throws, and 0 or 1 means a single column.
        /// </summary>
        private void ApplySpanMap()
        {
            if (m_spanMap != null)
            {
                var length = m_spanMap.Length;
                int index;
                for (index = 0; index < length; index++)
                {
                    var span = m_spanMap[index];
                    if (span > 1)
                    {
                        var end = span + index;
                        index++;
                        while (index < end && index < length)
                        {
                            m_spanMap[index] = -1;
                            index++;
                        }
                        index--;
                    }
                    else if (span < 0)
                    {
                        throw new PdfSimpleTableException("Invalid span map.");
                    }
                }
            }
        }

        /// <summary>
        /// Null results, as left by a cancelled row, count as remaining text so that layout stops.
        /// </summary>
        private bool HasRemainder(PdfStringLayoutResult[] results)
        {
            var hasRemainder = false;
            if (results != null)
            {
                foreach (var result in results)
                {
                    if (result.Remainder != null && result.Remainder != string.Empty)
                    {
                        hasRemainder = true;
                        break;
                    }
                }
            }
            else
            {
                hasRemainder = true;
            }
            return hasRemainder;
        }

        /// <summary>
        /// Measures each cell's text in the cell's inner area (column width minus border and
        /// padding). It returns the tallest cell height plus padding and border, and outputs
        /// per-cell layout results.
        /// </summary>
        private float MeasureRow(
                      PdfLayoutInfo layoutInfo
                      , int rowIndex
                      , string[] row
                      , RectangleF rowBounds
                      , out PdfStringLayoutResult[] results
                      , PdfCellStyle cellStyle
        )
        {
            var height = 0f;
            var count = row.Length;
            // On a page, the available height is limited by both the page bottom and the remaining
            // bounds. Without a page, it stays 0.
            if (m_currentPage != null)
            {
                height = Math.Min(m_currentPageSize.Height - rowBounds.Y, rowBounds.Height);
            }

            var cellSize = new SizeF(m_columnWidths[0], height);
            var borderWidth = cellStyle.BorderPen.Width;
            var padding = Table.Style.CellPadding;
            var overlap = Table.Style.BorderOverlapStyle == PdfBorderOverlapStyle.Overlap;

            height = 0;
            // Overlap borders take one pen width in total (half per side), and other styles take
            // two. For example, 100 available with pen 1 in Overlap mode and padding 3 leaves 99
            // and then 93.
            cellSize.Height = Shrink(cellSize.Height, borderWidth, overlap);
            if (padding > 0)
            {
                cellSize.Height = Shrink(cellSize.Height, padding, false);
            }

            results = new PdfStringLayoutResult[count];
            var columns = Table.Columns;
            int columnIndex;

            for (columnIndex = 0; columnIndex < count; columnIndex++)
            {
                PdfStringLayoutResult result = null;
                if (m_spanMap != null && m_spanMap[columnIndex] < 0)
                {
                    result = new PdfStringLayoutResult {LaidOutSize = SizeF.Empty};
                }
                else
                {
                    var text = row[columnIndex];
                    cellSize.Width = GetColumnWidth(columnIndex);
                    cellSize.Width = Shrink(cellSize.Width, borderWidth, overlap);

                    if (padding > 0)
                    {
                        cellSize.Width = Shrink(cellSize.Width, padding, false);
                    }

                    if (text != null)
                    {
                        // An empty cell is measured as one space, while a null cell is measured as
                        // empty text.
                        if (text.Equals(string.Empty))
                        {
                            text = " ";
                        }

                        // Text conversion for the font is applied to text fetched from the
                        // table. Leftover text that is measured again is already converted.
                        if (row != m_remainderCells)
                        {
                            text = PdfGraphics.ShownText(cellStyle.Font, text);
                        }
                    }
                    else
                    {
                        text = string.Empty;
                    }

                    var layouter = new PdfStringLayouter();
                    // The column is looked up with m_startColumn added, because row holds only the
                    // selected columns.
                    var format = columns[columnIndex + m_startColumn].StringFormat;
                    if (format == null)
                    {
                        format = cellStyle.StringFormat;
                    }
                    result = layouter.Layout(text, cellStyle.Font, format, cellSize);
                    // Under FitElement, the first time any cell of a row fails to fit, every cell
                    // keeps its full text and the height becomes 0. That pushes the whole row to
                    // the next page, where the same row index is no longer deferred.
                    var fitElement = layoutInfo.Format != null && layoutInfo.Format.Break == PdfLayoutBreakType.FitElement;
                    var remainder = result.Remainder;
                    fitElement &= remainder != null && remainder != string.Empty;
                    if (fitElement && m_fitElementRowIndex != rowIndex)
                    {
                        FillWithUnlaidResults(results, count, row);
                        m_fitElementRowIndex = rowIndex;
                        height = 0f;
                        break;
                    }

                    // When a page leaves no vertical room, the whole cell text becomes the
                    // remainder for the next page.
                    if (cellSize.Height > 0 || m_currentPage == null)
                    {
                        height = Math.Max(result.ActualSize.Height, height);
                    }
                    else
                    {
                        result = new PdfStringLayoutResult {RemainderText = text, LaidOutSize = SizeF.Empty};
                    }
                }

                results[columnIndex] = result;
            }

            m_lastLaidOutRow = rowIndex;
            // A negative amount in Shrink adds back the padding and border. For example, text 12
            // high with padding 3 and pen 1 in Overlap mode gives 18 and then 19.
            if (height > 0)
            {
                if (m_currentPage != null)
                {
                    height = Math.Min(rowBounds.Height, height);
                }

                if (padding > 0)
                {
                    height = Shrink(height, -padding, false);
                }

                height = Shrink(height, -borderWidth, overlap);
            }

            return height;
        }

        /// <summary>
        /// Builds results that draw nothing and carry each cell's full text as the remainder.
        /// </summary>
        private void FillWithUnlaidResults(PdfStringLayoutResult[] results, int count, string[] row)
        {
            int index;
            for (index = 0; index < count; index++)
            {
                var result = new PdfStringLayoutResult {
                                                         RemainderText = row[index],
                                                         LaidOutSize = SizeF.Empty
                                                      };
                results[index] = result;
            }
        }

        /// <summary>
        /// Adds the widths and spacing of the columns that a span covers. For example, widths
        /// [100,80,60] with spacing 2 and span map [2,-1,1] give column 0 a width of 182. Spans
        /// apply only when the map has one entry per selected column.
        /// </summary>
        private float GetColumnWidth(int columnIndex)
        {
            var width = m_columnWidths[columnIndex];
            if (m_spanMap != null && m_spanMap.Length == m_columnWidths.Length)
            {
                var span = m_spanMap[columnIndex];
                if (span > 1)
                {
                    var length = m_spanMap.Length;
                    var end = span + columnIndex;
                    var spacing = Table.Style.CellSpacing;
                    for (var index = columnIndex + 1; index < end && index < length; index++)
                    {
                        width += m_columnWidths[index] + spacing;
                        m_spanMap[index] = -1;
                    }
                }
            }

            return width;
        }

        /// <summary>
        /// Subtracts the amount once or twice and clamps the result at zero. A negative amount
        /// enlarges the value instead.
        /// </summary>
        private static float Shrink(float value, float amount, bool single)
        {
            if (single)
            {
                value -= amount;
            }
            else
            {
                value -= amount*2;
            }

            if (value < 0)
            {
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Paints the cell background and border, then draws the measured text inside the border
        /// and padding. It returns the layout result whose Remainder is the cell's leftover text.
        /// </summary>
        private PdfStringLayoutResult DrawCell(
                                        PdfStringLayoutResult result
                                        , RectangleF bounds
                                        , int rowIndex
                                        , int columnIndex
                                        , PdfCellStyle cellStyle
                                        , bool ignoreColumnFormat
        )
        {
            var graphics = m_currentPage != null ? m_currentPage.Graphics : m_graphics;
            var overlap = Table.Style.BorderOverlapStyle == PdfBorderOverlapStyle.Overlap;
            var padding = Table.Style.CellPadding;
            var borderPen = cellStyle.BorderPen;
            var backgroundBrush = cellStyle.BackgroundBrush;

            // A covered column draws nothing and has no remainder.
            if (m_spanMap != null && m_spanMap[columnIndex] == -1)
            {
                var emptyResult = new PdfStringLayoutResult();
                return emptyResult;
            }

            // Without Overlap, the cell rectangle is inset by half a pen so that its stroke stays
            // inside the cell. In Overlap mode, the stroke is centered on the cell edge.
            if (!overlap)
            {
                bounds = ShrinkByBorder(bounds, borderPen, PdfBorderOverlapStyle.Overlap);
            }

            float backgroundAlpha;
            if (backgroundBrush != null)
            {
                backgroundAlpha = GetBrushTransparency(backgroundBrush);
                graphics.Save();
                graphics.SetTransparency(backgroundAlpha);
                graphics.DrawRectangle(null, backgroundBrush, bounds);
                graphics.Restore();
            }

            float borderAlpha;
            if (borderPen != null)
            {
                borderAlpha = borderPen.Color.A/255.0f;
                graphics.Save();
                graphics.SetTransparency(borderAlpha);
                graphics.DrawRectangle(borderPen, null, bounds);
                graphics.Restore();
            }

            // The text area sits inside the border stroke and then inside the padding on every
            // side.
            bounds = ShrinkByBorder(bounds, borderPen, PdfBorderOverlapStyle.Overlap);
            if (padding > 0)
            {
                bounds.X += padding;
                bounds.Y += padding;
                bounds.Width -= padding*2;
                bounds.Height -= padding*2;
            }

            if (!result.IsEmpty)
            {
                var column = Table.Columns[columnIndex + m_startColumn];
                var format = ignoreColumnFormat ? cellStyle.StringFormat : column.StringFormat;
                if (format == null)
                {
                    format = cellStyle.StringFormat;
                }

                var textBounds = bounds;
                // Aligned bounds from the text's actual size replace only a width or height that
                // has collapsed to zero or below.
                var fittedBounds = graphics.GetAlignedBounds(result.ActualSize, textBounds.X, textBounds.Y, format);
                if (textBounds.Width <= 0)
                {
                    textBounds.X = fittedBounds.X;
                    textBounds.Width = fittedBounds.Width;
                }
                if (textBounds.Height <= 0)
                {
                    textBounds.Y = fittedBounds.Y;
                    textBounds.Height = fittedBounds.Height;
                }

                graphics.DrawStringLayoutResult(result, cellStyle.Font, cellStyle.TextPen, cellStyle.TextBrush, textBounds, format);
            }

            return result;
        }

        /// <summary>
        /// Header rows use HeaderStyle, odd row indexes use AlternateStyle (for example, row 3),
        /// and even ones use DefaultStyle. A missing style falls back to DefaultStyle, and
        /// isHeaderStyle is then false.
        /// </summary>
        private PdfCellStyle GetCellStyle(int rowIndex, bool isHeader, out bool isHeaderStyle)
        {
            var style = Table.Style;
            isHeaderStyle = false;
            PdfCellStyle cellStyle;

            if (isHeader)
            {
                cellStyle = style.HeaderStyle;
                isHeaderStyle = true;
            }
            else if ((rowIndex & 1) > 0)
            {
                cellStyle = style.AlternateStyle;
            }
            else
            {
                cellStyle = style.DefaultStyle;
            }

            if (cellStyle == null)
            {
                cellStyle = style.DefaultStyle;
                isHeaderStyle = false;
            }
            return cellStyle;
        }

        /// <summary>
        /// Subtracts all cell gaps and the outer border from the width before the columns share the
        /// rest. For example, width 500, spacing 2, 4 columns and an Inside pen of 1 give
        /// 500-10-2=488.
        /// </summary>
        private float[] GetColumnWidths(RectangleF bounds)
        {
            var columnCount = (m_endColumn - m_startColumn) + 1;
            var style = Table.Style;
            var pen = style.BorderPen;
            var borderWidth = pen == null ? 0 : pen.Width;
            if (style.BorderOverlapStyle == PdfBorderOverlapStyle.Inside)
            {
                borderWidth *= 2;
            }

            var totalWidth = bounds.Width - (style.CellSpacing*(columnCount + 1)) - borderWidth;
            var widths = Table.Columns.GetColumnWidths(totalWidth, m_startColumn, m_endColumn);
            return widths;
        }

        /// <summary>
        /// Leftover text from an overflowed row always comes before fetching row rowIndex from the
        /// table.
        /// </summary>
        private string[] GetNextRow(int rowIndex, PdfLayoutInfo layoutInfo)
        {
            var row = m_remainderCells;
            if (row == null)
            {
                row = Table.GetRow(ref rowIndex);
                row = CropRow(row);
            }
            return row;
        }

        /// <summary>
        /// Uses a solid brush's alpha, or the first linear gradient color's alpha. When both linear
        /// colors are empty or fully transparent, the first interpolation color is used. Any other
        /// brush counts as opaque (1).
        /// </summary>
        private float GetBrushTransparency(PdfBrush brush)
        {
            var solidBrush = brush as PdfSolidBrush;
            var gradientBrush = brush as PdfLinearGradientBrush;
            var transparency = 1f;

            if (solidBrush != null)
            {
                transparency = solidBrush.Color.A/255.0f;
            }
            else if (gradientBrush != null)
            {
                var startColor = PdfColor.Empty;
                var endColor = PdfColor.Empty;
                var colors = gradientBrush.LinearColors;
                PdfColorBlend blend = null;

                if (colors != null)
                {
                    startColor = colors[0];
                    endColor = colors[1];
                }

                if ((startColor.IsEmpty && endColor.IsEmpty) || (startColor.A == 0 && endColor.A == 0))
                {
                    blend = gradientBrush.InterpolationColors;
                    startColor = blend.Colors[0];
                }

                transparency = startColor.A/255.0f;
            }

            return transparency;
        }

        /// <summary>
        /// Skips building event arguments when nobody listens. Otherwise the handler's bounds and
        /// start row flow back to the caller.
        /// </summary>
        private bool RaiseBeforePageLayout(PdfPage page, ref RectangleF bounds, ref int startRowIndex)
        {
            var cancel = false;
            if (Element.HasBeforePageLayoutEventHandler)
            {
                var args = new SimpleTableBeforePageLayoutEventArgs(bounds, page, startRowIndex);
                Element.RaiseBeforePageLayout(args);
                cancel = args.Cancel;
                bounds = args.Bounds;
                startRowIndex = args.StartRowIndex;
            }
            return cancel;
        }

        /// <summary>
        /// Reports the last fully drawn row. With no leftover text, LastRowIndex is the next row,
        /// so it is decremented: rows 0 to 9 drawn give 10, reported as 9. A row split across pages
        /// is reported itself.
        /// </summary>
        private SimpleTableAfterPageLayoutEventArgs RaiseAfterPageLayout(PageLayoutResult pageResult)
        {
            SimpleTableAfterPageLayoutEventArgs args = null;
            if (Element.HasAfterPageLayoutEventHandler)
            {
                var result = GetLayoutResult(pageResult);
                var lastRowIndex = pageResult.LastRowIndex;
                if (m_remainderCells == null)
                {
                    lastRowIndex--;
                }
                args = new SimpleTableAfterPageLayoutEventArgs(result, pageResult.FirstRowIndex, lastRowIndex);
                Element.RaiseAfterPageLayout(args);
            }
            return args;
        }

        /// <summary>
        /// Returns null when there is no handler, which DrawRow treats as no changes.
        /// </summary>
        private BeforeRowLayoutEventArgs RaiseBeforeRowLayout(int rowIndex, PdfCellStyle cellStyle)
        {
            BeforeRowLayoutEventArgs args = null;
            if (Table.HasBeforeRowLayout)
            {
                args = new BeforeRowLayoutEventArgs(rowIndex, cellStyle);
                Table.OnBeforeRowLayout(args);
            }
            return args;
        }

        /// <summary>
        /// Returns true only when a handler cancelled the layout of the following rows.
        /// </summary>
        private bool RaiseAfterRowLayout(int rowIndex, bool isComplete, RectangleF rowBounds)
        {
            var cancel = false;
            if (Table.HasAfterRowLayout)
            {
                var args = new AfterRowLayoutEventArgs(rowIndex, isComplete, rowBounds);
                Table.OnAfterRowLayout(args);
                cancel = args.Cancel;
            }
            return cancel;
        }

        /// <summary>
        /// Returns null when there is no handler. Otherwise the handler may mark the cell as
        /// skipped.
        /// </summary>
        private BeforeCellLayoutEventArgs RaiseBeforeCellLayout(
                                          PdfGraphics graphics
                                          , int rowIndex
                                          , int columnIndex
                                          , RectangleF bounds
                                          , string value
        )
        {
            BeforeCellLayoutEventArgs args = null;
            if (Table.HasBeforeCellLayout)
            {
                args = new BeforeCellLayoutEventArgs(graphics, rowIndex, columnIndex, bounds, value);
                Table.OnBeforeCellLayout(args);
            }
            return args;
        }

        private void RaiseAfterCellLayout(PdfGraphics graphics, int rowIndex, int columnIndex, RectangleF bounds, string value)
        {
            if (Table.HasAfterCellLayout)
            {
                var args = new AfterCellLayoutEventArgs(graphics, rowIndex, columnIndex, bounds, value);
                Table.OnAfterCellLayout(args);
            }
        }

        #endregion

        /// <summary>
        /// Outcome of one page pass. LastRowIndex is where the next pass resumes.
        /// </summary>
        private class PageLayoutResult
        {
            public PdfPage Page;
            public RectangleF Bounds;
            public bool Finished;
            public int FirstRowIndex;
            public int LastRowIndex;
        }
    }

    #endregion
}
