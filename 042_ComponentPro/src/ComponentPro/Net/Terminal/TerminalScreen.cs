using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Reads the data received from the server, passes it through the terminal
    /// parser onto the screen and optionally logs and captures it.
    /// </summary>
    internal class TerminalProcessor
    {
        #region Private Data Members

        private readonly TerminalView m_oView;
        private readonly TextCapture m_oCapture;
        private readonly TerminalParserBase m_oParser;
        private ReadOperation m_oOperation;
        private bool m_bStop;
        private readonly StringBuilder m_oCaptured;
        private readonly StringBuilder m_oLogBuffer;
        private readonly ReceiveBuffer m_oInput;
        private TextWriter m_oLog;
        private int? m_iLastTick;
        private readonly Queue<string> m_oPendingLog;
        private readonly StringBuilder m_oOutput;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TerminalProcessor"/> class.
        /// </summary>
        public TerminalProcessor(TerminalEmulation emulation, ReceiveBuffer input, TerminalScreen screen, TextCapture capture)
        {
            // The view calls back into this processor, so it must be created before the parser
            // that writes to it.
            this.m_oView = new ProcessorView(this, screen);
            this.m_oInput = input;
            this.m_oCapture = capture;
            this.m_oParser = new TerminalParser(this.m_oView, emulation);
            this.m_oLogBuffer = new StringBuilder();
            this.m_oOutput = new StringBuilder();
            this.m_oCaptured = new StringBuilder();
            this.m_oPendingLog = new Queue<string>();
        }

        /// <summary>
        /// Resets the receive buffer.
        /// </summary>
        public void Reset()
        {
            this.m_oInput.Reset();
        }

        private void FlushPendingLog()
        {
            // Nothing pending is written in the middle of an escape sequence, so sent text and
            // delays never split a sequence in the log.
            if (this.m_oParser.IsInSequence || this.m_oLog == null)
                return;

            while (this.m_oPendingLog.Count > 0)
            {
                this.m_oLogBuffer.Append(this.m_oPendingLog.Dequeue());
            }
        }

        /// <summary>
        /// Processes the data that is available in the receive buffer.
        /// </summary>
        /// <param name="operation">The current read operation, or null.</param>
        /// <param name="completed">Called with the text written to the screen.</param>
        /// <returns>True if the read operation has completed.</returns>
        public bool Process(ReadOperation operation, Action<StringBuilder> completed)
        {
            try
            {
                // Set before the loop because the view's callbacks read m_oOperation to decide
                // m_bStop.
                this.m_oOperation = operation;
                this.m_oView.Lock();
                this.ProcessInput();
                return this.m_bStop;
            }
            finally
            {
                // The finally block runs even when parsing throws: the screen is unlocked and the
                // per-call state cleared, so the next call starts clean.
                this.m_oView.Unlock();
                this.m_bStop = false;
                this.m_oOperation = null;

                // Capture receives the raw received characters together with the rendered text
                // from the same call.
                if (this.m_oCaptured.Length > 0)
                    this.m_oCapture.Append(this.m_oCaptured, this.m_oOutput);

                if (completed != null)
                    completed(this.m_oOutput);

                // Cleared after the callback, so the StringBuilder handed to completed is only
                // valid during that call.
                this.m_oCaptured.Length = 0;
                this.m_oOutput.Length = 0;
            }
        }

        private void ProcessInput()
        {
            if (this.m_oInput.HasSentText())
                this.WriteLog(LogFormat.FormatSent(this.m_oInput.SentText));

            char ch;
            int available;
            if (!this.m_oInput.TryRead(out ch, out available))
                return;

            // Logs the gap since the last received data, so replayed logs keep their timing.
            this.LogDelay(Environment.TickCount);

            // Batching and large-update modes are chosen by how much data is already buffered.
            if (available > 16)
                this.m_oView.BeginBatch();

            if (available > 1024)
                this.m_oView.BeginLargeUpdate();
            else
                this.m_oView.BeginUpdate();

            this.m_oLogBuffer.Length = 0;
            int remaining = available;
            do
            {
                if (this.m_oLog != null)
                    this.m_oLogBuffer.Append(ch);

                if (this.m_oCapture.IsEnabled)
                    this.m_oCaptured.Append(ch);

                this.m_oParser.Process(ch);
                this.m_oView.AfterChar();
                this.FlushPendingLog();

                if (this.m_bStop)
                {
                    // Once the operation completes, the text after the match is dropped from the
                    // output and the rest stays buffered for the next read.
                    this.m_oView.ResetOutput();
                    break;
                }

                // Caps the loop at about the count seen at the start, so data arriving steadily
                // cannot keep the screen locked indefinitely.
                remaining--;
                if (remaining < 0)
                    break;
            }
            while (this.m_oInput.TryRead(out ch, out available));

            if (this.m_oLog != null)
            {
                this.m_oLog.Write(this.m_oLogBuffer.ToString());
                this.m_oLogBuffer.Length = 0;
            }

            // Flush comes before EndBatch and EndUpdate so the drawing finishes before the update
            // ends.
            this.m_oView.Flush();
            this.m_oView.EndBatch();
            this.m_oView.EndUpdate();
        }

        /// <summary>
        /// Writes the specified text to the log, or queues it while the parser
        /// is in the middle of a sequence.
        /// </summary>
        /// <param name="text">The text to log.</param>
        public void WriteLog(string text)
        {
            if (this.m_oLog == null)
                return;

            if (this.m_oParser.IsInSequence)
                this.m_oPendingLog.Enqueue(text);
            else
                this.m_oLog.Write(text);
        }

        /// <summary>
        /// Writes the current screen size to the log.
        /// </summary>
        public void LogScreenSize()
        {
            // The cast assumes the parser is the TerminalParser made in the constructor.
            this.WriteLog(string.Format("{0}{1}{2}", LogFormat.SizeStart, ((TerminalParser)this.m_oParser).SizeSequence, LogFormat.SizeEnd));
        }

        internal void SetOptions(TerminalOptions options)
        {
            this.m_oParser.Options = options;
        }

        /// <summary>
        /// Sets the writer the session is logged to.
        /// </summary>
        /// <param name="writer">The log writer, or null to stop logging.</param>
        public void SetLogWriter(TextWriter writer)
        {
            if (this.m_oLog == writer)
                return;

            this.m_oLog = writer;
            // Clearing the tick means the first data after switching writers logs no delay.
            this.m_iLastTick = null;
            if (writer != null)
                this.m_oLog.Write(this.m_oParser.LogHeader);
        }

        private void LogDelay(int tick)
        {
            if (this.m_oLog == null)
                return;

            if (!this.m_iLastTick.HasValue)
            {
                this.m_iLastTick = tick;
                return;
            }

            int elapsed = tick - this.m_iLastTick.Value;
            // Gaps under 40 ms are not logged, and the last tick is then kept, so short gaps add
            // up until one reaches 40.
            if (elapsed >= 40)
            {
                this.WriteLog(LogFormat.FormatDelay(elapsed));
                this.m_iLastTick = tick;
            }
        }

        /// <summary>
        /// Waits for data to arrive.
        /// </summary>
        /// <param name="seconds">The time to wait in seconds.</param>
        public int WaitForData(int seconds)
        {
            // Converts to milliseconds. Zero or a negative value becomes 1 ms, a near-instant
            // poll, rather than an infinite wait.
            if (seconds > 0)
                seconds *= 1000;
            else
                seconds = 1;

            return this.m_oInput.Wait(seconds);
        }

        /// <summary>
        /// Gets the screen view.
        /// </summary>
        public TerminalView View
        {
            get { return this.m_oView; }
        }

        /// <summary>
        /// Gets the terminal parser.
        /// </summary>
        public TerminalParserBase Parser
        {
            get { return this.m_oParser; }
        }

        /// <summary>
        /// Gets the exit status reported by the receive buffer.
        /// </summary>
        public int? ExitStatus
        {
            get { return this.m_oInput.ExitStatus; }
        }

        /// <summary>
        /// Gets a value indicating whether the receive buffer is closed.
        /// </summary>
        public bool IsClosed
        {
            get { return this.m_oInput.IsClosed; }
        }

        private class ProcessorView : TerminalView
        {
            private readonly TerminalProcessor m_oOwner;

            public ProcessorView(TerminalProcessor owner, TerminalScreen screen)
                : base(screen)
            {
                this.m_oOwner = owner;
            }

            protected override void OnCharProcessed()
            {
                ReadOperation operation = this.m_oOwner.m_oOperation;
                if (operation != null)
                    this.m_oOwner.m_bStop = operation.IsCompleted();
            }

            protected override void OnResized()
            {
                this.m_oOwner.LogScreenSize();
                if (this.m_oOwner.m_oOperation != null)
                    this.m_oOwner.m_oOperation.Listener.ScreenResized(new Size(this.Columns, this.Rows));
            }

            public override void Write(char ch)
            {
                ReadOperation operation = this.m_oOwner.m_oOperation;
                if (operation != null)
                    operation.Listener.CharWritten(ch, this.CursorRow, this.CursorColumn);

                // The listener sees the cursor position before the write moves it.
                base.Write(ch);
                this.m_oOwner.m_oOutput.Append(ch);
            }
        }
    }

    /// <summary>
    /// Keeps a copy of the cursor line and the text written to a <see cref="TerminalScreen"/>.
    /// </summary>
    internal class TerminalView : ScreenWriter, IScreenView
    {
        #region Private Data Members

        private bool m_bWriting;
        private readonly TerminalScreen m_oScreen;
        private StringBuilder m_oLine;
        private int m_iSavedCol;
        private int m_iSavedRow;
        private StringBuilder m_oOutput;
        private readonly object m_oSyncRoot;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TerminalView"/> class.
        /// </summary>
        /// <param name="screen">The terminal screen.</param>
        public TerminalView(TerminalScreen screen)
            : base(screen)
        {
            this.m_oOutput = new StringBuilder();
            this.m_oLine = new StringBuilder();
            this.m_oScreen = screen;
            this.m_oSyncRoot = this.m_oScreen.SyncRoot;
            this.RefreshLine();
            this.ResetOutput();
        }

        protected override void OnCursorChanged()
        {
            this.SaveCursor();
        }

        protected override void OnResetOutput()
        {
            this.m_oOutput.Length = 0;
        }

        /// <summary>
        /// Gets the text at the specified position.
        /// </summary>
        /// <param name="row">The zero-based line number.</param>
        /// <param name="col">The zero-based start column.</param>
        /// <param name="length">The number of characters.</param>
        /// <returns>The text at the specified position.</returns>
        public string GetText(int row, int col, int length)
        {
            lock (this.m_oSyncRoot)
            {
                // The cursor row is served from the cached line, which may hold writes not yet
                // read back from the screen.
                if (row == this.CursorRow)
                    return this.m_oLine.ToString(col, length);

                StringBuilder sb = new StringBuilder();
                this.m_oScreen.GetText(row, col, length, sb);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Clears the text written since the last reset.
        /// </summary>
        public void ResetOutput()
        {
            this.OnResetOutput();
        }

        /// <summary>
        /// Locks the terminal screen.
        /// </summary>
        public void Lock()
        {
            this.m_oScreen.Lock();
        }

        private void SaveCursor()
        {
            this.m_iSavedCol = this.m_oScreen.CursorColumn;
            this.m_iSavedRow = this.m_oScreen.CursorRow;
        }

        /// <summary>
        /// Unlocks the terminal screen.
        /// </summary>
        public void Unlock()
        {
            this.m_oScreen.Unlock();
        }

        protected override void OnCharWritten(char ch)
        {
            // Keeps the cached line in step without re-reading the screen. The column must lie
            // inside the line read by RefreshLine.
            this.m_oLine[this.CursorColumn] = ch;
        }

        protected override void RefreshLine()
        {
            this.m_oLine.Length = 0;
            // Refills the cache with a whole row, so it is always Columns characters long.
            this.m_oScreen.GetText(this.CursorRow, 0, this.Columns, this.m_oLine);
        }

        /// <summary>
        /// Writes the specified character to the screen.
        /// </summary>
        /// <param name="ch">The character to write.</param>
        public override void Write(char ch)
        {
            lock (this.m_oSyncRoot)
            {
                // IsWriting is true only within the lock, while base.Write runs.
                this.m_bWriting = true;
                this.m_oOutput.Append(ch);
                base.Write(ch);
                this.m_bWriting = false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a character is being written.
        /// </summary>
        public bool IsWriting
        {
            get { return this.m_bWriting; }
        }

        /// <summary>
        /// Gets the text of the line the cursor is on.
        /// </summary>
        public string LineText
        {
            get { return this.m_oLine.ToString(); }
        }

        /// <summary>
        /// Gets the text written since the last reset.
        /// </summary>
        public string Output
        {
            get { return this.m_oOutput.ToString(); }
        }
    }

    /// <summary>
    /// Checks whether received text ends with one of a set of prompts.
    /// </summary>
    internal class PromptMatcher
    {
        private readonly SequenceFilter m_oFilter;
        private readonly string[] m_aPrompts;

        private PromptMatcher(TerminalOptions options, string[] prompts)
        {
            this.m_oFilter = new SequenceFilter(options);
            // Copies the array, so later changes by the caller do not affect matching.
            this.m_aPrompts = new string[prompts.Length];
            for (int i = 0; i < this.m_aPrompts.Length; ++i)
            {
                this.m_aPrompts[i] = prompts[i];
            }
        }

        /// <summary>
        /// Creates a matcher for the specified prompts.
        /// </summary>
        /// <returns>The matcher, or null when no prompts are given.</returns>
        public static PromptMatcher Create(TerminalOptions options, string[] prompts)
        {
            // Null or empty input gives no matcher at all, so callers must check for null.
            if (prompts == null || prompts.Length == 0)
                return null;

            return new PromptMatcher(options, prompts);
        }

        /// <summary>
        /// Determines whether the specified text ends with one of the prompts,
        /// followed only by line breaks or filtered characters.
        /// </summary>
        /// <param name="text">The text to check.</param>
        /// <returns>True if a prompt was found.</returns>
        public bool Matches(string text)
        {
            foreach (string prompt in this.m_aPrompts)
            {
                // Only the last occurrence of each prompt is tested; an earlier one followed by
                // more text cannot match.
                int index = text.LastIndexOf(prompt);
                if (index < 0)
                    continue;

                // Reset for each candidate, so filter state from the last prompt checked does not
                // carry over.
                this.m_oFilter.Reset();

                bool matched = true;
                for (int i = index + prompt.Length; i < text.Length; ++i)
                {
                    char ch = text[i];
                    // Only line breaks and characters the filter drops may follow the prompt. For
                    // "$ " plus "\r\n", this is a match.
                    if (ch != '\r' && ch != '\n' && !this.m_oFilter.IsFiltered(ch))
                    {
                        matched = false;
                        break;
                    }
                }

                if (matched)
                    return true;
            }

            return false;
        }
    }
}
