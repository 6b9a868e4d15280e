/*
 * Holds the message texts for the terminal code as string constants, grouped under section
 * headings. Some contain composite format placeholders such as {0} and {1}, and must go through
 * string.Format with matching arguments before use, or the braces appear literally. The rest are
 * used as they stand.
 */
using System;
using System.Resources;

namespace ComponentPro
{
	internal class Resource
	{

		// ---------------------
		// terminal
		// ---------------------

		// Channel
		public const String ConnectionMustBeCompatibleWith = "The connection object must be an instance of {0}.";
		public const String TerminalAlreadyBoundToChannel = "The terminal is already bound to a channel.";
		public const String ConnectionClosed = "Connection closed.";
		public const String UnboundTerminal = "Cannot send data because the terminal is not bound to a channel.";
		public const String DisconnectedChannel = "Cannot send data because the underlying channel is not connected.";

		// TerminalColorPalette
		public const string PaletteIndexOutOfRange = "Palette index must be greater or equal than 0 and less than 256.";

		// UnknownTerminalFontFormat
		public const string UnknownTerminalFontFormat = "Unrecognized font format.";

		// Terminal.Lock
		public const String TerminalBufferNotLocked = "Cannot perform the operation because the screen buffer is not locked.";
		/// <summary>
		/// This reads as the opposite of TerminalBufferNotLocked, so swapping the two where they
		/// are thrown would report the wrong lock state.
		/// </summary>
		public const String TerminalBufferLocked = "Cannot perform the operation because the screen buffer is locked.";
		public const String InvalidScrollArea = "Invalid scroll area.";

		// Terminal Capturing
		public const String UknownCaptureFormat = "Unknown capture format.";

		// Terminal.Diagnostics
		public const string RemoteExecInTerminalModeNotSupported = "Remote exec in terminal mode is not supported.";
		public const string ShellUnsortedNoEcho = "Unsupported shell - echo command not supported.";
		public const string ShellUnsortedUnexpectedEcho = "Unsupported shell - unexpected echo command output.";
		public const string ShellUnsortedNoRetValOnDosLikeShell = "Unsupported shell - looks DOS-like but does not report exit code.";
		public const string ShellUnsortedNoRetVal = "Unsupported shell - unable to determine exit code.";
		public const string ShellUnsortedNoResponse = "Unsupported shell - unable read response.";
		/// <summary>
		/// The single placeholder {0} is wrapped in quotes in the final text, so the inserted value
		/// should not carry its own quotes.
		/// </summary>
		public const string UnsupportedShell = "Unsupported shell '{0}'.";
		public const string InteractiveCommandRunning = "Cannot send command while running (response of previous command or welcome message has not been read - call ReadAll method first).";
		public const string InteractiveCommandNotRunning = "Cannot read response when no command is running.";

		public const string CannotProcessCommand = "Unable to process command.";
		public const string CannotProcessResponse = "Unable to process response.";
		public const string OutputReadingTimedOut = "Response reading timed out.";

		// OutputParser
		public const String InvalidDecoderState = "Invalid decoder state ({0}).";

		// Terminal
		public const String CommandContainsInvalidCharacter = "Command contains invalid character 0x{0:X2} at position {1}.";
		/// <summary>
		/// Matches the literal message that MaskToRegex and MaskToRegexEncode in TerminalUtil build
		/// inline. {0} takes the character code as two hex digits and {1} its index, so a tab at
		/// index 3 reads 0x09 at position 3.
		/// </summary>
		public const String MaskContainsInvalidCharacter = "Prompt contains invalid character 0x{0:X2} at position {1}.";

		public const string AnotherOperationIsPending = "Another operation is pending.";

		// Terminal font
		public const string UnsupportedFontFamily = "Unsupported font family.";
		public const string FontFamilyNotFound = "Font family not found.";

		/// <summary>
		/// The text names the AutoProcessing property and the value false, so it must be kept in
		/// step if that property is renamed.
		/// </summary>
		public const string CannotReceiveInAutomaticMode = "Cannot receive data in 'automatic' mode. Set AutoProcessing property to false to disable automatic processing first.";

		public const string PaletteIsReadOnly = "Cannot change read-only palette. Create a new palette to change colors.";

		// Terminal
		public const string PromptNotSet = "Cannot perform operation, please specify the Prompt property first.";

		/// <summary>
		/// The class has only this private constructor and every member is const, so no instance
		/// can be created outside it and the constants are read through the type name.
		/// </summary>
		private Resource()
		{
		}
	}
}
