/*
 * Runs DNS queries named on the command line, optionally against a given server endpoint, and
 * prints each reply section by section. Main parses the optional --server argument into an
 * IPEndPoint, validates the argument count, and builds a DnsClient. It then dispatches on the job
 * name. The async job waits for LookupCompleted and rethrows any error on the main thread, so
 * every job shares the same catch blocks: exit 1 for failures, 2 for usage errors, 0 on success.
 */
using System;
using System.Net;
using System.Threading;
using ComponentPro;
using ComponentPro.Licensing.Common;
using ComponentPro.Net;

namespace DnsExample
{
    /// <summary>
    /// Runs the DnsClient jobs named on the command line:
    ///   DnsExample [--server address:port] lookup name type   (type: A, AAAA, MX, NS, CNAME, TXT, SOA, SRV, PTR, ...)
    ///   DnsExample [--server address:port] reverse address
    ///   DnsExample [--server address:port] mx domain
    ///   DnsExample [--server address:port] async name type
    /// Without --server the client uses the system's DNS servers.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            // a is the index of the job name: 0 without --server, and 2 with it.
            int a = 0;
            IPEndPoint server = null;
            if (args.Length > 1 && args[0] == "--server")
            {
                // The last colon separates the port, so IPv6 addresses keep their own colons;
                // "::1:53" gives colon=3, address "::1" and port 53. colon > 0 rejects an empty
                // address part.
                int colon = args[1].LastIndexOf(':');
                IPAddress address;
                ushort port;
                if (colon > 0 && IPAddress.TryParse(args[1].Substring(0, colon), out address) && ushort.TryParse(args[1].Substring(colon + 1), out port))
                    server = new IPEndPoint(address, port);
                // a becomes 2 even when parsing failed; the check below then turns a null server
                // into a usage error.
                a = 2;
            }
            // The conditions reject a bad --server value, a missing job or argument, and a lookup
            // or async job without a type; e.g. "lookup example.com" has only 2 arguments where 3
            // are needed.
            if ((a == 2 && server == null) || args.Length < a + 2 || (args.Length < a + 3 && (args[a] == "lookup" || args[a] == "async")))
            {
                Console.Error.WriteLine("usage: DnsExample [--server address:port] (lookup name type | reverse address | mx domain | async name type)");
                return 2;
            }
            DnsClient client = server != null ? new DnsClient(server) : new DnsClient();
            try
            {
                switch (args[a])
                {
                    case "lookup":
                        // The record type name is parsed case-insensitively, so "mx" and "MX" both
                        // work. An unknown name throws and ends in the general catch with exit 1.
                        Print(client.Lookup(args[a + 1], (DnsRecordType)Enum.Parse(typeof(DnsRecordType), args[a + 2], true)));
                        break;
                    case "reverse":
                        Print(client.ReverseLookup(IPAddress.Parse(args[a + 1])));
                        break;
                    case "mx":
                        string[] hosts = client.LookupMailExchange(args[a + 1]);
                        // A null array of hosts is treated as empty, so nothing is printed.
                        foreach (string host in hosts ?? new string[0])
                            Console.WriteLine(host);
                        break;
                    case "async":
                        ManualResetEvent done = new ManualResetEvent(false);
                        Exception error = null;
                        // The handler only stores the error. It is rethrown after WaitOne so that
                        // the catch blocks below handle it as they would in the synchronous jobs.
                        client.LookupCompleted += delegate(object sender, ExtendedAsyncCompletedEventArgs<DnsQueryMessage> e)
                        {
                            if (e.Error != null)
                                error = e.Error;
                            else
                                Print(e.Result);
                            // done is set after printing, so all output appears before Main
                            // continues.
                            done.Set();
                        };
                        client.LookupAsync(args[a + 1], (DnsRecordType)Enum.Parse(typeof(DnsRecordType), args[a + 2], true), null);
                        done.WaitOne();
                        if (error != null)
                            throw error;
                        break;
                    default:
                        Console.Error.WriteLine("unknown job: " + args[a]);
                        return 2;
                }
            }
            catch (DnsException ex)
            {
                Console.Error.WriteLine("DnsException ({0}): {1}", ex.Status, ex.Message);
                return 1;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1}", ex.GetType().Name, ex.Message);
                return 1;
            }
            return 0;
        }

        static void Print(DnsQueryMessage message)
        {
            if (message == null)
            {
                Console.WriteLine("(no reply)");
                return;
            }
            Console.WriteLine("Response code: " + message.ResponseCode);
            Print("Answer Records:", message.Answers);
            Print("Authority Records:", message.Authorities);
            Print("Additional Records:", message.AdditionalRecords);
        }

        static void Print(string title, DnsResourceRecordCollection records)
        {
            // Empty sections are skipped entirely, title included.
            if (records.Count == 0)
                return;
            Console.WriteLine(title);
            foreach (IDnsResourceRecord record in records)
                Console.WriteLine("  " + record);
        }
    }
}
