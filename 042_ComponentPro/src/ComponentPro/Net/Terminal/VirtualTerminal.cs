using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using ComponentPro.Net.Terminal.Interop;
using System.Threading;
// the connection factory the terminal casts to is IShellChannelFactory (TelnetClient, SshClient)
using ShellConnectionFactoryCore = ComponentPro.Net.Terminal.IShellChannelFactory;
// the text cursor a screen shot draws
using Cursor = ComponentPro.Net.Terminal.ScreenCursor;


namespace ComponentPro.Net.Terminal {
	/// <summary>
	/// Simulates terminal.
	/// </summary>
	public class VirtualTerminal : TerminalModel, IParserStateParent, IDataRecieverParent, ITerminal, IDisposable {
		private readonly DataReciever m_dataReciever;
		private readonly Screen m_screen;
#if TERMINAL_YMODEM
		private readonly FileTransfers transfers;
#endif
		private bool m_isDisposed;
		private TerminalFont terminalFont;
		private ParserState m_parserState;
		private readonly StringBuilder receivedData;
		private string m_inputForMatch;
		private TextWriter m_recorder;
		private readonly TerminalScreen screen;
		private readonly ShellWriter m_input;
		private readonly object Lock;
		private bool invokeFromCurrentThreads;
		private ShellSessionState state;

		/// <summary>Initializes new instance of the VirtualTerminal class.</summary>
		/// <param name="columns">Number of columns, must be greater than or equal to 1 and less than 1024.</param>
		/// <param name="rows">Number of rows, must be greater than or equal to 1 and less than 1024.</param>
		public VirtualTerminal(int columns, int rows) : this(columns, rows, 0) { }

		/// <summary>
		/// A Match that is always successful, returned for literal-text hits in ReadInternal.
		/// Callers may check only Success on it.
		/// </summary>
		private readonly Match DummyMatch = new Regex("1").Match("1");

		/// <summary>Initializes new instance of the VirtualTerminal class.</summary>
		/// <param name="columns">Number of columns, must be greater than or equal to 1 and less than 1024.</param>
		/// <param name="rows">Number of rows, must be greater than or equal to 1 and less than 1024.</param>
		/// <param name="historyMaxLength">Number of lines to store in history buffer. Must be greater than or equal to 0. Setting this
		/// value to 0 disables the history.</param>
		public VirtualTerminal(int columns, int rows, int historyMaxLength) {
			CheckScreen(columns, rows);
			if (historyMaxLength < 0) throw new ArgumentOutOfRangeException("historyMaxLength", historyMaxLength, "Argument is out of range of valid values.");
			// Values above 1000 are quietly clamped instead of throwing, so HistoryMaxLength never
			// exceeds 1000.
			if (historyMaxLength > 1000) historyMaxLength = 1000;
			Lock = new object();
			// m_screen must exist before ShellWriter, TerminalScreen and the ParserState setter
			// run, because they all read from it or push state into it.
			m_screen = new Screen(PaletteFactory.CreateDefault(), null, this, columns, rows, null);
			m_screen.HistoryMaxLength = historyMaxLength;
			m_dataReciever = new DataReciever();
			m_input = new ShellWriter(m_dataReciever, this, m_screen);
#if TERMINAL_YMODEM
			transfers = new FileTransfers(this, m_dataReciever, m_dataReciever, m_dataReciever);
#endif
			receivedData = new StringBuilder();
			screen = new TerminalScreen(m_screen, m_input.Encoder.SubstituteCharacters);
			// The setter, not the field, is used so the cloned state reaches the writer, the
			// receiver and both screens. This runs while m_parserState is still null, so the
			// same-instance check does not skip it.
			ParserState = new ParserState();
			terminalFont = TerminalFont.Default;
		}

		/// <summary>Attaches specified connection to the terminal and starts communication.</summary>
		/// <param name="factory">Shell connection factory.</param>
		public void Attach(IShellConnection factory) {
			if (factory == null) throw new ArgumentNullException("factory");
			CheckDisposed();
			if (m_dataReciever.IsBound) throw new TerminalException(TerminalExceptionStatus.OperationFailed, "The terminal is already bound to a channel.");
			// The cast throws InvalidCastException for any IShellConnection that does not derive
			// from ShellConnectionFactoryCore.
			AttachNotNull((ShellConnectionFactoryCore)factory);
		}

