/*
 * Supplies the POP3-specific hooks that MonitorEmailCmd uses while polling a mailbox every Monitor
 * Interval seconds, which defaults to 300, or five minutes. Ids come from a UIDL listing, and
 * summaries are fetched one message at a time, only for the ids passed in. Cached ids are always
 * accepted as valid, and new summaries are published with the monitor context attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class MonitorPop3EmailCmd : MonitorEmailCmd
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            ctx.DesignInput("Monitor Interval (Seconds)")
                .AsInt32()
                .WithDefaultValue(300);

            ctx.DesignOutput("Message Count")
               .AsNumber();

            ctx.DesingCorrelatedOutputs(typeof(EmailMessageSummaryPop3));
        }

        protected override void Validate(IExecuteContext ctx)
        {
        }

        protected override ICollection<string> ListMessageIds(IEmailClientIncoming client, IExecuteContext ctx)
        {
            return client.ListMessageIds();
        }

        protected override ICollection<IEmailMessageSummary> ListMessages(IEmailClientIncoming client, ICollection<string> uniqueIds)
        {
            var newMessages = new List<IEmailMessageSummary>(uniqueIds.Count);
            // Each id costs two server calls, an index lookup and then a summary download, so 10
            // ids make 20 calls.
            newMessages.AddRange(uniqueIds.Select(client.DownloadMessageSummary));

            return newMessages;
        }

        protected override bool CachedIdsAreValid(IEmailClientIncoming client, ICollection<string> currentIds, ICollection<string> cachedMessageIds)
        {
            // Always returns true, so whatever ids are cached are kept regardless of what
            // currentIds contains.
            return true;
        }

        protected override EmailMessageSummaryPublisher NewMessagePublisher(ICollection<IEmailMessageSummary> newMessages, MonitorExecuteContext monitorCtx)
        {
            return new EmailMessageSummaryPublisher(newMessages, true, monitorCtx);
        }
    }
}
