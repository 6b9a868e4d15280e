using System.Net;

/// <summary>
/// Static network helpers: numeric host names are turned into end points without a DNS lookup.
/// </summary>
internal static class NetworkHelpers
{
    /// <summary>Whether the name is a valid host name or IP address (the clients check a server name with it).</summary>
    public static bool IsValidHostName(string hostName)
    {
        return hostName != null && System.Uri.CheckHostName(hostName.Trim('[', ']')) != System.UriHostNameType.Unknown;
    }

    /// <summary>
    /// Returns null when the host is a name rather than an address.
    /// </summary>
    public static IPEndPoint GetEndPoint(string hostName, int port)
    {
        IPAddress address;
        if (hostName == null || !IPAddress.TryParse(hostName.Trim('[', ']'), out address))
            return null;
        return new IPEndPoint(address, port);
    }

    /// <summary>The socket factory to use: the given one, or a direct connection (the mail channels call it).</summary>
    public static IStreamSocketFactory GetSocketFactory(IStreamSocketFactory factory)
    {
        return factory ?? new ComponentPro.Net.WebProxyEx();
    }
}
