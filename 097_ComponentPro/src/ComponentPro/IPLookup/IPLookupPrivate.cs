/*
 * Holds compile-time constants in two containers: product build details in Const, and English
 * exception message templates in ExceptionMsg. Many templates carry composite-format placeholders
 * such as {0}, {1} and {2}, to be filled with string.Format before throwing. Because these are
 * const fields, their values are copied into the code that uses them when it is compiled, so
 * changing one takes effect only after that code is rebuilt.
 */
using System;



namespace ComponentPro.IPLookup
{
    // Private const and msg

    internal sealed class Const
    {
        /// <summary>
        /// The build date is stored as three separate integers: year, month and day.
        /// </summary>
        public const int DllBulidYear  = 2020;
        public const int DllBulidMonth = 3;
        public const int DllBulidDay   = 19;
        public const string NetFMVer   = ".NET 4.0 -> 5.0.x";
        public const string AssemblyFVer = "7.2.40.234";
        public const string ProductName = "IPLookup";
    }

    internal static class ExceptionMsg
    {
        /// <summary>
        /// Templates from here on without placeholders can be used directly as the exception
        /// message.
        /// </summary>
        public const string EndMethodCalledMultipleTimes = "End{0} can only be called once for each asynchronous operation.";
        public const string BeginMethodNotFound = "Unable to asynchronously call non-existant method {0}.";
        /// <summary>
        /// Both {0} slots take the same first argument, so a single method name fills the message
        /// twice.
        /// </summary>
        public const string ArgWrongIAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
        public const string UnrecognizedStatus = "Unrecognized Exception Status ('{0}').";
        public const string AsyncError = "An asynchronous error occurred.";
        public const string GeneralFailure = "General failure.";
        public const string ArrayTooSmall = "The sum of offset and count is greater than length of the buffer.";
        public const string UnexpectedMessageReading = "Unexpected violent reading message buffer.";
        public const string NoDnsServerAvailable = "No available Dns servers or no internet connection.";
        public const string NoQuestionInQuery = "No available questions in the query message.";
        public const string EmptyParam = "Parameter '{0}' cannot be empty.";
        /// <summary>
        /// The arguments are reversed in the text: the first argument is the target and the second
        /// is the value being added, so Format(Cannot_Add, "x", "y") gives "Cannot add y to x."
        /// </summary>
        public const string Cannot_Add = "Cannot add {1} to {0}.";
        public const string CannotSetSystemTime = "Cannot set system time (error {0}).";
        /// <summary>
        /// Uses the same reversed order as Cannot_Add: {1} is subtracted from {0}.
        /// </summary>
        public const string Cannot_Sub = "Cannot subtract {1} from {0}.";
        public const string HostNotHasIPAddress = "Host {0} has no IP address.";
        /// <summary>
        /// Takes the value, the bit width and the maximum, in that order; for example 300, 8 and
        /// 255 give "Value 300 won't fit into 8 bits - maximum is 255."
        /// </summary>
        public const string ValueWontFitInto = "Value {0} won't fit into {1} bits - maximum is {2}.";
        public const string DataLenNotEqualToLenParam = "Data length ({0}) must be equal to the length parameter value ({1}).";
        public const string DateIsBeforeEpoch = "Date {0} is before epoch.";
        public const string InvalidLen = "Invalid length {0} - must be positive.";
        public const string InvalidMessageSize = "Invalid Ntp Message size of {0} bytes only.";
        public const string InvalidMode = "Invalid Ntp mode {0}.";
        public const string InvalidOffset = "Invalid offset {0} - cannot be negative.";
        public const string InvalidOffsetOrLen = "Invalid offset/length.";
        public const string InvalidPort = "Invalid port.";
        public const string InvalidVersionNumber = "Invalid Protocol Version Number ('{0}'), it must be between 1 and 4.";
        public const string InvalidTimeout = "Invalid Timeout ('{0}'), it must be a positive number.";
        public const string TimestampIsBeforeEpoch = "Timestamp is before the Unix epoch.";
        public const string TimeServerNotFound = "No time server at the specified address ('{0}').";
        public const string UnsupportedOSVersion = "This SfbTime Component version does not support this OS, please use SfbTime for .NET Compact version instead.";
        public const string ReceiveFailedWithError = "Socket error {0} occurred.";
        public const string AnswerTimedOut = "Request timed out - no answer in {0} ms.";
        public const string UnsupportedAddressFamily = "Unsupported address family.";
    }
}
