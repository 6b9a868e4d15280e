/*
 * Holds fixed message texts as string constants so that other code can use the same wording, for
 * example when reporting invalid operations or disposal during an operation.
 */
namespace ComponentPro.Net.Terminal
{
	class StringResource
	{
		public const string KeyBothPrivateKeyAndPasswordSpecified = "Either private key or password must be specified.";
		public const string InvalidOperationConnecting = "Already connecting to the server.";
		public const string InvalidOperationAuthenticating = "Already authenticated to the server.";
		public const string TargetHostNameNotSpecified = "Target host name needs to be specified for GSSAPI authentication.";
		public const string ObjectDisposedDuringOperation = "Ssh object was disposed while an operation was in progress.";

		/// <summary>
		/// The private constructor keeps this constant holder from being instantiated.
		/// </summary>
		private StringResource()
		{
		}
	}
}
