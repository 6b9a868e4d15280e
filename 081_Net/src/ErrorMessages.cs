/*
 * Holds message texts for errors raised by the DNS code. Entries with {0} are format strings.
 * WKSRecord throws InvalidDataException with MsgBufferError when its record data is shorter than
 * five bytes or falls outside the message buffer.
 */
using System;

internal static class ErrorMessages {
	public const string EndCalledTwice = "End{0} can only be called once for each asynchronous operation.";
	public const string MethodNotFound = "Unable to asynchronously call non-existant method {0}.";
	/// <summary>
	/// Both {0} slots are filled by the same single format argument.
	/// </summary>
	public const string InvalidAsyncResult="The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
	public const string UnrecognizedExceptionStatus="Unrecognized Exception Status ('{0}').";
	/// <summary>
	/// AsyncError, GeneralFailure, MsgBufferError and NoAvailableDnsServers repeat the matching
	/// DnsExceptionStatus summaries word for word.
	/// </summary>
	public const string AsyncError="An asynchronous error occurred.";
	public const string GeneralFailure="General failure.";
	public const string InvalidOffsetAndCount = "The sum of offset and count is greater than length of the buffer.";
	public const string MsgBufferError="Unexpected violent reading message buffer.";
	public const string NoAvailableDnsServers="No available Dns servers or no internet connection.";
	public const string NoQuestions = "No available questions in the query message.";
	public const string ParameterEmpty = "Parameter '{0}' cannot be empty.";
}
