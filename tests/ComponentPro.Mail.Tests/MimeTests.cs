using System;
using System.IO;
using System.Text;
using ComponentPro.Net.Mail;
using ComponentPro.Net.Mail.Headers;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    /// <summary>Address and header parsing, and building, saving and loading MIME messages (.eml).</summary>
    public class MimeTests
    {
        static MimeMessage Load(string text, MimeOptions options = MimeOptions.LoadFull)
        {
            MimeMessage message = new MimeMessage();
            message.Options = options;
            message.Load(new MemoryStream(Encoding.GetEncoding(28591).GetBytes(text)));
            return message;
        }

        [Fact]
        public void AddressListsAreParsed()
        {
            MailAddressCollection list = new MailAddressCollection(
                "\"Doe, John\" <john@example.com>, jane@example.com (Jane Roe), =?utf-8?Q?J=C3=BCrgen?= <j@example.com>, <bare@example.com>, Team:;");
            Assert.Equal(5, list.Count);
            Assert.Equal("Doe, John", list[0].DisplayName);
            Assert.Equal("john@example.com", list[0].Address);
            Assert.Equal("example.com", list[0].Host);
            Assert.Equal("Jane Roe", list[1].DisplayName);
            Assert.Equal("jane@example.com", list[1].Address);
            Assert.Equal("Jürgen", list[2].DisplayName);
            Assert.Equal("bare", list[3].User);
            Assert.Equal("Team:;", list[4].ToString());
            Assert.Equal("\"Doe, John\" <john@example.com>", list[0].ToString());
        }

        [Fact]
        public void SubjectOutsideTheBasicPlaneIsEncoded()
        {
            MimeMessage message = new MimeMessage();
            message.Subject = "Smile \U0001F600";
            MemoryStream saved = new MemoryStream();
            message.Save(saved);
            Assert.Equal("Smile \U0001F600", Load(Encoding.ASCII.GetString(saved.ToArray())).Subject);
        }

        [Fact]
        public void BuiltMessageSavesAndLoadsAgain()
        {
            MimeMessage message = new MimeMessage();
            message.Headers.Add(new Header("From", new MailAddressCollection("Jürgen <j@example.com>")));
            message.Headers.Add(new Header("To", new MailAddressCollection("bob@example.com")));
            message.Subject = "Grüße aus Köln";
            message.Date = new MailDateTime(new DateTimeOffset(2026, 12, 14, 10, 0, 0, TimeSpan.FromHours(1)));
            message.MessageId = new MessageIdentifier("id.1@example.com");
            message.ContentType = new ContentType("multipart/mixed");
            MimeEntity alternative = new MimeEntity();
            alternative.ContentType = new ContentType("multipart/alternative");
            MimeEntity text = new MimeEntity();
            text.SetBodyText("Grüße, Bob\r\n" + new string('x', 100));
            MimeEntity html = new MimeEntity();
            html.SetContent(Encoding.UTF8.GetBytes("<p>Grüße</p>"), "text/html", "utf-8");
            alternative.Parts.Add(text);
            alternative.Parts.Add(html);
            MimeEntity attachment = new MimeEntity();
            attachment.SetContent(new byte[] { 0, 1, 2, 200, 255 }, "application/octet-stream", null);
            message.Parts.Add(alternative);
            message.Parts.Add(attachment);

            string file = Path.GetTempFileName();
            try
            {
                using (FileStream stream = File.Create(file))
                    message.Save(stream);
                string saved = File.ReadAllText(file, Encoding.ASCII);
                Assert.Contains("Subject: =?utf-8?", saved);
                Assert.DoesNotContain("ü", saved);

                MimeMessage loaded = new MimeMessage();
                loaded.Options = MimeOptions.LoadFull;
                loaded.Load(file);
                Assert.Equal("Grüße aus Köln", loaded.Subject);
                Assert.Equal("Jürgen", loaded.From[0].DisplayName);
                Assert.Equal(new DateTime(2026, 12, 14, 9, 0, 0, DateTimeKind.Utc), loaded.Date.UniversalTime);
                Assert.Equal("id.1@example.com", loaded.MessageId.Id);
                Assert.True(loaded.IsMultipart);
                Assert.Equal(2, loaded.Parts.Count);
                MimeEntity loadedText = loaded.Parts[0].Parts[0];
                Assert.Equal(TransferEncoding.QuotedPrintable, loadedText.TransferEncoding);
                Assert.Equal("Grüße, Bob\r\n" + new string('x', 100), loadedText.GetText());
                Assert.Equal("text/html", loaded.Parts[0].Parts[1].ContentType.MediaType);
                Assert.Equal(TransferEncoding.Base64, loaded.Parts[1].TransferEncoding);
                Assert.Equal(new byte[] { 0, 1, 2, 200, 255 }, loaded.Parts[1].GetContent());

                // Saved again, a loaded message is written as it was read.
                MemoryStream again = new MemoryStream();
                loaded.Save(again);
                Assert.Equal(File.ReadAllBytes(file), again.ToArray());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void EncodedPartsAndCharsetsAreDecoded()
        {
            MimeMessage message = Load("Subject: =?iso-8859-1?Q?Caf=E9?= =?utf-8?B?4pyT?=\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n" +
                "preamble\r\n--b1\r\nContent-Type: text/plain; charset=iso-8859-1\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n" +
                "caf=E9 au lait, long line=\r\n joined\r\n--b1\r\nContent-Type: message/rfc822\r\n\r\nSubject: inner\r\n\r\nhi\r\n--b1--\r\nepilogue\r\n");
            Assert.Equal("Café✓", message.Subject);
            Assert.Equal(2, message.Parts.Count);
            Assert.Equal("café au lait, long line joined", message.Parts[0].GetText());
            Assert.Equal("inner", message.Parts[1].EmbeddedMessage.Subject);
        }

        [Fact]
        public void RawUtf8HeaderBytesAreReadAsUtf8AndSavedAsRead()
        {
            // As Imap.UploadMessage loads a file and writes it to the server.
            const string text = "From: a@b.c\r\nSubject: caf\u00c3\u00a9\r\n\r\nx\r\n";
            MimeMessage message = Load(text);
            Assert.Equal("café", message.Subject);
            MemoryStream saved = new MemoryStream();
            message.Save(saved);
            Assert.Equal(Encoding.GetEncoding(28591).GetBytes(text), saved.ToArray());
        }

        [Fact]
        public void BrokenMessagesThrowUnlessAccepted()
        {
            const string noClosingBoundary = "Content-Type: multipart/mixed; boundary=b\r\n\r\n--b\r\n\r\npart\r\n";
            Assert.Throws<MimeException>(() => Load(noClosingBoundary));
            Assert.Single(Load(noClosingBoundary, MimeOptions.LoadFull | MimeOptions.IgnoreInvalidMime).Parts);

            const string badHeader = "Subject: ok\r\nthis is no header\r\n\r\nbody";
            MimeException error = Assert.Throws<MimeException>(() => Load(badHeader));
            Assert.Equal(MimeExceptionStatus.HeaderParserError, error.Status);
            Assert.Equal("ok", Load(badHeader, MimeOptions.IgnoreUnparsableHeaders).Subject);
        }
    }
}
