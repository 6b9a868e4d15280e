using System;
using ComponentPro.Net.Terminal;

// Written from their callers (global_header.cs's BatchingScreenHost, the batching host in front of a screen, and
// ComponentPro.Terminal.cs's TerminalScreen): the screen, window, processor and channel types that no part holds.
// Screen (VirtualTerminalScreen.cs) is the screen; HostCharacterParser hands each character to the host.

/// <summary>Screen clear modes: the screen, or the screen and its history.</summary>
internal enum ScreenClearMode { Screen, ScreenAndHistory }

/// <summary>Cursor mode of the screen.</summary>
internal enum ScreenCursorMode { a, b }

/// <summary>Character set state of the screen.</summary>
internal enum CharacterSetState { a, b }

/// <summary>Blink state of the pen.</summary>
internal enum BlinkState { Off, On }

/// <summary>Intensity of the pen.</summary>
internal enum PenIntensity { Normal, Bold, Faint }

/// <summary>Mouse tracking of the screen.</summary>
internal enum MouseTrackingState { Off, On }

/// <summary>The operations a parser drives on a screen or its host.</summary>
internal interface IScreenTarget
{
	void OnServerInstruction(ServerInstructionReceivedEventArgs e);
	void SetSize(int columns, int rows);
	void SetCharacterSet(CharacterSetState state, bool value);
	CharacterSetState FontState { get; }
	PenIntensity Intensity { get; set; }
	bool Italic { get; set; }
	MouseTrackingState MouseTracking { get; set; }
	int RealCursorLeft { get; }
	int BackgroundColor { get; set; }
	int ForegroundColor { get; set; }
	int ScrollAreaBottom { get; }
	int ScrollAreaTop { get; }
	ConsoleUnderline Underline { get; set; }
}

/// <summary>The window a screen reports to.</summary>
internal interface IScreenWindow
{
	void c_60e2f633(ref int columns, ref int rows, bool query, out CursorStyle style);
	/// <summary>Bell.</summary>
	void Bell();
	/// <summary>Mouse tracking changed.</summary>
	void OnMouseTrackingChanged();
	void OnServerInstructionReceived(ServerInstructionReceivedEventArgs e);
	/// <summary>Redraw requested.</summary>
	void RequestRedraw();
}

/// <summary>A screen of cells with history.</summary>
internal interface ICellScreen : IScreenTarget
{
	object SyncRoot { get; }
	IScreenWindow Window { get; set; }
	event EventHandler Resizing;
	event EventHandler Resized;
	/// <summary>Clears the screen (and history).</summary>
	void Clear(ScreenClearMode mode);
	/// <summary>Erases a rectangle (left, top, width, height).</summary>
	void EraseArea(int left, int top, int width, int height);
	void SetCursorMode(ScreenCursorMode mode);
	/// <summary>Writes text through the parser.</summary>
	void WriteText(string text);
	/// <summary>Saves the cursor.</summary>
	void SaveCursor();
	/// <summary>Restores the cursor.</summary>
	void RestoreCursor();
	/// <summary>Moves an area (left, top, width, height) to (left, top); the source is blanked.</summary>
	void MoveArea(int left, int top, int width, int height, int targetLeft, int targetTop);
	/// <summary>Bell.</summary>
	void Bell();
	/// <summary>Sets the cursor position (column, row).</summary>
	void SetCursorPosition(int column, int row);
	/// <summary>Resets the screen.</summary>
	void Reset();
	/// <summary>History line (0 = the latest).</summary>
	TerminalCell[] GetHistoryLine(int historyRow);
	void SetHistoryLine(int historyRow, TerminalCell[] cells);
	BlinkState SeldaniaConsoleBlink { get; set; }
	int CursorTop { get; }
	bool CursorVisible { get; set; }
	int Height { get; }
	int Width { get; }
	TerminalCell[] Cells { get; }
	int HistoryLength { get; }
}

/// <summary>A screen that can be redrawn.</summary>
internal interface IRedrawableScreen : ICellScreen
{
	/// <summary>Invalidates the screen.</summary>
	void Invalidate();
}

/// <summary>The channel a parser answers on and transfers send over (TerminalScreen's DummyChannel, DataReciever).</summary>
internal interface IOutputChannel
{
	/// <summary>Flushes what was sent.</summary>
	void Flush();
	/// <summary>Sends text.</summary>
	void Send(string text);
	/// <summary>Sends bytes.</summary>
	void Send(byte[] buffer, int offset, int count);
	/// <summary>Sends a break of the given length.</summary>
	void SendBreak(int breakLength);
	bool IsBound { get; }
	bool IsConnected { get; }
}

/// <summary>A parser fed one character at a time.</summary>
internal interface ICharacterParser
{
	void Process(char value);
	TerminalSettings Options { get; set; }
}

/// <summary>
/// Hands each character to the host (BatchingScreenHost), whose screen runs it through the VT parser (TerminalScript.Console):
/// one parser for the terminal's data and for text written through TerminalScreen.
/// </summary>
internal class HostCharacterParser : ICharacterParser
{
	private readonly BatchingScreenHost host;
	private readonly IOutputChannel channel;

	public HostCharacterParser(BatchingScreenHost host, IOutputChannel channel)
	{
		this.host = host;
		this.channel = channel;
	}

	public void Process(char value)
	{
		host.WriteChar(value);
	}

	public TerminalSettings Options { get; set; }
}
