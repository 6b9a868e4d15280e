using System;
using System.Text;
using System.Globalization;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Bitmap screen buffer.
	/// </summary>
	/// <remarks>
	/// This class does not expose the output text area.
	/// </remarks>
	public class Screen
	{
		private readonly TerminalBuffer _buffer;
		private readonly OutputParser _parser;

		internal Screen(TerminalBuffer buffer, OutputParser parser)
		{
			_buffer = buffer;
			_parser = parser;
		}

		/// <summary>
		/// Gets the number of width of the screen in characters.
		/// </summary>
		public int Columns { get { return _buffer.Columns; } }
		/// <summary>
		/// Gets the height of the screen buffer measured in characters.
		/// </summary>
		public int Rows { get { return _buffer.Rows; } }

		/// <summary>
		/// Gets or sets a value that determines whether the screen buffer is disabled.
		/// </summary>
		/// <remarks>
		/// When disabled, operations on the screen buffer do not have any effect.
		/// </remarks>
		public bool Disabled
		{
			get { return _buffer.Disabled; }
			set { _buffer.Disabled = value; }
		}

		/// <summary>
		/// Gets the left position of the cursor.
		/// </summary>
		public int CursorLeft { get { return _buffer.CursorLeft; } }
		/// <summary>
		/// Gets the top position of the cursor.
		/// </summary>
		public int CursorTop { get { return _buffer.CursorTop; } }

		/// <summary>
		/// This returns the column count so callers can use it as the row stride without reading it
		/// again.
		/// </summary>
		private int CheckPosition(int column, int row)
		{
			int columns = _buffer.Columns;
			int rows = _buffer.Rows;
			if (column < 0 || column >= columns)
			{
				throw new ArgumentOutOfRangeException("column", column, "Argument is out of range of valid values.");
			}
			if (row < 0 || row >= rows)
			{
				throw new ArgumentOutOfRangeException("row", row, "Argument is out of range of valid values.");
			}
			return columns;
		}
		/// <summary>
		/// Width or height may be zero, but the origin must still be a valid cell. An empty region
		/// starting one past the last column therefore throws.
		/// </summary>
		private int CheckRegion(int column, int row, int width, int height)
		{
			int columns = CheckPosition(column, row);
			if (width < 0)
			{
				throw new ArgumentOutOfRangeException("width", width, "Argument is out of range of valid values.");
			}
			if (height < 0)
			{
				throw new ArgumentOutOfRangeException("height", height, "Argument is out of range of valid values.");
			}
			if (column + width > columns)
			{
				throw new ArgumentOutOfRangeException("width", width, "Sum of the column and width refers beyond the screen border.");
			}
			if (row + height > _buffer.Rows)
			{
				throw new ArgumentOutOfRangeException("height", height, "Sum of the row and height refers beyond the screen border.");
			}
			return columns;
		}

		/// <summary>
		/// Moves a block of data in a screen buffer.
		/// </summary>
		/// <param name="sourceLeft">The column position of the left side of the block to be moved.</param>
		/// <param name="sourceTop">The row position of the top of the block to be moved.</param>
		/// <param name="sourceWidth">The number of screen columns that make up the block to be moved.</param>
		/// <param name="sourceHeight">The number of screen rows that make up the block to be moved.</param>
		/// <param name="targetLeft">The column position of the left side of the screen area to be written.</param>
		/// <param name="targetTop">The row position of the top of the screen area to be written.</param>
		/// <exception cref="ArgumentOutOfRangeException">Any of the parameters is a negative value.-or-<paramref name="sourceLeft"/> plus <paramref name="sourceWidth"/> refers to a location that is not within the screen buffer boundaries.-or-<paramref name="sourceTop"/> plus <paramref name="sourceHeight"/> refers to a location that is not within the screen buffer boundaries.-or-<paramref name="targetLeft"/> plus <paramref name="sourceWidth"/> refers to a location that is not within the screen buffer boundaries.-or-<paramref name="targetTop"/> plus <paramref name="sourceHeight"/> refers to a location that is not within the screen buffer boundaries.</exception>
		public void MoveBufferArea(int sourceLeft, int sourceTop, int sourceWidth, int sourceHeight, int targetLeft, int targetTop)
		{
			// Both areas are validated before the lock is taken, so a bad argument never leaves
			// the buffer locked.
			CheckRegion(sourceLeft, sourceTop, sourceWidth, sourceHeight);
			CheckRegion(targetLeft, targetTop, sourceWidth, sourceHeight);
			// Unlock sits in finally so an exception thrown during the move still releases the
			// lock.
			_buffer.Lock(Operation.BufferUpdate);
			try
			{
				_buffer.MoveBufferArea(sourceLeft, sourceTop, sourceWidth, sourceHeight, targetLeft, targetTop);
			}
			finally
			{
				_buffer.Unlock();
			}
		}

		/// <summary>
		/// Clears the screen buffer.
		/// </summary>
		public void Clear() { _buffer.Clear(false); }

		/// <summary>
		/// Clears the screen buffer.
		/// </summary>
		/// <param name="clearHistory">If <c>true</c>, the history is cleared too. Otherwise old lines are moved to the history. This parameter has no effect if there is nothing above the visible area, i.e. when the cursor position is defined.</param>
		public void Clear(bool clearHistory) { _buffer.Clear(clearHistory); }

		internal void Activate() { _buffer.Activate(); }

		/// <summary>
		/// Sets the position of the cursor.
		/// </summary>
		public void SetCursorPosition(int column, int row)
		{
			CheckPosition(column, row);
			_buffer.PlaceCursor(column, row);
		}

		/// <summary>
		/// Gets a cell on the screen.
		/// </summary>
		/// <param name="column">A column in screen buffer.</param>
		/// <param name="row">A row in the screen buffer.</param>
		/// <returns>A cell at the specified position.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Specified position is outside the screen buffer area.</exception>
		public TerminalCell GetCell(int column, int row)
		{
			int columns = CheckPosition(column, row);
			// The cells are row-major. With 80 columns, column 5 of row 2 is index 2 * 80 + 5 =
			// 165.
			return _buffer._cells[row * columns + column];
		}

		/// <summary>
		/// Gets a region of cells from the screen.
		/// </summary>
		/// <param name="column">A column in the screen buffer.</param>
		/// <param name="row">A row in the screen buffer.</param>
		/// <param name="width">A width of the region in cells.</param>
		/// <param name="height">A height of the region in cells.</param>
		/// <returns>A region of cells at the specified position.</returns>
		/// <exception cref="ArgumentOutOfRangeException">  <paramref name="column"/> plus <paramref name="width"/> is outside the screen buffer area.-or- <paramref name="row"/> plus <paramref name="height"/> is outside the screen buffer area.</exception>
		public ScreenRegion GetRegion(int column, int row, int width, int height)
		{
			int columns = CheckRegion(column, row, width, height);
			ScreenRegion region = new ScreenRegion(width, height);
			for (int r = 0; r < height; r++)
			{
				// Cells are contiguous only within a row, so each row of the region is copied
				// separately at stride columns.
				Array.Copy(_buffer._cells, (row + r) * columns + column, region._buffer, r * width, width);
			}
			return region;
		}

		/// <summary>
		/// Gets text from a region of cells from the screen.
		/// </summary>
		/// <param name="column">A column in the screen buffer.</param>
		/// <param name="row">A row in the screen buffer.</param>
		/// <param name="width">A width of the region in cells.</param>
		/// <param name="height">A height of the region in cells.</param>
		/// <returns>The text of each row of the region.</returns>
		/// <exception cref="ArgumentOutOfRangeException"> <paramref name="column"/> plus <paramref name="width"/> is outside the screen buffer area.-or- <paramref name="row"/> plus <paramref name="height"/> is outside the screen buffer area.</exception>
		public string[] GetRegionText(int column, int row, int width, int height)
		{
			int columns = CheckRegion(column, row, width, height);
			StringBuilder sb = new StringBuilder();
			string[] result = new string[height];
			// Each result entry is exactly width characters, one per cell, with no trimming.
			for (int r = row; r < row + height; r++)
			{
				sb.Length = 0;
				for (int c = column; c < column + width; c++)
				{
					sb.Append(_buffer._cells[r * columns + c].Character);
				}
				result[r - row] = sb.ToString();
			}
			return result;
		}

		/// <summary>
		/// Sets a cell on the screen.
		/// </summary>
		/// <param name="column">A column in screen buffer.</param>
		/// <param name="row">A row in the screen buffer.</param>
		/// <param name="cell">A cell.</param>
		/// <exception cref="ArgumentOutOfRangeException">Specified position is outside the screen buffer area.</exception>
		public void SetCell(int column, int row, TerminalCell cell)
		{
			int columns = CheckPosition(column, row);
			char c = cell.Character;
			// Control characters below space, DEL, and 0x84-0x97 and 0x9b-0x9f are stored as a
			// space. The codes 0x80-0x83 and 0x98-0x9a pass through unchanged.
			if (c < ' ' || c == '\x7f' || (c >= '\x84' && c <= '\x97') || (c >= '\x9b' && c <= '\x9f'))
			{
				cell.Character = ' ';
			}
			// This writes straight into the cell array without taking the buffer lock and without
			// going through the parser.
			_buffer._cells[row * columns + column] = cell;
		}

		/// <summary>
		/// Writes a string on the screen.
		/// </summary>
		/// <param name="value">The value to write.</param>
		public void WriteLine(string value)
		{
			// A null value still produces a bare line break.
			StringBuilder b = new StringBuilder();
			if (value != null)
			{
				b.Append(value);
			}
			// CRLF is appended so the parser performs both the carriage return and the line feed.
			b.Append("\r\n");
			// The text goes through the output parser, so escape sequences in it are interpreted
			// rather than shown literally.
			_parser._dataReceived(b);
		}

		/// <summary>
		/// Writes a string on the screen.
		/// </summary>
		/// <param name="value">The value to write.</param>
		public void Write(string value)
		{
			// A null value writes nothing, unlike WriteLine(null), which still emits a line break.
			if (value == null)
			{
				return;
			}
			StringBuilder b = new StringBuilder(value);
			_parser._dataReceived(b);
		}

		/// <summary>
		/// Writes a formatted string on the screen.
		/// </summary>
		/// <param name="format">A composite format string.</param>
		/// <param name="args">Arguments to format.</param>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="args"/> or <paramref name="format"/> is <c>null</c>.</exception>
		/// <exception cref="FormatException">Thrown when <paramref name="format"/> is invalid.</exception>
		public void Write(string format, params Object[] args)
		{
			if (format == null)
			{
				throw new ArgumentNullException("format");
			}
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}
			// NOTE: We need to use string.Format given the fact we cannot just call Write(format), because format can contain unknown escape sequence.
			Write(string.Format(CultureInfo.CurrentCulture, format, args));
		}

		/// <summary>
		/// Writes a formatted string on the screen.
		/// </summary>
		/// <param name="format">A composite format string.</param>
		/// <param name="args">Arguments to format.</param>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="args"/> or <paramref name="format"/> is <c>null</c>.</exception>
		/// <exception cref="FormatException">Thrown when <paramref name="format"/> is invalid.</exception>
		public void WriteLine(string format, params Object[] args)
		{
			if (format == null)
			{
				throw new ArgumentNullException("format");
			}
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}
			// NOTE: We need to use string.Format given the fact we cannot just call Write(format), because format can contain unknown escape sequence.
			WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
		}

		/// <summary>
		/// Writes a string on the screen.
		/// </summary>
		/// <param name="value">The value to write. If <c>null</c>, no output is displayed.</param>
		public void Write(Object value)
		{
			// ToString is called only for non-null values, so null writes nothing.
			if (value != null)
			{
				Write(value.ToString());
			}
		}

		/// <summary>
		/// Writes a string on the screen.
		/// </summary>
		/// <param name="value">The value to write.</param>
		public void WriteLine(Object value)
		{
			// A null value still emits an empty line, matching the string overload.
			if (value == null)
			{
				WriteLine();
				return;
			}
			WriteLine(value.ToString());
		}
		/// <summary>
		/// Writes empty line on the screen.
		/// </summary>
		public void WriteLine()
		{
			WriteLine("");
		}
	}
}
