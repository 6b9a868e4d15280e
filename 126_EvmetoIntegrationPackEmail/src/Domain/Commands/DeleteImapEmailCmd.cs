/*
 * Defines an IMAP delete activity whose designer form changes with earlier choices, and whose run
 * either deletes and purges messages or moves them to a trash mailbox. DoDesign adds inputs step
 * by step. Mailbox Name and Permanent Remove request a redesign, so their current values decide
 * which later inputs appear. Validate follows the same branching and checks only the inputs the
 * chosen path needs. DoExecute splits the Unique ID input into several IDs and either
 * deletes-and-purges or moves them, then publishes the input string with the number of split IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class DeleteImapEmailCmd : ActivityCommand
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            // On a DesignContext this list is cached per configuration key, so reading it during
            // each redesign does not reconnect to the server every time.
            ICollection<string> mailboxNames = ctx.MailboxNames; 
            // Picks the mailbox named Inbox in any letter case, e.g. "INBOX", and keeps the
            // server's spelling. It falls back to an empty string when no name matches.
            string inboxName =
                mailboxNames.FirstOrDefault(
                    mb => mb.Equals("Inbox", StringComparison.OrdinalIgnoreCase))
                ?? string.Empty;

            // WithRedesign makes a change of mailbox re-run DoDesign, so the trash check below
            // sees the new choice.
            ctx.DesignInput("Mailbox Name")
                .AsString()
                .WithListBrowser(mailboxNames)
                .WithDefaultValue(inboxName)
                .WithRedesign();

            ctx.DesignInput("Unique ID")
                .AsString();

            ctx.DesignOutput("Unique ID")
                .AsString();

            ctx.DesignOutput("Message Count")
                .AsNumber();

            // A trash source is always deleted and purged at run time, so neither Permanent Remove
            // nor Move To is offered for it.
            if (Utils.IsTrashMailbox(
                ctx.GetInputValue("Mailbox Name").AsString(),
                ctx))
                return;

            ctx.DesignInput("Permanent Remove")
                .AsBool()
                .WithBoolBrowser()
                .WithDefaultValue(false)
                .WithRedesign();

            // When permanent removal is chosen there is no target, so the Move To input is left
            // out.
            if (ctx.GetInputValue("Permanent Remove")
                .AsBoolean())
                return;

            IList<string> trashMailboxNames = Utils.GetTrashMailboxNames(mailboxNames, ctx);
            // Move To defaults to the first trash mailbox found, or to an empty string when the
            // server reports none.
            string firstTrashMailboxName =
                trashMailboxNames.Count > 0 ? trashMailboxNames.First() : string.Empty;

            ctx.DesignInput("Move To")
                .AsString()
                .WithListBrowser(trashMailboxNames)
                .WithDefaultValue(firstTrashMailboxName);
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            var client = Utils.GetEmailClientIncoming(ctx);
            string mailboxName = ctx["Mailbox Name"].AsString();
            string uniqueId = ctx["Unique ID"].AsString();
            bool permanentRemove = ctx["Permanent Remove"].AsBoolean();
            string moveToMailbox = ctx["Move To"].AsString();
            // One input can carry several IDs. Their count becomes the published Message Count,
            // whatever the client does with each ID.
            ICollection<string> uniqueIds = Utils.Split(uniqueId);
                
            // Uses the same order as DoDesign and Validate: a trash source takes the delete path
            // regardless of the Permanent Remove flag.
            if (Utils.IsTrashMailbox(mailboxName, ctx) || permanentRemove)
            {
                DeleteAndPurgeMessages(mailboxName, uniqueIds, client);
            }
            else
            {
                MoveEmailCmd.MoveMessages(mailboxName, moveToMailbox, uniqueIds, client);
            }

            return new UniqueIdPublisher(uniqueId, uniqueIds.Count);
        }

        /// <summary>
        /// Calls DeleteMessages and then PurgeMessages with the same mailbox and IDs. An exception
        /// from the delete stops the method before the purge runs.
        /// </summary>
        public static void DeleteAndPurgeMessages(string mailboxName, ICollection<string> uniqueIds, IEmailClientIncoming client)
        {
            client.DeleteMessages(mailboxName, uniqueIds);
            client.PurgeMessages(mailboxName, uniqueIds);
        }

        protected override void Validate(IExecuteContext ctx)
        {
            ValidateRequiredInput("Mailbox Name", "Delete Email", ctx);
            ValidateRequiredInput("Unique ID", "Delete Email", ctx);

            string mailboxName = ctx.GetInputValue("Mailbox Name").AsString();
            // A trash source needs no further inputs, because execution deletes and purges there.
            if (Utils.IsTrashMailbox(mailboxName, ctx))
                return;
            ValidateRequiredInput("Mailbox Name", "Permanent Remove", ctx);

            if (ctx.GetInputValue("Permanent Remove").AsBoolean())
                return;

            ValidateRequiredInput("Move To", "Delete Email", ctx);

            string moveToMailbox = ctx["Move To"].AsString();
            // Moving into the source mailbox is rejected before execution. The comparison is exact
            // and case-sensitive, so "Trash" and "trash" count as different.
            if (mailboxName == moveToMailbox)
                throw ExceptionFactory.SourceAndTargetFolderMustBeDifferent();
        }
    }
}
