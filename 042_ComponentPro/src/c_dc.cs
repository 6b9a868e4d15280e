/*
 * Scripts an interactive shell session over a terminal channel: input is encoded and written to
 * the channel, while incoming data is polled, passed through a processor and matched against
 * ScriptEvent expressions. Read and wait calls share one path. ReadUntilCore resets the collected
 * text, WaitForCore polls and evaluates until a match, an idle timeout or a closed channel, and
 * TrimResponse cuts a trailing prompt or line ending from the result. Reading and waiting
 * operations first take the guard from c_459dd83f, which refuses to run while the background loop
 * started by c_4bcc94a3 owns processing; c_85c24616 stops that loop. The prompt, set directly or
 * found by DetectPromptCore, is compiled into one regex that both matching and trimming use.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Terminal;

internal class c_dc : c_y
{
    /// <summary>
    /// Subscribers for DataReceived. add_DataReceived and remove_DataReceived update it without a
    /// lock, and ReportData reads it.
    /// </summary>
    private EventHandler<DataReceivedEventArgs> dataReceived;
    private bool autoMatchPrompt;
    /// <summary>
    /// Set by c_85c24616 and read by the background loop without a lock, hence volatile. The loop
    /// clears it again when it exits.
    /// </summary>
    private volatile bool stopRequested;
    /// <summary>
    /// Non-null while the background loop runs. c_459dd83f refuses foreground receiving while it is
    /// set.
    /// </summary>
    private Thread processingThread;
    /// <summary>
    /// Used as the monitor for lock statements and as the source of the guard that c_459dd83f hands
    /// out.
    /// </summary>
    private readonly c_fc syncLock;
    /// <summary>
    /// Starting wait in ms for each DetectPromptCore round. It grows 15% per round and defaults to
    /// 400.
    /// </summary>
    private int promptDetectionDelay;
    private readonly c_r keyEncoder;
    /// <summary>
    /// Serializes calls into keyEncoder, which every text and key SendInput overload shares.
    /// </summary>
    private readonly object encoderLock;
    /// <summary>
    /// Filled from the processor's exit code when a poll reports the channel gone. It stays null
    /// until then.
    /// </summary>
    private int? finalExitCode;
    /// <summary>
    /// True during ReadUntilCore and DetectPromptCore, so received text is collected even when
    /// HoldReceivedData is off.
    /// </summary>
    private bool readingData;
    private bool holdReceivedData;
    private ScriptMatch lastResult;
    private c_bx options;
    private c_be activeMouseFeatures;
    private readonly c_bj processor;
    private string prompt;
    private Regex promptRegex;
    /// <summary>
    /// Text collected since the last ResetReceivedData. receivedDataCache holds its string form
    /// until the next reset.
    /// </summary>
    private StringBuilder receivedData;
    private string receivedDataCache;
    private readonly c_h channel;
    private readonly c_cy terminal;
    private int timeout;
    private bool trimReadUntilResponse;
    /// <summary>
    /// Last cell reported while adaptability has the c_bf.b bit. A value of -1 means none, so the
    /// first report is never dropped as a repeat.
    /// </summary>
    private int lastMouseRow = -1;
    private int lastMouseColumn = -1;
    /// <summary>
    /// Reused for each mouse report: three fixed lead bytes, then a button byte, a column byte and
    /// a row byte.
    /// </summary>
    private readonly byte[] mouseReport = new byte[6];

    /// <summary>
    /// Passes the same control as both the channel owner and the second owner.
    /// </summary>
    internal c_dc(c_co terminalControl, c_cy terminal, c_ch emulation) : this(terminalControl, terminalControl, terminal, emulation)
    {
    }

    /// <summary>
    /// Builds the processor around both owners and this instance, then sets defaults: a 400 ms
    /// prompt-detection delay, trimming and data holding on, and a 60000 ms timeout.
    /// </summary>
    private c_dc(c_h owner, c_i owner2, c_cy terminal, c_ch emulation)
    {
        this.processor = new c_bj(owner, owner2, emulation, this);
        this.keyEncoder = new c_ct();
        this.encoderLock = new object();
        this.channel = owner;
        this.terminal = terminal;

        this.set_CproInt321(400);
        this.set_TrimReadUntilResponse(true);
        this.set_HoldReceivedData(true);
        this.set_Timeout(60000);
        this.readingData = false;
        this.receivedData = new StringBuilder();
        this.syncLock = new c_fc();
    }

    /// <summary>
    /// Callback that WaitForCore gives the processor. Each processed chunk is appended only while
    /// holding or reading is active; otherwise it is dropped.
    /// </summary>
    private void AppendReceivedData(StringBuilder data)
    {
        if (this.get_HoldReceivedData() || this.readingData)
        {
            string text2 = data.ToString();
            this.receivedData.Append(text2);
        }
    }

    /// <summary>
    /// Evaluates the event once against the processor's current console state, without polling the
    /// channel. With AutoMatchPrompt on, a prompt also satisfies it.
    /// </summary>
    public ScriptMatch c_eb41abc4(ScriptEvent scriptEvent)
    {
        if (scriptEvent == null)
        {
            throw new ArgumentNullException("scriptEvent", "Value cannot be null.");
        }
        this.TraceMethod("CheckFor", scriptEvent);
        scriptEvent = this.AddPromptEvent(scriptEvent);
        c_bp scriptEvaluator = new c_bp(scriptEvent, this.promptRegex, this.processor.get_Console());
        scriptEvaluator.c_6e763395();
        return scriptEvaluator.get_Match();
    }

    /// <summary>
    /// The events are joined with ScriptEvent.Or and checked as a single event.
    /// </summary>
    public ScriptMatch c_eb41abc4(params ScriptEvent[] events)
    {
        return this.c_eb41abc4(ScriptEvent.Or(events));
    }

    /// <summary>
    /// Precondition check used before writes. It throws ObjectDisposedException for a disposed
    /// terminal and TerminalException when the channel is unbound or disconnected.
    /// </summary>
    internal void c_560c3b52()
    {
        if (this.terminal.IsDisposed)
        {
            throw new ObjectDisposedException("Scripting", "The underlying terminal object was already disposed.");
        }
        if (!this.channel.get_IsBound())
        {
            throw new TerminalException(TerminalExceptionStatus.OperationFailed, "Cannot send data because the terminal is not bound to a channel or the channel has been closed.");
        }
        if (!this.channel.get_IsConnected())
        {
            throw new TerminalException(TerminalExceptionStatus.OperationFailed, "Cannot send data because the underlying channel is not connected.");
        }
    }

    /// <summary>
    /// Clears the collected text and its cached string, calls c_530910c0 on the console and clears
    /// LastResult, so the next read starts from nothing.
    /// </summary>
    private void ResetReceivedData()
    {
        this.receivedDataCache = null;
        this.receivedData.Length = 0;
        this.processor.get_Console().c_530910c0();
        this.set_LastResult(null);
    }

    /// <summary>
    /// The connection is checked once without the guard, then again under it, since it can drop
    /// between the checks. This takes syncLock.c_b38af0e8 directly, so it skips c_459dd83f's
    /// background-loop check.
    /// </summary>
    public void c_cfa1c227()
    {
        if (!this.processor.get_IsConnected())
        {
            return;
        }
        using (this.syncLock.c_b38af0e8())
        {
            if (this.processor.get_IsConnected())
            {
                this.ResetReceivedData();
                this.processor.c_cfa1c227();
                this.terminal.c_6b223274();
            }
        }
    }

    /// <summary>
    /// Finds the prompt by pressing Enter and waiting until two rows ending at the cursor show the
    /// same non-empty text, which is then stored as Prompt.
    /// </summary>
    private void DetectPromptCore()
    {
        this.TraceMethod("DetectPrompt", null);

        IDisposable finalizerDisposer = this.c_459dd83f(true);
        try
        {
            TerminalScreen screen = this.get_Terminal().Screen;
            // At least two rows are needed because the comparison reads the row above the cursor.
            if (screen.Rows < 2)
            {
                throw new TerminalException("Terminal is too small to automatically detect prompt.");
            }
            try
            {
                // Collection is forced on so that receivedData.Length shows whether the last wait
                // saw any output.
                this.readingData = true;
                int num = this.get_CproInt321();
                ScriptEvent event2 = ScriptEvent.Delay(num);
                int num2 = 0;
                string text1 = "";
                bool flag = false;
                int cursorTop = screen.CursorTop;
                this.Trace(TraceEventType.Information, "DetectPrompt: starting detection loop.", new object[] { });
                // Runs at most 21 rounds (num2 from 0 to 20), each waiting a growing delay.
                while (num2 <= 20)
                {
                    // Rows are compared only after the cursor has left column 0 and row 0. The
                    // cursor must also have changed rows since the last Enter, or sit on the
                    // bottom row, where scrolling keeps the row number fixed.
                    if (screen.CursorLeft > 0 && screen.CursorTop > 0 && (cursorTop != screen.CursorTop || cursorTop == (screen.Rows - 1)))
                    {
                        string[] textLines;
                        if (screen.CursorTop == 1)
                        {
                            // On row 1 only the row above and the cursor row exist. Both are
                            // requested from column 0, limited by the cursor column.
                            textLines = screen.GetRegionText(0, screen.CursorTop - 1, screen.CursorLeft, 2);
                        }
                        else
                        {
                            textLines = screen.GetRegionText(0, screen.CursorTop - 2, screen.CursorLeft, 3);
                            // With three rows read, a blank middle row is skipped and the outer
                            // rows are compared. Otherwise the two rows nearest the cursor are
                            // compared.
                            if (textLines[1].Trim().Length == 0)
                            {
                                textLines = new string[] { textLines[0], textLines[2] };
                            }
                            else
                            {
                                textLines = new string[] { textLines[1], textLines[2] };
                            }
                        }

                        // For example, rows "$ " and "$ " match and become the prompt text. An
                        // empty first row never counts as a match.
                        if (textLines[0].Length > 0 && String.CompareOrdinal(textLines[0], textLines[1]) == 0)
                        {
                            this.Trace(TraceEventType.Information, "DetectPrompt: found a prompt.", new object[] { });
                            text1 = textLines[0];
                            break;
                        }
                    }
                    // Enter is sent on the first pass, and later only if the last wait brought
                    // data, so a silent host gets no further Enters. cursorTop is saved so that
                    // row movement can be detected next round.
                    if (screen.CursorLeft > 0 && (this.receivedData.Length > 0 || !flag))
                    {
                        this.Trace(TraceEventType.Information, "DetectPrompt: another line is needed. Sending ENTER.", new object[] { });
                        cursorTop = screen.CursorTop;
                        this.c_31c59141(FunctionKey.Enter);
                        flag = true;
                    }
                    this.Trace(TraceEventType.Information, "DetectPrompt: reading data for prompt detection.", new object[] { });
                    this.WaitForCore(event2);
                    num2++;
                    // The delay grows 15% per round, truncated to an int: 400, 460, 529, 608 ms.
                    num = (int) (num * 1.15);
                    event2 = ScriptEvent.Delay(num);
                }
                // Reached with num2 at 21 only when no prompt was found, since the break leaves
                // num2 at 20 or less.
                if (num2 > 20)
                {
                    throw new TerminalException(TerminalExceptionStatus.OperationFailed, "Unable to detect prompt.");
                }
                // The detected text goes through c_bq.c_b0620b57 and then set_Prompt, which
                // compiles the regex.
                this.set_Prompt(c_bq.c_b0620b57(text1));
                this.Trace(TraceEventType.Information, "DetectPrompt: Prompt resolved as {0}.", new object[] { this.get_Prompt() });
            }
            finally
            {
                // Restored even on failure, so later polls collect text only when HoldReceivedData
                // is on.
                this.readingData = false;
            }
        }
        finally
        {
            if (finalizerDisposer != null)
            {
                finalizerDisposer.Dispose();
            }
        }
    }

    public void c_abe35f36()
    {
        this.DetectPromptCore();
    }

    /// <summary>
    /// When AutoMatchPrompt is on, the event is wrapped in an Or with ScriptEvent.Prompt, so a
    /// matching prompt also ends a wait.
    /// </summary>
    private ScriptEvent AddPromptEvent(ScriptEvent scriptEvent)
    {
        if (this.get_AutoMatchPrompt())
        {
            return ScriptEvent.Or(scriptEvent, ScriptEvent.Prompt);
        }
        return scriptEvent;
    }

    /// <summary>
    /// In the c_bf.c mode a feature is reported whenever its bit is in features. Otherwise it is
    /// reported only while that bit is not already in activeMouseFeatures, so each feature reports
    /// once until the c_bf.b branch clears it.
    /// </summary>
    private bool ShouldReportFeature(c_bf adaptability, c_be features, c_be check)
    {
        if (adaptability == c_bf.c)
        {
            return ((features & check) > 0);
        }
        return (((features & check) > 0) && ((this.activeMouseFeatures & check) == 0));
    }

    /// <summary>
    /// Checks the send preconditions, then calls c_8db45fd6 on the channel.
    /// </summary>
    public void c_303ccd2a()
    {
        this.c_560c3b52();
        this.channel.c_8db45fd6();
    }

    /// <summary>
    /// Guard for receiving work. Under syncLock it checks disposal, optionally the connection, and
    /// that no background loop owns processing, then returns the disposable from
    /// syncLock.c_b38af0e8 for callers to hold in a using block. Calls nest: ReadLineCore,
    /// ReadUntilCore and WaitForCore each take one on the same thread.
    /// </summary>
    internal IDisposable c_459dd83f(bool checkConnection = true)
    {
        lock (this.syncLock)
        {
            if (this.terminal.IsDisposed)
            {
                throw new ObjectDisposedException("Scripting", "The underlying terminal object was already disposed.");
            }
            if (checkConnection && !this.processor.get_IsConnected())
            {
                throw new TerminalException(TerminalExceptionStatus.OperationFailed, "The underlying channel is not connected.");
            }
            // The background thread takes its own guard before it publishes itself here, so this
            // check does not reject it.
            if (this.processingThread != null)
            {
                throw new TerminalException(TerminalExceptionStatus.OperationFailed, "Cannot receive and process data while in 'automatic' processing mode. Use TerminalControl.SetDataProcessingMode method to disable automatic processing first.");
            }
            return this.syncLock.c_b38af0e8();
        }
    }

    private void Trace(TraceEventType eventType, string text, params object[] args)
    {
    }

    private void TraceMethod(string method, ScriptEvent scriptEvent)
    {
    }

    /// <summary>
    /// Processes one batch using the Timeout property as the wait limit, without copying text to a
    /// buffer.
    /// </summary>
    public ShellProcessingResult c_2fb37a89()
    {
        return this.c_1b080eac(this.get_Timeout(), null);
    }

    public ShellProcessingResult c_2fb37a89(int timeout)
    {
        return this.c_1b080eac(timeout, null);
    }

    /// <summary>
    /// One poll-and-process step, shared by the public methods and the background loop. It resets
    /// the collected text first.
    /// </summary>
    private ShellProcessingResult ProcessDataCore(int timeout, StringBuilder data)
    {
        this.ResetReceivedData();
        if (this.terminal.IsDisposed)
        {
            return ShellProcessingResult.Disconnected;
        }
        // A negative poll result means the channel is gone; zero means nothing arrived within
        // timeout.
        int num = this.PollData(timeout);
        if (num < 0)
        {
            return ShellProcessingResult.Disconnected;
        }
        if (num == 0)
        {
            return ShellProcessingResult.NoDataAvailable;
        }
        // Each chunk is converted to a string only when someone needs it, then appended to
        // receivedData, the caller's buffer, or both.
        this.processor.c_2fb37a89(null, (d) => {
            if (this.get_HoldReceivedData() || this.readingData || (data != null))
            {
                string text = d.ToString();
                if (this.get_HoldReceivedData() || this.readingData)
                {
                    this.receivedData.Append(text);
                }
                if (data != null)
                {
                    data.Append(text);
                }
            }
        });
        return ShellProcessingResult.DataReceived;
    }

    /// <summary>
    /// Uses the guard without its connection check, so a closed channel is reported as Disconnected
    /// through the result.
    /// </summary>
    internal ShellProcessingResult c_1b080eac(int timeout, StringBuilder bufferData)
    {
        ShellProcessingResult local_0;
        using (this.c_459dd83f(false))
        {
            local_0 = this.ProcessDataCore(timeout, bufferData);
        }
        return local_0;
    }

    public char c_a7c6a539()
    {
        return this.ReadCharCore();
    }

    /// <summary>
    /// Reads until ScriptEvent.get_Char() matches and returns the first character of the collected
    /// text.
    /// </summary>
    private char ReadCharCore()
    {
        char local_0;
        using (this.c_459dd83f(false))
        {
            local_0 = this.c_cbced1ef(ScriptEvent.get_Char())[0];
        }
        return local_0;
    }

    public string c_2b0aa7e1()
    {
        return this.ReadLineCore();
    }

    private string ReadLineCore()
    {
        string local_0;
        using (this.c_459dd83f(false))
        {
            local_0 = this.ReadUntilCore(ScriptEvent.Line);
        }
        return local_0;
    }

    public string c_cbced1ef(ScriptEvent scriptEvent)
    {
        if (scriptEvent == null)
        {
            throw new ArgumentNullException("scriptEvent", "Value cannot be null.");
        }
        return this.ReadUntilCore(scriptEvent);
    }

    public string c_cbced1ef(params ScriptEvent[] events)
    {
        return this.c_cbced1ef(ScriptEvent.Or(events));
    }

    /// <summary>
    /// A compiled prompt regex is required because both the evaluator and TrimResponse use it.
    /// </summary>
    public string c_a89acaa5()
    {
        if (this.promptRegex == null)
        {
            throw new TerminalException(TerminalExceptionStatus.OperationFailed, "Cannot perform operation, please specify the Prompt property first.");
        }
        return this.ReadUntilPromptCore();
    }

    private string ReadUntilPromptCore()
    {
        string local_0;
        using (this.c_459dd83f(false))
        {
            local_0 = this.ReadUntilCore(ScriptEvent.Prompt);
        }
        return local_0;
    }

    /// <summary>
    /// readingData forces collection and the buffer is reset. The match is kept in LastResult, and
    /// the text is trimmed for the event as passed in, not for the prompt-extended event that
    /// WaitForCore builds.
    /// </summary>
    private string ReadUntilCore(ScriptEvent scriptEvent)
    {
        this.TraceMethod("ReadUntil", scriptEvent);
        string textAdjusted;
        using (this.c_459dd83f(false))
        {
            try
            {
                this.readingData = true;
                this.ResetReceivedData();
                this.set_LastResult(this.WaitForCore(scriptEvent));
                string text2 = this.get_ReceivedDataInternal();
                if (this.get_TrimReadUntilResponse())
                {
                    text2 = this.TrimResponse(text2, scriptEvent);
                }
                textAdjusted = text2;
            }
            finally
            {
                this.readingData = false;
            }
        }
        return textAdjusted;
    }

    /// <summary>
    /// Raises DataReceived with the text from both directions. Nothing is raised when there are no
    /// subscribers, which ReportData also exposes.
    /// </summary>
    void c_y.c_3590764f(StringBuilder fromTerminal, StringBuilder toTerminal)
    {
        if (this.dataReceived != null)
        {
            this.dataReceived(this, new DataReceivedEventArgs(fromTerminal.ToString(), toTerminal.ToString()));
        }
    }

    public void c_31c59141(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException("text");
        }
        this.SendInput(text);
    }

    public void c_31c59141(ConsoleKeyInfo key)
    {
        this.SendInput(key);
    }

    public void c_31c59141(FunctionKey key)
    {
        this.c_31c59141(key, (ConsoleModifiers) 0);
    }

    public void c_31c59141(FunctionKey key, ConsoleModifiers modifiers)
    {
        this.SendInput(new ConsoleKeyInfo('\uffff', (ConsoleKey) key, (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift, (modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt, (modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control));
    }

    public void c_31c59141(ConsoleKey key, ConsoleModifiers modifiers)
    {
        this.SendInput(new ConsoleKeyInfo('\uffff', key, (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift, (modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt, (modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control));
    }

    /// <summary>
    /// Checks the send preconditions and forwards the milliseconds to the channel's c_cfba6c0.
    /// </summary>
    public void c_cfba6c0(int millisecondsTimeout)
    {
        this.c_560c3b52();
        this.channel.c_cfba6c0(millisecondsTimeout);
    }

    /// <summary>
    /// Rejects control characters below space other than ESC, CR and LF, and rejects 0x7F through
    /// 0x9F. "ls\t" fails on the tab, while "ls\r" passes.
    /// </summary>
    public void c_5607335e(string command)
    {
        char[] chArray = command.ToCharArray();
        for (int i = 0; i < chArray.Length; i++)
        {
            if (((chArray[i] != '\x001b') && (chArray[i] != '\r')) && (chArray[i] != '\n'))
            {
                if ((chArray[i] < ' ') || (('\x007f' <= chArray[i]) && (chArray[i] <= '\x009f')))
                {
                    throw new TerminalException(TerminalExceptionStatus.UnknownError, "The command contains some invalid characters. Please try to use SendData method instead.");
                }
            }
        }
        this.SendCommandCore(command);
    }

    /// <summary>
    /// Appends the value from options.c_108072b0() to the command, sends it and blocks in
    /// WaitForCore until ScriptEvent.Line matches. options must first be set through c_b2580049.
    /// </summary>
    private void SendCommandCore(string command)
    {
        this.Trace(TraceEventType.Verbose, "SendCommand({0})", new object[] { command });
        using (this.c_459dd83f(true))
        {
            this.SendInput(command + this.options.c_108072b0());
            this.WaitForCore(ScriptEvent.Line);
        }
    }

    /// <summary>
    /// When options.p is set, the text is also written to the local screen before it goes to the
    /// channel. Preconditions are checked before each write.
    /// </summary>
    private void WriteText(string text)
    {
        if (this.options.p)
        {
            this.c_560c3b52();
            this.terminal.Screen.Write(text);
        }
        this.c_560c3b52();
        this.channel.c_31c59141(text);
    }

    /// <summary>
    /// The range is validated before sending: offset 8 with count 3 on a 10-byte array fails,
    /// because 11 exceeds the length.
    /// </summary>
    public void c_c769f6a5(byte[] data, int offset, int count)
    {
        if (data == null)
        {
            throw new ArgumentNullException("data");
        }
        if (offset < 0)
        {
            throw new ArgumentOutOfRangeException("offset");
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException("count");
        }
        if ((offset + count) > data.Length)
        {
            throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
        }
        this.c_560c3b52();
        this.SendInput(data, offset, count);
    }

    /// <summary>
    /// Acts only when receivedFeatures has c_be.e and detectColumnRow is neither zero nor c_bg.b.
    /// When adaptability has the c_bf.b bit, events without a column or row flag are dropped, as
    /// are repeats of the last reported cell.
    /// </summary>
    internal void c_6bc3f083(int column, int row, c_bg detectColumnRow, c_be receivedFeatures, c_bf adaptability, bool is434, bool sendCalc, bool is47)
    {
        if (((receivedFeatures & c_be.e) != 0) && ((detectColumnRow != 0) && (detectColumnRow != c_bg.b)))
        {
            if ((adaptability & c_bf.b) > 0)
            {
                if ((detectColumnRow & (c_bg.column | c_bg.row)) == 0)
                {
                    return;
                }
                if ((this.lastMouseColumn == column) && (this.lastMouseRow == row))
                {
                    return;
                }
                this.lastMouseColumn = column;
                this.lastMouseRow = row;
            }
            // Coordinates are offset by 0x21 and capped at 0xff so each fits one byte: column 10
            // becomes 43, and column 300 becomes 255.
            column = Math.Min(0xff, 0x21 + column);
            row = Math.Min(0xff, 0x21 + row);
            this.mouseReport[0] = 0x1b;
            this.mouseReport[1] = 0x5b;
            this.mouseReport[2] = 0x4d;
            this.mouseReport[4] = (byte) column;
            this.mouseReport[5] = (byte) row;
            // The button byte starts at 0x20. The three flags add 4, 8 and 0x10, and the c_bf.c
            // mode adds another 0x20; is434 alone in another mode gives 0x24.
            int num = 0x20;
            if (is434)
            {
                num |= 4;
            }
            if (sendCalc)
            {
                num |= 8;
            }
            if (is47)
            {
                num |= 0x10;
            }
            if (adaptability == c_bf.c)
            {
                num += 0x20;
            }
            // This mode always sends low bits 3. It then removes the received features from
            // activeMouseFeatures and forgets the last cell, so the next cell is sent.
            if (adaptability == c_bf.b)
            {
                this.mouseReport[3] = (byte) (num | 3);
                this.SendMouseReport();
                this.activeMouseFeatures &= ~receivedFeatures;
                this.lastMouseRow = -1;
                this.lastMouseColumn = -1;
            }
            else
            {
                // The first reportable feature, checked in the order c_be.b, c_be.d, c_be.c, picks
                // low bits 0, 1 or 2, so at most one report is sent. The received features are
                // then marked active either way.
                if (this.ShouldReportFeature(adaptability, receivedFeatures, c_be.b))
                {
                    this.mouseReport[3] = (byte) num;
                    this.SendMouseReport();
                }
                else if (this.ShouldReportFeature(adaptability, receivedFeatures, c_be.d))
                {
                    this.mouseReport[3] = (byte) (num | 1);
                    this.SendMouseReport();
                }
                else if (this.ShouldReportFeature(adaptability, receivedFeatures, c_be.c))
                {
                    this.mouseReport[3] = (byte) (num | 2);
                    this.SendMouseReport();
                }
                this.activeMouseFeatures |= receivedFeatures;
            }
        }
    }

    private void SendMouseReport()
    {
        this.c_560c3b52();
        this.channel.c_31c59141(this.mouseReport, 0, this.mouseReport.Length);
    }

    /// <summary>
    /// Only encoding happens under encoderLock; the write follows after the lock is released.
    /// </summary>
    private void SendInput(string text)
    {
        string text2;
        lock (this.encoderLock)
        {
            text2 = this.keyEncoder.c_d1a694d0(text);
        }
        this.WriteText(text2);
    }

    private void SendInput(ConsoleKeyInfo key)
    {
        string text;
        lock (this.encoderLock)
        {
            text = this.keyEncoder.c_d1a694d0(key);
        }
        this.WriteText(text);
    }

    /// <summary>
    /// Writes straight to the channel with no encoding and no local screen write. Its one caller,
    /// c_c769f6a5, checks the preconditions first.
    /// </summary>
    private void SendInput(byte[] data, int offset, int count)
    {
        this.channel.c_31c59141(data, offset, count);
    }

    /// <summary>
    /// Pushes the same options to this instance, the key encoder and the processor.
    /// </summary>
    internal void c_b2580049(c_bx options)
    {
        this.options = options;
        this.keyEncoder.set_Options(options);
        this.processor.c_b2580049(options);
    }

    internal void c_40b43cd6(TextWriter writer)
    {
        this.processor.c_40b43cd6(writer);
    }

    internal void c_4bcc94a3()
    {
        ManualResetEvent mre = null;
        Exception ex = null;
        Thread thread;
        lock (this.syncLock)
        {
            // Does nothing when a loop is already running or a stop is still pending.
            if (this.processingThread != null)
            {
                return;
            }
            if (this.stopRequested)
            {
                return;
            }
            // Checks disposal, the connection and that no loop is running before the thread is
            // created. This guard is released before the thread can take its own, because the
            // thread first waits for syncLock.
            using (this.c_459dd83f(true))
            {
                mre = new ManualResetEvent(false);
                thread = new Thread(() => {
                    IDisposable finalizerDisposer;
                    lock (this.syncLock)
                    {
                        try
                        {
                            // The guard is taken and processingThread published in one locked
                            // step. mre is set in finally so the starter wakes even when this
                            // fails, and the failure is handed back through ex.
                            finalizerDisposer = this.c_459dd83f(false);
                            this.processingThread = Thread.CurrentThread;
                        }
                        catch (Exception x)
                        {
                            ex = x;
                            return;
                        }
                        finally
                        {
                            mre.Set();
                        }
                    }
                    try
                    {
                        // Polls in 100 ms slices, so a stop request is seen after at most one
                        // slice plus processing time. A Disconnected result also ends the loop.
                        while (!this.stopRequested)
                        {
                            ShellProcessingResult back = this.ProcessDataCore(100, null);
                            if (back == ShellProcessingResult.Disconnected)
                            {
                                break;
                            }
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                    catch (Exception terminalException)
                    {
                        // An ObjectDisposedException ends the loop silently; any other exception
                        // is passed to terminal.c_ef68247e.
                        this.terminal.c_ef68247e(terminalException);
                    }
                    finally
                    {
                        // The loop state is cleared and the guard released under syncLock, so a
                        // new start or a foreground read can follow.
                        lock (this.syncLock)
                        {
                            this.processingThread = null;
                            this.stopRequested = false;
                            finalizerDisposer.Dispose();
                        }
                    }
                });
                thread.IsBackground = true;
                thread.Name = "Background data receiving thread";
                thread.Start();
            }
        }
        try
        {
            // Waits up to 10 s for the thread to signal startup. A startup error is rethrown on
            // the caller's thread.
            if (!mre.WaitOne(10000, false))
            {
                throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to start background data processing.");
            }
        }
        finally
        {
            mre.Close();
        }
        if (ex != null)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Sets stopRequested, then joins in 10 ms slices, calling disconnectCallback each slice, and
    /// throws once more than 10000 ms (0x2710) have passed. The finally calls the callback once
    /// more, even when no loop was running.
    /// </summary>
    internal void c_85c24616(Action disconnectCallback)
    {
        try
        {
            Thread thread;
            lock (this.syncLock)
            {
                thread = this.processingThread;
                if (thread == null)
                {
                    return;
                }
                this.stopRequested = true;
            }
            int tickCount = Environment.TickCount;
            while (!thread.Join(10))
            {
                if (disconnectCallback != null)
                {
                    disconnectCallback();
                }
                if ((Environment.TickCount - tickCount) > 0x2710)
                {
                    throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to stop background data processing.");
                }
            }
        }
        finally
        {
            if (disconnectCallback != null)
            {
                disconnectCallback();
            }
        }
    }

    /// <summary>
    /// Recursively strips what the event leaves at the end of the text. c_bm.a and c_bm.b trim with
    /// both children and c_bm.c with the first child. c_bm.e removes a prompt match only when it
    /// ends exactly at the end, and c_bm.f trims trailing CR and LF. With prompt "$ ", "a.txt\r\n$
    /// " becomes "a.txt\r\n", while a prompt in the middle stays.
    /// </summary>
    private string TrimResponse(string text, ScriptEvent scriptEvent)
    {
        // ScriptEvent.Prompt itself is replaced by its first child before the switch.
        if (scriptEvent.Equals(ScriptEvent.Prompt))
        {
            scriptEvent = scriptEvent.get_First();
        }
        switch (scriptEvent.get_Id())
        {
            case c_bm.a:
            case c_bm.b:
                text = this.TrimResponse(text, scriptEvent.get_First());
                text = this.TrimResponse(text, scriptEvent.get_Second());
                break;

            case c_bm.c:
                text = this.TrimResponse(text, scriptEvent.get_First());
                break;

            case c_bm.e:
            {
                Match match = this.promptRegex.Match(text);
                if (match.Success && ((match.Index + match.Length) == text.Length))
                {
                    text = text.Substring(0, match.Index);
                }
                break;
            }
            case c_bm.f:
                text = text.TrimEnd(new char[] { '\r', '\n' });
                break;

            default:
                break;
        }
        return text;
    }

    /// <summary>
    /// Returns the match itself, without trimming and without setting LastResult.
    /// </summary>
    public ScriptMatch c_1ab31ae(ScriptEvent scriptEvent)
    {
        if (scriptEvent == null)
        {
            throw new ArgumentNullException("scriptEvent", "Value cannot be null.");
        }
        return this.WaitForCore(scriptEvent);
    }

    public ScriptMatch c_1ab31ae(params ScriptEvent[] events)
    {
        return this.c_1ab31ae(ScriptEvent.Or(events));
    }

    internal int c_e2f825e5(int timeout)
    {
        int local_0;
        using (this.c_459dd83f(false))
        {
            local_0 = this.PollData(timeout);
        }
        return local_0;
    }

    /// <summary>
    /// A negative result means the channel is gone. The exit code is saved into FinalExitCode and
    /// terminal.c_6b223274 is called before the result is returned.
    /// </summary>
    private int PollData(int timeout)
    {
        int num = this.processor.c_e2f825e5(timeout);
        if (num < 0)
        {
            this.set_FinalExitCode(this.processor.get_ExitCode());
            this.terminal.c_6b223274();
        }
        return num;
    }

    /// <summary>
    /// tickCount marks the start, num2 the time data last arrived and num3 the idle ms since then.
    /// Timeout limits idle time, not total time, because num3 returns to 0 whenever data arrives.
    /// </summary>
    private ScriptMatch WaitForCore(ScriptEvent scriptEvent)
    {
        Action<StringBuilder> act = null;
        int tickCount = Environment.TickCount;
        int num2 = Environment.TickCount;
        int num3 = 0;
        this.TraceMethod("WaitFor", scriptEvent);
        c_bp scriptEvaluator;
        using (this.c_459dd83f(false))
        {
            scriptEvent = this.AddPromptEvent(scriptEvent);
            scriptEvaluator = new c_bp(scriptEvent, this.promptRegex, this.processor.get_Console());
            scriptEvaluator.set_ProcessStartedAt(tickCount);
            this.ResetReceivedData();
            while (true)
            {
                // Each poll waits the smallest of two evaluator bounds, one from idle time (num4)
                // and one from elapsed time (num5), and the remaining idle allowance (num6). With
                // Timeout 60000 and 59000 ms idle, num6 is 1000, so the poll waits at most 1000
                // ms.
                int num4 = scriptEvaluator.c_1bc83b71(num3);
                int num5 = scriptEvaluator.c_61854da3(Environment.TickCount - tickCount);
                int num6 = Math.Max(0, this.get_Timeout() - num3);
                int num7 = Math.Min(Math.Min(num4, num5), num6);
                this.Trace(TraceEventType.Information, "WaitFor: polling data for max {0} ms.", new object[] { num7 });
                int num8 = this.PollData(num7);
                if (num8 > 0)
                {
                    num2 = Environment.TickCount;
                    num3 = 0;
                    this.Trace(TraceEventType.Information, "WaitFor: data received, reset last data received time stamp.", new object[] { });
                    this.Trace(TraceEventType.Information, "WaitFor: processing received data.", new object[] { });
                    // act is created once and reused for later chunks. The processor returns true
                    // when the evaluator has matched.
                    if (this.processor.c_2fb37a89(scriptEvaluator, act ?? (act = new Action<StringBuilder>(this.AppendReceivedData))))
                    {
                        return scriptEvaluator.get_Match();
                    }
                }
                else
                {
                    num3 = Environment.TickCount - num2;
                    this.Trace(TraceEventType.Information, "WaitFor: no data received in {0} ms.", new object[] { num7 });
                    this.Trace(TraceEventType.Information, "WaitFor: last data received {0} ms ago.", new object[] { num3 });
                    bool flag = num8 < 0;
                    // If the poll ended on one of the evaluator's bounds, the Delay and Duration
                    // events are checked with the idle time. A tie with num6 goes this way, not to
                    // timeout.
                    bool flag2 = (num7 == num4) && !flag;
                    bool flag3 = (num7 == num5) && !flag;
                    if (flag2 || flag3)
                    {
                        this.Trace(TraceEventType.Information, "WaitFor: evaluating ScriptEvent.Delay and/or ScriptEvent.Duration.", new object[] { });
                        scriptEvaluator.set_ElapsedDelay(num3);
                        if (scriptEvaluator.c_6e763395())
                        {
                            this.Trace(TraceEventType.Information, "WaitFor: ScriptEvent.Delay and/or ScriptEvent.Duration successfuly evaluated.", new object[] { });
                            return scriptEvaluator.get_Match();
                        }
                        this.Trace(TraceEventType.Information, "WaitFor: ScriptEvent.Delay and/or ScriptEvent.Duration is not enough to complete all script events. Continue wait for other data.", new object[] { });
                    }
                    else
                    {
                        // Otherwise the wait ended on the idle allowance or a closed channel. The
                        // evaluator receives the matching event id, and if it does not accept it,
                        // a ReceivingError or Timeout exception follows.
                        c_bm event2 = flag ? c_bm.f : c_bm.d;
                        this.Trace(TraceEventType.Information, "WaitFor: ScriptEvent.{0} successfuly evaluated.", new object[] { flag ? "Closed" : "Timeout" });
                        if (scriptEvaluator.c_4540932f(event2))
                        {
                            return scriptEvaluator.get_Match();
                        }
                        if (flag)
                        {
                            throw new TerminalException(TerminalExceptionStatus.ReceivingError, "Connection closed.");
                        }
                        throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
                    }
                }
            }
        }
    }

    public bool get_AutoMatchPrompt()
    {
        return this.autoMatchPrompt;
    }

    public void set_AutoMatchPrompt(bool value)
    {
        this.autoMatchPrompt = value;
    }

    /// <summary>
    /// True only when the channel is bound and connected, the same conditions c_560c3b52 checks
    /// apart from disposal.
    /// </summary>
    internal bool get_CanSend()
    {
        return (this.channel.get_IsBound() && this.channel.get_IsConnected());
    }

    internal int get_CproInt321()
    {
        return this.promptDetectionDelay;
    }

    internal void set_CproInt321(int value)
    {
        this.promptDetectionDelay = value;
    }

    public int? get_FinalExitCode()
    {
        return this.finalExitCode;
    }

    private void set_FinalExitCode(int? value)
    {
        this.finalExitCode = value;
    }

    public bool get_HoldReceivedData()
    {
        return this.holdReceivedData;
    }

    public void set_HoldReceivedData(bool value)
    {
        this.holdReceivedData = value;
    }

    public ScriptMatch get_LastResult()
    {
        return this.lastResult;
    }

    private void set_LastResult(ScriptMatch value)
    {
        this.lastResult = value;
    }

    internal c_bj get_Processor()
    {
        return this.processor;
    }

    public string get_Prompt()
    {
        return this.prompt;
    }

    /// <summary>
    /// Prompt keeps the raw value, prefix included, while only the regex changes. "mask:" goes
    /// through TerminalShell.c_9792e517, "regex:" uses the rest as a pattern, and "string:" or no
    /// prefix escapes it, so "a.b" matches only that literal text. null clears the regex.
    /// </summary>
    public void set_Prompt(string value)
    {
        this.prompt = value;
        if (value == null)
        {
            this.promptRegex = null;
        }
        else
        {
            if (value.StartsWith("mask:"))
            {
                value = value.Substring(5);
                this.promptRegex = TerminalShell.c_9792e517(value, true, false, false);
                return;
            }
            if (value.StartsWith("regex:"))
            {
                value = value.Substring(6);
            }
            else if (value.StartsWith("string:"))
            {
                value = value.Substring(7);
                value = Regex.Escape(value);
            }
            else
            {
                value = Regex.Escape(value);
            }
            this.promptRegex = new Regex(value);
        }
    }

    /// <summary>
    /// Returns null when HoldReceivedData is off, even if a read has collected text.
    /// </summary>
    public string get_ReceivedData()
    {
        if (!this.get_HoldReceivedData())
        {
            return null;
        }
        return this.get_ReceivedDataInternal();
    }

    /// <summary>
    /// The string is built once and reused until ResetReceivedData clears the cache.
    /// </summary>
    internal string get_ReceivedDataInternal()
    {
        if (this.receivedDataCache == null)
        {
            this.receivedDataCache = this.receivedData.ToString();
        }
        return this.receivedDataCache;
    }

    bool c_y.ReportData
    {
        get
        {
            return (this.dataReceived != null);
        }
    }

    public ITerminal get_Terminal()
    {
        return this.terminal;
    }

    public int get_Timeout()
    {
        return this.timeout;
    }

    public void set_Timeout(int value)
    {
        this.timeout = value;
    }

    public bool get_TrimReadUntilResponse()
    {
        return this.trimReadUntilResponse;
    }

    public void set_TrimReadUntilResponse(bool value)
    {
        this.trimReadUntilResponse = value;
    }

    /// <summary>
    /// Combines the receiver with the current delegate and publishes the result with
    /// CompareExchange. It retries if another thread changed the field in between.
    /// </summary>
    internal void add_DataReceived(EventHandler<DataReceivedEventArgs> receiver)
    {
        EventHandler<DataReceivedEventArgs> handler2;
        EventHandler<DataReceivedEventArgs> current = this.dataReceived;
        do
        {
            handler2 = current;
            EventHandler<DataReceivedEventArgs> value = (EventHandler<DataReceivedEventArgs>) Delegate.Combine(handler2, receiver);
            current = Interlocked.CompareExchange<EventHandler<DataReceivedEventArgs>>(ref this.dataReceived, value, handler2);
        }
        while (current != handler2);
    }

    /// <summary>
    /// Same compare-and-retry loop as add_DataReceived, removing the receiver instead of adding it.
    /// </summary>
    internal void remove_DataReceived(EventHandler<DataReceivedEventArgs> receiver)
    {
        EventHandler<DataReceivedEventArgs> handler2;
        EventHandler<DataReceivedEventArgs> current = this.dataReceived;
        do
        {
            handler2 = current;
            EventHandler<DataReceivedEventArgs> value = (EventHandler<DataReceivedEventArgs>) Delegate.Remove(handler2, receiver);
            current = Interlocked.CompareExchange<EventHandler<DataReceivedEventArgs>>(ref this.dataReceived, value, handler2);
        }
        while (current != handler2);
    }
}
