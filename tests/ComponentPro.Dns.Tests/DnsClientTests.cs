using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.Dns.Tests
{
    /// <summary>The jobs, against dnsmasq on 127.0.0.1:10053 (tests/hosts/dnsmasq).</summary>
    public class DnsClientTests
    {
        static readonly IPEndPoint Host = new IPEndPoint(IPAddress.Loopback, 10053);

        public DnsClientTests() { ComponentPro.Tests.CommonLicence.Accept(); }

        [Theory]
        [InlineData("www.dns.test", DnsRecordType.A, "Address: 192.0.2.10")]
        [InlineData("www.dns.test", DnsRecordType.AAAA, "IPAddress: 2001:db8::10")]
        [InlineData("dns.test", DnsRecordType.MX, "ExchangeName: mail1.dns.test, Preference: 20")]
        [InlineData("dns.test", DnsRecordType.NS, "NameServer: ns1.dns.test")]
        [InlineData("alias.dns.test", DnsRecordType.CNAME, "CanonicalName: www.dns.test")]
        [InlineData("dns.test", DnsRecordType.TXT, "Text: v=spf1 -all")]
        [InlineData("dns.test", DnsRecordType.SOA, "MName: ns1.dns.test, Refresh: 3600, Retry: 600, RName: hostmaster.dns.test, Serial: 2026121401")]
        [InlineData("_ldap._tcp.dns.test", DnsRecordType.SRV, "Port: 389, Priority: 1, Target: www.dns.test, Weight: 5")]
        [InlineData("10.2.0.192.in-addr.arpa", DnsRecordType.PTR, "PointerDomainName: www.dns.test")]
        public void LookupReadsEachRecordType(string name, DnsRecordType type, string expected)
        {
            DnsQueryMessage reply = new DnsClient(Host).Lookup(name, type);

            Assert.Equal(DnsResponseCode.Ready, reply.ResponseCode);
            Assert.Contains(reply.Answers.Cast<IDnsResourceRecord>(),
                r => r.Type == type && r.Name == name && r.ToString().Contains(expected));
        }

        [Fact]
        public void ReverseLookupFindsThePointerRecord()
        {
            DnsQueryMessage reply = new DnsClient(Host).ReverseLookup(IPAddress.Parse("192.0.2.10"));

            PTRRecord ptr = Assert.IsType<PTRRecord>(Assert.Single(reply.Answers.Cast<IDnsResourceRecord>()));
            Assert.Equal("www.dns.test", ptr.PointerDomainName);
        }

        [Fact]
        public void ReverseLookupOfAnIPv6AddressFindsThePointerRecord()
        {
            DnsQueryMessage reply = new DnsClient(Host).ReverseLookup(IPAddress.Parse("2001:db8::10"));

            PTRRecord ptr = Assert.IsType<PTRRecord>(Assert.Single(reply.Answers.Cast<IDnsResourceRecord>()));
            Assert.Equal("www.dns.test", ptr.PointerDomainName);
        }

        [Fact]
        public void LookupMailExchangeOrdersByPreference()
        {
            // The server lists mail1 (20) before mail2 (10); a fresh client has no server list.
            Assert.Equal(new[] { "mail2.dns.test", "mail1.dns.test" }, new DnsClient(Host).LookupMailExchange("dns.test"));
        }

        [Fact]
        public void LookupAsyncRaisesLookupCompleted()
        {
            DnsClient client = new DnsClient(Host);
            ExtendedAsyncCompletedEventArgs<DnsQueryMessage> args = null;
            ManualResetEvent done = new ManualResetEvent(false);
            client.LookupCompleted += (sender, e) => { args = e; done.Set(); };

            client.LookupAsync("www.dns.test", DnsRecordType.A, null);

            Assert.True(done.WaitOne(10000));
            Assert.Null(args.Error);
            ARecord a = Assert.IsType<ARecord>(args.Result.Answers[0]);
            Assert.Equal(IPAddress.Parse("192.0.2.10"), a.Address);
        }

        [Fact]
        public void UnknownNameGivesNameErrorAndNoMailExchange()
        {
            DnsClient client = new DnsClient(Host);

            DnsQueryMessage reply = client.Lookup("nosuch.dns.test", DnsRecordType.A);

            Assert.Equal(DnsResponseCode.NameError, reply.ResponseCode);
            Assert.Equal(0, reply.Answers.Count);
            Assert.Null(client.LookupMailExchange("nosuch.dns.test"));
        }
    }

    /// <summary>The error paths and reply checks, against servers made here.</summary>
    public class DnsClientErrorTests
    {
        public DnsClientErrorTests() { ComponentPro.Tests.CommonLicence.Accept(); }

        [Fact]
        public void SilentServerTimesOutInBothForms()
        {
            using (FakeDnsServer server = new FakeDnsServer(q => new byte[0][]))
            {
                DnsClient client = new DnsClient(server.EndPoint) { Timeout = 300 };

                SocketException ex = Assert.Throws<SocketException>(() => client.Lookup("www.dns.test", DnsRecordType.A));
                Assert.Equal(SocketError.TimedOut, ex.SocketErrorCode);

                ExtendedAsyncCompletedEventArgs<DnsQueryMessage> args = null;
                ManualResetEvent done = new ManualResetEvent(false);
                client.LookupCompleted += (sender, e) => { args = e; done.Set(); };
                client.LookupAsync("www.dns.test", DnsRecordType.A, null);
                Assert.True(done.WaitOne(10000));
                Assert.IsType<SocketException>(args.Error);
            }
        }

        [Fact]
        public void NoServerListAndNoEndpointGivesNoAvailableDnsServers()
        {
            DnsException ex = Assert.Throws<DnsException>(() => new DnsClient().LookupMailExchange("dns.test"));
            Assert.Equal(DnsExceptionStatus.NoAvailableDnsServers, ex.Status);
        }

        [Fact]
        public void ReplyWithAnotherIdIsDropped()
        {
            byte[] answer = { 0xC0, 0x0C, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 192, 0, 2 };
            using (FakeDnsServer server = new FakeDnsServer(q =>
            {
                byte[] stray = FakeDnsServer.Reply(q, answer.Concat(new byte[] { 1 }).ToArray());
                stray[1] ^= 0xFF;
                return new[] { stray, FakeDnsServer.Reply(q, answer.Concat(new byte[] { 99 }).ToArray()) };
            }))
            {
                DnsQueryMessage reply = new DnsClient(server.EndPoint).Lookup("www.dns.test", DnsRecordType.A);

                Assert.Equal(IPAddress.Parse("192.0.2.99"), ((ARecord)Assert.Single(reply.Answers.Cast<IDnsResourceRecord>())).Address);
            }
        }

        [Fact]
        public void QuerySendsTheMessagesOwnIdentifierAndRecursionSetting()
        {
            byte[] sent = null;
            byte[] answer = { 0xC0, 0x0C, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 192, 0, 2, 10 };
            using (FakeDnsServer server = new FakeDnsServer(q => { sent = q; return new[] { FakeDnsServer.Reply(q, answer) }; }))
            {
                DnsQueryMessage query = new DnsQueryMessage("www.dns.test", DnsRecordType.A) { RecursionDesired = false };
                new DnsClient(server.EndPoint).Lookup(query);

                Assert.Equal(query.Identifier, (sent[0] << 8) | sent[1]);
                Assert.Equal(0, sent[2] & 1);
            }
        }

        [Fact]
        public void MailboxInfoRecordReadsTheResponsibleMailboxFirst()
        {
            byte[] answer = { 0xC0, 0x0C, 0, 14, 0, 1, 0, 0, 0, 60, 0, 12,
                4, (byte)'r', (byte)'o', (byte)'o', (byte)'t', 0xC0, 0x0C, 4, (byte)'e', (byte)'r', (byte)'r', (byte)'s', 0xC0, 0x0C };
            using (FakeDnsServer server = new FakeDnsServer(q => new[] { FakeDnsServer.Reply(q, answer) }))
            {
                DnsQueryMessage reply = new DnsClient(server.EndPoint).Lookup("www.dns.test", DnsRecordType.MINFO);

                MINFORecord minfo = Assert.IsType<MINFORecord>(Assert.Single(reply.Answers.Cast<IDnsResourceRecord>()));
                Assert.Equal("root.www.dns.test", minfo.ResponsibleMailbox);
                Assert.Equal("errs.www.dns.test", minfo.ErrorMailbox);
            }
        }

        [Fact]
        public void IsdnRecordWithoutSubaddressEndsAtItsData()
        {
            byte[] answer = { 0xC0, 0x0C, 0, 20, 0, 1, 0, 0, 0, 60, 0, 5, 4, (byte)'1', (byte)'5', (byte)'0', (byte)'8' };
            using (FakeDnsServer server = new FakeDnsServer(q => new[] { FakeDnsServer.Reply(q, answer) }))
            {
                DnsQueryMessage reply = new DnsClient(server.EndPoint).Lookup("www.dns.test", DnsRecordType.ISDN);

                ISDNRecord isdn = Assert.IsType<ISDNRecord>(Assert.Single(reply.Answers.Cast<IDnsResourceRecord>()));
                Assert.Equal("1508", isdn.Address);
                Assert.Equal("", isdn.SubAddress);
            }
        }

        [Theory]
        [InlineData("self-pointer")]
        [InlineData("data-past-end")]
        [InlineData("short-address")]
        public void MalformedReplyGivesMsgBufferError(string fault)
        {
            using (FakeDnsServer server = new FakeDnsServer(q =>
            {
                byte[] answer;
                if (fault == "self-pointer")
                    answer = new byte[] { (byte)(0xC0 | (q.Length >> 8)), (byte)q.Length, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 192, 0, 2, 1 };
                else if (fault == "data-past-end")
                    answer = new byte[] { 0xC0, 0x0C, 0, 1, 0, 1, 0, 0, 0, 60, 0, 16, 192, 0, 2, 1 };
                else
                    answer = new byte[] { 0xC0, 0x0C, 0, 1, 0, 1, 0, 0, 0, 60, 0, 2, 192, 0 };
                return new[] { FakeDnsServer.Reply(q, answer) };
            }))
            {
                DnsException ex = Assert.Throws<DnsException>(() => new DnsClient(server.EndPoint).Lookup("www.dns.test", DnsRecordType.A));
                Assert.Equal(DnsExceptionStatus.MsgBufferError, ex.Status);
            }
        }
    }
}
