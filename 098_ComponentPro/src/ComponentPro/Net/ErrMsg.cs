using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// Specified error message resources.
    /// </summary>
    internal static class ErrMsg
    {
        /// <summary>
        /// An error message for an empty parameter.
        /// </summary>
        internal const string ParameterEmpty = "Parameter '{0}' cannot be empty.";

        /// <summary>
        /// An error message for an unexpected read of the message buffer.
        /// </summary>
        internal const string VioletMsg = "Unexpected violent reading message buffer.";

        /// <summary>
        /// An error message for an invalid length.
        /// </summary>
        internal const string InvalidLen = "Invalid length {0} - must be positive.";

        /// <summary>
        /// An error message for a negative offset.
        /// </summary>
        internal const string InvalidOffset = "Invalid offset {0} - cannot be negative.";

        /// <summary>
        /// An error message for a failed addition.
        /// </summary>
        internal const string AddFailur = "Cannot add {1} to {0}.";

        /// <summary>
        /// An error message for a failed subtraction.
        /// </summary>
        internal const string SubtractFailur = "Cannot subtract {1} from {0}.";

        /// <summary>
        /// An error message for a date before the epoch.
        /// </summary>
        internal const string BeforeEpoch = "Date {0} is before epoch.";

        /// <summary>
        /// An error message for an invalid Ntp message size.
        /// </summary>
        internal const string InvalidSize = "Invalid Ntp Message size of {0} bytes only.";

        /// <summary>
        /// An error message for an invalid Ntp mode.
        /// </summary>
        internal const string InvalidMode = "Invalid Ntp mode {0}.";

        /// <summary>
        /// An error message for an invalid protocol version number.
        /// </summary>
        internal const string InvalidVerNum = "Invalid Protocol Version Number ('{0}'), it must be between 1 and 4.";

        /// <summary>
        /// An error message for an invalid port.
        /// </summary>
        internal const string InvalidPort = "Invalid port.";

        /// <summary>
        /// An error message for an invalid timeout.
        /// </summary>
        internal const string InvalidTimeout = "Invalid Timeout ('{0}'), it must be a positive number.";

        /// <summary>
        /// An error message for a timestamp before the Unix epoch.
        /// </summary>
        internal const string NotFromUnixEpoch = "Timestamp is before the Unix epoch.";

        /// <summary>
        /// An error message for a data length mismatch.
        /// </summary>
        internal const string DataLengthNotMatch = "Data length ({0}) must be equal to the length parameter value ({1}).";

        /// <summary>
        /// An error message for a value that is too large.
        /// </summary>
        internal const string ValueTooLarge = "Value {0} won't fit into {1} bits - maximum is {2}.";

        /// <summary>
        /// An error message for an invalid offset or length.
        /// </summary>
        internal const string OffsetLenError = "Invalid offset/length.";

        /// <summary>
        /// An error message for a host without an IP address.
        /// </summary>
        internal const string NoHostAddress = "Host {0} has no IP address.";

        /// <summary>
        /// An error message for an offset and count beyond the buffer.
        /// </summary>
        internal const string ArrayIndexError = "The sum of offset and count is greater than length of the buffer.";

        /// <summary>
        /// An error message for a query without questions.
        /// </summary>
        internal const string NoAvaiQuest = "No available questions in the query message.";

        /// <summary>
        /// An error message for missing Dns servers.
        /// </summary>
        internal const string NoServerAvai = "No available Dns servers or no internet connection.";

        /// <summary>
        /// An error message for a socket error.
        /// </summary>
        internal const string SocketError = "Socket error {0} occurred.";

        /// <summary>
        /// An error message for a timed out request.
        /// </summary>
        internal const string Timeout = "Request timed out - no answer in {0} ms.";

        /// <summary>
        /// An error message for an unsupported address family.
        /// </summary>
        internal const string InvalidAddressFamily = "Unsupported address family.";

        /// <summary>
        /// An error message for a missing time server.
        /// </summary>
        internal const string InvalidSNTPServerAddress = "No time server at the specified address ('{0}').";

        /// <summary>
        /// An error message for a failure to set the system time.
        /// </summary>
        internal const string SetSysTimeError = "Cannot set system time (error {0}).";

        /// <summary>
        /// An error message for an unsupported operating system.
        /// </summary>
        internal const string WinCEComponent = "This SfbTime Component version does not support this OS, please use SfbTime for .NET Compact version instead.";

        /// <summary>
        /// An error message for an asynchronous error.
        /// </summary>
        internal const string Undefined = "An asynchronous error occurred.";

        /// <summary>
        /// An error message for a general failure.
        /// </summary>
        internal const string GeneralFailur = "General failure.";

        /// <summary>
        /// Error message for Unrecognized status.
        /// </summary>
        internal const string UnkownStatus = "Unrecognized Exception Status ('{0}').";

        /// <summary>
        /// Error message that "Cannot call non-existant method".
        /// </summary>
        internal const string BadMethodName = "Unable to asynchronously call non-existant method {0}.";


        /// <summary>
        /// Error message that "IAsyncResult object invalid".
        /// </summary>
        internal const string BadAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";

        /// <summary>
        /// Error message that "Asynchronous Method called twice"
        /// </summary>
        internal const string AsyncMethodRetried = "End{0} can only be called once for each asynchronous operation.";
    }
}
