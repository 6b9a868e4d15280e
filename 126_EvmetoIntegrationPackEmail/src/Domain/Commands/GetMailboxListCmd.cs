/*
 * Lists the mailboxes on the server. Execution asks the incoming client for all mailboxes and
 * publishes them through MailboxInfoPublisher; there are no inputs to design or validate.
 */
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class GetMailboxListCmd : ActivityCommand
    {
        private const Relation MailboxNameFilterRelations = (Relation)32262;

        protected override void DoDesign(IDesignContext ctx)
        {
            // The Mailbox Name output can be filtered using the relations held in
            // MailboxNameFilterRelations.
            ctx.DesignOutput("Mailbox Name").AsString().WithFilter(MailboxNameFilterRelations);
            ctx.DesignOutput("Mailbox Count").AsNumber();
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            IEmailClientIncoming client = Utils.GetEmailClientIncoming(ctx);

            var info = client.ListMailboxes();
            return new MailboxInfoPublisher(info);
        }

        protected override void Validate(IExecuteContext ctx)
        {
            // Nothing Required
        }
    }
}
