using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace ComponentPro.Net
{
	/// <summary>
	/// Helper class for accessing Dns
	/// </summary>
	internal static class DnsFunctionHelperCf
	{
		/// <summary>
		/// Queries the DNS for records of the specified type.
		/// </summary>
		/// <param name="pszName">String, containing the domain name to query.</param>
		/// <param name="wType">The type of record to query.</param>
		/// <param name="options">Options of the query.</param>
		/// <param name="aipServers">Array of IPs to which DNS query messages are sent.</param>
		/// <param name="ppQueryResults">
		/// <para>A pointer to list of records that contains an answers section of a response.</para>
		/// </param>
		/// <param name="pReserved">Reserved for future use.</param>
		/// <returns>Zero for success, nonzero for failure.</returns>
		[DllImport("dnsapi", EntryPoint = "DnsQuery_W", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int DnsQuery(
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string pszName,
			DnsRecordTypeCf wType,
			DnsQueryOptions options,
			int aipServers,
			ref IntPtr ppQueryResults,
			int pReserved);

		/// <summary>
		/// Free the buffer used to hold the record set, and all additional memory allocated for the strings stored in those structures.
		/// </summary>
		/// <param name="recordList">A pointer to a DNS_RECORD structure.</param>
		/// <param name="FreeType">Integer value that indicates how the DNS_RECORD structure is freed.</param>
		[DllImport("dnsapi", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern void DnsRecordListFree(IntPtr recordList, int FreeType);

		/// <summary>
		/// Returns the Mail Exchange (MX) of a domain.
		/// </summary>
		/// <param name="domainName">The domain name.</param>
		/// <returns>An array of strings containing the host names of MX records for a domain.</returns>
		public static string[] GetMailExchange(string domainName)
		{
			IntPtr queryResultsSetPtr = IntPtr.Zero;
			IntPtr currRecordPtr;

			System.Collections.ArrayList addList = new System.Collections.ArrayList();

			// Queries through the system resolver, bypassing its cache. A nonzero result becomes a
			// Win32Exception, which LookupMailExchange catches so it can fall back to its own UDP
			// query.
			int queryCode = DnsQuery(ref domainName, DnsRecordTypeCf.MX, DnsQueryOptions.DNS_QUERY_BYPASS_CACHE, 0, ref queryResultsSetPtr, 0);
			if (queryCode != 0)
			{
				throw new Win32Exception(queryCode);
			}
			currRecordPtr = queryResultsSetPtr;
			// The results form a linked list through pNext. Non-MX entries are skipped, so the
			// array can be empty even when the query succeeds.
			while (!currRecordPtr.Equals(IntPtr.Zero))
			{
				/* Cast the current pointer to a DNS_RECORD struct */
				DnsRecordCf dnsRecord = (DnsRecordCf)Marshal.PtrToStructure(currRecordPtr, typeof(DnsRecordCf));

				/* If an MX record is returned add the name to the name array */
				if (dnsRecord.wType == (int)DnsRecordTypeCf.MX)
				{
					addList.Add(Marshal.PtrToStringUni(dnsRecord.pNameExchange));
				}
				currRecordPtr = dnsRecord.pNext;
			}
			// The list is freed only after every name has been copied into managed strings.
			DnsRecordListFree(queryResultsSetPtr, 1);
			return (string[])addList.ToArray(typeof(string));
		}
	}
}
