internal class c_ZLY
{
	/// <summary>
	/// Private constructor; this class only holds message constants.
	/// </summary>
	private c_ZLY()
	{
	}

	public const string c_VWD = "Either private key or password must be specified.";

	public const string c_H9W = "Already connecting to the server.";

	public const string c_TWD = "Already authenticated to the server.";

	public const string c_K9W = "Target host name needs to be specified for GSSAPI authentication.";

	public const string c_NPE = "Ssh object was disposed while an operation was in progress.";
}
