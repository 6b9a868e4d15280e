/*
 * Turns bytes written by a shell process into terminal output while tracking the cursor's column
 * and row, so line editing can move and erase characters with ANSI escape sequences. Writes arrive
 * through ConsoleStream and reach Write, which passes bytes through unchanged while no terminal
 * type is set. The output stream is fetched from the shell manager on the first write. Column is
 * 1-based. Row 0 means the row is not tracked: line breaks leave it at 0 and cursor moves skip
 * clamping to the screen.
 */
using System;
using System.IO;
using System.Text;

internal class ShellConsoleProcessor
{
	public ShellConsoleProcessor(IShellManager shellManager)
	{
		this.column = 1;
		this.row = 0;
		this.shellManager = shellManager;
		this.innerStream = new ConsoleStream(this);
	}

	public void Clear()
	{
		this.WriteRaw("\x001B[2J");
		this.column = 1;
		this.row = 0;
	}

	private void CloseOutput()
	{
		Stream stream = this.outputStream;
		if (stream != null)
		{
			stream.Close();
		}
	}

	private void WriteOutput(byte[] buffer, int offset, int count)
	{
		Stream stream = this.outputStream;
		if (stream == null)
		{
			stream = (this.outputStream = this.shellManager.GetOutputStream());
		}
		stream.Write(buffer, offset, count);
	}

	public void SaveCursor()
	{
		this.WriteRaw("\x001B[s");
		this.savedColumn = this.column;
		this.savedRow = this.row;
	}

	public void RestoreCursor()
	{
		this.column = this.savedColumn;
		this.row = this.savedRow;
		this.WriteRaw("\x001B[u");
	}

	public void SetTerminal(string term, int width, int height)
	{
		this.term = term;
		this.width = width;
		this.height = height;
	}

	private void WriteRaw(MemoryStream stream)
	{
		if (stream.Length == 0L)
		{
			return;
		}
		this.WriteOutput(stream.GetBuffer(), 0, (int)stream.Length);
	}

	private void WriteRaw(string value)
	{
		if (value.Length == 0)
		{
			return;
		}
		byte[] bytes = Encoding.ASCII.GetBytes(value);
		this.WriteOutput(bytes, 0, bytes.Length);
	}

	public void MoveCursor(int move)
	{
		MemoryStream stream = new MemoryStream();
		this.WriteCursorMove(stream, move);
		this.WriteRaw(stream);
	}

	private void Append(MemoryStream stream, string text)
	{
		int i = 0;
		while (i < text.Length)
		{
			stream.WriteByte((byte)text[i]);
			i++;
		}
	}

	public void RequestCursorPosition()
	{
		this.WriteRaw("\x001B[6n");
	}

