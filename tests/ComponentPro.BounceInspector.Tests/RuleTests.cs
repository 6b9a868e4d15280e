/*
 * Checks the inspector's rules directly, on messages from the test data or built from text with
 * Load. Process returns a BounceResult with Identified, the category, type, addresses, signature
 * id and parsed DSN. The tests cover reports, plain-text bounces matched by a signature, an
 * ordinary message, and an attached report made a bounce by a handler. They also cover deleting
 * files during a folder run and adding a signature. Each test first calls BounceHost.Licensed.
 */
using System;
using System.IO;
using System.Text;
using ComponentPro.Net.Mail;
using Xunit;
using Inspector = ComponentPro.Net.Mail.BounceInspector;

namespace ComponentPro.BounceInspector.Tests
{
    /// <summary>
    /// The rules the jobs rest on: category and type of each kind of bounce, the DSN fields, the ProcessingAttachment
    /// event, deleting bounced files, and added signatures.
    /// </summary>
    public class RuleTests
    {
        static MailMessage Load(string text)
        {
            MailMessage message = new MailMessage();
            // Verbatim strings in the source may carry bare line feeds. Turning them into CRLF
            // gives the line endings mail messages use before the ASCII bytes are loaded.
            message.Load(new MemoryStream(Encoding.ASCII.GetBytes(text.Replace("\n", "\r\n"))));
            return message;
        }

        [Theory]
        [InlineData("dsn.eml", "Mailbox Unknown", "Hard", "nobody@example.org")]   // DSN report, status 5.1.1
        [InlineData("plain.eml", "Mailbox Unknown", "Hard", "ghost@example.net")]  // plain text, matched by a signature
        [InlineData("soft.eml", "Full", "Soft", "full@example.com")]                 // DSN report, delayed 4.2.2
        public void GivesEachKindOfBounceItsCategoryAndType(string file, string category, string type, string address)
        {
            BounceHost.Licensed();
            BounceResult result = new Inspector().Process(BounceHost.Data(file));
            Assert.True(result.Identified);
            Assert.Equal(category, result.BounceCategory.Name);
            Assert.Equal(type, result.BounceType.Name);
            Assert.Equal(address, result.Addresses[0]);
        }

        [Fact]
        public void LeavesAnOrdinaryMessageUnidentified()
        {
            BounceHost.Licensed();
            BounceResult result = new Inspector().Process(BounceHost.Data("ordinary.eml"));
            Assert.False(result.Identified);
            // Unidentified with no Error: the message was read without trouble but matched
            // nothing.
            Assert.Null(result.Error);
        }

        [Fact]
        public void ParsesTheDsnFields()
        {
            BounceHost.Licensed();
            DeliveryStatusNotification dsn = new Inspector().Process(BounceHost.Data("dsn.eml")).Dsn;
            Assert.Equal("dns", dsn.ReportingMtaType);
            Assert.Equal("mx.example.org", dsn.ReportingMtaName);
            // DSN values come back lower-cased, as the asserted type, name and arrival value show.
            Assert.Equal("mon, 14 dec 2026 09:59:58 +0000", dsn.ArrivalDate);
            PerRecipientDsn recipient = Assert.Single(dsn.RecipientDsnList);
            Assert.Equal("nobody@example.org", recipient.FinalRecipientAddress);
            Assert.Equal("rfc822", recipient.FinalRecipientType);
            Assert.Equal("nobody@example.org", recipient.OriginalRecipientAddress);
            Assert.Equal(DeliveryStatusNotificationAction.Failed, recipient.Action);
            Assert.Equal("5.1.1", recipient.Status);
            Assert.Equal("in.example.org", recipient.RemoteMtaName);
            Assert.Equal("smtp", recipient.DiagnosticCodeType);
            Assert.Equal("550 5.1.1 <nobody@example.org>: recipient address rejected: user unknown", recipient.DiagnosticCode);

            // soft.eml is a delayed report: action Delayed, with a Will-Retry-Until value.
            recipient = Assert.Single(new Inspector().Process(BounceHost.Data("soft.eml")).Dsn.RecipientDsnList);
            Assert.Equal(DeliveryStatusNotificationAction.Delayed, recipient.Action);
            Assert.Equal("fri, 18 dec 2026 10:10:00 +0000", recipient.WillRetryUntil);
        }

