/*
 * Lays out a word-processing table as a tree of laid-out widgets: a table result whose children
 * are rows, and each row's children are cell wrappers around the content that the cell's own
 * layouter produced. Layout first places floating tables and calls PrepareTable to assign grid
 * spans and the table's area. It then loops MoveToNextRow, LayoutCells and CommitRow, and stops
 * when the rows run out or layoutState leaves its default value. A stopped layout records a
 * SplitTableRest in nextContent so a later TableLayouter can resume at the unfinished row,
 * repeating a header row first. The row, cell and header cursors, the per-column pendingHeights
 * for vertically merged cells, and the spannedColumns and gridColumnIndex counters reset per row
 * are shared by all the steps. AlignCellContents runs last; it shifts content for vertical
 * alignment and removes merged-over cells.
 */
using ComponentPro.Word;
using System;
using System.Collections;
using System.Drawing;


internal class TableLayouter : ElementLayouter
{
	/// <summary>
	/// Set only by the resuming constructor; while true, CurrentRowIndex reads headerRowIndex and
	/// AdvanceRow tries to repeat the table's header row before any body row.
	/// </summary>
	private bool layoutHeader;

	/// <summary>
	/// Width of each grid column, taken from the gaps between the sorted boundaries of
	/// GetColumnBoundaries; ArrangeCellWidth and GetMergedWidth index it by grid column, not by
	/// cell.
	/// </summary>
	private double[] columnWidths;

	private double[] columnOffsets;

	/// <summary>
	/// The row being built; LayoutCells adds cell wrappers to it and CommitRow sizes it and appends
	/// it to layoutResult.
	/// </summary>
	private LaidOutWidget rowLayout;

	/// <summary>
	/// Wrapper produced by the last LayoutCell call, consumed by HandleCellResult, AddCellLayout
	/// and ExtendRowBounds before the next cell overwrites it.
	/// </summary>
	private LaidOutWidget cellLayout;

	/// <summary>
	/// Height per cell index that a vertical merge started in an earlier row still needs.
	/// AddCellLayout sets it at the merge start, UpdateRowBounds lets the row that ends the merge
	/// grow to it, and ArrangeCellHeight subtracts each arranged row's height.
	/// </summary>
	private double[] pendingHeights;

	/// <summary>
	/// Set once any cell has been added to a row; CommitRow only commits a row while it is true,
	/// and Layout ends in LayoutState.D when rows run out and it is set.
	/// </summary>
	protected bool
		c_VJ5;

	/// <summary>
	/// Remainders of the current row's split cells, indexed by cell. CommitRow passes them to
	/// SplitTableRest so the next page resumes those cells mid-content; entries stay null for cells
	/// that never went through AddCellLayout.
	/// </summary>
	private SplitContainerRest[] splitCells;

	/// <summary>
	/// Records the first split in any row; CommitRow checks it against LayoutState.C, and it is
	/// never reset, so it stays set for later rows too.
	/// </summary>
	private LayoutState rowSplitState;

	/// <summary>
	/// The split information this layouter resumes from, or null for a fresh table;
	/// CreateNextCellLayouter reads its SplitCells.
	/// </summary>
	private SplitTableRest continuation;

	private ComponentPro.Word.Table table;

	/// <summary>
	/// Next grid column that GetMergedWidth reads; reset to 0 by CommitRow for each row.
	/// </summary>
	private int gridColumnIndex;

	/// <summary>
	/// Extra grid columns taken by spanning cells earlier in the current row; ArrangeCellWidth adds
	/// it to a cell index to find its grid column.
	/// </summary>
	private int spannedColumns;

	/// <summary>
	/// True for a resumed table until the first cell is aligned; it changes how ArrangeCellHeight
	/// treats the first continued merge and how AlignCellContents offsets the first cell.
	/// </summary>
	private bool isContinuedTable;

	/// <summary>
	/// Row at which ExtendMergedCell last found a merge start on a continued table.
	/// </summary>
	private int mergeStartRow;

	/// <summary>
	/// Set on the first ArrangeCellHeight call of a continued table; from then on ExtendMergedCell
	/// treats the cell it finds as the merge start.
	/// </summary>
	private bool mergeHandled;

	/// <summary>
	/// Both cursors start at -1 so the first advance lands on row 0; PrepareTable runs while
	/// CurrentRowIndex is still -1.
	/// </summary>
	private int headerRowIndex = -1;

	private int rowIndex = -1;

	private int cellIndex = -1;

	public TableGridLayoutInfo GridLayoutInfo
	{
		get
		{
			return TableWidget.GridLayoutInfo;
		}
	}

	public ITableWidget TableWidget
	{
		get
		{
			return layoutElement as ITableWidget;
		}
	}

	/// <summary>
	/// Row index used by every row and cell lookup; it switches to headerRowIndex while a header
	/// row is being repeated.
	/// </summary>
	public int CurrentRowIndex
	{
		get
		{
			if (layoutHeader)
			{
				return headerRowIndex;
			}
			return rowIndex;
		}
	}

	/// <summary>
	/// Resumes a table split by CommitRow. The split was created with the unfinished row's index
	/// plus one, so subtracting one makes the first AdvanceRow (which doesn't advance rowIndex in
	/// header mode) land back on that row; for example a break at row 3 gives RowIndex 4 and
	/// rowIndex 3.
	/// </summary>
	public TableLayouter(SplitTableRest splitInfo, IWidgetLayoutReceiver context)
		: base(splitInfo.TableWidget, context)
	{
		layoutHeader = true;
		rowIndex = splitInfo.RowIndex - 1;
		continuation = splitInfo;
		isContinuedTable = true;
	}

	public TableLayouter(ITableWidget owner, IWidgetLayoutReceiver context)
		: base(owner, context)
	{
	}

