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
        public void AWrongPasswordIsReportedAsTheCommandsFailure()
        {
            var request = new ActivityRequest();
            request.Inputs.Add("Mailbox Name", "INBOX");

            var error = Assert.Throws<CommandFailureException>(() => PackHost.Run<GetMailboxInfoActivity>("wrong", request));

            Assert.Equal("Get Mailbox Info (IMAP) failure. Connect failure.  Authentication failed..", error.Message);
        }
    }
}
