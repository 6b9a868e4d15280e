/*
 * Polls a mailbox and publishes only the messages that arrived since the previous poll. The
 * monitor context keeps the set of IDs seen last time. The first run fills that cache and
 * publishes nothing. Each later run lists the current IDs and, if the subclass judges the cache
 * still valid, diffs them against it before replacing the cache. Subclasses decide how IDs are
 * listed, how summaries are fetched, how validity is checked and which publisher is built.
 * MailboxName is set at the start of DoExecute because the private helpers read it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public abstract class MonitorEmailCmd : ActivityCommand
    {
        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            // Throws InvalidCastException unless the context is a MonitorExecuteContext, which
            // holds the ID cache between runs.
            MonitorExecuteContext monitorCtx = (MonitorExecuteContext)ctx;
            IEmailClientIncoming client = Utils.GetEmailClientIncoming(ctx);
            MailboxName = ctx["Mailbox Name"].AsString();

            // Only a null cache marks the first run; an empty but non-null cache counts as already
            // initialized.
            if (monitorCtx.CachedMessageIds == null)
            {
                InitializeCachedIds(client, monitorCtx);
            }
            else
            {
                ICollection<IEmailMessageSummary> newMessages = GetNewMessages(client, monitorCtx);
                if (newMessages.Count > 0)
                {
                    return NewMessagePublisher(newMessages, monitorCtx);
                }
            }

            // Reached on the first run, on any run with no new messages, and after a client
            // failure.
            return NullPublisher.Instance;
        }

        private string MailboxName { get; set; }

        protected abstract ICollection<string> ListMessageIds(IEmailClientIncoming client, IExecuteContext ctx, string mailboxName);

        protected abstract ICollection<IEmailMessageSummary> ListMessages(IEmailClientIncoming client, string mailboxName, ICollection<string> uniqueIds);

        protected abstract bool CachedIdsAreValid(IEmailClientIncoming client, ICollection<string> currentIds, ICollection<string> cachedMessageIds);

        protected abstract EmailMessageSummaryPublisher NewMessagePublisher(ICollection<IEmailMessageSummary> newMessages, MonitorExecuteContext monitorCtx);

        private void InitializeCachedIds(IEmailClientIncoming client, MonitorExecuteContext monitorCtx)
        {
            monitorCtx.CachedMessageIds = ListMessageIds(client, monitorCtx, MailboxName);
        }

        private ICollection<IEmailMessageSummary> GetNewMessages(IEmailClientIncoming client, MonitorExecuteContext monitorCtx)
        {
            try
            {
                var allIds = ListMessageIds(client, monitorCtx, MailboxName);
                ICollection<IEmailMessageSummary> newMessages = new List<IEmailMessageSummary>();

                // If the last input message is different than the last cached message, there may have
                // been a change in the validity and the cache is invalid.  This can happen if there are
                // mailbox modifications that change the validity during the time interval between monitor
                // runs (e.g. while the monitor is sleeping).
                if (CachedIdsAreValid(client, allIds, monitorCtx.CachedMessageIds))
                {
                    newMessages = ListNewMessages(client, monitorCtx.CachedMessageIds, allIds);
                }
                else
                {
                    ReportValidityChangeWarning(monitorCtx);
                }

                // The cache is replaced whether or not it was valid, so after a validity change
                // the next run diffs against the newly listed IDs.
                monitorCtx.CachedMessageIds = allIds;

                return newMessages;
            }
            catch (EmailClientException ex)
            {
                // On a client failure the error is logged and reported, the cache keeps its old
                // contents, and the run publishes nothing, so the next run still diffs against the
                // last listed ID set.
                var message = string.Format(CultureInfo.InvariantCulture, "{0} failure.", Name);
                monitorCtx.Logger.LogError(message);
                monitorCtx.Logger.ReportError(message, ex.Message);
            }
            return new List<IEmailMessageSummary>();
        }

        private ICollection<IEmailMessageSummary> ListNewMessages(IEmailClientIncoming client, ICollection<string> cachedIds, ICollection<string> currentIds)
        {
            var newIds = new List<string>(currentIds.Count);
            // Keeps the current IDs that are absent from the cache, in current order. For example,
            // cached {1,2,3} and current {2,3,4,5} gives {4,5}, and the removed ID 1 is ignored.
            newIds.AddRange(currentIds.Where(id => !cachedIds.Contains(id)));

            return ListMessages(client, MailboxName, newIds);
        }

        private void ReportValidityChangeWarning(IExecuteContext monitorCtx)
        {
            var title = string.Format(CultureInfo.InvariantCulture, "Mailbox validity change detected for {0}.", MailboxName);
            var message = string.Format(CultureInfo.InvariantCulture, "Monitor Email detected a change in validity value for mailbox {0}.  When mailbox validity changes, the monitor may be missing messages during the transition period.", MailboxName);
            monitorCtx.Logger.ReportWarning(title, message);
        }
    }
}
