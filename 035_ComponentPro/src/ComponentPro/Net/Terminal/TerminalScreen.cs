/*
 * Keeps a terminal's active character grid, an inactive grid, a scrollback list and a text
 * selection, and turns edits to them into repaint requests for a view. Write, Scroll and
 * SwitchBuffer must run between BeginChange and EndChange, while selection, scroll offset,
 * capacity, Resize and SaveAs need no batch to be open. The mode given to BeginChange decides
 * whether cells are repainted as they change or whether EndChange compares the grid with a
 * snapshot and repaints only the runs that differ. Repaints go through the empty virtual Core*
 * hooks, which a derived view overrides, in view rows that are screen rows shifted down by the
 * scrollback offset. Draw renders any view area with palette brushes, and SaveAs exports the grid
 * as text, ANSI, HTML or an image.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Security;
using System.Text;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Grids are flat row-major arrays, so cell (x, y) is at index y*_width + x; content rows above
	/// the screen use negative Y, where -1 is the newest scrollback row.
	/// </summary>
	internal class TerminalScreen : ITerminalScreen
	{
		/// <summary>
		/// Palette index used for the cursor until CursorColor is set.
		/// </summary>
		public const int DefaultCursorColor = 10;

		/// <summary>
		/// Marks that no change batch is open; members test _changeIndex against zero, so a
		/// negative value means unlocked.
		/// </summary>
		private const ScreenChangeMode NotChanging = (ScreenChangeMode)(-1);

		/// <summary>
		/// Mode of the open change batch, or NotChanging; comparisons against Direct and Partial
		/// choose between immediate repaints and the snapshot diff in EndChange.
		/// </summary>
		private ScreenChangeMode _changeIndex;
		/// <summary>
		/// Lines scrolled off the top during the open batch; EndChange shifts its snapshot by this
		/// many rows before comparing.
		/// </summary>
		private int _oldScrollbackOffset;
		/// <summary>
		/// Snapshot of the displayed cells taken by BeginChange in modes above Partial, laid out
		/// like _screen.
		/// </summary>
		private TerminalCell[] _oldScreen;
		/// <summary>
		/// Cursor position and visibility at BeginChange, so the old cursor cell can be repainted
		/// after it moves or hides.
		/// </summary>
		private Point _oldCursor;
		private bool _oldShowCursor;
		/// <summary>
		/// Scrollback length at BeginChange; EndChange notifies the view when it differs.
		/// </summary>
		private int _oldScrollbackCount;
		private TerminalOptions _options;
		private int _width;
		private int _height;
		/// <summary>
		/// Scroll region: the upper margin is the first row and the lower margin is one past the
		/// last row, so a full-screen region is 0 and _height.
		/// </summary>
		private int _scrollUpperMargin;
		private int _scrollLowerMargin;
		/// <summary>
		/// How far the view is scrolled back into history; screen row y is shown at view row y +
		/// _scrollbackOffset.
		/// </summary>
		private int _scrollbackOffset;
		private TerminalCell[] _screen;
		/// <summary>
		/// The inactive grid; SwitchBuffer swaps it with _screen.
		/// </summary>
		private TerminalCell[] _altScreen;
		/// <summary>
		/// Which grid is active; while Alternate, the main screen's rows are held at the front of
		/// _scrollbackBuffer.
		/// </summary>
		private ScreenBufferMode _changeScreenMode;
		/// <summary>
		/// TerminalCell rows with index 0 newest; rows pushed by Scroll or SwitchBuffer are trimmed
		/// of trailing blank cells, so lengths vary and may be zero.
		/// </summary>
		private ArrayList _scrollbackBuffer;
		private int _scrollbackCapacity;
		/// <summary>
		/// One row of blank cells in the current colors, used to pad short rows and fill new areas.
		/// </summary>
		private TerminalCell[] _blankFiller;
		private Point _cursor;
		private bool _showCursor;
		/// <summary>
		/// Selection endpoints in content coordinates (negative Y for scrollback); the end column
		/// is inclusive.
		/// </summary>
		private Point _begin;
		private Point _end;
		private int _foreColor;
		private int _backColor;
		private ConsoleUnderline _underline;
		private ConsoleBold _bold;
		private ConsoleBlink _blink;
		private bool _italic;
		private TerminalPalette _colorPalette;
		private int _cursorColor;

		private readonly object _syncObject = new object();
		private TextSelectionMode _selectionMode = TextSelectionMode.Undefined;
		/// <summary>
		/// Brushes for palette indexes 0 to 15, created on demand by Draw; slot 0 is filled
		/// whenever the palette is set, because Draw starts from it.
		/// </summary>
		private readonly GdiBrush[] _colors = new GdiBrush[16];
		/// <summary>
		/// Scratch space for the four bands computed by SelectOuterRectangle and Erase(Rectangle,
		/// Rectangle).
		/// </summary>
		private readonly Rectangle[] _tempRectangles = new Rectangle[4];

		/// <summary>
		/// The palette is set before Reposition so brush 0 exists; with _width and _height still
		/// zero, Reposition copies nothing and fills every cell with blanks in foreground 7 on
		/// background 0.
		/// </summary>
		public TerminalScreen(int width, int height)
		{
			_cursor = new Point(0, 0);
			_foreColor = 7;
			ColorPalette = TerminalPalette.Ansi;

			_screen = new TerminalCell[0];
			_altScreen = new TerminalCell[0];
			_oldScreen = new TerminalCell[0];

			_changeIndex = NotChanging;

			Reposition(width, height);

			_scrollbackBuffer = new ArrayList();
			_showCursor = true;
			_scrollbackCapacity = 256;

			_cursorColor = DefaultCursorColor;
			Clear(0, 0, _width, _height);
		}

		/// <summary>
		/// Builds count identical blank cells in the current foreground and background colors with
		/// every attribute off.
		/// </summary>
		private TerminalCell[] CreateDefaultCells(int count)
		{
			TerminalCell cell = new TerminalCell();
			cell.Character = ' ';
			cell.BackColor = _backColor;
			cell.ForeColor = _foreColor;
			cell.Italic = false;
			cell.Underline = ConsoleUnderline.None;
			cell.Bold = false;
			cell.Blink = false;

			TerminalCell[] cells = new TerminalCell[count];
			for (int i = 0; i < count; i++)
				cells[i] = cell;
			
			return cells;
		}

		/// <summary>
		/// Disposes the cached brushes and nulls their slots so Draw recreates them from the
		/// current palette.
		/// </summary>
		private void ReleaseGdiObjects()
		{
			for (int i = 0; i < _colors.Length; i++)
			{
				GdiBrush brush = _colors[i];
				if (brush != null)
				{
					brush.Dispose();
					_colors[i] = null;
				}
			}
		}

		public void Dispose()
		{
			ReleaseGdiObjects();
		}

		/// <summary>
		/// Draw and parts of Write dereference _options, so this must be called before them.
		/// </summary>
		public void SetOptions(TerminalOptions options)
		{
			_options = options;
		}

		#region Modifiers

		/// <summary>
		/// Wraps an action in event arguments; the overload below is an empty hook for derived
		/// classes.
		/// </summary>
		protected virtual void OnActionRequest(RequestedAction action)
		{
			OnActionRequest(new ActionRequestEventArgs(action));
		}

		protected virtual void OnActionRequest(ActionRequestEventArgs e)
		{
		}

		/// <summary>
		/// Called by RequestResize with dimensions that are already clamped.
		/// </summary>
		protected virtual void OnResizeRequest(int width, int height)
		{
			OnActionRequest(new ActionRequestEventArgs(RequestedAction.ResizeScreen, null, width, height));
		}

		#endregion

		/// <summary>
		/// Public entry points that forward to the overridable hooks.
		/// </summary>
		public void RequestAction(RequestedAction action)
		{
			OnActionRequest(action);
		}

		public void RequestAction(ActionRequestEventArgs e)
		{
			OnActionRequest(e);
		}

		#region Configuration

		/// <summary>
		/// Must be called inside a change batch. The batch is closed while the request is raised,
		/// so a handler can call Resize, which refuses to run while locked; it is reopened in the
		/// same mode in finally, even when the handler throws.
		/// </summary>
		public void RequestResize(int width, int height)
		{
			ScreenChangeMode changeIndex;
			lock (_syncObject)
			{
				if (_changeIndex < 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");

				changeIndex = _changeIndex;
				EndChange();
			}

			try
			{
				// Clamps to 8..1024 columns and 6..1024 rows; for example (4, 2000) becomes (8,
				// 1024).
				width = Math.Min(Math.Max(width, 8), 1024);
				height = Math.Min(Math.Max(height, 6), 1024);
				OnResizeRequest(width, height);
			}
			finally
			{
				BeginChange(changeIndex);
			}
		}

		/// <summary>
		/// Only allowed with no batch open; the selection is cleared and repainted before the grids
		/// are rebuilt.
		/// </summary>
		public void Resize(int width, int height)
		{
			lock (_syncObject)
			{
				if (_changeIndex >= 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

				ClearSelection();
				Reposition(width, height);
			}
		}

		/// <summary>
		/// Rebuilds both grids at the new size, keeping the top-left overlap and padding with
		/// blanks, resets the scroll region to the full height and clamps the cursor. Example:
		/// 80x24 to 100x20 copies 80 columns of the first 20 rows and pads each with 20 blanks.
		/// </summary>
		private void Reposition(int newWidth, int newHeight)
		{
			_scrollUpperMargin = 0;
			_scrollLowerMargin = newHeight;

			TerminalCell[] newScreen = new TerminalCell[newWidth*newHeight];
			TerminalCell[] newAltScreen = new TerminalCell[newWidth*newHeight];
			// Only resized here; its content is rebuilt by the next BeginChange.
			_oldScreen = new TerminalCell[newWidth*newHeight];
			_blankFiller = CreateDefaultCells(newWidth);

			int cols = Math.Min(newWidth, _width);
			int rows = Math.Min(newHeight, _height);

			// copy rows
			int offset = 0;
			for (int y = 0; y < rows; y++)
			{
				Array.Copy(_screen, y*_width, newScreen, offset, cols);
				Array.Copy(_altScreen, y*_width, newAltScreen, offset, cols);
				if (newWidth > cols)
				{
					Array.Copy(_blankFiller, 0, newScreen, offset + cols, newWidth - cols);
					Array.Copy(_blankFiller, 0, newAltScreen, offset + cols, newWidth - cols);
				}
				offset += newWidth;
			}

			// fill empty rows
			if (newHeight > rows)
			{
				for (int y = rows; y < newHeight; y++)
				{
					Array.Copy(_blankFiller, 0, newScreen, offset, newWidth);
					Array.Copy(_blankFiller, 0, newAltScreen, offset, newWidth);
					offset += newWidth;

					// While the alternate grid is active the main screen's rows sit at the front
					// of the scrollback and switching back removes _height of them, so one empty
					// row is added per new screen row. Example: growing from 24 to 30 rows adds 6
					// empty rows.
					if (_changeScreenMode == ScreenBufferMode.Alternate)
						_scrollbackBuffer.Insert(0, new TerminalCell[] {});
				}
			}

			// A cursor at the pending-wrap column (_width) is pulled back to the last column as
			// well.
			_cursor.X = Math.Min(_cursor.X, newWidth - 1);
			_cursor.Y = Math.Min(_cursor.Y, newHeight - 1);

			_screen = newScreen;
			_altScreen = newAltScreen;
			_width = newWidth;
			_height = newHeight;
		}

		/// <summary>
		/// Gets or sets the color palette.
		/// </summary>
		public TerminalPalette ColorPalette
		{
			get { return _colorPalette; }
			// Null throws and the same instance is ignored. Otherwise cached brushes are released
			// and brush 0 is rebuilt, because Draw uses it as its initial and default brush.
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (ReferenceEquals(_colorPalette, value)) return;
				_colorPalette = value;

				ReleaseGdiObjects();
				_colors[0] = new GdiBrush(_colorPalette.GetColor(0));
			}
		}

		public int ForeColor
		{
			get { return _foreColor; }
			set { _foreColor = value; }
		}

		public int BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}

		/// <summary>
		/// With no options or the Ansi scheme the raw background index is used; other schemes may
		/// remap colors by the current attributes, and only the mapped background is returned.
		/// </summary>
		internal Color DisplayBackColor
		{
			get
			{
				if (_options == null || _options.ColorScheme == TerminalColorScheme.Ansi)
					return _colorPalette.GetColor(_backColor);

				FontStyle style;
				int fgColor = _foreColor;
				int bgColor = _backColor;
				_options.GetDrawingAttributes(_colorPalette, _italic, _underline, _bold == ConsoleBold.Bold, _blink != ConsoleBlink.Off, ref fgColor, ref bgColor, out style);
				return _colorPalette.GetColor(bgColor);
			}
		}

		public ConsoleUnderline Underline
		{
			get { return _underline; }
			set { _underline = value; }
		}

		public ConsoleBold Bold
		{
			get { return _bold; }
			set { _bold = value; }
		}

		public ConsoleBlink Blink
		{
			get { return _blink; }
			set { _blink = value; }
		}

		public bool Italic
		{
			get { return _italic; }
			set { _italic = value; }
		}

		#endregion

		public int ScrollUpperMargin
		{
			get { return _scrollUpperMargin; }
		}

		/// <summary>
		/// Returns the inclusive last row of the region; the field stores one past it.
		/// </summary>
		public int ScrollLowerMargin
		{
			get { return _scrollLowerMargin - 1; }
		}

		/// <summary>
		/// Rows are inclusive; lower -1 means the screen bottom and a negative upper means row 0.
		/// Example: on 24 rows, (2, 10) stores 2 and 11, and (-1, -1) stores 0 and 24. Throws when
		/// lower is not above upper (unless -1) or lies past the last row.
		/// </summary>
		public void SetScrollMargins(int upper, int lower)
		{
			lock (_syncObject)
			{
				if (lower <= upper && lower != -1)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");
				if (lower >= _height)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");

				if (upper < 0)
					_scrollUpperMargin = 0;
				else
					_scrollUpperMargin = upper;

				if (lower < 0)
					_scrollLowerMargin = _height;
				else
					_scrollLowerMargin = lower+1;
			}
		}

		public int ScrollbackOffset
		{
			get { return _scrollbackOffset; }
		}

		/// <summary>
		/// Can be below the list's count, because the list keeps up to _height extra rows while the
		/// alternate grid is active.
		/// </summary>
		public int ScrollbackLength
		{
			get
			{
				int length;
				lock (_syncObject)
				{
					length = Math.Min(_scrollbackBuffer.Count, _scrollbackCapacity);
				}
				return length;
			}
		}

		public int ScrollbackCapacity
		{
			get { return _scrollbackCapacity; }
			// SetScrollOffset(0) runs first and throws while a batch is open. The oldest rows
			// beyond the new capacity are dropped, keeping _height extra rows while the alternate
			// grid is active.
			set
			{
				SetScrollOffset(0);
				int limit;
				lock (_syncObject)
				{
					if (_changeIndex >= 0)
						throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

					if (_scrollbackCapacity == value) return;
					limit = _scrollbackCapacity = value;

					if (_changeScreenMode == ScreenBufferMode.Alternate)
						limit += _height;

					if (_scrollbackBuffer.Count > limit)
					{
						ClearSelection();
						_scrollbackBuffer.RemoveRange(limit, _scrollbackBuffer.Count-limit);
					}
				}
			}
		}

		/// <summary>
		/// Repaints the cells from begin to end in content coordinates, adding _scrollbackOffset to
		/// reach view rows. In Block mode every row spans begin.X through end.X; otherwise inner
		/// rows span the full width. An empty or reversed range repaints nothing.
		/// </summary>
		private void UpdateSelection(Point begin, Point end)
		{
			if (begin.Y > end.Y || (begin.Y == end.Y && begin.X >= end.X))
				return;

			for (int y = begin.Y; y <= end.Y; y++)
			{
				int x1;
				if (y == begin.Y || _selectionMode == TextSelectionMode.Block)
					x1 = begin.X;
				else
					x1 = 0;

				int x2;
				if (y == end.Y || _selectionMode == TextSelectionMode.Block)
					x2 = end.X + 1;
				else
					x2 = _width;

				CoreRefresh(x1, y + _scrollbackOffset, x2 - x1, 1);
			}
		}

		/// <summary>
		/// Repaints the parts of rect1 outside rect2, so a block selection change redraws only
		/// cells whose highlight flips. With an empty rect2 all of rect1 is repainted; otherwise
		/// rect1 is clipped against bands above, below, left and right of rect2, the upper band
		/// reaching up through the whole scrollback capacity.
		/// </summary>
		private void SelectOuterRectangle(Rectangle rect1, Rectangle rect2)
		{
			if (rect2.IsEmpty || rect2.Width == 0 || rect2.Height == 0)
			{
				UpdateSelection(rect1.Location, rect1.Location + rect1.Size);
			}
			else
			{
				_tempRectangles[0] = new Rectangle(0, -_scrollbackCapacity, _width, rect2.Top + _scrollbackCapacity);
				_tempRectangles[1] = new Rectangle(0, rect2.Bottom, _width, _height - rect2.Bottom);
				_tempRectangles[2] = new Rectangle(0, rect2.Top, rect2.Left, rect2.Height);
				_tempRectangles[3] = new Rectangle(rect2.Right, rect2.Top, _width - rect2.Right, rect2.Height + _scrollbackCapacity);

				for (int i = 0; i < 4; i++)
				{
					Rectangle r = Rectangle.Intersect(_tempRectangles[i], rect1);
					if (!r.IsEmpty && r.Width != 0 && r.Height != 0)
						UpdateSelection(r.Location, r.Location + r.Size);
				}
			}
		}

		#region Selection
		
		/// <summary>
		/// Shifts the selection up by amount rows after content scrolled, clamping at the oldest
		/// scrollback row. The alternate grid adds nothing to history, so an endpoint on the screen
		/// clamps at row 0 there. A clamped Normal endpoint moves to column 0, and a collapsed
		/// range clears the selection. Example: alternate grid, begin (3, 0), amount 1 gives (0,
		/// 0).
		/// </summary>
		private void RescrollSelection(int amount)
		{
			if (_selectionMode == TextSelectionMode.Undefined)
				return;

			int minScroll = -_scrollbackBuffer.Count;
			int minScroll2 = minScroll;
			if (_changeScreenMode != ScreenBufferMode.Main)
			{
				if (_begin.Y >= 0)
					minScroll = 0;
				if (_end.Y >= 0)
					minScroll2 = 0;
			}

			_begin.Y -= amount;
			_end.Y -= amount;

			if (_begin.Y < minScroll)
			{
				_begin.Y = minScroll;
				if (_selectionMode == TextSelectionMode.Normal)
					_begin.X = 0;
			}

			if (_end.Y < minScroll2)
			{
				_end.Y = minScroll2;
				if (_selectionMode == TextSelectionMode.Normal)
					_end.X = 0;
			}

			if (_begin.Y > _end.Y || (_begin.Y == _end.Y && _begin.X >= _end.X))
				_selectionMode = TextSelectionMode.Undefined;
		}

		/// <summary>
		/// An open batch is closed first so its pending diff is painted before the deselected
		/// cells, then reopened in the same mode, which also takes a fresh snapshot.
		/// </summary>
		private void ClearSelection()
		{
			if (_selectionMode == TextSelectionMode.Undefined)
				return;

			ScreenChangeMode oldChangeIndex = _changeIndex;
			if (oldChangeIndex >= 0)
				EndChange();

			Point oldBegin = _begin;
			Point oldEnd = _end;
			_selectionMode = TextSelectionMode.Undefined;
			UpdateSelection(oldBegin, oldEnd);

			if (oldChangeIndex >= 0)
				BeginChange(oldChangeIndex);
		}

		/// <summary>
		/// Collects selected characters row by row, reading negative rows from the scrollback and
		/// trimming trailing spaces from screen rows. Rows are joined by newlines (Block mode also
		/// ends the last row with one), trailing newlines collapse to one, and the result uses
		/// CRLF. Returns null with no selection or no text.
		/// </summary>
		public string GetSelectionAsText()
		{
			lock(_syncObject)
			{
				if (_selectionMode == TextSelectionMode.Undefined)
					return null;

				StringBuilder builder = new StringBuilder();
				// Rows at or past _height are skipped.
				for (int y = _begin.Y; y <= _end.Y && y < _height; y++)
				{
					int x1;
					if (y == _begin.Y || _selectionMode == TextSelectionMode.Block)
						x1 = _begin.X;
					else
						x1 = 0;

					int x2;
					if (y == _end.Y || _selectionMode == TextSelectionMode.Block)
						x2 = _end.X;
					else
						x2 = _width - 1;

					if (y < 0)
					{
						// Row -1 is the newest scrollback entry at index 0.
						int index = -y - 1;
						if (index < _scrollbackBuffer.Count)
						{
							TerminalCell[] cells = (TerminalCell[])_scrollbackBuffer[index];
							// Scrollback rows are already trimmed, so the loop also stops at the
							// row's length.
							for (int x = x1; x < cells.Length && x <= x2; x++)
								builder.Append(cells[x].Character);
						}
					}
					else
					{
						int offset = y*_width;

						// trim
						int x3 = _width - 1;
						while (x3 >= 0)
						{
							if (_screen[offset + x3].Character != ' ')
								break;
							x3--;
						}

						for (int x = x1; x <= x3 && x <= x2; x++)
							builder.Append(_screen[offset + x].Character);
					}

					if (_selectionMode == TextSelectionMode.Block || y < _end.Y)
						builder.Append('\n');
				}

				if (builder.Length == 0)
					return null;

				// remove trailing lines
				bool lastLineSelected = builder[builder.Length-1] == '\n';
				while (builder.Length > 0)
				{
					if (builder[builder.Length-1] != '\n') break;
					builder.Length--;
				}
				if (lastLineSelected)
					builder.Append('\n');

				return builder.ToString().Replace("\n", "\r\n");
			}
		}

		/// <summary>
		/// Selects the word under location by growing left and right over non-space cells. A point
		/// outside the screen and scrollback, or past a short scrollback row, passes empty points,
		/// which the other overload treats as deselecting.
		/// </summary>
		public void StartSelection(Point location, bool rectangular)
		{
			lock(_syncObject)
			{
				if (location.Y < -_scrollbackBuffer.Count || location.Y >= _height || location.X < 0 || location.X >= _width)
				{
					StartSelection(Point.Empty, Point.Empty, rectangular);
					return;
				}

				TerminalCell[] row;
				int rowOffset;
				if (location.Y < 0)
				{
					row = (TerminalCell[])_scrollbackBuffer[-location.Y-1];
					rowOffset = 0;
					if (location.X >= row.Length)
					{
						StartSelection(Point.Empty, Point.Empty, rectangular);
						return;
					}
				}
				else
				{
					row = _screen;
					rowOffset = location.Y * _width;
				}

				// start
				Point begin = location;
				for (int x = location.X; x >= 0; x--)
				{
					if (row[rowOffset+x].Character == ' ') break;
					begin.X = x;
				}

				// end
				Point end = location;
				// The scan stops at the first space, the screen width or the end of a trimmed
				// scrollback row, leaving end.X inclusive.
				for (int x = location.X; x < _width; x++)
				{
					if (x >= row.Length || row[rowOffset+x].Character == ' ') break;
					end.X = x;
				}

				StartSelection(begin, end, rectangular);
			}
		}

		/// <summary>
		/// Must run with no batch open; identical endpoints do nothing. The new mode is Undefined
		/// when end does not follow begin; only cells whose highlight changes are repainted, then
		/// the endpoints are stored and painting is flushed.
		/// </summary>
		public void StartSelection(Point begin, Point end, bool rectangular)
		{
			lock(_syncObject)
			{
				if (_changeIndex >= 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

				if (begin == _begin && end == _end)
					return;

				TextSelectionMode newMode = rectangular ? TextSelectionMode.Block : TextSelectionMode.Normal;
				if (begin.Y > end.Y || (begin.Y == end.Y && begin.X >= end.X))
					newMode = TextSelectionMode.Undefined;

				// On a mode change one range is repainted: the new one when selecting, the old one
				// when deselecting.
				if (_selectionMode != newMode)
				{
					if (newMode >= 0)
					{
						UpdateSelection(begin, end);
					}
					else
					{
						// deselect
						UpdateSelection(_begin, _end);
					}
				}
				else if (_selectionMode == TextSelectionMode.Normal)
				{
					// Disjoint old and new ranges are both repainted; overlapping ones repaint
					// only the stretches gained or lost at each end. Example: moving end from (5,
					// 2) to (9, 2) repaints just (5, 2) to (9, 2).
					if (begin.Y > _end.Y || begin.Y == _end.Y && begin.X >= _end.X || (end.Y < _begin.Y || (end.Y == _begin.Y && end.X <= _begin.X)))
					{
						UpdateSelection(_begin, _end);
						UpdateSelection(begin, end);
					}
					else
					{
						if (begin.Y < _begin.Y || begin.Y == _begin.Y && begin.X < _begin.X)
							UpdateSelection(begin, _begin);
						if (end.Y > _end.Y || end.Y == _end.Y && end.X > _end.X)
							UpdateSelection(_end, end);
						if (end.Y < _end.Y || end.Y == _end.Y && end.X < _end.X)
							UpdateSelection(end, _end);
						if (begin.Y > _begin.Y || begin.Y == _begin.Y && begin.X > _begin.X)
							UpdateSelection(_begin, begin);
					}
				}
				else
				{
					// Block selections repaint the symmetric difference of the old and new
					// rectangles.
					Rectangle rect1 = new Rectangle(_begin.X, _begin.Y, _end.X-_begin.X, _end.Y-_begin.Y);
					Rectangle rect2 = new Rectangle(begin.X, begin.Y, end.X-begin.X, end.Y-begin.Y);
					Rectangle inter = Rectangle.Intersect(rect1, rect2);

					SelectOuterRectangle(rect1, inter);
					SelectOuterRectangle(rect2, inter);
				}

				_selectionMode = newMode;
				_begin = begin;
				_end = end;
				CoreUpdate();
			}
		}
		#endregion

		#region Scrolling

		/// <summary>
		/// Clamps offset to 0..scrollback count and needs no open batch. A change smaller than the
		/// screen moves existing pixels with CoreScroll and refreshes only exposed rows. Example:
		/// height 24, offset 10 to 7 gives diff 3, moving view rows 3..23 up to row 0 and
		/// refreshing rows 21..23.
		/// </summary>
		public void SetScrollOffset(int offset)
		{
			lock(_syncObject)
			{
				if (_changeIndex >= 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");
			
				offset = Math.Min(Math.Max(offset, 0), _scrollbackBuffer.Count);
				if (_scrollbackOffset == offset)
					return;

				int diff = _scrollbackOffset - offset;
				_scrollbackOffset = offset;
				CoreScrollbackChanged();
				
				if (Math.Abs(diff) >= _height)
				{
					CoreRefresh(0, 0, _width, _height);
				}
				else if (diff > 0)
				{
					CoreScroll(0, diff, _width, _height-diff, 0, 0);
					CoreRefresh(0, _height-diff, _width, diff);
				}
				else
				{
					CoreScroll(0, 0, _width, _height+diff, 0, -diff);
					CoreRefresh(0, 0, _width, -diff);
				}
				CoreUpdate();
			}
		}

		#endregion

		#region Drawing operations

		/// <summary>
		/// Opens a change batch; Auto counts as Full and a second open throws. Cursor and
		/// scrollback length are recorded for EndChange. Modes above Partial also snapshot what the
		/// view shows into _oldScreen, taking top rows from the scrollback when scrolled back and
		/// padding short rows with blanks.
		/// </summary>
		public void BeginChange(ScreenChangeMode changeIndex)
		{
			if (changeIndex == ScreenChangeMode.Auto)
				changeIndex = ScreenChangeMode.Full;

			lock(_syncObject)
			{
				if (_changeIndex >= 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");
			
				_changeIndex = changeIndex;

				_oldScrollbackCount = _scrollbackBuffer.Count;
				_oldScrollbackOffset = 0;
				_oldCursor = _cursor;
				_oldShowCursor = _showCursor;

				if (changeIndex <= ScreenChangeMode.Partial)
					return;

				// copy screen to old screen
				if (_scrollbackOffset == 0)
				{
					Array.Copy(_screen, _oldScreen, _screen.Length);
				}
				else
				{
					for (int y = 0; y < _height; y++)
					{
						// View row y shows screen row y - _scrollbackOffset; a negative value maps
						// to scrollback index -1 - value. Example: offset 2 maps view row 0 to
						// index 1.
						int index = y - _scrollbackOffset;
						if (index >= 0)
						{
							Array.Copy(_screen, index*_width, _oldScreen, y*_width, _width);
						}
						else
						{
							index = -1 - index;
							if (index < _scrollbackBuffer.Count)
							{
								TerminalCell[] cells = (TerminalCell[])_scrollbackBuffer[index];
								int cols = cells.Length;
								Array.Copy(cells, 0, _oldScreen, y*_width, cols);
								Array.Copy(_blankFiller, 0, _oldScreen, y*_width+cols, _width-cols);
							}
							else
							{
								Array.Copy(_blankFiller, 0, _oldScreen, y*_width, _width);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Closes the batch and repaints. Direct and Partial modes already drew their cells, and
		/// Partial still repaints the new and old cursor cells. Fuller modes compare each visible
		/// screen row with the snapshot and refresh every run of differing cells.
		/// </summary>
		public void EndChange()
		{
			ScreenChangeMode changeIndex;
			lock(_syncObject)
			{
				if (_changeIndex < 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");
			
				changeIndex = _changeIndex;
				_changeIndex = NotChanging;

				// Lets the view update its scroll range when lines entered the scrollback.
				if (_oldScrollbackCount != _scrollbackBuffer.Count)
					CoreScrollbackChanged();

				if (changeIndex <= ScreenChangeMode.Partial)
				{
					if (changeIndex > ScreenChangeMode.Direct)
					{
						if (_showCursor && _cursor.X < _width)
						{
							CoreRefresh(_cursor.X, _cursor.Y + _scrollbackOffset, 1, 1);
						}

						if (_oldShowCursor)
						{
							_oldCursor.Y -= _oldScrollbackOffset;
							if (_cursor != _oldCursor || !_showCursor)
							{
								if (_oldCursor.X < _width)
									CoreRefresh(_oldCursor.X, _oldCursor.Y + _scrollbackOffset, 1, 1);
							}
						}

						CoreUpdate();
					}
					return;
				}

				// check invalidated rect
				int oldBegin = 0, oldEnd = 0, begin = 0, end = 0;
				// Lines scrolled off during the batch: the snapshot and the view's pixels move up
				// by that many rows so the comparison matches moved content, and the selection is
				// recorded as linear positions before and after RescrollSelection.
				if (_oldScrollbackOffset > 0)
				{
					if (_oldScrollbackOffset < _height)
					{
						int offset = _oldScrollbackOffset*_width;
						int rowCount = _height-_oldScrollbackOffset;
						Array.Copy(_oldScreen, offset, _oldScreen, 0, _oldScreen.Length - offset);
						CoreScroll(0, _oldScrollbackOffset, _width, rowCount, 0, 0);
					}

					oldBegin = _begin.Y*_width + _begin.X;
					oldEnd = _end.Y*_width + _end.X;
					RescrollSelection(_oldScrollbackOffset);
					begin = _begin.Y*_width + _begin.X;
					end = _end.Y*_width + _end.X;
				}

				// check all rows
				int screenOffset = 0;
				int oldScreenOffset = _scrollbackOffset*_width;
				for (int y = _scrollbackOffset; y < _height; y++)
				{
					// check invalidated row
					bool invalidated = (y == _cursor.Y + _scrollbackOffset && _showCursor) || (y == _oldCursor.Y + _scrollbackOffset && _oldShowCursor);

					// check all cells in the row
					bool unchangedRun = true;
					int firstChange = 0;
					// x runs one past the last column as an always-unchanged sentinel, which
					// closes a changed run reaching the right edge.
					for (int x = 0; x <= _width; x++)
					{
						bool unchanged;

						if (x < _width)
						{
							unchanged = false;

							if (!invalidated || x != _cursor.X && x != _oldCursor.X)
							{
								TerminalCell cell = _screen[screenOffset];
								TerminalCell oldCell = _oldScreen[oldScreenOffset];

								// A space shows only its background, so foreground and attributes
								// are compared only for other characters.
								if (cell.BackColor == oldCell.BackColor && cell.Character == oldCell.Character)
								{
									if (cell.Character == ' ')
										unchanged = true;
									else if (	cell.ForeColor == oldCell.ForeColor
										&&	cell.Bold == oldCell.Bold
										&&	cell.Italic == oldCell.Italic
										&&	cell.Underline == oldCell.Underline
										&&	cell.Blink == oldCell.Blink)
										unchanged = true;
								}
							}

							// After a scroll, a cell whose selected state differs between the old
							// and new ranges is repainted even when its content matches.
							if (unchanged && _selectionMode >= 0 && _oldScrollbackOffset > 0)
							{
								bool c1 = oldBegin <= screenOffset && screenOffset <= oldEnd;
								bool c2 = begin <= screenOffset && screenOffset <= end;

								if (c1 != c2)
									unchanged = false;
							}

							screenOffset++;
							oldScreenOffset++;
						}
						else
							unchanged = true;

						// Each switch between changed and unchanged ends a run, and a changed run
						// is refreshed from firstChange. Example: only cells 3 and 4 changed gives
						// one refresh of width 2 at column 3.
						if (unchanged != unchangedRun)
						{
							if (!unchangedRun)
								CoreRefresh(firstChange, y, x - firstChange, 1);
							unchangedRun = unchanged;
							firstChange = x;
						}
					}
				}
				CoreUpdate();
			}
		}

		/// <summary>
		/// Empty hooks for a derived view: scrollback length changed, flush pending painting,
		/// repaint a cell rectangle, invalidate a rectangle, and move pixels, all in view cells.
		/// </summary>
		internal virtual void CoreScrollbackChanged()
		{
		}

		internal virtual void CoreUpdate()
		{
		}

		internal virtual void CoreRefresh(int x, int y, int w, int h)
		{
		}

		internal virtual void CoreInvalidate(int x, int y, int w, int h)
		{
		}

		internal virtual void CoreScroll(int fromX, int fromY, int width, int height, int toX, int toY)
		{
		}

		/// <summary>
		/// Copies a block through a temporary array, so overlapping source and destination work;
		/// the source cells are left unchanged.
		/// </summary>
		private void ScrollBlock(int fromX, int fromY, int width, int height, int toX, int toY)
		{
			TerminalCell[] cells = new TerminalCell[width*height];

			// copy from
			for (int i = 0; i < height; i++)
				Array.Copy(_screen, (i+fromY)*_width + fromX, cells, i*width, width);

			// copy to
			for (int i = 0; i < height; i++)
				Array.Copy(cells, i*width, _screen, (i+toY)*_width + toX, width);
		}

		/// <summary>
		/// Fills a rectangle with spaces in the current colors and no attributes; callers keep it
		/// inside the grid.
		/// </summary>
		private void Clear(int x, int y, int width, int height)
		{
			TerminalCell cell = new TerminalCell();
			cell.Character = ' ';
			cell.BackColor = _backColor;
			cell.ForeColor = _foreColor;
			cell.Italic = false;
			cell.Underline = ConsoleUnderline.None;
			cell.Bold = false;
			cell.Blink = false;

			int index = y*_width + x;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					_screen[index + j] = cell;
				}
				index += _width;
			}
		}

		/// <summary>
		/// True only for a non-empty rectangle inside the screen; callers silently skip anything
		/// else.
		/// </summary>
		private bool ValidateRefresh(int x, int y, int width, int height)
		{
			if (x < 0 || y < 0 || width <= 0 || height <= 0)
				return false;

			int right = x + width;
			if (right > _width)
				return false;

			int bottom = y + height;
			if (bottom > _height)
				return false;
			
			return true;
		}

		/// <summary>
		/// Blanks a rectangle in the current colors and drops the selection. Outside fuller batch
		/// modes the area is painted at once: pending painting is flushed, the rectangle
		/// invalidated, and in Direct mode the cursor redrawn.
		/// </summary>
		public void Erase(int x, int y, int width, int height)
		{
			if (!ValidateRefresh(x, y, width, height))
				return;

			lock (_syncObject)
			{
				ClearSelection();
				Clear(x, y, width, height);

				if (_changeIndex <= ScreenChangeMode.Partial)
				{
					CoreUpdate();
					CoreInvalidate(x, y+_scrollbackOffset, width, height);
					if (_changeIndex <= ScreenChangeMode.Direct)
						DrawCursor();
					else
					{
						// In Partial mode the old cursor is rebased to the current scroll, and if
						// it lies in the erased area it needs no separate repaint at EndChange.
						_oldCursor.Y -= _oldScrollbackOffset;
						_oldScrollbackOffset = 0;
						if (_oldCursor.X >= x && _oldCursor.Y >= y && _oldCursor.X < x+width && _oldCursor.Y < y+height)
							_oldShowCursor = false;
					}
				}
			}
		}

		/// <summary>
		/// Erases the parts of rect1 outside inter; zero-size pieces are dropped by
		/// ValidateRefresh. Example: scrolling rows 1..23 of an 80x24 screen up to 0..22 gives
		/// inter rows 1..22, so only row 23 is cleared.
		/// </summary>
		private void Erase(Rectangle rect1, Rectangle inter)
		{
			if (inter.IsEmpty)
			{
				Erase(rect1.X, rect1.Y, rect1.Width, rect1.Height);
				return;
			}

			_tempRectangles[0] = new Rectangle(0, 0, _width, inter.Top);
			_tempRectangles[1] = new Rectangle(0, inter.Bottom, _width, _height - inter.Bottom);
			_tempRectangles[2] = new Rectangle(0, inter.Top, inter.Left, inter.Height);
			_tempRectangles[3] = new Rectangle(inter.Right, inter.Top, _width - inter.Right, inter.Height);

			for (int i = 0; i < 4; i++)
			{
				Rectangle r = Rectangle.Intersect(_tempRectangles[i], rect1);
				if (!r.IsEmpty)
					Erase(r.X, r.Y, r.Width, r.Height);
			}
		}

		/// <summary>
		/// Moves a block inside an open batch and blanks the source area the destination does not
		/// cover. Fuller modes only change cells and leave painting to EndChange; otherwise the
		/// view's pixels move too, with the cursor hidden around the move in Direct mode.
		/// </summary>
		public void Scroll(int fromX, int fromY, int width, int height, int toX, int toY)
		{
			if (!ValidateRefresh(fromX, fromY, width, height))
				return;
			if (!ValidateRefresh(toX, toY, width, height))
				return;

			lock (_syncObject)
			{
				if (_changeIndex < 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");
			
				ClearSelection();

				Rectangle rect1 = new Rectangle(fromX, fromY, width, height);
				Rectangle rect2 = new Rectangle(toX, toY, width, height);
				Rectangle inter = Rectangle.Intersect(rect1, rect2);

				if (_changeIndex > ScreenChangeMode.Partial)
				{
					ScrollBlock(fromX, fromY, width, height, toX, toY);
					Erase(rect1, inter);
				}
				else
				{
					CoreUpdate();

					if (_changeIndex <= ScreenChangeMode.Direct)
						EraseCursor();

					ScrollBlock(fromX, fromY, width, height, toX, toY);

					// When scrolled back, screen rows from _height - _scrollbackOffset on are
					// below the view; scrollSize counts moved rows reaching there, which are
					// refreshed instead of pixel-scrolled, and nothing is drawn once the screen is
					// fully out of view.
					if (_scrollbackOffset > 0)
					{
						int visibleBottom = _height-_scrollbackOffset;
						if (visibleBottom > 0)
						{
							int scrollSize = Math.Min(Math.Max(0, Math.Max(rect1.Bottom, rect2.Bottom) - visibleBottom), height);
							if (scrollSize < height)
								CoreScroll(fromX, fromY+_scrollbackOffset, width, height-scrollSize, toX, toY+_scrollbackOffset);
							if (scrollSize > 0)
								CoreRefresh(toX, toY+_scrollbackOffset+height-scrollSize, width, scrollSize);
						}
					}
					else
					{
						CoreScroll(fromX, fromY+_scrollbackOffset, width, height, toX, toY+_scrollbackOffset);
					}
					
					Erase(rect1, inter);
					CoreUpdate();

					if (_changeIndex <= ScreenChangeMode.Direct)
						DrawCursor();
				}
			}
		}

		/// <summary>
		/// Copies screen row y up to its last cell that is not a space on background 0; a fully
		/// blank row gives an empty array. Example: 80 columns with text ending at column 9 gives
		/// 10 cells.
		/// </summary>
		private TerminalCell[] TrimCells(int y)
		{
			int offset = y*_width;
			for (int x = _width - 1; x >= 0; x--)
			{
				if (_screen[offset+x].Character != ' ' || _screen[offset+x].BackColor != 0)
				{
					TerminalCell[] trimmed = new TerminalCell[x+1];
					Array.Copy(_screen, offset, trimmed, 0, x+1);
					return trimmed;
				}
			}
			return new TerminalCell[] {};
		}

		/// <summary>
		/// Advances content one line when the cursor passes the scroll region. A partial region
		/// scrolls only its rows; a full-screen scroll pushes the top row into history, shifts the
		/// grid and blanks the last row. The cursor moves up one row to stay on the same content.
		/// </summary>
		private void Scroll()
		{
			// scroll up
			if (_scrollUpperMargin != 0 || _scrollLowerMargin != _height)
			{
				// Rows below the upper margin move up one over it, and the region's last row is
				// blanked by the public Scroll.
				Scroll(0, _scrollUpperMargin+1, _width, _scrollLowerMargin-_scrollUpperMargin-1, 0, _scrollUpperMargin);
				_cursor.Y -= 1;
				return;
			}

			bool needRefresh = false;
			if (_changeIndex <= ScreenChangeMode.Partial)
			{
				CoreUpdate();
				needRefresh = true;
			}
			else if (_oldScrollbackOffset == 0)
			{
				needRefresh = true;
			}

			// The old cursor image is removed before pixels move, by repainting its cell with the
			// cursor hidden, so it is not carried along.
			if (needRefresh && _oldShowCursor)
			{
				_oldShowCursor = false;
				bool showCursor = _showCursor;
				_showCursor = false;
				CoreRefresh(_oldCursor.X, _oldCursor.Y + _scrollbackOffset, 1, 1);
				CoreUpdate();
				_showCursor = showCursor;
			}

			// Only the main grid feeds history; capacity 0 keeps none, and the list is cut back to
			// the capacity after each push.
			if (_changeScreenMode == ScreenBufferMode.Main)
			{
				// add a row in the scrollback buffer
				if (_scrollbackCapacity > 0)
					_scrollbackBuffer.Insert(0, TrimCells(0));

				// remove old rows
				if (_scrollbackBuffer.Count >= _scrollbackCapacity)
					_scrollbackBuffer.RemoveRange(_scrollbackCapacity, _scrollbackBuffer.Count-_scrollbackCapacity);
			}

			// re-calculate screen
			ScrollBlock(0, 1, _width, _height-1, 0, 0);
			Clear(0, _height-1, _width, 1);

			// At the live view, immediate modes move pixels and invalidate the new bottom row, and
			// every mode counts the line in _oldScrollbackOffset for EndChange. Scrolled back in
			// the main grid, the offset grows by one so the view keeps showing the same lines.
			if (_scrollbackOffset == 0)
			{
				if (_changeIndex <= ScreenChangeMode.Partial)
				{
					_cursor.Y -= 1;
					RescrollSelection(1);
					CoreScroll(0, 1, _width, _height-1, 0, 0);
					CoreInvalidate(0, _height-1, _width, 1);
					if (_changeIndex < ScreenChangeMode.Partial)
						DrawCursor();
				}
				else
				{
					_cursor.Y -= 1;
				}
				++_oldScrollbackOffset;
			}
			else
			{
				if (_changeScreenMode == ScreenBufferMode.Main)
				{
					_cursor.Y -= 1;
					++_scrollbackOffset;
					RescrollSelection(1);
				}
				else
				{
					_cursor.Y -= 1;
					RescrollSelection(1);
				}
			}
		}

		/// <summary>
		/// Homes the cursor and blanks the screen; clearing the scrollback also resets the offset
		/// through SetScrollOffset, which throws while a batch is open.
		/// </summary>
		public void ClearScreen(bool clearScrollback)
		{
			lock (_syncObject)
			{
				Locate(0, 0);
				Erase(0, 0, _width, _height);
				if (clearScrollback)
				{
					ClearSelection();
					_scrollbackBuffer.Clear();
					SetScrollOffset(0);
				}
			}
		}

		/// <summary>
		/// Clears the screen and the scroll back buffer.
		/// </summary>
		public void Clear()
		{
			// Resets the list and offset directly, then clears again through ClearScreen(true),
			// which also needs no open batch.
			_scrollbackBuffer = new ArrayList();
			Locate(0, 0);
			_scrollbackOffset = 0;
			ClearScreen(true);
		}

		/// <summary>
		/// Swaps the grids inside an open batch; only Main and Alternate are handled, and switching
		/// to the active grid does nothing. Entering Alternate pushes every main screen row into
		/// the scrollback and leaving it removes up to _height front rows, so the main screen stays
		/// reachable as history meanwhile. overwrite blanks the newly active grid.
		/// </summary>
		public void SwitchBuffer(ScreenBufferMode buffer, bool overwrite)
		{
			lock(_syncObject)
			{
				if (_changeIndex < 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");

				if (_changeScreenMode == buffer)
					return;

				switch (buffer)
				{
					case ScreenBufferMode.Main:
					case ScreenBufferMode.Alternate:
						ScreenChangeMode oldChangeIndex = _changeIndex;

						// Immediate modes become a Full batch so the swap is drawn by EndChange's
						// diff; a Full batch with partly scrolled content or an active selection
						// is flushed and reopened with the selection cleared.
						if (oldChangeIndex <= ScreenChangeMode.Partial)
						{
							EndChange();
							ClearSelection();
							BeginChange(ScreenChangeMode.Full);
						}
						else if (_oldScrollbackOffset > 0 && _oldScrollbackOffset < _height || _selectionMode >= 0)
						{
							EndChange();
							ClearSelection();
							BeginChange(oldChangeIndex);
						}

						bool changed = false;

						// flush back buffer
						if (_scrollbackOffset != 0)
						{
							_scrollbackOffset = 0;
							changed = true;
						}

						// swap scroll back buffer and screen
						if (buffer == ScreenBufferMode.Alternate)
						{
							if (_scrollbackBuffer.Count < _scrollbackCapacity-1)
								changed = true;
							// Row 0 is inserted first and the bottom row last, so the bottom row
							// ends at index 0 like a line just scrolled off.
							for (int i = 0; i < _height; i++)
								_scrollbackBuffer.Insert(0, TrimCells(i));
						}
						else
						{
							_scrollbackBuffer.RemoveRange(0, Math.Min(_height, _scrollbackBuffer.Count));
							if (_scrollbackBuffer.Count < _scrollbackCapacity-1)
								changed = true;
						}

						if (changed)
							CoreScrollbackChanged();

						TerminalCell[] otherScreen = _screen;
						_screen = _altScreen;
						_altScreen = otherScreen;
						_changeScreenMode = buffer;

						if (overwrite)
							Clear(0, 0, _width, _height);

						break;
				}
			}
		}
		#endregion

		#region Cursor operations

		/// <summary>
		/// Gets the cursor location.
		/// </summary>
		public int CursorLeft
		{
			get { return _cursor.X; }
		}

		/// <summary>
		/// Gets the cursor location clipped by the last column.
		/// </summary>
		public int CursorLeftClipped
		{
			get
			{
				int left;
				lock(_syncObject)
				{
					// _cursor.X equals _width while Write has a wrap pending; this clamps it to
					// the last column.
					left = Math.Min(_cursor.X, _width - 1);
				}
				return left;
			}
		}

		/// <summary>
		/// Gets the cursor location.
		/// </summary>
		public int CursorTop
		{
			get { return _cursor.Y; }
		}

		/// <summary>
		/// Gets or sets whether or not the cursor is shown.
		/// </summary>
		public bool ShowCursor
		{
			get { return _showCursor; }
			set
			{
				lock(_syncObject)
				{
					if (_showCursor == value) return;
					_showCursor = value;
					// Repainted at once only when drawing directly; batches repaint the cursor at
					// EndChange.
					if (_changeIndex <= ScreenChangeMode.Direct)
					{
						CoreRefresh(_cursor.X, _cursor.Y + _scrollbackOffset, 1, 1);
					}
				}
			}
		}

		/// <summary>
		/// Repaints the cursor cell with _showCursor briefly false and flushes, so the cursor image
		/// is gone before pixels move; the flag is then restored.
		/// </summary>
		private void EraseCursor()
		{
			if (_showCursor)
			{
				_showCursor = false;
				if (_cursor.X < _width)
				{
					CoreRefresh(_cursor.X, _cursor.Y + _scrollbackOffset, 1, 1);
					CoreUpdate();
				}
				_showCursor = true;
			}
		}

		/// <summary>
		/// Repaints and flushes the cursor cell when the cursor is shown.
		/// </summary>
		private void DrawCursor()
		{
			if (_showCursor)
			{
				CoreRefresh(_cursor.X, _cursor.Y + _scrollbackOffset, 1, 1);
				CoreUpdate();
			}
		}

		/// <summary>
		/// Gets the height of the screen.
		/// </summary>
		public int Height
		{
			get { return _height; }
		}

		/// <summary>
		/// Gets the width of the screen.
		/// </summary>
		public int Width
		{
			get { return _width; }
		}

		/// <summary>
		/// Returns the active grid itself, Width cells per row.
		/// </summary>
		public TerminalCell[] Cells
		{
			get { return _screen; }
		}

		/// <summary>
		/// Clamps to the screen, so Locate never sets the pending-wrap column; old and new cursor
		/// cells are repainted when drawing directly.
		/// </summary>
		public void Locate(int x, int y)
		{
			int oldX;
			int oldY;

			lock(_syncObject)
			{
				oldX = _cursor.X;
				oldY = _cursor.Y;

				// clip it by window size
				_cursor.X = Math.Max(Math.Min(x, _width - 1), 0);
				_cursor.Y = Math.Max(Math.Min(y, _height - 1), 0);

				if (_showCursor && _changeIndex <= ScreenChangeMode.Direct)
				{
					CoreRefresh(oldX, oldY + _scrollbackOffset, 1, 1);
					CoreRefresh(_cursor.X, _cursor.Y + _scrollbackOffset, 1, 1);
				}
			}
		}

		#endregion

		/// <summary>
		/// Writes text at the cursor inside an open batch in the current colors and attributes,
		/// handling BEL, BS, DEL, CR, LF and TAB. In immediate modes it tracks the columns
		/// oldLeft..invalidated of the current row that need repainting, refreshing them when the
		/// cursor leaves the row and once at the end.
		/// </summary>
		public void Write(string text)
		{
			lock (_syncObject)
			{
				if (_changeIndex < 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is not locked.");
			
				// columns of the current row that need to be redrawn
				int oldLeft = _cursor.X;
				int invalidated = _cursor.X;

				// the cursor cell is redrawn too when drawing directly
				bool cursorShown;
				if (_changeIndex <= ScreenChangeMode.Direct)
				{
					cursorShown = _showCursor;
					if (cursorShown && oldLeft < _width)
						invalidated++;
				}
				else
					cursorShown = false;

				// Each written cell is a copy of filler with Character set.
				TerminalCell filler = new TerminalCell();
				filler.BackColor = _backColor;
				filler.ForeColor = _foreColor;
				filler.Italic = _italic;
				filler.Underline = _underline;
				filler.Bold = _bold == ConsoleBold.Bold;
				filler.Blink = _blink != ConsoleBlink.Off;

				for (int i = 0; i < text.Length; i++)
				{
					// control character
					char ch = text[i];
					switch (ch)
					{
						case '\a': // BEL
							OnActionRequest(RequestedAction.RingBell);
							continue;

						case '\b':
						case '\u007f':
							// Moving left only widens the repaint span leftwards.
							if (_cursor.X > 0)
							{
								_cursor.X--;

								// replace del character with space
								if (ch == '\u007f')
								{
									filler.Character = ' ';
									_screen[_cursor.Y*_width + _cursor.X] = filler;
								}

								// adjust invalid rectangle
								if (_cursor.X < oldLeft)
									oldLeft = _cursor.X;
								continue;
							}

							// At column 0 a backspace moves to the previous row's last column only
							// when the option allows it; the current row's span is refreshed first
							// and a new span starts at the last column.
							if (_cursor.Y <= 0 || !_options.UseBackspaceToTraverseLines)
								continue;

							if (_changeIndex <= ScreenChangeMode.Partial)
							{
								if (invalidated > oldLeft)
									CoreRefresh(oldLeft, _cursor.Y + _scrollbackOffset, invalidated-oldLeft, 1);
								oldLeft = _width-1;
								if (!cursorShown)
									invalidated = oldLeft;
								else
									invalidated = _width;
							}

							_cursor.Y--;
							_cursor.X = _width-1;

							// replace del character with space
							if (ch == '\u007f')
							{
								filler.Character = ' ';
								_screen[_cursor.Y*_width + _cursor.X] = filler;
							}
							continue;

						case '\n':
						case '\r':
							break;

						case '\t':
							// Moves to the next multiple of 8. Example: column 5 goes to 8, column
							// 8 to 16.
							_cursor.X = (_cursor.X | 7) + 1;

							// Past the edge: without wrap-around the cursor stays in the last
							// column; beyond the width or with immediate wrap the tab acts as a
							// line break; landing exactly on the width leaves a wrap pending.
							if (_cursor.X >= _width)
							{
								if (!_options.EnableWrapAround)
									_cursor.X = _width-1;
								else if (_cursor.X > _width || _options.WrapImmediately)
									break; // tab is moved to the next line
								else
									continue;
							}

							int tabInvalidated = _cursor.X;
							if (cursorShown && tabInvalidated < _width) tabInvalidated++;
							if (tabInvalidated > invalidated) invalidated = tabInvalidated;
							continue;

						default: // character
							// The cursor at _width means the previous character left a wrap
							// pending.
							if (_cursor.X >= _width)
							{
								// move back the index so the character is written again on the next line
								i--;
								break;
							}

							// Other control characters are stored as spaces.
							if (ch < ' ')
								ch = ' ';
							filler.Character = ch;
							_screen[_cursor.Y*_width + _cursor.X] = filler;

							// move cursor
							_cursor.X++;
							// At the edge: without wrap-around the cursor stays on the last column
							// so later characters overwrite it; with immediate wrap the line
							// breaks now; otherwise the cursor waits at _width and wraps only if
							// another character arrives.
							if (_cursor.X >= _width)
							{
								if (!_options.EnableWrapAround)
									_cursor.X = _width-1;
								else if (_options.WrapImmediately)
									break; // wrap line
							}

							int newInvalidated = _cursor.X;
							if (cursorShown && newInvalidated < _width) newInvalidated++;
							if (newInvalidated > invalidated) invalidated = newInvalidated;
							continue;
					}

					// a line feed after the last column only completes the pending wrap
					if (_cursor.X >= _width && ch == '\n')
						ch = '\0';

					// Refreshes the span of the row being left before the cursor moves.
					if (_changeIndex <= ScreenChangeMode.Partial && invalidated >= oldLeft)
						CoreRefresh(oldLeft, _cursor.Y + _scrollbackOffset, invalidated-oldLeft+1, 1);

					// everything but a plain line feed returns the cursor to the first column
					if (ch != '\n')
						_cursor.X = 0;

					oldLeft = _cursor.X;
					invalidated = _cursor.X;

					// skip to the next line
					if (ch != '\r')
					{
						// Reaching the lower margin scrolls instead of moving down, and Scroll
						// moves the cursor back up; a cursor below the region only clamps at the
						// last row.
						if (++_cursor.Y == _scrollLowerMargin)
						{
							// scroll screen if the cursor passes the last line
							Scroll();
							continue;
						}

						if (_cursor.Y >= _height)
							_cursor.Y = _height-1;
					}

					if (cursorShown && oldLeft < _width)
						invalidated++;
				}

				// Final refresh of the row the cursor ends on.
				if (_changeIndex <= ScreenChangeMode.Partial && invalidated > oldLeft)
					CoreRefresh(oldLeft, _cursor.Y + _scrollbackOffset, invalidated-oldLeft, 1);

				if (_changeIndex <= ScreenChangeMode.Direct)
					CoreUpdate();
			}
		}

		/// <summary>
		/// Renders the whole screen at the font's cell size into a new bitmap the caller owns.
		/// Example: 80x24 with 8x16 cells gives 640x384 pixels.
		/// </summary>
		[SecuritySafeCritical]
		public Bitmap Snapshot(TerminalFont font)
		{
			Bitmap bitmap;

			lock(_syncObject)
			{
				bitmap = new Bitmap(_width * font.Width, _height * font.Height);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					Draw(g, font, 0, 0, _width, _height);
				}
			}

			return bitmap;
		}

		/// <summary>
		/// Paints a view area given in cells, taking rows above the screen from the scrollback and
		/// filling space outside the screen with the default background. Indexes below 16 use
		/// cached brushes; others get temporary brushes disposed on a color change and in finally.
		/// The cursor is drawn only when drawing directly.
		/// </summary>
		[SecuritySafeCritical]
		public void Draw(Graphics g, TerminalFont font, int offsetX, int offsetY, int width, int height)
		{
			lock(_syncObject)
			{
				GdiBrush emptyBrush = _colors[0];

				// Non-Ansi schemes may map the default background to another color for the empty
				// area.
				if (_options.ColorScheme != TerminalColorScheme.Ansi)
				{
					int fgColor = 0, bgColor = 0;
					FontStyle style;
					_options.GetDrawingAttributes(_colorPalette, false, ConsoleUnderline.None, false, false, ref fgColor, ref bgColor, out style);
					if (bgColor < 16)
					{
						if (_colors[bgColor] == null)
							_colors[bgColor] = new GdiBrush(_colorPalette.GetColor(bgColor));
						emptyBrush = _colors[bgColor];
					}
				}

				int lastBackColor = 0;
				GdiBrush lastBackBrush = _colors[0];
				int lastForeColor = 0;
				GdiBrush lastForeBrush = _colors[0];

				IntPtr hdc;
				// With GDI, text goes through the device context; otherwise only Graphics methods
				// are used.
				if (NativeMethods.UseGdi)
				{
					hdc = g.GetHdc();
				}
				else
				{
					// draw text using Graphics method only
					g.SmoothingMode = SmoothingMode.HighSpeed;
					g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
					hdc = IntPtr.Zero;
				}

				try
				{
					if (hdc != IntPtr.Zero)
					{
						NativeMethods.SetTextAlign(hdc, 6); // center text in the cell
						NativeMethods.SetBkMode(hdc, 2); // opaque background
					}

					font.Prepare();
					int cw = font.Width;
					int ch = font.Height;

					// foreach line
					int offset = (offsetY - _scrollbackOffset) * _width + offsetX;
					int screenY = offsetY;
					for (int y = 0; y < height; y++)
					{
						// foreach cells
						int screenX = offsetX;

						TerminalCell[] scrollbackRow = null;
						if (offset < 0)
						{
							int index = (-offset - 1) / _width;
							if (index < _scrollbackBuffer.Count)
								scrollbackRow = (TerminalCell[])_scrollbackBuffer[index];
							else
								scrollbackRow = new TerminalCell[0];
						}

						if (screenY < 0 || screenY >= _height)
						{
							// row outside the screen
							font.FillCells(g, hdc, screenX*cw, screenY*ch, width, emptyBrush);
						}
						else
						{
							bool cursorRow = _showCursor && _changeIndex <= ScreenChangeMode.Direct && screenY == _cursor.Y + _scrollbackOffset;

							int x0 = _width;
							int x1 = -1;
							// cy is the content row, so the selection's columns x0 to x1 (end
							// exclusive) can be tested per cell.
							int cy = screenY - _scrollbackOffset;
							if (_selectionMode >= 0 && _begin.Y <= cy && cy <= _end.Y)
							{
								if (cy == _begin.Y || _selectionMode == TextSelectionMode.Block)
									x0 = _begin.X;
								else
									x0 = 0;

								if (cy == _end.Y || _selectionMode == TextSelectionMode.Block)
									x1 = _end.X + 1;
								else
									x1 = _width;
							}

							for (int x = 0; x < width; x++)
							{
								// out of bounds
								if (screenX < 0)
								{
									font.FillCells(g, hdc, screenX*cw, screenY*ch, Math.Min(width, -screenX), emptyBrush);
									x = -screenX;
									if (x >= width)
										continue;
								}

								// get character from buffer
								FontStyle drawStyle = FontStyle.Regular;

								TerminalCell cell;
								// Screen rows index _screen directly; scrollback rows shorter than
								// the column use the blank filler cell.
								if (offset >= 0)
								{
									if (screenX >= _width)
									{
										font.FillCells(g, hdc, screenX*cw, screenY*ch, width - x, emptyBrush);
										continue;
									}
									cell = _screen[offset + x];
								}
								else if (screenX >= scrollbackRow.Length)
									cell = _blankFiller[0];
								else
									cell = scrollbackRow[screenX];

								int fgColor = cell.ForeColor;
								int bgColor = cell.BackColor;

								if (_options.ColorScheme == TerminalColorScheme.Ansi)
									drawStyle = _options.GetFontStyle(cell.Italic, cell.Underline, cell.Bold, cell.Blink);
								else
									_options.GetDrawingAttributes(_colorPalette, cell.Italic, cell.Underline, cell.Bold, cell.Blink, ref fgColor, ref bgColor, out drawStyle);

								bool isCursorCell = cursorRow && screenX == _cursor.X;
								bool selected = false;

								// A block cursor draws the cell in color 0 on the cursor color, or
								// on index 11 when the cell background is 3.
								if (isCursorCell && _options.CursorStyles == TerminalCursorStyles.Block)
								{
									if (bgColor != 3)
									{
										bgColor = _cursorColor;
										fgColor = 0;
									}
									else
									{
										bgColor = 11;
										fgColor = 0;
									}
								}
								else if (screenX >= x0 && screenX < x1)
								{
									// Selected cells swap colors; equal colors get background 7,
									// and a foreground of 7 gets background 0. Example: 7 on 0
									// becomes 0 on 7, and 2 on 2 becomes 2 on 7.
									int tmpColor = fgColor;
									fgColor = bgColor;
									bgColor = tmpColor;
									if (fgColor == bgColor)
										bgColor = 7;
									else if (fgColor == 7)
										bgColor = 0;
									selected = true;
								}

								// background brush
								if (lastBackColor != bgColor)
								{
									// Indexes 16 and up are not cached, so their brush is disposed
									// when the color changes.
									if (lastBackColor >= 16)
										lastBackBrush.Dispose();

									if (bgColor >= 16)
										lastBackBrush = new GdiBrush(_colorPalette.GetColor(bgColor));
									else
									{
										if (_colors[bgColor] == null)
											_colors[bgColor] = new GdiBrush(_colorPalette.GetColor(bgColor));
										lastBackBrush = _colors[bgColor];
									}
									lastBackColor = bgColor;
								}

								// optimization - draw runs of spaces at once
								char character = cell.Character;
								if (!isCursorCell || _options.CursorStyles == TerminalCursorStyles.Invisible)
								{
									// Runs of identical spaces without underline or strikeout are
									// filled in one call, stopping at the cursor, a selection
									// boundary, the requested or screen width, or a change in
									// character, underline, blink or background.
									if (character == ' ' && (drawStyle & (FontStyle.Underline | FontStyle.Strikeout)) == 0)
									{
										int i;
										for (i = 1; (screenX + i) < _width; i++)
										{
											if (x + i >= width || screenY == _cursor.Y + _scrollbackOffset && screenX + i == _cursor.X)
												break;
											if (selected)
											{
												if (screenX + i >= x1)
													break;
											}
											else
											{
												if (screenX + i >= x0 && screenX + i < x1)
													break;
											}

											TerminalCell nextCell;
											if (offset >= 0)
												nextCell = _screen[offset + x + i];
											else if (screenX + i >= scrollbackRow.Length)
												nextCell = _blankFiller[0];
											else
												nextCell = scrollbackRow[screenX + i];

											if (nextCell.Character != character || nextCell.Underline != cell.Underline || nextCell.Blink != cell.Blink || nextCell.BackColor != cell.BackColor)
												break;
										}

										font.FillCells(g, hdc, screenX*cw, screenY*ch, i, lastBackBrush);
										screenX += i;
										// x moves by i - 1 because the loop adds one.
										x += i-1;
										continue;
									}
								}

								// foreground brush
								if (lastForeColor != fgColor)
								{
									if (lastForeColor >= 16)
										lastForeBrush.Dispose();

									if (fgColor >= 16)
										lastForeBrush = new GdiBrush(_colorPalette.GetColor(fgColor));
									else
									{
										if (_colors[fgColor] == null)
											_colors[fgColor] = new GdiBrush(_colorPalette.GetColor(fgColor));
										lastForeBrush = _colors[fgColor];
									}
									lastForeColor = fgColor;
								}

								font.DrawCharacter(g, hdc, character, screenX*cw, screenY*ch, drawStyle, lastForeBrush, lastBackBrush);

								// A Normal cursor is a bar a quarter of the cell high at its
								// bottom, in the cursor color (index 11 on background 3).
								if (isCursorCell && _options.CursorStyles == TerminalCursorStyles.Normal)
								{
									if (bgColor != 3)
										bgColor = _cursorColor;
									else
										bgColor = 11;
									GdiBrush cursorBrush = new GdiBrush(_colorPalette.GetColor(bgColor));
									int cursorHeight = font.Height/4;
									NativeMethods.RECT cursorRect = new NativeMethods.RECT(screenX*cw, screenY*ch+(font.Height-cursorHeight), font.Width, cursorHeight);
									NativeMethods.FillRect(hdc, ref cursorRect, cursorBrush.Handle);
									cursorBrush.Dispose();
								}

								// move to the next column
								screenX++;
							}
						}
						offset += _width;
						screenY++;
					}
				}
				finally
				{
					if (hdc != IntPtr.Zero)
					{
						g.ReleaseHdc(hdc);
					}

					if (lastForeColor >= 16)
						lastForeBrush.Dispose();

					if (lastBackColor >= 16)
						lastBackBrush.Dispose();
				}
			}
		}

		#region Text Output

		/// <summary>
		/// Writes the characters of cells, optionally preceded by the scrollback, one line per row;
		/// control characters become spaces. Rows are pushed to the front of a list that starts
		/// with the scrollback (newest first), so walking it backwards gives oldest history first,
		/// then screen rows top to bottom.
		/// </summary>
		private void SaveTextOutput(Stream output, TerminalCell[] cells, bool includeScrollbackBuffer)
		{
			lock (_syncObject)
			{
				if (output == null)
					throw new ArgumentNullException("output");
				if (cells == null)
					throw new ArgumentNullException("cells");

				StreamWriter sw = new StreamWriter(output);

				// initialize rows
				ArrayList rows = new ArrayList();
				if (includeScrollbackBuffer)
					rows.AddRange(_scrollbackBuffer);

				// break lines
				int cols = 0;
				TerminalCell[] row = new TerminalCell[_width];
				for (int i = 0; i < cells.Length; i++)
				{
					if (cols >= _width)
					{
						rows.Insert(0, row);
						cols = 0;
						row = new TerminalCell[_width];
					}
					row[cols] = cells[i];
					cols++;
				}
				rows.Insert(0, row);

				// output text
				for (int j = rows.Count - 1; j >= 0; j--)
				{
					TerminalCell[] cellRow = (TerminalCell[])rows[j];
					for (int i = 0; i < cellRow.Length; i++)
					{
						char ch = cellRow[i].Character;
						sw.Write(ch < 0x20 ? ' ' : ch);
					}
					sw.WriteLine();
				}
				
				sw.Flush();
			}
		}

		#endregion

		#region Ansi Output

		/// <summary>
		/// Writes the same rows as text output, emitting an SGR sequence only when background,
		/// foreground or underline changes from the previous cell. With alignDimensions it first
		/// writes two control sequences carrying the width and height. Each row ends with an
		/// attribute reset; rows before the last also get a backspace (when the row has cells) and
		/// CRLF.
		/// </summary>
		private void SaveAnsiOutput(Stream output, TerminalCell[] cells, bool includeScrollbackBuffer, bool alignDimensions)
		{
			lock (_syncObject)
			{
				if (output == null)
					throw new ArgumentNullException("output");
				if (cells == null)
					throw new ArgumentNullException("cells");

				StreamWriter sw = new StreamWriter(output);

				if (alignDimensions)
					sw.Write("\x1b[{0}$|\x1b[{1}*|", _width, _height);

				// initialize rows
				ArrayList rows = new ArrayList();
				if (includeScrollbackBuffer)
					rows.AddRange(_scrollbackBuffer);

				// break lines
				int cols = 0;
				TerminalCell[] row = new TerminalCell[_width];
				for (int i = 0; i < cells.Length; i++)
				{
					if (cols >= _width)
					{
						rows.Insert(0, row);
						cols = 0;
						row = new TerminalCell[_width];
					}
					row[cols] = cells[i];
					cols++;
				}
				rows.Insert(0, row);

				// output text
				ArrayList attrs = new ArrayList();
				int backColor = -1, foreColor = -1;
				ConsoleUnderline underline = ConsoleUnderline.None;
				for (int j = rows.Count - 1; j >= 0; j--)
				{
					TerminalCell[] cellRow = (TerminalCell[])rows[j];
					for (int i = 0; i < cellRow.Length; i++)
					{
						if (backColor != cellRow[i].BackColor)
						{
							backColor = cellRow[i].BackColor;
							// The flag is false for the background and true for the foreground.
							attrs.Add(TerminalPalette.GetAnsiCode(backColor, false));
						}
						if (foreColor != cellRow[i].ForeColor)
						{
							foreColor = cellRow[i].ForeColor;
							attrs.Add(TerminalPalette.GetAnsiCode(foreColor, true));
						}
						if (underline != cellRow[i].Underline)
						{
							underline = cellRow[i].Underline;
							// Underline maps to SGR 24 (off), 4 (single) and 21 (double).
							switch (underline)
							{
								case ConsoleUnderline.None:
									attrs.Add(24);
									break;
								case ConsoleUnderline.Single:
									attrs.Add(4);
									break;
								case ConsoleUnderline.Double:
									attrs.Add(21);
									break;
							}
						}

						// Pending parameters are joined into one sequence, such as ESC [ followed
						// by two codes separated by ';' and a final 'm'.
						if (attrs.Count > 0)
						{
							sw.Write("\x1b[{0}", attrs[0]);
							for (int k = 1; k < attrs.Count; k++)
							{
								sw.Write(";{0}", attrs[k]);
							}
							sw.Write("m");
							attrs.Clear();
						}

						char ch = cellRow[i].Character;
						sw.Write(ch < 0x20 ? ' ' : ch);
					}

					if (j == 0)
						sw.Write("\x1b[m");
					else
						sw.Write("\x1b[m{0}\r\n", cellRow.Length == 0 ? "" : "\b");

					// The reset at the row end cleared the colors, so they are sent again on the
					// next row.
					backColor = foreColor = -1;
				}
				
				sw.Flush();
			}
		}

		#endregion

		#region Html Output

		/// <summary>
		/// Writes an XHTML page with one span per run of equal colors in hex RGB from the palette
		/// and u elements around underlined runs; rows end with a br element and are ordered as in
		/// text output.
		/// </summary>
		private void SaveHtmlOutput(Stream output, TerminalCell[] cells, bool includeScrollbackBuffer)
		{
			lock (_syncObject)
			{
				if (output == null)
					throw new ArgumentNullException("output");
				if (cells == null)
					throw new ArgumentNullException("cells");

				StreamWriter sw = new StreamWriter(output);
				sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				sw.WriteLine(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">");
				sw.WriteLine(@"<html xmlns=""http://www.w3.org/1999/xhtml"">");
				sw.WriteLine("<head>");
				sw.WriteLine(@"<title>Terminal</title>");
				sw.WriteLine("</head>");
				sw.WriteLine(@"<body style=""font-family: courier new; font-size: 11pt"">");
				sw.WriteLine();

				// initialize rows
				ArrayList rows = new ArrayList();
				if (includeScrollbackBuffer)
					rows.AddRange(_scrollbackBuffer);

				// break lines
				int cols = 0;
				TerminalCell[] row = new TerminalCell[_width];
				for (int i = 0; i < cells.Length; i++)
				{
					if (cols >= _width)
					{
						rows.Insert(0, row);
						cols = 0;
						row = new TerminalCell[_width];
					}
					row[cols] = cells[i];
					cols++;
				}
				rows.Insert(0, row);

				// output text
				bool firstTag = true;
				int backColor = 0, foreColor = 0;
				ConsoleUnderline underline = ConsoleUnderline.None;
				for (int j = rows.Count - 1; j >= 0; j--)
				{
					TerminalCell[] cellRow = (TerminalCell[])rows[j];
					for (int i = 0; i < cellRow.Length; i++)
					{
						if (backColor != cellRow[i].BackColor || foreColor != cellRow[i].ForeColor || firstTag)
						{
							backColor = cellRow[i].BackColor;
							foreColor = cellRow[i].ForeColor;

							if (!firstTag)
							{
								if (underline != ConsoleUnderline.None)
								{
									underline = ConsoleUnderline.None;
									sw.Write("</u>");
								}

								sw.Write("</span>");
							}

							Color color = _colorPalette.GetColor(foreColor);
							Color bkcolor = _colorPalette.GetColor(backColor);
							// Example: a palette color of R 255, G 0, B 128 is written as #ff0080.
							sw.Write(@"<span style=""background-color: #{0:x2}{1:x2}{2:x2}; color: #{3:x2}{4:x2}{5:x2}"">",
								bkcolor.R, bkcolor.G, bkcolor.B,
								color.R, color.G, color.B);
						}

						if (underline != cellRow[i].Underline || firstTag)
						{
							if (!firstTag && underline != ConsoleUnderline.None)
							{
								sw.Write("</u>");
							}

							underline = cellRow[i].Underline;

							if (underline != ConsoleUnderline.None)
							{
								sw.Write("<u>");
							}
						}

						// Spaces and control characters become &nbsp; and the markup-reserved
						// characters become numeric references, for example '<' becomes &#60;.
						char ch = cellRow[i].Character;
						// replace keyword-reserved chars and invalid chars for xml.
						if(ch <= 0x20)
							sw.Write("&nbsp;");
						else if(ch == '<' || ch == '>' || ch == '&' || ch == '"')
							sw.Write("&#{0};", (int)ch);
						else
							sw.Write(ch);

						// firstTag forces the opening span and underline check on the first cell.
						if (firstTag)
							firstTag = false;
					}

					sw.WriteLine("<br />");
				}
				sw.WriteLine("</span>");

				sw.WriteLine();
				sw.WriteLine(@"</body>");
				sw.WriteLine(@"</html>");
				sw.Flush();
			}
		}

		#endregion

		#region Bitmap Output

		/// <summary>
		/// Encodes a Snapshot in the given image format; the bitmap is disposed after saving.
		/// </summary>
		[SecuritySafeCritical]
		private void SaveBitmapOutput(Stream output, TerminalFont font, ImageFormat format)
		{
			using (Bitmap bitmap = Snapshot(font))
			{
				bitmap.Save(output, format);
			}
		}

		#endregion

		#region SaveAs (Output)

		/// <summary>
		/// Exports with no batch open. buffer picks the active or inactive grid for text, ANSI and
		/// HTML, while image formats render the active screen through Snapshot. When includeCursor
		/// is false the cursor is hidden during export and restored in finally; only image output
		/// reads it.
		/// </summary>
		[SecuritySafeCritical]
		public void SaveAs(Stream output, TerminalCaptureFileFormat format, bool includeCursor, bool includeScrollbackBuffer, TerminalFont font, CaptureBuffer buffer)
		{
			lock (_syncObject)
			{
				if (output == null)
					throw new ArgumentNullException("output");
				if (_changeIndex >= 0)
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Cannot perform the operation because the screen buffer is locked.");

				TerminalCell[] cells;
				switch (buffer)
				{
					case CaptureBuffer.Active:
						cells = _screen;
						break;

					case CaptureBuffer.Inactive:
						cells = _altScreen;
						break;

					default:
						throw new ArgumentOutOfRangeException("buffer", buffer, "Argument is out of range of valid values.");
				}

				bool showCursor = _showCursor;
				try
				{
					if (!includeCursor)
						_showCursor = false;

					switch (format)
					{
						case TerminalCaptureFileFormat.Html:
							SaveHtmlOutput(output, cells, includeScrollbackBuffer);
							break;

						case TerminalCaptureFileFormat.Text:
							SaveTextOutput(output, cells, includeScrollbackBuffer);
							break;

						case TerminalCaptureFileFormat.Ansi:
							SaveAnsiOutput(output, cells, includeScrollbackBuffer, true);
							break;

						case TerminalCaptureFileFormat.Gif:
							SaveBitmapOutput(output, font, ImageFormat.Gif);
							break;

						case TerminalCaptureFileFormat.Png:
							SaveBitmapOutput(output, font, ImageFormat.Png);
							break;

						case TerminalCaptureFileFormat.Bmp:
							SaveBitmapOutput(output, font, ImageFormat.Bmp);
							break;

						case TerminalCaptureFileFormat.Jpeg:
							SaveBitmapOutput(output, font, ImageFormat.Jpeg);
							break;

						case TerminalCaptureFileFormat.Tiff:
							SaveBitmapOutput(output, font, ImageFormat.Tiff);
							break;

						default:
							throw new ArgumentOutOfRangeException("format", format, "Unknown capture format.");
					}
				}
				finally
				{
					_showCursor = showCursor;
				}
			}
		}

		#endregion

		/// <summary>
		/// Palette index for the cursor; the cursor cell is repainted at once when drawing
		/// directly.
		/// </summary>
		public int CursorColor
		{
			get { return _cursorColor; }
			set
			{
				_cursorColor = value;

				lock(_syncObject)
				{
					if (_showCursor && _changeIndex <= ScreenChangeMode.Direct)
						CoreRefresh(_cursor.X, _cursor.Y + _scrollbackOffset, 1, 1);
				}
			}
		}
	}
}
