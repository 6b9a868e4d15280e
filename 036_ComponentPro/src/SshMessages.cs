internal class SshMessages
{
	/// <summary>
	/// Private constructor; this class only holds message constants.
	/// </summary>
	private SshMessages()
	{
	}

	public const string KeyOrPasswordRequired = "Either private key or password must be specified.";

	public const string AlreadyConnecting = "Already connecting to the server.";

	public const string AlreadyAuthenticated = "Already authenticated to the server.";

	public const string GssApiTargetRequired = "Target host name needs to be specified for GSSAPI authentication.";

	public const string DisposedDuringOperation = "Ssh object was disposed while an operation was in progress.";
}
