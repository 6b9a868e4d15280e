using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.IO;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;

using ComponentPro.Net;
using ComponentPro.Collections;
using ComponentPro.Net.Win32;

namespace ComponentPro.Net.Terminal {
// 035's terminal interface (the v6.3 API on Screen and TerminalColorPalette) is not built: 042's VirtualTerminal has
// its own members; the delegates and enums below are.
#if TERMINAL_V63
	/// <summary>
	/// Provides the operations supported by a terminal emulator.
	/// </summary>
	public interface ITerminal : IDisposable {
		#region Events
		/// <summary>
		/// This event is raised when the state of the shell session changes.
		/// </summary>
		event ShellSessionStateChangedEventHandler StateChanged;

		/// <summary>
		/// This event is raised when a server requests a resizing of a screen.
		/// </summary>
		event ScreenResizeRequestedEventHandler ScreenResizeRequested;

		/// <summary>
		/// This event is raised when a server sends a specific in-band instruction.
		/// </summary>
		event ServerInstructionReceivedEventHandler ServerInstructionReceived;

		/// <summary>
		/// This event is raised when there is a new data received.
		/// </summary>
		event DataReceivedEventHandler DataReceived;
		#endregion
	
        #region Receiving Data
		/// <summary>
		/// Waits a specified number of milliseconds until there is a data available for reading from the terminal.
		/// </summary>
		/// <param name="timeout">Specifies the time for waiting for an available data in milliseconds.</param>
		ShellProcessingResult WaitForData(int timeout);

        /// <summary>
        /// Waits up to timeout milliseconds for the given response text and returns whether it
        /// arrived in time.
        /// </summary>
        bool WaitForData(string response, int timeout);

		/// <summary>
		/// Waits until there is a data available for reading from the terminal.
		/// </summary>
		ShellProcessingResult WaitForData();

        /// <summary>
        /// Waits up to timeout milliseconds for output matching the pattern and returns the Match
        /// for it.
        /// </summary>
        Match WaitForData(Regex pattern, int timeout);


        /// <summary>
        /// Sends the command, then collects output until the pattern matches or the timeout in
        /// milliseconds runs out, and returns that output.
        /// </summary>
        string Execute(string command, Regex pattern, int timeout);

        /// <summary>
        /// Same as the overload with a timeout, but with no timeout argument given.
        /// </summary>
        string Execute(string command, Regex pattern);

       
		#endregion		
	
		#region Emulating Keyboard

		/// <summary>
		/// Translates a console key, including its modifiers, into the byte sequence the current
		/// key settings call for and sends it.
		/// </summary>
		void ConsolePressKey(ConsoleKeyInfo key);

		/// <summary>
		/// Sends a function key with the given Shift, Alt or Control modifiers applied.
		/// </summary>
		void ConsolePressKey(FunctionKey key, ConsoleModifiers modifiers);

		/// <summary>
		/// Sends a function key with no modifiers.
		/// </summary>
		void ConsolePressKey(FunctionKey key);

		/// <summary>
		/// Sends the text as typed input, translated through the keyboard mapping rather than
		/// written raw.
		/// </summary>
		void ConsoleSendText(string text);
		#endregion

		#region Methods
		/// <summary>
		/// Sets the console width to the specified number of columns and the console height to the specified number of rows.
		/// </summary>
		/// <param name="columns">A new width of the terminal screen.</param>
		/// <param name="rows">A new height of the terminal screen.</param>
		/// <remarks>
		/// <note type="caution">
		///	You can use the <see cref="E:ComponentPro.Net.Terminal.ITerminal.ScreenResizeRequested"/> event to process a screen resizing requested by the remote shell server.
		///</note>
		/// </remarks>
		void SetSize(int columns, int rows);
        

		/// <summary>
		/// Attaches an communication stream to an instance of the terminal emulator.
		/// </summary>
		/// <param name="factory">The shell connection to be attached.</param>
		void Attach(IShellConnection factory);

