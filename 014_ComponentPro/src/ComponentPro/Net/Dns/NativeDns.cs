/*
 * Asks the Windows DNS API for a domain's MX records, skipping the resolver cache, and returns the
 * exchange host names. The API fills an unmanaged linked list of records. Each node is copied into
 * a managed structure to read its type, host-name pointer and link to the next node. The whole
 * list is released once every name has been copied into a managed string.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace ComponentPro.Net.Dns
{
	/// <summary>
	/// Queries mail exchange records through the system DNS API.
	/// </summary>
	internal static class NativeDns
	{
		[DllImport("dnsapi", EntryPoint = "DnsQuery_W", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int DnsQuery([MarshalAs(UnmanagedType.VBByRefStr)] ref string pszName, NativeDnsType wType, NativeDnsQueryOptions options, int aipServers, ref IntPtr ppQueryResults, int pReserved);

		[DllImport("dnsapi", EntryPoint = "DnsRecordListFree", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern void DnsRecordListFree(IntPtr recordList, int freeType);

		[SecuritySafeCritical]
		public static string[] GetMailExchangeHosts(string domainName)
		{
			IntPtr results = IntPtr.Zero;
			IntPtr current;
			ArrayList hosts = new ArrayList();
			int status = DnsQuery(ref domainName, NativeDnsType.MX, NativeDnsQueryOptions.BypassCache, 0, ref results, 0);
			// Any nonzero status from the API is raised as a Win32Exception that carries that
			// code.
			if (status != 0)
				throw new Win32Exception(status);
			current = results;
			while (!current.Equals(IntPtr.Zero))
			{
				NativeMxRecord record = (NativeMxRecord)Marshal.PtrToStructure(current, typeof(NativeMxRecord));
				// MX record
				if (record.Type == 15)
					hosts.Add(Marshal.PtrToStringAuto(record.NameExchange));
				current = record.Next;
			}
			// The list is freed only after the walk, because the host names are copied into
			// managed strings before this point.
			DnsRecordListFree(results, 1);
			return (string[])hosts.ToArray(typeof(string));
		}
	}
}
