/// <summary>
/// Holds message texts as compile-time constants. Several of them are String.Format templates whose
/// {0} slot the caller fills. Many match, word for word, the literals that
/// IcmpException.ResourceMessage writes inline for the status of the same name.
/// </summary>
internal static class ResourceStrings {
	/// <summary>
	/// The {0} slot takes the numeric status value. IcmpException and TraceRouteException build
	/// this same text for any status their switch does not list.
	/// </summary>
	public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
	public const string AsyncError = "An asynchronous error occurred.";
	/// <summary>
	/// This is the text both exception classes give the GeneralFailure status (-1), which their
	/// parameterless constructors use.
	/// </summary>
	public const string GeneralFailure = "General failure.";
	/// <summary>
	/// With {0} set to Tracert, the text reads "EndTracert can only be called once for each
	/// asynchronous operation."
	/// </summary>
	public const string EndCalledMoreThanOnce = "End{0} can only be called once for each asynchronous operation.";
	public const string NonExistentMethod = "Unable to asynchronously call non-existant method {0}.";
	/// <summary>
	/// {0} appears twice, so a single format argument fills both places.
	/// </summary>
	public const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
	public const string DestinationUnreachableMessageChecksumIsInvalid = "Invalid Destination Unreachable Message Checksum.";
	public const string DestinationUnreachableMessageIsTooSmall = "Destination Unreachable message size is too small.";
	/// <summary>
	/// This is worded differently from DestinationUnreachableMessageChecksumIsInvalid; only that
	/// constant matches the text IcmpException builds for the status.
	/// </summary>
	public const string InvalidDestinationUnreachableChecksum = "Invalid destination unreachable message checksum.";
	public const string DestinationUnreachableTooSmall = "The destination unreachable message is too small.";
	public const string EchoMessageChecksumIsInvalid = "Invalid Echo Message Checksum.";
	public const string EchoMessageIsTooSmall = "Echo message size is too small.";
	public const string EchoReplyMessageChecksumIsInvalid = "Echo Reply Message Checksum.";
	public const string EchoReplyMessageIsTooSmall = "Echo Reply Message size is too small.";
	public const string EchoReplyTimedOut = "Echo Reply timed out.";
	public const string IcmpMessageIsTooSmall = "Icmp message size is too small.";
	public const string InformationReplyMessageChecksumIsInvalid = "Invalid Information Reply Message Checksum.";
	public const string InformationReplyMessageIsTooSmall = "Information Reply Message size is too small.";
	public const string InformationRequestMessageChecksumIsInvalid = "Invalid Information Request Message Checksum.";
	public const string InformationRequestMessageIsTooSmall = "Information Request message size is too small.";
	public const string InvalidDestinationUnreachableMessage = "The message is not Destination Unreachable Message.";
	public const string InvalidEchoMessage = "The message is not Echo Message.";
	public const string InvalidEchoReplyMessage = "The message is not Echo Reply Message.";
	public const string InvalidInformationReplyMessage = "The message is not Information Reply Message.";
	public const string InvalidInformationRequestMessage = "The message is not Information Request Message.";
	public const string InvalidParameterProblemMessage = "The message is not Parameter Problem Message.";
	public const string InvalidRedirectMessage = "The message is not Redirect Message.";
	public const string InvalidSourceQuenchMessage = "The message is not Source Quench Message.";
	public const string InvalidTimeExceededMessage = "The message is not Time Exceeded Message.";
	public const string InvalidTimestampMessage = "The message is not Timestamp Message.";
	public const string InvalidTimestampReplyMessage = "The message is not Timestamp Reply Message.";
	public const string MessageIsTooSmallForIpHeader = "The message is too small to have an IP header.";
	/// <summary>
	/// {0} takes the parameter's name.
	/// </summary>
	public const string ParameterCannotBeEmpty = "Parameter '{0}' cannot be empty.";
	public const string ParameterProblemMessageChecksumIsInvalid = "Invalid Parameter Problem Message Checksum.";
	public const string ParameterProblemMessageIsTooSmall = "Parameter Problem message size is too small.";
	public const string RedirectMessageChecksumIsInvalid = "Invalid Redirect Message Checksum.";
	public const string RedirectMessageIsTooSmall = "Redirect message size is too small.";
	public const string ServerAddressIsNotSpecified = "Server Address is not specified.";
	public const string SourceQuenchMessageChecksumIsInvalid = "Invalid Source Quench Message Checksum.";
	public const string SourceQuenchMessageIsTooSmall = "Source Quench message size is too small.";
	public const string TimeExceededMessageChecksumIsInvalid = "Invalid Time Exceeded Message Checksum.";
	public const string TimeExceededMessageIsTooSmall = "Time Exceeded message size is too small.";
	public const string TimestampMessageChecksumIsInvalid = "Invalid Timestamp Message Checksum.";
	public const string TimestampMessageIsTooSmall = "Timestamp message size is too small.";
	public const string TimestampReplyMessageChecksumIsInvalid = "Invalid Timestamp Reply Message Checksum.";
	public const string TimestampReplyMessageIsTooSmall = "Timestamp Reply message size is too small.";
	public const string InvalidTimeReplyChecksum = "Invalid time reply message checksum.";
	public const string TimeReplyTooSmall = "The time reply message is too small.";
	/// <summary>
	/// IcmpException formats this status with its first parameter. If it is thrown with no
	/// parameters, String.Format raises FormatException because {0} has no argument.
	/// </summary>
	public const string UnexpectedReplyMessage = "Reply Message '{0}' is not expected.";
	/// <summary>
	/// The same applies here: IcmpException needs one parameter for {0}, or String.Format raises
	/// FormatException.
	/// </summary>
	public const string UnknownIcmpType = "Unknown ICMP message type '{0}'.";
	/// <summary>
	/// This is worded differently from ServerAddressIsNotSpecified, which is the text IcmpException
	/// uses for that status.
	/// </summary>
	public const string ServerAddressNotSet = "ServerAddress property not set.";
}