		/// <summary>
		/// Detaches currently attached communication object.
		/// </summary>
		void Detach();

        /// <summary>
        /// The Save overloads write the screen in the chosen format; the text formats and the image
        /// formats share one enum.
        /// </summary>
        [SecuritySafeCritical]
        void Save(string path, ScreenshotFileFormat format);

        /// <summary>
        /// Writes to a stream the caller owns; the stream is not passed back.
        /// </summary>
        [SecuritySafeCritical]
        void Save(Stream output, ScreenshotFileFormat format);

        /// <summary>
        /// Options are flags and may be combined, for example keeping the cursor visible and
        /// including history together.
        /// </summary>
        [SecuritySafeCritical]
        void Save(string path, ScreenshotFileFormat format, ScreenshotOptions options);

        [SecuritySafeCritical]
        void Save(Stream output, ScreenshotFileFormat format, ScreenshotOptions options);
		#endregion
       
        #region Properties

        /// <summary>
        /// Text received from the server so far, the same data the wait and execute methods search.
        /// </summary>
        string ReceivedData { get; }
		/// <summary>
		/// Gets a value that indicates whether the terminal emulator has been disposed.
		/// </summary>
		/// <value><b>True</b> if the terminal emulator has been disposed, otherwise, <b>false</b>.</value>
		bool IsDisposed { get; }

		/// <summary>
		/// Gets a value that indicates whether the terminal has been attached to any communication connection object.
		/// </summary>
		/// <value><b>True</b> if the terminal has been attached, otherwise, <b>false</b>.</value>
		bool IsBound { get; }

		/// <summary>
		/// Gets a value that indicates whether the data communication stream attached to the terminal emulator is connected to a peer.
		/// </summary>
		/// <value><b>True</b> if the data stream is connected, otherwise, <b>false</b>.</value>
		bool IsConnected { get; }

        /// <summary>
        /// Pixel size of one character cell, which sets how the columns and rows map onto image
        /// screenshots.
        /// </summary>
        Size CellSize { get; }

        /// <summary>
        /// Gets a reference to the screen instance currently used by the terminal emulator.
        /// </summary>
        Screen Screen { get; }

		#region Appearance
        /// <summary>
        /// The appearance members decide how screen cells are drawn and which terminal the emulator
        /// reports itself as.
        /// </summary>
        TerminalFont TerminalFont { get; set; }

        TerminalColorPalette Palette { get; set; }

		/// <summary>
		/// Name sent to the server as the terminal type, kept apart from TerminalType, which picks
		/// the emulation.
		/// </summary>
		string TerminalName { get; set; }

		TerminalType TerminalType { get; set; }
		#endregion

		#region Behavior

		/// <summary>
		/// Encoding used to turn between received bytes and text and between typed text and sent
		/// bytes.
		/// </summary>
		Encoding Encoding { get; set; }
		#endregion
		
		#region Terminal State
		/// <summary>
		/// When true, writing past the last column carries on at the start of the next line.
		/// </summary>
		bool AutoWrap { get; set; }

        /// <summary>
        /// Which sequence is sent to signal a break; the choices cover Telnet, SSH and control
        /// characters.
        /// </summary>
        BreakSequence BreakSequence { get; set; }

		/// <summary>
		/// When true, typed input is also written to the local screen instead of only relying on
		/// the server echo.
		/// </summary>
		bool LocalEcho { get; set; }

		/// <summary>
		/// Cr sends a carriage return alone for Enter, CrLf sends a carriage return followed by a
		/// line feed.
		/// </summary>
		TerminalNewLineType NewLineType { get; set; }

		/// <summary>
		/// Sets whether the Backspace key is sent as Backspace or as Del.
		/// </summary>
		TerminalBackspaceKey BackspaceKey { get; set; }

