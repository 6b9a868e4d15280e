/*
 * Activity that resolves the "Get Email List" command for the configured incoming protocol and
 * forwards Design and Execute to it, with filters shown.
 */
using Evmeto.IntegrationPack.Email.Domain;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [Activity("Get Email List", ShowInputs = true, ShowFilters = true)]
    public class GetEmailListActivity : ActivityBaseIncoming
    {
        protected override void Design(IDesignContext ctx)
        {
            // ShowFilters is true for this activity, so the command's design output can be
            // filtered in the designer.
            var command = CommandFactory.CreateCommand("Get Email List", Config.IncomingEmailProtocol);
            command.Design(ctx);
        }

        protected override void Execute(IExecuteContext ctx)
        {
            var command = CommandFactory.CreateCommand("Get Email List", Config.IncomingEmailProtocol);
            command.Execute(ctx);
        }
    }
}
