/*
 * Looks up mail exchanger names for a domain through the Windows DnsQuery_W function, asking for
 * MX records and bypassing the resolver cache. GetServerNames walks the returned linked list of
 * native records and keeps the exchange name of each entry whose type is 15, the DNS MX type. It
 * frees the list with DnsRecordListFree before returning the names as an array.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using ComponentPro.Net;

internal static class NativeDnsApi
{
    [DllImport("dnsapi", EntryPoint = "DnsQuery_W", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int DnsQuery([MarshalAs(UnmanagedType.VBByRefStr)] ref string name, NativeRecordType type, DnsQueryOptions options, int extraInfo, ref IntPtr queryResults, int reserved);

    [DllImport("dnsapi", EntryPoint = "DnsRecordListFree", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern void DnsRecordListFree(IntPtr recordList, int freeType);

    /// <summary>
    /// Returns list of domain server names by name query.
    /// </summary>
    /// <param name="name">Name for query.</param>
    /// <returns>
    /// Returns the list of the domain server names.
    /// </returns>
    [SecuritySafeCritical]
    public static string[] GetServerNames(string name)
    {
        IntPtr pQueryResults = IntPtr.Zero;

        IntPtr pThisQueryResult;
        ArrayList results = new ArrayList();

        int Err = DnsQuery(ref name, NativeRecordType.MX, DnsQueryOptions.BypassCache, 0, ref pQueryResults, 0);

        // A nonzero status from DnsQuery becomes a Win32Exception carrying that code, and no list
        // is walked.
        if (Err != 0)
        {
            throw new Win32Exception(Err);
        }
        else
        {
            pThisQueryResult = pQueryResults;

            while (!pThisQueryResult.Equals(IntPtr.Zero))
            {
                // Each node is read through the MxRecordNative layout. Its Next pointer leads to
                // the following node until a null pointer ends the list.
                var queryResult = (MxRecordNative)Marshal.PtrToStructure(pThisQueryResult, typeof(MxRecordNative));

                if (queryResult.Type == 15)
                {
                    results.Add(Marshal.PtrToStringAuto(queryResult.NameExchange));
                }

                pThisQueryResult = queryResult.Next;
            }

            DnsRecordListFree(pQueryResults, 1);

            return (string[])results.ToArray(typeof(string));
        }
    }
}