		/// <summary>
		/// The bound check is repeated under the lock because another thread may have attached
		/// after the unlocked check in Attach.
		/// </summary>
		private void AttachNotNull(ShellConnectionFactoryCore core) {
			lock (Lock) {
				CheckDisposed();
				if (m_dataReciever.IsBound) throw new TerminalException(TerminalExceptionStatus.OperationFailed, "The terminal is already bound to a channel.");
				// The channel is created with the current screen size and parser state, so changes
				// made to them before Attach reach the remote side at connect time.
				ShellChannel channel = core.CreateChannel(m_parserState, m_screen.Columns, m_screen.Rows);
				m_dataReciever.Bind(channel);
				OnStateChanged(ShellSessionState.Connected);
			}
		}

		private void CheckDisposed() {
			if (m_isDisposed) throw new ObjectDisposedException("VirtualTerminal");
		}

		internal static void CheckScreen(int columns, int rows) {
			if (columns <= 0 || columns >= 1024) throw new ArgumentOutOfRangeException("columns", columns, "Argument is out of range of valid values.");
			if (rows <= 0 || rows >= 1024) throw new ArgumentOutOfRangeException("rows", rows, "Argument is out of range of valid values.");
		}

		/// <summary>
		/// The target is resized to match before it is attached, so it never sees a size different
		/// from m_screen.
		/// </summary>
		internal void SetSubtituteCharacter(ComponentPro.Net.Terminal.Interop.IScreen screen) {
			screen.Resize(m_screen.Columns, m_screen.Rows);
			m_screen.TargetScreen = screen;
		}


