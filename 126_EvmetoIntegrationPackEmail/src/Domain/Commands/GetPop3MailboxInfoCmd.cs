/*
 * Reports the message count and the total size in bytes for a POP3 account; it takes no inputs.
 */
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class GetPop3MailboxInfoCmd : ActivityCommand
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            ctx.DesignOutput("Message Count").AsNumber();
            ctx.DesignOutput("Mailbox Size (Bytes)").AsNumber();
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            IEmailClientIncoming client = Utils.GetEmailClientIncoming(ctx);

            // Null is passed as the mailbox name because this activity designs no Mailbox Name
            // input.
            var info = client.GetMailboxInfo(null);
            return new MailboxInfoPublisher(info);
        }

        protected override void Validate(IExecuteContext ctx)
        {
            // Nothing Required
        }
    }
}
