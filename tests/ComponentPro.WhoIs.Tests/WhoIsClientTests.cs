/*
 * Tests the WHOIS client against in-process responders that record each query and the line ending
 * it came with. It covers server choice from an explicit entry, the shipped list and an XML file,
 * asynchronous completion, lookup through the proxies, connection errors and licence refusal.
 * Every test starts in the licensed state set by the constructor. Replies are compared after the
 * client has changed their line ends to Environment.NewLine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.Licensing.Common;
using ComponentPro.Net;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.WhoIs.Tests
{
    public class WhoIsClientTests
    {
        /// <summary>
        /// Expected results use the platform line ending, since the client rewrites both CR LF and
        /// bare LF to it.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        // The tests begin behind the licence check: they put the common manager into its licensed state themselves.
        static void SetManagerState(string key, int isValid)
        {
            ComponentPro.Tests.CommonLicence.SetState(key, isValid);
        }

        public WhoIsClientTests()
        {
            // Runs before every test, so a test that refuses the licence can't leave later tests
            // refused.
            SetManagerState(null, 1);
        }

        static WhoIsClient ClientFor(int port)
        {
            // As program 141 does with a server given: one server for every domain.
            WhoIsClient client = new WhoIsClient();
            // Clearing the list leaves the loopback entry as the only match.
            client.WhoIsServers.Clear();
            // The pattern "*.*" matches any domain.
            client.WhoIsServers.Add(new WhoIsServer("127.0.0.1", port, "*.*", "no match"));
            return client;
        }

        [Fact]
        public void LooksUpADomainAtTheGivenServer()
        {
            using (WhoIsResponder server = new WhoIsResponder(q => "Domain Name: " + q.ToUpper() + "\r\nRegistrar: Loopback\n"))
            {
                WhoIsClient client = ClientFor(server.Port);
                DomainLookupResult result = client.Lookup("example.com");

                // The client sends the bare domain and ends it with CR LF.
                Assert.Equal(new[] { "example.com" }, server.Queries);
                Assert.Equal(new[] { "\r\n" }, server.LineEnds);
                // The CR LF and the bare LF of the reply both become NL in the result.
                Assert.Equal("Domain Name: EXAMPLE.COM" + NL + "Registrar: Loopback" + NL, result.Result);
                // The result points at the list entry that was asked, not a copy.
                Assert.Same(client.WhoIsServers[0], result.WhoIsServer);
            }
        }

        [Fact]
        public void LooksUpADomainAtTheServerTheShippedListGivesForItsTopLevelDomain()
        {
            using (WhoIsResponder server = new WhoIsResponder(q => "Domain Name: " + q + "\n"))
            {
                WhoIsClient client = new WhoIsClient();
                client.LoadWhoIsServersFromResource();
                WhoIsServer[] servers = client.GetWhoIsServerForDomain("example.org");
                // Single also proves exactly one entry matches the domain.
                Assert.Equal("whois.publicinterestregistry.org", Assert.Single(servers).Host);
                Assert.Equal(43, servers[0].Port);
                // The match ignores the case of the domain.
                Assert.Equal("whois.nic.uk", Assert.Single(client.GetWhoIsServerForDomain("EXAMPLE.CO.UK")).Host);

                // The list entry itself is pointed at the loopback responder.
                servers[0].Host = "127.0.0.1";
                servers[0].Port = server.Port;
                Assert.Equal("Domain Name: example.org" + NL, client.Lookup("example.org").Result);
                Assert.Equal(new[] { "example.org" }, server.Queries);

                // No entry for the top-level domain: no server is asked and the result is null.
                Assert.Null(client.Lookup("example.invalid"));
            }
        }

        [Fact]
        public void ListFromAFileAsksTheFirstMatchingEntryWithItsSyntax()
        {
            using (WhoIsResponder special = new WhoIsResponder(q => "special\n"))
            using (WhoIsResponder general = new WhoIsResponder(q => "general\n"))
            {
                string file = Path.GetTempFileName();
                try
                {
                    // The more specific entry comes first, and its syntax template replaces
                    // {domain} with the queried name. The general entry has no syntax, so its
                    // server gets the bare domain.
                    File.WriteAllText(file,
                        "<whoisserverdefinition><whoisservers>" +
                        "<whoisserver><domain>*.example.org</domain><host>127.0.0.1</host><port>" + special.Port + "</port><syntax>domain {domain}</syntax></whoisserver>" +
                        "<whoisserver><domain>*.org</domain><host>127.0.0.1</host><port>" + general.Port + "</port></whoisserver>" +
                        "</whoisservers></whoisserverdefinition>");
                    WhoIsClient client = new WhoIsClient();
                    client.LoadWhoIsServersFromXml(file);

                    Assert.Equal("special" + NL, client.Lookup("www.example.org").Result);
                    Assert.Equal("general" + NL, client.Lookup("other.org").Result);
                    Assert.Equal(new[] { "domain www.example.org" }, special.Queries);
                    Assert.Equal(new[] { "other.org" }, general.Queries);
                }
                finally
                {
                    File.Delete(file);
                }
                // Once the file is gone, loading it throws FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => new WhoIsClient().LoadWhoIsServersFromXml(file));
            }
        }

        [Fact]
        public void AsyncLookupRaisesLookupCompleted()
        {
            using (WhoIsResponder server = new WhoIsResponder(q => "async " + q + "\n"))
            {
                WhoIsClient client = ClientFor(server.Port);
                ManualResetEventSlim done = new ManualResetEventSlim();
                object sender = null;
                ExtendedAsyncCompletedEventArgs<DomainLookupResult> args = null;
                // done is set last, so after Wait returns the test sees both sender and args.
                client.LookupCompleted += (s, e) => { sender = s; args = e; done.Set(); };

                // Called as program 141 calls it: the null is the user state, and the event is raised.
                Task<DomainLookupResult> task = client.LookupAsync("example.net", null);

                Assert.True(done.Wait(10000));
                Assert.Same(client, sender);
                Assert.Null(args.Error);
                Assert.Equal("async example.net" + NL, args.Result.Result);
                // The task and the event carry the same result object.
                Assert.Same(args.Result, task.Result);
            }
        }

        // The proxies are the hosts of tests/hosts: dante (SOCKS4/4a/5 on 127.0.0.1:11080) and tinyproxy
        // (HTTP CONNECT on 127.0.0.1:18888, Basic credentials tester/secret).
        [Theory]
        [InlineData(ComponentPro.Net.WhoIs.ProxyType.Socks4, 11080)]
        [InlineData(ComponentPro.Net.WhoIs.ProxyType.Socks5, 11080)]
        [InlineData(ComponentPro.Net.WhoIs.ProxyType.HttpConnect, 18888)]
        public void LooksUpThroughAProxy(ComponentPro.Net.WhoIs.ProxyType type, int proxyPort)
        {
            using (WhoIsResponder server = new WhoIsResponder(q => "via proxy " + q + "\n"))
            {
                WhoIsClient client = new WhoIsClient(type, ComponentPro.Net.WhoIs.ProxyHttpConnectAuthMethod.Basic,
                    "127.0.0.1", proxyPort, "tester", "secret", null);
                client.WhoIsServers.Add(new WhoIsServer("127.0.0.1", server.Port, "*.*", "no match"));

                Assert.Equal("via proxy example.com" + NL, client.Lookup("example.com").Result);
                Assert.Equal(new[] { "example.com" }, server.Queries);
            }
        }

        [Fact]
        public void UnreachableServerGivesTheConnectionError()
        {
            WhoIsClient client = ClientFor(WhoIsResponder.ClosedPort());
            Exception error = Assert.ThrowsAny<Exception>(() => client.Lookup("example.com"));
            // The error type is checked by name only, since the test doesn't refer to it directly.
            Assert.Equal("ProxySocketException", error.GetType().Name);

            ManualResetEventSlim done = new ManualResetEventSlim();
            ExtendedAsyncCompletedEventArgs<DomainLookupResult> args = null;
            client.LookupCompleted += (s, e) => { args = e; done.Set(); };
            Task<DomainLookupResult> task = client.LookupAsync("example.com");

            Assert.True(done.Wait(10000));
            // The asynchronous path gives the event an error of the same type the synchronous call
            // threw.
            Assert.Equal(error.GetType(), args.Error.GetType());
            Assert.Null(args.Result);
            // Both the task and the event report the failure.
            Assert.True(task.IsFaulted);
        }

        [Fact]
        public void ClientsAreRefusedWithoutALicence()
        {
            // Refuses the licence for this test; the finally block restores it even when an
            // assertion fails.
            SetManagerState(null, -1);
            try
            {
                Assert.Throws<UltimateLicenseException>(() => new WhoIsClient());
                Assert.Throws<UltimateLicenseException>(() => new WhoIsClient(ComponentPro.Net.WhoIs.ProxyType.Socks5,
                    ComponentPro.Net.WhoIs.ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", 1080, null, null, null));
            }
            finally
            {
                SetManagerState(null, 1);
            }
        }
    }
}