		/// <summary>Unbinds the terminal from its channel and closes the object.</summary>
		public void Dispose() {
			if (!m_isDisposed) {
				m_isDisposed = true;
				m_screen.Dispose();
				m_dataReciever.Unbind();
				OnStateChanged(ShellSessionState.Disconnected);
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Waits until the pending data matches either the literal text or, when text is null, the
		/// regex. The scratch buffer is reset first, so a match never spans two calls. A negative
		/// timeout is treated as 0, meaning one wait with no time left rather than waiting forever.
		/// </summary>
		private Match ReadInternal(string text, Regex regex, int timeout) {
			CheckDisposed();
			m_inputForMatch = string.Empty;
			Match match = ReadInternal(text, regex, false);
			if (match.Success) return match;
			if (!m_dataReciever.IsBound) return Match.Empty;
			if (timeout < 0) timeout = 0;
			// The deadline is absolute, so each loop pass waits only for what remains. Example:
			// timeout 5000 at TickCount 1000 gives tickEnd 6000, and a pass starting at 4200 waits
			// 1800 ms.
			int tickEnd = Environment.TickCount + timeout;
			do {
				int ms = tickEnd - Environment.TickCount;
				int result = m_input.WaitFor(ms);
				// Zero and negative results from WaitFor both end the read with Match.Empty, so
				// the caller cannot tell a timeout from a failure.
				if (result < 0) return Match.Empty;
				if (result == 0) return Match.Empty;
				// New data is pulled into receivedData before matching again. With ignoreMs true,
				// a pass that brings nothing returns Match.Empty without re-running the match.
				m_input.ClearData(0, receivedData);
				match = ReadInternal(text, regex, true);
			} while (!match.Success);
			return match;
		}

		/// <summary>
		/// Moves everything in receivedData onto the end of m_inputForMatch and then matches
		/// against the whole text. On success, the text after the match goes back into
		/// receivedData, so the next read starts right after this match. Example: with "ab$ cd" and
		/// text "$", " cd" is pushed back and "ab$" stays.
		/// </summary>
		private Match ReadInternal(string text, Regex regex, bool ignoreMs) {
			// Read all data since last result.
			if (receivedData.Length > 0) {
				m_inputForMatch += receivedData.ToString();
				receivedData.Length = 0;
			} else if (ignoreMs) return Match.Empty;
			if (text == null) {
				Match match = regex.Match(m_inputForMatch);
				if (match.Success) {
					int pos = match.Index + match.Length;
					if (pos < m_inputForMatch.Length) {
						receivedData.Append(m_inputForMatch.Substring(pos));
						m_inputForMatch = m_inputForMatch.Remove(pos, m_inputForMatch.Length - pos);
					}
				}
				return match;
			} else {
				// IndexOf(string) uses the current culture. An empty text always matches at index
				// 0.
				int index = m_inputForMatch.IndexOf(text);
				if (index >= 0) {
					int pos = index + text.Length;
					if (pos < m_inputForMatch.Length) {
						receivedData.Append(m_inputForMatch.Substring(pos));
						m_inputForMatch = m_inputForMatch.Remove(pos, m_inputForMatch.Length - pos);
					}
					// A literal match has no Regex result to return, so a fixed successful Match
					// stands for success. Its Index and Value do not describe the found text.
					return DummyMatch;
				}
				return Match.Empty;
			}
		}

		internal void OnDisconnected(System.EventArgs e) {
			if (Disconnected != null) Disconnected(this, e);
		}

		/// <summary>
		/// Does not use the incoming size. It always reports 0 columns and either 10 or 11 rows,
		/// choosing 11 only when rows equals 3.
		/// </summary>
		void IParserStateParent.ResizeScreen(ref int columns, ref int rows) {
			if (rows != 3) {
				rows = 10;
				columns = 0;
			} else {
				rows = 11;
				columns = 0;
			}
		}

		void IParserStateParent.FocusOut() { }

		void IParserStateParent.FocusIn() { }

		/// <summary>
		/// A resize request raises RemoteResize first and then the general
		/// ServerInstructionReceived event. Both are raised for the same instruction.
		/// </summary>
		void IParserStateParent.ServerInstructionReceived(ServerInstructionReceivedEventArgs e) {
			if (e.Action == RequestedAction.ResizeScreen) {
				EventHandler<RemoteResizeEventArgs> handler = RemoteResize;
				if (handler != null) handler(this, new RemoteResizeEventArgs(e.Number, e.Number2));
			}
			EventHandler <ServerInstructionReceivedEventArgs> h = ServerInstructionReceived;
			if (h != null) h(this, e);
		}

		void IParserStateParent.BeginSynchronized() { }
		void IDataRecieverParent.ChannelDisconnected() { OnDisconnected(EventArgs.Empty); }
		/// <summary>
		/// Rethrows the channel error on whatever thread reports the failure, which is the
		/// receiver's thread rather than the caller's.
		/// </summary>
		void IDataRecieverParent.ChannelFailed(System.Exception error) { throw error; }

		/// <summary>
		/// Saves screen to stream using given file format.
		/// </summary>
		/// <param name="output">Stream to store data to.</param>
		/// <param name="format">Image format.</param>
		[SecuritySafeCritical]
		public void Save(Stream output, ScreenshotFileFormat format) {
			Save(output, format, ScreenshotOptions.None);
		}


		/// <summary>
		/// Saves screen to file using given file format. If file exists it is overwritten.
		/// </summary>
		/// <param name="path">File to store data to.</param>
		/// <param name="format">Image format.</param>
		[SecuritySafeCritical]
		public void Save(string path, ScreenshotFileFormat format) {
			Save(path, format, ScreenshotOptions.None);
		}

		/// <summary>
		/// Saves screen to stream using given file format.
		/// </summary>
		/// <param name="output">Stream to store data to.</param>
		/// <param name="format">Image format.</param>
		/// <param name="options">Screen to image conversion options.</param>
		[SecuritySafeCritical]
		public void Save(Stream output, ScreenshotFileFormat format, ScreenshotOptions options) {
			if (output == null) throw new ArgumentNullException("output");
			CheckDisposed();
			m_screen.Save(output, format, options, TerminalFont, Cursor.Default);
		}


		/// <summary>
		/// Saves screen to file using given file format. If file exists it is overwritten.
		/// </summary>
		/// <param name="path">File to store data to.</param>
		/// <param name="format">Image format.</param>
		/// <param name="options">Screen to image conversion options.</param>
		[SecuritySafeCritical]
		public void Save(string path, ScreenshotFileFormat format, ScreenshotOptions options) {
			if (path == null) throw new ArgumentNullException("path");
			CheckDisposed();
			// FileMode.Create truncates an existing file. FileShare.Read lets other readers open
			// the file while it is being written.
			using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read)) {
				Save(stream, format, options);
			}
		}

