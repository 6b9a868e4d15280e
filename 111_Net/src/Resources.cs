/// <summary>
/// Holds fixed English message texts as string constants for errors about asynchronous calls, ICMP
/// message checks and server address settings. Entries containing {0} are composite format strings
/// that take one argument, for example through string.Format, while the rest are used as they
/// stand. Being internal, the constants are visible only inside this assembly, and there is no
/// localization lookup: each text is fixed in code.
/// </summary>
internal static class Resources
{
    /// <summary>
    /// Takes one argument for the status; formatting with 7 gives "Unrecognized Exception Status
    /// ('7').".
    /// </summary>
    public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
    public const string AsyncErrorOccurred = "An asynchronous error occurred.";
    public const string GeneralFailure = "General failure.";
    /// <summary>
    /// The {0} follows "End", so passing the bare operation name such as "Send" gives "EndSend can
    /// only be called once for each asynchronous operation."
    /// </summary>
    public const string EndCalledMoreThanOnce = "End{0} can only be called once for each asynchronous operation.";
    public const string AsyncMethodNotFound = "Unable to asynchronously call non-existant method {0}.";
    /// <summary>
    /// Both {0} placeholders refer to the same first argument, so one supplied name appears twice
    /// in the result.
    /// </summary>
    public const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
    /// <summary>
    /// This text and the one two lines below differ only in wording and letter case; they are
    /// separate constants, so editing one leaves the other unchanged.
    /// </summary>
    public const string InvalidDestinationUnreachableChecksum = "Invalid Destination Unreachable Message Checksum.";
    public const string DestinationUnreachableSizeTooSmall = "Destination Unreachable message size is too small.";
    public const string InvalidDestinationUnreachableMessageChecksum = "Invalid destination unreachable message checksum.";
    public const string DestinationUnreachableMessageTooSmall = "The destination unreachable message is too small.";
    public const string InvalidEchoChecksum = "Invalid Echo Message Checksum.";
    public const string EchoSizeTooSmall = "Echo message size is too small.";
    public const string EchoReplyChecksum = "Echo Reply Message Checksum.";
    public const string EchoReplySizeTooSmall = "Echo Reply Message size is too small.";
    public const string EchoReplyTimedOut = "Echo Reply timed out.";
    /// <summary>
    /// A generic size message for ICMP data, separate from the per-type size messages such as the
    /// echo and redirect ones.
    /// </summary>
    public const string IcmpMessageSizeTooSmall = "Icmp message size is too small.";
    public const string InvalidInformationReplyChecksum = "Invalid Information Reply Message Checksum.";
    public const string InformationReplySizeTooSmall = "Information Reply Message size is too small.";
    public const string InvalidInformationRequestChecksum = "Invalid Information Request Message Checksum.";
    public const string InformationRequestSizeTooSmall = "Information Request message size is too small.";
    /// <summary>
    /// The texts from here to the timestamp reply one name a specific message kind and take no
    /// arguments.
    /// </summary>
    public const string NotDestinationUnreachableMessage = "The message is not Destination Unreachable Message.";
    public const string NotEchoMessage = "The message is not Echo Message.";
    public const string NotEchoReplyMessage = "The message is not Echo Reply Message.";
    public const string NotInformationReplyMessage = "The message is not Information Reply Message.";
    public const string NotInformationRequestMessage = "The message is not Information Request Message.";
    public const string NotParameterProblemMessage = "The message is not Parameter Problem Message.";
    public const string NotRedirectMessage = "The message is not Redirect Message.";
    public const string NotSourceQuenchMessage = "The message is not Source Quench Message.";
    public const string NotTimeExceededMessage = "The message is not Time Exceeded Message.";
    public const string NotTimestampMessage = "The message is not Timestamp Message.";
    public const string NotTimestampReplyMessage = "The message is not Timestamp Reply Message.";
    /// <summary>
    /// Refers to the IP header rather than to any one ICMP message kind.
    /// </summary>
    public const string MessageTooSmallForIpHeader = "The message is too small to have an IP header.";
    /// <summary>
    /// Takes the parameter name; passing "host" gives "Parameter 'host' cannot be empty."
    /// </summary>
    public const string ParameterCannotBeEmpty = "Parameter '{0}' cannot be empty.";
    public const string InvalidParameterProblemChecksum = "Invalid Parameter Problem Message Checksum.";
    public const string ParameterProblemSizeTooSmall = "Parameter Problem message size is too small.";
    public const string InvalidRedirectChecksum = "Invalid Redirect Message Checksum.";
    public const string RedirectSizeTooSmall = "Redirect message size is too small.";
    /// <summary>
    /// Near in meaning to the final constant, which names the ServerAddress property itself; both
    /// remain distinct strings.
    /// </summary>
    public const string ServerAddressNotSpecified = "Server Address is not specified.";
    public const string InvalidSourceQuenchChecksum = "Invalid Source Quench Message Checksum.";
    public const string SourceQuenchSizeTooSmall = "Source Quench message size is too small.";
    public const string InvalidTimeExceededChecksum = "Invalid Time Exceeded Message Checksum.";
    public const string TimeExceededSizeTooSmall = "Time Exceeded message size is too small.";
    public const string InvalidTimestampChecksum = "Invalid Timestamp Message Checksum.";
    public const string TimestampSizeTooSmall = "Timestamp message size is too small.";
    public const string InvalidTimestampReplyChecksum = "Invalid Timestamp Reply Message Checksum.";
    public const string TimestampReplySizeTooSmall = "Timestamp Reply message size is too small.";
    public const string InvalidTimeReplyChecksum = "Invalid time reply message checksum.";
    public const string TimeReplyTooSmall = "The time reply message is too small.";
    /// <summary>
    /// The {0} is filled with whatever value is passed for the reply, shown inside quotes.
    /// </summary>
    public const string UnexpectedReplyMessage = "Reply Message '{0}' is not expected.";
    /// <summary>
    /// Takes one argument for the unknown type, shown inside quotes, for example 99 gives "Unknown
    /// ICMP message type '99'."
    /// </summary>
    public const string UnknownIcmpMessageType = "Unknown ICMP message type '{0}'.";
    public const string ServerAddressPropertyNotSet = "ServerAddress property not set.";
}