		/// <summary>
		/// Cursor keys send Normal or Application mode sequences; servers can switch this unless
		/// IgnoreCursorKeyModeChange is set.
		/// </summary>
		TerminalCursorKeys CursorKeys { get; set; }

		/// <summary>
		/// When true, requests from the server to change cursor key mode have no effect and
		/// CursorKeys stays as set.
		/// </summary>
		bool IgnoreCursorKeyModeChange { get; set; }

		/// <summary>
		/// Picks the Standard or Rxvt sequences for Home and End.
		/// </summary>
		TerminalHomeAndEndKeys HomeAndEndKeys { get; set; }

		/// <summary>
		/// Underline, block or no cursor drawn.
		/// </summary>
		TerminalCursorStyles CursorStyles { get; set; }

		/// <summary>
		/// Key sequence set used for function and editing keys; each mode suits particular terminal
		/// types.
		/// </summary>
		TerminalKeysMode KeysMode { get; set; }

		/// <summary>
		/// When true, a line feed also moves the cursor to column zero.
		/// </summary>
		bool ImplicitCarriageReturnInLinefeed { get; set; }

		/// <summary>
		/// When true, backspace erases the character it moves over instead of only moving the
		/// cursor.
		/// </summary>
		bool DestructiveBackspace { get; set; }

		/// <summary>
		/// Gets or sets a value that indicates how the terminal responds to the substitute character (SUB character, 0x1A).
		/// </summary>
		/// <value>
		/// <b>True</b> if the terminal ignores the substitute character (SUB character, 0x1A), otherwise, <b>false</b>.
		/// </value>
		bool IgnoreSubstituteCharacter { get; set; }

		/// <summary>
		/// Controls whether colours set earlier survive a later graphic rendition command.
		/// </summary>
		bool PersistColorsOnSelectGraphicRendition { get; set; }

		/// <summary>
		/// Custom means the colour index properties below choose the palette entries.
		/// </summary>
		TerminalColorScheme ColorScheme { get; set; }

        /// <summary>
        /// Flag set naming which text attributes are drawn blinking; the values match
        /// SelectGraphicRendition bits.
        /// </summary>
        BlinkingText BlinkingText { get; set; }

		/// <summary>
		/// The colour index properties are positions in the palette read and written by
		/// GetPaletteColor and SetPaletteColor.
		/// </summary>
		int BackColorIndex { get; set; }

		int ForeColorIndex { get; set; }

		int BoldTextColorIndex { get; set; }

		int GrayedTextColorIndex { get; set; }

		int ItalicTextColorIndex { get; set; }

		int SingleUnderlinedTextColorIndex { get; set; }

		int DoubleUnderlinedTextColorIndex { get; set; }

		int NormalCursorColorIndex { get; set; }
		#endregion		
		
		#endregion		

        #region Recording

        /// <summary>
        /// Copies session output to the given writer until recording stops.
        /// </summary>
        void StartRecording(TextWriter recorder);

        /// <summary>
        /// Stops recording; the bool overload also decides whether the writer is closed.
        /// </summary>
        void StopRecording();

        /// <summary>
        /// Pass true to close the writer handed to StartRecording, false to leave it open for the
        /// caller.
        /// </summary>
        void StopRecording(bool close);

        #endregion

        #region Color Palette

		/// <summary>
		/// Sets the specified color for the specified item in the palette color.
		/// </summary>
		/// <param name="palettleColorIndex">Index of the item stored in the palette to set the specified color for.</param>
		/// <param name="color">Color to set.</param>
		void SetPaletteColor(int palettleColorIndex, Color color);

		/// <summary>
		/// Gets the color of item stored in the palette.
		/// </summary>
		/// <param name="palettleColorIndex">Index of the item stored in the palette to get the color for.</param>
		/// <returns>Color of the specified item in the palette.</returns>
		Color GetPaletteColor(int palettleColorIndex);
		#endregion		
	
    }
#endif


