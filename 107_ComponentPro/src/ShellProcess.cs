internal abstract partial class ShellProcess : IShellProcess, IShellConsole {
    /// <summary>
    /// Toggled by the control sequence ESC [ 2 ~. When set, typed characters replace the character
    /// at the cursor instead of being inserted.
    /// </summary>
    private bool overwriteMode;
    /// <summary>
    /// Set by Shutdown, possibly from another thread. Every write checks it through
    /// ThrowIfShutDown.
    /// </summary>
    private volatile bool isShutDown;
    private volatile bool started;
    /// <summary>
    /// ESC sets escapeReceived. A following '[' turns it into inControlSequence, which lasts until
    /// an ASCII letter or '~' ends the sequence.
    /// </summary>
    private bool inControlSequence;
    private bool escapeReceived;
    /// <summary>
    /// Index into lineBuffer where the next typed character goes, kept between 0 and
    /// lineBuffer.Length. It mirrors the terminal cursor relative to the start of the input.
    /// </summary>
    private int cursorPosition;
    /// <summary>
    /// Set by IShellProcess.Cancel.
    /// </summary>
    private volatile bool cancelRequested;
    private int exitCode;
    private System.IO.Stream stream;
    private ShellConsoleProcessor console;
    private System.Threading.Thread processThread;
    private readonly System.Text.Encoding encoding;
    /// <summary>
    /// Manual-reset, so once it is set, every WaitForExit call returns true.
    /// </summary>
    private readonly System.Threading.ManualResetEvent exitedEvent;
    private readonly IShellManager shellManager;
    private readonly ShellExceptionHandler exceptionHandler;
    private readonly IFileServer fileServer;
    /// <summary>
    /// Streams and the decoder are created on first use and kept. Keeping the decoder lets a
    /// character whose bytes arrive in separate Read calls be put together.
    /// </summary>
    private System.IO.Stream readStream;
    private System.IO.Stream writeStream;
    private System.Text.Decoder decoder;
    /// <summary>
    /// The encoding comes from the file server and is used both to decode input and to encode
    /// output.
    /// </summary>
    protected ShellProcess(IShellManager manager) {
        lineBuffer = new System.Text.StringBuilder();
        historyIndex = -1;
        history = new System.Collections.Generic.List<string>();
        escapeParameters = new System.Text.StringBuilder();
        shellManager = manager;
        exceptionHandler = manager.ExceptionHandler;
        fileServer = manager.FileServer;
        encoding = manager.FileServer.GetEncoding();
        exitedEvent = new System.Threading.ManualResetEvent(false);
    }
    /// <summary>
    /// Holds the line being edited and is cleared when a line is returned.
    /// </summary>
    private System.Text.StringBuilder lineBuffer;
    /// <summary>
    /// -1 means history is not being browsed. Otherwise it is an index into history, where 0 is the
    /// newest entry.
    /// </summary>
    private int historyIndex;
    /// <summary>
    /// Newest entry first, capped at 64 entries by AddToHistory.
    /// </summary>
    private System.Collections.Generic.List<string> history;
    /// <summary>
    /// Collects the characters between ESC [ and the final character, for example "3" for ESC [ 3
    /// ~.
    /// </summary>
    private System.Text.StringBuilder escapeParameters;
    public event System.EventHandler Closed;
    /// <summary>
    /// ProcessShutDownException is an ObjectDisposedException, so it unwinds the running command
    /// once Shutdown has been called.
    /// </summary>
    protected void ThrowIfShutDown() {
        if (isShutDown) {
            throw new ProcessShutDownException("Process was shut down.");
        }
    }
    /// <summary>
    /// Reads characters until a line ends or input runs out. Without a console, '\r' or '\n' ends
    /// the line, control characters are dropped and nothing is echoed. With a console, the line is
    /// edited in place with echo, cursor keys and history. At end of input, any pending text is
    /// returned, or null if there is none.
    /// </summary>
    public string ReadLine(bool hideInput) {
        string text;
        while (true) {
            char? next = Read();
            if (!next.HasValue) {
                break;
            }
            char ch = next.Value;
            if (console == null) {
                if (ch == '\n' || ch == '\r') {
                    text = lineBuffer.ToString();
                    lineBuffer.Length = 0;
                    return text;
                }
                if (ch >= ' ') {
                    lineBuffer.Append(ch);
                }
            } else if (inControlSequence) {
                // An ASCII letter or '~' ends the sequence. Any other character, such as a digit
                // or ';', is added to escapeParameters.
                if ((char.IsLetter(ch) || ch == '~') && ch < 128) {
                    inControlSequence = false;
                    switch (ch) {
                    // Up arrow. The first press saves the current draft as history[0] through
                    // AddToHistory and shows history[1]; later presses move to older entries.
                    // Example: with history ["ls","cd x"] and "pw" typed, history becomes
                    // ["pw","ls","cd x"] and "ls" is shown. History is not browsed while input is
                    // hidden.
                    case 'A':
                        if (hideInput || history.Count <= 0) {
                            break;
                        }
                        if (historyIndex == -1) {
                            AddToHistory(lineBuffer.ToString());
                            if (history.Count < 2) {
                                break;
                            }
                            historyIndex = 1;
                        } else {
                            if (historyIndex == 0) {
                                // At the draft slot, the edited text is saved back before moving
                                // to an older entry.
                                history[0] = lineBuffer.ToString();
                            }
                            if (historyIndex >= history.Count - 1) {
                                break;
                            }
                            historyIndex++;
                        }
                        ReplaceLine(history[historyIndex]);
                        break;
                    // Down arrow moves toward newer entries. Reaching index 0 brings back the
                    // saved draft.
                    case 'B':
                        if (hideInput || historyIndex <= 0) {
                            break;
                        }
                        historyIndex--;
                        ReplaceLine(history[historyIndex]);
                        break;
                    case 'C':
                        if (cursorPosition < lineBuffer.Length) {
                            cursorPosition++;
                            console.MoveCursorRight(1);
                        }
                        break;
                    case 'D':
                        if (cursorPosition > 0) {
                            cursorPosition--;
                            console.MoveCursorLeft(1);
                        }
                        break;
                    // F and H move the cursor to the end and the start of the line.
                    case 'F':
                        MoveCursorEnd();
                        break;
                    case 'H':
                        MoveCursorHome();
                        break;
                    default:
                        if (ch != '~') {
                            break;
                        }
                        // Sequences ending in '~' are chosen by their parameter: 1 moves home, 2
                        // toggles overwrite, 3 deletes at the cursor and 4 moves to the end.
                        switch (escapeParameters.ToString()) {
                        case "1":
                            MoveCursorHome();
                            break;
                        case "2":
                            overwriteMode = !overwriteMode;
                            break;
                        case "3":
                            // Deleting at the cursor redraws the rest of the line plus one space
                            // to blank the old last cell, then restores the cursor.
                            if (cursorPosition < lineBuffer.Length) {
                                lineBuffer.Remove(cursorPosition, 1);
                                text = lineBuffer.ToString();
                                console.SaveCursor();
                                Write(text.Substring(cursorPosition) + " ");
                                console.RestoreCursor();
                            }
                            break;
                        case "4":
                            MoveCursorEnd();
                            break;
                        }
                        break;
                    }
                    // Skipping here keeps the final character out of escapeParameters.
                    continue;
                }
                escapeParameters.Append(ch);
            } else {
                // In console mode only '\r' ends the line; '\n' fails the printable test and is
                // ignored. Trailing whitespace is trimmed, and only non-empty lines go into
                // history.
                if (ch == '\r') {
                    WriteLine();
                    text = lineBuffer.ToString().TrimEnd();
                    lineBuffer.Length = 0;
                    cursorPosition = 0;
                    if (text.Length > 0) {
                        AddToHistory(text);
                    }
                    return text;
                }
                if (ch == '\b' || ch == '\u007F') {
                    if (cursorPosition <= 0) {
                        continue;
                    }
                    // At the end of the line a plain console backspace is enough. In the middle,
                    // the tail is redrawn one cell to the left, with a trailing space to erase the
                    // last character.
                    if (cursorPosition == lineBuffer.Length) {
                        cursorPosition--;
                        console.Backspace();
                        lineBuffer.Remove(cursorPosition, 1);
                        continue;
                    }
                    cursorPosition--;
                    lineBuffer.Remove(cursorPosition, 1);
                    text = lineBuffer.ToString();
                    console.MoveCursorLeft(1);
                    console.SaveCursor();
                    Write(text.Substring(cursorPosition) + " ");
                    console.RestoreCursor();
                    continue;
                }
                // ESC clears any old parameters and waits for '[' to start a control sequence.
                if (ch == '\u001B') {
                    escapeParameters.Length = 0;
                    escapeReceived = true;
                    continue;
                }
                if (ch == '[' && escapeReceived) {
                    escapeReceived = false;
                    inControlSequence = true;
                    continue;
                }
                // Printable characters are appended at the end, replace the character at the
                // cursor in overwrite mode, or are inserted. Inserting redraws the tail and
                // restores the cursor. Hidden input echoes '*' for each character, including the
                // redrawn tail.
                if (ch >= ' ') {
                    if (cursorPosition == lineBuffer.Length) {
                        lineBuffer.Append(ch);
                        cursorPosition++;
                        if (!hideInput) {
                            Write(ch);
                        } else {
                            Write('*');
                        }
                    } else if (overwriteMode) {
                        lineBuffer[cursorPosition] = ch;
                        cursorPosition++;
                        if (!hideInput) {
                            Write(ch);
                        } else {
                            Write('*');
                        }
                    } else {
                        lineBuffer.Insert(cursorPosition, ch);
                        cursorPosition++;
                        text = lineBuffer.ToString();
                        if (!hideInput) {
                            Write(ch);
                        } else {
                            Write('*');
                        }
                        console.SaveCursor();
                        if (!hideInput) {
                            Write(text.Substring(cursorPosition));
                        } else {
                            Write("".PadLeft(text.Length - cursorPosition, '*'));
                        }
                        console.RestoreCursor();
                    }
                }
            }
        }
        // Input ended before a line terminator arrived.
        if (lineBuffer.Length == 0) {
            return null;
        }
        text = lineBuffer.ToString();
        lineBuffer.Length = 0;
        cursorPosition = 0;
        return text;
    }
    public void Clear() {
        ThrowIfShutDown();
        console.ClearScreen();
        cursorPosition = 0;
    }
    /// <summary>
    /// Moves left by the current offset, so the terminal cursor returns to the start of the input.
    /// </summary>
    private void MoveCursorHome() {
        if (cursorPosition != 0) {
            console.MoveCursorLeft(cursorPosition);
            cursorPosition = 0;
        }
    }
    protected virtual void OnStarting() {
    }
    /// <summary>
    /// Passes the exception to the file server together with the manager's exception handler.
    /// </summary>
    internal void HandleException(System.Exception exception) {
        fileServer.HandleException(exceptionHandler, exception);
    }
    private void MoveCursorEnd() {
        if (cursorPosition != lineBuffer.Length) {
            console.MoveCursorRight(lineBuffer.Length - cursorPosition);
            cursorPosition = lineBuffer.Length;
        }
    }
    protected void SetExitCode(int code) {
        exitCode = code;
    }
    /// <summary>
    /// Feeds the decoder one byte at a time until it produces a character, so a character made of
    /// two bytes in a multi-byte encoding such as UTF-8 is returned after the second byte. Returns
    /// null when the stream ends.
    /// </summary>
    public char? Read() {
        byte[] buffer = new byte[1];
        char[] chars = new char[1];
        System.IO.Stream input = ReadStream;
        if (decoder == null) {
            decoder = encoding.GetDecoder();
        }
        do {
            int value = input.ReadByte();
            if (value < 0) {
                return null;
            }
            buffer[0] = (byte)value;
        } while (decoder.GetChars(buffer, 0, 1, chars, 0) == 0);
        return chars[0];
    }
    public void Write(object value) {
        WriteText(value.ToString(), false);
    }
    public void WriteLine(object value) {
        WriteText(value.ToString(), true);
    }
    /// <summary>
    /// Overwrites the shown line with another one. The new text is padded with spaces to the old
    /// length to blank leftover characters, then the cursor is moved back. Example: buffer "hello",
    /// line "ls": "ls   " is written and the cursor moves left 3 to position 2.
    /// </summary>
    private void ReplaceLine(string line) {
        MoveCursorHome();
        string padded = line.PadRight(lineBuffer.Length);
        Write(padded);
        lineBuffer.Length = 0;
        lineBuffer.Append(line);
        cursorPosition = padded.Length;
        if (padded.Length > line.Length) {
            console.MoveCursorLeft(padded.Length - line.Length);
            cursorPosition = line.Length;
        }
        MoveCursorEnd();
    }
    public string ReadLine() {
        return ReadLine(false);
    }
    /// <summary>
    /// Any change ends history browsing. Normally the line is added as the newest entry unless it
    /// equals history[0], and the oldest entry is dropped past 64. If history[0] is the empty draft
    /// left by Up on an empty line, that slot is replaced by the line, or removed when history[1]
    /// already holds the line.
    /// </summary>
    private void AddToHistory(string line) {
        historyIndex = -1;
        if (history.Count < 2 || history[0].Length != 0) {
            if (history.Count == 0 || history[0] != line) {
                history.Insert(0, line);
                if (history.Count > 64) {
                    history.RemoveAt(history.Count - 1);
                }
            }
            return;
        }
        if (history[1] == line) {
            history.RemoveAt(0);
            return;
        }
        history[0] = line;
    }
    /// <summary>
    /// Without arguments the format text is written as is, so braces in it are not read as
    /// placeholders and cannot cause a FormatException.
    /// </summary>
    public void Write(string format, params object[] args) {
        if (args != null && args.Length != 0) {
            WriteText(string.Format(format, args), false);
            return;
        }
        WriteText(format, false);
    }
    public void WriteLine(string format, params object[] args) {
        if (args != null && args.Length != 0) {
            WriteText(string.Format(format, args), true);
            return;
        }
        WriteText(format, true);
    }
    void IShellProcess.Cancel() {
        cancelRequested = true;
    }
    /// <summary>
    /// The flag is set before the hook runs, so writes from the process thread start throwing at
    /// once.
    /// </summary>
    void IShellProcess.Shutdown() {
        isShutDown = true;
        OnShutdown();
    }
    public void WriteLine() {
        WriteText("", true);
    }
    protected virtual void OnShutdown() {
    }
    /// <summary>
    /// Returns true if the exit event was signaled within the timeout, given in milliseconds.
    /// </summary>
    bool IShellProcess.WaitForExit(int timeout) {
        return exitedEvent.WaitOne(timeout, false);
    }
    /// <summary>
    /// The console is captured before the thread starts, so the stream properties pick the console
    /// stream. OnStarting runs on the caller's thread, and ThreadProc runs on the new thread, named
    /// after the caller's thread plus ".Process".
    /// </summary>
    void IShellProcess.Start() {
        console = shellManager.ConsoleProcessor;
        started = true;
        OnStarting();
        processThread = new System.Threading.Thread(new System.Threading.ThreadStart(ThreadProc));
        processThread.Name = string.Concat(System.Threading.Thread.CurrentThread.Name, ".Process");
        processThread.Start();
    }
    protected virtual void Execute() {
    }
    /// <summary>
    /// Lines end with '\n' only. The whole text is encoded and written in one call, and the call
    /// throws once the process is shut down.
    /// </summary>
    private void WriteText(string text, bool newLine) {
        ThrowIfShutDown();
        if (newLine) {
            text = text + '\n';
        }
        byte[] bytes = encoding.GetBytes(text);
        WriteStream.Write(bytes, 0, bytes.Length);
    }
    bool IShellProcess.IsStarted {
        get {
            return started;
        }
    }
    int IShellProcess.ExitCode {
        get {
            return exitCode;
        }
    }
    protected IShellManager ShellManager {
        get {
            return shellManager;
        }
    }
    /// <summary>
    /// Null until Start runs, or when the manager supplies no console processor.
    /// </summary>
    protected ShellConsoleProcessor ConsoleProcessor {
        get {
            return console;
        }
    }
    /// <summary>
    /// Each stream is resolved once and cached. With a console processor, writes go through its
    /// write-only inner stream; reads always come from the manager's input stream.
    /// </summary>
    protected System.IO.Stream Stream {
        get {
            if (stream == null) {
                if (console == null) {
                    stream = shellManager.GetStream();
                } else {
                    stream = console.InnerStream;
                }
            }
            return stream;
        }
    }
    /// <summary>
    /// Input always comes from the manager's input stream, whether or not a console processor is
    /// present.
    /// </summary>
    protected System.IO.Stream ReadStream {
        get {
            if (readStream == null) {
                readStream = shellManager.GetInputStream();
            }
            return readStream;
        }
    }
    /// <summary>
    /// Chosen on first use and then kept. Which stream it is depends on whether Start had already
    /// set the console by the time of the first write.
    /// </summary>
    protected System.IO.Stream WriteStream {
        get {
            if (writeStream == null) {
                if (console == null) {
                    writeStream = shellManager.GetOutputStream();
                } else {
                    writeStream = console.InnerStream;
                }
            }
            return writeStream;
        }
    }
    /// <summary>
    /// Derives from ObjectDisposedException, so code that catches that type also catches a write
    /// after shutdown.
    /// </summary>
    private class ProcessShutDownException : System.ObjectDisposedException {
        public ProcessShutDownException(string message) : base(message) {
        }
    }
}