        [Fact]
        public void MapsTheStatusCodeOfAReportWithoutDiagnosticCode()
        {
            BounceHost.Licensed();
            // This report has a Status field but no Diagnostic-Code, so the status alone decides
            // the result.
            BounceResult result = new Inspector().Process(Load(@"From: MAILER-DAEMON@mx.example.org
To: sender@example.com
Subject: Notice
MIME-Version: 1.0
Content-Type: multipart/report; report-type=delivery-status; boundary=""B4""

--B4
Content-Type: message/delivery-status

Reporting-MTA: dns; mx.example.org

Final-Recipient: rfc822; big@example.org
Action: failed
Status: 5.2.2

--B4--
"));
            Assert.True(result.Identified);
            // The result comes from the status code, with SignatureId -1. Status 5.2.2 is mapped
            // to "5.2.2 Mailbox full", category code 7 and a soft bounce.
            Assert.Equal(-1, result.SignatureId);
            Assert.Equal("5.2.2 Mailbox full", result.Dsn.Status);
            Assert.Equal(7, result.BounceCategory.Code);
            Assert.Equal("Soft", result.BounceType.Name);
        }

        // A report that arrives as an attached message, as some servers send it: only a ProcessingAttachment handler
        // that marks the message/rfc822 part as the report makes it a bounce.
        const string AttachedReport = @"From: postmaster@relay.example.net
To: sender@example.com
Subject: Notice
MIME-Version: 1.0
Content-Type: multipart/mixed; boundary=""B3""

--B3
Content-Type: text/plain

The details are attached.

--B3
Content-Type: message/rfc822

Reporting-MTA: dns; relay.example.net

Final-Recipient: rfc822; lost@example.net
Action: failed
Status: 5.1.1
Diagnostic-Code: smtp; 550 no such user

--B3--
";

        [Fact]
        public void ReadsTheReportFromTheAttachmentAProcessingAttachmentHandlerMarks()
        {
            BounceHost.Licensed();
            Inspector inspector = new Inspector();
            string seen = null;
            // The first handler only records the part's media type and the flag as it arrives,
            // which is False by default.
            inspector.ProcessingAttachment += (sender, e) => seen = e.Attachment.ContentType.MediaType + " " + e.IsDsnReport;
            // Without a handler setting IsDsnReport, the attached report is not read and the
            // message is not a bounce.
            Assert.False(inspector.Process(Load(AttachedReport)).Identified);
            Assert.Equal("message/rfc822 False", seen);

            // The second handler is added alongside the first. Setting IsDsnReport for the
            // message/rfc822 part makes Process read the report inside it.
            inspector.ProcessingAttachment += (sender, e) => e.IsDsnReport = e.Attachment.ContentType.MediaType == "message/rfc822";
            BounceResult result = inspector.Process(Load(AttachedReport));
            Assert.True(result.Identified);
            Assert.Equal("lost@example.net", result.Addresses[0]);
            Assert.Equal("550 no such user", result.Dsn.DiagnosticCode);
        }

        [Fact]
        public void DeletesTheHardBouncedFilesWhenAllowed()
        {
            BounceHost.Licensed();
            string folder = Path.Combine(Path.GetTempPath(), "bounce-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                foreach (string name in new[] { "dsn.eml", "plain.eml", "soft.eml", "ordinary.eml" })
                    File.Copy(BounceHost.Data(name), Path.Combine(folder, name));
                Inspector inspector = new Inspector();
                inspector.AllowDelete = true;
                // With AllowDelete, the run deletes the files it found as hard bounces: dsn.eml
                // and plain.eml go. soft.eml, a soft bounce, and ordinary.eml stay, though
                // BounceCount still counts three.
                BounceResultCollection results = inspector.ProcessMessages(folder);
                Assert.Equal(3, results.BounceCount);
                // Directory.GetFiles gives no fixed order, so the names are sorted ordinally
                // before comparing.
                Assert.Equal(new[] { "ordinary.eml", "soft.eml" }, Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName).OrderBy());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AddsSignaturesAheadOfTheBuiltInOnesAndRefusesUnknownCodes()
        {
            BounceHost.Licensed();
            Inspector inspector = new Inspector();
            // The added signature returns id 0. Its lower-case text then matches ordinary.eml,
            // whose subject is "Lunch on Friday", so the result carries that id and the Defer
            // category.
            Assert.Equal(0, inspector.AddBounceSignature("lunch on friday", BounceCategory.Defer, 1, false, true));
            BounceResult result = inspector.Process(BounceHost.Data("ordinary.eml"));
            Assert.True(result.Identified);
            Assert.Equal(0, result.SignatureId);
            Assert.Equal(BounceCategory.Defer, result.BounceCategory.Code);

            // A category code with no category behind it is refused with an ArgumentException that
            // names the code.
            ArgumentException error = Assert.Throws<ArgumentException>(() => inspector.AddBounceSignature("x", 999, 1, false, false));
            Assert.StartsWith("Bounce Category Code '999' not found.", error.Message);
        }
    }

    static class Sorting
    {
        /// <summary>
        /// Array.Sort sorts in place, so the same array comes back, now in ordinal order.
        /// </summary>
        public static string[] OrderBy(this string[] names)
        {
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }
    }
}
