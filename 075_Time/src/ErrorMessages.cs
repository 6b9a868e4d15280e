/*
 * Holds error and status message texts as internal constant strings with no state or behaviour of
 * their own. Most are composite format templates whose numbered {n} slots take the arguments
 * passed to String.Format in order; the rest are fixed text used as-is.
 */
using System;
using System.Resources;
using ComponentPro;


internal static class ErrorMessages
{
    /// <summary>
    /// The argument is joined straight onto "End", so passing "Receive" yields "EndReceive can only
    /// be called once for each asynchronous operation."
    /// </summary>
    public const String EndCalledMultipleTimes = "End{0} can only be called once for each asynchronous operation.";
    public const String NonExistentAsyncMethod = "Unable to asynchronously call non-existant method {0}.";
    /// <summary>
    /// The {0} slot appears twice, so a single argument fills both places.
    /// </summary>
    public const String InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
    public const String UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
    public const String AsyncError = "An asynchronous error occurred.";
    public const String GeneralFailure = "General failure.";
    public const String OffsetCountExceedsBuffer = "The sum of offset and count is greater than length of the buffer.";
    public const String UnexpectedMessageBufferRead = "Unexpected violent reading message buffer.";
    public const String NoDnsServers = "No available Dns servers or no internet connection.";
    public const String NoQuestionsInQuery = "No available questions in the query message.";
    public const String ParameterCannotBeEmpty = "Parameter '{0}' cannot be empty.";
    /// <summary>
    /// The slots are reversed in the text: arguments "x" and "y" give "Cannot add y to x.", so the
    /// target goes first as {0} and the item second as {1}.
    /// </summary>
    public const String CannotAdd = "Cannot add {1} to {0}.";
    public const String CannotSetSystemTime = "Cannot set system time (error {0}).";
    /// <summary>
    /// Same reversed slot order as CannotAdd: arguments "x" and "y" give "Cannot subtract y from
    /// x."
    /// </summary>
    public const String CannotSubtract = "Cannot subtract {1} from {0}.";
    public const String HostHasNoIPAddress = "Host {0} has no IP address.";
    /// <summary>
    /// Needs three arguments; 300, 8 and 255 give "Value 300 won't fit into 8 bits - maximum is
    /// 255."
    /// </summary>
    public const String ValueDoesNotFitBits = "Value {0} won't fit into {1} bits - maximum is {2}.";
    public const String DataLengthMismatch = "Data length ({0}) must be equal to the length parameter value ({1}).";
    public const String DateBeforeEpoch = "Date {0} is before epoch.";
    public const String InvalidLength = "Invalid length {0} - must be positive.";
    public const String InvalidNtpMessageSize = "Invalid Ntp Message size of {0} bytes only.";
    public const String InvalidNtpMode = "Invalid Ntp mode {0}.";
    public const String InvalidOffset = "Invalid offset {0} - cannot be negative.";
    public const String InvalidOffsetLength = "Invalid offset/length.";
    public const String InvalidPort = "Invalid port.";
    /// <summary>
    /// The 1 to 4 range exists only in the message text; nothing here checks it.
    /// </summary>
    public const String InvalidProtocolVersion = "Invalid Protocol Version Number ('{0}'), it must be between 1 and 4.";
    public const String InvalidTimeout = "Invalid Timeout ('{0}'), it must be a positive number.";
    public const String TimestampBeforeUnixEpoch = "Timestamp is before the Unix epoch.";
    public const String NoTimeServer = "No time server at the specified address ('{0}').";
    public const String UnsupportedOS = "This UltimateTime Component version does not support this OS, please use UltimateTime for .NET Compact version instead.";
    public const String SocketError = "Socket error {0} occurred.";
    public const String RequestTimedOut = "Request timed out - no answer in {0} ms.";
    public const String UnsupportedAddressFamily = "Unsupported address family.";
    public const String InvalidObjectType = "Object type must be {0}.";
};