	/// <summary>
	/// Builds the translated bytes in memory and writes them in one call. Backspace moves left, tab
	/// becomes four spaces, LF and VT break the line, and form feed resets the position. ESC is
	/// written as a space, so written data cannot start an escape sequence. DEL erases the previous
	/// character, and other bytes pass through but only advance the column from 32 upward.
	/// </summary>
	public void Write(byte[] buffer, int offset, int count)
	{
		if (count == 0)
		{
			return;
		}
		if (this.term == null)
		{
			this.WriteOutput(buffer, offset, count);
			return;
		}
		MemoryStream memoryStream = new MemoryStream();
		int index = 0;
		while (index < count)
		{
			byte value = buffer[offset + index];
			bool printable = false;
			bool lineBreak = false;
			switch (value)
			{
			case 8:
				this.WriteCursorMove(memoryStream, -1);
				break;
			case 9:
				memoryStream.WriteByte(32);
				memoryStream.WriteByte(32);
				memoryStream.WriteByte(32);
				this.column += 3;
				value = 32;
				printable = true;
				break;
			case 10:
			case 11:
				lineBreak = true;
				break;
			case 12:
				this.column = 1;
				this.row = 0;
				memoryStream.WriteByte(12);
				break;
			case 13:
				this.column = 1;
				memoryStream.WriteByte(13);
				break;
			case 27:
				value = 32;
				printable = true;
				break;
			case 127:
				this.EraseLastChar(memoryStream);
				break;
			default:
				printable = true;
				break;
			}
			if (printable)
			{
				memoryStream.WriteByte(value);
				if (value >= 32)
				{
					// A printable byte written in the last column triggers a line break instead of
					// advancing the column.
					if (this.column < this.width)
					{
						this.column++;
					}
					else
					{
						lineBreak = true;
					}
				}
			}
			if (lineBreak)
			{
				this.column = 1;
				if (this.row > 0)
				{
					if (this.row < this.height)
					{
						this.row++;
					}
				}
				// Breaks are sent as CR LF, except VT, which sends LF alone.
				if (value != 11)
				{
					memoryStream.WriteByte(13);
				}
				memoryStream.WriteByte(10);
			}
			index++;
		}
		this.WriteOutput(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
	}

	/// <summary>
	/// At column 1 the cursor goes up a row to the last column and that cell is blanked instead; on
	/// row 1 nothing is erased.
	/// </summary>
	private void EraseLastChar(MemoryStream stream)
	{
		if (this.column > 1)
		{
			this.Append(stream, "\b \b");
			this.column--;
		}
		else if (this.row != 1)
		{
			this.Append(stream, "\x001B[A");
			this.Append(stream, "\x001B[" + (this.width - 1) + "C");
			this.Append(stream, " \b");
			this.column = this.width;
			if (this.row > 1)
			{
				this.row--;
			}
		}
	}

	/// <summary>
	/// Converts the cursor to a linear offset, adds move, converts back, and emits relative moves.
	/// With width 80, row 2, column 3 and move -5, the offset 2+80-5=77 gives row 1, column 78, and
	/// the method writes ESC[A then ESC[75C. With row 0, column 5 and move -10, the negative branch
	/// gives column 75 one row up.
	/// </summary>
	private void WriteCursorMove(MemoryStream stream, int move)
	{
		if (move == 0)
		{
			return;
		}
		if (move == -1 && this.column > 1)
		{
			stream.WriteByte(8);
			this.column--;
			return;
		}
		int position = this.column - 1;
		position += (this.row - 1) * this.width;
		position += move;
		if (this.row > 0)
		{
			int screenSize = this.width * this.height;
			if (position < 0)
			{
				position = 0;
			}
			if (position >= screenSize)
			{
				position = screenSize - 1;
			}
		}
		int newRow;
		int newColumn;
		if (position >= 0)
		{
			newRow = position / this.width + 1;
			newColumn = position % this.width + 1;
		}
		else
		{
			newRow = (position + 1) / this.width;
			newColumn = this.width - -(position + 1) % this.width;
		}
		int columnDelta = newColumn - this.column;
		int rowDelta = newRow - this.row;
		this.column = newColumn;
		if (this.row > 0)
		{
			this.row = newRow;
		}
		if (rowDelta < -1)
		{
			this.Append(stream, "\x001B[" + -rowDelta + "A");
		}
		else if (rowDelta == -1)
		{
			this.Append(stream, "\x001B[A");
		}
		else if (rowDelta == 1)
		{
			// Moving down onto column 1 is sent as CR LF.
			if (newColumn == 1)
			{
				this.Append(stream, "\r\n");
				return;
			}
			this.Append(stream, "\x001B[B");
		}
		else if (rowDelta > 1)
		{
			this.Append(stream, "\x001B[" + rowDelta + "B");
		}
		if (columnDelta < -1)
		{
			this.Append(stream, "\x001B[" + -columnDelta + "D");
			return;
		}
		if (columnDelta == -1)
		{
			stream.WriteByte(8);
			return;
		}
		if (columnDelta == 1)
		{
			this.Append(stream, "\x001B[C");
			return;
		}
		if (columnDelta > 1)
		{
			this.Append(stream, "\x001B[" + columnDelta + "C");
		}
	}

	public void Backspace()
	{
		MemoryStream memoryStream = new MemoryStream();
		this.EraseLastChar(memoryStream);
		this.WriteRaw(memoryStream);
	}

	public void MoveCursorBack(int count)
	{
		this.MoveCursor(-count);
	}

	public Stream InnerStream
	{
		get
		{
			return this.innerStream;
		}
	}

	public string Term
	{
		get
		{
			return this.term;
		}
	}

	private int width;
	private int column;
	private int row;
	private int height;
	private int savedColumn;
	private int savedRow;
	private Stream outputStream;
	private Stream innerStream;
	private string term;
	private readonly IShellManager shellManager;

	/// <summary>
	/// Write-only adapter handed out as InnerStream: writes go through the translation in Write,
	/// Close closes the output stream, and reads, seeks and lengths all report zero.
	/// </summary>
	[Serializable]
	private sealed class ConsoleStream : Stream
	{
		public ConsoleStream(ShellConsoleProcessor processor)
		{
			this.processor = processor;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			this.processor.Write(buffer, offset, count);
		}

		public override void Flush()
		{
		}

		public override void Close()
		{
			this.processor.CloseOutput();
		}

		public override bool CanRead
		{
			get
			{
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return true;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override long Length
		{
			get
			{
				return 0L;
			}
		}

		public override long Position
		{
			get
			{
				return 0L;
			}
			set
			{
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return 0;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return 0L;
		}

		public override void SetLength(long value)
		{
		}

		private readonly ShellConsoleProcessor processor;
	}
}
