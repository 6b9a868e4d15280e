using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using ComponentPro.Licensing.EmailValidator;
using ComponentPro.Net;
using ComponentPro.Net.Dns;
using ComponentPro.Net.Mail;
using Xunit;
using static ComponentPro.EmailValidator.Tests.ValidatorHost;

namespace ComponentPro.EmailValidator.Tests
{
    /// <summary>
    /// The validator's jobs against the loopback hosts: one address up to each level, a text file on several threads,
    /// the MX cache and validation through a SOCKS or HTTP CONNECT proxy.
    /// </summary>
    public class JobTests
    {
        [Theory]
        [InlineData("no-at-sign.ev.zz", ValidationLevel.Syntax, ValidationLevel.Syntax)]
        [InlineData(Refused, ValidationLevel.Syntax, ValidationLevel.Success)]
        [InlineData("someone@spam.zz", ValidationLevel.Lists, ValidationLevel.Lists)]
        [InlineData("boss@spam.zz", ValidationLevel.Lists, ValidationLevel.Success)]
        [InlineData("someone@nomx.ev.zz", ValidationLevel.MailExchangeRecords, ValidationLevel.MailExchangeRecords)]
        [InlineData(Refused, ValidationLevel.MailExchangeRecords, ValidationLevel.Success)]
        [InlineData(Refused, ValidationLevel.SmtpConnection, ValidationLevel.Success)]
        [InlineData(Refused, ValidationLevel.Mailbox, ValidationLevel.Mailbox)]
        [InlineData(Accepted, ValidationLevel.Mailbox, ValidationLevel.Success)]
        public void ValidatesOneAddressUpToEachLevel(string address, ValidationLevel level, ValidationLevel expected)
        {
            ComponentPro.Net.EmailValidator validator = Create(level);
            validator.BlackList.Add("*@spam.zz");
            validator.WhiteList.Add("boss@*");
            List<string> log = new List<string>();
            validator.MessageLogging += (sender, e) => log.Add(e.Message);

            EmailValidatedEventArgs result = Validate(validator, address);

            Assert.Equal(expected, result.ValidatedLevel);
            if (expected == ValidationLevel.MailExchangeRecords)
                Assert.IsType<DnsException>(result.Error);
            else
                Assert.Null(result.Error);
            // The reason of the failure is in the log: the server's 550 for the refused mailbox.
            if (expected == ValidationLevel.Mailbox)
                Assert.Contains(log, line => line.StartsWith("550"));
        }

        [Fact]
        public void FailsAtSmtpConnectionWhenTheExchangerDoesNotAnswer()
        {
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.SmtpConnection);
            validator.SmtpPort = ClosedPort;

            EmailValidatedEventArgs result = Validate(validator, Accepted);

            Assert.Equal(ValidationLevel.SmtpConnection, result.ValidatedLevel);
        }

