/*
 * Activity that resolves the "Get Mailbox List" command for the configured incoming protocol and
 * forwards Design and Execute to it, with filters shown.
 */
using Evmeto.IntegrationPack.Email.Domain;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [Activity("Get Mailbox List", ShowInputs = true, ShowFilters = true)]
    public class GetMailboxListActivity : ActivityBaseIncoming
    {
        protected override void Design(IDesignContext ctx)
        {
            // Filters are enabled for this activity, unlike the single-item activities.
            var command = CommandFactory.CreateCommand("Get Mailbox List", Config.IncomingEmailProtocol);
            command.Design(ctx);
        }

        protected override void Execute(IExecuteContext ctx)
        {
            var command = CommandFactory.CreateCommand("Get Mailbox List", Config.IncomingEmailProtocol);
            command.Execute(ctx);
        }
    }
}