	/// <summary>
	/// Returns layoutResult. For floating tables, bounds is moved first: a nested table shifts down
	/// by its vertical position, or returns early after setting c_VK3 when wider than bounds. A
	/// paragraph-relative table shifts down, one with the default vertical relation and known
	/// section margins is placed at margin top plus the offset, and any other table with a nonzero
	/// offset is placed at the offset itself.
	/// </summary>
	public override LaidOutWidget Layout(RectangleF bounds)
	{
		table = layoutElement as ComponentPro.Word.Table;
		ComponentPro.Word.MarginsF margins = GetSectionMargins();
		if (GridLayoutInfo.WrapTextAround)
		{
			float originalTop = bounds.Y;
			if (table.Owner != null && table.Owner.Owner != null && table.Owner.Owner.Owner != null && table.Owner.Owner.Owner is ComponentPro.Word.Table)
			{
				if (table.Width > bounds.Width)
				{
					layoutElement.WidgetLayoutInfo.c_VK3 = true;
					return layoutResult;
				}
				bounds.Y += table.TableFormat.Positioning.VertPosition;
			}
			else if (table.TableFormat.Positioning.VertRelationTo == ComponentPro.Word.RelativeVerticalPosition.Paragraph)
			{
				bounds.Y += table.TableFormat.Positioning.VertPosition;
			}
			else if (table.TableFormat.Positioning.VertRelationTo == default(ComponentPro.Word.RelativeVerticalPosition) && margins != null)
			{
				bounds.Y = margins.Top + table.TableFormat.Positioning.VertPosition;
			}
			else if (table.TableFormat.Positioning.VertPosition != 0f)
			{
				bounds.Y = table.TableFormat.Positioning.VertPosition;
			}
			// The default horizontal relation adds HorizPosition to the current X; the other
			// relations, only when the offset is nonzero, use it as an absolute X unless the table
			// is inside a table.
			if (table.TableFormat.Positioning.HorizRelationTo == default(ComponentPro.Word.RelativeHorizontalPosition))
			{
				bounds.X += table.TableFormat.Positioning.HorizPosition;
			}
			bool hasHorizontalOffset = table.TableFormat.Positioning.HorizPosition != 0f;
			if (table.TableFormat.Positioning.HorizRelationTo != default(ComponentPro.Word.RelativeHorizontalPosition) && hasHorizontalOffset)
			{
				bounds.X = table.IsInsideTable ? (bounds.X + table.TableFormat.Positioning.HorizPosition) : table.TableFormat.Positioning.HorizPosition;
			}
			// Moving the table up keeps the bottom edge where it was: a top of 200 moved to 150
			// adds 50 to the height.
			if (originalTop > bounds.Y)
			{
				bounds.Height = bounds.Height + (originalTop - bounds.Y);
			}
			ComponentPro.Word.TextWrappingStyle textWrapping = table.SourceTextBoxFormat.TextWrappingStyle;
			// A text box table with wrapping gets at least its first row's height plus the top and
			// bottom table paddings.
			if (table.IsTextBoxTable && textWrapping != default(ComponentPro.Word.TextWrappingStyle) && bounds.Height < table.Rows[0].Height)
			{
				bounds.Height = table.Rows[0].Height + table.TableFormat.Paddings.Top + table.TableFormat.Paddings.Bottom;
			}
		}
		PrepareTable(bounds);
		InitColumnWidths();
		CreateResult(bounds.Location);
		// One pending height per cell of the row TableWidget.c_XM2 refers to; ArrangeCellHeight
		// and UpdateRowBounds index it by cell index.
		pendingHeights = new double[table.Rows[TableWidget.c_XM2].Cells.Count];
		// Each pass lays out and commits one row; any non-default layoutState, set by an
		// overflowing cell or a split in CommitRow, ends the loop.
		while (true)
		{
			if (!MoveToNextRow())
			{
				if (c_VJ5)
				{
					layoutState = LayoutState.D;
				}
				break;
			}
			LayoutCells();
			CommitRow();
			if (layoutState != default(LayoutState))
			{
				break;
			}
		}
		AlignCellContents();
		return layoutResult;
	}

	/// <summary>
	/// Walks owners up from the table to the nearest Section and returns its page margins; returns
	/// null when the table has no owner or no Section is found.
	/// </summary>
	private ComponentPro.Word.MarginsF GetSectionMargins()
	{
		ComponentPro.Word.Section section = null;
		ComponentPro.Word.MarginsF margins = null;
		ComponentPro.Word.INode node = table.Owner;
		if (node != null)
		{
			while (node.NodeType != ComponentPro.Word.NodeType.Section && node.Owner != null)
			{
				node = node.Owner;
			}
			if (node.NodeType == ComponentPro.Word.NodeType.Section)
			{
				section = node as ComponentPro.Word.Section;
				if (section != null)
				{
					margins = section.PageSetup.Margins;
				}
			}
		}
		return margins;
	}

	/// <summary>
	/// Converts cumulative boundaries into column widths: boundaries 72, 144, 216 give widths 72,
	/// 72, 72. It assumes GetColumnBoundaries yields at least TableWidget.c_YM2 entries.
	/// </summary>
	private void InitColumnWidths()
	{
		int columnCount = TableWidget.c_YM2;
		columnWidths = new double[columnCount];
		columnOffsets = new double[columnCount];
		ArrayList boundaries = GetColumnBoundaries(table);
		for (int i = columnWidths.Length - 1; i >= 1; i--)
		{
			columnWidths[i] = Convert.ToDouble(boundaries[i]) - Convert.ToDouble(boundaries[i - 1]);
		}
		columnWidths[0] = Convert.ToDouble(boundaries[0]);
	}

