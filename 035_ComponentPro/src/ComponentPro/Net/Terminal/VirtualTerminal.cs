using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;
using ComponentPro;
using System.Threading;
using System.Diagnostics;
using ComponentPro.Resources;
using System.Security;

#pragma warning disable 1591
namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Terminal emulator that can be attached to a shell connection such as an SSH or Telnet session.
    /// Keyboard input is sent to the bound channel and incoming server data is processed by the terminal.
    /// </summary>
    public partial class VirtualTerminal : ITerminal, IDisposable, IAsyncOperationHost
    {
        /// <summary>
        /// Set once by Dispose and never cleared; every public operation that checks it throws
        /// ObjectDisposedException afterwards.
        /// </summary>
        private bool _deviceIsDisposed;
        private readonly Terminus _terminus;
        private readonly CombinedOutputStream _outputStream;
        private readonly Screen _screen;
        private readonly StringBuilder _recordedResponse;
        private string _response;
        private ShellConnection _channel;
        private TerminalFont _terminalFont;
        private TerminalSetup _terminalSetup;
        private AsyncOperation _asyncOp;
        private ShellSessionState _sessionState;
        /// <summary>
        /// Shared successful Match returned when a plain-text response is found, since Match has no
        /// public constructor; callers only read its Success flag.
        /// </summary>
        private readonly Match _successMatch = new Regex("1").Match("1");

        /// <summary/>
        /// <exclude/>
        public VirtualTerminal(IShellConnection connection, int columns, int rows)
            : this(columns, rows, 0)
        {
            this.Attach(connection);
        }

        /// <summary/>
        /// <exclude/>
        public VirtualTerminal(IShellConnection connection)
            : this(80, 25, 0)
        {
            this.Attach(connection);
        }

        /// <summary/>
        /// <exclude/>
        public VirtualTerminal(int columns, int rows)
            : this(columns, rows, 0)
        {
        }

        /// <summary>
        /// Forwards resize requests and server instructions from the emulator core to the public
        /// events of the owning VirtualTerminal, tagging resize events with the current async
        /// operation.
        /// </summary>
        class InternalTelnetTerminal : Terminus
        {
            VirtualTerminal vt;
            public InternalTelnetTerminal(int columns, int rows, VirtualTerminal vt)
                : base(columns, rows)
            {
                this.vt = vt;
            }

            protected override void OnScreenResizeRequested(int columns, int rows)
            {
                // The public event is raised before the base handler runs, so subscribers see the
                // request before the emulator applies its own handling.
                this.vt.OnScreenResizeRequested(new ScreenResizeRequestedEventArgs(this.vt._asyncOp, columns, rows));
                base.OnScreenResizeRequested(columns, rows);
            }

            protected override void OnServerInstructionReceived(ServerInstructionReceivedEventArgs e)
            {
                this.vt.OnServerInstructionReceived(e);
            }
        }

        /// <summary/>
        /// <exclude/>
        public VirtualTerminal(int columns, int rows, int historyMaxLength)
        {
            // Columns and rows must each be in the range 1 to 1023; the same limits apply in
            // SetSize.
            if (columns <= 0 || columns >= 1024)
                throw new ArgumentOutOfRangeException("columns", columns, "Argument is out of range of valid values.");
            if (rows <= 0 || rows >= 1024)
                throw new ArgumentOutOfRangeException("rows", rows, "Argument is out of range of valid values.");
            if (historyMaxLength < 0)
                throw new ArgumentOutOfRangeException("historyMaxLength", historyMaxLength, "Argument is out of range of valid values.");
            // History length is clamped rather than rejected: 5000 becomes 1000, while a negative
            // value still throws.
            if (historyMaxLength > 1000)
                historyMaxLength = 1000;

            // Order matters here: the output stream needs the terminus, the screen needs both, and
            // the setup object is read from the stream before it is handed to the terminus.
            this._terminus = new InternalTelnetTerminal(columns, rows, this);
            this._terminus.HistoryMaxLength = historyMaxLength;
            this._outputStream = new CombinedOutputStream(this._terminus);
            this._screen = new Screen(this._terminus, this._outputStream);
            this._recordedResponse = new StringBuilder();
            // Processed output is copied into _recordedResponse, which is the only source the
            // WaitForData methods match against.
            this._outputStream.EchoOutputToInput(this._recordedResponse);
            this._terminalSetup = this._outputStream.TerminalSetup;
            this._terminus.SetTerminalSetup(this._terminalSetup);
            // The channel is left null here; the public constructors that take a connection attach
            // it afterwards.
            this._terminalFont = TerminalFont.Default;
        }

        AsyncOperation IAsyncOperationHost.AsyncOperation
        {
            get
            {
                return this._asyncOp;
            }
            set
            {
                this._asyncOp = value;
            }
        }

        /// <summary>
        /// Called by most public members before touching the terminus or the channel.
        /// </summary>
        private void VerifyVirtualTerminalNotDisposed()
        {
            if (this._deviceIsDisposed)
                throw new ObjectDisposedException("VirtualTerminal");
        }

        /// <summary>
        /// Used when the output stream reports a negative count; the channel is dropped without
        /// Close and the state becomes Disconnected.
        /// </summary>
        private void OnDisconnected()
        {
            this._channel = null;
            this._outputStream.SetChannel(null);
            this.OnStateChanged(ShellSessionState.Disconnected);
        }

        /// <summary>
        /// Disposes the object and releases all unmanaged resources. If the 
        /// terminal is connected to a channel, calls Detach.
        /// </summary>
        /// <seealso cref="Detach"></seealso>
        public void Dispose()
        {
            // The flag is set before the terminus is disposed, so a second Dispose call skips all
            // cleanup.
            if (!this._deviceIsDisposed)
            {
                this._deviceIsDisposed = true;
                this._terminus.Dispose();
                if (this._channel != null)
                {
                    // The output stream is unhooked before the channel closes, so no data is
                    // pushed into a closed channel.
                    this._outputStream.SetChannel(null);
                    this._channel.Close();
                    this._channel = null;
                    this.OnStateChanged(ShellSessionState.Disconnected);
                }
            }
            // Runs on every call, including repeated ones.
            GC.SuppressFinalize(this);
        }

        /// <summary/>
        public void SetSize(int columns, int rows)
        {
            // Arguments are validated before the disposed check, so bad sizes throw
            // ArgumentOutOfRangeException even on a disposed terminal.
            if (columns <= 0 || columns >= 1024)
                throw new ArgumentOutOfRangeException("columns", columns, "Argument is out of range of valid values.");
            if (rows <= 0 || rows >= 1024)
                throw new ArgumentOutOfRangeException("rows", rows, "Argument is out of range of valid values.");

            this.VerifyVirtualTerminalNotDisposed();
            this._terminus.SetSize(columns, rows);
        }

        /// <summary>
        /// Attaches the terminal to a shell connection so that the keyboard input of the terminal is redirected to the channel and
        /// incoming server data is processed by the terminal.
        /// </summary>
        /// <param name="connection">The shell connection to attach the terminal to.</param>
        public void Attach(IShellConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            this.VerifyVirtualTerminalNotDisposed();
            // Only one channel can be bound at a time; call Detach first to switch connections.
            if (this._channel != null)
            {
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The terminal is already bound to a channel.");
            }
            this.Bind(connection);
        }

        /// <summary>
        /// The connection must also implement IShellChannelFactory, otherwise the cast throws
        /// InvalidCastException. The channel is created with the current setup and screen size.
        /// </summary>
        private void Bind(IShellConnection connection)
        {
            this._channel = ((IShellChannelFactory)connection).CreateChannel(this._terminalSetup, this._terminus.Columns, this._terminus.Rows);
            this._outputStream.SetChannel(this._channel);
            this.OnStateChanged(ShellSessionState.Connected);
        }

        /// <summary/>
        public void Detach()
        {
            // Detaching an unbound terminal does nothing; a disposed terminal throws instead.
            this.VerifyVirtualTerminalNotDisposed();
            if (this._channel != null)
            {
                this._outputStream.SetChannel(null);
                this._channel.Close();
                this._channel = null;
                this.OnStateChanged(ShellSessionState.Disconnected);
            }
        }

        /// <summary>
        /// Waits until either the text response or the pattern matches; exactly one of them is
        /// non-null. ReceivedData is reset at the start, so it holds only the data gathered by this
        /// call.
        /// </summary>
        private Match InternalWaitForData(string response, Regex pattern, int timeout)
        {
            this.VerifyVirtualTerminalNotDisposed();
            this._response = String.Empty;

            // Data buffered by an earlier call is checked first, so a match already present
            // returns without touching the channel.
            var result = InternalWaitForData(response, pattern, false);
            if (result.Success)
                return result;

            if (this._channel == null)
                return Match.Empty;

            // A negative timeout is treated as zero: the loop still runs once, so one wait and one
            // process pass happen before timing out.
            if (timeout < 0)
                timeout = 0;
            // Tick arithmetic uses int and can wrap; the difference tickEnd - TickCount stays
            // correct across the wrap for timeouts below about 24 days. For int.MaxValue the end
            // tick overflows, but the subtraction still gives the remaining wait.
            var tickEnd = Environment.TickCount + timeout;

            do
            {
                var waitTime = tickEnd - Environment.TickCount;
                int processed = this._outputStream.WaitForData(waitTime);

                // Zero bytes before the deadline are not a timeout; the loop waits again with the
                // time that is left.
                if (processed == 0)
                {
                    waitTime = tickEnd - Environment.TickCount;
                    if (waitTime <= 0)
                        return Match.Empty;
                }
                // A negative count means the remote side disconnected; the channel is released and
                // the wait fails.
                if (processed < 0)
                {
                    this.OnDisconnected();
                    return Match.Empty;
                }

                this._outputStream.Process();

                // onlyUseRecordedData is true here so that a pass with no new output returns at
                // once instead of rescanning the same text.
                result = InternalWaitForData(response, pattern, true);
            } while (!result.Success);

            return result;
        }

        /// <summary>
        /// Moves buffered output into _response and searches it. Any text after the match end goes
        /// back into _recordedResponse for the next call, so _response ends exactly at the match.
        /// For example, with _response "abc$ xy" and response "$ ", _response becomes "abc$ " and
        /// "xy" is kept.
        /// </summary>
        private Match InternalWaitForData(string response, Regex pattern, bool onlyUseRecordedData)
        {
            if (this._recordedResponse.Length > 0)
            {
                this._response += this._recordedResponse.ToString();
                this._recordedResponse.Length = 0;
            }
            else if (onlyUseRecordedData)
            {
                return Match.Empty;
            }

            if (response != null)
            {
                // Uses culture-sensitive IndexOf(string).
                var idx = this._response.IndexOf(response);
                if (idx >= 0)
                {
                    var end = idx + response.Length;
                    if (end < this._response.Length)
                    {
                        this._recordedResponse.Append(this._response.Substring(end));
                        this._response = this._response.Remove(end);
                    }
                    return _successMatch;
                }
                // With a text response the pattern is never consulted, even when no match is
                // found.
                return Match.Empty;
            }

            var m = pattern.Match(this._response);
            if (m.Success)
            {
                var end = m.Index + m.Length;
                if (end < this._response.Length)
                {
                    this._recordedResponse.Append(this._response.Substring(end));
                    this._response = this._response.Remove(end);
                }
            }
            return m;
        }

        /// <summary>
        /// Waits synchronously for incoming data until the specified response is 
        /// encountered in the unprocessed server output or the specified number of 
        /// milliseconds elapses. If the response is met, the data is extracted and 
        /// can be retrieved by accessing the ReceivedData property, which returns 
        /// any data received since the last successful Execute or WaitForData invocation. 
        /// The incoming data stream division into scrollable blocks may be altered in order 
        /// to place the specified response string on the last line in the terminal screen 
        /// buffer.
        /// </summary>
        /// <param name="response">The text to match against received data.</param>
        /// <param name="timeout">
        /// The number of milliseconds to wait for incoming data - 
        /// a non-negative integer. If negative or zero is specified, the synchronous 
        /// call act in a non-blocking way.
        /// </param>
        /// <returns>True if the response string is met, false if it is timed out or the remote side disconnects.</returns>
        /// <seealso cref="ReceivedData"></seealso>
        /// <seealso cref="Execute(string,Regex,int)"></seealso>
        /// <seealso cref="WaitForData(string,int)"></seealso>
        public bool WaitForData(string response, int timeout)
        {
            // An empty response is rejected because it would match any data at once.
            if (response == null)
                throw new ArgumentNullException("response");
            if (response.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "response");

            return this.InternalWaitForData(response, null, timeout).Success;
        }

        /// <summary>
        /// Waits synchronously for incoming data until a regular expression match of the unprocessed 
        /// server output is met or the specified number of milliseconds elapse. If a pattern match 
        /// is met, the matching stream is extracted and can be retrieved by accessing the ReceivedData 
        /// property, which returns any data received since the last successful Execute or WaitForData 
        /// invocation. The incoming data stream division into scrollable blocks may be altered in order 
        /// to place the response's last matching character on the last line in the terminal screen 
        /// buffer.
        /// </summary>
        /// <param name="pattern">The regular expression that the server response should match.</param>
        /// <param name="timeout">
        /// The number of milliseconds to wait for incoming data - 
        /// a non-negative integer. If negative or zero is specified, the synchronous 
        /// call act in a non-blocking way.
        /// </param>
        /// <returns>The match found.</returns>
        public Match WaitForData(Regex pattern, int timeout)
        {
            if (pattern == null)
                throw new ArgumentNullException("pattern");

            return this.InternalWaitForData(null, pattern, timeout);
        }

        /// <summary>
        /// Waits synchronously for incoming data. If data other than 
        /// a Telnet negotiation is received, WaitForData returns DataReceived. 
        /// If the remote Telnet peer disconnects, WaitForData returns Disconnected. 
        /// If no data is immediatelly available in the network stream, WaitForData 
        /// returns NoDataAvailable. Please note that the returned value DataReceived 
        /// does not indicate data to be available for processing in the unprocessed 
        /// queue. The method Execute, which calls WaitForData passing to it a 
        /// regular expression clearly identifying the prompt.
        /// </summary>
        /// <returns>DataReceived if data is available for processing, otherwise returns Disconnected or NoDataAvailable.</returns>
        public ShellProcessingResult WaitForData()
        {
            // Timeout zero makes this a single non-blocking poll.
            return this.WaitForData(0);
        }

        /// <summary>
        /// Waits for data for a period of time.
        /// </summary>
        /// <param name="maximumWaitTime">The maximum period of time to wait. If zero or a negative value is specified, the operation is non-blocking.</param>
        /// <returns>The result of the operation.</returns>
        public ShellProcessingResult WaitForData(int maximumWaitTime)
        {
            this.VerifyVirtualTerminalNotDisposed();

            // _response is cleared on every call, so ReceivedData holds only what this call
            // collected.
            this._response = String.Empty;
            // Leftover data from an earlier match counts as received without reading the channel.
            if (this._recordedResponse.Length > 0)
            {
                this._response += this._recordedResponse.ToString();
                this._recordedResponse.Length = 0;
                return ShellProcessingResult.DataReceived;
            }

            if (this._channel == null)
                return ShellProcessingResult.Disconnected;

            int processed = this._outputStream.WaitForData(maximumWaitTime);

            if (processed > 0)
            {
                // The ProcessingResponse state lasts only while Process runs; the previous state
                // is then restored, so listeners see a pair of changes.
                var prevState = this._sessionState;
                this.OnStateChanged(ShellSessionState.ProcessingResponse);
                this._outputStream.Process();
                if (this._recordedResponse.Length > 0)
                {
                    this._response += this._recordedResponse.ToString();
                    this._recordedResponse.Length = 0;
                }
                this.OnStateChanged(prevState);
                return ShellProcessingResult.DataReceived;
            }
            if (processed < 0)
            {
                this.OnDisconnected();
                return ShellProcessingResult.Disconnected;
            }

            // The short sleep keeps callers that poll in a loop from spinning a CPU core while no
            // data arrives.
            Thread.Sleep(10);
            return ShellProcessingResult.NoDataAvailable;
        }

        /// <summary>
        /// Simulates the behavior of a real console keyboard by sending the specified key and modifiers
        /// to the channel if one has been established since it can be bound post-construction.
        /// </summary>
        /// <param name="key">A System.ConsoleKeyInfo object that describes the particular console key to send.</param>
        public void ConsolePressKey(ConsoleKeyInfo key)
        {
            this.VerifyVirtualTerminalNotDisposed();
            // The unbound check comes first, so a null channel is never dereferenced.
            if (this._channel == null)
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send data because the terminal is not bound to a channel.");
            if (!this._channel.ConnectionEstablished)
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send data because the underlying channel is not connected.");

            // Sending is shown only for the duration of the push, then the earlier state is
            // restored; if PushKey throws, the state stays Sending.
            var prevState = this._sessionState;
            this.OnStateChanged(ShellSessionState.Sending);
            this._outputStream.PushKey(key);
            this.OnStateChanged(prevState);
        }

        /// <summary>
        /// Simulates the behavior of a real console keyboard by sending the specified key and
        /// modifiers to the channel if one has been established since it can be bound post-construction.
        /// </summary>
        /// <param name="key">The function key to send.</param>
        /// <param name="modifiers">A bitwise combination of ConsoleModifiers enumeration 
        /// constants that describes any combination of Control, Shift and 
        /// Alt keys in addition to the key denoted by the key parameter.</param>
        public void ConsolePressKey(FunctionKey key, ConsoleModifiers modifiers)
        {
            // A FunctionKey value is cast straight to ConsoleKey, so its numeric values must line
            // up with ConsoleKey. The key character is NUL, so the key code alone picks the
            // sequence.
            this.ConsolePressKey(new ConsoleKeyInfo('\0', (ConsoleKey)key,
                (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift,
                (modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt,
                (modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control));
        }

        /// <summary>
        /// Simulates the behavior of a real console keyboard by sending the specified key
        /// to the channel if one has been established since it can be bound post-construction.
        /// </summary>
        /// <param name="key">The function key to send.</param>
        public void ConsolePressKey(FunctionKey key)
        {
            this.ConsolePressKey(key, (ConsoleModifiers)0);
        }

        /// <summary>
        /// Send the specified text as if it was typed on a keyboard.
        /// </summary>
        /// <param name="text">The text to send to the terminal.</param>
        public void ConsoleSendText(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            this.VerifyVirtualTerminalNotDisposed();
            if (this._channel == null)
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send data because the terminal is not bound to a channel.");
            if (!this._channel.ConnectionEstablished)
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send data because the underlying channel is not connected.");

            var prevState = this._sessionState;
            this.OnStateChanged(ShellSessionState.Sending);
            this._outputStream.PushText(text);
            this.OnStateChanged(prevState);
        }

        /// <summary>
        /// Issues a request to the server to execute a command. Pass a regular expression pattern 
        /// to the method so that the call waits until the server responds by 
        /// producing an output block matching the regular expression. The data received 
        /// is available in the ReceivedData property, which returns all the data 
        /// received since the last successful Execute, Receive, or WaitForData invocation. 
        /// The incoming data stream division into scrollable blocks may be altered in order to 
        /// place the termination response string on the last line in the terminal screen buffer. 
        /// The same content is returned by the method.
        /// </summary>
        /// <param name="command">The command to execute - it be sent followed by a line termination sequence - CR+LF for Telnet, or CR for SSH.</param>
        /// <param name="pattern">The regular expression that the server response should match.</param>
        /// <param name="timeout">The number of milliseconds to wait for incoming data - a non-negative integer. If negative or zero is specified, the synchronous 
        /// call act in a non-blocking way.</param>
        /// <returns>The received data.</returns>
        public string Execute(string command, Regex pattern, int timeout)
        {
            // Every value of NewLineType except Cr sends CR+LF. A null command is joined as an
            // empty string, which sends just the line terminator.
            this.ConsoleSendText(command + (this.NewLineType == TerminalNewLineType.Cr ? "\r" : "\r\n"));
            // The match result is ignored; on a timeout the method returns whatever arrived,
            // possibly an empty string.
            this.WaitForData(pattern, timeout);
            return this._response;
        }

        /// <summary>
        /// Issues a request to the server to execute a command and waits without a time limit
        /// until the server output matches the specified regular expression.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="pattern">The regular expression that the server response should match.</param>
        /// <returns>The received data.</returns>
        public string Execute(string command, Regex pattern)
        {
            // int.MaxValue as the timeout means waiting without a practical limit.
            return this.Execute(command, pattern, int.MaxValue);
        }

        /// <summary>
        /// Sends data over the virtual terminal. If the terminal is bound to a channel, the request is forwarded to it.
        /// </summary>
        /// <param name="data">The data to be sent.</param>
        /// <param name="offset">The zero-based starting index from which the operation data is read or written -or- zero to start the operation at the beginning of the buffer.</param>
        /// <param name="count">The number of bytes to send -or- zero to send 0 bytes.</param>
        public void SendData(byte[] data, int offset, int count)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            // Written as offset + count; both are non-negative, but the sum can overflow when both
            // are very large.
            if (offset + count > data.Length)
                throw new ArgumentException("The sum of offset and count is larger than the buffer length.");

            this.VerifyVirtualTerminalNotDisposed();
            if (this._channel == null)
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send data because the terminal is not bound to a channel.");
            if (!this._channel.ConnectionEstablished)
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send data because the underlying channel is not connected.");

            var prevState = this._sessionState;
            this.OnStateChanged(ShellSessionState.Sending);
            // Raw bytes go straight to the channel, bypassing the keyboard translation and the
            // recorder in the output stream.
            this._channel.WriteData(data, offset, count);
            this.OnStateChanged(prevState);
        }

        /// <summary>
        /// Sends a break signal to the server.
        /// </summary>
        /// <param name="breakLength">The exact break size in milliseconds to send if the NVT support custom break length; otherwise, it is ignored.</param>
        public void SendBreak(int breakLength)
        {
            // SendBreak checks neither disposal nor the channel; an unbound terminal throws
            // NullReferenceException here.
            var prevState = this._sessionState;
            this.OnStateChanged(ShellSessionState.Sending);
            this._channel.SendBreak(breakLength);
            this.OnStateChanged(prevState);
        }

        /// <summary>
        /// Saves the current screen of the emulation to an image file in the specified file format.
        /// </summary>
        /// <param name="output">Stream to save the image to.</param>
        /// <param name="format">Specifies the image file format to use.</param>
        /// <param name="options">Specifies rendering options.</param>
        [SecuritySafeCritical]
        public void Save(Stream output, ScreenshotFileFormat format, ScreenshotOptions options)
        {
            if (output == null)
                throw new ArgumentNullException("output");

            this.VerifyVirtualTerminalNotDisposed();
            // The image uses the current font and the default palette instance, not the Palette
            // property.
            this._terminus.Save(output, format, options, _terminalFont, DefaultPalette.Instance);
        }

        /// <summary>
        /// Saves the current screen of the emulation to an image file in the specified file format.
        /// </summary>
        /// <param name="path">Path of the file to save the image to.</param>
        /// <param name="format">Specifies the image file format to use.</param>
        /// <param name="options">Specifies rendering options.</param>
        [SecuritySafeCritical]
        public void Save(string path, ScreenshotFileFormat format, ScreenshotOptions options)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            this.VerifyVirtualTerminalNotDisposed();
            // File.Create overwrites an existing file; the stream is disposed even when rendering
            // throws.
            using (var stream = File.Create(path))
                this.Save(stream, format, options);
        }

        /// <summary>
        /// Saves the current screen of the emulation to an image file in the specified file format.
        /// </summary>
        /// <param name="output">Stream to save the image to.</param>
        /// <param name="format">Specifies the image file format to use.</param>
        [SecuritySafeCritical]
        public void Save(Stream output, ScreenshotFileFormat format)
        {
            this.Save(output, format, ScreenshotOptions.None);
        }

        /// <summary>
        /// Saves the current screen of the emulation to an image file in the specified file format.
        /// </summary>
        /// <param name="path">Path of the file to save the image to.</param>
        /// <param name="format">Specifies the image file format to use.</param>
        [SecuritySafeCritical]
        public void Save(string path, ScreenshotFileFormat format)
        {
            this.Save(path, format, ScreenshotOptions.None);
        }

        /// <summary>
        /// Starts recording the input and output streams of the terminal.
        /// </summary>
        /// <param name="recorder">A TextWriter object to send the recording to.</param>
        public void StartRecording(TextWriter recorder)
        {
            // Replaces any current recorder without closing it.
            this._outputStream.Recorder = recorder;
        }

        /// <summary>
        /// Stops the currently active recording process if there is one and closes underlying stream.
        /// </summary>
        public void StopRecording()
        {
            this.StopRecording(true);
        }

        /// <summary>
        /// Stops the currently active recording process if there is one.
        /// </summary>
        /// <param name="close">Specifies whether to close the underlying I/O stream.</param>
        public void StopRecording(bool close)
        {
            // Only the writer currently set is closed; it is detached either way.
            if (close && this._outputStream.Recorder != null)
                this._outputStream.Recorder.Close();
            this._outputStream.Recorder = null;
        }

        /// <summary>
        /// Gets a value indicating whether the terminal is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return this._deviceIsDisposed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the terminal is bound to a channel.
        /// </summary>
        public bool IsBound
        {
            get
            {
                return this._channel != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the terminal session is not disconnected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // States other than Disconnected count as connected, including the initial default
                // state before any Attach.
                return this._sessionState != ShellSessionState.Disconnected;
            }
        }

        /// <summary>
        /// Gets the System.Drawing.Size representing the size of each character as specified by the current font character size.
        /// </summary>
        public Size CellSize
        {
            get 
            {
                return new Size(this._terminalFont.Width, this._terminalFont.Height);
            }
        }

        /// <summary>
        /// Gets the virtual screen of the terminal.
        /// </summary>
        public Screen Screen
        {
            get
            {
                return this._screen;
            }
        }

        /// <summary>
        /// Gets or sets the font of the terminal.
        /// </summary>
        public TerminalFont TerminalFont
        {
            get
            {
                return this._terminalFont;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                this.VerifyVirtualTerminalNotDisposed();
                this._terminalFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the color palette of the terminal.
        /// </summary>
        public TerminalColorPalette Palette
        {
            get
            {
                return this._terminus.Palette;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                this.VerifyVirtualTerminalNotDisposed();
                this._terminus.Palette = value;
            }
        }

        /// <summary>
        /// Gets the data received since the last successful Execute or WaitForData invocation.
        /// </summary>
        public string ReceivedData
        {
            get
            {
                return this._response;
            }
        }

        /// <summary>
        /// Defines the behavior of a character received when the cursor is at the last column. Auto-wrap or not.
        /// </summary>
        [Description("Defines the behavior of a character received when the cursor is at the last column. Auto-wrap or not.")]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool AutoWrap
        {
            get
            {
                // AutoWrapMode has more than two values; any value other than Off reads as true.
                return this._terminalSetup.AutoWrap != AutoWrapMode.Off;
            }
            set
            {
                // The current mode and the mode that a reset restores are set together.
                this._terminalSetup.AutoWrap = (value ? AutoWrapMode.On : AutoWrapMode.Off);
                this._terminalSetup.AutoWrapDefault = (value ? AutoWrapMode.Always : AutoWrapMode.Off);
            }
        }

        /// <summary>
        /// Specifies whether escape sequence of the Select Graphic Rendition also clears the color of the pen. True to persist last set color; false to reset color.
        /// </summary>
        [Description("Specifies whether escape sequence of the Select Graphic Rendition also clears the color of the pen. True to persist last set color; false to reset color.")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool PersistColorsOnSelectGraphicRendition
        {
            get
            {
                return this._terminalSetup.PersistColorsOnSelectGraphicRendition;
            }
            set
            {
                this._terminalSetup.PersistColorsOnSelectGraphicRendition = value;
            }
        }

        /// <summary>
        /// Gets or sets which break sequence to use - defines the behavior of the SendBreak method.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(BreakSequence.Default)]
        [Description("Gets or sets which break sequence to use - defines the behavior of the SendBreak method.")]
        public BreakSequence BreakSequence
        {
            get
            {
                return this._terminalSetup.BreakSequence;
            }
            set
            {
                this._terminalSetup.BreakSequence = value;
            }
        }

        /// <summary>
        /// Gets or sets the terminal name.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets the terminal name.")]
        [DefaultValue("cpterm")]
        public string TerminalName
        {
            get
            {
                return this._terminalSetup.TerminalName;
            }
            set
            {
                this._terminalSetup.TerminalName = value;
            }
        }

        /// <summary>
        /// Gets or sets the terminal type.
        /// </summary>
        [DefaultValue(TerminalType.Ansi)]
        [Description("Gets or sets the terminal type.")]
        [Category("Behavior")]
        public TerminalType TerminalType
        {
            get
            {
                return this._terminalSetup.TerminalType;
            }
            set
            {
                this._terminalSetup.TerminalType = value;
            }
        }

        /// <summary>
        /// Gets or sets the encoding of the terminal.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public System.Text.Encoding Encoding
        {
            get
            {
                return this._terminalSetup.Encoding;
            }
            set
            {
                this._terminalSetup.Encoding = value;
            }
        }

        /// <summary>
        /// Specifies whether to ignore cursor key mode change requests from the server. True to ignore cursor key mode change requests; false to allow.
        /// </summary>
        [DefaultValue(false)]
        [Description("Specifies whether to ignore cursor key mode change requests from the server. True to ignore cursor key mode change requests; false to allow.")]
        [Category("Behavior")]
        public bool IgnoreCursorKeyModeChange 
        {
            get
            {
                return this._terminalSetup.IgnoreCursorKeyModeChange;
            }
            set
            {
                this._terminalSetup.IgnoreCursorKeyModeChange = value;
            }
        }

        /// <summary>
        /// Indicates whether the local echo is enabled or disabled.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        [Description("Indicates whether the local echo is enabled or disabled.")]
        public bool LocalEcho
        {
            get
            {
                return this._terminalSetup.LocalEcho;
            }
            set
            {
                this._terminalSetup.LocalEcho = value;
            }
        }

        /// <summary>
        /// Specifies the new line type for outgoing data.
        /// </summary>
        [DefaultValue(TerminalNewLineType.Cr), Category("Behavior")]
        [Description("Specifies the new line type for outgoing data.")]
        public TerminalNewLineType NewLineType
        {
            get
            {
                return this._terminalSetup.NewLineType;
            }
            set
            {
                this._terminalSetup.NewLineType = value;
            }
        }

        /// <summary>
        /// Specifies the backspace key sequence for outgoing data.
        /// </summary>
        [Category("Keyboard"), DefaultValue(TerminalBackspaceKey.Backspace)]
        [Description("Specifies the backspace key sequence for outgoing data.")]
        public TerminalBackspaceKey BackspaceKey
        {
            get
            {
                return this._terminalSetup.BackspaceKey;
            }
            set
            {
                this._terminalSetup.BackspaceKey = value;
            }
        }

        /// <summary>
        /// Specifies the cursor key mode.
        /// </summary>
        [Category("Keyboard"), DefaultValue(TerminalCursorKeys.Normal)]
        [Description("Specifies the cursor key mode.")]
        public TerminalCursorKeys CursorKeys
        {
            get
            {
                return this._terminalSetup.CursorKeys;
            }
            set
            {
                this._terminalSetup.CursorKeys = value;
            }
        }

        /// <summary>
        /// Specifies the behavior of Home and End keys.
        /// </summary>
        [Category("Keyboard"), DefaultValue(TerminalHomeAndEndKeys.Standard)]
        [Description("Specifies the behavior of Home and End keys.")]
        public TerminalHomeAndEndKeys HomeAndEndKeys
        {
            get
            {
                return this._terminalSetup.HomeAndEndKeys;
            }
            set
            {
                this._terminalSetup.HomeAndEndKeys = value;
            }
        }

        /// <summary>
        /// Specifies the cursor style. Underlined, Block, or Invisible.
        /// </summary>
        [Category("Terminal Screen"), DefaultValue(TerminalCursorStyles.Underline)]
        [Description("Specifies the cursor style. Underlined, Block, or Invisible.")]
        public TerminalCursorStyles CursorStyles
        {
            get
            {
                return this._terminalSetup.CursorStyles;
            }
            set
            {
                this._terminalSetup.CursorStyles = value;
            }
        }

        /// <summary>
        /// Specifies the keys mode.
        /// </summary>
        [Category("Keyboard"), DefaultValue(TerminalKeysMode.EscNumberWithControlKeys)]
        [Description("Specifies the keys mode.")]
        public TerminalKeysMode KeysMode
        {
            get
            {
                return this._terminalSetup.KeysMode;
            }
            set
            {
                this._terminalSetup.KeysMode = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a CR character is implied in any received LF.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Gets or sets a value indicating whether a CR character is implied in any received LF.")]
        public bool ImplicitCarriageReturnInLinefeed
        {
            get
            {
                return this._terminalSetup.ImplicitCarriageReturnInLinefeed;
            }
            set
            {
                this._terminalSetup.ImplicitCarriageReturnInLinefeed = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to treat the incoming destructive backspace characters (7F)
        /// as non-destructive backspace (08). True to treat destructive backspace as non-destructive, false to allow destructive backspace.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Gets or sets a value indicating whether to treat the incoming destructive backspace characters (7F) as non-destructive backspace (08). True to treat destructive backspace as non-destructive, false to allow destructive backspace.")]
        public bool DestructiveBackspace
        {
            get
            {
                return this._terminalSetup.DestructiveBackspace;
            }
            set
            {
                this._terminalSetup.DestructiveBackspace = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to ignore incoming substitute characters (1A) or
        /// replace them with replaced by a question mark.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Gets or sets a value indicating whether to ignore incoming substitute characters (1A) or replace them with replaced by a question mark.")]
        public bool IgnoreSubstituteCharacter
        {
            get
            {
                return this._terminalSetup.IgnoreSubstituteCharacter;
            }
            set
            {
                this._terminalSetup.IgnoreSubstituteCharacter = value;
            }
        }

        /// <summary>
        /// Color scheme.
        /// </summary>
        [DefaultValue(TerminalColorScheme.Color)]
        [Category("Terminal Screen")]
        [Description("Color scheme.")]
        public TerminalColorScheme ColorScheme
        {
            get
            {
                return this._terminalSetup.ColorScheme;
            }
            set
            {
                this._terminalSetup.ColorScheme = value;
            }
        }

        /// <summary>
        /// Specifies the standard background color.
        /// </summary>
        [Category("Terminal Screen")]
        [Description("Specifies the standard background color.")]
        [DefaultValue(0)]
        public int BackColorIndex
        {
            get 
            {
                return this._terminalSetup.GetColorIndex(SchemeColorName.Background);
            }
            set
            {
                // Setting any single color index switches the scheme to Custom, so the change is
                // not overridden by a preset scheme.
                this._terminalSetup.SetColorIndex(SchemeColorName.Background, value);
                this._terminalSetup.ColorScheme = TerminalColorScheme.Custom;
            }
        }

        /// <summary>
        /// Specifies the standard foreground color.
        /// </summary>
        [Category("Terminal Screen")]
        [Description("Specifies the standard foreground color.")]
        [DefaultValue(7)]
        public int ForeColorIndex
        {
            get 
            {
                return this._terminalSetup.GetColorIndex(SchemeColorName.Foreground);
            }
            set
            {
                this._terminalSetup.SetColorIndex(SchemeColorName.Foreground, value);
                this._terminalSetup.ColorScheme = TerminalColorScheme.Custom;
            }
        }

        /// <summary>
        /// Specifies the bold text color.
        /// </summary>
        [Category("Terminal Screen")]
        [Description("Specifies the bold text color.")]
        [DefaultValue(14)]
        public int BoldTextColorIndex
        {
            get
            {
                return this._terminalSetup.GetColorIndex(SchemeColorName.Bold);
            }
            set
            {
                this._terminalSetup.SetColorIndex(SchemeColorName.Bold, value);
                this._terminalSetup.ColorScheme = TerminalColorScheme.Custom;
            }
        }

        /// <summary>
        /// Specifies the faint text color.
        /// </summary>
        [Category("Terminal Screen")]
        [Description("Specifies the faint text color.")]
        [DefaultValue(8)]
        public int GrayedTextColorIndex
        {
            get
            {
                return this._terminalSetup.GetColorIndex(SchemeColorName.Faint);
            }
            set
            {
                this._terminalSetup.SetColorIndex(SchemeColorName.Faint, value);
                this._terminalSetup.ColorScheme = TerminalColorScheme.Custom;
            }
        }

        /// <summary>
        /// Specifies the italic text color.
        /// </summary>
        [Category("Terminal Screen")]
        [Description("Specifies the italic text color.")]
        [DefaultValue(11)]
        public int ItalicTextColorIndex
        {
            get
            {
                return this._terminalSetup.GetColorIndex(SchemeColorName.Italic);
            }
            set
            {
                this._terminalSetup.SetColorIndex(SchemeColorName.Italic, value);
                this._terminalSetup.ColorScheme = TerminalColorScheme.Custom;
            }
        }

        /// <summary>
        /// Specifies the single underline text color.
        /// </summary>
        [Category("Terminal Screen")]
        [Description("Specifies the single underline text color.")]
        [DefaultValue(9)]
        public int SingleUnderlinedTextColorIndex
        {
            get
            {
                return this._terminalSetup.GetColorIndex(SchemeColorName.SingleUnderline);
            }
            set
            {
                this._terminalSetup.SetColorIndex(SchemeColorName.SingleUnderline, value);
                this._terminalSetup.ColorScheme = TerminalColorScheme.Custom;
            }
        }

        /// <summary>
        /// Specifies the double underline text color.
        /// </summary>
        [Category("Terminal Screen")]
        [Description("Specifies the double underline text color.")]
        [DefaultValue(9)]
        public int DoubleUnderlinedTextColorIndex
        {
            get
            {
                return this._terminalSetup.GetColorIndex(SchemeColorName.DoubleUnderline);
            }
            set
            {
                this._terminalSetup.SetColorIndex(SchemeColorName.DoubleUnderline, value);
                this._terminalSetup.ColorScheme = TerminalColorScheme.Custom;
            }
        }

        /// <summary>
        /// Specifies the normal cursor color index.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(10)]
        [Description("Specifies the normal cursor color index.")]
        [Category("Behavior")]
        public int NormalCursorColorIndex
        {
            get
            {
                return this._terminus.NormalCursorColorIndex;
            }
            set
            {
                this._terminus.NormalCursorColorIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the blinking text appereance.
        /// </summary>
        [DefaultValue(BlinkingText.LightBackColor)]
        [Description("Gets or sets the blinking text appereance.")]
        [Category("Appearance")]
        public BlinkingText BlinkingText
        {
            get
            {
                return this._terminalSetup.BlinkingText;
            }
            set
            {
                this._terminalSetup.BlinkingText = value;
            }
        }

        /// <summary>
        /// Sets the specified palette color to the color palette of the terminal. Use this method to define your own 
        /// color in runtime.
        /// </summary>
        /// <param name="palettleColorIndex">The color index in the palette.</param>
        /// <param name="color">The new color.</param>
        public void SetPaletteColor(int palettleColorIndex, Color color)
        {
            // Changes the palette instance in place, which affects every holder of the same
            // palette object.
            this._terminus.Palette.SetColor(palettleColorIndex, color);
        }

        /// <summary>
        /// Gets the color stored in the color palette of the terminal at the specified color index.
        /// </summary>
        /// <param name="palettleColorIndex">The color index in the palette.</param>
        /// <returns>The color that is stored at the specified palette color index.</returns>
        public Color GetPaletteColor(int palettleColorIndex)
        {
            return this._terminus.Palette.GetColor(palettleColorIndex);
        }
    }
}
