using System;
using ComponentPro.Net.Terminal;

// Written from their callers (global_header.cs's c_cn, the batching host in front of a screen, and
// ComponentPro.Terminal.cs's TerminalScreen): the screen, window, processor and channel types that no part holds.
// Screen (VirtualTerminalScreen.cs) is the screen; c_cr hands each character to the host.

/// <summary>Screen clear modes: the screen (a), or the screen and its history (b).</summary>
internal enum c_l { a, b }

/// <summary>Cursor mode of the screen.</summary>
internal enum c_bb { a, b }

/// <summary>Character set state of the screen.</summary>
internal enum c_cf { a, b }

/// <summary>Blink state of the pen: off (a), on (b).</summary>
internal enum c_n { a, b }

/// <summary>Intensity of the pen: normal (a), bold (b), faint (c).</summary>
internal enum c_o { a, b, c }

/// <summary>Mouse tracking of the screen: off (a), on (b).</summary>
internal enum c_bg { a, b }

/// <summary>The operations a parser drives on a screen or its host.</summary>
internal interface c_b
{
	void c_6de1c541(ServerInstructionReceivedEventArgs e);
	void c_4451e7fe(int columns, int rows);
	void c_92be8792(c_cf state, bool value);
	c_cf FontState { get; }
	c_o Intensity { get; set; }
	bool Italic { get; set; }
	c_bg MouseTracking { get; set; }
	int RealCursorLeft { get; }
	int BackgroundColor { get; set; }
	int ForegroundColor { get; set; }
	int ScrollAreaBottom { get; }
	int ScrollAreaTop { get; }
	ConsoleUnderline Underline { get; set; }
}

/// <summary>The window a screen reports to.</summary>
internal interface c_f
{
	void c_60e2f633(ref int columns, ref int rows, bool query, out CursorStyle style);
	/// <summary>Bell.</summary>
	void c_fbac9ee1();
	/// <summary>Mouse tracking changed.</summary>
	void c_9c016122();
	void c_3e89be2b(ServerInstructionReceivedEventArgs e);
	/// <summary>Redraw requested.</summary>
	void c_ee83232e();
}

/// <summary>A screen of cells with history.</summary>
internal interface c_ch : c_b
{
	object SyncRoot { get; }
	c_f Window { get; set; }
	event EventHandler Resizing;
	event EventHandler Resized;
	/// <summary>Clears the screen (and history).</summary>
	void c_87db2(c_l mode);
	/// <summary>Erases a rectangle (left, top, width, height).</summary>
	void c_c45edcc6(int left, int top, int width, int height);
	void c_f3a4e41a(c_bb mode);
	/// <summary>Writes text through the parser.</summary>
	void c_759a07c9(string text);
	/// <summary>Saves the cursor.</summary>
	void c_2a3cb9c1();
	/// <summary>Restores the cursor.</summary>
	void c_db9d262();
	/// <summary>Moves an area (left, top, width, height) to (left, top); the source is blanked.</summary>
	void c_f76d07ab(int left, int top, int width, int height, int targetLeft, int targetTop);
	/// <summary>Bell.</summary>
	void c_b5679179();
	/// <summary>Sets the cursor position (column, row).</summary>
	void c_3d6a2e13(int column, int row);
	/// <summary>Resets the screen.</summary>
	void c_4595ad50();
	/// <summary>History line (0 = the latest).</summary>
	TerminalCell[] c_789b42c1(int historyRow);
	void c_92be8792(int historyRow, TerminalCell[] cells);
	c_n SeldaniaConsoleBlink { get; set; }
	int CursorTop { get; }
	bool CursorVisible { get; set; }
	int Height { get; }
	int Width { get; }
	TerminalCell[] Cells { get; }
	int HistoryLength { get; }
}

/// <summary>A screen that can be redrawn.</summary>
internal interface c_dl : c_ch
{
	/// <summary>Invalidates the screen.</summary>
	void c_61854da3();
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
internal interface c_p
{
	void c_d0bd94b1(char value);
	TerminalSettings Options { get; set; }
}

/// <summary>
/// Hands each character to the host (c_cn), whose screen runs it through the VT parser (TerminalScript.Console):
/// one parser for the terminal's data and for text written through TerminalScreen.
/// </summary>
internal class c_cr : c_p
{
	private readonly c_cn host;
	private readonly IOutputChannel channel;

	public c_cr(c_cn host, IOutputChannel channel)
	{
		this.host = host;
		this.channel = channel;
	}

	public void c_d0bd94b1(char value)
	{
		host.c_759a07c9(value);
	}

	public TerminalSettings Options { get; set; }
}
