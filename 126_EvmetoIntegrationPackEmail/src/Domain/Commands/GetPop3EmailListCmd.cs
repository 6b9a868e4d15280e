/*
 * Lists every message in the POP3 mailbox and publishes one summary per message, along with a
 * Message Count output. The activity takes no inputs, so Validate has nothing to check.
 */
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class GetPop3EmailListCmd : ActivityCommand
    {

        protected override void DoDesign(IDesignContext ctx)
        {
            ctx.DesignOutput("Message Count")
               .AsNumber();

            ctx.DesingCorrelatedOutputs(typeof(EmailMessageSummaryPop3));
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            var client = Utils.GetEmailClientIncoming(ctx);
            // A single listing call returns envelope data for all messages at once, so its cost
            // grows with the size of the mailbox.
            var emailMessages = client.ListMessages();

            return new EmailMessageSummaryPublisher(emailMessages, true, null);
        }

        protected override void Validate(IExecuteContext ctx)
        {

        }
    }
}
