/*
 * Reports the message count, name and unread count for one IMAP mailbox. Design offers the
 * server's mailbox names with Inbox preselected. Execution asks the incoming client for that
 * mailbox's info and hands it to MailboxInfoPublisher.
 */
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;
using System.Linq;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class GetImapMailboxInfoCmd : ActivityCommand
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            var mailboxNames = ctx.MailboxNames;
            // The match ignores case, so "INBOX" or "inbox" is preselected; with no match the
            // default is an empty string.
            var defaultMailbox = mailboxNames.FirstOrDefault(mb => mb.Equals("Inbox", System.StringComparison.OrdinalIgnoreCase)) ?? string.Empty;

            ctx.DesignInput("Mailbox Name").AsString()
                .WithListBrowser(mailboxNames)
                .WithDefaultValue(defaultMailbox);

            ctx.DesignOutput("Message Count").AsNumber();
            ctx.DesignOutput("Mailbox Name").AsString();
            ctx.DesignOutput("Unread Message Count").AsNumber();
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            IEmailClientIncoming client = Utils.GetEmailClientIncoming(ctx);
            string mailboxName = ctx["Mailbox Name"].AsString();

            var info = client.GetMailboxInfo(mailboxName);
            return new MailboxInfoPublisher(info);
        }

        protected override void Validate(IExecuteContext ctx)
        {
            ValidateRequiredInput("Mailbox Name", "Get Mailbox Info", ctx);
        }
    }
}