	/// <summary>
	/// The bound is checked before AdvanceRow moves the cursor, so it fails when the next row would
	/// pass TableWidget.c_ZM2. Each new row starts with zero size at the top-left of the free area.
	/// </summary>
	private bool MoveToNextRow()
	{
		if (CurrentRowIndex + 1 < TableWidget.c_ZM2)
		{
			cellIndex = -1;
			AdvanceRow();
			rowLayout = new LaidOutWidget(TableWidget.c_JL2(CurrentRowIndex));
			rowLayout.Bounds = new RectangleF(layoutArea.FreeArea.Location, default(SizeF));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Creates one layouter per cell and lays each cell out in the area from GetCellBounds. A cell
	/// whose area's c_PYL exceeds the free height is not laid out and sets LayoutState.B. The loop
	/// stops when no cell is left or State leaves its default.
	/// </summary>
	private void LayoutCells()
	{
		splitCells = new SplitContainerRest[table.Rows[CurrentRowIndex].Cells.Count];
		do
		{
			ElementLayouter cellLayouter = CreateNextCellLayouter();
			WidgetLayoutArea cellBounds = null;
			if (cellLayouter == null)
			{
				break;
			}
			TableLayoutInfoBase cellFormat = cellLayouter.Widget.WidgetLayoutInfo as TableLayoutInfoBase;
			cellBounds = GetCellBounds(cellFormat != null && cellFormat.StartsVerticalMerge);
			if (cellBounds.c_PYL > layoutArea.FreeArea.Height)
			{
				layoutState = LayoutState.B;
			}
			else
			{
				LayoutCell(cellLayouter, cellBounds.ContentArea);
				HandleCellResult(cellLayouter);
			}
		}
		while (State == default(LayoutState));
	}

	/// <summary>
	/// Finalises a row: sizes it, arranges every cell, and either appends it or records where the
	/// next page must resume. The resume index is CurrentRowIndex + 1 because the resuming
	/// constructor subtracts one again.
	/// </summary>
	private void CommitRow()
	{
		gridColumnIndex = 0;
		spannedColumns = 0;
		bool addRow = true;
		ComponentPro.Word.TableRow tableRow = TableWidget.c_JL2(CurrentRowIndex) as ComponentPro.Word.TableRow;
		// A row is committed only while no cell stopped the layout and at least one cell was
		// added.
		if (layoutState == default(LayoutState) && c_VJ5)
		{
			UpdateRowBounds();
			for (int i = 0; i < table.Rows[CurrentRowIndex].Cells.Count; i++)
			{
				ArrangeCell(i);
			}
			// A split row that may break across pages carries its cell remainders; otherwise the
			// whole row moves to the next page, its c_FP2 flag is cleared and it is not added
			// here.
			if (rowSplitState == LayoutState.C && tableRow.c_FP2)
			{
				if (tableRow.RowFormat.IsBreakAcrossPages)
				{
					nextContent = new SplitTableRest(TableWidget, CurrentRowIndex + 1, splitCells);
				}
				else
				{
					nextContent = new SplitTableRest(TableWidget, CurrentRowIndex + 1);
					tableRow.c_FP2 = false;
					addRow = false;
				}
				layoutState = LayoutState.C;
			}
			if (addRow)
			{
				layoutResult.Children.Add(rowLayout);
				UpdateTableBounds();
				ConsumeRowHeight();
			}
		}
		else if (layoutResult.Children.Count > 0)
		{
			nextContent = new SplitTableRest(TableWidget, CurrentRowIndex + 1);
			layoutState = LayoutState.C;
		}
	}

	/// <summary>
	/// Grows the row rectangle so it covers the current cell wrapper plus its right and bottom
	/// spacing; the row never shrinks here.
	/// </summary>
	private void ExtendRowBounds(ElementLayouter cellLayouter)
	{
		RectangleF rowBounds = rowLayout.Bounds;
		RectangleF cellBounds = cellLayout.Bounds;
		// Cell spacing is left out of the row size when ignoreSpacing is set.
		double rightSpacing = (ignoreSpacing ? 0.0 : cellLayouter.RightSpacing);
		double bottomSpacing = (ignoreSpacing ? 0.0 : cellLayouter.BottomSpacing);
		double right = Math.Max((double)cellBounds.Right + rightSpacing, rowBounds.Right);
		double bottom = Math.Max((double)cellBounds.Bottom + bottomSpacing, rowBounds.Bottom);
		SizeF size = new SizeF((float)(right - (double)rowBounds.Left), (float)(bottom - (double)rowBounds.Top));
		rowLayout.Bounds = new RectangleF(rowBounds.Location, size);
	}

	/// <summary>
	/// In header mode, lays out the table's first row again when it is a header and isn't the row
	/// being resumed, then leaves header mode without moving rowIndex, so the resumed row comes
	/// next. Without a header row it only leaves header mode.
	/// </summary>
	private void AdvanceRow()
	{
		if (layoutHeader)
		{
			ComponentPro.Word.Table ownerTable = TableWidget as ComponentPro.Word.Table;
			ComponentPro.Word.TableRow firstRow = ownerTable.Rows[0];
			if (firstRow.IsHeader)
			{
				headerRowIndex++;
				if (rowIndex != headerRowIndex)
				{
					rowLayout = new LaidOutWidget(TableWidget.c_JL2(CurrentRowIndex));
					rowLayout.Bounds = new RectangleF(layoutArea.FreeArea.Location, default(SizeF));
					// Copies each text range's Text into c_BY3 in every paragraph of the header
					// row's cells before the row is laid out again.
					for (int i = 0; i < (rowLayout.Widget as ComponentPro.Word.TableRow).Cells.Count; i++)
					{
						for (int j = 0; j < (rowLayout.Widget as ComponentPro.Word.TableRow).Cells[i].c_FTD.Count; j++)
						{
							if ((rowLayout.Widget as ComponentPro.Word.TableRow).Cells[i].c_FTD[j] is ComponentPro.Word.Paragraph)
							{
								ComponentPro.Word.Paragraph paragraph = (rowLayout.Widget as ComponentPro.Word.TableRow).Cells[i].c_FTD[j] as ComponentPro.Word.Paragraph;
								if (paragraph != null)
								{
									for (int k = 0; k < paragraph.Items.Count; k++)
									{
										if (paragraph.Items[k] is ComponentPro.Word.TextRange)
										{
											(paragraph.Items[k] as ComponentPro.Word.TextRange).c_BY3 = (paragraph.Items[k] as ComponentPro.Word.TextRange).Text;
										}
									}
								}
							}
						}
					}
					// The header row is laid out and committed in place; cellIndex is reset so
					// MoveToNextRow's new row starts from its first cell.
					LayoutCells();
					CommitRow();
					cellIndex = -1;
					layoutHeader = false;
				}
				else
				{
					rowIndex++;
				}
			}
			else
			{
				layoutHeader = false;
			}
		}
		else
		{
			rowIndex++;
		}
	}

	/// <summary>
	/// Finalises the row height. A cell that continues a vertical merge and is not continued in the
	/// next row ends the merge, so the row grows to the height the merge start still needs in
	/// pendingHeights.
	/// </summary>
	private void UpdateRowBounds()
	{
		RectangleF rowBounds = rowLayout.Bounds;
		double maxVerticalPadding = 0.0;
		for (int i = 0; i < rowLayout.Children.Count; i++)
		{
			LaidOutWidget cell = rowLayout.Children[i];
			TableLayoutInfoBase cellFormat = cell.Widget.WidgetLayoutInfo as TableLayoutInfoBase;
			bool mergedWithPrevious = cellFormat.ContinuesVerticalMerge;
			bool cellContinued = false;
			// The largest top-plus-bottom padding among the row's cells is collected here and
			// added to the row height below.
			maxVerticalPadding = Math.Max(maxVerticalPadding, cell.Widget.WidgetLayoutInfo.Paddings.Bottom + cell.Widget.WidgetLayoutInfo.Paddings.Top);
			if (CurrentRowIndex != TableWidget.c_ZM2 - 1 && i < table.Rows[CurrentRowIndex + 1].Cells.Count)
			{
				cellContinued = (TableWidget.c_HL2(CurrentRowIndex + 1, i).WidgetLayoutInfo as TableLayoutInfoBase).ContinuesVerticalMerge;
			}
			if (mergedWithPrevious && !cellContinued)
			{
				rowBounds.Height = (float)Math.Max(pendingHeights[i], rowBounds.Height);
			}
		}
		TableLayoutInfoBase rowFormat = rowLayout.Widget.WidgetLayoutInfo as TableLayoutInfoBase;
		// A negative c_BSH is flipped to positive in place, on the row's layout info.
		if (rowFormat.c_BSH < 0.0)
		{
			rowFormat.c_BSH *= -1.0;
		}
		// Unless HasExactHeight is set, the largest vertical cell padding in the row is added to the row
		// height.
		double rowHeight = rowFormat.c_BSH;
		if (!rowFormat.HasExactHeight)
		{
			rowHeight += (float)maxVerticalPadding;
		}
		rowBounds.Width = layoutArea.FreeArea.Width;
		// With HasExactHeight and a positive height the row takes exactly that height; otherwise, outside
		// headers and unsplit rows, the height is only a minimum.
		if (rowFormat.HasExactHeight && rowFormat.c_BSH > 0.0)
		{
			rowBounds.Height = (float)rowFormat.c_BSH;
		}
		else if (!layoutHeader && !rowFormat.IsSplit)
		{
			rowBounds.Height = (float)Math.Max(rowBounds.Height, rowHeight);
		}
		rowLayout.Bounds = rowBounds;
	}

	/// <summary>
	/// Width is arranged before height because ArrangeCellWidth moves cellIndex and spannedColumns,
	/// which later cells depend on.
	/// </summary>
	private void ArrangeCell(int column)
	{
		ArrangeCellWidth(column);
		ArrangeCellHeight(column);
	}

	/// <summary>
	/// Sets a cell's width from the grid: its grid column is the cell index shifted by columns
	/// spanned earlier in the row, plus merged or spanned widths. A cell past the grid keeps its
	/// own width only when it is the last grid column shifted by spans. The width is never less
	/// than the cell's own width, then its left and right margins are removed.
	/// </summary>
	private void ArrangeCellWidth(int column)
	{
		LaidOutWidget cell = rowLayout.Children[column];
		RectangleF cellBounds = cell.Bounds;
		cellIndex = column;
		if (spannedColumns > 0)
		{
			column += spannedColumns;
		}
		if (column >= columnWidths.Length)
		{
			if (column - spannedColumns == columnWidths.Length - 1)
			{
				cellBounds.Width = table.Rows[CurrentRowIndex].Cells[cellIndex].Width;
			}
		}
		else
		{
			cellBounds.Width = (float)(columnWidths[column] + GetMergedWidth());
		}
		// GridSpan cells in a row with fewer cells than grid columns take the width between their
		// grid column boundaries instead.
		if (table.Rows[CurrentRowIndex].Cells[cellIndex].GridSpan > 1 && table.Rows[CurrentRowIndex].Cells[cellIndex].GridSpan <= columnWidths.Length && table.Rows[CurrentRowIndex].Cells.Count < columnWidths.Length)
		{
			cellBounds.Width = (float)GetSpannedWidth();
		}
		if (cell.Widget is ComponentPro.Word.TableCell tableCell && !(cellBounds.Width >= tableCell.Width))
		{
			cellBounds.Width = tableCell.Width;
		}
		else if (cell.Widget is SplitContainerRest splitCell && splitCell.Container is ComponentPro.Word.TableCell ownerCell && !(cellBounds.Width >= ownerCell.Width))
		{
			cellBounds.Width = ownerCell.Width;
		}
		cellBounds.Width -= (float)(cell.Widget.WidgetLayoutInfo.Margins.Left + cell.Widget.WidgetLayoutInfo.Margins.Right);
		cell.Bounds = cellBounds;
	}

	/// <summary>
	/// Sets the cell height to the row height minus its vertical margins, and lowers the pending
	/// merge height: 90 pending and a 40 high row leave 50, then a 60 high row leaves 0.
	/// </summary>
	private void ArrangeCellHeight(int column)
	{
		LaidOutWidget cell = rowLayout.Children[column];
		RectangleF cellBounds = cell.Bounds;
		RectangleF rowBounds = rowLayout.Bounds;
		bool continuesMerge = (cell.Widget.WidgetLayoutInfo as TableLayoutInfoBase).ContinuesVerticalMerge;
		// On a continued table the first arranged cell never extends a merge from above; later
		// cells do.
		if (isContinuedTable && !mergeHandled)
		{
			continuesMerge = false;
			mergeHandled = true;
		}
		if (continuesMerge)
		{
			ExtendMergedCell(column);
		}
		cellBounds.Height = rowBounds.Height - (float)(cell.Widget.WidgetLayoutInfo.Margins.Top + cell.Widget.WidgetLayoutInfo.Margins.Bottom);
		cell.Bounds = cellBounds;
		double remaining = pendingHeights[column] - (double)rowBounds.Height;
		pendingHeights[column] = ((remaining > 0.0) ? remaining : 0.0);
	}

	/// <summary>
	/// Finds in otherRow the cell whose left edge matches this row's cell at column, comparing
	/// cumulative widths rounded to 0.1. For widths 50, 50, 100 and column 2 the edge is 100; an
	/// other row of 100, 100 reaches 100 after its first cell, so index 1 is returned. Without a
	/// match, column is returned unchanged.
	/// </summary>
	private int FindMatchingCellIndex(int otherRow, int column)
	{
		float otherOffset = 0f;
		float currentOffset = 0f;
		if (column == 0)
		{
			return column;
		}
		for (int i = 0; i < column; i++)
		{
			currentOffset += table.Rows[CurrentRowIndex].Cells[i].Width;
		}
		for (int j = 0; j < table.Rows[otherRow].Cells.Count; j++)
		{
			otherOffset += table.Rows[otherRow].Cells[j].Width;
			if (Math.Round(otherOffset, 1) == Math.Round(currentOffset, 1))
			{
				column = j + 1;
				break;
			}
		}
		return column;
	}

	/// <summary>
	/// Searches the rows above for the cell where a vertical merge starts and stretches its
	/// laid-out wrapper down to the current row's bottom, minus its bottom margin.
	/// </summary>
	private void ExtendMergedCell(int column)
	{
		int originalColumn = column;
		int row = CurrentRowIndex - 1;
		int currentRow = 0;
		RectangleF rowBounds = rowLayout.Bounds;
		while (row > -1)
		{
			column = FindMatchingCellIndex(row, originalColumn);
			TableLayoutInfoBase cellFormat = TableWidget.c_HL2(row, column).WidgetLayoutInfo as TableLayoutInfoBase;
			// On continued tables the found cell is taken as the merge start, and currentRow makes
			// the start come from the first row laid out on this page rather than from its
			// original row index.
			if (mergeHandled || (mergeStartRow == row && isContinuedTable))
			{
				cellFormat.StartsHorizontalMerge = true;
				currentRow = CurrentRowIndex;
				mergeStartRow = row;
			}
			// Only a start whose row is among the rows laid out so far (offset by currentRow) is
			// stretched; with no rows laid out nothing changes.
			if (cellFormat.StartsHorizontalMerge && layoutResult.Children.Count + currentRow > row)
			{
				if (layoutResult.Children.Count == 0)
				{
					break;
				}
				LaidOutWidget mergeStart;
				if (currentRow != 0)
				{
					mergeStart = layoutResult.Children[0].Children[column];
				}
				else
				{
					mergeStart = layoutResult.Children[row].Children[column];
				}
				RectangleF mergeBounds = mergeStart.Bounds;
				mergeBounds.Height = rowBounds.Bottom - mergeStart.Bounds.Top;
				mergeBounds.Height -= (float)mergeStart.Widget.WidgetLayoutInfo.Margins.Bottom;
				mergeStart.Bounds = mergeBounds;
				break;
			}
			if (cellFormat.StartsHorizontalMerge && layoutResult.Children.Count <= row)
			{
				LaidOutWidget mergeStart = new LaidOutWidget((ILayoutWidget)TableWidget.c_HL2(row, column));
				RectangleF mergeBounds = mergeStart.Bounds;
				mergeBounds.Height = rowBounds.Bottom - mergeStart.Bounds.Top;
				mergeBounds.Height -= (float)mergeStart.Widget.WidgetLayoutInfo.Margins.Bottom;
				mergeStart.Bounds = mergeBounds;
				break;
			}
			row--;
		}
	}

	/// <summary>
	/// Runs after all rows are placed. Cells are visited right to left so RemoveAt doesn't shift
	/// cells not yet visited. Merge continuations covered by a start above, and cells flagged
	/// c_EO2, are removed.
	/// </summary>
	private void AlignCellContents()
	{
		for (int i = 0; i < layoutResult.Children.Count; i++)
		{
			LaidOutWidget row = layoutResult.Children[i];
			for (int j = row.Children.Count - 1; j > -1; j--)
			{
				LaidOutWidget cell = row.Children[j];
				TableLayoutInfoBase cellFormat = cell.Widget.WidgetLayoutInfo as TableLayoutInfoBase;
				bool hidden = cellFormat.c_EO2;
				if (cellFormat.ContinuesVerticalMerge || hidden)
				{
					if (IsCoveredByMergeAbove(i, j) || hidden)
					{
						layoutResult.Children[i].Children.RemoveAt(j);
					}
					continue;
				}
				if (cell.Children.Count <= 0)
				{
					continue;
				}
				RectangleF cellBounds = cell.Bounds;
				LaidOutWidget content = cell.Children[0];
				float offset = 0f;
				bool isHeader = cell.Widget is ComponentPro.Word.TableCell tableCell && tableCell.OwnerRow.IsHeader;
				// c_QZW 1 shifts content by half the spare height and 2 by all of it: a 60 high
				// cell with 20 high content gets 20 or 40. On a continued table the first
				// non-header cell instead uses its content height minus its first paragraph line.
				switch ((content.Widget.WidgetLayoutInfo as TableLayoutInfoBase).c_QZW)
				{
				case 1:
				{
					if (isContinuedTable && !isHeader)
					{
						if (content.Children.Count != 0 && content.Children[0].Widget is ComponentPro.Word.Paragraph)
						{
							LaidOutWidget firstLine = content.Children[0];
							RectangleF contentBounds = content.Bounds;
							offset = (contentBounds.Height - firstLine.Bounds.Height) / 2f;
						}
						isContinuedTable = false;
					}
					else
					{
						offset = (cellBounds.Height - content.Bounds.Height) / 2f;
						isContinuedTable = false;
					}
					break;
				}
				case 2:
				{
					if (isContinuedTable && !isHeader)
					{
						if (content.Children.Count != 0 && content.Children[0].Widget is ComponentPro.Word.Paragraph)
						{
							LaidOutWidget firstLine = content.Children[0];
							RectangleF contentBounds = content.Bounds;
							offset = contentBounds.Height - firstLine.Bounds.Height;
						}
						isContinuedTable = false;
					}
					else
					{
						offset = cellBounds.Height - content.Bounds.Height;
						isContinuedTable = false;
					}
					break;
				}
				}
				// Only downward shifts are applied; content taller than its cell stays in place.
				// The content's bounds are then set to RectangleF.Empty.
				if (offset > 0f)
				{
					content.Offset(0.0, offset);
				}
				RectangleF emptyBounds = RectangleF.Empty;
				content.Bounds = emptyBounds;
			}
		}
	}

	/// <summary>
	/// Collects every distinct cumulative right edge of the cells in all rows, sorted, as grid
	/// boundaries. Widths are divided by 20 unless c_JWX is 100, and rounded to 0.1, so rows 72+72
	/// and 144 give the boundaries 72 and 144.
	/// </summary>
	private ArrayList GetColumnBoundaries(ComponentPro.Word.Table owner)
	{
		ArrayList boundaries = new ArrayList();
		int i = 0;
		int rowCount = owner.Rows.Count;
		while (i < rowCount)
		{
			ComponentPro.Word.TableRow tableRow = owner.Rows[i];
			float left = 0f;
			int j = 0;
			int cellCount = tableRow.Cells.Count;
			while (j < cellCount)
			{
				ComponentPro.Word.TableCell tableCell = tableRow.Cells[j];
				float width = ((tableCell.c_JWX != 100f) ? ((float)Math.Round((double)(tableCell.Width / 20f), 1)) : ((float)Math.Round(tableCell.Width, 1)));
				left = (float)Math.Round(left + width, 1);
				if (!boundaries.Contains(left))
				{
					boundaries.Add(left);
				}
				j++;
			}
			i++;
		}
		boundaries.Sort();
		return boundaries;
	}

	/// <summary>
	/// Stores the number of grid columns a cell covers in c_RV0, and marks cells covering more than
	/// one as horizontal merge starts.
	/// </summary>
	private void SetCellSpan(ArrayList boundaries, float start, ComponentPro.Word.TableCell cell)
	{
		int span = 1;
		start = (float)Math.Round(start, 1);
		float width = ((cell.c_JWX != 100f) ? ((float)Math.Round((double)(cell.Width / 20f), 1)) : ((float)Math.Round(cell.Width, 1)));
		span = GetSpanCount(boundaries, start, width);
		cell.c_RV0 = span;
		if (span > 1)
		{
			cell.CellFormat.HorizontalMerge = ComponentPro.Word.CellMerge.Start;
		}
	}

	/// <summary>
	/// Counts the boundaries that lie after the cell's start and before its end. With boundaries
	/// 72, 144, 216, start 72 and width 144, the start is found at index 0 and the end is 216: 144
	/// is inside, 216 is not, so the span is 2. A start of 0 isn't in the list, so counting begins
	/// at boundaries[0]. A nonzero start not on a boundary throws InvalidOperationException.
	/// </summary>
	private int GetSpanCount(ArrayList boundaries, float start, float width)
	{
		int index = -1;
		for (int i = 4; i > 0; i--)
		{
			index = boundaries.IndexOf((float)Math.Round(start, 1));
			if (index != -1)
			{
				break;
			}
		}
		if (index < 0 && start > 0f)
		{
			throw new InvalidOperationException();
		}
		int span = 1;
		float end = start + width;
		if (boundaries.Count > index + span)
		{
			// The 0.005 tolerance keeps a boundary equal to the end, up to float error, from
			// counting as inside.
			while (boundaries.Count > index + span && end - (float)boundaries[index + span] > 0.005f)
			{
				span++;
			}
		}
		return span;
	}

	/// <summary>
	/// Runs before any row: assigns spans to every cell from the shared boundaries, applies 5.4
	/// left and right and 0 top and bottom table paddings when c_LVX is set and XmlFormat.c_TWX is
	/// non-empty, then fixes the table's position and width and builds the layout area.
	/// </summary>
	private void PrepareTable(RectangleF bounds)
	{
		TableGridLayoutInfo format = GridLayoutInfo;
		ArrayList boundaries = GetColumnBoundaries(table);
		ComponentPro.Word.TableRow tableRow = null;
		ComponentPro.Word.TableCell tableCell = null;
		for (int i = 0; i < table.Rows.Count; i++)
		{
			tableRow = table.Rows[i];
			float left = 0f;
			for (int j = 0; j < tableRow.Cells.Count; j++)
			{
				tableCell = tableRow.Cells[j];
				SetCellSpan(boundaries, left, tableCell);
				left = ((tableCell.c_JWX != 100f) ? (left + (float)Math.Round((double)(tableCell.Width / 20f), 1)) : (left + (float)Math.Round(tableCell.Width, 1)));
			}
		}
		ComponentPro.Word.Paddings paddings = ((layoutElement as ComponentPro.Word.Table).TableFormat.Paddings);
		if (paddings.c_LVX && table.XmlFormat.c_TWX != string.Empty)
		{
			paddings.Left = 5.4f;
			paddings.Right = 5.4f;
			paddings.Top = 0f;
			paddings.Bottom = 0f;
		}
		AdjustTableBounds(ref bounds);
		// A positive c_PYL on the grid info caps the area height.
		if (GridLayoutInfo.c_PYL > 0f && format.c_PYL < bounds.Height)
		{
			bounds.Height = format.c_PYL;
		}
		CreateLayoutArea(bounds, paddings);
	}

	/// <summary>
	/// Passes the row's exact-height flag and the cell's content left edge (x plus left padding and
	/// margin) to the cell layouter, then wraps the result so the row holds one wrapper per cell
	/// with the content's bounds.
	/// </summary>
	private void LayoutCell(ElementLayouter cellLayouter, RectangleF cellBounds)
	{
		(cellLayouter.WidgetLayoutInfo as TableLayoutInfoBase).HasExactHeight = (rowLayout.Widget.WidgetLayoutInfo as TableLayoutInfoBase).HasExactHeight;
		(cellLayouter.WidgetLayoutInfo as TableLayoutInfoBase).CellLeft = (float)((double)cellBounds.X + cellLayouter.WidgetLayoutInfo.Paddings.Left + cellLayouter.WidgetLayoutInfo.Margins.Left);
		LaidOutWidget contentLayout = cellLayouter.Layout(cellBounds);
		LaidOutWidget wrapper = new LaidOutWidget(cellLayouter.Widget, contentLayout.Bounds.Location);
		wrapper.Children.Add(contentLayout);
		wrapper.Bounds = contentLayout.Bounds;
		cellLayout = wrapper;
	}

	/// <summary>
	/// Returns the width to add to a cell's own grid column. It sums following cells marked as
	/// horizontal merge continuations. A cell spanning several grid columns discards that sum and
	/// adds the next c_RV0 - 1 grid widths, advancing spannedColumns: a first cell spanning 3 adds
	/// columns 1 and 2, and the next cell then reads grid column 3.
	/// </summary>
	private double GetMergedWidth()
	{
		double width = 0.0;
		ComponentPro.Word.TableCell tableCell = table.Rows[CurrentRowIndex].Cells[cellIndex];
		ComponentPro.Word.TableCell nextCell = null;
		int next = cellIndex + 1;
		if (cellIndex < table.Rows[CurrentRowIndex].Cells.Count - 1)
		{
			nextCell = table.Rows[CurrentRowIndex].Cells[next];
		}
		while (nextCell != null && nextCell.CellFormat.HorizontalMerge == ComponentPro.Word.CellMerge.Continue)
		{
			width += nextCell.Width;
			next++;
			if (next < table.Rows[CurrentRowIndex].Cells.Count)
			{
				nextCell = table.Rows[CurrentRowIndex].Cells[next];
			}
			else
			{
				nextCell = null;
			}
		}
		if (tableCell.c_RV0 > 1)
		{
			width = 0.0;
			gridColumnIndex = cellIndex + spannedColumns + 1;
		}
		for (int i = 0; i < tableCell.c_RV0 - 1; i++)
		{
			width += columnWidths[gridColumnIndex++];
			spannedColumns++;
		}
		return width;
	}

	/// <summary>
	/// Moves to the next cell. On the resumed row it prefers the split remainder saved for that
	/// cell and falls back to the cell itself when no remainder was saved.
	/// </summary>
	private ElementLayouter CreateNextCellLayouter()
	{
		if (cellIndex + 1 < table.Rows[CurrentRowIndex].Cells.Count)
		{
			cellIndex++;
			ILayoutWidgetContainer cell = null;
			if (continuation != null && continuation.SplitCells != null && CurrentRowIndex == continuation.RowIndex - 1)
			{
				cell = continuation.SplitCells[cellIndex];
			}
			if (cell == null)
			{
				cell = TableWidget.c_HL2(CurrentRowIndex, cellIndex);
			}
			return ElementLayouter.CreateLayouter(cell, layoutOwner);
		}
		return null;
	}

	/// <summary>
	/// Sorts the cell layouter's outcome: LayoutState.A adds the wrapper directly, B goes to
	/// HandleCellOverflow, C to HandleCellSplit and D to AddCellLayout.
	/// </summary>
	private void HandleCellResult(ElementLayouter cellLayouter)
	{
		switch (cellLayouter.State)
		{
		case LayoutState.A:
			rowLayout.Children.Add(cellLayout);
			c_VJ5 = true;
			break;
		case LayoutState.B:
			HandleCellOverflow(cellLayouter);
			break;
		case LayoutState.C:
			HandleCellSplit(cellLayouter);
			break;
		case LayoutState.D:
			AddCellLayout(cellLayouter);
			break;
		}
	}

	/// <summary>
	/// An exact-height row keeps the cell whole and sets the table state to LayoutState.A.
	/// Otherwise the cell and row are marked split, the remainder is stored, and rowSplitState is
	/// set on the first split so CommitRow records the continuation.
	/// </summary>
	private void HandleCellSplit(ElementLayouter cellLayouter)
	{
		TableLayoutInfoBase rowFormat = rowLayout.Widget.WidgetLayoutInfo as TableLayoutInfoBase;
		if (rowFormat.HasExactHeight)
		{
			AddCellLayout(cellLayouter);
			layoutState = LayoutState.A;
			return;
		}
		(cellLayout.Widget.WidgetLayoutInfo as TableLayoutInfoBase).IsSplit = true;
		rowFormat.IsSplit = true;
		AddCellLayout(cellLayouter);
		if (rowSplitState == default(LayoutState))
		{
			rowSplitState = LayoutState.C;
		}
	}

	/// <summary>
	/// A cell taller than the whole area fits only in an exact-height row, which gets the absolute
	/// row height when it is empty; otherwise layout stops. A cell that simply ran out of room is
	/// split when later rows exist, and the table stops either way.
	/// </summary>
	private void HandleCellOverflow(ElementLayouter cellLayouter)
	{
		if (cellLayouter.IsTallerThanArea)
		{
			TableLayoutInfoBase rowFormat = rowLayout.Widget.WidgetLayoutInfo as TableLayoutInfoBase;
			if (rowFormat.HasExactHeight)
			{
				if (cellLayout.Bounds.Height == 0f)
				{
					RectangleF cellBounds = cellLayout.Bounds;
					cellBounds.Height = (float)Math.Abs(rowFormat.c_BSH);
					cellLayout.Bounds = cellBounds;
				}
				AddCellLayout(cellLayouter);
			}
			else
			{
				layoutState = LayoutState.B;
			}
		}
		else if (CurrentRowIndex < TableWidget.c_ZM2 - 1)
		{
			HandleCellSplit(cellLayouter);
			layoutState = LayoutState.B;
		}
		else
		{
			layoutState = LayoutState.B;
		}
	}

	/// <summary>
	/// Only rows without exact height record a remainder: the layouter's own SplitContainerRest, or
	/// a wrapper around the whole cell. A merge-start cell doesn't size the row; its height plus
	/// bottom margin and vertical paddings goes to pendingHeights for the row ending the merge.
	/// Merge continuations don't size the row either.
	/// </summary>
	private void AddCellLayout(ElementLayouter cellLayouter)
	{
		if (!(rowLayout.Widget.WidgetLayoutInfo as TableLayoutInfoBase).HasExactHeight)
		{
			splitCells[cellIndex] = ((cellLayouter.NextContent is SplitContainerRest) ? (cellLayouter.NextContent as SplitContainerRest) : new SplitContainerRest(cellLayouter.Widget as ILayoutWidgetContainer));
			(splitCells[cellIndex].WidgetLayoutInfo as TableLayoutInfoBase).IsSplit = true;
		}
		rowLayout.Children.Add(cellLayout);
		TableLayoutInfoBase cellFormat = cellLayout.Widget.WidgetLayoutInfo as TableLayoutInfoBase;
		if (cellFormat.StartsHorizontalMerge)
		{
			pendingHeights[cellIndex] = (double)cellLayout.Bounds.Height + cellFormat.Margins.Bottom + cellFormat.Paddings.Bottom + cellFormat.Paddings.Top;
		}
		else if (!cellFormat.ContinuesVerticalMerge)
		{
			ExtendRowBounds(cellLayouter);
		}
		c_VJ5 = true;
	}

	/// <summary>
	/// Hands the committed row's bottom edge to layoutArea.c_NA5; called only after CommitRow
	/// appends a row.
	/// </summary>
	private void ConsumeRowHeight()
	{
		layoutArea.c_NA5(rowLayout.Bounds.Bottom);
	}

	/// <summary>
	/// Computes the area for the current cell. X starts left of the free area by the first cell's
	/// left padding and moves right by the preceding cells' widths. The last cell is stretched or
	/// shrunk toward the table width, for example from 80 to 100 when the table is 300 and earlier
	/// cells take 200. Merge starts get the merged width, and the height follows the row rule.
	/// </summary>
	private WidgetLayoutArea GetCellBounds(bool mergeHorizontally)
	{
		RectangleF available = layoutArea.FreeArea;
		available.X = AdjustForCellPadding(available.X);
		float offset = 0f;
		float tableWidth = ((table.Rows[CurrentRowIndex].Cells[cellIndex].c_JWX != 100f) ? (table.Width / 20f) : table.Width);
		double width = table.Rows[CurrentRowIndex].Cells[cellIndex].Width;
		if (table.Rows[CurrentRowIndex].Cells[cellIndex].GridSpan > 1 && table.Rows[CurrentRowIndex].Cells[cellIndex].GridSpan <= columnWidths.Length && table.Rows[CurrentRowIndex].Cells.Count < columnWidths.Length)
		{
			width = GetSpannedWidth();
		}
		if (table.Rows[CurrentRowIndex].Cells[cellIndex].c_JWX != 100f)
		{
			width /= 20.0;
		}
		for (int i = 0; i < cellIndex; i++)
		{
			ComponentPro.Word.TableCell tableCell = table.Rows[CurrentRowIndex].Cells[i];
			offset = ((table.Rows[CurrentRowIndex].Cells[i].c_JWX != 100f) ? (offset + tableCell.Width / 20f) : (offset + tableCell.Width));
		}
		double x;
		if (offset == 0f)
		{
			x = (double)available.X + columnOffsets[cellIndex];
		}
		else
		{
			x = offset + available.X;
			if (table.Rows[CurrentRowIndex].Cells.Count == cellIndex + 1)
			{
				if (table.Width < Convert.ToSingle(x) + Convert.ToSingle(width))
				{
					float growth = Convert.ToSingle(tableWidth - (offset + width));
					width += growth;
				}
				if (table.Width > Convert.ToSingle(x) + Convert.ToSingle(width))
				{
					float shrink = Convert.ToSingle(tableWidth - (offset + width));
					if (width > shrink)
					{
						width += shrink;
					}
				}
			}
		}
		double y = available.Y;
		double height = available.Height;
		// mergeHorizontally comes from the cell's StartsVerticalMerge flag.
		if (mergeHorizontally)
		{
			if (table.Rows[CurrentRowIndex].Cells[cellIndex].CellFormat.HorizontalMerge == ComponentPro.Word.CellMerge.Start)
			{
				// A merge start in the last cell fills the remaining free width plus row paddings,
				// and this width is written back into the cell's Width.
				if (table.Rows[CurrentRowIndex].Cells.Count == cellIndex + 1)
				{
					float precedingWidth = 0f;
					for (int j = 0; j < cellIndex; j++)
					{
						precedingWidth += table.Rows[CurrentRowIndex].Cells[j].Width;
					}
					width = layoutArea.FreeArea.Width - precedingWidth + table.Rows[CurrentRowIndex].RowFormat.Paddings.Left + table.Rows[CurrentRowIndex].RowFormat.Paddings.Right;
					table.Rows[CurrentRowIndex].Cells[cellIndex].Width = Convert.ToSingle(width);
				}
				else if (table.Rows[CurrentRowIndex].Cells[cellIndex + 1].CellFormat.HorizontalMerge == ComponentPro.Word.CellMerge.Continue)
				{
					// Sums the start and every continuation after it: a start at 1 with
					// continuations at 2 and 3 in a four-cell row gives the widths of cells 1, 2
					// and 3.
					int last = cellIndex;
					float mergedWidth = 0f;
					while (last + 1 < table.Rows[CurrentRowIndex].Cells.Count && table.Rows[CurrentRowIndex].Cells[last + 1].CellFormat.HorizontalMerge == ComponentPro.Word.CellMerge.Continue)
					{
						mergedWidth += table.Rows[CurrentRowIndex].Cells[last].Width;
						last++;
					}
					if (table.Rows[CurrentRowIndex].Cells.Count > last && table.Rows[CurrentRowIndex].Cells[last].CellFormat.HorizontalMerge == ComponentPro.Word.CellMerge.Continue)
					{
						mergedWidth += table.Rows[CurrentRowIndex].Cells[last].Width;
					}
					width = mergedWidth;
				}
				else
				{
					width = table.Rows[CurrentRowIndex].Cells[cellIndex].Width;
				}
			}
			else
			{
				width = table.Rows[CurrentRowIndex].Cells[cellIndex].Width;
			}
		}
		TableLayoutInfoBase rowFormat = rowLayout.Widget.WidgetLayoutInfo as TableLayoutInfoBase;
		bool exactHeight = rowFormat.HasExactHeight;
		// Exact rows use c_BSH as the area height; other rows get height 0 when the free height is
		// below c_BSH.
		if (exactHeight)
		{
			height = rowFormat.c_BSH;
		}
		else if (height < rowFormat.c_BSH)
		{
			height = 0.0;
		}
		RectangleF cellBounds = new RectangleF((float)x, (float)y, (float)width, (float)height);
		return new WidgetLayoutArea(cellBounds);
	}

	/// <summary>
	/// Finds the cell's first grid column by adding the GridSpans of earlier cells, then returns
	/// the distance between table.Columns at that index and at that index plus the span, divided by
	/// 20. Spans 1 and 2 with cellIndex 1 give Columns[3] minus Columns[1].
	/// </summary>
	private double GetSpannedWidth()
	{
		int gridIndex = 0;
		if (cellIndex > 0)
		{
			for (int i = 0; i < cellIndex; i++)
			{
				gridIndex += table.Rows[CurrentRowIndex].Cells[i].GridSpan;
			}
		}
		else
		{
			gridIndex = cellIndex;
		}
		return (table.Columns[gridIndex + table.Rows[CurrentRowIndex].Cells[cellIndex].GridSpan] - table.Columns[gridIndex]) / 20f;
	}

	/// <summary>
	/// Moves x left by the row's first cell's left padding. The table padding is used when the cell
	/// shares it. When the value is -0.05, or 5.4 without being set, the row padding is used if
	/// set, then the padding of c_APW's table if set, then 5.4. Otherwise the cell's own value is
	/// used.
	/// </summary>
	private float AdjustForCellPadding(float x)
	{
		ComponentPro.Word.TableCell tableCell = table.Rows[CurrentRowIndex].Cells[cellIndex];
		if (tableCell.OwnerRow.Cells[0].CellFormat.SamePaddingsAsTable)
		{
			x -= table.TableFormat.Paddings.Left;
		}
		else if (tableCell.OwnerRow.Cells[0].CellFormat.Paddings.Left == -0.05f || (tableCell.OwnerRow.Cells[0].CellFormat.Paddings.Left == 5.4f && !tableCell.OwnerRow.Cells[0].CellFormat.Paddings.IsSet(1)))
		{
			if (tableCell.OwnerRow.RowFormat.Paddings.HasKey(1))
			{
				x -= tableCell.OwnerRow.RowFormat.Paddings.Left;
			}
			else if (tableCell.OwnerRow.c_APW.TableFormat.Paddings.HasKey(1))
			{
				x -= tableCell.OwnerRow.c_APW.TableFormat.Paddings.Left;
			}
			else
			{
				x -= 5.4f;
			}
		}
		else
		{
			x -= tableCell.OwnerRow.Cells[0].CellFormat.Paddings.Left;
		}
		return x;
	}

	/// <summary>
	/// Stretches the table result to the committed row's width plus the table's side paddings and
	/// down to the row's bottom plus the bottom padding.
	/// </summary>
	private void UpdateTableBounds()
	{
		RectangleF tableBounds = layoutResult.Bounds;
		RectangleF rowBounds = rowLayout.Bounds;
		tableBounds.Width = rowBounds.Width + (float)(TableWidget.WidgetLayoutInfo.Paddings.Left + TableWidget.WidgetLayoutInfo.Paddings.Right);
		tableBounds.Height = rowLayout.Bounds.Bottom - tableBounds.Top + (float)TableWidget.WidgetLayoutInfo.Paddings.Bottom;
		layoutResult.Bounds = tableBounds;
	}

	/// <summary>
	/// Walks rows upward from the one above; returns true when a row has too few cells to reach
	/// column + 1, or its cell at column starts a merge.
	/// </summary>
	private bool IsCoveredByMergeAbove(int row, int column)
	{
		for (bool hasPrevious = row > 0; hasPrevious; hasPrevious = row > 0)
		{
			LaidOutWidget previousRow = layoutResult.Children[row - 1];
			if (previousRow.Children.Count - 1 <= column || (previousRow.Children[column].Widget.WidgetLayoutInfo as TableLayoutInfoBase).StartsHorizontalMerge)
			{
				return true;
			}
			row--;
		}
		return false;
	}

	/// <summary>
	/// Sets the table width in c_VQH and the X position. Without fixed columns an over-wide table
	/// shrinks to the bounds minus paddings. When every cell of row 0 (CurrentRowIndex is still -1
	/// here) is fixed, the width is their sum. The unfixed columns then share what the fixed ones
	/// leave: 300 wide with one fixed 100 among three gives 100 each.
	/// </summary>
	private void AdjustTableBounds(ref RectangleF bounds)
	{
		TableGridLayoutInfo format = GridLayoutInfo;
		bool hasFixedWidths = false;
		float fixedWidth = 0f;
		int fixedCount = 0;
		for (int i = 0; i < format.FixedColumns.Length; i++)
		{
			if (format.FixedColumns[i])
			{
				hasFixedWidths = true;
				fixedWidth += format.ColumnWidths[i];
				fixedCount++;
			}
		}
		if (!hasFixedWidths && (double)format.c_VQH > (double)bounds.Width)
		{
			format.c_VQH = bounds.Width - (float)format.LeftPadding - (float)format.RightPadding;
		}
		else if (fixedCount == table.Rows[CurrentRowIndex + 1].Cells.Count)
		{
			format.c_VQH = 0f;
			for (int j = 0; j < fixedCount; j++)
			{
				format.c_VQH += format.ColumnWidths[j];
			}
		}
		ComponentPro.Word.RowFormat rowFormat = table.LastRow.RowFormat;
		// The left indent applies only to left-aligned tables that don't float and aren't in a
		// text box; right and center alignment then use the free width left of c_VQH.
		if (table.IndentFromLeft != float.MinValue && rowFormat.HorizontalAlignment == default(ComponentPro.Word.RowAlignment) && !GridLayoutInfo.WrapTextAround && !table.IsTextBoxTable)
		{
			bounds.X += table.IndentFromLeft - rowFormat.Paddings.Left;
		}
		if ((rowFormat.HorizontalAlignment == ComponentPro.Word.RowAlignment.Right || (GridLayoutInfo.WrapTextAround && table.TableFormat.Positioning.HorizPositionAbs == ComponentPro.Word.AbsoluteHorizontalPosition.Right)) && !table.IsTextBoxTable)
		{
			bounds.X += bounds.Width - format.c_VQH - rowFormat.Paddings.Right;
		}
		else if ((rowFormat.HorizontalAlignment == ComponentPro.Word.RowAlignment.Center || (GridLayoutInfo.WrapTextAround && table.TableFormat.Positioning.HorizPositionAbs == ComponentPro.Word.AbsoluteHorizontalPosition.Center)) && !table.IsTextBoxTable)
		{
			bounds.X += (bounds.Width - format.c_VQH - rowFormat.Paddings.Right) / 2f;
		}
		bounds.Width = format.c_VQH;
		// When every column is fixed the divisor is zero; float division doesn't throw, and the
		// loop below assigns nothing.
		float sharedWidth = (format.c_VQH - fixedWidth) / (float)(format.ColumnWidths.Length - fixedCount);
		for (int k = 0; k < format.FixedColumns.Length; k++)
		{
			if (!format.FixedColumns[k])
			{
				format.ColumnWidths[k] = sharedWidth;
			}
		}
	}
}
