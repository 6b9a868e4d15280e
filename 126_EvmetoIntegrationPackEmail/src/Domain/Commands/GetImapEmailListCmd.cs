/*
 * Defines an activity that lists message summaries in an IMAP mailbox. At design time it offers
 * the server's mailboxes with Inbox as the default, a Message Count output, and correlated outputs
 * taken from the EmailMessageSummaryImap type. At run time the mailbox, a Keyword input and the
 * activity's filters are combined into an ImapFilterCriteria, which the client uses for its
 * listing. The criteria's PostFilterRequired flag then tells the publisher whether to publish
 * through the response's filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class GetImapEmailListCmd : ActivityCommand
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            var mailboxNames = ctx.MailboxNames;
            string inboxName =
                mailboxNames.FirstOrDefault(
                    mb => mb.Equals("Inbox", StringComparison.OrdinalIgnoreCase))
                ?? string.Empty;
            ctx.DesignInput("Mailbox Name")
                .AsString()
                .WithListBrowser(mailboxNames)
                .WithDefaultValue(inboxName);

            ctx.DesignOutput("Message Count")
                .AsNumber();

            // Output names come from the EmailMessageSummaryImap type rather than being declared
            // one by one.
            ctx.DesingCorrelatedOutputs(typeof(EmailMessageSummaryImap));
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            var client = Utils.GetEmailClientIncoming(ctx);
            string mailboxName = ctx["Mailbox Name"].AsString();
            string keyword = ctx["Keyword"].AsString();
            var filters = BuildFilters(ctx, mailboxName, client, keyword);
            // When PostFilterRequired is true, the publisher publishes through
            // response.WithFiltering() instead of directly.
            return new EmailMessageSummaryPublisher(client.ListMessages(mailboxName, filters)
                , filters.PostFilterRequired);
        }

        /// <summary>
        /// Reads ActivityFilters, which only execute contexts supply; a design context throws
        /// NotSupportedException there, so this runs only at execution.
        /// </summary>
        static IImapFilterCriteria BuildFilters(IExecuteContext ctx, string mailboxName, IEmailClientIncoming client, string keyword)
        {
            return new ImapFilterCriteria(mailboxName, ctx.ActivityFilters, client, keyword);
        }

        protected override void Validate(IExecuteContext ctx)
        {
            ValidateRequiredInput("Mailbox Name", "Get Email List", ctx);
        }
    }
}
