/*
 * Holds constant message texts for errors and status. Those containing {0} are format strings that
 * need one argument filled in before display; the rest are complete as written.
 */
namespace ComponentPro.Net
{
	/// <summary>
	/// Error and status message texts.
	/// </summary>
	internal static class Messages
	{
		/// <summary>
		/// The text places "End" before {0}, so the argument should be the operation name without
		/// that prefix.
		/// </summary>
		public const string EndCalledMoreThanOnce = "End{0} can only be called once for each asynchronous operation.";
		public const string AsyncMethodNotFound = "Unable to asynchronously call non-existant method {0}.";
		/// <summary>
		/// {0} appears twice, so one argument fills both places.
		/// </summary>
		public const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
		public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
		public const string AsyncError = "An asynchronous error occurred.";
		public const string GeneralFailure = "General failure.";
		public const string InvalidOffsetAndCount = "The sum of offset and count is greater than length of the buffer.";
		public const string ViolentReadMsg = "Unexpected violent reading message buffer.";
		public const string NoAvailableDnsServers = "No available Dns servers or no internet connection.";
		public const string NoQuestions = "No available questions in the query message.";
		public const string ParameterEmpty = "Parameter '{0}' cannot be empty.";
	}
}
