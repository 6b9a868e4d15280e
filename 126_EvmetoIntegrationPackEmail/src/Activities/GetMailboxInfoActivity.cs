/*
 * Activity that resolves the "Get Mailbox Info" command for the configured incoming protocol and
 * forwards both Design and Execute to it.
 */
using Evmeto.IntegrationPack.Email.Domain;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [Activity("Get Mailbox Info", ShowInputs = true, ShowFilters = false)]
    public class GetMailboxInfoActivity : ActivityBaseIncoming
    {
        protected override void Design(IDesignContext ctx)
        {
            // The command is created again on each call, so no state passes from design to
            // execution.
            var command = CommandFactory.CreateCommand("Get Mailbox Info", Config.IncomingEmailProtocol);
            command.Design(ctx);
        }

        protected override void Execute(IExecuteContext ctx)
        {
            var command = CommandFactory.CreateCommand("Get Mailbox Info", Config.IncomingEmailProtocol);
            command.Execute(ctx);
        }
    }
}
