/// <summary>
/// Holds message text about ICMP messages, asynchronous calls and parameters as const strings,
/// which are inlined into each caller when it is compiled. Entries with {0} are composite format
/// templates that need string.Format to fill the placeholder, and the rest are used as they stand.
/// Several entries differ only in wording or letter case, yet each is a separate constant, so the
/// text a user sees depends on which one the caller picks.
/// </summary>
internal static class StringConstants {
	/// <summary>
	/// {0} receives the status value, e.g. 7 gives "Unrecognized Exception Status ('7')."
	/// </summary>
	public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
	public const string AnAsynchronousErrorOccurred = "An asynchronous error occurred.";
	public const string GeneralFailure = "General failure.";
	/// <summary>
	/// {0} takes the operation name without its End prefix, e.g. "Send" gives "EndSend can only be
	/// called once for each asynchronous operation."
	/// </summary>
	public const string EndXCanOnlyBeCalledOnceForEachAsynchronousOperation = "End{0} can only be called once for each asynchronous operation.";
	/// <summary>
	/// {0} takes the name of the method that could not be found.
	/// </summary>
	public const string UnableToAsynchronouslyCallNonExistantMethodX = "Unable to asynchronously call non-existant method {0}.";
	/// <summary>
	/// {0} appears twice, so a single argument fills both places, e.g. "EndEcho" appears as both
	/// the receiving method and the corresponding method.
	/// </summary>
	public const string TheIAsyncResultObjectSuppliedToXWasNotReturnedFromTheCorrespondingXMethodOnThisClass = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
	public const string InvalidDestinationUnreachableMessageChecksum = "Invalid Destination Unreachable Message Checksum.";
	public const string DestinationUnreachableMessageSizeIsTooSmall = "Destination Unreachable message size is too small.";
	/// <summary>
	/// This is separate from InvalidDestinationUnreachableMessageChecksum above, and the two differ
	/// only in case and wording.
	/// </summary>
	public const string InvalidDestinationUnreachableMessageCheckSum = "Invalid destination unreachable message checksum.";
	/// <summary>
	/// This pairs with DestinationUnreachableMessageSizeIsTooSmall and carries the same meaning in
	/// different wording.
	/// </summary>
	public const string TheDestinationUnreachableMessageIsTooSmall = "The destination unreachable message is too small.";
	public const string InvalidEchoMessageChecksum = "Invalid Echo Message Checksum.";
	public const string EchoMessageSizeIsTooSmall = "Echo message size is too small.";
	public const string EchoReplyMessageChecksum = "Echo Reply Message Checksum.";
	public const string EchoReplyMessageSizeIsTooSmall = "Echo Reply Message size is too small.";
	public const string EchoReplyTimedOut = "Echo Reply timed out.";
	public const string IcmpMessageSizeIsTooSmall = "Icmp message size is too small.";
	public const string InvalidInformationReplyMessageChecksum = "Invalid Information Reply Message Checksum.";
	public const string InformationReplyMessageSizeIsTooSmall = "Information Reply Message size is too small.";
	public const string InvalidInformationRequestMessageChecksum = "Invalid Information Request Message Checksum.";
	public const string InformationRequestMessageSizeIsTooSmall = "Information Request message size is too small.";
	public const string TheMessageIsNotADestinationUnreachableMessage = "The message is not Destination Unreachable Message.";
	public const string TheMessageIsNotAnEchoMessage = "The message is not Echo Message.";
	public const string TheMessageIsNotAnEchoReplyMessage = "The message is not Echo Reply Message.";
	public const string TheMessageIsNotAnInformationReplyMessage = "The message is not Information Reply Message.";
	public const string TheMessageIsNotAnInformationRequestMessage = "The message is not Information Request Message.";
	public const string TheMessageIsNotAParameterProblemMessage = "The message is not Parameter Problem Message.";
	public const string TheMessageIsNotARedirectMessage = "The message is not Redirect Message.";
	public const string TheMessageIsNotASourceQuenchMessage = "The message is not Source Quench Message.";
	public const string TheMessageIsNotATimeExceededMessage = "The message is not Time Exceeded Message.";
	public const string TheMessageIsNotATimestampMessage = "The message is not Timestamp Message.";
	public const string TheMessageIsNotATimestampReplyMessage = "The message is not Timestamp Reply Message.";
	public const string TheMessageIsTooSmallToHaveAnIPHeader = "The message is too small to have an IP header.";
	/// <summary>
	/// {0} takes the parameter name, e.g. "host" gives "Parameter 'host' cannot be empty."
	/// </summary>
	public const string ParameterXCantBeEmpty = "Parameter '{0}' cannot be empty.";
	public const string InvalidParameterProblemMessageChecksum = "Invalid Parameter Problem Message Checksum.";
	public const string ParameterProblemMessageSizeIsTooSmall = "Parameter Problem message size is too small.";
	public const string InvalidRedirectMessageChecksum = "Invalid Redirect Message Checksum.";
	public const string RedirectMessageSizeIsTooSmall = "Redirect message size is too small.";
	/// <summary>
	/// ServerAddressPropertyNotSet below covers the same unset-address case as a distinct constant.
	/// </summary>
	public const string ServerAddressIsNotSpecified = "Server Address is not specified.";
	public const string InvalidSourceQuenchMessageChecksum = "Invalid Source Quench Message Checksum.";
	public const string SourceQuenchMessageSizeIsTooSmall = "Source Quench message size is too small.";
	public const string InvalidTimeExceededMessageChecksum = "Invalid Time Exceeded Message Checksum.";
	public const string TimeExceededMessageSizeIsTooSmall = "Time Exceeded message size is too small.";
	public const string InvalidTimestampMessageChecksum = "Invalid Timestamp Message Checksum.";
	public const string TimestampMessageSizeIsTooSmall = "Timestamp message size is too small.";
	public const string InvalidTimestampReplyMessageChecksum = "Invalid Timestamp Reply Message Checksum.";
	public const string TimestampReplyMessageSizeIsTooSmall = "Timestamp Reply message size is too small.";
	/// <summary>
	/// This is kept apart from the Timestamp Reply entries above, so changing one does not change
	/// the other.
	/// </summary>
	public const string InvalidTimeReplyMessageChecksum = "Invalid time reply message checksum.";
	public const string TheTimeReplyMessageIsTooSmall = "The time reply message is too small.";
	/// <summary>
	/// {0} is wrapped in single quotes, so any text passed in appears quoted in the message.
	/// </summary>
	public const string ReplyMessageXIsNotExpected = "Reply Message '{0}' is not expected.";
	/// <summary>
	/// {0} takes the type value, e.g. 42 gives "Unknown ICMP message type '42'."
	/// </summary>
	public const string UnknownIcmpMessageTypeX = "Unknown ICMP message type '{0}'.";
	public const string ServerAddressPropertyNotSet = "ServerAddress property not set.";
}
