using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ComponentPro.Net;

// Written from its callers (VirtualTerminal's m_input, TerminalControl's ScriptShellEngine): the terminal's writer
// and reader. It sends text, commands and keys over the data receiver, and reads through TerminalScript's wait loop,
// which runs the received data through the screen's parser and evaluates the script events on it.
namespace ComponentPro.Net.Terminal
{
	internal class ShellWriter
	{
		private readonly DataReciever receiver;
		private readonly object parent;
		private readonly Screen screen;
		private readonly TerminalScript script;
		private readonly ShellEncoder encoder;
		private readonly StringBuilder heldData = new StringBuilder();
		private readonly EscapeSequenceDecoder decoder = new EscapeSequenceDecoder(new TerminalCharset());
		private readonly object readLock = new object();
		private TerminalSettings parserState;
		private ShellChannel reportedChannel;
		private System.Threading.Thread processing;
		private volatile bool processingStopped;
		private TextWriter recorder;
		private int? finalExitCode;

		public ShellWriter(DataReciever receiver, object parent, Screen screen)
		{
			this.receiver = receiver;
			this.parent = parent;
			this.screen = screen;
			script = new TerminalScript(Poll, Read, screen.Console);
			encoder = new ShellEncoder(new BatchingScreenHost(screen));
			screen.Resized += (sender, e) => receiver.SetTerminalSize(screen.Columns, screen.Rows);
			HoldReceivedData = true;
			TrimResponse = true;
		}

		/// <summary>The key encoder and the host that text written to the screen goes through.</summary>
		public ShellEncoder Encoder { get { return encoder; } }

		public event EventHandler<DataReceivedEventArgs> Received;

		public void SetParserState(TerminalSettings state) { parserState = state; }

		public void SetRecorder(TextWriter writer) { recorder = writer; }

		#region Receiving

		/// <summary>Positive when data came within the time, 0 when none came, negative when the channel is closed.</summary>
		private int Poll(int milliseconds)
		{
			int result = receiver.Poll(milliseconds);
			ShellChannel channel = receiver.Channel;
			if (result < 0 && channel != null && channel != reportedChannel)
			{
				// the end of a channel is reported once
				reportedChannel = channel;
				finalExitCode = receiver.ExitCode;
				OnClosed();
			}
			return result;
		}

		/// <summary>Tells the terminal that its channel has closed.</summary>
		protected virtual void OnClosed()
		{
			if (parent is IDataRecieverParent) ((IDataRecieverParent)parent).ChannelDisconnected();
		}

		/// <summary>Runs the received data through the screen on a thread of its own until stopped or the channel ends.</summary>
		public void StartProcessing()
		{
			if (processing != null) return;
			processingStopped = false;
			processing = new System.Threading.Thread(() =>
			{
				while (!processingStopped && receiver.IsBound && receiver.Channel != reportedChannel)
				{
					try
					{
						if (!ProcessPending(100)) System.Threading.Thread.Sleep(10);
					}
					catch (Exception e)
					{
						// a channel closed under the thread (the terminal detached or disposed) ends it quietly
						if (!receiver.IsBound || !OnProcessingFailed(e)) break;
					}
				}
			});
			processing.IsBackground = true;
			processing.Name = "terminal processing";
			processing.Start();
		}

		/// <summary>Stops the processing thread; while it ends, the given action runs (the control's queued UI calls).</summary>
		public void StopProcessing(Action whileWaiting)
		{
			System.Threading.Thread thread = processing;
			processing = null;
			if (thread == null) return;
			processingStopped = true;
			while (!thread.Join(20))
				if (whileWaiting != null) whileWaiting();
			if (whileWaiting != null) whileWaiting();
		}

		/// <summary>An error on the processing thread; returns whether processing goes on.</summary>
		protected virtual bool OnProcessingFailed(Exception error)
		{
			if (parent is IDataRecieverParent) ((IDataRecieverParent)parent).ChannelFailed(error);
			return false;
		}

