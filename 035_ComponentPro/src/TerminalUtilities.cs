using System;
using System.Text;
using ComponentPro.Net.Terminal;

/// <summary>
/// Represents a terminal keyboard bound to a terminal.
/// </summary>
internal interface ITerminalKeyboard
{
	/// <summary>
	/// Gets or sets the terminal to which the keyboard is bound.
	/// </summary>
	VirtualTerminal Terminal { 
		// The setter lets a keyboard be rebound to a different terminal after creation.
		get; set;
	}
		
	/// <summary>
	/// Gets the keyboard mode.
	/// </summary>
	KeyboardMode Mode { get; }

	/// <summary>
	/// Gets a value indicating whether keyboard ignores keypresses.
	/// </summary>
	bool IsIgnoringInput {get;}
	
	/// <summary>
	/// Gets the pending input text.
	/// </summary>
	string PendingInput { get; }

	/// <summary>
	/// Writes the pending input to the specified buffer.
	/// </summary>
	void FlushInput(System.Text.StringBuilder buffer); 
}

/// <summary>
/// Translates user input to text sent by the terminal.
/// </summary>
internal interface ITerminalInputTranslator
{
	/// <summary>
	/// Gets or sets the terminal to which the translator is bound. 
	/// </summary>
	VirtualTerminal Terminal { 
		// The setter lets a translator be rebound to a different terminal after creation.
		get; set;
	}
		
	/// <summary>
	/// Translates the key pressed by user to a string.
	/// </summary>
	string Translate(System.ConsoleKeyInfo keyInfo); 

	/// <summary>
	/// Translates the text entered by user to a string.
	/// </summary>
	string Translate(string text);
}

/// <summary>
/// Holds the error messages used by the terminal and shell components.
/// </summary>
internal class ErrorMessages
{
	/// <summary>
	/// Format Item - the name of the expected type.
	/// </summary>
	public const string InvalidConnectionType = "The connection object must be an instance of {0}.";
	/// <summary>
	/// Raised when binding a terminal that already has a channel.
	/// </summary>
	public const string TerminalAlreadyBound = "The terminal is already bound to a channel.";
	public const string ConnectionClosed = "Connection closed.";
	/// <summary>
	/// TerminalNotBound covers a missing channel, ChannelNotConnected a channel that exists but is
	/// not connected.
	/// </summary>
	public const string TerminalNotBound = "Cannot send data because the terminal is not bound to a channel.";
	public const string ChannelNotConnected = "Cannot send data because the underlying channel is not connected.";
	/// <summary>
	/// The message states the valid range 0 to 255 inclusive, so any check that raises it should
	/// accept exactly 256 palette entries.
	/// </summary>
	public const string PaletteIndexOutOfRange = "Palette index must be greater or equal than 0 and less than 256.";
	public const string UnrecognizedFontFormat = "Unrecognized font format.";
	/// <summary>
	/// ScreenBufferNotLocked and ScreenBufferLocked are opposite preconditions, one for operations
	/// that need the lock and one for those that must not run under it.
	/// </summary>
	public const string ScreenBufferNotLocked = "Cannot perform the operation because the screen buffer is not locked.";
	public const string ScreenBufferLocked = "Cannot perform the operation because the screen buffer is locked.";
	public const string InvalidScrollArea = "Invalid scroll area.";
	public const string UnknownCaptureFormat = "Unknown capture format.";
	public const string RemoteExecNotSupported = "Remote exec in terminal mode is not supported.";
	public const string EchoNotSupported = "Unsupported shell - echo command not supported.";
	public const string UnexpectedEchoOutput = "Unsupported shell - unexpected echo command output.";
	public const string DosShellWithoutExitCode = "Unsupported shell - looks DOS-like but does not report exit code.";
	public const string ExitCodeUnknown = "Unsupported shell - unable to determine exit code.";
	public const string UnableToReadResponse = "Unsupported shell - unable read response.";
	/// <summary>
	/// The format item is the shell name shown between the quotes.
	/// </summary>
	public const string UnsupportedShell = "Unsupported shell '{0}'.";
	/// <summary>
	/// Names ReadAll as the way out, so the method named here has to stay in step with the public
	/// API.
	/// </summary>
	public const string CommandAlreadyRunning = "Cannot send command while running (response of previous command or welcome message has not been read - call ReadAll method first).";
	public const string NoCommandRunning = "Cannot read response when no command is running.";
	public const string UnableToProcessCommand = "Unable to process command.";
	public const string UnableToProcessResponse = "Unable to process response.";
	public const string ResponseTimedOut = "Response reading timed out.";
	/// <summary>
	/// The single format item is the decoder state value, formatted by String.Format.
	/// </summary>
	public const string InvalidDecoderState = "Invalid decoder state ({0}).";
	/// <summary>
	/// Format items are the offending character code as two uppercase hex digits and its zero-based
	/// position, so a tab at index 3 reads "0x09 at position 3".
	/// </summary>
	public const string InvalidCommandCharacter = "Command contains invalid character 0x{0:X2} at position {1}.";
	/// <summary>
	/// Takes the same two format items as InvalidCommandCharacter, applied to the prompt text
	/// instead of the command.
	/// </summary>
	public const string InvalidPromptCharacter = "Prompt contains invalid character 0x{0:X2} at position {1}.";
	public const string OperationPending = "Another operation is pending.";
	public const string UnsupportedFontFamily = "Unsupported font family.";
	public const string FontFamilyNotFound = "Font family not found.";
	/// <summary>
	/// Names the AutoProcessing property and the value to set, so a rename must be made here as
	/// well.
	/// </summary>
	public const string AutoProcessingEnabled = "Cannot receive data in 'automatic' mode. Set AutoProcessing property to false to disable automatic processing first.";
	public const string PaletteReadOnly = "Cannot change read-only palette. Create a new palette to change colors.";
	public const string PromptNotSpecified = "Cannot perform operation, please specify the Prompt property first.";

	/// <summary>
	/// The private constructor blocks instances from outside; the class only holds constants, and
	/// being const their values are copied into callers when they compile.
	/// </summary>
	private ErrorMessages()
	{
	}
}
