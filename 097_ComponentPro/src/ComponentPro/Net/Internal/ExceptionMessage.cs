/*
 * Collects, in one place, the English message texts that the networking and time code can put into
 * exceptions. Several entries are composite-format strings whose {0}, {1} and {2} placeholders are
 * filled in order by string.Format. That includes entries whose names do not end in Format. The
 * others are plain text used as they stand.
 */
using System;

namespace ComponentPro.Net.Internal
{
	/// <summary>
	/// Has only constants, so it carries no state and needs no setup or order of use. With no
	/// access modifier, it is internal to its assembly.
	/// </summary>
	static class ExceptionMessage
	{
		/// <summary>
		/// Because these are const, each text is embedded where it is used at compile time. In
		/// cannotAddFormat, {0} is the container and {1} the item, so
		/// string.Format(cannotAddFormat, "A", "B") yields "Cannot add B to A.". In
		/// integerDataTooLarge, string.Format(integerDataTooLarge, 300, 8, 255) yields "Value 300
		/// won't fit into 8 bits - maximum is 255.". invalidAsyncResultFormat repeats {0}, so one
		/// argument fills both places.
		/// </summary>
		public const string
			endCalledMoreThanOnceFormat = "End{0} can only be called once for each asynchronous operation.",
			nonExistentAsyncMethodFormat = "Unable to asynchronously call non-existant method {0}.",
			invalidAsyncResultFormat = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.",
			unrecognizedExceptionStatusFormat = "Unrecognized Exception Status ('{0}').",
			asynchronousError = "An asynchronous error occurred.",
			generalFailure = "General failure.",
			noQuestionsInQuery = "No available questions in the query message.",

			cannotAddFormat = "Cannot add {1} to {0}.",
			cannotSetSystemTime = "Cannot set system time (error {0}).",
			cannotSubtractFormat = "Cannot subtract {1} from {0}.",

			dnsQUnreachable = "No available Dns servers or no internet connection.",
			emptyParameterFormat = "Parameter '{0}' cannot be empty.",
			hostHasNoIPAddressFormat = "Host {0} has no IP address.",

			integerDataTooLarge = "Value {0} won't fit into {1} bits - maximum is {2}.",
			lengthOfDataShouldBeEqualToLength = "Data length ({0}) must be equal to the length parameter value ({1}).",
			outOfRangeTimestamp = "Date {0} is before epoch.",
			shouldBePositiveLength = "Invalid length {0} - must be positive.",
			shouldBeOfMinUtcOffset = "Invalid Ntp Message size of {0} bytes only.",
			shouldBeOfParticularData = "Invalid Ntp mode {0}.",
			shouldNotBeNegativeOffset = "Invalid offset {0} - cannot be negative.",
			sumOfInvalidParameters = "The sum of offset and count is greater than length of the buffer.",
			unexpectedNtpOffset = "Invalid offset/length.",
			unexpectedPort = "Invalid port.",
			unexpecteVersionNumberFormat="Invalid Protocol Version Number ('{0}'), it must be between 1 and 4.",
			unexpectedTimeout = "Invalid Timeout ('{0}'), it must be a positive number.",
			utcOffsetOutOfRange = "Timestamp is before the Unix epoch.",
			unavailableNtpServer = "No time server at the specified address ('{0}').",
			invalidMessageLength = "Unexpected violent reading message buffer.",
			unSupportedOsVersion = "This SfbTime Component version does not support this OS, please use SfbTime for .NET Compact version instead.",
			unSupportedAddressFamilyException = "Unsupported address family.",
			socketErrorFormat = "Socket error {0} occurred.",
			requestTimedOutFormat = "Request timed out - no answer in {0} ms.";
	}
}
