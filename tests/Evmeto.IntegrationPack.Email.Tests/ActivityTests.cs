using System.Linq;
using Evmeto.IntegrationPack.Email.Activities;
using Evmeto.IntegrationPack.Email.Domain;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Xunit;

namespace Evmeto.IntegrationPack.Email.Tests
{
    public class ActivityTests
    {
        [Fact]
        public void GetEmailListPublishesTheMessagesTheFiltersLetThrough()
        {
            PackHost.Fill(PackHost.Message("Report 1", "one"), PackHost.Message("Report 2", "two"), PackHost.Message("Other 2", "three"));
            var request = new ActivityRequest();
            request.Inputs.Add("Mailbox Name", "INBOX");
            request.Filters.Add(new FilterCriteria("Subject", Relation.StartsWith, "Report"));

            var response = PackHost.Run<GetEmailListActivity>("secret", request);

            Assert.Equal(2, response.Common["Message Count"]);
            Assert.Equal(new[] { "Report 1", "Report 2" }, response.Rows.Select(r => (string)r["Subject"]).OrderBy(s => s));
            Assert.All(response.Rows, r => Assert.Equal("Alice <alice@example.com>", r["From"]));
        }

        [Fact]
        public void SendEmailSendsThroughTheSmtpHost()
        {
            string subject = "Pack " + System.Guid.NewGuid().ToString("N");
            var request = new ActivityRequest();
            request.Inputs.Add("From", "packtest@localhost");
            request.Inputs.Add("To", "bob@example.com; carol@example.com");
            request.Inputs.Add("Subject", subject);
            request.Inputs.Add("Message Body", "Hello");

            var response = PackHost.Run<SendEmailActivity>("secret", request);

            Assert.Equal(1, response.Common["Message Count"]);
            var sent = System.IO.Directory.GetFiles("/tmp/cp-smtp/mail", "*.eml")
                .Select(f => MimeKit.MimeMessage.Load(f)).Single(m => m.Subject == subject);
            Assert.Equal(new[] { "bob@example.com", "carol@example.com" }, sent.To.Mailboxes.Select(m => m.Address));
            Assert.Equal("Hello", sent.TextBody.Trim());
        }

        [Fact]
        public void SendEmailRefusesAnAddressWithoutItsDomain()
        {
            var request = new ActivityRequest();
            request.Inputs.Add("From", "packtest@localhost");
            request.Inputs.Add("To", "bob@example.com;bob@");
            request.Inputs.Add("Subject", "never sent");
            request.Inputs.Add("Message Body", "Hello");

            var error = Assert.Throws<CommandFailureException>(() => PackHost.Run<SendEmailActivity>("secret", request));

            Assert.Equal("Send Email (SMTP) failure. 'bob@' in property 'To' is not a valid email address.", error.Message);
        }

        [Fact]
        public void AWrongPasswordIsReportedAsTheCommandsFailure()
        {
            var request = new ActivityRequest();
            request.Inputs.Add("Mailbox Name", "INBOX");

            var error = Assert.Throws<CommandFailureException>(() => PackHost.Run<GetMailboxInfoActivity>("wrong", request));

            Assert.Equal("Get Mailbox Info (IMAP) failure. Connect failure.  Authentication failed..", error.Message);
        }
    }
}
