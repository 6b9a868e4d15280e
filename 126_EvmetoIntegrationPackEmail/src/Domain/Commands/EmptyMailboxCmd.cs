/*
 * Empties a chosen mailbox. At design time it offers only trash mailbox names. At run time it
 * lists every message ID in that mailbox, deletes those messages, purges the mailbox and publishes
 * the removed IDs with their count.
 */
using System.Linq;
using Evmeto.Common.Extensions;
using Evmeto.IntegrationPack.Email.Des;
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class EmptyMailboxCmd : ActivityCommand
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            var trashMailboxes = Utils.GetTrashMailboxNames(ctx.MailboxNames, ctx);
            // First() would throw on an empty list, so when no trash mailbox is found the default
            // falls back to an empty string.
            var defaultMailbox = trashMailboxes.Count > 0 ? trashMailboxes.First() : string.Empty;

            ctx.DesignInput("Mailbox Name").AsString()
                .WithListBrowser(trashMailboxes)
                .WithDefaultValue(defaultMailbox);

            ctx.DesignOutput("Unique ID").AsString();
            ctx.DesignOutput("Message Count").AsNumber();
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            var mailboxName = ctx["Mailbox Name"].AsString();
            IEmailClientIncoming client = Utils.GetEmailClientIncoming(ctx);

            var uids = client.ListMessageIds(mailboxName);
            client.DeleteMessages(mailboxName, uids);

            client.PurgeMailbox(mailboxName);

            // IDs are joined with ", ", so deleting IDs 4 and 7 publishes "4, 7" and a count of 2;
            // an empty mailbox publishes an empty string and 0.
            return new UniqueIdPublisher(string.Join(", ", uids), uids.Count);
        }

        protected override void Validate(IExecuteContext ctx)
        {
            ValidateRequiredInput("Mailbox Name", "Empty Mailbox", ctx);
        }
    }
}
