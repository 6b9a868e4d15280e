/// <summary>
/// Holds the user-facing error texts as compile-time constants, which are copied into each place
/// that uses them, together with a culture to format them with. Most are plain sentences. A few are
/// composite format strings whose placeholders must be filled through string.Format with enough
/// arguments, or FormatException is thrown. The class cannot be instantiated, and all of its
/// members are reached through the type name.
/// </summary>
internal class Messages {
    public const string Error_TerminalAlreadyBoundToChannel = "The terminal is already bound to a channel.";
    public const string Error_DataSignatureInProgress = "Another operation is pending.";
    /// <summary>
    /// {0:X2} needs an integral argument and prints at least two uppercase hex digits, so 9 gives
    /// 09 and 200 gives C8; {1} is the position, printed as given.
    /// </summary>
    public const string Error_Command_Cannot_Contain_Invalid_Character = "Command contains invalid character 0x{0:X2} at position {1}.";
    /// <summary>
    /// Takes the same two arguments, in the same order, as the command message above.
    /// </summary>
    public const string Error_Prompt_Cannot_Contain_Invalid_Character = "Prompt contains invalid character 0x{0:X2} at position {1}.";
    public const string Error_CannotSetPaletteGetPaletteReadOnly = "Cannot change read-only palette. Create a new palette to change colors.";
    public const string Error_CannotPerformOperationReadingVideoBufferLocked = "Cannot perform the operation because the screen buffer is locked.";
    public const string Error_CannotPerformOperationReadingVideoBufferNotLocked = "Cannot perform the operation because the screen buffer is not locked.";
    public const string Error_Fail_Cannot_Read_Response_No_Command = "Cannot read response when no command is running.";
    /// <summary>
    /// The text tells the user to switch processing modes first, through the method it names.
    /// </summary>
    public const string Error_Cannot_Receive_And_Process_Data_In_Auto_Mode = "Cannot receive and process data while in 'automatic' processing mode. Use TerminalControl.SetDataProcessingMode method to disable automatic processing first.";
    /// <summary>
    /// This is a complete sentence with no placeholders, so it can be used without string.Format.
    /// </summary>
    public const string Error_CannotSendCommandInBadStateOrBufferFull = "Cannot send command while running (response of previous command or welcome message has not been read - call ReadAll method first).";
    public const string Error_CannotWrite_Not_Bound_To_Channel = "Cannot send data because the terminal is not bound to a channel.";
    public const string Error_CannotWrite_Channel_Not_Connected = "Cannot send data because the underlying channel is not connected.";
    public const string Error_TerminalConnectionClosed = "Connection closed.";
    public const string Error_FontFamilyNotFound = "Font family not found.";
    public const string Error_FontFamilyNotSupported = "Unsupported font family.";
    /// <summary>
    /// {0} receives the decoder state and is formatted with that value's ToString.
    /// </summary>
    public const string Error_InvalidStateEmuEscapeDecoder = "Invalid decoder state ({0}).";
    /// <summary>
    /// The text gives the accepted range as 0 through 255 inclusive.
    /// </summary>
    public const string Error_PaletteIndexOutOfRange = "Palette index must be greater or equal than 0 and less than 256.";
    public const string Error_TerminalInvalidScrollArea = "Invalid scroll area.";
    public const string Error_TerminalNotConnected = "The underlying channel is not connected.";
    public const string Error_ExecNotSupportedInTerminalMode = "Remote exec in terminal mode is not supported.";
    public const string Error_TimeoutFormat_Read = "Response reading timed out.";
    public const string Error_CannotPerformOperationNoShellDetected = "Cannot perform operation, please specify the Prompt property first.";
    public const string Error_FileTransfer_Cannot_Request_TransferInProgress = "Cannot start file transfer while another file transfer is still in progress.";
    public const string Error_FileTransfer_Cannot_Request_IncomingData = "Cannot start file transfer, make sure you processed all incoming data first.";
    public const string Error_UnableDetectPrompt = "Unable to detect prompt.";
    public const string Error_FailedSendExcapedCommand = "Unable to process command.";
    public const string Error_FailedReadExcapedCommandReponse = "Unable to process response.";
    public const string Error_FailedStartDataReaderLoop = "Unable to start background data processing.";
    public const string Error_FailedStopDataReaderLoop = "Unable to stop background data processing.";
    public const string Error_FileTransfer_UnknownCaptureFormat = "Unknown capture format.";
    public const string Error_VideoBuffer_UnrecognizedFontFormat = "Unrecognized font format.";
    public const string Error_UnsupportedShell_DOSWithoutExitCode = "Unsupported shell - looks DOS-like but does not report exit code.";
    public const string Error_UnsupportedShell_ExitCodeNotSupported = "Unsupported shell - unable to determine exit code.";
    public const string Error_UnsupportedShell_EchoCommandNotSupported = "Unsupported shell - echo command not supported.";
    /// <summary>
    /// {0} is inserted between single quotes, so an empty argument yields two adjacent quotes.
    /// </summary>
    public const string Error_UnsupportedShell_Format = "Unsupported shell '{0}'.";
    public const string Error_UnsupportedShell_UnableReadResponse = "Unsupported shell - unable read response.";
    public const string Error_UnsupportedShell_UnexpectedExitCodeFormat = "Unsupported shell - unexpected echo command output.";
    /// <summary>
    /// The class is not static, so this private constructor is what keeps code outside it from
    /// creating instances.
    /// </summary>
    private Messages() {
    }
    /// <summary>
    /// As a static readonly field, it captures CurrentCulture once, during type initialization, on
    /// whichever thread first reads it. Later culture changes are not reflected. Reading the const
    /// fields above does not trigger that initialization.
    /// </summary>
    public static readonly System.IFormatProvider Culture = System.Globalization.CultureInfo.CurrentCulture;
}
