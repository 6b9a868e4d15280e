/*
 * Keeps the character cells of a terminal screen, a newest-first scrollback history and a text
 * selection, and tells overridable hooks which parts of the view need repainting. Text enters
 * through Write, which needs an open batch from Lock. Wrapping and scrolling in Write move lines
 * through ScrollUp into the history list. Every notification uses view rows, which are screen rows
 * plus the current scroll offset. Up to Deferred, changes are reported as they happen; a higher
 * lock mode copies the view into a snapshot, and Unlock reports only the cell runs that differ
 * from it. Draw paints any view region with brushes cached per palette index, and the save methods
 * export the cells as plain text, ANSI, HTML or an image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Security;
using System.Text;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Cells are stored row-major, so the cell at column x and screen row y sits at y * _columns +
	/// x. History rows use negative row numbers, with row -1 being _history[0], in selections,
	/// ExpandSelectionPoint and GetSelectedText.
	/// </summary>
	internal class ScreenBuffer : IScreenBuffer
	{
		#region Private Instance Fields

		/// <summary>
		/// Marks an unlocked buffer; Lock, Unlock and the methods that demand or forbid a batch
		/// test _lockMode against this exact value.
		/// </summary>
		private const ScreenLockMode NotLocked = (ScreenLockMode)(-1);

		/// <summary>
		/// Marks the absence of a selection; Draw, Unlock and the invalidation code skip selection
		/// work when _selectionMode holds it.
		/// </summary>
		private const TextSelectionMode NoSelection = (TextSelectionMode)(-1);

		/// <summary>
		/// Guards all shared state. Monitor locks are reentrant, so methods that call one another
		/// on the same thread, such as Clear calling Erase or RequestResize calling Unlock, can
		/// take it again.
		/// </summary>
		private readonly object _syncRoot = new object();

		/// <summary>
		/// Mode of the open batch as stored by Lock, or NotLocked; Lock never stores Immediate,
		/// because it turns it into Deferred first.
		/// </summary>
		private ScreenLockMode _lockMode;

		/// <summary>
		/// Full-screen scrolls since Lock. Unlock shifts the snapshot and the selection by this
		/// many rows, and Erase rebases the remembered cursor with it and resets it to zero.
		/// </summary>
		private int _scrolledLines;

		/// <summary>
		/// Copy of the visible view taken by Lock in modes above Deferred, sized and laid out like
		/// _cells; Unlock compares _cells against it cell by cell.
		/// </summary>
		private TerminalCell[] _snapshot;

		/// <summary>
		/// Cursor position at Lock time, so Unlock can repaint the cell where the cursor was drawn
		/// before the batch.
		/// </summary>
		private Point _lockedCursorPosition;

		private bool _lockedCursorVisible;

		/// <summary>
		/// History count at Lock time; Unlock raises OnHistoryChanged only when the count differs.
		/// </summary>
		private int _lockedHistoryCount;

		/// <summary>
		/// BackgroundColor allows null here, while Draw and the wrapping and tab branches of Write
		/// read it unchecked, so SetOptions has to run before those.
		/// </summary>
		private ScreenOptions _options;

		private int _columns;

		private int _rows;

		/// <summary>
		/// First row of the scroll region, inclusive.
		/// </summary>
		private int _scrollTop;

		/// <summary>
		/// Row just below the scroll region, exclusive; the ScrollBottom property reports it minus
		/// one.
		/// </summary>
		private int _scrollBottom;

		/// <summary>
		/// Number of history lines the view is scrolled back; a screen row y appears at view row y
		/// + _scrollOffset.
		/// </summary>
		private int _scrollOffset;

		private bool _userFlag;

		/// <summary>
		/// Active screen cells, replaced by ResizeCore and swapped with _otherCells by
		/// SwitchBuffer.
		/// </summary>
		private TerminalCell[] _cells;

		private TerminalCell[] _otherCells;

		private ScreenBufferKind _activeBuffer;

		/// <summary>
		/// Rows of TerminalCell, newest first. Screen rows are trimmed of trailing blanks on the
		/// way in, so entries may be shorter than _columns or empty. While the alternate screen is
		/// active, the front entries hold the normal screen's rows.
		/// </summary>
		private ArrayList _history;

		/// <summary>
		/// Cap on kept history lines, 256 by default; HistoryLineCount never reports more than
		/// this.
		/// </summary>
		private int _historySize;

		/// <summary>
		/// One row of blank cells in the colours current at the last resize, used to pad short
		/// history rows and fill new space.
		/// </summary>
		private TerminalCell[] _blankLine;

		/// <summary>
		/// X can equal _columns after the last column is written without wrapping yet; Write treats
		/// that as a pending wrap.
		/// </summary>
		private Point _cursor;

		private bool _cursorVisible;

		private Point _selectionStart;

		private Point _selectionEnd;

		private bool _disposed;

		/// <summary>
		/// Tab stop columns in ascending order; BinarySearch in AdjustTabStops, GetNextTabStop and
		/// PerformFeature depends on that order.
		/// </summary>
		private List<int> _tabStops;

		private int _foreColor;

		private int _backColor;

		/// <summary>
		/// Resolved colour of the current background attribute; cleared when BackColor, the palette
		/// or the options are reset.
		/// </summary>
		private Color? _backgroundColorCache;

		/// <summary>
		/// Options version seen by the last ResetColors; Draw compares it with _options.Version to
		/// notice edits made in place.
		/// </summary>
		private int _optionsVersion;

		/// <summary>
		/// Palette version seen by the last ResetColors, compared by Draw the same way.
		/// </summary>
		private int _paletteVersion;

		private ConsoleUnderline _underline;

		private TextIntensity _intensity;

		private TextBlink _blink;

		private bool _italic;

		private TerminalColorPalette _palette;

		private TextSelectionMode _selectionMode = NoSelection;

		/// <summary>
		/// Brush cache for palette indices 0 to 15, filled lazily by Draw. Higher indices get
		/// temporary brushes that Draw disposes itself.
		/// </summary>
		private GdiBrush[] _brushes = new GdiBrush[16];

		/// <summary>
		/// Scratch rectangles for InvalidateDifference and EraseOutside: the bands above, below,
		/// left of and right of an excluded rectangle.
		/// </summary>
		private Rectangle[] _regions = new Rectangle[4];

		/// <summary>
		/// Palette index used to draw the block or underline cursor; on a cell whose background is
		/// index 3, Draw uses index 11 instead.
		/// </summary>
		private int _cursorColor = 10;

		#endregion

		/// <summary>
		/// The order matters: ResetColors needs _palette, and ResizeCore needs empty arrays while
		/// _columns and _rows are still zero.
		/// </summary>
		public ScreenBuffer(int columns, int rows)
		{
			_cursor = new Point(0, 0);
			_foreColor = 7;
			_palette = TerminalColorPalette.Ansi;
			ResetColors();
			_tabStops = new List<int>();
			_cells = new TerminalCell[0];
			_otherCells = new TerminalCell[0];
			_snapshot = new TerminalCell[0];
			_lockMode = NotLocked;
			// With the old size at zero, nothing is copied and every row comes from the blank
			// line; AdjustTabStops then adds stops at 8, 16, 24 and so on below the width.
			ResizeCore(columns, rows);
			_history = new ArrayList();
			_cursorVisible = true;
			_historySize = 256;
			ClearCells(0, 0, _columns, _rows);
		}

		/// <summary>
		/// Nulls each slot after disposing it, so Draw recreates the brush on demand instead of
		/// using a released one.
		/// </summary>
		private void DisposeBrushes()
		{
			for (int index = 0; index < _brushes.Length; index++)
			{
				GdiBrush brush = _brushes[index];
				if (brush != null)
				{
					brush.Dispose();
					_brushes[index] = null;
				}
			}
		}

		/// <summary>
		/// A second call does nothing. Draw checks _disposed before each glyph and returns early
		/// once it is set.
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
				return;

			DisposeBrushes();
			_disposed = true;
		}

		/// <summary>
		/// Rebuilding the brushes here also records the options version, so the next Draw does not
		/// reset again.
		/// </summary>
		public void SetOptions(ScreenOptions options)
		{
			_options = options;
			ResetColors();
		}

		/// <summary>
		/// Blank cells take the current foreground and background but no italic, underline, bold or
		/// blink.
		/// </summary>
		private TerminalCell[] CreateBlankLine(int columns)
		{
			TerminalCell blank = new TerminalCell();
			blank.Character = ' ';
			blank.BackColor = _backColor;
			blank.ForeColor = _foreColor;
			blank.Italic = false;
			blank.Underline = ConsoleUnderline.None;
			blank.Bold = false;
			blank.Blink = false;
			TerminalCell[] line = new TerminalCell[columns];
			for (int index = 0; index < columns; index++)
				line[index] = blank;

			return line;
		}

		/// <summary>
		/// Wraps a bare instruction, such as the bell from Write, into event arguments with no
		/// AsyncOperation.
		/// </summary>
		protected virtual void OnServerInstruction(ServerInstructionType instruction)
		{
			OnServerInstruction(new ServerInstructionReceivedEventArgs((AsyncOperation)null, instruction));
		}

		/// <summary>
		/// Empty hook; a derived class receives every instruction the buffer raises here.
		/// </summary>
		protected virtual void OnServerInstruction(ServerInstructionReceivedEventArgs e)
		{
		}

		/// <summary>
		/// Only asks for a resize through a ResizeScreen instruction; the cells change when
		/// something calls Resize.
		/// </summary>
		protected virtual void OnResize(int columns, int rows)
		{
			OnServerInstruction(new ServerInstructionReceivedEventArgs((AsyncOperation)null, ServerInstructionType.ResizeScreen, (string)null, columns, rows));
		}

		public void RaiseServerInstruction(ServerInstructionType instruction)
		{
			OnServerInstruction(instruction);
		}

		public void RaiseServerInstruction(ServerInstructionReceivedEventArgs e)
		{
			OnServerInstruction(e);
		}

		/// <summary>
		/// Only valid inside a batch. The batch is closed so pending changes are reported before
		/// the resize request goes out. The same mode is locked again in the finally block, even if
		/// OnResize throws.
		/// </summary>
		public void RequestResize(int columns, int rows)
		{
			ScreenLockMode mode;
			lock (_syncRoot)
			{
				if (_lockMode == NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");

				mode = _lockMode;
				Unlock();
			}

			try
			{
				// Clamps to 8..1024 columns and 6..1024 rows; a request for 2000 by 3 becomes 1024
				// by 6.
				columns = Math.Min(Math.Max(columns, 8), 1024);
				rows = Math.Min(Math.Max(rows, 6), 1024);
				OnResize(columns, rows);
			}
			finally
			{
				Lock(mode);
			}
		}

		/// <summary>
		/// Refused while a batch is open. The selection is cleared first because its coordinates
		/// would not fit the new grid.
		/// </summary>
		public void Resize(int columns, int rows)
		{
			lock (_syncRoot)
			{
				if (_lockMode != NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

				ClearSelection();
				ResizeCore(columns, rows);
			}
		}

		/// <summary>
		/// Keeps the top-left part of both screens and resets the scroll region to the full height.
		/// The snapshot is rebuilt at the new size, and the cursor is clamped inside it.
		/// </summary>
		private void ResizeCore(int columns, int rows)
		{
			_scrollTop = 0;
			_scrollBottom = rows;
			TerminalCell[] cells = new TerminalCell[columns * rows];
			TerminalCell[] otherCells = new TerminalCell[columns * rows];
			_snapshot = new TerminalCell[columns * rows];
			_blankLine = CreateBlankLine(columns);
			// Going from 80 by 24 to 100 by 20, for example, 20 rows of 80 cells are copied and
			// each is padded with 20 blank cells.
			int copyColumns = Math.Min(columns, _columns);
			int copyRows = Math.Min(rows, _rows);
			int offset = 0;
			for (int row = 0; row < copyRows; row++)
			{
				Array.Copy(_cells, row * _columns, cells, offset, copyColumns);
				Array.Copy(_otherCells, row * _columns, otherCells, offset, copyColumns);
				if (columns > copyColumns)
				{
					Array.Copy(_blankLine, 0, cells, offset + copyColumns, columns - copyColumns);
					Array.Copy(_blankLine, 0, otherCells, offset + copyColumns, columns - copyColumns);
				}

				offset += columns;
			}

			// Rows added at the bottom are blank. On the alternate screen, an empty history entry
			// is pushed for each one, so the rows that SwitchBuffer removes on the way back
			// include them.
			if (rows > copyRows)
			{
				for (int row = copyRows; row < rows; row++)
				{
					Array.Copy(_blankLine, 0, cells, offset, columns);
					Array.Copy(_blankLine, 0, otherCells, offset, columns);
					offset += columns;
					if (_activeBuffer == ScreenBufferKind.Alternate)
						_history.Insert(0, new TerminalCell[0]);
				}
			}

			AdjustTabStops(columns);
			_cursor.X = Math.Min(_cursor.X, columns - 1);
			_cursor.Y = Math.Min(_cursor.Y, rows - 1);
			_cells = cells;
			_otherCells = otherCells;
			_columns = columns;
			_rows = rows;
		}

		/// <summary>
		/// Growing adds a stop every 8 columns, starting at the next multiple of 8 above the old
		/// width (80 to 100 adds 88 and 96). Shrinking drops every stop at or beyond the new width.
		/// </summary>
		private void AdjustTabStops(int columns)
		{
			if (columns > _columns)
			{
				for (int stop = (_columns | 7) + 1; stop < columns; stop += 8)
					_tabStops.Add(stop);

				return;
			}

			if (columns < _columns && _tabStops.Count > 0)
			{
				// BinarySearch returns the index of the width itself or, complemented, the first
				// larger stop; with stops 8..72 and a new width of 40, the stops from index 4 on
				// (40..72) are removed.
				int index = _tabStops.BinarySearch(columns);
				if (index < 0)
					index = ~index;

				if (index == 0)
				{
					_tabStops.Clear();
					return;
				}

				for (int i = _tabStops.Count - 1; i >= index; i--)
					_tabStops.RemoveAt(i);
			}
		}

		/// <summary>
		/// Returns the first stop strictly right of the cursor, or _columns when there is none, no
		/// stops exist, or a wrap is pending.
		/// </summary>
		private int GetNextTabStop()
		{
			if (_cursor.X >= _columns || _tabStops.Count == 0)
				return _columns;

			// With stops 8 and 16: cursor 8 finds index 0 and returns 16; cursor 10 gives ~index
			// 1, minus one is 0, so it returns 16; cursor 3 gives -1 and returns 8.
			int index = _tabStops.BinarySearch(_cursor.X);
			if (index < 0)
				index = ~index - 1;

			if (index + 1 < _tabStops.Count)
				return _tabStops[index + 1];

			return _columns;
		}

		/// <summary>
		/// Assigning the same palette object does nothing; changes made inside that object are
		/// caught by Draw through its Version.
		/// </summary>
		public TerminalColorPalette Palette
		{
			get
			{
				return _palette;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				if ((object)_palette == (object)value)
					return;

				_palette = value;
				ResetColors();
			}
		}

		/// <summary>
		/// Only brush 0 is built eagerly; the other cached brushes are disposed here and rebuilt by
		/// Draw when first needed.
		/// </summary>
		private void ResetColors()
		{
			_paletteVersion = _palette.Version;
			DisposeBrushes();
			_brushes[0] = new GdiBrush(_palette.GetColor(0));
			if (_options != null)
				_optionsVersion = _options.Version;

			_backgroundColorCache = null;
		}

		public int ForeColor
		{
			get
			{
				return _foreColor;
			}
			set
			{
				_foreColor = value;
			}
		}

		/// <summary>
		/// The cached background colour is dropped only on an actual change.
		/// </summary>
		public int BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				if (_backColor == value)
					return;

				_backColor = value;
				_backgroundColorCache = null;
			}
		}

		/// <summary>
		/// With a non-zero AttributeMode, the options may remap colours from the italic, underline,
		/// bold and blink attributes, so the background index goes through ApplyAttributes before
		/// the palette lookup.
		/// </summary>
		internal Color BackgroundColor
		{
			get
			{
				if (!_backgroundColorCache.HasValue)
				{
					if (_options == null || _options.AttributeMode == 0)
					{
						_backgroundColorCache = _palette.GetColor(_backColor);
					}
					else
					{
						FontStyle style;
						int foreColor = _foreColor;
						int backColor = _backColor;
						_options.ApplyAttributes(_palette, _italic, _underline, _intensity == TextIntensity.Bold, _blink != TextBlink.None, ref foreColor, ref backColor, out style);
						_backgroundColorCache = _palette.GetColor(backColor);
					}
				}

				return _backgroundColorCache.Value;
			}
		}

		public ConsoleUnderline Underline
		{
			get
			{
				return _underline;
			}
			set
			{
				_underline = value;
			}
		}

		public TextIntensity Intensity
		{
			get
			{
				return _intensity;
			}
			set
			{
				_intensity = value;
			}
		}

		public TextBlink Blink
		{
			get
			{
				return _blink;
			}
			set
			{
				_blink = value;
			}
		}

		public bool Italic
		{
			get
			{
				return _italic;
			}
			set
			{
				_italic = value;
			}
		}

		public int ScrollTop
		{
			get
			{
				return _scrollTop;
			}
		}

		/// <summary>
		/// Converts the exclusive stored bottom to an inclusive row number.
		/// </summary>
		public int ScrollBottom
		{
			get
			{
				return _scrollBottom - 1;
			}
		}

		/// <summary>
		/// Takes inclusive row numbers. A negative top means row 0, and a bottom of -1 means the
		/// last row. On 24 rows, (2, 10) stores 2 and 11, and (5, -1) stores 5 and 24.
		/// </summary>
		public void SetScrollRegion(int top, int bottom)
		{
			lock (_syncRoot)
			{
				// A bottom at or above top is rejected unless it is -1, as is a bottom past the
				// last row, so a valid top always falls inside the screen.
				if (bottom <= top && bottom != -1)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");

				if (bottom >= _rows)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");

				if (top < 0)
					_scrollTop = 0;
				else
					_scrollTop = top;

				if (bottom < 0)
					_scrollBottom = _rows;
				else
					_scrollBottom = bottom + 1;
			}
		}

		public int ScrollOffset
		{
			get
			{
				return _scrollOffset;
			}
		}

		/// <summary>
		/// The history list can hold more than _historySize entries, such as the saved rows while
		/// the alternate screen is active, so the count is capped here.
		/// </summary>
		public int HistoryLineCount
		{
			get
			{
				lock (_syncRoot)
				{
					return Math.Min(_history.Count, _historySize);
				}
			}
		}

		/// <summary>
		/// The setter first scrolls the view back to the live screen; ScrollHistory throws inside a
		/// batch before the lock check below is reached.
		/// </summary>
		public int HistorySize
		{
			get
			{
				return _historySize;
			}
			set
			{
				ScrollHistory(0);
				lock (_syncRoot)
				{
					if (_lockMode != NotLocked)
						throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

					if (_historySize == value)
						return;

					// On the alternate screen the limit grows by _rows so the saved normal rows
					// survive; a size of 100 with 24 rows keeps 124 entries.
					int limit = _historySize = value;
					if (_activeBuffer == ScreenBufferKind.Alternate)
						limit += _rows;

					if (_history.Count > limit)
					{
						ClearSelection();
						_history.RemoveRange(limit, _history.Count - limit);
					}
				}
			}
		}

		/// <summary>
		/// Start and end are inclusive screen coordinates and are reported in view rows. Stream
		/// mode spans full width on the middle rows, while block mode uses the same columns on
		/// every row. Reversed ranges report nothing.
		/// </summary>
		private void InvalidateSelection(Point start, Point end)
		{
			if (start.Y > end.Y || (start.Y == end.Y && start.X > end.X))
				return;

			for (int row = start.Y; row <= end.Y; row++)
			{
				int first;
				// For a stream selection from (5,2) to (3,4) on 80 columns, this reports columns
				// 5..79 of row 2, 0..79 of row 3 and 0..3 of row 4.
				if (row == start.Y || _selectionMode == TextSelectionMode.Block)
					first = start.X;
				else
					first = 0;

				int last;
				if (row == end.Y || _selectionMode == TextSelectionMode.Block)
					last = end.X + 1;
				else
					last = _columns;

				OnCellsChanged(first, row + _scrollOffset, last - first, 1);
			}
		}

		/// <summary>
		/// Repaints the parts of a block area outside the excluded rectangle by intersecting the
		/// area with the four bands around it; an empty exclusion repaints the whole area.
		/// </summary>
		private void InvalidateDifference(Rectangle area, Rectangle excluded)
		{
			if (excluded.IsEmpty || excluded.Width == 0 || excluded.Height == 0)
			{
				InvalidateSelection(area.Location, area.Location + area.Size);
				return;
			}

			// The top band starts _historySize rows above the screen, so the part of a selection
			// lying in history is covered.
			_regions[0] = new Rectangle(0, -_historySize, _columns, excluded.Top + _historySize);
			_regions[1] = new Rectangle(0, excluded.Bottom, _columns, _rows - excluded.Bottom);
			_regions[2] = new Rectangle(0, excluded.Top, excluded.Left, excluded.Height);
			_regions[3] = new Rectangle(excluded.Right, excluded.Top, _columns - excluded.Right, excluded.Height + _historySize);
			for (int index = 0; index < 4; index++)
			{
				Rectangle part = Rectangle.Intersect(_regions[index], area);
				if (!part.IsEmpty && part.Width != 0 && part.Height != 0)
					InvalidateSelection(part.Location, part.Location + part.Size);
			}
		}

		/// <summary>
		/// Moves the selection up by the scrolled lines and clamps it at the oldest history line.
		/// On the alternate screen, scrolled rows do not enter history, so an end that was on
		/// screen stops at row 0. A stream end that gets clamped moves to column 0. A selection
		/// that collapses is dropped without a repaint.
		/// </summary>
		private void ShiftSelection(int lines)
		{
			if (_selectionMode == NoSelection)
				return;

			int startLimit = -_history.Count;
			int endLimit = startLimit;
			if (_activeBuffer != ScreenBufferKind.Normal)
			{
				if (_selectionStart.Y >= 0)
					startLimit = 0;

				if (_selectionEnd.Y >= 0)
					endLimit = 0;
			}

			_selectionStart.Y -= lines;
			_selectionEnd.Y -= lines;
			// In stream mode on the alternate screen, shifting (3,1)-(10,2) by 2 clamps the start
			// to (0,0) and moves the end to (10,0).
			if (_selectionStart.Y < startLimit)
			{
				_selectionStart.Y = startLimit;
				if (_selectionMode == TextSelectionMode.Stream)
					_selectionStart.X = 0;
			}

			if (_selectionEnd.Y < endLimit)
			{
				_selectionEnd.Y = endLimit;
				if (_selectionMode == TextSelectionMode.Stream)
					_selectionEnd.X = 0;
			}

			if (_selectionStart.Y > _selectionEnd.Y || (_selectionStart.Y == _selectionEnd.Y && _selectionStart.X >= _selectionEnd.X))
				_selectionMode = NoSelection;
		}

		/// <summary>
		/// Any open batch is closed first, so its changes are reported. The selection area is then
		/// repainted without highlight, and the same mode is locked again, which takes a fresh
		/// snapshot in modes above Deferred.
		/// </summary>
		private void ClearSelection()
		{
			if (_selectionMode == NoSelection)
				return;

			ScreenLockMode mode = _lockMode;
			if (mode != NotLocked)
				Unlock();

			_selectionMode = NoSelection;
			InvalidateSelection(_selectionStart, _selectionEnd);
			if (mode != NotLocked)
				Lock(mode);
		}

		public TextSelectionMode SelectionMode
		{
			get
			{
				return _selectionMode;
			}
		}

		/// <summary>
		/// Walks the selected rows down to the last screen row. History rows come from the trimmed
		/// history entries, and screen rows are trimmed of trailing spaces. Rows are joined with a
		/// newline unless a stream selection ended the previous row on a wrapped cell, so wrapped
		/// lines come back as one. Returns null when nothing is selected or nothing was copied.
		/// </summary>
		public string GetSelectedText()
		{
			lock (_syncRoot)
			{
				if (_selectionMode == NoSelection)
					return null;

				StringBuilder text = new StringBuilder();
				int row = _selectionStart.Y;
				bool wrapped = false;
				while (row <= _selectionEnd.Y && row < _rows)
				{
					int first;
					if (row == _selectionStart.Y || _selectionMode == TextSelectionMode.Block)
						first = _selectionStart.X;
					else
						first = 0;

					int last;
					if (row == _selectionEnd.Y || _selectionMode == TextSelectionMode.Block)
						last = _selectionEnd.X;
					else
						last = _columns - 1;

					if (row < 0)
					{
						// Row -1 maps to _history[0], row -2 to _history[1], and so on.
						int historyIndex = -row - 1;
						if (historyIndex < _history.Count)
						{
							TerminalCell[] line = (TerminalCell[])_history[historyIndex];
							for (int column = first; column < line.Length && column <= last; column++)
							{
								TerminalCell cell = line[column];
								text.Append(cell.Character);
								wrapped = cell.IsWrapped;
							}
						}
					}
					else
					{
						int offset = row * _columns;
						// Finds the last non-space column; a blank row leaves end at -1, so
						// nothing is copied from it.
						int end = _columns - 1;
						for (; end >= 0; end--)
						{
							if (_cells[offset + end].Character != ' ')
								break;
						}

						for (int column = first; column <= end && column <= last; column++)
						{
							TerminalCell cell = _cells[offset + column];
							text.Append(cell.Character);
							wrapped = cell.IsWrapped;
						}
					}

					row++;
					if (row <= _selectionEnd.Y)
					{
						if (_selectionMode == TextSelectionMode.Block || !wrapped)
							text.Append('\n');
					}
				}

				if (text.Length == 0)
					return null;

				// Trailing newlines collapse to one before conversion to CRLF: "ab\n\n\n" becomes
				// "ab\n" and then "ab\r\n".
				bool endsWithNewLine = text[text.Length - 1] == '\n';
				while (text.Length > 0 && text[text.Length - 1] == '\n')
					text.Length -= 1;

				if (endsWithNewLine)
					text.Append('\n');

				return text.ToString().Replace("\n", "\r\n");
			}
		}

		/// <summary>
		/// Classes for word selection: 0 for space, control characters, DEL or an index past the
		/// array. 2 for letters, digits, non-ASCII and '-', '.', '/', '_'. 1 for other punctuation.
		/// So "a-b" is one word, while "a+b" is split at the '+'.
		/// </summary>
		public static int GetCharClass(TerminalCell[] cells, int index)
		{
			if (index >= cells.Length)
				return 0;

			char character = cells[index].Character;
			if (character <= ' ' || character == 127)
				return 0;

			if (character >= 128)
				return 2;

			if (char.IsLetterOrDigit(character))
				return 2;

			switch (character)
			{
				case '-':
				case '.':
				case '/':
				case '_':
					return 2;
			}

			return 1;
		}

		/// <summary>
		/// Character units return the point unchanged, and Line units snap to the first or last
		/// column. Any other unit scans left or right over cells of the same class, continuing into
		/// the neighbouring row when the boundary cell is marked wrapped. Points outside the screen
		/// and history come back unchanged.
		/// </summary>
		public Point ExpandSelectionPoint(Point point, SelectionUnit unit, bool start)
		{
			switch (unit)
			{
				case SelectionUnit.Character:
					return point;

				case SelectionUnit.Line:
					return new Point(start ? 0 : _columns - 1, point.Y);

				default:
					lock (_syncRoot)
					{
						if (point.Y < -_history.Count || point.Y >= _rows || point.X < 0 || point.X >= _columns)
							return point;

						TerminalCell[] line;
						int offset;
						if (point.Y < 0)
						{
							// History rows are separate arrays, so their offset is 0; screen rows
							// index the flat _cells array.
							line = (TerminalCell[])_history[-point.Y - 1];
							offset = 0;
						}
						else
						{
							line = _cells;
							offset = point.Y * _columns;
						}

						int charClass = GetCharClass(line, offset + point.X);
						if (start)
						{
							Point startPoint = point;
							for (int column = point.X; column >= 0; column--)
							{
								if (GetCharClass(line, offset + column) != charClass)
									break;

								startPoint.X = column;
								if (column == 0)
								{
									// At column 0 of row 0 or a history row, the row above is
									// _history[-Y]. The scan continues there only if that entry is
									// full width, its last cell is wrapped and of the same class.
									if (startPoint.Y <= 0 && -startPoint.Y < _history.Count)
									{
										line = (TerminalCell[])_history[-startPoint.Y];
										int last = line.Length - 1;
										if (line.Length < _columns || !line[last].IsWrapped || GetCharClass(line, last) != charClass)
											break;

										column = _columns - 1;
										startPoint.Y -= 1;
										startPoint.X = column;
									}
									else if (startPoint.Y > 0 && line[offset - 1].IsWrapped && GetCharClass(line, offset - 1) == charClass)
									{
										column = _columns - 1;
										offset -= _columns;
										startPoint.Y -= 1;
										startPoint.X = column;
									}
								}
							}

							return startPoint;
						}

						Point endPoint = point;
						for (int column = point.X; column < _columns; column++)
						{
							if (GetCharClass(line, offset + column) != charClass)
								break;

							endPoint.X = column;
							if (column == _columns - 1)
							{
								// From a history row, the row below is _cells when Y is -1, using
								// offset 0, and otherwise _history[-Y-2].
								if (endPoint.Y < 0)
								{
									if (line.Length < _columns || !line[line.Length - 1].IsWrapped)
										break;

									if (endPoint.Y == -1)
										line = _cells;
									else
										line = (TerminalCell[])_history[-endPoint.Y - 2];

									if (GetCharClass(line, 0) != charClass)
										break;

									column = 0;
									endPoint.Y += 1;
									endPoint.X = column;
								}
								else if (endPoint.Y < _rows - 1 && line[offset + column].IsWrapped && GetCharClass(line, offset + column + 1) == charClass)
								{
									offset += _columns;
									column = 0;
									endPoint.Y += 1;
									endPoint.X = column;
								}
							}
						}

						return endPoint;
					}
			}
		}

		/// <summary>
		/// Refused inside a batch. The endpoints are ordered, then clamped to columns 0.._columns
		/// and rows -HistoryLineCount.._rows. Only what changed is repainted before the new
		/// selection is stored and OnUpdate is raised.
		/// </summary>
		public void Select(Point start, Point end, TextSelectionMode mode, SelectionUnit unit)
		{
			lock (_syncRoot)
			{
				if (_lockMode != NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

				if (start.Y > end.Y || (start.Y == end.Y && start.X > end.X))
				{
					Point temp = start;
					start = end;
					end = temp;
				}

				start = new Point(Math.Max(Math.Min(start.X, _columns), 0), Math.Max(Math.Min(start.Y, _rows), -HistoryLineCount));
				end = new Point(Math.Max(Math.Min(end.X, _columns), 0), Math.Max(Math.Min(end.Y, _rows), -HistoryLineCount));
				// Block selections ignore word and line units.
				if (mode == TextSelectionMode.Block)
					unit = SelectionUnit.Character;

				if (mode == TextSelectionMode.Stream)
				{
					if (unit != SelectionUnit.Character)
					{
						start = ExpandSelectionPoint(start, unit, true);
						end = ExpandSelectionPoint(end, unit, false);
					}
					else if (start == end)
					{
						// A stream selection of zero width means no selection.
						mode = NoSelection;
					}
				}

				if (start == _selectionStart && end == _selectionEnd && mode == _selectionMode)
					return;

				// A mode change repaints both the new and the old ranges in full.
				if (_selectionMode != mode)
				{
					if (mode != NoSelection)
						InvalidateSelection(start, end);

					if (_selectionMode != NoSelection)
						InvalidateSelection(_selectionStart, _selectionEnd);
				}
				else if (_selectionMode == TextSelectionMode.Stream)
				{
					// Disjoint old and new stream ranges are both repainted; overlapping ones
					// repaint only the differences at each end.
					if (start.Y > _selectionEnd.Y || (start.Y == _selectionEnd.Y && start.X >= _selectionEnd.X) || end.Y < _selectionStart.Y || (end.Y == _selectionStart.Y && end.X <= _selectionStart.X))
					{
						InvalidateSelection(_selectionStart, _selectionEnd);
						InvalidateSelection(start, end);
					}
					else
					{
						// Old (0,5)-(10,5) and new (5,5)-(20,5) repaint (10,5)-(20,5) for the
						// grown end and (0,5)-(5,5) for the moved start.
						if (start.Y < _selectionStart.Y || (start.Y == _selectionStart.Y && start.X < _selectionStart.X))
							InvalidateSelection(start, _selectionStart);

						if (end.Y > _selectionEnd.Y || (end.Y == _selectionEnd.Y && end.X > _selectionEnd.X))
							InvalidateSelection(_selectionEnd, end);

						if (end.Y < _selectionEnd.Y || (end.Y == _selectionEnd.Y && end.X < _selectionEnd.X))
							InvalidateSelection(end, _selectionEnd);

						if (start.Y > _selectionStart.Y || (start.Y == _selectionStart.Y && start.X > _selectionStart.X))
							InvalidateSelection(_selectionStart, start);
					}
				}
				else if (_selectionMode == TextSelectionMode.Block)
				{
					// Block areas span from start to end, so their Location plus Size gives back
					// the end point that InvalidateSelection expects.
					Rectangle oldArea = new Rectangle(_selectionStart.X, _selectionStart.Y, _selectionEnd.X - _selectionStart.X, _selectionEnd.Y - _selectionStart.Y);
					Rectangle newArea = new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y);
					Rectangle common = Rectangle.Intersect(oldArea, newArea);
					InvalidateDifference(oldArea, common);
					InvalidateDifference(newArea, common);
				}

				_selectionMode = mode;
				_selectionStart = start;
				_selectionEnd = end;
				OnUpdate();
			}
		}

		/// <summary>
		/// Refused inside a batch; the offset is clamped to 0.._history.Count. A positive delta
		/// moves the view toward the live screen, so content shifts up and the bottom rows are
		/// repainted. A negative delta shifts content down and repaints the top rows.
		/// </summary>
		public void ScrollHistory(int offset)
		{
			lock (_syncRoot)
			{
				if (_lockMode != NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

				offset = Math.Min(Math.Max(offset, 0), _history.Count);
				if (_scrollOffset == offset)
					return;

				int delta = _scrollOffset - offset;
				_scrollOffset = offset;
				OnHistoryChanged();
				// A jump of a whole screen or more repaints everything. On 24 rows, going from
				// offset 10 to 4 moves rows 6..23 to the top and repaints rows 18..23.
				if (Math.Abs(delta) >= _rows)
				{
					OnCellsChanged(0, 0, _columns, _rows);
				}
				else if (delta > 0)
				{
					OnAreaMoved(0, delta, _columns, _rows - delta, 0, 0);
					OnCellsChanged(0, _rows - delta, _columns, delta);
				}
				else
				{
					OnAreaMoved(0, 0, _columns, _rows + delta, 0, -delta);
					OnCellsChanged(0, 0, _columns, -delta);
				}

				OnUpdate();
			}
		}

		/// <summary>
		/// Batches do not nest, so a second Lock throws. Immediate is stored as Deferred. The
		/// history count, cursor and visibility are recorded here for Unlock.
		/// </summary>
		public void Lock(ScreenLockMode mode)
		{
			if (mode == ScreenLockMode.Immediate)
				mode = ScreenLockMode.Deferred;

			lock (_syncRoot)
			{
				if (_lockMode != NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

				_lockMode = mode;
				_lockedHistoryCount = _history.Count;
				_scrolledLines = 0;
				_lockedCursorPosition = _cursor;
				_lockedCursorVisible = _cursorVisible;
				// Modes up to Deferred need no snapshot because they report changes as they
				// happen.
				if (mode <= ScreenLockMode.Deferred)
					return;

				if (_scrollOffset == 0)
				{
					Array.Copy(_cells, 0, _snapshot, 0, _cells.Length);
				}
				else
				{
					// With the view scrolled back, top view rows come from history; at offset 3,
					// view row 0 is screen row -3, so _history[2], padded with blanks to full
					// width.
					for (int row = 0; row < _rows; row++)
					{
						int line = row - _scrollOffset;
						if (line >= 0)
						{
							Array.Copy(_cells, line * _columns, _snapshot, row * _columns, _columns);
						}
						else
						{
							line = -1 - line;
							if (line < _history.Count)
							{
								TerminalCell[] historyLine = (TerminalCell[])_history[line];
								int length = historyLine.Length;
								Array.Copy(historyLine, 0, _snapshot, row * _columns, length);
								Array.Copy(_blankLine, 0, _snapshot, row * _columns + length, _columns - length);
							}
							else
							{
								Array.Copy(_blankLine, 0, _snapshot, row * _columns, _columns);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reports what changed in the batch. For Deferred, only the cursor cells are repainted.
		/// For higher modes, the snapshot is first shifted by the rows the screen scrolled and then
		/// compared with the cells.
		/// </summary>
		public void Unlock()
		{
			lock (_syncRoot)
			{
				if (_lockMode == NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");

				ScreenLockMode mode = _lockMode;
				_lockMode = NotLocked;

				if (_lockedHistoryCount != _history.Count)
					OnHistoryChanged();

				if (mode <= ScreenLockMode.Deferred)
				{
					if (mode > ScreenLockMode.Immediate)
					{
						// Repaints the current cursor cell and the cell where the cursor was at
						// Lock, rebased by the rows scrolled since then.
						if (_cursorVisible && _cursor.X < _columns)
							OnCellsChanged(_cursor.X, _cursor.Y + _scrollOffset, 1, 1);

						if (_lockedCursorVisible)
						{
							_lockedCursorPosition.Y -= _scrolledLines;
							if (_cursor != _lockedCursorPosition || !_cursorVisible)
							{
								if (_lockedCursorPosition.X < _columns)
									OnCellsChanged(_lockedCursorPosition.X, _lockedCursorPosition.Y + _scrollOffset, 1, 1);
							}
						}

						OnUpdate();
					}

					return;
				}

				int oldSelectionStart = 0;
				int oldSelectionEnd = 0;
				int newSelectionStart = 0;
				int newSelectionEnd = 0;
				// Shifting the snapshot makes it line up with the scrolled cells; a scroll of a
				// whole screen or more skips the move, and the diff then repaints everything.
				if (_scrolledLines > 0)
				{
					if (_scrolledLines < _rows)
					{
						int shift = _scrolledLines * _columns;
						int total = _columns * _rows;
						int remainingRows = _rows - _scrolledLines;
						// With 80 columns and 3 scrolled rows, the snapshot from index 240 moves
						// to index 0, so old row 3 becomes row 0.
						Array.Copy(_snapshot, shift, _snapshot, 0, total - shift);
						OnAreaMoved(0, _scrolledLines, _columns, remainingRows, 0, 0);
					}

					// Selection ends are flattened to y * _columns + x before and after the shift,
					// so each cell's membership can be compared.
					oldSelectionStart = _selectionStart.Y * _columns + _selectionStart.X;
					oldSelectionEnd = _selectionEnd.Y * _columns + _selectionEnd.X;
					ShiftSelection(_scrolledLines);
					newSelectionStart = _selectionStart.Y * _columns + _selectionStart.X;
					newSelectionEnd = _selectionEnd.Y * _columns + _selectionEnd.X;
				}

				int cellIndex = 0;
				// Only screen rows visible under the current offset are compared; view row
				// _scrollOffset holds screen row 0, and history rows above it are not diffed.
				int snapshotIndex = _scrollOffset * _columns;
				for (int row = _scrollOffset; row < _rows; row++)
				{
					// Cells under the current or the remembered cursor are always treated as
					// changed, so the cursor is redrawn.
					bool cursorRow = (row == _cursor.Y + _scrollOffset && _cursorVisible) || (row == _lockedCursorPosition.Y + _scrollOffset && _lockedCursorVisible);
					bool unchanged = true;
					int runStart = 0;
					// The extra pass at column == _columns counts as unchanged and closes any open
					// run at the end of the row.
					for (int column = 0; column <= _columns; column++)
					{
						bool same;
						if (column < _columns)
						{
							same = false;
							if (!cursorRow || (column != _cursor.X && column != _lockedCursorPosition.X))
							{
								TerminalCell cell = _cells[cellIndex];
								TerminalCell oldCell = _snapshot[snapshotIndex];
								// Blank cells compare only character and background; non-blank
								// cells must also match foreground and all style flags.
								if (cell.BackColor == oldCell.BackColor && cell.Character == oldCell.Character)
								{
									if (cell.Character == ' ')
										same = true;
									else if (cell.ForeColor == oldCell.ForeColor && cell.Bold == oldCell.Bold && cell.Italic == oldCell.Italic && cell.Underline == oldCell.Underline && cell.Blink == oldCell.Blink)
										same = true;
								}
							}

							if (same && _selectionMode != NoSelection && _scrolledLines > 0)
							{
								// After a scroll, a cell whose selected state flipped must be
								// repainted even though its content matches.
								bool wasSelected = oldSelectionStart <= cellIndex && !(cellIndex > oldSelectionEnd);
								bool isSelected = newSelectionStart <= cellIndex && !(cellIndex > newSelectionEnd);
								if (wasSelected != isSelected)
									same = false;
							}

							cellIndex++;
							snapshotIndex++;
						}
						else
						{
							same = true;
						}

						// Each switch between changed and unchanged closes a run; cells 3..5
						// differing on a row produce one OnCellsChanged(3, row, 3, 1).
						if (same != unchanged)
						{
							if (!unchanged)
								OnCellsChanged(runStart, row, column - runStart, 1);

							unchanged = same;
							runStart = column;
						}
					}
				}

				OnUpdate();
			}
		}

		/// <summary>
		/// Empty notification hooks for a derived view; all coordinates they receive are in view
		/// rows.
		/// </summary>
		internal virtual void OnHistoryChanged() { }

		internal virtual void OnUpdate() { }

		internal virtual void OnCellsChanged(int x, int y, int width, int height) { }

		internal virtual void OnAreaCleared(int x, int y, int width, int height) { }

		internal virtual void OnAreaMoved(int sourceX, int sourceY, int width, int height, int x, int y) { }

		/// <summary>
		/// Copies through a temporary buffer, so overlapping source and target rectangles move
		/// correctly; the rectangles are not bounds-checked here.
		/// </summary>
		private void MoveCells(int sourceX, int sourceY, int width, int height, int x, int y)
		{
			TerminalCell[] buffer = new TerminalCell[width * height];
			for (int row = 0; row < height; row++)
				Array.Copy(_cells, (row + sourceY) * _columns + sourceX, buffer, row * width, width);

			for (int row = 0; row < height; row++)
				Array.Copy(buffer, row * width, _cells, (row + y) * _columns + x, width);
		}

		/// <summary>
		/// Fills with the current colours and no styles; callers must pass a rectangle inside the
		/// screen.
		/// </summary>
		private void ClearCells(int x, int y, int width, int height)
		{
			TerminalCell blank = new TerminalCell();
			blank.Character = ' ';
			blank.BackColor = _backColor;
			blank.ForeColor = _foreColor;
			blank.Italic = false;
			blank.Underline = ConsoleUnderline.None;
			blank.Bold = false;
			blank.Blink = false;
			int offset = y * _columns + x;
			for (int row = 0; row < height; row++)
			{
				for (int column = 0; column < width; column++)
					_cells[offset + column] = blank;

				offset += _columns;
			}
		}

		/// <summary>
		/// Rejects non-positive sizes and any part outside the screen; x = 70 with width 20 on 80
		/// columns fails.
		/// </summary>
		private bool IsValidArea(int x, int y, int width, int height)
		{
			if (x < 0 || y < 0 || width <= 0 || height <= 0)
				return false;

			int right = x + width;
			if (right > _columns)
				return false;

			int bottom = y + height;
			if (bottom > _rows)
				return false;

			return true;
		}

		/// <summary>
		/// Invalid areas are ignored without an error. In modes above Deferred only the cells
		/// change, and Unlock finds them by comparison.
		/// </summary>
		public void Erase(int x, int y, int width, int height)
		{
			if (!IsValidArea(x, y, width, height))
				return;

			lock (_syncRoot)
			{
				ClearSelection();
				ClearCells(x, y, width, height);
				if (_lockMode <= ScreenLockMode.Deferred)
				{
					OnUpdate();
					OnAreaCleared(x, y + _scrollOffset, width, height);
					if (_lockMode <= ScreenLockMode.Immediate)
					{
						ShowCursor();
					}
					else
					{
						// The remembered cursor is rebased by the rows scrolled so far. When the
						// test below puts it inside the erased area, Unlock no longer repaints its
						// old cell.
						_lockedCursorPosition.Y -= _scrolledLines;
						_scrolledLines = 0;
						if (_lockedCursorPosition.X >= 0 && _lockedCursorPosition.Y >= 0 && _lockedCursorPosition.X < x + width && _lockedCursorPosition.Y < height + y)
							_lockedCursorVisible = false;
					}
				}
			}
		}

		/// <summary>
		/// Erases the parts of area not covered by excluded. After a one-row scroll, source rows
		/// 1..23 minus common rows 1..22 leaves row 23 to be blanked.
		/// </summary>
		private void EraseOutside(Rectangle area, Rectangle excluded)
		{
			if (excluded.IsEmpty)
			{
				Erase(area.X, area.Y, area.Width, area.Height);
				return;
			}

			_regions[0] = new Rectangle(0, 0, _columns, excluded.Top);
			_regions[1] = new Rectangle(0, excluded.Bottom, _columns, _rows - excluded.Bottom);
			_regions[2] = new Rectangle(0, excluded.Top, excluded.Left, excluded.Height);
			_regions[3] = new Rectangle(excluded.Right, excluded.Top, _columns - excluded.Right, excluded.Height);
			for (int index = 0; index < 4; index++)
			{
				Rectangle part = Rectangle.Intersect(_regions[index], area);
				if (!part.IsEmpty)
					Erase(part.X, part.Y, part.Width, part.Height);
			}
		}

		/// <summary>
		/// Needs an open batch, and both rectangles must lie on screen. In modes above Deferred
		/// only the cells move and the vacated cells are erased; otherwise the move is also
		/// reported to the view.
		/// </summary>
		public void Move(int sourceX, int sourceY, int width, int height, int x, int y)
		{
			if (!IsValidArea(sourceX, sourceY, width, height))
				return;

			if (!IsValidArea(x, y, width, height))
				return;

			lock (_syncRoot)
			{
				if (_lockMode == NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");

				ClearSelection();
				Rectangle source = new Rectangle(sourceX, sourceY, width, height);
				Rectangle target = new Rectangle(x, y, width, height);
				Rectangle common = Rectangle.Intersect(source, target);
				if (_lockMode > ScreenLockMode.Deferred)
				{
					MoveCells(sourceX, sourceY, width, height, x, y);
					EraseOutside(source, common);
				}
				else
				{
					OnUpdate();
					// The cursor cell is repainted without the cursor first, so the cursor image
					// is not carried along with the moved area.
					if (_lockMode <= ScreenLockMode.Immediate)
						HideCursor();

					MoveCells(sourceX, sourceY, width, height, x, y);
					// When scrolled back, the lower screen rows are below the visible window. The
					// visible part is reported as a move, and the rest of the target is repainted.
					// On 24 rows at offset 4, a 23-row move ending at row 24 moves 19 rows and
					// repaints 4.
					if (_scrollOffset > 0)
					{
						int visibleRows = _rows - _scrollOffset;
						if (visibleRows > 0)
						{
							int hiddenRows = Math.Min(Math.Max(0, Math.Max(source.Bottom, target.Bottom) - visibleRows), height);
							if (hiddenRows < height)
								OnAreaMoved(sourceX, sourceY + _scrollOffset, width, height - hiddenRows, x, y + _scrollOffset);

							if (hiddenRows > 0)
								OnCellsChanged(x, y + _scrollOffset + height - hiddenRows, width, hiddenRows);
						}
					}
					else
					{
						OnAreaMoved(sourceX, sourceY + _scrollOffset, width, height, x, y + _scrollOffset);
					}

					EraseOutside(source, common);
					OnUpdate();
					if (_lockMode <= ScreenLockMode.Immediate)
						ShowCursor();
				}
			}
		}

		/// <summary>
		/// Tab stop operations act on the cursor column and keep _tabStops sorted without
		/// duplicates; unknown features throw.
		/// </summary>
		public void PerformFeature(ScreenFeature feature)
		{
			switch (feature)
			{
				case ScreenFeature.AlignmentTest:
					FillAlignmentPattern(feature);
					return;

				case ScreenFeature.SetTabStop:
				{
					if (_tabStops.Count == 0)
					{
						_tabStops.Add(_cursor.X);
						return;
					}

					int insertIndex = _tabStops.BinarySearch(_cursor.X);
					if (insertIndex < 0)
						_tabStops.Insert(~insertIndex, _cursor.X);

					break;
				}

				case ScreenFeature.ClearTabStop:
				{
					if (_tabStops.Count > 0)
					{
						int removeIndex = _tabStops.BinarySearch(_cursor.X);
						if (removeIndex >= 0)
							_tabStops.RemoveAt(removeIndex);
					}

					break;
				}

				case ScreenFeature.ClearAllTabStops:
					_tabStops.Clear();
					break;

				default:
					throw new ArgumentOutOfRangeException("feature", feature, "Argument is out of range of valid values.");
			}
		}

		/// <summary>
		/// Fills the whole screen with 'E' in foreground 7 as the screen alignment pattern, under
		/// the same batch rules as Move. The cursor position is left unchanged.
		/// </summary>
		private void FillAlignmentPattern(ScreenFeature feature)
		{
			lock (_syncRoot)
			{
				if (_lockMode == NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");

				ClearSelection();
				if (_lockMode <= ScreenLockMode.Deferred)
					OnUpdate();

				if (_lockMode <= ScreenLockMode.Immediate)
					HideCursor();

				if (feature == ScreenFeature.AlignmentTest)
				{
					TerminalCell cell = new TerminalCell();
					cell.Character = 'E';
					cell.ForeColor = 7;
					for (int index = 0; index < _cells.Length; index++)
						_cells[index] = cell;

					if (_lockMode <= ScreenLockMode.Deferred)
						OnCellsChanged(0, 0, _columns, _rows);
				}
				else
				{
					throw new ArgumentOutOfRangeException("feature", feature, "Argument is out of range of valid values.");
				}

				if (_lockMode <= ScreenLockMode.Deferred)
					OnUpdate();

				if (_lockMode <= ScreenLockMode.Immediate)
					ShowCursor();
			}
		}

		/// <summary>
		/// Copies a screen row without its trailing cells that are spaces on background 0. A row
		/// "ab" followed by blanks yields 2 cells, and an all-blank row yields an empty array.
		/// Blanks with a coloured background are kept.
		/// </summary>
		private TerminalCell[] GetTrimmedLine(int row)
		{
			int offset = row * _columns;
			for (int column = _columns - 1; column >= 0; column--)
			{
				if (_cells[offset + column].Character != ' ' || _cells[offset + column].BackColor != 0)
				{
					TerminalCell[] line = new TerminalCell[column + 1];
					Array.Copy(_cells, offset, line, 0, column + 1);
					return line;
				}
			}

			return new TerminalCell[0];
		}

		/// <summary>
		/// Runs after Write moved the cursor to the bottom margin, so every path moves the cursor
		/// back up one row.
		/// </summary>
		private void ScrollUp()
		{
			// With a partial scroll region, the region moves up one row through Move, whose
			// EraseOutside blanks its last row; such scrolls do not feed the history.
			if (_scrollTop != 0 || _scrollBottom != _rows)
			{
				_cursor.Y -= 1;
				Move(0, _scrollTop + 1, _columns, _scrollBottom - _scrollTop - 1, 0, _scrollTop);
				return;
			}

			// The remembered cursor cell is wiped once: always when reporting as it goes, and only
			// on the first scroll of a snapshot batch.
			bool flush = false;
			if (_lockMode <= ScreenLockMode.Deferred)
			{
				OnUpdate();
				flush = true;
			}
			else if (_scrolledLines == 0)
			{
				flush = true;
			}

			if (flush && _lockedCursorVisible)
			{
				_lockedCursorVisible = false;
				bool cursorVisible = _cursorVisible;
				// Hiding the cursor while reporting that cell repaints it without the cursor;
				// clearing _lockedCursorVisible stops Unlock from repainting it again.
				_cursorVisible = false;
				OnCellsChanged(_lockedCursorPosition.X, _lockedCursorPosition.Y + _scrollOffset, 1, 1);
				OnUpdate();
				_cursorVisible = cursorVisible;
			}

			// Only the normal screen feeds history. With a cap of 256 and 257 entries, the entry
			// at index 256 is removed; a cap of 0 inserts nothing.
			if (_activeBuffer == ScreenBufferKind.Normal)
			{
				if (_historySize > 0)
					_history.Insert(0, GetTrimmedLine(0));

				if (_history.Count >= _historySize)
					_history.RemoveRange(_historySize, _history.Count - _historySize);
			}

			MoveCells(0, 1, _columns, _rows - 1, 0, 0);
			ClearCells(0, _rows - 1, _columns, 1);

			// At the live view, the scroll is reported as a move plus a cleared bottom row when
			// reporting as it goes. In snapshot modes it is counted in _scrolledLines for Unlock.
			if (_scrollOffset == 0)
			{
				if (_lockMode <= ScreenLockMode.Deferred)
				{
					_cursor.Y -= 1;
					ShiftSelection(1);
					OnAreaMoved(0, 1, _columns, _rows - 1, 0, 0);
					OnAreaCleared(0, _rows - 1, _columns, 1);
					if (_lockMode < ScreenLockMode.Deferred)
						ShowCursor();
				}
				else
				{
					_cursor.Y -= 1;
				}

				_scrolledLines++;
				return;
			}

			// When scrolled back on the normal screen, the offset grows with the history so the
			// view keeps showing the same lines.
			if (_activeBuffer == ScreenBufferKind.Normal)
			{
				_cursor.Y -= 1;
				_scrollOffset++;
				ShiftSelection(1);
				return;
			}

			_cursor.Y -= 1;
			ShiftSelection(1);
		}

		/// <summary>
		/// Homes the cursor and blanks the screen in the current colours. Clearing the history
		/// calls ScrollHistory, which throws inside a batch, so that path needs an unlocked buffer.
		/// </summary>
		public void Clear(bool clearHistory)
		{
			lock (_syncRoot)
			{
				SetCursorPosition(0, 0);
				Erase(0, 0, _columns, _rows);
				if (clearHistory)
				{
					ClearSelection();
					_history.Clear();
					ScrollHistory(0);
				}
			}
		}

		/// <summary>
		/// Replaces the history list and zeroes the offset before Clear, so the clear starts from
		/// an empty history at the live view.
		/// </summary>
		public void Reset()
		{
			_history = new ArrayList();
			SetCursorPosition(0, 0);
			_scrollOffset = 0;
			Clear(true);
		}

		/// <summary>
		/// Needs an open batch; switching to the active kind or an unknown kind does nothing.
		/// Pending changes are reported before the swap so that old cells are not diffed against
		/// the other screen.
		/// </summary>
		public void SwitchBuffer(ScreenBufferKind buffer, bool clear)
		{
			lock (_syncRoot)
			{
				if (_lockMode == NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");

				if (_activeBuffer == buffer)
					return;

				if (buffer != ScreenBufferKind.Normal && buffer != ScreenBufferKind.Alternate)
					return;

				ScreenLockMode mode = _lockMode;
				if (mode <= ScreenLockMode.Deferred)
				{
					Unlock();
					ClearSelection();
					Lock(ScreenLockMode.Deferred);
				}
				else if ((_scrolledLines > 0 && _scrolledLines < _rows) || _selectionMode != NoSelection)
				{
					Unlock();
					ClearSelection();
					Lock(mode);
				}

				bool historyChanged = false;
				// The view always returns to the live screen on a switch.
				if (_scrollOffset != 0)
				{
					_scrollOffset = 0;
					historyChanged = true;
				}

				if (buffer == ScreenBufferKind.Alternate)
				{
					// While history is below its cap, the count seen through HistoryLineCount
					// changes, so listeners are told.
					if (_history.Count < _historySize - 1)
						historyChanged = true;

					// The normal screen rows are kept at the front of history while the alternate
					// screen is active, in the newest-first order the history uses. Switching back
					// removes _rows of them, or what a clear of the history left.
					for (int row = 0; row < _rows; row++)
						_history.Insert(0, GetTrimmedLine(row));
				}
				else
				{
					_history.RemoveRange(0, Math.Min(_rows, _history.Count));
					if (_history.Count < _historySize - 1)
						historyChanged = true;
				}

				if (historyChanged)
					OnHistoryChanged();

				TerminalCell[] cells = _cells;
				_cells = _otherCells;
				_otherCells = cells;
				_activeBuffer = buffer;
				// Clearing fills the newly active screen with the current colours.
				if (clear)
					ClearCells(0, 0, _columns, _rows);
			}
		}

		/// <summary>
		/// Can equal Columns while a wrap is pending; CursorColumn clamps that to the last column.
		/// </summary>
		public int CursorLeft
		{
			get
			{
				return _cursor.X;
			}
		}

		public int CursorColumn
		{
			get
			{
				lock (_syncRoot)
				{
					return Math.Min(_cursor.X, _columns - 1);
				}
			}
		}

		public int CursorTop
		{
			get
			{
				return _cursor.Y;
			}
		}

		public bool CursorVisible
		{
			get
			{
				return _cursorVisible;
			}
			set
			{
				lock (_syncRoot)
				{
					if (_cursorVisible == value)
						return;

					_cursorVisible = value;
					// Repainted at once only when _lockMode is at or below Immediate; inside a
					// batch, Unlock repaints the cursor cells.
					if (_lockMode <= ScreenLockMode.Immediate)
						OnCellsChanged(_cursor.X, _cursor.Y + _scrollOffset, 1, 1);
				}
			}
		}

		/// <summary>
		/// Clears the flag just long enough to report the cell without the cursor and flush, then
		/// restores it so ShowCursor repaints the cursor later.
		/// </summary>
		private void HideCursor()
		{
			if (_cursorVisible)
			{
				_cursorVisible = false;
				if (_cursor.X < _columns)
				{
					OnCellsChanged(_cursor.X, _cursor.Y + _scrollOffset, 1, 1);
					OnUpdate();
				}

				_cursorVisible = true;
			}
		}

		private void ShowCursor()
		{
			if (_cursorVisible)
			{
				OnCellsChanged(_cursor.X, _cursor.Y + _scrollOffset, 1, 1);
				OnUpdate();
			}
		}

		public bool UserFlag
		{
			get
			{
				return _userFlag;
			}
			set
			{
				_userFlag = value;
			}
		}

		public int Rows
		{
			get
			{
				return _rows;
			}
		}

		public int Columns
		{
			get
			{
				return _columns;
			}
		}

		/// <summary>
		/// Returns the live array, which ResizeCore replaces and SwitchBuffer swaps, so callers
		/// should read it again after either.
		/// </summary>
		public TerminalCell[] Cells
		{
			get
			{
				return _cells;
			}
		}

		/// <summary>
		/// Clamping to the last column also cancels a pending wrap. The old and new cells are
		/// reported only when _lockMode is at or below Immediate.
		/// </summary>
		public void SetCursorPosition(int x, int y)
		{
			lock (_syncRoot)
			{
				int oldX = _cursor.X;
				int oldY = _cursor.Y;
				_cursor.X = Math.Max(Math.Min(x, _columns - 1), 0);
				_cursor.Y = Math.Max(Math.Min(y, _rows - 1), 0);
				if (_cursorVisible && _lockMode <= ScreenLockMode.Immediate)
				{
					OnCellsChanged(oldX, oldY + _scrollOffset, 1, 1);
					OnCellsChanged(_cursor.X, _cursor.Y + _scrollOffset, 1, 1);
				}
			}
		}

		/// <summary>
		/// Needs an open batch. Changed columns on the cursor row are tracked as a run from
		/// changedStart to changedEnd. The run is reported before the cursor leaves the row and
		/// once more at the end.
		/// </summary>
		public void Write(string text)
		{
			lock (_syncRoot)
			{
				if (_lockMode == NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");

				int changedStart = _cursor.X;
				int changedEnd = _cursor.X;
				bool cursorShown;
				// When the cursor is drawn, the run extends one cell past the cursor so its old
				// image is repainted.
				if (_lockMode < ScreenLockMode.Deferred)
				{
					cursorShown = _cursorVisible;
					if (cursorShown && changedStart < _columns)
						changedEnd++;
				}
				else
				{
					cursorShown = false;
				}

				// Template carrying the current attributes; only Character and IsWrapped change
				// per written cell.
				TerminalCell cell = new TerminalCell();
				cell.BackColor = _backColor;
				cell.ForeColor = _foreColor;
				cell.Italic = _italic;
				cell.Underline = _underline;
				cell.Bold = _intensity == TextIntensity.Bold;
				cell.Blink = _blink != TextBlink.None;

				for (int index = 0; index < text.Length; index++)
				{
					char character = text[index];
					bool newLine = false;
					switch (character)
					{
						case '\u0007':
							OnServerInstruction(ServerInstructionType.RingBell);
							continue;

						// Backspace only moves left, while DEL also blanks the cell it moves onto.
						// At column 0, the cursor wraps to the end of the previous row only with
						// BackspaceWraps and a row above.
						case '\b':
						case '\u007F':
							if (_cursor.X > 0)
							{
								_cursor.X -= 1;
								if (character == '\u007F')
								{
									cell.Character = ' ';
									cell.IsWrapped = false;
									_cells[_cursor.Y * _columns + _cursor.X] = cell;
								}

								if (_cursor.X < changedStart)
									changedStart = _cursor.X;

								continue;
							}

							if (_cursor.Y <= 0 || !_options.BackspaceWraps)
								continue;

							if (_lockMode <= ScreenLockMode.Deferred)
							{
								if (changedEnd > changedStart)
									OnCellsChanged(changedStart, _cursor.Y + _scrollOffset, changedEnd - changedStart, 1);

								changedStart = _columns - 1;
								if (!cursorShown)
									changedEnd = changedStart;
								else
									changedEnd = _columns;
							}

							_cursor.Y -= 1;
							_cursor.X = _columns - 1;
							if (character == '\u007F')
							{
								cell.Character = ' ';
								cell.IsWrapped = false;
								_cells[_cursor.Y * _columns + _cursor.X] = cell;
							}

							continue;

						// '\r' returns to column 0, and '\n' moves down without changing the
						// column; both share the line-end code below.
						case '\n':
						case '\r':
							newLine = true;
							break;

						case '\t':
						{
							// With a wrap pending, autowrap on and no immediate wrap, a tab leaves
							// the cursor parked at _columns. Without a pending wrap or autowrap,
							// it stops at the last column. With WrapImmediately, it starts a new
							// line.
							bool pendingWrap = _cursor.X >= _columns;
							_cursor.X = GetNextTabStop();
							if (_cursor.X >= _columns)
							{
								if (_options.WrapImmediately)
								{
									newLine = true;
									break;
								}

								if (!pendingWrap || !_options.AutoWrap)
								{
									_cursor.X = _columns - 1;
								}
								else if (_cursor.X <= _columns)
								{
									continue;
								}
								else
								{
									newLine = true;
									break;
								}
							}

							int tabEnd = _cursor.X;
							if (cursorShown && tabEnd < _columns)
								tabEnd++;

							if (tabEnd > changedEnd)
								changedEnd = tabEnd;

							continue;
						}
					}

					if (!newLine)
					{
						// A pending wrap is resolved before printing: the line end runs first, and
						// the loop then handles the same character again.
						if (_cursor.X >= _columns)
						{
							// Wrap to the next line first, then write this character again.
							index--;
							newLine = true;
						}
						else
						{
							// Control characters that reach this point are stored as spaces.
							if (character < ' ')
								character = ' ';

							cell.Character = character;
							cell.IsWrapped = false;
							_cells[_cursor.Y * _columns + _cursor.X] = cell;
							_cursor.X += 1;
							// Without AutoWrap, the last column is overwritten. With
							// WrapImmediately, the new line starts at once. Otherwise the cursor
							// stays at _columns until the next printable character.
							if (_cursor.X >= _columns)
							{
								if (!_options.AutoWrap)
									_cursor.X = _columns - 1;
								else if (_cursor.X > _columns || _options.WrapImmediately)
									newLine = true;
							}

							if (!newLine)
							{
								int printEnd = _cursor.X;
								if (cursorShown && printEnd < _columns)
									printEnd++;

								if (printEnd > changedEnd)
									changedEnd = printEnd;

								continue;
							}
						}
					}

					// A '\n' arriving with a wrap pending acts like an automatic wrap: the row's
					// last cell is marked wrapped and the cursor returns to column 0.
					if (_cursor.X >= _columns && character == '\n')
						character = '\0';

					if (_lockMode <= ScreenLockMode.Deferred && changedEnd >= changedStart)
						OnCellsChanged(changedStart, _cursor.Y + _scrollOffset, changedEnd - changedStart + 1, 1);

					// Wraps mark the row's last cell as wrapped, which GetSelectedText and
					// ExpandSelectionPoint use to join rows; a plain '\r' only returns to column
					// 0.
					if (character != '\n')
					{
						if (character != '\r')
							_cells[_cursor.Y * _columns + _columns - 1].IsWrapped = true;

						_cursor.X = 0;
					}

					changedStart = _cursor.X;
					changedEnd = _cursor.X;
					if (character != '\r')
					{
						_cursor.Y += 1;
						// Reaching the row below the scroll region scrolls it, and ScrollUp moves
						// the cursor back up. Below that region, the cursor stops at the last row.
						if (_cursor.Y == _scrollBottom)
						{
							ScrollUp();
							continue;
						}

						if (_cursor.Y >= _rows)
							_cursor.Y = _rows - 1;
					}

					if (cursorShown && changedStart < _columns)
						changedEnd++;
				}

				if (_lockMode <= ScreenLockMode.Deferred && changedEnd > changedStart)
					OnCellsChanged(changedStart, _cursor.Y + _scrollOffset, changedEnd - changedStart, 1);

				if (_lockMode <= ScreenLockMode.Immediate)
					OnUpdate();
			}
		}

		/// <summary>
		/// The bitmap is columns times font width by rows times font height, and the top of the
		/// current view is drawn into it.
		/// </summary>
		[SecuritySafeCritical]
		public Bitmap CreateBitmap(TerminalFont font)
		{
			lock (_syncRoot)
			{
				Bitmap bitmap = new Bitmap(_columns * font.Width, _rows * font.Height);
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					Draw(graphics, font, 0, 0, _columns, _rows);
				}

				return bitmap;
			}
		}

		/// <summary>
		/// Coordinates are cells in view rows, so y = 0 is the top of the view, which may show
		/// history. Cached brushes are rebuilt when the palette or options version has changed
		/// since the last reset.
		/// </summary>
		[SecuritySafeCritical]
		public void Draw(Graphics graphics, TerminalFont font, int x, int y, int width, int height)
		{
			lock (_syncRoot)
			{
				if (_palette.Version != _paletteVersion || _options.Version != _optionsVersion)
					ResetColors();

				GdiBrush defaultBrush = _brushes[0];
				// When attributes remap colours, areas outside any cell use the background that
				// plain attributes map to.
				if (_options.AttributeMode != 0)
				{
					int defaultForeColor = 0;
					int defaultBackColor = 0;
					FontStyle defaultStyle;
					_options.ApplyAttributes(_palette, false, ConsoleUnderline.None, false, false, ref defaultForeColor, ref defaultBackColor, out defaultStyle);
					if (defaultBackColor < 16)
					{
						if (_brushes[defaultBackColor] == null)
							_brushes[defaultBackColor] = new GdiBrush(_palette.GetColor(defaultBackColor));

						defaultBrush = _brushes[defaultBackColor];
					}
				}

				int backBrushColor = 0;
				GdiBrush backBrush = _brushes[0];
				int foreBrushColor = 0;
				GdiBrush foreBrush = _brushes[0];
				IntPtr hdc;
				if (NativeMethods.UseGdi)
				{
					hdc = graphics.GetHdc();
				}
				else
				{
					graphics.SmoothingMode = SmoothingMode.HighSpeed;
					graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
					hdc = IntPtr.Zero;
				}

				try
				{
					if (hdc != IntPtr.Zero)
					{
						NativeMethods.SetTextAlign(hdc, 6);
						NativeMethods.SetBkMode(hdc, 2);
					}

					font.EnsureMetrics();
					int cellWidth = font.Width;
					int cellHeight = font.Height;
					// A negative offset means a history row. With 80 columns at scroll offset 2,
					// view row 0 gives offset -160, and (159 / 80) = 1 selects _history[1], screen
					// row -2.
					int offset = (y - _scrollOffset) * _columns + x;
					int row = y;
					for (int line = 0; line < height; line++)
					{
						int column = x;
						TerminalCell[] historyLine = null;
						if (offset < 0)
						{
							int historyIndex = (-offset - 1) / _columns;
							if (historyIndex < _history.Count)
								historyLine = (TerminalCell[])_history[historyIndex];
							else
								historyLine = new TerminalCell[0];
						}

						if (row < 0 || row >= _rows)
						{
							font.FillBackground(graphics, hdc, column * cellWidth, row * cellHeight, width, defaultBrush);
						}
						else
						{
							// The cursor is drawn only outside a batch, on the view row where the
							// cursor's screen row appears.
							bool cursorRow = _cursorVisible && _lockMode <= ScreenLockMode.Immediate && row == _cursor.Y + _scrollOffset;
							int selectionFirst = _columns;
							int selectionEnd = -1;
							int screenRow = row - _scrollOffset;
							if (_selectionMode != NoSelection && _selectionStart.Y <= screenRow && screenRow <= _selectionEnd.Y)
							{
								if (screenRow == _selectionStart.Y || _selectionMode == TextSelectionMode.Block)
									selectionFirst = _selectionStart.X;
								else
									selectionFirst = 0;

								if (screenRow == _selectionEnd.Y || _selectionMode == TextSelectionMode.Block)
									selectionEnd = _selectionEnd.X + 1;
								else
									selectionEnd = _columns;
							}

							for (int index = 0; index < width; index++)
							{
								if (column < 0)
								{
									font.FillBackground(graphics, hdc, column * cellWidth, row * cellHeight, Math.Min(width, -column), defaultBrush);
									index = -column;
									if (index >= width)
										continue;
								}

								FontStyle style = FontStyle.Regular;
								TerminalCell cell;
								if (offset >= 0)
								{
									// Past the last column of a screen row, the rest of the
									// requested width gets the default background.
									if (column >= _columns)
									{
										font.FillBackground(graphics, hdc, column * cellWidth, row * cellHeight, width - index, defaultBrush);
										continue;
									}

									cell = _cells[offset + index];
								}
								else if (column >= historyLine.Length)
								{
									// History rows are trimmed, so columns past their end are
									// drawn as blank cells.
									cell = _blankLine[0];
								}
								else
								{
									cell = historyLine[column];
								}

								int foreColor = cell.ForeColor;
								int backColor = cell.BackColor;
								if (_options.AttributeMode == 0)
									style = _options.GetFontStyle(cell.Italic, cell.Underline, cell.Bold, cell.Blink);
								else
									_options.ApplyAttributes(_palette, cell.Italic, cell.Underline, cell.Bold, cell.Blink, ref foreColor, ref backColor, out style);

								bool atCursor = cursorRow && column == _cursor.X;
								bool selected = false;
								// The block cursor draws black text on the cursor colour; on
								// background 3 it uses index 11 instead.
								if (atCursor && _options.CursorStyle == TerminalCursorStyles.Block)
								{
									if (backColor != 3)
									{
										backColor = _cursorColor;
										foreColor = 0;
									}
									else
									{
										backColor = 11;
										foreColor = 0;
									}
								}
								else if (column >= selectionFirst && column < selectionEnd)
								{
									// Selected cells swap colours. If both become equal,
									// background 7 is used; if the new foreground is 7, background
									// 0 is used.
									int swap = foreColor;
									foreColor = backColor;
									backColor = swap;
									if (foreColor == backColor)
										backColor = 7;
									else if (foreColor == 7)
										backColor = 0;

									selected = true;
								}

								// Brushes change only when the colour index changes. Indices 16
								// and above get a temporary brush, which is disposed when replaced
								// or in the finally block.
								if (backBrushColor != backColor)
								{
									if (backBrushColor >= 16)
										backBrush.Dispose();

									if (backColor >= 16)
									{
										backBrush = new GdiBrush(_palette.GetColor(backColor));
									}
									else
									{
										if (_brushes[backColor] == null)
											_brushes[backColor] = new GdiBrush(_palette.GetColor(backColor));

										backBrush = _brushes[backColor];
									}

									backBrushColor = backColor;
								}

								char character = cell.Character;
								if (!atCursor || _options.CursorStyle == TerminalCursorStyles.Invisible)
								{
									// Runs of plain blanks are painted as one background fill
									// instead of glyph by glyph.
									if (character == ' ' && (style & (FontStyle.Underline | FontStyle.Strikeout)) == 0)
									{
										int count = 1;
										for (; column + count < _columns; count++)
										{
											// A run stops at the requested width, the cursor cell,
											// a selection edge, or a cell with a different
											// character, underline, blink or background.
											if (index + count >= width || (row == _cursor.Y + _scrollOffset && column + count == _cursor.X))
												break;

											if (selected)
											{
												if (column + count >= selectionEnd)
													break;
											}
											else if (column + count < selectionEnd && column + count >= selectionFirst)
											{
												break;
											}

											TerminalCell next;
											if (offset >= 0)
												next = _cells[offset + index + count];
											else if (column + count >= historyLine.Length)
												next = _blankLine[0];
											else
												next = historyLine[column + count];

											if (next.Character != character || next.Underline != cell.Underline || next.Blink != cell.Blink || next.BackColor != cell.BackColor)
												break;
										}

										font.FillBackground(graphics, hdc, column * cellWidth, row * cellHeight, count, backBrush);
										column += count;
										index += count - 1;
										continue;
									}
								}

								if (foreBrushColor != foreColor)
								{
									if (foreBrushColor >= 16)
										foreBrush.Dispose();

									if (foreColor >= 16)
									{
										foreBrush = new GdiBrush(_palette.GetColor(foreColor));
									}
									else
									{
										if (_brushes[foreColor] == null)
											_brushes[foreColor] = new GdiBrush(_palette.GetColor(foreColor));

										foreBrush = _brushes[foreColor];
									}

									foreBrushColor = foreColor;
								}

								if (_disposed)
									return;

								font.DrawChar(graphics, hdc, character, column * cellWidth, row * cellHeight, style, foreBrush, backBrush);
								// The underline cursor is a bar a quarter of the font height tall,
								// filled at the bottom of the cell.
								if (atCursor && _options.CursorStyle == TerminalCursorStyles.Underline)
								{
									if (backColor != 3)
										backColor = _cursorColor;
									else
										backColor = 11;

									GdiBrush cursorBrush = new GdiBrush(_palette.GetColor(backColor));
									int barHeight = font.Height / 4;
									NativeMethods.RECT bar = new NativeMethods.RECT(column * cellWidth, row * cellHeight + (font.Height - barHeight), font.Width, barHeight);
									NativeMethods.FillRect(hdc, ref bar, cursorBrush.Handle);
									cursorBrush.Dispose();
								}

								column++;
							}
						}

						offset += _columns;
						row++;
					}
				}
				finally
				{
					if (hdc != IntPtr.Zero)
						graphics.ReleaseHdc(hdc);

					if (foreBrushColor >= 16)
						foreBrush.Dispose();

					if (backBrushColor >= 16)
						backBrush.Dispose();
				}
			}
		}

		/// <summary>
		/// Screen rows are pushed to the front of a copy of the history, so the list runs from the
		/// last screen row back to the oldest history line. Walking it backwards writes the oldest
		/// history first and the screen top to bottom. The writer is flushed but not disposed, so
		/// the caller's stream stays open.
		/// </summary>
		private void SaveText(Stream output, TerminalCell[] cells, bool includeHistory)
		{
			lock (_syncRoot)
			{
				if (output == null)
					throw new ArgumentNullException("output");

				if (cells == null)
					throw new ArgumentNullException("cells");

				StreamWriter writer = new StreamWriter(output);
				ArrayList lines = new ArrayList();
				if (includeHistory)
					lines.AddRange(_history);

				int column = 0;
				TerminalCell[] line = new TerminalCell[_columns];
				for (int index = 0; index < cells.Length; index++)
				{
					if (column >= _columns)
					{
						lines.Insert(0, line);
						column = 0;
						line = new TerminalCell[_columns];
					}

					line[column] = cells[index];
					column++;
				}

				lines.Insert(0, line);
				for (int lineIndex = lines.Count - 1; lineIndex >= 0; lineIndex--)
				{
					TerminalCell[] current = (TerminalCell[])lines[lineIndex];
					for (int index = 0; index < current.Length; index++)
					{
						char character = current[index].Character;
						writer.Write(character < ' ' ? ' ' : character);
					}

					writer.WriteLine();
				}

				writer.Flush();
			}
		}

		/// <summary>
		/// Uses the same line order as SaveText. An SGR sequence is emitted only when background,
		/// foreground or underline changes, with 24, 4 and 21 meaning no, single and double
		/// underline. The change codes for one cell go into a single escape sequence.
		/// </summary>
		private void SaveAnsi(Stream output, TerminalCell[] cells, bool includeHistory, bool includeResolution)
		{
			lock (_syncRoot)
			{
				if (output == null)
					throw new ArgumentNullException("output");

				if (cells == null)
					throw new ArgumentNullException("cells");

				StreamWriter writer = new StreamWriter(output);
				// Writes the column and row counts as a leading control sequence.
				if (includeResolution)
					writer.Write("\u001B[{0}$|\u001B[{1}*|", _columns, _rows);

				ArrayList lines = new ArrayList();
				if (includeHistory)
					lines.AddRange(_history);

				int column = 0;
				TerminalCell[] line = new TerminalCell[_columns];
				for (int index = 0; index < cells.Length; index++)
				{
					if (column >= _columns)
					{
						lines.Insert(0, line);
						column = 0;
						line = new TerminalCell[_columns];
					}

					line[column] = cells[index];
					column++;
				}

				lines.Insert(0, line);
				ArrayList codes = new ArrayList();
				int backColor = -1;
				int foreColor = -1;
				ConsoleUnderline underline = ConsoleUnderline.None;
				for (int lineIndex = lines.Count - 1; lineIndex >= 0; lineIndex--)
				{
					TerminalCell[] current = (TerminalCell[])lines[lineIndex];
					for (int index = 0; index < current.Length; index++)
					{
						if (backColor != current[index].BackColor)
						{
							backColor = current[index].BackColor;
							codes.Add(TerminalColorPalette.GetSgrCode(backColor, false));
						}

						if (foreColor != current[index].ForeColor)
						{
							foreColor = current[index].ForeColor;
							codes.Add(TerminalColorPalette.GetSgrCode(foreColor, true));
						}

						if (underline != current[index].Underline)
						{
							underline = current[index].Underline;
							switch (underline)
							{
								case ConsoleUnderline.None:
									codes.Add(24);
									break;

								case ConsoleUnderline.Single:
									codes.Add(4);
									break;

								case ConsoleUnderline.Double:
									codes.Add(21);
									break;
							}
						}

						if (codes.Count > 0)
						{
							writer.Write("\u001B[{0}", codes[0]);
							for (int codeIndex = 1; codeIndex < codes.Count; codeIndex++)
								writer.Write(";{0}", codes[codeIndex]);

							writer.Write("m");
							codes.Clear();
						}

						char character = current[index].Character;
						writer.Write(character < ' ' ? ' ' : character);
					}

					// Each line ends with an attribute reset. Every line but the last then gets a
					// CRLF, preceded by a backspace when the line has cells.
					if (lineIndex == 0)
						writer.Write("\u001B[m");
					else
						writer.Write("\u001B[m{0}\r\n", current.Length == 0 ? "" : "\b");

					// Colours are forgotten after each line, so the next line states them again
					// after the reset.
					backColor = foreColor = -1;
				}

				writer.Flush();
			}
		}

		/// <summary>
		/// Writes an XHTML page with the same line order as SaveText. A span with hex colours from
		/// the palette opens whenever the colours change, and u elements wrap underlined cells.
		/// Each row ends with a line break.
		/// </summary>
		private void SaveHtml(Stream output, TerminalCell[] cells, bool includeHistory)
		{
			lock (_syncRoot)
			{
				if (output == null)
					throw new ArgumentNullException("output");

				if (cells == null)
					throw new ArgumentNullException("cells");

				StreamWriter writer = new StreamWriter(output);
				writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				writer.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
				writer.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
				writer.WriteLine("<head>");
				writer.WriteLine("<title>Terminal</title>");
				writer.WriteLine("</head>");
				writer.WriteLine("<body style=\"font-family: courier new; font-size: 11pt\">");
				writer.WriteLine();

				ArrayList lines = new ArrayList();
				if (includeHistory)
					lines.AddRange(_history);

				int column = 0;
				TerminalCell[] line = new TerminalCell[_columns];
				for (int index = 0; index < cells.Length; index++)
				{
					if (column >= _columns)
					{
						lines.Insert(0, line);
						column = 0;
						line = new TerminalCell[_columns];
					}

					line[column] = cells[index];
					column++;
				}

				lines.Insert(0, line);
				bool first = true;
				int backColor = 0;
				int foreColor = 0;
				ConsoleUnderline underline = ConsoleUnderline.None;
				for (int lineIndex = lines.Count - 1; lineIndex >= 0; lineIndex--)
				{
					TerminalCell[] current = (TerminalCell[])lines[lineIndex];
					for (int index = 0; index < current.Length; index++)
					{
						if (backColor != current[index].BackColor || foreColor != current[index].ForeColor || first)
						{
							backColor = current[index].BackColor;
							foreColor = current[index].ForeColor;
							if (!first)
							{
								if (underline != ConsoleUnderline.None)
								{
									underline = ConsoleUnderline.None;
									writer.Write("</u>");
								}

								writer.Write("</span>");
							}

							Color fore = _palette.GetColor(foreColor);
							Color back = _palette.GetColor(backColor);
							writer.Write("<span style=\"background-color: #{0:x2}{1:x2}{2:x2}; color: #{3:x2}{4:x2}{5:x2}\">", back.R, back.G, back.B, fore.R, fore.G, fore.B);
						}

						// The first cell always opens its own underline state, so the elements
						// stay balanced from the start.
						if (underline != current[index].Underline || first)
						{
							if (!first && underline != ConsoleUnderline.None)
								writer.Write("</u>");

							underline = current[index].Underline;
							if (underline != ConsoleUnderline.None)
								writer.Write("<u>");
						}

						char character = current[index].Character;
						// Spaces and control characters become non-breaking spaces; the four
						// markup characters are written as numeric references.
						if (character <= ' ')
							writer.Write("&nbsp;");
						else if (character == '<' || character == '>' || character == '&' || character == '"')
							writer.Write("&#{0};", (int)character);
						else
							writer.Write(character);

						if (first)
							first = false;
					}

					writer.WriteLine("<br />");
				}

				writer.WriteLine("</span>");
				writer.WriteLine();
				writer.WriteLine("</body>");
				writer.WriteLine("</html>");
				writer.Flush();
			}
		}

		/// <summary>
		/// Renders the current view with CreateBitmap and encodes it; the bitmap is disposed
		/// afterwards.
		/// </summary>
		[SecuritySafeCritical]
		private void SaveImage(Stream output, TerminalFont font, ImageFormat format)
		{
			using (Bitmap bitmap = CreateBitmap(font))
			{
				bitmap.Save(output, format);
			}
		}

		/// <summary>
		/// Refused inside a batch. Text formats take the active or inactive cells, while image
		/// formats always render the active view through Draw.
		/// </summary>
		[SecuritySafeCritical]
		public void SaveScreenshot(Stream output, ScreenshotFileFormat format, ScreenshotOptions options, TerminalFont font, CaptureBuffer buffer)
		{
			lock (_syncRoot)
			{
				if (output == null)
					throw new ArgumentNullException("output");

				if (_lockMode != NotLocked)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

				TerminalCell[] cells;
				switch (buffer)
				{
					case CaptureBuffer.Active:
						cells = _cells;
						break;

					case CaptureBuffer.Inactive:
						cells = _otherCells;
						break;

					default:
						throw new ArgumentOutOfRangeException("buffer", buffer, "Argument is out of range of valid values.");
				}

				// _lockedCursorVisible holds the visibility meanwhile; it is free because no batch
				// can be open here. Unless DoNotHideCursor is given, the cursor is hidden for the
				// capture and restored in the finally block.
				_lockedCursorVisible = _cursorVisible;
				try
				{
					if ((options & ScreenshotOptions.DoNotHideCursor) == 0)
						_cursorVisible = false;

					bool includeHistory = (options & ScreenshotOptions.SaveHistory) != 0;
					switch (format)
					{
						case ScreenshotFileFormat.Html:
							SaveHtml(output, cells, includeHistory);
							break;

						case ScreenshotFileFormat.Text:
							SaveText(output, cells, includeHistory);
							break;

						case ScreenshotFileFormat.Ansi:
							SaveAnsi(output, cells, includeHistory, (options & ScreenshotOptions.SaveTerminalResolution) != 0);
							break;

						case ScreenshotFileFormat.Gif:
							SaveImage(output, font, ImageFormat.Gif);
							break;

						case ScreenshotFileFormat.Png:
							SaveImage(output, font, ImageFormat.Png);
							break;

						case ScreenshotFileFormat.Bmp:
							SaveImage(output, font, ImageFormat.Bmp);
							break;

						case ScreenshotFileFormat.Jpeg:
							SaveImage(output, font, ImageFormat.Jpeg);
							break;

						case ScreenshotFileFormat.Tiff:
							SaveImage(output, font, ImageFormat.Tiff);
							break;

						default:
							throw new ArgumentOutOfRangeException("format", format, "Unknown capture format.");
					}
				}
				finally
				{
					_cursorVisible = _lockedCursorVisible;
				}
			}
		}

		public int CursorColor
		{
			get
			{
				return _cursorColor;
			}
			// Stored outside the lock, then the cursor cell is repainted when _lockMode is at or
			// below Immediate.
			set
			{
				_cursorColor = value;
				lock (_syncRoot)
				{
					if (_cursorVisible && _lockMode <= ScreenLockMode.Immediate)
						OnCellsChanged(_cursor.X, _cursor.Y + _scrollOffset, 1, 1);
				}
			}
		}
	}
}
