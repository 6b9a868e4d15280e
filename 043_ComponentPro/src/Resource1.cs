/*
 * Holds fixed English message texts as compile-time constants, many of them composite format
 * strings whose numbered placeholders a caller fills in, for example through String.Format.
 * Because they are const, each value is copied into every call site when compiled.
 */
using System;
using System.Resources;

internal static class Resource1 {
    /// <summary>
    /// The argument is appended to "End", so passing "Read" yields "EndRead can only be called once
    /// for each asynchronous operation."
    /// </summary>
    public const string EndCalledMoreThanOnce = "End{0} can only be called once for each asynchronous operation.";
    public const string NonExistentMethod = "Unable to asynchronously call non-existant method {0}.";
    /// <summary>
    /// {0} appears twice, so one argument fills both spots: passing "X" gives "supplied to X was
    /// not returned from the corresponding X method".
    /// </summary>
    public const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
    public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
    public const string AsyncError = "An asynchronous error occurred.";
    public const string GeneralFailure = "General failure.";
    public const string OffsetCountExceedsBuffer = "The sum of offset and count is greater than length of the buffer.";
    public const string UnexpectedReadError = "Unexpected violent reading message buffer.";
    public const string NoDnsServers = "No available Dns servers or no internet connection.";
    public const string NoQuestions = "No available questions in the query message.";
    public const string ParameterCannotBeEmpty = "Parameter \'{0}\' cannot be empty.";
    /// <summary>
    /// The placeholders are reversed: {1} is the item added and {0} the target, so arguments ("A",
    /// "B") give "Cannot add B to A."
    /// </summary>
    public const string CannotAdd = "Cannot add {1} to {0}.";
    public const string CannotSetSystemTime = "Cannot set system time (error {0}).";
    /// <summary>
    /// As with CannotAdd, arguments ("A", "B") give "Cannot subtract B from A."
    /// </summary>
    public const string CannotSubtract = "Cannot subtract {1} from {0}.";
    public const string HostHasNoIPAddress = "Host {0} has no IP address.";
    /// <summary>
    /// Needs three arguments; (300, 8, 255) gives "Value 300 won't fit into 8 bits - maximum is
    /// 255."
    /// </summary>
    public const string ValueTooLarge = "Value {0} won\'t fit into {1} bits - maximum is {2}.";
    public const string DataLengthMismatch = "Data length ({0}) must be equal to the length parameter value ({1}).";
    public const string DateBeforeEpoch = "Date {0} is before epoch.";
    public const string InvalidLength = "Invalid length {0} - must be positive.";
    public const string InvalidNtpMessageSize = "Invalid Ntp Message size of {0} bytes only.";
    public const string InvalidNtpMode = "Invalid Ntp mode {0}.";
    public const string InvalidOffset = "Invalid offset {0} - cannot be negative.";
    public const string InvalidOffsetLength = "Invalid offset/length.";
    public const string InvalidPort = "Invalid port.";
    public const string InvalidProtocolVersion = "Invalid Protocol Version Number (\'{0}\'), it must be between 1 and 4.";
    public const string InvalidTimeout = "Invalid Timeout (\'{0}\'), it must be a positive number.";
    public const string TimestampBeforeUnixEpoch = "Timestamp is before the Unix epoch.";
    public const string NoTimeServer = "No time server at the specified address (\'{0}\').";
    public const string UnsupportedOS = "This UltimateTime Component version does not support this OS, please use UltimateTime for .NET Compact version instead.";
    public const string SocketError = "Socket error {0} occurred.";
    public const string RequestTimedOut = "Request timed out - no answer in {0} ms.";
    public const string UnsupportedAddressFamily = "Unsupported address family.";
    public const string ObjectTypeMustBe = "Object type must be {0}.";
}
