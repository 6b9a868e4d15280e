/// <summary>
/// Holds the fixed failure texts as constants, so every use shares one wording. They cover channel
/// binding and connection state, screen buffer locking, palette and font checks, capture formats,
/// and running shell commands and reading their responses. Four are composite format templates for
/// string.Format: UnsupportedShell puts its argument in quotes, and InvalidDecoderState puts it in
/// parentheses. The two invalid-character messages render argument 0 as at least two uppercase hex
/// digits after 0x and argument 1 as a position, so byte 10 at position 3 reads "0x0A at position
/// 3". The palette message gives the valid range, 0 to 255.
/// </summary>
internal static class ErrorMessages
{
    public const string TerminalAlreadyBound = "The terminal is already bound to a channel.";
    public const string ConnectionClosed = "Connection closed.";
    public const string NotBoundToChannel = "Cannot send data because the terminal is not bound to a channel.";
    public const string ChannelNotConnected = "Cannot send data because the underlying channel is not connected.";
    public const string InvalidPaletteIndex = "Palette index must be greater or equal than 0 and less than 256.";
    public const string UnrecognizedFontFormat = "Unrecognized font format.";
    public const string ScreenBufferNotLocked = "Cannot perform the operation because the screen buffer is not locked.";
    public const string ScreenBufferLocked = "Cannot perform the operation because the screen buffer is locked.";
    public const string InvalidScrollArea = "Invalid scroll area.";
    public const string UnknownCaptureFormat = "Unknown capture format.";
    public const string RemoteExecNotSupported = "Remote exec in terminal mode is not supported.";
    public const string EchoNotSupported = "Unsupported shell - echo command not supported.";
    public const string UnexpectedEchoOutput = "Unsupported shell - unexpected echo command output.";
    public const string DosLikeWithoutExitCode = "Unsupported shell - looks DOS-like but does not report exit code.";
    public const string UnableToDetermineExitCode = "Unsupported shell - unable to determine exit code.";
    public const string UnableToReadResponse = "Unsupported shell - unable read response.";
    public const string UnsupportedShell = "Unsupported shell '{0}'.";
    public const string CannotSendWhileRunning = "Cannot send command while running.";
    public const string NoCommandRunning = "Cannot read response when no command is runing.";
    public const string UnableToProcessCommand = "Unable to process command.";
    public const string UnableToProcessResponse = "Unable to process response.";
    public const string ResponseTimedOut = "Response reading timed out.";
    public const string InvalidDecoderState = "Invalid decoder state ({0}).";
    public const string InvalidCommandCharacter = "Command contains invalid character 0x{0:X2} at position {1}.";
    public const string InvalidPromptCharacter = "Prompt contains invalid character 0x{0:X2} at position {1}.";
    public const string OperationPending = "Another operation is pending.";
    public const string UnsupportedFontFamily = "Unsupported font family.";
    public const string FontFamilyNotFound = "Font family not found.";
    public const string UnsupportedEncoding = "Unsupported ecoding.";
    public const string CannotReceiveInAutomaticMode = "Cannot receive data in 'automatic' mode. Use SetProcessingMode method to disable automatic processing first.";
    public const string ReadOnlyPalette = "Cannot change read-only pallette. Create a new palette to change colors.";
    public const string PromptNotSpecified = "Cannot perform operation, please specify the Prompt property first.";
}
