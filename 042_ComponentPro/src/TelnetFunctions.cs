/*
 * Runs a telnet terminal session: it sends text, keys, commands and mouse reports to the host, and
 * reads host output either on demand or from a background thread. On-demand reads go through
 * WaitForCore, which polls the data channel through AvailableCore and feeds each chunk to a
 * TelnetDataProcessor until the ScriptEvent is satisfied, collecting the stripped text in
 * m_ReceivedData for ReadUntil, ReadLine and ReceivedData. Manual reads and the background thread
 * share m_Locker, and LockRead refuses manual reads while that thread is registered. SetEmulation
 * must be called before text is sent, because local echo and command newlines come from the
 * current emulation.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Terminal;

/// <summary>
/// Implements IVTChannel and passes itself to the VTDataChannel it constructs, so that channel gets
/// this instance as its IVTChannel.
/// </summary>
internal class TelnetFunctions : IVTChannel
{
    /// <summary>
    /// Upper bound for the retry counter in DetectPromptInternal. The loop runs while the counter
    /// is at most this value, so up to 21 waits happen before detection fails.
    /// </summary>
    private const int MaxPromptDetectionAttempts = 20;

    // Private Members
    private bool m_IncludePrompt;
    /// <summary>
    /// Stays null until AvailableCore sees the connection close, then holds the data channel's
    /// BytesReceived count at that moment.
    /// </summary>
    private int? m_BytesProcessed;
    /// <summary>
    /// When false, stripped text is stored only while m_CollectData is set, and ReceivedData
    /// returns null.
    /// </summary>
    private bool m_KeepReceivedData;
    private ScriptMatch m_Match;
    private int m_ProcessingTimeout;
    private bool m_StripTerminator;
    /// <summary>
    /// Handler list behind the DataReceived event, changed only through the lock-free add and
    /// remove accessors.
    /// </summary>
    private EventHandler<DataReceivedEventArgs> m_DataReceived;
    /// <summary>
    /// Volatile because TerminateDataReceivingThread sets it on one thread while the background
    /// loop reads it on another without holding a lock.
    /// </summary>
    private volatile bool m_StopDataReceivingThread;
    /// <summary>
    /// Non-null exactly while the background receiving thread holds the processing lock. LockRead
    /// refuses manual reads while it is set.
    /// </summary>
    private Thread m_DataReceivingThread;
    private readonly InputEncoder m_InputEncoder;
    /// <summary>
    /// Serializes calls into the shared m_InputEncoder when several threads send at once.
    /// </summary>
    private readonly object m_TaskLocker;
    /// <summary>
    /// Forces received text into m_ReceivedData even when KeepReceivedData is false. It is set only
    /// for the length of ReadUntilCore and DetectPromptInternal, and each resets it in a finally
    /// block.
    /// </summary>
    private bool m_CollectData;
    /// <summary>
    /// Processing lock held during every read. It is also used as a monitor, so the checks in
    /// LockRead and the thread bookkeeping happen atomically with acquiring it.
    /// </summary>
    private readonly ProcessingLock m_Locker;
    private TerminalEmulation m_TerminalEmulation;
    /// <summary>
    /// Buttons reported as pressed to the host and not yet released. It keeps repeated Down events
    /// from resending a press.
    /// </summary>
    private TerminalMouseButtons m_PressedButtons;
    private readonly VTDataChannel m_DataChannel;
    private string m_PromptSource;
    /// <summary>
    /// Compiled form of Prompt. It is null when no prompt is set, and ReadUntilPrompt then throws.
    /// </summary>
    private Regex m_PromptRegex;

    // Stripped data received during the current read operation
    private StringBuilder m_ReceivedData;

    // Cached text of m_ReceivedData
    private string m_Received;

    private readonly IVTConnection m_Connection;
    private readonly TerminalController m_Terminal;

    /// <summary>
    /// A value of -1 means no position is recorded, so the next move event is always reported.
    /// </summary>
    private int m_LastMouseColumn = -1;
    private int m_LastMouseRow = -1;
    /// <summary>
    /// Reusable six-byte mouse report: three header bytes, then button code, column and row.
    /// </summary>
    private readonly byte[] m_MouseSequence = new byte[6];

    /// <summary>
    /// Passes the same NetworkVTChannel as both the connection and the network stream.
    /// </summary>
    internal TelnetFunctions(NetworkVTChannel vtChannel, TerminalController terminal, TerminalSettings settings)
        : this(vtChannel, vtChannel, terminal, settings)
    {
    }

    private TelnetFunctions(IVTConnection connection, INetStream vtNetStream, TerminalController terminal,
        TerminalSettings settings)
    {
        // The data channel receives this instance as its IVTChannel.
        m_DataChannel = new VTDataChannel(connection, vtNetStream, settings, this);
        m_InputEncoder = new TelnetInputEncoder();
        m_TaskLocker = new object();

        m_Connection = connection;
        m_Terminal = terminal;

        // Defaults: read results lose their terminator, received text is kept, and WaitForCore
        // gives up after 60000 ms with no data.
        StripTerminator = true;
        KeepReceivedData = true;
        ProcessingTimeout = 60000;
        m_CollectData = false;
        m_ReceivedData = new StringBuilder();
        m_Locker = new ProcessingLock();
    }

    #region -- Public methods -----------------------------------------

    /// <summary>
    /// Evaluates the event once against the processor's current state over the transmission filter.
    /// It never polls the connection, so it does not wait for more data. When IncludePrompt is set,
    /// a prompt also satisfies the event.
    /// </summary>
    public ScriptMatch CheckFor(ScriptEvent scriptEvent)
    {
        if (scriptEvent == null)
            throw new ArgumentNullException("scriptEvent", "Value cannot be null.");

        TraceScriptEvent("CheckFor", scriptEvent);

        scriptEvent = UpdateScriptEvent(scriptEvent);

        var processor = new TelnetDataProcessor(scriptEvent, m_PromptRegex, m_DataChannel.TransmissionFilter);

        processor.CheckEvent();

        return processor.Result;
    }

    public ScriptMatch CheckFor(params ScriptEvent[] scriptEvents)
    {
        // Several events are combined with ScriptEvent.Or, so any one of them satisfying the check
        // is enough.
        return CheckFor(ScriptEvent.Or(scriptEvents));
    }

    /// <summary>
    /// Checks Bound before Connected, so an unbound terminal reports the binding message even if it
    /// is also disconnected.
    /// </summary>
    internal void CheckIfConnected()
    {
        if (!m_Connection.Bound)
            throw new TerminalException(TerminalExceptionStatus.OperationFailed,
                "Cannot send data because the terminal is not bound to a channel.");

        if (!m_Connection.Connected)
            throw new TerminalException(TerminalExceptionStatus.OperationFailed,
                "Cannot send data because the underlying channel is not connected.");
    }

    // Resets m_ReceivedData and the cached text and detaches Match, so that
    // users will not get mixed data between two consecutive reads.
    private void RestartReceivedData()
    {
        // Clearing the cached string as well as the builder matters: RegularData would otherwise
        // keep returning the text of the previous read.
        m_Received = null;
        m_ReceivedData.Length = 0;
        m_DataChannel.TransmissionFilter.Reset();
        Match = null;
    }

    public void Disconnect()
    {
        // This unlocked check is a fast path. The state is checked again under the lock, because
        // another thread may disconnect in between.
        if (!m_DataChannel.Connected)
            return;

        using (m_Locker.Acquire())
        {
            if (m_DataChannel.Connected)
            {
                // Buffered text is cleared before the channel closes, so no stale data survives
                // into a later connection.
                RestartReceivedData();

                m_DataChannel.Disconnect();

                m_Terminal.NotifyDisconnected();
            }
        }
    }

    private void TraceData(TraceEventType eventType, string message, params object[] data)
    {
    }

    private void TraceScriptEvent(string method, ScriptEvent scriptEvent)
    {
    }

    /// <summary>
    /// Finds the prompt by sending ENTER until two consecutive non-empty screen lines, up to the
    /// cursor column, read the same. That repeated text becomes Prompt. Waits grow by 15% each
    /// round: 400, 460, 529, 608 ms and so on, truncated to whole milliseconds.
    /// </summary>
    private void DetectPromptInternal()
    {
        TraceScriptEvent("DetectPrompt", null);

        using (LockRead(true))
        {
            TerminalScreen screen = Terminal.Screen;

            // The comparison needs at least the cursor row and the row above it.
            if (screen.Rows < 2)
                throw new TerminalException("Terminal is too small to automatically detect prompt.");

            try
            {
                // Collection is forced so that m_ReceivedData shows whether the host answered
                // during the last wait.
                m_CollectData = true;

                int delayCurrent = 400;
                ScriptEvent delayEx = ScriptEvent.Delay(400);
                int retryCount = 0;
                string prompt = "";
                bool enterSent = false;

                int cursorTopPrev = screen.CursorTop;

                TraceData(TraceEventType.Transfer, "DetectPrompt: starting detection loop.", null);

                while (retryCount <= MaxPromptDetectionAttempts)
                {
                    // A line can be compared only when the cursor sits after some text and there
                    // is a row above it.
                    if (screen.CursorLeft > 0 && screen.CursorTop > 0)
                    {
                        string[] lines;

                        // Lines are compared only after the cursor moved to another row since the
                        // last ENTER, or when it sits on the last row, where scrolling keeps the
                        // row number unchanged.
                        if (cursorTopPrev != screen.CursorTop || cursorTopPrev == screen.Rows - 1)
                        {
                            if (screen.CursorTop == 1)
                            {
                                // With the cursor on row 1, only rows 0 and 1 exist to compare.
                                lines = screen.GetRegionText(0, screen.CursorTop - 1, screen.CursorLeft, 2);
                            }
                            else
                            {
                                // Reads three lines ending at the cursor row. A blank middle line
                                // is skipped, so the prompt is compared across an empty line the
                                // host may print. Otherwise the middle line and the cursor line
                                // are used.
                                lines = screen.GetRegionText(0, screen.CursorTop - 2, screen.CursorLeft, 3);

                                if (lines[1].Trim().Length == 0)
                                {
                                    lines = new string[] { lines[0], lines[2] };
                                }
                                else
                                {
                                    lines = new string[] { lines[1], lines[2] };
                                }
                            }

                            // Ordinal equality of a non-empty earlier line and the current line
                            // means the same text was printed after each ENTER, and that text is
                            // taken as the prompt.
                            if (lines[0].Length > 0 && string.CompareOrdinal(lines[0], lines[1]) == 0)
                            {
                                // The are two identical lines, one is the prompt

                                TraceData(TraceEventType.Transfer, "DetectPrompt: found a prompt.", null);

                                prompt = lines[0];
                                break;
                            }
                        }
                    }

                    if (screen.CursorLeft > 0)
                    {
                        // ENTER is sent again only if the host sent data during the last wait, or
                        // if none has been sent yet. Otherwise the loop only waits again, using
                        // the longer delay.
                        if (m_ReceivedData.Length > 0 || !enterSent)
                        {
                            TraceData(TraceEventType.Transfer, "DetectPrompt: another line is needed. Sending ENTER.", null);

                            // The cursor row is saved before sending, so the next round can tell
                            // whether the reply moved the cursor.
                            cursorTopPrev = screen.CursorTop;
                            Send(FunctionKey.Enter);

                            enterSent = true;
                        }
                    }

                    TraceData(TraceEventType.Transfer, "DetectPrompt: reading data for prompt detection.", null);

                    // WaitForCore clears m_ReceivedData first, so its length afterwards counts
                    // only text from this wait.
                    WaitForCore(delayEx);

                    retryCount++;

                    // Example: 400 × 1.15 = 460, then 529, then 608.35, which truncates to 608.
                    delayCurrent = (int)(delayCurrent * 1.15);
                    delayEx = ScriptEvent.Delay(delayCurrent);
                }

                // The counter exceeds the limit only when no break happened, so reaching this
                // throw means every attempt failed.
                if (retryCount > MaxPromptDetectionAttempts)
                    throw new TerminalException(TerminalExceptionStatus.OperationFailed, "Unable to detect prompt.");

                // The detected text is converted through PromptUtilities.FromText before the
                // Prompt setter builds the regex.
                Prompt = PromptUtilities.FromText(prompt);

                TraceData(TraceEventType.Transfer, "DetectPrompt: Prompt resolved as {0}.", Prompt);
            }

            finally
            {
                m_CollectData = false;
            }
        }
    }

    public void DetectPrompt()
    {
        DetectPromptInternal();
    }

    /// <summary>
    /// Adds the prompt as an alternative end condition. CheckFor and WaitForCore call this method,
    /// but RemoveTerminator still receives the caller's original event.
    /// </summary>
    private ScriptEvent UpdateScriptEvent(ScriptEvent scriptEvent)
    {
        if (IncludePrompt)
            return ScriptEvent.Or(scriptEvent, ScriptEvent.Prompt);
        else
            return scriptEvent;
    }

    /// <summary>
    /// Wheel events are reported on every call, because a wheel step has no release. Other buttons
    /// are reported only if they are not already in m_PressedButtons.
    /// </summary>
    private bool ShouldReportButton(TerminalMouseEventType eventType, TerminalMouseButtons buttons,
        TerminalMouseButtons button)
    {
        if (eventType == TerminalMouseEventType.Wheel)
            return (buttons & button) != 0;

        // Only buttons that are not already pressed are reported
        return (buttons & button) != 0 && (m_PressedButtons & button) == 0;
    }

    public void Reconnect()
    {
        CheckIfConnected();

        m_Connection.Reconnect();
    }

    /// <summary>
    /// The monitor makes the connection check, the thread check and Acquire one atomic step. Read
    /// paths take it several times on one thread, for example ReadLine, then ReadUntilCore, then
    /// WaitForCore.
    /// </summary>
    internal IDisposable LockRead(bool checkConnected = true)
    {
        lock (m_Locker)
        {
            if (checkConnected && !m_DataChannel.Connected)
                throw new TerminalException(TerminalExceptionStatus.OperationFailed,
                    "The underlying channel is not connected.");

            // While the background thread runs, every manual read path fails here. Call
            // TerminateDataReceivingThread first.
            if (m_DataReceivingThread != null)
                throw new TerminalException(TerminalExceptionStatus.OperationFailed,
                    "Cannot receive and process data while in 'automatic' processing mode. Use TerminalControl.SetDataProcessingMode method to disable automatic processing first.");

            return m_Locker.Acquire();
        }
    }

    public ShellProcessingResult ReadAndProcessData()
    {
        return ProcessData(ProcessingTimeout, null);
    }

    public ShellProcessingResult ReadAndProcessData(int timeout)
    {
        return ProcessData(timeout, null);
    }

    /// <summary>
    /// Performs at most one poll and one read. Returns Disconnected if the terminal is disposed or
    /// Available reports a closed channel (negative), NoDataAvailable on zero bytes, and
    /// DataReceived otherwise. Earlier text is always cleared first.
    /// </summary>
    private ShellProcessingResult ProcessReceivedData(int timeout, StringBuilder rawData)
    {
        RestartReceivedData();

        if (m_Terminal.IsDisposed)
            return ShellProcessingResult.Disconnected;

        int bytesAvailable = AvailableCore(timeout);

        if (bytesAvailable < 0)
            return ShellProcessingResult.Disconnected;
        else if (bytesAvailable == 0)
            return ShellProcessingResult.NoDataAvailable;

        m_DataChannel.ReadAndProcessData(null,
            strippedData =>
            {
                // The stripped chunk is turned into a string only when a consumer exists: the kept
                // buffer, active collection, or the caller's rawData.
                if (KeepReceivedData || m_CollectData || rawData != null)
                {
                    string receiveString = strippedData.ToString();

                    if (KeepReceivedData || m_CollectData)
                        m_ReceivedData.Append(receiveString);

                    if (rawData != null)
                        rawData.Append(receiveString);
                }
            });

        return ShellProcessingResult.DataReceived;
    }

    /// <summary>
    /// Locked entry used by the public ReadAndProcessData overloads. Passing null for rxData means
    /// no copy of the text goes back to the caller.
    /// </summary>
    internal ShellProcessingResult ProcessData(int timeout, StringBuilder rxData)
    {
        ShellProcessingResult result;

        using (LockRead(false))
        {
            result = ProcessReceivedData(timeout, rxData);
        }

        return result;
    }

    public char Read()
    {
        return ReadChar();
    }

    private char ReadChar()
    {
        char vReturn;
        using (LockRead(false))
        {
            // Returns the first character of the text read for ScriptEvent.Char.
            vReturn = ReadUntil(ScriptEvent.Char)[0];
        }

        return vReturn;
    }

    public string ReadLine()
    {
        return ReadLineNet();
    }

    private string ReadLineNet()
    {
        string vReturn;
        using (LockRead(false))
        {
            vReturn = ReadUntilCore(ScriptEvent.Line);
        }

        return vReturn;
    }

    public string ReadUntil(ScriptEvent scriptEvent)
    {
        if (scriptEvent == null)
            throw new ArgumentNullException("scriptEvent", "Value cannot be null.");

        return ReadUntilCore(scriptEvent);
    }

    public string ReadUntil(params ScriptEvent[] scriptEvents)
    {
        return ReadUntil(ScriptEvent.Or(scriptEvents));
    }

    /// <summary>
    /// Requires Prompt to be set, because both matching and terminator removal use m_PromptRegex.
    /// </summary>
    public string ReadUntilPrompt()
    {
        if (m_PromptRegex == null)
            throw new TerminalException(TerminalExceptionStatus.OperationFailed,
                "Cannot perform operation, please specify the Prompt property first.");

        return ReadUntilPrompt_N();
    }

    private string ReadUntilPrompt_N()
    {
        string vReturn;
        using (LockRead(false))
        {
            vReturn = ReadUntilCore(ScriptEvent.Prompt);
        }

        return vReturn;
    }

    /// <summary>
    /// Clears earlier text, waits for the event, stores the resulting Match, and returns all
    /// stripped text received during the wait. The terminator is removed if StripTerminator is set.
    /// </summary>
    private string ReadUntilCore(ScriptEvent scriptEvent)
    {
        TraceScriptEvent("ReadUntil", scriptEvent);

        string result;
        using (LockRead(false))
        {
            try
            {
                // Forcing collection makes the text available here even when KeepReceivedData is
                // false.
                m_CollectData = true;

                RestartReceivedData();

                Match = WaitForCore(scriptEvent);

                result = RegularData;

                // The caller's event is used, not the one extended by IncludePrompt, so a prompt
                // that ends a non-prompt read stays in the result.
                if (StripTerminator)
                    result = RemoveTerminator(result, scriptEvent);
            }

            finally
            {
                m_CollectData = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Raises DataReceived with the stripped text and the raw text of one chunk.
    /// </summary>
    void IVTChannel.ReceiveData(StringBuilder data, StringBuilder rawData)
    {
        if (m_DataReceived != null)
            m_DataReceived.Invoke(this, new DataReceivedEventArgs(data.ToString(), rawData.ToString()));
    }

    public void Send(string text)
    {
        if (text == null)
            throw new ArgumentNullException("text");

        SendEncoded(text);
    }

    public void Send(ConsoleKeyInfo consoleKeyInfo)
    {
        SendEncoded(consoleKeyInfo);
    }

    public void Send(FunctionKey keyCode)
    {
        Send(keyCode, 0);
    }

    public void Send(FunctionKey keyCode, ConsoleModifiers modifiers)
    {
        // U+FFFF marks that no character is given, so the encoder works from the key code and
        // modifiers. FunctionKey values are cast directly to ConsoleKey.
        ConsoleKeyInfo consoleKeyInfo = new ConsoleKeyInfo('\uFFFF', (ConsoleKey)keyCode,
            (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift,
            ((modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt),
            ((modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control));

        SendEncoded(consoleKeyInfo);
    }

    public void Send(ConsoleKey keyCode, ConsoleModifiers modifiers)
    {
        ConsoleKeyInfo consoleKeyInfo = new ConsoleKeyInfo('\uFFFF',
            keyCode, (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift,
            ((modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt),
            ((modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control));

        SendEncoded(consoleKeyInfo);
    }

    public void SendAreYouThere(int timeout)
    {
        CheckIfConnected();

        m_Connection.SendAreYouThere(timeout);
    }

    /// <summary>
    /// Before sending, this rejects C0 control characters other than ESC (27), CR and LF, and
    /// anything in 0x7F through 0x9F. For example, "ls\t" throws because tab is 9. Raw control data
    /// must go through SendData(byte[], int, int).
    /// </summary>
    public void SendCommand(string command)
    {
        char[] commandChars = command.ToCharArray();
        for (int i = 0; i < commandChars.Length; i++)
        {
            if (commandChars[i] != 27 && commandChars[i] != '\r' && commandChars[i] != '\n')
            {
                if (commandChars[i] < ' ' || (commandChars[i] >= '\x007F' && commandChars[i] <= '\x009F'))
                    throw new TerminalException(TerminalExceptionStatus.UnknownError,
                        "The command contains some invalid characters. Please try to use SendData method instead.");
            }
        }

        SendCommandInternal(command);
    }

    private void SendCommandInternal(string command)
    {
        TraceData(TraceEventType.Verbose, "SendCommand({0})", command);

        using (LockRead(true))
        {
            // Appends the emulation's newline, then waits for a ScriptEvent.Line, so the call
            // returns only after one line arrives or WaitForCore throws. Because LockRead(true) is
            // used, this fails when disconnected or in background mode.
            SendEncoded(command + m_TerminalEmulation.GetNewLine());

            WaitForCore(ScriptEvent.Line);
        }
    }

    private void SendData(string vb)
    {
        // The connection is checked before the local echo, so nothing reaches the screen while
        // disconnected.
        if (m_TerminalEmulation.LocalEcho)
        {
            CheckIfConnected();
            m_Terminal.Screen.Write(vb);
        }

        CheckIfConnected();

        m_Connection.Send(vb);
    }

    /// <summary>
    /// Bytes go straight to the connection, without the input encoder and without local echo.
    /// </summary>
    public void SendData(byte[] data, int offset, int count)
    {
        if (data == null)
            throw new ArgumentNullException("data");

        if (offset < 0)
            throw new ArgumentOutOfRangeException("offset");

        if (count < 0)
            throw new ArgumentOutOfRangeException("count");

        if (offset + count > data.Length)
            throw new ArgumentException("The sum of offset and count is larger than the buffer length.");

        CheckIfConnected();

        SendBytes(data, offset, count);
    }

    // Reports a mouse event to the host as an ESC [ M sequence
    internal void SendMouseEvent(int column, int row, MouseTrackingMode trackingMode, TerminalMouseButtons buttons,
        TerminalMouseEventType eventType, bool shift, bool alt, bool control)
    {
        // Nothing is sent when no button is involved, tracking is off, or the mode is Highlight.
        if ((buttons & TerminalMouseButtons.All) == 0 || trackingMode == MouseTrackingMode.None ||
            trackingMode == MouseTrackingMode.Highlight)
            return;

        // Move events need ButtonEvent or AnyEvent tracking, and a move within the same cell is
        // dropped.
        if ((eventType & TerminalMouseEventType.Move) != 0)
        {
            if ((trackingMode & (MouseTrackingMode.ButtonEvent | MouseTrackingMode.AnyEvent)) == 0)
                return;

            if (m_LastMouseColumn == column && m_LastMouseRow == row)
                return;

            m_LastMouseColumn = column;
            m_LastMouseRow = row;
        }

        // Coordinates are 0-based here and encoded as 32 + 1-based values, capped at 255 to fit
        // one byte. Example: column 0 becomes 33; column 230 gives 263, which is capped to 255.
        column = Math.Min(255, 33 + column);
        row = Math.Min(255, 33 + row);

        m_MouseSequence[0] = 27;
        m_MouseSequence[1] = 91;
        m_MouseSequence[2] = 77;
        m_MouseSequence[4] = (byte)column;
        m_MouseSequence[5] = (byte)row;

        // Base 32 keeps the byte printable. Shift, Alt and Control add 4, 8 and 16. Wheel adds
        // another 32, and the low two bits then select 0 left, 1 middle, 2 right, or 3 release.
        int buttonCode = 32;

        if (shift)
            buttonCode |= 4;

        if (alt)
            buttonCode |= 8;

        if (control)
            buttonCode |= 16;

        if (eventType == TerminalMouseEventType.Wheel)
            buttonCode += 32;

        // A release is sent with code 3 whatever the button. The released buttons leave
        // m_PressedButtons, and the remembered position is cleared, so the next move is reported.
        if (eventType == TerminalMouseEventType.Up)
        {
            m_MouseSequence[3] = (byte)(buttonCode | 3);
            SendMouseSequence();

            m_PressedButtons &= ~buttons;
            m_LastMouseRow = -1;
            m_LastMouseColumn = -1;
            return;
        }

        // At most one button is reported per call, checked in the order left, middle, right. All
        // given buttons are still marked as pressed afterwards.
        if (ShouldReportButton(eventType, buttons, TerminalMouseButtons.Left))
        {
            m_MouseSequence[3] = (byte)buttonCode;
            SendMouseSequence();
        }
        else if (ShouldReportButton(eventType, buttons, TerminalMouseButtons.Middle))
        {
            m_MouseSequence[3] = (byte)(buttonCode | 1);
            SendMouseSequence();
        }
        else if (ShouldReportButton(eventType, buttons, TerminalMouseButtons.Right))
        {
            m_MouseSequence[3] = (byte)(buttonCode | 2);
            SendMouseSequence();
        }

        m_PressedButtons |= buttons;
    }

    private void SendMouseSequence()
    {
        CheckIfConnected();

        m_Connection.Send(m_MouseSequence, 0, m_MouseSequence.Length);
    }

    /// <summary>
    /// Only encoding happens under m_TaskLocker. The send runs outside it, so a slow connection
    /// does not block other encoders.
    /// </summary>
    private void SendEncoded(string text)
    {
        string encoded;

        lock (m_TaskLocker)
        {
            encoded = m_InputEncoder.Encode(text);
        }

        SendData(encoded);
    }

    private void SendEncoded(ConsoleKeyInfo consoleKeyInfo)
    {
        string encoded;

        lock (m_TaskLocker)
        {
            encoded = m_InputEncoder.Encode(consoleKeyInfo);
        }

        SendData(encoded);
    }

    private void SendBytes(byte[] data, int offset, int count)
    {
        m_Connection.Send(data, offset, count);
    }

    /// <summary>
    /// Updates the emulation in all three places that use it: sending, encoding and the data
    /// channel.
    /// </summary>
    internal void SetEmulation(TerminalEmulation emulation)
    {
        m_TerminalEmulation = emulation;
        m_InputEncoder.Emulation = emulation;
        m_DataChannel.SetEmulation(emulation);
    }

    internal void SetLogWriter(TextWriter writer)
    {
        m_DataChannel.SetLogWriter(writer);
    }

    #endregion

    // Background thread that asynchronously raises "DataReceived" event
    internal void InitializeDataReceivingThread()
    {
        ManualResetEvent vbInitializationEvent = null;
        Exception error = null;

        ThreadStart main = () =>
        {
            IDisposable vbLocked;

            // Need to lock the class instance - to be sure that the m_DataReceivingThread will be properly set
            lock (m_Locker)
            {
                try
                {
                    try
                    {
                        vbLocked = LockRead(false);
                        m_DataReceivingThread = Thread.CurrentThread;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        return;
                    }
                }
                finally
                {
                    // The event is set in finally, so the starter is released on failure too and
                    // can rethrow the captured error.
                    vbInitializationEvent.Set();
                }
            }

            try
            {
                while (!m_StopDataReceivingThread)
                {
                    // Read the data, wait for up to 100 milliseconds.
                    ShellProcessingResult vbResult = ProcessReceivedData(100, null);

                    if (vbResult == ShellProcessingResult.Disconnected)
                        break;
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                // Exceptions other than disposal are sent to the terminal, because nothing on this
                // thread could catch them.
                m_Terminal.OnError(ex);
            }
            finally
            {
                lock (m_Locker)
                {
                    // Clearing both fields under the monitor lets the next
                    // InitializeDataReceivingThread start fresh. Releasing the lock reopens manual
                    // reads.
                    m_DataReceivingThread = null;
                    m_StopDataReceivingThread = false;
                    vbLocked.Dispose();
                }
            }
        };

        lock (m_Locker)
        {
            // A running thread, or a stop still in progress, makes this call a no-op.
            if (m_DataReceivingThread != null)
                return;

            if (m_StopDataReceivingThread)
                return;

            // Taking and releasing the processing lock checks the connection on the caller's
            // thread, so a disconnected channel throws here rather than inside the new thread.
            using (LockRead(true))
            {
                vbInitializationEvent = new ManualResetEvent(false);
                new Thread(main) { IsBackground = true, Name = "Background data receiving thread" }.Start();
            }
        }

        // Wait to see if initialization has completed successfully.
        try
        {
            if (!vbInitializationEvent.WaitOne(10000, false))
                throw new TerminalException(TerminalExceptionStatus.ProcessingError,
                    "Unable to start background data processing.");
        }
        finally
        {
            vbInitializationEvent.Close();
        }

        if (error != null)
            throw error;
    }

    // Stop the background data retrieval thread.
    internal void TerminateDataReceivingThread(Action retryIfPending)
    {
        Thread vbDataReceivingThread;
        int vbTimeStart;
        int vbTimeElapsed;

        try
        {
            lock (m_Locker)
            {
                vbDataReceivingThread = m_DataReceivingThread;

                if (vbDataReceivingThread == null)
                    return;

                m_StopDataReceivingThread = true;
            }

            vbTimeStart = Environment.TickCount;

            while (!vbDataReceivingThread.Join(10))
            {
                if (retryIfPending != null)
                    retryIfPending();

                vbTimeElapsed = Environment.TickCount - vbTimeStart;

                if (vbTimeElapsed > 10000)
                    throw new TerminalException(TerminalExceptionStatus.ProcessingError,
                        "Unable to stop background data processing.");
            }
        }
        finally
        {
            if (retryIfPending != null)
                retryIfPending();
        }
    }

    // Removes the text that terminated the read operation (line ending or prompt)
    private string RemoveTerminator(string data, ScriptEvent scriptEvent)
    {
        // When the event equals ScriptEvent.Prompt, the walk continues from its Left operand.
        if (scriptEvent.Equals(ScriptEvent.Prompt))
            scriptEvent = scriptEvent.Left;

        switch (scriptEvent.EventType)
        {
            case TelnetScriptEventType.And:
            case TelnetScriptEventType.Or:
                data = RemoveTerminator(data, scriptEvent.Left);
                data = RemoveTerminator(data, scriptEvent.Right);
                break;

            case TelnetScriptEventType.Not:
                data = RemoveTerminator(data, scriptEvent.Left);
                break;

            case TelnetScriptEventType.Prompt:
                Match match = m_PromptRegex.Match(data);
                // The prompt is cut only when the match ends exactly at the end of the text.
                // Example: "out\r\nuser$ " becomes "out\r\n" if the regex matches "user$ " there.
                if (match.Success && match.Index + match.Length == data.Length)
                    data = data.Substring(0, match.Index);
                break;

            case TelnetScriptEventType.Line:
                // Removes every trailing CR and LF, not just one line ending.
                data = data.TrimEnd('\r', '\n');
                break;
        }

        return data;
    }

    public ScriptMatch WaitFor(ScriptEvent scriptEvent)
    {
        if (scriptEvent == null)
            throw new ArgumentNullException("scriptEvent", "Value cannot be null.");

        return WaitForCore(scriptEvent);
    }

    public ScriptMatch WaitFor(params ScriptEvent[] scriptEvents)
    {
        return WaitFor(ScriptEvent.Or(scriptEvents));
    }

    /// <summary>
    /// Locked wrapper for AvailableCore. The result is negative when the channel has closed.
    /// </summary>
    internal int Available(int timeout)
    {
        int result;
        using (LockRead(false))
        {
            result = AvailableCore(timeout);
        }

        return result;
    }

    /// <summary>
    /// A negative result records the byte count and tells the terminal it is disconnected.
    /// </summary>
    private int AvailableCore(int timeout)
    {
        int result = m_DataChannel.Available(timeout);

        if (result < 0)
        {
            BytesReceived = m_DataChannel.BytesReceived;
            m_Terminal.NotifyDisconnected();
        }

        return result;
    }

    /// <summary>
    /// Each pass waits for whichever comes first: the processor's Delay limit, its Duration limit,
    /// or the rest of ProcessingTimeout. ProcessingTimeout counts from the last data received, not
    /// from the start. With 60000 ms, a host that sends something every 30 s never times out.
    /// </summary>
    private ScriptMatch WaitForCore(ScriptEvent scriptEvent)
    {
        int vbTimeoutBegin = Environment.TickCount;
        int vbDataReceived = Environment.TickCount;
        int timeoutReceived = 0;

        TraceScriptEvent("WaitFor", scriptEvent);

        using (LockRead(false))
        {
            scriptEvent = UpdateScriptEvent(scriptEvent);

            var processor = new TelnetDataProcessor(scriptEvent, m_PromptRegex, m_DataChannel.TransmissionFilter);

            // Gives the processor the start time, against which Duration is measured.
            processor.m_ProgressTimestamp = vbTimeoutBegin;

            RestartReceivedData();

            while (true)
            {
                // Delay is measured from the last received data, and Duration from the start of
                // the wait.
                int delayRequestedTimeout = processor.GetDelayRequestedTimeout(timeoutReceived);
                int durationRequestedTimeout =
                    processor.GetDurationRequestedTimeout(Environment.TickCount - vbTimeoutBegin);
                int timeRemainingTimeout = Math.Max(0, ProcessingTimeout - timeoutReceived);
                int maxTimeToWait = Math.Min(Math.Min(delayRequestedTimeout, durationRequestedTimeout),
                    timeRemainingTimeout);

                TraceData(TraceEventType.Transfer, "WaitFor: polling data for max {0} ms.", maxTimeToWait);

                int amountProcessed = AvailableCore(maxTimeToWait);

                if (amountProcessed > 0)
                {
                    vbDataReceived = Environment.TickCount;
                    timeoutReceived = 0;

                    TraceData(TraceEventType.Transfer,
                        "WaitFor: data received, reset last data received time stamp.", null);
                    TraceData(TraceEventType.Transfer, "WaitFor: processing received data.", null);

                    // A true return from ReadAndProcessData means the event completed, and the
                    // loop breaks with processor.Result. False keeps waiting.
                    if (!m_DataChannel.ReadAndProcessData(processor, strippedData =>
                    {
                        if (KeepReceivedData || m_CollectData)
                        {
                            string receiveString = strippedData.ToString();

                            m_ReceivedData.Append(receiveString);
                        }
                    }))
                        continue;

                    break;
                }

                timeoutReceived = Environment.TickCount - vbDataReceived;

                TraceData(TraceEventType.Transfer, "WaitFor: no data received in {0} ms.", maxTimeToWait);
                TraceData(TraceEventType.Transfer, "WaitFor: last data received {0} ms ago.", timeoutReceived);

                bool connectionClosed = amountProcessed < 0;
                // Reaching the full Delay or Duration wait is checked first, so those events can
                // complete without new data. Closure never counts as such a wait.
                bool waitedEntireDelayRequestedTimeout = maxTimeToWait == delayRequestedTimeout && !connectionClosed;
                bool waitedEntireDurationRequestedTimeout = maxTimeToWait == durationRequestedTimeout &&
                                                            !connectionClosed;

                if (waitedEntireDelayRequestedTimeout || waitedEntireDurationRequestedTimeout)
                {
                    TraceData(TraceEventType.Transfer,
                        "WaitFor: evaluating ScriptEvent.Delay and/or ScriptEvent.Duration.", null);

                    processor.m_AvailableDataTimeout = timeoutReceived;

                    if (!processor.CheckEvent())
                    {
                        TraceData(TraceEventType.Transfer,
                            "WaitFor: ScriptEvent.Delay and/or ScriptEvent.Duration is not enough to complete all script events. Continue wait for other data.", null);

                        continue;
                    }

                    TraceData(TraceEventType.Transfer,
                        "WaitFor: ScriptEvent.Delay and/or ScriptEvent.Duration successfuly evaluated.", null);

                    break;
                }

                // Otherwise the wait ended by closure or by ProcessingTimeout. A script that waits
                // for Closed or Timeout gets a match here instead of an exception.
                TelnetScriptEventType type = connectionClosed
                    ? TelnetScriptEventType.Closed
                    : TelnetScriptEventType.Timeout;

                TraceData(TraceEventType.Transfer, "WaitFor: ScriptEvent.{0} successfuly evaluated.",
                    connectionClosed ? "Closed" : "Timeout");

                if (processor.CheckEvent(type))
                    return processor.Result;

                if (connectionClosed)
                    throw new TerminalException(TerminalExceptionStatus.ReceivingError,
                        "Connection closed.");
                else
                    throw new TerminalException(TerminalExceptionStatus.Timeout,
                        "Response reading timed out.");
            }

            return processor.Result;
        }
    }

    // Set to true to include prompt as ScriptEvent.Data
    public bool IncludePrompt
    {
        get { return m_IncludePrompt; }
        set { m_IncludePrompt = value; }
    }

    // Ready to call Receive or ReceiveAndProcessData
    internal bool IsReceiveReady
    {
        get { return m_Connection.Bound && m_Connection.Connected; }
    }

    public int? BytesReceived
    {
        get { return m_BytesProcessed; }
        private set { m_BytesProcessed = value; }
    }

    public bool KeepReceivedData
    {
        get { return m_KeepReceivedData; }
        set { m_KeepReceivedData = value; }
    }

    public ScriptMatch Match
    {
        get { return m_Match; }
        private set { m_Match = value; }
    }

    internal VTDataChannel DataChannel
    {
        get { return m_DataChannel; }
    }

    public string Prompt
    {
        get { return m_PromptSource; }
        // Prefixes choose the syntax: "mask:" goes through MaskToRegex, "regex:" is used as given,
        // and "string:" or no prefix is escaped as literal text. Example: "string:a.b" becomes the
        // pattern a\.b. Null removes the prompt.
        set
        {
            m_PromptSource = value;

            if (value == null)
            {
                m_PromptRegex = null;
                return;
            }
            else if (value.StartsWith("mask:"))
            {
                value = value.Substring(5);
                m_PromptRegex = TerminalShell.MaskToRegex(value, true, false, false);
                return;
            }
            else if (value.StartsWith("regex:"))
                value = value.Substring(6);
            else if (value.StartsWith("string:"))
            {
                value = value.Substring(7);
                value = Regex.Escape(value);
            }
            else
                value = Regex.Escape(value);

            m_PromptRegex = new Regex(value);
        }
    }

    bool IVTChannel.IsReceiveAsyncEnabled
    {
        get { return m_DataReceived != null; }
    }

    /// <summary>
    /// Returns null whenever KeepReceivedData is false, even right after a collected read.
    /// </summary>
    public string ReceivedData
    {
        get
        {
            if (!KeepReceivedData)
                return null;

            return RegularData;
        }
    }

    // The regular, stripped data
    internal string RegularData
    {
        get
        {
            // Built once per read and reused until RestartReceivedData clears the cache.
            if (m_Received == null)
                m_Received = m_ReceivedData.ToString();

            return m_Received;
        }
    }

    public ITerminal Terminal
    {
        get { return m_Terminal; }
    }

    public int ProcessingTimeout
    {
        get { return m_ProcessingTimeout; }
        set { m_ProcessingTimeout = value; }
    }

    // Set to true to remove the line ending or prompt that ended a read operation
    public bool StripTerminator
    {
        get { return m_StripTerminator; }
        set { m_StripTerminator = value; }
    }

    // An event handler that is called when some new data
    // is received by the background data receiving thread
    internal event EventHandler<DataReceivedEventArgs> DataReceived
    {
        // Lock-free update: combine with the current list and publish it through CompareExchange.
        // If another thread changed the field in between, retry with its value.
        add
        {
            EventHandler<DataReceivedEventArgs> prev;
            EventHandler<DataReceivedEventArgs> temp = m_DataReceived;

            do
            {
                prev = temp;
                var combined = (EventHandler<DataReceivedEventArgs>) Delegate.Combine(prev, value);
                temp = Interlocked.CompareExchange(ref m_DataReceived, combined, prev);
            } while ((object) temp != (object) prev);
        }
        // Same retry loop as add, using Delegate.Remove. Removing a handler that is not registered
        // leaves the list unchanged.
        remove
        {
            EventHandler<DataReceivedEventArgs> prev;
            EventHandler<DataReceivedEventArgs> temp = m_DataReceived;

            do
            {
                prev = temp;
                var combined = (EventHandler<DataReceivedEventArgs>) Delegate.Remove(prev, value);
                temp = Interlocked.CompareExchange(ref m_DataReceived, combined, prev);
            } while ((object) temp != (object) prev);
        }
    }
}