	/// <summary>
	/// Represents a method that handles the <see cref="E:ComponentPro.Net.Terminal.ITerminal.ScreenResizeRequested"/> event.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="T:ComponentPro.Net.Terminal.ScreenResizeRequestedEventArgs"/> that contains the event data.</param>
	public delegate void ScreenResizeRequestedEventHandler(Object sender, ScreenResizeRequestedEventArgs e);



	/// <summary>
	/// Represents a method that handles data events.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="T:ComponentPro.Net.Terminal.DataReceivedEventArgs"/> that contains the event data.</param>
	public delegate void DataReceivedEventHandler(Object sender, DataReceivedEventArgs e);

    
	/// <summary>
	/// Represents a method that handles the <see cref="E:ComponentPro.Net.Terminal.ITerminal.ServerInstructionReceived"/> event.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="T:ComponentPro.Net.Terminal.ServerInstructionReceivedEventArgs"/> that contains the event data.</param>
	public delegate void ServerInstructionReceivedEventHandler(Object sender, ServerInstructionReceivedEventArgs e);

	/// <summary>
	/// Represents a method that handles the event raised when the screen selection has been changed.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="T:ComponentPro.Net.Terminal.SelectionChangedEventArgs"/> that contains the event data.</param>
	public delegate void SelectionChangedEventHandler(Object sender, SelectionChangedEventArgs e);

	/// <summary>
	/// Represents a method that handles the event raised for a clipboard operation.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="T:ComponentPro.Net.Terminal.ClipboardOperationEventArgs"/> that contains the event data.</param>
	public delegate void ClipboardOperationEventHandler(Object sender, ClipboardOperationEventArgs e);

	/// <summary>
	/// Represents a method that handles the <see cref="E:ComponentPro.Net.Terminal.ITerminal.StateChanged"/> event.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="T:ComponentPro.Net.Terminal.ShellSessionStateChangedEventArgs"/> that contains the event data.</param>
	public delegate void ShellSessionStateChangedEventHandler(Object sender, ShellSessionStateChangedEventArgs e);

	/// <summary>
	/// Represents a method that handles terminal error events.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="T:ComponentPro.Net.Terminal.TerminalErrorEventArgs"/> that contains the event data.</param>
	public delegate void TerminalErrorEventHandler(Object sender, TerminalErrorEventArgs e);

    #region Styles
    
	/// <summary>
	/// Names the scheme colour slots used for the background, the foreground and each text style.
	/// </summary>
	public enum SchemeColorName {
		Background,
		Foreground,
		Bold,
		Faint,
		Italic,
		SingleUnderline,
		DoubleUnderline
	}

	/// <summary>
	/// Each value equals the matching SelectGraphicRendition bit, so the flags can be cast between
	/// the two enums directly; a new member has to keep that match.
	/// </summary>
	[Flags]
	public enum BlinkingText {
		/// <summary>
		/// For example LightColor is 0x01 and Bold is 0x08, the same values as in the internal
		/// enum.
		/// </summary>
		LightColor = (int)SelectGraphicRendition.LightColor,
		Italic = (int)SelectGraphicRendition.Italic,
		Underline = (int)SelectGraphicRendition.Underline,
		Bold = (int)SelectGraphicRendition.Bold,
		InverseColor = (int)SelectGraphicRendition.InverseColor,
		LightBackColor = (int)SelectGraphicRendition.LightBackColor,
	}

	/// <summary>
	/// Color and Monochrome use fixed palettes; Custom uses the colour index properties.
	/// </summary>
	public enum TerminalColorScheme {
		Color,
		Monochrome,
		Custom
	}

	/// <summary>Specifies styles of the terminal font.</summary>
	[Flags()]
	public enum TerminalFontStyles {
		/// <summary>Normal text.</summary>
		Regular = 0x00,

		/// <summary>Bold text.</summary>
		Bold = 0x01,

