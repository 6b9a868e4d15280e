/*
 * Base for commands that run inside a shell session. Start picks up the session's console
 * processor, calls OnStarting and runs ThreadProc on a new thread, and subclasses do their work in
 * Run. Input is decoded one character at a time with the file server's encoding. ReadLine either
 * collects plain lines or, when a console processor exists, offers in-line editing with cursor
 * keys, insert or overwrite mode and a 64-entry history. Output uses the same encoding, and Kill
 * sets a flag that ThrowIfKilled turns into ProcessKilledException at the next write or check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

internal abstract partial class ShellProcess : IShellProcess, IShellConsole
{
	protected ShellProcess(IShellManager shellManager)
	{
		this.exitedEvent = new ManualResetEvent(false);
		this.shellManager = shellManager;
		this.session = shellManager.Session;
		this.fileServer = shellManager.FileServer;
		this.encoding = shellManager.FileServer.GetEncoding();
	}

	/// <summary>
	/// Called before every write and inside long loops such as file sending, so a killed process
	/// stops at the next of these points.
	/// </summary>
	protected void ThrowIfKilled()
	{
		if (this.killed)
		{
			throw new ShellProcess.ProcessKilledException("Process was shut down.");
		}
	}

	/// <summary>
	/// Without a console processor, CR or LF ends the line and other control characters are
	/// dropped. With one, only CR ends it; typed text is echoed, or shown as '*' when noEcho is
	/// set. The finished line has trailing whitespace trimmed, and a non-empty result is added to
	/// history.
	/// </summary>
	public string ReadLine(bool noEcho)
	{
		while (true)
		{
			char? nextChar = this.ReadChar();
			if (nextChar == null)
			{
				break;
			}
			char c = nextChar.Value;
			if (this.consoleProcessor == null)
			{
				if (c == '\r' || c == '\n')
				{
					string result = this.lineBuffer.ToString();
					this.lineBuffer.Length = 0;
					return result;
				}
				if (c >= ' ')
				{
					this.lineBuffer.Append(c);
				}
			}
			else if (this.inEscapeSequence)
			{
				// A sequence started by ESC [ collects characters until a letter or '~' below 128
				// ends it. The text before '~' selects the key: 1 is home, 2 toggles overwrite, 3
				// deletes at the cursor and 4 is end.
				if ((char.IsLetter(c) || c == '~') && c < '\u0080')
				{
					this.inEscapeSequence = false;
					switch (c)
					{
					case 'A':
						if (noEcho || this.history.Count <= 0)
						{
							break;
						}
						// Index -1 means a fresh line was being typed, so that text is saved at
						// the front first. Index 1 is then the most recent earlier entry, and
						// index 0 brings the typed text back.
						if (this.historyIndex == -1)
						{
							this.AddToHistory(this.lineBuffer.ToString());
							this.historyIndex = 1;
							if (this.historyIndex >= this.history.Count)
							{
								this.historyIndex = this.history.Count - 1;
							}
						}
						else
						{
							// Edits made while back at index 0 are kept before moving further up;
							// at the oldest entry the key does nothing.
							if (this.historyIndex == 0)
							{
								this.history[0] = this.lineBuffer.ToString();
							}
							if (this.historyIndex >= this.history.Count - 1)
							{
								break;
							}
							this.historyIndex++;
						}
						this.ReplaceLine(this.history[this.historyIndex]);
						break;
					case 'B':
						if (noEcho || this.historyIndex <= 0)
						{
							break;
						}
						this.historyIndex--;
						this.ReplaceLine(this.history[this.historyIndex]);
						break;
					case 'C':
						if (this.cursorPosition >= this.lineBuffer.Length)
						{
							break;
						}
						this.cursorPosition++;
						this.consoleProcessor.MoveCursor(1);
						break;
					case 'D':
						if (this.cursorPosition <= 0)
						{
							break;
						}
						this.cursorPosition--;
						this.consoleProcessor.MoveCursorBack(1);
						break;
					case 'F':
						this.MoveToEnd();
						break;
					case 'H':
						this.MoveToStart();
						break;
					case '~':
						switch (this.escapeBuffer.ToString())
						{
						case "1":
							this.MoveToStart();
							break;
						case "2":
							this.overwriteMode = !this.overwriteMode;
							break;
						case "3":
							if (this.cursorPosition >= this.lineBuffer.Length)
							{
								break;
							}
							this.lineBuffer.Remove(this.cursorPosition, 1);
							string line = this.lineBuffer.ToString();
							this.consoleProcessor.SaveCursor();
							// Redraws the tail with a trailing space to blank the old last cell,
							// then puts the cursor back.
							this.Write(line.Substring(this.cursorPosition) + " ", new object[0]);
							this.consoleProcessor.RestoreCursor();
							break;
						case "4":
							this.MoveToEnd();
							break;
						}
						break;
					}
				}
				else
				{
					this.escapeBuffer.Append(c);
				}
			}
			else if (c == '\r')
			{
				this.WriteLine();
				string line = this.lineBuffer.ToString().TrimEnd();
				this.lineBuffer.Length = 0;
				this.cursorPosition = 0;
				if (line.Length > 0)
				{
					this.AddToHistory(line);
				}
				return line;
			}
			else if (c == '\u001b')
			{
				this.escapeBuffer.Length = 0;
				this.escapeReceived = true;
			}
			else if (c == '[' && this.escapeReceived)
			{
				this.escapeReceived = false;
				this.inEscapeSequence = true;
			}
			else if (c == '\b' || c == '\u007f')
			{
				if (this.cursorPosition <= 0)
				{
					continue;
				}
				// At the end of the line one backspace is enough; in the middle the tail is
				// redrawn shifted left, as with delete.
				if (this.cursorPosition == this.lineBuffer.Length)
				{
					this.cursorPosition--;
					this.consoleProcessor.Backspace();
					this.lineBuffer.Remove(this.cursorPosition, 1);
					continue;
				}
				this.cursorPosition--;
				this.lineBuffer.Remove(this.cursorPosition, 1);
				string line = this.lineBuffer.ToString();
				this.consoleProcessor.MoveCursorBack(1);
				this.consoleProcessor.SaveCursor();
				this.Write(line.Substring(this.cursorPosition) + " ", new object[0]);
				this.consoleProcessor.RestoreCursor();
			}
			else if (c >= ' ')
			{
				if (this.cursorPosition == this.lineBuffer.Length)
				{
					this.lineBuffer.Append(c);
					this.cursorPosition++;
					if (!noEcho)
					{
						this.Write(c);
					}
					else
					{
						this.Write('*');
					}
				}
				else if (this.overwriteMode)
				{
					this.lineBuffer[this.cursorPosition] = c;
					this.cursorPosition++;
					if (!noEcho)
					{
						this.Write(c);
					}
					else
					{
						this.Write('*');
					}
				}
				else
				{
					// Insert mode: after echoing the character, the rest of the line is redrawn
					// and the cursor returned to just after the insertion.
					this.lineBuffer.Insert(this.cursorPosition, c);
					this.cursorPosition++;
					string line = this.lineBuffer.ToString();
					if (!noEcho)
					{
						this.Write(c);
					}
					else
					{
						this.Write('*');
					}
					this.consoleProcessor.SaveCursor();
					if (!noEcho)
					{
						this.Write(line.Substring(this.cursorPosition), new object[0]);
					}
					else
					{
						this.Write("".PadLeft(line.Length - this.cursorPosition, '*'), new object[0]);
					}
					this.consoleProcessor.RestoreCursor();
				}
			}
		}
		// At end of input, a partially typed line is returned once and the buffer cleared, so the
		// next call returns null.
		if (this.lineBuffer.Length == 0)
		{
			return null;
		}
		string text = this.lineBuffer.ToString();
		this.lineBuffer.Length = 0;
		this.cursorPosition = 0;
		return text;
	}

	public void Clear()
	{
		this.ThrowIfKilled();
		this.consoleProcessor.Clear();
		this.cursorPosition = 0;
	}

	private void MoveToStart()
	{
		if (this.cursorPosition != 0)
		{
			this.consoleProcessor.MoveCursorBack(this.cursorPosition);
			this.cursorPosition = 0;
		}
	}

	protected virtual void OnStarting()
	{
	}

	internal void ReportException(Exception exception)
	{
		this.fileServer.HandleException(this.session, exception);
	}

	private void MoveToEnd()
	{
		if (this.cursorPosition != this.lineBuffer.Length)
		{
			this.consoleProcessor.MoveCursor(this.lineBuffer.Length - this.cursorPosition);
			this.cursorPosition = this.lineBuffer.Length;
		}
	}

	protected void SetExitCode(int exitCode)
	{
		this.exitCode = exitCode;
	}

	/// <summary>
	/// Feeds one byte at a time to the encoding's decoder, which keeps an unfinished multibyte
	/// sequence between bytes, and returns once a character completes. Returns null at end of
	/// stream, in which case the bytes of a partial multibyte sequence are discarded.
	/// </summary>
	public char? ReadChar()
	{
		byte[] bytes = new byte[1];
		char[] chars = new char[1];
		Stream readStream = this.ReadStream;
		if (this.decoder == null)
		{
			this.decoder = this.encoding.GetDecoder();
		}
		while (true)
		{
			int value = readStream.ReadByte();
			if (value < 0)
			{
				return null;
			}
			bytes[0] = (byte)value;
			if (this.decoder.GetChars(bytes, 0, 1, chars, 0) != 0)
			{
				return chars[0];
			}
		}
	}

	public void Write(object value)
	{
		this.WriteCore(value.ToString(), false);
	}

	public void WriteLine(object value)
	{
		this.WriteCore(value.ToString(), true);
	}

	/// <summary>
	/// Overwrites the displayed line from its start, padding with spaces to the old length so no
	/// old characters stay visible. For example, replacing "abcdef" with "ab" writes "ab    " and
	/// sets cursorPosition to 6; MoveToEnd then moves back 4.
	/// </summary>
	private void ReplaceLine(string currentLine)
	{
		this.MoveToStart();
		string text = currentLine.PadRight(this.lineBuffer.Length);
		this.Write(text, new object[0]);
		this.lineBuffer.Length = 0;
		this.lineBuffer.Append(currentLine);
		this.cursorPosition = text.Length;
		this.MoveToEnd();
	}

	public string ReadLine()
	{
		return this.ReadLine(false);
	}

	/// <summary>
	/// The newest entry is kept at index 0, and browsing is reset. An empty placeholder left at the
	/// front by the up key is replaced by the line, or removed if the line equals the entry behind
	/// it. Otherwise a line equal to the front is not added twice, and past 64 entries the oldest
	/// is dropped.
	/// </summary>
	private void AddToHistory(string line)
	{
		this.historyIndex = -1;
		if (this.history.Count >= 2 && this.history[0].Length == 0)
		{
			if (this.history[1] == line)
			{
				this.history.RemoveAt(0);
				return;
			}
			this.history[0] = line;
			return;
		}
		else
		{
			if (this.history.Count > 0 && this.history[0] == line)
			{
				return;
			}
			this.history.Insert(0, line);
			if (this.history.Count > 64)
			{
				this.history.RemoveAt(this.history.Count - 1);
			}
			return;
		}
	}

	public void Write(string format, params object[] args)
	{
		if (args != null && args.Length != 0)
		{
			this.WriteCore(string.Format(format, args), false);
			return;
		}
		this.WriteCore(format, false);
	}

	public void WriteLine(string format, params object[] args)
	{
		if (args != null && args.Length != 0)
		{
			this.WriteCore(string.Format(format, args), true);
			return;
		}
		this.WriteCore(format, true);
	}

	void IShellProcess.Close()
	{
		// Only records the request; Kill is what makes later writes throw.
		this.closeRequested = true;
	}

	void IShellProcess.Kill()
	{
		this.killed = true;
		this.OnKilled();
	}

	public void WriteLine()
	{
		this.WriteCore("", true);
	}

	protected virtual void OnKilled()
	{
	}

	bool IShellProcess.WaitForExit(int timeout)
	{
		return this.exitedEvent.WaitOne(timeout, false);
	}

	void IShellProcess.Start()
	{
		// This must happen before the first use of BaseStream or WriteStream, because those
		// getters cache whichever stream they pick on first access.
		this.consoleProcessor = this.shellManager.ConsoleProcessor;
		this.started = true;
		this.OnStarting();
		this.thread = new Thread(new ThreadStart(this.ThreadProc));
		this.thread.Name = Thread.CurrentThread.Name + ".Process";
		this.thread.Start();
	}

	protected virtual void Run()
	{
	}

	/// <summary>
	/// Line endings are a bare LF, which the console processor turns into CR LF once a terminal
	/// type is set.
	/// </summary>
	private void WriteCore(string value, bool endLine)
	{
		this.ThrowIfKilled();
		if (endLine)
		{
			value += "\n";
		}
		byte[] bytes = this.encoding.GetBytes(value);
		this.WriteStream.Write(bytes, 0, bytes.Length);
	}

	bool IShellProcess.IsStarted
	{
		get
		{
			return this.started;
		}
	}

	int IShellProcess.ExitCode
	{
		get
		{
			return this.exitCode;
		}
	}

	protected IShellManager ShellManager
	{
		get
		{
			return this.shellManager;
		}
	}

	protected ShellConsoleProcessor ConsoleProcessor
	{
		get
		{
			return this.consoleProcessor;
		}
	}

	protected Stream BaseStream
	{
		get
		{
			if (this.stream == null)
			{
				if (this.consoleProcessor == null)
				{
					this.stream = this.shellManager.GetStream();
				}
				else
				{
					this.stream = this.consoleProcessor.InnerStream;
				}
			}
			return this.stream;
		}
	}

	protected Stream ReadStream
	{
		get
		{
			if (this.readStream == null)
			{
				this.readStream = this.shellManager.GetInputStream();
			}
			return this.readStream;
		}
	}

	/// <summary>
	/// Chosen on first use: the console processor's translating stream when one exists, otherwise
	/// the shell manager's raw output stream.
	/// </summary>
	protected Stream WriteStream
	{
		get
		{
			if (this.writeStream == null)
			{
				if (this.consoleProcessor == null)
				{
					this.writeStream = this.shellManager.GetOutputStream();
				}
				else
				{
					this.writeStream = this.consoleProcessor.InnerStream;
				}
			}
			return this.writeStream;
		}
	}

	public event EventHandler Closed;

	private bool overwriteMode;
	private volatile bool killed;
	private volatile bool started;
	private bool inEscapeSequence;
	private bool escapeReceived;
	private int cursorPosition;
	private volatile bool closeRequested;
	private int exitCode;
	private Stream stream;
	private ShellConsoleProcessor consoleProcessor;
	private Thread thread;
	private readonly Encoding encoding;
	private Decoder decoder;
	private readonly StringBuilder lineBuffer = new StringBuilder();
	private readonly ManualResetEvent exitedEvent;
	private readonly IShellManager shellManager;
	private readonly IChannel session;
	private readonly IFileServer fileServer;
	/// <summary>
	/// Set to -1 when not browsing; otherwise it holds the index of the history entry on screen.
	/// </summary>
	private int historyIndex = -1;
	private readonly List<string> history = new List<string>();
	private readonly StringBuilder escapeBuffer = new StringBuilder();
	private Stream readStream;
	private Stream writeStream;

	/// <summary>
	/// Derives from ObjectDisposedException, so handlers for that type also catch a kill.
	/// </summary>
	private class ProcessKilledException : ObjectDisposedException
	{
		public ProcessKilledException(string message) : base(message)
		{
		}
	}
}
