/// <summary>
/// Holds the fixed error and status message texts for the library, most of them composite format
/// strings whose numbered placeholders are filled at the point of use by a formatting call such as
/// string.Format. Because every value is const, any change to placeholder numbers must match the
/// argument order in each caller.
/// </summary>
internal static class Strings  
	{  
		 /// <summary>
		 /// {0} is the suffix after "End", so passing "Receive" gives "EndReceive can only be
		 /// called once for each asynchronous operation."
		 /// </summary>
		 public const string EndCalledMultipleTimes = "End{0} can only be called once for each asynchronous operation.";
		 public const string AsyncMethodNotFound = "Unable to asynchronously call non-existant method {0}.";
		 /// <summary>
		 /// {0} appears twice, so a single argument fills both places.
		 /// </summary>
		 public const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
		 public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
		 public const string AsyncError = "An asynchronous error occurred.";
		 public const string GeneralFailure = "General failure.";
		 public const string OffsetCountExceedsBuffer = "The sum of offset and count is greater than length of the buffer.";
		 public const string UnexpectedMessageBufferRead = "Unexpected violent reading message buffer.";
		 public const string NoDnsServers = "No available Dns servers or no internet connection.";
		 public const string NoQuestions = "No available questions in the query message.";
		 public const string ParameterEmpty = "Parameter '{0}' cannot be empty.";
		 /// <summary>
		 /// The placeholders are used in reverse order, so formatting with "a" and "b" gives
		 /// "Cannot add b to a."
		 /// </summary>
		 public const string CannotAdd = "Cannot add {1} to {0}.";
		 public const string CannotSetSystemTime = "Cannot set system time (error {0}).";
		 /// <summary>
		 /// Same reversed order as CannotAdd: "a" and "b" give "Cannot subtract b from a."
		 /// </summary>
		 public const string CannotSubtract = "Cannot subtract {1} from {0}.";
		 public const string HostHasNoIPAddress = "Host {0} has no IP address.";
		 /// <summary>
		 /// Takes three arguments: 300, 8 and 255 give "Value 300 won't fit into 8 bits - maximum
		 /// is 255."
		 /// </summary>
		 public const string ValueTooLargeForBits = "Value {0} won't fit into {1} bits - maximum is {2}.";
		 public const string DataLengthMismatch = "Data length ({0}) must be equal to the length parameter value ({1}).";
		 public const string DateBeforeEpoch = "Date {0} is before epoch.";
		 public const string InvalidLength = "Invalid length {0} - must be positive.";
		 public const string InvalidNtpMessageSize = "Invalid Ntp Message size of {0} bytes only.";
		 public const string InvalidNtpMode = "Invalid Ntp mode {0}.";
		 public const string InvalidOffset = "Invalid offset {0} - cannot be negative.";
		 public const string InvalidOffsetLength = "Invalid offset/length.";
		 public const string InvalidPort = "Invalid port.";
		 /// <summary>
		 /// The range 1 to 4 is written into the text itself.
		 /// </summary>
		 public const string InvalidProtocolVersion = "Invalid Protocol Version Number ('{0}'), it must be between 1 and 4.";
		 public const string InvalidTimeout = "Invalid Timeout ('{0}'), it must be a positive number.";
		 public const string TimestampBeforeUnixEpoch = "Timestamp is before the Unix epoch.";
		 public const string NoTimeServer = "No time server at the specified address ('{0}').";
		 public const string UnsupportedOS = "This SfbTime Component version does not support this OS, please use SfbTime for .NET Compact version instead.";
		 public const string SocketError = "Socket error {0} occurred.";
		 /// <summary>
		 /// {0} is a duration in milliseconds.
		 /// </summary>
		 public const string RequestTimedOut = "Request timed out - no answer in {0} ms.";
		 public const string UnsupportedAddressFamily = "Unsupported address family.";
	}
#pragma warning restore