		/// <summary>Italic text.</summary>
		Italic = 0x02,
	}



	/// <summary>
	/// Repeats two bits of SelectGraphicRendition with the same values, 0x01 and 0x08.
	/// </summary>
	[Flags()]
	public enum SelectGraphicRendition1 {
		LightColor = 0x01,

		/// <summary>Bold text.</summary>
		Bold = 0x08,

	}

	/// <summary>
	/// Underline style of a cell: none, single or double.
	/// </summary>
	public enum ConsoleUnderline {
		None,
		Single,
		Double
	}
	#endregion

	/// <summary>
	/// Dos is a third wrap behaviour next to plain Off and On.
	/// </summary>
	public enum AutoWrapMode {
		Off,
		On,
		Dos,
		// VirtualTerminal's pending wrap: the cursor waits on the last column until the next character
		Delayed
	}

	/// <summary>
	/// Default leaves the choice of break sequence to the connection type.
	/// </summary>
	public enum BreakSequence {
		Default,
		TelnetBreakCommand,
		TelnetBreakCode,
		SshBreakCommand,
		ControlC,
		ControlX,
		ControlZ
	}

	/// <summary>
	/// The values equal the Windows virtual key codes for the same keys, for example Enter is 13
	/// and F1 is 112, so they line up with ConsoleKey values.
	/// </summary>
	public enum FunctionKey {
		Escape = 27,
		Backspace = 8,
		Enter = 13,
		F1 = 112,
		F2 = 113,
		F3 = 114,
		F4 = 115,
		F5 = 116,
		F6 = 117,
		F7 = 118,
		F8 = 119,
		F9 = 120,
		F10 = 121,
		F11 = 122,
		F12 = 123,
		F13 = 124,
		F14 = 125,
		F15 = 126,
		F16 = 127,
		F17 = 128,
		F18 = 129,
		F19 = 130,
		F20 = 131,
		Insert = 45,
		Delete = 46,
		Home = 36,
		End = 35,
		PageUp = 33,
		PageDown = 34,
		LeftArrow = 37,
		RightArrow = 39,
		UpArrow = 38,
		DownArrow = 40,
	}

	/// <summary>
	/// Values below 20 are text formats and values from 20 up are image formats, so a range check
	/// can tell the two apart.
	/// </summary>
	public enum ScreenshotFileFormat {
		Text = 0,
		Ansi = 1,
		Html = 2,
		Bmp = 20,
		Jpeg = 21,
		Png = 22,
		Gif = 23,
		Tiff = 24,
	}

	/// <summary>
	/// Flags may be combined; None is zero and writes only the visible screen with the cursor
	/// hidden.
	/// </summary>
	[Flags()]
	public enum ScreenshotOptions {
		None = 0x00,
		DoNotHideCursor = 0x01,
		SaveTerminalResolution = 0x02,
		SaveHistory = 0x04,
	}

	/// <summary>
	/// Kinds of in-band server instruction raised through ServerInstructionReceived.
	/// </summary>
	public enum ServerInstructionType {
		DisconnectRequest,
		RingBell,
		ResizeScreen,
		ExecuteCommand,
		IconName,
		WindowTitle
	}

	/// <summary>
	/// Status carried by terminal exceptions, telling a timeout apart from receive or processing
	/// failures.
	/// </summary>
	public enum TerminalExceptionStatus {
		UnknownError,
		OperationFailure,
		// 042's name for it
		OperationFailed = OperationFailure,
		ReceivingError,
		ProcessingError,
		Timeout
	}

	/// <summary>Specifies a type of a terminal key for the Backspace key.</summary>
	public enum TerminalBackspaceKey {
		/// <summary>Terminal key interprets the Backspace key as Backspace.</summary>
		Backspace,

		/// <summary>Terminal key interprets the Backspace key as Del.</summary>
		Del
	}

