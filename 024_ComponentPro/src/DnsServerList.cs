/*
 * Collects the IPv4 DNS server addresses configured on every network interface, as strings in
 * first-seen order without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;

internal static class DnsServerList
{
	[SecuritySafeCritical]
	public static string[] GetDnsServers()
	{
		NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
		List<string> dnsAddressesList = new List<string>();
		foreach (NetworkInterface interfaceInfo in interfaces)
		{
			IPInterfaceProperties properties = interfaceInfo.GetIPProperties();

			IPAddressCollection dnsAddresses = properties.DnsAddresses;
			if (dnsAddresses.Count > 0)
			{
				foreach (IPAddress address in dnsAddresses)
				{
					// IPv6 server addresses are skipped.
					if (address.AddressFamily == AddressFamily.InterNetwork)
					{
						string addressString = address.ToString();
						// A server listed by two interfaces is added once, since duplicates are
						// compared by their string form.
						if (!dnsAddressesList.Contains(addressString))
						{
							dnsAddressesList.Add(addressString);
						}
					}
				}
			}
		}
		return dnsAddressesList.ToArray();
	}
}
