/*
 * Activity that resolves the "Move Email" command for the configured incoming protocol and
 * forwards both Design and Execute to it.
 */
using Evmeto.IntegrationPack.Email.Domain;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [Activity("Move Email", ShowInputs = true, ShowFilters = false)]
    public class MoveEmailActivity : ActivityBaseIncoming
    {
        protected override void Design(IDesignContext ctx)
        {
            // The design context holds the incoming client created by ActivityBaseIncoming.
            var command = CommandFactory.CreateCommand("Move Email", Config.IncomingEmailProtocol);
            command.Design(ctx);
        }

        protected override void Execute(IExecuteContext ctx)
        {
            var command = CommandFactory.CreateCommand("Move Email", Config.IncomingEmailProtocol);
            command.Execute(ctx);
        }
    }
}