        [Fact]
        public void ConnectsToTheNextExchangerWhenTheFirstRefusesTheSession()
        {
            // Servers of the test's own: DNS gives two.zz the exchanger 127.0.0.1 twice (preferences 10 and 20); the
            // SMTP server there greets the first connection with 554 and the second with 220.
            TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
            smtp.Start();
            using (UdpClient dns = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Task.Run(() =>
                {
                    IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                    List<byte> reply = new List<byte>(dns.Receive(ref client));
                    reply[2] |= 0x80;
                    reply[7] = 2;
                    foreach (byte preference in new byte[] { 10, 20 })
                        reply.AddRange(new byte[] { 0xC0, 0x0C, 0, 15, 0, 1, 0, 0, 0, 60, 0, 13, 0, preference, 3, 49, 50, 55, 1, 48, 1, 48, 1, 49, 0 });
                    dns.Send(reply.ToArray(), reply.Count, client);
                });
                Task.Run(() =>
                {
                    foreach (string greeting in new[] { "554 No service\r\n", "220 ready\r\n" })
                        using (TcpClient client = smtp.AcceptTcpClient())
                        {
                            client.GetStream().Write(System.Text.Encoding.ASCII.GetBytes(greeting), 0, greeting.Length);
                            client.GetStream().ReadTimeout = 5000;
                            try { client.GetStream().Read(new byte[16], 0, 16); } catch (IOException) { }
                        }
                });
                try
                {
                    ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.SmtpConnection);
                    validator.UseMailExchangeRecordCache = false;
                    validator.DnsServers.Clear();
                    validator.DnsServers.Add("127.0.0.1:" + ((IPEndPoint)dns.Client.LocalEndPoint).Port);
                    validator.SmtpPort = ((IPEndPoint)smtp.LocalEndpoint).Port;

                    Assert.Equal(ValidationLevel.Success, Validate(validator, "good@two.zz").ValidatedLevel);
                }
                finally
                {
                    smtp.Stop();
                }
            }
        }

        [Fact]
        public async Task ValidatesAsynchronouslyWithTheTaskApi()
        {
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.Mailbox);

            Assert.Equal(ValidationLevel.Success, await validator.ValidateAsync(Accepted));
            Assert.Equal(ValidationLevel.Mailbox, await validator.ValidateAsync(Refused));
        }

        [Fact]
        public void ProgressOfAOneAddressListEndsAtAHundredPercent()
        {
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.Syntax);
            List<int> percentages = new List<int>();
            validator.Progress += (sender, e) => percentages.Add(e.ProgressPercentage);

            validator.ValidateEmails(new List<string> { Accepted });

            Assert.Equal(100, percentages[percentages.Count - 1]);
        }

        [Fact]
        public void ValidatesATextFileOnSeveralThreadsWithProgressAndEvents()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Accepted + "\n" + Refused + ";bad address\r\n\r\nsomeone@spam.zz," + Accepted + "\n");
            try
            {
                ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.Mailbox);
                validator.BlackList.Add("*@spam.zz");
                Dictionary<string, ValidationLevel> results = new Dictionary<string, ValidationLevel>();
                int progress = 0, validated = 0;
                EmailValidatorThreadsCompletedEventArgs completed = null;
                validator.EmailValidated += (sender, e) => { lock (results) { results[e.EmailAddress] = e.ValidatedLevel; validated++; } };
                validator.Progress += (sender, e) => { lock (results) progress++; };
                validator.ThreadsCompleted += (sender, e) => completed = e;

                validator.MultiThreadsValidateTextFile(file, 3, false);

                // The counters of ThreadsCompleted are shared by the threads without a lock (approximate, as the
                // code says), so the per-address events are what is checked.
                Assert.NotNull(completed);
                Assert.All(completed.Result, info => Assert.Null(info.LastException));
                Assert.Equal(3, completed.Result.Length);
                Assert.Equal(5, validated);
                Assert.Equal(ValidationLevel.Success, results[Accepted]);
                Assert.Equal(ValidationLevel.Mailbox, results[Refused]);
                Assert.Equal(ValidationLevel.Syntax, results["bad address"]);
                Assert.Equal(ValidationLevel.Lists, results["someone@spam.zz"]);
                Assert.True(progress >= 5);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ThreadsShareTheMxCache()
        {
            // Many threads looking up many domains at once meet in the static MX cache: each address must fail
            // only for its domain having no MX records (NXDOMAIN), or pass for ev.zz.
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.MailExchangeRecords);
            List<string> addresses = new List<string>();
            for (int i = 0; i < 300; i++)
                addresses.Add(i % 10 == 0 ? Accepted : "user" + i + "@d" + (i % 30) + ".ev.zz");
            List<Exception> errors = new List<Exception>();
            int passed = 0;
            validator.EmailValidated += (sender, e) =>
            {
                lock (errors)
                {
                    if (e.Error != null)
                        errors.Add(e.Error);
                    else if (e.ValidatedLevel == ValidationLevel.Success)
                        passed++;
                }
            };

            validator.MultiThreadsValidateEmails(addresses, 8, false);

            Assert.Equal(30, passed);
            Assert.Equal(270, errors.Count);
            Assert.All(errors, error => Assert.IsType<DnsException>(error));
        }

        [Fact]
        public void CachesMailExchangeRecordsUntilCleared()
        {
            ComponentPro.Net.EmailValidator.ClearDnsCache();
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.MailExchangeRecords);

            MailExchangeRecord[] records = validator.GetMailExchangeRecords("ev.zz");
            Assert.Single(records);
            Assert.Equal("localhost", records[0].ExchangeName);
            Assert.Equal(10, records[0].Preference);

            // With no DNS server answering, the cached answer still serves the domain, until the cache is cleared or
            // left out.
            validator.DnsServers.Clear();
            validator.DnsServers.Add("127.0.0.1:" + ClosedPort);
            validator.DnsTimeout = 500;
            Assert.Same(records, validator.GetMailExchangeRecords("ev.zz"));
            validator.UseMailExchangeRecordCache = false;
            Assert.ThrowsAny<Exception>(() => validator.GetMailExchangeRecords("ev.zz"));
            validator.UseMailExchangeRecordCache = true;
            ComponentPro.Net.EmailValidator.ClearDnsCache();
            Assert.ThrowsAny<Exception>(() => validator.GetMailExchangeRecords("ev.zz"));
        }

        [Fact]
        public void FindsNoMailExchangeRecordsForANameWithoutThem()
        {
            // www.dns.test (the Dns unit's zone on the same dnsmasq) has an address but no MX: the server answers
            // without error and without records.
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.MailExchangeRecords);
            validator.UseMailExchangeRecordCache = false;

            Assert.Empty(validator.GetMailExchangeRecords("www.dns.test"));
        }

        [Fact]
        public void FindsTheMailExchangerAfterACnameInTheAnswer()
        {
            using (UdpClient dns = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Task.Run(() =>
                {
                    IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                    List<byte> reply = new List<byte>(dns.Receive(ref client));
                    reply[2] |= 0x80;
                    reply[7] = 2;
                    reply.AddRange(new byte[] { 0xC0, 0x0C, 0, 5, 0, 1, 0, 0, 0, 60, 0, 4, 1, 109, 0xC0, 0x0C });
                    reply.AddRange(new byte[] { 0xC0, 0x0C, 0, 15, 0, 1, 0, 0, 0, 60, 0, 13, 0, 10, 3, 49, 50, 55, 1, 48, 1, 48, 1, 49, 0 });
                    dns.Send(reply.ToArray(), reply.Count, client);
                });
                ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.MailExchangeRecords);
                validator.UseMailExchangeRecordCache = false;
                validator.DnsServers.Clear();
                validator.DnsServers.Add("127.0.0.1:" + ((IPEndPoint)dns.Client.LocalEndPoint).Port);

                Assert.Equal("127.0.0.1", Assert.Single(validator.GetMailExchangeRecords("alias.zz")).ExchangeName);
            }
        }

        [Theory]
        [InlineData(ProxyType.Socks5, SocksPort, null, null)]
        [InlineData(ProxyType.Socks4, SocksPort, null, null)]
        [InlineData(ProxyType.HttpConnect, HttpProxyPort, "tester", "secret")]
        public void ValidatesThroughAProxy(ProxyType type, int port, string user, string password)
        {
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.Mailbox);
            validator.ProxyType = type;
            validator.ProxyHost = "127.0.0.1";
            validator.ProxyPort = port;
            validator.ProxyUserName = user;
            validator.ProxyPassword = password;

            Assert.Equal(ValidationLevel.Success, Validate(validator, Accepted).ValidatedLevel);
            Assert.Equal(ValidationLevel.Mailbox, Validate(validator, Refused).ValidatedLevel);

            // A proxy that does not answer stops the SMTP connection.
            validator.ProxyPort = ClosedPort;
            EmailValidatedEventArgs result = Validate(validator, Accepted);
            Assert.Equal(ValidationLevel.SmtpConnection, result.ValidatedLevel);
        }

        [Fact]
        public void ExampleValidatesAnAddressAndTellsWhyItFailed()
        {
            SetLicenceState(1);
            Type program = Assembly.Load("EmailValidatorExample").GetType("EmailValidatorExample.Program");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            int code;
            try
            {
                code = (int)program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] {
                    new[] { "--dns", DnsServer, "--smtp-port", SmtpPort.ToString(), "validate", Refused } });
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal(1, code);
            Assert.Contains(Refused + ": failed at Mailbox", output.ToString());
        }

        [Fact]
        public void RefusesToStartWithoutALicence()
        {
            SetLicenceState(-1);
            try
            {
                Assert.Throws<UltimateLicenseException>(() => new ComponentPro.Net.EmailValidator());
            }
            finally
            {
                SetLicenceState(1);
            }
        }
    }
}