		/// <summary>
		/// Sets number of columns (horizontal size) and number of rows (vertical size) of the screen.
		/// </summary>
		/// <param name="columns">Number of columns.</param>
		/// <param name="rows">Number of rows.</param>
		public void SetScreenSize(int columns, int rows) {
			// This repeats the range rules in CheckScreen: 1 to 1023 for both columns and rows.
			if (columns <= 0 || columns >= 1024) throw new ArgumentOutOfRangeException("columns", columns, "Argument is out of range of valid values.");
			if (rows <= 0 || rows >= 1024) throw new ArgumentOutOfRangeException("rows", rows, "Argument is out of range of valid values.");
			CheckDisposed();
			m_screen.SetScreenSize(columns, rows);
		}


		/// <summary>
		/// Detaches terminal from shell.
		/// </summary>
		public void Detach() {
			lock (Lock) {
				CheckDisposed();
				if (m_dataReciever.IsBound) {
					m_dataReciever.Unbind();
					OnStateChanged(ShellSessionState.Disconnected);
				}
			}
		}

		/// <summary>
		/// Gets number of pixels in terminal screen cell.
		/// </summary>
		/// <value>Number of pixels in terminal screen cell.</value>
		public Size CellSize { get { return new Size(terminalFont.Width, terminalFont.Height); } }

		/// <summary>
		/// Gets actual current number of lines in history buffer.
		/// </summary>
		/// <value>Number of lines in history buffer.</value>
		[
		Description("History buffer length (0..HistoryMaxLength)."),
		]
		public int HistoryLength { get { return m_screen.LineHistoryLength; } }

		/// <summary>Gets value indicating whether the object is closed.</summary>
		/// <value>True if terminal is closed; false if terminal is still active.</value>
		public bool IsDisposed { get { return m_isDisposed; } }

		internal ParserState ParserState {
			get { return m_parserState; }
			set {
				if (value == null) throw new ArgumentNullException("value");
				CheckDisposed();
				// Reference comparison skips the clone when the same instance is assigned again.
				// Any other instance is cloned, so later changes to the caller's object do not
				// affect the terminal.
				if ((object)m_parserState == (object)value) return;
				m_parserState = value.CloneInternal2();
				m_input.SetParserState(m_parserState);
				m_dataReciever.SetParserState(m_parserState);
				m_screen.SetParserState(m_parserState);
				screen.SetParserState(m_parserState);
			}
		}

		/// <summary>Gets or sets palette used to draw characters in the screen.</summary>
		/// <value>Terminal palette. It can not be null value.</value>
		public TerminalPalette Palette {
			get { return m_screen.Palette; }
			set {
				if (value == null) throw new ArgumentNullException("value");
				CheckDisposed();
				m_screen.Palette = value;
			}
		}

		/// <summary>
		/// Gets or sets text writer that records all data received from the remote terminal.
		/// </summary>
		/// <value>Optional writer that records all data received from the remote terminal.</value>
		public TextWriter Recorder {
			get { return m_recorder; }
			set {
				// The recorder is not closed or disposed here. Assigning null is allowed and is
				// passed on to the writer.
				m_recorder = value;
				m_input.SetRecorder(value);
			}
		}

		/// <summary>Gets the terminal screen.</summary>
		public TerminalScreen Screen { get { return screen; } }

		/// <summary>
		/// Gets or sets the font used to draw text in terminal.
		/// </summary>
		/// <value>Font used to draw text.</value>
		public TerminalFont TerminalFont {
			get { return terminalFont; }
			set {
				if (value == null) throw new ArgumentNullException("value");
				CheckDisposed();
				terminalFont = value;
			}
		}

		/// <summary>
		/// Gets FileTransfers object used to manage file transfers.
		/// </summary>
#if TERMINAL_YMODEM
		public FileTransfers Transfers { get { return transfers; } }
#endif