		/// <summary>Reads the received text, records it, holds it and raises Received.</summary>
		private string Read()
		{
			string text = receiver.Read();
			if (text.Length == 0) return text;
			if (recorder != null) recorder.Write(text);
			if (HoldReceivedData) lock (heldData) heldData.Append(text);
			EventHandler<DataReceivedEventArgs> handler = Received;
			if (handler != null) handler(this, new DataReceivedEventArgs(text, decoder.Strip(new StringBuilder(text))));
			return text;
		}

		/// <summary>Runs the data received so far through the screen (what a control does between reads).</summary>
		public bool ProcessPending(int milliseconds)
		{
			if (!System.Threading.Monitor.TryEnter(readLock)) return false;
			try
			{
				if (Poll(milliseconds) <= 0) return false;
				screen.Write(Read());
				Written();
				return true;
			}
			finally
			{
				System.Threading.Monitor.Exit(readLock);
			}
		}

		/// <summary>
		/// The wait loop writes to the screen's parser directly; the host in front of the screen (BatchingScreenHost, which
		/// TerminalScreen reads the cursor from) takes the cursor's new place, and the screen is redrawn.
		/// </summary>
		private void Written()
		{
			encoder.SubstituteCharacters.SetCursorPosition(screen.CursorLeft, screen.CursorTop);
			screen.Invalidate();
		}

		/// <summary>Waits for data: positive when it came, 0 on timeout, negative when the channel closed.</summary>
		public int WaitFor(int milliseconds)
		{
			return Poll(milliseconds);
		}

		/// <summary>Moves the held received data (from the given index on) into the builder.</summary>
		public void ClearData(int index, StringBuilder output)
		{
			if (Poll(0) > 0) screen.Write(Read());
			lock (heldData)
			{
				if (index < heldData.Length) output.Append(heldData.ToString(index, heldData.Length - index));
				heldData.Length = Math.Min(index, heldData.Length);
			}
		}

		public ScriptMatch WaitFor(ScriptEvent scriptEvent)
		{
			lock (readLock)
			{
				script.Prompt = Prompt;
				script.Timeout = Timeout;
				try
				{
					return script.WaitFor(AutoMatchPrompt && Prompt != null ? ScriptEvent.Or(scriptEvent, ScriptEvent.Prompt) : scriptEvent);
				}
				finally
				{
					Written();
				}
			}
		}

		public ScriptMatch WaitFor(params ScriptEvent[] events)
		{
			return WaitFor(ScriptEvent.Or(events));
		}

		/// <summary>Checks the events on the data already received, without waiting.</summary>
		public ScriptMatch CheckFor(ScriptEvent scriptEvent)
		{
			int timeout = Timeout;
			try
			{
				Timeout = 0;
				return WaitFor(ScriptEvent.Or(scriptEvent, ScriptEvent.Timeout));
			}
			finally
			{
				Timeout = timeout;
			}
		}

		public ScriptMatch CheckFor(params ScriptEvent[] events)
		{
			return CheckFor(ScriptEvent.Or(events));
		}

		public ShellProcessingResult WaitForData(int timeout)
		{
			lock (readLock)
			{
				int result = Poll(timeout);
				if (result < 0) return ShellProcessingResult.Disconnected;
				if (result == 0) return ShellProcessingResult.NoDataAvailable;
				screen.Write(Read());
				Written();
				return ShellProcessingResult.DataReceived;
			}
		}

		public string ReadUntil(ScriptEvent scriptEvent)
		{
			ScriptMatch match = WaitFor(scriptEvent);
			string text = ReceivedData;
			if (TrimResponse && match.IsPrompt) return TrimPrompt(text);
			return text;
		}

		public string ReadUntil(params ScriptEvent[] events)
		{
			return ReadUntil(ScriptEvent.Or(events));
		}

		public string ReadUntilPrompt()
		{
			if (Prompt == null)
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot perform operation, please specify the Prompt property first.");
			WaitFor(ScriptEvent.Prompt);
			return TrimResponse ? TrimPrompt(ReceivedData) : ReceivedData;
		}

