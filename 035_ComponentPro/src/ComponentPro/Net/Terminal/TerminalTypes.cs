/*
 * Defines the shared value types for the terminal code: enums for connection, keyboard, cursor,
 * text-rendering and capture states, plus two interfaces. ITerminalScreenFactory builds a
 * TerminalScreen for a VirtualTerminal at a given size. IConsoleScreen exposes cursor position,
 * the scroll region and current text attributes, and operations for writing, erasing, copying and
 * scrolling screen areas. Three of the enums (ResetScope, KeyModifiers and TextStyle) are bit
 * flags meant to be combined.
 */
using System;
using ComponentPro.Net.Terminal;

/// <summary>
/// ConnectionState is declared in the global namespace rather than ComponentPro.Net.Terminal, so it
/// is referenced without a namespace prefix.
/// </summary>
internal enum ConnectionState
{
	Disconnected = 0,
	Connecting = 1,
	Connected = 2,
}

namespace ComponentPro.Net.Terminal
{
	internal enum KeyboardMode
	{
		Text = 1,
		Binary = 2,
		Control = 4,
		Raw = 8,
	}

	[Flags]
	internal enum ResetScope
	{
		None = 0,
		Screen = 1,
		Cursor = 2,
		Attributes = 4,
		/// <summary>
		/// All equals 7, the sum of Screen (1), Cursor (2) and Attributes (4), so it includes every
		/// other non-None flag.
		/// </summary>
		All = 7,
	}

	internal enum CursorKeysMode
	{
		Normal = 0,
		Application = 1,
	}

	internal enum TextIntensity
	{
		Normal = 0,
		Bold = 1,
		Faint = 2,
	}

	internal enum TextBlink
	{
		None = 0,
		Slow = 1,
		Rapid = 2,
	}

	internal enum EnterKeyMode
	{
		CarriageReturn = 0,
		CarriageReturnLineFeed = 1,
	}

	internal enum CharacterSetSlot
	{
		G0 = 0,
		G1 = 1,
		G2 = 2,
		G3 = 3,
	}

	/// <summary>
	/// Modifiers combine bitwise; for example, Shift | Control gives 3.
	/// </summary>
	[Flags]
	internal enum KeyModifiers
	{
		Shift = 1,
		Control = 2,
		Alt = 4,
		Meta = 8,
	}

	internal enum EraseDirection
	{
		ToEnd = 0,
		ToStart = 1,
	}

	internal enum BackspaceMode
	{
		Delete = 0,
		Backspace = 1,
		ControlH = 2,
	}

	internal enum NewLineMode
	{
		CarriageReturn = 0,
		LineFeed = 1,
		CarriageReturnLineFeed = 2,
	}

	/// <summary>
	/// Creates screens for terminals.
	/// </summary>
	internal interface ITerminalScreenFactory
	{
		TerminalScreen CreateScreen(VirtualTerminal terminal, int columns, int rows);
	}

	/// <summary>
	/// Numbering starts at 1, so a default LineAttribute value is 0 and matches no named member.
	/// </summary>
	internal enum LineAttribute
	{
		SingleWidth = 1,
		DoubleWidth = 2,
		DoubleHeightTop = 3,
		DoubleHeightBottom = 4,
	}

	/// <summary>
	/// Draws text and control sequences on a terminal screen.
	/// </summary>
	internal interface IConsoleScreen
	{
		int ForegroundColor { get; set; }

		int BackgroundColor { get; set; }

		ConsoleUnderline Underline { get; set; }

		TextIntensity Intensity { get; set; }

		TextBlink Blink { get; set; }

		bool Inverse { get; set; }

		bool Invisible { get; set; }

		int CursorLeft { get; }

		int CursorTop { get; }

		int Width { get; }

		int Height { get; }

		int ScrollRegionTop { get; }

		int ScrollRegionBottom { get; }

		int BufferHeight { get; }

		void SetCursorPosition(int column, int row);

		void MoveCursor(int rowOffset, int column);

		void Write(string text);

		void EraseArea(int left, int top, int right, int bottom);

		/// <summary>
		/// The source is given as a rectangle by its four edges, while the destination is given
		/// only by its top-left corner.
		/// </summary>
		void CopyArea(int sourceLeft, int sourceTop, int sourceRight, int sourceBottom, int left, int top);

		void SetCursorVisible(bool visible);

		void EraseLine(EraseDirection direction, bool entireLine);

		void SelectCharacterSet(CharacterSetSlot slot);

		void ResetCharacterSet();

		void ProcessInstruction(ServerInstructionType instructionType);

		void ProcessInstruction(ServerInstructionReceivedEventArgs e);

		void SetScrollRegion(int top, int bottom);

		void Scroll(int lines);

		void SetLineAttribute(LineAttribute attribute);
	}

	internal enum KeypadMode
	{
		Numeric = 0,
		Application = 1,
	}

	internal enum ScrollDirection
	{
		Up = 0,
		Down = 1,
	}

	/// <summary>
	/// Styles combine bitwise; for example, Bold | Underline gives 9. Unlike TextIntensity, Bold
	/// and Faint can both be set at once here.
	/// </summary>
	[Flags]
	internal enum TextStyle
	{
		Bold = 1,
		Faint = 2,
		Italic = 4,
		Underline = 8,
		Blink = 16,
		Inverse = 32,
	}

	internal enum CaptureState
	{
		Stopped = 0,
		Running = 1,
		Paused = 2,
	}
}
