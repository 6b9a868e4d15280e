using System;
using System.IO;
using System.Reflection;
using System.Text;
using ComponentPro.Licensing.Mail;
using ComponentPro.Net;
using ComponentPro.Net.Mail;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    public class Pop3Tests
    {
        public Pop3Tests()
        {
            MailHost.Licensed();
        }

        static Pop3 Connect(int port, SecurityMode security, Pop3AuthenticationMethod method = Pop3AuthenticationMethod.Auto)
        {
            Pop3 client = new Pop3();
            // The test server's certificate is self-signed: the handler accepts it.
            client.CertificateReceived += (sender, e) => e.Accept = true;
            client.Connect(MailHost.Host, port, security);
            client.Authenticate(MailHost.User, MailHost.Password, method);
            return client;
        }

        [Fact]
        public void StatListDownloadAndDelete()
        {
            string first = MailHost.Message("first", "line one\r\n.starts with a dot\r\n..two dots\r\n");
            string second = MailHost.Message("second", "another body\r\n");
            MailHost.Fill(first, second);
            using (Pop3 client = Connect(MailHost.Pop3Port, SecurityMode.None))
            {
                Pop3MailboxStat stat = client.GetMailboxStat();
                Assert.Equal(2, stat.MessageCount);
                Pop3MessageCollection list = client.ListMessages(Pop3EnvelopeParts.UniqueId | Pop3EnvelopeParts.Uidl | Pop3EnvelopeParts.Size);
                Assert.Equal(2, list.Count);
                Assert.Equal(stat.Size, list[0].Size + list[1].Size);
                Assert.NotEqual(list[0].UniqueId, list[1].UniqueId);
                Assert.False(string.IsNullOrEmpty(list[0].UniqueId));
                Assert.Equal(1, client.GetMessageInboxIndex(list[0].UniqueId));

                MemoryStream output = new MemoryStream();
                client.DownloadMessage(1, output);
                string text = Encoding.UTF8.GetString(output.ToArray());
                Assert.Equal(first, text);

                // A multiline command answered with an error has no data lines to read.
                client.SendCommand("RETR 99", true);
                Assert.StartsWith("-ERR", client.ReadResponse());
                Assert.Null(client.ReadResponse());

                client.Delete(2);
                client.Disconnect();
            }
            using (Pop3 client = Connect(MailHost.Pop3Port, SecurityMode.None))
                Assert.Equal(1, client.GetMailboxStat().MessageCount);
        }

        [Fact]
        public void HeadersAreParsedIntoTheEnvelope()
        {
            MailHost.Fill("From: =?utf-8?B?SsO8cmdlbg==?= <juergen@example.com>, \"Doe, John\" <john@example.com>\r\n" +
                "To: tester@localhost (Test User)\r\nSubject: =?iso-8859-1?Q?Gr=FC=DFe?= and\r\n more\r\n" +
                "Date: Mon, 14 Dec 2026 10:00:00 +0100\r\nMessage-ID: <abc.123@example.com>\r\n\r\nbody\r\n");
            using (Pop3 client = Connect(MailHost.Pop3Port, SecurityMode.None))
            {
                Pop3Message message = client.DownloadPop3Message(1, Pop3EnvelopeParts.SimpleParts | Pop3EnvelopeParts.FullHeaders);
                Assert.True(message.HeadersParsed);
                Assert.Equal("Grüße and more", message.Subject);
                Assert.Equal(2, message.From.Count);
                Assert.Equal("Jürgen", message.From[0].DisplayName);
                Assert.Equal("juergen@example.com", message.From[0].Address);
                Assert.Equal("Doe, John", message.From[1].DisplayName);
                Assert.Equal("tester@localhost", message.To[0].Address);
                Assert.Equal("Test User", message.To[0].DisplayName);
                Assert.Equal(new DateTime(2026, 12, 14, 9, 0, 0, DateTimeKind.Utc), message.Date.UniversalTime);
                Assert.Equal("abc.123@example.com", message.MessageIdentifier.Id);
            }
        }

        [Fact]
        public void TlsExplicitAndImplicit()
        {
            MailHost.Fill(MailHost.Message("tls", "secret body\r\n"));
            using (Pop3 client = Connect(MailHost.Pop3Port, SecurityMode.Explicit))
            {
                Assert.True(client.IsConnectionSecured);
                Assert.Equal(1, client.GetMailboxStat().MessageCount);
            }
            using (Pop3 client = Connect(MailHost.Pop3sPort, SecurityMode.Implicit))
            {
                Assert.True(client.IsConnectionSecured);
                MemoryStream output = new MemoryStream();
                client.DownloadMessage(1, output);
                Assert.EndsWith("secret body\r\n", Encoding.UTF8.GetString(output.ToArray()));
            }
            // Without a handler a certificate that fails verification is refused (one a handler accepted earlier in
            // this process is remembered, so that is forgotten first).
            ((System.Collections.Hashtable)typeof(TlsException).Assembly.GetType("ComponentPro.Security.CertificateReceivedValidator")
                .GetField("acceptedCertificates", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            using (Pop3 client = new Pop3())
                Assert.Throws<TlsException>(() => client.Connect(MailHost.Host, MailHost.Pop3sPort, SecurityMode.Implicit));
            using (Imap client = new Imap())
                Assert.Throws<TlsException>(() => client.Connect(MailHost.Host, MailHost.ImapsPort, SecurityMode.Implicit));
        }

        [Fact]
        public void SaslMethods()
        {
            MailHost.Fill(MailHost.Message("auth", "x\r\n"));
            foreach (Pop3AuthenticationMethod method in new[] { Pop3AuthenticationMethod.SaslPlain, Pop3AuthenticationMethod.SaslLogin, Pop3AuthenticationMethod.SaslCramMD5, Pop3AuthenticationMethod.SaslDigestMD5, Pop3AuthenticationMethod.ClearText })
            {
                using (Pop3 client = Connect(MailHost.Pop3Port, SecurityMode.None, method))
                    Assert.Equal(1, client.GetMailboxStat().MessageCount);
            }
        }

        [Fact]
        public void DigestMd5PicksTheBestQopOfAQuotedList()
        {
            string challenge = Convert.ToBase64String(Encoding.ASCII.GetBytes("realm=\"r\",nonce=\"abc\",qop=\"auth,auth-int\",charset=utf-8,algorithm=md5-sess"));
            string reply = Encoding.UTF8.GetString(Convert.FromBase64String(new DigestMd5Client(challenge, "pop").CreateResponse("u", "p")));
            Assert.Contains(",qop=auth-int", reply);
        }

        [Fact]
        public void WrongPasswordIsReported()
        {
            using (Pop3 client = new Pop3())
            {
                client.Connect(MailHost.Host, MailHost.Pop3Port);
                Pop3Exception error = Assert.Throws<Pop3Exception>(() => client.Authenticate(MailHost.User, "wrong", Pop3AuthenticationMethod.ClearText));
                Assert.Equal(MailClientExceptionStatus.ProtocolError, error.Status);
            }
        }

        [Fact]
        public void AsyncDownloadWithProgress()
        {
            MailHost.Fill(MailHost.Message("async", new string('a', 70) + "\r\n"));
            using (Pop3 client = new Pop3())
            {
                long progress = 0;
                client.Progress += (sender, e) => progress = Math.Max(progress, e.BytesTransferred);
                client.ConnectAsync(MailHost.Host, MailHost.Pop3Port, SecurityMode.None).Wait();
                client.AuthenticateAsync(MailHost.User, MailHost.Password).Wait();
                Pop3MessageCollection list = client.ListMessagesAsync(Pop3EnvelopeParts.UniqueId | Pop3EnvelopeParts.Uidl | Pop3EnvelopeParts.Size).Result;
                string file = Path.GetTempFileName();
                try
                {
                    long bytes = client.DownloadMessageAsync(list[0].MessageInboxIndex, file).Result;
                    Assert.EndsWith(new string('a', 70) + "\r\n", File.ReadAllText(file));
                    Assert.True(bytes >= new FileInfo(file).Length);
                    Assert.True(progress > 0);
                }
                finally
                {
                    File.Delete(file);
                }
                client.DisconnectAsync().Wait();
            }
        }

        [Fact]
        public void LicenceCheckStaysInForce()
        {
            MailHost.SetLicenceState(-1);
            try
            {
                Assert.Throws<UltimateLicenseException>(() => new Pop3());
            }
            finally
            {
                MailHost.Licensed();
            }
        }
    }
}
