/*
 * Activity that resolves the "Delete Email" command for the configured incoming protocol and
 * forwards both Design and Execute to it.
 */
using Evmeto.IntegrationPack.Email.Domain;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [Activity("Delete Email", ShowInputs = true, ShowFilters = false)]
    public class DeleteEmailActivity : ActivityBaseIncoming
    {
        protected override void Design(IDesignContext ctx)
        {
            // The command is looked up again on each call, so a protocol change between design and
            // execution picks a different command.
            var command = CommandFactory.CreateCommand("Delete Email", Config.IncomingEmailProtocol);
            command.Design(ctx);
        }

        protected override void Execute(IExecuteContext ctx)
        {
            var command = CommandFactory.CreateCommand("Delete Email", Config.IncomingEmailProtocol);
            command.Execute(ctx);
        }
    }
}
