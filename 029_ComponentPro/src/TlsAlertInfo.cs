/// <summary>
/// A TLS alert: its level and description.
/// </summary>
internal class TlsAlertInfo
{
	private readonly AlertLevel level;
	private readonly AlertDescription description;

	internal TlsAlertInfo(AlertLevel level, AlertDescription description)
	{
		this.level = level;
		this.description = description;
	}

	/// <summary>True for a fatal alert.</summary>
	internal bool IsFatal
	{
		get { return level == AlertLevel.Fatal; }
	}

	/// <summary>The description byte as carried in the alert message.</summary>
	internal byte DescriptionCode
	{
		get { return (byte)description; }
	}
}

/// <summary>
/// The negotiated parameters a TLS session keeps for resumption (held by TlsSession): the
/// Certificate handshake messages of the server and the client.
/// </summary>
internal abstract class TlsSessionParameters : ComponentPro.Net.HandshakeMessage
{
	protected TlsSessionParameters(HandshakeType type) : base(type)
	{
	}
}
