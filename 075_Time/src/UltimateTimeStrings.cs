/*
 * Holds the message templates for errors about asynchronous calls, DNS queries, NTP messages,
 * argument checks and setting the system time. Templates with {0}, {1} or {2} are composite-format
 * strings that callers fill with string.Format. The others are used as they stand.
 */
using System;

internal static class UltimateTimeStrings
{
    public const string EndCanOnlyBeCalledOnce = "End{0} can only be called once for each asynchronous operation.";
    public const string AsynchronousMethodMustBeCalled = "Unable to asynchronously call non-existant method {0}.";
    /// <summary>
    /// Both placeholders are {0}, so one argument fills both places in the text.
    /// </summary>
    public const string BadAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
    public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
    public const string AsyncronousError = "An asynchronous error occurred.";
    public const string GeneralError = "General failure.";
    public const string InvalidOffsetOrCount = "The sum of offset and count is greater than length of the buffer.";
    public const string InvalidMessageBuffer = "Unexpected violent reading message buffer.";
    public const string InvalidNetwork = "No available Dns servers or no internet connection.";
    public const string EmptyQuestions = "No available questions in the query message.";
    public const string HostHasNoIp = "Host {0} has no IP address.";
    /// <summary>
    /// Takes three arguments: the value, the bit count and the maximum. For example, 300, 8 and 255
    /// give "Value 300 won't fit into 8 bits - maximum is 255."
    /// </summary>
    public const string SumExceedsBitCount = "Value {0} won't fit into {1} bits - maximum is {2}.";
    /// <summary>
    /// Argument {0} is the actual data length and {1} is the expected length parameter.
    /// </summary>
    public const string WrongDataLength = "Data length ({0}) must be equal to the length parameter value ({1}).";
    public const string DateBeforeEpoch = "Date {0} is before epoch.";
    public const string InvalidLength = "Invalid length {0} - must be positive.";
    public const string InvalidMessageSize = "Invalid Ntp Message size of {0} bytes only.";
    public const string InvalidMode = "Invalid Ntp mode {0}.";
    public const string InvalidOffset = "Invalid offset {0} - cannot be negative.";
    public const string InvalidOffsetOrLength = "Invalid offset/length.";
    public const string InvalidPort = "Invalid port.";
    /// <summary>
    /// The range 1 to 4 is only text here, and nothing in this class enforces it.
    /// </summary>
    public const string InvalidProtocol = "Invalid Protocol Version Number ('{0}'), it must be between 1 and 4.";
    public const string InvalidTimeout = "Invalid Timeout ('{0}'), it must be a positive number.";
    public const string InvalidTimestamp = "Timestamp is before the Unix epoch.";
    public const string NoServerOnAddress = "No time server at the specified address ('{0}').";
    public const string NotSupportedOS = "This UltimateTime Component version does not support this OS, please use UltimateTime for .NET Compact version instead.";
    public const string SocketErrorOccurred = "Socket error {0} occurred.";
    /// <summary>
    /// The text labels the argument as milliseconds, so callers must pass the timeout in ms.
    /// </summary>
    public const string Timedout = "Request timed out - no answer in {0} ms.";
    public const string UnknownAddressFamily = "Unsupported address family.";
    public const string ValueMustBeType = "Object type must be {0}.";
    public const string ValueCannotBeEmpty = "Parameter '{0}' cannot be empty.";
    /// <summary>
    /// The arguments appear in reverse order, so 5 and 7 produce "Cannot add 7 to 5."
    /// </summary>
    public const string CannotAddValueToValue = "Cannot add {1} to {0}.";
    public const string CannotSubtractValueFromValue = "Cannot subtract {1} from {0}.";
    public const string CannotSetSystemTime = "Cannot set system time (error {0}).";
}