		/// <summary>
		/// Occurs when instruction is received from terminal server.
		/// </summary>
		public event EventHandler<ServerInstructionReceivedEventArgs> ServerInstructionReceived;

		/// <summary>
		/// Occurs when data block is received from terminal server.
		/// </summary>
		public event EventHandler<DataReceivedEventArgs> DataReceived {
			add { m_input.Received += value; }
			remove { m_input.Received -= value; }
		}

		/// <summary>
		/// Occurs when terminal communication session is ended.
		/// </summary>
		public event EventHandler Disconnected;

		/// <summary>
		/// Occurs when remote terminal requests to change screen size.
		/// </summary>
		public event EventHandler<RemoteResizeEventArgs> RemoteResize;

		AsyncOperation invokeTarget;

		/// <summary>
		/// Returns invocation target that is used to raise events from other threads.
		/// </summary>
		private AsyncOperation InvokeTarget {
			get { return invokeTarget; }
			set { invokeTarget = value; }
		}

		/// <summary>
		/// Indicates whether events must be invoked from current thread.
		/// </summary>
		public bool InvokeFromCurrentThreads {
			get { return invokeFromCurrentThreads; }
			set { invokeFromCurrentThreads = value; }
		}

		/// <summary>
		/// Occurs when session state changes.
		/// </summary>
		public event EventHandler<ShellSessionStateChangedEventArgs> StateChanged;

		/// <summary>
		/// Occurs when session state changes.
		/// </summary>
		protected virtual void OnStateChanged(object sender, ShellSessionStateChangedEventArgs e) {
			if (StateChanged != null) StateChanged(this, e);
		}
		/// <summary>
		/// Repeated transitions to the same state raise no event. The initial value is the enum
		/// default until the first change.
		/// </summary>
		internal void OnStateChanged(ShellSessionState state) {
			if (this.state == state) return;
			ShellSessionState oldState = this.state;
			this.state = state;
			OnStateChanged(this, new ShellSessionStateChangedEventArgs(oldState, state, invokeTarget));
		}

		/// <summary>Initializes new instance of the VirtualTerminal class and attaches the specified connection.</summary>
		/// <param name="connection">Shell connection.</param>
		/// <param name="columns">Number of columns.</param>
		/// <param name="rows">Number of rows.</param>
		public VirtualTerminal(IShellConnection connection, int columns, int rows) : this(columns, rows, 0) {
			// If Attach fails, the half-built terminal is disposed so its screen is released
			// before the exception is rethrown.
			try {
				Attach(connection);
			} catch {
				Dispose();
				throw;
			}
		}

		/// <summary>Initializes new instance of the VirtualTerminal class with 80 columns and 25 rows and attaches the specified connection.</summary>
		/// <param name="connection">Shell connection.</param>
		public VirtualTerminal(IShellConnection connection) : this(connection, 80, 25) { }

		/// <summary>Detects the command prompt.</summary>
		public void DetectPrompt() {
			m_input.DetectPrompt();
		}

		/// <summary>Keeps the session alive.</summary>
		public void KeepAlive() {
			m_input.KeepAlive();
		}

		/// <summary>Sends text to the remote terminal.</summary>
		public void Send(string text) {
			m_input.Send(text);
		}

		/// <summary>Sends a key to the remote terminal.</summary>
		public void Send(ConsoleKeyInfo key) {
			m_input.Send(key);
		}

		/// <summary>Sends a function key to the remote terminal.</summary>
		public void Send(FunctionKey key) {
			m_input.Send(key);
		}

		/// <summary>Sends a function key with modifiers to the remote terminal.</summary>
		public void Send(FunctionKey key, ConsoleModifiers modifiers) {
			m_input.Send(key, modifiers);
		}

		/// <summary>Sends a key with modifiers to the remote terminal.</summary>
		public void Send(ConsoleKey key, ConsoleModifiers modifiers) {
			m_input.Send(key, modifiers);
		}

		/// <summary>Sends a break signal.</summary>
		public void SendBreak(int breakLength) {
			m_input.SendBreak(breakLength);
		}

		/// <summary>Sends raw data to the remote terminal.</summary>
		public void SendData(byte[] data, int offset, int count) {
			m_input.SendData(data, offset, count);
		}

