using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections;

namespace ComponentPro.Net
{
	/// <summary>
	/// Invokes Windows's DnsQuery API directly.
	/// </summary>
	internal static class Native
	{
		#region Dns API Invocations

		private const int DnsFreeRecordList = 1;

		[DllImport("dnsapi", EntryPoint = "DnsQuery_W",
			   ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int DnsQuery(
			[MarshalAs(UnmanagedType.VBByRefStr)] ref string pszName,
			Win32DnsRecordType wType, Win32DnsOptionCode options,
			int aipServers, ref IntPtr ppQueryResults, int pReserved);

		[DllImport("dnsapi", EntryPoint = "DnsRecordListFree",
			   CharSet = CharSet.Auto, SetLastError = true)]
		private static extern void DnsRecordListFree(IntPtr recordList, int freeType);

		/// <summary>
		/// Queries the specified host name and returns the strings held by the matching records of the result.
		/// </summary>
		/// <param name="hostName">The host name to query.</param>
		/// <returns>The strings found in the matching records.</returns>
		public static string[] GetHostByName(string hostName)
		{
			IntPtr ppQueryResults = IntPtr.Zero;
			IntPtr ptr;
			Win32DnsRecord recA;
			ArrayList ialist = new ArrayList();

			int ret = DnsQuery(ref hostName, Win32DnsRecordType.A, Win32DnsOptionCode.QueryStandard, 0, 
				ref ppQueryResults, 0);
			if (ret != 0)
				throw new Win32Exception(ret);
			
			for (ptr = ppQueryResults; !ptr.Equals(IntPtr.Zero); ptr = recA.pNext)		// traverse linked list
			{
				recA = (Win32DnsRecord)Marshal.PtrToStructure(ptr, typeof(Win32DnsRecord));
				if ((Win32DnsRecordType)recA.wType == Win32DnsRecordType.A)
					ialist.Add(Marshal.PtrToStringAuto(recA.ip4Address));
			}

			DnsRecordListFree(ppQueryResults, DnsFreeRecordList);
			return (string[])ialist.ToArray(typeof(string));
		}
		#endregion
	}
}
