using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

internal static class NativeDnsApi
{
    [DllImport("dnsapi", EntryPoint = "DnsQuery_W", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int DnsQuery([MarshalAs(UnmanagedType.VBByRefStr)] ref string name, c_g type, c_e options, int extraInfo, ref IntPtr queryResults, int reserved);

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

        int Err = DnsQuery(ref name, c_g.a, c_e.h, 0, ref pQueryResults, 0);

        if (Err != 0)
        {
            throw new Win32Exception(Err);
        }
        else
        {
            pThisQueryResult = pQueryResults;

            while (!pThisQueryResult.Equals(IntPtr.Zero))
            {
                var queryResult = (c_f)Marshal.PtrToStructure(pThisQueryResult, typeof(c_f));

                if (queryResult.y == 15)
                {
                    results.Add(Marshal.PtrToStringAuto(queryResult.ab));
                }

                pThisQueryResult = queryResult.a;
            }

            DnsRecordListFree(pQueryResults, 0);

            return (string[])results.ToArray(typeof(string));
        }
    }
}
