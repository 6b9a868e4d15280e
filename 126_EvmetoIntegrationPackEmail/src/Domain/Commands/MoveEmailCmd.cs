/*
 * Moves messages between mailboxes. Design offers the mailbox list twice, with the Move To list
 * built to exclude the chosen source. Execution splits the ID input, moves the messages through
 * the incoming client, and publishes the old and new IDs for each message. MoveMessages also
 * removes copies that the server still lists in the source after the move, deleting and purging
 * them with DeleteImapEmailCmd's helper.
 */
using Evmeto.Common.Extensions;
using Evmeto.IntegrationPack.Email.Des;
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class MoveEmailCmd : ActivityCommand
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            ICollection<string> mailboxNames = ctx.MailboxNames;
            string defaultMailbox = mailboxNames.FirstOrDefault(mb => mb.Equals("Inbox", StringComparison.OrdinalIgnoreCase)) ?? string.Empty;

            ctx.DesignInput("Mailbox Name").AsString()
                .WithListBrowser(mailboxNames)
                .WithDefaultValue(defaultMailbox)
                .WithRedesign();
            ctx.DesignInput("Unique ID").AsString();

            string inputMailbox = ctx.GetInputValue("Mailbox Name").AsString();
            ICollection<string> moveToMailboxNames = GetMoveToMailboxNames(mailboxNames, inputMailbox);
            string defaultMoveTo = moveToMailboxNames.Count > 0 ? moveToMailboxNames.First() : string.Empty;
            ctx.DesignInput("Move To").AsString()
                .WithListBrowser(moveToMailboxNames)
                .WithDefaultValue(defaultMoveTo);

            ctx.DesignOutput("New Unique ID").AsString();
            ctx.DesignOutput("Old Unique ID").AsString();
            ctx.DesignOutput("Message Count").AsNumber();
        }

        private static ICollection<string> GetMoveToMailboxNames(ICollection<string> mailboxNames, string selectedMailbox)
        {
            var list = new List<string>(mailboxNames.Count);
            // The comparison is exact and case-sensitive, so with "Inbox" selected, a list of
            // Inbox, Archive and Sent yields Archive and Sent.
            list.AddRange(mailboxNames.Where(mailboxName => mailboxName != selectedMailbox));
            
            return list;
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            IEmailClientIncoming client = Utils.GetEmailClientIncoming(ctx);
            string mailboxName = ctx["Mailbox Name"].AsString();
            string uniqueId = ctx["Unique ID"].AsString();
            string moveToMailbox = ctx["Move To"].AsString();

            var uniqueIds = Utils.Split(uniqueId);
            IList<Dictionary<string, string>> newUniqueIds = MoveMessages(mailboxName, moveToMailbox, uniqueIds, client);            
            return new MoveEmailPublisher(newUniqueIds);
        }

        /// <summary>
        /// Public and static so it can be called without an activity instance; it returns the
        /// client's ID entries whether or not cleanup ran.
        /// </summary>
        public static IList<Dictionary<string, string>> MoveMessages(string moveFrom, string moveTo, ICollection<string> uniqueIds, IEmailClientIncoming client)
        {
            // Ensure source messages exist
            if (client.ListMessageIds(moveFrom, uniqueIds).Count == 0)
            {
                // The run fails only when none of the IDs exist; if some exist, the full ID list
                // is still passed on to the move.
                throw new CommandFailureException($"The mailbox {moveFrom} does not contain any messages with ID {string.Join(", ", uniqueIds)}.");
            }

            // Each returned entry is read below by its "Old Unique ID" key, and the whole list is
            // what gets published.
            IList<Dictionary<string, string>> newUniqueIds = client.MoveMessages(moveFrom, uniqueIds, moveTo);            
             
            var oldIdsMoved = newUniqueIds.Select(x => x["Old Unique ID"]).ToList();            
            // If nothing moved, there is nothing to clean up in the source.
            if (oldIdsMoved.Count == 0)
            {
                return newUniqueIds;
            }

            // Exchange (and possibly other servers) list messages immediately after they
            // are in the correct folder, but don't immediately detect that they are gone
            // from the original folder.  Listing ids immediately after a move causes issues 
            // if the message already exist in the target folder.
            var messages = client.ListMessageIds(moveFrom, oldIdsMoved);
            // Only IDs the source still lists are deleted and purged; for example, if 2 of 5 moved
            // IDs still appear, only those 2 are removed. An empty result skips cleanup.
            if (messages.Count == 0)
            {
                return newUniqueIds;
            }

            DeleteImapEmailCmd.DeleteAndPurgeMessages(moveFrom, messages, client);

            return newUniqueIds;
        }

        protected override void Validate(IExecuteContext ctx)
        {
            ValidateRequiredInput("Mailbox Name", "Move Email", ctx);
            ValidateRequiredInput("Unique ID", "Move Email", ctx);
            ValidateRequiredInput("Move To", "Move Email", ctx);

            string mailbox = ctx["Mailbox Name"].AsString();
            string moveTo = ctx["Move To"].AsString();
            // The comparison is ordinal, so "Inbox" and "INBOX" pass this check as different
            // names.
            if (mailbox == moveTo)
            {
                throw ExceptionFactory.SourceAndTargetFolderMustBeDifferent();
            }
        }
    }
}
