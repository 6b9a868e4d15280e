/*
 * Activity that resolves the "Get Email" command for the configured incoming protocol and forwards
 * both Design and Execute to it.
 */
using Evmeto.IntegrationPack.Email.Domain;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [Activity("Get Email", ShowInputs = true, ShowFilters = false)]
    public class GetEmailActivity : ActivityBaseIncoming
    {
        protected override void Design(IDesignContext ctx)
        {
            // The design context here comes from ActivityBaseIncoming and carries the incoming
            // client and configuration.
            var command = CommandFactory.CreateCommand("Get Email", Config.IncomingEmailProtocol);
            command.Design(ctx);
        }

        protected override void Execute(IExecuteContext ctx)
        {
            var command = CommandFactory.CreateCommand("Get Email", Config.IncomingEmailProtocol);
            command.Execute(ctx);
        }
    }
}