		/// <summary>Sends a command to the remote terminal.</summary>
		public void SendCommand(string command) {
			m_input.SendCommand(command);
		}

		/// <summary>Reads one character.</summary>
		public char ReadChar() {
			return m_input.ReadChar();
		}

		/// <summary>Reads one line.</summary>
		public string ReadLine() {
			return m_input.ReadLine();
		}

		/// <summary>Reads data until the specified event occurs.</summary>
		public string ReadUntil(ScriptEvent scriptEvent) {
			return m_input.ReadUntil(scriptEvent);
		}

		/// <summary>Reads data until one of the specified events occurs.</summary>
		public string ReadUntil(params ScriptEvent[] events) {
			return m_input.ReadUntil(events);
		}

		/// <summary>Reads data until the prompt is received.</summary>
		public string ReadUntilPrompt() {
			return m_input.ReadUntilPrompt();
		}

		/// <summary>Waits for the specified event.</summary>
		public ScriptMatch WaitFor(ScriptEvent evt) {
			return m_input.WaitFor(evt);
		}

		/// <summary>Waits for one of the specified events.</summary>
		public ScriptMatch WaitFor(params ScriptEvent[] events) {
			return m_input.WaitFor(events);
		}

		/// <summary>Waits for data using ShellTimeout.</summary>
		public ShellProcessingResult WaitForData() {
			return m_input.WaitForData(ShellTimeout);
		}

		/// <summary>Waits for data using the specified timeout.</summary>
		public ShellProcessingResult WaitForData(int timeout) {
			return m_input.WaitForData(timeout);
		}

		/// <summary>Checks whether the specified event has occurred.</summary>
		public ScriptMatch CheckFor(ScriptEvent scriptEvent) {
			return m_input.CheckFor(scriptEvent);
		}

		/// <summary>Checks whether one of the specified events has occurred.</summary>
		public ScriptMatch CheckFor(params ScriptEvent[] events) {
			return m_input.CheckFor(events);
		}

		/// <summary>Gets or sets a value indicating whether the prompt is matched automatically.</summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public bool AutoMatchPrompt {
			get { return m_input.AutoMatchPrompt; }
			set { m_input.AutoMatchPrompt = value; }
		}

		/// <summary>Gets the final exit code.</summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public int? FinalExitCode { get { return m_input.FinalExitCode; } }

		/// <summary>Indicates whether to hold received data in DataReceived.</summary>
		[
		Description("Indicates whether to hold received data in DataReceived."),
		DefaultValue(true)
		]
		public bool HoldReceivedData {
			get { return m_input.HoldReceivedData; }
			set { m_input.HoldReceivedData = value; }
		}

		/// <summary>Gets the last result.</summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public ScriptMatch LastResult { get { return m_input.LastResult; } }

		/// <summary>Gets or sets the sequence that is used to detect command prompt.</summary>
		[
		DefaultValue((string)null),
		Description("Specifies the sequence that is used to detect command prompt.")
		]
		public string Prompt {
			get { return m_input.Prompt; }
			set { m_input.Prompt = value; }
		}

		/// <summary>Gets the received data.</summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public string ReceivedData { get { return m_input.ReceivedData; } }

		/// <summary>Gets or sets the timeout, in milliseconds, for receiving data.</summary>
		[
		DefaultValue(60000),
		Description("Specifies the timeout, in milliseconds, for receiving data.")
		]
		public int ShellTimeout {
			get { return m_input.Timeout; }
			set { m_input.Timeout = value; }
		}

		/// <summary>Indicates whether the read methods remove the prompt or end-of-line from the returned value.</summary>
		[
		Description("Indicates whether the read methods to remove the prompt or end-of-line from the returned value."),
		DefaultValue(true)
		]
		public bool TrimReadUntilResponse {
			get { return m_input.TrimResponse; }
			set { m_input.TrimResponse = value; }
		}

