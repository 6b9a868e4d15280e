/// <summary>
/// Holds the user-facing error texts as compile-time constants, so each use site gets the literal
/// copied in. A few contain format items for String.Format: InvalidConnectionType, UnsupportedShell
/// and InvalidDecoderState take one argument in {0}, while InvalidCommandCharacter and
/// InvalidPromptCharacter take a character code and its position, the code printed as two uppercase
/// hex digits, so a code of 10 at position 3 reads 0x0A at position 3. The private constructor
/// means no instance can be created outside the class, leaving only the constants to use.
/// </summary>
internal class Messages {
    public const string InvalidConnectionType = "The connection object must be an instance of {0}.";
    public const string AlreadyBound = "The terminal is already bound to a channel.";
    public const string ConnectionClosed = "Connection closed.";
    public const string NotBound = "Cannot send data because the terminal is not bound to a channel.";
    public const string NotConnected = "Cannot send data because the underlying channel is not connected.";
    public const string InvalidPaletteIndex = "Palette index must be greater or equal than 0 and less than 256.";
    public const string UnrecognizedFontFormat = "Unrecognized font format.";
    public const string ScreenNotLocked = "Cannot perform the operation because the screen buffer is not locked.";
    public const string ScreenLocked = "Cannot perform the operation because the screen buffer is locked.";
    public const string InvalidScrollArea = "Invalid scroll area.";
    public const string UnknownCaptureFormat = "Unknown capture format.";
    public const string RemoteExecNotSupported = "Remote exec in terminal mode is not supported.";
    public const string EchoNotSupported = "Unsupported shell - echo command not supported.";
    public const string UnexpectedEchoOutput = "Unsupported shell - unexpected echo command output.";
    public const string DosLikeNoExitCode = "Unsupported shell - looks DOS-like but does not report exit code.";
    public const string UnknownExitCode = "Unsupported shell - unable to determine exit code.";
    public const string UnableToReadResponse = "Unsupported shell - unable read response.";
    public const string UnsupportedShell = "Unsupported shell '{0}'.";
    public const string CommandRunning = "Cannot send command while running (response of previous command or welcome message has not been read - call ReadAll method first).";
    public const string NoCommandRunning = "Cannot read response when no command is running.";
    public const string UnableToProcessCommand = "Unable to process command.";
    public const string UnableToProcessResponse = "Unable to process response.";
    public const string ResponseTimedOut = "Response reading timed out.";
    public const string InvalidDecoderState = "Invalid decoder state ({0}).";
    public const string InvalidCommandCharacter = "Command contains invalid character 0x{0:X2} at position {1}.";
    public const string InvalidPromptCharacter = "Prompt contains invalid character 0x{0:X2} at position {1}.";
    public const string OperationPending = "Another operation is pending.";
    public const string UnsupportedFontFamily = "Unsupported font family.";
    public const string FontFamilyNotFound = "Font family not found.";
    public const string AutomaticModeReceive = "Cannot receive data in 'automatic' mode. Set AutoProcessing property to false to disable automatic processing first.";
    public const string ReadOnlyPalette = "Cannot change read-only palette. Create a new palette to change colors.";
    public const string PromptNotSpecified = "Cannot perform operation, please specify the Prompt property first.";
    private Messages() {
    }
}
