using System;
using System.Text;
using System.Drawing;



namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Numbering starts at 1, so a default or zero value matches no emulation level.
	/// </summary>
	internal enum EmulationLevel
	{
		Ansi = 1,
		Vt100 = 2,
		Vt220 = 3,
		Linux = 4,
	}

	/// <summary>
	/// Each modifier is its own bit, and All (7 = 1 | 2 | 4) covers all three, so it can serve as a
	/// mask.
	/// </summary>
	[Flags]
	internal enum KeyModifierFlags
	{
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4,
		All = 7,
	}

	/// <summary>
	/// Values follow the numeric parameter of the erase sequences: 0 erases to the end, 1 to the
	/// start, 2 everything.
	/// </summary>
	internal enum EraseMode
	{
		ToEnd = 0,
		ToStart = 1,
		All = 2,
	}

	internal enum CharacterSetMode
	{
		Normal = 0,
		Graphics = 1,
		Special = 2,
	}

	/// <summary>
	/// There is no zero member: a cell with no attributes holds 0, which has no name of its own.
	/// </summary>
	[Flags]
	internal enum TextAttributeFlags
	{
		Bold = 1,
		Dim = 2,
		Italic = 4,
		Underline = 8,
		Blink = 16,
		Inverse = 32,
	}

	/// <summary>
	/// Ground is zero, so a fresh parser starts outside any escape sequence.
	/// </summary>
	internal enum ParserState
	{
		Ground = 0,
		Escape = 1,
		Parameter = 2,
	}

	internal enum CursorShape
	{
		Block = 0,
		Underline = 1,
		Bar = 2,
	}

	internal enum ReadState
	{
		Waiting = 0,
		Reading = 1,
		Closed = 2,
	}

	/// <summary>
	/// Values are single bits rather than a running count.
	/// </summary>
	internal enum LineSizeMode
	{
		Normal = 1,
		DoubleWidth = 2,
		DoubleHeightTop = 4,
		DoubleHeightBottom = 8,
	}

	internal enum ScrollDirection
	{
		None = 0,
		Up = 1,
		Down = 2,
	}

	/// <summary>
	/// None is zero and stands for the main screen, the default until an alternate screen is
	/// selected.
	/// </summary>
	internal enum ScreenSwitch
	{
		None = 0,
		Alternate = 1,
	}

	internal enum KeypadMode
	{
		Numeric = 0,
		Application = 1,
	}

	internal interface ITextConverter {
		void Convert(StringBuilder source, StringBuilder target);
		bool IsEnabled { get; }
	}

	internal interface IScreenObserver {
		void GetCursor(ref int row, ref int column);
		void OnCleared();
		void OnUpdated();
		void OnInstructionReceived(ServerInstructionReceivedEventArgs e);
		void OnReset();
	}

	internal interface IScreenInvalidator {
		void Invalidate(int row, int column, int width, int height, int flags);
	}

	internal interface ICharacterMeasurer {
		SizeF GetCharacterSize();
	}

	internal interface IEchoSettings {
		bool Echo { get; set; }
	}

	/// <summary>
	/// Adds whole-buffer access to ITerminalScreen: the cell array with its row and column counts,
	/// plus change and resize events.
	/// </summary>
	internal interface IScreenBuffer : ITerminalScreen {
		void GetText (int startCharIndex, int charCount1, int charCount2, StringBuilder buf);
		TerminalCell[] Cells { get; }
		int BufferRowCount { get; }
		int BufferColumnCount { get; }
		TerminalCell[] GetRow (int row);
		void Clear ();
		object SyncRoot { get; }
		void Reset ();
		void Write (string character);

		void BeginUpdate ();
		void EndUpdate ();
		void SaveCursor();
		void RestoreCursor();
		IScreenObserver Observer { get; set; }

		event EventHandler Changed;
		event EventHandler Resized;
	}

	internal interface IKeyTranslator {
		string Translate(ConsoleKeyInfo key);
		string Translate(string text);
		c_A9FA Options { get; set; }
	}

	/// <summary>
	/// Read returns raw bytes, while ReadChars decodes them with Encoding, and TryGetNextChar then
	/// hands out the decoded characters one at a time.
	/// </summary>
	internal interface IChannelStream {
		/// <summary>
		/// <para>Directly write the buffer to the server</para>
		/// </summary>
		void Flush();
		/// <summary>
		/// <para>Write data to the log file.</para>
		/// </summary>
		/// <param name="byta">Buffer containing the data.</param>
		/// <param name="index">Offset of the data.</param>
		/// <param name="length">Amount of data.</param>
		void WriteLog(byte[] byta, int index, int length);
		/// <summary>
		/// <para>Read data from the open channel</para>
		/// </summary>
		/// <param name="byta">Buffer to hold the data</param>
		/// <param name="index">Offset to the data</param>
		/// <param name="length">Maximum number of bytes to read</param>
		/// <returns>Number of bytes read</returns>
		int Read(byte[] byta, int index, int length);
		/// <summary>
		/// <para>Read data from the open channel</para>
		/// </summary>
		/// <param name="millisecondsTimeout">Maximum milliseconds to wait</param>
		/// <returns>Number of characters read</returns>
		int ReadChars(int millisecondsTimeout);
		/// <summary>
		/// <para>Try decoding and getting the next character</para>
		/// </summary>
		/// <param name="character">The decoded character</param>
		/// <param name="charIndex">Index of the character</param>
		/// <returns>True if a character is got successfully; False otherwise</returns>
		bool TryGetNextChar(out char character, out int charIndex);

		/// <summary>
		/// <para>Write the rest after coding</para>
		/// </summary>
		/// <returns>True if some data is written to the socket; False otherwise</returns>
		bool FlushEncoder();

		int Available { get; }
		Encoding Encoding { get; }
		/// <summary>
		/// Nullable, so a missing exit status is kept apart from an exit code of zero.
		/// </summary>
		int? ExitCode { get; }

		bool HasPendingData { get; }
		bool IsClosed { get; }
	}

    internal interface IInputSource {
        int Read(int index);
        void Reset();

        bool IsAvailable { get; }
    }

	internal interface IInstructionHandler {
		void HandleInstruction(c_GYGA instruction);
	}

	internal interface ITerminalScreen : IInstructionHandler {

		void Scroll(ScrollDirection direction);
		void SetMargins(int top, int bottom, int scrollTop, int scrollBottom);
		void SetEmulationLevel(EmulationLevel newTerminalMode);
		void CopyAndFill(int willMemCopyCharCount1, int willMemCopyCharCount2, int willMemCopyCharCount3, int willMemCopyCharCount4, int willMemSetCharCount1, int willMemSetCharCount2);
		void RaiseInstructionReceived(ServerInstructionReceivedEventArgs e);
		void Fill(int findedChar, int startIndex);
		void EraseRange(int startIndex, int stopIndex);
		void SwitchScreen(ScreenSwitch direction, bool isAltScreen);
		void Write(char character);

		int CursorColumn { get; set; }
		ScreenSwitch ActiveScreen { get; }
		CursorShape CursorShape { get; set; }
		int ScrollTop { get; }
		int ScrollBottom { get; }
		bool OriginMode { get; set; }
		int CursorRow { get; set; }
		int Height { get; }
		CharacterSetMode CharacterSet { get; set; }
		bool AutoWrap { get; set; }
		LineSizeMode LineSize { get; set; }
		int HistorySize { get; }
		int FirstVisibleRow { get; }
		int LastVisibleRow { get; }
		ConsoleUnderline Underline { get; set; }
		int Width { get; }
	}
}
