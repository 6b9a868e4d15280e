/*
 * Holds a rectangular block of terminal cells in a flat row-major array with bounds-checked
 * access. Also defines the serializable event-argument types for requested actions, remote resize
 * and errors. The region's size is fixed when code in the assembly constructs it, and GetCell and
 * the indexer read through the same bounds check.
 */
using System;
using System.ComponentModel;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Represents a fixed-width, resizable and overwritable screen region.
	/// </summary>
	[Serializable]
	public class TerminalScreenRegion
	{
		/// <summary>
		/// Row-major layout: width * height elements, one row after another.
		/// </summary>
		readonly TerminalCell[] cells;
		readonly int width;
		readonly int height;

		/// <summary>
		/// Returns the live array, so code in the assembly can write cells that the public
		/// accessors then report.
		/// </summary>
		internal TerminalCell[] Cells
		{
			get { return cells; }
		}

		/// <summary>
		/// Determines the width of the screen region.
		/// </summary>
		public int Width
		{
			get
			{
				return width;
			}
		}

		/// <summary>
		/// Determines the height of the screen region.
		/// </summary>
		public int Height
		{
			get
			{
				return height;
			}
		}

		/// <summary>
		/// Gets the cell at the specified location.
		/// </summary>
		public TerminalCell this[int column, int row]
		{
			get { return GetCell(column, row); }
		}

		/// <summary>
		/// Gets the cell at the specified column and row.
		/// </summary>
		public TerminalCell GetCell(int column, int row)
		{
			CheckBounds(column, row);
			// The cell index is row * width + column; with width 80, column 5 of row 2 is element
			// 165.
			return cells[row * width + column];
		}

		/// <summary>
		/// Both coordinates are checked separately because the flat index alone would wrap: in an
		/// 80-wide region, column 80 of row 0 would otherwise read column 0 of row 1.
		/// </summary>
		void CheckBounds(int column, int row)
		{
			if (column < 0 || column >= width)
				throw new ArgumentOutOfRangeException("column", column, "Argument is out of range of valid values.");
			if (row < 0 || row >= height)
				throw new ArgumentOutOfRangeException("row", row, "Argument is out of range of valid values.");
		}

		internal TerminalScreenRegion(int width, int height)
		{
			this.width = width;
			this.height = height;
			cells = new TerminalCell[width * height];
		}
	}

	[Serializable]
	public class ActionRequestEventArgs : EventArgs
	{
		readonly RequestedAction action;
		readonly string text;
		readonly int number;
		readonly int number2;

		public RequestedAction Action
		{
			get { return action; }
		}

		public string Text
		{
			get { return text; }
		}

		public int Number
		{
			get { return number; }
		}

		public int Number2
		{
			get { return number2; }
		}

		internal ActionRequestEventArgs(RequestedAction action)
		{
			this.action = action;
		}

		internal ActionRequestEventArgs(RequestedAction action, string text)
			: this(action)
		{
			this.text = text;
		}

		/// <summary>
		/// Text and both numbers are set together; the shorter constructors leave text null and the
		/// numbers zero.
		/// </summary>
		internal ActionRequestEventArgs(RequestedAction action, string text, int number, int number2)
			: this(action)
		{
			this.text = text;
			this.number = number;
			this.number2 = number2;
		}
	}

	[Serializable]
	public class RemoteResizeEventArgs : EventArgs
	{
		int columns;
		int rows;

		public int Columns
		{
			get { return columns; }
			set { columns = value; }
		}

		public int Rows
		{
			get { return rows; }
			set { rows = value; }
		}

		public RemoteResizeEventArgs(int columns, int rows)
		{
			this.columns = columns;
			this.rows = rows;
		}
	}

	[Serializable]
	public class ErrorEventArgs : HandledEventArgs
	{
		readonly Exception exception;

		public Exception Exception
		{
			get { return exception; }
		}

		public ErrorEventArgs(Exception exception)
			: this(exception, false)
		{
		}

		/// <summary>
		/// Handled, inherited from HandledEventArgs, starts at the given value; the one-argument
		/// constructor passes false.
		/// </summary>
		public ErrorEventArgs(Exception exception, bool defaultHandledValue)
		{
			this.exception = exception;
			this.Handled = defaultHandledValue;
		}
	}
}