	/// <summary>Specifies a type of a terminal key for the Cursor keys.</summary>
	public enum TerminalCursorKeys {
		/// <summary>Terminal key interprets the Cursor keys in a <b>Normal</b> mode.</summary>
		Normal,

		/// <summary>Terminal key interprets the Cursor keys in an <b>Application</b> mode.</summary>
		Application
	}

	/// <summary>Specifies a type of a terminal key for the Home key and the End key.</summary>
	public enum TerminalHomeAndEndKeys {
		/// <summary>Terminal key interprets the Home key and the End key in a <b>Standard</b> mode.</summary>
		Standard,

		/// <summary>Terminal key interprets the Home key and the End key in a <b>Rxvt</b> mode.</summary>
		Rxvt
	}

	/// <summary>Specifies a type of cursor emulated by the terminal.</summary>
	public enum TerminalCursorStyles {
		/// <summary>Terminal emulates an underline cursor.</summary>
		Underline = 0x00,

		/// <summary>Terminal emulates a block cursor.</summary>
		Block = 0x01,

		/// <summary>No terminal cursor is emulated.</summary>
		Invisible = 0x02,
	}

	/// <summary>Specifies a type of keys the terminal emulates.</summary>
	public enum TerminalKeysMode {
		/// <summary>Terminal keys are used in EscNumber mode, in combination with Ctrl, Shift, or Alt keys</summary>
		EscNumberWithControlKeys,

		/// <summary>Terminal keys are used in EscNumber mode. Applicable to Avatar.</summary>
		EscNumber,

		/// <summary>Terminal keys are used in Linux mode. Applicable to Linux terminal.</summary>
		Linux,

		/// <summary>Terminal keys are used in Xterm_R6 mode. Applicable to Xterm terminal.</summary>
		XtermR6,

		/// <summary>Terminal keys are used in VT400 mode. Applicable to VT100, VT400</summary>
		Vt400,

		/// <summary>Terminal keys are used in VT100Plus mode. Applicable to VT100, Avatar.</summary>
		Vt100Plus,

		/// <summary>Terminal keys are used in Sco mode. Applicable to SCO terminal.</summary>
		Sco,

		/// <summary>Terminal keys are used in CommonAlternative mode.</summary>
		CommonAlternative,
		// TerminalControl's name for it
		CommonExtended = CommonAlternative,

		/// <summary>Terminal keys are used in Vt52 mode. Applicable to VT100-Additional, VT52-Additional.</summary>
		Vt52,

		/// <summary>Terminal keys are used in LinuxAlternative mode. Applicable to Linux terminal.</summary>
		LinuxAlternative,

		/// <summary>Terminal keys are used in ScoAlternative mode. Applicable to QNX terminal.</summary>
		ScoAlternative,

		/// <summary>Terminal keys are used in Wyse60 mode. Applicable to Wyse60.</summary>
		Wyse60,

		/// <summary>Terminal keys are used in HP-UX mode. Applicable to HP-UX terminal.</summary>
		HpUx,

		/// <summary>Terminal keys are used in Pick mode. Applicable to Pick terminal.</summary>
		Pick,
	}

	/// <summary>Specifies a method how a terminal emulator processes new lines.</summary>
	public enum TerminalNewLineType {
		/// <summary>A carriage return should be sent.</summary>
		Cr,

		/// <summary>A carriage return followed by a line feed should be sent.</summary>
		CrLf,
		// TerminalControl's names for Cr and CrLf
		CR = Cr,
		CRLF = CrLf
	}

	/// <summary>
	/// Emulation chosen for the session; keep it in step with the internal EmulationType.
	/// </summary>
	public enum TerminalType {
        Ansi,
        Wyse60,
        Pick,
        VT52,
	}

    /// <summary>
    /// Standard selects text along lines; Block selects a rectangle.
    /// </summary>
    public enum TextSelectionMode {
        Standard,
        Block,
    }
}
