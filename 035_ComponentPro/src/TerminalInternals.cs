using System;
using System.Text;

using ComponentPro.Net.Terminal;

/// <summary>
/// Blink rate of a cell: none, slow or rapid.
/// </summary>
internal enum BlinkMode {
	None,
	Slow,
	Rapid
}

/// <summary>
/// Bold and Faint are both intensity levels of one attribute, so setting one replaces the other.
/// </summary>
internal enum TextIntensity {
	Normal,
	Bold,
	Faint
}

/// <summary>
/// Character set mapped onto incoming bytes: plain ASCII, line drawing graphics or the United
/// Kingdom set.
/// </summary>
internal enum TerminalCharacterSet {
	Ascii,
	Graphics,
	UnitedKingdom
}

/// <summary>
/// The bits here must keep the same values as BlinkingText, which is cast from them.
/// </summary>
[Flags]
internal enum SelectGraphicRendition {
	LightColor = 0x01,
	Italic = 0x02,
	Underline = 0x04,
	Bold = 0x08,
	InverseColor = 0x10,
	LightBackColor = 0x20,
}

/// <summary>
/// A whole line is drawn at normal width, double width or double height.
/// </summary>
internal enum LineAttribute {
	Normal,
	DoubleWidth,
	DoubleHeight
}

/// <summary>
/// Relative makes cursor addressing count from the top of the scrolling region instead of the
/// screen.
/// </summary>
internal enum OriginMode {
	Absolute,
	Relative
}

/// <summary>
/// Pending means the last column has been written and the wrap waits for the next character.
/// </summary>
internal enum WrapState {
	None,
	Pending
}

/// <summary>
/// Stage of the escape sequence parser between calls, so a sequence split across two reads still
/// decodes.
/// </summary>
internal enum ParserState {
	Ground,
	Escape,
	ControlSequence
}

/// <summary>
/// One emulation; HasPendingData is true while input ends in the middle of a sequence.
/// </summary>
internal interface IEmulation {
	TerminalSettings Settings { get; set; }

	EmulationType Type { get; }

	bool HasPendingData { get; }

	string Name { get; }

	/// <summary>
	/// Consumes the buffered input; anything left incomplete stays for the next call.
	/// </summary>
	void Process(StringBuilder data);
}

/// <summary>
/// Normal keeps the history; Alternate is the separate screen full-screen programs switch to.
/// </summary>
internal enum ScreenBufferKind {
	Normal,
	Alternate
}

/// <summary>
/// Turns keys and typed text into the strings sent to the server, following the current settings.
/// </summary>
internal interface IKeyboardTranslator {
	TerminalSettings Settings { get; set; }

	string Translate(ConsoleKeyInfo key);

	string Translate(string text);
}

/// <summary>
/// Incomplete means more input is needed before decoding can finish; Invalid means the input cannot
/// be decoded.
/// </summary>
internal enum DecoderResult {
	Incomplete,
	Complete,
	Invalid
}

/// <summary>
/// Screen operations the emulation calls while it handles control sequences.
/// </summary>
internal interface IScreenController {
	int ForegroundColor { get; set; }

	int BackgroundColor { get; set; }

	ConsoleUnderline Underline { get; set; }

	TextIntensity Intensity { get; set; }

	BlinkMode Blink { get; set; }

	bool Italic { get; set; }

	bool Inverse { get; set; }

	bool Hidden { get; set; }

	int Columns { get; }

	int Rows { get; }

	int CursorColumn { get; }

	int CursorRow { get; }

	int ScrollTop { get; }

	int ScrollBottom { get; }

	int HistoryLength { get; }

	/// <summary>
	/// Row and column are screen positions, not history positions.
	/// </summary>
	void MoveCursor(int row, int column);

	/// <summary>
	/// Top and bottom are rows bounding the part of the screen that scrolls.
	/// </summary>
	void SetScrollingRegion(int top, int bottom);

	void Write(string text);

	void EraseRectangle(int left, int top, int right, int bottom);

	/// <summary>
	/// Copies the source rectangle so that its top left corner lands at left and top.
	/// </summary>
	void CopyRectangle(int sourceLeft, int sourceTop, int sourceRight, int sourceBottom, int left, int top);

	/// <summary>
	/// True resets everything; false keeps the screen contents and resets only the state.
	/// </summary>
	void Reset(bool full);

	/// <summary>
	/// Clear empties the target buffer on switching to it.
	/// </summary>
	void SwitchScreen(ScreenBufferKind kind, bool clear);

	void SetCursorMode(CursorMode mode);

	/// <summary>
	/// Brings back the cursor mode in force before SetCursorMode.
	/// </summary>
	void RestoreCursorMode();

	void RaiseServerInstruction(ServerInstructionType type);

	void RaiseServerInstruction(ServerInstructionReceivedEventArgs e);

	void Resize(int columns, int rows);

	/// <summary>
	/// The sign of lines picks the direction of the scroll.
	/// </summary>
	void Scroll(int lines);

	void Erase(EraseMode mode);
}

internal enum ScrollMode {
	Jump,
	Smooth
}

/// <summary>
/// Bit flags so several modifiers can be held at once.
/// </summary>
[Flags]
internal enum KeyModifiers {
	Shift = 0x01,
	Alt = 0x02,
	Control = 0x04,
	Meta = 0x08,
}

// 035's emulation factory (on its ScreenBuffer) is not built
#if TERMINAL_V63
internal interface IEmulationFactory {
	ScreenBuffer Create(TerminalSettings settings, int columns, int rows);
}
#endif

/// <summary>
/// Starts at 1, so zero is not a valid erase mode.
/// </summary>
internal enum EraseMode {
	ToEnd = 1,
	ToStart = 2,
	All = 3,
	Line = 4,
}

internal enum CursorMode {
	None,
	Underline,
	Block,
	Bar
}

/// <summary>
/// All is the three other flags combined, 0x01 | 0x02 | 0x04 = 0x07.
/// </summary>
[Flags]
internal enum ResetOptions {
	None = 0x00,
	Screen = 0x01,
	Attributes = 0x02,
	Modes = 0x04,
	All = 0x07,
}

/// <summary>
/// Values are single bits, 1, 2, 4 and 8, so emulation types can be combined as a mask.
/// </summary>
internal enum EmulationType {
	Ansi = 1,
	Wyse60 = 2,
	Pick = 4,
	Vt52 = 8,
}
