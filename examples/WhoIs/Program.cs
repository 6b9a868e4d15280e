/*
 * Looks up a domain's registration record over the WHOIS protocol and prints which server answered
 * and its raw reply. Options are parsed first, then the client is built either directly or through
 * a proxy. Its server list is either replaced by one server from the command line or loaded from
 * the built-in resource. The lookup then runs either blocking or through LookupAsync, with the
 * main thread waiting on an event for the completion.
 */
using System;
using System.Threading;
using ComponentPro;
using ComponentPro.Licensing.Common;
using ComponentPro.Net;
using ComponentPro.Net.WhoIs;

namespace WhoIsExample
{
    /// <summary>
    /// Looks a domain up as program 141's Lookup button does:
    ///   WhoIsExample [--async] [--proxy (Socks4|Socks4A|Socks5|HttpConnect) host port [--proxy-auth user password]] domain [server [port]]
    /// With a server, that server (port 43 unless given) answers for every domain; without one, the client asks the
    /// server that its built-in list (WhoIsServers.xml) gives for the domain's top-level domain.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            int a = 0;
            bool async = false;
            string[] proxy = null;
            // Arguments are consumed as options while they start with "--"; the first one that is
            // not a recognized, complete option ends the loop and is taken as the domain.
            while (a < args.Length && args[a].StartsWith("--"))
            {
                if (args[a] == "--async")
                {
                    async = true;
                    a++;
                }
                else if (args[a] == "--proxy" && a + 3 < args.Length)
                {
                    // Five slots: type, host and port from --proxy, then user and password from
                    // --proxy-auth, which stay null when it is absent; "--proxy Socks5 h 1080"
                    // fills three slots and skips four arguments.
                    proxy = new string[5];
                    Array.Copy(args, a + 1, proxy, 0, 3);
                    a += 4;
                }
                else if (args[a] == "--proxy-auth" && proxy != null && a + 2 < args.Length)
                {
                    Array.Copy(args, a + 1, proxy, 3, 2);
                    a += 3;
                }
                else
                    break;
            }
            if (a >= args.Length)
            {
                Console.Error.WriteLine("usage: WhoIsExample [--async] [--proxy type host port [--proxy-auth user password]] domain [server [port]]");
                return 2;
            }
            string domain = args[a];

            try
            {
                // The proxy type name is matched case-insensitively, so "socks5" works, and an
                // unknown name throws into the catch below.
                WhoIsClient client = proxy == null ? new WhoIsClient() : new WhoIsClient((ProxyType)Enum.Parse(typeof(ProxyType), proxy[0], true),
                    ProxyHttpConnectAuthMethod.Basic, proxy[1], int.Parse(proxy[2]), proxy[3], proxy[4], null);
                if (a + 1 < args.Length)
                {
                    client.WhoIsServers.Clear();
                    // The given server replaces the whole list, on port 43 unless a port follows
                    // it.
                    client.WhoIsServers.Add(new WhoIsServer(args[a + 1], a + 2 < args.Length ? int.Parse(args[a + 2]) : 43, "*.*", "no match"));
                }
                else
                    client.LoadWhoIsServersFromResource();

                DomainLookupResult result;
                if (async)
                {
                    ManualResetEvent done = new ManualResetEvent(false);
                    ExtendedAsyncCompletedEventArgs<DomainLookupResult> completed = null;
                    // Stores the completion arguments and signals; the main thread waits on the
                    // event, so completed is set before it is read.
                    client.LookupCompleted += delegate(object sender, ExtendedAsyncCompletedEventArgs<DomainLookupResult> e)
                    {
                        completed = e;
                        done.Set();
                    };
                    client.LookupAsync(domain, null);
                    done.WaitOne();
                    if (completed.Error != null)
                        throw completed.Error;
                    result = completed.Result;
                }
                else
                    result = client.Lookup(domain);

                // A null result means no server in the list matched the domain, reported with exit
                // code 1.
                if (result == null)
                {
                    Console.Error.WriteLine("No Domain Extension matches for this domain");
                    return 1;
                }
                Console.WriteLine("; server {0}:{1}", result.WhoIsServer.Host, result.WhoIsServer.Port);
                Console.Write(result.Result);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1}", ex.GetType().Name, ex.Message);
                return 1;
            }
        }
    }
}
