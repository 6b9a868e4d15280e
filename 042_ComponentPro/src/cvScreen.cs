/*
 * Keeps the terminal's character grid and scroll-back history, applies text and control characters
 * from the emulation at the cursor, and mirrors each change onto a TerminalGraphics surface
 * through Redraw and onto an optional Interop IScreen. Cells are stored row by row in `cells`,
 * with a second grid in `inactiveCells` that SetFontState swaps in. Buffer rows 0 to rows-1 are
 * the live screen and negative rows reach into `history`, where row -1 is history[0], the newest
 * line. `position` counts lines scrolled back, so screen row r is painted at view row r +
 * position, and selection, cursor and redraw code all convert through it. Shared state is guarded
 * by syncRoot, and history-length notifications to the window are raised after that lock is
 * released. Screenshots either serialize the cells as text, ANSI or HTML, or paint them into a
 * bitmap through the same Redraw path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security;
using System.Text;
using ComponentPro.Net.Terminal;

/// <summary>
/// Represents a virtual screen holding the content displayed in the terminal console.
/// </summary>
internal class cvScreen : ITerminalScreenBuffer, ITerminalScreen
{
	/// <summary>
	/// Sentinel for "nothing selected"; it lies outside the declared values, so every selection
	/// check tests (int)selectionMode &lt; 0.
	/// </summary>
	private const TextSelectionMode NoSelection = (TextSelectionMode)(-1);

	/// <summary>
	/// Occurs when virtual screen is resized.
	/// </summary>
	public event EventHandler Resized;

	/// <summary>
	/// Occurs when virtual screen is resizing.
	/// </summary>
	public event EventHandler Resizing;

	/// <summary>
	/// Exclusive bottom of the scroll region, one past its last row; ScrollAreaBottom subtracts 1
	/// to report it inclusively.
	/// </summary>
	private int scrollBottom;
	/// <summary>
	/// Inclusive first row of the scroll region; together with scrollBottom it decides whether
	/// ScrollUp moves the whole screen into history or only shifts a region.
	/// </summary>
	private int scrollTop;
	/// <summary>
	/// Null means RealBackgroundColor must recompute it; it is reset when the background color,
	/// palette or emulation state changes.
	/// </summary>
	private Color? cachedRealBackgroundColor;
	private CachedBrush backgroundBrush;
	private int foregroundColor;
	private BlinkMode blink;
	/// <summary>
	/// Brushes for palette indexes below 16, created on demand by GetBrush and owned here; higher
	/// indexes get throwaway brushes.
	/// </summary>
	private CachedBrush[] cachedBrushes;
	private TerminalGraphics graphics;
	private int cellHeight;
	private bool italic;
	/// <summary>
	/// Active grid in row-major order: the cell at (column, row) is cells[row * columns + column].
	/// </summary>
	private TerminalCell[] cells;
	/// <summary>
	/// The grid not currently shown; SetFontState swaps it with cells and ResizeBuffers resizes
	/// both together.
	/// </summary>
	private TerminalCell[] inactiveCells;
	private int cellWidth;
	private int pixelHeight;
	/// <summary>
	/// Cursor in screen cells; X may equal columns after Write fills the last column with
	/// auto-wrap, meaning a wrap is pending.
	/// </summary>
	private Point cursor;
	private Point hiddenCursor;
	private bool cursorHidden;
	private bool cursorVisible;
	/// <summary>
	/// Copied from graphics.IsDummy in SetGraphics; when set, pixel work such as FillBackground,
	/// ScrollGraphics and Redraw is skipped.
	/// </summary>
	private bool isDummyGraphics;
	/// <summary>
	/// Row of default cells sized to the current width; ResizeBuffers pads with it and Redraw uses
	/// blankRow[0] for columns past the end of a short history row.
	/// </summary>
	private TerminalCell[] blankRow;
	private TerminalFont font;
	private cvFontState fontState;
	private int backgroundColor;
	private int rows;
	/// <summary>
	/// Maximum history lines; when it is 0 or less, AppendRowToHistory and AppendRowsToHistory add
	/// nothing.
	/// </summary>
	private int historyMaxLength;
	/// <summary>
	/// Tab stop columns kept in ascending order, which the BinarySearch calls in GetNextTabStop,
	/// UpdateTabStops and PerformFunction rely on.
	/// </summary>
	private List<int> tabStops;
	private IntensityValue intensity;
	private bool disposed;
	/// <summary>
	/// While set, ScrollUp raises position for each line that scrolls out, so the view keeps
	/// showing the same content instead of following new output.
	/// </summary>
	private bool viewFrozen;
	private TrackMouse mouseTracking;
	private EmulationState emulationState;
	private TerminalPalette palette;
	private int cachedPaletteVersion;
	/// <summary>
	/// Number of lines the view is scrolled back into history, from 0 up to history.Count.
	/// </summary>
	private int position;
	/// <summary>
	/// Scratch array of four band rectangles reused by ClearUncoveredArea and AddRectanglesOutside
	/// to avoid allocating on each call.
	/// </summary>
	private Rectangle[] clipRectangles;
	/// <summary>
	/// Scroll-back lines with the newest at index 0; rows may be shorter than columns because
	/// GetRow trims trailing blanks.
	/// </summary>
	private readonly List<TerminalCell[]> history;
	private int pixelWidth;
	private int cachedSchemeVersion;
	private ComponentPro.Net.Terminal.Interop.IScreen screen;
	/// <summary>
	/// Selection corners in buffer rows (negative Y is history); the end cell is included, so
	/// drawing code adds 1 to selectionEnd.X.
	/// </summary>
	private Point selectionEnd;
	private TextSelectionMode selectionMode;
	private Point selectionStart;
	/// <summary>
	/// Buffer operations such as cursor moves, clears, scrolls and text writes used inside this
	/// class are routed through this reference.
	/// </summary>
	private readonly ITerminalScreenBuffer screenBuffer;
	private ConsoleUnderline underline;
	private int columns;
	private ITerminalWindow window;
	private int normalCursorColor;
	/// <summary>
	/// Lock object shared with callers through SyncRoot; Monitor locks are reentrant, so methods
	/// that lock can call each other while holding it.
	/// </summary>
	private readonly object syncRoot;

	/// <summary>
	/// Erases the screen and the history and sets the cursor position to top left corner.
	/// </summary>
	public void Reset()
	{
		((ITerminalScreen)this).SetCursorPosition(0, 0);
		// Zeroing position directly means the ScrollToPosition(0) inside Erase finds no position
		// change to scroll; Erase then clears the screen and history.
		position = 0;
		((ITerminalScreen)this).Erase(EraseMode.All);
	}

	/// <summary>
	/// Gets and sets the color of the cursor.
	/// </summary>
	public int NormalCursorColor
	{
		get
		{
			return normalCursorColor;
		}
		set
		{
			// The new color is stored before taking the lock; only the repaint of the cursor cell
			// happens under it, and only when the cursor is visible.
			normalCursorColor = value;
			lock (syncRoot)
			{
				if (cursorVisible)
				{
					// Adding position converts the cursor's screen row into the view row that
					// Redraw expects.
					Redraw(cursor.X, cursor.Y + position, 1, 1);
				}
			}
		}
	}

	/// <summary>
	/// Appends the row of characters to the terminal's scroll-back history.
	/// </summary>
	/// <param name="row">Row to be appended to history.</param>
	private void AppendRowToHistory(TerminalCell[] row)
	{
		// History is newest-first, so the row goes in at index 0 and the oldest lines fall off the
		// end.
		if (historyMaxLength > 0)
		{
			history.Insert(0, row);
			// Example with historyMaxLength 3: after inserting into 3 lines the count is 4 and
			// RemoveRange(3, 1) drops the oldest; at exactly 3 the range is empty.
			if (history.Count >= historyMaxLength)
			{
				history.RemoveRange(historyMaxLength, history.Count - historyMaxLength);
			}
		}
	}

	/// <summary>
	/// Appends rows of characters to the terminal's scroll-back history.
	/// </summary>
	/// <param name="rowsToAppend">Rows to be appended to history.</param>
	private void AppendRowsToHistory(IEnumerable<TerminalCell[]> rowsToAppend)
	{
		if (historyMaxLength > 0)
		{
			// InsertRange keeps the sequence's order, so the first element of rowsToAppend becomes
			// history[0]; Erase builds its list bottom row first for that reason.
			history.InsertRange(0, rowsToAppend);
			if (history.Count >= historyMaxLength)
			{
				history.RemoveRange(historyMaxLength, history.Count - historyMaxLength);
			}
		}
	}

	/// <summary>
	/// Called from ResizeBuffers before `columns` is updated, so `columns` still holds the old
	/// width when compared with newColumns.
	/// </summary>
	private void UpdateTabStops(int newColumns)
	{
		// Add tab stops for the new columns when the screen gets wider.
		if (newColumns > columns)
		{
			int tabStop;
			// Growing continues the 8-column pattern from the last existing stop; with no stops it
			// starts at 8.
			if (tabStops.Count == 0)
			{
				tabStop = 8;
			}
			else
			{
				tabStop = tabStops[tabStops.Count - 1] + 8;
			}
			// Example: width 80 to 100 with stops ending at 72 adds 80, 88 and 96; a last stop at
			// 75 would add 83, 91 and 99.
			while (tabStop < newColumns)
			{
				tabStops.Add(tabStop);
				tabStop += 8;
			}
			return;
		}

		// Remove tab stops outside of the screen when it gets narrower.
		if (newColumns < columns && tabStops.Count > 0)
		{
			// BinarySearch gives the first stop at or beyond the new width, either directly or as
			// the complement of the insertion point; that stop and every later one no longer fit.
			int index = tabStops.BinarySearch(newColumns);
			if (index < 0)
			{
				index = ~index;
			}
			// Index 0 means every stop is at or past the new width, so the list is emptied in one
			// call.
			if (index == 0)
			{
				tabStops.Clear();
				return;
			}
			// Example: stops 8, 16, 24 and new width 20 give insertion point 2, so only 24 is
			// removed.
			for (int i = tabStops.Count - 1; i >= index; i--)
			{
				tabStops.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Repaints the cursor cell so Redraw draws the cursor over it; used after operations that
	/// paint over the cursor's pixels.
	/// </summary>
	public void DrawCursor()
	{
		if (cursorVisible && !cursorHidden)
		{
			Redraw(cursor.X, cursor.Y + position, 1, 1);
		}
	}

	/// <summary>
	/// Checks that a cell rectangle lies fully inside the grid; right and bottom edges are
	/// exclusive, so with 80 columns left 70 and width 10 pass but width 11 fails.
	/// </summary>
	private bool IsInsideScreen(int left, int top, int width, int height)
	{
		if (left < 0 || top < 0 || width <= 0 || height <= 0)
		{
			return false;
		}
		// Negative or zero sizes were already rejected above, so only the far edges need checking
		// here.
		int right = left + width;
		if (right > columns)
		{
			return false;
		}
		int bottom = top + height;
		return bottom <= rows;
	}

	/// <summary>
	/// Clears the part of an area which is not covered by another area.
	/// </summary>
	private void ClearUncoveredArea(Rectangle area, Rectangle covered, List<Rectangle> cleared)
	{
		// An empty covered area means nothing was covered, and the whole area is cleared at once.
		if (covered.Width != 0 && covered.Height != 0)
		{
			// The four bands are the screen above covered, below it, and left and right of it
			// within its rows; each is intersected with area, so only the uncovered part of area
			// is cleared.
			clipRectangles[0] = new Rectangle(0, 0, columns, covered.Top);
			clipRectangles[1] = new Rectangle(0, covered.Bottom, columns, rows - covered.Bottom);
			clipRectangles[2] = new Rectangle(0, covered.Top, covered.Left, covered.Height);
			clipRectangles[3] = new Rectangle(covered.Right, covered.Top, columns - covered.Right, covered.Height);
			for (int i = 0; i < 4; i++)
			{
				Rectangle toClear = Rectangle.Intersect(clipRectangles[i], area);
				if (toClear.Width != 0 && toClear.Height != 0)
				{
					// The cleared pieces are recorded so ScrollArea can replay the same clears on
					// the IScreen after it releases the lock.
					if (cleared != null)
					{
						cleared.Add(toClear);
					}
					ClearRegion(toClear.X, toClear.Y, toClear.Width, toClear.Height);
				}
			}
			return;
		}
		ClearRegion(area.X, area.Y, area.Width, area.Height);
	}

	/// <summary>
	/// Requests that are not fully inside the grid are ignored silently.
	/// </summary>
	private void ClearRegion(int left, int top, int width, int height)
	{
		lock (syncRoot)
		{
			if (IsInsideScreen(left, top, width, height))
			{
				// The selection is dropped first, because the cells it covers are about to change.
				ClearSelection();
				ClearCells(left, top, width, height);
				// Cell coordinates are screen rows but FillBackground works in view rows, hence
				// the position offset.
				FillBackground(left, top + position, width, height);
				// The background fill paints over the cursor cell, so the cursor is drawn again
				// afterwards.
				DrawCursor();
			}
		}
	}

	/// <summary>
	/// Arguments are in cells and view rows; they are scaled to pixels before filling with the
	/// current real background color.
	/// </summary>
	private void FillBackground(int left, int top, int width, int height)
	{
		if (isDummyGraphics)
		{
			return;
		}
		if (disposed)
		{
			return;
		}
		Color color = RealBackgroundColor;
		// The brush is rebuilt only when RealBackgroundColor has changed, so repeated clears in
		// one color reuse it.
		if (backgroundBrush == null)
		{
			backgroundBrush = new CachedBrush(color);
		}
		else if (backgroundBrush.Color != color)
		{
			backgroundBrush.Dispose();
			backgroundBrush = new CachedBrush(color);
		}
		// Example with 8x16 cells: left 2, top 3 become pixel 16, 48, and a width of 10 cells
		// becomes 80 pixels.
		left *= cellWidth;
		top *= cellHeight;
		width *= cellWidth;
		height *= cellHeight;
		graphics.FillRectangle(backgroundBrush, left, top, width, height);
	}

	/// <summary>
	/// Fills the area of the active buffer with blank cells.
	/// </summary>
	private void ClearCells(int left, int top, int width, int height)
	{
		// Cleared cells take the current foreground and background colors but no text attributes;
		// IgnoreEndOfLine stays false from default, so cleared rows never count as wrapped.
		TerminalCell blank;
		blank = default(TerminalCell);
		blank.Character = ' ';
		blank.BackColor = backgroundColor;
		blank.ForeColor = foregroundColor;
		blank.Italic = false;
		blank.Underline = ConsoleUnderline.None;
		blank.Bold = false;
		blank.Blink = false;
		// No bounds check is done here; callers such as ClearRegion check with IsInsideScreen
		// first, and ScrollUp and SetFontState pass whole rows.
		int offset = top * columns + left;
		for (int row = 0; row < height; row++)
		{
			for (int column = 0; column < width; column++)
			{
				cells[offset + column] = blank;
			}
			offset += columns;
		}
	}

	/// <summary>
	/// Nothing is drawn when X equals columns, since a pending-wrap cursor sits beyond the last
	/// cell.
	/// </summary>
	private void EraseCursor()
	{
		if (cursorVisible && !cursorHidden && cursor.X < columns)
		{
			// Marking the cursor hidden for the duration of one Redraw paints the plain cell, then
			// the previous flag is restored.
			bool oldCursorHidden = cursorHidden;
			cursorHidden = true;
			Redraw(cursor.X, cursor.Y + position, 1, 1);
			cursorHidden = oldCursorHidden;
		}
	}

	/// <summary>
	/// Moves already painted pixels instead of redrawing them; all arguments are cells and view
	/// rows and are scaled to pixels first.
	/// </summary>
	private void ScrollGraphics(int left, int top, int width, int height, int destinationLeft, int destinationTop)
	{
		if (isDummyGraphics)
		{
			return;
		}
		if (disposed)
		{
			return;
		}
		left *= cellWidth;
		top *= cellHeight;
		width *= cellWidth;
		height *= cellHeight;
		destinationLeft *= cellWidth;
		destinationTop *= cellHeight;
		// graphics.Scroll yields the pixel areas it could not fill by copying, and each is
		// repainted from the cells.
		foreach (Rectangle invalid in graphics.Scroll(left, top, width, height, destinationLeft, destinationTop))
		{
			// Pixel bounds are widened to whole cells; example with 8-pixel cells: pixels 10 to 29
			// give left 10/8 = 1 and width 29/8 + 1 - 1 = 3, covering columns 1 to 3.
			int invalidLeft = invalid.Left / cellWidth;
			int invalidTop = invalid.Top / cellHeight;
			int invalidWidth = (invalid.Right - 1) / cellWidth + 1 - invalidLeft;
			int invalidHeight = (invalid.Bottom - 1) / cellHeight + 1 - invalidTop;
			Redraw(graphics, font, invalidLeft, invalidTop, invalidWidth, invalidHeight);
		}
	}

	/// <summary>
	/// Copies a block of cells to another place in the active grid.
	/// </summary>
	private void CopyCells(int left, int top, int width, int height, int destinationLeft, int destinationTop)
	{
		// Copying through a temporary array keeps overlapping source and destination from
		// overwriting rows before they are read.
		TerminalCell[] area = new TerminalCell[width * height];
		for (int row = 0; row < height; row++)
		{
			Array.Copy(cells, (row + top) * columns + left, area, row * width, width);
		}
		for (int row = 0; row < height; row++)
		{
			Array.Copy(area, row * width, cells, (row + destinationTop) * columns + destinationLeft, width);
		}
	}

	/// <summary>
	/// The new surface is resized to the current pixel size right away so it matches the grid
	/// before anything is drawn.
	/// </summary>
	public void SetGraphics(TerminalGraphics value)
	{
		graphics = value;
		graphics.Resize(pixelWidth, pixelHeight);
		isDummyGraphics = graphics.IsDummy;
	}

	/// <summary>
	/// Sets the maximum number of lines kept in history.
	/// </summary>
	/// <param name="value">Value to set.</param>
	/// <param name="notify">Whether to notify the window about history length change.</param>
	public bool SetHistoryMaxLength(int value, bool notify)
	{
		// Returns true when the view position or the history length changed; the window is told
		// only when notify is set.
		bool historyChanged = false;
		int newHistoryMaxLength;
		lock (syncRoot)
		{
			// The view is moved back to the bottom first, so position never points past a history
			// that is about to shrink.
			historyChanged = ScrollToPosition(0);
			if (historyMaxLength != value)
			{
				historyMaxLength = value;
				newHistoryMaxLength = value;
				// In the alternate state the history also holds the rows pushed there by
				// SetFontState, so the trim allows rows extra lines beyond the limit.
				if (fontState == cvFontState.Alternate)
				{
					newHistoryMaxLength += rows;
				}
				if (history.Count > newHistoryMaxLength)
				{
					ClearSelection();
					history.RemoveRange(newHistoryMaxLength, history.Count - newHistoryMaxLength);
					historyChanged = true;
				}
			}
		}
		if (notify)
		{
			if (historyChanged)
			{
				window.OnHistoryLengthChanged();
			}
		}
		return historyChanged;
	}

	/// <summary>
	/// Sets the number of scrolled up lines.
	/// </summary>
	public bool SetPosition(int value, bool notify)
	{
		// ScrollToPosition clamps the value to the range 0 to history.Count, so out-of-range
		// requests scroll to the nearest end.
		bool changed;
		lock (syncRoot)
		{
			changed = ScrollToPosition(value);
		}
		if (notify)
		{
			if (changed)
			{
				window.OnHistoryLengthChanged();
			}
		}
		return changed;
	}

	/// <summary>
	/// Returns a brush for a palette index; indexes below 16 come from the shared cache and must
	/// not be disposed by the caller.
	/// </summary>
	private CachedBrush GetBrush(int color)
	{
		CachedBrush brush;
		// Indexes 16 and above get a new brush on each call, which the caller owns and must
		// dispose, as Redraw does when it switches or finishes.
		if (color >= 16)
		{
			brush = new CachedBrush(palette.GetColor(color));
		}
		else
		{
			if (cachedBrushes[color] == null)
			{
				cachedBrushes[color] = new CachedBrush(palette.GetColor(color));
			}
			brush = cachedBrushes[color];
		}
		return brush;
	}

	/// <summary>
	/// Sets the font used by the console to draw characters.
	/// </summary>
	public void SetFont(TerminalFont value)
	{
		// A null font is treated as a 1x1 pixel cell, so pixel sizes equal the grid size in cells.
		int newPixelWidth = columns * (value != null ? value.Width : 1);
		int newPixelHeight = rows * (value != null ? value.Height : 1);
		lock (syncRoot)
		{
			font = value;
			if (value != null)
			{
				cellWidth = font.Width;
				cellHeight = font.Height;
			}
			else
			{
				cellWidth = 1;
				cellHeight = 1;
			}
			pixelWidth = newPixelWidth;
			pixelHeight = newPixelHeight;
			graphics.Resize(pixelWidth, pixelHeight);
		}
	}

	/// <summary>
	/// Unlike ClearCells, the template uses fixed palette indexes 0 and 7 rather than the current
	/// colors, so padding added on resize does not depend on the current attributes.
	/// </summary>
	private static TerminalCell[] CreateBlankRow(int width)
	{
		TerminalCell template;
		template = default(TerminalCell);
		template.Character = ' ';
		template.BackColor = 0;
		template.ForeColor = 7;
		template.Italic = false;
		template.Underline = ConsoleUnderline.None;
		template.Bold = false;
		template.Blink = false;
		TerminalCell[] rowCells = new TerminalCell[width];
		for (int i = 0; i < width; i++)
		{
			rowCells[i] = template;
		}
		return rowCells;
	}

	/// <summary>
	/// After disposed is set, FillBackground, ScrollGraphics and Redraw return early, so later
	/// calls do no drawing.
	/// </summary>
	public void Dispose()
	{
		lock (syncRoot)
		{
			if (backgroundBrush != null)
			{
				backgroundBrush.Dispose();
			}
			if (disposed)
			{
				return;
			}
			// Only cached brushes are disposed here; brushes for indexes of 16 or more are owned
			// and disposed by the code that created them.
			ClearCachedBrushes();
			graphics.Dispose();
			disposed = true;
		}
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Fills the screen with the alignment test pattern.
	/// </summary>
	private void FillWithAlignmentPattern(ScreenFunction function)
	{
		// Only ScreenFunction.AlignmentTest is accepted; any other value throws after the
		// selection has already been cleared.
		TerminalCell pattern;
		lock (syncRoot)
		{
			ClearSelection();
			if (function != ScreenFunction.AlignmentTest)
			{
				throw new ArgumentOutOfRangeException("feature", function, "Argument is out of range of valid values.");
			}
			// Every cell in the active grid becomes 'E' with foreground 7; the other fields keep
			// their default values, including background 0.
			pattern = default(TerminalCell);
			pattern.Character = 'E';
			pattern.ForeColor = 7;
			for (int i = 0; i < cells.Length; i++)
			{
				cells[i] = pattern;
			}
			// The pixel surface and the IScreen are both updated, since this path writes cells
			// directly instead of going through Write.
			Redraw(0, 0, columns, rows);
			WriteAreaToScreen(0, 0, columns, rows);
		}
	}

	/// <summary>
	/// Gets the start or end of the word or line containing the specified position.
	/// </summary>
	public Point GetSelectionBoundary(Point point, SelectionUnit unit, bool start)
	{
		// Expands a point to the boundary of its word or line; the result is used by SetSelection
		// for word and line units.
		lock (syncRoot)
		{
			switch (unit)
			{
				// Character units need no expansion.
				case SelectionUnit.Character:
					return point;
				// Line units span from column 0 to the last column of the same row.
				case SelectionUnit.Line:
					return new Point(start ? 0 : columns - 1, point.Y);
				// Any other unit selects a word: the scan covers cells with the same
				// GetCharacterClass as the starting cell.
				default:
					// Points outside the screen and the stored history are returned unchanged.
					if (point.Y >= -history.Count && point.Y < rows && point.X >= 0 && point.X < columns)
					{
						// History rows are separate arrays with offset 0, while screen rows share
						// the cells array and use Y * columns as offset.
						TerminalCell[] line;
						int lineOffset;
						if (point.Y < 0)
						{
							line = history[-point.Y - 1];
							lineOffset = 0;
						}
						else
						{
							line = cells;
							lineOffset = point.Y * columns;
						}
						// Example: in "foo-bar.txt" every character is class 2, so a word
						// selection covers the whole run, while a comma is class 1 and stops it.
						int characterClass = GetCharacterClass(line, lineOffset + point.X);
						// The start scan walks left; at column 0 it may continue onto the line
						// above when that line ended in an automatic wrap.
						if (start)
						{
							Point result = point;
							for (int column = point.X; column >= 0; column--)
							{
								if (GetCharacterClass(line, lineOffset + column) != characterClass)
								{
									break;
								}
								result.X = column;
								// Crossing up is allowed only if the line above is full width, its
								// last cell has IgnoreEndOfLine set by Write's wrap, and that cell
								// is in the same class.
								if (column == 0)
								{
									// Continue on the previous line if this one is its wrapped part.
									if (result.Y <= 0 && -result.Y < history.Count)
									{
										// For result.Y 0 the line above is history[0], and for -1
										// it is history[1], hence the index -result.Y.
										line = history[-result.Y];
										int last = line.Length - 1;
										if (line.Length < columns || !line[last].IgnoreEndOfLine || GetCharacterClass(line, last) != characterClass)
										{
											break;
										}
										column = columns - 1;
										result.Y -= 1;
										result.X = column;
									}
									else if (result.Y > 0 && line[lineOffset - 1].IgnoreEndOfLine && GetCharacterClass(line, lineOffset - 1) == characterClass)
									{
										// Within the screen, lineOffset - 1 is the last cell of
										// the previous row in the same cells array.
										column = columns - 1;
										lineOffset -= columns;
										result.Y -= 1;
										result.X = column;
									}
								}
							}
							return result;
						}
						else
						{
							// The end scan walks right; at the last column it may continue onto
							// the next line when this one was wrapped.
							Point result = point;
							for (int column = point.X; column < columns; column++)
							{
								if (GetCharacterClass(line, lineOffset + column) != characterClass)
								{
									break;
								}
								result.X = column;
								// Continuing needs the current line's last cell to carry
								// IgnoreEndOfLine and the next line's first cell to be in the same
								// class.
								if (column == columns - 1)
								{
									// Continue on the next line if it is the wrapped part of this one.
									if (result.Y < 0)
									{
										// A trimmed history row shorter than the width cannot have
										// wrapped, so the scan stops.
										if (line.Length < columns || !line[line.Length - 1].IgnoreEndOfLine)
										{
											break;
										}
										// The line after history row -1 is screen row 0 in cells;
										// deeper history rows continue into history[-result.Y -
										// 2].
										if (result.Y == -1)
										{
											line = cells;
										}
										else
										{
											line = history[-result.Y - 2];
										}
										if (GetCharacterClass(line, 0) != characterClass)
										{
											break;
										}
										column = 0;
										result.Y += 1;
										result.X = 0;
									}
									else if (result.Y < rows - 1 && line[lineOffset + column].IgnoreEndOfLine && GetCharacterClass(line, lineOffset + column + 1) == characterClass)
									{
										// Moving to the next screen row only shifts the offset,
										// because all screen rows live in the same array.
										lineOffset += columns;
										column = 0;
										result.Y += 1;
										result.X = 0;
									}
								}
							}
							return result;
						}
					}
					// Out-of-range points fall through to here unchanged.
					return point;
			}
		}
	}

	/// <summary>
	/// Mirrors one screen row to the IScreen, writing each run of cells that share foreground and
	/// background with a single SetColor and Write.
	/// </summary>
	private void WriteLineToScreen(int left, int top, int width)
	{
		if (screen == null)
		{
			return;
		}
		if (top >= 0 && top < rows && width > 0)
		{
			if (left + width > columns)
			{
				width = columns - left;
			}
			// Starting both colors at -1 forces the first cell to open a run; the i > 0 check
			// keeps an empty run from being written.
			int fore = -1;
			int back = -1;
			StringBuilder text = new StringBuilder();
			int index = top * columns + left;
			for (int i = 0; i < width; i++)
			{
				TerminalCell cell = cells[index];
				// Example: cells "ab" in one color and "c" in another write "ab" at left, then "c"
				// at left + 2.
				if (fore != cell.ForeColor || back != cell.BackColor)
				{
					if (i > 0)
					{
						screen.SetColor(fore, back);
						screen.Write(left, top, text.ToString());
						left += text.Length;
						text.Length = 0;
					}
					fore = cell.ForeColor;
					back = cell.BackColor;
				}
				text.Append(cell.Character);
				index++;
			}
			// The last run is written after the loop, since only a color change flushes inside it.
			screen.SetColor(fore, back);
			screen.Write(left, top, text.ToString());
		}
	}

	/// <summary>
	/// top is a screen row; the pixel redraw converts it to a view row by adding position, while
	/// the IScreen takes it unchanged.
	/// </summary>
	private void RedrawLine(int left, int top, int width)
	{
		if (screen != null)
		{
			WriteLineToScreen(left, top, width);
		}
		if (isDummyGraphics)
		{
			return;
		}
		Redraw(graphics, font, left, top + position, width, 1);
	}

	/// <summary>
	/// Mirrors a block of rows to the IScreen one row at a time.
	/// </summary>
	private void WriteAreaToScreen(int left, int top, int width, int height)
	{
		if (screen == null)
		{
			return;
		}
		// Only the first row is range-checked here; WriteLineToScreen skips each further row that
		// lies below the screen.
		if (top >= 0 && top < rows && width > 0 && height > 0)
		{
			for (int row = 0; row < height; row++)
			{
				WriteLineToScreen(left, top + row, width);
			}
		}
	}

	/// <summary>
	/// Disposes and clears every cached brush so GetBrush and InvalidateColorCache create fresh
	/// ones from the palette.
	/// </summary>
	private void ClearCachedBrushes()
	{
		for (int i = 0; i < cachedBrushes.Length; i++)
		{
			CachedBrush brush = cachedBrushes[i];
			if (brush != null)
			{
				brush.Dispose();
				cachedBrushes[i] = null;
			}
		}
	}

	/// <summary>
	/// Gets the class of the character used for word selection.
	/// </summary>
	/// <returns>0 for blanks, 1 for punctuation, 2 for word characters.</returns>
	private static int GetCharacterClass(TerminalCell[] line, int index)
	{
		// Indexes past a trimmed history row count as blanks, so word scans stop there.
		if (index >= line.Length)
		{
			return 0;
		}
		char character = line[index].Character;
		// Classes: 0 for space, control characters and DEL; 2 for letters, digits, any character
		// from 128 up, and - . / _; 1 for remaining punctuation.
		if (character > ' ' && character != 127)
		{
			if (character >= 128)
			{
				return 2;
			}
			if (char.IsLetterOrDigit(character))
			{
				return 2;
			}
			// These four characters are grouped with word characters, so paths and file names such
			// as a/b_c.d select as one word.
			switch (character)
			{
				case '-':
				case '.':
				case '/':
				case '_':
					return 2;
				default:
					return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Gets the used part of the row of the active buffer.
	/// </summary>
	private TerminalCell[] GetRow(int index)
	{
		// Returns a copy trimmed after the last cell that is not a blank space on background 0, so
		// history rows do not share memory with the live grid.
		int offset = index * columns;
		for (int column = columns - 1; column >= 0; column--)
		{
			// A space with a non-zero background counts as content; example: "ab" followed by
			// default blanks gives a 2-cell row, and an all-default row gives an empty array.
			if (cells[offset + column].Character != ' ' || cells[offset + column].BackColor != 0)
			{
				TerminalCell[] row = new TerminalCell[column + 1];
				Array.Copy(cells, offset, row, 0, column + 1);
				return row;
			}
		}
		return new TerminalCell[0];
	}

	/// <summary>
	/// Returns the first stop to the right of the cursor, or the right margin (columns) when there
	/// is none or the cursor is in the pending-wrap column.
	/// </summary>
	private int GetNextTabStop()
	{
		if (cursor.X >= columns || tabStops.Count == 0)
		{
			return columns;
		}
		// A negative result is the complement of the insertion point, so ~index - 1 is the last
		// stop left of the cursor; an exact hit keeps that stop's index and moves on to the next
		// one.
		int index = tabStops.BinarySearch(cursor.X);
		if (index < 0)
		{
			index = ~index - 1;
		}
		if (index + 1 < tabStops.Count)
		{
			return tabStops[index + 1];
		}
		return columns;
	}

	/// <summary>
	/// Gets the selected text.
	/// </summary>
	/// <returns>Selected text or null if no text is selected.</returns>
	public string GetSelectedText()
	{
		lock (syncRoot)
		{
			if ((int)selectionMode < 0)
			{
				return null;
			}
			// Walks the selection row by row, reading history rows for negative Y and active cells
			// otherwise, and joins them with newlines.
			StringBuilder builder = new StringBuilder();
			int row = selectionStart.Y;
			bool ignoreEndOfLine = false;
			// Rows at or past the bottom of the screen are never read, even when selectionEnd.Y is
			// clamped to rows.
			while (row <= selectionEnd.Y && row < rows)
			{
				int firstColumn;
				if (row == selectionStart.Y || selectionMode == TextSelectionMode.Block)
				{
					firstColumn = selectionStart.X;
				}
				else
				{
					firstColumn = 0;
				}
				int lastColumn;
				if (row == selectionEnd.Y || selectionMode == TextSelectionMode.Block)
				{
					lastColumn = selectionEnd.X;
				}
				else
				{
					lastColumn = columns - 1;
				}

				// History row -1 is history[0]; rows deeper than the stored history add nothing.
				if (row < 0)
				{
					int historyIndex = -row - 1;
					if (historyIndex < history.Count)
					{
						TerminalCell[] line = history[historyIndex];
						for (int column = firstColumn; column < line.Length && column <= lastColumn; column++)
						{
							TerminalCell cell = line[column];
							builder.Append(cell.Character);
							ignoreEndOfLine = cell.IgnoreEndOfLine;
						}
					}
				}
				else
				{
					// Screen rows are trimmed of trailing spaces so a copied line does not carry
					// the padding of the grid.
					int rowStart = row * columns;
					int lastCharacter = columns - 1;
					for (; lastCharacter >= 0 && cells[rowStart + lastCharacter].Character == ' '; lastCharacter--)
					{
					}
					for (int column = firstColumn; column <= lastCharacter && column <= lastColumn; column++)
					{
						TerminalCell cell = cells[rowStart + column];
						builder.Append(cell.Character);
						ignoreEndOfLine = cell.IgnoreEndOfLine;
					}
				}

				// A newline is added between rows unless the last copied cell was flagged as
				// wrapped, which rejoins long lines in stream mode; block mode always breaks.
				row++;
				// No newline follows the final row, so the loop ends with the text of that row.
				if (row <= selectionEnd.Y && (selectionMode == TextSelectionMode.Block || !ignoreEndOfLine))
				{
					builder.Append('\n');
				}
			}

			// An empty result is reported as null, the same as having no selection.
			if (builder.Length == 0)
			{
				return null;
			}

			// Keep only one trailing new line.
			bool lastCharIsNewline = builder[builder.Length - 1] == '\n';
			// Runs of trailing newlines collapse to one: "a\n\n\n" becomes "a\n", while "a" stays
			// without one.
			while (builder.Length > 0 && builder[builder.Length - 1] == '\n')
			{
				builder.Length -= 1;
			}
			if (lastCharIsNewline)
			{
				builder.Append('\n');
			}

			// Lines end in "\r\n" in the returned text.
			return builder.ToString().Replace("\n", "\r\n");
		}
	}

	/// <summary>
	/// Turns a selection range in buffer rows into one rectangle per row in view rows, ready for
	/// Redraw.
	/// </summary>
	private void AddSelectionRectangles(Point start, Point end, List<Rectangle> rectangles)
	{
		// A range that ends before it starts produces no rectangles.
		if (start.Y > end.Y || (start.Y == end.Y && start.X > end.X))
		{
			return;
		}

		// Example in stream mode with 80 columns: start (5,2), end (3,4) gives row 2 columns 5 to
		// 79, row 3 all columns, and row 4 columns 0 to 3.
		for (int row = start.Y; row <= end.Y; row++)
		{
			int firstColumn;
			if (row == start.Y || selectionMode == TextSelectionMode.Block)
			{
				firstColumn = start.X;
			}
			else
			{
				firstColumn = 0;
			}

			int lastColumn;
			if (row == end.Y || selectionMode == TextSelectionMode.Block)
			{
				// The end cell is inclusive, hence the + 1 for an exclusive rectangle edge.
				lastColumn = end.X + 1;
			}
			else
			{
				lastColumn = columns;
			}

			// Adding position moves buffer rows to view rows, matching the coordinates Redraw
			// works in.
			rectangles.Add(new Rectangle(firstColumn, row + position, lastColumn - firstColumn, 1));
		}
	}

	/// <summary>
	/// Collects the part of a block selection area not inside covered, so SetSelection repaints
	/// only the cells whose selected state changes.
	/// </summary>
	private void AddRectanglesOutside(Rectangle area, Rectangle covered, List<Rectangle> rectangles)
	{
		if (covered.Width != 0 && covered.Height != 0)
		{
			// The upper band starts at -historyMaxLength and the right band is extended by the
			// same amount, because selection rows can reach into history as negative numbers.
			clipRectangles[0] = new Rectangle(0, -historyMaxLength, columns, covered.Top + historyMaxLength);
			clipRectangles[1] = new Rectangle(0, covered.Bottom, columns, rows - covered.Bottom);
			clipRectangles[2] = new Rectangle(0, covered.Top, covered.Left, covered.Height);
			clipRectangles[3] = new Rectangle(covered.Right, covered.Top, columns - covered.Right, covered.Height + historyMaxLength);
			for (int i = 0; i < 4; i++)
			{
				Rectangle toDraw = Rectangle.Intersect(clipRectangles[i], area);
				if (toDraw.Width != 0 && toDraw.Height != 0)
				{
					// Each band is turned back into start and end points with
					// ScreenGeometry.GetEndPoint so it can go through AddSelectionRectangles.
					AddSelectionRectangles(toDraw.Location, ScreenGeometry.GetEndPoint(toDraw.Location, toDraw.Size), rectangles);
				}
			}
			return;
		}
		AddSelectionRectangles(area.Location, ScreenGeometry.GetEndPoint(area.Location, area.Size), rectangles);
	}

	/// <summary>
	/// Records the palette and scheme versions, which Redraw compares on each call to decide
	/// whether cached brushes are stale.
	/// </summary>
	private void InvalidateColorCache()
	{
		cachedPaletteVersion = palette.Version;
		ClearCachedBrushes();
		// Brush 0 is rebuilt at once because Redraw reads cachedBrushes[0] without a null check as
		// its starting and default background brush.
		cachedBrushes[0] = new CachedBrush(palette.GetColor(0));
		if (emulationState != null)
		{
			cachedSchemeVersion = emulationState.SchemeVersion;
		}
		cachedRealBackgroundColor = null;
	}

	/// <summary>
	/// Clears the screen and homes the cursor; ScreenToHistory first saves the screen into history,
	/// and All also drops all history.
	/// </summary>
	void ITerminalScreen.Erase(EraseMode mode)
	{
		bool historyChanged = false;
		lock (syncRoot)
		{
			int oldHistoryCount = history.Count;
			// Rows are gathered bottom first, so that after AppendRowsToHistory the top screen row
			// is the oldest of the new history lines.
			if (mode == EraseMode.ScreenToHistory)
			{
				List<TerminalCell[]> screenRows = new List<TerminalCell[]>();
				for (int row = 0; row < rows; row++)
				{
					screenRows.Insert(0, GetRow(row));
				}
				// Blank rows at the bottom of the screen are dropped, so erasing a mostly empty
				// screen adds only its used lines.
				int emptyRows = 0;
				for (; emptyRows < screenRows.Count && screenRows[emptyRows].Length == 0; emptyRows++)
				{
				}
				screenRows.RemoveRange(0, emptyRows);
				AppendRowsToHistory(screenRows);
			}
			// The cursor is homed and the whole grid cleared in every mode.
			screenBuffer.SetCursorPosition(0, 0);
			screenBuffer.Clear(0, 0, columns, rows);
			// Erasing all history also returns the view to the bottom, since no history is left to
			// show.
			if (mode == EraseMode.All)
			{
				ClearSelection();
				history.Clear();
				historyChanged = ScrollToPosition(0);
			}
			// Any change in the history count counts as a change, including lines added by
			// ScreenToHistory.
			historyChanged |= oldHistoryCount != history.Count;
		}
		// While the view is frozen, history-length notifications are held back; UnfreezeView sends
		// one when it ends.
		if (historyChanged && !viewFrozen)
		{
			window.OnHistoryLengthChanged();
		}
	}

	void ITerminalScreen.Clear(int left, int top, int width, int height)
	{
		// The IScreen is given the current colors first so its cleared cells match the blanks that
		// ClearCells writes.
		if (screen != null)
		{
			screen.SetColor(foregroundColor, backgroundColor);
			screen.Clear(left, top, width, height);
		}
		ClearRegion(left, top, width, height);
	}

	/// <summary>
	/// Handles the alignment test and the tab stop functions; tab stops are kept sorted so
	/// BinarySearch stays valid.
	/// </summary>
	void ITerminalScreen.PerformFunction(ScreenFunction function)
	{
		int index;
		lock (syncRoot)
		{
			switch (function)
			{
				case ScreenFunction.AlignmentTest:
					FillWithAlignmentPattern(function);
					break;
				// Only a stop exactly at the cursor column is removed; otherwise nothing happens.
				case ScreenFunction.ClearTabStop:
					if (tabStops.Count > 0)
					{
						index = tabStops.BinarySearch(cursor.X);
						if (index >= 0)
						{
							tabStops.RemoveAt(index);
						}
					}
					break;
				case ScreenFunction.ClearAllTabStops:
					tabStops.Clear();
					break;
				// An existing stop at the cursor is left alone, and a new one is inserted at the
				// complement of the search result to keep the list in order.
				case ScreenFunction.SetTabStop:
					if (tabStops.Count == 0)
					{
						tabStops.Add(cursor.X);
					}
					else
					{
						index = tabStops.BinarySearch(cursor.X);
						if (index < 0)
						{
							tabStops.Insert(~index, cursor.X);
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException("feature", function, "Argument is out of range of valid values.");
			}
		}
	}

	void ITerminalScreen.ScrollArea(int left, int top, int width, int height, int destinationLeft, int destinationTop)
	{
		// Cleared pieces are collected only when an IScreen exists, because they are replayed on
		// it after the lock is released.
		List<Rectangle> clearedAreas;
		if (screen != null)
		{
			clearedAreas = new List<Rectangle>();
		}
		else
		{
			clearedAreas = null;
		}

		lock (syncRoot)
		{
			// Both the source and the destination must lie fully inside the grid, or the call does
			// nothing.
			if (!IsInsideScreen(left, top, width, height))
			{
				return;
			}
			if (!IsInsideScreen(destinationLeft, destinationTop, width, height))
			{
				return;
			}

			ClearSelection();

			Rectangle sourceArea = new Rectangle(left, top, width, height);
			Rectangle destinationArea = new Rectangle(destinationLeft, destinationTop, width, height);
			Rectangle overlap = Rectangle.Intersect(sourceArea, destinationArea);

			// The cursor is erased before copying so its pixels are not carried along with the
			// scrolled image.
			EraseCursor();
			CopyCells(left, top, width, height, destinationLeft, destinationTop);

			// When scrolled back, screen rows appear position rows lower in the view, so the
			// bottom part of the area may lie below the view.
			if (position > 0)
			{
				// visibleRows is how many screen rows still fit in the view; if none do, no pixels
				// need moving or repainting.
				int visibleRows = rows - position;
				if (visibleRows > 0)
				{
					// Example: 24 rows, position 4, source top 10, destination top 9, height 12:
					// bottoms 22 and 21 against 20 visible rows give 2 hidden rows, so 10 rows are
					// scrolled as pixels and 2 are redrawn from the cells.
					int hiddenRows = Math.Min(Math.Max(0, Math.Max(sourceArea.Bottom, destinationArea.Bottom) - visibleRows), height);
					if (hiddenRows < height)
					{
						ScrollGraphics(left, top + position, width, height - hiddenRows, destinationLeft, destinationTop + position);
					}
					if (hiddenRows > 0)
					{
						Redraw(destinationLeft, destinationTop + position + height - hiddenRows, width, hiddenRows);
					}
				}
			}
			else
			{
				ScrollGraphics(left, top + position, width, height, destinationLeft, destinationTop + position);
			}

			// After the move, the part of the source not overlapped by the destination is cleared;
			// with no overlap the whole source is cleared.
			ClearUncoveredArea(sourceArea, overlap, clearedAreas);
			DrawCursor();
		}

		// The IScreen gets the same copy and then the same clears, in the order done on the grid.
		if (screen != null)
		{
			screen.SetColor(foregroundColor, backgroundColor);
			screen.Copy(left, top, destinationLeft, destinationTop, width, height);
			foreach (Rectangle area in clearedAreas)
			{
				screen.Clear(area.X, area.Y, area.Width, area.Height);
			}
		}
	}

	void ITerminalScreen.ReceiveServerInstruction(ServerInstructionReceivedEventArgs e)
	{
		window.OnServerInstructionReceived(e);
	}

	/// <summary>
	/// Clamps to the grid, so X here is never the pending-wrap column; example with 80 columns: 100
	/// becomes 79 and -3 becomes 0.
	/// </summary>
	void ITerminalScreen.SetCursorPosition(int left, int top)
	{
		lock (syncRoot)
		{
			int oldLeft = cursor.X;
			int oldTop = cursor.Y;

			// The previous cell and the new cell are both repainted so the cursor image moves.
			cursor.X = Math.Max(Math.Min(left, columns - 1), 0);
			cursor.Y = Math.Max(Math.Min(top, rows - 1), 0);

			if (cursorVisible && !cursorHidden)
			{
				Redraw(oldLeft, oldTop + position, 1, 1);
				Redraw(cursor.X, cursor.Y + position, 1, 1);
			}
		}
	}

	/// <summary>
	/// Takes zero-based inclusive rows, where bottom -1 means the last row, and stores the bottom
	/// as exclusive.
	/// </summary>
	void ITerminalScreen.SetScrollRegion(int top, int bottom)
	{
		lock (syncRoot)
		{
			// A bottom not below the top, other than -1, or a bottom beyond the last row throws.
			if (bottom <= top && bottom != -1)
			{
				throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");
			}
			if (bottom >= rows)
			{
				throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");
			}
			if (top < 0)
			{
				scrollTop = 0;
			}
			else
			{
				scrollTop = top;
			}
			// Example with 24 rows: (2, 20) stores top 2 and bottom 21, while (-5, -1) stores 0
			// and 24, the full screen.
			if (bottom < 0)
			{
				scrollBottom = rows;
			}
			else
			{
				scrollBottom = bottom + 1;
			}
		}
	}

	void ITerminalScreenBuffer.SetHistoryRow(int index, TerminalCell[] row)
	{
		// Out-of-range indexes are ignored.
		if (index >= 0 && index < history.Count)
		{
			history[index] = row;
		}
	}

	/// <summary>
	/// Switches between the normal and alternate grids, saving the normal screen into history on
	/// the way in and removing it on the way out.
	/// </summary>
	void ITerminalScreen.SetFontState(cvFontState state, bool clear)
	{
		bool historyChanged = false;
		lock (syncRoot)
		{
			// Requests for the current state do nothing, and states other than None and Alternate
			// are also ignored below.
			if (fontState == state)
			{
				return;
			}

			switch (state)
			{
				case cvFontState.None:
				case cvFontState.Alternate:
					ClearSelection();
					// The view returns to the bottom since the shown grid is about to change.
					if (position != 0)
					{
						position = 0;
						historyChanged = true;
					}

					if (state == cvFontState.Alternate)
					{
						// A change is reported only while the history count is below
						// historyMaxLength - 1.
						if (history.Count < historyMaxLength - 1)
						{
							historyChanged = true;
						}
						// The current screen rows are pushed newest-first, so the bottom screen
						// row becomes history[0].
						for (int row = 0; row < rows; row++)
						{
							history.Insert(0, GetRow(row));
						}
					}
					else
					{
						// Leaving the alternate state removes up to rows newest lines, the ones
						// pushed when entering it.
						history.RemoveRange(0, Math.Min(rows, history.Count));
						if (history.Count < historyMaxLength - 1)
						{
							historyChanged = true;
						}
					}

					// Swap active and inactive cells
					TerminalCell[] swapCells = cells;
					// Swapping the arrays keeps both grids, so returning to the other state shows
					// its earlier content.
					cells = inactiveCells;
					inactiveCells = swapCells;

					fontState = state;
					// With clear set, the newly active grid is blanked in the current colors
					// before being painted.
					if (clear)
					{
						ClearCells(0, 0, columns, rows);
					}
					Redraw(0, 0, columns, rows);
					// The IScreen is either cleared to match or rewritten from the swapped-in
					// cells.
					if (screen != null)
					{
						if (clear)
						{
							screen.SetColor(foregroundColor, backgroundColor);
							screen.Clear(0, 0, columns, rows);
						}
						else
						{
							WriteAreaToScreen(0, 0, columns, rows);
						}
					}
					break;
				default:
					return;
			}
		}

		if (historyChanged)
		{
			window.OnHistoryLengthChanged();
		}
	}

	void ITerminalScreen.Write(char character)
	{
		// A single character goes through the same Write path as a string.
		screenBuffer.Write(character.ToString());
	}

	void ITerminalScreenBuffer.AppendText(int row, int column, int length, StringBuilder text)
	{
		lock (syncRoot)
		{
			// Copies length characters of one row from column onward; characters past the right
			// edge come out as spaces, so with 80 columns, column 78 and length 5 give 2 cells and
			// 3 spaces.
			int offset = row * columns + column;
			int available = columns - column;
			for (int i = 0; i < available && i < length; i++)
			{
				text.Append(cells[offset + i].Character);
			}
			if (length > available)
			{
				text.Append(' ', length - available);
			}
		}
	}

	TerminalCell[] ITerminalScreenBuffer.GetHistoryRow(int index)
	{
		// Out-of-range indexes give null rather than throwing.
		if (index >= 0 && index < history.Count)
		{
			return history[index];
		}
		return null;
	}

	void ITerminalScreenBuffer.BeginUpdate()
	{
		// Starts a batch on the graphics; EndUpdate must follow.
		graphics.BeginUpdate();
		if (screen != null)
		{
			// The IScreen cursor is parked hidden at the origin while updates run, and EndUpdate
			// puts it back.
			screen.SetCursorPosition(0, 0, false);
		}
	}

	void ITerminalScreenBuffer.ShowCursor()
	{
		lock (syncRoot)
		{
			// Only a hidden cursor changes here; the cursor is drawn again only if it is also
			// visible.
			if (cursorHidden)
			{
				cursorHidden = false;
				if (cursorVisible)
				{
					DrawCursor();
				}
			}
		}
	}

	void ITerminalScreenBuffer.FreezeView()
	{
		lock (syncRoot)
		{
			// Freezing starts only when the view is at the bottom.
			if (!viewFrozen && position == 0)
			{
				viewFrozen = true;
			}
		}
	}

	void ITerminalScreenBuffer.UnfreezeView()
	{
		lock (syncRoot)
		{
			if (!viewFrozen)
			{
				return;
			}
			viewFrozen = false;
			// The view jumps back to the bottom, and the window is told even if the position did
			// not change.
			ScrollToPosition(0);
		}
		window.OnHistoryLengthChanged();
	}

	void ITerminalScreenBuffer.HideCursor()
	{
		lock (syncRoot)
		{
			// The cursor image is erased before the flag is set, because EraseCursor does nothing
			// once the cursor is hidden.
			if (!cursorHidden && cursorVisible)
			{
				EraseCursor();
				cursorHidden = true;
				// The cursor position at the time of hiding is kept in hiddenCursor.
				hiddenCursor = cursor;
			}
		}
	}

	void ITerminalScreenBuffer.EndUpdate()
	{
		if (screen != null)
		{
			int left = cursor.X;
			int top = cursor.Y;
			bool visible = cursorVisible;
			// A cursor in the pending-wrap column, or an invisible one, is shown to the IScreen as
			// hidden at the origin.
			if (left >= columns)
			{
				visible = false;
			}
			if (!visible)
			{
				left = 0;
				top = 0;
			}
			screen.SetCursorPosition(left, top, visible);
		}
		graphics.EndUpdate();
	}

	/// <summary>
	/// Writes text on the screen at the cursor position.
	/// </summary>
	/// <param name="text">Text to write.</param>
	void ITerminalScreenBuffer.Write(string text)
	{
		bool historyChanged = false;
		lock (syncRoot)
		{
			// With the cursor shown, the cell it leaves must be repainted too, so the dirty span
			// starts at the cursor column; otherwise it starts empty.
			bool showCursor = cursorVisible && !cursorHidden;
			// firstChangedColumn to lastChangedColumn is the dirty span on the current row,
			// repainted with one RedrawLine when the row changes or the text ends; last below
			// first means empty.
			int firstChangedColumn = cursor.X;
			int lastChangedColumn = cursor.X;
			if (!showCursor)
			{
				lastChangedColumn--;
			}

			// One cell template from the current attributes serves every character; only Character
			// and IgnoreEndOfLine change per character.
			TerminalCell newCell = default(TerminalCell);
			newCell.BackColor = backgroundColor;
			newCell.ForeColor = foregroundColor;
			newCell.Italic = italic;
			newCell.Underline = underline;
			newCell.Bold = intensity == IntensityValue.Bold;
			newCell.Blink = blink != BlinkMode.None;

			// index is also moved back by a deferred wrap, so the same character is processed
			// again on the next line.
			int index = 0;
			while (index < text.Length)
			{
				char newChar = text[index];
				bool lineBreak = false;
				bool printable = false;

				switch (newChar)
				{
					case '\t':
						// wasPastMargin records whether the cursor was already in the pending-wrap
						// column before the tab.
						bool wasPastMargin = cursor.X >= columns;
						cursor.X = GetNextTabStop();
						if (cursor.X >= columns)
						{
							// With DOS wrap, a tab that runs out of stops moves to the next line.
							if (emulationState.IsDosWrap)
							{
								lineBreak = true;
								break;
							}
							// With auto-wrap and a wrap already pending, the cursor stays in the
							// pending-wrap column instead of being pulled back.
							if (wasPastMargin && emulationState.IsAutoWrap)
							{
								if (cursor.X > columns)
								{
									lineBreak = true;
								}
								break;
							}
							// Otherwise a tab with no stops left parks on the last column.
							cursor.X = columns - 1;
						}
						// The dirty span grows to include the cell the cursor tab-moved to.
						lastChangedColumn = Math.Max(lastChangedColumn, cursor.X);
						break;
					case '\b':
					case '\x7F':
						// Both move one cell left; DEL also blanks the cell it lands on, while
						// backspace leaves it.
						if (cursor.X > 0)
						{
							cursor.X--;
							if (newChar == '\x7F')
							{
								newCell.Character = ' ';
								newCell.IgnoreEndOfLine = false;
								cells[cursor.Y * columns + cursor.X] = newCell;
							}
							firstChangedColumn = Math.Min(firstChangedColumn, cursor.X);
						}
						else if (cursor.Y > 0 && emulationState.IsBackspaceWrap)
						{
							// With backspace wrap at column 0, the dirty span of the current row
							// is flushed before moving to the last column of the row above.
							if (lastChangedColumn >= firstChangedColumn)
							{
								RedrawLine(firstChangedColumn, cursor.Y, lastChangedColumn - firstChangedColumn + 1);
							}
							// The span restarts on the new row at the last column, empty if the
							// cursor is not shown.
							firstChangedColumn = lastChangedColumn = columns - 1;
							if (!showCursor)
							{
								lastChangedColumn--;
							}
							cursor.Y--;
							cursor.X = columns - 1;
							if (newChar == '\x7F')
							{
								newCell.Character = ' ';
								newCell.IgnoreEndOfLine = false;
								cells[cursor.Y * columns + cursor.X] = newCell;
							}
						}
						break;
					// Both go to the line-break code below, which tells them apart: '\n' feeds a
					// line and keeps the column, '\r' returns to column 0.
					case '\n':
					case '\r':
						lineBreak = true;
						break;
					default:
						printable = true;
						break;
				}

				if (printable)
				{
					// Remap control characters to space.
					if (newChar < ' ')
					{
						// Control characters not handled above are written as spaces.
						newChar = ' ';
					}
					if (cursor.X >= columns)
					{
						// Deferred wrap: wrap first, then write the character again.
						index--;
						// A printable character arriving in the pending-wrap column wraps first;
						// moving index back makes the loop write it again on the new line.
						lineBreak = true;
					}
					else
					{
						newCell.Character = newChar;
						newCell.IgnoreEndOfLine = false;
						int cellIndex = cursor.Y * columns + cursor.X;
						int changedColumn = cursor.X;
						// With the cursor shown, the span reaches cursor.X + 1, so the cell the
						// cursor moves onto is repainted.
						if (showCursor)
						{
							lastChangedColumn = Math.Max(lastChangedColumn, cursor.X + 1);
						}
						else if (lastChangedColumn < changedColumn)
						{
							// Without a cursor, writing a space over a space of the same
							// background leaves the span unchanged; example on a blank row, "a "
							// marks only column 0 as dirty.
							if (newChar == ' ')
							{
								TerminalCell oldCell = cells[cellIndex];
								if (oldCell.Character == newChar && newCell.BackColor == oldCell.BackColor)
								{
									changedColumn = lastChangedColumn;
								}
							}
							lastChangedColumn = changedColumn;
						}

						cells[cellIndex] = newCell;
						cursor.X++;

						// Filling the last column: without auto-wrap the cursor stays there and
						// later characters overwrite it; with auto-wrap it waits in the
						// pending-wrap column, except under DOS wrap, which breaks the line at
						// once.
						if (cursor.X >= columns)
						{
							if (!emulationState.IsAutoWrap)
							{
								cursor.X = columns - 1;
							}
							else if (cursor.X > columns || emulationState.IsDosWrap)
							{
								lineBreak = true;
							}
						}
					}
				}

				if (lineBreak)
				{
					// A '\n' in the pending-wrap column is handled as the wrap itself, so the row
					// is marked as continued and only one line is advanced.
					if (cursor.X >= columns && newChar == '\n')
					{
						newChar = '\0';
					}

					// Wraps and '\r' go to column 0; wraps, but not '\r', also flag the row's last
					// cell so selection and copy treat the next row as its continuation.
					if (newChar != '\n')
					{
						if (newChar != '\r')
						{
							cells[cursor.Y * columns + columns - 1].IgnoreEndOfLine = true;
						}
						cursor.X = 0;
					}

					// line is the row just finished; its dirty span is flushed either before
					// scrolling or after the cursor moves.
					int line = cursor.Y;
					bool scrolled = false;
					if (newChar != '\r')
					{
						int nextLine = line + 1;
						// Reaching the bottom of the scroll region scrolls the region instead of
						// moving the cursor; the span is flushed and the cursor erased first,
						// because ScrollUp moves pixels.
						if (nextLine == scrollBottom)
						{
							if (lastChangedColumn >= firstChangedColumn)
							{
								RedrawLine(firstChangedColumn, line, lastChangedColumn - firstChangedColumn + 1);
							}
							EraseCursor();
							historyChanged |= ScrollUp();
							scrolled = true;
						}
						else if (nextLine >= rows)
						{
							// Below the scroll region, the cursor stays on the last row instead of
							// scrolling.
							cursor.Y = rows - 1;
						}
						else
						{
							cursor.Y = nextLine;
						}
					}

					// Rows that were scrolled already had their span flushed before ScrollUp.
					if (!scrolled && lastChangedColumn >= firstChangedColumn)
					{
						RedrawLine(firstChangedColumn, line, lastChangedColumn - firstChangedColumn + 1);
					}

					// The dirty span restarts at the cursor's new column on its new row.
					lastChangedColumn = firstChangedColumn = cursor.X;
					if (!showCursor)
					{
						lastChangedColumn--;
					}
				}

				index++;
			}

			// Whatever changed on the row where the text ended is repainted once here.
			if (lastChangedColumn >= firstChangedColumn)
			{
				RedrawLine(firstChangedColumn, cursor.Y, lastChangedColumn - firstChangedColumn + 1);
			}
		}

		// The window is told about history growth outside the lock, and not while the view is
		// frozen.
		if (historyChanged && !viewFrozen)
		{
			window.OnHistoryLengthChanged();
		}
	}

	/// <summary>
	/// Areas are cell rectangles in view rows, as produced by AddSelectionRectangles.
	/// </summary>
	public void Redraw(IEnumerable<Rectangle> areas)
	{
		if (isDummyGraphics)
		{
			return;
		}
		foreach (Rectangle area in areas)
		{
			Redraw(graphics, font, area.Left, area.Top, area.Width, area.Height);
		}
	}

	/// <summary>
	/// Coordinates are cells in view rows; callers add position to screen rows before calling.
	/// </summary>
	public void Redraw(int left, int top, int width, int height)
	{
		if (isDummyGraphics)
		{
			return;
		}
		Redraw(graphics, font, left, top, width, height);
	}

	/// <summary>
	/// Draws the content of part of the buffer onto the graphics.
	/// </summary>
	/// <param name="target">Graphics object to draw on.</param>
	/// <param name="drawFont">Font to draw with.</param>
	/// <param name="left">Left boundary.</param>
	/// <param name="top">Top boundary.</param>
	/// <param name="width">Width of rectangle.</param>
	/// <param name="height">Height of rectangle.</param>
	[SecuritySafeCritical]
	public void Redraw(TerminalGraphics target, TerminalFont drawFont, int left, int top, int width, int height)
	{
		// Drawing onto a dummy surface does nothing, and a missing font throws before the lock is
		// taken.
		if (target.IsDummy)
		{
			return;
		}
		if (drawFont == null)
		{
			throw new InvalidOperationException("Font not specified.");
		}

		lock (syncRoot)
		{
			if (disposed)
			{
				return;
			}

			// Palette or color-scheme changes since the last draw make every cached brush stale.
			if (palette.Version != cachedPaletteVersion || emulationState.SchemeVersion != cachedSchemeVersion)
			{
				InvalidateColorCache();
			}

			// defaultBackBrush paints areas with no cells; a non-zero rendition may map the
			// default colors, so the background is taken from ApplyRendition on 0 and 0.
			CachedBrush defaultBackBrush = cachedBrushes[0];
			if ((int)emulationState.Rendition != 0)
			{
				int defaultFore = 0;
				int defaultBack = 0;
				FontStyle defaultStyle;
				emulationState.ApplyRendition(palette, false, ConsoleUnderline.None, false, false, ref defaultFore, ref defaultBack, out defaultStyle);
				if (defaultBack < 16)
				{
					if (cachedBrushes[defaultBack] == null)
					{
						cachedBrushes[defaultBack] = new CachedBrush(palette.GetColor(defaultBack));
					}
					defaultBackBrush = cachedBrushes[defaultBack];
				}
			}

			// Brush switching is tracked by index; brushes for index 16 and above are owned by
			// this call, disposed when replaced and in the finally block.
			int backIndex = 0;
			CachedBrush backBrush = cachedBrushes[0];
			int foreIndex = 0;
			CachedBrush foreBrush = cachedBrushes[0];

			try
			{
				ClippingTerminalGraphics clippingGraphics = target as ClippingTerminalGraphics;
				drawFont.Focus();
				int fontWidth = drawFont.Width;
				int fontHeight = drawFont.Height;
				// Rows are view rows, so offset subtracts position; a negative offset means a
				// history row.
				int offset = (top - position) * columns + left;
				int row = top;

				for (int rowNumber = 0; rowNumber < height; rowNumber++)
				{
					int column = left;

					if (row >= 0 && row < rows)
					{
						TerminalCell[] historyRow = null;
						// historyIndex = (-offset - 1) / columns; example with 80 columns and
						// position 3: view row 0 gives offset -240 and history[2], view row 2
						// gives -80 and history[0], view row 3 gives offset 0, screen row 0.
						if (offset < 0)
						{
							int historyIndex = (-offset - 1) / columns;
							if (historyIndex < history.Count)
							{
								historyRow = history[historyIndex];
							}
							else
							{
								historyRow = new TerminalCell[0];
							}
						}

						// The cursor is compared in view rows, so it appears only when its screen
						// row is scrolled into view.
						bool isCursorRow = cursorVisible && !cursorHidden && row == cursor.Y + position;
						// Selected columns on this row form [selectionFirstColumn,
						// selectionEndColumn); the defaults describe an empty range.
						int selectionFirstColumn = columns;
						int selectionEndColumn = -1;
						int selectionRow = row - position;
						if ((int)selectionMode >= 0 && selectionStart.Y <= selectionRow && selectionRow <= selectionEnd.Y)
						{
							if (selectionRow == selectionStart.Y || selectionMode == TextSelectionMode.Block)
							{
								selectionFirstColumn = selectionStart.X;
							}
							else
							{
								selectionFirstColumn = 0;
							}
							if (selectionRow == selectionEnd.Y || selectionMode == TextSelectionMode.Block)
							{
								selectionEndColumn = selectionEnd.X + 1;
							}
							else
							{
								selectionEndColumn = columns;
							}
						}

						for (int j = 0; j < width; j++)
						{
							// Columns left of 0 have no cells and are painted with the default
							// background.
							if (column < 0)
							{
								target.FillRectangle(defaultBackBrush, column * fontWidth, row * fontHeight, Math.Min(width, -column) * fontWidth, fontHeight);
								j = -column;
								if (j >= width)
								{
									continue;
								}
							}

							FontStyle fontStyle = FontStyle.Regular;
							TerminalCell cell;
							if (offset >= 0)
							{
								// Columns past the right edge have no cells and are filled with
								// the default background in one rectangle.
								if (column >= columns)
								{
									target.FillRectangle(defaultBackBrush, column * fontWidth, row * fontHeight, (width - j) * fontWidth, fontHeight);
									continue;
								}
								cell = cells[offset + j];
							}
							else if (column >= historyRow.Length)
							{
								cell = blankRow[0];
							}
							else
							{
								cell = historyRow[column];
							}

							int fore = cell.ForeColor;
							int back = cell.BackColor;
							int cursorFore = fore;
							int cursorBack = back;
							CursorStyle cursorStyle = CursorStyle.Block;

							// With rendition 0 the cell attributes only pick a font style;
							// otherwise ApplyRendition may also change the colors.
							if ((int)emulationState.Rendition == 0)
							{
								fontStyle = emulationState.GetFontStyle(cell.Italic, cell.Underline, cell.Bold, cell.Blink);
							}
							else
							{
								emulationState.ApplyRendition(palette, cell.Italic, cell.Underline, cell.Bold, cell.Blink, ref fore, ref back, out fontStyle);
							}

							bool isCursor = isCursorRow && column == cursor.X;
							bool inSelection = false;
							if (column >= selectionFirstColumn && column < selectionEndColumn)
							{
								inSelection = true;
							}

							// For block cursor styles the window supplies cursor colors; a
							// returned style of 0 recolors the whole cell with them.
							if (isCursor && emulationState.CursorStyles == TerminalCursorStyles.Block)
							{
								window.GetCursorColors(ref cursorFore, ref cursorBack, inSelection, out cursorStyle);
								if ((int)cursorStyle == 0)
								{
									fore = cursorFore;
									back = cursorBack;
								}
							}

							// Selected cells swap foreground and background; if that leaves both
							// equal the background becomes index 7, and a foreground of 7 gets
							// background 0.
							if (inSelection)
							{
								int temp = fore;
								fore = back;
								back = temp;
								if (fore == back)
								{
									back = 7;
								}
								else if (fore == 7)
								{
									back = 0;
								}
							}

							if (backIndex != back)
							{
								if (backIndex >= 16)
								{
									backBrush.Dispose();
								}
								backBrush = GetBrush(back);
								backIndex = back;
							}

							char character = cell.Character;
							// Blank cells that are not drawn as a cursor and have no underline or
							// strikeout are filled as one run instead of drawn as characters.
							if (!isCursor || emulationState.CursorStyles == TerminalCursorStyles.Invisible)
							{
								if (character == ' ' && (fontStyle & (FontStyle.Underline | FontStyle.Strikeout)) == 0)
								{
									// Fill a run of equal blank cells at once.
									int count = 1;
									// The run stops at the right edge, the end of the requested
									// width, the cursor cell, a selection boundary, or the first
									// cell differing in character, underline, blink or background.
									for (; column + count < columns && j + count < width && (row != cursor.Y + position || column + count != cursor.X); count++)
									{
										if (inSelection)
										{
											if (column + count >= selectionEndColumn)
											{
												break;
											}
										}
										else if (column + count < selectionEndColumn && column + count >= selectionFirstColumn)
										{
											break;
										}

										TerminalCell next;
										if (offset >= 0)
										{
											next = cells[offset + j + count];
										}
										else if (column + count >= historyRow.Length)
										{
											next = blankRow[0];
										}
										else
										{
											next = historyRow[column + count];
										}

										if (next.Character != character || next.Underline != cell.Underline || next.Blink != cell.Blink || next.BackColor != cell.BackColor)
										{
											break;
										}
									}

									// Example: ten equal blanks become one rectangle ten font
									// widths wide.
									target.FillRectangle(backBrush, column * fontWidth, row * fontHeight, count * fontWidth, fontHeight);
									column += count;
									// j advances by count - 1 because the loop's own increment
									// adds the last one.
									j += count - 1;
									continue;
								}
							}

							// The foreground brush is fetched only when the color changes from the
							// previous character.
							if (foreIndex != fore)
							{
								if (foreIndex >= 16)
								{
									foreBrush.Dispose();
								}
								foreBrush = GetBrush(fore);
								foreIndex = fore;
							}

							if (disposed)
							{
								return;
							}

							target.DrawCharacter(character, column * fontWidth, row * fontHeight, drawFont, fontStyle, foreBrush, backBrush);

							// Cursor style value 0 draws a bar one quarter of the font height
							// along the bottom of the cell; example with height 16: 4 pixels
							// starting 12 pixels down.
							if (isCursor && (int)emulationState.CursorStyles == 0)
							{
								int cursorColor;
								// The bar uses normalCursorColor, or index 11 when the cell
								// background is index 3.
								if (back != 3)
								{
									cursorColor = normalCursorColor;
								}
								else
								{
									cursorColor = 11;
								}
								CachedBrush cursorBrush = new CachedBrush(palette.GetColor(cursorColor));
								int cursorHeight = drawFont.Height / 4;
								target.FillRectangle(cursorBrush, column * fontWidth, row * fontHeight + (drawFont.Height - cursorHeight), drawFont.Width, cursorHeight);
								cursorBrush.Dispose();
							}

							// On a clipping surface, underline and beam cursors redraw the
							// character in cursor colors, clipped to a band of the cell.
							if (clippingGraphics != null && (int)cursorStyle != 0)
							{
								// Gaps are percentages of the font height; example with height 20:
								// the underline band starts 16 pixels down, leaves 1 at the
								// bottom, and is 3 pixels tall.
								float scale = 0.01f * fontHeight;
								int x = column * fontWidth;
								int y = row * fontHeight;
								switch (cursorStyle)
								{
									case CursorStyle.Underline:
										{
											int topGap = (int)(scale * 80f);
											int bottomGap = (int)(scale * 5f);
											int cursorHeight = Math.Max(1, fontHeight - topGap - bottomGap);
											clippingGraphics.SetClip(new Rectangle(x, y + topGap, fontWidth, cursorHeight));
											clippingGraphics.DrawCharacter(character, column * fontWidth, row * fontHeight, drawFont, fontStyle, GetBrush(cursorFore), GetBrush(cursorBack));
											clippingGraphics.SetClip(Rectangle.Empty);
										}
										break;
									case CursorStyle.Beam:
										{
											int leftGap = (int)(scale * 10f);
											int rightGap = (int)(scale * 80f);
											int cursorWidth = Math.Max(1, fontWidth - leftGap - rightGap);
											clippingGraphics.SetClip(new Rectangle(x + leftGap, y + 1, cursorWidth, fontHeight - 1));
											clippingGraphics.DrawCharacter(character, column * fontWidth, row * fontHeight, drawFont, fontStyle, GetBrush(cursorFore), GetBrush(cursorBack));
											clippingGraphics.SetClip(Rectangle.Empty);
										}
										break;
								}
							}

							column++;
						}
					}
					else
					{
						// Fill rows outside of the screen with default background.
						int y = row * fontHeight;
						// Rows outside the grid are filled with the default background, and
						// drawing stops once a row starts below the surface.
						if (y >= pixelHeight)
						{
							break;
						}
						int y2 = y + fontHeight;
						if (y2 >= 0)
						{
							target.FillRectangle(defaultBackBrush, column * fontWidth, y, width * fontWidth, fontHeight);
						}
					}

					// offset moves one row per iteration, including for rows drawn from history.
					offset += columns;
					row++;
				}
			}
			finally
			{
				// Flushing and disposing the uncached brushes happen even when drawing throws.
				target.Flush();
				if (foreIndex >= 16)
				{
					foreBrush.Dispose();
				}
				if (backIndex >= 16)
				{
					backBrush.Dispose();
				}
			}
		}
	}

	private void ClearSelection()
	{
		if ((int)selectionMode < 0)
		{
			return;
		}

		// The mode is reset before the redraw so the old selection's cells are painted unselected.
		selectionMode = NoSelection;
		List<Rectangle> rectangles = new List<Rectangle>();
		AddSelectionRectangles(selectionStart, selectionEnd, rectangles);
		Redraw(rectangles);
	}

	/// <summary>
	/// Resizes console screen.
	/// </summary>
	/// <param name="newColumns">New width, in columns.</param>
	/// <param name="newRows">New height, in lines.</param>
	public void Resize(int newColumns, int newRows)
	{
		// Handlers are read once so the same delegates are used for both events.
		EventHandler resizingHandler = Resizing;
		EventHandler resizedHandler = Resized;
		// Resizing is raised before the lock is taken, and Resized after the history notification.
		if (resizingHandler != null)
		{
			resizingHandler(this, EventArgs.Empty);
		}

		bool historyChanged;
		lock (syncRoot)
		{
			ClearSelection();
			historyChanged = ResizeBuffers(newColumns, newRows);
			pixelWidth = newColumns * cellWidth;
			pixelHeight = newRows * cellHeight;
			// The pixel size follows the new grid size and the current cell size.
			graphics.Resize(pixelWidth, pixelHeight);
			if (screen != null)
			{
				screen.Resize(newColumns, newRows);
			}
		}

		if (historyChanged)
		{
			window.OnHistoryLengthChanged();
		}
		if (resizedHandler != null)
		{
			resizedHandler(this, EventArgs.Empty);
		}
	}

	private bool ResizeBuffers(int newColumns, int newRows)
	{
		// An unchanged size changes nothing and reports no history change.
		if (columns == newColumns && rows == newRows)
		{
			return false;
		}

		// Any resize resets the scroll region to the full new height.
		scrollTop = 0;
		scrollBottom = newRows;

		// Create new buffer, preserving as much data as possible.
		TerminalCell[] newCells = new TerminalCell[newColumns * newRows];
		// Both grids are rebuilt at the new size so a later SetFontState swap still matches the
		// dimensions.
		TerminalCell[] newInactiveCells = new TerminalCell[newColumns * newRows];
		blankRow = CreateBlankRow(newColumns);

		int copyWidth = Math.Min(newColumns, columns);
		int copyHeight = Math.Min(newRows, rows);

		// lastLine is the last row with content, found from the end of the grid; an empty grid
		// leaves it at 0.
		int lastLine = 0;
		for (int index = cells.Length - 1; index >= 0; index--)
		{
			if (cells[index].Character != ' ' || cells[index].BackColor != 0)
			{
				lastLine = index / columns;
				break;
			}
		}

		bool historyChanged = false;
		// firstRow keeps the bottom of the content in view when shrinking; example: 24 rows shrunk
		// to 10 with content on row 20 gives firstRow 11, so rows 0 to 10 go to history and rows
		// 11 to 20 stay.
		int firstRow = Math.Max(lastLine - copyHeight + 1, 0);

		// Move the rows which don't fit any more to the history.
		if (copyHeight < rows && historyMaxLength > 0)
		{
			// Rows are appended oldest first, so the last one moved becomes history[0].
			for (int row = 0; row < firstRow; row++)
			{
				AppendRowToHistory(GetRow(row));
				historyChanged = true;
			}
		}

		int destinationIndex = 0;
		int sourceRow = firstRow;
		for (int row = 0; row < copyHeight; row++)
		{
			Array.Copy(cells, sourceRow * columns, newCells, destinationIndex, copyWidth);
			Array.Copy(inactiveCells, sourceRow * columns, newInactiveCells, destinationIndex, copyWidth);

			// When widening, each kept row is padded on the right with blank cells.
			if (newColumns > copyWidth)
			{
				Array.Copy(blankRow, 0, newCells, destinationIndex + copyWidth, newColumns - copyWidth);
				Array.Copy(blankRow, 0, newInactiveCells, destinationIndex + copyWidth, newColumns - copyWidth);
			}

			destinationIndex += newColumns;
			sourceRow++;
		}

		// Add lines to the bottom if window is enlarged.
		if (newRows > copyHeight)
		{
			// Added rows at the bottom are blank; in the alternate state an empty history line is
			// also added for each of them.
			sourceRow = copyHeight;
			for (; sourceRow < newRows; sourceRow++)
			{
				Array.Copy(blankRow, 0, newCells, destinationIndex, newColumns);
				Array.Copy(blankRow, 0, newInactiveCells, destinationIndex, newColumns);

				destinationIndex += newColumns;

				if (fontState == cvFontState.Alternate && historyMaxLength > 0)
				{
					AppendRowToHistory(new TerminalCell[0]);
					historyChanged = true;
				}
			}
		}

		// Tab stops are adjusted before `columns` is updated, since UpdateTabStops compares with
		// the old width.
		UpdateTabStops(newColumns);

		// The cursor is clamped into the new grid, which also ends a pending wrap.
		cursor.X = Math.Min(cursor.X, newColumns - 1);
		cursor.Y = Math.Min(cursor.Y, newRows - 1);

		cells = newCells;
		inactiveCells = newInactiveCells;
		columns = newColumns;
		rows = newRows;
		return historyChanged;
	}

	/// <summary>
	/// Saves screenshot into specified stream.
	/// </summary>
	/// <param name="output">Destination of the screenshot.</param>
	/// <param name="format">Format of output data.</param>
	/// <param name="options">Screenshot options.</param>
	/// <param name="screenshotFont">Font used while generating screenshot.</param>
	/// <param name="buffer">A buffer which content will be saved.</param>
	[SecuritySafeCritical]
	public void SaveScreenshot(Stream output, ScreenshotFileFormat format, ScreenshotOptions options, TerminalFont screenshotFont, TerminalBuffer buffer)
	{
		// The same lock is taken again by the text writers and by GetScreenshot.
		lock (syncRoot)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}

			TerminalCell[] bufferCells;
			// Active serializes the shown grid and Alternate the other one.
			switch (buffer)
			{
				case TerminalBuffer.Active:
					bufferCells = cells;
					break;
				case TerminalBuffer.Alternate:
					bufferCells = inactiveCells;
					break;
				default:
					throw new ArgumentOutOfRangeException("buffer", buffer, "Argument is out of range of valid values.");
			}

			// The cursor flag is restored in finally, so a failing write does not leave the cursor
			// hidden.
			bool oldCursorHidden = cursorHidden;
			try
			{
				// Hiding the cursor only affects image formats, since only Redraw draws it.
				if ((options & ScreenshotOptions.DoNotHideCursor) == 0)
				{
					cursorHidden = true;
				}

				bool writeHistory = (options & ScreenshotOptions.SaveHistory) != 0;

				switch (format)
				{
					case ScreenshotFileFormat.Text:
						SaveScreenshotText(output, bufferCells, writeHistory);
						break;
					case ScreenshotFileFormat.Ansi:
						SaveScreenshotAnsi(output, bufferCells, writeHistory, (options & ScreenshotOptions.SaveTerminalResolution) != 0);
						break;
					case ScreenshotFileFormat.Html:
						SaveScreenshotHtml(output, bufferCells, writeHistory);
						break;
					case ScreenshotFileFormat.Bmp:
						SaveScreenshotImage(output, screenshotFont, ImageFormat.Bmp);
						break;
					case ScreenshotFileFormat.Jpeg:
						SaveScreenshotImage(output, screenshotFont, ImageFormat.Jpeg);
						break;
					case ScreenshotFileFormat.Png:
						SaveScreenshotImage(output, screenshotFont, ImageFormat.Png);
						break;
					case ScreenshotFileFormat.Gif:
						SaveScreenshotImage(output, screenshotFont, ImageFormat.Gif);
						break;
					case ScreenshotFileFormat.Tiff:
						SaveScreenshotImage(output, screenshotFont, ImageFormat.Tiff);
						break;
					default:
						throw new ArgumentOutOfRangeException("format", format, "Unknown capture format.");
				}
			}
			finally
			{
				cursorHidden = oldCursorHidden;
			}
		}
	}

	/// <summary>
	/// Writes history and screen rows top to bottom with attribute escape sequences emitted only
	/// where colors or underline change.
	/// </summary>
	private void SaveScreenshotAnsi(Stream output, TerminalCell[] bufferCells, bool writeHistory, bool saveTerminalResolution)
	{
		lock (syncRoot)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			if (bufferCells == null)
			{
				throw new ArgumentNullException("cells");
			}

			// The writer is only flushed, not disposed, so the output stream stays open for the
			// caller.
			StreamWriter writer = new StreamWriter(output);
			// With saveTerminalResolution, a leading sequence carrying the column and row counts
			// is written.
			if (saveTerminalResolution)
			{
				writer.Write("\x1B[{0}$|\x1B[{1}*|", columns, rows);
			}

			// lines is built newest-first: history as stored, then each screen row inserted at the
			// front, so reading it backwards gives the oldest history line first and the bottom
			// screen row last.
			ArrayList lines = new ArrayList();
			if (writeHistory)
			{
				lines.AddRange(history);
			}

			// The flat buffer is cut into rows of columns cells each; the final row is added after
			// the loop.
			int column = 0;
			TerminalCell[] rowData = new TerminalCell[columns];
			for (int i = 0; i < bufferCells.Length; i++)
			{
				if (column >= columns)
				{
					lines.Insert(0, rowData);
					column = 0;
					rowData = new TerminalCell[columns];
				}
				rowData[column] = bufferCells[i];
				column++;
			}
			lines.Insert(0, rowData);

			// Attribute numbers gathered for one cell are written together as one sequence ending
			// in "m".
			ArrayList attributesToSend = new ArrayList();
			int backColor = -1;
			int foreColor = -1;
			ConsoleUnderline currentUnderline = ConsoleUnderline.None;

			for (int row = lines.Count - 1; row >= 0; row--)
			{
				TerminalCell[] cellsInRow = (TerminalCell[])lines[row];
				for (int i = 0; i < cellsInRow.Length; i++)
				{
					// Colors are compared with the previous cell, so only changes are emitted; the
					// -1 start makes the first cell emit both.
					if (backColor != cellsInRow[i].BackColor)
					{
						backColor = cellsInRow[i].BackColor;
						attributesToSend.Add(TerminalPalette.GetColorNumberForAttributeSequence(backColor, false));
					}
					if (foreColor != cellsInRow[i].ForeColor)
					{
						foreColor = cellsInRow[i].ForeColor;
						attributesToSend.Add(TerminalPalette.GetColorNumberForAttributeSequence(foreColor, true));
					}
					// Underline maps None, Single and Double to parameters 24, 4 and 21.
					if (currentUnderline != cellsInRow[i].Underline)
					{
						currentUnderline = cellsInRow[i].Underline;
						switch (currentUnderline)
						{
							case ConsoleUnderline.None:
								attributesToSend.Add(24);
								break;
							case ConsoleUnderline.Single:
								attributesToSend.Add(4);
								break;
							case ConsoleUnderline.Double:
								attributesToSend.Add(21);
								break;
						}
					}

					if (attributesToSend.Count > 0)
					{
						writer.Write("\x1B[{0}", attributesToSend[0]);
						for (int attribute = 1; attribute < attributesToSend.Count; attribute++)
						{
							writer.Write(";{0}", attributesToSend[attribute]);
						}
						writer.Write("m");
						attributesToSend.Clear();
					}

					char charToWrite = cellsInRow[i].Character;
					// Control characters are written as spaces.
					writer.Write(charToWrite < ' ' ? ' ' : charToWrite);
				}

				// Every row ends with an attribute reset, and every row but the last also gets a
				// line break, preceded by a backspace when the row has cells.
				if (row == 0)
				{
					writer.Write("\x1B[m");
				}
				else
				{
					writer.Write("\x1B[m{0}\r\n", cellsInRow.Length == 0 ? "" : "\b");
				}

				// Colors are forgotten after the reset so the next row emits them again.
				foreColor = -1;
				backColor = -1;
			}

			writer.Flush();
		}
	}

	/// <summary>
	/// Writes an XHTML page with one styled span per run of equal colors and &lt;u&gt; around
	/// underlined runs.
	/// </summary>
	private void SaveScreenshotHtml(Stream output, TerminalCell[] bufferCells, bool writeHistory)
	{
		lock (syncRoot)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			if (bufferCells == null)
			{
				throw new ArgumentNullException("cells");
			}

			// The writer is only flushed, not disposed, so the output stream stays open for the
			// caller.
			StreamWriter writer = new StreamWriter(output);
			writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			writer.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
			writer.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
			writer.WriteLine("<head>");
			writer.WriteLine("<title>Terminal</title>");
			writer.WriteLine("</head>");
			writer.WriteLine("<body style=\"font-family: courier new; font-size: 11pt\">");
			writer.WriteLine();

			// Rows are ordered as in SaveScreenshotAnsi: oldest history first, bottom screen row
			// last.
			ArrayList lines = new ArrayList();
			if (writeHistory)
			{
				lines.AddRange(history);
			}

			int column = 0;
			TerminalCell[] rowData = new TerminalCell[columns];
			for (int i = 0; i < bufferCells.Length; i++)
			{
				if (column >= columns)
				{
					lines.Insert(0, rowData);
					column = 0;
					rowData = new TerminalCell[columns];
				}
				rowData[column] = bufferCells[i];
				column++;
			}
			lines.Insert(0, rowData);

			// firstCharacter forces the first cell to open a span without closing one.
			bool firstCharacter = true;
			int backColor = 0;
			int foreColor = 0;
			ConsoleUnderline currentUnderline = ConsoleUnderline.None;

			for (int i = lines.Count - 1; i >= 0; i--)
			{
				TerminalCell[] cellsInRow = (TerminalCell[])lines[i];
				for (int j = 0; j < cellsInRow.Length; j++)
				{
					// A color change closes the open underline and span before opening a new span
					// with the palette colors as hex.
					if (backColor != cellsInRow[j].BackColor || foreColor != cellsInRow[j].ForeColor || firstCharacter)
					{
						backColor = cellsInRow[j].BackColor;
						foreColor = cellsInRow[j].ForeColor;

						if (!firstCharacter)
						{
							if (currentUnderline != ConsoleUnderline.None)
							{
								currentUnderline = ConsoleUnderline.None;
								writer.Write("</u>");
							}
							writer.Write("</span>");
						}

						Color textColor = palette.GetColor(foreColor);
						Color bgColor = palette.GetColor(backColor);

						writer.Write("<span style=\"background-color: #{0:x2}{1:x2}{2:x2}; color: #{3:x2}{4:x2}{5:x2}\">",
							bgColor.R, bgColor.G, bgColor.B, textColor.R, textColor.G, textColor.B);
					}
					// Underline changes close and reopen <u> inside the current span.
					if (currentUnderline != cellsInRow[j].Underline || firstCharacter)
					{
						if (!firstCharacter && currentUnderline != ConsoleUnderline.None)
						{
							writer.Write("</u>");
						}
						currentUnderline = cellsInRow[j].Underline;
						if (currentUnderline != ConsoleUnderline.None)
						{
							writer.Write("<u>");
						}
					}
					char curChar = cellsInRow[j].Character;
					// Spaces and control characters become &nbsp; so runs of blanks keep their
					// width.
					if (curChar <= ' ')
					{
						writer.Write("&nbsp;");
					}
					else if (curChar == '&' || curChar == '>' || curChar == '<' || curChar == '"')
					{
						// These characters become numeric entities; example: '<' is written as
						// "&#60;".
						writer.Write("&#{0};", (int)curChar);
					}
					else
					{
						writer.Write(curChar);
					}

					if (firstCharacter)
					{
						firstCharacter = false;
					}
				}
				// Each row ends with a line break; spans may continue across rows.
				writer.WriteLine("<br />");
			}

			// Only the last span is closed here; earlier ones are closed on each color change.
			writer.WriteLine("</span>");
			writer.WriteLine();

			writer.WriteLine("</body>");
			writer.WriteLine("</html>");

			writer.Flush();
		}
	}

	[SecuritySafeCritical]
	private void SaveScreenshotImage(Stream output, TerminalFont screenshotFont, ImageFormat format)
	{
		// The bitmap is painted through Redraw and disposed after saving.
		using (Bitmap image = GetScreenshot(screenshotFont))
		{
			image.Save(output, format);
		}
	}

	private void SaveScreenshotText(Stream output, TerminalCell[] bufferCells, bool writeHistory)
	{
		lock (syncRoot)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			if (bufferCells == null)
			{
				throw new ArgumentNullException("cells");
			}

			// The writer is only flushed, not disposed, so the output stream stays open for the
			// caller.
			StreamWriter writer = new StreamWriter(output);
			ArrayList lines = new ArrayList();
			if (writeHistory)
			{
				lines.AddRange(history);
			}

			int column = 0;
			TerminalCell[] rowData = new TerminalCell[columns];
			for (int i = 0; i < bufferCells.Length; i++)
			{
				if (column >= columns)
				{
					lines.Insert(0, rowData);
					column = 0;
					rowData = new TerminalCell[columns];
				}
				rowData[column] = bufferCells[i];
				column++;
			}
			lines.Insert(0, rowData);

			// Rows are written oldest history first, each as its raw characters followed by a line
			// break, with no trimming of trailing spaces.
			for (int i = lines.Count - 1; i >= 0; i--)
			{
				TerminalCell[] cellsInRow = (TerminalCell[])lines[i];
				for (int j = 0; j < cellsInRow.Length; j++)
				{
					char charToWrite = cellsInRow[j].Character;
					// Control characters are written as spaces.
					writer.Write(charToWrite < ' ' ? ' ' : charToWrite);
				}
				writer.WriteLine();
			}

			writer.Flush();
		}
	}

	/// <summary>
	/// Scrolls the scroll area up by one row.
	/// </summary>
	/// <returns>True if number of rows in history changed, otherwise false.</returns>
	private bool ScrollUp()
	{
		// A full-screen scroll region scrolls the whole grid and may feed history; any smaller
		// region is shifted in place with no history.
		if (scrollTop == 0 && scrollBottom == rows)
		{
			bool historyChanged = false;
			// Only the normal state records lines; in the alternate state the top row is
			// discarded.
			if (fontState == cvFontState.None)
			{
				int historyCount = history.Count;
				AppendRowToHistory(GetRow(0));
				if (historyCount != history.Count)
				{
					historyChanged = true;
				}
			}
			// Cells move up one row and the bottom row is blanked in the current colors; the
			// IScreen gets the same scroll.
			CopyCells(0, 1, columns, rows - 1, 0, 0);
			ClearCells(0, rows - 1, columns, 1);
			if (screen != null)
			{
				screen.SetColor(foregroundColor, backgroundColor);
				screen.Scroll(1);
			}

			// While frozen, position grows so the view keeps showing the same lines, and the
			// history change is not reported, so no notification is sent.
			if (viewFrozen)
			{
				position++;
				ShiftSelection(1);
				historyChanged = false;
			}
			else if (position == 0)
			{
				// At the bottom the pixels scroll with the content and the new bottom row is
				// painted.
				ShiftSelection(1);
				ScrollGraphics(0, 1, columns, rows - 1, 0, 0);
				FillBackground(0, rows - 1, columns, 1);
				DrawCursor();
			}
			else
			{
				// When scrolled back, position grows so the view stays still, until it reaches
				// historyMaxLength, where the pixels are scrolled instead.
				if (fontState == cvFontState.None)
				{
					if (position < historyMaxLength)
					{
						position++;
						historyChanged = true;
					}
					else
					{
						ScrollGraphics(0, 1, columns, rows - 1, 0, 0);
					}
				}
				// The selection moves up one row in every case so it stays on the same text.
				ShiftSelection(1);
			}

			return historyChanged;
		}

		// A partial region moves rows scrollTop + 1 to its bottom up by one, and ScrollArea clears
		// the row that is vacated.
		screenBuffer.ScrollArea(0, scrollTop + 1, columns, scrollBottom - scrollTop - 1, 0, scrollTop);
		return false;
	}

	/// <summary>
	/// Moves the selection up by the specified number of lines.
	/// </summary>
	private void ShiftSelection(int lines)
	{
		// Moves selection rows up by lines so the selection follows content that scrolled.
		if ((int)selectionMode < 0)
		{
			return;
		}
		// Rows cannot go above the oldest history line.
		int minimumStartRow = -history.Count;
		int minimumEndRow = minimumStartRow;
		// In the alternate state history is not fed, so an end that was on the screen stops at row
		// 0 instead of moving into history.
		if (fontState != cvFontState.None)
		{
			if (selectionStart.Y >= 0)
			{
				minimumStartRow = 0;
			}
			if (selectionEnd.Y >= 0)
			{
				minimumEndRow = 0;
			}
		}
		selectionStart.Y -= lines;
		selectionEnd.Y -= lines;
		// In selection mode 0 a clamped end also moves to column 0.
		if (selectionStart.Y < minimumStartRow)
		{
			selectionStart.Y = minimumStartRow;
			if ((int)selectionMode == 0)
			{
				selectionStart.X = 0;
			}
		}
		if (selectionEnd.Y < minimumEndRow)
		{
			selectionEnd.Y = minimumEndRow;
			if ((int)selectionMode == 0)
			{
				selectionEnd.X = 0;
			}
		}
		// A selection that has collapsed or turned inside out is dropped.
		if (selectionStart.Y > selectionEnd.Y || (selectionStart.Y == selectionEnd.Y && selectionStart.X >= selectionEnd.X))
		{
			selectionMode = NoSelection;
		}
	}

	public void SetEmulationState(EmulationState value)
	{
		lock (syncRoot)
		{
			emulationState = value;
			// The color cache depends on the emulation state's scheme, so it is rebuilt.
			InvalidateColorCache();
		}
	}

	/// <summary>
	/// Sets the number of scrolled up lines and redraws the screen.
	/// </summary>
	private bool ScrollToPosition(int value)
	{
		// Scrolls the view to value lines back into history and repaints only what changed.
		bool changed;
		lock (syncRoot)
		{
			// value is clamped to the range 0 to history.Count.
			value = Math.Min(Math.Max(value, 0), history.Count);
			if (position == value)
			{
				changed = false;
			}
			else
			{
				// A positive difference means moving toward the bottom, so the pixels move up.
				int difference = position - value;
				position = value;
				// A jump of a full screen or more has nothing reusable on screen and is fully
				// redrawn.
				if (Math.Abs(difference) >= rows)
				{
					Redraw(0, 0, columns, rows);
				}
				else if (difference > 0)
				{
					// Example: 24 rows, position 5 to 2: difference 3 moves rows 3 to 23 up to row
					// 0 and redraws rows 21 to 23.
					ScrollGraphics(0, difference, columns, rows - difference, 0, 0);
					Redraw(0, rows - difference, columns, difference);
				}
				else
				{
					// Scrolling further back moves the pixels down and redraws the new rows at the
					// top.
					ScrollGraphics(0, 0, columns, rows + difference, 0, -difference);
					Redraw(0, 0, columns, -difference);
				}
				changed = true;
			}
		}
		return changed;
	}

	/// <summary>
	/// Sets cells to be drawn as selected.
	/// Current selection is removed.
	/// </summary>
	/// <param name="start">Start of selection.</param>
	/// <param name="end">End of selection.</param>
	/// <param name="mode">Selection mode.</param>
	/// <param name="unit">Unit the selection is extended to.</param>
	public void SetSelection(Point start, Point end, TextSelectionMode mode, SelectionUnit unit)
	{
		lock (syncRoot)
		{
			// Block selections are ordered by column only, stream selections by row and then
			// column; reversed input is swapped.
			bool wasReversed = false;
			if (mode == TextSelectionMode.Block)
			{
				if (start.X > end.X)
				{
					wasReversed = true;
				}
			}
			else if (start.Y > end.Y || start.Y == end.Y && start.X > end.X)
			{
				wasReversed = true;
			}
			if (wasReversed)
			{
				Point oldStart = start;
				start = end;
				end = oldStart;
			}

			// Columns are clamped to 0 through columns and rows to -HistoryLength through rows.
			start = new Point(Math.Max(Math.Min(start.X, columns), 0),
				Math.Max(Math.Min(start.Y, rows), -HistoryLength));
			end = new Point(Math.Max(Math.Min(end.X, columns), 0),
				Math.Max(Math.Min(end.Y, rows), -HistoryLength));

			// Word and line units expand both ends to boundaries; character units keep the points
			// as given.
			if (unit != SelectionUnit.Character)
			{
				start = GetSelectionBoundary(start, unit, true);
				end = GetSelectionBoundary(end, unit, false);
			}
			else if ((int)mode == 0 && start == end)
			{
				// A zero-length selection in mode 0 means no selection.
				mode = NoSelection;
			}

			// Block selections are normalized to top-left and bottom-right corners, which may mix
			// the two input points.
			if (mode == TextSelectionMode.Block)
			{
				Point newStart = new Point(Math.Min(end.X, start.X), Math.Min(end.Y, start.Y));
				Point newEnd = new Point(Math.Max(end.X, start.X), Math.Max(end.Y, start.Y));
				start = newStart;
				end = newEnd;
			}

			// Nothing is redrawn when the selection is unchanged.
			if (start == selectionStart && end == selectionEnd && mode == selectionMode)
			{
				return;
			}

			List<Rectangle> toRedraw = new List<Rectangle>();
			// A change of mode repaints both the new and the old selection in full.
			if (selectionMode != mode)
			{
				if (mode != NoSelection)
				{
					AddSelectionRectangles(start, end, toRedraw);
				}
				if (selectionMode != NoSelection)
				{
					AddSelectionRectangles(selectionStart, selectionEnd, toRedraw);
				}
			}
			else if ((int)selectionMode == 0)
			{
				// For overlapping stream selections only the cells between the old and new starts
				// and ends are repainted; example: old (0,1) to (10,1) and new (0,1) to (15,1)
				// repaint only (10,1) to (15,1).
				bool overlaps = (start.Y < selectionEnd.Y || start.Y == selectionEnd.Y && start.X < selectionEnd.X)
					&& (end.Y > selectionStart.Y || end.Y == selectionStart.Y && end.X > selectionStart.X);
				if (overlaps)
				{
					// Redraw only the changed parts.
					if (start.Y < selectionStart.Y || start.Y == selectionStart.Y && start.X < selectionStart.X)
					{
						AddSelectionRectangles(start, selectionStart, toRedraw);
					}
					if (end.Y > selectionEnd.Y || end.Y == selectionEnd.Y && end.X > selectionEnd.X)
					{
						AddSelectionRectangles(selectionEnd, end, toRedraw);
					}
					if (end.Y < selectionEnd.Y || end.Y == selectionEnd.Y && end.X < selectionEnd.X)
					{
						AddSelectionRectangles(end, selectionEnd, toRedraw);
					}
					if (start.Y > selectionStart.Y || start.Y == selectionStart.Y && start.X > selectionStart.X)
					{
						AddSelectionRectangles(selectionStart, start, toRedraw);
					}
				}
				else
				{
					// Without overlap both selections are repainted in full.
					AddSelectionRectangles(selectionStart, selectionEnd, toRedraw);
					AddSelectionRectangles(start, end, toRedraw);
				}
			}
			else if (selectionMode == TextSelectionMode.Block)
			{
				// Redraw the areas which are selected either before or after, but not both.
				Rectangle oldSelectionArea = new Rectangle(selectionStart.X, selectionStart.Y, selectionEnd.X - selectionStart.X, selectionEnd.Y - selectionStart.Y);
				// For blocks, the cells in one area but not in both are repainted.
				Rectangle newSelectionArea = new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y);
				Rectangle intersectionArea = Rectangle.Intersect(oldSelectionArea, newSelectionArea);

				AddRectanglesOutside(oldSelectionArea, intersectionArea, toRedraw);
				AddRectanglesOutside(newSelectionArea, intersectionArea, toRedraw);
			}

			// The new selection is stored before redrawing so Redraw paints it.
			selectionMode = mode;
			selectionStart = start;
			selectionEnd = end;
			Redraw(toRedraw);
		}
	}

	/// <summary>
	/// Returns a screenshot of the console contents saved as a bitmap.
	/// </summary>
	/// <param name="screenshotFont">Font used for drawing letters.</param>
	/// <returns>Screen capture as bitmap.</returns>
	[SecuritySafeCritical]
	public Bitmap GetScreenshot(TerminalFont screenshotFont)
	{
		Bitmap bitmap;
		lock (syncRoot)
		{
			// The bitmap size follows the screenshot font, not the screen's own cell size; the
			// caller owns and disposes it.
			bitmap = new Bitmap(columns * screenshotFont.Width, rows * screenshotFont.Height);
			using (TerminalGraphics bitmapGraphics = TerminalGraphics.FromImage(bitmap))
			{
				// Drawing starts at view row 0, so the image shows the current view, including
				// history rows when scrolled back.
				Redraw(bitmapGraphics, screenshotFont, 0, 0, columns, rows);
			}
		}
		return bitmap;
	}

	/// <summary>
	/// Gets or sets the value of background color.
	/// </summary>
	int ITerminalScreen.BackgroundColor
	{
		get
		{
			return backgroundColor;
		}
		set
		{
			lock (syncRoot)
			{
				if (backgroundColor != value)
				{
					backgroundColor = value;
					// The cached real background depends on this color, so it is cleared.
					cachedRealBackgroundColor = null;
				}
			}
		}
	}

	/// <summary>
	/// Gets the height of a cell specified by current font.
	/// </summary>
	public int CellHeight
	{
		get
		{
			return cellHeight;
		}
	}

	/// <summary>
	/// Gets the cell array.
	/// </summary>
	TerminalCell[] ITerminalScreenBuffer.Cells
	{
		get
		{
			return cells;
		}
	}

	/// <summary>
	/// Gets the width of a cell specified by current font.
	/// </summary>
	public int CellWidth
	{
		get
		{
			return cellWidth;
		}
	}

	public int ColumnsWidth
	{
		get
		{
			return pixelHeight;
		}
	}

	BlinkMode ITerminalScreen.CproConsoleBlink
	{
		get
		{
			return blink;
		}
		set
		{
			blink = value;
		}
	}

	int ITerminalScreen.CursorLeft
	{
		get
		{
			int cursorLeft;
			lock (syncRoot)
			{
				// A pending-wrap column is reported as the last column; RealCursorLeft returns the
				// raw value.
				cursorLeft = Math.Min(cursor.X, columns - 1);
			}
			return cursorLeft;
		}
	}

	int ITerminalScreen.CursorTop
	{
		get
		{
			return cursor.Y;
		}
	}

	bool ITerminalScreen.CursorVisible
	{
		get
		{
			return cursorVisible;
		}
		set
		{
			lock (syncRoot)
			{
				// A repaint is needed only when visibility actually changes and the cursor is not
				// hidden.
				bool needsRedraw = cursorVisible != value && !cursorHidden;
				cursorVisible = value;
				if (needsRedraw)
				{
					Redraw(cursor.X, cursor.Y + position, 1, 1);
				}
			}
		}
	}

	/// <summary>
	/// Gets the font used by the console to draw characters.
	/// </summary>
	public TerminalFont Font
	{
		get
		{
			return font;
		}
	}

	cvFontState ITerminalScreen.FontState
	{
		get
		{
			return fontState;
		}
	}

	/// <summary>
	/// Gets the console height in lines.
	/// </summary>
	public int Height
	{
		get
		{
			return rows;
		}
	}

	/// <summary>
	/// Gets the number of lines in the history buffer.
	/// </summary>
	public int HistoryLength
	{
		get
		{
			int length;
			lock (syncRoot)
			{
				// In the alternate state history can hold up to rows lines more than the limit,
				// but at most historyMaxLength are reported.
				length = Math.Min(history.Count, historyMaxLength);
			}
			return length;
		}
	}

	/// <summary>
	/// Gets and sets the history buffer maximum length.
	/// </summary>
	public int HistoryMaxLength
	{
		get
		{
			return historyMaxLength;
		}
		set
		{
			// The setter always notifies the window when the history changes.
			SetHistoryMaxLength(value, true);
		}
	}

	IntensityValue ITerminalScreen.Intensity
	{
		get
		{
			return intensity;
		}
		set
		{
			intensity = value;
		}
	}

	/// <summary>
	/// Gets a value indicating whether the console is tracking mouse actions.
	/// </summary>
	public bool IsTrackingMouse
	{
		get
		{
			return mouseTracking != TrackMouse.None;
		}
	}

	bool ITerminalScreen.Italic
	{
		get
		{
			return italic;
		}
		set
		{
			italic = value;
		}
	}

	/// <summary>
	/// Gets the console mouse tracking type.
	/// </summary>
	public TrackMouse MouseTracking
	{
		get
		{
			return mouseTracking;
		}
	}

	TrackMouse ITerminalScreen.MouseTracking
	{
		get
		{
			return mouseTracking;
		}
		set
		{
			mouseTracking = value;
		}
	}

	/// <summary>
	/// The palette of colors.
	/// </summary>
	public TerminalPalette Palette
	{
		get
		{
			return palette;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			lock (syncRoot)
			{
				// Assigning the same palette object does nothing; changes made inside a palette
				// are caught by the version check in Redraw.
				if ((object)palette != (object)value)
				{
					palette = value;
					InvalidateColorCache();
				}
			}
		}
	}

	/// <summary>
	/// Gets the number of scrolled up lines.
	/// </summary>
	public int Position
	{
		get
		{
			return position;
		}
	}

	internal Color RealBackgroundColor
	{
		get
		{
			if (!cachedRealBackgroundColor.HasValue)
			{
				// With a non-zero rendition, the background is what ApplyRendition makes of the
				// current attributes, not the raw background index.
				if (emulationState != null && (int)emulationState.Rendition != 0)
				{
					int fore = foregroundColor;
					int back = backgroundColor;
					FontStyle style;
					emulationState.ApplyRendition(palette, italic, underline, intensity == IntensityValue.Bold, blink != BlinkMode.None, ref fore, ref back, out style);
					cachedRealBackgroundColor = palette.GetColor(back);
				}
				else
				{
					// The result is cached until the background color, palette or emulation state
					// changes.
					cachedRealBackgroundColor = palette.GetColor(backgroundColor);
				}
			}
			return cachedRealBackgroundColor.Value;
		}
	}

	int ITerminalScreen.RealCursorLeft
	{
		get
		{
			// May equal columns while a wrap is pending, unlike CursorLeft.
			return cursor.X;
		}
	}

	int ITerminalScreen.ForegroundColor
	{
		get
		{
			return foregroundColor;
		}
		set
		{
			foregroundColor = value;
		}
	}

	public int RowsHeight
	{
		get
		{
			return pixelWidth;
		}
	}

	public ComponentPro.Net.Terminal.Interop.IScreen Screen
	{
		get
		{
			return screen;
		}
		set
		{
			screen = value;
		}
	}

	int ITerminalScreen.ScrollAreaBottom
	{
		get
		{
			// Converts the exclusive stored bottom to an inclusive row number.
			return scrollBottom - 1;
		}
	}

	int ITerminalScreen.ScrollAreaTop
	{
		get
		{
			return scrollTop;
		}
	}

	/// <summary>
	/// Gets a mode of text selection in the screen.
	/// </summary>
	public TextSelectionMode SelectionMode
	{
		get
		{
			return selectionMode;
		}
	}

	public object SyncRoot
	{
		get
		{
			return syncRoot;
		}
	}

	ConsoleUnderline ITerminalScreen.Underline
	{
		get
		{
			return underline;
		}
		set
		{
			underline = value;
		}
	}

	/// <summary>
	/// Gets the console width in columns.
	/// </summary>
	public int Width
	{
		get
		{
			return columns;
		}
	}

	public ITerminalWindow Window
	{
		get
		{
			return window;
		}
		set
		{
			window = value;
		}
	}
}
