using System.Net;
using System.Text;

/// <summary>
/// Host name helpers of the proxy code (ProxySocket, ProxySettings), written from their callers: a numeric host
/// (IPv4, or IPv6 with or without brackets) becomes an end point without a DNS lookup; a name gives null.
/// </summary>
internal static class AddressHelper
{
	public static bool IsNumericAddress(string hostName)
	{
		return ToEndPoint(hostName, 0) != null;
	}

	public static IPEndPoint ToEndPoint(string hostName, int port)
	{
		IPAddress address;
		if (hostName == null || !IPAddress.TryParse(hostName.Trim('[', ']'), out address))
			return null;
		return new IPEndPoint(address, port);
	}
}

internal static class IPAddrUtil
{
	public static IPEndPoint ParseHost(string hostName, int port)
	{
		return AddressHelper.ToEndPoint(hostName, port);
	}
}

/// <summary>
/// The encoding of proxy user names and passwords unless a caller sets another.
/// </summary>
internal static class EncodingHelper
{
	public static readonly Encoding DefaultEncoding = Encoding.ASCII;
}
