namespace ComponentPro.Net.Dns
{
	/// <summary>
	/// The QR bit of a DNS message header (DnsMessage.MessageType), written from its caller.
	/// </summary>
	internal enum DnsMessageType
	{
		Query = 0,
		Response = 1,
	}
}
