using System;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.Net;
using ComponentPro.Net.Mail;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    /// <summary>MailMessage: built with views and attachments, saved as .eml and read again; sent over SMTP; downloaded over POP3.</summary>
    public class MailMessageTests
    {
        public MailMessageTests()
        {
            MailHost.Licensed();
        }

        static MailMessage Build()
        {
            MailMessage message = new MailMessage();
            message.From = "Jürgen <j@example.com>";
            message.To.Add(new ComponentPro.Net.Mail.Headers.MailAddress("bob@example.com"));
            message.Subject = "Grüße mit Anhang";
            message.BodyText = "Hallo Bob,\nanbei die Datei.";
            message.BodyHtml = "<p>Hallo <b>Bob</b>, anbei die Datei.</p>";
            message.Attachments.Add(new Attachment(new MemoryStream(new byte[] { 0, 1, 2, 200, 255 }), "data.bin"));
            return message;
        }

        static MailMessage Load(string text)
        {
            MailMessage message = new MailMessage();
            message.Load(Encoding.GetEncoding(28591).GetBytes(text));
            return message;
        }

        [Fact]
        public void BuiltMessageSavesAsEmlAndLoadsBack()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
            try
            {
                Build().Save(file);
                string saved = File.ReadAllText(file);
                Assert.Contains("multipart/mixed", saved);
                Assert.Contains("multipart/alternative", saved);

                MailMessage loaded = new MailMessage(file);
                Assert.Equal("Grüße mit Anhang", loaded.Subject);
                Assert.Equal("j@example.com", loaded.From[0].Address);
                Assert.Equal("Jürgen", loaded.From[0].DisplayName);
                Assert.Equal("bob@example.com", loaded.To[0].Address);
                Assert.Equal("Hallo Bob,\r\nanbei die Datei.", loaded.BodyText);
                Assert.Equal("<p>Hallo <b>Bob</b>, anbei die Datei.</p>", loaded.BodyHtml);
                Assert.Equal(2, loaded.AlternateViews.Count);
                Assert.Single(loaded.Attachments);
                Assert.Equal("data.bin", loaded.Attachments[0].FileName);
                Assert.Equal(new byte[] { 0, 1, 2, 200, 255 }, ((MemoryStream)loaded.Attachments[0].GetContentStream()).ToArray());
                Assert.NotNull(loaded.MessageIdentifier);
                Assert.NotNull(loaded.Date);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RelatedResourcesAndAttachedMessagesAreSorted()
        {
            MailMessage message = Load(
                "From: a@example.com\r\nSubject: related\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"outer\"\r\n\r\n" +
                "preamble\r\n--outer\r\nContent-Type: multipart/related; boundary=\"rel\"; type=\"text/html\"\r\n\r\n" +
                "--rel\r\nContent-Type: text/html; charset=iso-8859-1\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n<img src=3D\"cid:logo@x\"> Gr=FC=DFe\r\n" +
                "--rel\r\nContent-Type: image/png\r\nContent-ID: <logo@x>\r\nContent-Transfer-Encoding: base64\r\n\r\nAAEC\r\n--rel--\r\n" +
                "--outer\r\nContent-Type: message/rfc822\r\nContent-Disposition: attachment; filename=\"inner.eml\"\r\n\r\n" +
                "Subject: inner\r\n\r\ninner body\r\n--outer--\r\n");
            Assert.Equal("<img src=\"cid:logo@x\"> Grüße", message.BodyHtml);
            Assert.False(message.HasBodyText);
            Assert.Single(message.LinkedResources);
            Assert.Equal("logo@x", message.LinkedResources[0].ContentIdentifier.Id);
            Assert.Single(message.Attachments);
            Assert.Equal("inner.eml", message.Attachments[0].FileName);
            Assert.Contains("inner body", message.Attachments[0].ContentString);
        }

        [Fact]
        public void UuencodedFilesInTextBecomeAttachments()
        {
            MailMessage message = Load("Subject: uu\r\n\r\nSee the file:\r\nbegin 644 hi.txt\r\n#:&D*\r\n`\r\nend\r\n");
            Assert.Single(message.Attachments);
            Assert.Equal("hi.txt", message.Attachments[0].FileName);
            Assert.Equal("hi\n", message.Attachments[0].ContentString);
            Assert.StartsWith("See the file:", message.BodyText);
        }

        [Fact]
        public void ReplyGoesToReplyToWithReferences()
        {
            MailMessage original = Load("From: a@example.com\r\nReply-To: list@example.com\r\nTo: me@example.com, b@example.com\r\nCc: me@example.com, c@example.com\r\n" +
                "Subject: question\r\nMessage-ID: <q1@example.com>\r\nReferences: <root@example.com>\r\n\r\nbody\r\n");
            MailMessage reply = original.CreateReply(new ComponentPro.Net.Mail.Headers.MailAddress("me@example.com"), ReplyBodyTransformation.KeepOriginal);
            Assert.Equal("RE: question", reply.Subject);
            Assert.Equal(new[] { "list@example.com" }, reply.To.Select(a => a.Address));
            Assert.Equal("q1@example.com", reply.InReplyTo[0].Id);
            Assert.Contains("<root@example.com> <q1@example.com>", Encoding.UTF8.GetString(reply.ToByteArray()).Replace("\r\n ", " "));
            MailMessage all = original.CreateReply(new ComponentPro.Net.Mail.Headers.MailAddress("me@example.com"), ReplyBodyTransformation.None, true);
            Assert.Equal(new[] { "a@example.com", "list@example.com", "b@example.com" }, all.To.Select(a => a.Address));
            Assert.Equal(new[] { "c@example.com" }, all.Cc.Select(a => a.Address));
        }

        [Fact]
        public void ReplyToMessageWhoseReferencesHoldOneIdentifier()
        {
            MailMessage original = Load("From: a@example.com\r\nSubject: question\r\nMessage-ID: <q1@example.com>\r\n\r\nbody\r\n");
            original.Headers.Add(new Header("References", new ComponentPro.Net.Mail.Headers.MessageIdentifier("root@example.com")));
            MailMessage reply = original.CreateReply(new ComponentPro.Net.Mail.Headers.MailAddress("me@example.com"), ReplyBodyTransformation.None);
            Assert.Equal("q1@example.com", reply.InReplyTo[0].Id);
            Assert.Contains("References: <q1@example.com>", Encoding.UTF8.GetString(reply.ToByteArray()));
        }

        [Fact]
        public void ReplyLeavesTheOriginalCcAsItWas()
        {
            MailMessage original = Load("From: a@example.com\r\nTo: me@example.com\r\nCc: me@example.com, a@example.com, c@example.com\r\n" +
                "Subject: question\r\n\r\nbody\r\n");
            MailMessage all = original.CreateReply(new ComponentPro.Net.Mail.Headers.MailAddress("me@example.com"), ReplyBodyTransformation.None, true);
            Assert.Equal(new[] { "c@example.com" }, all.Cc.Select(a => a.Address));
            Assert.Equal(new[] { "me@example.com", "a@example.com", "c@example.com" }, original.Cc.Select(a => a.Address));
        }

        [Fact]
        public void SmtpSendsMailMessage()
        {
            string[] before = Directory.GetFiles("/tmp/cp-smtp/mail", "*.eml");
            using (Smtp client = new Smtp())
            {
                client.Connect(MailHost.Host, 15025, SecurityMode.None);
                client.Authenticate(MailHost.User, MailHost.Password, SmtpAuthenticationMethod.SaslPlain);
                client.Send(Build());
                client.Disconnect();
            }
            string file = Directory.GetFiles("/tmp/cp-smtp/mail", "*.eml").Except(before).Single();
            Assert.Equal("j@example.com\nbob@example.com\n", File.ReadAllText(Path.ChangeExtension(file, ".env")));
            MailMessage received = new MailMessage(file);
            Assert.Equal("<p>Hallo <b>Bob</b>, anbei die Datei.</p>", received.BodyHtml);
            Assert.Equal("data.bin", received.Attachments[0].FileName);
        }

        [Fact]
        public void Pop3DownloadsMailMessage()
        {
            MailHost.Fill(Encoding.UTF8.GetString(Build().ToByteArray()));
            using (Pop3 client = new Pop3())
            {
                client.Connect(MailHost.Host, MailHost.Pop3Port, SecurityMode.None);
                client.Authenticate(MailHost.User, MailHost.Password);
                MailMessage message = client.DownloadMailMessage(1);
                Assert.Equal("Grüße mit Anhang", message.Subject);
                Assert.Equal("Hallo Bob,\r\nanbei die Datei.", message.BodyText);
                Assert.Equal("data.bin", message.Attachments[0].FileName);
                client.Disconnect();
            }
        }
    }
}