		[
		EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false)
		]
		object ITerminal.ShellObject { get { return m_input; } }

		/// <summary>Sends a command, waits for one of the specified events and returns the received data.</summary>
		public string Execute(string command, params ScriptEvent[] events) {
			// The WaitFor result is thrown away. The data returned is whatever ReceivedData holds
			// afterwards, even if no event matched.
			SendCommand(command);
			WaitFor(events);
			return ReceivedData;
		}

		/// <summary>Gets a value indicating whether the session is connected.</summary>
		public virtual bool IsConnected { get { return state != ShellSessionState.Disconnected; } }

		/// <summary>Gets a value indicating whether the terminal is bound to a channel.</summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool IsBound { get { return m_dataReciever != null && m_dataReciever.IsBound; } }

		/// <summary>Gets or sets the terminal name.</summary>
		public string TerminalName {
			get { return m_parserState.TerminalName; }
			// This and the following setters change the shared parser state directly. There is no
			// disposed check or null check, and whether a change affects a channel that is already
			// attached depends on when the parser reads the value.
			set { m_parserState.TerminalName = value; }
		}

		/// <summary>Gets or sets the terminal type.</summary>
		public TerminalType TerminalType {
			get { return m_parserState.TerminalType; }
			set { m_parserState.TerminalType = value; }
		}

		/// <summary>Gets or sets the encoding.</summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public Encoding Encoding {
			get { return m_parserState.Encoding; }
			set { m_parserState.Encoding = value; }
		}

		/// <summary>Gets or sets a value indicating whether Telnet escapes carriage return.</summary>
		public bool TelnetEscapesCarriageReturn {
			get { return m_parserState.TelnetEscapesCarriageReturn; }
			set { m_parserState.TelnetEscapesCarriageReturn = value; }
		}

		/// <summary>Gets or sets a value indicating whether text wraps automatically.</summary>
		public bool AutoWrap {
			get { return m_parserState.AutoWrapMode != AutoWrapMode.Off; }
			// Turning wrap on also sets the pending mode to Delayed. Turning it off clears both,
			// so the two never disagree about whether wrapping is off.
			set {
				m_parserState.AutoWrapMode = value ? AutoWrapMode.On : AutoWrapMode.Off;
				m_parserState.PendingAutoWrapMode = value ? AutoWrapMode.Delayed : AutoWrapMode.Off;
			}
		}

		/// <summary>Gets or sets the break sequence.</summary>
		public BreakSequence BreakSequence {
			get { return m_parserState.BreakSequence; }
			set { m_parserState.BreakSequence = value; }
		}

		/// <summary>Gets or sets a value indicating whether local echo is on.</summary>
		public bool LocalEcho {
			get { return m_parserState.LocalEcho; }
			set { m_parserState.LocalEcho = value; }
		}

		/// <summary>Gets or sets the new line type.</summary>
		public TerminalNewLineType NewLineType {
			get { return m_parserState.NewLineType; }
			set { m_parserState.NewLineType = value; }
		}

		/// <summary>Gets or sets the backspace key.</summary>
		public TerminalBackspaceKey BackspaceKey {
			get { return m_parserState.BackspaceKey; }
			set { m_parserState.BackspaceKey = value; }
		}

		/// <summary>Gets or sets the cursor keys.</summary>
		public TerminalCursorKeys CursorKeys {
			get { return m_parserState.CursorKeys; }
			set { m_parserState.CursorKeys = value; }
		}

		/// <summary>Gets or sets a value indicating whether cursor key mode changes are ignored.</summary>
		public bool IgnoreCursorKeyModeChange {
			get { return m_parserState.IgnoreCursorKeyModeChange; }
			set { m_parserState.IgnoreCursorKeyModeChange = value; }
		}

		/// <summary>Gets or sets the home and end keys.</summary>
		public TerminalHomeAndEndKeys HomeAndEndKeys {
			get { return m_parserState.HomeAndEndKeys; }
			set { m_parserState.HomeAndEndKeys = value; }
		}

		/// <summary>Gets or sets the cursor styles.</summary>
		public TerminalCursorStyles CursorStyles {
			get { return m_parserState.CursorStyles; }
			set { m_parserState.CursorStyles = value; }
		}

		/// <summary>Gets or sets the keys mode.</summary>
		public TerminalKeysMode KeysMode {
			get { return m_parserState.KeysMode; }
			set { m_parserState.KeysMode = value; }
		}

		/// <summary>Gets or sets a value indicating whether a line feed implies carriage return.</summary>
		public bool ImplicitCarriageReturnInLinefeed {
			get { return m_parserState.ImplicitCarriageReturnInLinefeed; }
			set { m_parserState.ImplicitCarriageReturnInLinefeed = value; }
		}

		/// <summary>Gets or sets a value indicating whether backspace is destructive.</summary>
		public bool DestructiveBackspace {
			get { return m_parserState.DestructiveBackspace; }
			set { m_parserState.DestructiveBackspace = value; }
		}

		/// <summary>Gets or sets a value indicating whether the substitute character is ignored.</summary>
		public bool IgnoreSubstituteCharacter {
			get { return m_parserState.IgnoreSubstituteCharacter; }
			set { m_parserState.IgnoreSubstituteCharacter = value; }
		}

		/// <summary>Gets or sets a value indicating whether colors persist on select graphic rendition.</summary>
		public bool PersistColorsOnSelectGraphicRendition {
			get { return m_parserState.PersistColorsOnSelectGraphicRendition; }
			set { m_parserState.PersistColorsOnSelectGraphicRendition = value; }
		}

		/// <summary>Gets or sets the color scheme.</summary>
		public TerminalColorScheme ColorScheme {
			get { return m_parserState.ColorScheme; }
			set { m_parserState.ColorScheme = value; }
		}

		/// <summary>Gets or sets the blinking text mode.</summary>
		public BlinkingText BlinkingText {
			get { return m_parserState.BlinkingText; }
			set { m_parserState.BlinkingText = value; }
		}

		/// <summary>Gets or sets the background color index.</summary>
		public int BackColorIndex {
			get { return m_parserState.GetSchemeColor(SchemeColorName.Background); }
			// Setting any single scheme color switches ColorScheme to Custom, so the change is
			// kept instead of being overwritten by a named scheme.
			set {
				m_parserState.SetSchemeColor(SchemeColorName.Background, value);
				m_parserState.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>Gets or sets the foreground color index.</summary>
		public int ForeColorIndex {
			get { return m_parserState.GetSchemeColor(SchemeColorName.Foreground); }
			set {
				m_parserState.SetSchemeColor(SchemeColorName.Foreground, value);
				m_parserState.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>Gets or sets the bold text color index.</summary>
		public int BoldTextColorIndex {
			get { return m_parserState.GetSchemeColor(SchemeColorName.Bold); }
			set {
				m_parserState.SetSchemeColor(SchemeColorName.Bold, value);
				m_parserState.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>Gets or sets the grayed text color index.</summary>
		public int GrayedTextColorIndex {
			get { return m_parserState.GetSchemeColor(SchemeColorName.Faint); }
			set {
				m_parserState.SetSchemeColor(SchemeColorName.Faint, value);
				m_parserState.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>Gets or sets the italic text color index.</summary>
		public int ItalicTextColorIndex {
			get { return m_parserState.GetSchemeColor(SchemeColorName.Italic); }
			set {
				m_parserState.SetSchemeColor(SchemeColorName.Italic, value);
				m_parserState.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>Gets or sets the single underlined text color index.</summary>
		public int SingleUnderlinedTextColorIndex {
			get { return m_parserState.GetSchemeColor(SchemeColorName.SingleUnderline); }
			set {
				m_parserState.SetSchemeColor(SchemeColorName.SingleUnderline, value);
				m_parserState.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>Gets or sets the double underlined text color index.</summary>
		public int DoubleUnderlinedTextColorIndex {
			get { return m_parserState.GetSchemeColor(SchemeColorName.DoubleUnderline); }
			set {
				m_parserState.SetSchemeColor(SchemeColorName.DoubleUnderline, value);
				m_parserState.ColorScheme = TerminalColorScheme.Custom;
			}
		}

		/// <summary>Gets or sets the normal cursor color index.</summary>
		public int NormalCursorColorIndex {
			get { return m_screen.NormalCursorColorIndex; }
			set { m_screen.NormalCursorColorIndex = value; }
		}
	}
} // ComponentPro.Net.Terminal namespace
