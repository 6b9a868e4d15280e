/// <summary>
/// A TLS alert: its level and description.
/// </summary>
internal class c_ELE
{
	private readonly AlertLevel level;
	private readonly AlertDescription description;

	internal c_ELE(AlertLevel level, AlertDescription description)
	{
		this.level = level;
		this.description = description;
	}

	/// <summary>True for a fatal alert.</summary>
	internal bool c_NLE
	{
		get { return level == AlertLevel.Fatal; }
	}

	/// <summary>The description byte as carried in the alert message.</summary>
	internal byte c_MLE
	{
		get { return (byte)description; }
	}
}

/// <summary>
/// The negotiated parameters a TLS session keeps for resumption (held by TlsSession): the
/// Certificate handshake messages of the server and the client.
/// </summary>
internal abstract class c_YUE : ComponentPro.Net.HandshakeMessage
{
	protected c_YUE(HandshakeType type) : base(type)
	{
	}
}
