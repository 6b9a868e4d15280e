/*
 * IMAP version of the email monitor. It designs a mailbox choice and a poll interval, and lists
 * IDs through IMAP filter criteria built from the activity filters and a Keyword input. It checks
 * cache validity by comparing the validity values of the newest cached ID and the newest current
 * ID. It then publishes summaries of the new messages.
 */
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;
using System.Collections.Generic;
using System.Linq;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class MonitorImapEmailCmd : MonitorEmailCmd
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            ICollection<string> mailboxNames = ctx.MailboxNames;
            string defaultMailbox = mailboxNames.FirstOrDefault(mb => mb.Equals("Inbox", System.StringComparison.OrdinalIgnoreCase)) ?? string.Empty;

            ctx.DesignInput("Mailbox Name").AsString()
                .WithListBrowser(mailboxNames)
                .WithDefaultValue(defaultMailbox);
            ctx.DesignInput("Monitor Interval (Seconds)").AsInt32().WithDefaultValue(60);            

            ctx.DesignOutput("Message Count").AsNumber();
            ctx.DesingCorrelatedOutputs(typeof(EmailMessageSummaryImap));
        }

        protected override void Validate(IExecuteContext ctx)
        {
            ValidateRequiredInput("Mailbox Name", "Monitor Email", ctx);
        }

        /// <summary>
        /// Set by each ListMessageIds call and read by NewMessagePublisher. A publisher is
        /// therefore built correctly only after IDs were listed in the same run, which is the order
        /// GetNewMessages follows.
        /// </summary>
        private IImapFilterCriteria ImapFilters { get; set; }

        protected override ICollection<string> ListMessageIds(IEmailClientIncoming client, IExecuteContext ctx, string mailboxName)
        {
            var keyword = ctx["Keyword"].AsString();
            // The criteria are rebuilt from the current context on every listing, not kept from an
            // earlier poll.
            ImapFilters = BuildFilters(client, ctx, mailboxName, keyword);
            return client.ListMessageIds(mailboxName, ImapFilters);
        }

        private static IImapFilterCriteria BuildFilters(IEmailClientIncoming client, IExecuteContext ctx, string mailboxName, string keyword)
        {
            return new ImapFilterCriteria(
                    mailboxName,
                    ctx.ActivityFilters,
                    client,
                    keyword);
        }

        protected override ICollection<IEmailMessageSummary> ListMessages(IEmailClientIncoming client, string mailboxName, ICollection<string> uniqueIds)
        {
            return client.ListMessages(mailboxName, uniqueIds);
        }

        protected override bool CachedIdsAreValid(IEmailClientIncoming client, ICollection<string> currentIds, ICollection<string> cachedMessageIds)
        {
            // If either side is empty there is nothing to compare, so the cache is accepted; an
            // empty cache then makes every current ID new.
            if (currentIds.Count == 0 || cachedMessageIds.Count == 0)
            {
                return true;
            }

            // Only the last ID of each collection is checked. If the cached last ID reports
            // validity 100 and the current last ID reports 101, the cache is rejected and a
            // warning is raised instead of publishing.
            long cachedValidity = client.GetValidity(cachedMessageIds.Last());
            long currentValidity = client.GetValidity(currentIds.Last());
            return currentValidity == cachedValidity;
        }

        protected override EmailMessageSummaryPublisher NewMessagePublisher(ICollection<IEmailMessageSummary> newMessages, MonitorExecuteContext monitorCtx)
        {
            return new EmailMessageSummaryPublisher(newMessages, ImapFilters.PostFilterRequired, monitorCtx);
        }
    }
}
