using System;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.Net;
using ComponentPro.Net.Mail;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    public class SmtpTests
    {
        const int SmtpPort = 15025;
        const int SmtpsPort = 15465;
        const string Received = "/tmp/cp-smtp/mail";

        public SmtpTests()
        {
            MailHost.Licensed();
        }

        /// <summary>Runs the send and returns the message and envelope the server received from it.</summary>
        static string[] Receive(Action send)
        {
            string[] before = Directory.GetFiles(Received, "*.eml");
            send();
            string file = Directory.GetFiles(Received, "*.eml").Except(before).Single();
            return new[] { File.ReadAllText(file), File.ReadAllText(Path.ChangeExtension(file, ".env")) };
        }

        static Smtp Connect(int port, SecurityMode security, SmtpAuthenticationMethod method)
        {
            Smtp client = new Smtp();
            // The test server's certificate is self-signed: the handler accepts it.
            client.CertificateReceived += (sender, e) => e.Accept = true;
            client.Connect(MailHost.Host, port, security);
            client.Authenticate(MailHost.User, MailHost.Password, method);
            return client;
        }

        [Fact]
        public void SendTextWithEachSecurityAndAuthMethod()
        {
            var cases = new[]
            {
                Tuple.Create(SmtpPort, SecurityMode.None, SmtpAuthenticationMethod.SaslPlain),
                Tuple.Create(SmtpPort, SecurityMode.Explicit, SmtpAuthenticationMethod.SaslLogin),
                Tuple.Create(SmtpsPort, SecurityMode.Implicit, SmtpAuthenticationMethod.SaslCramMd5),
            };
            foreach (var c in cases)
            {
                string[] got = Receive(() =>
                {
                    using (Smtp client = Connect(c.Item1, c.Item2, c.Item3))
                    {
                        client.Send("Alice <alice@example.com>", "bob@example.com, Carol <carol@example.com>", "Grüße " + c.Item3, "Hello Bob\r\n.leading dot\r\n");
                        // The QUIT reply's text.
                        Assert.NotEqual("", client.Disconnect());
                    }
                });
                Assert.Equal("alice@example.com\nbob@example.com\ncarol@example.com\n", got[1]);
                Assert.Contains("Subject: =?utf-8?", got[0]);
                Assert.Contains("\r\n.leading dot\r\n", got[0]);
                Assert.Contains("Hello Bob", got[0]);
            }
        }

        [Fact]
        public void SendBuiltMultipartMessage()
        {
            MimeMessage message = new MimeMessage();
            message.Headers.Add(new Header("From", new MailAddressCollection("Alice <alice@example.com>")));
            message.Headers.Add(new Header("To", new MailAddressCollection("bob@example.com")));
            message.Subject = "Report";
            message.ContentType = new ContentType("multipart/mixed");
            MimeEntity alternative = new MimeEntity();
            alternative.ContentType = new ContentType("multipart/alternative");
            MimeEntity text = new MimeEntity();
            text.SetBodyText("Plain text");
            MimeEntity html = new MimeEntity();
            html.SetContent(Encoding.UTF8.GetBytes("<p>Grüße</p>"), "text/html", "utf-8");
            alternative.Parts.Add(text);
            alternative.Parts.Add(html);
            MimeEntity attachment = new MimeEntity();
            attachment.SetContent(new byte[] { 0, 1, 2, 255 }, "application/octet-stream", null);
            attachment.Headers.Add(new Header("Content-Disposition", "attachment; filename=\"data.bin\""));
            message.Parts.Add(alternative);
            message.Parts.Add(attachment);

            string[] got = Receive(() =>
            {
                using (Smtp client = Connect(SmtpPort, SecurityMode.Explicit, SmtpAuthenticationMethod.Auto))
                    client.Send(message.GetContentStream());
            });
            MimeKit.MimeMessage parsed = MimeKit.MimeMessage.Load(new MemoryStream(Encoding.ASCII.GetBytes(got[0])));
            Assert.Equal("Report", parsed.Subject);
            Assert.Equal("Plain text", parsed.TextBody.Trim());
            Assert.Equal("<p>Grüße</p>", parsed.HtmlBody.Trim());
            MimeKit.MimePart part = (MimeKit.MimePart)parsed.Attachments.Single();
            Assert.Equal("data.bin", part.FileName);
            MemoryStream data = new MemoryStream();
            part.Content.DecodeTo(data);
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, data.ToArray());
        }

        [Fact]
        public void WrongPasswordIsReported()
        {
            using (Smtp client = new Smtp())
            {
                client.Connect(MailHost.Host, SmtpPort);
                SmtpException error = Assert.Throws<SmtpException>(() => client.Authenticate(MailHost.User, "wrong", SmtpAuthenticationMethod.SaslPlain));
                Assert.Equal(535, error.Response.Code);
            }
        }
    }
}