		private string TrimPrompt(string text)
		{
			int index = text.LastIndexOf(Prompt, StringComparison.Ordinal);
			return index >= 0 && index + Prompt.Length == text.Length ? text.Substring(0, index) : text;
		}

		public string ReadLine()
		{
			string line = ReadUntil(ScriptEvent.Line);
			return TrimResponse ? line.TrimEnd('\r', '\n') : line;
		}

		public char ReadChar()
		{
			string text = ReadUntil(ScriptEvent.AnyText);
			return text.Length > 0 ? text[text.Length - 1] : '\0';
		}

		/// <summary>Takes the text before the cursor on its line as the prompt once the output has been quiet for a while.</summary>
		public void DetectPrompt()
		{
			lock (readLock)
			{
				while (WaitForData(500) == ShellProcessingResult.DataReceived) { }
				TerminalScript.Console console = screen.Console;
				string line = console.ConsoleTextAtCursor(console.CursorTop, 0, console.CursorLeft);
				if (line.Trim().Length > 0) Prompt = line;
			}
		}

		public ScriptMatch LastResult { get { return script.LastResult; } }

		public string ReceivedData { get { return script.ReceivedData; } }

		public string Prompt { get; set; }

		public int Timeout { get; set; } = 60000;

		public bool AutoMatchPrompt { get; set; }

		public bool HoldReceivedData { get; set; }

		public bool TrimResponse { get; set; }

		/// <summary>The exit code of the channel once it has closed.</summary>
		public int? FinalExitCode { get { return finalExitCode; } }

		#endregion

		#region Sending

		public void Send(string text)
		{
			if (text == null) throw new ArgumentNullException("text");
			receiver.Write(text);
			if (parserState != null && parserState.LocalEcho) screen.Write(text);
		}

		public void SendCommand(string command)
		{
			if (command == null) throw new ArgumentNullException("command");
			Send(command + (parserState != null ? parserState.GetNewLine() : "\r"));
		}

		public void Send(ConsoleKeyInfo key)
		{
			Send(encoder.Keys.Encode(key));
		}

		public void Send(ConsoleKey key, ConsoleModifiers modifiers)
		{
			char ch = key >= ConsoleKey.A && key <= ConsoleKey.Z ? (char)('a' + (key - ConsoleKey.A)) : '\0';
			if (key == ConsoleKey.Spacebar) ch = ' ';
			Send(new ConsoleKeyInfo(ch, key, (modifiers & ConsoleModifiers.Shift) != 0, (modifiers & ConsoleModifiers.Alt) != 0, (modifiers & ConsoleModifiers.Control) != 0));
		}

		/// <summary>FunctionKey values are the ConsoleKey values of the same keys.</summary>
		public void Send(FunctionKey key) { Send((ConsoleKey)key, 0); }

		public void Send(FunctionKey key, ConsoleModifiers modifiers) { Send((ConsoleKey)key, modifiers); }

		public void SendData(byte[] data, int offset, int count)
		{
			if (data == null) throw new ArgumentNullException("data");
			receiver.Send(data, offset, count);
		}

		public void SendBreak(int breakLength) { receiver.SendBreak(breakLength); }

		public void KeepAlive() { receiver.KeepAlive(); }

		#endregion
	}

	/// <summary>The writer's key encoder and the host (BatchingScreenHost) text for the screen is written through.</summary>
	internal class ShellEncoder
	{
		private readonly BatchingScreenHost host;
		private readonly KeyEncoder keys = new VtKeyEncoder();

		public ShellEncoder(BatchingScreenHost host) { this.host = host; }

		public BatchingScreenHost SubstituteCharacters { get { return host; } }

		/// <summary>The same host (TerminalControl's name).</summary>
		public BatchingScreenHost Sender { get { return host; } }

		public KeyEncoder Keys { get { return keys; } }
	}
}
