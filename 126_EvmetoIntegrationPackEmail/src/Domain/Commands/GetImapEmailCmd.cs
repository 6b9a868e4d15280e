/*
 * Design and validation for the IMAP get-email activity, whose execution comes from GetEmailCmd.
 * It declares the inputs that base class reads, and its validation requires both a mailbox and a
 * unique ID.
 */
using Evmeto.IntegrationPack.Email.Des;
using Evmeto.IntegrationPack.Email.Service;
using System.Linq;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class GetImapEmailCmd : GetEmailCmd
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            var mailboxNames = ctx.MailboxNames;
            // Picks the mailbox named Inbox in any letter case, such as "INBOX", as the default,
            // or an empty string when none matches.
            var defaultMailbox = mailboxNames.FirstOrDefault(mb => mb.Equals("Inbox", System.StringComparison.OrdinalIgnoreCase)) ?? string.Empty;

            ctx.DesignInput("Mailbox Name").AsString()
                .WithListBrowser(mailboxNames)
                .WithDefaultValue(defaultMailbox);

            ctx.DesignInput("Unique ID").AsString();
            ctx.DesignInput("Attachment Download Folder").WithFolderBrowser().NotRequired();
            // The attachment folder, save option and plain-text flag are optional; the option
            // defaults to "Rename" and plain text defaults to true.
            ctx.DesignInput("If Attachment Exists").WithListBrowser(Strings.AttachmentSaveOptions.List).WithDefaultValue("Rename").NotRequired();
            ctx.DesignInput("As Plain Text").WithBoolBrowser().WithDefaultValue(true).NotRequired();

            ctx.DesignOutput("Message Count").AsNumber();
            ctx.DesignOutput("Attachment Download Folder").AsString();
            ctx.DesingCorrelatedOutputs(typeof(EmailMessage));
        }        

        protected override void Validate(IExecuteContext ctx)
        {
            ValidateRequiredInput("Mailbox Name", "Get Email", ctx);
            ValidateRequiredInput("Unique ID", "Get Email", ctx);
        }
    }
}
