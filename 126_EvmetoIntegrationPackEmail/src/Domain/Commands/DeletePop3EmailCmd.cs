/*
 * Defines a POP3 delete activity that takes one Unique ID input, which may hold several IDs. It
 * deletes them in a single client call and publishes the input string with the ID count. No
 * mailbox input is designed, and the client receives null as the mailbox name.
 */
using System.Collections.Generic;
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class DeletePop3EmailCmd : ActivityCommand
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            ctx.DesignInput("Unique ID")
                .AsString();

            ctx.DesignOutput("Unique ID")
                .AsString();

            ctx.DesignOutput("Message Count")
                .AsNumber();
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            var client = Utils.GetEmailClientIncoming(ctx);
            string uniqueId = ctx["Unique ID"].AsString();
            int count = DeleteMessages(uniqueId, client);
            return new UniqueIdPublisher(uniqueId, count);
        }

        private static int DeleteMessages(string uniqueId,
            IEmailClientIncoming client)
        {
            ICollection<string> uniqueIds = Utils.Split(uniqueId);    
            // Passes null for the mailbox name, since POP3 exposes a single mailbox.
            client.DeleteMessages(null, uniqueIds);
            // Returns the number of split IDs, not a number confirmed by the server.
            return uniqueIds.Count;
        }

        protected override void Validate(IExecuteContext ctx)
        {
            ValidateRequiredInput("Unique ID", "Delete Email", ctx);
        }
    }
}
