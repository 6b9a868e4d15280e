/// <summary>
/// Message texts for the component's exceptions. Every constant is a composite format string, so
/// the placeholder numbers must keep matching the arguments passed to string.Format.
/// </summary>
internal static class Strings
{
    /// <summary>
    /// {0} is method name.
    /// </summary>
    public const string CalledEndTwice = "End{0} can only be called once for each asynchronous operation.";
    /// <summary>
    /// {0} is method name.
    /// </summary>
    public const string NonExistantMethod = "Unable to asynchronously call non-existant method {0}.";
    /// <summary>
    /// {0} is method name.
    /// </summary>
    public const string OtherClassAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
    /// <summary>
    /// {0} is status value.
    /// </summary>
    public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";

    /// <summary>
    /// The constants from here on take no arguments. Adding braces to them would make string.Format
    /// throw FormatException, and literal braces would have to be written doubled.
    /// </summary>
    public const string AsyncError = "An asynchronous error occurred.";
    public const string CommandFailure = "General failure.";
    public const string EndPointTooHigh = "The sum of offset and count is greater than length of the buffer.";
    /// <summary>
    /// The text stays as written because callers or tests may compare messages exactly.
    /// </summary>
    public const string ExpectedReply = "Unexpected violent reading message buffer.";
    public const string NoDns = "No available Dns servers or no internet connection.";
    public const string NoQuestion = "No available questions in the query message.";
    /// <summary>
    /// {0} is argument name.
    /// </summary>
    public const string NullValue = "Parameter '{0}' cannot be empty.";
    /// <summary>
    /// {0} is date, {1} is TimeSpan
    /// </summary>
    public const string OverflowAdd = "Cannot add {1} to {0}.";
    /// <summary>
    /// {0} is error code.
    /// </summary>
    public const string OverflowSetSystemTime = "Cannot set system time (error {0}).";
    /// <summary>
    /// {0} is date, {1} is TimeSpan
    /// </summary>
    public const string OverflowSubtract = "Cannot subtract {1} from {0}.";
    /// <summary>
    /// {0} is DNS name.
    /// </summary>
    public const string AddressNotFound = "Host {0} has no IP address.";
    /// <summary>
    /// {0} is value, {1} is number of bits, {2} is max value.
    /// </summary>
    public const string ValueTooLong = "Value {0} won't fit into {1} bits - maximum is {2}.";
    /// <summary>
    /// {0} is data length, {1} is length parameter value.
    /// </summary>
    public const string WrongDataLength = "Data length ({0}) must be equal to the length parameter value ({1}).";

    // Internal errors.
    /// <summary>
    /// {0} is date.
    /// </summary>
    public const string DateBeforeEpoch = "Date {0} is before epoch.";
    /// <summary>
    /// {0} is length.
    /// </summary>
    public const string InvalidLength = "Invalid length {0} - must be positive.";
    /// <summary>
    /// {0} is the wrong size.
    /// </summary>
    public const string InvalidMessageSize = "Invalid Ntp Message size of {0} bytes only.";
    /// <summary>
    /// {0} is the invalid mode.
    /// </summary>
    public const string InvalidMode = "Invalid Ntp mode {0}.";
    /// <summary>
    /// {0} is offset.
    /// </summary>
    public const string InvalidOffset = "Invalid offset {0} - cannot be negative.";
    /// <summary>
    /// This message has no placeholder, so the offset and length values never show up in the text.
    /// </summary>
    public const string InvalidOffsetLength = "Invalid offset/length.";
    public const string InvalidPort = "Invalid port.";
    /// <summary>
    /// {0} is Ntp Protocol Version Number.
    /// </summary>
    public const string InvalidProtocolVersion = "Invalid Protocol Version Number ('{0}'), it must be between 1 and 4.";
    /// <summary>
    /// {0} is time.
    /// </summary>
    public const string InvalidTimeout = "Invalid Timeout ('{0}'), it must be a positive number.";
    /// <summary>
    /// This is a separate fixed text from DateBeforeEpoch, which takes the date as {0}. Choose the
    /// one whose arguments match the call.
    /// </summary>
    public const string TimestampBeforeEpoch = "Timestamp is before the Unix epoch.";
    /// <summary>
    /// {0} is IP Address.
    /// </summary>
    public const string UnreachableNtpServer = "No time server at the specified address ('{0}').";
    /// <summary>
    /// This message names the component and its Compact edition directly, so it has to change if
    /// either name changes.
    /// </summary>
    public const string UnsupportedOS = "This SfbTime Component version does not support this OS, please use SfbTime for .NET Compact version instead.";

    // Socket error.
    /// <summary>
    /// {0} is Socket error.
    /// </summary>
    public const string SocketError = "Socket error {0} occurred.";
    /// <summary>
    /// {0} is timeout value.
    /// </summary>
    public const string TimedOut = "Request timed out - no answer in {0} ms.";
    /// <summary>
    /// Unlike SocketError above, this takes no argument, so the address family is not shown in the
    /// text.
    /// </summary>
    public const string UnsuportedAddressFamily = "Unsupported address family.";
}
