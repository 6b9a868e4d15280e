/*
 * Writes session output to a client terminal while tracking the cursor's column and row. Text
 * passes through WriteData directly or through InnerStream. When a terminal type is set, WriteData
 * turns control bytes into safe output and wraps lines at the column count. Cursor helpers emit
 * ANSI escape sequences built by MoveCursor and EraseCharacter. Output bytes are gathered in a
 * MemoryStream and sent through WriteRaw, which fetches the session's output stream on first use.
 */
using System;
using System.IO;
using System.Text;

internal class TerminalWriter {
    /// <summary>
    /// column is 1-based. A row of 0 means the row is not tracked: positions are then not clamped,
    /// and WriteData never increments it.
    /// </summary>
    private int columns;
    private int column;
    private int row;
    private int rows;
    /// <summary>
    /// Filled by SaveCursor and copied back by RestoreCursor, mirroring the terminal's own saved
    /// position.
    /// </summary>
    private int savedColumn;
    private int savedRow;
    private Stream output;
    private Stream innerStream;
    private string term;
    private readonly c_e session;
    public TerminalWriter(c_e session) {
        this.column = 1;
        this.row = 0;
        this.session = session;
        this.innerStream = new TerminalStream(this);
    }
    /// <summary>
    /// ESC[2J clears the screen; the tracked position is reset to match.
    /// </summary>
    public void ClearScreen() {
        this.WriteText("\x1b[2J");
        this.column = 1;
        this.row = 0;
    }
    /// <summary>
    /// Does nothing if no output has been written yet, since the stream is only fetched on the
    /// first write.
    /// </summary>
    private void CloseOutput() {
        Stream stream = this.output;
        if (stream != null) {
            stream.Close();
        }
    }
    /// <summary>
    /// The first call fetches the stream from the session with c_ac54de49 and caches it for later
    /// calls.
    /// </summary>
    private void WriteRaw(byte[] data, int offset, int count) {
        Stream stream = this.output;
        if (stream == null) {
            stream = this.output = this.session.c_ac54de49();
        }
        stream.Write(data, offset, count);
    }
    /// <summary>
    /// ESC[s and ESC[u are the ANSI save and restore cursor sequences.
    /// </summary>
    public void SaveCursor() {
        this.WriteText("\x1b[s");
        this.savedColumn = this.column;
        this.savedRow = this.row;
    }
    public void RestoreCursor() {
        this.column = this.savedColumn;
        this.row = this.savedRow;
        this.WriteText("\x1b[u");
    }
    /// <summary>
    /// A non-null term switches WriteData from raw passthrough to translated output. columns and
    /// rows set the wrap width and the clamping area.
    /// </summary>
    public void SetTerminal(string term, int columns, int rows) {
        this.term = term;
        this.columns = columns;
        this.rows = rows;
    }
    private void WriteBuffer(MemoryStream buffer) {
        if (buffer.Length == 0L) {
            return;
        }
        // GetBuffer may return a larger array than the data, so only Length bytes are written.
        this.WriteRaw(buffer.GetBuffer(), 0, (int)buffer.Length);
    }
    private void WriteText(string text) {
        if (text.Length == 0) {
            return;
        }
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        this.WriteRaw(bytes, 0, bytes.Length);
    }
    public void MoveCursor(int offset) {
        MemoryStream buffer = new MemoryStream();
        this.MoveCursor(buffer, offset);
        this.WriteBuffer(buffer);
    }
    /// <summary>
    /// Each char is cut to its low byte, so only ASCII text keeps its meaning.
    /// </summary>
    private void AppendText(MemoryStream buffer, string text) {
        for (int i = 0; i < text.Length; i++) {
            buffer.WriteByte((byte)text[i]);
        }
    }
    /// <summary>
    /// ESC[6n asks the terminal to report its cursor position; this class does not read the reply.
    /// </summary>
    public void RequestCursorPosition() {
        this.WriteText("\x1b[6n");
    }
    public void WriteData(byte[] data, int offset, int count) {
        if (count == 0) {
            return;
        }
        // Without a terminal type, bytes go out unchanged with no position tracking.
        if (this.term == null) {
            this.WriteRaw(data, offset, count);
            return;
        }
        MemoryStream buffer = new MemoryStream();
        for (int k = 0; k < count; k++) {
            byte value = data[offset + k];
            bool newLine = false;
            switch (value) {
            // Backspace only moves the cursor left and does not erase.
            case 8:
                this.MoveCursor(buffer, -1);
                continue;
            // Three spaces are written here, and the fourth comes from the shared path below,
            // which also advances the column once more.
            case 9:
                buffer.WriteByte(32);
                buffer.WriteByte(32);
                buffer.WriteByte(32);
                this.column += 3;
                value = 32;
                break;
            // Line feed and vertical tab share the newline path. Only vertical tab skips the
            // carriage return.
            case 10:
            case 11:
                newLine = true;
                break;
            case 12:
                this.column = 1;
                this.row = 0;
                buffer.WriteByte(12);
                continue;
            case 13:
                this.column = 1;
                buffer.WriteByte(13);
                continue;
            // An escape byte is written as a space, so incoming escape sequences do not reach the
            // terminal intact.
            case 27:
                value = 32;
                break;
            case 127:
                this.EraseCharacter(buffer);
                continue;
            }
            // Other control bytes are written but do not move the column. A printable byte at the
            // last column wraps: for example, at column 80 of 80 the byte is followed by CR LF and
            // the column becomes 1.
            if (!newLine) {
                buffer.WriteByte(value);
                if (value < 32) {
                    continue;
                }
                if (this.column < this.columns) {
                    this.column++;
                    continue;
                }
            }
            this.column = 1;
            if (this.row > 0 && this.row < this.rows) {
                this.row++;
            }
            if (value != 11) {
                buffer.WriteByte(13);
            }
            buffer.WriteByte(10);
        }
        this.WriteRaw(buffer.GetBuffer(), 0, (int)buffer.Length);
    }
    /// <summary>
    /// Inside a line, "\b \b" blanks the previous cell. At column 1 the cursor goes up one line and
    /// right columns-1 cells to blank the last cell there. On row 1 nothing happens.
    /// </summary>
    private void EraseCharacter(MemoryStream buffer) {
        if (this.column > 1) {
            this.AppendText(buffer, "\b \b");
            this.column--;
            return;
        }
        if (this.row != 1) {
            this.AppendText(buffer, "\x1b[A");
            this.AppendText(buffer, "\x1b[" + (this.columns - 1) + "C");
            this.AppendText(buffer, " \b");
            this.column = this.columns;
            if (this.row > 1) {
                this.row--;
            }
        }
    }
    /// <summary>
    /// Converts the cursor to a linear position, adds offset, and emits relative moves. For
    /// example, with 80 columns, row 2, column 5 and offset -10, the position is 74, giving row 1
    /// and column 75, which emits ESC[A then ESC[70C.
    /// </summary>
    private void MoveCursor(MemoryStream buffer, int offset) {
        if (offset == 0) {
            return;
        }
        if (offset == -1 && this.column > 1) {
            buffer.WriteByte(8);
            this.column--;
            return;
        }
        int position = this.column - 1;
        position += (this.row - 1) * this.columns;
        position += offset;
        // Clamping to the screen happens only while the row is tracked.
        if (this.row > 0) {
            int size = this.columns * this.rows;
            if (position < 0) {
                position = 0;
            }
            if (position >= size) {
                position = size - 1;
            }
        }
        int newRow;
        int newColumn;
        // Negative positions occur only with an untracked row. For example, row 0, column 3 and
        // offset -5 give -83, so newRow is -1 and newColumn is 78, which emits ESC[A and ESC[75C
        // while row stays 0.
        if (position >= 0) {
            newRow = position / this.columns + 1;
            newColumn = position % this.columns + 1;
        } else {
            newRow = (position + 1) / this.columns;
            newColumn = this.columns - -(position + 1) % this.columns;
        }
        int columnDelta = newColumn - this.column;
        int rowDelta = newRow - this.row;
        this.column = newColumn;
        if (this.row > 0) {
            this.row = newRow;
        }
        if (rowDelta < -1) {
            this.AppendText(buffer, "\x1b[" + -rowDelta + "A");
        } else if (rowDelta == -1) {
            this.AppendText(buffer, "\x1b[A");
        } else if (rowDelta == 1) {
            // Moving down one line to column 1 uses CR LF, which already sets the column, so no
            // column move follows.
            if (newColumn == 1) {
                this.AppendText(buffer, "\r\n");
                return;
            }
            this.AppendText(buffer, "\x1b[B");
        } else if (rowDelta > 1) {
            this.AppendText(buffer, "\x1b[" + rowDelta + "B");
        }
        if (columnDelta < -1) {
            this.AppendText(buffer, "\x1b[" + -columnDelta + "D");
            return;
        }
        if (columnDelta == -1) {
            buffer.WriteByte(8);
            return;
        }
        if (columnDelta == 1) {
            this.AppendText(buffer, "\x1b[C");
            return;
        }
        if (columnDelta > 1) {
            this.AppendText(buffer, "\x1b[" + columnDelta + "C");
        }
    }
    public void Backspace() {
        MemoryStream buffer = new MemoryStream();
        this.EraseCharacter(buffer);
        this.WriteBuffer(buffer);
    }
    /// <summary>
    /// Same as MoveCursor with the offset negated, so a count of 1 uses the single backspace byte
    /// when possible.
    /// </summary>
    public void MoveCursorBack(int count) {
        this.MoveCursor(-count);
    }
    public Stream InnerStream {
        get {
            return this.innerStream;
        }
    }
    public string Term {
        get {
            return this.term;
        }
    }
    /// <summary>
    /// Write-only stream that forwards every Write to WriteData. Reading, seeking, length and
    /// position all throw.
    /// </summary>
    private class TerminalStream : c_dk {
        private bool disposed;
        private readonly TerminalWriter owner;
        public TerminalStream(TerminalWriter owner) {
            this.owner = owner;
        }
        public override void Flush() {
        }
        /// <summary>
        /// Marks the stream disposed, so later writes throw, and closes the owner's output.
        /// </summary>
        protected override void c_24f487d8() {
            this.disposed = true;
            this.owner.CloseOutput();
        }
        public override int Read(byte[] buffer, int offset, int count) {
            throw new NotSupportedException();
        }
        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }
        public override void SetLength(long value) {
            throw new NotSupportedException();
        }
        public override void Write(byte[] buffer, int offset, int count) {
            if (this.disposed) {
                throw new ObjectDisposedException("Stream");
            }
            this.owner.WriteData(buffer, offset, count);
        }
        public override bool CanRead {
            get {
                return false;
            }
        }
        public override bool CanSeek {
            get {
                return false;
            }
        }
        public override bool CanWrite {
            get {
                return true;
            }
        }
        public override long Length {
            get {
                throw new NotSupportedException();
            }
        }
        public override long Position {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }
    }
}
